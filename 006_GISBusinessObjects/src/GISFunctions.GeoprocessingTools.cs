/*
 * Wraps ArcGIS geoprocessing tools and a few ArcObjects calls as static helpers for raster
 * algebra, clipping, interpolation, format conversion and export, and reports the outcome as a
 * bool, or as a table or null for zonal statistics. Most helpers take the geoprocessor from
 * Processor, fill in tool parameters and environment values, turn on OverwriteOutput, call
 * Execute, and on any exception log it along with the geoprocessor messages instead of throwing.
 * IsNullRaster, RasterToPoint, CreateKrigingRaster and CreateIDWRaster save the Extent environment
 * and put it back in a finally block. RasterAdd, RasterMultiply and CopyRaster set Extent and
 * CellSize and leave them in place, so later tools run on the same processor inherit those
 * settings. Intersect first runs RepairGeometryVO on both inputs, and the two export methods read
 * features through ArcObjects directly rather than through the geoprocessor.
 */
#region using
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using VALRENO.Common;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.SpatialAnalyst;
using ESRI.ArcGIS.SpatialAnalystTools;
using ESRI.ArcGIS.esriSystem;

using ThirdParty.Logger;
#endregion

namespace GIS.BusinessObjects
{
    public static partial class GISFunctions
    {
        /// <summary>
        /// Adds two rasters cell by cell with the Spatial Analyst Plus tool and writes the sum to
        /// outputRaster. It returns true only when Execute does not throw, and a failure is logged
        /// rather than raised.
        /// </summary>
        public static bool RasterAdd(object firstRaster, object secondRaster, string outputRaster)
        {
            bool result = false;
            var gp = Processor;
            try
            {
                var op = new Plus(firstRaster, secondRaster, outputRaster);
                // MINOF limits the output to the area where both inputs overlap and uses the
                // smallest input cell size. For example, inputs with 10 and 30 unit cells give a
                // 10 unit output. Neither setting is reset afterward, so both stay on the
                // processor.
                gp.SetEnvironmentValue("Extent", "MINOF");
                gp.SetEnvironmentValue("CellSize", "MINOF");
                gp.OverwriteOutput = true;
                gp.Execute(op, null);
                result = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                Logger.Log.Debug(GetMessages(gp));
            }
            return result;
        }

        /// <summary>
        /// Multiplies two rasters cell by cell with the Times tool, using the same MINOF extent and
        /// cell size rules and the same failure handling as RasterAdd.
        /// </summary>
        public static bool RasterMultiply(object firstRaster, object secondRaster, string outputRaster)
        {
            bool result = false;
            var gp = Processor;
            try
            {
                var op = new Times(firstRaster, secondRaster, outputRaster);
                gp.SetEnvironmentValue("Extent", "MINOF");
                gp.SetEnvironmentValue("CellSize", "MINOF");
                gp.OverwriteOutput = true;
                gp.Execute(op, null);
                result = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                Logger.Log.Debug(GetMessages(gp));
            }
            return result;
        }

