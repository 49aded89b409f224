/*
 * Names the routing models: steady flow, kinematic wave and dynamic wave.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum RoutingModel
    {
        SteadyFlow,
        KinematicWave,
        DynamicWave,
    }
}
