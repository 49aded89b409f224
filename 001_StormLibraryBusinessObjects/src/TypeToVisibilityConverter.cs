/*
 * A WPF converter that shows an element only when the bound value's entity type equals, or derives
 * from, the type named by the converter parameter. The parameter's text is resolved with
 * Type.GetType.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Data.Entity.Core.Objects;

namespace StormLibrary.BusinessObjects
{
    public class TypeToVisibilityConverter : IValueConverter
    {

      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         if (value != null && parameter != null)
         {
            // Unwraps an Entity Framework proxy so that proxies match their entity type.
            Type typeOfValue = ObjectContext.GetObjectType(value.GetType());
            Type typeOfParameter = Type.GetType(parameter.ToString());

            if (typeOfValue.Equals(typeOfParameter) || typeOfValue.IsSubclassOf(typeOfParameter))
            {
               return Visibility.Visible;
            }            
		   }
         // A null value, a null parameter or no type match all give Collapsed.
         return Visibility.Collapsed;
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // One-way only; binding back throws.
         throw new NotSupportedException();
      }
   }
}
