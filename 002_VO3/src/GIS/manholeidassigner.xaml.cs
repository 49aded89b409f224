/*
 * Dialog that collects the two layers and the label field for manhole id assignment through its
 * view model, then runs the assignment on request.
 */
using VALRENO.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using GIS.BusinessObjects;
using System;
using System.Windows;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.GIS.Layer;

namespace VO3.GIS
{
    public partial class ManholeIdAssigner : Window
    {
        ManholeIdAssignerViewModel _viewModel;

        /// <summary>
        ///     Default Constructor of the window.
        /// </summary>
        public ManholeIdAssigner()
        {
            this.DataContext = _viewModel = new ManholeIdAssignerViewModel();

            InitializeComponent();
        }

        private void bnCalculate_Click(object sender, RoutedEventArgs e)
        {
            // Both layers must be chosen and must differ, and a label field must be named;
            // otherwise nothing is calculated and an error message is shown.
            if (_viewModel.PointLayer != null 
                && _viewModel.SurveyLayer != null 
                && _viewModel.PointLayer != _viewModel.SurveyLayer 
                && !String.IsNullOrWhiteSpace(_viewModel.LabelField))
            {
                _viewModel.CalculateFields();
                // CalculateFields logs and skips failing features instead of throwing, so this
                // message appears even if some features were not updated.
                MessageBox.Show(Application.Current.MainWindow, Properties.Resources.VO3_DONE, Title, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
            }
            else
            {
                MessageBox.Show(Properties.Resources.VO3_E_FIELDS, Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            }
        }

        private void bnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
