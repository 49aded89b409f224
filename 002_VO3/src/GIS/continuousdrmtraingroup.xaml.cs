/*
 * Runs a continuous rainfall group tool from a dialog. The window binds to a view model that is
 * created only when the active scenario is a continuous one. The user can pick an output folder,
 * and on OK the inputs are checked in a fixed order before Run is called. Each failed check shows
 * its own message and leaves the window open, and only a successful run closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.Data;
using VALRENO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace VO3.GIS
{
    public partial class ContinuousDRMTRainGroup : Window
    {
        private DRMTContinuousRainGroupGenericViewModel _viewModel;

        public ContinuousDRMTRainGroup()
        {
            if (Scenario.ActiveScenario is ScenarioContinuousOtthymo)
            {
                _viewModel = new DRMTContinuousRainGroupGenericViewModel();
            }

            // DataContext is set before InitializeComponent so that the markup's bindings resolve
            // against the view model from the start.
            this.DataContext = _viewModel;

            InitializeComponent();
        }

        private void _btnCOK_Click(object sender, RoutedEventArgs e)
        {
            // A true result from any of the first three checks means a problem. Checking stops at
            // the first one found, so later errors are not reported until that one is fixed.
            if (_viewModel.ValidateStormNumbers())
            {
                // MessageBox is fully qualified because both System.Windows and
                // System.Windows.Forms are imported and each defines one.
                System.Windows.MessageBox.Show(Properties.Resources.DRMTGENERIC_E_STORMNUMBER, this.Title,
                            MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                return;
            }

            if (_viewModel.IsSimilarToStormData())
            {
                System.Windows.MessageBox.Show(Properties.Resources.DRMTGENERIC_E_STORMDATETIME, this.Title,
                            MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                return;
            }

            if (_viewModel.CheckduplicateStormIndex())
            {
                System.Windows.MessageBox.Show(Properties.Resources.DRMTGENERIC_E_STORMINDEX, this.Title,
                            MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                return;
            }

            string err = _viewModel.Error;
            if (!String.IsNullOrEmpty(err))
            {
                System.Windows.MessageBox.Show(err, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // A failed run keeps the window open so the user can change the inputs and retry.
            if (_viewModel.Run())
            {
                System.Windows.MessageBox.Show(Properties.Resources.DRMTGENERIC_I_SUCCEEDED, this.Title,
                            MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                this.Close();
            }
            else
            {
                System.Windows.MessageBox.Show(Properties.Resources.DRMTGENERIC_E_FAILED, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void _btnCOutputPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog f = new System.Windows.Forms.FolderBrowserDialog();
            f.RootFolder = Environment.SpecialFolder.Personal;
            // Only an existing folder is preselected; otherwise the dialog opens at the Personal
            // root.
            if (!String.IsNullOrEmpty(_txtCOutputPath.Text) && System.IO.Directory.Exists(_txtCOutputPath.Text))
            {
                f.SelectedPath = _txtCOutputPath.Text;
            }
            if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _viewModel.OutputPath = f.SelectedPath;
            }
        }
    }
}
