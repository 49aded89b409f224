/*
 * Holds one timestamped value of a result series, as built by the output reader. Value1 and Value2
 * both return Value, so every reading gives the same number.
 */
using System;
using VO3.BusinessObjects.Interfaces;


namespace VO3.BusinessObjects.COtthymo
{
    public class ContinuousOtthymoTimeSeries : IDateTimeValue
    {
        private DateTime _dateTime;
        private double _value;



        #region IDateTimeValue Members

        public DateTime DateTime
        {
            get
            {
                return _dateTime;
            }
            set
            {
                _dateTime = value;
            }
        }

        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value= value;
            }
        }

        /// <summary>
        /// Read-only, with no storage of its own behind it.
        /// </summary>
        public double Value1
        {
            get
            {
                return Value;
            }
            
        }

        public double Value2
        {
            get
            {
                return Value1;
            }
        }

        #endregion
    }
}
