/*
 * Converter that supplies the array of field enum values to offer when plotting calibration data
 * for a bound object. The array is chosen by whether the object is a subcatchment, a link or a
 * node. Any other value, including null or a glyph of another kind, yields null.
 */
using System;
using System.Windows.Data;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydrology;


namespace VO3.Windows.SWMM.Converters
{
    public class PlotCalibrationDataParameterConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            Array ret = null;

            // Values that are not glyphs skip the type tests and return null.
            if (value is Glyph)
            {

                if (value is Subcatchment)
                {
                    ret = Enum.GetValues(typeof(SubcatchmentFields));
                }
                else if (value is Link)
                {
                    ret = Enum.GetValues(typeof(LinkFields));
                }
                else if (value is Node)
                {
                    ret = Enum.GetValues(typeof(NodeFields));
                }
            }
            return ret;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
