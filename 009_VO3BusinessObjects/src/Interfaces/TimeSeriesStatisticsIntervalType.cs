/*
 * Names the interval over which time series statistics are computed: day, week, month or year.
 */
namespace VO3.BusinessObjects.Interfaces
{
    public enum TimeSeriesStatisticsIntervalType
    {
        Day,
        Week,
        Month,
        Year
    }
}
