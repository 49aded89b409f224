/*
 * One timestamped temperature reading with Min and Max, linked to its MonitoredTemperature by id
 * and navigation property; both setters notify on every assignment.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class MonitoredTemperatureTimeSeries : DataWithTimeStamp
    {
        #region Properties
        public long? MonitoredTemperatureId
        { get; set; }


        public virtual MonitoredTemperature MonitoredTemperature { get; set; }

        private double _min = 0;
        public double Min
        {
            set
            {
                _min = value;
                OnPropertyChanged("Min");
            }
            get
            {
                return _min;
            }
        }

        private double _max = 0;
        public double Max
        {
            set
            {
                _max = value;
                OnPropertyChanged("Max");
            }
            get
            {
                return _max;
            }
        }

        #endregion

        /// <summary>
        /// Value1 is Max and Value2 is Min; toTemperatureGroupTemperature relies on this order when
        /// it copies readings into the VO3 Max and Min.
        /// </summary>
        public override double Value1
        {
            get
            {
                return this.Max;
            }
        }

        public override double Value2
        {
            get
            {
                return this.Min;
            }
        }
    }
}
