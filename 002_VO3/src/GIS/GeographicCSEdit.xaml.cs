/*
 * Dialog that edits a copy of a geographic coordinate system. The copy comes from a GIS
 * component's system or from the geographic part of a projected system. Only the copy is bound, so
 * closing without OK leaves the source unchanged. OK defines the copy and applies it back to the
 * layer or to the projected system.
 */
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using System.Windows;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.GIS.Geometry;
using VO3.BusinessObjects.GIS.Geometry.CoordinateSystem;

namespace VO3.GIS
{
    /// <summary>
    /// Interaction logic for GeographicCSEdit.xaml
    /// </summary>
    public partial class GeographicCSEdit : Window
    {
        #region Variables

        readonly GISComponent _component;
        readonly ProjectedCS _projectedCoordinateSystem;
        /// <summary>
        /// The edited copy, and the dialog's DataContext.
        /// </summary>
        readonly GeographicCS _clone;
        #endregion
        #region Constructors
        public GeographicCSEdit(GISComponent component)
        {
            this._component = component;
            _clone = (GeographicCS)component.CoordinateSystem.Clone();
            // The copy gets its own engine object so that defining it cannot change the source's
            // object.
            _clone.ArcObject = CloneArcOject((GeographicCS)component.CoordinateSystem);
            DataContext = _clone;
            InitializeComponent();
        }
        public GeographicCSEdit(ProjectedCS projectedCoordinateSystem)
        {
            this._projectedCoordinateSystem = projectedCoordinateSystem;
            _clone = (GeographicCS)projectedCoordinateSystem.GeographicCoordinateSystem.Clone();
            _clone.ArcObject = CloneArcOject(projectedCoordinateSystem.GeographicCoordinateSystem);
            DataContext = _clone;
            InitializeComponent();
        }
        #endregion


        /// <summary>
        /// Clones the engine object only for a system whose FactoryCode is 0; any other system gets
        /// null.
        /// </summary>
        public IGeographicCoordinateSystem CloneArcOject(GeographicCS geographicCS)
        {
             if (geographicCS.FactoryCode != 0) return null;
            return (IGeographicCoordinateSystem) ((IClone) ((BaseSpatialReference) geographicCS).ArcObject).Clone();
        }
        #region Events
        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The datum, prime meridian and unit boxes change the copy's parts; its engine object
            // is built again from them before it is handed on.
            _clone.Define();
            // The component is updated only when it is a GenericLayer; otherwise the projected
            // system is updated if one was given, and DialogResult is true either way.
            if (_component is GenericLayer)
            {
                // The component gets a further clone so that it does not share an object with the
                // dialog's copy; the layer's spatial reference is then switched to the copy's
                // engine object.
                _component.CoordinateSystem = (BaseCoordinateSystem)_clone.Clone();
                ((GenericLayer)_component).ArcLayer.ChangeSpatialReference(_clone.ArcObject);
            }
            else if (_projectedCoordinateSystem != null) _projectedCoordinateSystem.GeographicCoordinateSystem = _clone;

            DialogResult = true;
        }
        #endregion
    }
}
