using System;
using System.Globalization;
using System.Windows.Data;
using StormLibrary.BusinessObjects;

namespace StormLibrary
{
    /// <summary>
    /// Converts a design storm into a value telling whether it is read-only,
    /// which is the case for anything but a <see cref="DesignStormManualInput" />.
    /// </summary>
    public class DesignStorm2ReadOnlyConverter : IValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target. The data
        /// binding engine calls this method when it propagates the values
        /// from source bindings to the binding target.
        /// </summary>
        /// <param name="value">The value that is obtained from the source binding.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Yields a boxed bool; null or any type other than DesignStormManualInput gives true.
            // This is the exact inverse of DesignStorm2EnableEditConverter.
            return !(value is DesignStormManualInput); 
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Never returns.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws for every call, so a two-way binding would fail when the target changes; bind
            // one-way.
            throw new NotSupportedException();
        }
    }
}
