/*
 * Turns a comma-separated list of permission names, passed as the converter parameter, into a
 * Visibility. The bound value only has to be an ILicense to enable the check, because each name is
 * looked up on the VHPermission singleton. The result is Visible only when every listed name
 * passes. It is Collapsed when any name fails, when the parameter is blank, when the value is not
 * an ILicense, or when an exception is logged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Extention;
using ThirdParty.Logger;
using VALRENO.Interface;

namespace VO3.Converters
{
    /// <summary>
    /// Convert Checks for VHPermissions and returns Visible
    /// </summary>
    public class PermissionVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            string permission = parameter as string;
            try
            {
                if (!string.IsNullOrWhiteSpace(permission) && value is ILicense)
                {
                    // Empty segments are dropped, so "A,,B" checks A and B. A parameter made only
                    // of commas checks nothing and gives Visible.
                    var permissions = permission.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    bool has = true;
                    foreach (string p in permissions)
                    {
                        if (!VHPermission.Singleton.HasPermission(p))
                        {
                            has = false;
                            break;
                        }
                    }
                    result = has ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            catch (Exception ex) { Logger.Log.Debug(ex); }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
