/*
 * Builds a 3D breakline in a line layer by walking a drawn polyline and snapping each vertex to
 * the nearest feature of a point layer. Each stretch of the polyline between two consecutive
 * snapped points gets Z values interpolated from those points' PointField values.
 * InterpolateBreakLine needs LineLayer, PointLayer and PointField set first. It reprojects the
 * input into the line layer's spatial reference, stitches the stretches into one Z-aware line and
 * inserts it. Object IDs of inserted lines are kept in _featureCreated, which drives UndoEnabled
 * and Undo (newest first) and is trimmed when selected lines are deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using VALRENO.Common;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using VO3.BusinessObjects.GIS.Layer;
using GIS.BusinessObjects;
using VO3.BusinessObjects;
using ESRI.ArcGIS.ADF;
using System.Windows;
using VO3.Properties;

namespace VO3.GIS.SWMM
{
    public class InterpolateBreaklinesViewModel : ViewModelBase
    {
        #region Properties
        ImportedLayer _pointLayer = null;
        ImportedLayer _lineLayer = null;
        public ImportedLayer PointLayer { get { return _pointLayer; } set { _pointLayer = value; OnPropertyChanged("PointLayer"); } }
        public ImportedLayer LineLayer { get { return _lineLayer; } set { _lineLayer = value; OnPropertyChanged("LineLayer"); } }
        public string PointField { get; set; }
        public Scenario Scenario { get; set; }
        public bool UndoEnabled {
            get {
                // True while at least one line inserted by this view model is still tracked for
                // undo.
                return _featureCreated.Count > 0;
            }
        }
        /// <summary>
        /// Object IDs of inserted breaklines in insertion order; Undo removes from the end of this
        /// list.
        /// </summary>
        public List<int> _featureCreated = new List<int>();
        #endregion

        public InterpolateBreaklinesViewModel()
        {
            // Takes the scenario active at construction time; its map is used later for the
            // nearest-feature searches.
            this.Scenario = Scenario.ActiveScenario;
        }

        #region Functions
        /// <summary>
        /// Maps x from the range x0..x1 onto y0..y1; for example x = 0.25, x0 = 0, x1 = 1, y0 = 10,
        /// y1 = 20 gives 10 + 0.25 * 10 = 12.5. A zero-width range returns the average of y0 and y1
        /// instead of dividing by zero.
        /// </summary>
        double LinearInterpolate(double x, double x0, double x1, double y0, double y1)
        {
            if (x1 - x0 == 0)
                return (y0 + y1) / 2;
            return y0 + (x - x0) * (y1 - y0) / (x1 - x0);
        }

        /// <summary>
        /// Finds the closest positions of both points on the line as distances from its start, then
        /// cuts out the part of the line between those two distances, so the points need not lie
        /// exactly on the line.
        /// </summary>
        ICurve GetCurveBetweenPoints(IPolyline line, IPoint startPoint, IPoint endPoint)
        {
            ICurve subCurve = new PolylineClass();
            subCurve.SpatialReference = line.SpatialReference;
            double fromDistance = DistanceAlongPoint(line, startPoint, false);
            double toDistance = DistanceAlongPoint(line, endPoint, false);
            line.GetSubcurve(fromDistance, toDistance, false, out subCurve);
            return subCurve;
        }

        public void InterpolateBreakLine(IPolyline polyline)
        {
            try
            {
                using (ComReleaser comReleaser = new ComReleaser())
                {
                    IFeatureLayer lineLayer = (_lineLayer == null ? null : _lineLayer.ArcLayer) as IFeatureLayer;
                    IFeatureLayer pointLayer = (_pointLayer == null ? null : _pointLayer.ArcLayer) as IFeatureLayer;
                    ISpatialReference spatialReference = (lineLayer as IGeoDataset).SpatialReference;
                    var fCursor = lineLayer.FeatureClass.Insert(true);
                    comReleaser.ManageLifetime(fCursor);
                    IPointCollection polylinePoints = polyline as IPointCollection;
                    // The polyline is projected in place, so its vertices and every sub-curve cut
                    // from it share the line layer's coordinates.
                    polyline.Project(spatialReference);
                    int valueIndex = pointLayer.FeatureClass.FindField(PointField);
                    IPolyline interpolatedLine = new PolylineClass();
                    interpolatedLine.SpatialReference = spatialReference;
                    (interpolatedLine as IZAware).ZAware = true;
                    Queue<IFeature> nearestFeatures = new Queue<IFeature>();
                    // Each drawn vertex contributes its nearest point feature if one is found;
                    // nothing removes repeats, so neighbouring vertices may queue the same feature
                    // twice.
                    for (int i = 0; i < polylinePoints.PointCount; i++)
                    {
                        IFeature nearest = GISFunctions.GetNearestFeatureCloseToPoint(polylinePoints.get_Point(i), pointLayer as FeatureLayerClass, Scenario.GISMap.ArcMap, 0, "");
                        if (nearest != null)
                            nearestFeatures.Enqueue(nearest);
                    }
                    // At least one nearest feature is required; an empty queue makes Dequeue
                    // throw, which lands in the catch block and shows the warning.
                    IFeature currentFeature = nearestFeatures.Dequeue();
                    // Once a point is in the result, the first vertex of each later sub-curve is
                    // skipped because it repeats the last vertex of the previous sub-curve.
                    bool pointAdded = false;
                    while (nearestFeatures.Count > 0)
                    {
                        IFeature nextFeature = nearestFeatures.Peek();
                        IPointCollection curvePoints = GetCurveBetweenPoints(polyline, currentFeature.Shape as IPoint, nextFeature.Shape as IPoint) as IPointCollection;
                        double fromValue = 0;
                        double toValue = 0;
                        // Field values that are null or not numeric parse as 0.
                        double.TryParse(currentFeature.Value[valueIndex]?.ToString() ?? string.Empty, out fromValue);
                        double.TryParse(nextFeature.Value[valueIndex]?.ToString() ?? string.Empty, out toValue);
                        for (int j = 0; j < curvePoints.PointCount; j++)
                        {
                            if (!pointAdded || j != 0)
                            {
                                IPoint curvePoint = curvePoints.get_Point(j);
                                (curvePoint as IZAware).ZAware = true;
                                // The ratio is the vertex's fractional position along this
                                // sub-curve, 0 at its start and 1 at its end, so Z runs linearly
                                // from the current feature's value to the next one's; halfway
                                // between values 10 and 20 gives 15.
                                double ratio = DistanceAlongPoint(curvePoints as IPolyline, curvePoint, true);
                                curvePoint.Z = LinearInterpolate(ratio, 0, 1, fromValue, toValue);
                                IPointCollection linePoints = interpolatedLine as IPointCollection;
                                object missingBefore = Type.Missing;
                                object missingAfter = Type.Missing;
                                linePoints.AddPoint(curvePoint, ref missingBefore, ref missingAfter);
                                pointAdded = true;
                            }
                        }
                        // Advances to the feature just peeked; the loop ends once that was the
                        // last queued feature.
                        currentFeature = nearestFeatures.Dequeue();
                    }
                    IFeatureBuffer fBuffer = lineLayer.FeatureClass.CreateFeatureBuffer();
                    fBuffer.Shape = interpolatedLine;
                    fCursor.Flush();
                    // The new object ID is recorded so Undo can remove this line later.
                    _featureCreated.Add((int)fCursor.InsertFeature(fBuffer));
                    _lineLayer.Refresh();
                    OnPropertyChanged("UndoEnabled");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resources.ADDFEATURE_E_CREATELINK, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand);
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Returns how far along the line the position closest to point lies, in map units or, with
        /// asRatio, as a fraction of the line's length, searching the line without extending its
        /// ends.
        /// </summary>
        double DistanceAlongPoint(IPolyline line, IPoint point, bool asRatio)
        {
            IPoint outPoint = new PointClass();
            double distanceAlongCurve = double.NaN;
            double distanceFromCurve = double.NaN;
            bool rightSide = false;
            line.QueryPointAndDistance(esriSegmentExtension.esriExtendEmbedded, point, asRatio, outPoint, ref distanceAlongCurve, ref distanceFromCurve, ref rightSide);
            return distanceAlongCurve;
        }

        /// <summary>
        /// Deletes the selected features of the line layer and drops their IDs from the undo list,
        /// so Undo does not target a line that is already gone.
        /// </summary>
        public void DeleteSelectedLineFeatures()
        {
            try
            {
                if (_lineLayer != null && _lineLayer.ArcLayer != null)
                {
                    IEnumerable<IFeature> selectedFeatures = _lineLayer.GetSelectedArcFeatures();
                    foreach (IFeature feature in selectedFeatures)
                        _featureCreated.Remove(feature.OID);
                    GISFunctions.DeleteFeatures(selectedFeatures);
                }
                _lineLayer.Refresh();
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            OnPropertyChanged("UndoEnabled");
        }

        public void Undo()
        {
            try
            {
                IFeatureLayer layer = (LineLayer == null ? null : LineLayer.ArcLayer) as IFeatureLayer;
                if (layer != null && _featureCreated.Count > 0)
                {
                    // Only the most recent insertion is removed per call; repeated calls walk back
                    // through earlier lines.
                    int lastId = _featureCreated.Last();
                    _featureCreated.Remove(lastId);
                    layer.FeatureClass.GetFeature(lastId).Delete();
                    _lineLayer.Refresh();
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            // Raised outside the try block so the undo button state updates even when deletion
            // fails.
            OnPropertyChanged("UndoEnabled");
        }
        #endregion
    }
}
