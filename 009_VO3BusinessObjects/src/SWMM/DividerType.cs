/*
 * Names the four divider types; Cutoff = 0 is the default.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum DividerType
    {
        Cutoff,
        Weir,
        Tabular,
        Overflow,
    }
}
