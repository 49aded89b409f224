/*
 * Holds the settings for deriving flow paths from a DEM raster and runs the chain of hydrology
 * geoprocessing steps that produce them. GenerateGISLayers writes each intermediate raster into
 * the output folder under a fixed name. It loads the stream shapefile, flow direction and flow
 * accumulation into the scenario's map as a group, and can make them the scenario's default flow
 * path layers. The indexer checks that a raster DEM and an output folder are given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using VALRENO;
using VO3.BusinessObjects.GIS.Layer;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects;
using VO3.BusinessObjects.Properties;
using System.IO;
using ESRI.ArcGIS.Geoprocessing;
using ThirdParty.Logger;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;


namespace VO3.BusinessObjects.GIS.Parameter
{
    ///<summary>
    ///A parameter for the flow path generation function
    ///</summary>
    public class FlowPathGeneration : VALRENOObject
    {
        /// <summary>
        /// The Target DEM for the flowpath generation, this will be the confrelevent TINRASTER
        /// </summary>
        private ImportedLayer _demRasterLayer;
        /// <summary>
        /// The change notification uses the name DEMRasterPath, which is also the key the error
        /// indexer checks for this property.
        /// </summary>
        public ImportedLayer DEMRasterLayer
        {
            get { return _demRasterLayer; }
            set
            {
                SetModified(_demRasterLayer, value);
                _demRasterLayer = value;
                OnPropertyChanged("DEMRasterPath");
            }
        }

        /// <summary>
        /// The Cell size in meters of the flow direction and flow accumulation layers
        /// </summary>
        private decimal _cellSize = 1M;
        [NumberRange(0, 100, 1)]
        public decimal CellSize
        {
            get { return _cellSize; }
            set
            {
                SetModified(_cellSize, value);
                _cellSize = value;
                OnPropertyChanged("CellSize");
            }
        }

        /// <summary>
        /// The number of cells a stream will traverse to be considered a stream
        /// </summary>
        private int _numberOfCells = 1000;
        /// <summary>
        /// Passed to the stream definition step as its cell threshold.
        /// </summary>
        [NumberRange(0, 20000, 1)]
        public int NumberOfCells
        {
            get { return _numberOfCells; }
            set
            {
                SetModified(_numberOfCells, value);
                _numberOfCells = value;
                OnPropertyChanged("NumberOfCells");
            }
        }

        /// <summary>
        /// Sets the desired flow path as the default flow path in the active scenario
        /// </summary>
        private bool _setAsDefaultFlowPath = true;
        /// <summary>
        /// When true, a successful run also sets this DEM and the new flow path, flow direction and
        /// flow accumulation layers on the scenario's map.
        /// </summary>
        public bool SetAsDefaultFlowPath
        {
            get { return _setAsDefaultFlowPath; }
            set 
            {
                SetModified(_setAsDefaultFlowPath, value);
                _setAsDefaultFlowPath = value;
                OnPropertyChanged("SetAsDefaultFlowPath");
            }
        }

        /// <summary>
        /// The output file path for the Flowpath shapefile and rasters
        /// </summary>
        private string _outputFilePath;
        public string OutputFilePath
        {
            get { return _outputFilePath; }
            set 
            {
                SetModified(_outputFilePath, value);
                _outputFilePath = value;
                OnPropertyChanged("OutputFilePath");
            }
        }

        /// <summary>
        /// Creates the shapefile / ascii files for the flowpath, FD and FAcc layers, based upon the DEMRasterPath, Cellsize and NumberofCells
        /// </summary>
        /// <returns>True on success</returns>
        public bool GenerateGISLayers(Scenario scenario)
        {
            var success = false;

            // This runs before the try, so a null OutputFilePath throws to the caller. For
            // example, D:\flow becomes D:\flow\ and the fill raster is D:\flow\TinRasterFill.
            var outputFilePath = OutputFilePath + (OutputFilePath.EndsWith("\\") ? String.Empty : "\\"); //ensure the file paths end with a slash
            var filesCreated = new List<String>();
            var outputFolder = new DirectoryInfo(outputFilePath);
            var gp = new GPUtilitiesClass();

            try
            {
                if(!outputFolder.Exists)
                    outputFolder.Create();

                GISFunctions.ShowGeoprocessingStatusDialog();
                // Each step reads files named by the earlier ones: fill, then direction from the
                // filled raster, and accumulation from direction. Stream definition uses
                // accumulation with NumberOfCells, segmentation uses direction and stream
                // definition, and drainage lines use direction and stream links. The && chain
                // stops at the first failure and returns false without touching the map. A DEM
                // layer that is not an IRasterLayer throws on the cast, and the exception is
                // logged.
                if (GISFunctions.CreateFilledRaster((IRasterLayer)DEMRasterLayer.ArcLayer, outputFilePath + "TinRasterFill") &&
                    GISFunctions.CreateFlowDirection(outputFilePath + "TinRasterFill", outputFilePath +"FlowDirection") &&
                    GISFunctions.CreateFlowAccumulation(outputFilePath + "FlowDirection", outputFilePath + "FlowAccum") &&
                    GISFunctions.CreateStreamDefinition(outputFilePath + "FlowAccum", outputFilePath + "StreamDef", NumberOfCells) &&
                    GISFunctions.CreateStreamSegementation(outputFilePath + "FlowDirection", outputFilePath + "StreamDef", outputFilePath + "StreamLink") &&
                    GISFunctions.CreateDrainageLines(outputFilePath + "FlowDirection", outputFilePath + "StreamLink", outputFilePath + "StreamShape.shp"))
                {

                    // Only these three outputs are loaded; the filled raster, the stream
                    // definition and the stream link rasters are not added to the map.
                    filesCreated.Add(outputFilePath + "StreamShape.shp");
                    filesCreated.Add(outputFilePath + "FlowDirection");
                    filesCreated.Add(outputFilePath + "FlowAccum");

                    if (filesCreated.Count > 0)
                    {
                        var layers =  scenario.GISMap.AddImportedLayer(filesCreated, (DEMRasterLayer.ArcLayer as IGeoDataset).SpatialReference);
                        // The group is named after the output folder, so D:\flow\ gives a group
                        // named flow.
                        scenario.GISMap.AddGroupLayer(layers, outputFolder.Name);

                        // This inner try stops a failure while setting the defaults from skipping
                        // the cleanup below or the true result.
                        try
                        {
                            if (SetAsDefaultFlowPath)
                            {
                                scenario.GISMap.LayerDEM = DEMRasterLayer;
                                // Each layer is matched by the end of its file path; when nothing
                                // matches, FirstOrDefault leaves that map slot null.
                                scenario.GISMap.LayerFlowPath = layers.Where(item => item.FilePath.AbsolutePath.EndsWith("StreamShape.shp")).FirstOrDefault();
                                scenario.GISMap.LayerFlowDirection = layers.Where(item => item.FilePath.AbsolutePath.EndsWith("FlowDirection")).FirstOrDefault();
                                scenario.GISMap.LayerFlowAccumulation = layers.Where(item => item.FilePath.AbsolutePath.EndsWith("FlowAccum")).FirstOrDefault();
                            }
                        }
                        catch(Exception ex)
                        {
                            Logger.Log.Debug(ex);
                        }
                    }

                    //remove errorous layers, where the file no longer exists
                    foreach (var layer in scenario.GISMap.Layers.ToArray())
                    {
                        // The loop walks an array copy because RemoveLayer changes the layer list.
                        // Any map layer whose ArcGIS layer is missing or invalid is removed, not
                        // only new ones.
                        if (layer.ArcLayer == null || !layer.ArcLayer.Valid)
                        {
                            scenario.GISMap.RemoveLayer(layer.ArcLayer);
                        }
                    }

                    success = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return success;
        }

        #region IDataErrorInfo
        public override string this[string columnName]
        {
            get
            {
                var sb = new StringBuilder();
                // The DEM passes only if its ArcGIS layer is an IRasterLayer, the same type
                // GenerateGISLayers casts to.
                if (String.IsNullOrEmpty(columnName) || columnName == "DEMRasterPath")
                {
                    if (DEMRasterLayer == null)
                        sb.AppendLine(Resources.FLOWPATHGENERATION_E_DEMFILEREQUIRED);
                    else if(!(DEMRasterLayer.ArcLayer is ESRI.ArcGIS.Carto.IRasterLayer))
                        sb.AppendLine(Resources.FLOWPATHGENERATION_E_FILEINVALID);
                }

                if (String.IsNullOrEmpty(columnName) || columnName == "OutputFilePath")
                {
                    if (String.IsNullOrEmpty(OutputFilePath))
                        sb.AppendLine(Resources.VO3_E_OUTPUTFOLDERREQUIRED);
                }
                return sb.ToString().TrimEnd("\r\n".ToCharArray());
            }
        }
        #endregion
    }
}
