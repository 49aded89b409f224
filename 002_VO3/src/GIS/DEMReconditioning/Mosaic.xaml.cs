/*
 * Dialog that picks raster layers from the active scenario's map and merges them through a
 * MosaicToNewRaster parameter object. That object is static, so the same instance is shared by
 * every opening of the dialog. The constructor clears the previous selection, resets the output
 * path to the project directory and calls BeginEdit before filling the available list. The add and
 * remove buttons move layers between the available list and the parameters' selection. OK calls
 * EndEdit only after a successful mosaic, and OnClosing calls CancelEdit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects.GIS.Layer;
using VALRENO.Common;
using VO3.BusinessObjects.GIS.Parameter;
using VO3.Properties;
using ESRI.ArcGIS.Carto;
using ThirdParty.Logger;

namespace VO3.GIS.DEMReconditioning
{
    /// <summary>
    /// Interaction logic for Mosaic.xaml
    /// </summary>
    public partial class Mosaic : Window
    {
        /// <summary>
        /// Holds only imported layers whose ArcLayer is a raster layer, and feeds the layer picker.
        /// </summary>
        private ObservableCollection<ImportedLayer> _availableLayers = new ObservableCollection<ImportedLayer>();
        /// <summary>
        /// Being static, this instance and any values not reset in the constructor carry over
        /// between dialog instances.
        /// </summary>
        public static MosaicToNewRaster MosaicParameters { get; set; }
        public ObservableCollection<ImportedLayer> AvailableLayers { get { return _availableLayers; } }
        public ImportedLayer SelectedLayer { get; set; }
        public ImportedLayer RemoveLayer { get; set; }

        #region Constructor
        public Mosaic()
        {
            if (MosaicParameters == null)
            {
                MosaicParameters = new MosaicToNewRaster();
            }
            // The clear and the output path reset happen before BeginEdit, so they fall outside
            // the edit.
            MosaicParameters.SelectedLayers.Clear();
            MosaicParameters.OutputFilePath = VO3MainViewModel.Singleton.CurrentProject.DirectoryPath;
            MosaicParameters.BeginEdit();

            // The list is filled before InitializeComponent, so bindings find it populated.
            PopulateAvailableLayers();

            InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // While the content is disabled the close is refused. Cancel is set after the base
            // call, so the refusal stands, and CancelEdit is skipped.
            if (!((UIElement)this.Content).IsEnabled)
            {
                base.OnClosing(e);
                e.Cancel = true;
                return;
            }

            // Every close with enabled content reaches this line, including the one that follows a
            // successful OK and EndEdit.
            MosaicParameters.CancelEdit();
        }
        #endregion

        #region Bindings
        private void bnAddLayer_Click(object sender, RoutedEventArgs e)
        {
            // Moves the combo's choice into the mosaic list; with nothing chosen, nothing is added.
            if (this.SelectedLayer == null)
            {
                return;
            }
            MosaicParameters.SelectedLayers.Add(this.SelectedLayer);
            // The layer leaves the available list so it cannot be added twice.
            this.AvailableLayers.Remove(this.SelectedLayer);
        }
        private void bnRemoveLayer_Click(object sender, RoutedEventArgs e)
        {
            // Reverses bnAddLayer_Click, returning the chosen layer to the available list.
            this.AvailableLayers.Add(this.RemoveLayer);
            MosaicParameters.SelectedLayers.Remove(this.RemoveLayer);
        }
        private void bnOutputFilePath_Click(object sender, RoutedEventArgs e)
        {
            // The folder the dialog returns is written straight into OutputFilePath.
            MosaicParameters.OutputFilePath = ThirdParty.Controls.FileDialogs.OpenFolderDialog(MosaicParameters.OutputFilePath);
        }
        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string error;
                // Error holds the parameters' validation text; any non-blank message blocks the
                // mosaic and is shown as is.
                if (!string.IsNullOrWhiteSpace(error = MosaicParameters.Error))
                {
                    MessageBox.Show(error, VO3.Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    if (!MosaicParameters.CreateMosaic())
                    {
                        MessageBox.Show(VO3.Properties.Resources.MOSAIC_E_MOSAIC, VO3.Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else
                    {
                        // EndEdit runs only after CreateMosaic reports success, and setting
                        // DialogResult then closes the window.
                        MosaicParameters.EndEdit();
                        DialogResult = true;
                    }
                }
            }
            catch (Exception ert)
            {
                Logger.Log.Debug(ert);
            }
        }
        #endregion

        #region Methods

        private void PopulateAvailableLayers()
        {
            try
            {
                // Only ImportedLayer entries are considered, and of those only ones backed by a
                // raster layer are kept.
                foreach (ImportedLayer layer in VO3.BusinessObjects.Scenario.ActiveScenario.GISMap.Layers.OfType<ImportedLayer>())
                {
                    if (layer.ArcLayer is IRasterLayer)
                    {
                        _availableLayers.Add(layer);
                    }
                }
            }
            catch (Exception er)
            {
                Logger.Log.Debug(er);
            }
        }
        #endregion
    }
}
