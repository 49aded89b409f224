using System;
using System.Globalization;
using System.Windows.Data;

namespace VO3.Converters
{
    /// <summary>
    /// Header of a scenario summary tab: the command type name (the parameter) followed by the
    /// number of its elements (the bound Count), for example "StandHyd (3)".
    /// </summary>
    public class ScenarioSummaryTabItemHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Format("{0} ({1})", parameter, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
