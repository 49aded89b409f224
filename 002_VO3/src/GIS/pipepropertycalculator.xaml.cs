/*
 * Dialog that gathers the point and line layers and the label and elevation fields for pipe
 * property calculation, then runs it through its view model.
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
    public partial class PipePropertyCalculator : Window
    {
        PipePropertyCalculatorViewModel _viewModel;

        /// <summary>
        ///     Default Constructor of the window.
        /// </summary>
        public PipePropertyCalculator()
        {
            this.DataContext = _viewModel = new PipePropertyCalculatorViewModel();

            InitializeComponent();
        }

        private void bnCalculate_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the manhole dialog, the two layers are not required to differ, and an
            // elevation field is required as well.
            if (_viewModel.PointLayer != null 
                && _viewModel.LineLayer != null 
                && !String.IsNullOrWhiteSpace(_viewModel.LabelField)
                && !String.IsNullOrWhiteSpace(_viewModel.ElevationField))
            {
                _viewModel.CalculateFields();
                // CalculateFields logs per-pipe errors and returns early when the label field is
                // missing on the point layer, so this message does not confirm that every pipe was
                // updated.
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
