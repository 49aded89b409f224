/*
 * Lets the user pick one attribute field of a feature layer and turns that pick into the layer's
 * label expression. The constructor resolves the wrapper layer from the scenario's map and fills
 * the field list. It then binds the control to itself before loading its XAML. Choosing a field
 * writes the bracketed expression directly onto the layer object and raises a change notice for
 * the binding.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using VALRENO.Common;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using System.Linq;

namespace VO3.GIS
{
    /// <summary>
    /// Interaction logic for LabelFeaturesControl.xaml
    /// </summary>
    public partial class LabelFeaturesControl : UserControl, INotifyPropertyChanged
    {
        #region Fields

        private Scenario _scenario;
        private ObservableCollection<string> _layerAttributes = new ObservableCollection<string>();
        private string _selectedAttribute;

        /// <summary>
        /// Field names kept out of the pick list. The match is exact and case-sensitive, so
        /// "OBJECTID" is dropped but "ObjectId" would be listed.
        /// </summary>
        private static string[] EXCLUSIVE_FIELDS = { "GEOMETRY", "GEOMETRY_Length", "GEOMETRY_Area", "OBJECTID", "GUID", "GlyphTypeName" };
        #endregion

        #region Constructor

        /// <summary>
        /// LabelFeaturesControl constructor.
        /// </summary>
        /// <param name="scenario">Scenario whose map holds the layer.</param>
        /// <param name="layer">IFeatureLayer whose features are labelled.</param>
        public LabelFeaturesControl(Scenario scenario, IFeatureLayer layer)
        {
            try
            {
                this._scenario = scenario;
                this.GenericLayer = scenario.GISMap.GetLayer(layer);
                // Runs before the data context is set, so the first binding pass already sees the
                // field names.
                PopulateAttributes();

                // Binds the XAML to the control's own LayerAttributes and SelectedAttribute
                // properties.
                this.DataContext = this;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties
        public GenericLayer GenericLayer { get; set; }
        public ObservableCollection<String> LayerAttributes
        {
            get
            {
                return _layerAttributes;
            }
        }

        public String SelectedAttribute
        {
            get
            {
                return _selectedAttribute;
            }
            set
            {
                _selectedAttribute = value;
                // Wraps the field name in square brackets, so NAME becomes [NAME]. The layer gets
                // the new expression as soon as the selection changes.
                GenericLayer.LabelExpression = "[" + this._selectedAttribute + "]";
                OnPropertyChanged("SelectedAttribute");
            }
        }
        #endregion
        #region Private Methods
        public void PopulateAttributes()
        {
            // Leaves the list empty when no layer was resolved or the resolved layer is not a
            // feature layer, such as a raster layer.
            if (this.GenericLayer == null ||
               this.GenericLayer.ArcLayer == null ||
               !(this.GenericLayer.ArcLayer is IFeatureLayer))
                return;

            for (int i = 0; i < (this.GenericLayer.ArcLayer as IFeatureLayer).FeatureClass.Fields.FieldCount; i++)
            {
                string FieldName = (this.GenericLayer.ArcLayer as IFeatureLayer).FeatureClass.Fields.get_Field(i).Name;

                // Every field not in EXCLUSIVE_FIELDS is appended, in the feature class's own
                // field order.
                if (!EXCLUSIVE_FIELDS.Contains(FieldName))
                {
                    _layerAttributes.Add(FieldName);
                }
            }
        }
        /// <summary>
        /// Signals the UI that a property has been changed.
        /// </summary>
        /// <param name="name">The name of the property that changed.</param>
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
