/*
 * Chooses whether link offsets are given as depths or elevations.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum LinkOffsets
    {
        Depth,
        Elevation,
    }
}
