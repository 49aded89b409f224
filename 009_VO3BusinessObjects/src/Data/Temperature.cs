/*
 * Stores a named temperature series whose rows (date, Min, Max) live in a TemperatureTimeSeries
 * SQLite table keyed by this object's Id, not in entity properties. Every read and write obtains
 * the transaction from the active project's DBContext.GetStartTransaction and runs on that
 * transaction's connection; no commit or rollback happens here. The write methods return true on
 * success and false after logging an exception, and GetTimeSeries returns the rows read before any
 * failure. GetTimeSeriesEnumerable streams the same rows lazily and lets exceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Xml.Serialization;
using VALRENO;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Objects.DataClasses;
using VO3.BusinessObjects.Interfaces;
using System.Windows.Controls.WpfPropertyGrid;
using System.Data;

namespace VO3.BusinessObjects.Data
{
    [Serializable]
    [DataContract(IsReference = true)]
    [CategoryOrder("General", 0)]
    [CategoryOrder("Parameter", 1)]
    public class Temperature : TimeSeriesData
    {
        /// <summary>
        /// Id of the owning temperature group.
        /// </summary>
        Guid _temperatureGroupId;
        public Temperature() { }

        public Temperature(string name, string description = "")
            : base(name, description)
        {

        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [Browsable(false)]
        public Guid TemperatureGroupId
        {
            get { return _temperatureGroupId; }
            set
            {
                Guid oldValue = _temperatureGroupId;

                // A change from Empty, for example the first assignment during loading, is silent;
                // only a change away from a non-empty id raises a notification.
                if (_temperatureGroupId != value)
                {
                    _temperatureGroupId = value;
                    if (oldValue != Guid.Empty)
                        OnPropertyChanged("TemperatureGroupId");
                }

            }
        }

        [NotMapped]
        public List<IDateTimeValue> MonitoredTemperatureTimeSeries
        {
            get
            {
                // Built on each read through the base GetDataValuesList; the list is not stored in
                // this class.
                return GetDataValuesList();
            }
        }

        /// <summary>
        /// Removes every row for this Id and returns true even if no rows matched.
        /// </summary>
        public override bool DeleteTimeSeries()
        {
            bool result = false;
            try
            {
                SQLiteTransaction transaction = (SQLiteTransaction)Project.ActiveProject.DBContext.GetStartTransaction();
                using (SQLiteCommand command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    // The "?" placeholders are filled from parameters in the order they are added.
                    command.CommandText = "Delete from TemperatureTimeSeries where TemperatureID = ?";
                    command.Parameters.AddWithValue("TemperatureID", Id);
                    command.ExecuteNonQuery();
                }

                result = true;
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }

            return result;
        }

        /// <summary>
        /// Appends one row; unlike SaveTimeSeries, it deletes nothing first.
        /// </summary>
        public bool SaveTimeSeriesStep(DateTime datetime, double min, double max)
        {
            bool result = false;
            try
            {
                SQLiteTransaction transaction = (SQLiteTransaction)Project.ActiveProject.DBContext.GetStartTransaction();
                using (SQLiteCommand command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = "Insert into TemperatureTimeSeries " +
                                          "(TemperatureID, DateTime, Min, Max) " +
                                          "values (?, ?, ?, ?)";

                    command.Parameters.AddWithValue("TemperatureID", Id);
                    command.Parameters.AddWithValue("DateTime", datetime);
                    command.Parameters.AddWithValue("Min", min);
                    command.Parameters.AddWithValue("Max", max);
                    command.ExecuteNonQuery();
                }

                result = true;
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }

            return result;
        }

        public bool SaveTimeSeries(IEnumerable<TemperatureTimeSeries> values)
        {
            bool result = false;
            try
            {
                SQLiteTransaction transaction = (SQLiteTransaction)Project.ActiveProject.DBContext.GetStartTransaction();
                using (SQLiteCommand command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    // Deleting first turns the save into a full replacement: an empty sequence
                    // leaves the series with no rows and still returns true.
                    command.CommandText = "Delete from TemperatureTimeSeries where TemperatureID = ?";
                    command.Parameters.AddWithValue("TemperatureID", Id);
                    command.ExecuteNonQuery();

                    command.CommandText = "Insert into TemperatureTimeSeries " +
                                          "(TemperatureID, DateTime, Min, Max) " +
                                          "values (?, ?, ?, ?)";
                    // The TemperatureID parameter from the delete is still at position 0 and
                    // matches the first "?", so only the three value parameters are added and they
                    // fill positions 1 to 3.
                    command.Parameters.Add("DateTime", DbType.DateTime);
                    command.Parameters.Add("Min", DbType.Double);
                    command.Parameters.Add("Max", DbType.Double);
                    // The statement is prepared once, and the loop only changes parameter values
                    // before each execution.
                    command.Prepare();

                    var first = values.FirstOrDefault();
                    var end = values.LastOrDefault();

                    foreach (var item in values)
                    {
                        command.Parameters[1].Value = item.DateTime;
                        command.Parameters[2].Value = item.Min;
                        command.Parameters[3].Value = item.Max;
                        // If an insert fails partway through, the rows already inserted stay in
                        // the transaction and the method returns false.
                        command.ExecuteNonQuery();

                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return result;
        }

        public override List<IDateTimeValue> GetTimeSeries()
        {
            List<IDateTimeValue> result = new List<IDateTimeValue>();

            try
            {
                SQLiteTransaction transaction = (SQLiteTransaction)Project.ActiveProject.DBContext.GetStartTransaction();
                using (SQLiteCommand command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    // Ascending DateTime order gives callers a chronological list.
                    command.CommandText = "Select DateTime, Min, Max from TemperatureTimeSeries where TemperatureID = ? Order by DateTime asc";

                    command.Parameters.AddWithValue("TemperatureID", Id);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A NULL column makes Convert throw InvalidCastException, which the
                            // catch below logs, leaving only the rows read before it.
                            result.Add(new TemperatureTimeSeries()
                            {
                                DateTime = Convert.ToDateTime(reader["DateTime"]),
                                Min = Convert.ToDouble(reader["Min"]),
                                Max = Convert.ToDouble(reader["Max"]),
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return result;
        }

        public override IEnumerable<IDateTimeValue> GetTimeSeriesEnumerable()
        {
            // As an iterator this body does not run until enumeration starts; the command and
            // reader are disposed when enumeration ends or the enumerator is disposed.
            SQLiteTransaction transaction = (SQLiteTransaction)Project.ActiveProject.DBContext.GetStartTransaction();
            using (SQLiteCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "Select DateTime, Min, Max from TemperatureTimeSeries where TemperatureID = ? Order by DateTime asc";

                command.Parameters.AddWithValue("TemperatureID", Id);

                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        yield return new TemperatureTimeSeries()
                        {
                            DateTime = Convert.ToDateTime(reader["DateTime"]),
                            Min = Convert.ToDouble(reader["Min"]),
                            Max = Convert.ToDouble(reader["Max"]),
                        };
                    }
                }
            }
        }
    }
}
