/*
 * Names the four seasons for water balance summaries, numbered Spring = 1 to Winter = 4.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum WaterBalanceSeasonType
    {
        Spring = 1,
        Summer,
        Fall,
        Winter
    }
}
