/*
 * Names the wetland routing result series, splitting inflow into upstream and fringe parts and
 * tracking stage, area, storage, groundwater and fringe terms; members run from InflowUpstream = 0
 * to PrecipitationMM = 14.
 */
using System.ComponentModel;
namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoRouteWetlandResultType
    {
        InflowUpstream,
        InflowFringe,
        P,
        StorageET,
        Seepage,
        Outflow,
        Stage,
        SurfaceArea,
        Storage,
        GroundwaterElevation,
        FringeArea,
        FringeInfil,
        FringeET,
        IAStorage,				
        PrecipitationMM,
    }
}
