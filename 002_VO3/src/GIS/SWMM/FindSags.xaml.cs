/*
 * Takes the map to work on from the caller and offers its raster layers as DEM candidates. On OK
 * it runs GISFunctions.CreateSagLayers with the chosen DEM, the output path and the minimum area.
 * A success adds the written layer to that same map with the DEM's spatial reference and closes
 * with true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ThirdParty.Controls;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.GIS.Layer;

namespace VO3.GIS.SWMM
{
    /// <summary>
    /// Finds the sags (depressions) of a DEM that cover at least the minimum area, writes them as
    /// polygons and adds them to the map.
    /// </summary>
    public partial class FindSags : Window, INotifyPropertyChanged
    {
        private readonly GenericMap _map;

        public ImportedLayer DEMLayer { get; set; }
        /// <summary>
        /// A decimal, passed unchanged to the sag search.
        /// </summary>
        public decimal MinimumSagArea { get; set; }
        public string OutputFilePath { get; set; }

        public List<ImportedLayer> RasterLayers
        {
            get { return _map.Layers.OfType<ImportedLayer>().Where(layer => layer.ArcLayer is IRasterLayer).ToList(); }
        }

        public FindSags(GenericMap map)
        {
            _map = map;
            // The DEM starts as the map's DEM layer.
            DEMLayer = map.LayerDEM;
            // The default of the sag search.
            MinimumSagArea = 50;
            OutputFilePath = VO3MainViewModel.Singleton.CurrentProject.DirectoryPath;
            InitializeComponent();
        }

        private void bnOutputFilePath_Click(object sender, RoutedEventArgs e)
        {
            OutputFilePath = FileDialogs.SaveFileDialog("Shape Files (*.shp)|*.shp");
            OnPropertyChanged("OutputFilePath");
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(OutputFilePath))
                {
                    MessageBox.Show(Properties.Resources.VO3_E_OUTPUTFOLDERREQUIRED, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // No DEM and a failed search share one message. The null check short-circuits, so
                // CreateSagLayers is not called without a DEM, and DEMLayer is known to be set
                // below.
                if (DEMLayer == null || !global::GIS.BusinessObjects.GISFunctions.CreateSagLayers(DEMLayer.ArcLayer as IGeoDataset, OutputFilePath, MinimumSagArea))
                {
                    MessageBox.Show(Properties.Resources.FINDSAGS_E_FAILED, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The new layer takes the DEM's spatial reference.
                _map.AddImportedLayer(OutputFilePath, (DEMLayer.ArcLayer as IGeoDataset).SpatialReference);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // Exceptions are only logged at debug level, and the window stays open.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            // The local copy keeps a handler removed after the null check from causing a
            // NullReferenceException.
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
