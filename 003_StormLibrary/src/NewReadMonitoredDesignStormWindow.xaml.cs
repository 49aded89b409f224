/*
 * Lets the user pick a monitored design storm file, read it into a MonitoredStorm and then accept
 * or cancel the dialog. The constructor creates the MonitoredStorm and makes it the DataContext,
 * so the XAML bindings, including the _graph control, all show that one object. After the dialog
 * closes, the caller reads the result through MointoredStorm. Browsing stores the path, reads the
 * file and refreshes the graph. OK accepts only when a path is set and at least one time-series
 * value was read.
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
    /// Interaction logic for NewReadMonitoredDesignStormWindow.xaml
    /// </summary>
    public partial class NewReadMonitoredDesignStormWindow : Window
    {
        #region data
        /// <summary>
        /// Created once in the constructor and kept for the window's whole life; every handler
        /// reads and changes this same instance.
        /// </summary>
        private MonitoredStorm _monitoredStorm;
        #endregion

        #region public method
        public NewReadMonitoredDesignStormWindow()
        {
            InitializeComponent();
            // Assigned only after InitializeComponent, so the field is still null while the XAML
            // loads.
            this._monitoredStorm = new MonitoredStorm();
            this.DataContext = this._monitoredStorm;
        }

        public MonitoredStorm MointoredStorm
        {
            get { return _monitoredStorm; }
        }
        #endregion

        #region helper method

        /// <summary>
        /// If no file is assigned or the file produced no data, this shows a message and leaves the
        /// dialog open instead of closing it.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(MointoredStorm.SourceFilePath) ||
                MointoredStorm.MonitoredStormTimeSeries.Count() == 0)
            {
                MessageBox.Show(
                    "Please assign a correct design storm file before you could continue.",
                    BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
            // return true.
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void bBrowse_Click(object sender, RoutedEventArgs e)
        {
            // An empty string means the user cancelled, or picked a file that does not exist;
            // nothing changes then.
            string filePath = getMonitoredStormFile();
            if (!string.IsNullOrEmpty(filePath))
            {
                // The path is stored before reading, so it stays set even when the read yields no
                // data; bOK_Click still blocks that case through its count check.
                _monitoredStorm.SourceFilePath = filePath;
                _monitoredStorm.ReadFile(filePath);
                _graph.UpdateZedGraph();
                if (_monitoredStorm.MonitoredStormTimeSeries.Count() == 0)
                {
                    MessageBox.Show(
                        "No data is read. Please check the file.",
                         BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (chbUseFileName.IsChecked == true)
                {
                    // The name is taken from the file only after a read that produced data.
                    _monitoredStorm.setNameAsFileName();
                }

                // This check runs whether or not data was read; any missing days are shown in a
                // modal window that this window owns.
                if (_monitoredStorm.DaysWithMissingData != null &&
                    _monitoredStorm.DaysWithMissingData.Count > 0)
                {
                    (new DaysOfMissingDataWindow(_monitoredStorm) { Owner = this}).ShowDialog();
                }
            }
        }

        private void chbUseFileName_Checked(object sender, RoutedEventArgs e)
        {
            // The null check covers a Checked event raised while InitializeComponent runs, before
            // the constructor assigns the field.
            if (chbUseFileName.IsChecked == true && _monitoredStorm != null)
            {
                _monitoredStorm.setNameAsFileName();
            }
        }

        /// <summary>
        /// Returns the chosen path, or an empty string on cancel; in open mode it also returns
        /// empty when the chosen file does not exist. default_name is used only in save mode.
        /// </summary>
        private string getFile(string ext, string filter, bool isSave, string default_name = "")
        {
            // Starts as an open dialog and is replaced by a save dialog only when isSave is true.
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

        private string getMonitoredStormFile()
        {
            // Opens in read mode with two filter entries: one for .csv files and one that matches
            // any file.
            return getFile("csv", "CSV file (*.csv)|*.csv|AES Rainfall File (*.*)|*.*", false);
        }
        #endregion

        private void bHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help topic named by this key, which the other read-in windows also use.
            ThirdParty.Controls.HelpProvider.ShowHelp("readin_measured_new_helpfile");
        }
    }
}
