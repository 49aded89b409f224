/*
 * Wraps ArcGIS geoprocessing and Spatial Analyst calls as the steps of a hydrology workflow. The
 * steps build and rasterise a TIN, fill a DEM, derive flow direction and flow accumulation,
 * threshold accumulation into a stream raster, split it into stream links, trace drainage lines
 * and watershed polygons, and mosaic rasters. Most steps take input and output catalog paths, so
 * the output path of one call becomes an input path of the next. Most tool calls set overwrite,
 * maximum-of-inputs extent and minimum-of-inputs cell size on the Processor geoprocessor just
 * before Execute. The tool-running methods catch exceptions, log them together with the
 * geoprocessor messages from GetMessages, and return false or a possibly partial dictionary
 * instead of throwing.
 */
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Analyst3DTools;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.SpatialAnalystTools;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.SpatialAnalyst;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.ADF;

namespace GIS.BusinessObjects
{
    public static partial class GISFunctions
    {
        /// <summary>
        /// Builds a raster analysis environment from the given raster and makes it the new default,
        /// so raster operator objects created after this call use it. The returned object is the
        /// one that has just become the default.
        /// </summary>
        public static IRasterAnalysisEnvironment SetRasterAnalysisEnvironment(IRaster raster, IEnvelope envelop)
        {
            IRasterAnalysisEnvironment environment = new RasterAnalysisClass();
            IRasterProps rasterProps = (IRasterProps)raster;
            double cellSizeX = rasterProps.MeanCellSize().X;
            double cellSizeY = rasterProps.MeanCellSize().Y;
            // Uses the coarser of the two mean cell dimensions, so 10 x 12.5 gives 12.5. A raster
            // whose mean cell size is 0 in both directions leaves the cell size setting untouched.
            double maxCellSize = (cellSizeX > cellSizeY) ? cellSizeX : cellSizeY;
            object value;
            if (maxCellSize != 0.0)
            {
                value = maxCellSize;
                environment.SetCellSize(esriRasterEnvSettingEnum.esriRasterEnvValue, ref value);
            }
            value = envelop;
            object snapRaster = raster;
            // The envelope becomes the analysis extent, and the raster itself is passed as the
            // snap raster so output cells line up with its grid.
            environment.SetExtent(esriRasterEnvSettingEnum.esriRasterEnvValue, ref value, ref snapRaster);
            if (rasterProps.SpatialReference != null)
            {
                environment.OutSpatialReference = rasterProps.SpatialReference;
            }
            environment.SetAsNewDefaultEnvironment();
            return environment;
        }

        /// <summary>
        /// Returns true only when the path opens as a feature class of exactly the requested
        /// geometry type. Any exception, such as an unreadable path or a dataset that is not a
        /// feature class, is swallowed and yields false.
        /// </summary>
        public static bool ValidateFeatureSourceFiles(string filePath, esriGeometryType type)
        {
            IGPUtilities2 util = new GPUtilitiesClass();
            bool isValid = false;
            try
            {
                if (util.OpenFeatureClassFromString(filePath).ShapeType == type)
                {
                    isValid = true;
                }
            }
            catch (Exception)
            {
            }
            return isValid;
        }

        public static bool ValidateRasterSourceFiles(string catalogPath)
        {
            return OpenRasterDataSet(catalogPath) != null;
        }

        public static bool CreateTin(string sourceFile, string outputFolder)
        {
            return CreateTin(new List<string>() { sourceFile }, outputFolder);
        }

