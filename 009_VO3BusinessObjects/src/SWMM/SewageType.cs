/*
 * Blank = 0, then Overland = 1 and Storm = 2 implicitly, followed by the powers of two 4, 8 and
 * 16.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum SewageType
    {
        Blank = 0,
        Overland,
        Storm,
        Sanitary = 4,
        Combined = 8,
        Other = 16
    }
}
