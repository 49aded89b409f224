/*
 * Chooses whether an inflow is given as CONCEN or MASS; CONCEN = 0 is the default.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum InflowType
    {
        CONCEN,
        MASS,
    }
}
