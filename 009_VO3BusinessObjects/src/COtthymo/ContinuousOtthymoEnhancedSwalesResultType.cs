/*
 * Names the enhanced swale result series; unlike the bioretention list it has no
 * evapotranspiration or soil moisture member, and it runs from Inflow = 0 to AverageTP = 8.
 */
using System;
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    /// <summary>
    /// Result Type for ENHANCED SWALE Reservoir
    /// </summary>
    public enum ContinuousOtthymoEnhancedSwalesResultType
    {
        Inflow,
        Outflow,
        Overflow,
        VolumeofWaterStored,
        PondVolumeofWaterStored,
        Infiltration,
        Underdrainflow,
        AverageTSS,
        AverageTP,
    }
}