        /// <summary>
        /// Builds a four-column value table for the CreateTin tool and runs it. The columns are the
        /// input feature class, the height field, the surface feature type and the tag field.
        /// Inputs of any geometry type other than polyline, point, polygon or multipoint are
        /// skipped without error. An input path that cannot be opened throws, so the whole call
        /// returns false.
        /// </summary>
        public static bool CreateTin(IEnumerable<string> sourceFiles, string outputFolder)
        {
            Geoprocessor geoprocessor = Processor;
            CreateTin process = new CreateTin(outputFolder);
            IGPUtilities2 util = new GPUtilitiesClass();
            IGpValueTableObject inputTable = new GpValueTableObjectClass();
            int row = 0;
            bool success = false;

            try
            {
                inputTable.SetColumns(4);
                foreach (string catalogPath in sourceFiles)
                {
                    IFeatureClass featureClass = util.OpenFeatureClassFromString(catalogPath);
                    // Only these four geometry types are added to the table, so other shapes never
                    // reach the tool.
                    if (((featureClass.ShapeType == esriGeometryType.esriGeometryPolyline) || (featureClass.ShapeType == esriGeometryType.esriGeometryPoint)) || ((featureClass.ShapeType == esriGeometryType.esriGeometryPolygon) || (featureClass.ShapeType == esriGeometryType.esriGeometryMultipoint)))
                    {
                        object value = featureClass;
                        inputTable.AddRow(ref value);
                        value = "Shape.Z";
                        // Heights are read from the geometry's Z values rather than from an
                        // attribute field.
                        inputTable.SetValue(row, 1, ref value);
                        esriGeometryType shapeType = featureClass.ShapeType;
                        // Polygons and polylines are added as hard breaklines, while points and
                        // multipoints are added as mass points.
                        if ((shapeType == esriGeometryType.esriGeometryPolygon) || (shapeType == esriGeometryType.esriGeometryPolyline))
                        {
                            value = "hardline";
                            inputTable.SetValue(row, 2, ref value);
                        }
                        else
                        {
                            value = "masspoints";
                            inputTable.SetValue(row, 2, ref value);
                        }
                        value = "<None>";
                        // The row counter moves on only after a row is actually added, which keeps
                        // the indices passed to SetValue aligned with the rows created by AddRow.
                        inputTable.SetValue(row++, 3, ref value);
                    }
                }
                process.in_features = inputTable;
                geoprocessor.OverwriteOutput = true;
                // MAXOF uses the union of the input extents and MINOF uses the smallest input cell
                // size. The same pair is set before most Execute calls in these methods.
                geoprocessor.SetEnvironmentValue("Extent", "MAXOF");
                geoprocessor.SetEnvironmentValue("CellSize", "MINOF");
                geoprocessor.Execute(process, null);
                success = true;
            }
            catch (Exception exception)
            {
                ThirdParty.Logger.Logger.Log.Debug(exception);
                ThirdParty.Logger.Logger.Log.Debug(GetMessages(geoprocessor));
            }
            return success;
        }
        /// <summary>
        /// Interpolates the TIN linearly into a floating-point raster on a square grid of the given
        /// cell size. Returns true when Execute does not throw.
        /// </summary>
        public static bool CreateTinRaster(object sourceTin, object outputRaster, decimal cellSize)
        {
            Geoprocessor geoprocessor = Processor;
            TinRaster process = new TinRaster(sourceTin, outputRaster);
            bool success = false;
            try
            {
                process.data_type = "FLOAT";
                process.method = "LINEAR";
                // The decimal is formatted with the current culture, so a cellSize of 5 produces
                // the sample-distance keyword "CELLSIZE 5".
                process.sample_distance = string.Format("CELLSIZE {0}", cellSize);
                geoprocessor.OverwriteOutput = true;
                geoprocessor.SetEnvironmentValue("Extent", "MAXOF");
                geoprocessor.SetEnvironmentValue("CellSize", "MINOF");
                geoprocessor.Execute(process, null);
                success = true;
            }
            catch (Exception exception)
            {
                ThirdParty.Logger.Logger.Log.Debug(exception);
                ThirdParty.Logger.Logger.Log.Debug(GetMessages(geoprocessor));
            }
            return success;
        }

        public static bool CreateFlowDirection(string sourceRaster, string outputRaster)
        {
            Geoprocessor geoprocessor = Processor;
            FlowDirection process = new FlowDirection(sourceRaster, outputRaster);
            bool success = false;
            try
            {
                // With force_flow off, cells on the raster edge are not forced to flow outward and
                // get a direction from the usual steepest-descent rule.
                process.force_flow = "false";
                geoprocessor.OverwriteOutput = true;
                geoprocessor.SetEnvironmentValue("Extent", "MAXOF");
                geoprocessor.SetEnvironmentValue("CellSize", "MINOF");
                geoprocessor.Execute(process, null);
                success = true;
            }
            catch (Exception exception)
            {
                ThirdParty.Logger.Logger.Log.Debug(exception);
                ThirdParty.Logger.Logger.Log.Debug(GetMessages(geoprocessor));
            }
            return success;
        }

