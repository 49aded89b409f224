/*
 * Chooses whether supercritical flow is judged by slope, Froude number or both.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum SupercriticalFlowDefinition
    {
        Slope,
        FroudeNo,
        Both,
    }
}
