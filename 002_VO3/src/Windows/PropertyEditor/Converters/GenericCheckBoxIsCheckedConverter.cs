/*
 * Reads a boolean property from a VALRENOObject for a check box binding, with the converter
 * parameter naming the property and the value passed through Convert.ToBoolean.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VALRENO;

namespace VO3.Windows.PropertyEditor.Converters
{
    public class GenericCheckBoxIsCheckedConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isChecked = false;
            // Without a VALRENOObject or a parameter, the box shows unchecked.
            if (value is VALRENOObject && parameter!=null)
            {
                isChecked = System.Convert.ToBoolean((value as VALRENOObject).GetPropertyValue(parameter.ToString()));
            }
            return isChecked;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
