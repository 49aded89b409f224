/*
 * Names the five LID control types, from BioRetentionCell = 0 to VegetativeSwale = 4.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum LIDType
    {
        BioRetentionCell,
        InfiltrationTrench,
        PorousPavement,
        RainBarrel,
        VegetativeSwale,
    }
}
