/*
 * A water quality library item: a named set of land uses, each with TSS and TP values, that
 * belongs to a Group. The constructor takes a unique Id from the DB context's current water
 * quality items and, when copying, clones the source's land uses and links each clone to the new
 * item. Add2WaterQuality fills a VO3 water quality with land-use data objects. Those objects come
 * first from the SQLite WaterQualityLandUse rows for this Id and otherwise from the in-memory
 * collection, and an empty result raises an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VO3.BusinessObjects;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.ComponentModel.DataAnnotations.Schema;
using VO3.BusinessObjects.Data;
using System.Data.Entity.Core.Objects;
using System.Collections.ObjectModel;
using ThirdParty.Logger;

namespace StormLibrary.BusinessObjects
{
    public class WaterQuality : StormLibraryItem
    {
        public WaterQuality() : this(null)
        {
        }

        public WaterQuality(WaterQuality ExistingWaterQuality) : base(ExistingWaterQuality)
        {
            // The Id is set before the land uses are copied, so each copy gets the new item's Id
            // as its WaterQualityId instead of the source's.
            Id = StormLibraryContext.GetUniqueID(StormLibrary.Singleton.DBContext.CurrentWaterQualitys);
            WaterQualityLandUse = new ObservableCollection<WaterQualityLandUse>();
            if (ExistingWaterQuality != null)
            {
                // Copies carry only Name, TSS and TP and the link to this item; their own Id is
                // left at its default.
                foreach (WaterQualityLandUse item in ExistingWaterQuality.WaterQualityLandUse)
                {
                    WaterQualityLandUse.Add(new WaterQualityLandUse()
                    {
                        Name = item.Name,
                        TSS = item.TSS,
                        TP = item.TP,
                        WaterQuality = this,
                        WaterQualityId = this.Id
                    });
                }
            }
            
        }

        #region Table Definition Constants
        [Browsable(false)]
        [Column("LandUse")]
        public virtual ObservableCollection<WaterQualityLandUse> WaterQualityLandUse { get; set; }

        /// <summary>
        /// The table and key names below are spliced into the SQL built in GetLandUse.
        /// </summary>
        [NotMapped]
        protected string WaterQualityTableName
        {
            get
            {
                return "WaterQuality";
            }
        }

        [NotMapped]
        protected string WaterQualityName { get; }

        [NotMapped]
        protected string WaterQualityDescription { get; }

        [NotMapped]
        protected string WaterQualityPrimaryKey { get; }

        [NotMapped]
        protected string WaterQualityLandUseTableName
        {
            get
            {
                return "WaterQualityLandUse";
            }
        }

        [NotMapped]
        protected string WaterQualityForeignKey
        {
            get
            {
                return "WaterQualityId";
            }
        }
        #endregion

        #region channel differnt with rain
        [Browsable(false)]
        public long? GroupId { get; set; }

        private Group _group;
        [Browsable(false)]
        public virtual Group Group
        {
            get
            {
                return _group;
            }

            set
            {
                // The same reference returns early, so no change notification is raised.
                if (_group == value)
                {
                    return;
                }

                _group = value;
                OnPropertyChanged("Group");
            }
        }


        /// <summary>
        /// Fixed rank 15, the highest among the gauges and items shown.
        /// </summary>
        public override int Order
        {
            get
            {
                return 15;
            }
        }

        public override Group getParentGroup()
        {
            return Group;
        }

        /// <summary>
        /// Removal is delegated to the parent group; with no group, nothing happens.
        /// </summary>
        public override void Remove()
        {
            if (this.Group != null)
            {
                this.Group.RemoveWaterQuality(this, true);
            }
        }
        #endregion

        #region method

        /// <summary>
        /// Add 2 WaterQuality Database
        /// </summary>
        /// <param name="projectType"></param>
        /// <param name="wq"></param>
        public void Add2WaterQuality(ProjectType projectType, VO3.BusinessObjects.Data.WaterQuality wq)
        {
            ObservableCollection<VO3.BusinessObjects.Data.WaterQualityLandUse> landusedata = new ObservableCollection<VO3.BusinessObjects.Data.WaterQualityLandUse>();
            landusedata = toWaterQualityLandUse(wq);
            // When neither the database nor memory yields any land use, this throws and wq is left
            // unchanged; otherwise wq's land-use collection is replaced wholesale.
            if(landusedata.Count()==0)
            {
                throw new Exception("The LandUse is empty. Please check the data.");
            }
            wq.WaterQualityLandUse = landusedata;
        }

        public ObservableCollection<VO3.BusinessObjects.Data.WaterQualityLandUse> toWaterQualityLandUse(VO3.BusinessObjects.Data.WaterQuality wq)
        {
            VO3.BusinessObjects.Data.WaterQualityLandUse landdata = new VO3.BusinessObjects.Data.WaterQualityLandUse();
            ObservableCollection<VO3.BusinessObjects.Data.WaterQualityLandUse> landdatas = new ObservableCollection<VO3.BusinessObjects.Data.WaterQualityLandUse>();
            // Database rows come first, and each converted row points at wq and carries wq.Id.
            foreach (WaterQualityLandUse item in GetLandUse())
            {
                landdatas.Add(new VO3.BusinessObjects.Data.WaterQualityLandUse
                {
                    Name = item.Name,
                    TSS = item.TSS,
                    TP = item.TP,
                    WaterQualityId = wq.Id,
                    WaterQuality = wq
                });
            }
            // The in-memory land uses are used only when the database returned none, so the two
            // sources are never mixed: with 2 rows in the database and 3 in memory, the result has
            // 2 entries.
            if (landdatas.Count == 0 && WaterQualityLandUse.Count > 0)
            {
                foreach (var item in WaterQualityLandUse)
                {
                    landdatas.Add(new VO3.BusinessObjects.Data.WaterQualityLandUse
                    {
                        Name = item.Name,
                        TSS = item.TSS,
                        TP = item.TP,
                        WaterQualityId = wq.Id,
                        WaterQuality = wq
                    });
                }
            }

            return landdatas;
        }

        public IEnumerable<WaterQualityLandUse> GetLandUse()
        {
            StormLibraryContext dBContext = StormLibrary.Singleton.DBContext;
            if (string.IsNullOrEmpty(WaterQualityLandUseTableName) ||
               string.IsNullOrEmpty(WaterQualityForeignKey))
            {
                return new ObservableCollection<WaterQualityLandUse>();
            }

            ObservableCollection<WaterQualityLandUse> landuses = new ObservableCollection<WaterQualityLandUse>();
            try
            {
                using (SQLiteCommand command = dBContext.GetSQLiteConnection().CreateCommand())
                {
                    // Table and column names are concatenated because SQL parameters cannot name
                    // tables. Only the key value is bound, to the positional "?" parameter, and it
                    // comes from this item's Id.
                    command.CommandText = string.Format(@"Select Name, TSS, TP " +
                         "from {0} where {1} = ?", WaterQualityLandUseTableName, WaterQualityForeignKey);

                    command.Parameters.AddWithValue(WaterQualityForeignKey, Id);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            landuses.Add(CreateLandUseData(reader));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged at debug level, and the rows read so far are returned,
                // possibly none. An empty result makes toWaterQualityLandUse fall back to memory.
                Logger.Log.Debug(ex);
            }

            return landuses;
        }

        protected WaterQualityLandUse CreateLandUseData(SQLiteDataReader reader)
        {
            return new WaterQualityLandUse()
            {
                Name = reader["Name"].ToString(),
                TSS = Convert.ToDouble(reader["TSS"]),
                TP = Convert.ToDouble(reader["TP"])
            };
        }
        #endregion
    }
}
