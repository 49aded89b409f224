/*
 * Lets the user give a component a coordinate system by loading a .prj file, open an editor dialog
 * that matches its projected or geographic kind, or reset it to unknown. The component is both the
 * edited object and the data context, so bindings see each replaced CoordinateSystem. The Edit
 * button is disabled at start when the system is unknown and again after a clear.
 */
using System.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects.GIS.Geometry.CoordinateSystem;
using VO3.BusinessObjects.GIS;
using GIS.BusinessObjects;
using ESRI.ArcGIS.Geometry;
using Microsoft.Win32;
using VO3.BusinessObjects.GIS.Geometry;

namespace VO3.GIS
{
    /// <summary>
    /// Interaction logic for SpatialReferenceControl.xaml
    /// </summary>
    public partial class SpatialReferenceControl : UserControl
    {
        GISComponent Component { get; set; }

        public SpatialReferenceControl(GISComponent component)
        {
            Component = component;
            // DataContext is set before InitializeComponent so bindings created during load
            // already resolve against the component.
            this.DataContext = component;

            InitializeComponent();

            if (Component.CoordinateSystem is UnknownCS)
            {
                _btnEdit.IsEnabled = false;
            }
        }

        private void _btnPreset_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Coordinate Systems|*.prj";
            dlg.InitialDirectory = System.Windows.Forms.Application.StartupPath + @"\GIS\Coordinate Systems";
            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                // The factory's result is tested against the two ESRI interfaces; a file that
                // matches neither leaves CoordinateSystem unchanged.
                ISpatialReferenceInfo info = GISFunctions.SpatialReferenceFactory.CreateESRISpatialReferenceInfoFromPRJFile(dlg.FileName);
                if (info is IProjectedCoordinateSystem)
                {
                    Component.CoordinateSystem = new ProjectedCS(info);
                }
                else if (info is IGeographicCoordinateSystem)
                {
                    Component.CoordinateSystem = new GeographicCS(info);
                }
                _btnEdit.IsEnabled = true;
            }


        }

        private void _btnEdit_Click(object sender, RoutedEventArgs e)
        {
            Window win = null;
            if (Component.CoordinateSystem is ProjectedCS)
            {
                win = new ProjectedCSEdit(Component);
            }
            else if (Component.CoordinateSystem is GeographicCS)
            {
                win = new GeographicCSEdit(Component);
            }

            if (win != null)
            {
                // Owner is null if no Window is found up the logical tree, and the dialog then
                // opens without an owner.
                win.Owner = getParentWindow(this);
                win.ShowDialog();
            }
        }

        /// <summary>
        /// Walks up Parent links until a Window is found; returns null at the first object that is
        /// not a FrameworkElement, including a null parent at the top of a detached tree.
        /// </summary>
        private Window getParentWindow(DependencyObject obj)
        {
            if (obj is Window)
            {
                return obj as Window;
            }

            FrameworkElement element = obj as FrameworkElement;
            if (element == null)
                return null;
            return getParentWindow(element.Parent);
        }

        private void _btnClear_Click(object sender, RoutedEventArgs e)
        {
            if(MessageBox.Show("Clear spatial reference information?", "Warning", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                Component.CoordinateSystem = new UnknownCS();
                _btnEdit.IsEnabled = false;
            }
        }
    }
}
