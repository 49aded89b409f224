/*
 * Curve defined by measured duration–intensity pairs; A, B and C are derived from them by a
 * least-squares fit in log space rather than stored. The coefficients are computed on first read
 * and recomputed when an entry's intensity changes, either through change handlers attached to the
 * entries or through the Intensity_* wrappers. DisableCalculatingABC and EnableCalculatingABC
 * bracket edits that should not refit each time. Fitted values come from a temporary IDFCurveABC
 * built with the fitted coefficients, and Fitted_R2 compares them with the measured list.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace StormLibrary.BusinessObjects
{
	[Serializable]
	public class IDFCurveDataPair : IDFCurve
	{
		public IDFCurveDataPair()
			: this(null)
		{
		}

		/// <summary>
		/// Each entry is copied into a new object, so edits to the copy don't reach the source;
		/// copied entries carry no back link to this curve.
		/// </summary>
		public IDFCurveDataPair(IDFCurveDataPair existingCurve)
			: base(existingCurve)
		{
			IDFDurationIntensities = new ObservableCollection<IDFDurationIntensity>();
			if (existingCurve != null)
			{
				foreach (var item in existingCurve.IDFDurationIntensities)
				{
					IDFDurationIntensities.Add(new IDFDurationIntensity(item));
				}
			}
		}

		public override double Fitted_R2
		{
			get
			{
				// Reading isABCValid reads A, B and C, which runs the fit on first use.
				if (!this.isABCValid)
					return 0;
				if (IDFDurationIntensities == null || IDFDurationIntensities.Count == 0)
					return 0;

				// https://encrypted.google.com/search?client=safari&rls=en&q=Fitted+R2&ie=UTF-8&oe=UTF-8&gfe_rd=cr&ei=EhwdVM_WMJD08wegu4HQDA#rls=en&q=Fitted+R2+%22simple+linear+regression+model%22+OR+%22least-squares+method%22&spf=353
				ObservableCollection<IDFDurationIntensity> intensityList_Orignal = this.IDFDurationIntensities;
				// The fitted list always has nine entries, one per standard duration, so any other
				// stored count throws here. Values are paired by position, which requires both
				// lists to run in the same duration order.
				ObservableCollection<IDFDurationIntensity> intensityList_Fitted = this.IDFDurationIntensities_Fitted;
				if (intensityList_Orignal.Count != intensityList_Fitted.Count)
				{
					throw new Exception("The number of values in original and fitted IDF duration intensity data is different.");
				}
				double y_ave = intensityList_Orignal.Average(item => item.Intensity);
				double SST = intensityList_Orignal.Sum(item => Math.Pow(item.Intensity - y_ave, 2));
				double SSRes = 0;
				for (int i = 0; i < intensityList_Orignal.Count; i++)
				{
					SSRes += Math.Pow(intensityList_Orignal[i].Intensity - intensityList_Fitted[i].Intensity, 2);
				}
				//if SST == 0, it means the value of intensity is the same for every duration. Therefore, the R^2 should be 1.
				if(SST == 0)
					return 1;
				// Coefficient of determination: with SSRes = 2 and SST = 100, the result is 1 - 2
				// / 100 = 0.98.
				return 1 - SSRes / SST;
			}
		}

		#region backing fields
		private ObservableCollection<IDFDurationIntensity> _intensities;
		private bool _showFitted;
		/// <summary>
		/// double.MaxValue marks a coefficient as not yet computed; each getter runs the fit when
		/// it sees it.
		/// </summary>
		private double _a_curve = double.MaxValue;
		private double _b_curve = double.MaxValue;
		private double _c_curve = double.MaxValue;
		/// <summary>
		/// True while onIntensityChanged is attached; only entries present when it was attached
		/// receive the handler.
		/// </summary>
		private bool _hasAddEventHandler = false;
		/// <summary>
		/// When false, setIntensity stores the value without refitting.
		/// </summary>
		private bool _isCalculatingABCEnable = true;
		#endregion

        /// <summary>
        /// Builds a new IDFCurveABC from this curve's coefficients on each call, so the returned
        /// list is fresh and separate from the stored entries; null when the fit gave an infinite
        /// coefficient.
        /// </summary>
        public override ObservableCollection<IDFDurationIntensity> IDFDurationIntensities_Fitted
        {
            get 
            {
                if (this.isABCValid)
                    return new IDFCurveABC(this).IDFDurationIntensities;
                else
                    return null;
            }
        }
        public override bool ShowFitted
        {
            // False whenever the coefficients are invalid, whatever was assigned.
            get { return _showFitted && this.isABCValid; }
            set
            {
                if (_showFitted == value)
                    return;
                _showFitted = value;
                OnPropertyChanged("ShowFitted");
            }
        }

        [Browsable(false)]
        public override ObservableCollection<IDFDurationIntensity> IDFDurationIntensities { get; set; }

		#region Not mapped properties
		/// <summary>
		/// Assignment is ignored; A, B and C only ever come from calculateABCFromCurve.
		/// </summary>
		[NotMapped]
		public override double A
		{
			get 
            {
				if (_a_curve == double.MaxValue)
					calculateABCFromCurve();
				return _a_curve; 
			}
			set{}
		}

		[NotMapped]
		public override double B
		{
			get
			{
				if (_b_curve == double.MaxValue)
					calculateABCFromCurve();
				return _b_curve;
			}
			set { }
		}

		[NotMapped]
		public override double C
		{
			get
			{
				if (_c_curve == double.MaxValue)
					calculateABCFromCurve();
				return _c_curve;
			}
			set { }
		}
		#endregion

		#region calculateABCFromCurve
		private void onIntensityChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any other property change on an entry is ignored.
			if(e.PropertyName.Equals("Intensity"))
				calculateABCFromCurve();
		}

		/// <summary>
		/// Chooses B by a search and fits the rest by linear regression. For a trial B it regresses
		/// Y = log10(intensity) on X = log10(duration + B), takes A = 10^intercept and C = |slope|,
		/// and scores the trial by |r|, the absolute correlation. Results go to the backing fields
		/// and are announced along with every property that depends on them.
		/// </summary>
		private void calculateABCFromCurve()
		{
			double A_tmp, B_tmp, C_tmp;
			double SlopeStplus1;
			double g, h = 0, k = 0, p = 0, Q = 0, D;
			Double A1KR, Test, A1K, GsmaxT;
			double[] DSxyT, DSTD1T, DST1T, DST2T, DSST1T;
			int icount, imax;
			double DAve = 0;
			// The first fit attaches the change handler to every current entry, so later intensity
			// edits refit automatically.
			if (!_hasAddEventHandler)
			{
				foreach (IDFDurationIntensity item in IDFDurationIntensities)
				{
					item.PropertyChanged += onIntensityChanged;
				}
				_hasAddEventHandler = true;
			}
			SlopeStplus1 = 1.5;
			icount = this.IDFDurationIntensities.Count;
			DSxyT = new double[20];
			DSTD1T = new double[20];
			DST1T = new double[20];
			DST2T = new double[20];
			DSST1T = new double[20];
			imax=0;
			// Each round tries 20 values of B. The first trial always steps B up; after that, B
			// steps up when |r| improved, steps back and halves the step when |r| worsened, and
			// stays put when |r| is equal. Starting at B = 1.5 with a step of 1.5, the second
			// trial uses 3.0.
			B_tmp = SlopeStplus1;
			do
			{
				for (int i = 0; i < 20; i++)
				{
					h = 0;
					k = 0;
					Q = 0;
					p = 0;
					D = 0;
					DAve = 0;
					foreach (var item in this.IDFDurationIntensities)
					{
						// Durations and intensities pass through single precision, so the fit
						// works at float accuracy.
						g = Convert.ToSingle(Math.Log(Convert.ToSingle(item.Duration_Int) + B_tmp) / Math.Log(10)); //Xi
						// A zero intensity has no logarithm, so its Y is taken as 0.
						if (Convert.ToSingle(item.Intensity) != 0d)
							D = Convert.ToSingle(Math.Log(Convert.ToSingle(item.Intensity)) / Math.Log(10)); //Yi
						else
							D = 0d;

						//h = h + Yi = Sum[Yi]
						h += D;
						//k = k + Xi = Sum[Xi]
						k += g;

						//Q = Q + Xi * Yi = Sum[Xi * Yi]
						Q += g * D;
						//p = p + Xi ^ 2 = Sum[Xi ^ 2]
						p += g * g;
						//DAve = DAve + Yi ^ 2 = Sum[Yi ^ 2]
						DAve += D * D;
					}
					A1KR = k * k;
					A1K = h * h;
					//Intercept
					A_tmp = (h * p - k * Q) / (icount * p - A1KR);
					//Slope
					C_tmp = (icount * Q - k * h) / (icount * p - A1KR);
					Test = (icount * Q - k * h) / Convert.ToSingle(Math.Sqrt((icount * p - A1KR) * (icount * DAve - A1K)));
					// DSxyT, DST2T, DSTD1T and DSST1T keep |r|, the trial B, A and C for each of
					// the 20 trials, so the best trial can be recovered by its index.
					DSxyT[i] = Math.Abs(Test);
					DST2T[i] = B_tmp;
					DSTD1T[i] = Convert.ToSingle(Math.Pow(10, A_tmp));
					DSST1T[i] = Math.Abs(C_tmp);
					if (i > 0)
					{
						if (DSxyT[i] > DSxyT[i - 1])
						{
							B_tmp += SlopeStplus1;
						}
						if (DSxyT[i] < DSxyT[i - 1])
						{
							B_tmp -= SlopeStplus1;
							SlopeStplus1 /= 2;
						}
					}
					else
					{
						B_tmp += SlopeStplus1;
					}
				}
				// Finds the trial with the largest |r|; the trial arrays are overwritten each
				// round, so only the last round's trials compete.
				GsmaxT = 0;
				for (int j = 0; j < 20; j++)
				{
					if (GsmaxT < DSxyT[j])
					{
						GsmaxT = DSxyT[j];
						imax = j;
					}
				}
			} while (DSxyT[imax] <= 0.9999 && SlopeStplus1 >= 0.0001);
			// Rounds each result to three decimals; for example, C = 0.8237 gives floor(823.7 +
			// 0.5) / 1000 = 0.824. SlopeStplus1 is reused to carry C.
			A_tmp = Math.Floor(DSTD1T[imax] * 1000 + 0.5) / 1000;
			B_tmp = Math.Floor(DST2T[imax] * 1000 + 0.5) / 1000;
			SlopeStplus1 = Math.Floor(DSST1T[imax] * 1000 + 0.5) / 1000;
			_a_curve = A_tmp;
			_b_curve = B_tmp;
			_c_curve = SlopeStplus1;

			// Announces the coefficients and everything derived from them, including the fitted
			// list and Fitted_R2.
			OnPropertyChanged("A");
			OnPropertyChanged("B");
			OnPropertyChanged("C");
			OnPropertyChanged("isABCValid");
			OnPropertyChanged("ShowFitted");
            OnPropertyChanged("IDFDurationIntensities_Fitted");
            OnPropertyChanged("Fitted_R2");
		}

		#endregion

		#region Not mapped human readable properties

		/// <summary>
		/// createDefaultDurationIntensities only fills an empty list, so this returns stored data
		/// when any exists; First throws InvalidOperationException if no entry has that duration.
		/// </summary>
		private double getIntensity(IDFDurationType type)
		{
			this.createDefaultDurationIntensities();
			return this.IDFDurationIntensities.Where(item => item.Duration == type).First().Intensity;
		}

		/// <summary>
		/// With handlers attached, the entry's own change event already refits through
		/// onIntensityChanged before the explicit fit below runs.
		/// </summary>
		private void setIntensity(IDFDurationType type, double value)
		{
			this.createDefaultDurationIntensities();
			this.IDFDurationIntensities.Where(item => item.Duration == type).First().Intensity = value;
			if (this._isCalculatingABCEnable)
			{
				calculateABCFromCurve();
			}
		}

		/// <summary>
		/// Detaches the handlers and stops setIntensity from refitting, so several values can
		/// change with no fit in between; EnableCalculatingABC then fits once, which also
		/// reattaches the handlers.
		/// </summary>
		public void DisableCalculatingABC()
		{
			_isCalculatingABCEnable = false;

			if (_hasAddEventHandler)
			{
				foreach (IDFDurationIntensity item in IDFDurationIntensities)
				{
					item.PropertyChanged -= onIntensityChanged;
				}
				_hasAddEventHandler = false;
			}
		}

		public void EnableCalculatingABC()
		{
			_isCalculatingABCEnable = true;
			calculateABCFromCurve();
		}

		/// <summary>
		/// Each wrapper reads or writes the entry for one duration; a read may first fill an empty
		/// list with defaults.
		/// </summary>
		[NotMapped]
        [Browsable(false)]
		public double Intensity_5min
		{
			get { return getIntensity(IDFDurationType.Minute5); }
			set { setIntensity(IDFDurationType.Minute5, value); OnPropertyChanged("Intensity_5min"); }
		}
		[NotMapped]
        [Browsable(false)]
		public double Intensity_10min
		{
			get { return getIntensity(IDFDurationType.Minute10); }
			set { setIntensity(IDFDurationType.Minute10, value); OnPropertyChanged("Intensity_10min"); }
		}
		[NotMapped]
        [Browsable(false)]
		public double Intensity_15min
		{
			get { return getIntensity(IDFDurationType.Minute15); }
			set { setIntensity(IDFDurationType.Minute15, value); OnPropertyChanged("Intensity_15min"); }
		}
		[NotMapped]
        [Browsable(false)]
		public double Intensity_30min
		{
			get { return getIntensity(IDFDurationType.Minute30); }
			set { setIntensity(IDFDurationType.Minute30, value); OnPropertyChanged("Intensity_30min"); }
		}
		[NotMapped]
        [Browsable(false)]
		public double Intensity_1hr
		{
			get { return getIntensity(IDFDurationType.Minute60); }
			set { setIntensity(IDFDurationType.Minute60, value); OnPropertyChanged("Intensity_1hr"); }
		}
		[NotMapped]
        [Browsable(false)]
		public double Intensity_2hr
		{
			get { return getIntensity(IDFDurationType.Hour2); }
			set { setIntensity(IDFDurationType.Hour2, value); OnPropertyChanged("Intensity_2hr"); }
		}
		[NotMapped]
        [Browsable(false)]
		public double Intensity_6hr
		{
			get { return getIntensity(IDFDurationType.Hour6); }
			set { setIntensity(IDFDurationType.Hour6, value); OnPropertyChanged("Intensity_6hr"); }
		}
		[NotMapped]
        [Browsable(false)]
		public double Intensity_12hr
		{
			get { return getIntensity(IDFDurationType.Hour12); }
			set { setIntensity(IDFDurationType.Hour12, value); OnPropertyChanged("Intensity_12hr"); }
		}
		[NotMapped]
        [Browsable(false)]
		public double Intensity_24hr
		{
			get { return getIntensity(IDFDurationType.Hour24); }
			set { setIntensity(IDFDurationType.Hour24, value); OnPropertyChanged("Intensity_24hr"); }
		}
		#endregion

		#region method
		/// <summary>
		/// Only an empty list is filled, with the nine default intensities for ReturnPeriod, each
		/// linked back to this curve; an unlisted return period gives intensities of 0.
		/// </summary>
		public override void createDefaultDurationIntensities()
		{
			if (this.IDFDurationIntensities.Count > 0)
				return;
			this.IDFDurationIntensities.Add(new IDFDurationIntensity { IDFCurveDataPair = this, Duration = IDFDurationType.Minute5, Intensity = getDefaultIntensity(ReturnPeriod, IDFDurationType.Minute5) });
			this.IDFDurationIntensities.Add(new IDFDurationIntensity { IDFCurveDataPair = this, Duration = IDFDurationType.Minute10, Intensity = getDefaultIntensity(ReturnPeriod, IDFDurationType.Minute10) });
			this.IDFDurationIntensities.Add(new IDFDurationIntensity { IDFCurveDataPair = this, Duration = IDFDurationType.Minute15, Intensity = getDefaultIntensity(ReturnPeriod, IDFDurationType.Minute15) });
			this.IDFDurationIntensities.Add(new IDFDurationIntensity { IDFCurveDataPair = this, Duration = IDFDurationType.Minute30, Intensity = getDefaultIntensity(ReturnPeriod, IDFDurationType.Minute30) });
			this.IDFDurationIntensities.Add(new IDFDurationIntensity { IDFCurveDataPair = this, Duration = IDFDurationType.Minute60, Intensity = getDefaultIntensity(ReturnPeriod, IDFDurationType.Minute60) });
			this.IDFDurationIntensities.Add(new IDFDurationIntensity { IDFCurveDataPair = this, Duration = IDFDurationType.Hour2, Intensity = getDefaultIntensity(ReturnPeriod, IDFDurationType.Hour2) });
			this.IDFDurationIntensities.Add(new IDFDurationIntensity { IDFCurveDataPair = this, Duration = IDFDurationType.Hour6, Intensity = getDefaultIntensity(ReturnPeriod, IDFDurationType.Hour6) });
			this.IDFDurationIntensities.Add(new IDFDurationIntensity { IDFCurveDataPair = this, Duration = IDFDurationType.Hour12, Intensity = getDefaultIntensity(ReturnPeriod, IDFDurationType.Hour12) });
			this.IDFDurationIntensities.Add(new IDFDurationIntensity { IDFCurveDataPair = this, Duration = IDFDurationType.Hour24, Intensity = getDefaultIntensity(ReturnPeriod, IDFDurationType.Hour24) });
			OnPropertyChanged("Intensity_5min");
			OnPropertyChanged("Intensity_10min");
			OnPropertyChanged("Intensity_15min");
			OnPropertyChanged("Intensity_30min");
			OnPropertyChanged("Intensity_1hr");
			OnPropertyChanged("Intensity_2hr");
			OnPropertyChanged("Intensity_6hr");
			OnPropertyChanged("Intensity_12hr");
			OnPropertyChanged("Intensity_24hr");
		}

		/// <summary>
		/// Return period, a separator line, then one "duration,intensity" line per entry.
		/// </summary>
		public override string ToString()
		{
			StringBuilder ret = new StringBuilder();
			ret.AppendLine(base.ToString());
			ret.AppendLine("----------------- Duration - Intensity  -----------------");
			foreach (IDFDurationIntensity item in this.IDFDurationIntensities)
			{
				ret.AppendLine(item.ToString());
			}
			return ret.ToString();
		}
		#endregion
	}
}
