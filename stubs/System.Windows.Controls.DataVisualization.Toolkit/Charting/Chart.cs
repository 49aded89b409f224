// Stands in for the WPF Toolkit's Chart (namespace System.Windows.Controls.DataVisualization.Charting):
// a panel that lays its series over one plot area and draws the shared axes with their end values.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public interface ISeries
    {
    }

    public interface ISeriesHost
    {
        ObservableCollection<ISeries> Series { get; }
    }

    /// <summary>
    /// Derives from Grid and draws its own axes, whereas the toolkit's Chart is a templated Control
    /// with Title, Legend and an Axes collection; here the only axes are the two fixed LinearAxis
    /// properties, shared by every series that sets none.
    /// </summary>
    public class Chart : Grid, ISeriesHost
    {
        private const double AxisMargin = 40;

        public Chart()
        {
            Series.CollectionChanged += Series_CollectionChanged;
            IndependentAxis = new LinearAxis();
            DependentAxis = new LinearAxis();
            IndependentAxis.Values = () => Series.OfType<DataPointSeries>().Where(s => s.ActualIndependentAxis == IndependentAxis).SelectMany(s => s.IndependentValues);
            DependentAxis.Values = () => Series.OfType<DataPointSeries>().Where(s => s.ActualDependentAxis == DependentAxis).SelectMany(s => s.DependentValues);
            Background = Brushes.White;
            ClipToBounds = true;
        }

        private readonly ObservableCollection<ISeries> _series = new ObservableCollection<ISeries>();

        public ObservableCollection<ISeries> Series
        {
            get { return _series; }
        }

        /// <summary>The x axis of the series that name none of their own.</summary>
        public LinearAxis IndependentAxis { get; private set; }

        /// <summary>The y axis of the series that name none of their own.</summary>
        public LinearAxis DependentAxis { get; private set; }

        private void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var element in Children.OfType<DataPointSeries>().Where(s => !Series.Contains(s)).ToList())
            {
                Children.Remove(element);
                element.SeriesHost = null;
            }
            foreach (var series in Series.OfType<DataPointSeries>().Where(s => !Children.Contains(s)))
            {
                series.SeriesHost = this;
                series.Margin = new Thickness(AxisMargin, 10, 10, AxisMargin);
                Children.Add(series);
            }
            Refresh();
        }

        /// <summary>Lays out every series again, e.g. after the data of one changed the axes.</summary>
        internal void Refresh()
        {
            foreach (UIElement child in Children)
                child.InvalidateArrange();
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var pen = new Pen(Brushes.Black, 1);
            double left = AxisMargin, bottom = ActualHeight - AxisMargin, right = ActualWidth - 10, top = 10;
            if (right <= left || bottom <= top)
                return;
            dc.DrawLine(pen, new Point(left, top), new Point(left, bottom));
            dc.DrawLine(pen, new Point(left, bottom), new Point(right, bottom));

            Range<double> x = IndependentAxis.ActualRange.ToDoubleRange();
            Range<double> y = DependentAxis.ActualRange.ToDoubleRange();
            // Only each axis's minimum and maximum get a label, with no ticks or grid lines,
            // unlike the toolkit's axes, which place labels at intervals along their length.
            DrawLabel(dc, x.Minimum, new Point(left, bottom + 2));
            DrawLabel(dc, x.Maximum, new Point(right - 30, bottom + 2));
            DrawLabel(dc, y.Minimum, new Point(2, bottom - 14));
            DrawLabel(dc, y.Maximum, new Point(2, top));
        }

        private void DrawLabel(DrawingContext dc, double value, Point at)
        {
            var text = new FormattedText(value.ToString("G4", CultureInfo.CurrentCulture), CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, new Typeface("Segoe UI"), 11, Brushes.Black);
            dc.DrawText(text, at);
        }
    }
}
