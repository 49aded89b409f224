/*
 * Names the bioretention result series, from inflow and overflow through storage and soil moisture
 * to underdrain flow and average TSS and TP; members are numbered by position, Inflow = 0 to
 * AverageTP = 10.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoBioretentionResultType
    {
        Inflow,
        Overflow,
        Evapotranspiration,
        PondVolumeofWaterStored,
        VolumeofWaterStored,
        SoilMoisture,
        Infiltration,
        Outflow,
        Underdrainflow,
        AverageTSS,
        AverageTP
    }
}
