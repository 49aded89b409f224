/*
 * A WPF converter that is the inverse of TypeToVisibilityConverter for non-null values: it
 * collapses the element when the value's entity type equals, or derives from, the parameter type,
 * and shows it otherwise.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Data.Entity.Core.Objects;

namespace StormLibrary.BusinessObjects
{
    public class TypeToVisibilityFalseConverter : IValueConverter
    {

      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // Unlike a plain inverse, a null value gives Collapsed rather than Visible.
         if (value == null)
         {
            return Visibility.Collapsed;
         }

         if (value != null && parameter != null)
         {
            Type typeOfValue = ObjectContext.GetObjectType(value.GetType());
            Type typeOfParameter = Type.GetType(parameter.ToString());         
            
            if (typeOfValue.Equals(typeOfParameter) || typeOfValue.IsSubclassOf(typeOfParameter))
            {
               return Visibility.Collapsed;
            }            
		   }
         // Reached on no type match, and also when the parameter is null, so a non-null value with
         // no parameter is shown.
         return Visibility.Visible;
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // One-way only; binding back throws.
         throw new NotSupportedException();
      }
   }
}
