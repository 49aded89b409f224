/*
 * Tests the IDateTimeValue summary extensions (monthly, weekly and daily) and the AES export on
 * generated series, with double.MaxValue as the missing marker. Series builds one DataValue for
 * every step from the start time to the end time, both included, so each test can mark chosen
 * times as missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.Interfaces;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects
{
    public class IDateTimeValueExtensionTests
    {
        private const double Missing = double.MaxValue;

        private static List<IDateTimeValue> Series(DateTime from, DateTime to, TimeSpan step, Func<DateTime, double> value)
        {
            var series = new List<IDateTimeValue>();
            for (var t = from; t <= to; t += step)
                series.Add(new DataValue(t, value(t)));
            return series;
        }

        [Fact]
        public void MonthlyAverageLeavesOutAnIncompleteMonth()
        {
            // January 2020 is complete, January 2021 half missing.
            var series = Series(new DateTime(2020, 1, 1), new DateTime(2021, 2, 1), TimeSpan.FromHours(1),
                t => t.Year == 2021 && t.Month == 1 && t.Day > 15 ? Missing : 1);

            // All hourly values are 1, so the expected average of 1 shows that the marker values
            // of the incomplete January 2021 are not mixed into the January result.
            var january = series.MonthlySummary(ContinouOtthymoDataSummaryType.Average).First(item => item.DateTime.Month == 1);

            Assert.Equal(1, january.Value);
        }

        [Fact]
        public void WeeksCloseOnceAMondayAndTheLastWeekIsKept()
        {
            // Two hourly weeks from Monday 6 January 2020; the second Monday is missing.
            var series = Series(new DateTime(2020, 1, 6), new DateTime(2020, 1, 19, 23, 0, 0), TimeSpan.FromHours(1),
                t => t.Date == new DateTime(2020, 1, 13) ? Missing : 1);

            var weeks = series.YearWeekSummary(ContinouOtthymoDataSummaryType.Summation)
                .Select(item => Tuple.Create(item.DateTime, item.Value)).ToList();

            // The first week sums 7 × 24 hourly ones to 168. The second week loses its 24 missing
            // Monday hours, giving 168 − 24 = 144, and it is kept even though no later Monday
            // closes it.
            Assert.Equal(new[] { Tuple.Create(new DateTime(2020, 1, 6), 168.0), Tuple.Create(new DateTime(2020, 1, 13), 144.0) }, weeks);
        }

        [Fact]
        public void DailySeriesGivesTheMarkerForAnAllMissingDayWeekAndMonth()
        {
            // January 2020 missing, February present.
            var series = Series(new DateTime(2020, 1, 1), new DateTime(2020, 3, 1), TimeSpan.FromDays(1),
                t => t.Month == 1 ? Missing : 1);

            // A day, week or month with only missing values is expected to give the marker, not a
            // sum of zero.
            Assert.Equal(Missing, series.YearMonthDaySummary(ContinouOtthymoDataSummaryType.Summation).First().Value);
            Assert.Equal(Missing, series.YearWeekSummary(ContinouOtthymoDataSummaryType.Summation).First().Value);
            Assert.Equal(Missing, series.YearMonthSummary(ContinouOtthymoDataSummaryType.Summation).First().Value);
        }

        [Fact]
        public void AesExportDatesItsLastLineWithinTheExportedRange()
        {
            string file = Path.GetTempFileName();
            try
            {
                var series = Series(new DateTime(2020, 1, 1), new DateTime(2020, 1, 3, 23, 0, 0), TimeSpan.FromHours(1), t => 1);

                // The hourly values run to the end of 3 January, but the export ends at 2 January
                // 12:00, so no line may be dated 3 January.
                series.ExportAESFile(file, null, new DateTime(2020, 1, 2, 12, 0, 0));

                // Prefix (8), yyMMdd, then the values: a full 1 January line and a partial one for 2 January.
                Assert.Equal(new[] { "200101", "200102" }, File.ReadAllLines(file).Select(line => line.Substring(8, 6)));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
