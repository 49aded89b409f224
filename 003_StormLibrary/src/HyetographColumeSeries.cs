/*
 * Lays out hyetograph columns on a non-category axis so each column runs from its own time to the
 * next point's time, and the bars touch like a step graph. UpdateDataPoint asks GetCategoryRange2
 * for that span, which finds the neighbour through the sorted active points (getSortedDataPoints,
 * GetNextDataPoint). The last column has no neighbour and takes its width from getDataPointLength
 * instead. When points or their x values change, the axis Maximum is set from the DataContext's
 * MaxTime and points are re-laid out, because each column's width depends on its neighbour.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using VO3.BusinessObjects.Data;
using StormLibrary.BusinessObjects;

namespace StormLibrary
{
    public class HyetographColumeSeries : ColumnSeries 
    {
        /// <summary>
        /// Sorts ActiveDataPoints by x value afresh on each call, so the neighbour lookups always
        /// see the current order.
        /// </summary>
        IEnumerable<DataPoint> getSortedDataPoints()
        {
            return this.ActiveDataPoints.OrderBy(point => point.ActualIndependentValue);
        }

        DataPoint GetNextDataPoint(DataPoint dataPoint)
        {
            var sortedDataPoints = getSortedDataPoints();
            // Uses the IndexOf extension in MyEnumerableFunctions, which matches by reference or
            // Equals; -1 means the point is not active.
            int index = sortedDataPoints.IndexOf(dataPoint);
            if (index == -1)
            {
                return null;
            }
            // The last point in x order has no successor, so null is returned and the caller falls
            // back to a default width.
            if (index == sortedDataPoints.Count() - 1)
            {
                return null;
            }
            return sortedDataPoints.ElementAt(index + 1);
        }

        /// <summary>
        /// Returns the smallest pixel gap between adjacent plotted x coordinates, with a floor of
        /// 5. For example, coordinates 0, 40 and 100 give gaps 40 and 60, so 40. A category axis
        /// always gets 5.
        /// </summary>
        double getDataPointLength()
        {
            //动态计算相连柱宽
            //保障沿X轴距离最近的柱子最小宽度为5px
            if (!(this.ActualIndependentAxis is ICategoryAxis))
            {
                List<UnitValue> values = this.ActiveDataPoints.Select(dataPoint => this.ActualIndependentAxis.GetPlotAreaCoordinate(dataPoint.ActualIndependentValue)).Where(value => value.Value.CanGraph()).OrderBy(value => value.Value).ToList();
                // Zip with Skip(1) pairs each coordinate with the next one, so each range spans
                // one adjacent gap.
                double? maxWidth = values.Zip(values.Skip(1), (left, right) => new Range<double>(left.Value, right.Value)).Select(range => range.Maximum - range.Minimum).MinOrNullable();

                // Also covers the case where no gap is produced, such as a single plotted point.
                if (!maxWidth.HasValue || maxWidth < 5)
                {
                    maxWidth = 5;
                }
                return maxWidth.Value;
            }
            return 5;
        }

        /// <summary>
        /// Example: times 0, 10 and 20 on a 0–30 axis at 10 px per unit map to 0, 100 and 200. The
        /// first column spans 0–100, the second 100–200, and the last spans 200–300 using the
        /// smallest gap.
        /// </summary>
        protected Range<UnitValue> GetCategoryRange2(DataPoint dataPoint)
        {
            DataPoint nextDataPoint = this.GetNextDataPoint(dataPoint);
            UnitValue coordinateStart;
            UnitValue coordinateEnd;
            if (nextDataPoint != null)
            {
                coordinateStart = this.ActualIndependentAxis.GetPlotAreaCoordinate(dataPoint.ActualIndependentValue);
                coordinateEnd = this.ActualIndependentAxis.GetPlotAreaCoordinate(nextDataPoint.ActualIndependentValue);
                if (coordinateStart.Value.CanGraph() && coordinateEnd.Value.CanGraph())
                {
                    return new Range<UnitValue>(new UnitValue(coordinateStart.Value, coordinateStart.Unit), new UnitValue(coordinateEnd.Value, coordinateEnd.Unit));
                }
            }
            var sortedDataPoints = getSortedDataPoints();
            if (sortedDataPoints.IndexOf(dataPoint) == sortedDataPoints.Count() - 1)
            {
                coordinateStart = this.ActualIndependentAxis.GetPlotAreaCoordinate(dataPoint.ActualIndependentValue);
                coordinateEnd = new UnitValue(coordinateStart.Value + getDataPointLength(), coordinateStart.Unit);
                return new Range<UnitValue>(new UnitValue(coordinateStart.Value, coordinateStart.Unit), new UnitValue(coordinateEnd.Value, coordinateEnd.Unit));
            }
            // An empty range makes UpdateDataPoint keep the base class layout for this point.
            return new Range<UnitValue>();
        }

        /// <summary>
        /// Base runs first so ActiveDataPoints is current before the axis maximum is set and the
        /// points are re-laid out.
        /// </summary>
        protected override void OnDataPointsChanged(IList<DataPoint> newDataPoints, IList<DataPoint> oldDataPoints)
        {
            base.OnDataPointsChanged(newDataPoints, oldDataPoints);
            HyetographLinearAxis designStormAxis = this.ActualIndependentAxis as HyetographLinearAxis;
            DesignStormManualInput designStormManualInput = this.DataContext as DesignStormManualInput;
            if (designStormManualInput != null && designStormAxis != null)
            {
                designStormAxis.Maximum = designStormManualInput.MaxTime;
            }
            StormOtthymo stormOtthymo = this.DataContext as StormOtthymo;
            if (stormOtthymo != null && designStormAxis != null)
            {
                designStormAxis.Maximum = stormOtthymo.MaxTime;
            }
            // Only a DesignStormManualInput DataContext triggers a re-layout of every point here.
            if (this.DataContext is DesignStormManualInput)
            {
                foreach (DataPoint p in this.ActiveDataPoints)
                {
                    this.UpdateDataPoint(p);
                }
            }
        }

        /// <summary>
        /// A moved x value changes the spans of its neighbours, so every active point is re-laid
        /// out, not just this one.
        /// </summary>
        protected override void OnDataPointActualIndependentValueChanged(DataPoint dataPoint, object oldValue, object newValue)
        {
            HyetographLinearAxis designStormAxis = this.ActualIndependentAxis as HyetographLinearAxis;
            DesignStorm designStorm = this.DataContext as DesignStorm;
            if (designStorm != null && designStormAxis != null)
            {
                designStormAxis.Maximum = designStorm.MaxTime;
            }
            StormOtthymo stormOtthymo = this.DataContext as StormOtthymo;
            if (stormOtthymo != null && designStormAxis != null)
            {
                designStormAxis.Maximum = stormOtthymo.MaxTime;
            }
            foreach (DataPoint p in this.ActiveDataPoints)
            {
                this.UpdateDataPoint(p);
            }
        }

        /// <summary>
        /// Calls the base first, then overrides its Left and Width with the neighbour-based span.
        /// </summary>
        protected override void UpdateDataPoint(DataPoint dataPoint)
        {
            base.UpdateDataPoint(dataPoint);
            var axis = this.ActualIndependentAxis;//公共Axis

            var range = GetCategoryRange2(dataPoint);//计算dataPoint所在区域宽度值

            if (!range.HasData)
                return;
            double left = range.Minimum.Value;
            double allWidth = range.Maximum.Value - left;

            // Splits the span among all ColumnSeries that share this axis. For example, a 100 px
            // span with 2 series gives 50 px, and every series places its columns at the same
            // left.
            int seriesCount = this.SeriesHost.Series.OfType<ColumnSeries>().Where(series => series.ActualIndependentAxis == this.ActualIndependentAxis).Count();
            double seriesWidth = allWidth / seriesCount;
            double firstPoint = Math.Round(left);
            double width = Math.Round(seriesWidth);
            Canvas.SetLeft(dataPoint, firstPoint);
            dataPoint.Width = width;
        }



    }
}
