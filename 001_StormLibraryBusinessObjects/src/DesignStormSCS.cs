/*
 * Builds an SCS design storm for 6, 12 or 24 hours from one of three tables, each mapping an hour
 * mark to the percentage of TotalPrecipitation that falls since the previous mark.
 * calculateTimeSeries chooses the table from TotalDurationHour, spreads each interval's depth
 * evenly over the time steps it covers, and stores each step as a per-hour rate. Setting the
 * precipitation recalculates the series, and the enum-valued TimeStepType and DurationType
 * properties read and write the minute and hour values through their numeric values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;


namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class DesignStormSCS : DesignStormNotSaveTimeSeries
    {
        #region data members and constructors
        public DesignStormSCS() : this(null)
        {
            // These defaults are set after the chained constructor, and no series is calculated
            // here.
            _timeStepMinute = 15;
            _totalDurationHour = 12;
        }
        /// <summary>
        /// this(null) binds to the copy constructor, so the base setup runs before the rounded
        /// precipitation, step and duration are stored and the series is built once.
        /// </summary>
        public DesignStormSCS(double totalPrecipitation,int timeStepMinute,int totalDurationHour)
            : this(null)
        {
            _totalPrecipitation = Math.Round(totalPrecipitation, 2);
            _timeStepMinute = timeStepMinute;
            _totalDurationHour = totalDurationHour;
            calculateTimeSeries();
        }
        private double _totalPrecipitation = 65;

        public DesignStormSCS(DesignStormSCS existingStormSCS)
            : base(existingStormSCS)
        {
            this.DesignStormType = DesignStormType.SCS;
            if (existingStormSCS != null)
            {
                // This goes through the setter, so a value other than 65 recalculates with the
                // step and duration already copied by the base.
                TotalPrecipitation = existingStormSCS.TotalPrecipitation;
            }
        }
        #endregion
        #region properties
        [DisplayName("Total Precipitation (mm)")]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(7)]
        public double TotalPrecipitation
        {
            get { return _totalPrecipitation; }
            set
            {
                // The raw value is compared before rounding, so setting 65.004 while the value is
                // 65 still stores 65 and recalculates.
                if (_totalPrecipitation == value)
                    return;
                _totalPrecipitation = Math.Round( value,2);
                this.OnPropertyChanged("TotalPrecipitation");
                OnPropertyChanged("MaxTime");
                calculateTimeSeries();
            }
        }
        [System.ComponentModel.Browsable(false)]
        public override int TimeStepMinute
        {
            get
            {
                return base.TimeStepMinute;
            }
            set
            {
                base.TimeStepMinute = value;
            }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(5)]
        [DisplayName("Time Step")]
        public DesignStormSCSTimeStepType TimeStepType
        {
            // The minute count is parsed as the enum's numeric value; the setter writes that same
            // numeric value back as minutes.
            get { return (DesignStormSCSTimeStepType)Enum.Parse(typeof(DesignStormSCSTimeStepType), TimeStepMinute.ToString()); ; }
            set
            {
                TimeStepMinute = Convert.ToInt32(value);
            }
        }
         [System.ComponentModel.Browsable(false)]
        public override int TotalDurationHour
        {
            get
            {
                return base.TotalDurationHour;
            }
            set
            {
                base.TotalDurationHour = value;
            }
        }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(6)]
        [DisplayName("Total Duration")]
        public DesingStormSCSDurationType DurationType
        {
            // Like TimeStepType, the hour count is parsed as the enum's numeric value.
            get { return (DesingStormSCSDurationType)Enum.Parse(typeof(DesingStormSCSDurationType), TotalDurationHour.ToString()); ; }
            set
            {
                TotalDurationHour = Convert.ToInt32(value);
            }
        }
        #endregion
        #region private static dictionary fields
       
        /// <summary>
        /// A new dictionary is built on each read; calculateTimeSeries reads the chosen table only
        /// once per run.
        /// </summary>
        private static Dictionary<double, double> IncreamentalSCSTypeII6hr
        {
            get
            {
                return new Dictionary<double, double>()
                    {
                        {0,0},
                      {0.5,2},
                      {1,3},
                      {1.5,3},
                      {2,5},
                      {2.5,6},
                      {2.75,15},
                      {3,39},
                      {3.5,11},
                      {4,5},
                      {4.5,4},
                      {5,3},
                      {6,4},
                    };
            }
        }
        private static Dictionary<double, double> IncreamentalSCSTypeII12hr
        {
            get
            {
                return new Dictionary<double, double>() 
                {
                      
                      {0,0},
                      {2,5}, 
                      {3,3}, 
                      {3.5,2}, 
                      {4,2}, 
                      {4.5,3}, 
                      {5,4}, 
                      {5.5,6}, 
                      {5.75,12}, 
                      {6,33}, 
                      {6.5,9}, 
                      {7,4}, 
                      {7.5,3}, 
                      {8,3}, 
                      {10,7},
                      {12,4},
                };
            }
        }
        private static Dictionary<double, double> IncreamentalSCSTypeII24hr
        {
            get
            {
                return new Dictionary<double, double>() 
                {
                    {0,0},
                      {2,2.2}, 
                      {4,2.6}, 
                      {6,3.2}, 
                      {7,1.8}, 
                      {8,2.2}, 
                      {8.5,1.3}, 
                      {9,1.4},
                      {9.5,1.6},
                      {9.75,0.9},
                      {10,0.9},
                      {10.5,2.3},
                      {11,3.1},
                      {11.5,4.8},
                      {11.75,7.4},
                      {12,30.6},
                      {12.5,7.2},
                      {13,3.7},
                      {13.5,2.7},
                      {14,2.1},
                      {16,6},
                      {20,7.2},
                      {24,4.8},
                };
            }
        }

        #endregion
        #region functions
        public override void calculateTimeSeries()
        {
            DesignStormTimeSeries.Clear();
            // A duration of 6 or 12 hours picks its own table; any other duration uses the 24-hour
            // table.
            Dictionary<double, double> IncreamentalSCSus = TotalDurationHour == 6 ? IncreamentalSCSTypeII6hr : TotalDurationHour == 12 ? IncreamentalSCSTypeII12hr : IncreamentalSCSTypeII24hr;
            double previousHour = 0.0;
            double pendingAmount = 0.0;
            foreach (double loopHour in IncreamentalSCSus.Keys)
            {
                if (loopHour == 0)//start
                {
                    DesignStormTimeSeries.Add(new DesignStormTimeSeries { DateTime = 0, Amount = 0 });
                    continue;
                }
                // Example with 65 mm, the 6-hour table and a 15-minute step: at key 0.5 the depth
                // is 65 × 2 / 100 = 1.3 mm, startIndex is 0 and stepCount is round(30/15) = 2.
                double amount = TotalPrecipitation * IncreamentalSCSus[loopHour] / 100;
                int startIndex = Convert.ToInt32(previousHour * 60 / TimeStepMinute);
                // Convert.ToInt32 rounds halves to even. With a 60-minute step, 0.5 hours gives
                // round(0.5) = 0, so that interval covers no step and its 1.3 mm joins the next
                // interval.
                int stepCount = Convert.ToInt32(loopHour * 60 / TimeStepMinute) - startIndex;
                pendingAmount += amount;
                if (stepCount <= 0)
                {
                    previousHour = loopHour;
                    continue;
                }
                // Continuing the 15-minute example, 1.3 mm over 2 steps is 0.65 mm per step.
                amount = pendingAmount / stepCount;
                pendingAmount = 0;
                
                // Converts depth per step into a per-hour rate: 0.65 × 60 / 15 = 2.6, stored at
                // minutes 15 and 30.
                amount *= 60.0 / TimeStepMinute;
                {
                    // Interval ends are rounded to whole steps; an interval with no step carries its
                    // depth into the next one.
                    for (int i = 1; i <= stepCount; i++)
                    {
                        DesignStormTimeSeries.Add(new DesignStormTimeSeries { DateTime = TimeStepMinute * (startIndex + i), Amount =amount});
                    }

                }
                previousHour = loopHour;
            }
            OnPropertyChanged("DesignStormTimeSeries");
            DesignStormTimeSeriesView.Refresh();
        }

        public override int Order
        {
            get { return 6; }
        }

        

        public override Storm toRainGroupStorm()
        {
            // The base result is used only when it is a StormOtthymo, and only then is the
            // calculated series copied into it.
            var anwser = base.toRainGroupStorm() as StormOtthymo;
            
            if (anwser != null)
            {
                saveTimeSeriesToOtthymoStorm(anwser);
            }

            return anwser;
        }
        #endregion

    }
}
