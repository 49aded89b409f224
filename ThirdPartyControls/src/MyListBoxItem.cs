namespace ThirdParty.Controls
{
    #region Using Directives

    using System.Windows.Controls;
    using System.Windows.Input;

    #endregion

    /// <summary>
    /// Item of an EnhancedListBox. A plain press on an item that is already selected leaves the
    /// selection as it is, so all selected items can be dragged together; the item alone is
    /// selected when the button is released without a drag.
    /// </summary>
    public class MyListBoxItem : ListBoxItem
    {
        private bool _selectOnMouseUp;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _selectOnMouseUp = IsSelected && Keyboard.Modifiers == ModifierKeys.None;
            if (_selectOnMouseUp)
            {
                Focus();
                e.Handled = true;
            }
            else
            {
                base.OnMouseLeftButtonDown(e);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_selectOnMouseUp)
            {
                _selectOnMouseUp = false;
                base.OnMouseLeftButtonDown(e);
            }
            base.OnMouseLeftButtonUp(e);
        }
    }
}
