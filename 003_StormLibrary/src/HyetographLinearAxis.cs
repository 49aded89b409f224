/*
 * A linear axis for hyetographs whose range always starts at 0. It ends at MaxTime when the
 * DataContext is a DesignStorm or StormOtthymo, and otherwise 10 units past the data maximum.
 * Values map linearly to pixels, measured from the range minimum.
 */
using StormLibrary.BusinessObjects;
using System;
using System.Linq;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using VO3.BusinessObjects.Data;

namespace StormLibrary
{
    public class HyetographLinearAxis: LinearAxis
    {
        protected override Range<IComparable> OverrideDataRange(Range<IComparable> range)
        {
            // The base result only matters in the fallback branch; both storm types ignore it.
            range = base.OverrideDataRange(range);
            DesignStorm designStorm = this.DataContext as DesignStorm;
            StormOtthymo stormOtthymo = this.DataContext as StormOtthymo;
            if (designStorm != null)
            {
                return new Range<double>(0, designStorm.MaxTime).ToComparableRange();
            }
            else if (stormOtthymo != null)
            {
                return new Range<double>(0, stormOtthymo.MaxTime).ToComparableRange();
            }
            else
            {
                Range<double> rangeDouble = range.ToDoubleRange();
                // For example, data reaching 45 gives an axis of 0–55.
                return new Range<double>(0, rangeDouble.Maximum + 10).ToComparableRange();
            }
        }

        protected override UnitValue GetPlotAreaCoordinate(object value, Range<IComparable> currentRange, double length)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (currentRange.HasData)
            {
                // Negative values are clamped to 0 before mapping.
                double plotValue = Math.Max(value.ToDouble(), 0.0);
                Range<double> range = currentRange.ToDoubleRange();
                // For example, a length of 301 over a 0–30 range gives 10 px per unit, so 12 maps
                // to 120.
                double usableLength = Math.Max(length - 1.0, 0.0);
                double rangeSpan = range.Maximum - range.Minimum;
                return new UnitValue(((plotValue - range.Minimum) * (usableLength / rangeSpan)), Unit.Pixels);
            }
            return UnitValue.NaN();
        }
    }
}
