/*
 * Chooses whether an interface file is used or saved.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum InterfaceFileOption
    {
        USE,
        SAVE
    }
}
