/*
 * Stores and reads a flow's time series as rows of the FlowTimeSeries table, keyed by the flow's
 * Id. The SQLite commands run inside the transaction handed out by the active project's database
 * context. Writing goes either one step at a time or by replacing the whole series in one pass.
 * Reading goes either into a full list or lazily, row by row. The methods that catch exceptions
 * log them at debug level and report failure through a false result or a shorter list instead of
 * throwing; none of them commits.
 */
using VALRENO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Properties;
using ThirdParty.Logger;
using System.Data.SQLite;

namespace VO3.BusinessObjects.Data
{
	[Serializable]
	[DataContract(IsReference = true)]
	[CategoryOrder("General", 0), CategoryOrder("Parameter", 1)]
	public class Flow : TimeSeriesData
	{
		#region Class Content

		private Guid _flowGroupId;		

		#endregion Class Content

		public Flow()
            : base() 
		{
		}

		public Flow(string name, string description = "")
            : base(name, description)
		{
		}

		[EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
		[Browsable(false)]
		public Guid FlowGroupId
		{
			get
			{
				return _flowGroupId;
			}
			set
			{
				// Keeps the old value so the change event fires only when an existing group link
				// is replaced; the first assignment away from Guid.Empty raises nothing.
				Guid climateGroupId = _flowGroupId;
				if (_flowGroupId == value)
					return;

				_flowGroupId = value;
				if (climateGroupId != Guid.Empty)
					OnPropertyChanged("FlowGroupId");
			}
		}

		[NotMapped]
		public List<IDateTimeValue> MonitoredFlowTimeSeries
		{
			get
			{
				// Not cached here: each access calls the base class's GetDataValuesList again.
				return GetDataValuesList();
			}
		}


		//Delete the time series records for this flow.
		public override bool DeleteTimeSeries()
		{

			bool deleteTimeSeries = false;

			try
			{
				// The cast yields null if the context returns another transaction type; the
				// exception that follows lands in the catch below, and the method returns false.
				SQLiteTransaction _dbContextTransaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;

				using(SQLiteCommand _deleteTSCommand = _dbContextTransaction.Connection.CreateCommand())
				{
					_deleteTSCommand.Transaction = _dbContextTransaction;
					// Removes every stored step of this flow; the FlowID filter leaves rows of
					// other flows untouched.
					_deleteTSCommand.CommandText = "Delete from FlowTimeSeries where FlowID = ?";
					_deleteTSCommand.Parameters.AddWithValue("FlowID", this.Id);
					_deleteTSCommand.ExecuteNonQuery();
				}

				deleteTimeSeries = true;

			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
			}

			return deleteTimeSeries;

		}

		//Insert a single step in the flow timeseries. It also requires a commit after the insert.
		public bool SaveTimeSeriesStep(DateTime datetime, double value)
		{

			bool InsertTimeSeries = false;

			try
			{
				SQLiteTransaction _dbContextTransaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;

				using (SQLiteCommand _InsertTSCommand = _dbContextTransaction.Connection.CreateCommand())
				{
					_InsertTSCommand.Transaction = _dbContextTransaction;
					// Adds one row without checking for an existing row at the same time, so
					// calling it twice for one DateTime stores two rows.
					_InsertTSCommand.CommandText = "Insert into FlowTimeSeries (FlowID, DateTime, Value) values (?, ?, ?)";
					_InsertTSCommand.Parameters.AddWithValue("FlowID", this.Id);
					_InsertTSCommand.Parameters.AddWithValue("DateTime", datetime);
					_InsertTSCommand.Parameters.AddWithValue("Value", value);
					_InsertTSCommand.ExecuteNonQuery();
				}

				InsertTimeSeries = true;

			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);

			}

			return InsertTimeSeries;

		}


