/*
 * Chooses where AvalonDock places a newly shown anchorable pane, based on the view-model type held
 * as its content. Project manager and property-grid panes go to the first right-side anchor group,
 * and toolbox panes to the first left-side group. Error list, results, scenario summary and
 * observed panes go into the pane named "CenterPane". Returning true tells AvalonDock the pane has
 * been placed; false leaves placement to AvalonDock's default. Panes headed for a floating window,
 * and all documents, are left to that default.
 */
using AvalonDock.Layout;
using VALRENO;
using System;
using System.Linq;
using System.Windows;
using ThirdParty.Logger;

namespace VO3
{
    /// <summary>
    /// Layout initializer
    /// </summary>
    public class LayoutInitializer : ILayoutUpdateStrategy
    {
        #region ILayoutUpdateStrategy Members

        public bool BeforeInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableToShow, ILayoutContainer destinationContainer)
        {
            bool status = false;

            try
            {
                // If it's not an existing docked innterpane, do some initialization...
                if (destinationContainer != null &&
                    destinationContainer.FindParent<LayoutFloatingWindow>() != null)
                    return false;

                // The anchorable's content is the pane view model, and the type checks below
                // dispatch on it.
                object content = ((LayoutContent)anchorableToShow).Content;

                if (content is ProjectManagerViewModel)
                {
                    anchorableToShow.AutoHideWidth = 200;

                    LayoutAnchorGroup anchorGroup = layout.RightSide.Children.FirstOrDefault();
                    if (anchorGroup != null)
                    {
                        anchorGroup.Children.Add(anchorableToShow);

                        status = true;
                    }
                }

                // This is a separate if, not an else-if, so content handled by the
                // ProjectManagerViewModel branch is also tested against the chain below.
                if (content is ContentControlViewModel &&
                    (content as ContentControlViewModel).ControlType == ContentControlViewModel.ContentControlType.PropertyGrid)
                {
                    anchorableToShow.AutoHideWidth = 200;

                    LayoutAnchorGroup anchorGroup = layout.RightSide.Children.FirstOrDefault();
                    if (anchorGroup != null)
                    {
                        anchorGroup.Children.Add(anchorableToShow);
                        status = true;
                    }

                    // The auto-hide toggle is applied even when no right-side anchor group exists
                    // and the pane was not added.
                    anchorableToShow.ToggleAutoHide(new GridLength(200));
                }
                else if (content is ErrorListViewModel ||
                         content is HydrographResultsViewModel ||
                         content is ScenarioSummaryViewModel ||
                         content is ObservedViewModel)
                {
                    anchorableToShow.AutoHideHeight = 200;

                    // The center pane is found by name among all layout descendants. If no pane is
                    // named "CenterPane", status stays false and the default placement is used.
                    LayoutAnchorablePane centerPane = layout.Descendents().OfType<LayoutAnchorablePane>().Where(d => d.Name == "CenterPane").FirstOrDefault();

                    if (centerPane != null)
                    {
                        centerPane.Children.Add(anchorableToShow);

                        status = true;
                    }
                }
                else if (content is ToolboxViewModel)
                {
                    anchorableToShow.AutoHideWidth = 200;

                    LayoutAnchorGroup anchorGroup = layout.LeftSide.Children.FirstOrDefault();
                    if (anchorGroup != null)
                    {
                        anchorGroup.Children.Add(anchorableToShow);

                        status = true;
                    }

                    // The toolbox's toggle uses 110 instead of the 200 used for the property grid.
                    anchorableToShow.ToggleAutoHide(new GridLength(110));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. If one is thrown after a pane was added, status is
                // already true and the pane stays where it was put.
                Logger.Log.Debug(ex);
            }

            return status;
        }

        public void AfterInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableShown)
        {
        }

        public bool BeforeInsertDocument(LayoutRoot layout, LayoutDocument anchorableToShow, ILayoutContainer destinationContainer)
        {
            // Returning false lets AvalonDock insert every document itself.
            return false;
        }

        public void AfterInsertDocument(LayoutRoot layout, LayoutDocument anchorableShown)
        {
        }

        #endregion
    }
}
