/*
 * Curve given directly by coefficients A, B and C, whose duration–intensity list is recomputed
 * from them rather than stored. Each read of IDFDurationIntensities makes sure the nine standard
 * durations exist and recalculates every entry from the current coefficients, so the list always
 * mirrors A, B and C.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace StormLibrary.BusinessObjects
{
	[Serializable]
	public class IDFCurveABC : IDFCurve
	{
		public IDFCurveABC()
			: this(null)
		{
		}

		/// <summary>
		/// Reading A, B and C from an IDFCurveDataPair runs its fit if that has not happened yet,
		/// so this copy holds the fitted coefficients.
		/// </summary>
		public IDFCurveABC(IDFCurve existingCurve)
			: base(existingCurve)
		{
			if (existingCurve != null)
			{
				_A = existingCurve.A;
				_B = existingCurve.B;
				_C = existingCurve.C;
			}
		}

		public IDFCurveABC(double A, double B, double C)
			: base(null)
		{
			_A = A;
			_B = B;
			_C = C;
		}

		/// <summary>
		/// Always 1, since there are no measured values to compare against.
		/// </summary>
		public override double Fitted_R2
		{
			get { return 1; }
		}

		/// <summary>
		/// Each coefficient setter also announces IDFDurationIntensities, because every entry is
		/// derived from A, B and C.
		/// </summary>
		private double _A = 1770;
		[Browsable(false)]
		public override double A
		{
			get { return _A; }
			set
			{
				if (_A == value)
					return;
				_A = value;
				OnPropertyChanged("A");
				OnPropertyChanged("IDFDurationIntensities");
			}
		}

		private double _B = 4;
		[Browsable(false)]
		public override double B
		{
			get { return _B; }
			set
			{
				if (_B == value)
					return;
				_B = value;
				OnPropertyChanged("B");
				OnPropertyChanged("IDFDurationIntensities");
			}
		}

		private double _C = 0.82;
		[Browsable(false)]
		public override double C
		{
			get { return _C; }
			set
			{
				if (_C == value)
					return;
				_C = value;
				OnPropertyChanged("C");
				OnPropertyChanged("IDFDurationIntensities");
			}
		}

		private ObservableCollection<IDFDurationIntensity> _intensities;

        /// <summary>
        /// No separate fitted list exists; ShowFitted is always false and ignores assignment.
        /// </summary>
        public override ObservableCollection<IDFDurationIntensity> IDFDurationIntensities_Fitted
        {
            get { return null; }
        }
        public override bool ShowFitted
        {
            get { return false; }
            set {}
        }

		/// <summary>
		/// Entries are created once, in order from 5 minutes to 24 hours; their intensities are
		/// overwritten on every read, and assignment is ignored, so the list cannot be replaced.
		/// </summary>
		[NotMapped]
		public override ObservableCollection<IDFDurationIntensity> IDFDurationIntensities
		{
			get
			{
				if (_intensities == null)
				{
					_intensities = new ObservableCollection<IDFDurationIntensity>();
					_intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Minute5 });
					_intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Minute10 });
					_intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Minute15 });
					_intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Minute30 });
					_intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Minute60 });
					_intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Hour2 });
					_intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Hour6 });
					_intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Hour12 });
					_intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Hour24 });
				}
				foreach (IDFDurationIntensity item in _intensities)
				{
					item.CalculateIntensity(this);
				}
				return _intensities;
			}
			set
			{
				//Do nothing
			}
		}

		#region method
		/// <summary>
		/// Goes through the property setters, so listeners hear about A, B, C and the intensity
		/// list; an unlisted return period gets the 2-year set.
		/// </summary>
		public override void createDefaultDurationIntensities()
		{
			double[] valueABC = IDFCurveABC.getDefaultABC(ReturnPeriod);
			A = valueABC[0];
			B = valueABC[1];
			C = valueABC[2];
		}

		/// <summary>
		/// Return period, then A, B and C, one per line.
		/// </summary>
		public override string ToString()
		{
			StringBuilder ret = new StringBuilder();
			ret.AppendLine(base.ToString());
			ret.AppendLine(A.ToString());
			ret.AppendLine(B.ToString());
			ret.AppendLine(C.ToString());
			return ret.ToString();
		}
		#endregion
	}
}
