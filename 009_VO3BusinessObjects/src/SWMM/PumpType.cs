/*
 * Names the four pump types, Type1 = 0 through Type4 = 3.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum PumpType
    {
        Type1,
        Type2,
        Type3,
        Type4,
    }
}
