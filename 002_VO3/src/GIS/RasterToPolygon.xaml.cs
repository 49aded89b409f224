/*
 * Collects the settings for turning a raster into polygons and runs the conversion on OK. It
 * treats the selected layer as an imported layer and hands the conversion that layer's source file
 * path, not the native layer object. The simplify flag is sent as "1" or "0". On success, the
 * output path gets a .shp extension when it has none and no file exists there, and the result is
 * added to the active scenario's map.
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
    /// Interaction logic for RasterToPolygon.xaml
    /// </summary>
    public partial class RasterToPolygon : Window, INotifyPropertyChanged
    {
        #region Public Properties

        public GenericLayer SelectedRaster { get; set; }

        public string SelectedField { get; set; }
        public List<string> Fields { get; set; }

        /// <summary>
        /// Sent to the conversion as the text "1" when true and "0" when false.
        /// </summary>
        public bool IsSimplify { get; set; }


        public string OutputFilePath { get; set; }
        public GenericMap Map { get { return VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.GISMap; } }

        #endregion
        #region Constructor
        RelayCommand _outputFolder;


        public RasterToPolygon()
        {
            try
            {
                this.OutputFilePath = VO3MainViewModel.Singleton.CurrentProject.DirectoryPath;
                // Fixed value field choices, not read from the raster.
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
                if (this._outputFolder == null)
                    _outputFolder = new RelayCommand(param => OutputFolderExecute());
                // Created once and reused for every binding.
                return _outputFolder;
            }
        }

        #endregion
        #region Private Methods
        private void OutputFolderExecute()
        {
            try
            {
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
                // An empty path stops the run with an error message before the conversion.
                if (string.IsNullOrEmpty(this.OutputFilePath))
                {
                    MessageBox.Show(Properties.Resources.VO3_E_OUTPUTFOLDERREQUIRED, this.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    return;
                }
                else if (GISFunctions.RasterToPolygon(((this.SelectedRaster as VO3.BusinessObjects.GIS.Layer.ImportedLayer).FilePath).CurrentFilePath, this.SelectedField, this.OutputFilePath, this.IsSimplify ? "1" : "0"))
                {
                    FileInfo fi = new FileInfo(this.OutputFilePath);

                    // For an output named "out" with no file there, the layer is loaded from
                    // "out.shp". A path that already has an extension is used unchanged.
                    if (!fi.Exists && string.IsNullOrEmpty(fi.Extension))
                    {
                        this.OutputFilePath += ".shp";
                    }

                    // The map is resolved from the active scenario at the moment the layer is
                    // added.
                    this.Map.AddImportedLayer(this.OutputFilePath);
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are only logged. No message reaches the user.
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
