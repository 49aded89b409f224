/*
 * A monitored temperature record: a collection of timestamped Min/Max readings attached to a
 * TemperatureGauge. Readings come from copying another record, or from ReadCSV, which parses rows
 * of date, max and min and fills time gaps by repeating the previous reading. They can also come
 * from SQLite rows through CreateTimeSeriesData, using the table, key and column names given by
 * the protected overrides. toTemperatureGroupTemperature turns the readings into a VO3
 * Temperature. Add2TemperatureGroup appends that Temperature to a TemperatureGroup after checking
 * that its time step and total duration match the group's first temperature.
 */
using StormLibrary.BusinessObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.IO;
using ThirdParty.Logger;
using System.Collections.ObjectModel;
using StormLibrary;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Windows.Controls.WpfPropertyGrid;

namespace StormLibrary.BusinessObjects
{
    using VO3 = global::VO3.BusinessObjects;

    [Serializable]
    public class MonitoredTemperature : DataWithTimeStampCollection
    {
        public MonitoredTemperature()
            : this(null)
        {
        }

        public MonitoredTemperature(MonitoredTemperature ExistingTemperature)
            : base(ExistingTemperature)
        {
            // The id is drawn from the current monitored temperatures in the shared context even
            // when copying, so a copy gets a newly drawn id rather than the source's.
            this.Id = StormLibraryContext.GetUniqueID(StormLibrary.Singleton.DBContext.CurrentMonitoredTemperatures);

            if (ExistingTemperature != null)
            {
                // An existing _dataCollection is kept and appended to; only readings of type
                // MonitoredTemperatureTimeSeries are copied, as new objects pointing at this
                // record without the source's Id.
                if(_dataCollection == null)
                    _dataCollection = new ObservableCollection<IDataWithTimeStamp>();

                foreach (MonitoredTemperatureTimeSeries t in ExistingTemperature.DataCollection.OfType<MonitoredTemperatureTimeSeries>())
                {
                    _dataCollection.Add(new MonitoredTemperatureTimeSeries()
                    {
                        MonitoredTemperature = this,
                        DateTime_DateTime = t.DateTime_DateTime,
                        Min = t.Min,
                        Max = t.Max
                    });
                }
            }
        }

        [Browsable(false)]
        public long? TemperatureGaugeId
        { get; set; }

        [Browsable(false)]
        public virtual TemperatureGauge TemperatureGauge { get; set; }

        override public Gauge Gauge
        {
            get
            {
                return this.TemperatureGauge;
            }
        }

        public IEnumerable<IDataWithTimeStamp> MonitoredTemperatureTimeSeries
        {
            get
            {
                return this.DataCollection;
            }
        }

        public override int Order
        {
            get
            {
                return 11;
            }
        }

        /// <summary>
        /// A record without a gauge has nothing to detach from, so Remove does nothing.
        /// </summary>
        public override void Remove()
        {
            if (this.TemperatureGauge == null)
                return;
            this.TemperatureGauge.RemoveMonitoredTemperature(this);
        }

        public override Group getParentGroup()
        {
            if (this.TemperatureGauge == null)
                return null;
            return this.TemperatureGauge.getParentGroup();
        }


