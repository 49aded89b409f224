/*
 * Names the eight subcatchment result fields, from Rainfall = 0 to SoilMoisture = 7.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum SubcatchmentFields
    {
        Rainfall,
        SnowDepth,
        Evaporation,
        Infiltration,
        Runoff,
        GroundwaterFlow,
        GroundwaterElevation,
        SoilMoisture,
    }
}
