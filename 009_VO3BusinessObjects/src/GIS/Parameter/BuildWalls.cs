/*
 * Holds the inputs for raising wall lines into an elevation raster: a DEM layer, a wall line
 * layer, wall height, buffer width and an output path. Each setter records the change through
 * SetModified, stores the value, then raises a notification. CreateBuildWalls hands these to the
 * GIS routine and, on success, adds the written raster to the active scenario's map. The indexer
 * reports missing inputs for data binding.
 */
using System;
using System.ComponentModel;
using System.Text;
using VALRENO;
using VO3.BusinessObjects.GIS.Layer;
using ThirdParty.Logger;
using GIS.BusinessObjects;
using VO3.BusinessObjects.Properties;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace VO3.BusinessObjects.GIS.Parameter
{
    /// <summary>
    /// A parameter for creating buildings within the region of the dem
    /// </summary>
    public class BuildWalls : VALRENOObject, IDataErrorInfo
    {
        /// <summary>
        /// An elevation grid which the building will be placed upon
        /// </summary>
        private ImportedLayer _demLayer;
        public ImportedLayer DemLayer
        {
            get { return _demLayer; }
            set
            {
                SetModified(_demLayer, value);
                _demLayer = value;
                OnPropertyChanged("DemLayer");
            }
        }

        /// <summary>
        /// The walls layers which is used to place the building
        /// </summary>
        private ImportedLayer _internalWallLayer;
        public ImportedLayer InternalWallLayer
        {
            get { return _internalWallLayer; }
            set
            {
                SetModified(_internalWallLayer, value);
                _internalWallLayer = value;
                OnPropertyChanged("InternalWallLayer");
            }
        }

        /// <summary>
        /// The Hieght of the wall (mm)
        /// </summary>
        private double _innerWallHeight = 500;
        /// <summary>
        /// The field starts at 500; neither this value nor WallBuffer is checked by the error
        /// indexer.
        /// </summary>
        public double InnerWallHeight
        {
            get { return _innerWallHeight; }
            set 
            {
                SetModified(_innerWallHeight, value);
                _innerWallHeight = value;
                OnPropertyChanged("InnerWallHeight");
            }
        }

        /// <summary>
        /// When colliding wall lines the buffer will be the width (mm)
        /// </summary>
        private double _wallBuffer;
        public double WallBuffer
        {
            get { return _wallBuffer; }
            set
            {
                SetModified(_wallBuffer, value);
                _wallBuffer = value;
                OnPropertyChanged("WallBuffer");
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
        /// Returns false instead of throwing. A null layer, a DEM layer that is not an IGeoDataset
        /// or a wall layer that is not an IFeatureLayer raises an exception that is logged. The
        /// second argument is passed as null. The result goes to Scenario.ActiveScenario, not a
        /// passed scenario, and takes its spatial reference from the wall layer rather than the
        /// DEM.
        /// </summary>
        public bool CreateBuildWalls()
        {
            var success = false;
            try
            {
                if (GISFunctions.CreateBuildWalls((IGeoDataset)_demLayer.ArcLayer, null, (IFeatureLayer)_internalWallLayer.ArcLayer, _innerWallHeight, _wallBuffer, _outputFilePath))
                {
                    Scenario.ActiveScenario.GISMap.AddImportedLayer(_outputFilePath, ((IGeoDataset)_internalWallLayer.ArcLayer).SpatialReference);
                    success = true;
                }
            }
            catch(Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return success;
        }

        #region IDataErrorInfo
        /// <summary>
        /// A null or empty columnName checks every field; otherwise only the named property is
        /// checked. Messages are joined one per line and trailing line breaks are trimmed, so an
        /// empty string means valid. With both layers missing and an output path set, the result is
        /// the two layer messages on two lines.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                var sb = new StringBuilder();
                if (String.IsNullOrEmpty(columnName) || columnName == "DemLayer")
                {
                    if (_demLayer == null)
                    {
                        sb.AppendLine(Resources.BUILDWALLS_E_DEMLAYER);
                    }
                }

                if (String.IsNullOrEmpty(columnName) || columnName == "InternalWallLayer")
                {
                    if (_internalWallLayer == null)
                    {
                        sb.AppendLine(Resources.BUILDWALLS_E_INTERNALWALL);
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
