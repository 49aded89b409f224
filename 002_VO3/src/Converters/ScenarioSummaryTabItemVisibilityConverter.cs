using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace VO3.Converters
{
    /// <summary>
    /// A scenario summary tab is shown only while its command type has elements (the bound Count
    /// is above 0).
    /// </summary>
    public class ScenarioSummaryTabItemVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is int && (int)value > 0) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
