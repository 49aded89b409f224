/*
 * Collects the settings for turning a raster layer into points and runs the conversion on OK. The
 * value field is picked from a fixed pair, VALUE and COUNT. The output path starts at the project
 * directory and can be replaced through a save dialog. After a successful conversion, the output
 * path gets a .shp extension when it has none and no file exists there. The result is then added
 * to the active scenario's map.
 */
using VALRENO.Common;
using GIS.BusinessObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using VO3.BusinessObjects.GIS;

namespace VO3.GIS
{
    /// <summary>
    /// Interaction logic for RasterToPoint.xaml
    /// </summary>
    public partial class RasterToPoint : Window, INotifyPropertyChanged
    {
        #region Public Properties

        public GenericLayer SelectedRaster { get; set; }

        public string SelectedField { get; set; }
        public List<string> Fields { get; set; }


        public string OutputFilePath { get; set; }
        public GenericMap Map { get { return VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.GISMap; } }

        #endregion
        #region Constructor
        RelayCommand _outputFolder;


        public RasterToPoint()
        {
            try
            {
                this.OutputFilePath = VO3MainViewModel.Singleton.CurrentProject.DirectoryPath;
                // A fixed choice of value fields, not read from the selected raster.
                this.Fields = new List<string> { "VALUE", "COUNT" };

                InitializeComponent();
            }
            catch (Exception Ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(Ex);
            }
        }
        #endregion
        #region public ICommand
        public System.Windows.Input.ICommand OutputFolderCommand
        {
            get
            {
                // Built on the first read and reused afterwards.
                if (this._outputFolder == null)
                    _outputFolder = new RelayCommand(param => OutputFolderExecute());
                return _outputFolder;
            }
        }

        #endregion
        #region Private Methods
        private void OutputFolderExecute()
        {
            try
            {
                // The dialog's return value replaces the path, and the notice refreshes the bound
                // field.
                this.OutputFilePath =
                        ThirdParty.Controls.FileDialogs.SaveFileDialog(string.Empty, "");

                OnPropertyChanged("OutputFilePath");
            }
            catch (Exception Ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(Ex);
            }
        }
        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty path stops the run with an error message before the conversion is
                // called.
                if (string.IsNullOrEmpty(this.OutputFilePath))
                {
                    MessageBox.Show(Properties.Resources.VO3_E_OUTPUTFOLDERREQUIRED, this.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    return;
                }
                else if ((GISFunctions.RasterToPoint(this.SelectedRaster.ArcLayer, this.SelectedField, this.OutputFilePath, null, false)))
                {
                    FileInfo fi = new FileInfo(this.OutputFilePath);

                    // Adds .shp only when the path is not an existing file and has no extension.
                    // For example, "out" becomes "out.shp", while "out.shp" is kept as is.
                    if (!fi.Exists && string.IsNullOrEmpty(fi.Extension))
                    {
                        this.OutputFilePath += ".shp";
                    }

                    // Loads the result into the map resolved from the active scenario at this
                    // moment.
                    this.Map.AddImportedLayer(this.OutputFilePath);
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are only logged. The user sees no message.
                ThirdParty.Logger.Logger.Log.Debug(Ex);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

    }
}
