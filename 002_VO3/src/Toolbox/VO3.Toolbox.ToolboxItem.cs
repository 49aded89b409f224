/*
 * Makes toolbox entries draggable. Pressing the mouse records a start point. Moving with the left
 * button held then serializes the entry's content to XAML and starts a copy drag that carries it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Markup;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;

namespace VO3.Toolbox
{
    public class ToolboxItem : ContentControl
    {
        static ToolboxItem()
        {
            // The default style key points at this type so that its own theme style applies
            // instead of ContentControl's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolboxItem), new FrameworkPropertyMetadata(typeof(ToolboxItem)));
        }

        private Point? dragStartPoint = null;

        protected override void OnPreviewMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            dragStartPoint = new Point?(e.GetPosition(this));
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                dragStartPoint = null;
            }

            // The start point is only tested for null, so any movement with the button down begins
            // the drag.
            if (dragStartPoint != null)
            {
                string xaml = XamlWriter.Save(Content);
                DragObject dragObject = new DragObject();
                dragObject.Xaml = xaml;

                var itemsControl = VisualTreeHelper.GetParent(this) as WrapPanel;
                if (itemsControl != null)
                {
                    // The parent panel's item size is scaled, so 50 by 50 becomes 65 by 65. When
                    // the parent is not a WrapPanel, DesiredSize stays null.
                    double multyfier = 1.3;
                    dragObject.DesiredSize = new Size(itemsControl.ItemWidth * multyfier, itemsControl.ItemHeight * multyfier);
                }

                DragDrop.DoDragDrop(this, dragObject, DragDropEffects.Copy);
                e.Handled = true;
            }
        }
    }

    public class DragObject
    {
        public string Xaml { get; set; }
        public Size? DesiredSize { get; set; }
    }
}
