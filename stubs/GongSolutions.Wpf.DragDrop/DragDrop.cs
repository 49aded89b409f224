// Stands in for GongSolutions.Wpf.DragDrop's DragDrop attached properties: IsDragSource lets the
// items of an ItemsControl be dragged, IsDropTarget accepts drops and hands them to the
// IDropTarget set as DropHandler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        internal const string DataFormat = "GongSolutions.Wpf.DragDrop";

        private static Point _dragStart;
        private static object _dragData;
        private static Adorner _adorner;

        #region attached properties

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, IsDragSourceChanged));

        public static bool GetIsDragSource(UIElement target)
        {
            return (bool)target.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(UIElement target, bool value)
        {
            target.SetValue(IsDragSourceProperty, value);
        }

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, IsDropTargetChanged));

        public static bool GetIsDropTarget(UIElement target)
        {
            return (bool)target.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(UIElement target, bool value)
        {
            target.SetValue(IsDropTargetProperty, value);
        }

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static IDropTarget GetDropHandler(UIElement target)
        {
            return (IDropTarget)target.GetValue(DropHandlerProperty);
        }

        public static void SetDropHandler(UIElement target, IDropTarget value)
        {
            target.SetValue(DropHandlerProperty, value);
        }

        #endregion

        #region drag source

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove -= DragSource_PreviewMouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                element.PreviewMouseMove += DragSource_PreviewMouseMove;
            }
        }

        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragData = null;
            var itemsControl = sender as ItemsControl;
            if (itemsControl == null)
                return;
            ItemsControl owner;
            var container = ItemContainerUnder(itemsControl, e.OriginalSource as DependencyObject, out owner);
            if (container == null)
                return;

            object item = owner.ItemContainerGenerator.ItemFromContainer(container);
            var selector = itemsControl as ListBox;
            if (selector != null && selector.SelectedItems.Count > 1 && selector.SelectedItems.Contains(item))
                _dragData = CreateTypedList(selector.SelectedItems.Cast<object>().ToList());
            else
                _dragData = item;
            _dragStart = e.GetPosition(itemsControl);
        }

        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragData == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            var element = (UIElement)sender;
            Vector moved = e.GetPosition(element) - _dragStart;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            object data = _dragData;
            _dragData = null;
            // The allowed effects are fixed here at Copy, Move and Link, whereas the library lets
            // an IDragSource set as DragHandler choose the effects of each drag.
            System.Windows.DragDrop.DoDragDrop(element, new DataObject(DataFormat, data), DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
        }

        /// <summary>
        /// The item container under the element and the ItemsControl that holds it: in a tree, the
        /// innermost TreeViewItem, held by its parent item.
        /// </summary>
        internal static DependencyObject ItemContainerUnder(ItemsControl itemsControl, DependencyObject element, out ItemsControl owner)
        {
            owner = itemsControl;
            var container = ItemsControl.ContainerFromElement(itemsControl, element);
            if (container is TreeViewItem)
            {
                while (!(element is TreeViewItem))
                    element = element is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
                container = element;
                owner = ItemsControl.ItemsControlFromItemContainer(container);
            }
            return container;
        }

        /// <summary>Several dragged items go as a List of their nearest common type.</summary>
        private static IList CreateTypedList(List<object> items)
        {
            Type type = items[0].GetType();
            while (!items.All(item => type.IsInstanceOfType(item)))
                type = type.BaseType;
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            foreach (var item in items)
                list.Add(item);
            return list;
        }

        #endregion

        #region drop target

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewDragEnter -= DropTarget_PreviewDragOver;
            element.PreviewDragOver -= DropTarget_PreviewDragOver;
            element.PreviewDragLeave -= DropTarget_PreviewDragLeave;
            element.PreviewDrop -= DropTarget_PreviewDrop;
            element.AllowDrop = (bool)e.NewValue;
            if ((bool)e.NewValue)
            {
                element.PreviewDragEnter += DropTarget_PreviewDragOver;
                element.PreviewDragOver += DropTarget_PreviewDragOver;
                element.PreviewDragLeave += DropTarget_PreviewDragLeave;
                element.PreviewDrop += DropTarget_PreviewDrop;
            }
        }

        private static void DropTarget_PreviewDragOver(object sender, DragEventArgs e)
        {
            var handler = GetDropHandler((UIElement)sender);
            var dropInfo = new DropInfo(sender, e);
            // With no DropHandler set, Effects stays None and the target refuses the drop in this
            // stub, unlike GongSolutions.Wpf.DragDrop, which falls back to its default drop
            // handler.
            if (handler != null)
                handler.DragOver(dropInfo);

            RemoveAdorner();
            // Only the Highlight adorner is drawn in this stub, so any other adorner type, such as
            // Insert, shows nothing, unlike the library, which draws an insertion line for Insert.
            if (dropInfo.Effects != DragDropEffects.None && dropInfo.DropTargetAdorner == DropTargetAdorners.Highlight && dropInfo.TargetContainer != null)
            {
                var layer = AdornerLayer.GetAdornerLayer(dropInfo.TargetContainer);
                if (layer != null)
                {
                    _adorner = new DropTargetHighlightAdorner(dropInfo.TargetContainer);
                    layer.Add(_adorner);
                }
            }
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void DropTarget_PreviewDragLeave(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            e.Handled = true;
        }

        private static void DropTarget_PreviewDrop(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            var handler = GetDropHandler((UIElement)sender);
            var dropInfo = new DropInfo(sender, e);
            if (handler != null)
            {
                handler.DragOver(dropInfo);
                if (dropInfo.Effects != DragDropEffects.None)
                    handler.Drop(dropInfo);
            }
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void RemoveAdorner()
        {
            if (_adorner != null)
            {
                var layer = AdornerLayer.GetAdornerLayer(_adorner.AdornedElement);
                if (layer != null)
                    layer.Remove(_adorner);
                _adorner = null;
            }
        }

        #endregion
    }
}
