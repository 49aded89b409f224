/*
 * Chooses a functional or tabular rating curve, each given against depth or head.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum RatingCurveMethod
    {
        FUNCTIONAL_DEPTH,
        TABULAR_DEPTH,
        FUNCTIONAL_HEAD,
        TABULAR_HEAD,
    }
}
