/*
 * Declares three enums of SWMM option values, each bound to LocalizedEnumConverter, so
 * TypeDescriptor-based code converts their values through it.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum WashoffFunction
    {
        NONE,
        EXP,
        RC,
        EMC
    }

    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum WeirType
    {
        TRANSVERSE,
        SIDEFLOW,
        VNOTCH,
        TRAPEZOIDAL
    }

    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum WindSpeedSource { FromClimateFile, MonthlyAverages }
}
