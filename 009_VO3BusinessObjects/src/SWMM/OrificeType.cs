/*
 * Chooses SIDE or BOTTOM for an orifice; SIDE = 0 is the default.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum OrificeType
    {
        SIDE,
        BOTTOM,
    }
}
