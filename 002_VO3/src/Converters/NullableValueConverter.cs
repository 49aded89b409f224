using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace VO3.Converters
{
    /// <summary>
    /// Lets a cell bound to an int? or double? be emptied: an empty text goes back as null, any
    /// other text as the number it holds.
    /// </summary>
    public class NullableValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            if (value == null || (text != null && text.Trim().Length == 0))
            {
                return null;
            }

            Type type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            try
            {
                return System.Convert.ChangeType(value, type, culture);
            }
            catch (FormatException)
            {
                // Text that is no number leaves the source unchanged.
                return DependencyProperty.UnsetValue;
            }
            catch (OverflowException)
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
