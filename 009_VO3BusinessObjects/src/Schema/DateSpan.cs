/*
 * Holds the start and end dates of a period. Each setter ignores an assignment equal to the
 * current value; otherwise it records the change with SetModified, stores the new date and raises
 * PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.GIS.Calculation;
using VALRENO.Common.Metadata;
using VALRENO;

namespace VO3.BusinessObjects.Schema
{
    [DataContract]
    public class DateSpan : VALRENOObject, INotifyPropertyChanged
    {

        #region Fields
        private DateTime _startDateField;

        private DateTime _endDateField;

        #endregion

        #region Properties

        [DisplayName("START")]
        [Description("Start Date")]
        [DataMember]
        public DateTime StartDate
        {
            get { return this._startDateField; }
            set
            {
                // DateTime.Equals compares only ticks, so the same clock time with a different
                // Kind counts as unchanged and is not stored.
                if ((this._startDateField.Equals(value) != true))
                {
                    SetModified(_startDateField, value);
                    this._startDateField = value;
                    this.OnPropertyChanged("StartDate");
                    
                }
            }
        }

        [DisplayName("END")]
        [Description("End Date")]
        [DataMember]
        public DateTime EndDate
        {
            get { return this._endDateField; }
            set
            {
                // This is the same guard as in StartDate: when a binding writes back an unchanged
                // date, SetModified is not called and no event is raised.
                if ((this._endDateField.Equals(value) != true))
                {
                    SetModified(_endDateField, value);
                    this._endDateField = value;
                    this.OnPropertyChanged("EndDate");
                   
                }
            }
        }

        #endregion
    }


}
