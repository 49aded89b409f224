/*
 * Chooses whether a water quality summary groups by year, month or season; Year = 0 is the
 * default.
 */
namespace VO3.BusinessObjects.COtthymo
{
    public enum WaterQualitySummaryType
    {
        Year,
        Month,
        Season
    }
}
