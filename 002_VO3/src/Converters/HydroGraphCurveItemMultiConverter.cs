/*
 * Decides whether a hydrograph curve is shown for the Glyph or InputFile passed as the binding
 * parameter, and writes that result to the curve's IsVisible as a side effect of conversion. It
 * expects values[1] to be a SimulationRun and values[2] a CurveItem; otherwise it returns true and
 * touches no curve. The parameter's IsSelected flag may also be set here, so conversion both reads
 * and changes selection state.
 */
using System;
using System.Linq;
using System.Windows.Data;
using VO3.BusinessObjects;
using ZedGraph;

namespace VO3.Converters
{
    /// <summary>
    /// Converts Hydro Graph By Curve Item
    /// </summary>
    public class HydroGraphCurveItemMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts the object
        /// </summary>
        /// <param name="values">The values param</param>
        /// <param name="targetType">The targetType param</param>
        /// <param name="parameter">The parameter param</param>
        /// <param name="culture">The culture param</param>
        /// <returns>Returns the object</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Starting at true means a null values[0], or values that do not match the expected
            // shape, leave the curve visible.
            bool result = true;
            if (values.Count() >= 3
                && values[1] is SimulationRun && values[2] is CurveItem && (parameter is InputFile || parameter is Glyph))
            {
                if (values[0] != null)
                {
                    if (parameter is Glyph)
                    {
                        // Once a Glyph is selected it stays selected and its curve visible; this
                        // only changes IsSelected from false, to whether values[0] is the very
                        // same object as the parameter (reference equality).
                        if ((parameter as Glyph).IsSelected == false)
                        {
                            result = (parameter as Glyph).IsSelected = values[0] == parameter;
                        }
                        else
                        {
                            result = true;
                        }
                    }
                    else if (parameter is InputFile)
                    {
                        if ((parameter as InputFile).IsSelected == false)
                        {
                            result = (parameter as InputFile).IsSelected = values[0] == parameter;
                        }
                        else
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        result = values[0] == parameter;
                    }
                }
                (values[2] as CurveItem).IsVisible = result;
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
