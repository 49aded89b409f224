namespace GIS.BusinessObjects
{
  /// <summary>
  /// MosiacType Constants
  /// </summary>
  public enum MosiacOperator
  {
    /// <summary>
    /// Values follow declaration order, so FIRST is 0 and the default.
    /// </summary>
    FIRST,
    LAST,
    BLEND,
    MEAN,
    MINIMUM,
    MAXIMUM
  };
}
