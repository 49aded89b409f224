/*
 * One timestamped rainfall reading owned by a MonitoredStorm, with a single Amount that serves as
 * both Value1 and Value2.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class MonitoredStormTimeSeries : DataWithTimeStamp
    {
        #region Properties
        public long? MonitoredStormId
        { get; set; }


        public virtual MonitoredStorm MonitoredStorm { get; set; }

        private double _Amount = 0;
        public double Amount
        {
            set
            {
                _Amount = value;
                OnPropertyChanged("Amount");
            }
            get
            {
                return _Amount;
            }
        }

        #endregion

        /// <summary>
        /// Value1 and Value2 are computed from Amount and marked NotMapped, so they are not stored
        /// as columns of their own.
        /// </summary>
        [NotMapped]
        public override double Value1
        {
            get
            {
                return this.Amount;
            }
        }

        [NotMapped]
        public override double Value2
        {
            get
            {
                return this.Amount;
            }
        }
    }
}
