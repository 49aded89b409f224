/*
 * Window for assigning land use to selected catchments: Update first fills in any HydroGraph whose
 * Area is 0, then runs the view model's land-use pass. It reports either a failure or the returned
 * count.
 */
using System;
using System.Windows;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.Properties;

namespace VO3.GIS
{
    public partial class CalculateLandUse : Window
    {
        #region Variables
        private CalculateLandUseViewModel _viewModel = null;
        #endregion
        #region Constructors
        public CalculateLandUse()
        {
            // The view model is set as DataContext before InitializeComponent so the XAML bindings
            // resolve against it as soon as they are built.
            DataContext = _viewModel = new CalculateLandUseViewModel();
            InitializeComponent();
        }
        #endregion
        #region Events
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                // Catchments with an Area of 0 have their geometry data refreshed first, because
                // UpdateLandUse divides each land-use area by the catchment Area to get a
                // percentage.
                foreach (var item in _viewModel.SelectedGlyphs)
                    if (item is HydroGraph)
                        if ((item as HydroGraph).Area == 0) (item as HydroGraph).UpdateGeometryData();

                int result = _viewModel.UpdateLandUse();
                // -1 is the view model's failure value, also returned when there is no mapping to
                // work from; any other number is formatted into the success message.
                if (result == -1)
                    MessageBox.Show(VO3.Properties.Resources.CALCULATECN_E_ASSIGNVALUES, Title,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK);
                else
                    MessageBox.Show(String.Format(VO3.Properties.Resources.CALCULATECN_I_ASSIGNVALUES + Environment.NewLine + "from catchment to Water Quality Data", result),
                        Title,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK);
            }
        }
        #endregion

    }
}
