namespace GIS.BusinessObjects
{

  /// <summary>
  /// Enumeration of shapes used for Feature Class and Shape File Creation
  /// </summary>
  public enum ShapeTypes
  {
    /// <summary>
    /// Points is 0, so an unset ShapeTypes value reads as Points.
    /// </summary>
    Points,
    Polylines,
    Polygons,
    Unknown
  }
}
