namespace ThirdParty.Controls
{
    #region Using Directives

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    #endregion

    /// <summary>
    /// ListBox for dragging items between lists: its items are MyListBoxItems, which keep a
    /// multiple selection when a selected item is pressed, and it finds the item under a point.
    /// </summary>
    public class EnhancedListBox : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MyListBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MyListBoxItem;
        }

        /// <summary>
        /// The data item whose container lies under the point (relative to this list), or null.
        /// </summary>
        public object GetDataFromListBox(Point point)
        {
            DependencyObject element = InputHitTest(point) as DependencyObject;
            while (element != null && element != this)
            {
                object data = ItemContainerGenerator.ItemFromContainer(element);
                if (data != DependencyProperty.UnsetValue)
                {
                    return data;
                }
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }
    }
}
