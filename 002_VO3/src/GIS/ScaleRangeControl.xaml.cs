/*
 * Shows the scale range page for a map control through a view model built from that control. The
 * view model is both the data context and the object returned by ViewModel. The two buttons call
 * its setCurrentAsMinimum and setCurrentAsMaximum methods.
 */
using ESRI.ArcGIS.Carto;
using GIS.BusinessObjects;
using System.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects.GIS;

namespace VO3.GIS
{
    /// <summary>
    /// Interaction logic for ScaleRangeControl.xaml
    /// </summary>
    public partial class ScaleRangeControl : UserControl
    {
        private ScaleRangeControlViewModel _viewmodel;

        public ScaleRangeControl(ESRI.ArcGIS.Controls.IMapControl3 mapControl)
        {
            _viewmodel = new ScaleRangeControlViewModel(mapControl);
            // Set before the XAML loads, so the bindings resolve against the view model from the
            // start.
            this.DataContext = _viewmodel;
            InitializeComponent();
        }

        public ScaleRangeControlViewModel ViewModel
        {
            get
            {
                return _viewmodel;
            }
        }

        private void bSetMin_Click(object sender, RoutedEventArgs e)
        {
            _viewmodel.setCurrentAsMinimum();
        }

        private void bSetMax_Click(object sender, RoutedEventArgs e)
        {
            _viewmodel.setCurrentAsMaximum();
        }
    }
}
