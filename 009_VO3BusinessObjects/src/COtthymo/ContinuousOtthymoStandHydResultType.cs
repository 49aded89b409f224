/*
 * Names the StandHyd result series, splitting runoff and flow into pervious, impervious and total
 * parts; members run from Precipitation = 0 to TPMg = 22, and SoilMoisture is 11 here against 10
 * in the NasHyd list.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoStandHydResultType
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
        PotentialEvapotranspiration,
        SoilMoisture,
        Evapotranspiration,
        SurfaceRunoffPervious,
        FlowPervious,
        SurfaceRunoffImpervious,
        FlowImpervious,
        SurfaceRunoffTotal,
        FlowTotal,
        TSS,
        TP,
        TSSMg,
        TPMg,
    }
}
