/*
 * An item list for the toolbox that wraps each item in a draggable ToolboxItem unless the item
 * already is one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using VO3.BusinessObjects;

namespace VO3.Toolbox
{
    public class Toolbox : ItemsControl
    {
        public Toolbox()
        {
        }

        /// <summary>
        /// ItemSize is a plain property with no change notification, and it defaults to 50 by 50.
        /// </summary>
        private Size itemSize = new Size(50, 50);
        public Size ItemSize
        {
            get { return itemSize; }
            set { itemSize = value; }
        }

        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new ToolboxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ToolboxItem;
        }
    }
}
