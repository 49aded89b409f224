using System;
using System.Windows.Data;
using VO3.BusinessObjects.Otthymo.DesignStorms;
using System.Windows.Media.Imaging;
using VO3.BusinessObjects.Schema;

namespace VO3.Converters
{
    /// <summary>
    /// Converts Design Storm Entity to the its Icon applicable by its type.
    /// </summary>
    public class DesignStormIconConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts.
        /// </summary>
        /// <param name="value">The value object</param>
        /// <param name="targetType">Target type</param>
        /// <param name="parameter">Attached parameter</param>
        /// <param name="culture">Culture object</param>
        /// <returns>The Icon</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Stays null for any value that is not one of the four storm kinds, so the binding
            // gets no image rather than an error.
            BitmapImage bmpImage = null;
            try
            {
                // Checks run in order and the first match wins; a type deriving from two of these
                // would take the earlier icon.
                if (value is Folder)
                {
                    // Pack URIs resolve against the VO assembly, so each image must be built as a
                    // resource there under this exact path.
                    bmpImage = new BitmapImage(new Uri("pack://application:,,,/VO;component/Images/DiagramDesigner/16x16/Folder.png"));
                }
                else if (value is ReadStorm)
                {
                    bmpImage = new BitmapImage(new Uri("pack://application:,,,/VO;component/Images/DiagramDesigner/16x16/ReadStorm.png"));
                }
                else if (value is MassStorm)
                {
                    bmpImage = new BitmapImage(new Uri("pack://application:,,,/VO;component/Images/DiagramDesigner/16x16/MassStorm.png"));
                }
                else if (value is ChicagoStorm)
                {
                    bmpImage = new BitmapImage(new Uri("pack://application:,,,/VO;component/Images/DiagramDesigner/16x16/ChicagoStorm.png"));
                }
            }
            catch (Exception ex)
            {
                // A missing resource is logged and the icon stays null instead of failing the
                // binding.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return bmpImage;
        }

        #region IValueConverter Members
        /// <summary>
        /// Convert values back
        /// </summary>
        /// <param name="value">The value object</param>
        /// <param name="targetType">Target type</param>
        /// <param name="parameter">Attached parameter</param>
        /// <param name="culture">Culture object</param>
        /// <returns>The Icon</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: an icon cannot be turned back into a storm entity.
            throw new NotImplementedException("Not Implemented");
        }
        #endregion
        #endregion
    }
}
