/*
 * Window whose buttons each forward to one step of the view model's cross-section interpolation:
 * setting the first and second cross sections, setting points, interpolating points, interpolating
 * between cross sections, and undo. Each handler wraps its single call in try/catch and only logs
 * the exception at debug level. As a result, a failed step shows the user no message and leaves
 * the window open. The view model is created and set as DataContext before InitializeComponent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ThirdParty.Logger;

namespace VO3.GIS.SWMM
{
    /// <summary>
    /// Interaction logic for InterpolateBetweenCrossSections.xaml
    /// </summary>
    public partial class InterpolateBetweenCrossSections : System.Windows.Window
    {
        #region Fields (1) 

        /// <summary>
        /// One view model instance serves every handler, so whatever state it keeps between clicks
        /// lasts for the lifetime of the window.
        /// </summary>
        InterpolateBetweenCrossSectionsViewModel _viewModel;

        #endregion Fields 

        #region Constructors (1) 

        public InterpolateBetweenCrossSections()
        {
            this.DataContext = _viewModel = new InterpolateBetweenCrossSectionsViewModel();
            InitializeComponent();
        }

        #endregion Constructors 

        #region Methods (6) 

        // Private Methods (6) 
        private void bnSetCrossSection1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _viewModel.SetCrossSection1();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        private void bnSetCrossSection2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _viewModel.SetCrossSection2();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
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
                Logger.Log.Debug(ex);
            }
        }
        private void bnInterpolatePoints_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This calls InterpolateCrossSectionPoints, which is a different view model method
                // from the one used by the Interpolate Cross Sections button below.
                _viewModel.InterpolateCrossSectionPoints();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        private void bnInterpolateCrossSections_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _viewModel.InterpolateBetweenCrossSections();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        private void bnUndo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Undo goes through the same catch-and-log path, so a failing undo is just as
                // silent as the other steps.
                _viewModel.Undo();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #endregion Methods 
    }
}
