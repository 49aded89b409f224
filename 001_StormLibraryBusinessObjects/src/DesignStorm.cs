#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Data;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;

#endregion

namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// Design Storm
    /// </summary>
    [Serializable]
    public abstract class DesignStorm : DataWithTimeStampCollection, IStorm
    {
        /// <summary>
        /// Export design storm to CSV
        /// </summary>
        private static string OUTPUT_FORMAT = "{0},{1}";

        /// <summary>
        /// Calculate time series
        /// </summary>
        public abstract void calculateTimeSeries();

        /// <summary>
        /// Main construct
        /// </summary>
        public DesignStorm():this(null)
        { }

        /// <summary>
        /// The total Design Storm hour
        /// </summary>
        protected int _totalDurationHour = 4;
        /// <summary>
        /// Time Step in Minute
        /// </summary>
        protected int _timeStepMinute = 10;

        /// <summary>
        /// The unit
        /// </summary>
        protected Unit _unit = Unit.Metric;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ExistingDesignStorm"></param>
        public DesignStorm(DesignStorm ExistingDesignStorm)
            :base(ExistingDesignStorm)
        {
            // A null source leaves the field defaults of 4 hours and 10-minute steps in place.
            if (ExistingDesignStorm == null)
            {
                return;
            }
            _totalDurationHour = ExistingDesignStorm.TotalDurationHour;
            _timeStepMinute = ExistingDesignStorm.TimeStepMinute;
            _unit = ExistingDesignStorm.Unit;
        }
       #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the design storm time series.
        /// </summary>
        /// <value>The design storm time series.</value>
        [Browsable(false), System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public virtual ObservableCollection<IDataWithTimeStamp> DesignStormTimeSeries
        {
            get
            {
                //The original files (VB6) did not save the DesignStormTimeSeries. So we need to calculate it on the fly
                if (_dataCollection == null || _dataCollection.Count == 0)
                {
                    // Series that were never stored are rebuilt on first read, so an empty
                    // collection always triggers GetTimeSeries rather than being returned as
                    // empty.
                    _dataCollection = GetTimeSeries();
                }
                return _dataCollection;
            }
        }
        /// <summary>
        /// Gets or sets the group id.
        /// </summary>
        /// <value>The group id.</value>
        [Browsable(false)]
        public long? GroupId
        { get; set; }

        /// <summary>
        /// Field for group
        /// </summary>
        private Group _group;
        /// <summary>
        /// Gets or sets the group.
        /// </summary>
        /// <value>The group.</value>
        [Browsable(false)]
        public virtual Group Group
        {
            get { return _group; }
            set
            {
                if (_group == value)
                {
                    return;
                }
                _group = value;
                OnPropertyChanged("Group");
            }
        }

        /// <summary>
        /// Max Time in minute
        /// </summary>
        /// <value>The max time.</value>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped,Browsable(false)]
        public double MaxTime
        {
            get
            {
                // A zero or negative step falls back to 10 minutes so the reported end time never
                // collapses onto the last sample.
                long _calTime = (TimeStepMinute > 0) ? TimeStepMinute : 10;
                if (DesignStormTimeSeries.Count > 0)
                {
                    // Times are stored as offsets from 1 January 2000; the end time is the last
                    // sample's offset plus one step, for example a last sample at 50 minutes with
                    // a 10-minute step gives 60.
                    return (DesignStormTimeSeries.Max(item => item.DateTime_DateTime).Subtract(global::StormLibrary.BusinessObjects.DesignStormTimeSeries.STARTING_TIME).TotalMinutes + _calTime);
                }
                return _calTime;
            }
        }
        private ICollectionView _designStormTimeSeriesView;
        /// <summary>
        /// Gets the design storm time series view.
        /// </summary>
        /// <value>The design storm time series view.</value>
        public ICollectionView DesignStormTimeSeriesView
        {
            get
            {
                if (_designStormTimeSeriesView == null)
                {
                    // The view wraps the collection instance that exists at first access; later
                    // reassignment of the backing collection is not seen by it.
                    _designStormTimeSeriesView = new ListCollectionView(DesignStormTimeSeries);
                    _designStormTimeSeriesView.SortDescriptions.Add(new SortDescription("DateTime", ListSortDirection.Ascending));
                }
                return _designStormTimeSeriesView;
            }
        }

        /// <summary>
        /// Get the design storm type
        /// </summary>
        /// <value>The type of the design storm.</value>
        [Browsable(false)]
        public DesignStormType DesignStormType
        { get; set; }

        /// <summary>
        /// Gets or sets the total duration hour.
        /// </summary>
        /// <value>The total duration hour.</value>
        [DisplayName("Total Duration (hour)")]
        [PropertyOrderAttribute(6)]
        virtual public int TotalDurationHour
        {
            get { return _totalDurationHour; }
            set
            {
                if (_totalDurationHour == value)
                {
                    return;
                }
                _totalDurationHour = value;
                OnPropertyChanged("TotalDurationHour");

                // Mass and Read storms keep their series as entered, so only computed storm types
                // are recalculated when the duration changes.
                if (DesignStormType != DesignStormType.Mass && this.DesignStormType != DesignStormType.Read)
                {
                    calculateTimeSeries();
                }
                OnPropertyChanged("MaxTime");
            }
        }



        /// <summary>
        /// Gets or sets the time step minute.
        /// </summary>
        /// <value>The time step minute.</value>
        [DisplayName("Time Step (minute)")]
        [PropertyOrderAttribute(5)]
        virtual public int TimeStepMinute
        {
            get { return _timeStepMinute; }
            set
            {
                if (_timeStepMinute == value)
                {
                    return;
                }
                _timeStepMinute = value;
                OnPropertyChanged("TimeStepMinute");
                // Same rule as for duration: only computed storm types regenerate their series on
                // a step change.
                if (DesignStormType != DesignStormType.Mass && this.DesignStormType != DesignStormType.Read)
                {
                    calculateTimeSeries();
                }

                OnPropertyChanged("MaxTime");
            }
        }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>The unit.</value>
        [DisplayName("Units"),PropertyOrderAttribute(10)]
        virtual public Unit Unit
        {
            get { return _unit; }
            set
            {
                if (_unit == value)
                {
                    return;
                }
                _unit = value;
                OnPropertyChanged("Unit");
                // The header text depends on the unit, so bound column captions must be refreshed
                // together with it.
                OnPropertyChanged("UnitHeader");
            }
        }

        /// <summary>
        /// Gets the rainfall intensity column header.
        /// </summary>
        /// <value>The rainfall intensity column header.</value>
        public string UnitHeader
        {
            get
            {
                if (this.Unit == Unit.Imperial)
                {
                    return "Rainfall Internsity (in/hr)";
                }
                return "Rainfall Internsity (mm/hr)";
            }
        }
        #endregion

        #region Public Function

        /// <summary>
        /// Export to CSV file
        /// </summary>
        /// <param name="filePath"></param>
        public void Export2CSV(string filePath)
        {
           
            using (var w = new StreamWriter(filePath))
            {
                w.WriteLine(string.Format(OUTPUT_FORMAT, "time(minute)", Unit == Unit.Imperial ? "rainfall intensity(in/hr)" : "rainfall intensity(mm/hr)"));
                foreach (var item in DesignStormTimeSeries)
                {
                    // The values are written as stored, in the storm's Unit, as the header says.
                    w.WriteLine(string.Format(OUTPUT_FORMAT, (item as DesignStormTimeSeries).DateTime, item.Value1.ToString("F3")));
                }
            }
        }

        /// <summary>
        /// Export to STM file
        /// </summary>
        /// <param name="filePath"></param>
        public void Export2STM(string filePath)
        {

            using (var w = new StreamWriter(filePath))
            {
                w.WriteLine("2");//Code
                w.WriteLine(Name + ", Exported from Storm Library on " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                int intervalCount = 0;
                // Step file layout is: code, title, time step, interval count, one intensity per
                // line, then -1 as terminator.
                w.WriteLine(TimeStepMinute);//Delta
                if (TimeStepMinute > 0)
                {
                    // Interval count uses integer division, for example 4 hours at 10-minute steps
                    // gives 240 / 10 = 24; a zero step writes 0.
                    intervalCount = ((TotalDurationHour * 60) / TimeStepMinute);
                }
                w.WriteLine(intervalCount); //Number of Intervals
                foreach (var item in DesignStormTimeSeries)
                {
                    w.WriteLine(item.Value1.ToString("F3"));
                }
                w.WriteLine(-1); //END
            }
        }
        #endregion
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(base.ToString());
            sb.AppendLine("----------------- Design Storm  -----------------");
            sb.AppendLine(string.Format("{0}_{1}", TotalDurationHour, TimeStepMinute));
            return sb.ToString();
        }


        
        /// <summary>
        /// Save Design Storm TimeSeries to Otthymo Storm
        /// </summary>
        /// <param name="storm"></param>
        protected void saveTimeSeriesToOtthymoStorm(StormOtthymo storm)
        {
            if (storm == null)
            {
                throw new Exception("The Otthymo storm is empty.");
            }
            List<IDateTimeValue> _values = new List<IDateTimeValue>();
            foreach (var item in DesignStormTimeSeries)
            {
                // Minute offsets are turned into dates counted from 1 January of year 1, the
                // origin the target storm expects.
                _values.Add(new DataValue(new DateTime(1, 1, 1).AddMinutes((item as DesignStormTimeSeries).DateTime), item.Value1));
            }
            storm.SaveTimeSeries(_values, true);
            storm.Type = StormFileType.Read;
            storm.Description = this.Name;
            storm.DataSource = Storm.DataSourceType.Imported;
        }

        /// <summary>
        /// Convert Design Storm to Storm
        /// </summary>
        /// <returns></returns>
        virtual public Storm toRainGroupStorm()
        {
            return new StormOtthymo(Name, Description) 
                                                { 
                                                    TimeStep = TimeStepMinute,
                                                    UserTimeStep = TimeStepMinute,
                                                    TotalDuration = TotalDurationHour,
                                                    IUnit = Unit
                                                };
        }

        /// <summary>
        /// Convert Design Storm to Storm
        /// </summary>
        /// <returns></returns>
        public Storm toRainGroupStormContinuous()
        {
            var _newStorm = new StormContinuousOtthymo(Name, Description);
            List<VO3.BusinessObjects.Data.StormTimeSeries> _data = new List<VO3.BusinessObjects.Data.StormTimeSeries>();
            foreach (var item in DesignStormTimeSeries)
            {
                _data.Add(new VO3.BusinessObjects.Data.StormTimeSeries
                {
                    DateTime = item.DateTime_DateTime,
                    Value = item.Value1 * TimeStepMinute / 60.0d
                });
            }
            _newStorm.SaveTimeSeries(_data, false);
            return _newStorm;
        }


        /// <summary>
        /// Find parent group
        /// </summary>
        /// <returns></returns>
        public override Group getParentGroup()
        {
            return Group;
        }

        /// <summary>
        /// Remove from Design Storm Library
        /// </summary>
        public override void Remove()
        {
            if (Group != null)
            {
                Group.RemoveDesignStorm(this, true);
            }
        }

        /// <summary>
        /// must implement
        /// </summary>
        protected override System.Data.DbType TimeSeriesDataDateTimeType => DbType.Int32;

        protected override string TimeSeriesDataTableName =>
            nameof(global::StormLibrary.BusinessObjects.DesignStormTimeSeries);

        protected override string TimeSeriesDataValueColumns => "Amount";

        protected override IDataWithTimeStamp CreateTimeSeriesData(System.Data.SQLite.SQLiteDataReader reader)
        {
            return new DesignStormTimeSeries
            {
                DateTime = Convert.ToInt32(reader["DateTime"]),
                Amount= Convert.ToDouble(reader["Amount"]),
            };
        }
        #region Not supported


        /// <summary>
        /// Gets the gauge.
        /// </summary>
        /// <value>The gauge.</value>
        public override Gauge Gauge
        {
            get { throw new NotImplementedException(); }
        }
        #endregion

        /// <summary>
        /// Adds the rain group.
        /// </summary>
        /// <param name="projectType">Type of the project.</param>
        /// <param name="rg">The rg.</param>
        public void Add2RainGroup(ProjectType projectType, RainGroup rg)
        {
            // Event projects reject series above 2000 records before any conversion work is done.
            if (projectType == ProjectType.Otthymo && (DataCollection.Count() > 2000))
            {
                throw new Exception("Otthymo model doesn't support storm data with more than 2000 records.");
            }


            Storm _newStorm=null;
            if (projectType == ProjectType.ContinuousOtthymo)
            {
                _newStorm = toRainGroupStormContinuous();
            }
            else
            {
                _newStorm = toRainGroupStorm();
                if (this is DesignStormMass)
                {
                    (_newStorm as StormOtthymo).DataSource = Storm.DataSourceType.Imported;
                }
            }

            // An empty storm is rejected so an unusable entry is never added to the rain group.
            if (_newStorm.GetDataValuesList().Count == 0)
            {
                throw new Exception("The storm is empty. Please check the data.");
            }
            // New storms go to the end of the group's ordering.
            _newStorm.Order = rg.Storms.Count() + 1;
            string _newRainGroupName = _newStorm.Name;
            
            int index = 0;
            // On a name clash a suffix is appended to the already suffixed name, so repeated
            // clashes grow as name-0, name-0-1 and so on.
            while (rg.Storms.Where(item => item.Name.Equals(_newRainGroupName)).Count() > 0)
            {
                _newRainGroupName = string.Format("{0}", _newRainGroupName + '-' + index++);
            }
            _newStorm.Name = _newRainGroupName;
            rg.Storms.Add(_newStorm);
            rg.IsExpanded = true;
        }


        /// <summary>
        /// transform to Resource Library Storm 
        /// Empty in itself except for Chicago
        /// </summary>
        /// <param name="storm"></param>
        public virtual void toResourceLibraryStorm(StormOtthymo storm)
        {
        }
    }
}
