/*
 * One timestamped evaporation reading linked to its MonitoredEvaporation by id and navigation
 * property. The single Amount is returned as both Value1 and Value2, so code reading the two-value
 * interface gets the same number twice.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class MonitoredEvaporationTimeSeries : DataWithTimeStamp
    {
        #region Properties
        public long? MonitoredEvaporationId
        { get; set; }


        public virtual MonitoredEvaporation MonitoredEvaporation { get; set; }

        private double _Amount = 0;
        public double Amount
        {
            set
            {
                // Unlike the timestamp, Amount notifies on every assignment, even when the value
                // is unchanged.
                _Amount = value;
                OnPropertyChanged("Amount");
            }
            get
            {
                return _Amount;
            }
        }

        #endregion

        public override double Value1
        {
            get
            {
                return this.Amount;
            }
        }

        public override double Value2
        {
            get
            {
                return this.Amount;
            }
        }
    }
}