		public bool SaveTimeSeries(IEnumerable<FlowTimeSeries> values)
		{
			bool save = false;
			try
			{
				SQLiteTransaction _dbContextTransaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;
				using (SQLiteCommand _saveRainfallTimeSeriesCommand = _dbContextTransaction.Connection.CreateCommand())
				{
					_saveRainfallTimeSeriesCommand.Transaction = _dbContextTransaction;
					// Replaces rather than merges: the old series is deleted first in the same
					// transaction, so an empty values sequence leaves the flow with no rows.
					_saveRainfallTimeSeriesCommand.CommandText = "Delete from FlowTimeSeries where FlowID = ?";	
					_saveRainfallTimeSeriesCommand.Parameters.AddWithValue("FlowID", Id);
					_saveRainfallTimeSeriesCommand.ExecuteNonQuery();

					// The command is reused. The FlowID parameter added above stays at index 0
					// with this flow's Id, and the two new ones fill slots 1 and 2, matching the
					// three positional ? markers in order.
					_saveRainfallTimeSeriesCommand.CommandText = "Insert into FlowTimeSeries (FlowID, DateTime, Value) values (?, ?, ?)";
					_saveRainfallTimeSeriesCommand.Parameters.Add("DateTime", System.Data.DbType.DateTime);
					_saveRainfallTimeSeriesCommand.Parameters.Add("Value", System.Data.DbType.Double);

					// Prepared once, then executed per item with only the DateTime and Value slots
					// rewritten.
					_saveRainfallTimeSeriesCommand.Prepare();
					var first = values.FirstOrDefault();
					var last = values.LastOrDefault();
					// If an insert fails midway, the delete and the rows already written remain in
					// the transaction, while the method reports false.
					foreach (var item in values)
					{
						_saveRainfallTimeSeriesCommand.Parameters[1].Value = item.DateTime;
						_saveRainfallTimeSeriesCommand.Parameters[2].Value = item.Value;
						_saveRainfallTimeSeriesCommand.ExecuteNonQuery();
					}
				}
				save = true;
			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
			}
			return save;
		}

		public override List<IDateTimeValue> GetTimeSeries()
		{

			// Rows read before an exception are kept and returned, so an error shows up as a
			// shorter list, not a throw.
			List<IDateTimeValue> flowTimeSeries = new List<IDateTimeValue>();

			try
			{
				SQLiteTransaction _dbContextTransaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;
				using (SQLiteCommand data = _dbContextTransaction.Connection.CreateCommand())
				{

					data.Transaction = _dbContextTransaction;

					data.CommandText = "Select DateTime, Value from FlowTimeSeries where FlowID = ? Order by DateTime asc";
					data.Parameters.AddWithValue("FlowID", this.Id);
					using (SQLiteDataReader dataReader = data.ExecuteReader())
					{
						while (dataReader.Read())
						{
							flowTimeSeries.Add(new FlowTimeSeries()
							{
								DateTime = Convert.ToDateTime(dataReader["DateTime"]),
								Value = Convert.ToDouble(dataReader["Value"])
							});
						}
					
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
			}
			return flowTimeSeries;
		}


		/// <summary>
		/// Iterator: nothing runs until enumeration starts, and the reader stays open between
		/// items. Exceptions reach the caller because there is no catch. Disposing the enumerator
		/// early, as when breaking out of a foreach, disposes the reader and the command.
		/// </summary>
		public override IEnumerable<IDateTimeValue> GetTimeSeriesEnumerable()
		{
			SQLiteTransaction _dbContextTransaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;
			using (SQLiteCommand data = _dbContextTransaction.Connection.CreateCommand())
			{
				data.Transaction = _dbContextTransaction;
				data.CommandText = "Select DateTime, Value from FlowTimeSeries where FlowID = ? Order by DateTime asc";
				data.Parameters.AddWithValue("FlowID", Id);
				using (SQLiteDataReader dataReader = data.ExecuteReader())
				{
					while (dataReader.Read())
					{
						yield return new FlowTimeSeries()
						{
							DateTime = Convert.ToDateTime(dataReader["DateTime"]),
							Value = Convert.ToDouble(dataReader["Value"]),
						};
					}
				}
			}
		}

	}
}
