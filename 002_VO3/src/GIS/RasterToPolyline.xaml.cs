/*
 * Turns a raster into a polyline layer through a threshold step and two conversions. The window
 * validates the view model, then runs GeneratePolylineLayer with a wait cursor and its content
 * disabled. It reports success or failure and closes only on success. GeneratePolylineLayer chains
 * three steps in a fresh temporary folder: a null raster built from a "Value < threshold"
 * condition, a raster to polygon conversion, and a polygon to polyline conversion into the chosen
 * output file. Each step runs only if the one before it returned true, and the output is added to
 * the active scenario's map only when all three succeed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using VALRENO.Common;
using VO3.BusinessObjects.GIS;
using ESRI.ArcGIS.Carto;
using GIS.BusinessObjects;
using System.IO;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.SpatialAnalyst;

namespace VO3.GIS
{
    /// <summary>
    /// Interaction logic for RasterToPolyline.xaml
    /// </summary>
    public partial class RasterToPolyline : Window
    {
        #region Private Fields
        RasterToPolylineViewModel _viewModel;
        #endregion
        #region Constructor
        public RasterToPolyline()
        {
            // One view model instance serves both as the data context and as the source for
            // validation and generation in bnOK_Click.
            this.DataContext = this._viewModel = new RasterToPolylineViewModel();
            InitializeComponent();
        }
        #endregion
        #region Private Methods
        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The wait cursor and disabled content block further input while the layer is
                // built. The finally block restores both on every exit path, including the early
                // returns.
                this.Cursor = Cursors.Wait;
                ((UIElement)this.Content).IsEnabled = false;

                string error;
                // Error holds the combined validation messages. Any non-blank text stops the run
                // and is shown inside the fix-errors message.
                if (!string.IsNullOrWhiteSpace(error = this._viewModel.Error))
                {
                    MessageBox.Show(string.Format(Properties.Resources.VO3_E_FIXERRORS, error), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else if (!this._viewModel.GeneratePolylineLayer())
                {
                    // Shown when any generation step returned false or threw. The window stays
                    // open so the user can try again.
                    MessageBox.Show(Properties.Resources.VO3_E_LAYERFAILED,
                       System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    return;
                }
                MessageBox.Show(Properties.Resources.VO3_I_LAYERSUCCESS,
                     System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                // Closes only after success. The finally block still runs afterwards.
                this.Close();
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            finally
            {

                ((UIElement)this.Content).IsEnabled = true;
                this.Cursor = Cursors.Arrow;
            }
        }
        #endregion
    }
    public class RasterToPolylineViewModel : ViewModelBase
    {
        #region Properties                                                                  /*USEDINUI*/
        public string OutputFilePath { get; set; }

        public GenericMap Map
        {
            get { return VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.GISMap; }
        }

        /// <summary>
        /// Compared against cell values in the null raster condition. It is written there using the
        /// invariant culture.
        /// </summary>
        public decimal Threshold { get; set; }

        public bool IsSimplify { get; set; }

        public VO3.BusinessObjects.GIS.Layer.ImportedLayer SelectedRaster { get; set; }

        #endregion
        #region Constructor
        public RasterToPolylineViewModel()
        {
            // Starts from a file name that GenerateUniqueFileName derives from the project
            // directory and rastertoline.shp. Simplification is on by default.
            this.OutputFilePath = VALRENO.Functions.GenerateUniqueFileName(VO3MainViewModel.Singleton.CurrentProject.DirectoryPath, "rastertoline.shp");
            this.IsSimplify = true;
        }
        #endregion
        #region ICommand

        RelayCommand _outputFile;

        public ICommand OpenOutputFileCommand
        {
            get
            {
                if (this._outputFile == null)
                    _outputFile = new RelayCommand(param => OpenOutputFileExecute());
                return _outputFile;
            }
        }
        #endregion
        #region Private Methods
        private void OpenOutputFileExecute()
        {
            try
            {
                // A null dialog result keeps the previous path. The notice refreshes the bound
                // field either way.
                this.OutputFilePath =
                        ThirdParty.Controls.FileDialogs.SaveFileDialog("Shape Files (*.shp)|*.shp", this.OutputFilePath) ??
                                this.OutputFilePath;

                OnPropertyChanged("OutputFilePath");
            }
            catch (Exception Ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(Ex);
            }
        }
        public bool GeneratePolylineLayer()
        {
            bool success = false;

            try
            {
                // Reaches the native raster layer through the wrapper. A selection that is not a
                // raster ends in the catch block, and the method returns false.
                IRasterLayer rasterLayer = ((this.SelectedRaster as GenericLayer).ArcLayer as IRasterLayer);

                // Each run gets a new GUID subfolder of the temp folder, so the intermediate
                // NullRaster and Polygon.shp never collide with files from earlier runs.
                string environmentPath = VALRENO.Functions.GetTempFolder() + Guid.NewGuid() + @"\";
                Directory.CreateDirectory(environmentPath);

                // Sets the analysis environment from the source raster before the raster tools
                // below write into that folder.
                GISFunctions.SetRasterAnalysisEnvironment(rasterLayer.Raster, environmentPath);

                //nullraster
                if (GISFunctions.SetNullRaster(rasterLayer, "0", "Value < " + this.Threshold.ToString(System.Globalization.CultureInfo.InvariantCulture), environmentPath + "NullRaster"))
                {
                    //rastertopolygon with simplify
                    if (GISFunctions.RasterToPolygon(environmentPath + "NullRaster", null, environmentPath + "Polygon.shp", this.IsSimplify ? "1" : "0"))
                    {
                        //convert shp
                        if (GISFunctions.ConvertPolygonLayerToPolylineLayer(environmentPath + "Polygon.shp", this.OutputFilePath))
                        {
                            // Reached only when the null raster, polygon and polyline steps all
                            // returned true. For a threshold of 2.5 the condition was "Value <
                            // 2.5" in any locale, never "2,5".
                            this.Map.AddImportedLayer(this.OutputFilePath);
                            success = true;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }

            // Stays false on any failed step or exception, and bnOK_Click turns that into the
            // failure message.
            return success;
        }

        public override string this[string columnName]
        {
            get
            {
                // Starts from the base class's whole-object errors, then appends this model's own
                // checks.
                var error = new System.Text.StringBuilder(base[string.Empty]);

                // An empty column name requests all checks at once. Otherwise only the named
                // property is checked.
                if (string.IsNullOrEmpty(columnName) || columnName == "SelectedRaster")
                {
                    if (this.SelectedRaster == null)
                        error.AppendLine(Properties.Resources.CLIPRASTER_E_SOURCELAYER);
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "OutputFilePath")
                {
                    if (string.IsNullOrEmpty(this.OutputFilePath))
                        error.AppendLine(Properties.Resources.VO3_E_OUTPUTFOLDERREQUIRED);
                }

                // Trims the trailing line breaks left by AppendLine, so two errors read as two
                // lines with nothing after them.
                return error.ToString().TrimEnd("\r\n".ToCharArray());
            }
        }
        #endregion
    }
}
