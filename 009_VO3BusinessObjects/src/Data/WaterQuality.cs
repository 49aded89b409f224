/*
 * Holds a water quality data set whose land use rows, each with TSS and TP values, live in the
 * WaterQualityLandUse table keyed by this object's Id. The list loads from the database on first
 * access and is then kept in memory, so later database changes are not seen unless the property is
 * replaced. Clone relies on that load happening before it assigns a new Id.
 */
using VALRENO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Properties;
using ThirdParty.Logger;
using System.Data.SQLite;

namespace VO3.BusinessObjects.Data
{
	[Serializable]
	[DataContract(IsReference = true)]
	public class WaterQuality : ClimateDatabaseItem
	{
		#region Declarations
		[DataMember]
		private ObservableCollection<WaterQualityLandUse> _waterqualityLandUse;
		#endregion

		public WaterQuality()
            : base() { }

		public WaterQuality(string name, string description = "")
            : base(name, description)
		{
		}


		public virtual ObservableCollection<WaterQualityLandUse> WaterQualityLandUse
		{
			get
			{
				// The first get runs GetLandUseData with the current Id; a failed query leaves an
				// empty collection, which is still cached.
				return _waterqualityLandUse ?? (_waterqualityLandUse = new ObservableCollection<WaterQualityLandUse>(GetLandUseData()));
			}
			set
			{
				if (value != _waterqualityLandUse)
				{
					_waterqualityLandUse = value;
					this.OnPropertyChanged("WaterQualityLandUse");
				}
			}
		}


		/// <summary>
		/// Checks the land uses of wq, not of this object, by name ignoring case, against the first
		/// water quality set in Project. Returns true only if wq has at least one land use and
		/// every one of them is found; an empty list gives false.
		/// </summary>
		public bool ValidateLandUse(Project Project, WaterQuality wq)
		{
			bool validateLandUse = false;

			foreach (var item in wq.WaterQualityLandUse)
			{
				if (!Project.WaterQualitys[0].WaterQualityLandUse.Any(x => x.Name.ToLower() == item.Name.ToLower()))
				{
					return validateLandUse = false;
				}

				validateLandUse = true;
			}

			return validateLandUse;
		}

		public IEnumerable<WaterQualityLandUse> GetLandUseData()
		{

			List<WaterQualityLandUse> landUses = new List<WaterQualityLandUse>();

			try
			{
				SQLiteTransaction transaction = Project.ActiveProject.DBContext.GetStartTransaction() as SQLiteTransaction;
				using (SQLiteCommand command = transaction.Connection.CreateCommand())
				{

					command.Transaction = transaction;
					// Sorted by name, so the collection's order follows the names, not insertion.
					command.CommandText = "Select Name, TSS, TP from WaterQualityLandUse where WaterQualityId = ? Order by Name asc";
					command.Parameters.AddWithValue("WaterQualityId", Id);
					using (SQLiteDataReader dataReader = command.ExecuteReader())
					{
						while (dataReader.Read())
						{
							landUses.Add(
								new WaterQualityLandUse()
								{
									Name = Convert.ToString(dataReader["Name"]),
									TSS = Convert.ToDouble(dataReader["TSS"]),
									TP = Convert.ToDouble(dataReader["TP"])
								});
						}
						
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
			}
			return landUses;
		}

		public override VALRENO.VALRENOObject Clone()
		{
			WaterQuality clone = (base.Clone() as WaterQuality);
			// Load the land uses under the source Id before the copy gets its own Id.
			var landUses = clone.WaterQualityLandUse;
			clone.Id = Guid.NewGuid();
			// Each copied land use is pointed at the clone both by Id and by reference.
			foreach(var landUse in clone.WaterQualityLandUse)
			{
				landUse.WaterQualityId = clone.Id;
				landUse.WaterQuality = clone;
			}
			return clone;
		}
	
	}
}
