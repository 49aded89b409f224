// Stands in for Fluent Ribbon's RibbonTabItem and RibbonGroupBox: a ribbon tab lays its group boxes
// side by side, and a group box (a GroupBox with its header) lays its controls side by side.
using System.Windows;
using System.Windows.Controls;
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
