/*
 * A dialog that runs a conversion through its view model when OK is pressed. If the conversion
 * fails, it shows an error and stays open. If it succeeds, it closes with DialogResult true so the
 * caller can read ConvertedScenario.
 */
using System.Windows;
using VO3.Properties;
using VO3.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects.Otthymo;

namespace VO3.Windows
{
    /// <summary>
    /// Interaction logic for ConvertSWMMToOtthymo.xaml
    /// </summary>
    public partial class ConvertSWMMToOtthymo : Window
    {
        private ConvertSWMMToOtthymoViewModel _viewModel;
        
        public ConvertSWMMToOtthymo()
        {
            // The view model becomes the DataContext before InitializeComponent, so XAML bindings
            // resolve against it from the start. The same instance is kept for the OK handler and
            // for ConvertedScenario.
            this.DataContext = _viewModel = new ConvertSWMMToOtthymoViewModel();
            this.InitializeComponent();
        }

        /// <summary>
        /// The converted scenario, once the window has closed with OK.
        /// </summary>
        public ScenarioOtthymo ConvertedScenario => _viewModel.ConvertedScenario;

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            if (!this._viewModel.ConvertToOtthymo()) 
            { 
                MessageBox.Show(
                VO3.Properties.Resources.VO3MAIN_E_IMPORTSCENARIO,
                this.Title,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
                // Returning without setting DialogResult keeps the window open, so the user can
                // retry or cancel.
                return; 
            }
            this.DialogResult = true;
            this.Close();
        }

        private void bnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
