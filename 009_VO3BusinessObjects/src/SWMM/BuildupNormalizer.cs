/*
 * Chooses whether buildup is normalized by AREA or by CURB.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum BuildupNormalizer
    {
        AREA,
        CURB,
    }
}
