/*
 * Names the soakaway pit result series: the chamber list plus Seepage, which pushes Underdrainflow
 * to 7 and AverageTP to 9.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoSoakawayPitResultType
    {
        Inflow,
        Outflow,
        Overflow,
        Volume,
        Infiltration,
        SoilMoisture,
        Seepage,
        Underdrainflow,
        AverageTSS,
        AverageTP,
    }
}
