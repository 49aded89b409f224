/*
 * Chooses between data from an external file or data entered directly.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum DataEntry
    {
        ExternalFile,
        DirectDataEntry,
    }
}
