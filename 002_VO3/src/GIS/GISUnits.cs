/*
 * Declares the distance units for geospatial operations, displayed through the resource-backed
 * enum converter. A second namespace declares the three kinds of hydraulic element: node, link and
 * subcatchment.
 */
namespace VO3.GIS
{
    using VO3.Converters;
    using System.ComponentModel;
    using VO3.Windows;

    /// <summary>
    /// Enumerates the distances units used in geospatial operations
    /// </summary>
    [TypeConverterAttribute(typeof(VO3EnumConverter))]
    public enum GISUnits
    {
        None,
        Centimeters,
        DecimalDegrees,
        Decimeters,
        Feet,
        Inches,
        Kilometers,
        Meters,
        Miles,
        Millimeters,
        NauticalMiles,
        Points,
        Unknown,
        Yards
    }
}

namespace VO3.GIS.SWMM
{
    public enum HydraulicType
    {
        Node,
        Link,
        Subcatchment
    }
}
