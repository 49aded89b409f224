/*
 * Holds a storm measured at a rain gauge as a list of timestamped rainfall amounts; the base
 * collection stores them in the MonitoredStormTimeSeries table through the table, key and column
 * overrides. Data come from a CSV or AES file (ReadFile picks by extension) or from AddTimeSeries.
 * Each file reader replaces the whole collection, sets DaysWithMissingData and raises a change
 * notice for MonitoredStormTimeSeries. Add2RainGroup converts the series into an event storm of
 * intensities or a continuous storm and appends it to a rain group. The series can be written back
 * as CSV, as AES rows at its own time step, or as hourly AES totals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Qualhymo;
using ThirdParty.Logger;
using System.ComponentModel;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class MonitoredStorm : DataWithTimeStampCollection, IStorm
    {
        public MonitoredStorm()
            : this(null)
        {
        }

        /// <summary>
        /// Copy constructor. It always takes a fresh Id unique among the context's current
        /// monitored storms. It then copies each MonitoredStormTimeSeries item of the source as a
        /// new object owned by this storm, so the two storms share no time-series rows.
        /// </summary>
        public MonitoredStorm(MonitoredStorm existingMonitoredStorm)
            :base(existingMonitoredStorm)
        {
            Id = StormLibraryContext.GetUniqueID(StormLibrary.Singleton.DBContext.CurrentMonitoredStorms);

            if (existingMonitoredStorm != null)
            {
                if (_dataCollection == null)
                {
                    _dataCollection = new System.Collections.ObjectModel.ObservableCollection<IDataWithTimeStamp>();
                }
                // Items of other IDataWithTimeStamp types in the source are not copied here.
                foreach (var item in existingMonitoredStorm.DataCollection.OfType<MonitoredStormTimeSeries>())
                {
                    _dataCollection.Add(new MonitoredStormTimeSeries() { MonitoredStorm = this, DateTime_DateTime = item.DateTime_DateTime, Amount = item.Amount });
                }
            }
        }

        [Browsable(false)]
        public long? RainGaugeId { get; set; }

        [Browsable(false)]
        public virtual RainGauge RainGauge { get; set; }

        /// <summary>
        /// A monitored storm has no Gauge of its own, so reading this property always throws; use
        /// RainGauge instead.
        /// </summary>
        public override Gauge Gauge
        {
            get { throw new NotSupportedException(); }
        }

        [Browsable(false)]
        public IEnumerable<IDataWithTimeStamp> MonitoredStormTimeSeries
        {
            get
            {
                return this.DataCollection;
            }
        }

        public override int Order
        {
            get { return 10; }
        }
        /// <summary>
        /// These four overrides tell the base class how rows are stored: table
        /// MonitoredStormTimeSeries, linked by MonitoredStormId, with a single Amount value column
        /// and a DateTime-typed time column.
        /// </summary>
        protected override System.Data.DbType TimeSeriesDataDateTimeType
        {
            get { return DbType.DateTime; }
        }

        protected override string TimeSeriesDataForeignKey
        {
            get { return "MonitoredStormId"; }
        }

        protected override string TimeSeriesDataTableName
        {
            get { return "MonitoredStormTimeSeries"; }
        }

        protected override string TimeSeriesDataValueColumns
        {
            get { return "Amount"; }
        }

        protected override IDataWithTimeStamp CreateTimeSeriesData(System.Data.SQLite.SQLiteDataReader reader)
        {
            return new MonitoredStormTimeSeries()
            {
                DateTime = reader["DateTime"].ToString(),
                Amount = Convert.ToDouble(reader["Amount"])
            };
        }

        /// <summary>
        /// Detaching is done by the owning gauge; with no gauge there is nothing to detach from.
        /// </summary>
        public override void Remove()
        {
            if (RainGauge == null)
                return;

            RainGauge.RemoveMoniteredStorm(this);
        }

        public override Group getParentGroup()
        {
            if (RainGauge == null)
                return null;

            return RainGauge.getParentGroup();
        }


        private static string OUTPUT_FORMAT = "{0},{1}";

        /// <summary>
        /// The extension check ignores case and looks for "csv" anywhere in it, so ".CSV" goes to
        /// ReadCSV. Any other extension, or none, goes to ReadAES.
        /// </summary>
        public void ReadFile(string file)
        {
            FileInfo fi = new FileInfo(file);

            if (fi.Extension.ToLower().Contains("csv"))
            {
                ReadCSV(file);
            }
            else
            {
                ReadAES(file);
            }
        }
        public void ReadAES(string aesFile)
        {
            // A missing file returns at once, leaving the data unchanged and raising no change
            // notice.
            if (!File.Exists(aesFile)) return;

            try
            {
                // Parsing is delegated to ClimateData. Any parse error is only logged at debug
                // level, and the change notice below is still raised.
                ClimateData aesData = new ClimateData("", InputFileType.Rainfall);
                ClimateData.ParseRainfallAsAES(aesData, aesFile);

                // The collection is replaced only after parsing succeeds, so a failed parse leaves
                // the previous data in place.
                this._dataCollection = new System.Collections.ObjectModel.ObservableCollection<IDataWithTimeStamp>();

                foreach (var item in aesData.DataValues)
                {
                    this._dataCollection.Add(new MonitoredStormTimeSeries() { MonitoredStorm = this, DateTime_DateTime = item.DateTime, Amount = item.Value });
                }
                DaysWithMissingData = aesData.DaysWithMissingData;
            }
            catch (Exception exp)
            {
                Logger.Log.Debug(exp);
            }

            OnPropertyChanged("MonitoredStormTimeSeries");
        }
        /// <summary>
        /// Expects a header line followed by "datetime,rainfall" rows. Rows with fewer than two
        /// fields, or with an unparseable rainfall or date, are skipped without error. Gaps in the
        /// series are filled with zero-rainfall rows.
        /// </summary>
        public void ReadCSV(string csvFile)
        {
            if (!File.Exists(csvFile)) return;

            try
            {
                using (StreamReader sr = new StreamReader(csvFile))
                {
                    string line;
                    int lineCount = 0;
                    double rainfall = 0;
                    DateTime dateTime = DateTime.MinValue;
                    double step = -1;// minutes
                    DateTime previousDataTime = DateTime.MinValue;
                    List<DateTime> daysWithMissingData = new List<DateTime>();
                    // The collection is cleared before reading. An exception part-way through
                    // keeps the rows added so far and leaves DaysWithMissingData as it was.
                    this._dataCollection = new System.Collections.ObjectModel.ObservableCollection<IDataWithTimeStamp>();
                    while ((line = sr.ReadLine()) != null)
                    {
                        lineCount++;
                        if (lineCount >= 2)
                        {
                            string[] dat = line.Split(',');
                            if (dat.Length >= 2)
                            {
                                if (double.TryParse(dat[1], out rainfall))
                                {
                                    if (DateTime.TryParse(dat[0], out dateTime))
                                    {
                                        // The step is measured once, from the first two stored
                                        // rows, so gap filling starts with the third valid row.
                                        // Example: rows at 10:00 and 10:05 give a step of 5
                                        // minutes.
                                        if (this._dataCollection.Count >= 2 && step <0) step = (this._dataCollection[1].DateTime_DateTime - this._dataCollection[0].DateTime_DateTime).TotalMinutes;
                                        if (step > 0 && previousDataTime!= DateTime.MinValue && previousDataTime.AddMinutes(step) < dateTime)
                                        {
                                            // Adds zero rows at each step until the next reading.
                                            // Example: step 5, previous 10:00, next reading 10:20
                                            // adds 10:05, 10:10 and 10:15. Each calendar day that
                                            // receives a filled row is listed once in
                                            // daysWithMissingData.
                                            while((previousDataTime =previousDataTime.AddMinutes(step)) < dateTime) 
                                            {
                                                this._dataCollection.Add(new MonitoredStormTimeSeries() { MonitoredStorm = this, DateTime_DateTime = previousDataTime, Amount = 0 });

                                                DateTime date = new DateTime(previousDataTime.Year, previousDataTime.Month, previousDataTime.Day);
                                                if (!daysWithMissingData.Contains(date))
                                                {
                                                    daysWithMissingData.Add(date);
                                                }
                                            }
                                        }
                                        this._dataCollection.Add(new MonitoredStormTimeSeries() { MonitoredStorm = this, DateTime_DateTime = dateTime, Amount = rainfall });
                                        previousDataTime = dateTime;
                                    }
                                }
                            }
                        }
                    }
                    DaysWithMissingData = daysWithMissingData;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            OnPropertyChanged("MonitoredStormTimeSeries");
        }
        /// <summary>
        /// Only Otthymo and ContinuousOtthymo projects produce a storm here.
        /// </summary>
        public void Add2RainGroup(ProjectType projectType, RainGroup rg)
        {
            Storm aStorm = null;
            if (projectType == ProjectType.Otthymo)
            {
                // The Otthymo model accepts at most 2000 records, so larger series are rejected
                // before any conversion.
                if (MonitoredStormTimeSeries.Count() > 2000)
                {
                    throw new Exception("Otthymo model doesn't support storm data with more than 2000 records.");
                }

                aStorm = toRainGroupStorm();
                // Only the first storm already in the group is compared. An empty group accepts
                // any time step and duration.
                if (rg != null && rg.Storms.Count > 0)
                {
                    Storm storm = rg.Storms[0];
                    if (storm != null)
                    {
                        double timeStep = aStorm.TimeStepMinute, totalDuration = aStorm.TotalDurationHour;
                        // Duration and total duration are read from the storm this data adds, and
                        // compared with the first storm already in the group.
                        if (storm.TimeStepMinute != timeStep)
                        {
                            throw new Exception(string.Format("The time step of the storm ({2} minute) is not consistent with storms in rain group {0} ({1:F2} minutes).", rg.Name, storm.TimeStepMinute, timeStep));
                        }

                        if (storm.TotalDurationHour != totalDuration)
                        {
                            throw new Exception(string.Format("The total duration of the storm ({2} hours) is not consistent with storms in rain group {0} ({1:F2} hours).", rg.Name, storm.TotalDurationHour, totalDuration));
                        }
                    }
                }
            }

            if (projectType == ProjectType.ContinuousOtthymo)
            {
                aStorm = this.toRainGroupStormContinuous();
            }
            if (aStorm.GetDataValuesList().Count == 0)
            {
                throw new Exception("The storm is empty. Please check the data.");
            }

            // Order is one-based and follows the group's current count; the first storm added gets
            // 1.
            aStorm.Order = rg.Storms.Count + 1;
            rg.Storms.Add(aStorm);
            rg.IsExpanded = true;
        }

        /// <summary>
        /// Converts rainfall depths into intensities. Each value is the depth times 60, divided by
        /// the minutes since the previously kept item. Time is stored as an offset from 1 Jan of
        /// year 1. Example: StartingTime 08:00 and 0.5 mm at 08:05 give offset 5 minutes and
        /// 0.5*60/5 = 6 mm/hr.
        /// </summary>
        public Storm toRainGroupStorm()
        {
            // Like the continuous version below, this falls back to Name when RainGauge is null.
            StormOtthymo storm = new StormOtthymo(this.RainGauge != null ? this.RainGauge.Name : this.Name, this.Description);
            storm.Type = StormFileType.Read;
            DateTime previousDate, initialDate;
            previousDate = initialDate = StartingTime;
            List<IDateTimeValue> items = new List<IDateTimeValue>();
            foreach (var item in this.DataCollection)
            {
                double mintues = item.DateTime_DateTime.Subtract(previousDate).TotalMinutes;
                // An item with the same time as the previous kept one, including one at
                // StartingTime itself, is skipped, since that would divide by zero.
                if (mintues != 0)
                {
                    items.Add(new VO3.BusinessObjects.DataValue(new DateTime(1, 1, 1).AddMinutes(item.DateTime_DateTime.Subtract(initialDate).TotalMinutes), item.Value1 * 60 / mintues));// rainfall , mm/hr
                    previousDate = item.DateTime_DateTime;
                }
            }
            storm.SaveTimeSeries(items, true);

            storm.TimeStep = Convert.ToDecimal(TimeStepMinute_TimeSeries);
            storm.Type = StormFileType.Read;
            storm.DataSource = Storm.DataSourceType.Imported;
            
            return storm;
        }
        /// <summary>
        /// Unlike toRainGroupStorm, values keep their real timestamps and are passed on without
        /// conversion to intensity.
        /// </summary>
        public Storm toRainGroupStormContinuous()
        {
            StormContinuousOtthymo storm = new StormContinuousOtthymo(this.RainGauge != null ? this.RainGauge.Name : this.Name, this.Description);

            List<VO3.BusinessObjects.Data.StormTimeSeries> items = new List<VO3.BusinessObjects.Data.StormTimeSeries>();
            foreach (var item in this.MonitoredStormTimeSeries)
            {
                items.Add(new VO3.BusinessObjects.Data.StormTimeSeries() { DateTime= item.DateTime_DateTime , Value= item.Value1 });// rainfall , mm/hr
            }
            storm.SaveTimeSeries(items, false);

            return storm;
        }

        /// <summary>
        /// Overwrites the file. Rows are "datetime,value" with the value to three decimals. The
        /// date uses the current culture's default format.
        /// </summary>
        public void Export2CSV(string filePath)
        {
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                sw.WriteLine("datetime,rainfall(mm)");
                foreach (var item in this.MonitoredStormTimeSeries)
                {
                    sw.WriteLine(string.Format(OUTPUT_FORMAT, item.DateTime_DateTime, item.Value1.ToString("F3")));
                }
            }
        }

        /// <summary>
        /// Export rainfall data to an AES file.
        /// </summary>
        /// <param name="aesFile">The path of the output file.</param>
        public void ExportAESFile(string aesFile)
        {
            // Values per line minus one; each line closes on the item after count reaches this
            // number. Example: a 5-minute step gives 287 + 1 = 288 values, one day per line. A
            // 1440-minute step, or any step not listed, gives 0, so each item is written on its
            // own line.
            int itemsPerLine = 0;
            int itemsize = 4;
            int minutes = Convert.ToInt32(TimeStepMinute_TimeSeries);
            switch (minutes)
            {
                case 5:
                    itemsPerLine = 287;
                    break;
                case 10:
                    itemsPerLine = 143;
                    break;
                case 20:
                    itemsPerLine = 71;
                    break;
                case 60:
                    itemsPerLine = 23;
                    break;
                case 1440:
                    itemsPerLine = 0;
                    break;
            }

            int count = 0;
            string line = string.Empty;
            string id = "********".PadLeft(8);
            string date;
            string trailing = "";
            // Custom numeric formats: "0000" pads a tenth-of-a-millimetre value to four digits,
            // e.g. 1.2 mm → 12 → "0012". "000" leaves room for the minus sign, e.g. -0.5 → "-005".
            string positiveItem = "".PadRight(itemsize, '0');
            string negativeItem = "".PadLeft(itemsize - 1, '0');

            using (StreamWriter hy2file = new StreamWriter(aesFile))
            {
                foreach (var item in this.MonitoredStormTimeSeries)
                {
                    if (itemsPerLine == count)
                    {
                        // The date on each line is taken from the item that completes the line.
                        DateTime dt = item.DateTime_DateTime;
                        date = dt.Year.ToString() + dt.Month.ToString().PadLeft(2, '0') + dt.Day.ToString().PadLeft(2, '0');
                        line += (item.Value1 * 10).ToString(item.Value1 >= 0 ? positiveItem : negativeItem);
                        hy2file.WriteLine(id + date + trailing + line);

                        line = string.Empty;
                        count = 0;
                    }
                    else
                    {
                        line += (item.Value1 * 10).ToString(item.Value1 >= 0 ? positiveItem : negativeItem);
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Export hourly rainfall data to an AES file.
        /// </summary>
        /// <param name="aesFile">The path of the output file.</param>
        public void ExportSWMHYMOAESHourlyFile(string aesFile)
        {
            // Sums rainfall into clock-hour buckets and writes 24 hourly totals per line (23 + 1
            // for the closing item). Each total is in tenths of a millimetre, right-aligned in six
            // characters and followed by a space.
            int count = 0;
            int itemsPerLine = 23;//itemsize4, 24 hours
            string line = string.Empty;
            string id = "7777777";
            string date;
            string trailing = "123";

            using (StreamWriter hy2file = new StreamWriter(aesFile))
            {
                // The key is the reading's date plus its hour, so readings at 10:05 and 10:55 both
                // add to the 10:00 total. A clock hour with no readings produces no value and
                // shifts the values after it.
                foreach (var aItem in from item in this.MonitoredStormTimeSeries
                                      group item by item.DateTime_DateTime.Date.AddHours(item.DateTime_DateTime.Hour) into data
                                      select new MonitoredStormTimeSeries()
                                      {
                                          DateTime_DateTime = data.Key,
                                          Amount = data.Sum(d => d.Value1)
                                      })
                {
                    if (itemsPerLine == count)
                    {
                        DateTime dt = aItem.DateTime_DateTime;
                        date = dt.Year.ToString() + dt.Month.ToString().PadLeft(2, '0') + dt.Day.ToString().PadLeft(2, '0');
                        line += (aItem.Value1 * 10).ToString().PadLeft(6, ' ') + " ";
                        hy2file.WriteLine(id + date + trailing + line);

                        line = string.Empty;
                        count = 0;
                    }
                    else
                    {
                        line += (aItem.Value1 * 10).ToString().PadLeft(6, ' ') + " ";
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps each value as a MonitoredStormTimeSeries item and hands the whole list to the base
        /// SaveTimeSeries.
        /// </summary>
        public void AddTimeSeries(List<IDateTimeValue> values)
        {
            List<MonitoredStormTimeSeries> timeSeries = new List<MonitoredStormTimeSeries>();
            foreach (var item in values)
            {
                timeSeries.Add(new MonitoredStormTimeSeries() { DateTime_DateTime = item.DateTime, Amount = item.Value });
            }
            this.SaveTimeSeries(timeSeries);
        }
    }
}
