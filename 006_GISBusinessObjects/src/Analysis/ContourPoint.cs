/*
 * Plain X/Y point type for analysis boundaries, with conversions to NetTopologySuite coordinates
 * and polygons. FromRainGauges builds a padded rectangular ring around gauge positions, Simplify
 * thins long point lists with Douglas-Peucker, and ToPolygon closes a list into a polygon, which
 * is how DRMT takes a point list as its boundary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NetTopologySuite.Geometries;
using NetTopologySuite.Simplify;

using GeoAPI = NetTopologySuite;

namespace GIS.BusinessObjects.Analysis
{
    public class ContourPoint
    {
        public ContourPoint() { }
        public ContourPoint(double x, double y)
        {
            X = x;
            Y = y;
        }
        public double X { get; set; }
        public double Y { get; set; }
        /// <summary>
        /// Compares coordinates exactly; since object.Equals is not overridden and IEquatable is
        /// not implemented, lists and dictionaries still compare ContourPoint instances by
        /// reference.
        /// </summary>
        public bool Equals(ContourPoint other)
        {
            if(other == null)
            {
                return false;
            }
            return (other.X == X && other.Y == Y);
        }
        public GeoAPI.Geometries.Coordinate ToDotSpatialCoordinate()
        {
            return new GeoAPI.Geometries.Coordinate(X, Y);
        }
        /// <summary>
        /// Pads the gauges' bounding box by .01 on each side and returns five points, the last
        /// repeating the first; for Long 10–12 and Lat 5–6 the first corner is (9.99, 4.99). An
        /// empty list gives an empty result.
        /// </summary>
        public static List<ContourPoint> FromRainGauges(List<DRMTParameter> rainGauges)
        {
            var points = new List<ContourPoint>();

            if(rainGauges.Count > 0)
            {
                double xMin = double.MaxValue;
                double xMax = double.MinValue;
                double yMin = double.MaxValue;
                double yMax = double.MinValue;
                for (int i = 0; i < rainGauges.Count; i++)
                {
                    xMin = Math.Min(rainGauges[i].Long, xMin);
                    xMax = Math.Max(rainGauges[i].Long, xMax);
                    yMin = Math.Min(rainGauges[i].Lat, yMin);
                    yMax = Math.Max(rainGauges[i].Lat, yMax);
                }

                points.Add(new ContourPoint { X = xMin - .01, Y = yMin - .01 });
                points.Add(new ContourPoint { X = xMin - .01, Y = yMax + .01 });
                points.Add(new ContourPoint { X = xMax + .01, Y = yMax + .01 });
                points.Add(new ContourPoint { X = xMax + .01, Y = yMin - .01 });
                points.Add(new ContourPoint { X = xMin - .01, Y = yMin - .01 });
            }

            return points;
        }
        public static List<ContourPoint> Simplify(List<ContourPoint> polygonPoints)
        {
            // Lists of 100 or fewer points come back as the same instance, not a copy.
            if(polygonPoints.Count <= 100)
            {
                return polygonPoints;
            }

            var polygon = new Polygon(new LinearRing(polygonPoints.Select(x => x.ToDotSpatialCoordinate()).ToArray()));
            polygon.SRID = 26917;

            // The tolerance is one hundredth of the square root of the area, e.g. an area of
            // 1,000,000 gives 10.
            double val = Math.Sqrt(polygon.Area)/100;
            var result = DouglasPeuckerSimplifier.Simplify(polygon, val) as Polygon;
            return result.Coordinates.Select(x => new ContourPoint(x.X, x.Y)).ToList();

        }
        public static Polygon ToPolygon(List<ContourPoint> polygonPoints)
        {
            var polyPoints = new CoordinateList(polygonPoints.Select(p => new GeoAPI.Geometries.Coordinate(p.X, p.Y)).ToArray());
            // Appends the first coordinate when the last differs, so callers may pass open or
            // closed lists.
            polyPoints.CloseRing();

            var polygon = new Polygon(new LinearRing(polyPoints.ToArray()));
            polygon.SRID = 26917;
            return polygon;
        }
    }
    
}
