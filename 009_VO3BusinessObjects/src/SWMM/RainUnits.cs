/*
 * Chooses rain units, IN = 0 or MM = 1.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    /// <summary>
    /// Rain Units
    /// </summary>
    public enum RainUnits
    {
        IN,
        MM,
    }
}
