/*
 * Names the buildup function choices, with NONE = 0 as the default.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum BuildupFunction
    {
        NONE,
        POW,
        EXP,
        SAT,
        EXT,
    }
}
