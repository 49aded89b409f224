/*
 * Generates a Chicago design storm from an IDF curve. calculateTimeSeries creates one slot per
 * time step and puts the peak intensity in the slot nearest PeakRatio of the duration. It fills
 * the earlier slots walking backwards and the later slots walking forwards, then scales every slot
 * by PercentageChange. Changing PeakRatio or PercentageChange recomputes the series at once.
 * toRainGroupStorm and toResourceLibraryStorm copy the curve parameters and the peak ratio to and
 * from a StormOtthymo.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VALRENO.Common.Metadata;
using PropertyOrderAttribute = System.Windows.Controls.WpfPropertyGrid.PropertyOrderAttribute;

#endregion

namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// Chicago DesignStorms
    /// </summary>
    [Serializable]
    public class DesignStormChicago : DesignStormIDF
    {
        /// <summary>
        /// The default 0.333 places the peak about one third of the way through the storm.
        /// </summary>
        private double _peakRatio = 0.333; //ratio of time to peak to total 
        /// <summary>
        /// Kept between -50 and 50 by the setter; 0 leaves computed intensities unchanged.
        /// </summary>
        private int _percentageChange;
        /// <summary>
        /// Main construct
        /// </summary>
        public DesignStormChicago() : this(null) { }

        /// <summary>
        /// Copies the curve's coefficients into the inherited fields and sets step, duration and
        /// ratio; the series is not computed here.
        /// </summary>
        public DesignStormChicago(IDFCurve curve, int timeStepMinute, int totalDurationHour, double peakRatio)
        {
            this.DesignStormType = DesignStormType.Chicago;
            _A = curve.A;
            _B = curve.B;
            _C = curve.C;
            _timeStepMinute = timeStepMinute;
            _totalDurationHour = totalDurationHour;
            _peakRatio = peakRatio;
        }

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ExistingChicago">The existing chicago.</param>
        public DesignStormChicago(DesignStormChicago ExistingChicago)
            : base(ExistingChicago)
        {
            this.DesignStormType = DesignStormType.Chicago;
            if (ExistingChicago == null)
            {
                return;
            }
            // Goes through the setter, so a ratio different from the current one triggers
            // calculateTimeSeries.
            PeakRatio = ExistingChicago.PeakRatio;
        }
        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets peak ratio
        /// Ratio of time to peak to total duration
        /// </summary>
        /// <value>The peak ratio.</value>
        [DisplayName("Peak Ratio"), Description("Ratio of time to peak to total duration"), PropertyOrderAttribute(7),
        NumberRange(0, 1, 0.1)]
        public double PeakRatio
        {
            get { return _peakRatio; }
            set
            {
                if (_peakRatio == value)
                {
                    return;
                }
                _peakRatio = value;
                OnPropertyChanged("PeakRatio");
                calculateTimeSeries();
            }
        }

        /// <summary>
        /// Gets or sets the percentage change.
        /// </summary>
        /// <value>The percentage change.</value>
        [DisplayName("Percentage Change (%)")
        , Description("Change the standard values by given percentage."),
        NumberRange(-50, 50, 5), Browsable(false)]
        public int PercentageChange
        {
            get { return _percentageChange; }
            set
            {
                if (_percentageChange == value)
                {
                    return;
                }
                // Out-of-range values are dropped without notice, leaving the old value and series
                // in place.
                if (value < -50 || value > 50)
                {
                    return;
                }
                _percentageChange = value;
                OnPropertyChanged("PercentageChange");
                calculateTimeSeries();
            }
        }

        #endregion

        #region override function
        /// <summary>
        /// Returns a System.String that represents this instance.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(base.ToString());
            sb.AppendLine("----------------- Chicago  -----------------");
            sb.AppendLine(PeakRatio.ToString());
            return sb.ToString();
        }



        /// <summary>
        /// Calculates the time series.
        /// </summary>
        /// <returns></returns>
        override public void calculateTimeSeries()
        {
            // Without a curve there are no coefficients, so the existing series is left as it is.
            if (IDFCurve == null)
            {
                return;
            }

            // Example used below: 4 hours with a 10-minute step and ratio 0.333 gives 240 total
            // minutes.
            var _intTotalMins = Convert.ToInt32(Math.Floor(TotalDurationHour * 60 + 0.5));
            // One-based peak slot: round(240 * 0.333 / 10) = round(7.99) = 8, so the peak is index
            // 7 at 70 minutes; the minimum of 1 keeps the peak index from going negative.
            var _intTt = Math.Max(1, Convert.ToInt32(Math.Floor(_intTotalMins * PeakRatio / TimeStepMinute + 0.5)));
            // _intTotalMins / TimeStepMinute is integer division, so the remainder is dropped
            // before rounding: 240/10 gives 24 slots, and 245/10 also gives 24.
            var _intDegTimes = Convert.ToInt32(Math.Floor(_intTotalMins / TimeStepMinute + 0.5m));

            var _dt = Convert.ToSingle(TimeStepMinute);
            var _peakRatio = Convert.ToSingle(PeakRatio);
            // After-peak bounds start at (1 - r) * dt and (1 - r) * dt + dt; dividing by (1 - r)
            // in the formula turns the first bound into dt.
            var _currentTimeBefore = (1 - _peakRatio) * _dt;
            var _currentTimeAfter = _currentTimeBefore + _dt;
            // Before-peak bounds start at r * dt and r * dt + dt; dividing by r turns the first
            // bound into dt, matching the peak slot's term.
            var _timeAfter = _dt * _peakRatio;
            var _timeBefore = _timeAfter + _dt;

            int _curtime;

            var _a = IDFCurve.A;
            var _b = IDFCurve.B;
            var _c = IDFCurve.C;
            if (_stormTimeSeries == null)
            {
                _stormTimeSeries = new ObservableCollection<IDataWithTimeStamp>();
            }
            // Cleared first, so a storm over the step limit ends with an empty series rather than
            // stale values.
            _stormTimeSeries.Clear();

            // More than 800 steps skips generation; e.g. 24 hours at 1 minute is 1440 steps and
            // leaves the series empty.
            if (Math.Floor(_intTotalMins / TimeStepMinute + 0.5m) <= 800)
            {
                //Generate Time
                for (int i = 0; i < _intDegTimes; i++)
                {
                    // Times are stored as whole minutes from the start: 0, 10, 20 and so on for a
                    // 10-minute step.
                    _curtime = TimeStepMinute * i;
                    _stormTimeSeries.Add(new DesignStormTimeSeries { DateTime = _curtime });
                }

                (_stormTimeSeries[_intTt - 1] as DesignStormTimeSeries).Amount = Convert.ToSingle(Math.Round(_a / (Math.Pow(_dt + _b, _c)), 4));

                // Walks back from the slot before the peak to the first slot; each intensity is
                // the difference of a*t/(t/r + b)^c at the slot's two bounding times, divided by
                // dt and rounded to 4 decimals.
                for (var i = _intTt - 2; i > -1; i--)
                {
                    (_stormTimeSeries[i] as DesignStormTimeSeries).Amount = Convert.ToSingle(Math.Round((1 / _dt) * (_a * _timeBefore) / (Math.Pow(_timeBefore / _peakRatio + _b, _c)) - (1 / _dt) * (_a * _timeAfter) / Math.Pow(_timeAfter / _peakRatio + _b, _c), 4));
                    // Both bounds move one step further from the peak for the next, earlier slot.
                    _timeAfter += _dt;
                    _timeBefore = _timeAfter + _dt;
                }

                // Walks forward from the slot after the peak to the end, using the same difference
                // with r replaced by 1 - r.
                for (var i = _intTt; i < _intDegTimes; i++)
                {
                    (_stormTimeSeries[i] as DesignStormTimeSeries).Amount = Convert.ToSingle(Math.Round((1 / _dt) * (_a * _currentTimeAfter) / (Math.Pow(_currentTimeAfter / (1 - _peakRatio) + _b, _c)) - (1 / _dt) * (_a * _currentTimeBefore) / (Math.Pow(_currentTimeBefore / (1 - _peakRatio) + _b, _c)), 4));
                    _currentTimeBefore += _dt;
                    _currentTimeAfter += _dt;
                }
            }
            // Applied after rounding; e.g. PercentageChange 10 multiplies each amount by 1.1, and
            // -20 multiplies it by 0.8.
            foreach (IDataWithTimeStamp item in _stormTimeSeries)
            {
                (item as DesignStormTimeSeries).Amount *= (1 + (double)PercentageChange / 100);
            }
           
            OnPropertyChanged("DesignStormTimeSeries");
            this.DesignStormTimeSeriesView.Refresh();
        }
        #endregion

        /// <summary>
        /// Transform to Otthymo storm or SWMM storm
        /// </summary>
        /// <returns></returns>
        public override Storm toRainGroupStorm()
        {
            var storm = base.toRainGroupStorm() as StormOtthymo;
            //SWMM, then they are same thing because we have only one type of input file now
            //Otthymo, then they are stored in different tables in datbase. 
            //This is just for Chicago              
            if (storm != null)
            {
                // No computed intensities are saved into this storm; it carries only the type,
                // ratio and curve data set below.
                storm.Type = StormFileType.Chicago;
    
                storm.Ratio = Convert.ToDecimal(PeakRatio);
                // IDFCurveAB and IDFCurveABC curves are passed on as regression coefficients; any
                // other curve, including none, is marked as time-intensity pairs, and pairs are
                // copied only from an IDFCurveDataPair.
                storm.IDFType = ((IDFCurve as IDFCurveAB)!=null || (IDFCurve as IDFCurveABC)!=null) ? ChicagoICase.RegressionEquation : ChicagoICase.TimeIntensityPairs;
                if (storm.IDFType == ChicagoICase.RegressionEquation)
                {
                    storm.A = Convert.ToDecimal(IDFCurve.A);
                    storm.B = Convert.ToDecimal(IDFCurve.B);
                    storm.C = Convert.ToDecimal(IDFCurve.C);
                }
                else if (IDFCurve as IDFCurveDataPair != null)
                {
                    foreach (var item in (IDFCurve as IDFCurveDataPair).IDFDurationIntensities)
                    {
                        storm.TimeIntensity.Add(new StormOtthymoIntensitySeries
                            {
                                Time = Convert.ToDecimal(item.Duration_Int),
                                Value = Convert.ToDecimal(item.Intensity),
                            });
                    }
                }
            }
            return storm;
        }

        /// <summary>
        /// Get the DesignStorm Order
        /// </summary>
        /// <returns></returns>
        public override int Order 
        {
            // Fixed sort position for this storm type.
            get { return 8; }
        }


        /// <summary>
        /// Reverse of toRainGroupStorm for regression curves. It writes the backing fields
        /// directly, so no change notification or recomputation happens, and the int casts truncate
        /// the time step and duration.
        /// </summary>
        public override void toResourceLibraryStorm(StormOtthymo storm)
        {
            this.DesignStormType = DesignStormType.Chicago;

            _A = Convert.ToDouble(storm.A);
            _B = Convert.ToDouble(storm.B);
            _C = Convert.ToDouble(storm.C);
            _timeStepMinute = (int)storm.TimeStepMinute;
            _totalDurationHour = (int)storm.TotalDurationHour;
            _peakRatio = Convert.ToDouble(storm.Ratio);
        }
    }
}
