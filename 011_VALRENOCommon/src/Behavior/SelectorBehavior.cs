/*
 * Keeps the selected row or item of a DataGrid or ListView visible. Setting AutoScrollIntoView to
 * true subscribes to SelectionChanged, and each qualifying selection change queues a scroll on the
 * dispatcher instead of scrolling at once. Other Selector types can carry the property, but
 * nothing scrolls for them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace VALRENO.Common.Behavior
{
    public class SelectorBehavior
    {
        /// <summary>
        /// When a Selector's SelectionChanged event fires, if SelectedItem is not null, scroll SelectedItem into view (DataGrid or ListView)
        /// </summary>
        public static readonly DependencyProperty AutoScrollIntoViewProperty =
            DependencyProperty.RegisterAttached("AutoScrollIntoView", typeof(bool), typeof(SelectorBehavior),
            new UIPropertyMetadata(false, new PropertyChangedCallback(OnAutoScrollIntoViewWhenSelectionChanged)));

        public static bool GetAutoScrollIntoView(Selector selector)
        {
            return (bool)selector.GetValue(AutoScrollIntoViewProperty);
        }

        public static void SetAutoScrollIntoView(Selector selector, bool value)
        {
            selector.SetValue(AutoScrollIntoViewProperty, value);
        }

        private static void OnAutoScrollIntoViewWhenSelectionChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = depObj as Selector;
            if (selector == null) return;
            // Dependency property callbacks run only when the value actually changes, so setting
            // true twice does not add the handler twice.
            if (!(e.NewValue is bool)) return;
            if ((bool)e.NewValue)
            {
                selector.SelectionChanged += OnDataGridSelectionChanged;
            }
            else
            {
                selector.SelectionChanged -= OnDataGridSelectionChanged;
            }
        }

        /// <summary>
        /// This method fits the SelectionChanged delegate because SelectionChangedEventArgs derives
        /// from RoutedEventArgs.
        /// </summary>
        private static void OnDataGridSelectionChanged(object sender, RoutedEventArgs e)
        {
            // Only react to the Selected event raised by the control whose Selected item(s) changed.
            if (e.OriginalSource != sender) return;

            // Only react to the event if the source is a selector
            Selector selector = e.OriginalSource as Selector;
            if (selector != null && selector.SelectedItem != null)
            {
                // Queuing at Loaded priority lets pending layout finish first, so ScrollIntoView
                // works against item containers that exist. ScrollItemIntoView reads the selection
                // again at that point, since it may have changed in the meantime.
                selector.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new DispatcherOperationCallback(ScrollItemIntoView), selector);
            }
        }

        private static object ScrollItemIntoView(object sender)
        {
            DataGrid grid = sender as DataGrid;
            if (grid != null && grid.SelectedItem != null)
            {
                grid.ScrollIntoView(grid.SelectedItem);
            }
            var list = sender as ListView;
            if (list != null && list.SelectedItem != null)
            {
                list.ScrollIntoView(list.SelectedItem);
            }
            // The null return exists only to satisfy the DispatcherOperationCallback signature.
            return null;
        }
    }
}
