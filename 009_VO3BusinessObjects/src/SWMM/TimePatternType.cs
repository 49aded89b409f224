/*
 * Names the time pattern kinds: monthly, daily, hourly and weekend.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum TimePatternType
    {
        Monthly,
        Daily,
        Hourly,
        Weekend,
    }
}
