/*
 * Checks DRMT's inverse-distance grid: two gauges sit on opposite corner cells of a 4 by 4 grid
 * over a 100 by 100 square, and the test checks the cell values and the grid average against the
 * gauges' readings.
 */
using System.Collections.Generic;
using GIS.BusinessObjects.Analysis;
using Xunit;

namespace VO3.Tests.GIS
{
    public class DRMTTests
    {
        [Fact]
        public void CreateGridAndAverageValue_WeighsEachCellByInverseDistanceToTheGauges()
        {
            var boundary = new List<ContourPoint>
            {
                new ContourPoint(0, 0), new ContourPoint(0, 100), new ContourPoint(100, 100), new ContourPoint(100, 0)
            };
            // Four cells each way over the square makes cells 25 wide, with centres at 12.5, 37.5,
            // 62.5 and 87.5.
            var drmt = new DRMT(4, 4, boundary);
            // The gauges stand on the centres of the two opposite corner cells.
            drmt.UpdateWeights(new List<DRMTParameter>
            {
                new DRMTParameter { SensorId = 1, Long = 12.5, Lat = 12.5 },
                new DRMTParameter { SensorId = 2, Long = 87.5, Lat = 87.5 }
            });

            double[,] grid = null;
            // These starting values must be replaced by the call.
            double average = -99;
            drmt.CreateGridAndAverageValue(new List<double> { 10, 20 }, ref grid, ref average);

            Assert.Equal(4, grid.GetLength(0));
            Assert.Equal(4, grid.GetLength(1));
            Assert.Equal(10, grid[0, 0], 6);
            Assert.Equal(20, grid[3, 3], 6);
            // Cells on the diagonal between the gauges are equally far from both.
            Assert.Equal(15, grid[1, 2], 6);
            // Cell (37.5, 37.5) lies 25√2 from the first gauge and 50√2 from the second, so its
            // value leans toward 10.
            Assert.InRange(grid[1, 1], 10, 15);
            // Mirroring a cell across the other diagonal swaps its distances to the two gauges, so
            // the two values of each such pair add up to 30 and the mean is 15.
            Assert.Equal(15, average, 6);
        }
    }
}
