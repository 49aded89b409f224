/*
 * WPF value converter that turns a property, named by the binding's ConverterParameter, into a
 * label on the bound object. The label is the property's DisplayName text, followed by a bracketed
 * unit when a PropertyUnitsAttribute has ConvertUnits set. The unit is picked on each call from
 * the active scenario's imperial setting, so the label only follows that setting when the binding
 * is re-evaluated. Conversion is one-way.
 */
using System;
using System.Windows.Data;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using System.ComponentModel;
using VALRENO.Common.Metadata;
using ThirdParty.Logger;

namespace VO3.Windows.SWMM.Converters
{
    public class DisplayNameAttributeConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // An empty string is returned for a null value, an unknown property name, or any
            // exception.
            string ret = string.Empty;
            try
            {
                if (value != null)
                {
                    System.Reflection.PropertyInfo pi = value.GetType().GetProperty(parameter as string);
                    if (pi != null)
                    {
                        object[] attributes = pi.GetCustomAttributes(typeof(DisplayNameAttribute), true);

                        if (attributes.Length > 0)
                        {
                            ret = (attributes[0] as DisplayNameAttribute).DisplayName;
                        }

                        // Units are checked even when no display name was found, in which case the
                        // label starts with the bracket.
                        attributes = pi.GetCustomAttributes(typeof(PropertyUnitsAttribute), true);
                        if (attributes.Length > 0)
                        {
                            PropertyUnitsAttribute attr = (PropertyUnitsAttribute)attributes[0];
                            if (attr.ConvertUnits)
                            {
                                // For example, a display name of Depth in an imperial scenario
                                // gives "Depth [" + attr.Imperial + "]".
                                ret = ret + " [" + (Scenario.ActiveScenario.IsImperial ? attr.Imperial : attr.Metric) + "]";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return ret;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
