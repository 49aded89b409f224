/*
 * Tests how CalibrationData.ReadFile and CalibrationFile read observed series from CSV and
 * SWMM-style text files. They cover series naming, filling gaps, parsing that does not depend on
 * culture, and finishing when times repeat. Each test instance writes its files through Write into
 * its own temporary folder, which Dispose removes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VO3.BusinessObjects.SWMM;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects
{
    public class CalibrationDataTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public CalibrationDataTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Writes the lines to a file of that name in the test folder and returns the file's full
        /// path.
        /// </summary>
        private string Write(string name, params string[] lines)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void ReadFile_Csv_FillsMissingStepsAfterTheThirdRow()
        {
            // The rows are 15 minutes apart until a 45-minute jump to 01:15. The reader is
            // expected to fill 00:45 and 01:00 with double.MaxValue as missing values and to name
            // the series after the file.
            string path = Write("gauge.csv", "Time,Flow",
                "2020-01-01 00:00,1", "2020-01-01 00:15,2", "2020-01-01 00:30,3", "2020-01-01 01:15,4");

            var series = CalibrationData.ReadFile(path).Single();

            Assert.Equal("gauge.csv", series.Name);
            Assert.Equal(new[] { 1, 2, 3, double.MaxValue, double.MaxValue, 4 }, series.Collection.Select(e => e.Value));
            Assert.Equal(new DateTime(2020, 1, 1, 0, 45, 0), series.Collection[3].DateTime);
        }

        [Fact]
        public void ReadFile_SwmmSeries_ReadsNamedSeriesAndDropsEmptyOnes()
        {
            // The semicolon line is a comment and a lone word starts a named series. A time-only
            // line such as 01:15 takes the date of the line before it. The EMPTY series has no
            // rows and is not returned, so Single holds.
            string path = Write("observed.dat", ";observed flows", "OUTLET",
                "01/01/2020 00:00 1.5", "01:15 2.5", "01/01/2020 00:30 9", "EMPTY");

            var series = CalibrationData.ReadFile(path).Single();

            Assert.Equal("OUTLET", series.Name);
            Assert.Equal(new[] { new DateTime(2020, 1, 1, 0, 0, 0), new DateTime(2020, 1, 1, 1, 15, 0) }, series.Collection.Select(e => e.DateTime));
            Assert.Equal(new[] { 1.5, 2.5 }, series.Collection.Select(e => e.Value));
        }

        [Fact]
        public void ReadFile_OnACommaCulture_ReadsPointDecimalsAndSlashDates()
        {
            string dat = Write("observed.dat", "OUTLET", "01/01/2020 00:00 1.5", "00:15 2.5");
            string csv = Write("gauge.csv", "Time,Flow", "2020-01-01 00:00,1.5", "2020-01-01 00:15,2.5");
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma, so reading 1.5 as 1.5 shows that parsing ignores
            // the thread culture. The culture is restored in finally so that later tests on this
            // thread are not affected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var series = CalibrationData.ReadFile(dat).Single();
                Assert.Equal(new[] { new DateTime(2020, 1, 1, 0, 0, 0), new DateTime(2020, 1, 1, 0, 15, 0) }, series.Collection.Select(e => e.DateTime));
                Assert.Equal(new[] { 1.5, 2.5 }, series.Collection.Select(e => e.Value));
                Assert.Equal(new[] { 1.5, 2.5 }, CalibrationData.ReadFile(csv).Single().Collection.Select(e => e.Value));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task ReadFile_CsvWhoseFirstTwoRowsShareATime_Ends()
        {
            string path = Write("gauge.csv", "Time,Flow",
                "2020-01-01 00:00,1", "2020-01-01 00:00,2", "2020-01-01 00:15,3", "2020-01-01 00:30,4");

            // Equal first times give a zero step between rows. Reading on a task and racing it
            // against a 10-second delay turns a hang into a failed assertion.
            var read = Task.Run(() => CalibrationData.ReadFile(path));

            Assert.Same(read, await Task.WhenAny(read, Task.Delay(TimeSpan.FromSeconds(10))));
            Assert.Equal(new[] { 1.0, 2, 3, 4 }, (await read).Single().Collection.Select(e => e.Value));
        }

        [Fact]
        public void CalibrationFile_ReadsIdsWithPunctuationBlankLinesAndWholeValues()
        {
            // J_1 uses the elapsed form, day 0 at 1:30, which gives DateTime.MinValue plus 1.5
            // hours. J-2.a uses a calendar date. The IDs contain underscores, hyphens and dots,
            // and blank lines separate the series.
            string path = Write("depth.dat", ";Node depths", "J_1", "0 1:30 12.5", "", "J-2.a", "04/21/2004 12:30 3.25", "");
            var file = new CalibrationFile();
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(file.CheckFileFormat("Node", "Depth", new FileInfo(path)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // Results are keyed by object type, then variable, then ID, with the IDs in the order
            // they appear in the file.
            var depths = file.MeasuredDatas["Node"]["Depth"];
            Assert.Equal(new[] { "J_1", "J-2.a" }, depths.Keys);
            Assert.Equal(12.5, depths["J_1"].Single().Value);
            Assert.Equal(DateTime.MinValue.AddHours(1.5), depths["J_1"].Single().DateTime);
            Assert.Equal(3.25, depths["J-2.a"].Single().Value);
            Assert.Equal(new DateTime(2004, 4, 21, 12, 30, 0), depths["J-2.a"].Single().DateTime);
        }
    }
}
