/*
 * Checks that SimplifyLine cuts five points down to three by dropping, one at a time, the point
 * whose triangle with its neighbours has the least area.
 */
using System.Linq;
using GIS.BusinessObjects;
using Xunit;

namespace VO3.Tests.GIS
{
    public class SimplifyLineTests
    {
        [Fact]
        public void Simplify_RemovesSmallestTrianglesUntilAskedCountRemains()
        {
            var simplifyLine = new SimplifyLine(3);
            simplifyLine.AddValue(0, 0);
            simplifyLine.AddValue(1, 0.1);
            simplifyLine.AddValue(2, 0);
            simplifyLine.AddValue(3, 6);
            simplifyLine.AddValue(5, 0);

            var points = simplifyLine.Simplify().ToList();

            // (1,0.1) goes first (area 0.1), then (2,0) (area 6 against the spike's 9).
            Assert.Equal(new double[] { 0, 3, 5 }, points.Select(p => p.X).ToArray());
            // The end points stay, and so does the spike with a y of 6.
            Assert.Equal(new double[] { 0, 6, 0 }, points.Select(p => p.Y).ToArray());
        }
    }
}
