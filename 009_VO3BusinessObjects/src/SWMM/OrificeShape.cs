/*
 * Names the orifice shapes CIRCULAR = 0 and RECT_CLOSED = 1.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum OrificeShape
    {
        CIRCULAR,
        RECT_CLOSED,
    }
}
