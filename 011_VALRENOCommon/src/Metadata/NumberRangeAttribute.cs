using System;

namespace VALRENO.Common.Metadata
{
    /// <summary>
    /// Attribute to indicate the range a numeric property accepts, both bounds included, with the step
    /// and the decimal places an editor offers for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class NumberRangeAttribute : Attribute
    {
        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public double Tick { get; private set; }

        public int Precision { get; private set; }

        public NumberRangeAttribute(double minimum, double maximum, double tick = 0, int precision = 0)
        {
            Minimum = minimum;
            Maximum = maximum;
            Tick = tick;
            Precision = precision;
        }
    }
}
