using System;
using System.Globalization;
using System.Linq;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.SWMM;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects.SWMM
{
    public class TimeSeriesAndSchemaTests
    {
        /// <summary>
        /// A [TIMESERIES] line with a date, as ImportSWMM hands it on: its times are hours, whole
        /// or decimal, added to that date.
        /// </summary>
        [Fact]
        public void ADatedSeriesLineReadsItsTimesAsHours()
        {
            var series = new TimeSeries { Name = "TS1" };

            series.PopulateProperties(new[] { "TS1", "01/01/2000", "2", "0.5", "1.5", "0.7" });

            Assert.Equal(new[] { new DateTime(2000, 1, 1, 2, 0, 0), new DateTime(2000, 1, 1, 1, 30, 0) },
                series.TimeSeriesCollection.Select(entry => entry.DateTime).ToArray());
        }

        /// <summary>
        /// The total that DivertHyd writes for each row follows a diversion changed after it was read.
        /// </summary>
        [Fact]
        public void TheDivertTotalFollowsAChangedDiversion()
        {
            var flow = new DivertFlow { Diversion1 = 1m, Diversion2 = 2m };
            Assert.Equal(3m, flow.Total);

            flow.Diversion2 = 5m;

            Assert.Equal(6m, flow.Total);
        }

        /// <summary>
        /// An [OPTIONS] DRY_DAYS value reads the same under a culture with a comma decimal separator.
        /// </summary>
        [Fact]
        public void ARunReadsFractionalDryDaysUnderACommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var run = new RunSWMM(null);
                run.PopulateProperties(new[] { "DRY_DAYS", "2.5" });
                Assert.Equal(2.5, run.AntecedentDryDays);
                var runGroup = new RunGroupSWMM();
                runGroup.PopulateProperties(new[] { "DRY_DAYS", "2.5" });
                Assert.Equal(2.5, runGroup.AntecedentDryDays);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
