/*
 * Holds an evaporation gauge's measured readings, stored in a child table keyed by
 * MonitoredEvaporationId with a single Amount column. A series can be copied from another one,
 * loaded through the base class, or imported from a CSV file. During import, gaps longer than the
 * detected step are filled by repeating the last amount, and the days affected are recorded. The
 * series can then be turned into an Evaporation and appended to an EvaporationGroup, after its
 * step and duration are checked against the group's first member.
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
    [Serializable]
    public class MonitoredEvaporation : DataWithTimeStampCollection
    {
        public MonitoredEvaporation()
            : this(null)
        {
        }
        /// <summary>
        /// Gets an Id that is unique among the context's current monitored evaporations. When
        /// copying, each reading is cloned so that it points to this new owner rather than to the
        /// source.
        /// </summary>
        public MonitoredEvaporation(MonitoredEvaporation ExistingEvaporation)
            : base(ExistingEvaporation)
        {
            this.Id = StormLibraryContext.GetUniqueID(StormLibrary.Singleton.DBContext.CurrentMonitoredEvaporations);

            if (ExistingEvaporation != null)
            {
                if (this._dataCollection == null) this._dataCollection = new ObservableCollection<IDataWithTimeStamp>();
                // Reading the source's DataCollection may load its rows from the database first;
                // items of any other type are skipped by OfType.
                foreach (MonitoredEvaporationTimeSeries ts in ExistingEvaporation.DataCollection.OfType<MonitoredEvaporationTimeSeries>())
                {
                    this._dataCollection.Add(new MonitoredEvaporationTimeSeries()
                    {
                        MonitoredEvaporation = this,
                        DateTime_DateTime = ts.DateTime_DateTime,
                        Amount = ts.Amount
                    });
                }
            }
        }

        [Browsable(false)]
        public long? EvaporationGaugeId { get; set; }

        [Browsable(false)]
        public virtual EvaporationGauge EvaporationGauge { get; set; }

        public override Gauge Gauge
        {
            get { return this.EvaporationGauge; }
        }

        public IEnumerable<IDataWithTimeStamp> MonitoredEvaporationTimeSeries
        {
            get { return DataCollection; }
        }

        /// <summary>
        /// Sort position of this item kind among the library's items.
        /// </summary>
        public override int Order
        {
            get
            {
                return 12;
            }
        }
        /// <summary>
        /// Does nothing when there is no gauge; otherwise the gauge detaches this series.
        /// </summary>
        public override void Remove()
        {
            if (EvaporationGauge == null) return;
            EvaporationGauge.RemoveMonitoredEvaporation(this);
        }
        public override Group getParentGroup()
        {
            if (EvaporationGauge == null) return null;
            return EvaporationGauge.getParentGroup();
        }

        protected override DbType TimeSeriesDataDateTimeType
        {
            get { return DbType.DateTime; }
        }

        protected override string TimeSeriesDataForeignKey
        {
            get { return "MonitoredEvaporationId"; }
        }

        protected override string TimeSeriesDataTableName
        {
            get { return "MonitoredEvaporationTimeSeries"; }
        }

        protected override string TimeSeriesDataValueColumns
        {
            get { return "Amount"; }
        }

        /// <summary>
        /// The DateTime column is read as text and handed to the string DateTime setter, and Amount
        /// is converted to double.
        /// </summary>
        protected override IDataWithTimeStamp CreateTimeSeriesData(SQLiteDataReader reader)
        {
            return new MonitoredEvaporationTimeSeries()
            {
                DateTime = reader["DateTime"].ToString(),
                Amount = Convert.ToDouble(reader["Amount"]),
            };
        }

        /// <summary>
        /// Replaces the collection with the readings in a CSV file whose first line is a header and
        /// whose later lines are "date,amount". A missing file returns at once, leaving the
        /// collection unchanged and raising no change notice.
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
                            // A line is skipped when it has fewer than two fields, an amount that
                            // does not parse or is negative, or a date that does not parse (using
                            // the current culture).
                            if (items.Length >= 2 && Double.TryParse(items[1], out value) && value >= 0
                                && DateTime.TryParse(items[0], out newDateTime))
                            {
                                // The step is fixed once, from the first two accepted readings, so
                                // readings 1 and 2 define it and gap filling can start from the
                                // third.
                                if (this._dataCollection.Count >= 2 && timeStep < 0)
                                    timeStep = this._dataCollection[1].DateTime_DateTime.Subtract(this._dataCollection[0].DateTime_DateTime).TotalMinutes;

                                if (timeStep > 0 && lastDateTime != DateTime.MinValue && lastDateTime.AddMinutes(timeStep) < newDateTime)
                                {
                                    // Example with a 60-minute step, last reading at 10:00 and a
                                    // new one at 13:00: rows are added at 11:00 and 12:00 carrying
                                    // the previous amount, and the loop stops when lastDateTime
                                    // reaches 13:00. Readings that are not later than the last one
                                    // add no fill rows.
                                    while ((lastDateTime = lastDateTime.AddMinutes(timeStep)) < newDateTime)
                                    {
                                        this._dataCollection.Add(new MonitoredEvaporationTimeSeries()
                                        {
                                            MonitoredEvaporation = this,
                                            DateTime_DateTime = lastDateTime,
                                            Amount = (this._dataCollection[this._dataCollection.Count - 1] as MonitoredEvaporationTimeSeries).Amount
                                        });
                                        // Each filled row records its calendar day once, for
                                        // DaysWithMissingData.
                                        DateTime d = new DateTime(lastDateTime.Year, lastDateTime.Month, lastDateTime.Day);
                                        if (!daysMissingData.Contains(d))
                                            daysMissingData.Add(d);
                                    }
                                }
                                this._dataCollection.Add(new MonitoredEvaporationTimeSeries()
                                {
                                    MonitoredEvaporation = this,
                                    DateTime_DateTime = newDateTime,
                                    Amount = value,
                                });
                                lastDateTime = newDateTime;
                            }
                        }
                    }
                    // Only reached when the whole file is read; if an exception occurs, the
                    // collection keeps the rows added so far and DaysWithMissingData is left as it
                    // was.
                    this.DaysWithMissingData = daysMissingData;
                }
            }
            catch(Exception ex) 
            {
                Logger.Log.Debug(ex); 
            }

            // Raised after both a full and a failed read, so bound views refresh either way.
            OnPropertyChanged("MonitoredEvaporationTimeSeries");
        }

        /// <summary>
        /// Before adding, the step and total duration must exactly equal those of the group's first
        /// evaporation, otherwise an exception is thrown. An empty conversion also throws. The new
        /// entry is numbered Count + 1 and the group is expanded.
        /// </summary>
        public void Add2EvaporationGroup(ProjectType projectType, EvaporationGroup eg)
        {
            if (eg != null && eg.Evaporations.Count > 0)
            {
                Evaporation preEvap = eg.Evaporations[0];
                if (preEvap != null)
                {
                    if (preEvap.TimeStepMinute != this.TimeStepMinute_TimeSeries)
                    {
                        throw new Exception(string.Format(
                            "The time step of the evaporation ({2} minute) is not consistent with evaporations in rain group {0} ({1:F2} minutes).",
                            eg.Name, preEvap.TimeStepMinute, this.TimeStepMinute_TimeSeries));
                    }
                    if (preEvap.TotalDurationHour != this.TotalDurationHour_TimeSeries)
                    {
                        throw new Exception(string.Format(
                            "The total duration of the evaporation ({2} hours) is not consistent with evaporations in rain group {0} ({1:F2} hours).",
                            eg.Name, preEvap.TotalDurationHour, this.TotalDurationHour_TimeSeries));
                    }
                }
            }
            Evaporation Evap = toEvaporationGroupEvaporation();
            if (Evap.GetDataValuesList().Count == 0)
                throw new Exception("The evaporation is empty. Please check the data.");
            Evap.Order = eg.Evaporations.Count + 1;
            eg.Evaporations.Add(Evap);
            eg.IsExpanded = true;
        }

        public Evaporation toEvaporationGroupEvaporation()
        {
            // The name comes from the gauge when there is one, otherwise from this item; the
            // evaporation type is copied only from a gauge.
            Evaporation evap = new Evaporation(this.EvaporationGauge != null ? this.EvaporationGauge.Name : this.Name, this.Description);
            if (this.EvaporationGauge != null)
                evap.EvaporationType = (this.Gauge as EvaporationGauge).EvaporationType;

            DateTime startingTime = this.StartingTime;
            DateTime timestep = this.StartingTime;
            List<EvaporationTimeSeries> tss = new List<EvaporationTimeSeries>();
            // Each reading becomes an EvaporationTimeSeries with its timestamp and Value1, in
            // collection order.
            foreach (IDataWithTimeStamp lts in this.DataCollection)
            {
                tss.Add(new EvaporationTimeSeries()
                {
                    DateTime = lts.DateTime_DateTime,
                    Value = lts.Value1
                });
            }

            // The copied points are handed to the new Evaporation's SaveTimeSeries before it is
            // returned.
            evap.SaveTimeSeries(tss);
            return evap;
        }
    }
}
