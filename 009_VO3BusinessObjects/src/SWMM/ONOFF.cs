/*
 * ON = 0 and OFF = 1, so the default is ON, not OFF.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ONOFF
    {
        ON,
        OFF
    }
}
