/*
 * Turns a bool into Visible or Collapsed for WPF bindings; non-bool values, null included, count
 * as false. ConvertBack is not supported and throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace GIS.BusinessObjects.Converters
{
    public class BooleanVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(
                object value, Type targetType, 
                object parameter, System.Globalization.CultureInfo culture)
        {
            bool flag = value is bool ? (bool)value : false;
            
            if (parameter != null)
            {
                // The Inverse tag flips the result whether it arrives as the ConverterTags value
                // or as its name string, as XAML supplies it; other parameters are ignored.
                if (
                        (parameter is ConverterTags && 
                            (ConverterTags)parameter == ConverterTags.Inverse)
                        || parameter.Equals(ConverterTags.Inverse.ToString())
                    )
                {
                    flag = !flag;
                }
            }

            return flag ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(
            object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
