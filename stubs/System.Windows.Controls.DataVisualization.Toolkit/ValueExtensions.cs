// Stands in for the WPF Toolkit's chart value helpers (namespace
// System.Windows.Controls.DataVisualization): conversions between ranges and values that custom
// axes and series use.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace System.Windows.Controls.DataVisualization
{
    public static class ValueExtensions
    {
        /// <summary>A number, or a date as its OLE automation value.</summary>
        public static double ToDouble(this object value)
        {
            if (value is DateTime)
                return ((DateTime)value).ToOADate();
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>True for a finite number.</summary>
        public static bool CanGraph(this double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        public static Range<IComparable> ToComparableRange(this Range<double> range)
        {
            return range.HasData ? new Range<IComparable>(range.Minimum, range.Maximum) : new Range<IComparable>();
        }

        public static Range<double> ToDoubleRange(this Range<IComparable> range)
        {
            return range.HasData ? new Range<double>(range.Minimum.ToDouble(), range.Maximum.ToDouble()) : new Range<double>();
        }

        public static double? MinOrNullable(this IEnumerable<double> values)
        {
            return values.Any() ? values.Min() : (double?)null;
        }

        public static int IndexOf<T>(this IEnumerable<T> items, T item)
        {
            int index = 0;
            foreach (T each in items)
            {
                if (Equals(each, item))
                    return index;
                index++;
            }
            return -1;
        }
    }
}
