/*
 * One flow reading linked to a MonitoredFlow through MonitoredFlowId.
 */
using System;
using VO3.BusinessObjects;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class MonitoredFlowTimeSeries : DataWithTimeStamp
    {
        #region foreign keys
        public long? MonitoredFlowId { get; set; }
        #endregion

        #region objects
        public virtual MonitoredFlow MonitoredFlow { get; set; }
        #endregion

        #region constructor
        public MonitoredFlowTimeSeries()
        {
        }
        #endregion

        #region properties
        private double _Amount;

        public double Amount
        {
            get { return _Amount; }
            // Unlike the design-storm setters, this raises Amount on every set, even when the
            // value has not changed.
            set
            {
                _Amount = value;
                OnPropertyChanged("Amount");
            }
        }

        /// <summary>
        /// Flow readings carry a single figure, so Value1 and Value2 both report Amount.
        /// </summary>
        public override double Value1 { get { return Amount; } }
        public override double Value2 { get { return Amount; } }
        #endregion 
    }
}
