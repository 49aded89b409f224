namespace VO3.Windows.COtthymo
{
  /// <summary>
  /// Adding a member here means the Properties Window must also handle it.
  /// </summary>
  public enum ScenarioComparisonType {/* update the Properties Window to understand which items should be in the comparison list box */
    SameType,
    DiffCatchments,
    JustFlow
  }
}
