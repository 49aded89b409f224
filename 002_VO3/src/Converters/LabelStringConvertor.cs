using System;
using System.Collections;
using System.Windows.Data;
using VO3.BusinessObjects;

namespace VO3.Converters
{
    /// <summary>
    /// Converts the series of label
    /// </summary>
    public class LabelStringConvertor : IValueConverter
    {
        /// <summary>
        /// COnverter for the label edit conditional
        /// </summary>
        /// <param name="value">The value param</param>
        /// <param name="targetType">The target Type param</param>
        /// <param name="parameter">The parameter param</param>
        /// <param name="culture">The culture param</param>
        /// <returns>Returns the result value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string returnStr = string.Empty;
            try
            {
                // Collections are shown as their item count and not their contents. A string is
                // not an ICollection, so it falls through to ToString.
                if (value is ICollection)
                {
                    returnStr = (value as ICollection).Count.ToString();
                }
                else if (value is Enum)
                {
                    // Enums use their localised display text instead of the member name.
                    returnStr = new LocalizedEnumConverter(value.GetType()).ConvertToString(value);
                }
                else if (value != null)
                {
                    returnStr = value.ToString();
                }
            }
            catch (Exception ex)
            {
                // Null gives an empty string, and a failed conversion is logged and also gives an
                // empty string.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return returnStr;
        }

        /// <summary>
        /// Convert back the label
        /// </summary>
        /// <param name="value">The value param</param>
        /// <param name="targetType">The target Type param</param>
        /// <param name="parameter">The parameter param</param>
        /// <param name="culture">The culture param</param>
        /// <returns>Returns the wrong result</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
