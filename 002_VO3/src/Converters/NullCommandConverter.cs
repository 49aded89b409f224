/*
 * Resolves an ICommand from a bound object by reading the property whose name is passed as the
 * converter parameter. One shared NullCommand, created lazily on first use and kept in a public
 * static field, is the fallback when the value is null, the property is missing, or reading it
 * fails. Failures are logged at debug level.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows;
using VO3.BusinessObjects.Extention;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ThirdParty.Logger;
using ThirdParty.Controls;

namespace VO3.Converters
{
    /// <summary>
    /// Null Command Converter
    /// </summary>
    public class NullCommandConverter : IValueConverter
    {
        public static NullCommand _nullcommand = null;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (_nullcommand == null)
                _nullcommand = new NullCommand();
            ICommand result = _nullcommand;
            try
            {
                if (value != null)
                {
                    PropertyInfo info = value.GetType().GetProperty(parameter.ToString());
                    if (info != null)
                    {
                        // If the property holds something other than an ICommand, the cast throws
                        // and the shared fallback is kept. A property holding null is returned as
                        // null.
                        result = (ICommand)info.GetValue(value, null);
                    }
                }
            }
            catch(Exception ex) { Logger.Log.Debug(ex); }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
