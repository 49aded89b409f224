/*
 * Lists the rain gauge recording intervals, with each value set to the interval length in minutes
 * except ONE_MINUTE.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    /// <summary>
    /// Rain Gauge Time Interval
    /// </summary>
    public enum RainGaugeTimeInterval
    {
        /// <summary>
        /// ONE_MINUTE = 0, so it is also the value of a zero-initialized field.
        /// </summary>
        ONE_MINUTE = 00 /* 00:01 */ ,
        FIVE_MINUTES = 5 /* 00:05 */ ,
        TEN_MINUTES = 10 /* 00:10 */ ,
        FIFTEEN_MINUTES = 15 /* 00:15 */ ,
        TWENTY_MINUTES = 20 /* 00:20 */ ,
        THIRTY_MINUTES = 30 /* 00:30 */ ,
        ONE_HOUR = 60 /* 01:00 */ ,
        SIX_HOURS = 360 /* 06:00 */ ,
        TWELVE_HOURS = 720 /* 12:00 */ ,
        /// <summary>
        /// 24 hours × 60 minutes gives 1440.
        /// </summary>
        ONE_DAY = 1440 /* 24:00 */ ,
    }
}
