using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Data;

namespace VO3.Converters
{
    /// <summary>
    /// Converts between Formula and Type.
    /// </summary>
    public class FormulaConverter : IValueConverter
    {
        /// <summary>
        /// Converts a collection of types to the properties visible in formulas that all of them share.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">(nil)</param>
        /// <param name="culture">(nil)</param>
        /// <returns>The common properties visible in formulas.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ObservableCollection<PropertyInfo> collectionPropertyInfo = new ObservableCollection<PropertyInfo>();
            IEnumerable<PropertyInfo> listPropertyInfo = null;
            ObservableCollection<Type> obsTypes = new ObservableCollection<Type>();
            try
            {
                // The value must be an ObservableCollection<Type>; any other input is caught below
                // and gives an empty list.
                foreach (var t in ((ObservableCollection<Type>)value))
                {
                    // Duplicate types are dropped before the intersection.
                    if (!obsTypes.Contains(t))
                        obsTypes.Add(t);
                }
                foreach (var pinfo in obsTypes)
                {
                    if (listPropertyInfo == null)
                    {
                        // The first type gives the starting set; each later type narrows it by
                        // property name, so a property is kept only if every type has it visible
                        // in formulas.
                        listPropertyInfo = pinfo.GetProperties().Where<PropertyInfo>((item) => { return VisibleInFormula(item); });
                    }
                    else
                    {
                        // The query is lazy, so the intersections only run when listPropertyInfo
                        // is enumerated below.
                        listPropertyInfo = listPropertyInfo.Intersect<PropertyInfo>(pinfo.GetProperties().Where<PropertyInfo>((item) => { return VisibleInFormula(item); }), new PropertyInfoEqualityComparer());
                    }
                }
                // Null here means the input collection was empty, and the result stays empty.
                if (listPropertyInfo != null)
                {
                    foreach (var pinfo in listPropertyInfo)
                    {
                        if (VisibleInFormula(pinfo))
                        {
                            collectionPropertyInfo.Add(pinfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return collectionPropertyInfo;
        }

        /// <summary>
        /// Converts back the Not implemented.
        /// </summary>
        /// <param name="value">The value object.</param>
        /// <param name="targetType">Type parameter.</param>
        /// <param name="parameter">The Attached parameter.</param>
        /// <param name="culture">Culture parameter.</param>
        /// <returns>Returns the result.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// A property without VisibleInFormulaAttribute counts as hidden. Only the first attribute
        /// found is read, and inherited attributes are not searched.
        /// </summary>
        private bool VisibleInFormula(PropertyInfo property)
        {
            bool value = false;
            var visibleInFormulas = property.GetCustomAttributes(typeof(VisibleInFormulaAttribute), false);

            if (visibleInFormulas != null && visibleInFormulas.Length > 0)
            {
                value = ((VisibleInFormulaAttribute)visibleInFormulas[0]).VisibleInFormula;
            }

            return value;
        }

    }
}
