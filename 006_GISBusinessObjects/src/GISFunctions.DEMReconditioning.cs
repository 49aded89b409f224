/*
 * Raster helpers that recondition a DEM by running ArcGIS Spatial Analyst, 3D Analyst and data
 * management tools: raising wall cells, outlining sags (depressions), carving culverts along point
 * pairs, natural neighbour interpolation, raster profiles and raster subtraction. Each method
 * builds a tool or raster operator, sets the Extent and CellSize environment on the geoprocessor
 * from GISFunctions.Processor, and executes it. Intermediate data goes to a GUID-named folder
 * under the temp folder, to the scratch workspace or to IN_MEMORY, and ComReleaser blocks release
 * the COM objects they manage. Failures are caught, and the exception is logged together with the
 * geoprocessor messages. Methods then return false, or for the profile, the points gathered so
 * far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using ThirdParty.Logger;
using ESRI.ArcGIS.SpatialAnalyst;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.AnalysisTools;


namespace GIS.BusinessObjects
{
    public static partial class GISFunctions
    {
        /// <summary>
        /// Writes outputLayer as a copy of the DEM in which cells covered by the internal wall
        /// features take their values from a raster built by RasterAdd from a constant
        /// innerWallHeight raster and the DEM. Polygon walls are first reduced to their outlines,
        /// and walls are buffered when wallBuffer yields a positive distance. originalDEMDataset
        /// must be an IRasterLayer, otherwise the casts throw and the method returns false. It
        /// returns true even when internalWallLayer is null, in which case no output raster is
        /// written.
        /// </summary>
        public static bool CreateBuildWalls(ESRI.ArcGIS.Geodatabase.IGeoDataset originalDEMDataset,
            ESRI.ArcGIS.Carto.IFeatureLayer extWallLayer,
            ESRI.ArcGIS.Carto.IFeatureLayer internalWallLayer,
            double innerWallHeight,
            double wallBuffer,
            string outputLayer)
        {
            // The same geoprocessor is used for executing the Con or Int tool and for reading
            // messages after a failure.
            var gp = GISFunctions.Processor;
            // A new GUID per call gives each run its own folder; the trailing backslash lets later
            // code append names directly.
            string saveFolder = VALRENO.Functions.GetTempFolder() + Guid.NewGuid().ToString() + "\\";
            bool success = false;
            try
            {
                ShowGeoprocessingStatusDialog();
                using (ESRI.ArcGIS.ADF.ComReleaser comRelease = new ESRI.ArcGIS.ADF.ComReleaser())
                {
                    var internalFolder = new System.IO.DirectoryInfo(saveFolder);
                    if (!internalFolder.Exists) internalFolder.Create();
                    IWorkspace rasterOutputworkspace = GISFunctions.GetRasterWorkspace(saveFolder);
                    IWorkspace saveFolderWorkspace = GISFunctions.OpenScratchWorkspace();
                    var rProps = (originalDEMDataset as IRasterLayer).Raster as IRasterProps;
                    // wallBuffer counts cells, not map units: a mean cell width of 2 and
                    // wallBuffer 1.5 give a buffer distance of 3. Abs turns a negative wallBuffer
                    // into a positive distance.
                    System.Double bufferDistance = System.Math.Abs(System.Convert.ToDouble(rProps.MeanCellSize().X) * System.Convert.ToDouble(wallBuffer));
                    SetRasterAnalysisEnvironment((originalDEMDataset as IRasterLayer).Raster, saveFolder);
                    // MAXOF makes the output extent the union of the inputs, and MINOF uses the
                    // finest input cell size.
                    gp.SetEnvironmentValue("Extent", "MAXOF");
                    gp.SetEnvironmentValue("CellSize", "MINOF");
                    if (internalWallLayer != null)
                    {
                        IFeatureClass featureClass = internalWallLayer.FeatureClass;
                        var spatialReference = (featureClass as IGeoDataset).SpatialReference;
                        // Only polygon outlines become walls, so each polygon is copied as a
                        // simplified polyline into a new class in the scratch workspace. Line
                        // layers skip this step and are used as they are.
                        if (featureClass.ShapeType == esriGeometryType.esriGeometryPolygon)
                        {
                            IFeatureClass newFeatureClass = CreateFeatureClass(saveFolderWorkspace.PathName, System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetTempFileName()),
                                esriGeometryType.esriGeometryPolyline, "", "DISABLED", "DISABLED", spatialReference);

                            foreach (var feature in GetFeatures(featureClass).ToList())
                            {
                                IFeature newFeature;
                                // CreateFeature and Store are each retried once; a second failure
                                // reaches the outer catch and the method returns false.
                                try { newFeature = newFeatureClass.CreateFeature(); }
                                catch { newFeature = newFeatureClass.CreateFeature(); }
                                var polyline = CreatePolylineFromPolygon(feature.Shape as IPolygon);
                                (polyline as ITopologicalOperator).Simplify();
                                newFeature.Shape = polyline;
                                try { newFeature.Store(); }
                                catch { newFeature.Store(); }
                            }
                            // From here featureClass points at whichever class the next step
                            // should consume: the outline copy, or the original lines.
                            featureClass = newFeatureClass;
                        }
                        // When bufferDistance is 0, the walls stay as lines and are rasterized as
                        // thin features; otherwise each wall is replaced by its buffer polygon.
                        if (bufferDistance > 0)
                        {
                            var bufferName = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetTempFileName());

                            IFeatureClass fClass = CreateFeatureClass(saveFolderWorkspace.PathName, bufferName,
                               esriGeometryType.esriGeometryPolygon, "", "DISABLED", "DISABLED", spatialReference);
                            foreach (var polygon in GetFeatures(featureClass).ToList())
                            {
                                IFeature newFeature;
                                try { newFeature = fClass.CreateFeature(); }
                                catch { newFeature = fClass.CreateFeature(); }
                                newFeature.Shape = (polygon.Shape as ITopologicalOperator).Buffer(bufferDistance);
                                try { newFeature.Store(); }
                                catch { newFeature.Store(); }
                            }
                            featureClass = fClass;
                        }

                        #region Conversion
                        ESRI.ArcGIS.GeoAnalyst.FeatureClassDescriptor featureClassDescriptor = new ESRI.ArcGIS.GeoAnalyst.FeatureClassDescriptor();
                        // The OID field is the rasterization value, so each wall cell holds the
                        // object ID of its feature and cells outside walls are NoData.
                        featureClassDescriptor.Create(featureClass, null, featureClass.OIDFieldName);
                        ESRI.ArcGIS.GeoAnalyst.IConversionOp converter = new ESRI.ArcGIS.GeoAnalyst.RasterConversionOp();
                        IGeoDataset pWallsGeo = converter.ToRasterDataset(featureClassDescriptor as IGeoDataset, "GRID", rasterOutputworkspace, "pWallsGeo").CreateDefaultRaster() as IGeoDataset;
                        #endregion
                        #region
                        ESRI.ArcGIS.SpatialAnalyst.RasterMathOpsClass isNullClass = new ESRI.ArcGIS.SpatialAnalyst.RasterMathOpsClass();
                        // IsNull yields 1 where no wall was rasterized and 0 on wall cells, which
                        // is the condition used by Con below.
                        IGeoDataset noWallRaster = isNullClass.IsNull(pWallsGeo);

                        // The constant raster uses the DEM's cell size, extent and spatial
                        // reference so it lines up cell for cell with the DEM when combined with
                        // it.
                        IRaster rasterConst = CreateConstantRaster(innerWallHeight, rasterOutputworkspace, GISFunctions.GetRasterCellSize((originalDEMDataset as IRasterLayer)), originalDEMDataset.Extent, originalDEMDataset.SpatialReference);
                        string newWallsPath = saveFolderWorkspace.PathName + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetTempFileName());
                        // The result is written to a unique path in the scratch workspace and
                        // loaded back, because Con needs it as its false branch.
                        RasterAdd(rasterConst, originalDEMDataset, newWallsPath);

                        IGeoDataset newWallsGeodataset = GISFunctions.LoadDataset(newWallsPath) as IGeoDataset;
                        #endregion
                        // Floating-point DEMs go straight through the Con tool; integer DEMs take
                        // the other branch so the output stays integer.
                        if (!rProps.IsInteger)
                        {
                            // Con keeps the DEM value where noWallRaster is 1 and takes the
                            // newWalls value where it is 0, i.e. on wall cells.
                            ESRI.ArcGIS.SpatialAnalystTools.Con convalue = new ESRI.ArcGIS.SpatialAnalystTools.Con
                                (noWallRaster, originalDEMDataset, outputLayer)
                            { in_false_raster_or_constant = newWallsGeodataset };

                            comRelease.ManageLifetime(convalue);
                            gp.OverwriteOutput = true;
                            gp.Execute(convalue, null);
                            comRelease.ManageLifetime(newWallsGeodataset);

                            comRelease.ManageLifetime(noWallRaster);
                            comRelease.ManageLifetime(pWallsGeo);
                            comRelease.ManageLifetime(featureClassDescriptor);
                        }
                        else
                        {
                            ESRI.ArcGIS.SpatialAnalyst.RasterConditionalOpClass conOperator = new ESRI.ArcGIS.SpatialAnalyst.RasterConditionalOpClass();
                            object rasterToUse = newWallsGeodataset;

                            // The conditional raster is computed through RasterConditionalOp
                            // first; the Int tool then truncates it and is the step that writes
                            // outputLayer.
                            ESRI.ArcGIS.Analyst3DTools.Int convalue = new ESRI.ArcGIS.Analyst3DTools.Int
                                (conOperator.Con(noWallRaster, originalDEMDataset, ref rasterToUse), outputLayer);


                            comRelease.ManageLifetime(convalue);
                            gp.OverwriteOutput = true;
                            gp.Execute(convalue, null);

                            comRelease.ManageLifetime(newWallsGeodataset);
                            comRelease.ManageLifetime(noWallRaster);
                            comRelease.ManageLifetime(pWallsGeo);
                            comRelease.ManageLifetime(featureClassDescriptor);
                        }
                    }
                    // This also runs when no internal wall layer was given, after which the method
                    // reports success.
                    DeleteDatasetWorkspace(saveFolderWorkspace, comRelease);
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                Logger.Log.Debug(GetMessages(gp));
            }
            finally
            {
                // A forced collection runs on both success and failure, after the ComReleaser
                // block has already released what it manages.
                System.GC.Collect();
            }

            return success;
        }

        /// <summary>
        /// Returns a raster holding the same value in every cell, sized by cellSize and the extent
        /// envelope, in spatialRefernce, and stored through workSpace. Passing false to
        /// MakeConstant requests a floating-point rather than an integer raster.
        /// </summary>
        public static ESRI.ArcGIS.Geodatabase.IRaster CreateConstantRaster(double constant,
            ESRI.ArcGIS.Geodatabase.IWorkspace workSpace, double cellSize, ESRI.ArcGIS.Geometry.IEnvelope extent,
            ESRI.ArcGIS.Geometry.ISpatialReference spatialRefernce)
        {
            ESRI.ArcGIS.GeoAnalyst.RasterMakerOpClass rm = new ESRI.ArcGIS.GeoAnalyst.RasterMakerOpClass();
            ESRI.ArcGIS.GeoAnalyst.IRasterAnalysisEnvironment rmEnv = (ESRI.ArcGIS.GeoAnalyst.IRasterAnalysisEnvironment)rm;
            rmEnv.OutWorkspace = workSpace;
            System.Object value = new System.Object();
            value = cellSize;
            // esriRasterEnvValue means the boxed value is taken literally as the cell size, not
            // derived from the input rasters.
            rmEnv.SetCellSize(ESRI.ArcGIS.GeoAnalyst.esriRasterEnvSettingEnum.esriRasterEnvValue, ref value);
            object snapRaster = System.Reflection.Missing.Value;
            value = extent;
            // The extent is taken from the envelope; passing Missing for the snap raster leaves it
            // unset.
            rmEnv.SetExtent(ESRI.ArcGIS.GeoAnalyst.esriRasterEnvSettingEnum.esriRasterEnvValue, ref value, ref snapRaster);
            rmEnv.OutSpatialReference = spatialRefernce;
            return ((ESRI.ArcGIS.GeoAnalyst.IRasterMakerOp)rm).MakeConstant(constant, false) as ESRI.ArcGIS.Geodatabase.IRaster;
        }
        /// <summary>
        /// Runs the Raster Calculator tool on a map algebra expression and writes the result to
        /// outputPath, creating the parent folder first. It returns false after logging if the tool
        /// or any earlier step throws.
        /// </summary>
        public static bool CreateCalulatedRasterLayer(string expression, string outputPath)
        {
            var gp = GISFunctions.Processor;
            var outputRasterLayer = new ESRI.ArcGIS.SpatialAnalystTools.RasterCalculator(expression, outputPath);
            bool success = false;
            System.IO.FileInfo info = new System.IO.FileInfo(outputPath);
            try
            {
                // A full collection and a wait for pending finalizers run before the tool starts,
                // so finalizers queued by earlier work complete first.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                if (!info.Directory.Exists) info.Directory.Create();
                ShowGeoprocessingStatusDialog();
                gp.OverwriteOutput = true;
                // MAXOF takes the union of the input extents: rasters covering x 0–100 and x
                // 50–200 give an output over 0–200.
                gp.SetEnvironmentValue("Extent", "MAXOF");
                gp.SetEnvironmentValue("CellSize", "MINOF");
                gp.Execute(outputRasterLayer, null);
                success = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                Logger.Log.Debug(GetMessages(gp));
            }
            return success;
        }

        /// <summary>
        /// Writes to outputFolder polygons of depression depth for sag areas of at least minSagArea
        /// square map units. Depth comes from the filled raster minus the DEM, in hundredths of the
        /// elevation unit. originalRasterLayer must be an IRasterLayer.
        /// </summary>
        public static bool CreateSagLayers(ESRI.ArcGIS.Geodatabase.IGeoDataset originalRasterLayer, string outputFolder, decimal minSagArea = 50)
        {
            bool success = false;

            // Rasters from this run go into their own GUID folder; vector intermediates go to the
            // scratch workspace under fixed names (dissolve, multiPart) that OverwriteOutput lets
            // later runs replace.
            string saveFolderLayer = VALRENO.Functions.GetTempFolder() + Guid.NewGuid().ToString() + "\\";

            IGeoDataset outputLayer;
            var rasterOp = new RasterMathOpsClass();
            System.IO.Directory.CreateDirectory(saveFolderLayer);
            string raster2PolygonOutputLayer;
            var gp = GISFunctions.Processor;
            System.IO.FileInfo info = new System.IO.FileInfo(outputFolder);
            try
            {
                SetRasterAnalysisEnvironment(((IRasterLayer)originalRasterLayer).Raster, saveFolderLayer);
                IWorkspace rasterWorkspace = GISFunctions.GetRasterWorkspace(saveFolderLayer);
                IWorkspace workSpace = GISFunctions.OpenScratchWorkspace();
                using (ComReleaser rasterOpComRelease = new ComReleaser())
                {
                    // CreateFilledRaster writes FilledRaster into the per-run folder, and it is
                    // loaded back as a dataset for the map algebra below.
                    CreateFilledRaster((ESRI.ArcGIS.Carto.IRasterLayer)originalRasterLayer, (saveFolderLayer + "FilledRaster"));
                    outputLayer = LoadEsriLayer((saveFolderLayer + "FilledRaster")) as IGeoDataset;
                    rasterOpComRelease.ManageLifetime(outputLayer);
                    // Filled minus original gives the depth per cell; cells where both rasters
                    // hold the same value give 0.
                    outputLayer = rasterOp.Minus(outputLayer, originalRasterLayer);
                    rasterOpComRelease.ManageLifetime(outputLayer);
                    // Multiplying by 100 and truncating with Int stores depths as whole
                    // hundredths: 0.237 becomes 23.7 and then 23. Any depth under 0.01 becomes 0.
                    outputLayer = rasterOp.Times(outputLayer, new RasterMakerOpClass().MakeConstant(100, false));
                    rasterOpComRelease.ManageLifetime(outputLayer);
                    outputLayer = rasterOp.Int(outputLayer);
                    rasterOpComRelease.ManageLifetime(outputLayer);
                    // The unique polygon class name is captured in raster2PolygonOutputLayer while
                    // the call runs, because the filter, reload and intersect steps below refer to
                    // it.
                    RasterToPolygon(outputLayer, "VALUE", workSpace.PathName + "\\" + (raster2PolygonOutputLayer = GetUniqueNameString()), "false");
                }

                using (ComReleaser filterPolyComService = new ComReleaser())
                {
                    outputLayer = LoadEsriLayer(workSpace.PathName + "\\" + raster2PolygonOutputLayer) as IGeoDataset;
                    // Selects every polygon whose Shape_Area equals the largest area in the class,
                    // so ties are all selected, and deletes them.
                    var polyToUseFilter = GetFeatures(outputLayer as IFeatureLayer, string.Format(
                       @"Shape_Area = (Select MAX(Shape_Area) from {0})",
                      raster2PolygonOutputLayer));

                    foreach (var item in polyToUseFilter)
                    {
                        item.Delete();
                    }
                }
                using (ComReleaser dissolveComService = new ComReleaser())
                {
                    // With no dissolve field, Dissolve merges all remaining polygons, and
                    // SINGLE_PART splits the result into one feature per contiguous area.
                    ESRI.ArcGIS.DataManagementTools.Dissolve disOperation = new ESRI.ArcGIS.DataManagementTools.Dissolve(outputLayer, workSpace.PathName + "\\dissolve");
                    disOperation.multi_part = "SINGLE_PART";
                    gp.OverwriteOutput = true;
                    gp.SetEnvironmentValue("Extent", "MAXOF");
                    gp.SetEnvironmentValue("CellSize", "MINOF");
                    gp.Execute(disOperation, null);
                    dissolveComService.ManageLifetime(disOperation);
                }
                using (ComReleaser dissolveComService = new ComReleaser())
                {
                    // A second single-part dissolve reads the first output, and its result,
                    // multiPart, is what the area filter and intersect use.
                    ESRI.ArcGIS.DataManagementTools.Dissolve secondDissolve = new ESRI.ArcGIS.DataManagementTools.Dissolve(workSpace.PathName + "\\dissolve", workSpace.PathName + "\\multiPart");
                    secondDissolve.multi_part = "SINGLE_PART";
                    gp.OverwriteOutput = true;
                    gp.SetEnvironmentValue("Extent", "MAXOF");
                    gp.SetEnvironmentValue("CellSize", "MINOF");
                    gp.Execute(secondDissolve, null);

                    dissolveComService.ManageLifetime(secondDissolve);
                }
                using (ComReleaser filteredLayerComService = new ComReleaser())
                {
                    var filteredOutputLayer = LoadEsriLayer(workSpace.PathName + "\\multiPart") as IFeatureLayer;
                    // The comparison is strictly less than, in square units of the layer's
                    // coordinates: with the default 50, a region of 42.5 is deleted and one of
                    // exactly 50 is kept.
                    DeleteFeatures(GetFeatures(filteredOutputLayer).Where(item => (item.ShapeCopy as IArea).Area < Convert.ToDouble(minSagArea)));
                    filteredLayerComService.ManageLifetime(filteredOutputLayer);
                }
                System.GC.Collect();
                // info wraps outputFolder itself, so this creates the folder that will contain the
                // intersect output, not outputFolder.
                if (!info.Directory.Exists) info.Directory.Create();
                using (ComReleaser intersectComService = new ComReleaser())
                {

                    gp = GISFunctions.Processor;
                    // Intersect takes a semicolon-separated list of the two quoted paths. Its
                    // output keeps the depth polygons, with their VALUE in hundredths, only where
                    // they lie inside a surviving sag region, and carries the attributes of both
                    // inputs.
                    ESRI.ArcGIS.AnalysisTools.Intersect interOperator = new ESRI.ArcGIS.AnalysisTools.Intersect
                        (string.Format("'{0}';'{1}'", workSpace.PathName + "\\multiPart",
                        workSpace.PathName + "\\" + raster2PolygonOutputLayer), outputFolder);
                    gp.OverwriteOutput = true;
                    gp.SetEnvironmentValue("Extent", "MAXOF");
                    gp.SetEnvironmentValue("CellSize", "MINOF");
                    gp.Execute(interOperator, null);
                    intersectComService.ManageLifetime(interOperator);
                }
                success = true;
            }
            catch (Exception ex)
            {

                Logger.Log.Debug(ex);
                Logger.Log.Debug(GetMessages(gp));
            }

            return success;
        }

        /// <summary>
        /// Joins culvert points into from/to pairs by matching each point's toIdField to another
        /// point's fromIdField. It interpolates a spline surface from the points'
        /// culvertElevationField, using buffered pair lines as barriers, and mosaics it with the
        /// DEM by cell minimum into outputFolder. The result is whatever CreateMosiac returns, or
        /// false on any exception.
        /// </summary>
        public static bool CreateCulvertRaster(ESRI.ArcGIS.Geodatabase.IGeoDataset rasterLayer, ESRI.ArcGIS.Carto.IFeatureLayer pointFeatureLayer,
            string fromIdField, string toIdField,
            string culvertElevationField, string culvertWidthField,
            string outputFolder)
        {
            bool success = false;
            var gp = GISFunctions.Processor;
            // culvertPairs maps the OID of a start point to the OID of its matched end point;
            // pointDict maps each normalized from ID to the OID of its point.
            var culvertPairs = new System.Collections.Generic.Dictionary<int, int>();
            var pointDict = new System.Collections.Generic.Dictionary<string, int>();
            string saveFolder = VALRENO.Functions.GetTempFolder() + System.Guid.NewGuid().ToString() + "\\";
            var culvertLayer = new ESRI.ArcGIS.Analyst3DTools.SplineWithBarriers();
            try
            {
                using (ESRI.ArcGIS.ADF.ComReleaser releaser = new ESRI.ArcGIS.ADF.ComReleaser())
                {
                    System.IO.Directory.CreateDirectory(saveFolder);
                    ESRI.ArcGIS.Geodatabase.IWorkspace tempGDBWorkSpace = GISFunctions.OpenScratchWorkspace();
                    ESRI.ArcGIS.Geodatabase.IWorkspace rasterWorkspace = GISFunctions.GetRasterWorkspace(saveFolder);

                    releaser.ManageLifetime(tempGDBWorkSpace);
                    releaser.ManageLifetime(rasterWorkspace);

                    IFeatureClass pointClass = pointFeatureLayer.FeatureClass;

                    ISpatialReference spatialre = (pointClass as IGeoDataset).SpatialReference;
                    releaser.ManageLifetime(spatialre);
                    SetRasterAnalysisEnvironment((rasterLayer as IRasterLayer).Raster, saveFolder);
                    var pfeatures = GetFeatures(pointClass).ToList();
                    int fromIdFieldIndex = pointFeatureLayer.FeatureClass.FindField(fromIdField);
                    int toIdFieldIndex = pointFeatureLayer.FeatureClass.FindField(toIdField);
                    int culvertWidthFieldId = pointFeatureLayer.FeatureClass.FindField(culvertWidthField);

                    foreach (var item in pfeatures)
                    {
                        // IDs are lower-cased and trimmed so " C1" and "c1" match. A from ID used
                        // by two points makes Add throw, and the method then returns false.
                        pointDict.Add(item.get_Value(fromIdFieldIndex).ToString().ToLower().Trim(), item.OID);
                    }

                    foreach (var item in pfeatures)
                    {
                        // A point already used as a pair's end is not paired again: with A (from
                        // c1, to c2) and B (from c2, to c1), only A→B is kept. Points whose to ID
                        // matches no from ID get no pair.
                        if ((culvertPairs.ContainsKey(item.OID) == false) && (culvertPairs.ContainsValue(item.OID) == false))
                        {
                            string objectID = item.get_Value(toIdFieldIndex).ToString().ToLower().Trim();
                            if (pointDict.ContainsKey(objectID))
                                culvertPairs.Add(item.OID, pointDict[objectID]);
                        }
                    }

                    IFeatureClass corridorFeatureClass = CreateFeatureClass(tempGDBWorkSpace.PathName, System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetTempFileName()),
                     esriGeometryType.esriGeometryPolygon, "", "DISABLED", "DISABLED", spatialre);
                    IFeatureClass barrierFeatureClass = CreateFeatureClass(tempGDBWorkSpace.PathName, System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetTempFileName()),
                      esriGeometryType.esriGeometryPolygon, "", "DISABLED", "DISABLED", spatialre);
                    releaser.ManageLifetime(corridorFeatureClass);
                    releaser.ManageLifetime(barrierFeatureClass);
                    foreach (int key in culvertPairs.Keys)
                    {
                        IFeature feature1 = pointClass.GetFeature(key), feature2 = pointClass.GetFeature(culvertPairs[key]);
                        // Pairs are skipped when a point is missing, when a point is paired with
                        // itself, or when the two points share an X or a Y value, since both
                        // coordinates must differ.
                        if (feature1 != null && feature2 != null && key != culvertPairs[key] &&
                            (feature1.ShapeCopy as IPoint).X != (feature2.ShapeCopy as IPoint).X &&
                            (feature1.ShapeCopy as IPoint).Y != (feature2.ShapeCopy as IPoint).Y)
                            try
                            {
                                var polyLine = new ESRI.ArcGIS.Geometry.PolylineClass();
                                polyLine.AddPoint(feature1.ShapeCopy as IPoint);
                                polyLine.AddPoint(feature2.ShapeCopy as IPoint);
                                var newFeature = corridorFeatureClass.CreateFeature();
                                // Width comes from the start point and is at least 1: a width of
                                // 0.4 gives a corridor buffer of 1 and a barrier buffer of 2, and
                                // a width of 3 gives 3 and 4.
                                double width = Math.Max(1, Convert.ToDouble(feature1.get_Value(culvertWidthFieldId)));
                                newFeature.Shape = (polyLine as ITopologicalOperator).Buffer(width);
                                try
                                {
                                    newFeature.Store();
                                }
                                catch { newFeature.Store(); }
                                var barrierFeature = barrierFeatureClass.CreateFeature();
                                barrierFeature.Shape = (polyLine as ITopologicalOperator).Buffer(width + 1);
                                try
                                {
                                    barrierFeature.Store();
                                }
                                catch { barrierFeature.Store(); }
                            }

                            catch (Exception ex)
                            {
                                throw ex;
                            }
                    }
                    // The barrier class is passed by a path built from the scratch workspace and
                    // the class's AliasName.
                    culvertLayer.Input_barrier_features = tempGDBWorkSpace.PathName + "\\" + barrierFeatureClass.AliasName;
                    culvertLayer.Input_point_features = pointFeatureLayer;
                    // Using the DEM's mean cell width keeps the spline grid at the DEM's
                    // resolution for the mosaic.
                    culvertLayer.Output_cell_size = ((((rasterLayer as IRasterLayer).Raster as IRasterProps).MeanCellSize().X));
                    culvertLayer.Output_raster = rasterWorkspace.PathName + "SplineLayer";
                    culvertLayer.Z_value_field = culvertElevationField;
                    culvertLayer.Smoothing_Factor = 1;
                    releaser.ManageLifetime(culvertLayer);
                    gp.OverwriteOutput = true;
                    gp.SetEnvironmentValue("Extent", "MAXOF");
                    gp.SetEnvironmentValue("CellSize", "MINOF");

                    gp.Execute(culvertLayer, null);
                    // MINIMUM gives each overlapping cell the lower of the DEM and the spline, so
                    // culvert elevations below the DEM cut into it while higher spline values
                    // leave the DEM unchanged. The output keeps the DEM's pixel type.
                    success = CreateMosiac(new List<ILayer> { (rasterLayer as ILayer), LoadEsriLayer(rasterWorkspace.PathName + "SplineLayer") },
                        outputFolder, ((rasterLayer as IRasterLayer).Raster as IRasterProps).PixelType, MosiacOperator.MINIMUM, MosiacColormap.FIRST);
                }
            }
            catch (Exception ex2)
            {
                Logger.Log.Debug(ex2);
                Logger.Log.Debug(GetMessages(gp));
            }

            return success;
        }

        /// <summary>
        /// Runs Natural Neighbor interpolation of zField from pointFeatureLayer into outputPath,
        /// optionally limited to envelope. With ignoreError set, failures are not logged, but the
        /// method still returns false.
        /// </summary>
        public static bool CreateInterpolatedNaturalNeighborRaster(object pointFeatureLayer, string zField, decimal? cellSize,
            ESRI.ArcGIS.Geometry.IEnvelope envelope, string outputPath, bool ignoreError = false)
        {
            ESRI.ArcGIS.SpatialAnalystTools.NaturalNeighbor naturalNeighborInterpolator = new ESRI.ArcGIS.SpatialAnalystTools.NaturalNeighbor();
            var gp = GISFunctions.Processor;
            bool success = false;
            System.IO.FileInfo info = new System.IO.FileInfo(outputPath);
            try
            {
                if (!info.Directory.Exists) info.Directory.Create();
                ShowGeoprocessingStatusDialog();
                System.GC.Collect();
                using (ESRI.ArcGIS.ADF.ComReleaser comRelease = new ESRI.ArcGIS.ADF.ComReleaser())
                {
                    comRelease.ManageLifetime(naturalNeighborInterpolator);
                    naturalNeighborInterpolator.in_point_features = pointFeatureLayer;
                    // With no cell size given and an ILayer input, the size is the shorter side of
                    // the layer's area of interest divided by 250: 5,000 by 2,000 gives 8. Other
                    // inputs with no cell size pass null to the tool.
                    if (!cellSize.HasValue && pointFeatureLayer is ILayer)
                        cellSize = System.Convert.ToDecimal(Math.Min((pointFeatureLayer as ILayer).AreaOfInterest.Height,
                        (pointFeatureLayer as ILayer).AreaOfInterest.Width) / 250);
                    naturalNeighborInterpolator.cell_size = cellSize;
                    naturalNeighborInterpolator.z_field = zField;

                    naturalNeighborInterpolator.out_raster = outputPath;
                    gp.OverwriteOutput = true;
                    // The extent string is "xmin ymin xmax ymax"; when envelope is null, this
                    // method leaves the Extent environment as it is.
                    if (envelope != null) gp.SetEnvironmentValue("Extent", envelope.XMin + " " + envelope.YMin + " " + envelope.XMax + " " + envelope.YMax);
                    gp.Execute(naturalNeighborInterpolator, null);
                }
                success = true;
            }
            catch (Exception ex)
            {
                if (!ignoreError)
                {
                    Logger.Log.Debug((ex));
                    Logger.Log.Debug(GetMessages(gp));
                }
            }
            return success;
        }

        /// <summary>
        /// Samples rasterLayer along a polyline, despite the parameter name polygon, and returns
        /// (distance along line, Z) pairs, one per vertex of the 3D line that InterpolateShape
        /// produces. Distances are measured on the input line when distanceAlongOriginalLine is
        /// set, otherwise on the interpolated line.
        /// </summary>
        public static System.Collections.Generic.List<System.Tuple<double, double>> PolylineCrossSectionInPoints
        (ESRI.ArcGIS.Geodatabase.IGeoDataset rasterLayer, ESRI.ArcGIS.Geometry.IPolyline polygon, bool distanceAlongOriginalLine = false)
        {
            var gp = GISFunctions.Processor;
            string saveFolder = VALRENO.Functions.GetTempFolder() + Guid.NewGuid().ToString() + "\\";
            System.Collections.Generic.List<System.Tuple<double, double>> points = new List<Tuple<double, double>>();
            try
            {
                // A null raster returns an empty list without touching the geoprocessor.
                if (rasterLayer != null)
                {

                    using (ESRI.ArcGIS.ADF.ComReleaser releaser = new ESRI.ArcGIS.ADF.ComReleaser())
                    {
                        // InterpolateShape takes feature input, so the line is stored as the only
                        // feature of a new in-memory class in the line's spatial reference.
                        IFeatureClass lineFeatureClass = GISFunctions.CreateFeatureClass(GISFunctions.CreateInMemoryWorkSpace(), null, GISFunctions.GetUniqueNameString(), GISFunctions.CreateFields(ShapeTypes.Polylines, null, polygon.SpatialReference), null, null, "");
                        ESRI.ArcGIS.Geodatabase.IFeature lineFeature = lineFeatureClass.CreateFeature();
                        lineFeature.Shape = polygon;
                        lineFeature.Store();
                        string newLine = "IN_MEMORY\\" + GISFunctions.GetUniqueNameString();
                        ESRI.ArcGIS.Analyst3DTools.InterpolateShape profile = new ESRI.ArcGIS.Analyst3DTools.InterpolateShape(rasterLayer, lineFeatureClass, newLine);
                        // Bilinear sampling interpolates Z from neighbouring cell centres, and the
                        // 3D result goes to a uniquely named IN_MEMORY class.
                        profile.method = "BILINEAR";

                        gp.OverwriteOutput = true;
                        // MINOF restricts the run to the overlap of the inputs' extents.
                        gp.SetEnvironmentValue("Extent", "MINOF");
                        gp.SetEnvironmentValue("CellSize", "MINOF");

                        gp.Execute(profile, null);
                        var copieLine = GISFunctions.LoadEsriLayer(newLine) as ESRI.ArcGIS.Carto.IFeatureLayer;
                        // Only the first output feature is read; if there is none, the list stays
                        // empty.
                        var feature = GISFunctions.GetFeatures(copieLine).FirstOrDefault();
                        if (feature != null)
                        {
                            IPolyline polyline = feature.ShapeCopy as IPolyline;
                            IPointCollection pointCollection = polyline as IPointCollection;

                            for (int i = 0; i < pointCollection.PointCount; i++)
                            {
                                IPoint pointOne = pointCollection.get_Point(i);

                                double tempDistanceAlongCurve = 0;
                                double tempDistanceFromCurve = 0;
                                bool rightside = false;
                                IPoint locationPoint = new PointClass();
                                // Get the Distance Along and Offset measure of a Point
                                if (distanceAlongOriginalLine)
                                {
                                    // Each vertex is projected into the measuring line's spatial
                                    // reference before QueryPointAndDistance; with asRatio false,
                                    // the distance along the curve comes back in map units.
                                    pointOne.Project(polygon.SpatialReference);
                                    polygon.QueryPointAndDistance(esriSegmentExtension.esriExtendTangentAtFrom | esriSegmentExtension.esriExtendEmbeddedAtFrom, pointOne, false, locationPoint,
                                                                 ref tempDistanceAlongCurve, ref tempDistanceFromCurve, ref rightside);
                                }
                                else
                                {
                                    pointOne.Project(polyline.SpatialReference);
                                    polyline.QueryPointAndDistance(esriSegmentExtension.esriExtendTangentAtFrom | esriSegmentExtension.esriExtendEmbeddedAtFrom, pointOne, false, locationPoint,
                                                                     ref tempDistanceAlongCurve, ref tempDistanceFromCurve, ref rightside);
                                }

                                // Z comes from the interpolated vertex. For example, vertices at
                                // 0, 10 and 25 along the line yield three pairs in vertex order
                                // with those distances.
                                points.Add(new Tuple<double, double>(tempDistanceAlongCurve, pointOne.Z));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                Logger.Log.Debug(GISFunctions.GetMessages(gp));
            }
            // An exception part-way through the loop still returns the points added before it.
            return points;
        }
        public static bool RasterSubtract(object firstRaster,
           object secondRaster, string outputRaster)
        {
            bool success = false;
            var gp = GISFunctions.Processor;
            try
            {
                // The Minus tool computes firstRaster minus secondRaster per cell. The MINOF
                // Extent and CellSize limit the output to the overlap of both inputs at the finer
                // cell size: cells of 1 and 2 give 1. It returns true only if the tool runs
                // without throwing.
                ESRI.ArcGIS.SpatialAnalystTools.Minus subtractOperator = new ESRI.ArcGIS.SpatialAnalystTools.Minus(firstRaster, secondRaster, outputRaster);
                //  Execute the operation.
                gp.SetEnvironmentValue("Extent", "MINOF");
                gp.SetEnvironmentValue("CellSize", "MINOF");
                gp.OverwriteOutput = true;
                gp.Execute(subtractOperator, null);

                success = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                Logger.Log.Debug(GISFunctions.GetMessages(gp));
            }

            return success;
        }


    }
}
