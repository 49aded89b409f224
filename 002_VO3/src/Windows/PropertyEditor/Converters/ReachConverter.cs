/*
 * Gives a property editor the source list of a bound Reach: the parameter "Distributed" selects
 * DistributedSources, and any other parameter selects HeadwaterSources. Failures inside the lookup
 * are logged and give null; ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Qualhymo.Commands;

namespace VO3.Windows.PropertyEditor.Converters
{
    public class ReachConverter : IValueConverter
    {
        public object Convert(object values, Type targetType, object parameter, CultureInfo culture)
        {
            System.Collections.ObjectModel.ObservableCollection<Glyph> sources = null;

            var reach = (Reach)values;

            try
            {
                if (values != null)
                {
                    // The match is exact and case-sensitive, so "distributed" selects the
                    // headwater list; a null parameter throws inside the try, is logged, and
                    // leaves null as the result.
                    if (parameter.ToString().Equals("Distributed"))
                    {
                        //Distributed
                        sources = reach.DistributedSources;
                    }
                    else
                    {
                        //Headwater Source
                        sources = reach.HeadwaterSources;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return sources;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
