/*
 * Holds the settings for merging several raster layers into one new raster. These are the source
 * layers, the output pixel type, how overlapping cells are combined, which colormap is kept, and
 * an output folder. CreateMosaic passes them to the GIS mosaic routine and, on success, loads the
 * result into the active scenario's map. The indexer reports an empty selection or a missing
 * folder.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using VALRENO;
using VALRENO.Common.Metadata;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using GIS.BusinessObjects;
using VO3.BusinessObjects.GIS.Layer;
using VO3.BusinessObjects.Properties;
using System.Collections.ObjectModel;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.GIS.Parameter
{
    public class MosaicToNewRaster : VALRENOObject, IDataErrorInfo
    {
        /// <summary>
        /// The raster layers to merge; the first one also supplies the output's spatial reference.
        /// </summary>
        private ObservableCollection<ImportedLayer> _selectedLayers = new ObservableCollection<ImportedLayer>();
        public ObservableCollection<ImportedLayer> SelectedLayers
        {
            get { return _selectedLayers; }
        }

        /// <summary>
        /// The computational data type
        /// </summary>
        private MosiacPixelType _pixelType = MosiacPixelType._32_BIT_FLOAT;
        public MosiacPixelType PixelType
        {
            get { return _pixelType; }
            set
            {
                SetModified(_pixelType, value);
                _pixelType = value;
                OnPropertyChanged("PixelType");
            }
        }

        /// <summary>
        /// The computational operatior to use in the overlaping areas
        /// </summary>
        private MosiacOperator _operator = MosiacOperator.MEAN;
        public MosiacOperator Operator
        {
            get { return _operator; }
            set
            {
                SetModified(_operator, value);
                _operator = value;
                OnPropertyChanged("Operator");
            }
        }

        /// <summary>
        /// The raster colour map to use
        /// </summary>
        private MosiacColormap _colormap = MosiacColormap.FIRST;
        public MosiacColormap Colormap
        {
            get { return _colormap; }
            set
            {
                SetModified(_colormap, value);
                _colormap = value;
                OnPropertyChanged("Colormap");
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
        /// The output path is OutputFilePath plus \Mosaic, so C:\out gives C:\out\Mosaic; the
        /// folder is not created here. The layer is added to Scenario.ActiveScenario with the first
        /// selected layer's spatial reference. Any exception, such as a failed cast or an empty
        /// selection, is logged and false is returned.
        /// </summary>
        public bool CreateMosaic()
        {
            var sucess = false;

            try
            {
                // Sources are passed as their ArcGIS layer objects, in selection order, along with
                // the three enum settings.
                if (GISFunctions.CreateMosiac(_selectedLayers.Select(item => item.ArcLayer).ToList(), _outputFilePath + "\\Mosaic", _pixelType, _operator, _colormap))
                {
                    Scenario.ActiveScenario.GISMap.AddImportedLayer(_outputFilePath + "\\Mosaic", (_selectedLayers[0].ArcLayer as IGeoDataset).SpatialReference);
                    sucess = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return sucess;
        }

        #region IDataErrorInfo
        /// <summary>
        /// A null or empty columnName checks both fields. Results are one message per line with
        /// trailing breaks trimmed, so an empty string means valid. The empty-selection message
        /// reuses the DEMRecondition resource.
        /// </summary>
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
