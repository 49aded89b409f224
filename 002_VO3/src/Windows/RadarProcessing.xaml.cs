/*
 * Runs radar processing for the active scenario from a dialog bound to a view model held in a
 * static field, so folder paths and other settings persist between openings. The constructor
 * attaches the active scenario, the OK handler validates and runs, the folder buttons update
 * paths, and closing detaches the scenario and correction rain.
 */
using VALRENO;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ThirdParty.Controls;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using VO3.Wrapper;

namespace VO3.Windows
{
    /// <summary>
    /// Interaction logic for RadarProcessing.xaml
    /// </summary>
    public partial class RadarProcessing : Window
    {
        #region //Fields#############################################################################################################
        /// <summary>
        /// Shared by every instance of the window; it is created on first use and only reused after
        /// that.
        /// </summary>
        private static RadarProcessingViewModel _viewModel;
        #endregion

        #region //Constructors#########################################################################################################
        public RadarProcessing()
        {
            _viewModel = _viewModel ?? new RadarProcessingViewModel();
            // Becomes null when the active scenario is not an SWMM scenario.
            _viewModel.Scenario = Scenario.ActiveScenario as ScenarioSWMM;

            this.InitializeComponent();
            this.DataContext = _viewModel;
        }
        #endregion

        #region //Event Handlers#########################################################################################################
        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            ((UIElement)this.Content).IsEnabled = false;

            // The content stays disabled while validation and the run happen, so the dialog takes
            // no further input until the handler finishes; any pending error text blocks the run
            // entirely.
            if (!string.IsNullOrWhiteSpace(_viewModel.Error))
                MessageBox.Show(string.Format(Properties.Resources.BO_E_FIXERRORS, _viewModel.Error), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            else if (!_viewModel.Run())
                MessageBox.Show(Properties.Resources.RADARPROCESSING_E_PROCESSFAILED, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            else
            {
                MessageBox.Show(Application.Current.MainWindow, Properties.Resources.RADARPROCESSING_SUCCESS, this.Title, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                // Only a successful run sets a result, which closes the dialog; after a failure
                // the window stays open for another attempt.
                this.DialogResult = true;
            }

            ((UIElement)this.Content).IsEnabled = true;
        }

        private void bnInputFolderPath_Click(object sender, RoutedEventArgs e)
        {
            string newFolderPath;
            // An empty result, as from a cancelled dialog, leaves the current path unchanged.
            if (!string.IsNullOrEmpty(newFolderPath = FileDialogs.OpenFolderDialog(_viewModel.InputFolderPath)))
                _viewModel.InputFolderPath = newFolderPath;
        }

        private void bnOutputFilePath_Click(object sender, RoutedEventArgs e)
        {
            string newFolderPath;
            if (!string.IsNullOrEmpty(newFolderPath = FileDialogs.OpenFolderDialog(_viewModel.OutputFolderPath))) 
                _viewModel.OutputFolderPath = newFolderPath;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Only these two are cleared; the shared view model keeps its other values for the
            // next opening.
            _viewModel.Scenario = null;
            _viewModel.CorrectionRain = null;
        }
        #endregion
    }
}
