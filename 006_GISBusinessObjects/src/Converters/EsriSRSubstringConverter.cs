/*
 * Convert drops the text through the first underscore, turning "esriSRX_Y" into "Y"; ConvertBack
 * with parameter "X" rebuilds "esriSRX_Y".
 */
using System;
using System.Windows.Data;

namespace GIS.BusinessObjects.Converters
{
    public class EsriSRSubstringConverter : IValueConverter
    { 

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string && parameter is string)
            {
                // Without an underscore the index is -1 + 1 = 0, so the whole string returns;
                // Convert requires a string parameter but never uses it.
                int index = ((string)value).IndexOf('_') + 1;
                return ((string)value).Substring(index);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string && parameter is string)
            {
                return "esriSR" + (string)parameter + "_" + (string)value;
            }
            return "";
        }
    }
}
