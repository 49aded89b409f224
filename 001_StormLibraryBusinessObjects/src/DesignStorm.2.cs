using VALRENO;
using System;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;

namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// Coefficients of an intensity-duration-frequency curve.
    /// </summary>
    public interface IIDFABC
    {
        double A { get; set; }
        double B { get; set; }
        double C { get; set; }
    }

    public interface IDataWithTimeStamp
    {
        DateTime DateTime_DateTime { get; set; }
        double Value1 { get; }
        double Value2 { get; }
    }

    public interface IStorm
    {
        void Add2RainGroup(ProjectType projectType, RainGroup rg);
        string Name { get; set; }
    }
}
