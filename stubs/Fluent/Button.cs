// Stands in for Fluent Ribbon's Button, SplitButton and MenuItem: WPF buttons that show their
// Header; a split button runs its command when clicked and opens its menu items from its arrow.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Fluent
{
    public class Button : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(Button), new PropertyMetadata(null, HeaderChanged));

        public Button()
        {
            Margin = new Thickness(2);
            Padding = new Thickness(4, 2, 4, 2);
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        private static void HeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Button)d).OnHeaderChanged(e.NewValue);
        }

        protected virtual void OnHeaderChanged(object header)
        {
            Content = header;
        }
    }

    [ContentProperty("Items")]
    public class SplitButton : Button
    {
        private readonly ContentPresenter _header = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center };
        private readonly ContextMenu _menu = new ContextMenu();

        public SplitButton()
        {
            var arrow = new System.Windows.Controls.Button { Content = "\u25BE", Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0) };
            arrow.Click += (s, e) =>
            {
                _menu.PlacementTarget = this;
                _menu.Placement = PlacementMode.Bottom;
                _menu.IsOpen = true;
                e.Handled = true;
            };
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_header);
            panel.Children.Add(arrow);
            Content = panel;
            // The menu is not in the visual tree: it takes the button's DataContext for its bindings.
            _menu.SetBinding(DataContextProperty, new System.Windows.Data.Binding("DataContext") { Source = this });
        }

        /// <summary>The menu items shown under the arrow.</summary>
        public ItemCollection Items
        {
            get { return _menu.Items; }
        }

        protected override void OnHeaderChanged(object header)
        {
            _header.Content = header;
        }
    }

    public class MenuItem : System.Windows.Controls.MenuItem
    {
    }
}
