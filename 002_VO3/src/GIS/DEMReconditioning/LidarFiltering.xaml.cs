/*
 * Drives a dialog over a view model that is reused each time the window opens. The folder button
 * stores a chosen input folder on the view model. OK checks the view model's Error text, then runs
 * FilterLidar, and reports the outcome in a message box.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using ThirdParty.Controls;
using VO3.BusinessObjects.GIS.Layer;
using VO3.GIS.Converters;

namespace VO3.GIS.DEMReconditioning
{
    /// <summary>
    /// Interaction logic for LidarFiltering.xaml
    /// </summary>
    public partial class LidarFiltering : Window
    {
        /// <summary>
        /// Because the field is static, settings such as the input folder carry over from one
        /// opening of the window to the next, while the constructor clears DEMLayer each time.
        /// </summary>
        private static LidarFilteringViewModel _viewModel;

        public LidarFiltering()
        {
            _viewModel = _viewModel ?? new LidarFilteringViewModel();
            _viewModel.DEMLayer = null;
            this.DataContext = _viewModel;

            InitializeComponent();
        }


        private void bnInputFolderPath_Click(object sender, RoutedEventArgs e)
        {
            // A null result from the folder dialog keeps the previous path.
            _viewModel.InputFolderPath = FileDialogs.OpenFolderDialog(_viewModel.InputFolderPath)??_viewModel.InputFolderPath;
        }

        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ((UIElement)this.Content).IsEnabled = false;
                string error;
                // The Error text is checked first, and FilterLidar runs only when that text is
                // null, empty or whitespace.
                if (!string.IsNullOrWhiteSpace(error = _viewModel.Error))
                {
                    MessageBox.Show(error, VO3.Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if(!_viewModel.FilterLidar())
                {
                    MessageBox.Show(VO3.Properties.Resources.LIDARFILTERING_E_PROCESSFAILED, VO3.Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show(VO3.Properties.Resources.LIDARFILTERING_I_PROCESSSUCESSFUL, Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    // Setting DialogResult to true closes a window opened with ShowDialog; after a
                    // validation error or a failed run, the window stays open so the user can
                    // correct it.
                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and the finally block re-enables the content in
                // every case.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            finally
            {
                ((UIElement)this.Content).IsEnabled = true;
            }
        }
    }
}
