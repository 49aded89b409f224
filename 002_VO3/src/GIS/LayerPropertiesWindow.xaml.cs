/*
 * Gathers the layer property pages into one tabbed dialog: symbology, scale range, label and
 * coordinate system, added in that order. Each page is built from the scenario, layer, active view
 * or map control passed in. The symbology and scale range view models are kept on the window, so
 * code holding the window can read them after it closes. OK only sets the dialog result.
 */
using VO3.BusinessObjects;
using GIS.BusinessObjects.LayerProperties;
using System;
using System.Windows;
using VO3.BusinessObjects.GIS;
using GIS.BusinessObjects;
using VO3.BusinessObjects.GIS.Layer;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ThirdParty.Controls;
using System.Windows.Controls;
using ESRI.ArcGIS.Controls;

namespace VO3.GIS
{
    /// <summary>
    /// Interaction logic for LayerPropertiesWindow.xaml
    /// </summary>
    public partial class LayerPropertiesWindow : Window
    {
        public LayerPropertiesWindow(Scenario scenario, ILayer layer, IActiveView activeView, IMapControl3 mapControl)
        {
            // Loads the XAML first so the _tab control exists before any page is added to it.
            this.InitializeComponent();

            GISLayerPropertiesControl wrSymbology = new GISLayerPropertiesControl(layer, activeView);
            this.ViewModel = wrSymbology.ViewModel;

            _tab.Items.Add(new TabItem { Content = wrSymbology, Header = "Symbology" });

            ScaleRangeControl wrScaleRange = new ScaleRangeControl(mapControl);
            this.ScaleRangeViewModel = wrScaleRange.ViewModel;

            _tab.Items.Add(new TabItem { Content = wrScaleRange, Header = "Scale Range" });

            LabelFeaturesControl wrLabel = new LabelFeaturesControl(scenario, layer as IFeatureLayer);
            _tab.Items.Add(new TabItem { Content = wrLabel, Header = "Label" });

            // The coordinate system page gets the scenario map's wrapper for the layer rather than
            // the native layer.
            var tabCoordSys = new TabItem { Content = new SpatialReferenceControl(scenario.GISMap.GetLayer(layer)), Header = "Coordinate System" };
            _tab.Items.Add(tabCoordSys);
        }

        #region Private Methods
        /// <summary>
        /// Raised when the OK button is clicked.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event data.</param>
        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult to true closes the window and makes ShowDialog return
            // true.
            this.DialogResult = true;
        }
        #endregion

        #region Properties
        public GISLayerPropertiesViewModel ViewModel { get; set; }
        public ScaleRangeControlViewModel ScaleRangeViewModel { get; set; }
        #endregion
    }
}
