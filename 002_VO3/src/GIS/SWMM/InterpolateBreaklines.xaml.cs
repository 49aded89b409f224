/*
 * Window code-behind that starts, stops and undoes breakline interpolation driven by lines the
 * user draws on the map. Start checks the view model's two layers and point field, then arms the
 * shared geometry capture so each completed line is handed to the view model. Every button first
 * calls CleanUpVariables on that capture object before acting.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using VO3.BusinessObjects.GIS.Layer;
using VO3.Properties;

namespace VO3.GIS.SWMM
{
    /// <summary>
    /// Interaction logic for InterpolateBreaklines.xaml
    /// </summary>
    public partial class InterpolateBreaklines : Window
    {
        GeometryCaptureEvents _geometryCaptureEvents = null;
        InterpolateBreaklinesViewModel _viewModel;

        public InterpolateBreaklines(GeometryCaptureEvents geometryCaptureEvents)
        {
            // The view model is set as DataContext before InitializeComponent, so the XAML
            // bindings find it when they are created.
            this.DataContext = _viewModel = new InterpolateBreaklinesViewModel();
            _geometryCaptureEvents = geometryCaptureEvents;

            InitializeComponent();
        }

        private void bnStart_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.PointLayer == null || _viewModel.PointLayer.ArcLayer == null)
            {
                MessageBox.Show(VO3.Properties.Resources.INTERPOLATECROSSSECTION_E_LAYER+ " (Point Layer)", VO3.Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }
            else if (_viewModel.LineLayer == null || _viewModel.LineLayer.ArcLayer == null)
            {
                MessageBox.Show(VO3.Properties.Resources.INTERPOLATECROSSSECTION_E_LAYER + " (Line Layer)", VO3.Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }
            else if (string.IsNullOrEmpty(_viewModel.PointField))
            {
                MessageBox.Show(VO3.Properties.Resources.INTERPOLATECROSSSECTION_E_FIELD, VO3.Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }

            _geometryCaptureEvents.CleanUpVariables();
            // Captures on the point layer, and the callback runs once for each drawn line.
            _geometryCaptureEvents.CaptureConnector((polyline, from, to) =>
            {
                // Interpolates only when both ends of the drawn line came back non-null; otherwise
                // the line is ignored.
                if (from != null && to != null)
                {
                    _viewModel.InterpolateBreakLine(polyline as IPolyline);
                }
            },
            _viewModel.PointLayer.ArcLayer as ESRI.ArcGIS.Carto.FeatureLayerClass,
            false,false);
        }

        private void bnUndo_Click(object sender, RoutedEventArgs e)
        {
            _geometryCaptureEvents.CleanUpVariables();
            _viewModel.Undo();
        }

        private void bnStop_Click(object sender, RoutedEventArgs e)
        {
            _geometryCaptureEvents.CleanUpVariables();            
        }

        private void bnDelete_Click(object sender, RoutedEventArgs e)
        {
            _geometryCaptureEvents.CleanUpVariables();
            _viewModel.DeleteSelectedLineFeatures();
            // Redraws only the selection phase of the map, so the removed features no longer show
            // as selected.
            _viewModel.Scenario.GISMap.PartialRefresh(ESRI.ArcGIS.Carto.esriViewDrawPhase.esriViewGeoSelection);
        }
    }
}
