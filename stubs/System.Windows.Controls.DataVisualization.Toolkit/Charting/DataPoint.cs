// Stands in for the WPF Toolkit's chart data points (namespace
// System.Windows.Controls.DataVisualization.Charting): one plotted item, drawn as a box filled with
// its Background.
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public class DataPoint : Control
    {
        public DataPoint()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            Template = new ControlTemplate(GetType()) { VisualTree = border };
        }

        /// <summary>The x value of the item.</summary>
        public object ActualIndependentValue { get; internal set; }

        /// <summary>The y value of the item.</summary>
        public object ActualDependentValue { get; internal set; }
    }

    public class LineDataPoint : DataPoint
    {
        public LineDataPoint()
        {
            Width = 6;
            Height = 6;
            Background = Brushes.SteelBlue;
        }
    }

    public class ColumnDataPoint : DataPoint
    {
        public ColumnDataPoint()
        {
            Background = Brushes.SteelBlue;
            BorderBrush = Brushes.Black;
            BorderThickness = new Thickness(0.5);
        }
    }
}
