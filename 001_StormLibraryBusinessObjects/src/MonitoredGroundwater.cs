/*
 * Holds a groundwater gauge's measured readings: each row type carries one Amount, and the series
 * is stored in a child table keyed by MonitoredGroundwaterId. The series can be cloned from
 * another one, loaded through the base class, or imported from CSV with gap filling at the step
 * set by the first two readings. Conversion produces a Groundwater that is appended to a
 * GroundwaterGroup without the step or duration checks used for evaporation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Collections.ObjectModel;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects;
using System.Collections;
using System.ComponentModel;
using VO3.BusinessObjects.Properties;
using System.IO;
using ThirdParty.Logger;
using VALRENO.Common;

namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// One timestamped groundwater reading with a single stored amount.
    /// </summary>
    [Serializable]
    public class MonitoredGroundwaterTimeSeries : DataWithTimeStamp
    {
        private double _Amount;

        public long? MonitoredGroundwaterId { get; set; }

        public virtual MonitoredGroundwater MonitoredGroundwater { get; set; }

        public double Amount
        {
            get { return _Amount; }
            // Raises a change notice on every set, even when the value is the same.
            set { _Amount = value; OnPropertyChanged("Amount"); }
        }

        /// <summary>
        /// Both Value1 and Value2 return Amount, so code that reads a value pair gets the same
        /// number twice.
        /// </summary>
        public override double Value1
        {
            get { return Amount; }
        }
        public override double Value2
        {
            get { return Amount; }
        }
    }

    [Serializable]
    public class MonitoredGroundwater : DataWithTimeStampCollection
    {
        public MonitoredGroundwater()
            : this(null)
        {
        }
        public MonitoredGroundwater(MonitoredGroundwater ExistingGroundwater)
            : base(ExistingGroundwater)
        {
            // Ids are drawn from the context's current monitored groundwaters. A copy gets fresh
            // readings pointing to this object, built from the source's
            // MonitoredGroundwaterTimeSeries items.
            this.Id = StormLibraryContext.GetUniqueID(StormLibrary.Singleton.DBContext.CurrentMonitoredGroundwaters);

            if (ExistingGroundwater != null)
            {
                if (this._dataCollection == null) this._dataCollection = new ObservableCollection<IDataWithTimeStamp>();
                foreach (MonitoredGroundwaterTimeSeries ts in ExistingGroundwater.DataCollection.OfType<MonitoredGroundwaterTimeSeries>())
                {
                    this._dataCollection.Add(new MonitoredGroundwaterTimeSeries()
                    {
                        MonitoredGroundwater = this,
                        DateTime_DateTime = ts.DateTime_DateTime,
                        Amount = ts.Amount
                    });
                }
            }
        }

        [Browsable(false)]
        public long? GroundwaterGaugeId { get; set; }

        [Browsable(false)]
        public virtual GroundwaterGauge GroundwaterGauge { get; set; }

        public override Gauge Gauge
        {
            get { return this.GroundwaterGauge; }
        }

        public IEnumerable<IDataWithTimeStamp> MonitoredGroundwaterTimeSeries
        {
            get { return DataCollection; }
        }

        public override int Order
        {
            get
            {
                // Sort position of this item kind among the library's items.
                return 13;
            }
        }
        /// <summary>
        /// Without a gauge this is a no-op; otherwise the gauge detaches this series.
        /// </summary>
        public override void Remove()
        {
            if (GroundwaterGauge == null) return;
            GroundwaterGauge.RemoveMonitoredGroundwater(this);
        }
        /// <summary>
        /// Returns null without a gauge, else the gauge's parent group.
        /// </summary>
        public override Group getParentGroup()
        {
            if (GroundwaterGauge == null) return null;
            return GroundwaterGauge.getParentGroup();
        }

        protected override DbType TimeSeriesDataDateTimeType
        {
            get { return DbType.DateTime; }
        }

        protected override string TimeSeriesDataForeignKey
        {
            get { return "MonitoredGroundwaterId"; }
        }

        protected override string TimeSeriesDataTableName
        {
            get { return "MonitoredGroundwaterTimeSeries"; }
        }

        protected override string TimeSeriesDataValueColumns
        {
            get { return "Amount"; }
        }

        /// <summary>
        /// The row's DateTime text is passed to the string DateTime setter; Amount is converted to
        /// double.
        /// </summary>
        protected override IDataWithTimeStamp CreateTimeSeriesData(SQLiteDataReader reader)
        {
            return new MonitoredGroundwaterTimeSeries()
            {
                DateTime = reader["DateTime"].ToString(),
                Amount = Convert.ToDouble(reader["Amount"]),
            };
        }

        /// <summary>
        /// Rebuilds the collection from a CSV file: the first line is skipped, and each later line
        /// needs a parseable date, then a parseable, non-negative amount. A missing file leaves
        /// everything untouched and raises no notification.
        /// </summary>
        public void ReadCSV(string csvFile)
        {
            if (!File.Exists(csvFile)) return;

            try
            {
                using (StreamReader reader = new StreamReader(csvFile))
                {
                    string aLine;
                    int lineCount = 0;
                    double value = 0;
                    DateTime newDateTime = DateTime.MinValue;
                    double timeStep = -1;
                    DateTime lastDateTime = DateTime.MinValue;
                    List<DateTime> daysMissingData = new List<DateTime>();

                    this._dataCollection = new ObservableCollection<IDataWithTimeStamp>();
                    while ((aLine = reader.ReadLine()) != null)
                    {
                        lineCount++;

                        if (lineCount >= 2)
                        {
                            string[] items = aLine.Split(',');
                            if (items.Length >= 2 && Double.TryParse(items[1], out value) && value >= 0
                                && DateTime.TryParse(items[0], out newDateTime))
                            {
                                // The step in minutes comes from the first two accepted rows, e.g.
                                // 08:00 and 08:15 give 15, and it never changes afterwards.
                                if (this._dataCollection.Count >= 2 && timeStep < 0)
                                    timeStep = this._dataCollection[1].DateTime_DateTime.Subtract(this._dataCollection[0].DateTime_DateTime).TotalMinutes;

                                if (timeStep > 0 && lastDateTime != DateTime.MinValue && lastDateTime.AddMinutes(timeStep) < newDateTime)
                                {
                                    // With a 15-minute step, last reading 08:15 and new 09:00,
                                    // rows at 08:30 and 08:45 repeat the 08:15 amount;
                                    // lastDateTime is then reset to the new reading.
                                    while ((lastDateTime = lastDateTime.AddMinutes(timeStep)) < newDateTime)
                                    {
                                        this._dataCollection.Add(new MonitoredGroundwaterTimeSeries()
                                        {
                                            MonitoredGroundwater = this,
                                            DateTime_DateTime = lastDateTime,
                                            Amount = (this._dataCollection[this._dataCollection.Count - 1] as MonitoredGroundwaterTimeSeries).Amount
                                        });
                                        // The calendar day of each inserted row is recorded once,
                                        // for DaysWithMissingData.
                                        DateTime d = new DateTime(lastDateTime.Year, lastDateTime.Month, lastDateTime.Day);
                                        if (!daysMissingData.Contains(d))
                                            daysMissingData.Add(d);
                                    }
                                }
                                this._dataCollection.Add(new MonitoredGroundwaterTimeSeries()
                                {
                                    MonitoredGroundwater = this,
                                    DateTime_DateTime = newDateTime,
                                    Amount = value,
                                });
                                lastDateTime = newDateTime;
                            }
                        }
                    }
                    // Skipped if an exception occurs mid-file; the partially filled collection is
                    // kept.
                    this.DaysWithMissingData = daysMissingData;
                }
            }
            catch(Exception ex) 
            {
                Logger.Log.Debug(ex); 
            }

            // Raised whether or not reading succeeded.
            OnPropertyChanged("MonitoredGroundwaterTimeSeries");
        }

        /// <summary>
        /// Converts this series and appends it to the group as entry Count + 1, throwing if the
        /// conversion holds no values. Unlike the evaporation version, it makes no step or duration
        /// comparison.
        /// </summary>
        public void Add2GroundwaterGroup(ProjectType projectType, GroundwaterGroup gg)
        {
            Groundwater groundwater = toGroundwaterGroupGroundwater();
            if (groundwater.GetDataValuesList().Count == 0)
                throw new Exception("The groundwater is empty. Please check the data.");
            groundwater.Order = gg.Groundwaters.Count + 1;
            gg.Groundwaters.Add(groundwater);
            gg.IsExpanded = true;
        }

        public Groundwater toGroundwaterGroupGroundwater()
        {
            // The gauge's name is preferred over this item's own name.
            Groundwater groundwater = new Groundwater(this.GroundwaterGauge != null ? this.GroundwaterGauge.Name : this.Name, this.Description);

            DateTime startingTime = this.StartingTime;
            DateTime timestep = this.StartingTime;
            List<GroundwaterTimeSeries> tss = new List<GroundwaterTimeSeries>();
            // Each reading's timestamp and Value1 become one GroundwaterTimeSeries point, in
            // collection order.
            foreach (IDataWithTimeStamp lts in this.DataCollection)
            {
                tss.Add(new GroundwaterTimeSeries()
                {
                    DateTime = lts.DateTime_DateTime,
                    Value = lts.Value1
                });
            }

            // The points go to the new Groundwater's SaveTimeSeries before it is returned.
            groundwater.SaveTimeSeries(tss);
            return groundwater;
        }
    }
}
