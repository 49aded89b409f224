/*
 * Names the chamber result series; members count from Inflow = 0, so inserting one shifts every
 * later number, with AverageTP now 8.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoChamberResultType
    {
        Inflow,
        Outflow,
        Overflow,
        Volume,
        Infiltration,
        SoilMoisture,
        Underdrainflow,
        AverageTSS,
        AverageTP
    }
}
