/*
 * Embeddable version of the layer properties view. It binds to a view model built from the layer
 * and active view, and hands symbology-grid double-clicks to that view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ESRI.ArcGIS.Carto;

namespace GIS.BusinessObjects.LayerProperties
{
    /// <summary>
    /// Interaction logic for GISLayerPropertiesControl.xaml
    /// </summary>
    public partial class GISLayerPropertiesControl
    {
        public GISLayerPropertiesViewModel ViewModel { get; set; }
        public GISLayerPropertiesControl(ILayer layer, IActiveView activeView)
        {
            ViewModel = new GISLayerPropertiesViewModel(layer, activeView);
            // Set before InitializeComponent so the XAML bindings resolve against the view model
            // from the start.
            DataContext = ViewModel;
            InitializeComponent();

        }
        private void dgSymbology_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.UniqueSymbolEdit(((System.Windows.Controls.DataGrid)sender).SelectedItem as UniqueValueSymbolRow);
        }

    }
}
