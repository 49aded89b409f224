/*
 * Holds one temperature reading, a timestamp with a minimum and a maximum. It maps them onto the
 * same Value, Value1 and Value2 properties that EvaporationTimeSeries exposes. Value returns the
 * minimum and ignores writes, Value1 gives the maximum and Value2 the minimum. A reading with Min
 * 2 and Max 9 therefore shows Value 2, Value1 9 and Value2 2.
 */
namespace VO3.BusinessObjects.Data
{
    using System;
    using System.ComponentModel;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Data.SQLite;
    using System.Runtime.Serialization;
    using System.Windows.Controls.WpfPropertyGrid.Metadata;
    using VO3.BusinessObjects.Interfaces;
    using ThirdParty.Logger;

    [Serializable]
    [DataContract(IsReference = true)]
    public class TemperatureTimeSeries : VALRENO.VALRENOObject, IDateTimeValue
    {
        #region Member Variables

        [DataMember]
        private DateTime _dateTime;

        [DataMember]
        private double _Min;

        [DataMember]
        private double _Max;

        #endregion

        #region Properties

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
                // Equal assignments are ignored here and in Min and Max, so PropertyChanged fires
                // only on a change.
                if (_dateTime == value) return;
                _dateTime = value;
                OnPropertyChanged("DateTime");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [System.ComponentModel.DisplayName("Min Temperature")]
        [DataMember]
        public double Min
        {
            get { return _Min; }
            set
            {
                if (_Min == value) return;
                _Min = value;
                OnPropertyChanged("Min");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [System.ComponentModel.DisplayName("Max Temperature")]
        [DataMember]
        public double Max
        {
            get { return _Max; }
            set
            {
                if (_Max == value) return;
                _Max = value;
                OnPropertyChanged("Max");
            }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public double Value
        {
            // Writes through Value are discarded, so Min and Max must be set directly.
            set
            {
            }
            get
            {
                return Min;
            }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public double Value1
        {
            get { return this.Max; }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public double Value2
        {
            get { return this.Min; }
        }

        #endregion       
    }
}
