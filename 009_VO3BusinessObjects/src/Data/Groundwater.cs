/*
 * Groundwater series item that keeps its readings as rows of a GroundwaterTimeSeries table tied to
 * this item's Id. It reads and writes them with SQLite commands on the transaction taken from the
 * active project's DBContext. DeleteTimeSeries removes rows, SaveTimeSeriesStep appends one row,
 * and SaveTimeSeries replaces them all. Reads come back ordered by DateTime, either as a full list
 * or lazily. Every method except the lazy reader catches and logs exceptions and reports failure
 * through its return value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Data.SQLite;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using ThirdParty.Logger;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Properties;

namespace VO3.BusinessObjects.Data
{
    [CategoryOrder("General", 0)]
    [CategoryOrder("Parameter", 1)]
    [Serializable]
    [DataContract(IsReference = true)]
    public class Groundwater : TimeSeriesData
    {
        private Guid _gwGroupId;

        public Groundwater()
        {
        }

        public Groundwater(string name, string description = "") : base(name, description)
        {
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [Browsable(false)]
        public Guid GroundwaterGroupId
        {
            get { return _gwGroupId; }
            set
            {
                if (_gwGroupId == value)
                    return;
                _gwGroupId = value;
                // Setting the id back to Guid.Empty stores the value but raises no notification.
                if (_gwGroupId != Guid.Empty)
                    OnPropertyChanged("GroundwaterGroupId");
            }
        }

        /// <summary>
        /// Convert TimeSeries to List
        /// </summary>
        [NotMapped]
        public List<IDateTimeValue> MonitoredGroundwaterTimeSeries
        {
            get
            {
                // Delegates to the inherited GetDataValuesList on every get; nothing is cached
                // here.
                return GetDataValuesList();
            }
        }

        public override bool DeleteTimeSeries()
        {
            bool retVal = false;
            try
            {
                // The as cast yields null if the transaction is not an SQLiteTransaction; the
                // resulting exception is caught and logged, and false is returned.
                var trans = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;
                using (SQLiteCommand cmd = trans.Connection.CreateCommand())
                {
                    cmd.Transaction = trans;
                    // SQLite binds ? placeholders by position, so the name given to AddWithValue
                    // does not decide which placeholder it fills.
                    cmd.CommandText = "Delete from GroundwaterTimeSeries where GroundwaterId = ?";
                    cmd.Parameters.AddWithValue("GroundwaterId", this.Id);
                    cmd.ExecuteNonQuery();
                }
                // True whenever the delete ran without throwing; zero matching rows still counts
                // as success.
                retVal = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Appends a single row without removing existing ones; nothing here checks for a row
        /// already stored at the same datetime.
        /// </summary>
        public bool SaveTimeSeriesStep(DateTime datetime, double value)
        {
            bool retVal = false;
            try
            {
                var trans = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;
                using (SQLiteCommand cmd = trans.Connection.CreateCommand())
                {
                    cmd.Transaction = trans;
                    cmd.CommandText = "Insert into GroundwaterTimeSeries (GroundwaterId, DateTime, Value) values (?, ?, ?)";
                    cmd.Parameters.AddWithValue("GroundwaterId", this.Id);
                    cmd.Parameters.AddWithValue("DateTime", datetime);
                    cmd.Parameters.AddWithValue("Value", value);
                    cmd.ExecuteNonQuery();
                }
                retVal = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Replaces the stored series: deletes every row for this Id, then inserts each value in
        /// sequence order. An empty sequence leaves no rows and still returns true.
        /// </summary>
        public bool SaveTimeSeries(IEnumerable<GroundwaterTimeSeries> values)
        {
            bool retVal = false;
            try
            {
                var trans = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;
                using (SQLiteCommand cmd = trans.Connection.CreateCommand())
                {
                    cmd.Transaction = trans;
                    cmd.CommandText = "Delete from GroundwaterTimeSeries where GroundwaterId = ?";
                    cmd.Parameters.AddWithValue("GroundwaterId", this.Id);
                    cmd.ExecuteNonQuery();

                    // The GroundwaterId parameter added for the delete stays at index 0 and keeps
                    // this Id, so only DateTime and Value are added, at indexes 1 and 2.
                    cmd.CommandText = "Insert into GroundwaterTimeSeries (GroundwaterId, DateTime, Value) values (?, ?, ?)";
                    cmd.Parameters.Add("DateTime", DbType.DateTime);
                    cmd.Parameters.Add("Value", DbType.Double);
                    // Prepared once and run again for each item with only the two value slots
                    // changed.
                    cmd.Prepare();

                        // If an insert throws midway, the delete and the earlier inserts have
                        // already run on the transaction and the method returns false.
                        foreach (var item in values)
                        {
                            cmd.Parameters[1].Value = item.DateTime;
                            cmd.Parameters[2].Value = item.Value;

                            cmd.ExecuteNonQuery();
                        }

                }
                retVal = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return retVal;
        }

        /// <summary>
        /// On failure returns the rows read before the exception, possibly an empty list, never
        /// null.
        /// </summary>
        public override List<IDateTimeValue> GetTimeSeries()
        {
            var retVal = new List<IDateTimeValue>();
            try
            {
                var trans = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;
                using (SQLiteCommand cmd = trans.Connection.CreateCommand())
                {
                    cmd.Transaction = trans;
                    cmd.CommandText = "Select DateTime, Value from GroundwaterTimeSeries where GroundwaterId = ? Order by DateTime asc";
                    cmd.Parameters.AddWithValue("GroundwaterId", this.Id);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                            retVal.Add(new GroundwaterTimeSeries()
                            {
                                DateTime = Convert.ToDateTime(reader["DateTime"]),
                                Value = Convert.ToDouble(reader["Value"])
                            });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Iterator: nothing runs until enumeration starts, and the command and reader stay open
        /// until it ends or is disposed. There is no catch, so database errors reach the caller
        /// while it enumerates.
        /// </summary>
        public override IEnumerable<IDateTimeValue> GetTimeSeriesEnumerable()
        {
            var trans = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;
            using (SQLiteCommand cmd = trans.Connection.CreateCommand())
            {
                cmd.Transaction = trans;
                cmd.CommandText = "Select DateTime, Value from GroundwaterTimeSeries where GroundwaterId = ? Order by DateTime asc";
                cmd.Parameters.AddWithValue("GroundwaterId", this.Id);

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        yield return new GroundwaterTimeSeries()
                        {
                            DateTime = Convert.ToDateTime(reader["DateTime"]),
                            Value = Convert.ToDouble(reader["Value"])
                        };
                }
            }
        }
    }
}
