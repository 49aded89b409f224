/*
 * A design storm whose rainfall series is typed in by hand rather than calculated. Its rows live
 * in MappedDesignStormTimeSeries and are linked to this storm through DesignStormManualInputId.
 * The constructor copies another storm's rows, gives this storm a new Id and attaches a collection
 * handler. That handler keeps a PropertyChanged subscription on every row, so editing any row's
 * time recomputes TimeStepMinute and TotalDurationHour. When a row leaves the collection, the
 * handler also removes it from the shared database context. toRainGroupStorm adds the rows to the
 * converted storm when it is an Otthymo storm.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using VO3.BusinessObjects.Data;
using System.ComponentModel;
namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class DesignStormManualInput : DesignStorm
    {
        #region constructors
        public DesignStormManualInput()
            : this(null)
        {

        }
        public DesignStormManualInput(DesignStormManualInput existingManualStorm)
            : base(existingManualStorm)
        {
            // Each copied row is a new DesignStormTimeSeries owned by this storm, so editing the
            // copy leaves the source storm's rows unchanged.
            MappedDesignStormTimeSeries = new ObservableCollection<DesignStormTimeSeries>();
            if (existingManualStorm != null)
                foreach (var timeSeries in existingManualStorm.MappedDesignStormTimeSeries)
                    MappedDesignStormTimeSeries.Add(new DesignStormTimeSeries()
                    {
                        DateTime = timeSeries.DateTime,
                        Amount = timeSeries.Amount,
                        DesignStormManualInput = this
                    });
            // The Id is drawn from the storms the shared context already holds, so two manual
            // storms never get the same Id.
            this.Id = StormLibraryContext.GetUniqueID(StormLibrary.Singleton.DBContext.CurrentDesignStormManualInputs);
            DesignStormType = DesignStormType.ManualInput;
            // The handler is attached after the copied rows were added, so they raise no events
            // here; the loop after the handler subscribes them instead.
            MappedDesignStormTimeSeries.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                        (item as StormTimeSeries).PropertyChanged -= updateTimeStepTotalDuration;
                    foreach (var item in e.OldItems)
                    {
                        // A row removed from the collection is also removed from the shared
                        // context, so it does not stay behind as a stray record.
                        StormLibrary.Singleton.DBContext.RemoveItem(item as StormLibraryBase);
                        MappedDesignStormTimeSeries.Remove(item as DesignStormTimeSeries);
                    }
                }
                if (e.NewItems != null)
                    foreach (var item in e.NewItems)
                        (item as StormTimeSeries).PropertyChanged += updateTimeStepTotalDuration;
                // Adding or removing any row raises MaxTime, so bound views re-read the end of the
                // series.
                OnPropertyChanged("MaxTime");
            };
            foreach (var item in MappedDesignStormTimeSeries)
                (item as StormTimeSeries).PropertyChanged += updateTimeStepTotalDuration;
        }
        #endregion
        public override bool DeleteTimeSeries()
        {
            return true;
        }
        #region properties
        [Browsable(false)]
        [Column("DesignStormTimeSeries")]
        public virtual ObservableCollection<DesignStormTimeSeries> MappedDesignStormTimeSeries { get; set; }
        /// <summary>
        /// Each read builds a new collection from the mapped rows, so adding to or removing from
        /// the returned collection does not change the storm.
        /// </summary>
        public override ObservableCollection<IDataWithTimeStamp> DesignStormTimeSeries
        {
            get { return new ObservableCollection<IDataWithTimeStamp>(MappedDesignStormTimeSeries.Cast<IDataWithTimeStamp>()); }
        }
        #endregion

        /// <summary>
        /// Only a change to a row's minute offset triggers this. The rows are sorted by time and
        /// the smallest gap between neighbours becomes the step, never less than 5 minutes. For
        /// times 0, 10 and 30 the gaps are 10 and 20, so the step is 10. For times 0 and 2 the step
        /// becomes 5.
        /// </summary>
        private void updateTimeStepTotalDuration(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("DateTime"))
            {
                DesignStormTimeSeries previousTimeSeries = null;
                DesignStormTimeSeries currentTimeSeries = null;
                int timeStep = int.MaxValue;
                foreach (var item in DesignStormTimeSeries.OrderBy(item => item.DateTime_DateTime))
                {
                    currentTimeSeries = item as DesignStormTimeSeries;
                    if (previousTimeSeries == null)
                        previousTimeSeries = currentTimeSeries;
                    else
                    {
                        timeStep = Math.Min(timeStep, currentTimeSeries.DateTime - previousTimeSeries.DateTime);
                        timeStep = Math.Max(timeStep, 5);
                        previousTimeSeries = currentTimeSeries;
                    }
                }
                // With fewer than two rows no gap is found, so the step stays at int.MaxValue and
                // TimeStepMinute keeps its old value.
                if (timeStep != int.MaxValue)
                    TimeStepMinute = timeStep;
                // The duration runs to the end of the last step and uses integer division. A last
                // row at 110 with a 10-minute step gives 120/60 = 2 hours, while 30 + 10 = 40
                // minutes gives 0.
                TotalDurationHour = DesignStormTimeSeries.Max(item => (item as DesignStormTimeSeries).DateTime + TimeStepMinute) / 60;
            }
        }
        /// <summary>
        /// The rows are entered directly, so there is nothing to derive, and this leaves them
        /// unchanged.
        /// </summary>
        public override void calculateTimeSeries()
        {
            //nothing
        }
        [Browsable(false)]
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
        [Browsable(false)]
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
        /// <summary>
        /// Order places this storm type fourth.
        /// </summary>
        public override int Order { get { return 4; } }
        public override VO3.BusinessObjects.Data.Storm toRainGroupStorm()
        {
            // The as-cast gives null for any other storm type, so this method then returns null
            // and nothing is saved.
            VO3.BusinessObjects.Data.StormOtthymo stormOtthymo = base.toRainGroupStorm() as VO3.BusinessObjects.Data.StormOtthymo;
            if (stormOtthymo != null)
            {
                saveTimeSeriesToOtthymoStorm(stormOtthymo);
            }
            return stormOtthymo;
        }
        /// <summary>
        /// This name matches the DesignStormManualInputId foreign key on DesignStormTimeSeries,
        /// which ties the stored rows to this storm.
        /// </summary>
        protected override string TimeSeriesDataForeignKey { get { return "DesignStormManualInputId"; } }
    }

}
