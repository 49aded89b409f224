/*
 * Names the green roof result series, which add Seepage to the storage and moisture series;
 * numbering runs from Inflow = 0 to AverageTP = 10.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoGreenRoofResultType
    {
        Inflow,
        Overflow,
        Evapotranspiration,
        PondVolumeofWaterStored,
        SoilMoisture,
        VolumeofWaterStored,
        Infiltration,
        Seepage,
        Underdrainflow,
        AverageTSS,
        AverageTP,
    }
}
