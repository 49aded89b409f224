/*
 * Gives a TreeView a bindable SelectedItem, which the control itself exposes read-only. The tree's
 * SelectedItemChanged event copies each new selection into the property. In the other direction,
 * assigning a TreeViewItem to the property marks that item selected, while any other value, such
 * as a plain data object, only updates the property.
 */
namespace VALRENO.Common.Behavior {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;

    public class TreeviewSelectedItemBehavior : Behavior<TreeView> {

        #region Properties

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(TreeviewSelectedItemBehavior),
            new UIPropertyMetadata(null, OnSelectedItemChanged));

        public object SelectedItem {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        #endregion

        #region Methods

        static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var item = e.NewValue as TreeViewItem;
            if (item != null) {
                item.SetValue(TreeViewItem.IsSelectedProperty, true);
            }
        }

        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            if (AssociatedObject != null) {
                AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
            }
        }

        void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            // When the selected item is a TreeViewItem, the property callback sets IsSelected to
            // true on an item already selected, so no further change event follows.
            SelectedItem = e.NewValue;
        }

        #endregion

    }
}
