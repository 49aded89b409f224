using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Data;

namespace VO3.Converters
{
    /// <summary>
    /// Converter property value
    /// </summary>
    public class PropertyConverter : IValueConverter
    {
        /// <summary>
        /// Converts the param
        /// </summary>
        /// <param name="value">The value param</param>
        /// <param name="targetType">The type param</param>
        /// <param name="parameter">The parameter param</param>
        /// <param name="culture">The culture param</param>
        /// <returns>Returns Observable Collection of property information</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)

        {
            PropertyInfo pInfo;
            ObservableCollection<PropertyInfo> collectionPropertyInfo = new ObservableCollection<PropertyInfo>();
            if (value != null)
            {
                // The value must be a PropertyInfo, or the cast throws; this method does not catch
                // it.
                pInfo = (PropertyInfo)value;
                // Scalar and string properties have no sub-properties to offer. A closed generic
                // collection type never equals the open ObservableCollection<> type, so such
                // collections still reach the loop below.
                if (pInfo.PropertyType != typeof(Decimal) && pInfo.PropertyType != typeof(double)
                    && pInfo.PropertyType != typeof(String) && pInfo.PropertyType != typeof(ObservableCollection<>)
                    && pInfo.PropertyType != typeof(int))
                {
                    // Lists the public properties of the property's own type that are marked
                    // visible in formulas.
                    foreach (PropertyInfo p in pInfo.PropertyType.GetProperties())
                    {
                        var VisibleInFormulas = p.GetCustomAttributes(typeof(VisibleInFormulaAttribute), false);
                        if (VisibleInFormulas != null && VisibleInFormulas.Length > 0 && ((VisibleInFormulaAttribute)VisibleInFormulas[0]).VisibleInFormula)
                        {
                            collectionPropertyInfo.Add(p);
                        }
                    }
                }
            }
            return collectionPropertyInfo;
        }

        /// <summary>
        /// Converts back the value.
        /// </summary>
        /// <param name="value">The value param</param>
        /// <param name="targetType">The type param</param>
        /// <param name="parameter">The parameter param</param>
        /// <param name="culture">The culture param</param>
        /// <returns>Returns Not implementation error</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
