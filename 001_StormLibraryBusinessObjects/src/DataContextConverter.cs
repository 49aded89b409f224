/*
 * A WPF value converter that passes the bound value through only when its entity type equals or
 * derives from the type named by the converter parameter, and yields null otherwise; conversion
 * back is not supported.
 */
using System;
using System.Windows.Data;
using System.Data.Entity;
using System.Windows;

namespace StormLibrary.BusinessObjects
{
    public class DataContextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && parameter != null)
            {
                // GetObjectType maps an Entity Framework proxy type back to its entity type, so a
                // lazy-loading proxy still matches the class named in the parameter.
                var typeOfValue = System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(value.GetType());
                var typeOfParameter = Type.GetType(parameter.ToString());
                if (typeOfValue.Equals(typeOfParameter) || typeOfValue.IsSubclassOf(typeOfParameter))
                    return value;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
