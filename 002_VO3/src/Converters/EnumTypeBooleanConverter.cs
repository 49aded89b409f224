using System;
using System.Windows.Data;

namespace VO3.Converters
{
	/// <summary>
	/// Converts between an enum flag value and a boolean value.
	/// </summary>
	public class EnumTypeBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Converts an enum flag value to a boolean value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The name of the enum member.</param>
        /// <param name="culture">(nil)</param>
        /// <returns>True if the enum value contains the flag given by the parameter; otherwise False.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool returnValue = false;
            try
            {
                 // True when any bit of the named member is set in the value. The member name is
                 // matched case-insensitively against the value's own enum type. A member with
                 // value 0 always gives false.
                 returnValue = (System.Convert.ToInt32(value)& System.Convert.ToInt32(Enum.Parse(value.GetType(), parameter.ToString(), true)))>0;
            }catch(Exception ex)
            {
                // A null value or parameter, or an unknown member name, is logged and leaves the
                // box unchecked.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Converts a boolean value back to the enum value.
        /// </summary>
        /// <param name="value">(nil)</param>
        /// <param name="targetType">The type of the binding source property </param>
        /// <param name="parameter">The name of the enum member.</param>
        /// <param name="culture">(nil)</param>
        /// <returns>The enum value named by the parameter, or Binding.DoNothing when the value is not true.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Only a checked box writes the named member back; unchecking leaves the source as it
            // is. The flags are not combined.
            return true.Equals(value) ? Enum.Parse(targetType, parameter.ToString(), true) : Binding.DoNothing;
        }
    }
}
