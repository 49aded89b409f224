/*
 * Edits one cell of the shape-to-attribute mapping. Convert takes the shape, the mapping and the
 * attribute name from three bound values and keeps them on the instance. ConvertBack then writes
 * the entered text into mapping[shape][attribute].
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using VO3.BusinessObjects.SWMM;

namespace VO3.GIS.Converters
{
    public class PipeShapeAttributeMappingConverter : IMultiValueConverter
    {
        private Dictionary<PipeShape, Dictionary<string, string>> _shapeAttributeMapping = null;
        public Dictionary<PipeShape, Dictionary<string, string>> ShapeAttributeMapping
        {
            get { return _shapeAttributeMapping; }
        }

        public PipeShape Shape { get; set; }
        public string Attribute { get; set; }
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {

                // If any of the three values is null, nothing is stored and the target from an
                // earlier Convert stays in effect.
                if (values[0] != null && values[1] != null && values[2] != null)
                {
                    Shape = (PipeShape)values[0];
                    // A values[1] of another type stores null here, and later ConvertBack calls
                    // then fail and are only logged.
                    _shapeAttributeMapping = values[1] as Dictionary<PipeShape, Dictionary<string, string>>;
                    Attribute = values[2].ToString();
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {

            try
            {
                if (value != null)
                {
                    // The shape must already be a key, or a KeyNotFoundException is logged; the
                    // attribute key is added if missing, because the dictionary indexer's setter
                    // inserts.
                    _shapeAttributeMapping[Shape][Attribute] = value.ToString();
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return null;

        }

    }
}
