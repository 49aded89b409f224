/*
 * A single timestamped value in a storm series. Its two stored members raise change notification,
 * and several read-only aliases return the same date or value under other names.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Windows.Controls.WpfPropertyGrid.Metadata;
using VO3.BusinessObjects.Interfaces;
using System.Data.Entity.Core.Objects.DataClasses;
using System.ComponentModel.DataAnnotations.Schema;
using VALRENO;

namespace VO3.BusinessObjects.Data
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class StormTimeSeries : VALRENOObject, IDateTimeValue
    {
        public StormTimeSeries()
        {

        }

        [DataMember]
        [DisplayName("Date and Time")]
        [StringFormat("g")]
        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                // An equal value returns early, so no PropertyChanged is raised and listeners see
                // only real changes.
                if (_dateTime == value)
                    return;

                _dateTime = value;
                OnPropertyChanged("DateTime");
            }
        }
        /// <summary>
        /// NotMapped keeps the aliases out of the database. DateTime_DateTime, Amount, Value1 and
        /// Value2 all read the same two backing fields.
        /// </summary>
        [NotMapped]
        public DateTime DateTime_DateTime
        {
            get { return _dateTime; }
        }
        [NotMapped]
        public double Amount
        {
            get { return Value; }
        }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        [DisplayName("Value")]
        public double Value
        {
            get { return _Value; }
            set
            {
                if (_Value == value)
                    return;

                _Value = value;
                OnPropertyChanged("Value");
            }
        }
        [NotMapped]
        public double Value1
        {
            get
            {
                return Value;
            }
        }
        [NotMapped]
        public double Value2
        {
            get
            {
                return Value;
            }
        }

        /// <summary>
        /// The backing fields carry DataMember too, so both they and the properties are part of the
        /// data contract.
        /// </summary>
        [DataMember]
        private DateTime _dateTime;
        [DataMember]
        private double _Value;
    }
}
