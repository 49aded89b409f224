/*
 * Timestamped data with up to two values: IDataWithTimeStamp defines the contract, and
 * DataWithTimeStamp keeps the timestamp as text, its stored form, with a lazily parsed DateTime
 * beside it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace StormLibrary.BusinessObjects
{
    public interface IDataWithTimeStamp
    {
        string DateTime { get; set; }
        DateTime DateTime_DateTime { get; set; }
        double Value1 { get; }
        double Value2 { get; }

    }

    [Serializable]
    abstract public class DataWithTimeStamp : StormLibraryBase, IDataWithTimeStamp
    {
        public long Id { get; set; }



        private string _dateTime = "";
        public string DateTime
        {
            set
            {
                if (this._dateTime.Equals(value))
                    return;
                this._dateTime = value;
                // Clearing the cache to MinValue makes the next DateTime_DateTime read parse the
                // new text.
                _datetime_datetime = System.DateTime.MinValue;
                OnPropertyChanged("DateTime");
            }
            get
            {
                return _dateTime;
            }
        }

        private DateTime _datetime_datetime = System.DateTime.MinValue;
        [NotMapped]
        public DateTime DateTime_DateTime
        {
            set
            {
                // Compared by current-culture text, so a value whose text matches the stored
                // string is ignored.
                if (value.ToString().Equals(this.DateTime))
                    return;
                _datetime_datetime = value;
                this._dateTime = value.ToString();
                OnPropertyChanged("DateTime_DateTime");
                OnPropertyChanged("DateTime");
            }
            get
            {
                // MinValue marks "not parsed": unparsable text leaves the cache there, and the
                // text is parsed again on each read.
                if (_datetime_datetime == System.DateTime.MinValue)
                    System.DateTime.TryParse(DateTime, out _datetime_datetime);
                return _datetime_datetime;
            }
        }

        [NotMapped]
        abstract public double Value1  { get; }
        [NotMapped]
        abstract public double Value2  { get; }
    }
}
