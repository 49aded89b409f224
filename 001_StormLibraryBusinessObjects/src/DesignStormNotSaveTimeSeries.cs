/*
 * A design storm type that adds no state of its own; both constructors pass straight through to
 * the DesignStorm copy constructor.
 */
using System;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class DesignStormNotSaveTimeSeries : DesignStorm
    {
        /// <summary>
        /// Chaining with null means a new storm and a copied storm both go through the same base
        /// constructor.
        /// </summary>
        public DesignStormNotSaveTimeSeries()
            : this(null)
        {

        }
        public DesignStormNotSaveTimeSeries(DesignStormNotSaveTimeSeries ExistingDesignStorm)
            : base(ExistingDesignStorm) { }

        public override void calculateTimeSeries()
        {
            throw new NotImplementedException();
        }

        public override int Order
        {
            get { throw new NotImplementedException(); }
        }

        protected override string TimeSeriesDataForeignKey
        {
            get { return string.Empty; }
        }
    }
}
