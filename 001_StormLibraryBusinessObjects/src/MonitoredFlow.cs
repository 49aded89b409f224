/*
 * A monitored flow record attached to a FlowGauge. It loads its readings from a CSV file and can
 * convert itself into a Flow inside a FlowGroup. It tells the base time-series storage which
 * table, key and value column hold its rows and how to rebuild a row from a SQLite reader. The
 * copy constructor gives the record a new Id and copies each reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using System.Data.SQLite;
using System.Data;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class MonitoredFlow : DataWithTimeStampCollection
    {
        #region constructors
        public MonitoredFlow() : this(null) { }
        public MonitoredFlow(MonitoredFlow ExistingFlow)
            : base(ExistingFlow)
        {
            // The Id is drawn from the flows the shared context already holds, so a copy never
            // reuses its source's Id.
            Id = StormLibraryContext.GetUniqueID(StormLibrary.Singleton.DBContext.CurrentMonitoredFlows);
            if (ExistingFlow != null)
            {
                if (_dataCollection == null)
                    _dataCollection = new ObservableCollection<IDataWithTimeStamp>();
                // Only MonitoredFlowTimeSeries readings are copied. Each copy is a new row that
                // points to this flow.
                foreach (var item in ExistingFlow.DataCollection.OfType<MonitoredFlowTimeSeries>())
                    _dataCollection.Add(new MonitoredFlowTimeSeries { MonitoredFlow = this, DateTime_DateTime = item.DateTime_DateTime, Amount = item.Amount });
            }
        }

        #endregion

        #region foreign key
        [Browsable(false)]
        public long? FlowGaugeId { get; set; }
        #endregion
        #region object
        [Browsable(false)]
        public virtual FlowGauge FlowGauge { get; set; }
        #endregion
        #region override base properties
        /// <summary>
        /// The generic gauge link resolves to the owning FlowGauge, which may be null.
        /// </summary>
        public override Gauge Gauge
        {
            get
            {
                return FlowGauge;
            }
        }
        
        #endregion
        #region properties
        public IEnumerable<IDataWithTimeStamp> MonitoredFlowTimeSeries
        {
            get { return DataCollection; }
        }

        public override int Order
        {
            get
            {
                return 14;
            }
        }
        #endregion
        public override void Remove()
        {
            // A flow with no gauge is not attached anywhere, so removing it does nothing.
            if (FlowGauge == null)
                return;
            FlowGauge.RemoveMonitoredFlow(this);
        }

        public override Group getParentGroup()
        {
            if (FlowGauge == null)
                return null;
            else
                return FlowGauge.getParentGroup();
        }


        /// <summary>
        /// Reads a CSV file into the readings and fills any gaps. The first line is skipped as a
        /// header. Each row needs a parseable date in column 0 and a non-negative amount in column
        /// 1; any other row is ignored. A missing file returns before anything is cleared. Any
        /// other file replaces the earlier readings.
        /// </summary>
        public void ReadCSV(string csvFile)
        {
            if (!File.Exists(csvFile))
                return;
            try
            {
                using (StreamReader reader = new StreamReader(csvFile))
                {
                    string line;
                    int count = 0;
                    double amount = 0;
                    DateTime dt = DateTime.MinValue;
                    double timestep = -1;
                    DateTime prevDt = DateTime.MinValue;
                    List<DateTime> daysWithMissingData = new List<DateTime>();
                    _dataCollection = new ObservableCollection<IDataWithTimeStamp>();
                    while ((line = reader.ReadLine()) != null)
                    {
                        count++;
                        if (count < 2) continue;
                        var tokens = line.Split(new char[] { ',' });
                        if (tokens.Length >= 2 && Double.TryParse(tokens[1], out amount) && amount >= 0
                            && DateTime.TryParse(tokens[0], out dt))
                        {
                            // The step is measured once, from the first two readings stored. If
                            // those two are out of order the step stays negative and is measured
                            // again on each row. If their times are equal the step is 0 and is
                            // never measured again. In both cases no gaps are filled.
                            if (_dataCollection.Count >= 2 && timestep < 0)
                                timestep = _dataCollection[1].DateTime_DateTime.Subtract(_dataCollection[0].DateTime_DateTime).TotalMinutes;
                            // A gap is filled by repeating the last amount at each step. With a
                            // 15-minute step, readings at 10:00 and 10:45 gain filled rows at
                            // 10:15 and 10:30.
                            if (timestep > 0 && prevDt != DateTime.MinValue && prevDt.AddMinutes(timestep) < dt)
                            {
                                while ((prevDt = prevDt.AddMinutes(timestep)) < dt)
                                {
                                    _dataCollection.Add(new MonitoredFlowTimeSeries { MonitoredFlow = this, DateTime_DateTime = prevDt, Amount = (_dataCollection[_dataCollection.Count - 1] as MonitoredFlowTimeSeries).Amount });
                                    // Every filled time adds its calendar day, once, to the list
                                    // of days with missing data.
                                    DateTime tmp = new DateTime(prevDt.Year, prevDt.Month, prevDt.Day);
                                    if (!daysWithMissingData.Contains(tmp))
                                        daysWithMissingData.Add(tmp);
                                }
                            }
                            _dataCollection.Add(new MonitoredFlowTimeSeries { MonitoredFlow = this, DateTime_DateTime = dt, Amount = amount });
                            prevDt = dt;
                        }
                    }
                    // The missing-day list is published only when the whole file is read. An
                    // exception keeps the rows read so far, is logged at debug level and leaves
                    // the earlier list in place.
                    DaysWithMissingData = daysWithMissingData;
                }
            }
            catch (Exception ex) { ThirdParty.Logger.Logger.Log.Debug(ex); }
            // The change notice is raised even after a logged exception, so views show the partial
            // data.
            OnPropertyChanged("MonitoredFlowTimeSeries");
        }

        public void Add2FlowGroup(ProjectType projectType, FlowGroup fd)
        {
            // An empty flow is refused with an exception. A flow that passes is added after the
            // existing flows, with Order one past their count, and the group is expanded.
            Flow asFlow = toFlowGroupFlow();
            if (asFlow.GetDataValuesList().Count == 0)
                throw new Exception("The Flow is empty. Please check the data.");
            asFlow.Order = fd.Flows.Count + 1;
            fd.Flows.Add(asFlow);
            fd.IsExpanded = true;
        }

        /// <summary>
        /// Builds a new Flow with the same name and description and saves one FlowTimeSeries per
        /// reading, using the reading's calendar time and Value1.
        /// </summary>
        public Flow toFlowGroupFlow()
        {
            Flow flow = new Flow(Name, Description);
            var startingTime = StartingTime;
            var dt = StartingTime;
            List<FlowTimeSeries> timeSeries = new List<FlowTimeSeries>();
            foreach (IDataWithTimeStamp item in DataCollection)
                timeSeries.Add(new FlowTimeSeries { DateTime = item.DateTime_DateTime, Value = item.Value1 });
            flow.SaveTimeSeries(timeSeries);
            return flow;
        }
        #region override timeseries properties
        protected override System.Data.DbType TimeSeriesDataDateTimeType
        {
            // Times are stored as SQLite DateTime values.
            get { return DbType.DateTime; }
        }

        protected override string TimeSeriesDataForeignKey
        {
            get { return "MonitoredFlowId"; }
        }
        protected override string TimeSeriesDataTableName
        {
            get { return "MonitoredFlowTimeSeries"; }
        }
        protected override string TimeSeriesDataValueColumns
        {
            get { return "Amount"; }
        }
        protected override IDataWithTimeStamp CreateTimeSeriesData(SQLiteDataReader reader)
        {
            // Rebuilds a reading from the DateTime and Amount columns. The foreign key and table
            // named above decide which rows reach this method.
            return new MonitoredFlowTimeSeries { DateTime = reader["DateTime"].ToString(), Amount = Convert.ToDouble(reader["Amount"]) };
        }
        #endregion
    }
}
