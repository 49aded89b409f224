/*
 * Copies a cross-section of point features to new locations and fills in points between each
 * original and its copy. SetCrossSection and SetPoints snapshot the layer's current selection into
 * CrossSection and Points. InterpolateCrossSectionPoints then handles each target point in turn.
 * It translates the whole cross-section so that its lowest-valued feature lands on the target and
 * shifts the field values by the same amount. It then inserts NumberOfPoints - 1 evenly spaced
 * points along each original-to-copy link. Every inserted object ID goes into _featureCreated,
 * which is cleared when a run starts, so Undo removes what the latest run created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using VALRENO.Common;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using VO3.BusinessObjects.GIS.Layer;
using GIS.BusinessObjects;
using VO3.BusinessObjects;
using ESRI.ArcGIS.ADF;
using System.Windows;
using System.Collections.ObjectModel;
using VO3.Properties;

namespace VO3.GIS.SWMM
{
    public class InterpolateCrossSectionViewModel:ViewModelBase
    {
        #region Properties
        public ImportedLayer Layer { get { return _layer; } set { _layer = value; OnPropertyChanged("Layer"); } }
        ImportedLayer _layer = null;
        public string Field { get; set; }
        public int NumberOfPoints { get; set; }
        public Scenario Scenario { get; set; }
        public ObservableCollection<IFeature> CrossSection { get; set; }
        public ObservableCollection<IFeature> Points { get; set; }
        public bool UndoEnabled {
            get {
                return _featureCreated.Count > 0;
            }
        }
        /// <summary>
        /// IDs of features inserted by the latest run, covering both translated copies and
        /// intermediate points.
        /// </summary>
        public List<int> _featureCreated = new List<int>();
        #endregion

        public InterpolateCrossSectionViewModel()
        {
            this.Scenario = Scenario.ActiveScenario;
            CrossSection = new ObservableCollection<IFeature>();
            Points = new ObservableCollection<IFeature>();
            // The default of 5 gives four intermediate points on each link.
            NumberOfPoints = 5;
        }

        #region Functions
        /// <summary>
        /// Same mapping of x from x0..x1 onto y0..y1 as for breaklines; here x is a position
        /// fraction between 0 and 1.
        /// </summary>
        double LinearInterpolate(double x, double x0, double x1, double y0, double y1)
        {
            if (x1 - x0 == 0)
                return (y0 + y1) / 2;
            return y0 + (x - x0) * (y1 - y0) / (x1 - x0);
        }

        /// <summary>
        /// Builds a temporary two-vertex line from startFeature to endFeature and inserts
        /// NumberOfPoints - 1 features at fractions 1/N, 2/N and so on of its length, leaving both
        /// endpoints out. With N = 5 and field values 100 and 104, the new points sit at 0.2, 0.4,
        /// 0.6 and 0.8 of the way, with values 100.8, 101.6, 102.4 and 103.2.
        /// </summary>
        void InterpolateBetweenPointFeatures(IFeature startFeature, IFeature endFeature, IFeatureLayer layer)
        {
            using (ComReleaser comReleaser = new ComReleaser())
            {
                var fCursor = layer.FeatureClass.Insert(true);
                comReleaser.ManageLifetime(fCursor);
                var spatialReference = startFeature.Shape.SpatialReference;
                IPolyline line = new PolylineClass();
                IPointCollection linePoints = line as IPointCollection;
                IPoint fromPoint = startFeature.Shape as IPoint;
                object missingType = Type.Missing;
                object missingAfter = Type.Missing;
                // Passing Type.Missing for both the before and after index appends the vertex at
                // the end of the collection.
                linePoints.AddPoint(fromPoint, ref missingType, ref missingAfter);
                IPointCollection lpc = line as IPointCollection;
                IPoint toPoint = endFeature.Shape as IPoint;
                lpc.AddPoint(toPoint, ref missingType, ref missingAfter);
                line.SpatialReference = spatialReference;
                int valueIndex = layer.FeatureClass.FindField(Field);                
                double fromPointZValue = 0;
                double toPointZValue = 0;
                double.TryParse(startFeature.Value[valueIndex]?.ToString() ?? string.Empty, out fromPointZValue);
                double.TryParse(endFeature.Value[valueIndex]?.ToString() ?? string.Empty, out toPointZValue);
                for (int i = 0; i < NumberOfPoints - 1; i++)
                {
                    // pos is a fraction of the line's length because QueryPoint below is called
                    // with asRatio set to true.
                    double pos = 1.0 / (NumberOfPoints) * (i + 1);
                    IPoint resultPoint = new PointClass();
                    line.QueryPoint(esriSegmentExtension.esriExtendTangentAtFrom | esriSegmentExtension.esriExtendEmbeddedAtFrom, pos, true, resultPoint);
                    // Z is interpolated from the line's endpoint Z values only when the start
                    // shape is Z-aware; otherwise the new point has no Z.
                    if ((startFeature.Shape as IZAware).ZAware)
                    {
                        (resultPoint as IZAware).ZAware = true;
                        resultPoint.Z = LinearInterpolate(pos, 0, 1, line.FromPoint.Z, line.ToPoint.Z);
                    }
                    IFeatureBuffer fBuffer = layer.FeatureClass.CreateFeatureBuffer();
                    fBuffer.Value[valueIndex] = LinearInterpolate(pos, 0, 1, fromPointZValue, toPointZValue);
                    fBuffer.Shape = resultPoint;
                    _featureCreated.Add((int)fCursor.InsertFeature(fBuffer));
                }
                fCursor.Flush();
            }
        }

        /// <summary>
        /// Checks layer, field and both selections, showing a warning and returning early when any
        /// is missing, before copying and interpolating.
        /// </summary>
        public void InterpolateCrossSectionPoints()
        {
            IFeatureLayer layer = (Layer == null ? null : Layer.ArcLayer) as IFeatureLayer;
            // Clearing here means Undo only covers this run; features from earlier runs stay in
            // the layer.
            _featureCreated.Clear();
            if(layer == null)
            {
                MessageBox.Show(Resources.INTERPOLATECROSSSECTION_E_LAYER, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand);
                OnPropertyChanged("UndoEnabled");
                return;
            }
            if(string.IsNullOrEmpty(this.Field))
            {
                MessageBox.Show(Resources.INTERPOLATECROSSSECTION_E_FIELD, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand);
                OnPropertyChanged("UndoEnabled");
                return;
            }
            if(CrossSection.Count == 0 || Points.Count == 0)
            {
                MessageBox.Show(Resources.INTERPOLATECROSSSECTION_E_SELECTPOINTSCROSSECTION, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand);
                OnPropertyChanged("UndoEnabled");
                return;
            }
            int valueIndex = layer.FeatureClass.FindField(Field);            
            using (ComReleaser comReleaser = new ComReleaser())
            {
                
                var fCursor = layer.FeatureClass.Insert(true);
                comReleaser.ManageLifetime(fCursor);
                IFeature toCompare = null;                
                // Find min value in cross section
                foreach (var feature in this.CrossSection)
                {
                    // The first feature seeds the minimum and is compared with itself. Unparsable
                    // values count as 0, so they can win over positive values.
                    if (toCompare == null)
                        toCompare = feature;
                    double lowestValue = 0;
                    double featureValue = 0;
                    double.TryParse(toCompare.Value[valueIndex]?.ToString() ?? string.Empty, out lowestValue);
                    double.TryParse(feature.Value[valueIndex]?.ToString() ?? string.Empty, out featureValue);
                    if (featureValue < lowestValue)
                        toCompare = feature;
                }
                // Example: the lowest cross-section feature at (0,0) with value 100 and a target
                // point at (50,10) with value 103 give an offset of (50,10) and a value difference
                // of 3. A cross-section feature at (2,1) with value 101 is then copied to (52,11)
                // with value 104.
                foreach (var item in this.Points)
                {
                    double distanceFound = 0;
                    double distance2Comparison = 0;
                    double.TryParse(toCompare.Value[valueIndex]?.ToString() ?? string.Empty, out distanceFound);
                    double.TryParse(item.Value[valueIndex]?.ToString() ?? string.Empty, out distance2Comparison);
                    double distanceDifference = distance2Comparison - distanceFound;
                    var moveX = (item.Shape as IPoint).X - (toCompare.Shape as IPoint).X;
                    var moveY = (item.Shape as IPoint).Y - (toCompare.Shape as IPoint).Y;
                    // The Z offset is always computed but is applied only when the lowest
                    // feature's shape is Z-aware.
                    var moveZ = (item.Shape as IPoint).Z - (toCompare.Shape as IPoint).Z;
                    foreach (var crossSectionFeature in CrossSection)
                    {
                        if (crossSectionFeature != toCompare)
                        {
                            IPoint point = new PointClass();
                            point.X = ((crossSectionFeature.Shape as IPoint).X + moveX);
                            point.Y = ((crossSectionFeature.Shape as IPoint).Y + moveY);

                            if ((toCompare.Shape as IZAware).ZAware)
                            {
                                (point as IZAware).ZAware = true;
                                point.Z = ((crossSectionFeature.Shape as IPoint).Z + moveZ);                                
                            }
                            double d2Value = 0;
                            double.TryParse(crossSectionFeature.Value[valueIndex]?.ToString() ?? string.Empty, out d2Value);
                            IFeatureBuffer fBuffer = layer.FeatureClass.CreateFeatureBuffer();
                            fBuffer.Value[valueIndex] = (d2Value + distanceDifference);
                            fBuffer.Shape = point;
                            var result = (int) fCursor.InsertFeature(fBuffer);
                            _featureCreated.Add(result);
                            // Flushing the buffered insert cursor writes the copy, so GetFeature
                            // can fetch it by ID for the interpolation below.
                            fCursor.Flush();

                            InterpolateBetweenPointFeatures(crossSectionFeature, layer.FeatureClass.GetFeature(result), layer);
                            
                        }
                        else
                        {
                            // The lowest feature is not copied; its counterpart is the target
                            // point itself, so the link runs straight to it.
                            InterpolateBetweenPointFeatures(crossSectionFeature, item, layer);
                        }
                    }
                }
            }
            Layer.Refresh();
            OnPropertyChanged("UndoEnabled");
        }



        /// <summary>
        /// Replaces CrossSection with the layer's current selection; with no layer set, the
        /// collection ends up empty.
        /// </summary>
        public void SetCrossSection()
        {
            CrossSection.Clear();
            IFeatureLayer layer = (Layer == null ? null : Layer.ArcLayer) as IFeatureLayer;
            if(layer != null)
            {
                foreach (var item in layer.GetSelectedFeatures())
                    CrossSection.Add(item);
            }

            OnPropertyChanged("CrossSection");
        }

        /// <summary>
        /// Replaces Points with the layer's current selection, the same way SetCrossSection fills
        /// CrossSection.
        /// </summary>
        public void SetPoints()
        {
            Points.Clear();
            IFeatureLayer layer = (Layer == null ? null : Layer.ArcLayer) as IFeatureLayer;
            if (layer != null)
            {
                foreach (var item in layer.GetSelectedFeatures())
                    Points.Add(item);
            }
            OnPropertyChanged("Points");
        }

        public void Undo()
        {
            IFeatureLayer layer = (Layer == null ? null : Layer.ArcLayer) as IFeatureLayer;
            if(layer != null)
            {
                // Every ID from the latest run is fetched and deleted; the list is cleared even
                // when no layer is set, so those IDs are then dropped.
                GISFunctions.DeleteFeatures(_featureCreated.Select((item)=> { return layer.FeatureClass.GetFeature(item); }));
                Layer.Refresh();
            }
            _featureCreated.Clear();
            OnPropertyChanged("UndoEnabled");
        }
        #endregion
    }
}
