// Stands in for the WPF Toolkit's ColumnSeries (namespace
// System.Windows.Controls.DataVisualization.Charting): one column per item, from the x axis up to
// the item's value.
using System.Linq;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public class ColumnSeries : DataPointSeries
    {
        protected override DataPoint CreateDataPoint()
        {
            return new ColumnDataPoint();
        }

        protected override void UpdateDataPoint(DataPoint dataPoint)
        {
            double x = ActualIndependentAxis.GetPlotAreaCoordinate(dataPoint.ActualIndependentValue).Value;
            double y = ActualDependentAxis.GetPlotAreaCoordinate(dataPoint.ActualDependentValue).Value;
            if (!x.CanGraph() || !y.CanGraph())
            {
                dataPoint.Visibility = Visibility.Collapsed;
                return;
            }
            dataPoint.Visibility = Visibility.Visible;
            // Each column is 80% of the series width split evenly among its points; columns of
            // different series overlap, unlike the toolkit's side-by-side columns.
            double width = Math.Max(RenderSize.Width / Math.Max(ActiveDataPoints.Count(), 1) * 0.8, 1);
            dataPoint.Width = width;
            dataPoint.Height = Math.Max(y, 0);
            SetLeft(dataPoint, x - width / 2);
            SetTop(dataPoint, ActualHeightOf() - Math.Max(y, 0));
        }
    }
}
