/*
 * Checks that LIDControl.PopulateProperties reads the numbers of a SURFACE line with point
 * decimals while the thread culture is de-DE.
 */
using System.Globalization;
using System.Threading;
using VO3.BusinessObjects.LID;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects
{
    public class LIDControlTests
    {
        [Fact]
        public void ASurfaceLineReadsPointDecimalsOnACommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var lid = LIDControl.CreateLID("LID1", "BC");

                // The tokens are the control name, the layer, and then five values that map in
                // order to storage depth, vegetation fraction, roughness, slope and swale side
                // slope.
                lid.PopulateProperties(new[] { "LID1", "SURFACE", "1.5", "0.1", "0.24", "2.5", "5" });

                Assert.Equal(new[] { 1.5m, 0.1m, 0.24m, 2.5m, 5m },
                    new[] { lid.SurfaceStorageDepth, lid.SurfaceVegetationVolumeFraction, lid.SurfaceSurfaceRoughness, lid.SurfaceSurfaceSlope, lid.SurfaceSwaleSideSlope });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
