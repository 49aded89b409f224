/*
 * Builds a flood-depth raster from SWMM results for the scenario and adds it to the map when the
 * dialog's OK button is pressed. The click handler runs a fixed chain of raster steps in a scratch
 * workspace, each reading datasets the previous one wrote under fixed names, and stops at the
 * first step that reports failure. GeneratePointsAndClipBoundry turns maximum node depths along
 * sanitary conduits into water-surface points through GetDepth, GetTangentPoints and
 * GetInterpolatedDepth. GenerateClipBoundry later narrows the result to flooded areas touched by
 * conduits. Scenario, SelectedRun, RasterLayer, the optional BuildingLayer, MinimumFoodDepth and
 * OutputFilePath must all be set before OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using VO3.Properties;
using VALRENO.Common;
using GIS.BusinessObjects;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.GIS.Layer;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydrology;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;

namespace VO3.GIS.SWMM
{
    /// <summary>
    /// Interaction logic for FloodPlainAnalysis.xaml
    /// </summary>
    public partial class FloodPlainAnalysis : Window, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public Scenario Scenario { get; set; }
        /// <summary>
        /// Supplies the simulation output that node depths are read from; it must be set before OK
        /// is pressed.
        /// </summary>
        public RunGroup SelectedRun { get; set; }
        public string OutputFilePath { get; set; }
        /// <summary>
        /// Threshold below which cells are nulled from the depth raster. It is formatted with the
        /// invariant culture, so 0.3 becomes "Value &lt; 0.3" whatever the user's locale.
        /// </summary>
        public decimal MinimumFoodDepth { get; set; }
        /// <summary>
        /// Defaults to the scenario's DEM. It supplies the cell size, the area of interest and the
        /// pixel value that every sampled point adds to its interpolated depth.
        /// </summary>
        public ImportedLayer RasterLayer { get; set; }
        /// <summary>
        /// Optional; when set and rasterized successfully, its cells are masked out of the final
        /// raster.
        /// </summary>
        public ImportedLayer BuildingLayer { get; set; }

        /// <summary>
        /// Created lazily by OutputFolderCommand and reused afterwards.
        /// </summary>
        private RelayCommand _outputFolder;

        #region Constructors

        public FloodPlainAnalysis(Scenario scenario)
        {
            if (VO3.VO3MainViewModel.Singleton.CurrentProject.DirectoryPath != null)
            {
                // Probes FloodPlain1, FloodPlain2 and so on under the project folder and keeps the
                // first name not taken by a directory; if FloodPlain1 and FloodPlain2 exist, the
                // default becomes FloodPlain3. With no project directory the path stays null and
                // OK refuses to run.
                int i = 1;
                do
                {
                    this.OutputFilePath = VO3.VO3MainViewModel.Singleton.CurrentProject.DirectoryPath + "\\FloodPlain" + (i++);
                } while (Directory.Exists(this.OutputFilePath));
            }
            this.Scenario = scenario;
            this.MinimumFoodDepth = 0.3M;
            this.RasterLayer = this.Scenario.GISMap.LayerDEM;
            // Runs after the properties are set so the bindings read their initial values.
            InitializeComponent();
        }

        #endregion

        #region UI Bindings

        public System.Windows.Input.ICommand OutputFolderCommand
        {
            get
            {
                if (this._outputFolder == null)
                {
                    // The command parameter is ignored.
                    this._outputFolder = new RelayCommand((param) => this.OutputFolderExecute());
                }
                return this._outputFolder;
            }
        }

        private void OutputFolderExecute()
        {
            try
            {
                string fileName = ThirdParty.Controls.FileDialogs.SaveFileDialog(string.Empty, this.OutputFilePath);
                // A cancelled dialog returns null, which keeps the previous path.
                this.OutputFilePath = fileName ?? this.OutputFilePath;
                // The auto-properties raise no notification themselves, so the binding is told
                // explicitly.
                this.OnPropertyChanged("OutputFilePath");
            }
            catch (Exception ex)
            {
                // Dialog failures are only logged, and the path is left as it was.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Disables the window while it works and re-enables it in the finally block, which also
        /// runs after the successful return. After two input checks, a short-circuited &amp;&amp;
        /// chain builds the result: water-surface points, a natural-neighbour surface at the DEM
        /// cell size, that surface minus the DEM as depth, nulling of cells below MinimumFoodDepth,
        /// and clipping to the subcatchment union. An integer copy is then subtracted from itself
        /// so every flooded cell becomes 0, letting RasterToPolygon outline all flooded areas. Any
        /// false step falls through to the failure message.
        /// </summary>
        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ((UIElement)this.Content).IsEnabled = false;
                // Opened before validation. Every intermediate dataset is named by appending a
                // fixed suffix to its path, so each run uses the same names.
                IWorkspace tempWorkspace = GISFunctions.OpenScratchWorkspace();

                if (RasterLayer == null)
                {
                    MessageBox.Show(VO3.Properties.Resources.LAYERFIELDSELECTION_E_SELECTEDLAYER, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else if (string.IsNullOrEmpty(this.OutputFilePath))
                {
                    MessageBox.Show(VO3.Properties.Resources.VO3_E_OUTPUTFOLDERREQUIRED, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    ILayer sourceLayer = this.RasterLayer.ArcLayer;
                    // Becomes true only when the building layer rasterizes at the DEM cell size
                    // and its IsNull raster over the DEM's area of interest is produced. If either
                    // step fails, the output is written without building masking rather than
                    // failing the run.
                    bool removingBuildings = false;
                    if (this.BuildingLayer != null)
                    {
                        if (GISFunctions.PolygonToRaster(this.BuildingLayer.ArcLayer, "FID", tempWorkspace.PathName + "\\BuildingRast", "CELL_CENTER", string.Empty, GISFunctions.GetRasterCellSize(RasterLayer.ArcLayer as IRasterLayer).ToString()))
                        {
                            if (GISFunctions.IsNullRaster(tempWorkspace.PathName + "\\BuildingRast", tempWorkspace.PathName + "\\BuildingIsNull", (sourceLayer as IRasterLayer).AreaOfInterest))
                            {
                                removingBuildings = true;
                            }
                        }
                    }
                    //Step 1: Generate Points and Clip Boundry
                    if (this.GeneratePointsAndClipBoundry(tempWorkspace.PathName + "\\Points", tempWorkspace.PathName + "\\Clip") &&
                        GISFunctions.CreateInterpolatedNaturalNeighborRaster(tempWorkspace.PathName + "\\Points", "Shape.Z", Convert.ToDecimal(GISFunctions.GetRasterCellSize(this.RasterLayer.ArcLayer as IRasterLayer)), RasterLayer.ArcLayer.AreaOfInterest, tempWorkspace.PathName + "\\Raster", true)
                        && GISFunctions.RasterSubtract(tempWorkspace.PathName + "\\Raster", sourceLayer, tempWorkspace.PathName + "\\Subtracted")
                        && GISFunctions.SetNullRaster(tempWorkspace.PathName + "\\Subtracted", tempWorkspace.PathName + "\\Subtracted", string.Format(System.Globalization.CultureInfo.InvariantCulture, "Value < {0}", this.MinimumFoodDepth), tempWorkspace.PathName + "\\NullRaster")
                        && GISFunctions.ClipRaster(tempWorkspace.PathName + "\\NullRaster", tempWorkspace.PathName + "\\Clip", "#", "#", "ClippingGeometry", tempWorkspace.PathName + "\\CutRaster")
                        && GISFunctions.RasterToIntegerRaster(tempWorkspace.PathName + "\\CutRaster", tempWorkspace.PathName + "\\IntRaster")
                        && GISFunctions.RasterSubtract(tempWorkspace.PathName + "\\IntRaster", tempWorkspace.PathName + "\\IntRaster", tempWorkspace.PathName + "\\ZeroRaster")
                        && GISFunctions.RasterToPolygon(tempWorkspace.PathName + "\\ZeroRaster", null, tempWorkspace.PathName + "\\Polygon", "0")
                        && this.GenerateClipBoundry(tempWorkspace.PathName + "\\Polygon", 1, tempWorkspace.PathName + "\\Clip2")
                        )
                    {
                        // Clip2 holds only the flood polygons crossed by sanitary conduits.
                        // Without buildings the clip writes straight to OutputFilePath; with them
                        // it writes ClipRaster, and SetNull then removes the cells where
                        // BuildingIsNull equals 0 while writing the output.
                        if (GISFunctions.ClipRaster(tempWorkspace.PathName + "\\NullRaster", tempWorkspace.PathName + "\\Clip2", "#", "#", "ClippingGeometry", (removingBuildings ? tempWorkspace.PathName + "\\ClipRaster" : this.OutputFilePath))
                            && (!removingBuildings || GISFunctions.SetNullRaster(tempWorkspace.PathName + "\\BuildingIsNull", tempWorkspace.PathName + "\\ClipRaster", "Value = 0", this.OutputFilePath))
                            && this.AddRasterToMap(this.OutputFilePath)
                            )
                        {
                            MessageBox.Show(VO3.Properties.Resources.FLOODPLAINANALYSIS_SUCCESS, this.Title, MessageBoxButton.OK);
                            this.DialogResult = true;
                            return;
                        }
                    }
                    // Reached when any step in either chain returned false.
                    MessageBox.Show(VO3.Properties.Resources.FLOODPLAINANALYSIS_E_FAILED, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                // An exception thrown by any step ends the run here with the same message as a
                // step that returned false.
                MessageBox.Show(VO3.Properties.Resources.FLOODPLAINANALYSIS_E_FAILED, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            finally
            {
                ((UIElement)this.Content).IsEnabled = true;
            }
        }

        #endregion

        #region Generation Methods

        /// <summary>
        /// Walks perpendicular to the direction from fromPoint to toPoint, placing up to two points
        /// per step, one on each side of fromPoint. The points reach out to half the square root of
        /// the subcatchment area. A point is kept only when it lies inside the subcatchment and the
        /// DEM pixel under it is above 0, and its Z is the inverse-distance blend of the conduit
        /// depths. Being an iterator, the in-place projection of the passed polygon and everything
        /// else run only when the caller enumerates.
        /// </summary>
        public IEnumerable<IPoint> GetTangentPoints(IPoint fromPoint, IPoint toPoint, int segments, IPolygon subcatchment, Dictionary<Glyph, double> depths, List<Conduit> conduits)
        {
            ISpatialReference reference = fromPoint.SpatialReference;

            // Project the subcatchment for our work in map units
            subcatchment.Project(reference);

            // Set up relational operator on this subcatchment
            IRelationalOperator2 relOp = subcatchment as IRelationalOperator2;
            // A horizontal direction gets slope 90, a steep line standing in for vertical, and a
            // vertical direction gets 0. Otherwise the slope is the negative reciprocal, so a
            // direction slope of 2 gives -0.5.
            double perpendicularSlope;

            // Calculate the slope of a perpendicular line from this vector
            if (toPoint.Y == fromPoint.Y)
                perpendicularSlope = 90;
            else if (toPoint.X == fromPoint.X)
                perpendicularSlope = 0;
            else
                perpendicularSlope = -1 / ((toPoint.Y - fromPoint.Y) / (toPoint.X - fromPoint.X));

            // Example: a 400 square-unit subcatchment gives sqrt(400) / 2 = 10, so with 10
            // segments the offsets are 1, 2, … 10 units.
            double maxWidth = (Math.Sqrt((subcatchment as IArea).Area) / 2);

            // Place the "segments" points off to each side
            for (int loop = 0; loop < segments; loop++)
            {
                // Figure out the "progress" of width of this subcatchment for this given loop
                double progress = maxWidth / segments * (loop + 1);

                // Figure out the amount to add each time based on x and y distance off the given slope
                double xAdjust = progress / Math.Sqrt((1 + Math.Pow(perpendicularSlope, 2)));
                // Dividing by sqrt(1 + slope²) scales the step so the offset has length progress
                // along the slope. With slope 1 and progress 10, both adjustments are about 7.07,
                // and 7.07² + 7.07² ≈ 100.
                double yAdjust = (perpendicularSlope * progress) / Math.Sqrt((1 + Math.Pow(perpendicularSlope, 2)));

                ESRI.ArcGIS.Geometry.Point point1 = new ESRI.ArcGIS.Geometry.Point()
                {
                    X = fromPoint.X + xAdjust,
                    Y = fromPoint.Y + yAdjust,
                    SpatialReference = reference,
                };

                // The DEM pixel test drops points over cells without a positive value.
                if (relOp.Contains(point1) && GISFunctions.IdentifyPixelValue((this.RasterLayer.ArcLayer as IRasterLayer).Raster, point1) > 0)
                {
                    point1.Z = this.GetInterpolatedDepth(point1, depths, conduits);
                    yield return point1;
                }

                // The mirror point on the other side of fromPoint.
                ESRI.ArcGIS.Geometry.Point point2 = new ESRI.ArcGIS.Geometry.Point()
                {
                    X = fromPoint.X - xAdjust,
                    Y = fromPoint.Y - yAdjust,
                    SpatialReference = reference
                };

                if (relOp.Contains(point2) && GISFunctions.IdentifyPixelValue((this.RasterLayer.ArcLayer as IRasterLayer).Raster, point2) > 0)
                {
                    point2.Z = this.GetInterpolatedDepth(point2, depths, conduits);
                    yield return point2;
                }
            }
        }

        /// <summary>
        /// Interpolation of depths using punctional attraction method
        /// </summary>
        private double GetInterpolatedDepth(IPoint point, Dictionary<Glyph, double> depths, List<Conduit> conduits)
        {
            // Inverse-distance weighting. For each conduit, QueryPointAndDistance finds the
            // nearest point on the line and writes the distance from the curve into distFromTo;
            // distFromFrom receives the distance along it. Each conduit's depth at that nearest
            // point is weighted by 1/distance and normalized by the total. Example: distances 1
            // and 3 give forces 1 and 0.333 and weights 0.75 and 0.25, so depths 2 and 4 give 2.5.
            double[] depth = new double[conduits.Count];
            double[] forces = new double[conduits.Count];
            double totalForce = 0;
            int i = 0;
            foreach (Conduit conduit in conduits)
            {
                IPolyline line = conduit.Geometry as IPolyline;
                IPoint newPoint = new PointClass();
                double distFromFrom = 0;
                double distFromTo = 0;
                bool right = false;
                line.QueryPointAndDistance(esriSegmentExtension.esriNoExtension, point, false, newPoint, ref distFromFrom, ref distFromTo, ref right);

                depth[i] = GetDepth(conduit, newPoint, depths);
                // A point lying on a conduit would divide by zero; the tiny distance gives that
                // conduit almost all the weight instead.
                if (distFromTo == 0)
                    distFromTo = .000000000001;
                forces[i] = 1 / distFromTo;
                totalForce += forces[i];
                i++;
            }
            // With an empty conduit list there are no weights, and 0 is returned.
            double sum = 0;
            for (int loop = 0; loop < conduits.Count; loop++)
            {
                sum += (forces[loop] / totalForce) * depth[loop];
            }
            return sum;
        }

        /// <summary>
        /// Interpolates the node depths linearly by the distance along the conduit, then adds the
        /// DEM pixel value under the point, giving a water-surface level rather than a depth.
        /// Example: from-node depth 1, to-node depth 3, 25 along a 100-long line and pixel 100 give
        /// (3 − 1) × 25 / 100 + 1 + 100 = 101.5. Both nodes must be keys in depths, or the lookup
        /// throws.
        /// </summary>
        private double GetDepth(Conduit conduit, IPoint point, Dictionary<Glyph, double> depths)
        {
            // Determine how far along this exists the sample point
            IPolyline line = conduit.Geometry as IPolyline;
            double distAlong = GISFunctions.GetDistanceAlong(line, point);
            return (depths[conduit.ToNode] - depths[conduit.FromNode]) * distAlong / line.Length + depths[conduit.FromNode] + GISFunctions.IdentifyPixelValue((this.RasterLayer.ArcLayer as IRasterLayer).Raster, point);
        }

        /// <summary>
        /// Follows conduits downstream. It returns the first subcatchment that is a parent glyph of
        /// the conduit's to-node; otherwise it recurses into the first sanitary conduit leaving
        /// that node with both ends set. It returns null when the chain ends without reaching a
        /// subcatchment.
        /// </summary>
        private Subcatchment FindDownstreamCatchment(Conduit conduit)
        {
            if (conduit == null)
                return null;
            Subcatchment subcatchment = conduit.ToNode.ParentGlyphs.OfType<Subcatchment>().FirstOrDefault();
            if (subcatchment == null)
                subcatchment = FindDownstreamCatchment(conduit.ToNode.ChildGlyphs.OfType<Conduit>().Where((Conduit item) => item.SystemType == SewageType.Sanitary && item.ToNode != null && item.FromNode != null).FirstOrDefault());

            return subcatchment;
        }

        /// <summary>
        /// Writes two feature classes in the conduit layer's spatial reference: water-surface
        /// points, and a single polygon that unions every subcatchment geometry. It returns true
        /// only when every step finishes. Any exception is logged and leaves false, possibly after
        /// some output was already written.
        /// </summary>
        public bool GeneratePointsAndClipBoundry(string pointOutputPath, string clipGeomotryOutputPath)
        {
            bool result = false;
            SWMMOutputReader reader = new SWMMOutputReader();
            FileInfo pointOutput = new FileInfo(pointOutputPath);
            FileInfo clipOutput = new FileInfo(clipGeomotryOutputPath);
            try
            {
                // Groups the sanitary conduits that have both ends by the subcatchment they drain
                // to. Conduits whose chain reaches none share a null key.
                IEnumerable<IGrouping<Subcatchment, Conduit>> subcatchmentConduits = this.Scenario.Glyphs.OfType<Conduit>().Where((Conduit conduit) => conduit.SystemType == SewageType.Sanitary && conduit.ToNode != null && conduit.FromNode != null).GroupBy((Conduit conduit) => this.FindDownstreamCatchment(conduit)).Select((IGrouping<Subcatchment, Conduit> subcatchmentgroup) => subcatchmentgroup);

                ISpatialReference reference = (this.Scenario.GISMap.GetLocalLayer(typeof(Conduit)).ArcLayer as IGeoDataset).SpatialReference;
                // TempFolderPath is concatenated directly with the file name, so it must end with
                // a separator.
                reader.OpenSwmmOutFile(this.SelectedRun.TempFolderPath + "report.bin");
                GISFunctions.CreateFeatureClass(pointOutput.Directory.FullName, pointOutput.Name, esriGeometryType.esriGeometryPoint, "", "Enabled", "DISABLED", reference);
                IFeatureLayer pointOut = (IFeatureLayer)GISFunctions.LoadEsriLayer(pointOutput.FullName);

                GISFunctions.CreateFeatureClass(clipOutput.Directory.FullName, clipOutput.Name, esriGeometryType.esriGeometryPolygon, "", "DISABLED", "DISABLED", reference);
                IFeatureLayer clipOut = (IFeatureLayer)GISFunctions.LoadEsriLayer(clipOutput.FullName);

                using (ComReleaser releaser = new ComReleaser())
                {
                    IFeatureCursor featureCursor = pointOut.FeatureClass.Insert(true);
                    releaser.ManageLifetime(featureCursor);

                    IFeatureCursor boundaryCursor = clipOut.FeatureClass.Insert(true);
                    releaser.ManageLifetime(boundaryCursor);

                    foreach (IGrouping<Subcatchment, Conduit> conduitset in subcatchmentConduits)
                    {
                        // Conduits with no downstream subcatchment get no points, since the
                        // sideways step needs a polygon to bound them.
                        if (conduitset.Key != null)
                        {
                            // Grab Max head over field 
                            Dictionary<Glyph, double> depths = new Dictionary<Glyph, double>();

                            // Associate max values with each junction
                            foreach (Conduit conduit in conduitset)
                            {
                                if (!depths.ContainsKey(conduit.FromNode))
                                {
                                    SWMMOutputReader.SWMMObject swmmObject = reader.GetSwmmResult(conduit.FromNode);
                                    // Depth above the node's result offset: the maximum Depth over
                                    // all result rows minus ResultOffset, floored at 0, and 0 for
                                    // a node with no result. Example: a maximum of 2.4 with offset
                                    // 0.5 gives 1.9, and with offset 3 gives 0. Each node is read
                                    // once even when several conduits share it.
                                    depths.Add(conduit.FromNode, swmmObject == null ? 0 : Math.Max(0, Convert.ToDouble(swmmObject.Results.Compute("max(Depth)", string.Empty)) - Convert.ToDouble(conduit.FromNode.ResultOffset)));
                                }

                                if (!depths.ContainsKey(conduit.ToNode))
                                {
                                    SWMMOutputReader.SWMMObject swmmObject = reader.GetSwmmResult(conduit.ToNode);
                                    depths.Add(conduit.ToNode, swmmObject == null ? 0 : Math.Max(0, Convert.ToDouble(swmmObject.Results.Compute("max(Depth)", string.Empty)) - Convert.ToDouble(conduit.ToNode.ResultOffset)));
                                }
                            }

                            // Loop through conduits
                            foreach (Conduit conduit in conduitset)
                            {
                                // Copy the geometry
                                IPolyline geometry = ((conduit.Geometry as IClone).Clone() as IPolyline);
                                (geometry as IZAware).ZAware = true;

                                // Densify the geometry
                                geometry.Densify(geometry.Length / 20, 0);

                                // The clone leaves the conduit's own geometry untouched.
                                // Densifying to a maximum segment length of one twentieth of the
                                // line gives about twenty or more evenly spaced sample vertices.
                                IPointCollection collection = geometry as IPointCollection;

                                // The first perpendicular is based on the second vertex; after
                                // that, each pass uses the previous vertex, so sideways points
                                // spread from the vertex before the current one.
                                IPoint fromPoint = collection.Point[1];

                                for (int loop = 0; loop < collection.PointCount; loop++)
                                {
                                    // Grab each point
                                    IPoint point = collection.Point[loop];

                                    point.Z = this.GetDepth(conduit, point, depths);

                                    // Only vertices over DEM pixels above 0 are written, and only
                                    // they spawn sideways points, with 10 steps tried per side.
                                    if (GISFunctions.IdentifyPixelValue((this.RasterLayer.ArcLayer as IRasterLayer).Raster, point) > 0)
                                    {
                                        IFeatureBuffer featureBuffer = pointOut.FeatureClass.CreateFeatureBuffer();
                                        featureBuffer.Shape = point;
                                        featureCursor.InsertFeature(featureBuffer);

                                        foreach (IPoint tangentPoint in this.GetTangentPoints(fromPoint, point, 10, (conduitset.Key.Geometry as IPolygon), depths, conduitset.ToList()))
                                        {
                                            (tangentPoint as IZAware).ZAware = true;
                                            IFeatureBuffer tangentFeatureBuffer = pointOut.FeatureClass.CreateFeatureBuffer();
                                            featureBuffer.Shape = tangentPoint;
                                            featureCursor.InsertFeature(featureBuffer);
                                        }
                                    }
                                    fromPoint = point;
                                }


                            }
                        }
                    }

                    featureCursor.Flush();

                    // The boundary is the union of every subcatchment in the scenario, not only
                    // those that received points.
                    IEnumerable<IGeometry> geometries = this.Scenario.Glyphs.OfType<Subcatchment>().Where((Subcatchment item) => item.Geometry != null).Select((Subcatchment item) => item.Geometry);
                    IFeatureBuffer boundaryBuffer = clipOut.FeatureClass.CreateFeatureBuffer();
                    boundaryBuffer.Shape = GISFunctions.CreateUnionPolygon(geometries);
                    boundaryCursor.InsertFeature(boundaryBuffer);
                    boundaryCursor.Flush();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return result;
        }

        /// <summary>
        /// Lazily grows each geometry by a buffer distance proportional to its size, sqrt(area) ×
        /// percentage / 100, so a 10,000 square-unit polygon at 1% is buffered by 1. Simplify runs
        /// on the input geometry itself. If simplifying or buffering throws, the geometry is
        /// yielded unbuffered.
        /// </summary>
        private IEnumerable<IGeometry> BufferGeometries(IEnumerable<IGeometry> geometries, double expandPercentage)
        {
            foreach (IGeometry geometry in geometries)
            {
                IGeometry expanded = geometry;
                try
                {
                    (expanded as ITopologicalOperator2).Simplify();
                    expanded = (expanded as ITopologicalOperator3).Buffer(Math.Sqrt((expanded as IArea).Area) * (expandPercentage / 100)) as IPolygon;
                }
                catch (Exception)
                {
                }
                
                yield return expanded;
            }
        }

        /// <summary>
        /// Keeps the input polygons whose one-dimensional intersection with the union of sanitary
        /// conduit lines is non-empty, and writes their union as a single clip feature. Flooded
        /// patches that no conduit runs through are therefore left out.
        /// </summary>
        public bool GenerateClipBoundry(string inputPolygonPath, double expandPercentage, string clipGeomotryOutputPath)
        {
            bool result = false;
            SWMMOutputReader reader = new SWMMOutputReader();
            FileInfo clipOutput = new FileInfo(clipGeomotryOutputPath);
            try
            {
                ISpatialReference reference = (this.Scenario.GISMap.GetLocalLayer(typeof(Conduit)).ArcLayer as IGeoDataset).SpatialReference;

                GISFunctions.CreateFeatureClass(clipOutput.Directory.FullName, clipOutput.Name, esriGeometryType.esriGeometryPolygon, "", "DISABLED", "DISABLED", reference);
                IFeatureLayer clipOut = (IFeatureLayer)GISFunctions.LoadEsriLayer(clipOutput.FullName);
                IFeatureLayer pmOut = (IFeatureLayer)GISFunctions.LoadEsriLayer(inputPolygonPath);
                IPolyline conduits = GISFunctions.CreateUnionPolyline(this.Scenario.Glyphs.OfType<Conduit>().Where((Conduit item) => item.SystemType == SewageType.Sanitary && item.Geometry != null).Select((Conduit item) => item.Geometry));
                using (ComReleaser releaser = new ComReleaser())
                {
                    IFeatureCursor boundaryCursor = clipOut.FeatureClass.Insert(true);
                    releaser.ManageLifetime(boundaryCursor);
                    List<IGeometry> geometries = new List<IGeometry>();
                    IEnumerable<IGeometry> pms = GISFunctions.GetFeatures(pmOut.FeatureClass, string.Empty, false).Select((ESRI.ArcGIS.Geodatabase.IFeature item) => item.Shape);
                    foreach (IGeometry pm in pms)
                        if (!(pm as ITopologicalOperator3).Intersect(conduits, esriGeometryDimension.esriGeometry1Dimension).IsEmpty)
                            geometries.Add(pm);
                    IFeatureBuffer boundaryBuffer = clipOut.FeatureClass.CreateFeatureBuffer();
                    boundaryBuffer.Shape = GISFunctions.CreateUnionPolygon(geometries);
                    boundaryCursor.InsertFeature(boundaryBuffer);
                    boundaryCursor.Flush();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return result;
        }

        /// <summary>
        /// Adds the raster at outputpath as an imported layer, gives it a colour-ramp symbol and
        /// puts that ramp on the layer's stretch renderer. It returns false when the layer cannot
        /// be added or any step throws, and the exception is only logged.
        /// </summary>
        public bool AddRasterToMap(string outputpath)
        {
            bool results = false;
            try
            {
                ImportedLayer importedLayer;
                if ((importedLayer = this.Scenario.GISMap.AddImportedLayer(outputpath, null)) != null)
                {
                    importedLayer.SymbolWrapper = new GenericSymbol(52, GenericSymbol.StyleClass.ClassColorRamps);
                    ((importedLayer.ArcLayer as IRasterLayer).Renderer as IRasterStretchColorRampRenderer).ColorRamp = importedLayer.SymbolWrapper.LoadColorRamp();
                    results = true;
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return results;
        }

        #endregion

        #region INotify implementation

        public void OnPropertyChanged(string name)
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        #endregion


    }
}
