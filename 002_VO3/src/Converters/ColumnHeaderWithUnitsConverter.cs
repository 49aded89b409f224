using System;
using System.Windows.Data;
using System.ComponentModel;
using System.Reflection;
using VO3.BusinessObjects.SWMM;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects;

namespace VO3.Converters
{
    /// <summary>
    /// Converts a PropertyInfo object to a unit-appended property display name
    /// </summary>
    public class ColumnHeaderWithUnitsConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts a PropertyInfo object to a unit-appended property display name
        /// </summary>
        /// <param name="value">Units</param>
        /// <param name="targetType">Not Applicable</param>
        /// <param name="parameter">PropertyInfo</param>
        /// <param name="culture">Not Applicable</param>
        /// <returns>Unit-appended string</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null is returned when the parameter is not a PropertyInfo, so the header binding
            // gets no text.
            string result = null;
            if (parameter is PropertyInfo)
            {
                PropertyInfo propertyInfo = (PropertyInfo)parameter;
                var attributes = propertyInfo.GetCustomAttributes(typeof(DisplayNameAttribute), false);
                // A DisplayNameAttribute overrides the raw property name. Only the first one found
                // is used.
                result = (attributes.Length > 0) ? ((DisplayNameAttribute)attributes[0]).DisplayName : propertyInfo.Name;

                // Properties without a PropertyUnitsAttribute get the bare name with no bracketed
                // units.
                attributes = propertyInfo.GetCustomAttributes(typeof(PropertyUnitsAttribute), false);
                if (attributes.Length > 0)
                {
                    PropertyUnitsAttribute attribute = (PropertyUnitsAttribute)attributes[0];

                    if (value is Unit)
                    {
                        result += string.Format(" [{0}]", (((Unit)value) == Unit.Imperial ? attribute.Imperial : attribute.Metric));
                    }
                    else if (value is SWMMUnits)
                    {
                        // Every SWMMUnits value ordered at or after CMS (the first metric unit) takes the metric label.
                        // All the others take the imperial label.
                        result += string.Format(" [{0}]", (((SWMMUnits)value) >= SWMMUnits.CMS ? attribute.Metric : attribute.Imperial));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Not Implemented
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IValueConverter Members
    }
}
