/*
 * Lists the Flow, TSS and TP result series of an AddHyd element, with text conversion through
 * LocalizedEnumConverter.
 */
using System.ComponentModel;
namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoAddHydResultType
    {
        Flow,
        TSS,
        TP,
    }
}
