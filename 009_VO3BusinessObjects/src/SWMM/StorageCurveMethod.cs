using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    /// <summary>
    /// Storage curve given as a function or as a table.
    /// </summary>
    [TypeConverter(typeof(LocalizedEnumConverter))]
    /// <summary>
    /// Stoage curve type
    /// </summary>
    public enum StorageCurveMethod
    {
        Functional,
        Tabular
    }
}
