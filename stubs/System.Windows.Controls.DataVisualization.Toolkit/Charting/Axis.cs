// Stands in for the WPF Toolkit's chart axes (namespace
// System.Windows.Controls.DataVisualization.Charting): a linear axis maps a value onto the plot
// area between the minimum and maximum of the values plotted against it.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public interface IAxis
    {
        /// <summary>Distance in pixels from the start of the axis to the value.</summary>
        UnitValue GetPlotAreaCoordinate(object value);
    }

    public interface ICategoryAxis : IAxis
    {
    }

    public class LinearAxis : Control, IAxis
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double?), typeof(LinearAxis), new PropertyMetadata(null));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double?), typeof(LinearAxis), new PropertyMetadata(null));

        /// <summary>Fixed start of the axis; null takes the smallest value.</summary>
        public double? Minimum
        {
            get { return (double?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>Fixed end of the axis; null takes the largest value.</summary>
        public double? Maximum
        {
            get { return (double?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>Length in pixels of the plot area along this axis.</summary>
        public double ActualLength { get; set; }

        /// <summary>Gives the values plotted against this axis.</summary>
        internal Func<IEnumerable<double>> Values { get; set; }

        /// <summary>The range shown: the values' range, then the overrides, then Minimum/Maximum.</summary>
        public Range<IComparable> ActualRange
        {
            get
            {
                var values = (Values == null ? Enumerable.Empty<double>() : Values()).Where(v => v.CanGraph()).ToList();
                Range<IComparable> range = values.Count > 0
                    ? new Range<double>(values.Min(), values.Max()).ToComparableRange()
                    : new Range<IComparable>();
                range = OverrideDataRange(range);
                double min = Minimum ?? (range.HasData ? range.Minimum.ToDouble() : 0.0);
                double max = Maximum ?? (range.HasData ? range.Maximum.ToDouble() : 1.0);
                if (max <= min)
                    max = min + 1;
                return new Range<double>(min, max).ToComparableRange();
            }
        }

        protected virtual Range<IComparable> OverrideDataRange(Range<IComparable> range)
        {
            return range;
        }

        public UnitValue GetPlotAreaCoordinate(object value)
        {
            return GetPlotAreaCoordinate(value, ActualRange, ActualLength);
        }

        protected virtual UnitValue GetPlotAreaCoordinate(object value, Range<IComparable> currentRange, double length)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            if (!currentRange.HasData)
                return UnitValue.NaN();
            Range<double> range = currentRange.ToDoubleRange();
            double span = range.Maximum - range.Minimum;
            return new UnitValue((value.ToDouble() - range.Minimum) * (Math.Max(length - 1.0, 0.0) / span), Unit.Pixels);
        }
    }
}
