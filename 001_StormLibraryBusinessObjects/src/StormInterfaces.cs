/*
 * Two contracts: IIDFABC exposes A, B and C as read-write doubles, and IStorm gives a storm a Name
 * and a way to add itself to a RainGroup for a ProjectType.
 */
using VALRENO;
using System;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;

namespace StormLibrary.BusinessObjects
{
    public interface IIDFABC
    {
        double A { get; set; }
        double B { get; set; }
        double C { get; set; }
    }

    public interface IStorm
    {
        void Add2RainGroup(ProjectType projectType, RainGroup rg);
        string Name { get; set; }
    }
}
