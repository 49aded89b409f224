/*
 * Names the link result fields: flow, depth, velocity, volume and capacity.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum LinkFields
    {
        Flow,
        Depth,
        Velocity,
        Volume,
        Capacity,
    }
}
