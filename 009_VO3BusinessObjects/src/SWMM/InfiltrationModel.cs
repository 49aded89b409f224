/*
 * Names the infiltration models: Horton, Green-Ampt and curve number.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum InfiltrationModel
    {
        Horton,
        GreenAmpt,
        CurveNumber,
    }
}
