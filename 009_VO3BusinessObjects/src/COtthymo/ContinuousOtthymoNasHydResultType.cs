/*
 * Names the NasHyd result series, from weather inputs through snow, soil and evapotranspiration
 * terms to runoff, flow, TSS and TP; numbering runs by position from Precipitation = 0 to TPMg =
 * 18.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoNasHydResultType
    {
        Precipitation,
        Rainfall,
        Snowfall,
        Temperature,
        SnowDepth,
        SolidWaterContent,//SolidContent
        LiquidWaterContent,//LiquidContent
        Snowmelt,
        Infiltration,
        GroundwaterRecharge,
        SoilMoisture,
        PotentialEvapotranspiration,
        Evapotranspiration,
        SurfaceRunoff,
        Flow,
        TSS,
        TP,
        TSSMg,
        TPMg,
    }
}
