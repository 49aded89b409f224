/*
 * Names the 26 cross-section shapes, numbered by position from NONE = 0 to DUMMY = 25; NONE is
 * therefore the default, and inserting a shape renumbers every shape after it, for example CUSTOM
 * = 24.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum PipeShape
    {
        NONE,
        CIRCULAR,
        FORCE_MAIN,
        FILLED_CIRCULAR,
        RECT_CLOSED,
        RECT_OPEN,
        TRAPEZOIDAL,
        TRIANGULAR,
        HORIZ_ELLIPSE,
        VERT_ELLIPSE,
        ARCH,
        PARABOLIC,
        POWER,
        RECT_TRIANGULAR,
        RECT_ROUND,
        MODBASKETHANDLE,
        EGG,
        HORSESHOE,
        GOTHIC,
        CATENARY,
        SEMIELLIPTICAL,
        BASKETHANDLE,
        SEMICIRCULAR,
        IRREGULAR,
        CUSTOM,
        DUMMY,
    }
}
