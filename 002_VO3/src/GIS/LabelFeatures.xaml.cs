/*
 * Window that lists the field names of a feature layer and labels the layer by the field the user
 * picks. The GenericLayer is found in the scenario's map from the engine layer. Picking a field
 * writes that field name in square brackets as the layer's label expression.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using ESRI.ArcGIS.Carto;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS;

namespace VO3.GIS
{
    /// <summary>
    /// Interaction logic for LabelFeatures.xaml
    /// </summary>
    public partial class LabelFeatures : Window, INotifyPropertyChanged
    {
        #region Variables
        Scenario _scenario;
        ObservableCollection<string> _layerAttributes = new ObservableCollection<string>();
        string _selectedAttribute;
        #endregion

        #region Properties        
        public event PropertyChangedEventHandler PropertyChanged;
        public GenericLayer GenericLayer { get; set; }
        public ObservableCollection<string> LayerAttributes
        {
            get { return _layerAttributes; }
        }
        public string SelectedAttribute
        {
            get { return _selectedAttribute; }
            set
            {
                // No equality guard: re-picking a field rewrites the expression. Example: picking
                // NAME sets it to [NAME], and a null pick gives [].
                _selectedAttribute = value;
                GenericLayer.LabelExpression = "[" + _selectedAttribute + "]";
                OnPropertyChanged("SelectedAttribute");
            }
        }
        #endregion
        #region Constructors
        public LabelFeatures(Scenario scenario, IFeatureLayer layer)
        {
            // A failure is only logged; if it happens before InitializeComponent, the window's
            // content is never built.
            try
            {
                _scenario = scenario;
                GenericLayer = scenario.GISMap.GetLayer(layer);
                // Fields are listed before InitializeComponent so that the list is already filled
                // when the bindings first read it.
                PopulateAttributes();
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Adds every field name of the feature class in field order; nothing is cleared first, so
        /// a second call lists the names twice.
        /// </summary>
        public void PopulateAttributes()
        {
            for (int i = 0; i < (GenericLayer.ArcLayer as IFeatureLayer).FeatureClass.Fields.FieldCount; i++)
            {
                _layerAttributes.Add((GenericLayer.ArcLayer as IFeatureLayer).FeatureClass.Fields.Field[i].Name);
            }
        }
        public void OnPropertyChanged(string name)
        {
            // Copying the handler to a local keeps a subscriber removed between the null check and
            // the call from causing a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
