/*
 * Static ArcObjects helpers for map tools: snapping a point to nearby features, Windows cursors
 * and colours, a classified raster renderer, layer labels, workspace creation and cleanup,
 * conversion between GenericPoint collections and ArcObjects geometries, unions, spatial queries
 * with map selection, and raster cell queries and analysis settings. The methods share no state
 * and are mostly independent, but some build on others: SelectByRubberBand runs SelectByLocation,
 * GetSubCurve uses GetDistanceAlong, SetRasterAnalysisEnvironment opens its folder through
 * GetRasterWorkspace, and ClassifyRenderer colours its classes through ToRGBColor. Several methods
 * project the caller's IPoint or geometry in place, so callers see changed coordinates afterwards.
 * Failures are handled differently per method: logged and null returned, shown in a message box,
 * swallowed, or rethrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.esriSystem;
using System.IO;

using System.Collections.Generic;
using System.Drawing;
using ThirdParty.Logger;

namespace GIS.BusinessObjects
{
    public static partial class GISFunctions
    {
        #region Cursors and shapes

        /// <summary>
        /// Returns the point on a nearby feature's shape that lies closest to originalPoint, or
        /// null when no candidate is found or an error occurs before the first match. Candidates
        /// come from GetAllFeatureCloseToPoint with the given tolerance and no where clause.
        /// </summary>
        public static IPoint GetPointSnappedToLayer(IPoint originalPoint, FeatureLayerClass layer, IMap map, double tolerance = 0.002)
        {
            var closestPoint = default(IPoint);
            var tempPoint = default(IPoint);
            try
            {

                foreach (var closeFeature in GISFunctions.GetAllFeatureCloseToPoint(originalPoint, layer, map, tolerance, ""))
                {
                    if (closeFeature != null && closeFeature.Shape is IProximityOperator)
                    {
                        // ReturnNearestPoint with no segment extension gives the nearest point on
                        // the shape itself, never on an extension of its end segments.
                        tempPoint = (closeFeature.Shape as IProximityOperator).ReturnNearestPoint(originalPoint, esriSegmentExtension.esriNoExtension);
                    }

                    // The first candidate seeds the result, and each later one competes with it.
                    if (closestPoint == null)
                    {
                        closestPoint = tempPoint;
                    }
                    else
                    {
                        // Distances are compared by building two-point lines from originalPoint to
                        // each candidate and reading their lengths.
                        var line = new PolylineClass();
                        var line2 = new PolylineClass();

                        (line as IPointCollection).AddPoint(originalPoint, Type.Missing, Type.Missing);
                        (line as IPointCollection).AddPoint(closestPoint, Type.Missing, Type.Missing);


                        (line2 as IPointCollection).AddPoint(originalPoint, Type.Missing, Type.Missing);
                        (line2 as IPointCollection).AddPoint(tempPoint, Type.Missing, Type.Missing);

                        // Example: if the current closest point lies 3 units away and the new one
                        // 1 unit away, line is longer than line2 and the new point wins. On a tie
                        // the earlier point is kept.
                        if (line.Length > line2.Length)
                        {
                            closestPoint = tempPoint;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the caller gets whatever closest point had been found
                // before the failure.
                Logger.Log.Debug(ex);
            }
            return closestPoint;
        }

        /// <summary>
        /// Wraps an ArcObjects system cursor so it can be assigned to a Windows Forms control.
        /// </summary>
        public static Cursor GetCursor(esriSystemMouseCursor esriSystemMouseCursorType)
        {
            var mouseCursor = new SystemMouseCursorClass();
            mouseCursor.Load(esriSystemMouseCursorType);
            // The loaded ArcObjects cursor exposes a native handle as a number, which is turned
            // into an IntPtr for the Cursor constructor.
            return new Cursor((IntPtr)mouseCursor.Cursor);
        }


        /// <summary>
        /// Converts a drawing colour into an ArcObjects RGB colour.
        /// </summary>
        public static IRgbColor ToRGBColor(this Color color)
        {
            // Only the red, green and blue channels are copied, so the alpha channel of the
            // drawing colour is dropped.
            return new RgbColorClass { Red = color.R, Green = color.G, Blue = color.B };
        }

        /// <summary>
        /// Builds a classified colour-ramp renderer for the first band of the raster, with one
        /// class per entry in RAMP_COLORS. Returns null on any exception.
        /// </summary>
        public static IRasterRenderer ClassifyRenderer(IRaster raster)
        {
            try
            {

                IRasterClassifyColorRampRenderer classifyRenderer = new RasterClassifyColorRampRendererClass();
                var renderer = classifyRenderer as IRasterRenderer;

                // The raster must be attached before Update so that the renderer can compute class
                // breaks from its data.
                renderer.Raster = raster;

                var rasterBand = (raster as IRasterBandCollection).Item(0);

                // Statistics and a histogram are computed first because the classifier derives its
                // break values from them.
                rasterBand.ComputeStatsAndHist();
                classifyRenderer.SortClassesAscending = false;
                // The class count is tied to the number of ramp colours, so each class gets
                // exactly one colour.
                classifyRenderer.ClassCount = RAMP_COLORS.Length;
                // Update recalculates the breaks for the new class count; the labels below read
                // those breaks.
                renderer.Update();

                var rampColor = new PresetColorRampClass() as IPresetColorRamp;

                var colorConvertor = new System.Drawing.ColorConverter();

                // Each RAMP_COLORS entry is a string parsed by ColorConverter, which accepts
                // colour names and hex forms, and is then converted with ToRGBColor.
                rampColor.Size = RAMP_COLORS.Length;
                for(int i=0;i< RAMP_COLORS.Length;i++)  
                    rampColor.set_PresetColor(i,((Color)colorConvertor.ConvertFromString(RAMP_COLORS[i])).ToRGBColor());

                bool ok;
                // The ramp has to be created before get_Color can return the interpolated colours
                // used below.
                rampColor.CreateRamp(out ok);

                IFillSymbol fillSymbol = new SimpleFillSymbolClass();

                // One fill symbol object is reused. Its colour is changed before each set_Symbol
                // call, so the renderer must keep its own copy of each symbol for the classes to
                // differ.
                for (int i = 0; i < classifyRenderer.ClassCount; i++)
                {
                    fillSymbol.Color = rampColor.get_Color(i);
                    classifyRenderer.set_Symbol(i, fillSymbol as ISymbol);
                    // Class i is labelled by its lower and upper breaks. For example, breaks of 10
                    // and 20 give the label "10 to 20", so the breaks run from index 0 up to
                    // ClassCount.
                    classifyRenderer.set_Label(i, string.Format("{0} to {1}", classifyRenderer.get_Break(i),
                                                                classifyRenderer.get_Break(i + 1)));

                }
                return renderer;
            }
            catch(Exception ex)
            {
                return null;
            }
            
        }

        #endregion Cursors and shapes

        #region Layer stuff

        /// <summary>
        /// Replaces any labelling on the layer with a single label class driven by the given
        /// expression. Errors are logged and leave the layer as far as it got.
        /// </summary>
        public static void LayerLabel(IGeoFeatureLayer geoFeatureLayer, string expression)
        {
            try
            {
                // Existing annotation classes are cleared first, so that after the Add below the
                // new class is the only one.
                geoFeatureLayer.AnnotationProperties.Clear();
                var overPosterLayerProperties = new BasicOverposterLayerPropertiesClass();
                // One label per part means that a multipart feature gets one label for each of its
                // parts.
                overPosterLayerProperties.NumLabelsOption =
                                    esriBasicNumLabelsOption.esriOneLabelPerPart;
                var annoLayerProps = new LabelEngineLayerPropertiesClass();

                // The default symbol and font of a fresh label-engine object are reused.
                var symbol = annoLayerProps.Symbol;
                symbol.Font = annoLayerProps.Symbol.Font;

                annoLayerProps.BasicOverposterLayerProperties = overPosterLayerProperties;
                annoLayerProps.Symbol = symbol;
                var lyrAnno = annoLayerProps as IAnnotateLayerProperties;

                lyrAnno.FeatureLayer = geoFeatureLayer;
                // All features are labelled, not only selected or visible ones.
                lyrAnno.LabelWhichFeatures = esriLabelWhichFeatures.esriAllFeatures;

                annoLayerProps.Expression = expression;

                geoFeatureLayer.AnnotationProperties.Add(lyrAnno);
            }
            catch(Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Creates a scratch workspace to use.
        /// </summary>
        /// <returns>The created scratch workspace.</returns>
        public static IWorkspace OpenScratchWorkspace()
        {
            // Each call creates a new file geodatabase with a GUID name in the folder returned by
            // VALRENO.Functions.GetTempFolder, so repeated calls never collide with earlier
            // scratch workspaces.
            var workspaceFactory = Activator.CreateInstance(Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory")) as IWorkspaceFactory;

            var name = workspaceFactory.Create(VALRENO.Functions.GetTempFolder(), Guid.NewGuid() + ".gdb", null, 0) as IName;
            // Opening the returned workspace name gives the usable workspace.
            return (IWorkspace)name.Open();
        }


        /// <summary>
        /// Creates an specified workspace.
        /// </summary>
        /// <returns>The created workspace.</returns>
        public static IWorkspace CreateWorkspace(string workspaceType, string workspaceDirectory)
        {
            // Chooses the workspace factory by name; workspaceType accepts "Shapefile",
            // "PersonalGeodatabase" or "FileGeodatabase".
            var geodatabaseType = default(Type);

            switch (workspaceType)
            {
                case "Shapefile":
                    geodatabaseType = Type.GetTypeFromProgID("esriDataSourcesFile.ShapefileWorkspaceFactory");
                    break;

                case "PersonalGeodatabase":
                    geodatabaseType = Type.GetTypeFromProgID("esriDataSourcesGDB.AccessWorkspaceFactory");
                    break;

                case "FileGeodatabase":
                    geodatabaseType = Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory");
                    break;
            }

            var workspaceFactory = Activator.CreateInstance(geodatabaseType) as IWorkspaceFactory;

            // CreateDirectory does nothing when the folder already exists, so the method can be
            // reused on the same directory.
            Directory.CreateDirectory(workspaceDirectory);
            // The workspace itself is named after the workspaceType string, so "FileGeodatabase"
            // in C:\Data is created as FileGeodatabase inside that folder. A backslash is added
            // because the factory expects a parent path.
            var workspaceName = workspaceFactory.Create(workspaceDirectory + @"\", workspaceType, null, 0) as IName;
            return (IWorkspace)workspaceName.Open();
        }

        /// <summary>
        /// Creates an in-memory workspace to use.
        /// </summary>
        /// <returns>The created in-memory workspace.</returns>
        public static IWorkspace CreateInMemoryWorkSpace()
        {
            // An in-memory workspace has no folder on disk, which is why the parent path given to
            // Create is an empty string.
            var workspaceFactory = new InMemoryWorkspaceFactoryClass() as IWorkspaceFactory;

            var name = workspaceFactory.Create(string.Empty, "InMemoryWorkspace", null, 0) as IName;
            return (IWorkspace)name.Open();
        }

        /// <summary>
        /// Deletes every feature class in the workspace. Each COM object is handed to the caller's
        /// ComReleaser, which releases them when it is disposed.
        /// </summary>
        public static void DeleteDatasetWorkspace(IWorkspace workspace, ESRI.ArcGIS.ADF.ComReleaser comReleaser)
        {
            try
            {
                // Only feature-class datasets are listed, so tables, rasters and other dataset
                // types stay in place.
                var enumDataset = workspace.get_Datasets(esriDatasetType.esriDTFeatureClass);
                comReleaser.ManageLifetime(enumDataset);
                IDataset myEnumDataset;
                while ((myEnumDataset = enumDataset.Next()) != null)
                {
                    comReleaser.ManageLifetime(myEnumDataset);
                    // Deleting while enumerating relies on Next still working after the current
                    // dataset is removed. The first exception ends the loop, so any feature
                    // classes after it remain.
                    myEnumDataset.Delete();
                }
            }
            catch(Exception  ex)
            {
                Logger.Log.Debug(ex);
            }

        }
        #endregion  
        #region Geometry transformations

        /// <summary>
        /// Builds a point, polygon or polyline from GenericPoint coordinates. Returns null for an
        /// empty collection or when an exception is logged.
        /// </summary>
        public static IGeometry CreateGeometryFromPointCollection(this ObservableCollection<GenericPoint> points, ShapeTypes shapeType)
        {
            IGeometry returnValue = null;

            try
            {
                if (points.Count > 0)
                {
                    // For the point shape type only the first entry is used, and the others are
                    // ignored.
                    if (shapeType == ShapeTypes.Points)
                    {
                        // Z is set only when it is a number, so a NaN Z yields a point without an
                        // explicit Z value.
                        if (double.IsNaN(points[0].Z))
                            returnValue = new PointClass { X = points[0].X, Y = points[0].Y };
                        else
                            returnValue = new PointClass { X = points[0].X, Y = points[0].Y, Z = points[0].Z };
                    }
                    else
                    {
                        // Any shape type other than Polygons produces a polyline.
                        returnValue = (shapeType == ShapeTypes.Polygons)
                                      ? new PolygonClass() as IGeometry
                                      : new PolylineClass() as IGeometry;

                        // Vertices are added in collection order with their Z copied as is. A
                        // polygon is not explicitly closed here.
                        foreach (var pt in points)
                            (returnValue as IPointCollection).AddPoint(new PointClass { Z = pt.Z, X = pt.X, Y = pt.Y }, Type.Missing, Type.Missing);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return returnValue;
        }

        /// <summary>
        /// Creates a generic point collection based on IPoints.
        /// </summary>
        /// <param name="iPoints">The points.</param>
        /// <param name="layer">The layer whose spatial reference the points are projected to.</param>
        /// <returns>An ObservableCollection.</returns>
        public static ObservableCollection<GenericPoint> CreatePointCollectionFromIPoints(IEnumerable<IPoint> iPoints, ILayer layer)
        {
            // Converts IPoints to GenericPoints, reprojecting them first to the layer's spatial
            // reference when the layer is a FeatureLayerClass. For any other layer the coordinates
            // are copied unchanged.
            var returnValue = new ObservableCollection<GenericPoint>();

            foreach (var pt in iPoints)
            {
                if (layer is FeatureLayerClass && layer != null)
                {
                    // Project changes the caller's IPoint in place, so the input points keep the
                    // layer's coordinate system after the call.
                    pt.Project((layer as FeatureLayerClass).SpatialReference);
                }
                returnValue.Add(new GenericPoint { X = pt.X, Y = pt.Y, Z = pt.Z });
            }
            return returnValue;
        }


        /// <summary>
        /// Creates an IPoint collection base on a Generic collection.
        /// </summary>
        /// <param name="genericPoints">The generic points.</param>
        /// <param name="shapeType">Type of the shape.</param>
        /// <returns>An ObservableCollection.</returns>
        public static ObservableCollection<IPoint> CreateIPointsFromPointCollection(ObservableCollection<GenericPoint> genericPoints, ShapeTypes shapeType)
        {
            // Each GenericPoint becomes a new PointClass with the same X, Y and Z. The shapeType
            // argument does not affect the result.
            ObservableCollection<IPoint> returnValue = new ObservableCollection<IPoint>();

            try
            {
                foreach (var pt in genericPoints)
                    returnValue.Add(new PointClass { Z = pt.Z, X = pt.X, Y = pt.Y });

            }
            catch (Exception ex)
            {
                // If an exception is logged, the points converted before it are still returned.
                Logger.Log.Debug(ex);
            }
            return returnValue;
        }


        /// <summary>
        /// Creates the union of all polygons.
        /// </summary>
        /// <returns>An IPolygon object</returns>
        public static IPolygon CreateUnionPolygon(IEnumerable<IGeometry> geometries)
        {
            // Unions all input geometries into one polygon. Every item must be an IPolygon,
            // otherwise the cast in the foreach throws and the exception is passed to the caller.
            IGeometryCollection geometryCollection = new GeometryBagClass();
            ITopologicalOperator2 allTopOp = new PolygonClass();

            try
            {
                foreach (IPolygon geometry in geometries)
                {
                    // Open polygons are closed and simplified before the union, so the topological
                    // operator works on valid rings.
                    if (!geometry.IsClosed)
                    {
                        geometry.Close();
                        geometry.SimplifyPreserveFromTo();
                    }
                    ISpatialReference geometrySpatialReference = geometry.SpatialReference;
                    geometryCollection.AddGeometry(geometry, Type.Missing, Type.Missing);
                    // The spatial reference of the copy in the bag is set again from the source
                    // geometry, so every member keeps its own reference for ConstructUnion.
                    geometryCollection.get_Geometry(geometryCollection.GeometryCount - 1).SpatialReference = geometrySpatialReference;
                }
                // ConstructUnion fills allTopOp, the polygon created above, which is why that same
                // object is returned. An empty input returns an empty polygon.
                allTopOp.ConstructUnion(geometryCollection as IEnumGeometry);
            }
            catch (Exception)
            {
                throw;
            }
            return allTopOp as IPolygon;
        }

        /// <summary>
        /// Creates the union polyline.
        /// </summary>
        /// <returns>An IPolyline object</returns>
        public static IPolyline CreateUnionPolyline(IEnumerable<IGeometry> geometries)
        {
            // The polyline counterpart of CreateUnionPolygon. Inputs must be IPolylines and are
            // not closed or simplified first.
            IGeometryCollection geometryCollection = new GeometryBagClass();
            ITopologicalOperator2 allTopOp = new PolylineClass();

            try
            {
                foreach (IPolyline geometry in geometries)
                {
                    ISpatialReference geometrySpatialReference = geometry.SpatialReference;
                    geometryCollection.AddGeometry(geometry, Type.Missing, Type.Missing);
                    geometryCollection.get_Geometry(geometryCollection.GeometryCount - 1).SpatialReference = geometrySpatialReference;
                }
                allTopOp.ConstructUnion(geometryCollection as IEnumGeometry);
            }
            catch (Exception)
            {
                throw;
            }
            return allTopOp as IPolyline;
        }

        /// <summary>
        /// Creates the polyline from polygon.
        /// </summary>
        /// <param name="polygon">The polygon.</param>
        /// <returns>same polygon but now a polyline object</returns>
        public static IPolyline CreatePolylineFromPolygon(IPolygon polygon)
        {
            // Turns each ring of the polygon into a path of a new polyline, so the outline is kept
            // and the area is lost. Returns null when an exception is logged.
            IGeometryCollection polylines = new PolylineClass();

            try
            {
                // The polygon is cloned so that reading its rings never touches the caller's
                // geometry.
                IGeometryCollection gc = (IGeometryCollection)((IClone)polygon).Clone();
                for (int i = 0; i <= gc.GeometryCount - 1; i++)
                {
                    ISegmentCollection polyline = new PathClass();
                    // A ring is a segment collection, so its segments can be copied straight into
                    // a new path.
                    polyline.AddSegmentCollection((ISegmentCollection)gc.get_Geometry(i));
                    polylines.AddGeometry(polyline as IGeometry, Type.Missing, Type.Missing);
                }
            }
            catch(Exception ex)
            {
                Logger.Log.Debug(ex);
                polylines = null;
            }
            return polylines as IPolyline;
        }
        #endregion

        #region Stuff related to Queries


        /// <summary>
        /// Generates the cut polygon feature.
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <param name="geometry">The cutting geometry.</param>
        public static ISet GenerateCutPolygonFeature(IFeature feature, IGeometry geometry)
        {
            // Splits the feature with the cutting geometry and returns the set of features that
            // result.
            IFeatureEdit editFeature;
            var createdFeatures = default(ISet);

            // Edit the feature: cut the feature  
            editFeature = feature as IFeatureEdit;
            try
            {
                // On failure the exception message is shown to the user in a message box and null
                // is returned.
                createdFeatures = editFeature.Split(geometry);
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            return createdFeatures;
        }

        /// <summary>
        /// Selects all features in a layer which spatialy passes the filter
        /// </summary>
        /// <param name="TargetLayer">The target layer.</param>
        /// <param name="SearchGeometry">The search geometry.</param>
        /// <param name="SpatialRelation">The spatial relation.</param>
        /// <param name="WhereClause">The where clause.</param>
        /// <returns>A cursor over the matching features</returns>
        public static IFeatureCursor SelectByLocation(ILayer TargetLayer, IGeometry SearchGeometry,
            esriSpatialRelEnum SpatialRelation, string WhereClause = "")
        {
            // The layer must be a feature layer, otherwise the cast throws InvalidCastException.
            // Because of that cast the call goes to the IFeatureLayer overload.
            return SelectByLocation((IFeatureLayer)TargetLayer, SearchGeometry, SpatialRelation, WhereClause);
        }

        /// <summary>
        /// Selects all features in a layer which spatialy passes the filter
        /// </summary>
        /// <param name="targetLayer">The target layer.</param>
        /// <param name="searchGeometry">The search geometry.</param>
        /// <param name="spatialRelation">The spatial relation.</param>
        /// <param name="whereClause">The where clause.</param>
        /// <returns>A cursor over the matching features</returns>
        public static IFeatureCursor SelectByLocation(IFeatureLayer targetLayer, IGeometry searchGeometry,
            esriSpatialRelEnum spatialRelation, string whereClause)
        {
            // A spatial filter on the layer's shape field combines the geometry relation with an
            // optional attribute where clause; null or empty becomes an empty clause, so no
            // attribute filter is applied.
            var spatialFilter = new SpatialFilterClass
            {
                Geometry = searchGeometry,
                GeometryField = targetLayer.FeatureClass.ShapeFieldName,
                SpatialRel = spatialRelation,
                WhereClause = string.IsNullOrEmpty(whereClause) ? string.Empty : whereClause
            };

            // With recycling set to false, each row the cursor returns is a separate object, so
            // features can be held after the cursor moves on. The caller owns the cursor.
            return targetLayer.FeatureClass.Search(spatialFilter, false);
        }

        /// <summary>
        /// Selects by rubber band.
        /// </summary>
        /// <param name="polygon">The polygon.</param>
        /// <param name="layer">The layer.</param>
        /// <param name="clearLayer">if set to <c>true</c> [clear layer].</param>
        public static void SelectByRubberBand(IGeometry polygon, IFeatureLayer layer, IMap map, bool clearLayer = false)
        {
            // Selects on the map every feature of the layer that lies inside the drawn geometry,
            // and optionally clears the layer's previous selection first.
            IFeatureCursor foundFeatures = null;
            using (ESRI.ArcGIS.ADF.ComReleaser releaser = new ESRI.ArcGIS.ADF.ComReleaser())
            {
                // The search geometry is projected in place into the layer's spatial reference, so
                // the caller's geometry changes. The layer must be a FeatureLayerClass for this
                // cast to succeed.
                polygon.Project(((FeatureLayerClass)layer).SpatialReference);
                // The Contains relation keeps only features the drawn geometry fully contains;
                // features that merely cross its edge are skipped.
                foundFeatures = SelectByLocation(layer, polygon, esriSpatialRelEnum.esriSpatialRelContains, string.Empty);
                releaser.ManageLifetime(foundFeatures);
                IFeature aFeature;
                // The old selection is cleared only once a first match exists, so a rubber band
                // that finds nothing leaves the current selection as it was.
                if ((aFeature = foundFeatures.NextFeature()) != null)
                {
                    if (clearLayer)
                        (layer as IFeatureSelection).Clear();

                    map.SelectFeature(layer, aFeature);
                }
                while ((aFeature = foundFeatures.NextFeature()) != null)
                {
                    map.SelectFeature(layer, aFeature);

                }
                // The ComReleaser releases the cursor when the using block ends.
                foundFeatures.Flush();
            }
        }

        /// <summary>
        /// Gets the cell size of a raster layer
        /// </summary>
        /// <param name="layer">The raster layer.</param>
        /// <returns>The width of a cell</returns>
        public static double GetRasterCellSize(IRasterLayer layer)
        {
            // Only the X component of the mean cell size is returned, so for non-square cells the
            // height is ignored.
            return (layer.Raster as IRasterProps).MeanCellSize().X;
        }


        /// <summary>
        /// Sets the no data value for a layer.
        /// </summary>
        /// <param name="layer">The raster layer.</param>
        /// <param name="value">The value.</param>
        public static void SetNoDataValue(IRasterLayer layer, double value)
        {
            (layer.Raster as IRasterProps).NoDataValue = value;
        }

        /// <summary>
        /// Gets the raster maximum value.
        /// </summary>
        /// <param name="raster">The raster.</param>
        /// <returns>the value of the cell with the highest value</returns>
        public static double GetRasterMaximumValue(IRaster raster)
        {
            // NaN is returned when the raster has no bands.
            double maximumValue = double.NaN;

            IRasterBandCollection rasterBandCollection = raster as IRasterBandCollection;

            if (rasterBandCollection.Count > 0)
            {
                // Only the first band is considered. Statistics are computed before they are read,
                // and invalid statistics are recalculated.
                rasterBandCollection.Item(0).ComputeStatsAndHist();

                if (rasterBandCollection.Item(0).Statistics != null &&
                    !rasterBandCollection.Item(0).Statistics.IsValid)
                    rasterBandCollection.Item(0).Statistics.Recalculate();

                maximumValue = rasterBandCollection.Item(0).Statistics.Maximum;
            }

            return maximumValue;
        }

        /// <summary>
        /// Gets the pixel value.
        /// </summary>
        /// <param name="raster">The raster.</param>
        /// <param name="point">The point.</param>
        /// <returns>the pixel value for the row and column of the point</returns>
        public static double IdentifyPixelValue(IRaster raster, IPoint point)
        {
            // Looks up the value of band 0 at a map point. The point is first projected in place
            // into the raster's spatial reference.
            IRaster2 newRaster = raster as IRaster2;
            point.Project((raster as IGeoDataset).SpatialReference);
            // Map X gives the column and map Y gives the row.
            int col = newRaster.ToPixelColumn(point.X);
            int row = newRaster.ToPixelRow(point.Y);

            object objectValue = newRaster.GetPixelValue(0, col, row);

            // A null pixel value is reported as 0. Any other value is parsed from its string form.
            if (objectValue == null)
                return 0;
            else
                return double.Parse(objectValue.ToString());
        }

        /// <summary>
        /// Gets the pixel value.
        /// </summary>
        /// <param name="raster">The raster.</param>
        /// <param name="xMap">The map x coordinate.</param>
        /// <param name="yMap">The map y coordinate.</param>
        /// <returns>the pixel value for the row and column of the coordinates</returns>
        public static double IdentifyPixelValue(this IRaster raster, double xMap, double yMap)
        {
            // Unlike the IPoint overload, no projection is done, so xMap and yMap must already be
            // in the raster's coordinate system.
            IRaster2 myRaster = raster as IRaster2;
            int col = myRaster.ToPixelColumn(xMap);
            int row = myRaster.ToPixelRow(yMap);

            object objectValue = myRaster.GetPixelValue(0, col, row);

            if (objectValue == null)
                return 0;
            else
                return double.Parse(objectValue.ToString());
        }



        #endregion Stuff related to Queries  

        /// <summary>
        /// Opens the raster data set.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static IRasterDataset OpenRasterDataSet(string path)
        {
            // The path is resolved through the geoprocessing utilities.
            IGPUtilities2 pGPUtility = new GPUtilitiesClass();
            IRasterDataset rasterDataset = null;
            try
            {
                // Any failure, including a path that does not open as a raster dataset, is
                // swallowed and gives null.
                rasterDataset = (IRasterDataset)pGPUtility.OpenRasterDatasetFromString(path);
            }
            catch (Exception ex)
            {
            }

            return rasterDataset;
        }


        /// <summary>
        /// Gets the raster workspace.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static IWorkspace GetRasterWorkspace(string path)
        {


            // Opens the folder at path as a raster workspace. OpenFromFile expects the folder
            // itself, not a raster file inside it.
            var workspaceFactory = new RasterWorkspaceFactoryClass();


            return workspaceFactory.OpenFromFile(path, 0);
        }

        /// <summary>
        /// Converts the esri geometry type to string, i.e. POINT, POLYLINE, POLYGON
        /// </summary>
        /// <param name="geometryType">Type of the geometry.</param>
        /// <returns></returns>
        public static string ConvertEsriGeometryTypeToString(esriGeometryType geometryType)
        {
            // Any geometry type not listed, such as an envelope, falls back to "POLYGON".
            string returnValue = "POLYGON";
            switch (geometryType)
            {
                case esriGeometryType.esriGeometryPoint:
                    returnValue = "POINT";
                    break;
                case esriGeometryType.esriGeometryMultipoint:
                    returnValue = "MULTIPOINT";
                    break;
                case esriGeometryType.esriGeometryPolyline:
                    returnValue = "POLYLINE";
                    break;
                case esriGeometryType.esriGeometryPolygon:
                    returnValue = "POLYGON";
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the feature where passes the point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="layer">The layer.</param>
        /// <param name="arcMap">The arc map.</param>
        /// <returns></returns>
        public static IFeature GetFeaturePointBelongsOn(IPoint point, FeatureLayerClass layer, IMap arcMap)
        {
            // Searches with a fixed tolerance of 0.002 and no where clause.
            var nearbyFeatures = GetAllFeatureCloseToPoint(point, layer, arcMap, 0.002, "");
            var returnValue = default(IFeature);
            // A single nearby feature is returned without further checks.
            if (nearbyFeatures.Count == 1)
            {
                returnValue = nearbyFeatures[0];
            }
            else
            {
                foreach (var item in nearbyFeatures)
                {
                    // With several candidates the first feature whose polyline starts within
                    // 0.0002 of the point in both X and Y wins. For example, point (10, 5) matches
                    // a start of (10.0001, 5.00015). Every candidate's shape must be a polyline
                    // for this to work, and null is returned when none matches.
                    if (Math.Abs((item.Shape as IPolyline).FromPoint.X - point.X) < 0.0002 && Math.Abs((item.Shape as IPolyline).FromPoint.Y - point.Y) < 0.0002)
                    {
                        returnValue = item;
                        break;
                    }
                }
            }
            return returnValue;
        }


        /// <summary>
        /// Gets the sub curve.
        /// </summary>
        /// <param name="inPolyLine">The polyline.</param>
        /// <param name="pnt1">The PNT1.</param>
        /// <param name="pnt2">The PNT2.</param>
        /// <returns></returns>
        public static IPolyline GetSubCurve(this IPolyline inPolyLine, IPoint pnt1, IPoint pnt2)
        {
            // get distance along for from and to points
            double Distance1 = GetDistanceAlong(inPolyLine, pnt1);
            // Both points are projected in place into the polyline's spatial reference by
            // GetDistanceAlong, and each is measured as a distance from the line's start.
            double Distance2 = GetDistanceAlong(inPolyLine, pnt2);

            // Distances are absolute, not ratios, and the sub-curve runs between the two measured
            // positions on the line.
            ICurve pCurve = inPolyLine as ICurve;
            ICurve curve;
            // get subcurve
            pCurve.GetSubcurve(Distance1, Distance2, false, out curve);

            if ((pCurve == null) || (pCurve.IsEmpty))
            {
                // unable to get subcurve
                throw new Exception("unable to get subcurve");
            }

            // GetSubcurve may return a single segment instead of a polyline.
            var polyline = curve as IPolyline;

            //if result is not a polyline, then it is at least a segment, so can add it
            //to a segmentcollection to make a polyline.
            if (polyline == null)
            {
                // A segment result is wrapped in a new polyline that keeps the segment's spatial
                // reference, so callers always get an IPolyline.
                polyline = new PolylineClass();
                ISegmentCollection pPolySegs = (ISegmentCollection)polyline;
                pPolySegs.AddSegment((ISegment)curve);
                polyline.SpatialReference = curve.SpatialReference;
            }
            else
            {
                // For a polyline result the start is moved exactly onto pnt1. pnt1 has already
                // been projected into the line's coordinate system.
                polyline.FromPoint = pnt1;
            }

            return polyline;
        }

        /// <summary>
        /// Gets the distance along.
        /// </summary>
        /// <param name="polyLine">The poly line.</param>
        /// <param name="pnt">The PNT.</param>
        /// <returns></returns>
        public static double GetDistanceAlong(this IPolyline polyLine, IPoint pnt)
        {
            // declare parameters
            IPoint rtnPnt = new PointClass();
            // Measures how far along the polyline, from its start, the point closest to pnt lies.
            // For a line from (0,0) to (100,0) and pnt (30,4) the result is 30.
            double distAlongCurve = double.NaN;
            // The side and offset are filled by the query but not returned; only the distance
            // along is used.
            double distFromCurve = double.NaN;
            bool bRightSide = false;

            // project point into polyline's coordinate system
            pnt.Project(polyLine.SpatialReference);

            // get distance along
            polyLine.QueryPointAndDistance(esriSegmentExtension.esriNoExtension, pnt,
                false, rtnPnt, ref distAlongCurve, ref distFromCurve, ref bRightSide);

            //  return distance along
            return distAlongCurve;
        }

      
        /// <summary>
        /// Sets the raster analysis environment.
        /// </summary>
        /// <param name="raster">The raster.</param>
        /// <param name="tempRasterWorkspacePath">The temp raster workspace path.</param>
        /// <returns></returns>
        public static IRasterAnalysisEnvironment SetRasterAnalysisEnvironment(IRaster raster, string tempRasterWorkspacePath)
        {
            // Builds a raster analysis environment that matches the given raster and writes to a
            // temporary folder, and makes it the default for later raster analyses. Any exception
            // returns null.
            var rastAnalysis = new RasterAnalysisClass() as IRasterAnalysisEnvironment;

            var rasterBase = raster as IRasterProps;

            var rasterDirectory = new DirectoryInfo(tempRasterWorkspacePath);
            try
            {
                // The temporary folder is created if missing, because GetRasterWorkspace opens an
                // existing directory.
                if (!rasterDirectory.Exists)
                {
                    rasterDirectory.Create();
                }

                IWorkspace rasterWorkspace = GetRasterWorkspace(tempRasterWorkspacePath);

                // Cell size is set from the raster's mean X size unless that size is 0.
                if (rasterBase.MeanCellSize().X != 0)
                {
                    rastAnalysis.SetCellSize(esriRasterEnvSettingEnum.esriRasterEnvValue, rasterBase.MeanCellSize().X);
                }


                // Set the analysis environment
                if (rasterWorkspace != null)
                {
                    rastAnalysis.OutWorkspace = rasterWorkspace;
                }
                if (rasterBase.Extent != null)
                {
                    // The raster is passed along with its extent so the environment can align
                    // output cells to it.
                    rastAnalysis.SetExtent(esriRasterEnvSettingEnum.esriRasterEnvValue, rasterBase.Extent, raster);

                }
                if (rasterBase.SpatialReference != null)
                {
                    rastAnalysis.OutSpatialReference = rasterBase.SpatialReference;
                }
                // SetAsNewDefaultEnvironment makes these settings the default for raster analysis
                // objects created afterwards, so the method must run before those objects are
                // created.
                rastAnalysis.SetAsNewDefaultEnvironment();
                return rastAnalysis;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
