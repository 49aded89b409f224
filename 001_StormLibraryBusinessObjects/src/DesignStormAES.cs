/*
 * Builds an AES design storm by scaling a fixed cumulative mass curve chosen by region.
 * getMassCurve turns the region's 13-point table into ordered MassCurveSeries. toMassStorm wraps
 * those points, the total precipitation and the duration in a DesignStormMass. calculateTimeSeries
 * lets that mass storm compute the intensities and copies its items into this storm's series.
 * Changing precipitation or region recomputes the series directly; changing duration or time step
 * goes through the base setters, which call the overridden calculateTimeSeries unless the type is
 * Mass or Read. toRainGroupStorm then writes the computed series into a StormOtthymo.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.Data;

#endregion

namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// AES
    /// </summary>
    [Serializable]
    public class DesignStormAES : DesignStormNotSaveTimeSeries
    {
       /// <summary>
       /// Default total depth used when no precipitation is given; the parameterless constructor
       /// keeps it.
       /// </summary>
       private double _totalPrecipitation =65.0d;
       private DesignStormAESRegionType _region = DesignStormAESRegionType.SouthernOntario;

       #region Constructor
       /// <summary>
       /// Chains to the copy constructor with null, which only sets DesignStormType to AES, then
       /// applies one-hour, five-minute Southern Ontario defaults; no series is computed here.
       /// </summary>
       public DesignStormAES()
           : this(null)
       {
           _timeStepMinute = 5;
           _totalDurationHour = 1;
           _region = DesignStormAESRegionType.SouthernOntario;
       }

       /// <summary>
       /// Also chains through the null copy path so the storm type is set before calculating. The
       /// duration enum's numeric value is taken as the hour count, the same mapping DurationType
       /// parses back.
       /// </summary>
       public DesignStormAES(double totalPrecipitation, DesignStormAESRegionType region, DesignStormAESDurationType duration)
          : this(null)
       {
           // Rounded to two decimals as the setter does, e.g. 50.456 is stored as 50.46.
           _totalPrecipitation = Math.Round(totalPrecipitation,2);
           _totalDurationHour = Convert.ToInt32( duration);
           _region = region;
           // A one-hour storm uses 5-minute steps; any other duration uses 15.
           _timeStepMinute = duration == DesignStormAESDurationType.Hour1 ? 5 : 15;
           // Runs last so the curve is built from the region, duration, step and depth just set.
           calculateTimeSeries();
       }

       public DesignStormAES(DesignStormAES existingStormAES)
            : base(existingStormAES)
        {
            this.DesignStormType = DesignStormType.AES;
            if (existingStormAES == null)
            {
                return;
            }
             // Only the AES-specific fields are copied here; the series is then rebuilt from them
             // rather than copied.
             _totalPrecipitation = existingStormAES.TotalPrecipitation;
             _region = existingStormAES.Region;
             calculateTimeSeries();
        }
        #endregion

        #region DesignStormAES Properties
        /// <summary>
       /// Gets or sets the total precipitation.
       /// </summary>
       /// <value>The total precipitation.</value>
       [DisplayName("Total Precipitation (mm)")]
        [PropertyOrderAttribute(7)]
        public double TotalPrecipitation
        {
            get { return _totalPrecipitation; }
            set
            {
                // The guard compares the unrounded input, so a value that differs only past two
                // decimals passes it, is rounded back and still triggers notifications and a
                // recomputation.
                if (_totalPrecipitation == value)
                {
                    return;
                }
                _totalPrecipitation = Math.Round(value,2);
                OnPropertyChanged("TotalPrecipitation");
                OnPropertyChanged("MaxTime");
                calculateTimeSeries();
            }
        }
        /// <summary>
       /// Gets or sets the region.
       /// </summary>
       /// <value>The region.</value>
       [DisplayName("Region in Canada")]
        [PropertyOrderAttribute(8)]
       public DesignStormAESRegionType Region
       {
           get { return _region; }
           set
           {
               if (_region == value)
               {
                   return;
               }
               // Region selects the mass curve table, so any change rebuilds the whole series.
               _region = value;
               this.OnPropertyChanged("Region");
               calculateTimeSeries();
           }
       }

        /// <summary>
        /// Gets or sets the time step minute.
        /// </summary>
        /// <value>The time step minute.</value>
        [Browsable(false)]
        override public int TimeStepMinute
        {
            // Delegates to the base property so its recalculation and MaxTime notification still
            // run; the override only hides the raw minutes from the property grid.
            get{return base.TimeStepMinute;}
            set {base.TimeStepMinute=value;}
        }

        /// <summary>
        /// Gets the time step.
        /// </summary>
        /// <value>The time step.</value>
        [DisplayName("Time Step"),PropertyOrderAttribute(5),Browsable(false),System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public DesignStormAESTimeStepType TimeStepType
        {
            // Maps the minute count to the enum by numeric value, e.g. 15 parses to the member
            // whose value is 15; setting it goes through TimeStepMinute and so recalculates.
            get { return (DesignStormAESTimeStepType)Enum.Parse(typeof(DesignStormAESTimeStepType), TimeStepMinute.ToString()); }
            set { TimeStepMinute = Convert.ToInt32(value); }
        }

        /// <summary>
        /// Gets or sets the total duration hour.
        /// </summary>
        /// <value>The total duration hour.</value>
        [Browsable(false)]
        override public  int TotalDurationHour
        {
            get { return base.TotalDurationHour; }
            set { base.TotalDurationHour = value; }
        }

        /// <summary>
        /// Gets the duration.
        /// </summary>
        /// <value>The duration.</value>
        [DisplayName("Total Duration"), PropertyOrderAttribute(6)]
        [Browsable(false), System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public DesignStormAESDurationType DurationType
        {
            get
            {
                // Same numeric mapping as TimeStepType, from the hour count to the duration enum;
                // the parameterized constructor uses the reverse conversion.
                return (DesignStormAESDurationType)Enum.Parse(typeof(DesignStormAESDurationType), TotalDurationHour.ToString());
            }
            set
            {
                TotalDurationHour = Convert.ToInt32(value);
            }
        }

        #endregion
        /// <summary>
        /// Get the display order
        /// </summary>
        /// <returns></returns>
        public override int Order
        {
            // Fixed sort position for this storm type; the Chicago storm uses 8.
            get { return 7; }
        }

        #region override function

        /// <summary>
        /// Convert to Storm
        /// </summary>
        /// <returns></returns>
        override public Storm toRainGroupStorm()
        {
            // The base builds a StormOtthymo carrying name, time step, duration and unit; the
            // computed intensities are then written into it, which also marks it as a Read,
            // imported storm.
            var _newStorm = base.toRainGroupStorm() as StormOtthymo;
            if (_newStorm != null)
            {
                saveTimeSeriesToOtthymoStorm(_newStorm);
            }

            return _newStorm;
        }


        /// <summary>
        /// Convert to mass curve data
        /// </summary>
        /// <returns></returns>
        public DesignStormMass toMassStorm()
        {
            // getMassCurve is an iterator, so the region lookup, and any failure on an unmatched
            // region, only happens when the foreach below enumerates it.
            var curves = getMassCurve(Region, DurationType);
            var massDesignStorm = new DesignStormMass();
            
            //Default
            massDesignStorm.UserTimeStepMinute = TimeStepMinute;
            // Every table has 13 points, that is 12 intervals, so the mass step is the duration
            // split in twelve with integer division: 1 hour gives 5 minutes, 2 hours gives 10.
            massDesignStorm.TimeStepMinute = TotalDurationHour * 60 / 12;
            massDesignStorm.TotalDurationHour = TotalDurationHour;

            massDesignStorm.TotalPrecipitation = TotalPrecipitation;
            massDesignStorm.Description = "1-hr Mass Curve for " + Region.ToString();
            foreach (var item in curves)
            {
                massDesignStorm.MassCurveSeries.Add(item);
            }
            // Called only after all curve points have been added.
            massDesignStorm.saveMassCurve();
            return massDesignStorm;
        }


        /// <summary>
        /// Calculates the time series.
        /// </summary>
        override public void calculateTimeSeries()
        {
            // A new mass storm is built on every call, so the result always reflects the current
            // region, duration, step and depth.
            var _massStorm = toMassStorm();
            _massStorm.calculateTimeSeries();

            // Contents are replaced in place instead of assigning a new collection, so
            // DesignStormTimeSeriesView, created once over this collection, keeps showing it; the
            // mass storm's items are added as the same objects.
            DesignStormTimeSeries.Clear();
            foreach (var item in _massStorm.DesignStormTimeSeries)
            {
                DesignStormTimeSeries.Add(item);
            }
            this.OnPropertyChanged("DesignStormTimeSeries");
            // Refresh re-applies the ascending DateTime sort the view was created with.
            this.DesignStormTimeSeriesView.Refresh();
        }
        #endregion

        private IEnumerable<MassCurveSeries> getMassCurve(DesignStormAESRegionType region, DesignStormAESDurationType duration)
        {
            double[] massCurve = null;
            switch (region)
            {
                case DesignStormAESRegionType.AtlanticCanada: massCurve = MassCurveAtlanticCanada1hr; break;
                case DesignStormAESRegionType.BCCoast: massCurve = MassCurveBCCoast1hr; break;
                case DesignStormAESRegionType.BCInterrior: massCurve = MassCurveBCInterior1hr; break;
                case DesignStormAESRegionType.NorthernOntario: massCurve = MassCurveNorthernOntario1hr; break;
                case DesignStormAESRegionType.NorthernQuebec: massCurve = MassCurveNorthernQuebec1hr; break;
                case DesignStormAESRegionType.Prairies: massCurve = MassCurvePrairies1hr; break;
                case DesignStormAESRegionType.SouthernOntario: massCurve = MassCurveSouthernOntario1hr; break;
                case DesignStormAESRegionType.SouthwestQuebec: massCurve = MassCurveSouthwestQuebec1hr; break;
                case DesignStormAESRegionType.SaultSteMarie: massCurve = MassCurveSaultSteMarie1hr; break;
            }
            // Orders start at 1, so a 13-point table yields orders 1 to 13.
            var i = 1;
            // An enum value with no case leaves massCurve null, which fails here when the sequence is
            // enumerated.
            foreach (var item in massCurve)
            {
                yield return new MassCurveSeries { Order = i++, Value = item };
            }
            yield break;
        }

        #region AES Mass

        /// <summary>
        /// Each table below holds 13 values rising from 0.0 to 1.0; getMassCurve passes them on
        /// unchanged as MassCurveSeries values, and a new array is returned on every read.
        /// </summary>
        private static double[] MassCurveSaultSteMarie1hr
        {
            get
            {
                return new double[]{
        0.0,0.01,0.04,0.12,0.28,0.59,0.74,0.85,0.92,0.96,0.98,0.99,1.0};
            }
        }

        /// <summary>
        /// Gets the mass curve southern ontario1hr.
        /// </summary>
        /// <value>The mass curve southern ontario1hr.</value>
        private static double[] MassCurveSouthernOntario1hr
        {
            get
            {
                return new double[]{
        0.0,0.01, 0.04,0.12,0.27,0.55,0.70,0.82,0.9,0.95,0.98,0.99,1.0};
            }
        }
        /// <summary>
        /// Gets the mass curve atlantic canada1hr.
        /// </summary>
        /// <value>The mass curve atlantic canada1hr.</value>
        private static double[] MassCurveAtlanticCanada1hr
        {
            get
            {
                return new double[]{0.0,0.01,
								0.05,
								0.15,
								0.32,
								0.59,
								0.73,
								0.84,
								0.91,
								0.96,
								0.98,
								0.99,
                                1.0};
            }
        }
        /// <summary>
        /// Gets the mass curve northern quebec1hr.
        /// </summary>
        /// <value>The mass curve northern quebec1hr.</value>
        private static double[] MassCurveNorthernQuebec1hr
        {
            get
            {
                return new double[]{0.0,0.01,
								0.07,
								0.22,
								0.54,
								0.69,
								0.80,
								0.88,
								0.93,
								0.96,
								0.98,
								0.99,1.0};
            }
        }
        /// <summary>
        /// Gets the mass curve southwest quebec1hr.
        /// </summary>
        /// <value>The mass curve southwest quebec1hr.</value>
        private static double[] MassCurveSouthwestQuebec1hr
        {
            get
            {
                return new double[]{0.0,0.01,
                                0.05,
                                0.14,
                                0.32,
                                0.61,
                                0.75,
                                0.85,
                                0.92,
                                0.96,
                                0.98,
                                0.99,1.0};
            }
        }

        /// <summary>
        /// Gets the mass curve northern ontario1hr.
        /// </summary>
        /// <value>The mass curve northern ontario1hr.</value>
        private static double[] MassCurveNorthernOntario1hr
        {
            get
            {
                return new double[]{
        0.0,0.01,    0.04,0.12,0.28,0.59,0.74,0.85,0.92,0.96,0.98,0.99,1.0};
            }
        }

        /// <summary>
        /// Gets the mass curve prairies1hr.
        /// </summary>
        /// <value>The mass curve prairies1hr.</value>
        private static double[] MassCurvePrairies1hr
        {
            get
            {
                return new double[]{
        0.0,0.01,
        0.08,
        0.25,
        0.56,
        0.69,
        0.80,
        0.88,
        0.93,
        0.96,
        0.98,
        0.99,1.0};
            }
        }
        /// <summary>
        /// Gets the mass curve bC interior1hr.
        /// </summary>
        /// <value>The mass curve bC interior1hr.</value>
        private static double[] MassCurveBCInterior1hr
        {
            get
            {
                return new double[]{
        0.0,
        0.04,
        0.21,
        0.53,
        0.67,
        0.77,
        0.85,
        0.91,
        0.95,
        0.97,
        0.98,
        0.99,1.0};
            }
        }
        /// <summary>
        /// Gets the mass curve bC coast1hr.
        /// </summary>
        /// <value>The mass curve bC coast1hr.</value>
        private static double[] MassCurveBCCoast1hr
        {
            get
            {
                return new double[]{
        0.0,0.01,0.04,0.10,0.20,0.35,0.56,0.72,0.84,0.92,0.97,0.99,1.0};
            }
        }

        #endregion
    }
}
