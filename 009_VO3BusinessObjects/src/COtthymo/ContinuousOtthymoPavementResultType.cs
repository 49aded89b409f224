/*
 * Names the pavement result series; here PondVolumeofWaterStored precedes Overflow, so Overflow is
 * 2, and same-named members in other result enums do not share numbers.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoPavementResultType
    {
        Inflow,
        PondVolumeofWaterStored,
        Overflow,
        VolumeofWaterStored,//Volume	
        Infiltration,
        SoilMoisture,
        Seepage,
        Underdrainflow,
        AverageTSS,
        AverageTP
    }
}
