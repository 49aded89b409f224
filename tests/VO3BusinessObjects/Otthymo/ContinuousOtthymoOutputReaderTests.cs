using System.IO;
using VO3.BusinessObjects.COtthymo;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects.Otthymo
{
    public class ContinuousOtthymoOutputReaderTests
    {
        /// <summary>
        /// The result views open timeseries.out and summary.out as soon as a continuous run has
        /// created them; a file the engine has not written to yet gives no result.
        /// </summary>
        [Fact]
        public void EmptyResultFilesGiveNoResult()
        {
            var path = Path.GetTempFileName();
            try
            {
                Assert.False(new ContinuousOtthymoOutputReader(path).HasResult);
                Assert.False(new ContinuousOtthymoMonthlySummaryReader(path).HasResult);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
