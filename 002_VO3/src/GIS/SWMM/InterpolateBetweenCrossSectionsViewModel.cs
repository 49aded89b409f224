/*
 * Builds new cross-section point features in a point layer by interpolating between two
 * user-selected cross sections. The Set methods copy the layer's current selection into
 * CrossSection1, CrossSection2 and Points. Each cross section is then turned into an ordered,
 * Z-aware polyline, and the first is reversed when that better matches the second's direction.
 * Both lines are split at their lowest vertex. The interpolation methods sample 51 positions along
 * both lines, blend them by a ratio and insert each result through a buffered insert cursor,
 * recording the new object IDs so Undo can delete the last run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using VALRENO.Common;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS.Layer;
using VO3.Properties;
using VO3.GIS;

namespace VO3.GIS.SWMM
{
    public class InterpolateBetweenCrossSectionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Object IDs of the features inserted by the most recent interpolation run. Each run
        /// clears the list first, so Undo only removes that run's features, and UndoEnabled is true
        /// while the list holds any.
        /// </summary>
        private List<int> _featureCreated = new List<int>();
        /// <summary>
        /// Pairs a point projected onto the seed line with its distance from the seed line's start,
        /// so GeneratePolyline can sort the vertices by their position across the section.
        /// </summary>
        private class PointDistance
        {
            public IPoint Point { get; set; }
            public double Distance { get; set; }
        }
        private ImportedLayer _layer;
        public ImportedLayer Layer { get { return _layer; } set { _layer = value; OnPropertyChanged("Layer"); } }
        /// <summary>
        /// Name of the attribute holding each point's elevation; it is read as Z from the selected
        /// points and written on every new feature.
        /// </summary>
        public string Field { get; set; }
        /// <summary>
        /// Optional attribute that receives a random name shared by all points of one generated
        /// section; when the layer has no such field, no label is written.
        /// </summary>
        public string LabelField { get; set; }
        /// <summary>
        /// How many sections InterpolateBetweenCrossSections creates between the two selected ones;
        /// it defaults to 5.
        /// </summary>
        public int NumberOfPoints { get; set; }
      
        public Scenario Scenario { get; set; } 

        public ObservableCollection<IFeature> CrossSection1 { get; set; }
        public ObservableCollection<IFeature> CrossSection2 { get; set; }
        public ObservableCollection<IFeature> Points { get; set; }
        public bool UndoEnabled { get {return _featureCreated.Count > 0;} }

        private IGeometryServer2 _geometryServer = new GeometryServerImplClass();

        /// <summary>
        /// Opened once when the view model is created and used only by CreateLineFeature as the
        /// location of its temporary feature classes.
        /// </summary>
        IWorkspace CreateLineFeatureScratchWorkspace = GISFunctions.OpenScratchWorkspace();

        public InterpolateBetweenCrossSectionsViewModel()
        {
            Scenario = Scenario.ActiveScenario;
            CrossSection1 = new ObservableCollection<IFeature>();
            CrossSection2 = new ObservableCollection<IFeature>();
            Points = new ObservableCollection<IFeature>();
            NumberOfPoints = 5;
        }


        /// <summary>
        /// Turns an unordered set of points into a cross-section line. The two points farthest
        /// apart fix its direction, and every point is projected onto the line between them and
        /// takes its elevation from Field as Z. The projections are joined in order of distance
        /// along that line. Returns null when fewer than two distinct locations exist, because the
        /// largest distance then stays 0 and no pair is chosen.
        /// </summary>
        public IPolyline GeneratePolyline(IEnumerable<IFeature> pointFeatures)
        {
            IPolyline result = null;

            double maximumDistance = 0;
            IFeature pointFeature1 = null;
            IFeature pointFeature2 = null;
            // Compares every pair, in both orders, so the cost grows with the square of the point
            // count; the strict greater-than keeps the first pair found on ties.
            foreach (var pointFeature in pointFeatures)
            {
                foreach (var pointFeature2_ in pointFeatures)
                {
                    var distance = GetDistanceBetweenPoints(pointFeature.Shape, pointFeature2_.Shape);
                    if (distance > maximumDistance)
                    {
                        pointFeature1 = pointFeature;
                        pointFeature2 = pointFeature2_;
                        maximumDistance = distance;
                    }
                }
            }

            var spatialReference = ((Layer.ArcLayer as IGeoDataset).SpatialReference);
            var zField = (Layer.ArcLayer as IFeatureLayer).FeatureClass.FindField(Field);

            var points = new List<PointDistance>();

            if (pointFeature1 != null)
            {
                IPolyline lineSeed = new PolylineClass();
                lineSeed.SpatialReference = spatialReference;
                (lineSeed as IPointCollection).AddPoint((pointFeature1.Shape as IPoint));
                (lineSeed as IPointCollection).AddPoint((pointFeature2.Shape as IPoint));
                foreach (var pointFeature in pointFeatures)
                {
                    IPoint pointOnPolyline = new PointClass();
                    double segmentDistance = Double.NaN;
                    double segmentOffset = Double.NaN;
                    bool bRightSide = false;

                    // Projects onto the seed segment without extension, so distances run from 0 at
                    // pointFeature1 to the seed length at pointFeature2; the stored vertex is the
                    // projection, not the original location.
                    lineSeed.QueryPointAndDistance(esriSegmentExtension.esriNoExtension, pointFeature.Shape as IPoint, false, pointOnPolyline, ref segmentDistance, ref segmentOffset, ref bRightSide);

                    double zValue = 0;
                    // A null or non-numeric elevation leaves zValue at 0 instead of failing.
                    Double.TryParse((pointFeature.get_Value(zField) ?? "").ToString(), out zValue);

                    (pointOnPolyline as IZAware).ZAware = true;
                    pointOnPolyline.Z = zValue;

                    points.Add(new PointDistance()
                    {
                        Distance = segmentDistance,
                        Point = pointOnPolyline
                    });
                }

                result = new PolylineClass();

                // Sorting by distance orders the vertices from pointFeature1 toward pointFeature2;
                // for example, projections at 12, 3 and 7 become 3, 7, 12.
                foreach (var item in points.OrderBy(item => item.Distance))
                {
                    (result as IPointCollection).AddPoint(item.Point);
                }
                (result as IZAware).ZAware = true;
                result.SpatialReference = spatialReference;
            }

            return result;
        }

        /// <summary>
        /// Returns the vertex with the smallest Z; on ties the earliest vertex wins, because only a
        /// strictly lower Z replaces it.
        /// </summary>
        public IPoint LowestPoint(IPolyline polyline)
        {
            var point = (polyline as IPointCollection).get_Point(0);
            
            for (int point_index = 1; point_index < (polyline as IPointCollection).PointCount; point_index++)
            {
                var pt = (polyline as IPointCollection).get_Point(point_index);
                if (pt.Z < point.Z)
                {
                    point = pt;
                }
            }

            return point;
        }

        /// <summary>
        /// With asRatio true, returns the position of the nearest point on the line as a fraction
        /// of its length, 0 at the start and 1 at the end; the interpolation methods use it this
        /// way to locate the lowest vertex.
        /// </summary>
        public double DistanceAlongPoint(IPolyline line, IPoint point, bool asRatio)
        {
            IPoint left = new PointClass();
            double dist = Double.NaN;
            double offset = Double.NaN;
            bool side = false;
            line.QueryPointAndDistance(esriSegmentExtension.esriExtendEmbedded, point, asRatio, left, ref dist, ref offset, ref side);
            
            return dist;
        }

        /// <summary>
        /// Planar length of the straight segment between the two geometries, which are read as
        /// points.
        /// </summary>
        public double GetDistanceBetweenPoints(IGeometry point1, IGeometry point2)
        {
            LineClass line = new LineClass();
            (line as ILine).SpatialReference = point1.SpatialReference;
            (line as ILine).PutCoords((point1 as IPoint), (point2 as IPoint));
            return ((ILine)line).Length;
        }

        /// <summary>
        /// Returns the Z-aware point at the given fraction along the segment from point1 to point2:
        /// 0 gives point1, 1 gives point2, and 0.25 gives a point a quarter of the way along with Z
        /// blended in the same proportion.
        /// </summary>
        private IPoint LinearInterpolatePoint(IPoint point1, IPoint point2, double ratio)
        {
            var polyline = new PolylineClass();
            polyline.SpatialReference = point1.SpatialReference;
            (polyline as IPointCollection).AddPoint(point1);
            (polyline as IPointCollection).AddPoint(point2);
            
            var result = new PointClass();

            (polyline as IZAware).ZAware = true;
            polyline.QueryPoint(esriSegmentExtension.esriNoExtension, ratio, true, result);

            return result;
        }

        /// <summary>
        /// Builds a copy with its vertices in reverse order, used to test whether the first cross
        /// section runs opposite to the second.
        /// </summary>
        private IPolyline InvertPolyline(IPolyline polyline)
        {
            var result = new PolylineClass();
            (result as IZAware).ZAware = true;
            result.SpatialReference = polyline.SpatialReference;
            for (int index = (polyline as IPointCollection).PointCount - 1; index >= 0; index--)
            {
                (result as IPointCollection).AddPoint((polyline as IPointCollection).get_Point(index));
            }

            return result;
        }

        /// <summary>
        /// Direction of the straight chord from the first vertex to the last, ignoring the vertices
        /// in between.
        /// </summary>
        private double GetPolylineAngle(IPolyline polyline)
        {
            LineClass line = new LineClass();
            line.PutCoords(polyline.FromPoint, polyline.ToPoint);
            return line.Angle;
        }

        /// <summary>
        /// Smallest angle between two directions, in the range 0 to π; for example, 350° and 10°
        /// differ by 340°, which folds to 20°.
        /// </summary>
        private static double AngleDifference(double angle1, double angle2)
        {
            var difference = Math.Abs(angle1 - angle2) % (2 * Math.PI);
            return difference > Math.PI ? 2 * Math.PI - difference : difference;
        }

        /// <summary>
        /// Extends each selected point into a full cross section. Each point gets a ratio from its
        /// distances to the two sections' lowest points, and a section shape is blended between the
        /// two lines at that ratio. The shape is then shifted so its lowest sample lands on the
        /// selected point with that point's elevation.
        /// </summary>
        public void InterpolateCrossSectionPoints()
        {
            IFeatureLayer layer = Layer == null ? null : (Layer.ArcLayer as IFeatureLayer);
            if (layer == null)
            {
                MessageBox.Show(Resources.INTERPOLATECROSSSECTION_E_LAYER, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }

            if (String.IsNullOrEmpty(Field))
            {
                MessageBox.Show(Resources.INTERPOLATECROSSSECTION_E_FIELD, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }

            if (CrossSection1.Count == 0 || CrossSection2.Count == 0 || Points.Count == 0)
            {
                MessageBox.Show(Resources.INTERPOLATECROSSSECTION_E_SELECTPOINTSCROSSECTION, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }

            var polyline1 = GeneratePolyline(CrossSection1);
            var polyline2 = GeneratePolyline(CrossSection2);
            // GeneratePolyline returns null for a selection with fewer than two distinct
            // locations, which is reported in the same way as an empty selection.
            if (polyline1 == null || polyline2 == null)
            {
                MessageBox.Show(Resources.INTERPOLATECROSSSECTION_E_SELECTPOINTSCROSSECTION, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }
            var invertedPolyline = InvertPolyline(polyline1);

            // Reverses the first line when its reversed chord points closer to the second line's
            // chord, so vertex 0 of both lines lies on the same side and fractions along them
            // correspond.
            if (AngleDifference(GetPolylineAngle(polyline1), GetPolylineAngle(polyline2)) > AngleDifference(GetPolylineAngle(invertedPolyline), GetPolylineAngle(polyline2)))
            {
                polyline1 = invertedPolyline;
            }

            var point1 = LowestPoint(polyline1);
            var point2 = LowestPoint(polyline2);

            // Fraction of each line's length at which its lowest vertex lies; the samples are
            // spread separately on each side of it.
            var distanceAlongLine1 = DistanceAlongPoint(polyline1, point1, true);
            var distanceAlongLine2 = DistanceAlongPoint(polyline2, point2, true);

            var zField = (Layer.ArcLayer as IFeatureLayer).FeatureClass.FindField(Field);
            // FindField returns -1 when LabelField is empty or absent from the layer, and that
            // value skips labelling below.
            var labelField = (Layer.ArcLayer as IFeatureLayer).FeatureClass.FindField(LabelField ?? "");

            _featureCreated.Clear();

            using (ComReleaser cr = new ComReleaser())
            {
            // Insert(true) requests a buffered cursor, so the inserts are written by the Flush
            // after the loop; ComReleaser releases the cursor when the using block ends.
            IFeatureCursor insertCursor = layer.FeatureClass.Insert(true);
            cr.ManageLifetime(insertCursor);

            foreach (var pointFeature in Points)
            {
                var distanceToPoint1 = GetDistanceBetweenPoints(point1, pointFeature.Shape);
                var distanceToPoint2 = GetDistanceBetweenPoints(point2, pointFeature.Shape);

                // Relative position between the two sections; for example, 30 units from the first
                // lowest point and 10 from the second gives 30 / 40 = 0.75.
                var ratio = distanceToPoint1 / (distanceToPoint1 + distanceToPoint2);

                IPoint origin1 = new PointClass();
                IPoint origin2 = new PointClass();

                polyline1.QueryPoint(esriSegmentExtension.esriNoExtension, distanceAlongLine1, true, origin1);
                polyline2.QueryPoint(esriSegmentExtension.esriNoExtension, distanceAlongLine2, true, origin2);
                // Interpolated lowest point at that ratio. The dx, dy and dz offsets of the
                // selected point from it move every sample of the section, so sample 25 lands
                // exactly on the selected point and takes its Z.
                var originalPoint = LinearInterpolatePoint(origin1, origin2, ratio);

                double pointZValue = 0;
                Double.TryParse((pointFeature.get_Value(zField) ?? "").ToString(), out pointZValue);

                var dx = (pointFeature.Shape as IPoint).X - originalPoint.X;
                var dy = (pointFeature.Shape as IPoint).Y - originalPoint.Y;
                var dz = pointZValue - originalPoint.Z;

                // Random name shared by all 51 points of this section so they can be grouped by
                // LabelField.
                var labelValue = Path.GetRandomFileName();

                // Takes 51 samples: i from 0 to 24 runs from the line start to the lowest vertex,
                // and i from 25 to 50 runs from the lowest vertex to the line end. For example,
                // with the lowest vertex at 0.4, i = 10 gives 0.16 and i = 35 gives 0.4 + 10 × 0.6
                // / 25 = 0.64.
                for (int i = 0; i <= 50; i++)
                {
                    origin1 = new PointClass();
                    origin2 = new PointClass();

                    double distance1 = (i < 25) ? (i * distanceAlongLine1) / 25 : distanceAlongLine1 + ((i - 25) * (1d - distanceAlongLine1) / 25); 
                    double distance2 = (i < 25) ? (i * distanceAlongLine2) / 25 : distanceAlongLine2 + ((i - 25) * (1d - distanceAlongLine2) / 25); 

                    polyline1.QueryPoint(esriSegmentExtension.esriNoExtension, distance1, true, origin1);
                    polyline2.QueryPoint(esriSegmentExtension.esriNoExtension, distance2, true, origin2);
                
                    var point = LinearInterpolatePoint(origin1, origin2, ratio);

                    point.X += dx;
                    point.Y += dy;
                    point.Z += dz;

                    var buffer = layer.FeatureClass.CreateFeatureBuffer();
                    buffer.set_Value(zField, point.Z);

                    if (labelField != -1)
                    {
                        // Any exception while writing the label is ignored, so the point is still
                        // inserted without it.
                        try
                        {
                            buffer.set_Value(labelField, labelValue);
                        }
                        catch (Exception) { }
                    }
                    buffer.Shape = point;

                    // Keeps the new object ID so Undo can find the feature.
                    _featureCreated.Add((int)insertCursor.InsertFeature(buffer));
                }
            }

            insertCursor.Flush();

            Layer.Refresh();            
            OnPropertyChanged("UndoEnabled");
            }
        }

        /// <summary>
        /// Creates NumberOfPoints sections evenly spaced between the two selected ones, with no
        /// shift. Each section uses the same 51-sample split at the lowest vertices as
        /// InterpolateCrossSectionPoints and places its points where the two lines blend at its
        /// ratio.
        /// </summary>
        public void InterpolateBetweenCrossSections()
        {
            IFeatureLayer layer = Layer == null ? null : (Layer.ArcLayer as IFeatureLayer);
            if (layer == null)
            {
                MessageBox.Show(Resources.INTERPOLATECROSSSECTION_E_LAYER, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }

            if (String.IsNullOrEmpty(Field))
            {
                MessageBox.Show(Resources.INTERPOLATECROSSSECTION_E_FIELD, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }

            if (CrossSection1.Count == 0 || CrossSection2.Count == 0)
            {
                MessageBox.Show(Resources.INTERPOLATECROSSSECTION_E_SELECTCROSSECTION, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }
            
            var polyline1 = GeneratePolyline(CrossSection1);
            var polyline2 = GeneratePolyline(CrossSection2);
            if (polyline1 == null || polyline2 == null)
            {
                MessageBox.Show(Resources.INTERPOLATECROSSSECTION_E_SELECTCROSSECTION, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }
            var invertedPolyline = InvertPolyline(polyline1);

            if (AngleDifference(GetPolylineAngle(polyline1), GetPolylineAngle(polyline2)) > AngleDifference(GetPolylineAngle(invertedPolyline), GetPolylineAngle(polyline2)))
            {
                polyline1 = invertedPolyline;
            }

            var point1 = LowestPoint(polyline1);
            var point2 = LowestPoint(polyline2);

            var distanceAlongLine1 = DistanceAlongPoint(polyline1, point1, true);
            var distanceAlongLine2 = DistanceAlongPoint(polyline2, point2, true);

            var zField = (Layer.ArcLayer as IFeatureLayer).FeatureClass.FindField(Field);
            var labelField = (Layer.ArcLayer as IFeatureLayer).FeatureClass.FindField(LabelField ?? "");

            _featureCreated.Clear();

            using (ComReleaser cr = new ComReleaser())
            {
                IFeatureCursor insertCursor = layer.FeatureClass.Insert(true);
                cr.ManageLifetime(insertCursor);

                for (int pointIndex = 0; pointIndex < NumberOfPoints; pointIndex++)
                {
                    var labelValue = Path.GetRandomFileName();
                    // The ratios exclude the two source sections; for example, NumberOfPoints 5
                    // gives 1/6, 2/6 and so on up to 5/6.
                    var ratio = (pointIndex + 1) * 1d / (NumberOfPoints + 1);

                    for (int i = 0; i <= 50; i++)
                    {
                        PointClass origin1 = new PointClass();
                        PointClass origin2 = new PointClass();

                        var distance1 = (i < 25) ? (i * distanceAlongLine1) / 25 : distanceAlongLine1 + ((i - 25) * (1d - distanceAlongLine1) / 25);
                        var distance2 = (i < 25) ? (i * distanceAlongLine2) / 25 : distanceAlongLine2 + ((i - 25) * (1d - distanceAlongLine2) / 25);

                        polyline1.QueryPoint(esriSegmentExtension.esriNoExtension, distance1, true, origin1);
                        polyline2.QueryPoint(esriSegmentExtension.esriNoExtension, distance2, true, origin2);

                        var point = LinearInterpolatePoint(origin1, origin2, ratio);

                        var buffer = layer.FeatureClass.CreateFeatureBuffer();
                        buffer.set_Value(zField, point.Z);

                        if (labelField != -1)
                        {
                            try
                            {
                                buffer.set_Value(labelField, labelValue);
                            }
                            catch (Exception) { }
                        }
                        buffer.Shape = point;

                        _featureCreated.Add((int)insertCursor.InsertFeature(buffer));
                    }
                }

                insertCursor.Flush();
                Layer.Refresh();              
                OnPropertyChanged("UndoEnabled");
            }
        }

        /// <summary>
        /// Replaces the first cross section with the layer's current selection; the collection is
        /// emptied even when no layer is set.
        /// </summary>
        public void SetCrossSection1()
        {
            CrossSection1.Clear();
            IFeatureLayer layer = Layer == null ? null : (Layer.ArcLayer as IFeatureLayer);
            if (layer != null)
            {
                foreach (var featurePoint in layer.GetSelectedFeatures())
                    CrossSection1.Add(featurePoint);
            }
            OnPropertyChanged("CrossSection1");
        }

        /// <summary>
        /// Same as SetCrossSection1, but fills the second cross section.
        /// </summary>
        public void SetCrossSection2()
        {
            CrossSection2.Clear();
            IFeatureLayer layer = Layer == null ? null : (Layer.ArcLayer as IFeatureLayer);
            if (layer != null)
            {
                foreach (var featurePoint in layer.GetSelectedFeatures())
                    CrossSection2.Add(featurePoint);
            }
            OnPropertyChanged("CrossSection2");
        }

        /// <summary>
        /// Replaces the points to extend with the layer's current selection, leaving the list empty
        /// when no layer is set.
        /// </summary>
        public void SetPoints()
        {
            Points.Clear();
            IFeatureLayer layer = Layer == null ? null : (Layer.ArcLayer as IFeatureLayer);
            if (layer != null)
            {
                foreach (var featurePoint in layer.GetSelectedFeatures())
                    Points.Add(featurePoint);
            }
            OnPropertyChanged("Points");
        }

        /// <summary>
        /// Deletes the features recorded by the last interpolation run by fetching each one by
        /// object ID. The list is then cleared even when no layer is set, so UndoEnabled turns
        /// false.
        /// </summary>
        public void Undo()
        {
            IFeatureLayer layer = Layer == null ? null : (Layer.ArcLayer as IFeatureLayer);
            if (layer != null)
            {
                GISFunctions.DeleteFeatures(_featureCreated.Select(item => layer.FeatureClass.GetFeature(item)));
                Layer.Refresh();
            }
            _featureCreated.Clear();
            OnPropertyChanged("UndoEnabled");
        }

        /// <summary>
        /// Creates a new polyline feature class in the scratch workspace and stores the shape as
        /// its only feature. Path.GetTempFileName creates an empty temporary file, and only its
        /// name is reused as the class name.
        /// </summary>
        public void CreateLineFeature(IPolyline shape)
        {
            var fileName = Path.GetFileNameWithoutExtension(Path.GetTempFileName());
            var featureClass = GISFunctions.CreateFeatureClass(CreateLineFeatureScratchWorkspace.PathName, fileName, esriGeometryType.esriGeometryPolyline, "", "Enabled", "DISABLED", shape.SpatialReference);
            
            (shape as IZAware).ZAware = true;

            IFeature feature = featureClass.CreateFeature();
            feature.Shape = shape;
            // If the first Store throws, it is tried once more; a second failure propagates to the
            // caller.
            try
            {
                feature.Store();
            }
            catch
            {
                // workaround http://forums.esri.com/Thread.asp?c=158&f=3039&t=293058
                feature.Store();
            }
        }
    }
}
