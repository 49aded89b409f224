/*
 * Sets the interval for summarising continuous results; Original = 0 comes first and is the
 * default, followed by day, week, month and year.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoDataSummaryIntervalType
    {
        Original,
        Day,
        Week,
        Month,
        Year,
    }
}
