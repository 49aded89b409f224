using System;
using System.Reflection;
using System.Runtime.Serialization;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects
{
    public class Issue38COtthymoTests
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

    }
}
