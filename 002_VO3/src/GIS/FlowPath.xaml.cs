/*
 * Fills a FlowPathGeneration with the DEM and the output folder of the active scenario. When OK is
 * pressed it checks the Error text, then lets the FlowPathGeneration generate the GIS layers into
 * the active scenario, closing with true only when that succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.Carto;
using ThirdParty.Controls;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS.Layer;
using VO3.BusinessObjects.GIS.Parameter;

namespace VO3.GIS
{
    /// <summary>
    /// Generates the flow path, flow direction and flow accumulation layers of the active scenario
    /// from a DEM (FlowPathGeneration does the work).
    /// </summary>
    public partial class FlowPath : Window
    {
        public FlowPathGeneration Parameters { get; private set; }

        /// <summary>
        /// The raster layers of the map, from which the DEM is chosen.
        /// </summary>
        public List<ImportedLayer> RasterLayers
        {
            // Only ImportedLayer instances whose ArcLayer is an IRasterLayer are offered; the list
            // is rebuilt on each read.
            get { return Scenario.ActiveScenario.GISMap.Layers.OfType<ImportedLayer>().Where(layer => layer.ArcLayer is IRasterLayer).ToList(); }
        }

        public FlowPath()
        {
            Parameters = new FlowPathGeneration();
            // The DEM starts as the map's own DEM layer.
            Parameters.DEMRasterLayer = Scenario.ActiveScenario.GISMap.LayerDEM;
            Parameters.OutputFilePath = VO3MainViewModel.Singleton.CurrentProject.DirectoryPath;
            InitializeComponent();
        }

        private void bnOutputFilePath_Click(object sender, RoutedEventArgs e)
        {
            // The folder dialog opens at the current output folder, and its answer replaces that
            // folder.
            Parameters.OutputFilePath = FileDialogs.OpenFolderDialog(Parameters.OutputFilePath);
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var message = Parameters.Error;
                // A non-blank Error text stops the run and is shown as it is; a blank or null text
                // lets generation go ahead.
                if (!String.IsNullOrWhiteSpace(message))
                {
                    MessageBox.Show(message, Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (!Parameters.GenerateGISLayers(Scenario.ActiveScenario))
                {
                    MessageBox.Show(Properties.Resources.FLOWPATH_E_GENERATEGISLAYERS, Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                DialogResult = true;
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }
    }
}
