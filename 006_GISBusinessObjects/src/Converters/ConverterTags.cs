namespace GIS.BusinessObjects.Converters
{

  /// <summary>
  /// Tags that identify conversions.
  /// </summary>
  public enum ConverterTags
  {
    /// <summary>
    /// Sole member, so default(ConverterTags) equals Inverse.
    /// </summary>
    Inverse
  }
}
