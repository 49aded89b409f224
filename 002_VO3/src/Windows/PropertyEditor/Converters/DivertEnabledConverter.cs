using System;
using System.Globalization;
using System.Windows.Data;
using ThirdParty.Logger;
using VO3.BusinessObjects.Otthymo.Operation;

namespace VO3.Windows.PropertyEditor.Converters
    
{
    /// <summary>
    /// Used for multiple diverts, to set the read-only status of the spinner controls
    /// Make them readonly if it makes no sense to display the third divert set if only two diverts exist
    /// </summary>
    public class DivertEnabledConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isEnabled = false;
            try
            {
                if (value is DivertHyd)
                {
                    //Compare the number of diverts
                    if (System.Convert.ToInt32(parameter)<=((DivertHyd)value).ChildGlyphs.Count)
                    {
                        isEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {

                Logger.Log.Debug(ex);
            }

            // Any value that is not a DivertHyd yields false.
            return isEnabled;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
