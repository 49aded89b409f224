/*
 * Gives a WPF TreeView a bindable attached SelectedItem that stays in sync in both directions.
 * Setting the property finds the matching item container through a recursive search and selects
 * it. A selection made in the tree is written back into the property. While DisableSelectionChange
 * is set, a new selection is undone and the previous item is selected again.
 */
namespace VALRENO.Common.AttachedProperty
{
    #region

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    #endregion

    public class TreeViewSelectedItemProperty
    {
        /// <summary>
        /// The default is a unique object. The change callback is the only place the tree handler
        /// gets attached, so a tree reports selections only after this property has been set to a
        /// different value at least once.
        /// </summary>
        public static DependencyProperty SelectedItemProperty =
           DependencyProperty.RegisterAttached(
               "SelectedItem",
               typeof(object),
               typeof(TreeViewSelectedItemProperty),
               new PropertyMetadata(new object(), OnSelectedItemChanged));

        /// <summary>
        /// This flag is static, so it applies to every tree that uses this property.
        /// </summary>
        public static bool DisableSelectionChange { get; set; }

        public static object GetSelectedItem(TreeView treeView)
        {
            return treeView.GetValue(SelectedItemProperty);
        }

        public static void SetSelectedItem(TreeView treeView, object value)
        {
            treeView.SetValue(SelectedItemProperty, value);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var tree = d as TreeView;
            if (tree == null) return;
            // The handler is removed before it is re-added, so repeated changes never stack
            // subscriptions. Keeping it detached while setting IsSelected stops the sync from
            // re-entering.
            tree.SelectedItemChanged -= TreeViewItemChanged;
            TreeViewItem itemForSelection = SelectTreeViewItemForBinding(args.NewValue, tree);
            if (itemForSelection != null)
                itemForSelection.IsSelected = true;
            tree.SelectedItemChanged += TreeViewItemChanged;
        }

        private static void TreeViewItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DisableSelectionChange)
            {
                ((TreeView) sender).SetValue(SelectedItemProperty, e.OldValue);
                var tree = sender as TreeView;
                if (tree == null) return;
                tree.SelectedItemChanged -= TreeViewItemChanged;
                TreeViewItem itemForSelection = SelectTreeViewItemForBinding(e.OldValue, tree);
                if (itemForSelection != null)
                    itemForSelection.IsSelected = true;
                tree.SelectedItemChanged += TreeViewItemChanged;
            }
            else
            {
                ((TreeView) sender).SetValue(SelectedItemProperty, e.NewValue);
            }
        }

        /// <summary>
        /// This is a depth-first search that compares items by reference. It creates containers as
        /// it goes so it can descend into child items, and it returns null when the item is not
        /// found or when anything throws.
        /// </summary>
        private static TreeViewItem SelectTreeViewItemForBinding(object dataItem, ItemsControl ic)
        {
            try
            {
                if (ic == null || dataItem == null)
                    return null;
                IItemContainerGenerator generator = ic.ItemContainerGenerator;
                using (
                    generator.StartAt(generator.GeneratorPositionFromIndex(-1), GeneratorDirection.Forward))
                {
                    foreach (object cont in ic.Items)
                    {
                        bool isNewlyRealized;
                        DependencyObject dependencyObject = generator.GenerateNext(out isNewlyRealized);
                        if (isNewlyRealized)
                        {
                            generator.PrepareItemContainer(dependencyObject);
                        }
                        if (cont == dataItem)
                        {
                            return dependencyObject as TreeViewItem;
                        }
                        else
                        {
                            TreeViewItem item = SelectTreeViewItemForBinding(dataItem, dependencyObject as ItemsControl);
                            if (item != null)
                                return item;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
