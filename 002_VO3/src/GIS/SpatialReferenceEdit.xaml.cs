/*
 * Lets the user set, edit or clear a GIS component's coordinate system. A preset comes from a .prj
 * file and becomes a ProjectedCS or GeographicCS, depending on which ArcObjects interface the
 * loaded reference implements. Edit opens ProjectedCSEdit or GeographicCSEdit according to the
 * current type. Clear replaces it with an UnknownCS. The Edit button is disabled whenever the
 * coordinate system is an UnknownCS.
 */
using System.Windows;
using Microsoft.Win32;

namespace VO3.GIS
{
    /// <summary>
    /// SpatialReferenceEdit.xaml 的交互逻辑
    /// </summary>
    public partial class SpatialReferenceEdit : Window
    {
        #region Private fields

        private VO3.BusinessObjects.GIS.GISComponent Component { get; set; }

        #endregion Private fields

        #region Constructors

        public SpatialReferenceEdit(VO3.BusinessObjects.GIS.GISComponent component)
        {
            Component = component;

            // The window binds directly to the component, so changes to CoordinateSystem come from
            // the component itself.
            DataContext = component;
            InitializeComponent();

            // An unknown coordinate system has no editor dialog, so Edit starts disabled.
            if (Component.CoordinateSystem is BusinessObjects.GIS.Geometry.CoordinateSystem.UnknownCS)
                _btnEdit.IsEnabled = false;
        }

        #endregion Constructors

        #region Event handlers

        private void _btnPreset_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDlg = new OpenFileDialog();
            fileDlg.Filter = "Coordinate Systems|*.prj";
            // Presets are looked for in GIS\Coordinate Systems under the application's startup
            // folder.
            fileDlg.InitialDirectory = System.Windows.Forms.Application.StartupPath + @"\GIS\Coordinate Systems";

            if (fileDlg.ShowDialog() == true)
            {
                var csInfo = global::GIS.BusinessObjects.GISFunctions.SpatialReferenceFactory.CreateESRISpatialReferenceInfoFromPRJFile(fileDlg.FileName);
                // A reference that is neither projected nor geographic leaves CoordinateSystem
                // unchanged.
                if (csInfo is ESRI.ArcGIS.Geometry.IProjectedCoordinateSystem)
                    Component.CoordinateSystem = new BusinessObjects.GIS.Geometry.CoordinateSystem.ProjectedCS(csInfo);
                else if (csInfo is ESRI.ArcGIS.Geometry.IGeographicCoordinateSystem)
                    Component.CoordinateSystem = new BusinessObjects.GIS.Geometry.CoordinateSystem.GeographicCS(csInfo);

                _btnEdit.IsEnabled = true;
            }
        }

        private void _btnEdit_Click(object sender, RoutedEventArgs e)
        {
            Window dlg = null;

            // The editor is chosen by the runtime type; with no match, no dialog is shown.
            if (Component.CoordinateSystem is BusinessObjects.GIS.Geometry.CoordinateSystem.ProjectedCS)
                dlg = new ProjectedCSEdit(Component);
            else if (Component.CoordinateSystem is BusinessObjects.GIS.Geometry.CoordinateSystem.GeographicCS)
                dlg = new GeographicCSEdit(Component);

            if (dlg != null)
            {
                dlg.Owner = this;
                // ProjectedCSEdit writes back only when its OK is pressed.
                dlg.ShowDialog();
            }
        }

        private void _btnClear_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Clear spatial reference information?", "Warning", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Replaced by an UnknownCS, and Edit is disabled to match the constructor's rule.
                Component.CoordinateSystem = new BusinessObjects.GIS.Geometry.CoordinateSystem.UnknownCS();
                _btnEdit.IsEnabled = false;
            }
        }

        #endregion Event handlers
    }
}
