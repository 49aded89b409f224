/*
 * Represents a storm rainfall record whose time series of date/value points lives in a
 * StormTimeSeries table keyed by the storm's Id, apart from the object's own fields. The read,
 * write and delete methods all run on the transaction returned by the active project's DBContext
 * and do not commit it themselves. The Extra properties derive the start, duration and time step
 * from the in-memory list returned by GetDataValuesList and cache each result in a private field.
 * The indexer supplies validation messages, and only the Name property is checked.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows;
using ESRI.ArcGIS.Geometry;

using VO3.BusinessObjects.Interfaces;

using ESRI.ArcGIS.Geodatabase;

using ThirdParty.Logger;
namespace VO3.BusinessObjects.Data
{
    [Serializable]
    [CategoryOrder("General", 0),
    CategoryOrder("Parameter", 1)]
    [DataContract(IsReference = true)]
    public class Storm : TimeSeriesData
    {
        public enum DataSourceType { File, Imported, Calculated, GIS, DesignStorm };
        #region fields
        /// <summary>
        /// Unlike the other two fields, this one has no DataMember, so data-contract serialization
        /// leaves it out.
        /// </summary>
        private Guid _rainGroupId = default(Guid);

        [DataMember]
        private Guid _glyphId = default(Guid);

        [DataMember]
        private string _nhyd = default(string);

        //cached values for the extra properties
        private DateTime _startingTime_extra = DateTime.MinValue;
        private double _totalDurationHour_extra = default(double);
        private double _timeStepMinute_extra = default(double);
        #endregion

        public Storm()
        {
        }

        public Storm(string name, string description = "")
            : base(name, description)
        {
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [Browsable(false)]
        public Guid RainGroupId
        {
            get { return _rainGroupId; }
            set
            {
                // Assigning the same value does nothing. Changing away from Guid.Empty raises
                // PropertyChanged, but a first assignment from Empty changes the value silently,
                // and this setter never calls SetModified.
                if (_rainGroupId == value)
                    return;

                var oldvalue = _rainGroupId;
                _rainGroupId = value;
                if (oldvalue != Guid.Empty)
                    OnPropertyChanged("RainGroupId");
            }
        }


        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [Browsable(false)]
        public Guid GlyphId
        {
            get { return _glyphId; }
            set
            {
                if (_glyphId == value)
                    return;
                // SetModified gets the old and new values before the field is overwritten.
                SetModified(_glyphId, value);
                _glyphId = value;
                OnPropertyChanged("GlyphId");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [Browsable(false)]
        public string Nhyd
        {
            get { return _nhyd; }
            set
            {
                if (_nhyd == value)
                    return;
                SetModified(_nhyd, value);
                _nhyd = value;
                OnPropertyChanged("Nhyd");
            }
        }

        [NotMapped]
        public List<IDateTimeValue> DesignStormTimeSeries{ get { return GetDataValuesList(); } }

        [NotMapped]
        public List<IDateTimeValue> MonitoredStormTimeSeries { get { return GetDataValuesList(); } }

        [NotMapped]
        [Browsable(false)]
        public bool IsSingleEvent
        {
            get
            {
                // Steps under an hour count as a single event and steps over an hour do not. At
                // exactly 60 minutes the duration decides: a 2-day, 60-minute series is single, a
                // 3-day one is not.
                if (TimeStepMinute < 60)
                    return true;
                if (TimeStepMinute > 60)
                    return false;
                if (TotalDurationDay <= 2)
                    return true;

                return false;
            }
        }


        public override bool DeleteTimeSeries()
        {
            // On any exception the error is logged at debug level and false is returned; it is not
            // rethrown.
            var rt = false;
            try
            {
                var transaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;
                //execute command
                using (var command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    // This removes only the database rows. The in-memory list returned by
                    // GetDataValuesList is not touched.
                    command.CommandText = "Delete from StormTimeSeries where StormID = ?";
                    command.Parameters.AddWithValue("StormID", Id);
                    command.ExecuteNonQuery();
                }
                rt = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return rt;
        }

        /// <summary>
        /// Appends one row without removing existing rows, so calling it twice with the same
        /// datetime stores two rows.
        /// </summary>
        public bool SaveTimeSeriesStep(DateTime datetime, double value)
        {
            var rt = false;
            try
            {
                var transaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;
                using (var command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = "Insert into StormTimeSeries (StormID, DateTime, Value) values (?, ?, ?)";
                    command.Parameters.AddWithValue("StormID", Id);
                    command.Parameters.AddWithValue("DateTime", datetime);
                    command.Parameters.AddWithValue("Value", value);
                    command.ExecuteNonQuery();
                }
                rt = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return rt;
        }
        public bool SaveTimeSeries(IEnumerable<IDateTimeValue> values, bool removeZeroValue = true)
        {
            var rt = false;
            try
            {
                var transaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;

                //execute command
                using (var command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    // Existing rows for this storm are removed first, so the call replaces the
                    // whole stored series within the current transaction.
                    command.CommandText = "Delete from StormTimeSeries where StormID = ?";
                    command.Parameters.AddWithValue("StormID", Id);
                    command.ExecuteNonQuery();

                    // The StormID parameter from the delete stays at index 0 and keeps the Id
                    // value. The two typed parameters added next take indexes 1 and 2 and are
                    // refilled for each row of the prepared insert.
                    command.CommandText = "Insert into StormTimeSeries (StormID, DateTime, Value) values (?, ?, ?)";
                    command.Parameters.Add("DateTime", System.Data.DbType.DateTime);
                    command.Parameters.Add("Value", System.Data.DbType.Double);
                    command.Prepare();
                    // With an empty sequence both are null, the loop inserts nothing, and the call
                    // ends with the old rows deleted and true returned.
                    var firstItem = values.FirstOrDefault();
                    var lastitem = values.LastOrDefault();
                    foreach (var item in values)
                    {
                        // With removeZeroValue set, values of 0 or less are skipped unless the
                        // item is the first or last object, compared by reference. For values
                        // 0,0,3,0,0 the rows written are the first 0, the 3 and the last 0, so the
                        // series keeps its start and end.
                        if (!removeZeroValue || (item.Value > 0 || item == firstItem || item == lastitem))
                        {
                            command.Parameters[1].Value = item.DateTime;
                            command.Parameters[2].Value = item.Value;
                            command.ExecuteNonQuery();
                        }
                    }
                }
                rt = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return rt;
        }

        /// <summary>
        /// Rows come back sorted by DateTime ascending. If an exception occurs partway, it is
        /// logged and the rows read so far are returned.
        /// </summary>
        public override List<IDateTimeValue> GetTimeSeries()
        {
            var rt = new List<IDateTimeValue>();
            try
            {
                //Execute command
                var transaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;

                using (var command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = "Select  DateTime, value from StormTimeSeries where StormID = ? Order by DateTime asc";
                    command.Parameters.AddWithValue("StormID", Id);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            rt.Add(new StormTimeSeries()
                            {
                                DateTime = Convert.ToDateTime(reader["DateTime"]),
                                Value = Convert.ToDouble(reader["Value"])
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return rt;
        }

        /// <summary>
        /// Lazy counterpart of GetTimeSeries: nothing runs until enumeration starts. With no
        /// try/catch, database errors reach the caller during enumeration, and the reader and
        /// command are disposed when enumeration finishes or the enumerator is disposed.
        /// </summary>
        public override IEnumerable<IDateTimeValue> GetTimeSeriesEnumerable()
        {
            // Execute command
            var transaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "Select  DateTime, value from StormTimeSeries where StormID = ? Order by DateTime asc";
                command.Parameters.AddWithValue("StormID", Id);

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        yield return new StormTimeSeries()
                        {
                            DateTime = Convert.ToDateTime(reader["DateTime"]),
                            Value = Convert.ToDouble(reader["Value"])
                        };
                    }
                }
            }
        }

        #region Implement
        /// <summary>
        /// Returns the validation message for a column, or an empty string when it is valid. An
        /// empty or null column name checks the whole object, and that check also covers Name only.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string message = String.Empty;
                if (String.IsNullOrEmpty(columnName) || columnName == "Name")
                {
                    if (String.IsNullOrEmpty(this.Name))
                    {
                        message += Properties.Resources.SCENARIO_E_NAME + Environment.NewLine;
                    }
                }
                return message;
            }
        }
        #endregion

        /// <summary>
        /// The base form returns null for both arrays; the caller must handle nulls unless a
        /// subclass overrides this.
        /// </summary>
        public virtual void GetDataValuesXY(DateTime startingTime, DateTime endingTime, out Double[] x, out Double[] y)
        {
            x = y = null;
        }

        #region Property Extra
        /// <summary>
        /// Earliest DateTime in the data list, found with Min so list order doesn't matter. For an
        /// empty list it returns MinValue and caches nothing.
        /// </summary>
        [Browsable(false)]
        [NotMapped]
        public DateTime StartingTimeExtra
        {
            get
            {
                var list = GetDataValuesList();
                if (list.Count == 0) return DateTime.MinValue;
                if (_startingTime_extra == DateTime.MinValue)
                {
                    _startingTime_extra = list.Min(item => item.DateTime);
                }
                return _startingTime_extra;
            }
        }

        [Browsable(false)]
        [NotMapped]
        public double TotalDurationHourExtra
        {
            get
            {
                var list = GetDataValuesList();
                if (list.Count == 0) return 0;
                // A computed duration of 0, as from a single point, is never cached, so it is
                // worked out again on every call.
                if (_totalDurationHour_extra == default(Double))
                {
                    // Span from the first to the last point. For 00:00 to 05:55 this gives about
                    // 5.92 hours.
                    _totalDurationHour_extra = list.Max(item => item.DateTime).Subtract(StartingTimeExtra).TotalHours;
                    // For a StormOtthymo instance the last point's interval is counted as well and
                    // the result is rounded to whole hours. With a 5-minute step, 00:00 to 05:55
                    // becomes 06:00, which is 6 hours.
                    if (this is StormOtthymo)
                        _totalDurationHour_extra = Math.Round(list.Max(item => item.DateTime).AddMinutes(TimeStepMinuteExtra).Subtract(StartingTimeExtra).TotalHours);
                }
                return _totalDurationHour_extra;
            }
        }

        [Browsable(false)]
        [NotMapped]
        public double TotalDurationDayExtra
        {
            get
            {
                // Derived from the hourly figure each time, so it shares that cache. 36 hours
                // gives 1.5 days.
                return TotalDurationHourExtra / 24.0;
            }
        }

        [Browsable(false)]
        [NotMapped]
        public double TimeStepMinuteExtra
        {
            get
            {
                var list = GetDataValuesList();
                if (list.Count == 0) return 0;
                if (_timeStepMinute_extra == default(Double))
                {
                    // Smallest gap between consecutive points, in list order; points at 00:00,
                    // 00:10, 00:15 give 5. With a single point there is no gap and the step is 0.
                    _timeStepMinute_extra = Double.MaxValue;
                    DateTime previousDateTime = DateTime.MinValue;
                    foreach (var item in list)
                    {
                        if (previousDateTime > DateTime.MinValue)
                        {
                            _timeStepMinute_extra = Math.Min(_timeStepMinute_extra, item.DateTime.Subtract(previousDateTime).TotalMinutes);
                        }
                        previousDateTime = item.DateTime;
                    }
                    // When no gap was found the value goes back to 0, which is also the "not
                    // computed" mark, so the scan runs again on the next call.
                    if (_timeStepMinute_extra == Double.MaxValue)
                        _timeStepMinute_extra = default(Double);
                }
                return _timeStepMinute_extra;

            }
        }
        #endregion
    }//Storm
}
