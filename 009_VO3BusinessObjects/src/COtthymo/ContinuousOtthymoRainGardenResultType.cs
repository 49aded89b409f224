/*
 * Names the rain garden result series; it lists InfiltrationRate where the other storage results
 * list Infiltration, and runs from Inflow = 0 to AverageTP = 10.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoRainGardenResultType
    {
        Inflow,
        Overflow,
        Evapotranspiration,
        PondVolumeofWaterStored,
        SoilMoisture,
        VolumeofWaterStored,
        InfiltrationRate,
        Seepage,
        Underdrainflow,
        AverageTSS,
        AverageTP,
    }
}
