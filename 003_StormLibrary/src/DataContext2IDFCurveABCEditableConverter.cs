/*
 * Tells a binding whether the A, B and C values of the bound object can be edited. It returns true
 * for IDFCurveABC, DesignStormIDF or IDFCurveAB, and false for anything else, including null.
 * ConvertBack throws, so the binding must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using StormLibrary.BusinessObjects;

namespace StormLibrary
{
    public class DataContext2IDFCurveABCEditableConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ( value is IDFCurveABC ||
                     value is DesignStormIDF ||
                     value is IDFCurveAB ) ? true : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
