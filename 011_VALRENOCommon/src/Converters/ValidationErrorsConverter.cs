using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace VALRENO.Common.Converters
{
    /// <summary>
    /// Turns an element's validation errors into one text, an error a line, for its tooltip.
    /// </summary>
    public class ValidationErrorsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IEnumerable<ValidationError> errors = value as IEnumerable<ValidationError>;

            return errors == null ? null : string.Join(Environment.NewLine, errors.Select(error => System.Convert.ToString(error.ErrorContent, culture)));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
