// Stands in for Fluent Ribbon's RibbonTabItem and RibbonGroupBox: a ribbon tab lays its group boxes
// side by side (a tab of a contextual group is shown while its group is), and a group box (a GroupBox
// with its header) lays its controls side by side.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Fluent
{
    [ContentProperty("Groups")]
    public class RibbonTabItem : TabItem
    {
        private readonly ItemsControl _groups = RibbonLayout.CreateRow();

        public RibbonTabItem()
        {
            Content = _groups;
        }

        public ItemCollection Groups
        {
            get { return _groups.Items; }
        }

        public static readonly DependencyProperty GroupProperty = DependencyProperty.Register(
            "Group", typeof(RibbonContextualTabGroup), typeof(RibbonTabItem), new PropertyMetadata(null, GroupChanged));

        /// <summary>The contextual group of the tab: the tab takes the group's visibility.</summary>
        public RibbonContextualTabGroup Group
        {
            get { return (RibbonContextualTabGroup)GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }

        private static void GroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tab = (RibbonTabItem)d;
            if (e.NewValue == null)
                BindingOperations.ClearBinding(tab, VisibilityProperty);
            else
                tab.SetBinding(VisibilityProperty, new Binding("Visibility") { Source = e.NewValue });
        }
    }

    [ContentProperty("Items")]
    public class RibbonGroupBox : GroupBox
    {
        private readonly ItemsControl _items = RibbonLayout.CreateRow();

        public RibbonGroupBox()
        {
            Content = _items;
            Margin = new Thickness(2);
        }

        public ItemCollection Items
        {
            get { return _items.Items; }
        }
    }

    internal static class RibbonLayout
    {
        /// <summary>An ItemsControl that lays its items out in one horizontal row.</summary>
        internal static ItemsControl CreateRow()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            return new ItemsControl { ItemsPanel = new ItemsPanelTemplate(panel) };
        }
    }
}