        public static bool CreateFlowAccumulation(string sourceRaster, string outputRaster)
        {
            Geoprocessor geoprocessor = Processor;
            FlowAccumulation process;
            bool success = false;
            try
            {
                // The tool object is constructed inside the try block, so failures during
                // construction are also logged and reported as false.
                process = new FlowAccumulation(sourceRaster, outputRaster);
                geoprocessor.OverwriteOutput = true;
                geoprocessor.SetEnvironmentValue("Extent", "MAXOF");
                geoprocessor.SetEnvironmentValue("CellSize", "MINOF");
                geoprocessor.Execute(process, null);
                success = true;
            }
            catch (Exception exception)
            {
                ThirdParty.Logger.Logger.Log.Debug(exception);
                ThirdParty.Logger.Logger.Log.Debug(GetMessages(geoprocessor));
            }
            return success;
        }

        /// <summary>
        /// Marks as stream every cell whose flow accumulation is at least numberOfCells and writes
        /// an integer raster with 1 on those cells and NoData elsewhere. A fresh GUID-named
        /// subfolder of the temp folder is created for the analysis environment.
        /// </summary>
        public static bool CreateStreamDefinition(string flowAccumlationRaster, string outputRaster, int numberOfCells)
        {
            string tempFolder = VALRENO.Functions.GetTempFolder() + Guid.NewGuid() + @"\";
            Geoprocessor geoprocessor = Processor;
            bool success = false;
            try
            {
                Directory.CreateDirectory(tempFolder);
                // The same loaded object is cast to both IGeoDataset and IRasterLayer, so the
                // layer that LoadEsriLayer returns must implement both.
                IGeoDataset raster = (IGeoDataset)LoadEsriLayer(flowAccumlationRaster);
                IRasterLayer rasterLayer = (IRasterLayer)raster;
                // The analysis environment is prepared before any raster operator object is
                // constructed below.
                SetRasterAnalysisEnvironment(rasterLayer.Raster, tempFolder);
                RasterMakerOpClass rasterMaker = new RasterMakerOpClass();
                IGeoDataset thresholdRaster = rasterMaker.MakeConstant(numberOfCells, true);
                RasterMathOpsClass comparisonOps = new RasterMathOpsClass();
                // The comparison is threshold > accumulation, so it is true below the threshold.
                // With numberOfCells 100, a cell with accumulation 99 compares true and a cell
                // with accumulation 100 compares false.
                IGeoDataset belowThresholdRaster = comparisonOps.GreaterThan(thresholdRaster, raster);
                IGeoDataset newRaster = rasterMaker.MakeConstant(1.0, true);
                RasterConditionalOpClass conditionalOp = new RasterConditionalOpClass();
                // SetNull blanks the cells where the comparison is true and takes the constant 1
                // elsewhere. Only cells at or above the threshold keep a value.
                IGeoDataset streamRaster = conditionalOp.SetNull(belowThresholdRaster, newRaster);
                RasterMathOpsClass integerOps = new RasterMathOpsClass();
                // The conditional result is converted to integer before CopyRaster writes it to
                // the output path.
                CopyRaster process = new CopyRaster(integerOps.Int(streamRaster), outputRaster);
                geoprocessor.OverwriteOutput = true;
                geoprocessor.SetEnvironmentValue("Extent", "MAXOF");
                geoprocessor.SetEnvironmentValue("CellSize", "MINOF");
                geoprocessor.Execute(process, null);
                success = true;
            }
            catch (Exception exception)
            {
                ThirdParty.Logger.Logger.Log.Debug(exception);
                ThirdParty.Logger.Logger.Log.Debug(GetMessages(geoprocessor));
            }
            return success;
        }

        /// <summary>
        /// StreamLink gives each stream section between junctions its own value, using the
        /// stream-definition raster and the flow-direction raster. The result is copied to
        /// outputRaster.
        /// </summary>
        public static bool CreateStreamSegementation(string flowDirection, string streamDefinition, string outputRaster)
        {
            Geoprocessor geoprocessor = Processor;
            bool success = false;
            try
            {
                IGeoDataset raster = (IGeoDataset)LoadEsriLayer(streamDefinition);
                IGeoDataset flowDirectionRaster = (IGeoDataset)LoadEsriLayer(flowDirection);
                RasterConditionalOpClass conditionalOp = new RasterConditionalOpClass();
                RasterHydrologyOpClass hydrologyOp = new RasterHydrologyOpClass();
                CopyRaster process = new CopyRaster(hydrologyOp.StreamLink(raster, flowDirectionRaster), outputRaster);
                geoprocessor.OverwriteOutput = true;
                geoprocessor.SetEnvironmentValue("Extent", "MAXOF");
                geoprocessor.SetEnvironmentValue("CellSize", "MINOF");
                geoprocessor.Execute(process, null);
                success = true;
            }
            catch (Exception exception)
            {
                ThirdParty.Logger.Logger.Log.Debug(exception);
                ThirdParty.Logger.Logger.Log.Debug(GetMessages(geoprocessor));
            }
            return success;
        }

