/*
 * Holds the settings for building a raster DEM from mass point layers: the chosen layers, an
 * output cell size, whether to keep the TIN, and an output folder. MassPointToRaster builds a TIN
 * from the layers' files, rasterizes it at CellSize and adds the results to the scenario's map. It
 * then prunes broken layers from that map. The indexer reports an empty layer selection or a
 * missing output folder.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using VALRENO;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.GIS.Layer;
using VO3.BusinessObjects.Properties;
using ESRI.ArcGIS.Geodatabase;
using GIS.BusinessObjects;
using ESRI.ArcGIS.Geoprocessing;
using System.IO;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.GIS.Parameter
{
    /// <summary>
    /// A parameter for creating a DEM from layers of mass points
    /// </summary>
    public class DEMRecondition : VALRENOObject
    {
        /// <summary>
        /// The layers which will be used in the creation of a DEM
        /// </summary>
        private ObservableCollection<ImportedLayer> _selectedLayers = new ObservableCollection<ImportedLayer>();
        public ObservableCollection<ImportedLayer> SelectedLayers
        {
            get { return _selectedLayers; }
        }

        /// <summary>
        /// The size of cell the output dem will have (m)
        /// </summary>
        private decimal _cellSize = 1M;
        [NumberRange(1, 100, 1)]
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
        /// Determines that a TIN surface should be added to the map
        /// </summary>
        private bool _addTin = true;
        /// <summary>
        /// When false, the TIN is still created, but only the raster is added to the map.
        /// </summary>
        public bool AddTIN
        {
            get { return _addTin; }
            set
            {
                SetModified(_addTin, value);
                _addTin = value;
                OnPropertyChanged("AddTIN");
            }
        }

        /// <summary>
        /// The outputfile path of the new DEM layer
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
        /// Converts the selected layers of mass points to a raster
        /// </summary>
        /// <returns>True on success</returns>
        public bool MassPointToRaster(Scenario scenario)
        {
            var success = false;

            // The folder is made to end in a backslash so file names can be appended directly:
            // C:\out becomes C:\out\ and the TIN path is C:\out\Tin. This line and the
            // DirectoryInfo call run before the try, so a null or empty OutputFilePath throws to
            // the caller instead of returning false.
            var outputFilePath = OutputFilePath + (OutputFilePath.EndsWith("\\") ? String.Empty : "\\");
            var outputFolder = new DirectoryInfo(outputFilePath);
            var gp = new GPUtilitiesClass();

            try
            {
                if (!outputFolder.Exists)
                    outputFolder.Create();

                // The inputs are the current file paths of the selected layers, not their ArcGIS
                // objects.
                var filePaths = SelectedLayers.Select(item => item.FilePath.CurrentFilePath).ToList();
                GISFunctions.ShowGeoprocessingStatusDialog();
                // The raster step runs only if the TIN step succeeded; if either fails, the method
                // returns false and nothing is added to the map.
                if (GISFunctions.CreateTin(filePaths, outputFilePath + "Tin") && GISFunctions.CreateTinRaster(outputFilePath + "Tin", outputFilePath + "TinRaster", CellSize))
                {
                    // The list is reused to hold the outputs to load in place of the inputs.
                    filePaths.Clear();

                    if (_addTin)
                        filePaths.Add(outputFilePath + "Tin");

                    filePaths.Add(outputFilePath + "TinRaster");

                    if (filePaths.Count > 0)
                    {
                        // The spatial reference comes from the first selected layer; with no
                        // selected layers this index throws and the exception is logged.
                        scenario.GISMap.AddImportedLayer(filePaths, (SelectedLayers[0].ArcLayer as IGeoDataset).SpatialReference);
                    }

                    //remove errorous layers, where the file no longer exists
                    foreach (var layer in scenario.GISMap.Layers.ToArray())
                    {
                        // The loop walks an array copy because RemoveLayer changes the map's layer
                        // list. Every layer with a missing or invalid ArcGIS layer is removed, not
                        // only the ones just added.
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
                if (String.IsNullOrEmpty(columnName) || columnName == "SelectedLayers")
                {
                    if (SelectedLayers.Count == 0)
                    {
                        sb.AppendLine(Resources.DEMRECONDITION_E_SELECTEDLAYERS);
                    }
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
