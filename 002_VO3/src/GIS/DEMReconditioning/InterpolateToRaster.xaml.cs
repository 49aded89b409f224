/*
 * Window that builds a raster from a feature layer's attribute by natural neighbor interpolation.
 * Setting SelectedLayer refills LayerAttributes with the layer's field names, from which ZField is
 * chosen. The output command asks for a save path and raises its own change notification. OK
 * checks the cell size and runs the interpolation, and on success adds the new raster to the
 * active scenario's map. Exceptions are only logged at debug level, so a failure inside a handler
 * closes nothing and shows no message.
 */
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System;
using ThirdParty.Logger;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using VO3.BusinessObjects.GIS;
using GIS.BusinessObjects;
using System.Windows.Controls;
using ThirdParty.Controls;
using VALRENO.Common;
using VO3.Properties;


namespace VO3.GIS.DEMReconditioning
{
    /// <summary>
    /// Interaction logic for InterpolateToRaster.xaml
    /// </summary>
    public partial class InterpolateToRaster : Window, INotifyPropertyChanged
    {
        #region Properties

        private GenericLayer _selectedLayer;
        /// <summary>
        /// Each assignment refills the attribute list, even when the same layer is assigned again.
        /// </summary>
        public GenericLayer SelectedLayer
        {
            get { return _selectedLayer; }
            set { _selectedLayer = value; GetLayerAttributes(); }
        }
        /// <summary>
        /// ZField, CellSize and OutputFilePath raise no change notification when set. Only
        /// OutputFolderExecute notifies for OutputFilePath, and it does so by hand.
        /// </summary>
        public string ZField { get; set; }

        /// <summary>
        /// A null cell size is allowed. It passes the check in bnOK_Click and is handed on to the
        /// interpolation as null.
        /// </summary>
        public Nullable<int> CellSize { get; set; }
        public string OutputFilePath { get; set; }
        public ObservableCollection<string> LayerAttributes { get { return _layerAttributes; } }
        /// <summary>
        /// The same collection instance is cleared and refilled, never replaced, so bindings to
        /// LayerAttributes keep seeing its updates.
        /// </summary>
        private ObservableCollection<string> _layerAttributes = new ObservableCollection<string>();
        public GenericMap Map
        {
            get
            {
                // The map is read from the singleton's active scenario on every access, so it
                // follows whichever scenario is active at that moment.
                return VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.GISMap;
            }
        }
        #endregion

        public InterpolateToRaster()
        {            
            InitializeComponent();     
        }

        #region Bindings

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Zero or negative sizes are rejected, for example 0 or -5; null passes through.
                if (CellSize.HasValue && CellSize <= 0)
                {
                    MessageBox.Show(VO3.Properties.Resources.INTERPOLATETORASTER_E_ERROR, this.Title, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                    return;
                }

                // The same OutputFilePath is used as the interpolation target and as the file
                // imported into the map, which receives the map's own spatial reference.
                if (GISFunctions.CreateInterpolatedNaturalNeighborRaster(SelectedLayer.ArcLayer as IFeatureLayer, ZField, (decimal?)CellSize, null, OutputFilePath))
                {
                    MessageBox.Show(VO3.Properties.Resources.INTERPOLATETORASTER_SUCCESSFUL, this.Title, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                    Map.AddImportedLayer(OutputFilePath, Map.ArcMap.SpatialReference);
                }
                else
                {
                    MessageBox.Show(VO3.Properties.Resources.INTERPOLATETORASTER_E_ERROR, this.Title, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                }
            }
            catch (Exception er)
            {
                Logger.Log.Debug(er);
            }
        }

        private RelayCommand _outputFolder = null;

        public ICommand OutputFolderCommand
        {
            get
            {
                if (_outputFolder == null)
                {
                    // The command is created once, on first access; its parameter is ignored.
                    _outputFolder = new RelayCommand(new Action<object>(param => this.OutputFolderExecute()));
                }
                return _outputFolder;
            }
        }

        private void OutputFolderExecute()
        {
            try
            {
                OutputFilePath = FileDialogs.SaveFileDialog(String.Empty, "");
                // This notification is needed because OutputFilePath's setter does not notify the
                // binding.
                OnPropertyChanged("OutputFilePath");
            }
            catch (Exception er)
            {
                Logger.Log.Debug(er);
            }
        }
        #endregion

        #region Methods
        private void GetLayerAttributes()
        {
            try
            {
                // The list is cleared first, so a null layer or a layer that is not a feature
                // layer leaves it empty.
                _layerAttributes.Clear();

                if(SelectedLayer != null)
                {
                    IFeatureLayer layer;
                    if((layer = SelectedLayer.ArcLayer as IFeatureLayer) != null)
                    {
                        // Every field of the feature class is added in field order.
                        for(int i = 0; i < layer.FeatureClass.Fields.FieldCount; i++)
                        {
                            _layerAttributes.Add(layer.FeatureClass.Fields.get_Field(i).Name);
                        }
                    }
                }            
            }
            catch (Exception er)
            {
                Logger.Log.Debug(er);
            }
        }
        public void OnPropertyChanged(string name)
        {
            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot make it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
 }
}
