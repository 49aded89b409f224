// Stands in for the WPF Toolkit's data visualization value types (namespace
// System.Windows.Controls.DataVisualization): a range of comparable values and a plot coordinate
// with its unit.
using System;

namespace System.Windows.Controls.DataVisualization
{
    public struct Range<T> where T : IComparable
    {
        private readonly bool _hasData;
        private readonly T _minimum;
        private readonly T _maximum;

        public Range(T minimum, T maximum)
        {
            if (minimum.CompareTo(maximum) > 0)
                throw new InvalidOperationException("The minimum is greater than the maximum.");
            _hasData = true;
            _minimum = minimum;
            _maximum = maximum;
        }

        /// <summary>False for a default (empty) range.</summary>
        public bool HasData
        {
            get { return _hasData; }
        }

        public T Minimum
        {
            get { return _minimum; }
        }

        public T Maximum
        {
            get { return _maximum; }
        }
    }

    public enum Unit
    {
        Pixels
    }

    public struct UnitValue : IComparable
    {
        public UnitValue(double value, Unit unit)
            : this()
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; private set; }

        public Unit Unit { get; private set; }

        public static UnitValue NaN()
        {
            return new UnitValue(double.NaN, Unit.Pixels);
        }

        public int CompareTo(object obj)
        {
            return Value.CompareTo(((UnitValue)obj).Value);
        }
    }
}
