/*
 * Reads a monitored flow from a CSV file into a new MonitoredFlow that is the window's
 * DataContext, so its bindings edit that object directly. Browse picks the file, reads it, redraws
 * the graph and may name the flow after the file. OK closes the dialog only once data has been
 * read. A caller reads MonitoredFlow after ShowDialog returns true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using StormLibrary.BusinessObjects;
using ThirdParty.Controls;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for NewReadMonitoredFlowWindow.xaml
    /// </summary>
    public partial class NewReadMonitoredFlowWindow : Window
    {
        #region data
        /// <summary>
        /// Created in the constructor and never replaced, so the bindings and the MonitoredFlow
        /// property always refer to the same object.
        /// </summary>
        private MonitoredFlow _monitoredFlow;
        #endregion

        #region public method
        public NewReadMonitoredFlowWindow()
        {
            InitializeComponent();
            this._monitoredFlow = new MonitoredFlow();
            this.DataContext = this._monitoredFlow;
        }

        public MonitoredFlow MonitoredFlow
        {
            get { return _monitoredFlow; }
        }
        #endregion

        #region helper method

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // Until a file with at least one record has been read, OK does nothing and the dialog
            // stays open.
            if (string.IsNullOrEmpty(MonitoredFlow.SourceFilePath) || 
                MonitoredFlow.DataCollection.Count() == 0)
            {
                return;
            }
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void bBrowse_Click(object sender, RoutedEventArgs e)
        {
            string filePath = getMonitoredFlowFile();
            if (!string.IsNullOrEmpty(filePath))
            {
                // The path is set before reading, and the graph is redrawn only after the read so
                // it shows the new data.
                _monitoredFlow.SourceFilePath = filePath;
                _monitoredFlow.ReadCSV(filePath);
                _graph.UpdateZedGraph();
                // The flow takes the file's name only when the read gave records and the box is
                // checked.
                if (_monitoredFlow.DataCollection.Count() > 0 && chbUseFileName.IsChecked == true)
                {
                    _monitoredFlow.setNameAsFileName();
                }

                // The missing-days list may be null, so it is checked before its count, and its
                // window is modal and owned by this dialog.
                if (_monitoredFlow.DaysWithMissingData != null &&
                    _monitoredFlow.DaysWithMissingData.Count > 0)
                {
                    (new DaysOfMissingDataWindow(_monitoredFlow) { Owner = this}).ShowDialog();
                }
            }

        }

        private void chbUseFileName_Checked(object sender, RoutedEventArgs e)
        {
            if (chbUseFileName.IsChecked == true && _monitoredFlow != null)
            {
                _monitoredFlow.setNameAsFileName();
            }
        }

        /// <summary>
        /// Returns the chosen path, or an empty string when the dialog is cancelled; an open dialog
        /// also needs the file to exist, while a save dialog accepts any name. default_name is used
        /// only when saving.
        /// </summary>
        private string getFile(string ext, string filter, bool isSave, string default_name = "")
        {
            System.Windows.Forms.FileDialog d = new System.Windows.Forms.OpenFileDialog();
            if (isSave)
            {
                d = new System.Windows.Forms.SaveFileDialog();
            }
            d.DefaultExt = ext;
            d.Filter = filter;
            d.SupportMultiDottedExtensions = false;
            if (isSave && !string.IsNullOrEmpty(default_name))
            {
                d.FileName = default_name;
            }
            if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (!isSave && System.IO.File.Exists(d.FileName))
                {
                    return d.FileName;
                }
                else if (isSave)
                {
                    return d.FileName;
                }
            }

            return string.Empty;
        }

        private string getMonitoredFlowFile()
        {
            return getFile("csv", "CSV file (*.csv)|*.csv", false);
        }
        #endregion

        private void bHelp_Click(object sender, RoutedEventArgs e)
        {
            ThirdParty.Controls.HelpProvider.ShowHelp("readin_measured_new_helpfile");
        }
    }
}
