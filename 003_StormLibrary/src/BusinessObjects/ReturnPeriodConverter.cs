using System;
using System.Windows.Data;

namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// This is a convert that converts between LBO Model return period and the model report return period.
    /// Model Report Period = LBO Report Period + "-yr"
    /// </summary>
    public class ReturnPeriodConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return $"{value}-yr";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or text that does not parse gives 0.
            int rainGroupRptPeriod = 0;
            if (value == null)
                return rainGroupRptPeriod;

            string sreturnPeriod = value.ToString();

            const string OUTPUT_TEXT_ENGINE_UNITS_YRS_STRING = "-yr";
            int pos = sreturnPeriod.IndexOf(OUTPUT_TEXT_ENGINE_UNITS_YRS_STRING);
            // Only a suffix after at least one character is removed, so "25-yr" gives 25, while
            // "-yr" alone fails to parse and gives 0.
            if (pos > 0)
            {
                sreturnPeriod = sreturnPeriod.Remove(pos);
            }

            int.TryParse(sreturnPeriod, out rainGroupRptPeriod);
            return rainGroupRptPeriod;

        }
    }
}
