using System;
using System.Collections.Generic;
using VO3.BusinessObjects.COtthymo;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects.Otthymo
{
    public class WaterQualitySeasonalTests
    {
        /// <summary>
        /// A season folds its monthly rows as the summary builds it: loads add up, average
        /// concentrations stay concentrations.
        /// </summary>
        [Fact]
        public void SeasonAveragesConcentrationsAndSumsLoads()
        {
            var months = new List<WaterQuality>
            {
                new WaterQualityMonthly { Month = 4, PeakFlowTime = new DateTime(2000, 4, 10), TSS = 5, TSSAvg = 10, TPAvg = 2 },
                new WaterQualityMonthly { Month = 5, PeakFlowTime = new DateTime(2000, 5, 10), TSS = 7, TSSAvg = 10, TPAvg = 2 },
            };

            var spring = new WaterQualitySeasonal(WaterQualitySeasonType.Spring, months);

            Assert.Equal(12f, spring.TSS);
            Assert.Equal(10f, spring.TSSAvg);
            Assert.Equal(2f, spring.TPAvg);
        }
    }
}
