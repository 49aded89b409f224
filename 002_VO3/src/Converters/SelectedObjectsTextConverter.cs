/*
 * Builds the title text for a property grid panel from its current selection. The bound value is
 * expected to be the PropertyGrid itself, and its SelectedObjects array decides the text. One
 * object gives "Properties: " plus its GetName() result, with " - Name" appended for a Scenario or
 * Glyph. Several objects give a count, and an empty array gives plain "Properties". A null array
 * leaves an empty string.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using VO3.BusinessObjects.Extention;
using ThirdParty.Logger;
using VO3.BusinessObjects;

namespace VO3.Converters
{
    internal class SelectedObjectsTextConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = string.Empty;
            try
            {
                // The as-cast gives null for any value that is not a PropertyGrid, and the member
                // access then throws. The catch logs this and an empty string is returned.
                object[] results = (value as System.Windows.Controls.WpfPropertyGrid.PropertyGrid).SelectedObjects;
                string append = string.Empty;
                if (results != null)
                {
                    if (results.Length == 1)
                    {
                        if (results[0] is Scenario)
                        {
                            append = " - " + ((Scenario)results[0]).Name;
                        }
                        else if (results[0] is Glyph)
                        {
                            append = " - " + ((Glyph)results[0]).Name;
                        }
                        result = string.Format("Properties: {0}", results[0].GetName() + (string.IsNullOrEmpty(append) ? string.Empty : append));
                    }
                    else if (results.Length > 1)
                        result = string.Format("Properties: {0}", string.Format("{0} objects selected", results.Length));
                    else
                        result = "Properties";
                }
            }
            catch (Exception ex) { Logger.Log.Debug(ex); }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IValueConverter Members
    }
}
