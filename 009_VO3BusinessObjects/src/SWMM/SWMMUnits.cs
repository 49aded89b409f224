/*
 * Names the six flow unit choices, CFS = 0 through MLD = 5.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum SWMMUnits
    {
        CFS,
        GPM,
        MGD,
        CMS,
        LPS,
        MLD,
    }
}
