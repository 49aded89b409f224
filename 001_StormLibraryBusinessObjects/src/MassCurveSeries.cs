/*
 * One point of a design storm's cumulative mass curve, stored with its Order and a Value between 0
 * and 1. The Value setter validates instead of throwing: a rejected value leaves the stored one
 * unchanged and only writes a message into _errors under "Value". Checks run in order: range, no
 * change, then position between the neighbouring points in the owning DesignStormMass list. An
 * accepted value is reported through OnPropertyChanged and makes the owner recalculate its time
 * series.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class MassCurveSeries : StormLibraryBase
    {
        #region Properties

        public long Id { get; set; }

        public int Order
        { get; set; }

        private double _value = 0;

        public double Value
        {
            get
            {
                return _value;
            }

            set
            {
                // The key is created if absent and then cleared, so an earlier error disappears
                // once a valid or unchanged value is set.
                if (!_errors.ContainsKey("Value"))
                    _errors.Add("Value", string.Empty);

                _errors["Value"] = string.Empty;

                //Temporal distribution value must be between 0 and 1.
                if (value > 1 || value < 0)
                {
                    _errors["Value"] = "The mass curve should be between 0 and 1.";
                    return;
                }

                // An unchanged value returns after the error is cleared but before the owner
                // recalculates.
                if (_value == value)
                    return;

                //the value must lie between its neighbours
                if(this.DesignStormMass != null)
                {
                    int index = this.DesignStormMass.MassCurveSeries.IndexOf(this);
                    // A point not found in its owner's list skips the neighbour check.
                    if (index > -1)
                    {
                        // The first point is bounded below by 0 and the last above by 1. The
                        // bounds are strict except that the last point may reach 1, so the curve must rise at every step; with neighbours
                        // 0.2 and 0.5, only values above 0.2 and below 0.5 are accepted.
                        int preIndex = index - 1;
                        double preValue = 0;
                        if (preIndex >= 0 && preIndex < this.DesignStormMass.MassCurveSeries.Count)
                            preValue = this.DesignStormMass.MassCurveSeries[preIndex].Value;

                        int nextIndex = index + 1;
                        double nextValue = 1;
                        if (nextIndex >= 0 && nextIndex < this.DesignStormMass.MassCurveSeries.Count)
                            nextValue = this.DesignStormMass.MassCurveSeries[nextIndex].Value;

                        // For the first point with a next value of 0.3 the bounds are 0 and 0.3,
                        // so 0 itself is rejected because value <= preValue.
                        if ((nextIndex < this.DesignStormMass.MassCurveSeries.Count ? value >= nextValue : value > nextValue) || value <= preValue)
                        {
                            _errors["Value"] = string.Format("The given mass curve should be between {0} and {1}.", preValue, nextValue);
                            return;
                        }
                    }
                }

                this._value = value;

                OnPropertyChanged("Value");

                if(this.DesignStormMass != null)
                    this.DesignStormMass.calculateTimeSeries();
                
            }
        }

        public long? DesignStormMassId { get; set; }
        public virtual DesignStormMass DesignStormMass { get; set; }


        #endregion

        public override string ToString()
        {
            return string.Format("{0},{1}", this.Order, this.Value);
        }

        public MassCurveSeries()
        {
            
        }
    }

}
