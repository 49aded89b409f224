/*
 * Names the five outfall types, Free = 0 through TimeSeries = 4.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum OutfallType
    {
        Free,
        Normal,
        Fixed,
        Tidal,
        TimeSeries,
    }
}
