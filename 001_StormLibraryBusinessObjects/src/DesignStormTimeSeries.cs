/*
 * One design-storm reading whose time is stored as a whole number of minutes after a fixed start
 * (2000-01-01). It also exposes the time as an unsigned count, as a calendar DateTime and, through
 * IDataWithTimeStamp, as text. Every setter keeps the minute count and the cached DateTime in step
 * and raises change notices for all three forms. A row can belong to a read storm or to a
 * manual-input storm through the matching foreign key.
 */
using System;
using VO3.BusinessObjects;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using VO3.BusinessObjects.Data;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class DesignStormTimeSeries : StormTimeSeries, IDataWithTimeStamp
    {
        public static DateTime STARTING_TIME = new DateTime(2000, 1, 1);
        /// <summary>
        /// A cached calendar form of the minute offset; MinValue means it has not been computed
        /// yet.
        /// </summary>
        private DateTime _datetime_datetime = System.DateTime.MinValue;
        private int _datetime_int = 0;

        #region foreign keys
        public long? DesignStormReadId { get; set; }
        public long? DesignStormManualInputId { get; set; }
        #endregion
        #region objects
        public virtual DesignStormRead DesignStormRead { get; set; }
        public virtual DesignStormManualInput DesignStormManualInput { get; set; }
        #endregion
        #region constructor
        public DesignStormTimeSeries()
        {
        }
        #endregion
        #region properties
        public int DateTime
        {
            get
            {
                return _datetime_int;
            }
            set
            {
                // Setting an equal value returns early, so listeners such as the manual storm's
                // step recalculation do not run again.
                if (_datetime_int == value)
                    return;
                _datetime_int = value;
                // For example, 90 minutes gives 2000-01-01 01:30.
                _datetime_datetime = STARTING_TIME.AddMinutes(_datetime_int);
                OnPropertyChanged("DateTime");
                OnPropertyChanged("DateTime_uint");
                OnPropertyChanged("DateTime_DateTime");
            }
        }
        [NotMapped]
        public uint DateTime_uint
        {
            get { return (uint)DateTime; }
            set { DateTime = Convert.ToInt32(value); }
        }
        [NotMapped]
        public DateTime DateTime_DateTime
        {
            get
            {
                // A row whose minute count was never set through the setter still has the MinValue
                // cache, so it is computed here on first read.
                if (_datetime_datetime == System.DateTime.MinValue)
                    _datetime_datetime = STARTING_TIME.AddMinutes(this.DateTime);
                return _datetime_datetime;
            }
            set
            {
                if (value.Equals(_datetime_datetime))
                    return;
                _datetime_datetime = value; ;

                // Convert.ToInt32 rounds fractional minutes, so 2000-01-01 02:00 maps back to 120.
                _datetime_int = Convert.ToInt32(value.Subtract(STARTING_TIME).TotalMinutes);
                OnPropertyChanged("DateTime_DateTime");
                OnPropertyChanged("DateTime");
                OnPropertyChanged("DateTime_uint");
            }
        }
        /// <summary>
        /// The stored form of this reading's time is its minute offset.
        /// </summary>
        string IDataWithTimeStamp.DateTime
        {
            get { return DateTime.ToString(); }
            // Convert.ToInt32 parses the text as a minute count and throws for text that is not a
            // whole number.
            set { DateTime = Convert.ToInt32(value); }
        }
        [NotMapped]
        public double Value1 { get { return Amount; } }
        [NotMapped]
        public double Value2 { get { return Amount; } }


        #endregion


    }
}
