/*
 * Turns a bound object into a fill-stretched, frozen ImageBrush showing the PNG named after the
 * object's full runtime type name under URIImagePath, for use as a one-way WPF binding converter.
 * Brushes are kept in a static cache keyed by type, so each type's image is loaded once and
 * shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO.Packaging;
using System.Reflection;


namespace VALRENO.Common
{
    public class TypeImageConverter :IValueConverter 
    {
        private static Dictionary<Type, ImageBrush> _cache =new Dictionary<Type, ImageBrush>();

        /// <summary>
        /// The full type name and ".png" are appended straight onto this prefix, so it must supply
        /// its own trailing separator.
        /// </summary>
        public static string URIImagePath { get; set; }

        #region IValueConverter Members

        public object Convert(object value, Type targetType,object parameter, System.Globalization.CultureInfo culture)
        {
            ImageBrush img=null;
            try
            {
                if (!_cache.ContainsKey(value.GetType()))
                {
                    var path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
                    var imgSrc = new BitmapImage(new Uri(URIImagePath + (value.GetType()).ToString() + ".png"));
                    imgSrc.CacheOption = BitmapCacheOption.OnLoad;
                    _cache.Add(value.GetType(), img = new ImageBrush(imgSrc));
                    img.Stretch = Stretch.Fill;
                    // Freezing makes the cached brush read-only, so one instance can be shared by
                    // all bindings.
                    img.Freeze();
                }
                else
                {
                    img = _cache[value.GetType()];
                }
            }
            catch (Exception)
            {
                
            }
            return img;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotImplementedException();
        }

        #endregion
    }
}
