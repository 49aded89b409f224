/*
 * A date and value pair that implements IDateTimeValue for SWMM result series.
 */
using System;

namespace VO3.BusinessObjects.SWMM
{
    public class SWMMTimeSeries : VO3.BusinessObjects.Interfaces.IDateTimeValue
    {
        private DateTime _dateTime;
        private double _value;

        #region IDateTimeValue Members

        public DateTime DateTime
        {
            get { return _dateTime;}
            set { _dateTime = value;}
        }

        public double Value
        {
            get { return _value;}
            set { _value = value;}
        }

        #endregion

        /// <summary>
        /// Value1 and Value2 are read-only and both return Value.
        /// </summary>
        public double Value1
        {
            get { return Value; }
        }

        public double Value2
        {
            get { return Value1; }
        }
    }
}
