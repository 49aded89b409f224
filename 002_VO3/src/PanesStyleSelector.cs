/*
 * Returns one of four styles for a pane, chosen by its view-model type; the styles are assigned as
 * properties, typically from XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace VO3
{
    public class PanesStyleSelector : StyleSelector
    {
        public Style ScenarioMainStyle { get; set; }
        public Style TextOutputPanelStyle { get; set; }
        public Style AnchorableStyle { get; set; }
        public Style PropertyGridStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is ScenarioMainViewModel ||
                item is TreeviewViewModel ||
                item is GISViewModel)
            {
                return ScenarioMainStyle;
            }
            else if (item is Windows.TextOutputPanelViewModel ||
                    item is Windows.SWMM.ModelValidationViewModel ||
                    item is Windows.SWMM.ElevationProfileViewModel)
            {
                return TextOutputPanelStyle;
            }
            else if (item is ProjectManagerViewModel ||
                     item is ErrorListViewModel ||
                     item is HydrographResultsViewModel ||
                     item is ToolboxViewModel ||
                     item is ScenarioSummaryViewModel ||
                     item is ObservedViewModel)
            {
                return AnchorableStyle;
            }
            else if (item is ContentControlViewModel)
            {
                // For a ContentControlViewModel, the property grid gets its own style and the GIS
                // attribute table shares the text-output style. Any other control type falls
                // through to the base selector.
                if ((item as ContentControlViewModel).ControlType == ContentControlViewModel.ContentControlType.PropertyGrid)
                {
                    return PropertyGridStyle;
                }
                else if ((item as ContentControlViewModel).ControlType == ContentControlViewModel.ContentControlType.GISAttributeTable)
                {
                    return TextOutputPanelStyle;
                }
            }

            // Unmatched items get whatever the WPF base StyleSelector returns, which is no style.
            return base.SelectStyle(item, container);
        }
    }
}
