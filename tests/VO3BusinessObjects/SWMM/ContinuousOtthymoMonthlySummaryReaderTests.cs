using System;
using System.IO;
using VO3.BusinessObjects.COtthymo;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects.SWMM
{
    // Reading the monthly records takes a Glyph, which cannot load under Mono: only the header
    // check that decides HasResult runs here.
    public class ContinuousOtthymoMonthlySummaryReaderTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "." + ContinuousOtthymoMonthlySummaryReader.DEFAULT_NAME);

        public void Dispose()
        {
            File.Delete(_file);
        }

        private void WriteSummary(int endMarker)
        {
            using (var w = new BinaryWriter(File.Create(_file)))
            {
                // Marker, version, revision, start year, start month, month count, time interval.
                foreach (var value in new[] { 1234, 1, 0, 2020, 5, 1, 3600 }) w.Write(value);
                for (int i = 0; i < 31; i++) w.Write(1f);
                w.Write(endMarker);
            }
        }

        [Fact]
        public void AcceptsASummaryThatEndsWithItsMarker()
        {
            WriteSummary(1234);

            Assert.True(new ContinuousOtthymoMonthlySummaryReader(_file).HasResult);
        }

        [Fact]
        public void RefusesATruncatedSummary()
        {
            WriteSummary(0);

            Assert.False(new ContinuousOtthymoMonthlySummaryReader(_file).HasResult);
        }
    }
}
