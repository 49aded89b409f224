/*
 * Names the reservoir routing result series; Volume (2) sits before Overflow (3), the reverse of
 * the chamber list.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoRouteReservoirResultType
    {
        Inflow,
        Outflow,
        Volume,
        Overflow,
        AverageTSS,
        AverageTP,
    }
}
