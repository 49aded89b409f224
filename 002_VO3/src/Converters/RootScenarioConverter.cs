using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using VO3.BusinessObjects;

namespace VO3.Converters
{
    public class RootScenarioConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Shows only root scenarios, those with no parent; null items are kept. A value that
            // is not an IList gives an empty view.
            return new ListCollectionView(value as IList ?? new List<object>()) { Filter = item => item == null || (item as Scenario).ParentScenario == null };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
