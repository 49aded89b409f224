/*
 * Code-behind for a template whose Grid is bound to an elevation profile view model, tying the
 * grid's lifetime and focus to that model's timer. When the grid is initialized, the timer is set
 * up. Gaining keyboard focus calls StartPauseTimer with false, and losing it calls StartPauseTimer
 * with true. A grid whose DataContext is not that view model is ignored, and exceptions are only
 * logged.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using ThirdParty.Controls;
using ThirdParty.Logger;

namespace VO3.Windows.SWMM.Templates
{
    public partial class ElevationProfileTemplate
    {
        #region Constructors

        public ElevationProfileTemplate()
        {
            InitializeComponent();
        }

        #endregion

        #region Events
        private void Grid_Initialized(object sender, EventArgs e)
        {
            try
            {
                ElevationProfileViewModel viewModel = (sender as Grid).DataContext as ElevationProfileViewModel;
                if (viewModel != null)
                {
                    viewModel.InitializeTimer();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private void Grid_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // The preview event tunnels, so it also fires on the grid when focus moves into
                // any of its children.
                ElevationProfileViewModel viewModel = (sender as Grid).DataContext as ElevationProfileViewModel;
                if (viewModel != null)
                {
                    viewModel.StartPauseTimer(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }


        private void Grid_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // LostKeyboardFocus bubbles, so it also fires when a child loses focus, even if
                // focus only moves to another child within the grid.
                ElevationProfileViewModel viewModel = (sender as Grid).DataContext as ElevationProfileViewModel;
                if (viewModel != null)
                {
                    viewModel.StartPauseTimer(true);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #endregion
    }
}
