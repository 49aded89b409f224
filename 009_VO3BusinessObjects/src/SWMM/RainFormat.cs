/*
 * Names the rain data formats: INTENSITY, VOLUME or CUMULATIVE.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum RainFormat
    {
        INTENSITY,
        VOLUME,
        CUMULATIVE,
    }
}
