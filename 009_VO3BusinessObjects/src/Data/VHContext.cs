/*
 * An Entity Framework context over one SQLite file, opened with WAL journaling and foreign keys
 * on. Construction first runs the base schema script if user_version is below 1, then applies the
 * upgrade scripts up to version 4 as needed, each step on its own short-lived connection. The
 * model maps each entity to a table named after its class and leaves out ExtensionData and State.
 * GetStartTransaction opens a transaction that SaveChanges commits or RejectChanges rolls back,
 * and Dispose releases whatever is still open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.SQLite;
using System.IO;
using VO3.BusinessObjects.Data;
using ThirdParty.Logger;
using VALRENO;
using VO3.BusinessObjects.COtthymo;

namespace VO3.BusinessObjects.Data
{
    public class VHContext : DbContext
    {
        public DbSet<RainGroup> RainGroups { get; set; }
        public DbSet<RunGroup> RunGroups { get; set; }
        public DbSet<Storm> Storms { get; set; }
        public DbSet<FlowGroup> FlowGroups { get; set; }
        public DbSet<Flow> Flows { get; set; }
        public DbSet<TemperatureGroup> TemperatureGroups { get; set; }
        public DbSet<Temperature> Temperatures { get; set; }
        public DbSet<EvaporationGroup> EvaporationGroups { get; set; }
        public DbSet<Evaporation> Evaporations { get; set; }
        public DbSet<GroundwaterGroup> GroundwaterGroups { get; set; }
        public DbSet<Groundwater> Groundwaters { get; set; }

        /// <summary>
        /// The true argument gives the context ownership of the connection, so disposing the
        /// context disposes that connection.
        /// </summary>
        public VHContext(string filePath)
            : base(new SQLiteConnection(new SQLiteConnectionStringBuilder
            {
                DataSource = filePath,
                JournalMode = SQLiteJournalModeEnum.Wal,
                ForeignKeys = true
            }.ToString()), true)
        {
            // Must be set before the schema steps below, because they build their own connection
            // strings from it.
            _filePath = filePath;
            // Order matters: UpgradeToV2 returns at once for a missing file, so CreateUpradeDB
            // must create the file first.
            CreateUpradeDB();
            UpgradeToV2();
        }

        private string _filePath;

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this, EF would expect pluralized table names such as RainGroups instead of
            // RainGroup.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            // ExtensionData and State are excluded from each entity configured here, so they never
            // become columns.
            modelBuilder.Entity<RainGroup>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<RainGroup>().Ignore(item => item.State);

            modelBuilder.Entity<FlowGroup>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<FlowGroup>().Ignore(item => item.State);

            modelBuilder.Entity<Flow>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<Flow>().Ignore(item => item.State);

            modelBuilder.Entity<TemperatureGroup>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<TemperatureGroup>().Ignore(item => item.State);

            modelBuilder.Entity<Temperature>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<Temperature>().Ignore(item => item.State);

            modelBuilder.Entity<EvaporationGroup>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<EvaporationGroup>().Ignore(item => item.State);

            modelBuilder.Entity<Evaporation>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<Evaporation>().Ignore(item => item.State);

            modelBuilder.Entity<GroundwaterGroup>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<GroundwaterGroup>().Ignore(item => item.State);

            modelBuilder.Entity<Groundwater>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<Groundwater>().Ignore(item => item.State);

            modelBuilder.Entity<Storm>().ToTable("Storm");
            modelBuilder.Entity<Storm>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<Storm>().Ignore(item => item.State);

            // Each Storm and RunGroup variant gets an explicit table name of its own.
            modelBuilder.Entity<StormOtthymo>().ToTable("StormOtthymo");
            modelBuilder.Entity<StormSWMM>().ToTable("StormSWMM");
            modelBuilder.Entity<StormOtthymoIntensitySeries>().ToTable("StormOtthymoIntensitySeries");
            modelBuilder.Entity<StormOtthymoIntensitySeries>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<StormOtthymoIntensitySeries>().Ignore(item => item.State);
            modelBuilder.Entity<RunGroup>().ToTable("RunGroup");
            modelBuilder.Entity<RunGroup>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<RunGroup>().Ignore(item => item.State);
            modelBuilder.Entity<RunGroupSWMM>().ToTable("RunGroupSWMM");
            modelBuilder.Entity<RunGroupOtthymo>().ToTable("RunGroupOtthymo");
            modelBuilder.Entity<RunGroupContinuousOtthymo>().ToTable("RunGroupContinuousOtthymo");
            modelBuilder.Entity<StormContinuousOtthymo>().ToTable("StormContinuousOtthymo");
            modelBuilder.Entity<WaterQuality>().ToTable("WaterQuality");
            modelBuilder.Entity<WaterQuality>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<WaterQuality>().Ignore(item => item.State);
            modelBuilder.Entity<WaterQualityLandUse>().ToTable("WaterQualityLandUse");
            modelBuilder.Entity<WaterQualityLandUse>().Ignore(item => item.ExtensionData);
            modelBuilder.Entity<WaterQualityLandUse>().Ignore(item => item.State);
            base.OnModelCreating(modelBuilder);
        }

        public DbSet<WaterQuality> WaterQualitys{ get; set; }
        public DbSet<WaterQualityLandUse> WaterQualityLandUse { get; set; }

        /// <summary>
        /// Failures are only logged and not rethrown, unlike UpgradeToV2, so construction goes on.
        /// </summary>
        public void CreateUpradeDB()
        {
            try
            {
                FileInfo fi = new FileInfo(_filePath);
                // Opening a SQLite connection creates a missing database file but not its folder,
                // so the folder is created here.
                if (!fi.Directory.Exists)
                    fi.Directory.Create();

                var connStringBuilder = new SQLiteConnectionStringBuilder
                {
                    DataSource = _filePath,
                    JournalMode = SQLiteJournalModeEnum.Wal,
                    ForeignKeys = true
                };


                using (var connection = new SQLiteConnection(connStringBuilder.ToString()))
                {
                    connection.Open();
                    using (var cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = "PRAGMA user_version";
                        // user_version is 0 for a fresh file, so DB_V1 runs then. This code does
                        // not set user_version itself, so whether later steps see version 1
                        // depends on the script.
                        var userVersion = (Int64)cmd.ExecuteScalar();
                        if (userVersion < 1)
                        {
                            cmd.CommandText = VO3.BusinessObjects.Properties.Resources.DB_V1;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Brings a file up to version 4; each script runs only if the stored version is below that
        /// script's target.
        /// </summary>
        public void UpgradeToV2()
        {
            #region create and upgrade db
            try
            {
                // A missing file is left alone.
                if (!new FileInfo(_filePath).Exists)
                    return;

                var connStringBuilder = new SQLiteConnectionStringBuilder
                {
                    DataSource = _filePath,
                    JournalMode = SQLiteJournalModeEnum.Wal,
                    ForeignKeys = true
                };


                using (var connection = new SQLiteConnection(connStringBuilder.ToString()))
                {
                    connection.Open();
                    using (var cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = "PRAGMA user_version";
                        var userVersion = (Int64)cmd.ExecuteScalar();
                        if (userVersion < 2)
                        {
                            cmd.CommandText = VO3.BusinessObjects.Properties.Resources.DB_V1_TO_V2;
                            cmd.ExecuteNonQuery();
                            // The local is raised so that the later checks chain within this one
                            // call. A file at version 1 runs all three scripts in order, and one
                            // at 3 runs only DB_V3_TO_V4.
                            userVersion = 2;
                        }


                        if (userVersion < 3)
                        {
                            cmd.CommandText = VO3.BusinessObjects.Properties.Resources.DB_V2_TO_V3;
                            cmd.ExecuteNonQuery();
                            userVersion = 3;
                        }
                        if (userVersion < 4)
                        {
                            cmd.CommandText = VO3.BusinessObjects.Properties.Resources.DB_V3_TO_V4;
                            cmd.ExecuteNonQuery();

                            userVersion = 4;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                // Rethrown, so a failed upgrade makes the constructor throw.
                throw;
            }
            #endregion
        }

        /// <summary>
        /// Rolls back and closes any open transaction first, then returns each tracked entity to
        /// its state as loaded.
        /// </summary>
        public void RejectChanges()
        {
            if (_currentTransaction != null)
            {
                _currentTransaction.Rollback();
                _connection.Close();
                _currentTransaction = null;
            }
            foreach (var entry in this.ChangeTracker.Entries())
            {
                switch (entry.State)
                {
                    // Deleted returns to Unchanged, Added is dropped from tracking, and Modified
                    // gets its original values back before being marked Unchanged. Unchanged and
                    // Detached entries stay as they are.
                    case EntityState.Deleted:
                        entry.State = EntityState.Unchanged;
                        break;
                    case EntityState.Added:
                        entry.State = EntityState.Detached;
                        break;
                    case EntityState.Modified:
                        entry.CurrentValues.SetValues(entry.OriginalValues);
                        entry.State = EntityState.Unchanged;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the open transaction if there is one, so repeated calls share it. Otherwise it
        /// opens a separate SQLite connection with foreign keys off and begins the transaction
        /// there.
        /// </summary>
        public DbTransaction GetStartTransaction()
        {
            if (_currentTransaction != null)
                return _currentTransaction;
            var connStringBuilder = new SQLiteConnectionStringBuilder
            {
                DataSource = _filePath,
                JournalMode = SQLiteJournalModeEnum.Wal,
                ForeignKeys = false
            };
            var connectionString = connStringBuilder.ToString();
            _connection = new SQLiteConnection(connectionString);
            _connection.Open();
            _currentTransaction = _connection.BeginTransaction();
            return _currentTransaction;
        }
        private DbTransaction _currentTransaction = null;
        private SQLiteConnection _connection = null;

        /// <summary>
        /// Releases a transaction and connection that GetStartTransaction left open without a later
        /// SaveChanges or RejectChanges.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_currentTransaction != null)
                {
                    _currentTransaction.Dispose();
                    _currentTransaction = null;
                }
                if (_connection != null)
                {
                    _connection.Dispose();
                    _connection = null;
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Returns -1 when saving throws, since the exception is logged and not rethrown; callers
        /// have to check for it.
        /// </summary>
        public override int SaveChanges()
        {
            int returnValue = -1;

            try
            {
                // An open transaction is committed, disposed and its connection released before EF
                // saves.
                if (_currentTransaction != null)
                {
                    _currentTransaction.Commit();
                    _currentTransaction.Dispose();
                    _currentTransaction = null;
                    _connection.Close();
                    _connection.Dispose();
                    _connection = null;
                }

                // An intensity series that has no Storm and is marked Modified is switched to
                // Deleted, so its row is removed rather than updated.
                foreach (var v in ChangeTracker.Entries<StormOtthymoIntensitySeries>())
                {
                    if ((v.Entity as StormOtthymoIntensitySeries).Storm == null && v.State == EntityState.Modified)
                        v.State = EntityState.Deleted;
                }


                returnValue = base.SaveChanges();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return returnValue;
        }

    }
}
