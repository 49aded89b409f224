/*
 * Names the channel routing result series, covering flows, depth, velocity, volume, evaporation
 * and transmission loss, with no water quality members.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoRouteChannelResultType
    {
        Inflow,
        Outflow,
        WaterDepth,
        Velocity,
        Volume,
        Evaporation,
        TransmissionLoss,
    }
}
