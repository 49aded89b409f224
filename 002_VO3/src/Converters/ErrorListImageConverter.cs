/*
 * Turns an error-list item into the pack URI of its icon for WPF binding. A VALRENOErrorWarning
 * maps to the error image when IsError is set and to the warning image otherwise. The conversion
 * is one-way, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VO3.BusinessObjects.Schema;

namespace VO3.Converters
{
    internal class ErrorListImageConverter:IValueConverter 
    {
        private static string ErrorImagePath = "pack://application:,,,/VO;component/Images/VO/ERROR.png";
        private static string WarningImagePath = "pack://application:,,,/VO;component/Images/VO/WARNING.png";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string val = string.Empty;

            // Any other value, null included, falls through and returns an empty string instead of
            // a path.
            if (value is VALRENOErrorWarning)
            {
                val = ((VALRENOErrorWarning)value).IsError ? ErrorImagePath : WarningImagePath;
            }

            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
