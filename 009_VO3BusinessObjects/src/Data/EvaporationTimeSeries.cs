/*
 * Holds one evaporation reading, a timestamp with a single value, as the row type that Evaporation
 * reads from and writes to the EvaporationTimeSeries table. Amount, Value1 and Value2 all return
 * Value, so any code reading one of them sees the same number. Setters raise PropertyChanged only
 * when the stored value actually changes.
 */
namespace VO3.BusinessObjects.Data
{
    using System;
    using System.ComponentModel;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Windows.Controls.WpfPropertyGrid.Metadata;
    using VO3.BusinessObjects.Interfaces;

    [Serializable]
    [DataContract(IsReference = true)]
    public class EvaporationTimeSeries : VALRENO.VALRENOObject, IDateTimeValue
    {
        #region Member Variables

        [DataMember]
        private DateTime _dateTime;

        [DataMember]
        private double _Value;

        #endregion

        #region Properties

        /// <summary>
        /// Read-only alias of DateTime. It is marked NotMapped and has no DataMember, so it is
        /// neither mapped nor serialized separately.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public DateTime DateTime_DateTime { get { return _dateTime; } }

        [System.ComponentModel.DisplayName("Date and Time")]
        [DataMember]
        [StringFormatAttribute("g")]
        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                // Assigning an equal value is ignored, so PropertyChanged fires only on a real
                // change; Value behaves the same way.
                if (_dateTime == value) return;
                _dateTime = value;
                OnPropertyChanged("DateTime");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [System.ComponentModel.DisplayName("Value")]
        [DataMember]
        public double Value
        {
            get { return _Value; }
            set
            {
                if (_Value == value) return;
                _Value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// There is only one stored number. For example, Value 3.2 reads back as 3.2 from Amount,
        /// Value1 and Value2 alike.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public double Amount
        {
            get { return this.Value; }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public double Value1
        {
            get { return this.Value; }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public double Value2
        {
            get { return this.Value; }
        }
        #endregion       
    }
}
