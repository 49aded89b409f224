/*
 * Names the node result fields, from Depth = 0 to Flooding = 5.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum NodeFields
    {
        Depth,
        Head,
        Volume,
        LateralInflow,
        TotalInflow,
        Flooding,
    }
}