        /// <summary>
        /// Computes per-zone statistics of raster within each zone of the zone dataset through
        /// RasterZonalOp, without using the geoprocessor, and returns null if the operation throws.
        /// </summary>
        public static ITable ZonalStatisticsAsTable(IGeoDataset zone, IGeoDataset raster, bool ignoreNoData = true)
        {
            try
            {
                using (var disposer = new ComReleaser())
                {
                    var zonalOp = new RasterZonalOpClass();
                    disposer.ManageLifetime(zonalOp);
                    // The table is computed before the using block ends, and only zonalOp is
                    // released there. The returned table is not registered with the releaser, so
                    // it remains usable by the caller.
                    return zonalOp.ZonalStatisticsAsTable(zone, raster, ignoreNoData);
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
            return null;
        }

        /// <summary>
        /// Copies the layer's feature class into a new shapefile at filePath. It creates the
        /// folder, removes any old output, opens the folder as a shapefile workspace, validates the
        /// fields for that workspace and converts the features. It then reopens the result and
        /// drops the fields listed in ExcludedFields_shapefile. It returns false if the old file is
        /// still present, if the converter reports any invalid feature, if a field deletion fails,
        /// or if anything throws.
        /// </summary>
        public static bool ExportFeatureClassToShapefile(IFeatureLayer featureLayer, string filePath)
        {
            bool validate = true;
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                if (!fileInfo.Directory.Exists)
                {
                    fileInfo.Directory.Create();
                }
                // If the .shp path still exists after DeleteDataset, the method stops with false
                // rather than writing over it.
                DeleteDataset(filePath);
                if (File.Exists(filePath))
                {
                    return false;
                }

                // The shapefile name is the file name without its extension. For example,
                // C:\out\roads.shp makes C:\out the workspace and roads the feature class name.
                string newFCName = Path.GetFileNameWithoutExtension(filePath);
                IWorkspaceFactory shapeFactory = new ShapefileWorkspaceFactoryClass();
                IWorkspace inFeatClassWS = ((IDataset)featureLayer.FeatureClass).Workspace;
                IWorkspace outWS = shapeFactory.OpenFromFile(fileInfo.Directory.FullName, 0);

                IDataset inDS = inFeatClassWS as IDataset;
                IDataset outDS = outWS as IDataset;
                IName inName = inDS.FullName;
                IName outName = outDS.FullName;
                IWorkspaceName inWSName = (IWorkspaceName)inName;
                IWorkspaceName outWSName = (IWorkspaceName)outName;
                // The name object only describes where the converter should create the new feature
                // class. Nothing exists on disk until ConvertFeatureClass runs.
                IFeatureClassName fcName = new FeatureClassNameClass();
                IDatasetName outFCName = (IDatasetName)fcName;
                outFCName.Name = newFCName;
                outFCName.WorkspaceName = outWSName;

                ///////////////////Remove extra fields on exporting to shapefile//////////////////////
                IFeatureClass oriFeatClass = featureLayer.FeatureClass;
                // The field checker compares the source fields against the rules of the shapefile
                // workspace and returns outFields, a copy adjusted where the target does not
                // accept a field. outFields is both the schema given to the converter and the list
                // searched later for excluded fields.
                IFieldChecker fieldChecker = new FieldCheckerClass();
                IFields inFields = oriFeatClass.Fields;
                IFields outFields = null;
                IEnumFieldError enumFieldError = null;

                fieldChecker.InputWorkspace = inFeatClassWS;
                fieldChecker.ValidateWorkspace = outWS;
                fieldChecker.Validate(inFields, out enumFieldError, out outFields);

                if (enumFieldError != null)
                {

                    System.Console.WriteLine("Errors were encountered during field validation.");

                    IFieldError fieldError = null;
                    while ((fieldError = enumFieldError.Next()) != null)
                    {

                    }
                }

                String shapeFieldName = oriFeatClass.ShapeFieldName;
                int shapeFieldIndex = oriFeatClass.FindField(shapeFieldName);
                // The shape field's geometry definition is cloned, so the converter receives its
                // own copy of the geometry type and spatial reference rather than the source
                // object.
                IGeometryDef inGeometryDef = ((IClone)inFields.get_Field(shapeFieldIndex).GeometryDef).Clone() as IGeometryDef;

                IFeatureClassName inFeatClassName = ((IDataset)featureLayer.FeatureClass).FullName as IFeatureClassName;

                IFeatureDataConverter fdc = new FeatureDataConverterClass();

                // The arguments mean no query filter (all features), no target feature dataset,
                // the default configuration keyword, a flush interval of 1000 features and no
                // parent window. The returned enumeration lists the features that could not be
                // written.
                IEnumInvalidObject enumInvalidObject = fdc.ConvertFeatureClass(inFeatClassName, null, null, fcName, inGeometryDef, outFields, "", 1000, 0);
                enumInvalidObject.Reset();

                IInvalidObjectInfo errEnumInvalidObject;
                // Any single invalid feature marks the whole export as failed, and the field
                // cleanup below is then skipped.
                while ((errEnumInvalidObject = enumInvalidObject.Next()) != null)
                {
                    validate = false;
                }
                if (validate)
                {
                    // The written shapefile is reopened through LoadDataset, because deleting
                    // fields needs the new feature class and its ISchemaLock.
                    IFeatureClass featClass = LoadDataset(filePath) as IFeatureClass;
                    ISchemaLock schemaLock = featClass as ISchemaLock;

                    if (featClass != null && schemaLock != null)
                    {
                        try
                        {
                            // An exclusive schema lock is taken before the fields are deleted. The
                            // finally block returns it to a shared lock even if a deletion throws.
                            schemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                            var columns = featClass.Fields;
                            foreach (string excludedField in ExcludedFields_shapefile)
                            {
                                // Excluded names are looked up in the validated outFields, and
                                // names that are not found (-1) are skipped. Clearing Required
                                // before DeleteField lets the call accept a field the schema marks
                                // as required.
                                var index = outFields.FindField(excludedField);
                                if (index > -1)
                                {
                                    IFieldEdit2 fieldEdit = outFields.get_Field(index) as IFieldEdit2;
                                    fieldEdit.Required = false;
                                    featClass.DeleteField((IField)fieldEdit);
                                }

                            }
                        }
                        catch (Exception innerexception)
                        {
                            Logger.Log.Debug(innerexception);
                            validate = false;
                        }
                        finally
                        {
                            schemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                validate = false;
            }
            return validate;
        }

        /// <summary>
        /// Writes the attributes of every feature in the layer to a comma-separated text file, with
        /// a header row taken from the first feature's field names. Columns named in ExcludedFields
        /// are left out. All text is built in memory and handed to FileWriter, whose result is
        /// returned. A layer with no features produces an empty string, and false is returned only
        /// when something throws or the writer fails.
        /// </summary>
        public static bool ExportFeatureClassToCSVFile(IFeatureLayer featureLayer, string filePath)
        {
            StringBuilder builder = new StringBuilder();
            string line = string.Empty;
            try
            {
                using (var releaser = new ComReleaser())
                {
                    // A null filter returns every feature. The false argument asks for a
                    // non-recycling cursor, so each NextFeature call yields its own row object.
                    // The releaser frees the cursor when the using block ends.
                    IFeatureCursor cursor = featureLayer.FeatureClass.Search(null, false);
                    releaser.ManageLifetime(cursor);
                    IRow row = cursor.NextFeature();
                    List<int> excludedFields = new List<int>();
                    // Excluded names are resolved to column indexes once, before the loop. A name
                    // the feature class does not have is ignored.
                    foreach (string excludedField in ExcludedFields)
                    {
                        var index = featureLayer.FeatureClass.Fields.FindField(excludedField);
                        if (index > -1)
                        {
                            excludedFields.Add(index);
                        }

                    }

                    while (row != null)
                    {
                        // The header is written only while the builder is still empty, which means
                        // before the first data row. For example, with fields OID, Shape and Name,
                        // and Shape listed in ExcludedFields, the header is OID,Name.
                        if (builder.Length == 0)
                        {
                            for (int i = 0; i < row.Fields.FieldCount; i++)
                            {
                                if (!excludedFields.Contains(i))
                                {
                                    line = line + row.Fields.get_Field(i).Name + ",";
                                }
                            }
                            builder.AppendLine(line.TrimEnd(','));
                        }

                        // line still holds the header text at this point, so it is cleared before
                        // each data row is built.
                        line = string.Empty;
                        for (int i = 0; i < row.Fields.FieldCount; i++)
                        {
                            if (!excludedFields.Contains(i))
                            {
                                // Values are joined with commas. A value that itself contains a
                                // comma, a quote or a line break is wrapped in quotes.
                                line = line + EscapeCsvValue(row.get_Value(i)) + ",";
                            }
                        }

                        builder.AppendLine(line.TrimEnd(','));
                        row = cursor.NextFeature();
                    }
                }

                // The file is written only after the using block has released the cursor.
                return FileWriter.WriteStringToFile(builder.ToString(), filePath);
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
            return false;
        }

        /// <summary>
        /// Turns a field value into CSV text. Convert.ToString gives an empty string for null and
        /// DBNull. A value containing a comma, quote or line break is wrapped in quotes, with inner
        /// quotes doubled. For example, say "hi" is written as "say ""hi""".
        /// </summary>
        private static string EscapeCsvValue(object value)
        {
            string text = Convert.ToString(value);
            if (text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
            {
                return "\"" + text.Replace("\"", "\"\"") + "\"";
            }
            return text;
        }

        /// <summary>
        /// Clips the source layer's features to the clip layer's polygons with the Analysis Clip
        /// tool. The tolerance string is passed unchanged as the cluster tolerance.
        /// </summary>
        public static bool ClipShapeFile(IFeatureLayer sourceFile, IFeatureLayer clipFile, string tolerance,
            string outputFile)
        {
            var gp = Processor;
            var processor = new ESRI.ArcGIS.AnalysisTools.Clip(sourceFile, clipFile, outputFile);
            bool result = false;
            try
            {
                ShowGeoprocessingStatusDialog();
                processor.cluster_tolerance = tolerance;
                gp.OverwriteOutput = true;
                gp.Execute(processor, null);
                result = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                Logger.Log.Debug(GetMessages(gp));
            }
            return result;
        }

        /// <summary>
        /// Runs SetNull, which makes a cell NoData where expression is true on conditionalRaster
        /// and takes falseRaster's value elsewhere. The output folder is created first.
        /// </summary>
        public static bool SetNullRaster(object conditionalRaster, object falseRaster, string expression,
            string outputFilePath)
        {
            var gp = Processor;
            var processor = new SetNull(conditionalRaster, falseRaster, outputFilePath);
            var file = new FileInfo(outputFilePath);
            bool result = false;
            try
            {
                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                }
                processor.where_clause = expression;
                ShowGeoprocessingStatusDialog();
                gp.OverwriteOutput = true;
                gp.Execute(processor, null);
                result = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                Logger.Log.Debug(GetMessages(gp));
            }
            return result;
        }

        /// <summary>
        /// Runs IsNull, which writes 1 where the input cell is NoData and 0 elsewhere, optionally
        /// limited to an envelope. The current Extent is read before the try block and restored in
        /// finally, so the processor ends with the extent it started with, even when no envelope
        /// was given or Execute failed.
        /// </summary>
        public static bool IsNullRaster(object raster, string outputFilePath, IEnvelope envelope = null)
        {
            var gp = Processor;
            var processor = new IsNull(raster, outputFilePath);
            var file = new FileInfo(outputFilePath);
            bool result = false;
            object previousExtent = gp.GetEnvironmentValue("Extent");
            try
            {
                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                }
                ShowGeoprocessingStatusDialog();
                gp.OverwriteOutput = true;
                if (envelope != null)
                {
                    // The extent string lists XMin YMin XMax YMax separated by spaces. For
                    // example, an envelope from (0,0) to (100,50) becomes 0 0 100 50.
                    gp.SetEnvironmentValue("Extent", envelope.XMin + " " + envelope.YMin + " " +
                                                     envelope.XMax + " " + envelope.YMax);
                }
                gp.Execute(processor, null);
                result = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                Logger.Log.Debug(GetMessages(gp));
            }
            finally
            {
                gp.SetEnvironmentValue("Extent", previousExtent);
            }
            return result;
        }

        /// <summary>
        /// Runs Con, which takes trueRaster where expression holds on conditionalRaster and
        /// falseRaster, a raster or a constant, elsewhere. The false input and the where clause are
        /// set after construction because the constructor takes only the condition, the true input
        /// and the output.
        /// </summary>
        public static bool ConRaster(object conditionalRaster, object trueRaster, object falseRaster,
            string expression,
            string outputFilePath)
        {
            var gp = Processor;
            var processor = new Con(conditionalRaster, trueRaster, outputFilePath);
            var file = new FileInfo(outputFilePath);
            bool result = false;
            try
            {
                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                }
                processor.in_false_raster_or_constant = falseRaster;
                processor.where_clause = expression;
                ShowGeoprocessingStatusDialog();
                gp.OverwriteOutput = true;
                gp.Execute(processor, null);
                result = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                Logger.Log.Debug(GetMessages(gp));
            }
            return result;
        }

        /// <summary>
        /// Converts raster values to integers with the Int tool, which truncates toward zero. For
        /// example, 2.7 becomes 2 and -2.7 becomes -2.
        /// </summary>
        public static bool RasterToIntegerRaster(object raster, string outputFilePath)
        {
            var gp = Processor;
            var processor = new Int(raster, outputFilePath);
            var file = new FileInfo(outputFilePath);
            bool result = false;
            try
            {
                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                }
                ShowGeoprocessingStatusDialog();
                gp.OverwriteOutput = true;
                gp.Execute(processor, null);
                result = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                Logger.Log.Debug(GetMessages(gp));
            }
            return result;
        }

        /// <summary>
        /// Clips a raster with the Data Management Clip tool. extent is the rectangle string,
        /// extentLayer the template dataset, clippingGeometry the keyword that chooses clipping to
        /// the template's shape, and noDataValue the value written for cleared cells. The folder of
        /// the output is not created here.
        /// </summary>
        public static bool ClipRaster(object sourceRaster, object extentLayer, string extent, string noDataValue,
            string clippingGeometry,
            string outputFilePath)
        {
            var gp = Processor;
            var processor = new ESRI.ArcGIS.DataManagementTools.Clip(sourceRaster, extentLayer, outputFilePath);
            bool result = false;
            try
            {
                ShowGeoprocessingStatusDialog();
                processor.clipping_geometry = clippingGeometry;
                processor.rectangle = extent;
                processor.in_template_dataset = extentLayer;
                processor.nodata_value = noDataValue;
                gp.OverwriteOutput = true;
                gp.Execute(processor, null);
                result = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                Logger.Log.Debug(GetMessages(gp));
            }
            return result;
        }

        /// <summary>
        /// Copies a raster to outputFile. Arguments left as "#" ask the tool for its default, and
        /// the NONE values switch off the optional conversions. The background value is sent only
        /// when a value is given. Extent MAXOF covers the union of inputs and CellSize MINOF uses
        /// the finest cell. Both settings stay on the processor after the call.
        /// </summary>
        public static bool CopyRaster(string sourceRaster, string outputFile, string configurationKeyword = "#",
            double? ignoreBackgroundValue = null, string noDataValue = "#",
            string convert1BitTo8Bit = "NONE", string colorMapToRGB = "NONE", string pixelType = "#",
            string scalePixelValue = "NONE", string rgbToColormap = "NONE")
        {
            var gp = Processor;
            var processor = new ESRI.ArcGIS.DataManagementTools.CopyRaster(sourceRaster, outputFile);
            var file = new FileInfo(outputFile);
            bool result = false;
            try
            {
                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                }
                ShowGeoprocessingStatusDialog();
                processor.config_keyword = configurationKeyword;
                if (ignoreBackgroundValue.HasValue)
                {
                    processor.background_value = ignoreBackgroundValue.Value;
                }
                processor.nodata_value = noDataValue;
                processor.onebit_to_eightbit = convert1BitTo8Bit;
                processor.colormap_to_RGB = colorMapToRGB;
                processor.pixel_type = pixelType;
                processor.scale_pixel_value = scalePixelValue;
                processor.RGB_to_Colormap = rgbToColormap;
                gp.SetEnvironmentValue("Extent", "MAXOF");
                gp.SetEnvironmentValue("CellSize", "MINOF");
                gp.OverwriteOutput = true;
                gp.Execute(processor, null);
                result = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                Logger.Log.Debug(GetMessages(gp));
            }
            return result;
        }

        /// <summary>
        /// Adds a spatial index to the layer's data with the AddSpatialIndex tool, returning false
        /// and logging the messages if the tool fails.
        /// </summary>
        public static bool GenerateSpatialIndex(IFeatureLayer source)
        {
            var gp = Processor;
            var processor = new AddSpatialIndex(source);
            bool result = false;
            try
            {
                gp.OverwriteOutput = true;
                gp.Execute(processor, null);
                result = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                Logger.Log.Debug(GetMessages(gp));
            }
            return result;
        }

        /// <summary>
        /// Builds a kriging surface from the point layer's zField values. Cell size and lag are
        /// both taken from cellSize, and the tool is registered with a ComReleaser for the duration
        /// of the run. When an extent is given, it is merged with the points' area of interest and
        /// optionally padded before being set on the processor. In this method only the
        /// geoprocessor messages are logged on failure, not the exception itself.
        /// </summary>
        public static bool CreateKrigingRaster(string outputPath, IFeatureLayer pointLayer, string zField,
            decimal cellSize, IEnvelope extent = null, bool expandExtent = true)
        {
            var gp = Processor;
            bool result = false;
            var kriging = new Kriging();
            object extentVal = null;
            try
            {
                System.GC.Collect();
                using (var disposer = new ComReleaser())
                {
                    disposer.ManageLifetime(kriging);

                    kriging.in_point_features = pointLayer;
                    kriging.out_surface_raster = outputPath;
                    kriging.cell_size = Convert.ToDouble(cellSize);
                    kriging.z_field = zField;
                    // The semivariogram uses the spherical model with a lag equal to the cell
                    // size. For example, a cellSize of 25 gives Spherical 25.
                    kriging.semiVariogram_props = String.Format("Spherical {0}", Convert.ToDouble(cellSize));
                    if (extent != null)
                    {
                        // The caller's envelope is modified in place. Union grows it to include
                        // every point, and Expand with asRatio false adds 30 map units on each
                        // side. For example, an X range of 0 to 100 becomes -30 to 130.
                        extent.Union(pointLayer.AreaOfInterest.Envelope);
                        // A missing previous extent is stored as an empty string, so extentVal is
                        // non-null whenever an extent was set here, and the finally block always
                        // restores it.
                        extentVal = gp.GetEnvironmentValue("extent") ?? "";
                        if (expandExtent)
                        {
                           extent.Expand(30, 30, false);
                        }
                        // This extent string is built in the order XMin YMin XMax YMax, the same
                        // order used in IsNullRaster and RasterToPoint.
                        gp.SetEnvironmentValue("extent", extent.XMin + " " + extent.YMin + " " + extent.XMax + " " + extent.YMax);
                    }

                    gp.OverwriteOutput = true;
                    gp.Execute(kriging, null);
                }
                result = true;
            }
            catch (Exception)
            {
                Logger.Log.Debug(GetMessages(gp));
            }
            finally
            {
                if (extentVal != null)
                {
                    gp.SetEnvironmentValue("extent", extentVal);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds an inverse distance weighted surface from zField with the Idw tool. A supplied
        /// envelope is used as given, without being merged with the points or padded. The previous
        /// extent is saved as an empty string when none was set, and restored in finally.
        /// </summary>
        public static bool CreateIDWRaster(string outputPath, object pointLayer, string zField, decimal cellSize,
            IEnvelope extent = null, bool expandExtent = true)
        {
            var gp = Processor;
            bool result = false;
            var idw = new Idw(pointLayer, zField, outputPath);
            object extentVal = null;
            try
            {
                System.GC.Collect();
                using (var disposer = new ComReleaser())
                {
                    disposer.ManageLifetime(idw);

                    idw.in_point_features = pointLayer;
                    idw.cell_size = Convert.ToDouble(cellSize);
                    idw.z_field = zField;
                    if (extent != null)
                    {
                        extentVal = gp.GetEnvironmentValue("extent") ?? "";
                        gp.SetEnvironmentValue("extent", extent.XMin + " " + extent.YMin + " " + extent.XMax + " " + extent.YMax);
                    }

                    gp.OverwriteOutput = true;
                    gp.Execute(idw, null);
                }
                result = true;
            }
            catch (Exception)
            {
                Logger.Log.Debug(GetMessages(gp));
            }
            finally
            {
                if (extentVal != null)
                {
                    gp.SetEnvironmentValue("extent", extentVal);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a spline surface with its own new Geoprocessor whose environments are reset.
        /// Because of this, settings left on Processor by other helpers do not affect it. TENSION
        /// or REGULARIZED is chosen by isTensionType, and the cell size is sent only when it has a
        /// value. The output folder is created first.
        /// </summary>
        public static bool CreateSplineRaster(string outputPath, object pointLayer, string zField, decimal? cellSize,
            bool isTensionType, decimal weight, int numberOfPoints, IEnvelope extent = null, bool expandExtent = true)
        {
            var gp = new Geoprocessor();
            bool result = false;
            var spline = new Spline();
            object extentVal = null;
            try
            {
                FileInfo file = new FileInfo(outputPath);
                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                }

                using (var disposer = new ComReleaser())
                {
                    gp.ResetEnvironments();
                    disposer.ManageLifetime(spline);

                    spline.in_point_features = pointLayer;
                    spline.out_raster = outputPath;
                    spline.spline_type = isTensionType ? "TENSION" : "REGULARIZED";
                
                    if(cellSize.HasValue)
                    {
                        spline.cell_size = Convert.ToDouble(cellSize.Value);
                    }
                    spline.weight = Convert.ToDouble(weight);
                    spline.number_points = numberOfPoints;
                    spline.z_field = zField;
                    if (extent != null)
                    {
                        // Only a feature layer exposes an area of interest. For any other kind of
                        // input, the envelope is used as supplied before the optional 30 unit
                        // padding on each side.
                        if (pointLayer is IFeatureLayer)
                        {
                            extent.Union((pointLayer as IFeatureLayer).AreaOfInterest.Envelope);
                        }
                        extentVal = gp.GetEnvironmentValue("extent");
                        if (expandExtent)
                        {
                            extent.Expand(30, 30, false);
                        }
                        gp.SetEnvironmentValue("extent", extent.XMin + " " + extent.YMin + " " + extent.XMax + " " + extent.YMax);
                    }

                    gp.OverwriteOutput = true;
                    gp.Execute(spline, null);
                }
                result = true;
            }
            catch (Exception)
            {
                Logger.Log.Debug(GetMessages(gp));
            }
            finally
            {
                // The extent is restored only when GetEnvironmentValue returned a non-null value,
                // since no empty-string default is used in this method.
                if (extentVal != null)
                {
                    gp.SetEnvironmentValue("extent", extentVal);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs RepairGeometry, which edits the input features in place. No output path is
        /// involved, so only success or failure is returned.
        /// </summary>
        public static bool RepairGeometryVO(object inputLayer)
        {
            var gp = Processor;
            var processor = new RepairGeometry();
            bool result = false;
            try
            {
                processor.in_features = inputLayer;
             
                gp.OverwriteOutput = true;
                gp.Execute(processor, null);
                result = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                Logger.Log.Debug(GetMessages(gp));
            }
            return result;
        }
        /// <summary>
        /// Intersects two inputs into outputPath. Both inputs are repaired first, and the results
        /// of those repairs are not checked. Layers are replaced by their feature classes, and each
        /// input becomes one row of a two-column value table holding the input and its rank.
        /// </summary>
        public static bool Intersect(object inputLayer, object intersectingLayer,
           string outputPath)
        {
            RepairGeometryVO(inputLayer);
            RepairGeometryVO(intersectingLayer);
            var gp = Processor;
            var processor = new ESRI.ArcGIS.AnalysisTools.Intersect();
            bool result = false;
            try
            {
                IGpValueTableObject valueTable = new GpValueTableObjectClass();
                valueTable.SetColumns(2);
                if (inputLayer is IFeatureLayer)
                {
                    inputLayer = (inputLayer as IFeatureLayer).FeatureClass;
                }
                // AddRow creates the row, and SetValue then fills its two cells. "#" in the rank
                // column leaves the rank unset.
                valueTable.AddRow(ref inputLayer);
                valueTable.SetValue(0, 0, inputLayer);
                valueTable.SetValue(0, 1, "#");
               
                if (intersectingLayer is IFeatureLayer)
                {
                    intersectingLayer = (intersectingLayer as IFeatureLayer).FeatureClass;
                }

                valueTable.AddRow(ref intersectingLayer);
                valueTable.SetValue(1, 0, intersectingLayer);
                valueTable.SetValue(1, 1, "#");
                
                processor.in_features = valueTable;
                processor.out_feature_class = outputPath;
                gp.OverwriteOutput = true;
                gp.Execute(processor, null);
                result = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                Logger.Log.Debug(GetMessages(gp));
            }
            return result;
        }

        /// <summary>
        /// Converts a raster into polygons from the values in field. simplifyPolygon is the tool's
        /// keyword for whether polygon edges are smoothed.
        /// </summary>
        public static bool RasterToPolygon(object sourceRaster, string field, string outputPath, string simplifyPolygon)
        {
            var gp = Processor;
            var process = new ESRI.ArcGIS.ConversionTools.RasterToPolygon(sourceRaster, outputPath);
            bool result = false;
            try
            {
                ShowGeoprocessingStatusDialog();
                process.simplify = simplifyPolygon;
                process.raster_field = field;
                gp.OverwriteOutput = true;
                gp.Execute(process, null);
                result = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                Logger.Log.Debug(GetMessages(gp));
            }
            return result;
        }

        /// <summary>
        /// Converts raster cells into points carrying the value of field, optionally limited to an
        /// envelope. ignoreError only suppresses logging, and a failure still returns false. The
        /// Extent saved before the try block is restored in finally in every case.
        /// </summary>
        public static bool RasterToPoint(object sourceRaster, string field, string outputPath, IEnvelope envelope = null, bool ignoreError = false)
        {
            var gp = Processor;
            var process = new ESRI.ArcGIS.ConversionTools.RasterToPoint(sourceRaster, outputPath);
            bool result = false;
            object previousExtent = gp.GetEnvironmentValue("Extent");    
            try
            {
                ShowGeoprocessingStatusDialog();
                process.raster_field = field;
                gp.OverwriteOutput = true;
                if (envelope != null)
                { 
                    gp.SetEnvironmentValue("Extent", envelope.XMin + " " + envelope.YMin + " " +
                                                     envelope.XMax + " " + envelope.YMax);
                }
                gp.Execute(process, null);
                result = true;
            }
            catch (Exception exception)
            {
               if (!ignoreError)
               {
                   Logger.Log.Debug(exception);
                   Logger.Log.Debug(GetMessages(gp));
               }
            }
            finally
            {
                gp.SetEnvironmentValue("Extent", previousExtent);
            }
            return result;
        }
    }
}
