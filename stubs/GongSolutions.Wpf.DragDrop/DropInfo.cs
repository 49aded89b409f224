// Stands in for GongSolutions.Wpf.DragDrop's IDropInfo/DropInfo: what is dragged and where over the
// target ItemsControl it is, worked out from the WPF drag event.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropInfo
    {
        /// <summary>The dragged item, or a List of the dragged items when several are dragged.</summary>
        object Data { get; }

        /// <summary>The item under the mouse, or null.</summary>
        object TargetItem { get; }

        /// <summary>The items of the target control.</summary>
        IEnumerable TargetCollection { get; }

        /// <summary>Index in TargetCollection at which the data would be inserted.</summary>
        int InsertIndex { get; }

        DragDropEffects Effects { get; set; }

        /// <summary>Type of the adorner shown over the target (see DropTargetAdorners).</summary>
        Type DropTargetAdorner { get; set; }
    }

    public class DropInfo : IDropInfo
    {
        public DropInfo(object sender, DragEventArgs e)
        {
            Data = e.Data.GetDataPresent(DragDrop.DataFormat) ? e.Data.GetData(DragDrop.DataFormat) : e.Data;
            Effects = DragDropEffects.None;

            var itemsControl = sender as ItemsControl;
            if (itemsControl == null)
            {
                return;
            }
            TargetCollection = itemsControl.ItemsSource ?? itemsControl.Items;
            InsertIndex = itemsControl.Items.Count;

            ItemsControl owner;
            TargetContainer = DragDrop.ItemContainerUnder(itemsControl, e.OriginalSource as DependencyObject, out owner) as FrameworkElement;
            if (TargetContainer != null)
            {
                TargetItem = owner.ItemContainerGenerator.ItemFromContainer(TargetContainer);
                InsertIndex = owner.ItemContainerGenerator.IndexFromContainer(TargetContainer);
                // The lower half of an item inserts after it.
                if (e.GetPosition(TargetContainer).Y > TargetContainer.ActualHeight / 2)
                {
                    InsertIndex++;
                }
            }
        }

        public object Data { get; private set; }

        public object TargetItem { get; private set; }

        public IEnumerable TargetCollection { get; private set; }

        public int InsertIndex { get; private set; }

        public DragDropEffects Effects { get; set; }

        public Type DropTargetAdorner { get; set; }

        /// <summary>The item container under the mouse, or null.</summary>
        internal FrameworkElement TargetContainer { get; private set; }
    }
}
