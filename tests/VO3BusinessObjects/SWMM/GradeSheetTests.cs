using System;
using System.Data;
using System.IO;
using System.Linq;
using Excel;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects.SWMM
{
    public class GradeSheetTests
    {
        /// <summary>
        /// The shipped grade.xls, read as GeneratePredefinedRatingCurves reads it (its Application
        /// folder is the test host's here): a 2 % conduit's slope, as GenerateCaptureCurves hands it to
        /// GetRatingCurve, is a slope of the sheet, so it gets the sheet's 2 % curve as it stands.
        /// </summary>
        [Fact]
        public void TwoPercentConduitSlopeIsTheSheetsTwoPercentCurve()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../002_VO3/src/Resources/grade.xls");
            DataTable dt;
            using (FileStream stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                dt = ExcelReaderFactory.CreateBinaryReader(stream).AsDataSet().Tables[0];
            }
            decimal slope = Convert.ToDecimal(Math.Abs(2.0 / 100));

            var outflows = dt.Rows.Cast<DataRow>().Skip(1)
                .Where(dr => Convert.ToInt32(dr[2]) == 1 && Convert.ToDecimal(dr[3]) == slope)
                .Select(dr => Convert.ToDouble(dr[6])).ToList();

            Assert.Equal(new[] { 0.0046, 0.0204, 0.0446, 0.0757, 0.1131, 0.1561 }, outflows);
        }
    }
}
