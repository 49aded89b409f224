/*
 * Base class for intensity–duration curves keyed by a return period, plus shared default tables
 * from which subclasses build their data. Subclasses supply A, B, C and the duration–intensity
 * list. The base reads that list for volume lookups and uses the coefficients only for the
 * infinity check. Defaults are picked by return period: getDefaultIntensity pairs each position of
 * an intensity table with the minute value at the same position of DEFAULT_INDEX, while
 * getDefaultAB and getDefaultABC return whole coefficient arrays.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace StormLibrary.BusinessObjects
{
	[Serializable]
	public abstract class IDFCurve : StormLibraryBase, IIDFABC
	{
		public static string DEFAULT_IDF_DATA_SOURCE = "Toronto City, ON ON 6158335, Latitude 43 40'N, Longitude: 79 24'W, Elevation: 112m, Published by Environment Canada on 2014/12/21";

		/// <summary>
		/// Two-coefficient sets, one per return period, handed out by getDefaultAB.
		/// </summary>
		protected static double[] DEFAULT_AB_2YEAR = new double[] { 21.8, -0.78 };
		protected static double[] DEFAULT_AB_5YEAR = new double[] { 32, -0.79 };
		protected static double[] DEFAULT_AB_10YEAR = new double[] { 38.7, -0.8 };
		protected static double[] DEFAULT_AB_25YEAR = new double[] { 45.2, -0.8 };
		protected static double[] DEFAULT_AB_50YEAR = new double[] { 53.5, -0.8 };
		protected static double[] DEFAULT_AB_100YEAR = new double[] { 59.7, -0.8 };

		/// <summary>
		/// Three-coefficient sets, one per return period;
		/// IDFCurveABC.createDefaultDurationIntensities assigns elements 0, 1 and 2 to A, B and C.
		/// </summary>
		protected static double[] DEFAULT_ABC_2YEAR = new double[] { 647.361, 4.125, 0.799 };
		protected static double[] DEFAULT_ABC_5YEAR = new double[] { 950.647, 4.5, 0.816 };
		protected static double[] DEFAULT_ABC_10YEAR = new double[] { 1149.926, 4.5, 0.824 };
		protected static double[] DEFAULT_ABC_25YEAR = new double[] { 1385.667, 4.5, 0.827 };
		protected static double[] DEFAULT_ABC_50YEAR = new double[] { 1574.973, 4.5, 0.832 };
		protected static double[] DEFAULT_ABC_100YEAR = new double[] { 1760.972, 4.5, 0.835 };

		/// <summary>
		/// Nine intensities per return period, each at the same position as its duration in
		/// DEFAULT_INDEX; for example, element 3 of the 10-year table, 64.9, goes with 30 in
		/// DEFAULT_INDEX.
		/// </summary>
		protected static double[] DEFAULT_INTENSITY_2YEAR = new double[] { 109.2, 76.1, 61.7, 39.1, 23.8, 14, 5.7, 3.4, 1.9 };
		protected static double[] DEFAULT_INTENSITY_5YEAR = new double[] { 151.9, 101.6, 85, 54.6, 32.6, 18.7, 7.6, 4.4, 2.5 };
		protected static double[] DEFAULT_INTENSITY_10YEAR = new double[] { 180.1, 118.5, 100.5, 64.9, 38.5, 21.8, 8.9, 5.1, 2.8 };
		protected static double[] DEFAULT_INTENSITY_25YEAR = new double[] { 215.8, 139.8, 120.1, 77.9, 45.9, 25.7, 10.4, 6, 3.3 };
		protected static double[] DEFAULT_INTENSITY_50YEAR = new double[] { 242.3, 155.7, 134.6, 87.5, 51.4, 28.7, 11.6, 6.6, 3.6 };
		protected static double[] DEFAULT_INTENSITY_100YEAR = new double[] { 268.5, 171.4, 148.9, 97, 56.8, 31.6, 12.8, 7.2, 3.9 };
		/// <summary>
		/// Durations in minutes; getDefaultIntensity finds a duration's position here by the
		/// integer value of its IDFDurationType.
		/// </summary>
		protected static int[] DEFAULT_INDEX = new int[] { 5, 10, 15, 30, 60, 120, 360, 720, 1440 };

		/// <summary>
		/// Only infinities fail; any finite value, including double.MaxValue, passes.
		/// </summary>
		public static bool IsABCValid(double A, double B, double C)
		{
			return !double.IsInfinity(A) && !double.IsInfinity(B) && !double.IsInfinity(C);
		}

		#region properties

		public IDFCurve()
			: this(null)
		{
		}

		/// <summary>
		/// Copies only ReturnPeriod; each subclass constructor copies its own coefficients or
		/// intensities.
		/// </summary>
		public IDFCurve(IDFCurve existingCurve)
		{
			if (existingCurve != null)
			{
				this.ReturnPeriod = existingCurve.ReturnPeriod;
			}
		}

		[NotMapped]
		public bool isABCValid { get { return IDFCurve.IsABCValid(this.A, this.B, this.C); } }

        [Browsable(false)]
        public Int64 Id { get; set; }

		[Browsable(false)]
        public Int64? IDFGroupId { get; set; }

        [Browsable(false)]
        public virtual IDFGroup IDFGroup { get; set; }

		private int _returnPeriod;
		[DisplayName("Return Period (year)")]
		public int ReturnPeriod
		{
			get { return _returnPeriod; }
			set
			{
				// An unchanged value raises no change notification.
				if (_returnPeriod == value)
					return;
				_returnPeriod = value;
				OnPropertyChanged("ReturnPeriod");
			}
		}
		[DataMember]
		public abstract double A { get; set; }
		[DataMember]
		public abstract double B { get; set; }
		[DataMember]
		public abstract double C { get; set; }
		public abstract double Fitted_R2 { get; }

		public abstract ObservableCollection<IDFDurationIntensity> IDFDurationIntensities { get; set; }

		[NotMapped]
        [Browsable(false)]
		public abstract ObservableCollection<IDFDurationIntensity> IDFDurationIntensities_Fitted { get; }

		[NotMapped]
        [Browsable(false)]
        public abstract bool ShowFitted { get; set; }

		#endregion

		#region method

		public abstract void createDefaultDurationIntensities();

		/// <summary>
		/// Takes the first entry whose duration in minutes matches and multiplies its intensity by
		/// the duration in hours: a 30-minute entry of 64.9 gives 64.9 × 30 / 60 = 32.45. Returns 0
		/// when no entry matches.
		/// </summary>
		public double getTotalVolumeForDuration(int durationInMin)
		{
			double ret = 0;
			if (this.IDFDurationIntensities.Where(item => item.Duration_Int == durationInMin).Count() > 0)
			{
				ret = this.IDFDurationIntensities.Where(item => item.Duration_Int == durationInMin).First().Intensity * durationInMin / 60;
			}
			return ret;
		}

		protected static double getDefaultIntensity(int returnPeriod, IDFDurationType duration)
		{
			// Array.IndexOf gives -1 for a duration value absent from DEFAULT_INDEX, and indexing
			// with -1 throws IndexOutOfRangeException before the return period is checked; a
			// listed duration with an unlisted return period yields 0.
			int index = Array.IndexOf(DEFAULT_INDEX, (int)duration);
			switch (returnPeriod)
			{
				case 2: return DEFAULT_INTENSITY_2YEAR[index];
				case 5: return DEFAULT_INTENSITY_5YEAR[index];
				case 10: return DEFAULT_INTENSITY_10YEAR[index];
				case 25: return DEFAULT_INTENSITY_25YEAR[index];
				case 50: return DEFAULT_INTENSITY_50YEAR[index];
				case 100: return DEFAULT_INTENSITY_100YEAR[index];
			}
			return 0;
		}

		/// <summary>
		/// An unlisted return period falls back to the 2-year set. The shared static array itself
		/// is returned, so writing into it changes the default for every later caller.
		/// </summary>
		protected static double[] getDefaultAB(int returnPeriod)
		{
			switch (returnPeriod)
			{
				case 2: return DEFAULT_AB_2YEAR;
				case 5: return DEFAULT_AB_5YEAR;
				case 10: return DEFAULT_AB_10YEAR;
				case 25: return DEFAULT_AB_25YEAR;
				case 50: return DEFAULT_AB_50YEAR;
				case 100: return DEFAULT_AB_100YEAR;
			}
			return DEFAULT_AB_2YEAR;
		}

		/// <summary>
		/// Same 2-year fallback and same shared-array return as getDefaultAB.
		/// </summary>
		protected static double[] getDefaultABC(int returnPeriod)
		{
			switch (returnPeriod)
			{
				case 2: return DEFAULT_ABC_2YEAR;
				case 5: return DEFAULT_ABC_5YEAR;
				case 10: return DEFAULT_ABC_10YEAR;
				case 25: return DEFAULT_ABC_25YEAR;
				case 50: return DEFAULT_ABC_50YEAR;
				case 100: return DEFAULT_ABC_100YEAR;
			}
			return DEFAULT_ABC_2YEAR;
		}

		/// <summary>
		/// Only the return period; subclasses append their own lines.
		/// </summary>
		public override string ToString()
		{
			StringBuilder ret = new StringBuilder();
			ret.Append(this.ReturnPeriod);
			return ret.ToString();
		}

		/// <summary>
		/// Null when the curve is not attached to an IDFGroup.
		/// </summary>
		public override Group getParentGroup()
		{
			if (this.IDFGroup == null)
				return null;
			return this.IDFGroup.getParentGroup();
		}

		#endregion

	}
}
