/*
 * Names the interface file kinds, numbered by position from RAINFALL = 0 to OUTFLOWS = 5.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum FileType
    {
        RAINFALL,
        RUNOFF,
        RDII,
        HOTSTART,
        INFLOWS,
        OUTFLOWS,
    }
}
