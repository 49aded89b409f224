/*
 * Holds one timestamped value of a time series, tracked and serialized, with Value1 and Value2
 * both returning that value for IDateTimeValue.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using VALRENO;
using VO3.BusinessObjects.Interfaces;
using System.ComponentModel;
using System.Windows.Controls.WpfPropertyGrid.Metadata;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class TimeSeriesDataEntry : VALRENOObject, IDateTimeValue
    {
        /// <summary>
        /// The parameterless form leaves DateTime at its default and Value at 0.
        /// </summary>
        public TimeSeriesDataEntry()
        { }

        public TimeSeriesDataEntry(DateTime dateTime, double value)
        {
            _dateTime = dateTime;
            _value = value;
        }

        private DateTime _dateTime;

        [DataMember]
        [DisplayName("Date and Time")]
        [StringFormat("g")]
        public DateTime DateTime
        {
            get { return _dateTime; }
            set { SetModified(this, "DateTime", _dateTime, value); _dateTime = value; OnPropertyChanged("DateTime"); }
        }

        private double _value;

        [DataMember]
        [DisplayName("Value")]
        public double Value
        {
            get { return _value; }
            set { SetModified(this, "Value", _value, value); _value = value; OnPropertyChanged("Value"); }
        }

        /// <summary>
        /// This property is read-only and not a data member, so it is never serialized; Value2
        /// returns the same number.
        /// </summary>
        public double Value1
        {
            get { return Value; }
        }

        public double Value2
        {
            get { return Value; }
        }
    }
}
