using System;
using System.Windows;
using System.Windows.Controls;
using ThirdParty.Logger;
using System.Windows.Threading;
using System.Windows.Markup;

namespace VALRENO.Common.Metadata
{
    /// <summary>
    /// Attribute to indicate units of the marked property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class PropertyUnitsAttribute : Attribute
    {
        /// <summary>
        /// Metric unit.
        /// </summary>
        public string Metric { get; private set; }

        /// <summary>
        /// Imperial unit
        /// </summary>
        public string Imperial { get; private set; }

        /// <summary>
        /// Conversion factor of the unit.
        /// </summary>
        public double ConversionFactor { get; private set; }

        /// <summary>
        /// Decimal places to display.
        /// </summary>
        public int DecimalPlaces { get; private set; }

        /// <summary>
        /// Whether to convert unit.
        /// </summary>
        public bool ConvertUnits { get; private set; }

        /// <summary>
        /// This form always turns conversion on. Without a factor the values are shown as they are
        /// (a factor of 1), and DecimalPlaces defaults to 3 when omitted.
        /// </summary>
        public PropertyUnitsAttribute(string metric, string imperial, double conversionFactor = 1, int decimalPlaces = 3 /*Default*/)
        {
            Metric = metric;
            Imperial = imperial;
            ConversionFactor = conversionFactor;
            DecimalPlaces = decimalPlaces;
            ConvertUnits = true;
        }

        /// <summary>
        /// This form leaves both unit names null and ConversionFactor and DecimalPlaces at 0.
        /// </summary>
        public PropertyUnitsAttribute(bool convertUnits)
        {
            ConvertUnits = convertUnits;
        }
    }
}
