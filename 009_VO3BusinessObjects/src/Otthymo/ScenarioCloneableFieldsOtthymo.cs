using System.ComponentModel;

namespace VO3.BusinessObjects
{
    /// <summary>
    /// Otthymo counterpart of the SWMM and Qualhymo cloneable lists; an Otthymo scenario copy
    /// carries over nothing beyond the base fields.
    /// </summary>
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ScenarioCloneableFieldsOtthymo
    {
    }
}
