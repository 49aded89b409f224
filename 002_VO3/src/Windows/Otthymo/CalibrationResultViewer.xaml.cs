/*
 * Shows the calibration results of one scenario and opens a graph dialog for the configuration
 * whose button is clicked. The constructor wraps the scenario in a view model and makes it the
 * window's DataContext. The click handler reads the configuration from the button's Tag, checks
 * its Error text, and then either shows the graph modally or reports the error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using VO3.Windows.SWMM;

namespace VO3.Windows.Otthymo
{
    public partial class CalibrationResultViewer : Window
    {
        /// <summary>
        /// The constructor replaces this instance with one that carries the scenario. That
        /// replacement is the DataContext, so the bindings and the click handler work on the same
        /// object.
        /// </summary>
        PlotCalibrationDataViewModel _viewModel = new PlotCalibrationDataViewModel();

        /// <summary>
        /// Creates a new <see cref="CalibrationResultViewer"/> object.
        /// </summary>
        /// <param name="scenario">The scenario whose calibration results are shown</param>
        public CalibrationResultViewer(Scenario scenario)
        {
            this._viewModel = new PlotCalibrationDataViewModel(){Scenario = scenario};
            // DataContext is assigned before InitializeComponent, so the bindings built from XAML
            // resolve against the view model from the start.
            this.DataContext = this._viewModel;
            InitializeComponent();
        }

        #region Event Handlers
        private void ShowGraphButton_Click(object sender, RoutedEventArgs e)
        {
            string error = string.Empty;

            Button cmd = sender as Button;
            // The Tag of the clicked button carries the configuration. A Tag of any other type
            // gives null, and then the click does nothing.
            CalibrationConfig configuration = cmd.Tag as CalibrationConfig;

            if (configuration != null)
            {
                // A null or empty Error means the configuration is usable.
                error = configuration.Error;

                // If any errors create a message box and do not create object
                if (string.IsNullOrEmpty(error))
                {
                    // Setting Owner ties the dialog to this window, and ShowDialog blocks until
                    // the user closes it.
                    PlotCalibrationGraph plotCalibrationGraph = new PlotCalibrationGraph(_viewModel.Scenario, configuration) { Owner = this };
                    plotCalibrationGraph.ShowDialog();
                }
                else
                {
                    // The error text is inserted into the localized message.
                    MessageBox.Show(String.Format(Properties.Resources.VO3_E_FIXERRORS, error), Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }
        }
        #endregion

        #region Methods

        private void VALRENODataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion
    }
}
