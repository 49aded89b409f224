/*
 * Collects the settings for turning a polygon layer into a raster and runs the conversion when OK
 * is clicked. Picking a layer rebuilds two field lists, one with all fields and one with numeric
 * fields only, then notifies the bindings, since plain lists raise no change events. The output
 * path starts at the project directory, can be replaced through a save dialog, and must be
 * non-empty before ConvertLayer runs. A successful conversion adds the written file to the map of
 * the scenario active at that moment.
 */
using VALRENO.Common;
using GIS.BusinessObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using VO3.BusinessObjects.GIS;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;

namespace VO3.GIS
{
    /// <summary>
    /// Interaction logic for PolygonToRaster.xaml
    /// </summary>
    public partial class PolygonToRaster : Window, INotifyPropertyChanged
    {
        #region Public Properties

        /// <summary>
        /// Backing field, which UpdateFields reads directly.
        /// </summary>
        GenericLayer _selectedLayer;
        public GenericLayer SelectedLayer
        {
            get { return _selectedLayer; }
            set
            {
                _selectedLayer = value;
                // Selecting a layer refreshes both field lists at once. No change notice is raised
                // for SelectedLayer itself.
                this.UpdateFields();
            }
        }
        public string SelectedValueField { get; set; }
        public string SelectedPriorityField { get; set; }
        public string SelectedCellAssignment { get; set; }
        /// <summary>
        /// Nullable so that an empty entry means no cell size. In that case bnOK_Click passes an
        /// empty string instead of a number.
        /// </summary>
        public decimal? CellSize { get; set; }


        public List<string> AllLayerFields { get; set; }
        public List<string> AllNumericFields { get; set; }
        public List<string> CellAssignmentType { get; set; }



        public string OutputFilePath { get; set; }
        /// <summary>
        /// Resolved on every read, so it follows whichever scenario is active when the result is
        /// added.
        /// </summary>
        public GenericMap Map { get { return VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.GISMap; } }

        #endregion
        #region Constructor
        RelayCommand _outputFolder;

        public PolygonToRaster()
        {
            try
            {
                this.AllLayerFields = new List<string>();
                this.AllNumericFields = new List<string>();
                // The three cell assignment choices offered. The chosen one is passed to the
                // conversion unchanged, as a string.
                this.CellAssignmentType = new List<string> { "CELL_CENTER", "MAXIMUM_AREA", "MAXIMUM_COMBINE_AREA" };
                // The default output location is the project directory.
                this.OutputFilePath = VO3MainViewModel.Singleton.CurrentProject.DirectoryPath;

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
                // Created on the first read and reused, so every binding gets the same command.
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
                // The dialog's return value replaces the path. The notice below makes the bound
                // field show the new path.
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
                // An empty path stops the run with an error message before any conversion is
                // attempted.
                if (string.IsNullOrEmpty(this.OutputFilePath))
                {
                    MessageBox.Show(Properties.Resources.VO3_E_OUTPUTFOLDERREQUIRED, this.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    return;
                }
                else if ((this.ConvertLayer(this.CellSize.HasValue ? this.CellSize.Value.ToString() : string.Empty))) 
                
                {
                    // Reached only when ConvertLayer returns true. For a cell size of 30 it
                    // received "30"; with no cell size it received an empty string.
                    this.Map.AddImportedLayer(this.OutputFilePath);
                }
            }
            catch (Exception Ex)
            {
                // Exceptions from the conversion or from adding the layer are only logged. The
                // user sees no message.
                ThirdParty.Logger.Logger.Log.Debug(Ex);
            }
        }

        /// <summary>
        /// The conversion of the window; PointToRaster runs the point conversion instead.
        /// </summary>
        protected virtual bool ConvertLayer(string cellSize)
        {
            // Passes the native layer, value field, output path, cell assignment and priority
            // field along with the cell size text. The boolean result decides whether bnOK_Click
            // loads the output.
            return GISFunctions.PolygonToRaster(this.SelectedLayer.ArcLayer, this.SelectedValueField, this.OutputFilePath, this.SelectedCellAssignment, this.SelectedPriorityField, cellSize);
        }

        private void UpdateFields()
        {
            try
            {
                // Both lists are cleared first, so a null or non-feature layer leaves them empty
                // instead of holding the previous layer's fields.
                this.AllLayerFields.Clear();
                this.AllNumericFields.Clear();

                if (this._selectedLayer != null)
                {
                    ESRI.ArcGIS.Carto.IFeatureLayer featureLayer = this._selectedLayer.ArcLayer as ESRI.ArcGIS.Carto.IFeatureLayer;

                    if (featureLayer != null)
                    {
                        for (int i = 0; i < featureLayer.FeatureClass.Fields.FieldCount; i++)
                        {
                            this.AllLayerFields.Add(featureLayer.FeatureClass.Fields.get_Field(i).Name);

                            ESRI.ArcGIS.Geodatabase.esriFieldType fieldType = featureLayer.FeatureClass.Fields.get_Field(i).Type;

                            // Only these four field types count as numeric. Text, date and all
                            // other types go into AllLayerFields alone.
                            if (fieldType == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeInteger ||
                                fieldType == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeSingle ||
                                fieldType == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeDouble ||
                                fieldType == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeSmallInteger)
                            {
                                this.AllNumericFields.Add(featureLayer.FeatureClass.Fields.get_Field(i).Name);
                            }
                        }
                    }
                }

                // List<T> raises no change events, so these notices are what make the bound lists
                // reload.
                this.OnPropertyChanged("AllLayerFields");
                this.OnPropertyChanged("AllNumericFields");
            }
            catch (Exception Ex)
            {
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
