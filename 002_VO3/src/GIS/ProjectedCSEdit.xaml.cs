/*
 * Edits a copy of a component's projected coordinate system and applies it only when OK is
 * pressed. The business object is cloned, and its ArcObjects spatial reference is cloned
 * separately through IClone. Edits made here and in the nested geographic dialog therefore stay on
 * the copy. On OK, the copy replaces the component's coordinate system and is also pushed to the
 * underlying ArcObjects layer or map.
 */
using System.Windows;

namespace VO3.GIS
{
    /// <summary>
    /// ProjectedCSEdit.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectedCSEdit : Window
    {
        #region Member fields

        VO3.BusinessObjects.GIS.GISComponent _component;
        BusinessObjects.GIS.Geometry.CoordinateSystem.ProjectedCS _clone;

        #endregion Member fields

        #region Constructors

        public ProjectedCSEdit(BusinessObjects.GIS.GISComponent component)
        {
            _component = component;
            _clone = component.CoordinateSystem.Clone() as BusinessObjects.GIS.Geometry.CoordinateSystem.ProjectedCS;
            // Gives the copy its own ArcObjects spatial reference, so the component's original
            // stays unchanged until OK.
            _clone.ArcObject = (component.CoordinateSystem.ArcObject as ESRI.ArcGIS.esriSystem.IClone).Clone();

            // Set before InitializeComponent so the XAML bindings start with the copy.
            DataContext = _clone;

            InitializeComponent();
        }

        #endregion

        #region Event handleers

        private void _btnModify_Click(object sender, RoutedEventArgs e)
        {
            // The geographic dialog works on the same copy, so its changes are kept or discarded
            // together with this dialog.
            GeographicCSEdit geographicEdit = new GeographicCSEdit(_clone);
            geographicEdit.Owner = this;
            geographicEdit.ShowDialog();
        }

        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            _component.CoordinateSystem = _clone;

            // Only layers and maps have their ArcObjects spatial reference changed; any other
            // component type gets just the new CoordinateSystem value.
            if (_component is BusinessObjects.GIS.GenericLayer)
            {
                global::GIS.BusinessObjects.GISFunctions.ChangeSpatialReference((_component as BusinessObjects.GIS.GenericLayer).ArcLayer, 
                    _clone.ArcObject as ESRI.ArcGIS.Geometry.ISpatialReference);
            }
            else if (_component is BusinessObjects.GIS.GenericMap)
            {
                global::GIS.BusinessObjects.GISFunctions.ChangeSpatialReference((_component as BusinessObjects.GIS.GenericMap).ArcMap, 
                    (_clone.ArcObject as ESRI.ArcGIS.Geometry.ISpatialReference));
            }

            DialogResult = true;
        }

        #endregion Event handleers
    }
}
