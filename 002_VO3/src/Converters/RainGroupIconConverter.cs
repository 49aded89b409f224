/*
 * Picks the rain group icon from a bound boolean and returns it as a pack URI string: false gives
 * the plain rain group image and true gives the DRMT variant. Binding back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace VO3.Converters
{
    public class RainGroupIconConverter:IValueConverter
    {
        private static string raingroupImagePath = "pack://application:,,,/VO;component/Images/StormLibrary/raingroup16.png";
        private static string drmtRaingroupImagePath = "pack://application:,,,/VO;component/Images/StormLibrary/raingroupDRMT16.png";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, so it must be a bool; null or any other type throws
            // here.
            if (!(bool)value)
            {
                return raingroupImagePath;
            }

            return drmtRaingroupImagePath;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
