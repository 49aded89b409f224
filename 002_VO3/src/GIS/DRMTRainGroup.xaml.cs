/*
 * The dialog picks a SWMM or Otthymo rain-group view model according to the active scenario's type
 * and binds the window to it. The OK button refuses to run while the view model reports an error,
 * runs the tool, and closes the window only on success. A folder browser updates the output path.
 */
using System;
using System.Windows;
using VO3.BusinessObjects;
using System.IO;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.Interfaces;

namespace VO3.GIS
{
    /// <summary>
    /// Interaction logic for DRMTRainGroup.xaml
    /// </summary>
    public partial class DRMTRainGroup : Window
    {
        private DRMTRainGroupGenericViewModel _viewModel;
        public DRMTRainGroup()
        {
            _viewModel = Scenario.ActiveScenario is ScenarioSWMM ?
                                                 new SWMMDRMTRainGroupGenericViewModel() as DRMTRainGroupGenericViewModel :
                                                 new OtthymoDRMTRainGroupGenericViewModel() as DRMTRainGroupGenericViewModel;

            // DataContext is set before InitializeComponent, so bindings resolve against the view
            // model as the XAML loads.
            DataContext = _viewModel;

            InitializeComponent();
        }

        #region Events

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // Any non-empty Error text blocks Run and is shown instead.
            string error = _viewModel.Error;
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(error, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
                                    
            if (_viewModel.Run())
                {
                    MessageBox.Show(Properties.Resources.DRMTGENERIC_I_SUCCEEDED, Title,
                        MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                    this.Close();
                }
                else
                {
                    MessageBox.Show(Properties.Resources.DRMTGENERIC_E_FAILED, Title,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
        }

        #endregion //Events

        private void _btnOutputPath_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.RootFolder = System.Environment.SpecialFolder.Personal;

			// The dialog only preselects the typed path when that folder already exists.
			if (!string.IsNullOrEmpty(_txtOutputPath.Text)
				&& Directory.Exists(_txtOutputPath.Text))
				dialog.SelectedPath = _txtOutputPath.Text;

			// Cancelling the dialog leaves the output path unchanged.
			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				_viewModel.OutputPath = dialog.SelectedPath;
        }
    }
}