        /// <summary>
        /// Converts the stream-link raster into line features, written to the path in outputRaster.
        /// The flow-direction raster is first cleaned into a temporary raster.
        /// </summary>
        public static bool CreateDrainageLines(string flowDirection, string streamSegmentation, string outputRaster)
        {
            GPUtilitiesClass gpUtilities = new GPUtilitiesClass();
            Geoprocessor processor = Processor;
            IVariantArray parameters = new VarArrayClass();
            // GetTempFileName creates an empty temp file, and only its name without extension is
            // reused here as the path of the intermediate raster.
            string temporaryFile = Path.GetTempPath() + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(Path.GetTempFileName());
            bool success = false;
            try
            {
                parameters.Add(flowDirection);
                parameters.Add(flowDirection);
                parameters.Add(temporaryFile);
                parameters.Add("0");
                // Con uses the flow-direction raster as both the condition and the true value.
                // Cells holding one of the eight single-direction codes keep their code, and every
                // other cell becomes 0.
                parameters.Add("VALUE IN (1,2,4,8,16,32,64,128)");
                processor.Execute("Con_sa", parameters, new TrackCancelClass());
                parameters = new VarArrayClass();
                parameters.Add(streamSegmentation);
                parameters.Add(temporaryFile);
                parameters.Add(outputRaster);
                parameters.Add("NO_SIMPLIFY");
                // StreamToFeature traces the stream-link raster along the cleaned directions.
                // NO_SIMPLIFY keeps every cell-step vertex in the output lines.
                processor.Execute("StreamToFeature_sa", parameters, new TrackCancelClass());
                // The intermediate raster is removed as a directory tree. If the delete throws,
                // the method returns false even though the output already exists.
                Directory.Delete(temporaryFile, true);
                success = true;
            }
            catch (Exception exception)
            {
                ThirdParty.Logger.Logger.Log.Debug(exception);
                ThirdParty.Logger.Logger.Log.Debug(GetMessages(processor));
            }
            return success;
        }

