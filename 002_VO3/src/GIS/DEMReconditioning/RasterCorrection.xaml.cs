/*
 * Dialog over RasterCorrectionViewModel for one scenario. OK shows the view model's validation
 * errors or else runs the correction. It reports failure or success, and success closes the dialog
 * with a true result.
 */
using System.Windows;
using VO3.BusinessObjects;
using VO3.Properties;
using GIS.BusinessObjects;
using ThirdParty.Logger;
using ThirdParty.Controls;

namespace VO3.GIS.DEMReconditioning
{
    /// <summary>
    /// Interaction logic for RasterCorrection.xaml
    /// </summary>
    public partial class RasterCorrection : Window
    {
        private RasterCorrectionViewModel _viewModel;

        public RasterCorrection(Scenario scenario)
        {
            // The view model is created before InitializeComponent, but the DataContext is set
            // only afterwards.
            _viewModel = new RasterCorrectionViewModel(scenario);

            InitializeComponent();

            DataContext = _viewModel;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The error text here is the view model's combined validation messages, inserted
                // into the BO_E_FIXERRORS format string.
                if (!string.IsNullOrWhiteSpace(_viewModel.Error))
                {
                    MessageBox.Show(string.Format(VO3.Properties.Resources.BO_E_FIXERRORS, _viewModel.Error), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    if (!_viewModel.Run())
                    {
                        MessageBox.Show(VO3.Properties.Resources.RASTERCORRECTION_E_RUN, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else
                    {
                        // The success message is shown with the WinForms MessageBox and an
                        // Information icon, and reuses the interpolation success text.
                        System.Windows.Forms.MessageBox.Show(VO3.Properties.Resources.INTERPOLATETORASTER_SUCCESSFUL, this.Title,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                        DialogResult = true;
                    }
                }
            }
            catch (System.Exception er)
            {
                Logger.Log.Debug(er);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void bnOutputFilePath_Click(object sender, RoutedEventArgs e)
        {
            var str = FileDialogs.SaveFileDialog(string.Empty, _viewModel.OutputFolderPath);
            // An empty result from the dialog keeps the previous output path.
            if(!string.IsNullOrEmpty(str)) _viewModel.OutputFolderPath = str;
        }

    }
}
