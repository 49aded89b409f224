/*
 * One duration–intensity pair, either stored as measured data or computed from a curve's
 * coefficients.
 */
using System;
using System.Xml.Serialization;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class IDFDurationIntensity : StormLibraryBase
    {
        public IDFDurationIntensity() :this(null)
        {
        }

        /// <summary>
        /// double.MinValue until an intensity is assigned or copied.
        /// </summary>
        private double _intensity = double.MinValue;
        /// <summary>
        /// Copies the duration and intensity, but not Id or the owning curve.
        /// </summary>
        public IDFDurationIntensity(IDFDurationIntensity existingIntensity)
        {
            if (existingIntensity != null)
            {
                Duration = existingIntensity.Duration;
                _intensity = existingIntensity.Intensity;
            }
        }

        public Int64 Id { get; set; }

        public IDFDurationType Duration { get; set; }

        public double Intensity
        {
            get { return _intensity; }
            set
            {
                if (_intensity == value)
                    return;
                _intensity = value;
                OnPropertyChanged("Intensity");
            }
        }

        public Int64 IDFCurveDataPairId { get; set; }

        public virtual IDFCurveDataPair IDFCurveDataPair { get; set; }

        /// <summary>
        /// Intensity = A / (minutes + B)^C; for a duration value of 60 with A = 645, B = 4.5 and C
        /// = 1, the result is 645 / 64.5 = 10.
        /// </summary>
        public void CalculateIntensity(IDFCurveABC curve)
        {
            Intensity = curve.A / Math.Pow(((int)Duration + curve.B), curve.C);
        }

        /// <summary>
        /// Intensity = A × hours^B, converting the duration's minute value to hours; 120 minutes
        /// with A = 20 and B = -1 gives 20 × 2^-1 = 10.
        /// </summary>
        public void CalculateIntensity(IDFCurveAB curve)
        {
            Intensity = curve.A * Math.Pow(((int)Duration / 60.0), curve.B);
        }

        public int Duration_Int
        {
            get { return (int)Duration; }
        }

        public override string ToString()
        {
            return string.Format("{0},{1}", Duration, Intensity);
        }
    }
}