        public void ReadCSV(string csvFile)
        {
            // A missing file returns without touching the current readings and without a change
            // notification.
            if (!File.Exists(csvFile))
                return;

            try
            {
                using (StreamReader sr = new StreamReader(csvFile))
                {
                    String line;
                    int lineNo = 0;
                    double min = 0;
                    double max = 0;
                    DateTime dateTime = DateTime.MinValue;

                    double dataDuration = -1;
                    DateTime lastDate = DateTime.MinValue;

                    List<DateTime> daysWithMissingData = new List<DateTime>();
                    // The old readings are replaced before parsing starts, so a failure part way
                    // through leaves only the rows read so far.
                    _dataCollection = new ObservableCollection<IDataWithTimeStamp>();

                    while ((line = sr.ReadLine()) != null)
                    {
                        lineNo++;
                        // The first line of the file is a header and is skipped.
                        if (lineNo >= 2)
                        {
                            string[] strs = line.Split(',');
                            // Columns are date, max, min; a row with fewer fields or any
                            // unparsable value is skipped and does not move lastDate.
                            if (strs.Length >= 3
                                && double.TryParse(strs[1], out max)
                                && double.TryParse(strs[2], out min)
                                && DateTime.TryParse(strs[0], out dateTime))
                            {
                                //determine the data duration from the first two records
                                if (_dataCollection.Count >= 2 && dataDuration < 0)
                                    dataDuration = _dataCollection[1].DateTime_DateTime.Subtract(_dataCollection[0].DateTime_DateTime).TotalMinutes;

                                // The step is measured once from the first two stored readings,
                                // when the third valid row arrives; readings at 00:00 and 00:15
                                // give 15 minutes. A gap between the first two rows therefore
                                // becomes the step itself and is never filled.
                                if(dataDuration > 0 && lastDate != DateTime.MinValue)
                                {
                                    if(lastDate.AddMinutes(dataDuration) < dateTime) // Add a monitored measurments while the data is missing. Dat duration needs to be determined.
                                    {
                                        // With lastDate 10:00, a 15-minute step and a row at
                                        // 10:50, readings for 10:15, 10:30 and 10:45 are inserted
                                        // with the previous Min and Max; the loop stops at 11:00
                                        // and the 10:50 row is then added as read.
                                        while ((lastDate = lastDate.AddMinutes(dataDuration)) < dateTime)
                                        {
                                            _dataCollection.Add(new MonitoredTemperatureTimeSeries()
                                            {
                                                MonitoredTemperature = this,
                                                DateTime_DateTime = lastDate,
                                                Min = (_dataCollection[_dataCollection.Count - 1] as MonitoredTemperatureTimeSeries).Min,
                                                Max = (_dataCollection[_dataCollection.Count-1] as MonitoredTemperatureTimeSeries).Max
                                            });

                                            // Each day that received a filled reading is listed
                                            // once, by its date alone.
                                            DateTime missingDate = new DateTime(lastDate.Year, lastDate.Month, lastDate.Day);
                                            if(!daysWithMissingData.Contains(missingDate))
                                                daysWithMissingData.Add(missingDate);
                                        }
                                    }
                                }
                                
                                // Min and Max are sorted, so swapped columns still give Min <=
                                // Max.
                                _dataCollection.Add(new MonitoredTemperatureTimeSeries()
                                {
                                    MonitoredTemperature = this,
                                    DateTime_DateTime = dateTime,
                                    Min = Math.Min(min, max),
                                    Max = Math.Max(max, min)
                                });
                                // lastDate is reset to the row's own time, discarding the
                                // overshoot from the fill loop.
                                lastDate = dateTime;
                            }
                        }
                    }

                    // Only reached when reading finishes; after an exception DaysWithMissingData
                    // keeps its previous value.
                    this.DaysWithMissingData = daysWithMissingData;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            // Raised after both success and failure of the read.
            OnPropertyChanged("MonitoredTemperatureTimeSeries");
        }

        public void Add2TemperatureGroup(VO3.ProjectType projectType, VO3.Data.TemperatureGroup tg)
        {
            // Only the group's first temperature is compared; a mismatch in time step or total
            // duration throws and leaves the group unchanged.
            if (tg != null && tg.Temperatures.Count > 0)
            {
                VO3.Data.Temperature exist_temp = tg.Temperatures[0];
                if (exist_temp != null)
                {
                    if (exist_temp.TimeStepMinute != this.TimeStepMinute_TimeSeries)
                        throw new Exception(string.Format("The time step of the temperature ({2} minute) is not consistent with temperatures in rain group {0} ({1:F2} minutes).", tg.Name, exist_temp.TimeStepMinute, this.TimeStepMinute_TimeSeries));

                    if (exist_temp.TotalDurationHour != this.TotalDurationHour_TimeSeries )
                        throw new Exception(string.Format("The total duration of the temperature ({2} hours) is not consistent with temperatures in rain group {0} ({1:F2} hours).", tg.Name, exist_temp.TotalDurationHour, this.TotalDurationHour_TimeSeries));
                }
            }
            
            VO3.Data.Temperature temperature = this.toTemperatureGroupTemperature();
            // An empty conversion also throws before the group is changed.
            if (temperature.GetDataValuesList().Count == 0)
                throw new Exception("The temperature is empty. Please check the data.");

            // Order is the 1-based position: a group holding two temperatures gives the new one 3.
            temperature.Order = tg.Temperatures.Count + 1;
            tg.Temperatures.Add(temperature);
            tg.IsExpanded = true;
        }

        public VO3.Data.Temperature toTemperatureGroupTemperature()
        {
            // The gauge name is preferred; a detached record falls back to its own name.
            VO3.Data.Temperature temperature = new VO3.Data.Temperature(this.TemperatureGauge != null ? this.TemperatureGauge.Name : this.Name, this.Description);
            List<VO3.Data.TemperatureTimeSeries> tss = new List<VO3.Data.TemperatureTimeSeries>();
            foreach (IDataWithTimeStamp tts in DataCollection)
            {
                tss.Add(new VO3.Data.TemperatureTimeSeries()
                {
                    DateTime = tts.DateTime_DateTime,
                    Max = tts.Value1,
                    Min = tts.Value2
                });
            }
            temperature.SaveTimeSeries(tss);

            return temperature;
        }

        /// <summary>
        /// The overrides below describe the SQLite table holding the readings to the base class:
        /// its name, the foreign key column back to this record, the value columns and the type of
        /// the DateTime column.
        /// </summary>
        override protected DbType TimeSeriesDataDateTimeType
        {
            get
            {
                return DbType.DateTime;
            }
        }

        override protected String TimeSeriesDataForeignKey
        {
            get
            {
                return "MonitoredTemperatureId";
            }
        }

        override protected string TimeSeriesDataTableName
        {
            get
            {
                return "MonitoredTemperatureTimeSeries";
            }
        }

        override protected string TimeSeriesDataValueColumns
        {
            get
            {
                return "Max,Min";
            }
        }

        /// <summary>
        /// Builds one reading from a database row; the date is set as text so DateTime_DateTime
        /// parses it on first read, and the link back to this record is not set here.
        /// </summary>
        protected override IDataWithTimeStamp CreateTimeSeriesData(SQLiteDataReader reader)
        {
            return new MonitoredTemperatureTimeSeries()
            {
                DateTime = reader["DateTime"].ToString(),
                Min = Convert.ToDouble(reader["Min"]),
                Max = Convert.ToDouble(reader["Max"])                
            };

        }
    }
}
