/*
 * Lists the attribute names set up for one pipe shape. values[0] is the shape and values[1] a
 * dictionary from shape to an attribute-to-value dictionary; the result is a new list of the inner
 * keys, so later changes to the dictionary do not alter it. An absent shape, a null or mistyped
 * input, or fewer than two values gives an empty list, and any exception is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using VO3.BusinessObjects.SWMM;

namespace VO3.GIS.Converters
{
    public class PipeShapeAttributeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<string> attribtues = new List<string>();
            try
            {
                if (values[0] != null && values[1] != null)
                {
                    Dictionary<PipeShape, Dictionary<string, string>> shapeArrtibutesMapping = values[1] as Dictionary<PipeShape, Dictionary<string, string>>;
                    if (shapeArrtibutesMapping != null && shapeArrtibutesMapping.ContainsKey((PipeShape)values[0]))
                    {
                        attribtues = shapeArrtibutesMapping[(PipeShape)values[0]].Keys.ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return attribtues;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
