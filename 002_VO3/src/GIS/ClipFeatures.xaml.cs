/*
 * Collects a source layer, a clip layer, a tolerance and an output path for a feature clip of the
 * active scenario's map. When OK is pressed it checks them, runs GISFunctions.ClipShapeFile, and
 * on success adds the written shapefile to the same map and closes with true. Map is read from the
 * singleton on every access, so the layer list and the added layer follow whichever scenario is
 * active at that moment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.Carto;
using GIS.BusinessObjects;
using ThirdParty.Controls;
using VO3.BusinessObjects.GIS;

namespace VO3.GIS
{
    /// <summary>
    /// Clips the features of one layer of the active scenario's map to the polygons of another
    /// and adds the result to the map.
    /// </summary>
    public partial class ClipFeatures : Window, INotifyPropertyChanged
    {
        #region Public Properties

        public GenericLayer SourceLayer { get; set; }
        public GenericLayer ClipLayer { get; set; }
        /// <summary>
        /// Passed unchanged to the clip; empty uses the default tolerance.
        /// </summary>
        public string Tolerance { get; set; }
        public string OutputFilePath { get; set; }

        public GenericMap Map { get { return VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.GISMap; } }

        /// <summary>
        /// The layers of the map that hold features.
        /// </summary>
        public List<GenericLayer> FeatureLayers
        {
            // A new list is built on each read; layers whose ArcLayer is not an IFeatureLayer are
            // left out.
            get { return Map.Layers.Where(layer => layer.ArcLayer is IFeatureLayer).ToList(); }
        }

        #endregion

        public ClipFeatures()
        {
            Tolerance = string.Empty;
            // The output starts as the project's directory; the file dialog replaces it with a
            // chosen .shp path.
            OutputFilePath = VO3MainViewModel.Singleton.CurrentProject.DirectoryPath;
            InitializeComponent();
        }

        #region Private Methods

        private void bnOutputFilePath_Click(object sender, RoutedEventArgs e)
        {
            OutputFilePath = FileDialogs.SaveFileDialog("Shape Files (*.shp)|*.shp");
            OnPropertyChanged("OutputFilePath");
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each missing input shows its own message and returns, leaving the window open so
                // the choice can be made. The checks run in the order source, clip, output.
                if (SourceLayer == null)
                {
                    MessageBox.Show(Properties.Resources.GISCLIP_E_REQUIRESOURCELAYER, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (ClipLayer == null)
                {
                    MessageBox.Show(Properties.Resources.GISCLIP_E_REQUIRECLIPLAYER, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (string.IsNullOrEmpty(OutputFilePath))
                {
                    MessageBox.Show(Properties.Resources.VO3_E_OUTPUTFOLDERREQUIRED, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (GISFunctions.ClipShapeFile(SourceLayer.ArcLayer as IFeatureLayer, ClipLayer.ArcLayer as IFeatureLayer, Tolerance, OutputFilePath))
                {
                    Map.AddImportedLayer(OutputFilePath);
                    DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Properties.Resources.GISCLIP_E_FAIL, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // Any exception goes only to the debug log: no message is shown and the window
                // stays open.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            // Copying the handler first keeps a subscriber removed between the null check and the
            // call from raising a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
