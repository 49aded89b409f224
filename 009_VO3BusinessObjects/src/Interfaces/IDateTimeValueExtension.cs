/*
 * Summarizes and exports time series given as sequences of IDateTimeValue, treating
 * double.MaxValue as a missing value. YearlySummary groups by calendar year, while
 * YearMonthSummary, YearMonthDaySummary and YearWeekSummary walk the series in order, sum or
 * average each bucket, and mark a closed bucket missing when its valid count falls below a
 * tolerance derived from TimeStepMinute. MonthlySummary and AverageAnnual are built on top of
 * these summaries. ExportAESFile uses TimeStepMinute and the Is... type checks to choose line
 * width and field width, then writes fixed-width text lines, one day of values per line. Most
 * methods read the input several times (Count, First, Min, Max, loops), so the sequence must give
 * the same items on every pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.Data;

namespace VO3.BusinessObjects.Interfaces
{
    /// <summary>
    /// Extension methods for time series collection
    /// Only apply to Continuous Time Series list.
    /// </summary>
    public static class IDateTimeValueExtension
    {
        /// <summary>
        /// Compute the average annual value
        /// </summary>
        /// <param name="timeseries"></param>
        /// <param name="summaryType"></param>
        /// <returns></returns>
        public static double AverageAnnual(this IEnumerable<IDateTimeValue> timeseries, ContinouOtthymoDataSummaryType summaryType)
        {
            // An empty series returns -99 rather than throwing. Otherwise the result is the plain
            // mean of the yearly values, so each year weighs the same however many samples it has.
            // Years made only of missing values drop out because YearlySummary filters those items
            // before grouping.
            if (timeseries.Count() == 0) return -99;

            return timeseries.YearlySummary(summaryType).Average(item => item.Value);
        }

        /// <summary>
        /// Create a new time series grouped by year.
        /// </summary>
        /// <param name="timeseries"></param>
        /// <param name="summaryType"></param>
        /// <returns></returns>
        public static IEnumerable<IDateTimeValue> YearlySummary(this IEnumerable<IDateTimeValue> timeseries, ContinouOtthymoDataSummaryType summaryType)
        {
            // Returns null, not an empty sequence, for empty input, so callers must check for
            // null. Each group is keyed by 1 January of its year, and any summary type other than
            // Summation gives the mean.
            if (timeseries.Count() == 0) return null;
            return timeseries.Where(item => item.Value != double.MaxValue).GroupBy(item => new DateTime(item.DateTime.Year, 1, 1), (year,data) => new ContinuousOtthymoTimeSeries()
            {
                DateTime = year,
                Value = summaryType == ContinouOtthymoDataSummaryType.Summation ? data.Sum(d => d.Value) : data.Average(d => d.Value)
            });
        }

        /// <summary>
        /// Create a new time series grouped by month.
        /// </summary>
        /// <param name="timeseries"></param>
        /// <param name="summaryType"></param>
        /// <returns></returns>
        public static IEnumerable<IDateTimeValue> MonthlySummary(this IEnumerable<IDateTimeValue> timeseries,ContinouOtthymoDataSummaryType summaryType)
        {
            if (timeseries.Count() == 0) return null;
            // Builds a climatology. Each year/month value from YearMonthSummary, minus months
            // marked missing, is averaged across years per calendar month whatever summaryType is.
            // Year 2000 only carries the month, so two Januaries of 40 and 60 give one January
            // entry of 50, ordered January to December.
            return timeseries
                .YearMonthSummary(summaryType)
                .Where(item => item.Value != double.MaxValue)
                .GroupBy(item => item.DateTime.Month, (month,data) => new ContinuousOtthymoTimeSeries()
                {
                    DateTime = new DateTime(2000,month,1),
                    Value = data.Average(d => d.Value)
                }).OrderBy(item => item.DateTime.Month);
        }

        /// <summary>
        /// Create new time series grouped by year/month.
        /// </summary>
        /// <param name="timeseries"></param>
        /// <param name="summaryType"></param>
        /// <returns></returns>
        public static IEnumerable<IDateTimeValue> YearMonthSummary(this IEnumerable<IDateTimeValue> timeseries, ContinouOtthymoDataSummaryType summaryType)
        {
            // There is no empty check, and because this is an iterator its body runs only when
            // enumerated; First() then throws on an empty series. The first bucket is the first
            // item's month, so the series is read as sorted by time.
            var tsSum = new ContinuousOtthymoTimeSeries() { DateTime = new DateTime(timeseries.First().DateTime.Year, timeseries.First().DateTime.Month, 1) };
            double tsSumValue = 0;
            int tsSumCount = 0;
            // Samples per day less one, used as a per-day tolerance. For a 60-minute step, 1440/60
            // = 24 gives 23, so a 30-day month needs at least 23 × 30 = 690 valid values out of
            // 720. A single-timestamp series makes TimeStepMinute return 0, and converting the
            // resulting infinity throws OverflowException.
            double tsSumCountMax = Convert.ToInt32(1440/(double)timeseries.TimeStepMinute()) - 1;
            DateTime nextMonth = new DateTime(timeseries.First().DateTime.Year,timeseries.First().DateTime.Month,1).AddMonths(1);
            foreach (var item in timeseries)
            {
                
                // The first item at or past the boundary closes the open bucket. The label then
                // moves forward one month per closing, not to the item's own month.
                if (item.DateTime >= nextMonth)                
                {
                    // A closed month with no valid values, or fewer than the tolerance allows, is
                    // emitted as double.MaxValue so later filters treat it as missing.
                    if (tsSumCount == 0 || tsSumCount < tsSumCountMax * DateTime.DaysInMonth(tsSum.DateTime.Year,tsSum.DateTime.Month))
                        yield return new ContinuousOtthymoTimeSeries() { DateTime = tsSum.DateTime, Value = double.MaxValue };
                    else
                        yield return new ContinuousOtthymoTimeSeries() { DateTime = tsSum.DateTime, Value = summaryType == ContinouOtthymoDataSummaryType.Summation ? tsSumValue : tsSumValue / tsSumCount };

                    // Reset before counting, so the crossing item is added to the new month below,
                    // not the old one.
                    tsSumValue = 0;
                    tsSumCount = 0;
                    tsSum.DateTime = nextMonth;
                    nextMonth = nextMonth.AddMonths(1);
                }

                // double.MaxValue items add nothing to the sum or to the count used for the mean.
                if (item.Value != double.MaxValue)
                {
                    tsSumValue += item.Value;
                    tsSumCount += 1;
                }
            }
            // The last bucket skips the completeness test, so a partial final month still gets a
            // value unless it has no valid items at all.
            if (tsSumCount == 0) yield return new ContinuousOtthymoTimeSeries() { DateTime = tsSum.DateTime, Value = double.MaxValue };
            else yield return new ContinuousOtthymoTimeSeries() { DateTime = tsSum.DateTime, Value = summaryType == ContinouOtthymoDataSummaryType.Summation ? tsSumValue : tsSumValue / tsSumCount };

        }

        /// <summary>
        /// Create new time series grouped by year/month/day.
        /// </summary>
        /// <param name="timeseries"></param>
        /// <param name="summaryType"></param>
        /// <returns></returns>
        public static IEnumerable<IDateTimeValue> YearMonthDaySummary(this IEnumerable<IDateTimeValue> timeseries, ContinouOtthymoDataSummaryType summaryType)
        {
            // Same walk as YearMonthSummary with one-day buckets, and First() throws on empty
            // input once enumeration starts.
            var tsSum = new ContinuousOtthymoTimeSeries() { DateTime = new DateTime(timeseries.First().DateTime.Year, timeseries.First().DateTime.Month, timeseries.First().DateTime.Day) };
            double tsSumValue = 0;
            int tsSumCount = 0;
            // For a 5-minute step this is 288 − 1 = 287, so a day needs at least 287 valid values.
            // For a daily step it is 0, so a day is missing only when its single value is.
            double tsSumCountMax = Convert.ToInt32(1440 / (double)timeseries.TimeStepMinute()) - 1;
            DateTime nextDay = new DateTime(timeseries.First().DateTime.Year, timeseries.First().DateTime.Month, timeseries.First().DateTime.Day).AddDays(1);
            foreach (var item in timeseries)
            {

                // As with months, the label advances one day each time a boundary is crossed.
                if (item.DateTime >= nextDay)
                {
                    if (tsSumCount == 0 || tsSumCount < tsSumCountMax)
                        yield return new ContinuousOtthymoTimeSeries() { DateTime = tsSum.DateTime, Value = double.MaxValue };
                    else
                        yield return new ContinuousOtthymoTimeSeries() { DateTime = tsSum.DateTime, Value = summaryType == ContinouOtthymoDataSummaryType.Summation ? tsSumValue : tsSumValue / tsSumCount };

                    tsSumValue = 0;
                    tsSumCount = 0;
                    tsSum.DateTime = nextDay;
                    nextDay = nextDay.AddDays(1);
                }

                if (item.Value != double.MaxValue)
                {
                    tsSumValue += item.Value;
                    tsSumCount += 1;
                }
            }
            // The final day, like the final month, is emitted without the completeness test.
            if (tsSumCount == 0) yield return new ContinuousOtthymoTimeSeries() { DateTime = tsSum.DateTime, Value = double.MaxValue };
            else yield return new ContinuousOtthymoTimeSeries() { DateTime = tsSum.DateTime, Value = summaryType == ContinouOtthymoDataSummaryType.Summation ? tsSumValue : tsSumValue / tsSumCount };

        }

        /// <summary>
        /// Create new time series grouped by year/week.
        /// </summary>
        /// <param name="timeseries"></param>
        /// <param name="summaryType"></param>
        /// <returns></returns>
        public static IEnumerable<IDateTimeValue> YearWeekSummary(this IEnumerable<IDateTimeValue> timeseries, ContinouOtthymoDataSummaryType summaryType)
        {
            double tsSumValue = 0;
            int tsSumCount = 0;
            // The weekly threshold below is seven days of this tolerance, for example 23 × 7 = 161
            // for hourly data.
            int tsSumCountMax = Convert.ToInt32(1440 / (double)timeseries.TimeStepMinute()) - 1;
            DayOfWeek dayOfWeek = timeseries.First().DateTime.DayOfWeek;
            DateTime lastDateTime = timeseries.First().DateTime;
            foreach (var item in timeseries )
            {

                // A week closes on the first item that falls on a Monday after a change of day.
                // Its date is that Monday minus seven days. The week still open when the loop ends
                // is emitted after the loop, dated on its Monday.
                if (item.DateTime.DayOfWeek != dayOfWeek && item.DateTime.DayOfWeek == DayOfWeek.Monday)
                {
                    // A first week that starts mid-series is held to the full seven-day threshold.
                    // Hourly data starting on a Thursday has 96 values by Monday, below 161, so
                    // that opening week is emitted as double.MaxValue. Note the summary test here:
                    // only Average divides, and every other type gives the total.
                    if (tsSumCount == 0 || tsSumCount < tsSumCountMax * 7)
                        yield return new ContinuousOtthymoTimeSeries() { DateTime = item.DateTime.AddDays(-7), Value = double.MaxValue };
                    else
                        yield return new ContinuousOtthymoTimeSeries() {
                            DateTime = item.DateTime.AddDays(-7),
                            Value = summaryType == ContinouOtthymoDataSummaryType.Average ? tsSumValue / tsSumCount : tsSumValue
                        };

                    // The Monday item that closed the week is added to the new week just below.
                    tsSumValue = 0;
                    tsSumCount = 0;
                }

                // dayOfWeek is updated on every item, so only the first Monday item closes the week.
                dayOfWeek = item.DateTime.DayOfWeek;
                // Remembered so the still-open week can be dated after the loop.
                lastDateTime = item.DateTime;
                if (item.Value != double.MaxValue)
                {
                    tsSumValue += item.Value;
                    tsSumCount += 1;
                }
            }
            // DayOfWeek counts Sunday as 0, so (d + 6) % 7 is the number of days since Monday:
            // Wednesday 3 gives 2, Sunday 0 gives 6, Monday 1 gives 0. Unlike weeks closed in the
            // loop, which keep the time of day of the Monday item, this date is at midnight.
            DateTime weekStart = lastDateTime.Date.AddDays(-(((int)lastDateTime.DayOfWeek + 6) % 7));
            // The last, possibly partial, week also skips the completeness test.
            if (tsSumCount == 0) yield return new ContinuousOtthymoTimeSeries() { DateTime = weekStart, Value = double.MaxValue };
            else yield return new ContinuousOtthymoTimeSeries() { DateTime = weekStart, Value = summaryType == ContinouOtthymoDataSummaryType.Average ? tsSumValue / tsSumCount : tsSumValue };
        }

        /// <summary>
        /// Find the start time.
        /// </summary>
        /// <param name="timeseries"></param>
        /// <returns></returns>
        public static DateTime? StartingTime(this IEnumerable<IDateTimeValue> timeseries)
        {
            // Null on empty input. Min scans every item, so the result does not depend on order.
            if (timeseries.Count() == 0) return null;

            return timeseries.Min(item => item.DateTime);
        }

        /// <summary>
        /// Find the ending time.
        /// </summary>
        /// <param name="timeseries"></param>
        public static DateTime? EndingTime(this IEnumerable<IDateTimeValue> timeseries)
        {

            // Null on empty input. Like StartingTime, Max scans every item.
            if (timeseries.Count() == 0) return null;

            return timeseries.Max(item => item.DateTime);
        }

        /// <summary>
        /// Compute the total duration in hour.
        /// </summary>
        /// <param name="timeseries"></param>
        /// <returns></returns>
        public static double TotalDurationHour(this IEnumerable<IDateTimeValue> timeseries)
        {
            var start = timeseries.StartingTime();
            var end = timeseries.EndingTime();

            // Only an empty series leaves these null, and it gives 0 hours.
            if ((!start.HasValue) || (!end.HasValue)) return 0;

            // Span from earliest to latest item, for example 00:00 on one day to 12:00 two days
            // later gives 60 hours.
            return end.Value.Subtract(start.Value).TotalHours;
            
        }

        /// <summary>
        /// Compute the time step in minute.
        /// </summary>
        /// <param name="timeseries"></param>
        public static double TimeStepMinute(this IEnumerable<IDateTimeValue> timeseries)
        {
            // A zero span returns 0 without walking the items; this covers an empty series, a
            // single item, or items sharing one timestamp.
            if (TotalDurationHour(timeseries) <= 0) return 0;

            double timeStepMinute = double.MaxValue;
            var prevDateTime = DateTime.MinValue;
            foreach (var item in timeseries)
            {
                // DateTime.MinValue means no previous item has been seen yet, so the first item
                // only sets prevDateTime.
                if (prevDateTime > DateTime.MinValue)
                    timeStepMinute = Math.Min(timeStepMinute, item.DateTime.Subtract(prevDateTime).TotalMinutes);
                prevDateTime = item.DateTime;
            }
            // The smallest gap between neighbours in enumeration order. Items at 00:00, 00:05 and
            // 00:15 give 5, so one missing sample does not widen the step.
            return timeStepMinute;
        }

        /// <summary>
        /// Is this a collection of temperature time series?
        /// </summary>
        /// <param name="timeseries"></param>
        /// <returns></returns>
        public static bool IsDailyTemperature(this IEnumerable<IDateTimeValue> timeseries)
        {
            // TimeStepMinute is 0 for an empty series, so the later First() never runs on empty
            // input. Only the first item's runtime type is checked.
            return timeseries.TimeStepMinute() == 1440
                && timeseries.Count() > 0
                && (timeseries.First() as TemperatureTimeSeries) != null;
        }

        /// <summary>
        /// Is this a collection of flow time series ?
        /// </summary>
        /// <param name="timeseries"></param>
        /// <returns></returns>
        public static bool IsFlow(this IEnumerable<IDateTimeValue> timeseries)
        {
            // The Count() guard keeps First() from throwing on empty input.
            return timeseries.Count() > 0
                && (timeseries.First() as FlowTimeSeries) != null;
        }

        /// <summary>
        /// Is this a collection of preciptation timeseries ?
        /// </summary>
        /// <param name="timeseries"></param>
        /// <returns></returns>
        public static bool IsPrecipitation(this IEnumerable<IDateTimeValue> timeseries)
        {
            // There is no empty guard here, so First() throws InvalidOperationException on an
            // empty series.
            return (timeseries.First() as StormTimeSeries) != null;
        }

        /// <summary>
        /// Is this a collection of evaporation timeseries ?
        /// </summary>
        /// <param name="timeseries"></param>
        /// <returns></returns>
        public static bool IsEvaporation(this IEnumerable<IDateTimeValue> timeseries)
        {
            // Same as IsPrecipitation, checked against EvaporationTimeSeries.
            return (timeseries.First() as EvaporationTimeSeries) != null;
        }

        /// <summary>
        /// Export time series to USEPA AES file format. See documentation: AES File Format File AES.doc
        /// </summary>
        /// <param name="timeseries">Time series collection</param>
        /// <param name="aesFile">AES file name</param>
        public static void ExportAESFile(this IEnumerable<IDateTimeValue> timeseries, string aesFile,
            DateTime? startAnalysisOn = null, DateTime? endAnalysisOn = null)
        {
            int numColumns = 0; // number of values per line, less one
            int decimalPlace = (timeseries.IsDailyTemperature() ? 6 : 4);   // four decimal place or six if daily temperature time series.
            // decimalPlace is the width in characters of each value field. Later rules win: flow
            // here, then the step-specific precipitation widths, then groundwater and flow again
            // after the switch.
            if (timeseries.IsFlow()) decimalPlace = 5;
            int timeStep = Convert.ToInt32(timeseries.TimeStepMinute());
            // Only these six steps are accepted, and each line holds one day of samples, for
            // example 288 − 1 = 287 for 5 minutes. Any other step throws before the output file is
            // opened, so no file is created or overwritten.
            switch (timeStep)
            {
                case 5:
                    numColumns = 287;
                    if (timeseries.IsPrecipitation()) decimalPlace = 3;
                    break;
                case 10:
                    numColumns = 143;
                    break;
                case 15:
                    numColumns = 95;
                    break;
                case 20:
                    numColumns = 71;
                    break;
                case 60:
                    numColumns = 23;
                    break;
                case 1440:
                    numColumns = 0;
                    if (timeseries.IsPrecipitation()) decimalPlace = 6;
                    break;
                default:
                    throw new Exception("Doesn't support time step as " + timeStep.ToString() + " minutes.");
            }
            // Values are scaled by this factor and written as whole numbers, so the file stores
            // implied decimals: one by default, four for groundwater and flow series.
            int multiply = 10;

            if ((timeseries.Count() > 0) && ((timeseries.First() as GroundwaterTimeSeries) != null))
            {
                decimalPlace = 8;
                multiply = 10000;
            }
            if ((timeseries.Count() > 0) && ((timeseries.First() as FlowTimeSeries) != null))
            {
                decimalPlace = 5;
                multiply = 10000;
            }


            int columnCount = 0; // number of values in a line
            DateTime theDate;
            string yyMMdd;  // to store date
            double mean = 0, maximum = 0;
            string HydroID = "123";
            string theString = String.Empty;
            // Each written line is this prefix, the yyMMdd date, HydroID and then the value
            // fields, with no separators.
            string prefix = "20081204".PadLeft(8);

            // formats used to avoid writing the decimal point
            string zeroFormat = "";
            string decimalFormat = "";
            // With decimalPlace 4 these are "000" and "0000". Then 1.23 × 10 = 12.3 formats as
            // "0012" and −1.5 × 10 = −15 as "-015", so both fill four characters while the
            // magnitude fits.
            zeroFormat = "".PadRight(decimalPlace - 1, '0');  // one digit less to leave room for the minus sign.
            decimalFormat = "".PadRight(decimalPlace, '0');

            // Lets the first day close at its last time slot even when the series starts mid-day.
            bool isFirstDay = true;
            DateTime lastItemDate = DateTime.MinValue;

            // StreamWriter creates or overwrites the file. The finally block disposes it, so
            // buffered lines are flushed and the handle is released even if writing throws.
            StreamWriter writer = new StreamWriter(aesFile);
            try
            {
                foreach (var item in timeseries)
                {
                    // Both bounds compare against midnight of the given dates: items before the
                    // start date are skipped. On the end date only an item at exactly 00:00 is
                    // kept, since anything later that day is greater than its Date.
                    if (startAnalysisOn != null)
                        if (item.DateTime < startAnalysisOn.Value.Date) continue;
                    if (endAnalysisOn != null)
                        if (item.DateTime > endAnalysisOn.Value.Date) continue;

                    // The written values come from Value1, plus Value2 for daily temperature, not
                    // from Value.
                    mean = item.Value1;
                    maximum = item.Value2;
                    lastItemDate = item.DateTime;

                    // A line is written when the item arriving with columnCount equal to
                    // numColumns adds the last field. Each line therefore holds numColumns + 1
                    // values and is dated by that item, and daily data writes one line per item.
                    // The second test closes the first day early: for hourly data starting at
                    // 18:00, 23:00 + 60 minutes is the next midnight, so that line has six values.
                    if ((numColumns == columnCount)
                        || ((!timeseries.IsDailyTemperature() && isFirstDay)
                        && item.DateTime.AddMinutes(timeStep) == item.DateTime.Date.AddDays(1)))
                    {
                        theDate = item.DateTime;
                        // Substring(2) keeps the last two digits of a four-digit year.
                        yyMMdd = theDate.Year.ToString().Substring(2).PadLeft(2, '0') + theDate.Month.ToString().PadLeft(2, '0') + theDate.Day.ToString().PadLeft(2, '0');

                        theString = theString + (mean * multiply).ToString(Math.Round(mean * multiply) >= 0 ? decimalFormat : zeroFormat);
                        if (timeseries.IsDailyTemperature())
                            theString = theString + (maximum * multiply).ToString(Math.Round(maximum * multiply) >= 0 ? decimalFormat : zeroFormat);

                        // Pad in front with zeroes if too short/
                        int PadCount = (decimalPlace * (numColumns + 1)) - theString.Length;
                        // Left zeros make a short first line full width. The six-value hourly line
                        // of width 4 gets 96 − 24 = 72 zeros, the same as 18 zero fields in front.
                        // Daily temperature lines carry two values in a one-value width, so the
                        // count is negative and nothing is added.
                        if (PadCount > 0)
                            theString = String.Empty.PadLeft(PadCount, '0') + theString;
                        writer.WriteLine(prefix + yyMMdd + HydroID + theString);
                        theString = string.Empty;
                        columnCount = 0;
                        isFirstDay = false;
                    }
                    else
                    {
                        // Values before the closing item are only appended. Lines are written only
                        // by the closing item and by the tail fill below.
                        theString = theString + (mean * multiply).ToString(mean >= 0 ? decimalFormat : zeroFormat);
                        columnCount++;
                    }
                }

                // fill up the rest
                if ((columnCount > 0) && (columnCount <= numColumns))
                {
                    for (int i = 0; i < ((numColumns + 1) - columnCount); i++)
                    {
                        mean = 0;
                        theString = theString + (mean * multiply).ToString(mean >= 0 ? decimalFormat : zeroFormat);
                    }

                    theDate = lastItemDate;
                    yyMMdd = theDate.Year.ToString().Substring(2).PadLeft(2, '0') + theDate.Month.ToString().PadLeft(2, '0') + theDate.Day.ToString().PadLeft(2, '0');

                    writer.WriteLine(prefix + yyMMdd + HydroID + theString);
                    theString = string.Empty;
                    columnCount = 0;
                }

            }

            finally
            {
                writer.Dispose();
            }
        }
    }
}
