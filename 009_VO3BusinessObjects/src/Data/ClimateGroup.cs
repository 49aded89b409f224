/*
 * Derives group-wide timing from the time series that each concrete group supplies through the
 * abstract TimeSeriesDataCollection. The group's step is the coarsest step among its members. Its
 * time window runs from the latest member start to the earliest member end, which is the span
 * every member covers. StartingTime and EndingTime keep their first non-null result, while
 * TimeStepMinute is recomputed on every read. The selection and expansion flags are view state
 * marked NotMapped and hidden from property browsing.
 */
namespace VO3.BusinessObjects.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using System.Runtime.Serialization;

    [Serializable]
    [DataContract(IsReference = true)]
    public abstract class ClimateGroup : ClimateDatabaseItem
    {
        private bool _assignByName = false;
        private bool _isSelected = false;
        private bool _isExpanded = false;

        public ClimateGroup() { }

        public ClimateGroup(string name, string description = "")
            : base(name, description) { }
        
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, as IsSelected and
        /// IsExpanded below also do.
        /// </summary>
        public bool AssignByName
        {
            get { return _assignByName; }
            set {
                if (value != _assignByName){
                    _assignByName = value;
                    OnPropertyChanged("AssignByName");
                }
            }
        }

        #region Properties Not Mapped

        [NotMapped]
        [System.ComponentModel.Browsable(false)]
        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                if (value != this._isSelected)
                {
                    this._isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        [NotMapped]
        [System.ComponentModel.Browsable(false)]
        public bool IsExpanded
        {
            get { return this._isExpanded; }
            set
            {
                if (value != this._isExpanded)
                {
                    this._isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }
            }
        }

        public abstract IEnumerable<TimeSeriesData> TimeSeriesDataCollection { get; }

        [NotMapped]
        public double? TimeStepMinute
        {
            get
            {
                // Count() enumerates the whole collection. A null or empty collection yields null
                // here, which keeps First() below from throwing.
                if (TimeSeriesDataCollection == null || TimeSeriesDataCollection.Count() == 0)
                {
                    return null;
                }

                // The series with the largest step decides the step for the whole group.
                var largestTS = TimeSeriesDataCollection.OrderByDescending(ts => ts.TimeStepMinute).First();
                // For example, members with steps of 5 and 15 minutes give the group a step of 15.
                return largestTS.TimeStepMinute;
            }
        }

        [NotMapped]
        public DateTime? StartingTime
        {
            get
            {
                // Only a null field triggers the search. A window that resolves to null is
                // searched again on the next read, while a found value is kept.
                if (_startingTime == null)
                {
                    if (TimeSeriesDataCollection == null || TimeSeriesDataCollection.Count() == 0)
                    {
                        return null;
                    }

                    // The latest start among the series, so the group begins only when every
                    // series has data. Series with no start are skipped; if none has one, the
                    // result is null.
                    var startTicks = TimeSeriesDataCollection.Where(ts => ts.StartingTime != null).Max(ts => (long?)ts.StartingTime.Value.Ticks);
                    _startingTime = startTicks.HasValue ? new DateTime(startTicks.Value) : (DateTime?)null;
                }
                return _startingTime;
            }
        }

        [NotMapped]
        public DateTime? EndingTime
        {
            get
            {
                if (_endingTime == null)
                {
                    if (TimeSeriesDataCollection == null || TimeSeriesDataCollection.Count() == 0)
                    {
                        return null;
                    }

                    // This mirrors StartingTime but takes the earliest end, so the window stops
                    // once any member runs out. Ends at 18:00 and 23:00 give 18:00, and members
                    // without an end are ignored.
                    var endTicks = TimeSeriesDataCollection.Where(ts => ts.EndingTime != null).Min(ts => (long?)ts.EndingTime.Value.Ticks);
                    _endingTime = endTicks.HasValue ? new DateTime(endTicks.Value) : (DateTime?)null;
                }
                return _endingTime;
            }
        }
        /// <summary>
        /// Caches for the two window getters above. They carry no DataMember, so they are left out
        /// of data-contract serialization.
        /// </summary>
        private DateTime? _startingTime;
        private DateTime? _endingTime;

        #endregion
    }
}
