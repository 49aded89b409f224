/*
 * Chooses whether a water balance summary groups by year, month or season; Year = 0 is the
 * default.
 */
namespace VO3.BusinessObjects.COtthymo
{
    public enum WaterBalanceSummaryType
    {
        Year,
        Month,
        Season
    }
}
