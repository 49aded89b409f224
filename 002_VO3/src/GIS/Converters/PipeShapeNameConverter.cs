/*
 * Finds the name mapped to a pipe shape by reverse lookup in a name-to-shape dictionary. It
 * returns the first key whose value equals values[0], in the dictionary's enumeration order. When
 * nothing matches or the inputs are missing or mistyped, it returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using VO3.BusinessObjects.SWMM;

namespace VO3.GIS.Converters
{
    public class PipeShapeNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string name = string.Empty;
            try
            {
                PipeShape shape = (PipeShape)values[0];
                Dictionary<string, PipeShape> layerShapeMapping = values[1] as Dictionary<string, PipeShape>;
                // PipeShapeMappingConverter removes a shape's older names when it stores a new
                // one, so at most one key per shape is expected here.
                if(layerShapeMapping!=null && layerShapeMapping.ContainsValue(shape))
                {
                    foreach (string str in layerShapeMapping.Keys)
                    {
                        if (layerShapeMapping[str] == shape) { name = str; break; }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return name;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
