/*
 * Hosts a map-bound selection window that keeps the map it was opened with and exposes the chosen
 * glyph as a bindable property. Closing the window marks it closed and sets the active GIS tool
 * back to None. The clear button wipes the glyph selection in both the scenario and the map, then
 * redraws. Every handler logs exceptions at debug level instead of letting them propagate.
 */
using ESRI.ArcGIS.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects;


namespace VO3.GIS.SWMM
{
    public partial class FeatuerSelectionForm : Window, INotifyPropertyChanged
    {
        #region Properties
        public event PropertyChangedEventHandler PropertyChanged;
        GenericMap _genericMap = null;
        public GenericMap Map { get { return _genericMap; } }
        private Glyph _selectedFeature = null;
        /// <summary>
        /// Raising the change with the exact property name lets bindings on this window refresh
        /// whenever the selection is set or cleared.
        /// </summary>
        public Glyph SelectedFeature { get { return _selectedFeature; } set { _selectedFeature = value; OnPropertyChanged("SelectedFeature"); } }
        #endregion

        /// <summary>
        /// Set to true only once the window starts closing, so code holding this form can check
        /// whether it is still open.
        /// </summary>
        public bool IsClosed { get; set; }

        public FeatuerSelectionForm(GenericMap map)
        {
            try
            {
                VALRENO.Common.BindingErrorTraceListener.SetTrace();
                // The map is stored before InitializeComponent so bindings created from the XAML
                // can already read Map.
                _genericMap = map;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        #region Events
        private void CreateDelineationNode_Closing(object sender, CancelEventArgs e)
        {
            try
            {                
                this.IsClosed = true;                
                // Switches the active GIS tool of the active scenario back to None as this window
                // goes away.
                VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.GISViewModel.SetCurrentTool(GISViewModel.ToolType.None, null);
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        private void bnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {                
                SelectedFeature = null;
                // Selection is cleared both in the scenario's glyph list and in the map's feature
                // selection, and Refresh then redraws so no highlight remains.
                Map.Scenario.ClearSelectedGlyphs();
                Map.ClearFeatureSelection();
                Map.Refresh(false);
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }
        #endregion

        #region Functions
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
