using System;
using System.Windows.Data;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Otthymo;

namespace VO3.Converters
{
    /// <summary>
	/// Converts between a string value and a DATETIME value.
	/// </summary>
	public class StormDateTimeStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts the datetime to string format
        /// </summary>
        /// <param name="value">The DateTime value</param>
        /// <param name="targetType">object type</param>
        /// <param name="parameter">Attached value parameter</param>
        /// <param name="culture">Culture info</param>
        /// <returns>The converted property value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DateTime)
            {
                DateTime dateTimeValue = (DateTime)value;
                // Only an Otthymo scenario shows storm times as minute counts; every other
                // scenario shows a date and time string.
                if (!(Scenario.ActiveScenario is ScenarioOtthymo))
                {
                    return dateTimeValue.ToString("yyyy-MM-dd HH:mm");
                }
                else
                {
                    return ConvertToInt((DateTime)value);
                }
            }
            // Values that are not DateTime pass through unchanged.
            return value;
        }

        /// <summary>
        /// Converts the datetime to Integer format
        /// </summary>
        /// <param name="value">The DateTime value</param>
        /// <returns>Converts the DateTime to Integer value</returns>
        public int ConvertToInt(DateTime value)
        {
            // Minutes from the start of the year, with seconds dropped and the year ignored. For
            // example, 2 January 01:30 gives (2-1)*1440 + 60 + 30 = 1530.
            return ((value.DayOfYear - 1) * 24 * 60) + (value.TimeOfDay.Hours * 60) + value.TimeOfDay.Minutes;
        }

        /// <summary>
        /// Converts the datetime to Double format
        /// </summary>
        /// <param name="value">The DateTime value</param>
        /// <returns>Converts the DateTime to Double value</returns>
        public double ConvertToDouble(DateTime value)
        {
            // Same sum as ConvertToInt, widened to double; fractions of a minute are still
            // dropped.
            return ((value.DayOfYear - 1) * 24 * 60) + (value.TimeOfDay.Hours * 60) + value.TimeOfDay.Minutes;
        }

        /// <summary>
        /// Converts back the value.
        /// </summary>
        /// <param name="value">The value param</param>
        /// <param name="targetType">Type parameter</param>
        /// <param name="parameter">Attached parameter</param>
        /// <param name="culture">Culture instance</param>
        /// <returns>Returns object</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
