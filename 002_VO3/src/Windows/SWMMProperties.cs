/*
 * Lists sixteen kinds of SWMM property collection, such as aquifers, curves, time series and
 * pollutants, in one enum.
 */
using VO3.Converters;

namespace VO3.Windows
{
    public enum SWMMProperties
    {
        Aquifers,
        SnowPacks,
        UnitHydrographs,
        LIDControls,
        Transects,
        LandUses,
        Pollutants,
        TimeSeries,
        TimePatterns,
        RatingCurves,
        ShapeCurves,
        ControlCurves,
        DiversionCurves,
        PumpCurves,
        StorageCurves,
        TidalCurves
    }
}
