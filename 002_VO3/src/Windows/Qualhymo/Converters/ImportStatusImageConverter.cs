/*
 * Turns an import status into one of three images for display through data binding. Convert parses
 * the string form of the incoming value as ImportFileStatus, so both an enum value and its name
 * work. Parsing, Valid and Invalid each map to a fixed image. Any other status gives null. A
 * failure, such as a null value or an unknown name, is logged at debug level and also gives null.
 * Only one-way binding is supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using ThirdParty.Logger;

namespace VO3.Windows.Qualhymo.Converters
{
    /// <summary>
    /// Converts the ImportFileStatus enumeration to BitmapImage
    /// </summary>
    public class ImportStatusImageConverter : IValueConverter
    {
        /// <summary>
        /// The images are loaded once for each converter instance and shared by every conversion it
        /// performs.
        /// </summary>
        BitmapImage _waitThrobberImage = new BitmapImage(new Uri("pack://application:,,,/VO;component/Images/wait.gif"));
        BitmapImage _validImage = new BitmapImage(new Uri("pack://application:,,,/VO;component/Images/Simulation/validation.png"));
        BitmapImage _invalidImage = new BitmapImage(new Uri("pack://application:,,,/VO;component/Images/VO/error.png"));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BitmapImage result = null;

            try
            {
                ImportFileStatus status = (ImportFileStatus)Enum.Parse(typeof(ImportFileStatus), value.ToString());

                if (status == ImportFileStatus.Parsing)
                {
                    result = _waitThrobberImage;
                }
                else if (status == ImportFileStatus.Valid)
                {
                    result = _validImage;
                }
                else if (status == ImportFileStatus.Invalid)
                {
                    result = _invalidImage;
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws because the converter only supports one-way binding; an image cannot be
            // turned back into a status.
            throw new NotSupportedException();
        }
    }
}
