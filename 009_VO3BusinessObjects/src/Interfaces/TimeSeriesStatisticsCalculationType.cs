/*
 * Names the statistic computed over a time series interval: minimum, maximum, average or sum.
 */
namespace VO3.BusinessObjects.Interfaces
{
    public enum TimeSeriesStatisticsCalculationType
    {
        Min,
        Max,
        Avg,
        Sum
    }
}
