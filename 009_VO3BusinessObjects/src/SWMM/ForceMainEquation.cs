/*
 * Chooses the force main friction equation; HazenWilliams = 0 is the default.
 */
using System.ComponentModel;

namespace  VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ForceMainEquation
    {
        HazenWilliams,
        DarcyWeisbach,
    }
}
