/*
 * Represents one evaporation series and moves its rows between memory and the
 * EvaporationTimeSeries table. Each database method asks Project.ActiveProject.DBContext for its
 * current transaction, runs a statement on that transaction's connection, and filters by this
 * item's Id, so each row belongs to one series. The delete and save methods turn any exception
 * into a logged debug message and a false result. GetTimeSeries returns whatever rows it read
 * before a failure, while the enumerable reader lets exceptions reach the caller. The integer
 * DataType is shown to the property grid as the EvaporationType enum.
 */
namespace VO3.BusinessObjects.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Data.SQLite;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows.Controls.WpfPropertyGrid;
    using System.Windows.Controls.WpfPropertyGrid.Metadata;
    using ThirdParty.Logger;
    using VO3.BusinessObjects.Interfaces;

    /// <summary>
    /// Member order fixes the stored numbers: Lake 0, Pan 1, Potential 2, None 3, Constant 4.
    /// DataType holds the integer conversion of the enum.
    /// </summary>
    public enum EvaporationType
    {
        Lake,Pan,Potential,None,Constant
    }

    [CategoryOrder("General",0)]
    [CategoryOrder("Parameter",1)]
    [Serializable]
    [DataContract(IsReference = true)]
    public class Evaporation : TimeSeriesData
    {
        /// <summary>
        /// Raw integer behind EvaporationType. It is null until something assigns it.
        /// </summary>
        private int? _dataType;
        private Guid _evaporationGroupId;

        public Evaporation() { }

        public Evaporation(string name, string description = "")
            : base(name, description) { }

        [Browsable(false)]
        public int? DataType
        {
            get { return _dataType; }
            set
            {
                if (_dataType == value)
                    return;

                _dataType = value;
                OnPropertyChanged("DataType");
            }
        }

        [System.ComponentModel.DisplayName("Type")]
        [System.ComponentModel.Description("Type of Evaporation Data. It could be Lake Evaporation, Pan Evaporation and Caculated Potential Evapotranspiration (PET).")]
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public EvaporationType EvaporationType
        {
            get
            {
                // Only 0 to 2 (Lake, Pan, Potential) pass through unchanged. For example, DataType
                // 1 reads as Pan, while null, 3 or 4 all read as Potential.
                if (DataType != null &&
                    DataType.Value >= Convert.ToInt32(EvaporationType.Lake) &&
                    DataType.Value <= Convert.ToInt32(EvaporationType.Potential))
                {
                    return (EvaporationType)DataType.Value;
                }
                else
                {
                    return EvaporationType.Potential;
                }
            }
            // Writes go through DataType, so its change notification fires. The getter's range
            // rule applies on the next read.
            set { DataType = Convert.ToInt32(value); }
        }
     
        #region For OR/M Profile
        
        [Browsable(false)]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public Guid EvaporationGroupId
        {
            get { return _evaporationGroupId; }
            set
            {
                Guid oldValue = _evaporationGroupId;

                if (_evaporationGroupId == value)
                {
                    return;
                }

                _evaporationGroupId = value;

                // No PropertyChanged is raised when the previous value was Guid.Empty. Only a
                // change away from a non-empty group id notifies.
                if (oldValue != Guid.Empty)
                {
                    OnPropertyChanged("EvaporationGroupId");
                }
            }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public List<IDateTimeValue> MonitoredEvaporationTimeSeries
        {
            get
            {
                // Each read runs a fresh query through GetDataValuesList. If loading fails, the
                // result is an empty list rather than an exception.
                return GetDataValuesList();
            }
        }

        #region Database Connectors

        public override bool DeleteTimeSeries()
        {
            bool success = false;
            try
            {
                SQLiteTransaction transaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;

                using (SQLiteCommand command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;

                    // The ? placeholder is positional, so it binds to the parameter by its place
                    // in the Parameters list and not by the parameter's name.
                    command.CommandText = @"Delete from EvaporationTimeSeries where EvaporationID = ?";
                    command.Parameters.AddWithValue("EvaporationID", this.Id);
                    command.ExecuteNonQuery();
                }

                // This is reached whenever the statement ran without throwing. A delete that
                // matched zero rows still reports success.
                success = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return success;
        }

        public bool SaveTimeSeriesStep(DateTime datetime, double value)
        {
            bool success = false;
            try
            {
                SQLiteTransaction transaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;

                using (SQLiteCommand command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;

                    // Adds one row per call. Unlike SaveTimeSeries, it leaves the series' existing
                    // rows in place.
                    command.CommandText = @"Insert into EvaporationTimeSeries (EvaporationID, DateTime, Value) values (?, ?, ?)";
                    command.Parameters.AddWithValue("EvaporationID", this.Id);
                    command.Parameters.AddWithValue("DateTime", datetime);
                    command.Parameters.AddWithValue("Value", value);

                    command.ExecuteNonQuery();
                }

                success = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return success;
        }

        public bool SaveTimeSeries(IEnumerable<EvaporationTimeSeries> values)
        {
            bool success = false;
            try
            {
                SQLiteTransaction transaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;

                using (SQLiteCommand command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;

                    // Replace-all behaviour: the existing rows for this Id are removed first, then
                    // every item in values is inserted, all on the same transaction.
                    command.CommandText = @"Delete from EvaporationTimeSeries where EvaporationID = ?";
                    command.Parameters.AddWithValue("EvaporationID", this.Id);
                    command.ExecuteNonQuery();

                    // Reusing the command keeps the EvaporationID parameter from the delete at
                    // index 0. The three ? slots therefore bind in order to Id, DateTime and
                    // Value.
                    command.CommandText = @"Insert into EvaporationTimeSeries (EvaporationID, DateTime, Value) values (?, ?, ?)";
                    command.Parameters.Add("DateTime", DbType.DateTime);
                    command.Parameters.Add("Value", DbType.Double);
                    // Prepare compiles the insert once, so the loop only swaps the two per-row
                    // values before each execution.
                    command.Prepare();

                    var startingTime = values.FirstOrDefault();
                    var endingTime = values.LastOrDefault();

                    // An empty values leaves the series with no rows after the delete, and the
                    // method still returns true.
                    foreach (var item in values)
                    {
                        // Index 0 stays this.Id for every row; only indices 1 and 2 change per
                        // item.
                        command.Parameters[1].Value = item.DateTime;
                        command.Parameters[2].Value = item.Value;

                        command.ExecuteNonQuery();
                    }
                }

                success = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return success;
        }

        public override List<IDateTimeValue> GetTimeSeries()
        {
            var result = new List<IDateTimeValue>();

            try
            {
                SQLiteTransaction transaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;

                using (SQLiteCommand command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;

                    command.CommandText = @"Select DateTime, Value from EvaporationTimeSeries where EvaporationID = ? Order by DateTime asc";
                    command.Parameters.AddWithValue("EvaporationID", this.Id);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            result.Add(new EvaporationTimeSeries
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

            return result;
        }

        public override IEnumerable<IDateTimeValue> GetTimeSeriesEnumerable()
        {
            // This method is an iterator, so nothing runs, not even fetching the transaction,
            // until the caller starts enumerating. The reader and command stay open until
            // enumeration ends or the enumerator is disposed. There is no try/catch, so failures
            // surface inside the caller's loop.
            SQLiteTransaction transaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;

            using (SQLiteCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;

                command.CommandText = @"Select DateTime, Value from EvaporationTimeSeries where EvaporationID = ? Order by DateTime asc";
                command.Parameters.AddWithValue("EvaporationID", this.Id);

                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        yield return new EvaporationTimeSeries
                        {
                            DateTime = Convert.ToDateTime(reader["DateTime"]),
                            Value = Convert.ToDouble(reader["Value"])
                        };
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
