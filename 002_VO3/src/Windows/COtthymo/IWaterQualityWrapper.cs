using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;

namespace VO3.Windows.COtthymo
{
    /// <summary>
    /// wrapper methods to query WaterQuality scenario
    /// </summary>
    public interface IWaterQualityWrapper
    {
              /// <summary>
        /// Total Value by season
        /// </summary>
        /// <param name="glyph"></param>
        /// <param name="season"></param>
        /// <returns></returns>
        WaterQuality GetSeasonWaterQuality(Glyph glyph, WaterQualitySeasonType season);

        
        /// <summary>
        /// Total values in an year
        /// </summary>
        /// <param name="glyph"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        WaterQuality GetYearWaterQuality(Glyph glyph, int year);

        /// <summary>
        /// Total value by month
        /// </summary>
        /// <param name="glyph"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        WaterQuality GetMonthWaterQuality(Glyph glyph, WaterQualityMonthType month);
    }
}
