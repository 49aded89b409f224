// Stands in for the Extended WPF Toolkit's ColorPicker: a drop-down (ComboBox) of the named WPF
// colours, each shown as a swatch; SelectedColor follows the choice and raises SelectedColorChanged.
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// The toolkit's ColorPicker is a templated control with its own drop-down of standard and
    /// available colours. This stub is a plain ComboBox of the named WPF colours instead, and any
    /// SelectedColor that is not among them is added to the items when it is set.
    /// </summary>
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedColorPropertyChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        public ColorPicker()
        {
            foreach (var property in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
                Items.Add((Color)property.GetValue(null, null));
            var swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(Shape.WidthProperty, 24.0);
            swatch.SetValue(Shape.HeightProperty, 12.0);
            swatch.SetValue(Shape.StrokeProperty, Brushes.Gray);
            swatch.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding { Converter = new ColorToBrushConverter() });
            ItemTemplate = new DataTemplate(typeof(Color)) { VisualTree = swatch };
            SelectColor(SelectedColor);
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        private void SelectColor(Color color)
        {
            if (!Items.Cast<Color>().Contains(color))
                Items.Add(color);
            SelectedItem = color;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is Color)
                SelectedColor = (Color)SelectedItem;
        }

        private static void SelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            picker.SelectColor((Color)e.NewValue);
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, SelectedColorChangedEvent));
        }

        private class ColorToBrushConverter : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value is Color ? new SolidColorBrush((Color)value) : null;
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value is SolidColorBrush ? (object)((SolidColorBrush)value).Color : null;
            }
        }
    }
}
