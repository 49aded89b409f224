/*
 * Maps an error or warning object to the pack URI of an icon image for WPF bindings. Convert picks
 * the error icon when IsError is true and the warning icon otherwise. Any value that is not a
 * VALRENOErrorWarning yields an empty string, and exceptions are logged at debug level rather than
 * thrown.
 */
using System;
using System.Windows;
using System.Windows.Data;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.Extention;
using ThirdParty.Logger;
using VO3.BusinessObjects;
namespace VO3.Converters
{
    /// <summary>
    /// Info icon converter
    /// </summary>
    public class ErrorWarningImageConverters : System.Windows.Data.IValueConverter
    {
        private static string _errorImagePath  = "pack://application:,,,/VO;component/Images/VO/ERROR.png";
        private static string _warningImagePath = "pack://application:,,,/VO;component/Images/VO/WARNING.png";
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = string.Empty;
            try
            {
                if (value is VALRENOErrorWarning)
                result = ((VALRENOErrorWarning)value).IsError ? _errorImagePath : _warningImagePath;
            }
            catch (Exception ex) { Logger.Log.Debug(ex); }
            return result;
        }

        /// <summary>
        /// Only one-way binding is supported, so converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
