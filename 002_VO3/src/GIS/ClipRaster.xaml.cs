/*
 * Collects a raster layer, an extent layer, a clipping-geometry choice, a NoData value and an
 * output path, and checks them on OK. It then runs GISFunctions.ClipRaster with the extent layer's
 * envelope as the clip rectangle. On success the output is added to the active scenario's map with
 * the source raster's spatial reference and the window closes with true; a false result shows the
 * shared clip failure message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using ThirdParty.Controls;
using VO3.BusinessObjects.GIS;

namespace VO3.GIS
{
    /// <summary>
    /// Clips a raster layer of the active scenario's map to the extent of another layer (and, when
    /// asked, to its features) and adds the result to the map.
    /// </summary>
    public partial class ClipRaster : Window, INotifyPropertyChanged
    {
        #region Public Properties

        public GenericLayer SourceLayer { get; set; }
        public GenericLayer ExtentLayer { get; set; }
        public bool UseClippingGeometry { get; set; }
        /// <summary>
        /// Text passed on as typed; it starts empty.
        /// </summary>
        public string NoDataValue { get; set; }
        public string OutputFilePath { get; set; }

        public GenericMap Map { get { return VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.GISMap; } }

        public List<GenericLayer> RasterLayers
        {
            get { return Map.Layers.Where(layer => layer.ArcLayer is IRasterLayer).ToList(); }
        }

        #endregion

        public ClipRaster()
        {
            NoDataValue = string.Empty;
            OutputFilePath = VO3MainViewModel.Singleton.CurrentProject.DirectoryPath;
            InitializeComponent();
        }

        #region Private Methods

        private void bnOutputFilePath_Click(object sender, RoutedEventArgs e)
        {
            OutputFilePath = FileDialogs.SaveFileDialog(string.Empty);
            OnPropertyChanged("OutputFilePath");
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SourceLayer == null)
                {
                    MessageBox.Show(Properties.Resources.CLIPRASTER_E_SOURCELAYER, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The extent layer must be an IGeoDataset, since its Extent gives the clip
                // rectangle below; any other layer is refused with the same message as no layer at
                // all.
                if (ExtentLayer == null || !(ExtentLayer.ArcLayer is IGeoDataset))
                {
                    MessageBox.Show(Properties.Resources.CLIPRASTER_E_EXTENT, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (string.IsNullOrEmpty(OutputFilePath))
                {
                    MessageBox.Show(Properties.Resources.VO3_E_OUTPUTFOLDERREQUIRED, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The rectangle is the extent layer's envelope as "XMin YMin XMax YMax".
                IEnvelope envelope = (ExtentLayer.ArcLayer as IGeoDataset).Extent;
                // InvariantCulture keeps the decimal point a '.' in any locale: an envelope from
                // 100.5, 200 to 300, 400.25 gives "100.5 200 300 400.25".
                string extent = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", envelope.XMin, envelope.YMin, envelope.XMax, envelope.YMax);

                // The checkbox picks between the option strings "ClippingGeometry" and "NONE". The
                // other arguments are the source and extent layers, the rectangle text and the
                // NoData text as typed.
                if (GISFunctions.ClipRaster(SourceLayer.ArcLayer, ExtentLayer.ArcLayer, extent, NoDataValue,
                    UseClippingGeometry ? "ClippingGeometry" : "NONE", OutputFilePath))
                {
                    // The spatial reference comes from the source raster, not from the extent
                    // layer.
                    Map.AddImportedLayer(OutputFilePath, (SourceLayer.ArcLayer as IGeoDataset).SpatialReference);
                    DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Properties.Resources.GISCLIP_E_FAIL, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged at debug level; the window stays open without a
                // message.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
