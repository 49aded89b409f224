/*
 * Window that forwards the cross-section tool's buttons to its view model: taking the
 * cross-section selection, taking the target points, running the interpolation and undoing it.
 * Each handler logs any exception at debug level instead of letting it propagate.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace VO3.GIS.SWMM
{
    /// <summary>
    /// Interaction logic for InterpolateFromCrossSection.xaml
    /// </summary>
    public partial class InterpolateCrossSection : Window
    {
        InterpolateCrossSectionViewModel _viewModel = null;
        public InterpolateCrossSection()
        {            
            // The view model becomes the DataContext before InitializeComponent, so XAML bindings
            // resolve against it as the window loads.
            this.DataContext = _viewModel = new InterpolateCrossSectionViewModel();
            InitializeComponent();
        }

        private void bnSetCrossSection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _viewModel.SetCrossSection();
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        private void bnSetPoints_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _viewModel.SetPoints();
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        private void bnInterpolate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Missing layer, field or selections are reported by the view model's own message
                // boxes, so only unexpected exceptions reach this catch.
                _viewModel.InterpolateCrossSectionPoints();
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        private void bnUndo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _viewModel.Undo();
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }
    }
}
