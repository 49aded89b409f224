/*
 * Composes the main window title from a multi-binding. It starts from a fixed product title and
 * appends the file name, without folder or extension, when the first bound value is a non-empty
 * string. When the second value is an ILicense with an expiry date, it also appends a countdown
 * once fewer than 30 days remain. Any exception leaves the title built so far.
 */
using System;
using System.Windows;
using System.Windows.Data;
using VALRENO.Interface;
namespace VO3.Converters
{
    /// <summary>
    /// Title Project Name Converter
    /// </summary>
    public class TitleProjectNameConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "Visual OTTHYMO";

            try
            {
                if (value.Length != 0)
                {
                    // value[0] better be the Project.FileName; not the destination view
                    string fileName = value[0] as string;
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        string name = System.IO.Path.GetFileNameWithoutExtension(fileName);
                        result = result + " - " + name;
                    }
                }

                // check if VO is about to expire
                if (value.Length > 1)
                {
                    ILicense ilicense = value[1] as ILicense;
                    if (ilicense != null && ilicense.ExpiryDate != null)
                    {
                        // The difference from today is rounded to whole days, so an expiry 5 days
                        // ahead gives 5. A past date gives a negative count, which is still under
                        // 30 and is shown.
                        int diff = System.Convert.ToInt32((ilicense.ExpiryDate.Value - DateTime.Today).TotalDays);
                        if(diff < 30)
                            result += string.Format(" - License expires in {0} day(s)", diff);
                    }
                }
            }
            catch (Exception)
            {
            }
            
            return result;
        }
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
