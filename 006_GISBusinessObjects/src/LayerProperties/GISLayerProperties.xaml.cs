/*
 * Code-behind for a layer properties dialog that accepts on OK and hands symbology-grid
 * double-clicks to its view model.
 */
using System.Windows;
using System.Windows.Input;
using ESRI.ArcGIS.Carto;

namespace GIS.BusinessObjects.LayerProperties
{
    /// <summary>
    /// Interaction logic for GISLayerProperties.xaml
    /// </summary>
    public partial class GISLayerProperties
    {

        public GISLayerPropertiesViewModel ViewModel { get; set; }

        public GISLayerProperties(ILayer layer, IActiveView activeView)
        {
            ViewModel = new GISLayerPropertiesViewModel(layer, activeView);
            InitializeComponent();
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // In WPF this closes the window only when it was opened with ShowDialog; otherwise
                // the setter throws, and the exception is only logged.
                DialogResult = true;
            }
            catch (System.Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        private void dgSymbology_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The row passed is null when nothing is selected or the selected item is not a
            // UniqueValueSymbolRow.
            ViewModel.UniqueSymbolEdit(((System.Windows.Controls.DataGrid)sender).SelectedItem as UniqueValueSymbolRow);
        }
    }
}
