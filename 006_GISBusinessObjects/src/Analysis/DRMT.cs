/*
 * Interpolates sensor readings by inverse-distance weighting onto a Width by Height grid laid over
 * a boundary polygon. Construction simplifies the boundary, records its extents and keeps only the
 * cells that intersect the simplified outline. UpdateWeights must then give each kept cell one
 * weight per sensor, and CreateGridAndAverageValue combines values, listed in the same order as
 * those sensors, into a grid and an average. The cell list is the state these calls share.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NetTopologySuite.Geometries;
using NetTopologySuite.Simplify;
using GeoAPI = NetTopologySuite;

namespace GIS.BusinessObjects.Analysis
{
    public class DRMT
    {
        #region Private Classes

        /// <summary>
        /// X and Y are the cell's column and row in the output grid, Center its midpoint in
        /// boundary coordinates, and Weights holds one entry per sensor in sensor order.
        /// </summary>
        private class InterpCell
        {
            public int X { get; set; }
            public int Y { get; set; }
            public List<double> Weights { get; set; }
            public GeoAPI.Geometries.Coordinate Center {get; set;}
        }
        #endregion

        #region Properties
        public int Width { get; set; }
        public int Height { get; set; }

        private List<InterpCell> Cells { get; set; }
        public Polygon OriginalBoundary { get; set; }
        public Polygon SimplifiedBoundary { get; set; }
        private List<DRMTParameter> CurrentSensorLocations { get; set; }
        #endregion

        #region Extents
        /// <summary>
        /// Taken from the unsimplified boundary's envelope, while cells are laid over the
        /// simplified boundary's envelope, so the two can differ.
        /// </summary>
        public double xMin { get; private set; }
        public double xMax { get; private set; }
        public double yMin { get; private set; }
        public double yMax { get; private set; }
        #endregion

        #region Constructors
        public DRMT(int width, int height, List<ContourPoint> analysisBoundary)
        {
            Initialize(width, height, ContourPoint.ToPolygon(analysisBoundary));
        }
        public DRMT(int width, int height, Polygon analysisBoundary)
        {
            Initialize(width, height, analysisBoundary);
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Called after the rainfall events are loaded. This will calculate the interpolation weights for each cell
        /// in the grid (based upon each rain gauge location)
        /// </summary>
        /// <param name="sensorLocations"></param>
        public void UpdateWeights(List<DRMTParameter> sensorLocations)
        {
            bool sensorsChanged = false;

            // The new list counts as unchanged only when it has the same count and every position,
            // compared index by index, matches exactly.
            if (CurrentSensorLocations != null && sensorLocations != null && sensorLocations.Count == CurrentSensorLocations.Count)
            {
                int i = 0;
                for (; i < CurrentSensorLocations.Count; i++)
                {
                    if (CurrentSensorLocations[i].Lat != sensorLocations[i].Lat ||
                        CurrentSensorLocations[i].Long != sensorLocations[i].Long)
                    { 
                        break; 
                    }
                }
                //if we iterated through everything and we didnt break they are the same
                if (i == CurrentSensorLocations.Count)
                {
                    // The flag is true here when every position matched, which leads to the early
                    // return below.
                    sensorsChanged = true;
                }
            }

            //The weights havent updated do NOTHING
            if (sensorsChanged)
            {
                return;
            }
            
            // The list is held by reference, so passing the same instance after editing its
            // positions compares it with itself and skips recalculation.
            CurrentSensorLocations = sensorLocations;
            foreach (var cell in Cells)
            {
                cell.Weights = IdwCalculateWeights(sensorLocations, cell.Center);
            }
        }

        public void CreateGridAndAverageValue(List<double> values, ref double[,] grid, ref double averageValue)
        {
            // A new array replaces whatever the caller passed; cells outside the boundary keep the
            // -1 fill.
            grid = new double[Width, Height];
            try
            {
                for (int x = 0; x < Width; x++)
                    for (int y = 0; y < Height; y++)
                        grid[x, y] = -1;

                double totalSum = 0;
                foreach (var cell in Cells)
                {
                    // Negative interpolated values are clamped to zero before being stored and
                    // summed.
                    double val = Math.Max(0, CalculateWeightedAverage(values, cell.Weights));
                    grid[cell.X, cell.Y] = val;
                    totalSum += val;
                }
                // The average covers only cells inside the boundary; with no such cells the
                // floating-point division yields NaN instead of throwing.
                averageValue = (totalSum / Cells.Count);
            }
            catch (Exception)
            {
                // Reached, for non-empty values, when UpdateWeights has not run or weights are too
                // short; the grid keeps whatever was written before the failure.
                averageValue = 0;
            }
        }
        #endregion

        #region Private Methods
        private void Initialize(int width, int height, Polygon analysisBoundary)
        {
            Width = width;
            Height = height;
            OriginalBoundary = analysisBoundary;

            Envelope envelope = analysisBoundary.Envelope.EnvelopeInternal;

            // Tolerance is the envelope's shorter side divided by the grid width, e.g. a 5000 by
            // 3000 envelope with width 100 gives 30.
            double tolerance = Math.Min(envelope.Height, envelope.Width) / width;

            SimplifiedBoundary = DouglasPeuckerSimplifier.Simplify(analysisBoundary, tolerance) as Polygon;
            if (SimplifiedBoundary == null || SimplifiedBoundary.IsEmpty)
            {
                SimplifiedBoundary = OriginalBoundary;

            }

            xMin = envelope.MinX;
            xMax = envelope.MaxX;
            yMin = envelope.MinY;
            yMax = envelope.MaxY;

            InitilizeCells();
        }

        private void InitilizeCells()
        {
            Cells = new List<InterpCell>();
            Envelope envelope = SimplifiedBoundary.Envelope.EnvelopeInternal;

            // For an envelope 1000 wide and Width 10 each cell is 100 wide, so column 3 spans 300
            // to 400 past MinX with its centre at 350.
            double cellSizeW = envelope.Width / Width;
            double cellSizeH = envelope.Height / Height;

            GeometryFactory factory = new GeometryFactory();
            for (int i = 0; i < Width; i++)
            {
                for (int j = 0; j < Height; j++)
                {
                    double cellMinX = envelope.MinX + (i * cellSizeW);
                    double cellMinY = envelope.MinY + (j * cellSizeH);
                    var cellEnvelope = new Envelope(cellMinX, cellMinX + cellSizeW, cellMinY, cellMinY + cellSizeH);

                    var cellPolygon = factory.ToGeometry(cellEnvelope);
                    cellPolygon.SRID = 26917;

                    if (cellPolygon.Intersects(SimplifiedBoundary))
                    {
                        var newCell = new InterpCell();
                        newCell.X = i;
                        newCell.Y = j;
                        newCell.Center = cellEnvelope.Centre;
                        Cells.Add(newCell);
                    }
                }
            }
        }

        private List<double> IdwCalculateWeights(List<DRMTParameter> sensors, GeoAPI.Geometries.Coordinate cellCentre)
        {
            var weights = new List<double>();
            for (int i = 0; i < sensors.Count; i++)
            {
                // Long serves as X and Lat as Y; the distance is the planar segment length in the
                // coordinates' own units.
                var line = new LineString(new GeoAPI.Geometries.Coordinate[] { cellCentre, new GeoAPI.Geometries.Coordinate(sensors[i].Long, sensors[i].Lat) });
                line.SRID = 26917;

                double dist = line.Length;
                // Weight falls with the cube of distance: 10 gives 0.001 and 20 gives 0.000125,
                // one eighth; a sensor exactly at the centre gets a fixed 100000.
                double weight = dist > 0 ? (1 / Math.Pow(dist, 3)) : 100000;

                weights.Add(weight);
            }
            return weights;
        }

        private double CalculateWeightedAverage(List<double> values, List<double> weights)
        {
            double top = 0;
            double bottom = 0;
            // Loops over values, so weights needs at least as many entries; values 10 and 20 with
            // those weights give 0.0125 / 0.001125 ≈ 11.11, and zero total weight gives 0.
            for (int i = 0; i < values.Count; i++)
            {
                top += (values[i] * weights[i]);
                bottom += weights[i];
            }
            if (bottom > 0)
                return top / bottom;
            return 0;
        }
        #endregion
    }
}
