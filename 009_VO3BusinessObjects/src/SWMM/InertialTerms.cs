/*
 * Chooses whether inertial terms are kept, dampened or ignored.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum InertialTerms
    {
        Keep,
        Dampen,
        Ignore,
    }
}
