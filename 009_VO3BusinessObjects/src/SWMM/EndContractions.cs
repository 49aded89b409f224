/*
 * Counts end contractions as Zero, One or Two, whose numeric values are 0, 1 and 2.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum EndContractions
    {
        Zero,
        One,
        Two,
    }
}