        /// <summary>
        /// Joins every current geoprocessor message, one per line, and returns the text. Each call
        /// also appends one "Error" entry with that text to the shared _messages list, even when
        /// there are no messages and the text is empty.
        /// </summary>
        public static string GetMessages(Geoprocessor processor)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < processor.MessageCount; i++)
            {
                builder.AppendLine(processor.GetMessage(i));
            }
            _messages.Add(new EsriMessage { Event = "Error", Message = builder.ToString(), Type = "Error" });
            return builder.ToString();
        }

        /// <summary>
        /// Delineates a watershed for each pour point, then turns the watershed raster into
        /// polygons keyed by the pour-point ID value. Polygons that share a key are merged with
        /// Union. The key is whatever value the idField holds, so the field must hold whole
        /// numbers, and pour points that share a value end up in one polygon.
        /// </summary>
        public static Dictionary<int, IPolygon> CreateSubcatchmentPolygonDictionary(IGeoDataset pointLayer, IGeoDataset flowDirectionRaster, string idField)
        {
            Geoprocessor geoprocessor = Processor;
            string tempFolder = VALRENO.Functions.GetTempFolder() + Guid.NewGuid() + @"\";
            Dictionary<int, IPolygon> dictionary = new Dictionary<int, IPolygon>();
            try
            {
                // The workspaces, the tool objects and the polygon layer are registered with the
                // ComReleaser, so their COM references are released when the using block ends.
                using (ComReleaser comReleaser = new ComReleaser())
                {
                    Directory.CreateDirectory(tempFolder);
                    SetRasterAnalysisEnvironment(flowDirectionRaster as IRaster, tempFolder);
                    IWorkspace workspace = OpenScratchWorkspace();
                    IWorkspace rasterWorkspace = GetRasterWorkspace(tempFolder);
                    Watershed process = new Watershed(flowDirectionRaster, pointLayer, tempFolder + "Raster");
                    comReleaser.ManageLifetime(workspace);
                    comReleaser.ManageLifetime(rasterWorkspace);
                    comReleaser.ManageLifetime(process);
                    process.pour_point_field = idField;
                    geoprocessor.OverwriteOutput = true;
                    geoprocessor.SetEnvironmentValue("Extent", "MAXOF");
                    geoprocessor.SetEnvironmentValue("CellSize", "MINOF");
                    geoprocessor.Execute(process, null);
                    // The watershed raster written to the temp folder is converted to a Polygon
                    // feature class in the scratch workspace and then loaded back as a layer.
                    RasterToPolygon polygonProcess = new RasterToPolygon(tempFolder + "Raster", workspace.PathName + @"\Polygon");
                    geoprocessor.Execute(polygonProcess, null);
                    IFeatureLayer layer = LoadEsriLayer(workspace.PathName + @"\Polygon") as IFeatureLayer;
                    comReleaser.ManageLifetime(polygonProcess);
                    comReleaser.ManageLifetime(layer);
                    // The zone value is looked for under two field spellings. If neither exists,
                    // the exception is caught below and the method returns the empty dictionary.
                    int field = layer.FeatureClass.FindField("Grid_code");
                    if (field == -1)
                    {
                        field = layer.FeatureClass.FindField("gridcode");
                    }
                    if (field == -1)
                    {
                        throw new Exception("Couldn't find the grid code field from the polygon!");
                    }
                    foreach (IFeature feature in GetFeatures(layer, "", false))
                    {
                        int key = Convert.ToInt32(feature.get_Value(field));
                        if (!dictionary.ContainsKey(key))
                        {
                            // ShapeCopy is stored, so each dictionary value is a geometry separate
                            // from the feature.
                            dictionary.Add(key, feature.ShapeCopy as IPolygon);
                        }
                        else
                        {
                            // One watershed zone can come out as several polygons. For example,
                            // two parts with grid code 7 are unioned into a single polygon under
                            // key 7.
                            dictionary[key] = (dictionary[key] as ITopologicalOperator).Union(feature.ShapeCopy) as IPolygon;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ThirdParty.Logger.Logger.Log.Debug(exception);
                ThirdParty.Logger.Logger.Log.Debug(GetMessages(geoprocessor));
            }
            // After a failure partway through the loop, the entries added before it are still
            // returned.
            return dictionary;
        }

        /// <summary>
        /// Fills sinks in the DEM and writes the result to outputRaster. A floating-point DEM goes
        /// straight through the Fill tool. An integer DEM is filled with the raster hydrology
        /// operator and then written through the Int tool, so the stored output is an integer
        /// raster.
        /// </summary>
        public static bool CreateFilledRaster(IRasterLayer demRasterLayer, string outputRaster)
        {
            Geoprocessor geoprocessor = Processor;
            bool success = false;
            string tempFolder = VALRENO.Functions.GetTempFolder() + Guid.NewGuid() + @"\";
            try
            {
                Directory.CreateDirectory(tempFolder);
                SetRasterAnalysisEnvironment(demRasterLayer.Raster, tempFolder);
                IGeoDataset raster;
                ESRI.ArcGIS.Geoprocessor.IGPProcess process;
                raster = (IGeoDataset)demRasterLayer.Raster;
                IRasterProps props = (IRasterProps)raster;
                if (!props.IsInteger)
                {
                    process = new ESRI.ArcGIS.SpatialAnalystTools.Fill(raster, outputRaster);
                }
                else
                {
                    // Type.Missing passes no z-limit to Fill.
                    object zLimit = Type.Missing;
                    process = new ESRI.ArcGIS.Analyst3DTools.Int(new RasterHydrologyOpClass().Fill(raster, ref zLimit), outputRaster);
                }
                geoprocessor.OverwriteOutput = true;
                geoprocessor.SetEnvironmentValue("Extent", "MAXOF");
                geoprocessor.SetEnvironmentValue("CellSize", "MINOF");
                geoprocessor.Execute(process, null);
                success = true;
            }
            catch (Exception exception)
            {
                ThirdParty.Logger.Logger.Log.Debug(exception);
                ThirdParty.Logger.Logger.Log.Debug(GetMessages(geoprocessor));
            }
            return success;
        }

        /// <summary>
        /// Maps the raster pixel type onto the mosaic pixel-type enum and delegates to the overload
        /// below. Pixel types without a case here, for example complex types, fall back to 32-bit
        /// float.
        /// </summary>
        public static bool CreateMosiac(IEnumerable<ILayer> sourceFiles, string outputRaster, rstPixelType pixelType, MosiacOperator mosiacOperator, 
            MosiacColormap colormap, double? cellSize = null)
        {
            MosiacPixelType mosiacPixelType = MosiacPixelType._32_BIT_FLOAT;
            switch(pixelType)
            {
                case rstPixelType.PT_U1:
                    mosiacPixelType = MosiacPixelType._1_BIT;
                    break;
                case rstPixelType.PT_U2:
                    mosiacPixelType = MosiacPixelType._2_BIT;
                    break;
                case rstPixelType.PT_U4:
                    mosiacPixelType = MosiacPixelType._4_BIT;
                    break;
                case rstPixelType.PT_UCHAR:
                    mosiacPixelType = MosiacPixelType._8_BIT_UNSIGNED;
                    break;
                case rstPixelType.PT_CHAR:
                    mosiacPixelType = MosiacPixelType._8_BIT_SIGNED;
                    break;
                case rstPixelType.PT_USHORT:
                    mosiacPixelType = MosiacPixelType._16_BIT_UNSIGNED;
                    break;
                case rstPixelType.PT_SHORT:
                    mosiacPixelType = MosiacPixelType._16_BIT_SIGNED;
                    break;
                case rstPixelType.PT_ULONG:
                    mosiacPixelType = MosiacPixelType._32_BIT_UNSIGNED;
                    break;
                case rstPixelType.PT_LONG:
                    mosiacPixelType = MosiacPixelType._32_BIT_SIGNED;
                    break;
                case rstPixelType.PT_FLOAT:
                    mosiacPixelType = MosiacPixelType._32_BIT_FLOAT;
                    break;
                case rstPixelType.PT_DOUBLE:
                    mosiacPixelType = MosiacPixelType._64_BIT;
                    break;
            }
            return CreateMosiac(sourceFiles, outputRaster, mosiacPixelType, mosiacOperator, colormap, cellSize);
        }
        /// <summary>
        /// Runs Mosaic To New Raster into a new single-band raster at outputRaster, using the given
        /// pixel type, mosaic method and colormap mode.
        /// </summary>
        public static bool CreateMosiac(IEnumerable<ILayer> sourceFiles, string outputRaster, MosiacPixelType pixelType, MosiacOperator mosiacOperator,
            MosiacColormap colormap, double? cellSize = null)
        {
            FileInfo fileInfo = new FileInfo(outputRaster);

            Geoprocessor geoprocessor = Processor;
            MosaicToNewRaster process = new MosaicToNewRaster();
            string inputRasters = String.Empty;
            GPUtilitiesClass gpUtilities = new GPUtilitiesClass();
            bool success = false;
            IGpValueTableObject valueTable = new GpValueTableObjectClass();
            try
            {
                // The output path is split into folder and file name. For example, C:\out\dem.tif
                // gives the location "C:\out\" and the name "dem.tif".
                process.output_location = fileInfo.DirectoryName + "\\";
                process.raster_dataset_name_with_extension = fileInfo.Name;
                valueTable.SetColumns(1);
                foreach (var layer in sourceFiles)
                {
                    // Each layer must also be an IDataset. Its input path is built as the
                    // workspace path plus the layer name, so the layer name has to match the
                    // dataset name on disk. Every entry ends with a semicolon, and an empty
                    // sequence gives an empty string.
                    inputRasters = inputRasters + (layer as IDataset).Workspace.PathName + "\\" + layer.Name + ";";
                }
                process.input_rasters = inputRasters;
                process.number_of_bands = 1;
                if (cellSize != null)
                {
                    // When no cell size is given, the tool's own cell-size choice applies.
                    process.cellsize = cellSize.Value;
                }
                // The leading underscore of the enum name is dropped, so _32_BIT_FLOAT is passed
                // as "32_BIT_FLOAT".
                process.pixel_type = pixelType.ToString().Substring(1);
                // The mosaic method and colormap mode are passed by enum name, so those names have
                // to match the tool's keywords.
                process.mosaic_method = mosiacOperator.ToString();
                process.mosaic_colormap_mode = colormap.ToString();

                geoprocessor.OverwriteOutput = true;
                geoprocessor.SetEnvironmentValue("Extent", "MAXOF");
                geoprocessor.SetEnvironmentValue("CellSize", "MINOF");
                geoprocessor.Execute(process, null);
                success = true;
            }
            catch (Exception exception)
            {
                ThirdParty.Logger.Logger.Log.Debug(exception);
                ThirdParty.Logger.Logger.Log.Debug(GetMessages(geoprocessor));
            }
            return success;
        }
    }
}
