/*
 * Dialog code that checks a chosen Qualhymo data file and the parse state of its rainfall, flow
 * and temperature parts, then reads a scenario from it. The view model is built before
 * InitializeComponent. On OK, a chain of checks runs in a fixed order, and the first one that
 * fails shows an error and keeps the dialog open. Only when every check passes and the reader
 * returns a non-null scenario is DialogResult set to true, which closes the window.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ThirdParty.Logger;
using VO3.Properties;
using VO3.BusinessObjects.Qualhymo;
using VO3.BusinessObjects;

namespace VO3.Windows.Qualhymo
{
    /// <summary>
    /// Interaction logic for ImportQualhymo.xaml
    /// </summary>
    public partial class ImportQualhymo : Window
    {
        /// <summary>
        /// Set by the OK handler from the reader's result. It is null after a failed read or an
        /// exception, so callers should rely on it only when the dialog returned true.
        /// </summary>
        public ScenarioQualhymo ImportedScenario { get; private set; }
        
        public ImportQualhymoViewModel ViewModel
        {
            get;
            set;
        }

        public ImportQualhymo()
        {
            try
            {
                // The view model is created before InitializeComponent so the XAML can bind to it.
                // An exception in either step is only logged, and the constructor still returns
                // normally.
                ViewModel = new ImportQualhymoViewModel();

                InitializeComponent();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (String.IsNullOrEmpty(ViewModel.QualhymoDataFilePath))
                {
                    MessageBox.Show(VO3.Properties.Resources.IMPORTQUALHYMO_E_NOQUALHYMOFILE, VO3.Properties.Resources.IMPORTQUALHYMO_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
                else if (!new FileInfo(ViewModel.QualhymoDataFilePath).Exists)
                {
                    MessageBox.Show(VO3.Properties.Resources.IMPORTQUALHYMO_E_INVALIDQUALHYMOFILE, VO3.Properties.Resources.IMPORTQUALHYMO_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
                else if (ViewModel.RainfallStatus == ImportFileStatus.Parsing ||
                         ViewModel.FlowDataStatus == ImportFileStatus.Parsing ||
                         ViewModel.TemperatureStatus == ImportFileStatus.Parsing)
                {
                    // Reached when any of the three parts is still being parsed. A pending parse
                    // is reported before any invalid part is.
                    MessageBox.Show(VO3.Properties.Resources.IMPORTQUALHYMO_E_PARSINGFILE, VO3.Properties.Resources.IMPORTQUALHYMO_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
                else if (ViewModel.RainfallStatus == ImportFileStatus.Invalid ||
                         ViewModel.FlowDataStatus == ImportFileStatus.Invalid ||
                         ViewModel.TemperatureStatus == ImportFileStatus.Invalid)
                {
                    MessageBox.Show(VO3.Properties.Resources.IMPORTQUALHYMO_E_INVALIDFILE, VO3.Properties.Resources.IMPORTQUALHYMO_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
                else if ((ImportedScenario = BusinessObjects.Qualhymo.ImportQualhymo.ReadQualhymo(ViewModel.QualhymoScenario, ViewModel.QualhymoDataFilePath, Project.ActiveProject, 
                                                                                    ViewModel.RainfallStatus == ImportFileStatus.Valid, 
                                                                                    ViewModel.TemperatureStatus == ImportFileStatus.Valid)) == null)
                {
                    // The reader is told to use rainfall and temperature only when their status is
                    // Valid. A null result is still stored in ImportedScenario before it lands
                    // here.
                    MessageBox.Show(VO3.Properties.Resources.IMPORTQUALHYMO_E_ERROR, VO3.Properties.Resources.IMPORTQUALHYMO_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
                else
                {
                    // Setting DialogResult on a modal window closes it and makes ShowDialog return
                    // true.
                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                // Clears the result after an exception. DialogResult is left unset, so the dialog
                // stays open.
                ImportedScenario = null;
                Logger.Log.Debug(ex);
            }
        }
    }
}
