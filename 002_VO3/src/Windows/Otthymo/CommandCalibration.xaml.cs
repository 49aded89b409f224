using System.Windows;
using VO3.BusinessObjects;

namespace VO3.Windows.Otthymo
{
    /// <summary>
    /// A model dialog window that allows the user to enter data 
    /// about changes to a command.  Currently, it is being
    /// used to calibrate subbasin, channel, and reach commands.
    /// </summary>
    public partial class CommandCalibration : Window
    {
        /// <summary>
        /// The viewModel for the view in this <see cref="Window"/>.
        /// </summary>
        static CalibrationToolViewModel _viewModel;

        /// <summary>
        /// Creates a new <see cref="CommandCalibration"/>.
        /// </summary>
        public CommandCalibration()
        {
            // Reuses the view model from an earlier window if one exists, otherwise creates the
            // shared one.
            var vm   = _viewModel ?? new CalibrationToolViewModel();
            _viewModel = vm;
            DataContext = vm;            
            
            // The scenario is refreshed on every opening because the shared view model may still
            // point at an earlier active scenario.
            _viewModel.Scenario = Scenario.ActiveScenario;
            // Recomputes the selection for the current scenario before the XAML binds to it.
            _viewModel.UpdateSelectedGlyphs();

            InitializeComponent();
        }

        #region Event receivers

        /// <summary>
        /// Handles the Click event of the _bnOK object.
        /// </summary>
        /// <param name="sender"><see cref="object"/> sending the event.</param>
        /// <param name="e"><see cref="RoutedEventArgs"/> for this event.</param>
        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // Calibration needs at least one selected command; the dialog stays open so the user
            // can change the selection.
            if (_viewModel.SelectedGlyphs.Count == 0)
            {
                MessageBox.Show(Properties.Resources.COMMANDCALIBRATION_E_SELECT, Title, MessageBoxButton.OK,
                                MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }

            // A failed update leaves the dialog open and the result unset.
            if (!_viewModel.UpdateRouteChannel())
            {
                MessageBox.Show(Properties.Resources.COMMANDCALIBRATION_E_UDPATE, Title, MessageBoxButton.OK,
                                MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }

            // Setting DialogResult on a window shown with ShowDialog also closes it.
            DialogResult = true;
        }

        /// <summary>
        /// Handles the Click event of the _bnCancel object.
        /// </summary>
        /// <param name="sender"><see cref="object"/> sending the event.</param>
        /// <param name="e"><see cref="RoutedEventArgs"/> for this event.</param>
        private void bnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Handles the Click event of the _bnReset object.
        /// </summary>
        /// <param name="sender"><see cref="object"/> sending the event.</param>
        /// <param name="e"><see cref="RoutedEventArgs"/> for this event.</param>
        private void bnReset_Click(object sender, RoutedEventArgs e)
        {
            // Goes through the shared view model, so the reset also holds for later openings of
            // this window.
            _viewModel.ResetValues();
        }

        #endregion
    }
}
