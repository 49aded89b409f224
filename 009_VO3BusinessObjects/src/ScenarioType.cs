/*
 * Names the scenario kinds Treeview, GISAndTreeview and Undefined; Treeview = 0 is the default,
 * not Undefined.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ScenarioType
    {
        Treeview,
        GISAndTreeview,
        Undefined,
    }
}
