using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects
{
    public class ContinuousOtthymoTests
    {
        /// <summary>
        /// In Imperial the soil table gives inches for its mm columns and ft/hr for its m/hr
        /// columns, and leaves the vol/vol fractions as they are. Settings is set without its
        /// registry load, and the table is rebuilt for the test and dropped after it.
        /// </summary>
        [Fact]
        public void ImperialSoilTableConvertsEachColumnByItsOwnUnit()
        {
            var singleton = typeof(Settings).GetField("_singleton", BindingFlags.NonPublic | BindingFlags.Static);
            var table = typeof(Soil).GetField("_soilLookupTable", BindingFlags.NonPublic | BindingFlags.Static);
            var saved = singleton.GetValue(null);
            try
            {
                var settings = (Settings)FormatterServices.GetUninitializedObject(typeof(Settings));
                settings.Unit = Unit.Imperial;
                singleton.SetValue(null, settings);
                table.SetValue(null, null);

                Assert.Equal(0.437m, Soil.getTotalPorosity(SoilTextureType.Sand));
                Assert.Equal(0.062m, Soil.getFieldCapacity(SoilTextureType.Sand));
                Assert.Equal(113.76m, Math.Round(Soil.getSaturatedHydraulicConductivity(SoilTextureType.Sand), 2));
                Assert.Equal(1.929m, Math.Round(Soil.getWettingFrontSuctionHead(SoilTextureType.Sand), 3));
                Assert.Equal(0.0374m, Math.Round(Soil.getInfiltrationRate(SoilTextureType.Sand), 4));
                Assert.Equal(0.0164m, Math.Round(Soil.getSeepage(SoilTextureType.Sand), 4));
            }
            finally
            {
                singleton.SetValue(null, saved);
                table.SetValue(null, null);
            }
        }

        /// <summary>
        /// Over two years the summary's quality values are the mean of the yearly values, as the
        /// water balance gives, not the last year's.
        /// </summary>
        [Fact]
        public void QualitySummaryAveragesTheYears()
        {
            var summary = (WaterQualitySimulationSummaryContinuousOtthymo)FormatterServices.GetUninitializedObject(typeof(WaterQualitySimulationSummaryContinuousOtthymo));

            summary.CalculateYearMonthWaterQuality(new List<WaterQuality>
            {
                new WaterQualityMonthly { PeakFlowTime = new DateTime(2000, 6, 1), PeakFlow = 5, TPAvg = 2, TSSOutflow = 10 },
                new WaterQualityMonthly { PeakFlowTime = new DateTime(2001, 6, 1), PeakFlow = 3, TPAvg = 4, TSSOutflow = 30 },
            });

            Assert.Equal(3f, summary.TPAvg);
            Assert.Equal(20f, summary.TSSOutflow);
            Assert.Equal(5, summary.PeakFlow);
            Assert.Equal(new DateTime(2000, 6, 1), summary.PeakFlowTime);
        }
    }
}
