using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Extention;

namespace VO3.Converters
{
    /// <summary>
    /// Gives the toolbox items of a scenario: one Image for each of its command types, whose Tag is
    /// the type name that the schematic's and the map's drops hand to GlyphFactory.
    /// </summary>
    public class ToolboxItemsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Scenario scenario = value as Scenario;
            if (scenario == null)
            {
                return null;
            }

            return (scenario.GetCommandTypes() ?? Enumerable.Empty<Type>()).Where(type => type != typeof(Glyph)).Select(type =>
            {
                Image image = new Image { Tag = type.FullName, ToolTip = type.GetName() };
                try
                {
                    image.Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/Images/VO/" + type.FullName + ".png"));
                }
                catch (Exception ex)
                {
                    // A missing image leaves the item without a picture; it still drags its type.
                    Logger.Log.Debug(ex);
                }
                return image;
            }).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
