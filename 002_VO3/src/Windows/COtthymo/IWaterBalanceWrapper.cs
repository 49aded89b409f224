using System.Linq;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;

namespace VO3.Windows.COtthymo
{
    /// <summary>
    /// wrapper methods to query WaterBalance scenario
    /// </summary>
    public interface IWaterBalanceWrapper
    {
      
        /// <summary>
        /// Total value by season
        /// </summary>
        /// <param name="glyph"></param>
        /// <param name="season"></param>
        /// <returns></returns>
        WaterBalance GetSeasonWaterBalance(Glyph glyph, WaterBalanceSeasonType season);

     
        /// <summary>
        /// Total values from starting DateTime specified till ending DateTime specified
        /// </summary>
        /// <param name="glyph"></param>
        /// <param name="startingTime"></param>
        /// <param name="endingTime"></param>
        /// <returns></returns>
        WaterBalance GetTimeRangeWaterBalance(Glyph glyph, System.DateTime startingTime, System.DateTime endingTime);


        /// <summary>
        /// Total values in a year
        /// </summary>
        /// <param name="glyph"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        WaterBalance GetYearWaterBalance(Glyph glyph, int year);

        /// <summary>
        /// total value by month
        /// </summary>
        /// <param name="glyph"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        WaterBalance GetMonthWaterBalance(Glyph glyph, WaterBalanceMonthType month);
    }
}
