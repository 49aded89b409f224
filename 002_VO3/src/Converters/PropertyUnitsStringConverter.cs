using System;
using System.Reflection;
using System.Windows.Data;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Extention;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.SWMM;
using ThirdParty.Logger;

namespace VO3.Converters
{
    /// <summary>
    /// Converts a property of an object to a unit string.
    /// For example, if the property is "RC" then the
    /// converter will come back with a value of "mm/hr" for metric and
    /// "inch/hr"for imperial.
    /// </summary>
    public class PropertyUnitsStringConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts a property of an object to a unit string
        /// </summary>
        /// <param name="value">Object to which the property belongs</param>
        /// <param name="targetType">Not Applicable</param>
        /// <param name="parameter">Name of the property to convert</param>
        /// <param name="culture">Not Applicable</param>
        /// <returns>Unit string</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "";

            object[] arrUnits = null;
            PropertyInfo property = null;
            try
            {
                // A null value or parameter throws here. The empty catch then returns "".
                property = value.GetType().GetProperty(parameter as string);

                if (property != null)
                {
                    arrUnits = property.GetCustomAttributes(typeof(PropertyUnitsAttribute), false);
                    // Metric or imperial follows the active scenario, not the bound object. Only
                    // the first PropertyUnitsAttribute is read.
                    if (arrUnits.Length > 0)
                        result = Scenario.ActiveScenario.IsImperial ? (arrUnits[0] as PropertyUnitsAttribute).Imperial : (arrUnits[0] as PropertyUnitsAttribute).Metric;
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Not Implemented.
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
