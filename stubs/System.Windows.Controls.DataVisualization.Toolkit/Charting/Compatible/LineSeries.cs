// Stands in for the WPF Toolkit's LineSeries (namespace
// System.Windows.Controls.DataVisualization.Charting.Compatible): the items' points joined by a
// polyline styled with PolylineStyle.
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;

namespace System.Windows.Controls.DataVisualization.Charting.Compatible
{
    public class LineSeries : DataPointSeries
    {
        /// <summary>
        /// Every line is SteelBlue unless PolylineStyle overrides it; series take no differing
        /// colours from a chart palette as they do in the toolkit.
        /// </summary>
        private readonly Polyline _polyline = new Polyline { Stroke = Brushes.SteelBlue, StrokeThickness = 2 };

        public static readonly DependencyProperty PolylineStyleProperty = DependencyProperty.Register(
            "PolylineStyle", typeof(Style), typeof(LineSeries), new PropertyMetadata(null, PolylineStyleChanged));

        public LineSeries()
        {
            Children.Add(_polyline);
        }

        public Style PolylineStyle
        {
            get { return (Style)GetValue(PolylineStyleProperty); }
            set { SetValue(PolylineStyleProperty, value); }
        }

        private static void PolylineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LineSeries)d)._polyline.Style = (Style)e.NewValue;
        }

        protected override DataPoint CreateDataPoint()
        {
            return new LineDataPoint();
        }

        internal override void OnDataPointsArranged()
        {
            var points = new PointCollection();
            foreach (var point in ActiveDataPoints.Where(p => p.Visibility == Visibility.Visible)
                                                  .OrderBy(p => p.ActualIndependentValue.ToDouble()))
            {
                points.Add(new Point(GetLeft(point) + point.Width / 2, GetTop(point) + point.Height / 2));
            }
            _polyline.Points = points;
        }
    }
}
