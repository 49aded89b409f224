/*
 * Names where internally routed flow goes: OUTLET, IMPERVIOUS or PERVIOUS.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum InternalRouting
    {
        OUTLET,
        IMPERVIOUS,
        PERVIOUS,
    }
}
