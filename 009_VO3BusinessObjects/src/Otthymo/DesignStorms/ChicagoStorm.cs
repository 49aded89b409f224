/*
 * Builds the rainfall intensity series of a Chicago design storm from an IDF curve and exchanges
 * the storm's settings with other formats. Constructing the storm, or setting TotalDuration or
 * Ratio, calls UpdateDataSource. That method either uses the curve's regression coefficients A, B,
 * C directly or first fits them to the curve's time/intensity pairs, then fills DataValues with
 * one value per TimeStep. The IDFCurve getter creates a curve on demand and links it back to this
 * storm, and write-only legacy members route older serialized values into that curve.
 * GenerateParameters and PopulateProperties share one flat number order, and ConvertToStorm copies
 * the settings into a StormOtthymo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using VALRENO;
using VALRENO.Common.Metadata;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Properties;

namespace VO3.BusinessObjects.Otthymo.DesignStorms
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/VO3.BusinessObjects.Otthymo.DesignStorm")]
    public class ChicagoStorm : DesignStorm
    {
        [DataMember]
        private Unit _iUnits = Unit.Metric;

        [DataMember]
        private decimal _totalDuration =(decimal) 4;

        [DataMember]
        private decimal _ratio = 0.333m;

        [Category("Parameter")]
        [DisplayName("IUNITS")]
        [Description("1 indicates in/hr, 2 indicates mm/hr")]
        [PropertyOrder(10)]
        public Unit IUnits
        {
            get { return _iUnits; }
            set
            {
                // SetModified receives the old and new values, so it has to run before the field
                // is overwritten.
                SetModified(_iUnits, value);
                _iUnits = value;
                OnPropertyChanged("Units");
            }
        }

        [Category("Parameter")]
        [DisplayName("TD (hr)")]
        [Description("Total duration of the storm")]
        [NumberRange(0, 1000, 0)]
        [PropertyOrder(11)]
        public decimal TotalDuration
        {
            get { return _totalDuration; }
            set
            {
                SetModified(_totalDuration, value);
                _totalDuration = value;
                // Rebuilds the intensity series at once, so DataValues follows the duration just
                // set.
                UpdateDataSource();
                OnPropertyChanged("TotalDuration");
            }
        }

        [Category("Parameter")]
        [DisplayName("R")]
        [Description("Ratio of time to peak to total duration")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(12)]
        public decimal Ratio
        {
            get { return _ratio; }
            set
            {
                SetModified(_ratio, value);
                _ratio = value;
                UpdateDataSource();
                OnPropertyChanged("Ratio");
            }
        }

        /// <summary>
        /// Backing field shared by the visible IDFCurve property and the serializer-facing
        /// IDFCurveDataMemeber.
        /// </summary>
        private IDFCurve _idfCurve;

        [Category("Parameter")]
        [DisplayName("ICASE")]
        [Description("Choice of IDF Curve calculation")]
        [PropertyOrder(13)]
        [WPGEdit]
        public IDFCurve IDFCurve
        {
            get
            {
                // A missing curve, or one whose case is still Empty, is replaced by a fresh curve
                // for this storm, so callers never get null.
                if (_idfCurve == null || _idfCurve.ICase == ChicagoICase.Empty) _idfCurve = new IDFCurve(this);
                // The back-link is set again on every read, because a curve that arrived through
                // IDFCurveDataMemeber does not yet point to this storm.
                _idfCurve.ChicagoStorm = this;
                return _idfCurve;
            }
            set
            {
                SetModified(_idfCurve, value);
                _idfCurve = value;
                OnPropertyChanged("IDFCurve");
            }
        }

        [DataMember(Name = "_idfCurve")]
        [Browsable(false)]
        public IDFCurve IDFCurveDataMemeber
        {
            // Unlike the IDFCurve setter, this accessor skips SetModified and change notification.
            get { return _idfCurve; }
            set
            {
                _idfCurve = value;
                // A loaded curve with an Empty case defaults to the regression equation, so the
                // IDFCurve getter keeps it instead of replacing it.
                if (_idfCurve != null && _idfCurve.ICase == ChicagoICase.Empty) _idfCurve.ICase = ChicagoICase.RegressionEquation;
            }
        }

        /// <summary>
        /// These legacy members always read as null, so they carry no data when saved. On load, a
        /// non-null value is forwarded into IDFCurve, and the getter creates the curve if needed.
        /// </summary>
        [Browsable(false)]
        [DataMember(Name = "_iCase")]
        public ChicagoICase? ICase
        {
            get { return null; }
            set { if (value != null) IDFCurve.ICase = value.Value; }
        }

        [Browsable(false)]
        [DataMember(Name = "_a")]
        public decimal? A
        {
            get { return null; }
            set { if (value != null) IDFCurve.A = value.Value; }
        }

        [Browsable(false)]
        [DataMember(Name = "_b")]
        public decimal? B
        {
            get { return null; }
            set { if (value != null) IDFCurve.B = value.Value; }
        }

        [Browsable(false)]
        [DataMember(Name = "_c")]
        public decimal? C
        {
            get { return null; }
            set { if (value != null) IDFCurve.C = value.Value; }
        }

        [Browsable(false)]
        [DataMember(Name = "_timeIntensityPairs")]
        public ObservableCollection<TimeIntensity> TimeIntensityPairs
        {
            get { return null; }
            set { if (value != null) IDFCurve.TimeIntensityPairs = value; }
        }

        public ChicagoStorm(string name, string description, RainGauge rainGauge)
            : base(name, description, rainGauge)
        {
            // TimeStep is set before the first UpdateDataSource because the increment counts are
            // divided by it.
            TimeStep = 10;
            UpdateDataSource();
        }

        public override void UpdateDataSource()
        {
            try
            {
                // A zero ratio or duration yields an empty series rather than an error. Otherwise,
                // the curve case chooses between direct coefficients and a fit from the pairs.
                if (Ratio == 0 || TotalDuration == 0) DataValues = new List<DataValue>();
                else if (IDFCurve.ICase == ChicagoICase.RegressionEquation) UpdateStormValues(Convert.ToSingle(IDFCurve.A), Convert.ToSingle(IDFCurve.B), Convert.ToSingle(IDFCurve.C));
                else UpdateTimeIntensityPairsStormValues();
            }
            catch (Exception ex)
            {
                // A failure while building the series is only logged, and DataValues keeps its
                // previous list.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Update the datavalues based on A, B, C regression equation
        /// </summary>
        private void UpdateStormValues(float A, float B, float C)
        {
            // Duration rounded to whole minutes; for example, 4 hr gives 240.
            int dt = Convert.ToInt32(Math.Floor(_totalDuration * 60 + (decimal)0.5));
            // nb counts the increments up to and including the peak. With 240 min, ratio 0.333 and
            // a 10-minute step, 240*0.333/10 = 7.992 rounds to 8, so the peak sits at index 7.
            int nb = Convert.ToInt32(Math.Floor(dt * _ratio / this.TimeStep + (decimal)0.5));
            // nc is the total number of increments, 240/10 = 24 in that example; values fill
            // indices 0 to nc-1.
            int nc = Convert.ToInt32(Math.Floor(dt / this.TimeStep + (decimal)0.5));

            float dtS;
            float r;
            float tb1, tb2, tc1, tc2;
            // tb1 and r bound one step before the peak, and tc1 and tc2 one step after it, each
            // scaled by that side's share of time. With a 10-minute step and ratio 0.333, tb1 =
            // 3.33, r = 13.33, tc1 = 6.67 and tc2 = 16.67.
            tb2 = Convert.ToSingle(_ratio);
            tc1 = (1.0f - tb2) * (dtS = Convert.ToSingle(TimeStep));
            tc2 = tc1 + dtS;
            tb1 = dtS * tb2;
            r = tb1 + dtS;

            int minutes;
            DataValue v;

            List<DataValue> _datavalues = new List<DataValue>();

            // NumberOfIncrements is set even when the series is too long to build below.
            NumberOfIncrements = nc;

            // A series of more than 800 increments is not built, and DataValues keeps its previous
            // content.
            if (Math.Floor(dt / TimeStep + (decimal)0.5) <= 800)
            {
                for (int i = 0; i < nc; i++)
                {
                    minutes = Convert.ToInt32(TimeStep * i);
                    // Each increment is stamped with its start time as hours and minutes on day
                    // one; for example, index 7 at a 10-minute step is 01:10.
                    v = new DataValue() { DateTime = new DateTime(1, 1, 1, (minutes / 60), (minutes % 60), 0) };
                    _datavalues.Add(v);
                }

                // The peak increment gets A / (step + B)^C, rounded to four decimals. If nb is 0,
                // index -1 is out of range and the exception ends the update.
                _datavalues[nb - 1].Value = Convert.ToSingle(Math.Round(A / Math.Pow(dtS + B, C), 4));

                // Walking back from the peak, each value is the average intensity over one step.
                // It is the difference of A*t/(t/R + B)^C between r and tb1, divided by the step,
                // so values fall off with distance from the peak.
                for (int i = nb - 2; i > -1; i--)
                {
                    _datavalues[i].Value = Convert.ToSingle(Math.Round((1.0f / dtS * ((A * r) / Math.Pow((r / tb2 + B), C))) - ((1.0f / dtS) * ((A * tb1) / Math.Pow((tb1 / tb2 + B), C))), 4));
                    tb1 += dtS;
                    r = tb1 + dtS;
                }

                // After the peak, the same averaging uses tc1 and tc2 with the post-peak share 1 -
                // R, advancing one step per increment.
                for (int i = nb; i < nc; i++)
                {
                    _datavalues[i].Value = Convert.ToSingle(Math.Round(((1.0f / dtS) * ((A * tc2) / Math.Pow((tc2) / (1.0f - tb2) + B, C))) - ((1.0f / dtS * A) * tc1 / Math.Pow(tc1 / (1.0f - tb2) + B, C)), 4));
                    tc1 += dtS;
                    tc2 += dtS;
                }
                // The list is assigned only once it is complete, so a failure above never leaves a
                // partly filled series.
                DataValues = _datavalues;
            }
        }

        /// <summary>
        /// Update the datavalues based on Intensity
        /// </summary>
        private void UpdateTimeIntensityPairsStormValues()
        {
            // Fits log10(I) = log10(A) - C*log10(t + TB) to the time/intensity pairs by least
            // squares. It searches for the TB offset whose fit has the highest correlation, then
            // passes TB as the B coefficient.
            float A, B, C;
            // Running sums over the pairs: IL2A of Y, IL4A of X, IL5A of X*Y, IL10 of X squared
            // and IL12 of Y squared.
            float IL2A = 0.0f;  float IL4A = 0.0f; float IL5A = 0.0f;
            float IL10 = 0.0f; float IL12 = 0.0f;

            float TB = 1.50f;
            float step = 1.5f;
            float n = this.IDFCurve.TimeIntensityPairs.Count;

            // One slot per trial of a pass: the correlation, coefficient A, exponent C and the TB
            // tried.
            float[] CORR = new float[20];
            float[] ABUNG = new float[20];
            float[] CBUNG = new float[20];
            float[] TBUNG = new float[20];

            int IBUNG = 0;
            try
            {
                if (n > 1)
                {
                    TB = step;

                    do
                    {
                        // Each pass tries 20 TB values. An improved correlation moves TB on by
                        // step, a worse one moves TB back and halves the step, and an equal one
                        // leaves TB in place.
                        for (int IL8 = 0; IL8 < 20; IL8++)
                        {
                            IL2A = 0.0f;
                            IL4A = 0.0f;
                            IL5A = 0.0f;
                            IL10 = 0.0f;
                            IL12 = 0.0f;

                            foreach (var timeIntensity in this.IDFCurve.TimeIntensityPairs)
                            {
                                float X = Convert.ToSingle(Math.Log((Convert.ToSingle(timeIntensity.Time) + TB)) / Math.Log(10));
                                float Y;
                                // A zero intensity contributes Y = 0 instead of taking the
                                // logarithm of zero.
                                if (Convert.ToSingle(timeIntensity.Intensity) != 0)
                                    Y = Convert.ToSingle(Math.Log(Convert.ToSingle(timeIntensity.Intensity)) / Math.Log(10));
                                else Y = 0.0f;
                                IL2A += Y; IL4A += X;
                                IL5A += X * Y; IL10 += X * X; IL12 += Y * Y;
                            }

                            float IL20 = IL4A * IL4A, IL30 = IL2A * IL2A, IL35 = (IL2A * IL10 - IL4A * IL5A);
                            // C is the least-squares slope (n*Sxy - Sx*Sy) / (n*Sxx - Sx^2), and
                            // IL42 is the correlation coefficient of X and Y.
                            float IL40 = (n * IL5A - IL4A * IL2A); C = IL40 / (n * IL10 - IL20);
                            float IL42 = (n * IL5A - IL4A * IL2A) / Convert.ToSingle(Math.Sqrt((n * IL10 - IL20) * (n * IL12 - IL30)));

                            CORR[IL8] = Math.Abs(IL42); TBUNG[IL8] = TB;

                            // A is 10 raised to the intercept (Sy*Sxx - Sx*Sxy) / (n*Sxx - Sx^2),
                            // and the exponent is stored as a positive number.
                            ABUNG[IL8] = Convert.ToSingle(Math.Pow(10, IL35 / (n * IL10 - IL20))); CBUNG[IL8] = Math.Abs(C);
                            if (IL8 > 0)
                            {
                                if (CORR[IL8] > CORR[IL8 - 1]) TB += step;
                                if (CORR[IL8] < CORR[IL8 - 1])
                                {
                                    TB -= step;
                                    step = step / 2;
                                }
                            }
                            else TB += step;
                        }
                        // Picks the trial with the highest correlation, the earliest on a tie.
                        // Passes repeat, continuing from the last TB, until that correlation
                        // exceeds 0.9999 or the step drops below 0.0001.
                        float IL9 = 0.0f;
                        for (int IL11 = 0; IL11 < 20; IL11++)
                        {
                            if (IL9 < CORR[IL11])
                            {
                                IL9 = CORR[IL11]; IBUNG = IL11;
                            }
                        }
                    } while ((CORR[IBUNG] <= .9999) && (step >= .0001));
                    // Results are rounded to three decimals; for example, 12.3456 becomes
                    // floor(12345.6 + 0.5) / 1000 = 12.346.
                    A = Convert.ToSingle(Math.Floor(ABUNG[IBUNG] * 1000 + 0.5) / 1000);
                    TB = Convert.ToSingle(Math.Floor(TBUNG[IBUNG] * 1000 + 0.5) / 1000);
                    C = Convert.ToSingle(Math.Floor(CBUNG[IBUNG] * 1000 + 0.5) / 1000);
                }
                else
                {
                    // With fewer than two pairs no line can be fitted, so all coefficients are
                    // zero and every increment comes out as 0.
                    A = 0.0f;
                    TB = 0.0f;
                    C = 0.0f;
                }

                UpdateStormValues(A, TB, C);
            }
            catch (Exception ex)
            {
                // Failures are logged here, so UpdateDataSource's own handler is not reached from
                // this path.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Matches the DataTable row-change event signature, ignores its arguments and rebuilds the
        /// whole series.
        /// </summary>
        private void UpdateTimeIntensityProperty(object sender, DataRowChangeEventArgs e)
        {
            UpdateDataSource();
            OnPropertyChanged("TimeIntensityPairs");
        }

        public static ChicagoStorm Create(RainGauge rainGauge)
        {
            // The resource name serves as both name and description.
            return new ChicagoStorm(Resources.CHICAGOSTORM_NAME, Resources.CHICAGOSTORM_NAME, rainGauge);
        }

        public static ChicagoStorm Create()
        {
            // Same as the gauge overload, but with no rain gauge.
            return new ChicagoStorm(Resources.CHICAGOSTORM_NAME, Resources.CHICAGOSTORM_NAME, null);
        }

        public override string this[string columnName]
        {
            get
            {
                // A null or empty column name validates every field. Messages are concatenated and
                // trailing whitespace is trimmed, so an empty result means no error.
                string result = string.Empty;
                if (string.IsNullOrEmpty(columnName) || columnName == "TotalDuration")
                {
                    if (string.IsNullOrEmpty(this.TotalDuration.ToString()))
                    {
                        result = result + "Total Duration cannot be empty";
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Description")
                {
                    if (string.IsNullOrEmpty(this.Description))
                    {
                        result = result + Resources.SCENARIO_E_DESCRIPTION + Environment.NewLine;
                    }
                }

                return result.TrimEnd();
            }
        }

        public override float[] GenerateParameters()
        {
            // Writes units, duration, ratio, step and curve case, then either A, B, C or each
            // time/intensity pair followed by -1 as an end marker. The regression case therefore
            // always gives 8 numbers.
            List<float> param = new List<float>();
            param.Add(Convert.ToInt32(this.IUnits));
            param.Add(Convert.ToSingle(this.TotalDuration));
            param.Add(Convert.ToSingle(this.Ratio));
            param.Add(Convert.ToSingle(this.TimeStep));
            param.Add(Convert.ToInt32(IDFCurve.ICase));
            if (IDFCurve.ICase == ChicagoICase.RegressionEquation)
            {
                param.Add(Convert.ToSingle(IDFCurve.A));
                param.Add(Convert.ToSingle(IDFCurve.B));
                param.Add(Convert.ToSingle(IDFCurve.C));
            }
            else
            {
                foreach (var timeIntensity in IDFCurve.TimeIntensityPairs)
                {
                    param.Add(Convert.ToSingle(timeIntensity.Time));
                    param.Add(Convert.ToSingle(timeIntensity.Intensity));
                }
                param.Add(-1);
            }

            return param.ToArray();
        }

        public override bool PopulateProperties(string parameter, Dictionary<string, string> stormMapping, string path)
        {
            try
            {
                // Removes the trailing "-1" terminator of the time/intensity pairs, if present.
                parameter = parameter.TrimEnd();
                if (parameter.EndsWith("-1")) parameter = parameter.Substring(0, parameter.Length - 2);
                // Matches unsigned numbers such as 12.5, 4 or .5. Matches 0 to 4 are units,
                // duration, ratio, step and curve case, in GenerateParameters order.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"[0-9]+\.?[0-9]+|\.?[0-9]+");
                var matches = regex.Matches(parameter);
                IUnits = ParseInt32(matches[0].Value) == 1 ? Unit.Metric : Unit.Imperial;
                // The TotalDuration and Ratio setters each rebuild the series, so those rebuilds
                // run before the curve values below are loaded.
                TotalDuration = Convert.ToDecimal(matches[1].Value);
                Ratio = Convert.ToDecimal(matches[2].Value);
                TimeStep = Convert.ToDecimal(matches[3].Value);
                // ICase is read back as the same number GenerateParameters writes.
                IDFCurve.ICase = (ChicagoICase)ParseInt32(matches[4].Value);
                if (IDFCurve.ICase == ChicagoICase.RegressionEquation)
                {
                    IDFCurve.A = Convert.ToDecimal(matches[5].Value);
                    IDFCurve.B = Convert.ToDecimal(matches[6].Value);
                    IDFCurve.C = Convert.ToDecimal(matches[7].Value);
                }
                else
                {
                    this.IDFCurve.TimeIntensityPairs = new ObservableCollection<TimeIntensity>();
                    // Pairs are read two numbers at a time from match 5. The loop checks only the
                    // time index, so an unpaired final number throws; the error is logged and the
                    // earlier pairs are kept.
                    for (int i = 5, j = 0; i + j * 2 < matches.Count; j++)
                    {
                        this.IDFCurve.TimeIntensityPairs.Add(new TimeIntensity() { Time = Convert.ToDecimal(matches[i + j * 2].Value), Intensity = Convert.ToDecimal(matches[i + 1 + j * 2].Value) });
                    }
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            // True is returned even when parsing failed partway; errors are only logged.
            return true;
        }

        public override Storm ConvertToStorm()
        {
            // Every value is copied regardless of curve case, so A, B, C and the pairs both travel
            // with the storm.
            StormOtthymo storm = new StormOtthymo(Name, Description);
            storm.Type = StormFileType.Chicago;

            #region Static Variables

            storm.TimeStep = this.TimeStep;
            storm.IUnit = this.IUnits;
            storm.TotalDuration = this.TotalDuration;
            storm.Ratio = this.Ratio;
            storm.IDFType = IDFCurve.ICase;
            storm.A = IDFCurve.A;
            storm.B = IDFCurve.B;
            storm.C = IDFCurve.C;
            // The modify-storm settings come from the inherited ModifyStorm object.
            storm.ModifyStormType = ModifyStorm.Type;
            storm.NShift = ModifyStorm.NShift;
            storm.RFact = ModifyStorm.RFact;
            storm.Xk = ModifyStorm.Xk;
            storm.Xl = ModifyStorm.Xl;
            storm.Xm = ModifyStorm.Xm;

            #endregion

            #region TimeIntensityPairs

            foreach (var timeIntensity in IDFCurve.TimeIntensityPairs)
            {
                storm.TimeIntensity.Add(new StormOtthymoIntensitySeries() { Time = timeIntensity.Time, Value = timeIntensity.Intensity });
            }

            #endregion

            return storm;
        }
    }
}
