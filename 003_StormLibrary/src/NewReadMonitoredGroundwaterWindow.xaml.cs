/*
 * Lets the user choose a monitored groundwater CSV file, read it into a MonitoredGroundwater and
 * then confirm or cancel. Because the constructor creates that object and makes it the
 * DataContext, the XAML bindings and the _graph control reflect the same instance. The caller gets
 * it through the MonitoredGroundwater property after the dialog closes. Browse records the path,
 * reads the CSV and redraws the graph. OK succeeds only with a path and at least one row in
 * DataCollection.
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
    /// Interaction logic for NewReadMonitoredGroundwaterWindow.xaml
    /// </summary>
    public partial class NewReadMonitoredGroundwaterWindow : Window
    {
        #region data
        /// <summary>
        /// One instance per window, created in the constructor and changed in place by every
        /// handler.
        /// </summary>
        private MonitoredGroundwater _monitoredGroundwater;
        #endregion

        #region public method
        public NewReadMonitoredGroundwaterWindow()
        {
            InitializeComponent();
            this._monitoredGroundwater = new MonitoredGroundwater();
            // Assigned after InitializeComponent, so during XAML loading the field is still null.
            this.DataContext = this._monitoredGroundwater;
        }

        public MonitoredGroundwater MonitoredGroundwater
        {
            get { return _monitoredGroundwater; }
        }
        #endregion

        #region helper method

        /// <summary>
        /// Keeps the dialog open with a message when the path is empty or no rows were read.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(MonitoredGroundwater.SourceFilePath) ||
                MonitoredGroundwater.DataCollection.Count() == 0)
            {
                MessageBox.Show(
                    "Please assign a correct monitored groundwater file before you could continue.",
                    BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Closes a window opened with ShowDialog and makes that call return true.
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void bBrowse_Click(object sender, RoutedEventArgs e)
        {
            // An empty result means nothing usable was selected, whether cancelled or a
            // nonexistent file, so no state changes.
            string filePath = getMonitoredGroundwaterFile();
            if (!string.IsNullOrEmpty(filePath))
            {
                // The path is kept even if ReadCSV then yields no rows; bOK_Click still refuses
                // acceptance through its count check.
                _monitoredGroundwater.SourceFilePath = filePath;
                _monitoredGroundwater.ReadCSV(filePath);
                _graph.UpdateZedGraph();
                if (_monitoredGroundwater.DataCollection.Count() == 0)
                {
                    MessageBox.Show(
                        "No data is read. Please check the file.",
                         BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (chbUseFileName.IsChecked == true)
                {
                    // Naming after the file happens only after a read that produced rows.
                    _monitoredGroundwater.setNameAsFileName();
                }

                // Evaluated after every read attempt; any missing days appear in a modal window
                // owned by this one.
                if (_monitoredGroundwater.DaysWithMissingData != null &&
                    _monitoredGroundwater.DaysWithMissingData.Count > 0)
                {
                    (new DaysOfMissingDataWindow(_monitoredGroundwater) { Owner = this}).ShowDialog();
                }
            }

        }

        private void chbUseFileName_Checked(object sender, RoutedEventArgs e)
        {
            // The null test handles a Checked event raised while InitializeComponent runs, before
            // the field is set.
            if (chbUseFileName.IsChecked == true && _monitoredGroundwater != null)
            {
                _monitoredGroundwater.setNameAsFileName();
            }
        }

        /// <summary>
        /// Gives back the chosen path, or an empty string on cancel; in open mode it also returns
        /// empty for a file that does not exist. default_name is used only when saving.
        /// </summary>
        private string getFile(string ext, string filter, bool isSave, string default_name = "")
        {
            // Begins as an open dialog and becomes a save dialog only when isSave is true.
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

        private string getMonitoredGroundwaterFile()
        {
            // Read mode, restricted to a single .csv filter entry.
            return getFile("csv", "CSV file (*.csv)|*.csv", false);
        }
        #endregion

        private void bHelp_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same help key as the other read-in windows.
            ThirdParty.Controls.HelpProvider.ShowHelp("readin_measured_new_helpfile");
        }
    }
}
