using System;
using System.IO;
using System.Linq;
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

        private string Write(string name, params string[] lines)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void ReadFile_Csv_FillsMissingStepsAfterTheThirdRow()
        {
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
            string path = Write("observed.dat", ";observed flows", "OUTLET",
                "01/01/2020 00:00 1.5", "01:15 2.5", "01/01/2020 00:30 9", "EMPTY");

            var series = CalibrationData.ReadFile(path).Single();

            Assert.Equal("OUTLET", series.Name);
            Assert.Equal(new[] { new DateTime(2020, 1, 1, 0, 0, 0), new DateTime(2020, 1, 1, 1, 15, 0) }, series.Collection.Select(e => e.DateTime));
            Assert.Equal(new[] { 1.5, 2.5 }, series.Collection.Select(e => e.Value));
        }
    }
}
