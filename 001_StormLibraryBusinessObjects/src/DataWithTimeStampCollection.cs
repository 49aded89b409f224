/*
 * Keeps a gauge's time series in a SQLite child table, as an abstract base class. Subclasses
 * supply the table name, foreign-key column, value columns, date column type and a row factory,
 * and the base builds its SQL from them. DataCollection loads the rows lazily and caches them in
 * the protected field that subclasses also fill directly. The start time, total duration and step
 * are worked out once from that collection and then cached. Saving deletes this Id's rows and
 * reinserts them inside the context's transaction, and any failure is logged and reported as
 * false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using VO3.BusinessObjects;
using ThirdParty.Logger;
using VO3.BusinessObjects.Data;
using System.ComponentModel.DataAnnotations.Schema;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public abstract class DataWithTimeStampCollection : StormLibraryItem
    {
        /// <summary>
        /// Subclasses write this field directly when copying or importing, so DataCollection only
        /// goes to the database while it is still null or empty.
        /// </summary>
        protected ObservableCollection<IDataWithTimeStamp> _dataCollection;
        /// <summary>
        /// These three caches treat DateTime.MinValue and 0.0 as "not yet computed", so a real zero
        /// duration or step is computed again on every read.
        /// </summary>
        private DateTime _startingTime = DateTime.MinValue;
        private double _totalDurationHour = 0.0;
        private double _timeStepMinute = 0.0;
        [Browsable(false)]
        [NotMapped]
        public abstract Gauge Gauge
        {
            get;
        }

        [Browsable(false)]
        [NotMapped]
        public IEnumerable<IDataWithTimeStamp> DataCollection
        {
            get
            {
                // An empty collection counts as not loaded, so a series with no stored rows
                // queries the default context on every access.
                if (_dataCollection == null || _dataCollection.Count == 0)
                {
                    _dataCollection = GetTimeSeries();
                }
                return _dataCollection;
            }
        }

        [Browsable(false)]
        [NotMapped]
        public DateTime StartingTime
        {
            get
            {
                if (DataCollection.Count() == 0) return DateTime.MinValue;
                // Once cached, this value is returned without looking at the collection again,
                // even if _dataCollection has since been replaced.
                if (_startingTime == DateTime.MinValue) _startingTime = DataCollection.StartingTime();
                return _startingTime;
            }
        }

        [Browsable(false)]
        [NotMapped]
        public double TotalDurationHour_TimeSeries
        {
            get
            {
                if (DataCollection.Count() == 0) return 0.0;
                if (_totalDurationHour == 0.0) _totalDurationHour = DataCollection.TotalDurationHour();
                return _totalDurationHour;
            }
        }

        [Browsable(false)]
        [NotMapped]
        public double TimeStepMinute_TimeSeries
        {
            get
            {
                if (DataCollection.Count() == 0) return 0.0;
                if (_timeStepMinute == 0.0) _timeStepMinute = DataCollection.TimeStepMinute();
                return _timeStepMinute;
            }
        }

        [Browsable(false)]
        [NotMapped]
        public List<DateTime> DaysWithMissingData { get; set; }

        /// <summary>
        /// Chains to the copy constructor with null, so both constructors run the same base
        /// initialisation.
        /// </summary>
        public DataWithTimeStampCollection()
            : this(null)
        {
        }
        public DataWithTimeStampCollection(DataWithTimeStampCollection ExistingTimeSeries)
            : base(ExistingTimeSeries)
        {
        }

        /// <summary>
        /// Reading DataCollection here may first load the rows from the default context before the
        /// collection's ExportAESFile extension writes them out.
        /// </summary>
        public void ExportAESFile(string aesFile)
        {
            DataCollection.ExportAESFile(aesFile);
        }

        [NotMapped]
        protected abstract string TimeSeriesDataTableName { get; }
        [NotMapped]
        protected abstract string TimeSeriesDataForeignKey { get; }
        [NotMapped]
        protected abstract string TimeSeriesDataValueColumns { get; }
        [NotMapped]
        protected abstract DbType TimeSeriesDataDateTimeType { get; }

        /// <summary>
        /// Returns true without touching the database when no table or key is configured. Otherwise
        /// it returns true only if the delete ran; an exception is logged and gives false. The
        /// command joins the transaction from GetStartTransaction and does not commit it.
        /// </summary>
        public virtual bool DeleteTimeSeries()
        {
            if (string.IsNullOrEmpty(TimeSeriesDataTableName) || string.IsNullOrEmpty(TimeSeriesDataForeignKey)) return true;
            bool result = false;
            try
            {
                SQLiteTransaction transaction = StormLibrary.Singleton.DBContext.GetStartTransaction() as SQLiteTransaction;
                using (SQLiteCommand command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    // Table and column names are formatted into the SQL from the subclass
                    // overrides; only the Id value is bound as a parameter.
                    command.CommandText = string.Format("Delete from {0} where {1} = ?", TimeSeriesDataTableName, TimeSeriesDataForeignKey);
                    command.Parameters.AddWithValue(TimeSeriesDataForeignKey, Id);
                    command.ExecuteNonQuery();
                }
                result = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return result;
        }

        public bool SaveTimeSeries(IEnumerable<IDataWithTimeStamp> timeseries)
        {
            return SaveTimeSeries(timeseries, StormLibrary.Singleton.DBContext);
        }
        /// <summary>
        /// Replaces every stored row for this Id: it deletes them, then inserts one row per item
        /// through a single prepared command in the context's transaction. It returns true when no
        /// table or key is configured, and false if anything throws.
        /// </summary>
        public bool SaveTimeSeries(IEnumerable<IDataWithTimeStamp> timeseries, StormLibraryContext context)
        {
            if (string.IsNullOrEmpty(TimeSeriesDataTableName) || string.IsNullOrEmpty(TimeSeriesDataForeignKey)) return true;
            bool result = false;
            try
            {
                SQLiteTransaction transaction = context.GetStartTransaction() as SQLiteTransaction;
                using (SQLiteCommand command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = string.Format("Delete from {0} where {1} = ?", TimeSeriesDataTableName, TimeSeriesDataForeignKey);
                    // This parameter stays in the collection as Parameters[0], so the insert below
                    // reuses it for the foreign key and each row only sets index 1 onward.
                    command.Parameters.AddWithValue(TimeSeriesDataForeignKey, Id);
                    command.ExecuteNonQuery();

                    string[] columns = TimeSeriesDataValueColumns.Split(',');
                    string parameters = "";
                    foreach (string col in columns)
                        parameters += ",?";

                    // With TimeSeriesDataValueColumns = "Amount", columns holds one entry and
                    // parameters is ",?", so the SQL ends with values (?, ? ,?) for the key, the
                    // DateTime and the Amount.
                    command.CommandText = string.Format("Insert into {0} ({1},DateTime,{2}) values (?, ? {3})", TimeSeriesDataTableName, TimeSeriesDataForeignKey, TimeSeriesDataValueColumns, parameters);
                    command.Parameters.Add("DateTime", TimeSeriesDataDateTimeType);
                    foreach (string col in columns)
                        command.Parameters.Add(col, DbType.Double);
                    command.Prepare();

                    // With two value columns Value2 goes into Parameters[3]; with one, only Value1
                    // is written, at index 2.
                    bool dataWithPair = columns.Length == 2;
                    // For a DesignStorm each item is cast to DesignStormTimeSeries and its
                    // DateTime is written instead of DateTime_DateTime.
                    bool isDesignStorm = this is DesignStorm;

                    foreach (IDataWithTimeStamp ts in timeseries)
                    {
                        if (isDesignStorm)
                            command.Parameters[1].Value = (ts as DesignStormTimeSeries).DateTime;
                        else
                            command.Parameters[1].Value = ts.DateTime_DateTime;

                        command.Parameters[2].Value = ts.Value1;

                        if (dataWithPair) command.Parameters[3].Value = ts.Value2;

                        command.ExecuteNonQuery();
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return result;
        }

        public ObservableCollection<IDataWithTimeStamp> GetTimeSeries()
        {
            return GetTimeSeries(StormLibrary.Singleton.DBContext);
        }
        /// <summary>
        /// Returns an empty collection when any name is missing, and on an exception it returns the
        /// rows read so far. It reads through the plain connection rather than a transaction, and
        /// the subclass's CreateTimeSeriesData builds each item.
        /// </summary>
        public ObservableCollection<IDataWithTimeStamp> GetTimeSeries(StormLibraryContext context)
        {
            if (string.IsNullOrEmpty(TimeSeriesDataTableName)
                || string.IsNullOrEmpty(TimeSeriesDataForeignKey)
                || string.IsNullOrEmpty(TimeSeriesDataValueColumns)) return new ObservableCollection<IDataWithTimeStamp>();
            ObservableCollection<IDataWithTimeStamp> result = new ObservableCollection<IDataWithTimeStamp>();
            try
            {
                using (SQLiteCommand command = context.GetSQLiteConnection().CreateCommand())
                {
                    command.CommandText = string.Format("Select DateTime, {0} from {1} where {2} = ?",
                        TimeSeriesDataValueColumns, TimeSeriesDataTableName, TimeSeriesDataForeignKey);
                    command.Parameters.AddWithValue(TimeSeriesDataForeignKey, Id);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            result.Add(CreateTimeSeriesData(reader));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return result;
        }
        /// <summary>
        /// Receives a reader positioned on one row, whose columns are DateTime followed by the
        /// TimeSeriesDataValueColumns names.
        /// </summary>
        protected abstract IDataWithTimeStamp CreateTimeSeriesData(SQLiteDataReader reader);

        /// <summary>
        /// Fills the backing field from an explicit context instead of the default context that
        /// DataCollection uses.
        /// </summary>
        public void ReadTimeSeries(StormLibraryContext context)
        {
            this._dataCollection = GetTimeSeries(context);
        }
    }
}
