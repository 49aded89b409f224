/*
 * Base class for a named climate series whose rows are stored by subclasses, which supply deletion
 * and loading through three abstract methods. GetDataValuesList wraps GetDataValues, which by
 * default calls GetTimeSeries, and turns any exception into an empty list. StartingTime,
 * EndingTime, TotalDurationHour and TimeStepMinute each load the rows through that list on first
 * use and compute their result with extension helpers on the list. Each keeps its result in a
 * private field for later reads, and AES export reads through the same list.
 */
namespace VO3.BusinessObjects.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.SQLite;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows.Controls.WpfPropertyGrid;
    using VO3.BusinessObjects.Interfaces;
    using VALRENO;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Windows.Media;
    using ThirdParty.Logger;

    [CategoryOrder("General", 0)]
    [CategoryOrder("Parameter", 1)]
    [Serializable]
    [DataContract(IsReference = true)]
    public abstract class TimeSeriesData : ClimateDatabaseItem
    {
        #region Member Variables

        /// <summary>
        /// Position within the owning group. EvaporationGroup.Clone rewrites it as 1, 2, 3.
        /// </summary>
        [DataMember]
        private int _order;

        [DataMember]
        private Color? _color;

        /// <summary>
        /// Caches for the derived properties below. None carries DataMember, so they are not
        /// serialized with the object.
        /// </summary>
        private DateTime? _startingTime;
        private DateTime? _endingTime;
        /// <summary>
        /// For these two doubles, 0 means not yet computed. A series whose real duration or step is
        /// 0 therefore loads its rows again on every read.
        /// </summary>
        private double _totalDurationHour;
        private double _timeStepMinute;

        #endregion

        #region Constructors

        public TimeSeriesData() { }

        public TimeSeriesData(string name, string description = "")
            : base(name, description) { }


        #endregion

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        [Browsable(false)]
        public int Order
        {
            get { return _order; }
            set
            {
                // Compares through the getter, which returns _order, so an equal value is ignored
                // and no PropertyChanged is raised.
                if (Order == value) return;
                _order = value;
                OnPropertyChanged("Order");
            }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        [Browsable(false)]
        public Color? Color
        {
            get { return _color; }
            set
            {
                if (_color == value) return;
                _color = value;
                OnPropertyChanged("Color");
            }
        }

        #region Abstract Methods

        public abstract bool DeleteTimeSeries();
        public abstract List<IDateTimeValue> GetTimeSeries();
        public abstract IEnumerable<IDateTimeValue> GetTimeSeriesEnumerable();

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Subclasses may override this to supply values from another source. The derived
        /// properties and the AES export all read through it.
        /// </summary>
        public virtual IEnumerable<IDateTimeValue> GetDataValues()
        {
            return GetTimeSeries();
        }

        public List<IDateTimeValue> GetDataValuesList()
        {
            try
            {
                // ToList forces full enumeration inside the try, so a lazily enumerated override
                // also has its failures caught here.
                return GetDataValues().ToList();
            }
            catch (Exception)
            {
                return new List<IDateTimeValue>();
            }
        }

        public void ExportAESFile(string aesFile, DateTime? startAnalysisOn = null, DateTime? endAnalysisOn = null)
        {
            var hyetographDataValues = this.GetDataValuesList();
            if (hyetographDataValues == null)
                return;

            // Writes the file through an extension on the value list, passing the optional
            // analysis bounds on as given.
            hyetographDataValues.ExportAESFile(aesFile, startAnalysisOn, endAnalysisOn);
        }

        // validation summary
        public override string this[string columnName]
        {
            get
            {
                // Only the Name rule is checked, and it runs when columnName is null, empty or
                // "Name". The message ends with a newline so that a caller such as
                // EvaporationGroup can append it directly.
                string errors = string.Empty;
                if (string.IsNullOrEmpty(columnName) || columnName == "Name")
                {
                    if (string.IsNullOrEmpty(Name))
                    {
                        errors += Properties.Resources.SCENARIO_E_NAME + Environment.NewLine;
                    }
                }

                return errors;
            }
        }

        #endregion

        [NotMapped]
        [Browsable(false)]
        public DateTime? StartingTime
        {
            get
            {
                // Computed on the first read and reused while it is non-null. A null result is
                // recomputed on the next read.
                if (_startingTime == null)
                {
                    var timeseries = GetDataValuesList();
                    if (timeseries == null)
                        return null;

                    _startingTime = timeseries.StartingTime();
                }
                return _startingTime;
            }
        }

        [NotMapped]
        [Browsable(false)]
        public DateTime? EndingTime
        {
            get
            {
                if (_endingTime == null)
                {
                    var timeseries = GetDataValuesList();
                    if (timeseries == null)
                        return null;

                    _endingTime = timeseries.EndingTime();
                }
                return _endingTime;
            }
        }

        [NotMapped]
        [Browsable(false)]
        public double TotalDurationHour
        {
            get
            {
                if (_totalDurationHour == 0)
                {
                    var timeseries = GetDataValuesList();
                    if (timeseries == null)
                        return 0;
                    _totalDurationHour = timeseries.TotalDurationHour();

                    // StormOtthymo series get one time step added. For example, a 5-minute step
                    // adds 5/60, about 0.083 hours.
                    if (this is StormOtthymo)
                    {
                        _totalDurationHour += this.TimeStepMinute / 60;
                    }
                }
                return _totalDurationHour;
            }
        }

        [NotMapped]
        [Browsable(false)]
        public double TotalDurationDay { get { return this.TotalDurationHour / 24; } }

        [NotMapped]
        [Browsable(false)]
        public double TimeStepMinute
        {
            get
            {
                if (_timeStepMinute == 0)
                {
                    var timeseries = GetDataValuesList();
                    if (timeseries == null)
                        return 0;
                    // The step comes from the list's TimeStepMinute extension. TotalDurationHour
                    // also reads it for StormOtthymo series.
                    _timeStepMinute = timeseries.TimeStepMinute();
                }
                return _timeStepMinute;
            }
        }
    }
}
