/*
 * Lists, for SWMM and for Qualhymo scenarios, the named groups of data that a scenario clone can
 * select.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ScenarioCloneableFieldsSWMM
    {
        Aqufiers,
        SnowPacks,
        UnitHydrographs,
        LIDControls,
        Transects,
        LandUses,
        Pollutants,
        TimeSeries,
        TimePatterns,
        Curves
    }

    /// <summary>
    /// The Qualhymo list has a single member, Temperature = 0.
    /// </summary>
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ScenarioCloneableFieldsQualhymo
    {
        Temperature,
    }
}
