using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Data.Common;
using System.Data.Entity;
using VALRENO;
using ThirdParty.Logger;
using System.Linq;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Reflection;

namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// Owns one library file path and the entity context opened on it; Dispose releases only that
    /// context.
    /// </summary>
    public class StormLibrary : IDisposable
    {
        /// <summary>
        /// Created on first DBContext access and bound to _libraryPath, so it must not be read
        /// before the path is set.
        /// </summary>
        private StormLibraryContext _EFContext;

        /// <summary>
        /// Backing field for Singleton; ClearSingleton resets it so the next access builds a fresh
        /// instance.
        /// </summary>
        private static StormLibrary _singleton;

        /// <summary>
        /// Cache of the context's top groups, cleared by refreshTopGroups and refilled on the next
        /// TopGroups read.
        /// </summary>
        private ObservableCollection<Group> _topGroup;

        /// <summary>
        /// The first read runs the private parameterless constructor, so all file setup and
        /// upgrading happens on that first access.
        /// </summary>
        public static StormLibrary Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new StormLibrary();
                }
                return _singleton;
            }
        }

        /// <summary>
        /// Disposes the shared instance's context before dropping it; a later Singleton read
        /// rebuilds everything from the file.
        /// </summary>
        public static void ClearSingleton()
        {
            if (_singleton != null)
            {
                _singleton.Dispose();
                _singleton = null;
            }
        }

        /// <summary>
        /// Empty until the constructor has finished preparing the file, so IsValid and DBContext
        /// depend on the constructor setting it.
        /// </summary>
        string _libraryPath = string.Empty;

        /// <summary>
        /// Prepares the shared library file in a fixed order: migrate from an old install, create
        /// if missing, upgrade, then check.
        /// </summary>
        private StormLibrary()
        {
            // Runs first so a file brought over from an older install folder stops
            // CreateDefault_DB from writing the default over it.
            CheckforExistingDBFile();
            // Does nothing when the file now exists, whether from the step above or from an
            // earlier run.
            CreateDefault_DB(ApplicationStormLibraryLocation);
            UpgradeDB(ApplicationStormLibraryLocation);
            this._libraryPath = ApplicationStormLibraryLocation;

            // IsValid reads _libraryPath, which is why the path is assigned just above; a missing
            // file or a user_version below 9 leads to a full rebuild.
            if (!IsValid)
            {
                FileInfo fileInfo = new FileInfo(this._libraryPath);

                // The pattern catches the main file and any side files sharing its name, such as
                // WAL or shared-memory files next to stormlibary.sqlite.
                string[] filesToDelete = Directory.GetFiles(fileInfo.Directory.FullName, "stormlibary.*");

                foreach (var fileToDelete in filesToDelete)
                {
                    try
                    {
                        // A file that cannot be deleted is skipped so the remaining files are
                        // still removed and the rebuild below still runs.
                        File.Delete(fileToDelete);
                    }
                    catch
                    {
                    }
                }

                CreateDefault_DB(this._libraryPath);
                UpgradeDB(this._libraryPath);
            }
        }
        /// <summary>
        /// Used for side files in Export, Import and SaveAs; unlike the shared instance it runs no
        /// validity check and no rebuild.
        /// </summary>
        private StormLibrary(string libraryPath, bool overwrite)
        {
            // With overwrite true the schema script is run on the file even when it already
            // exists; with false an existing file is left as it is.
            CreateDB(libraryPath, overwrite);
            UpgradeDB(libraryPath);
            this._libraryPath = libraryPath;
        }

        public static string LibraryName
        {
            get
            {
                return "Resource Library";
            }
        }

        /// <summary>
        /// Resolves to the common application data folder, then Ixlevan, then the
        /// Functions.CurrentApplication folder, then stormlibary.sqlite.
        /// </summary>
        static string ApplicationStormLibraryLocation
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                          + Path.DirectorySeparatorChar
                          + "Ixlevan"
                          + Path.DirectorySeparatorChar
                          + Functions.CurrentApplication
                          + Path.DirectorySeparatorChar, "stormlibary.sqlite");
            }
        }
        /// <summary>
        /// Brings over a library file from an older install only when the current file is missing.
        /// </summary>
        void CheckforExistingDBFile()
        {
            if (File.Exists(ApplicationStormLibraryLocation))
            {
                return;
            }
            // Major version of the running program, compared below against the number in the old
            // folder's name.
            var version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.Major;
            var dir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + "Ixlevan");
            if (dir.Exists)
            {
                // Only a folder named exactly VH4 is looked for; other folders under Ixlevan are
                // ignored.
                var VH = dir.GetDirectories().Where(x => x.Name == "VH4").FirstOrDefault();
                if (VH == null)
                {
                    return;
                }

                var VH_Files = VH.GetFiles();

                if (VH_Files.Count()<1)
                {
                    return;
                }

                var libraryFile = VH_Files.Where(x => x.Name == "stormlibary.sqlite").FirstOrDefault();
                // Splitting "VH4" on "VH" yields "" and "4", so the last part gives 4; with a
                // program major version of 5, 4 < 5 and the file is copied, while with 4 nothing
                // is copied.
                if (libraryFile != null && Convert.ToInt32(Regex.Split(VH.Name, "VH").LastOrDefault()) < version)
                {
                    libraryFile.CopyTo(ApplicationStormLibraryLocation);
                }
                
            }
        }

        /// <summary>
        /// Creates the file only when it is missing, preferring the database bytes embedded in the
        /// resources and falling back to the SQL script.
        /// </summary>
        static private void CreateDefault_DB(string libraryPath)
        {
            if (File.Exists(libraryPath))
            {
                return;
            }

            FileInfo fileInfo = new FileInfo(libraryPath);
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            try
            {
                // Writes the embedded database as the file's full content; any failure here, such
                // as an I/O error, leads to the script-based path.
                File.WriteAllBytes(libraryPath, Properties.Resources.stormlibary);
                Logger.Log.Debug("The default library is created by copying the default database.");
            }
            catch
            {
                CreateDB(libraryPath);
                Logger.Log.Debug("The default library is created by executing SQL.");
            }
        }

        /// <summary>
        /// Builds the schema with the embedded SQL script; errors are logged and not rethrown, so
        /// callers go on with whatever file exists.
        /// </summary>
        static private void CreateDB(string libraryPath, bool overwrite = false)
        {
            // Without overwrite an existing file is left untouched; with overwrite the script runs
            // on the existing file.
            if ((!overwrite) && File.Exists(libraryPath))
            {
                return;
            }

            FileInfo fileInfo = new FileInfo(libraryPath);
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            try
            {

                SQLiteConnectionStringBuilder connectionStringBuilder = new SQLiteConnectionStringBuilder();

                connectionStringBuilder.DataSource = libraryPath;
                // Every connection in this class uses the same settings: WAL journaling and
                // enforced foreign keys.
                connectionStringBuilder.JournalMode = SQLiteJournalModeEnum.Wal;
                connectionStringBuilder.ForeignKeys = true;

                using (var conn = new SQLiteConnection(connectionStringBuilder.ToString()))
                {
                    // Opening a connection on a missing path makes SQLite create an empty database
                    // there, which the version check below then fills.
                    conn.Open();

                    using (var cmd = conn.CreateCommand())
                    {

                        cmd.CommandText = "PRAGMA user_version";

                        // A new empty database reports user_version 0, so 0 < 1 runs the script;
                        // the non-short-circuit | still runs the query when overwrite is set.
                        if ((long)cmd.ExecuteScalar() < 1 | overwrite)
                        {
                            cmd.CommandText = Properties.Resources.STORM_LIBRARY_DB_V4;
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
        /// Steps the schema up one version at a time; each block sets dbVersion to the next value,
        /// so the following block also runs.
        /// </summary>
        public static void UpgradeDB(string sqlitePath)
        {
            try
            {
                if (!new FileInfo(sqlitePath).Exists)
                {
                    return;
                }

                SQLiteConnectionStringBuilder connectionStringBuilder = new SQLiteConnectionStringBuilder();

                connectionStringBuilder.DataSource = sqlitePath;
                connectionStringBuilder.JournalMode = SQLiteJournalModeEnum.Wal;
                connectionStringBuilder.ForeignKeys = true;

                using (var conn = new SQLiteConnection(connectionStringBuilder.ToString()))
                {
                    conn.Open();

                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "PRAGMA user_version";

                        long dbVersion = (long)cmd.ExecuteScalar();
                        long oldDBVersion = dbVersion;
                        // A file at version 1 runs all nine scripts in order; one at 0 or at 10
                        // and above runs none of them.
                        if (dbVersion == 1)
                        {

                            cmd.CommandText = Properties.Resources.STORM_LIBRARY_DB_V1_TO_V2;
                            cmd.ExecuteNonQuery();

                            dbVersion = 2;
                        }

                        if (dbVersion == 2)
                        {

                            cmd.CommandText = Properties.Resources.STORM_LIBRARY_DB_V2_TO_V3;
                            cmd.ExecuteNonQuery();

                            dbVersion = 3;
                        }

                        if (dbVersion == 3)
                        {

                            cmd.CommandText = Properties.Resources.STORM_LIBRARY_DB_V3_TO_V4;
                            cmd.ExecuteNonQuery();

                            dbVersion = 4;
                        }

                        if (dbVersion == 4)
                        {

                            cmd.CommandText = Properties.Resources.STORM_LIBRARY_DB_V4_TO_V5;
                            cmd.ExecuteNonQuery();

                            dbVersion = 5;
                        }

                        if (dbVersion == 5)
                        {

                            cmd.CommandText = Properties.Resources.STORM_LIBRARY_DB_V5_TO_V6;
                            cmd.ExecuteNonQuery();

                            dbVersion = 6;
                        }
                        if (dbVersion == 6)
                        {

                            cmd.CommandText = Properties.Resources.STORM_LIBRARY_DB_V6_TO_V7;
                            cmd.ExecuteNonQuery();

                            dbVersion = 7;
                        }
                        if (dbVersion == 7)
                        {
                            // The 7 to 8 script is skipped when DesignStormMass already has
                            // UserTimeStepMinute, but the local version still moves to 8 so the
                            // later steps run.
                            if (!CheckIfColumnExists(sqlitePath))
                            {
                                cmd.CommandText = Properties.Resources.STORM_LIBRARY_DB_V7_TO_V8;
                                cmd.ExecuteNonQuery();
                            }

                            dbVersion = 8;
                        }
                        if (dbVersion == 8)
                        {
                            cmd.CommandText = Properties.Resources.STORM_LIBRARY_DB_V8_TO_V9;
                            cmd.ExecuteNonQuery();

                            dbVersion = 9;
                        }
                        if (dbVersion == 9)
                        {
                            cmd.CommandText = Properties.Resources.STORM_LIBRARY_DB_V9_TO_V10;
                            cmd.ExecuteNonQuery();

                            dbVersion = 10;
                        }

                        // oldDBVersion keeps the version read at the start, so the message is
                        // logged whenever that value was below 10.
                        if (oldDBVersion < 10)
                        {
                            Logger.Log.Debug("The database is upgrade to version 10.");
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public static bool CheckIfColumnExists(string sqlitePath)
        {
            SQLiteConnectionStringBuilder connectionStringBuilder = new SQLiteConnectionStringBuilder();

            connectionStringBuilder.DataSource = sqlitePath;
            connectionStringBuilder.JournalMode = SQLiteJournalModeEnum.Wal;
            connectionStringBuilder.ForeignKeys = true;
            using (var conn = new SQLiteConnection(connectionStringBuilder.ToString()))
            {
                conn.Open();
                SQLiteCommand command = conn.CreateCommand();
                command.CommandText = string.Format("PRAGMA table_info({0})", "DesignStormMass");
                SQLiteDataReader reader = command.ExecuteReader();
                // table_info returns one row per column; the ordinal of its name field is looked
                // up once before scanning the rows.
                int fieldIndex = reader.GetOrdinal("Name");
                while (reader.Read())
                {
                    if (reader.GetString(fieldIndex).Equals("UserTimeStepMinute"))
                    {
                        // Returning here leaves the using block, which still disposes the
                        // connection.
                        return true;
                    }
                }

                conn.Close();
            }

            return false;
        }
        /// <summary>
        /// True only when the file exists, can be opened and reports user_version 9 or higher; any
        /// exception is logged and counts as invalid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (!new FileInfo(_libraryPath).Exists)
                {
                    return false;
                }
                try
                {
                    SQLiteConnectionStringBuilder connectionStringBuilder = new SQLiteConnectionStringBuilder();

                    connectionStringBuilder.DataSource = _libraryPath;
                    connectionStringBuilder.JournalMode = SQLiteJournalModeEnum.Wal;
                    connectionStringBuilder.ForeignKeys = true;

                    using (var conn = new SQLiteConnection(connectionStringBuilder.ToString()))
                    {
                        conn.Open();

                        using (var cmd = conn.CreateCommand())
                        {

                            cmd.CommandText = "PRAGMA user_version";

                            long dbVersion = (long)cmd.ExecuteScalar();
                            if (dbVersion >= 9)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Fetched from the context once and then served from the cache until refreshTopGroups
        /// clears it.
        /// </summary>
        public ObservableCollection<Group> TopGroups
        {
            get
            {
                if (_topGroup == null)
                {
                    _topGroup = DBContext.TopGroups;
                }
                return _topGroup;
            }
        }

        /// <summary>
        /// Clears the cached collection before asking the context to refresh, so the next TopGroups
        /// read picks up the context's new collection.
        /// </summary>
        public void refreshTopGroups()
        {
            _topGroup = null;
            DBContext.refreshTopGroups();
        }

        /// <summary>
        /// Context on this instance's file; after Dispose the field is null, so the next read opens
        /// a new context.
        /// </summary>
        public StormLibraryContext DBContext
        {
            get
            {
                if (_EFContext == null)
                {
                    _EFContext = new StormLibraryContext(this._libraryPath);
                }
                return _EFContext;
            }
        }

        /// <summary>
        /// Rebuilds the chain of parents above an item in the target library: each existing parent
        /// gets a copy made with false, the new child is added under that copy, and the walk
        /// continues upward. The recursion ends at a Group with no parent, whose copy is added to
        /// the target's Groups, bringing the whole chain into the context. Example: a storm in
        /// group B under top group A becomes copy A holding copy B holding the storm copy.
        /// </summary>
        private static void addParents(StormLibrary library, StormLibraryBase existingItem, StormLibraryBase newItem)
        {

            if (existingItem is Group && newItem is Group)
            {
                Group existingGroup = existingItem as Group;
                Group newGroup = newItem as Group;
                if (existingGroup.ParentGroup == null)
                {
                    library.DBContext.Groups.Add(newGroup);
                }
                else
                {
                    Group newParentGroup = new Group(existingGroup.ParentGroup, false);
                    newParentGroup.Groups.Add(newGroup);
                    addParents(library, existingGroup.ParentGroup, newParentGroup);
                }
            }
            // An IDF group's parent is its rain gauge when one is set, otherwise its group.
            if (existingItem is IDFGroup && newItem is IDFGroup)
            {
                IDFGroup existingIDFGroup = existingItem as IDFGroup;
                IDFGroup newIDFGroup = newItem as IDFGroup;
                if (existingIDFGroup.RainGauge != null)
                {
                    RainGauge newRainGauge = new RainGauge(existingIDFGroup.RainGauge, false);
                    newRainGauge.IDFGroups.Add(newIDFGroup);
                    addParents(library, existingIDFGroup.RainGauge, newRainGauge);
                }
                else if (existingIDFGroup.Group != null)
                {
                    Group newGroup = new Group(existingIDFGroup.Group, false);
                    newGroup.IDFGroups.Add(newIDFGroup);
                    addParents(library, existingIDFGroup.Group, newGroup);
                }
            }
            if (existingItem is DesignStorm && newItem is DesignStorm)
            {
                DesignStorm existingDesignStorm = existingItem as DesignStorm;
                DesignStorm newDesignStorm = newItem as DesignStorm;
                // The copied group gets the storm in the list matching its concrete storm type
                // before the walk goes on up the tree.
                if (existingDesignStorm.Group != null)
                {
                    Group newGroup = new Group(existingDesignStorm.Group, false);
                    if (newDesignStorm is DesignStormChicago)
                    {
                        newGroup.DesignStormChicagoes.Add(newDesignStorm as DesignStormChicago);
                    }
                    else if (newDesignStorm is DesignStormMass)
                    {
                        newGroup.DesignStormMasses.Add(newDesignStorm as DesignStormMass);
                    }
                    else if (newDesignStorm is DesignStormAES)
                    {
                        newGroup.DesignStormAES.Add(newDesignStorm as DesignStormAES);
                    }
                    else if (newDesignStorm is DesignStormSCS)
                    {
                        newGroup.DesignStormSCS.Add(newDesignStorm as DesignStormSCS);
                    }
                    else if (newDesignStorm is DesignStormRead)
                    {
                        newGroup.DesignStormReads.Add(newDesignStorm as DesignStormRead);
                    }
                    else if (newDesignStorm is DesignStormManualInput)
                    {
                        newGroup.DesignStormManualInputs.Add(newDesignStorm as DesignStormManualInput);
                    }

                    addParents(library, existingDesignStorm.Group, newGroup);
                }
                // Design storms end here, so none of the later type checks run for them.
                return;
            }

            if (existingItem is RainGauge && newItem is RainGauge)
            {
                RainGauge existingRainGauge = existingItem as RainGauge;
                RainGauge newRainGauge = newItem as RainGauge;
                if (existingRainGauge.Group != null)
                {
                    Group newGroup = new Group(existingRainGauge.Group, false);
                    newGroup.RainGauges.Add(newRainGauge);
                    addParents(library, existingRainGauge.Group, newGroup);
                }
            }

            if (existingItem is Gauge && newItem is Gauge)
            {
                Gauge existingGauge = existingItem as Gauge;
                Gauge newGauge = newItem as Gauge;
                if (existingGauge.Group != null)
                {
                    Group newGroup = new Group(existingGauge.Group, false);

                    if (newGauge is TemperatureGauge)
                    {
                        newGroup.TemperatureGauges.Add(newGauge as TemperatureGauge);
                    }
                    else if (newGauge is EvaporationGauge)
                    {
                        newGroup.EvaporationGauges.Add(newGauge as EvaporationGauge);
                    }
                    else if (newGauge is FlowGauge)
                    {
                        newGroup.FlowGauges.Add(newGauge as FlowGauge);
                    }
                    else if (newGauge is GroundwaterGauge)
                    {
                        newGroup.GroundwaterGauges.Add(newGauge as GroundwaterGauge);
                    }

                    addParents(library, existingGauge.Group, newGroup);
                }
            }

            if (existingItem is MonitoredStorm && newItem is MonitoredStorm)
            {
                MonitoredStorm existingMonitoredStorm = existingItem as MonitoredStorm;
                MonitoredStorm newMonitoredStorm = newItem as MonitoredStorm;
                if (existingMonitoredStorm.RainGauge != null)
                {
                    RainGauge newRainGauge = new RainGauge(existingMonitoredStorm.RainGauge, false);
                    newRainGauge.MonitoredStorms.Add(newMonitoredStorm);
                    addParents(library, existingMonitoredStorm.RainGauge, newRainGauge);
                }
                // Monitored storms climb through their rain gauge and then stop any further type
                // checks.
                return;
            }

            // Time-stamped data is attached to a copy of its gauge of the matching type, and the
            // walk continues from the typed gauge property of the existing data.
            if (existingItem is DataWithTimeStampCollection && newItem is DataWithTimeStampCollection)
            {
                DataWithTimeStampCollection existingGaugeData = existingItem as DataWithTimeStampCollection;
                DataWithTimeStampCollection newGaugeData = newItem as DataWithTimeStampCollection;
                if (existingGaugeData.Gauge != null)
                {
                    if (existingGaugeData.Gauge is TemperatureGauge)
                    {
                        TemperatureGauge newGauge = new TemperatureGauge(existingGaugeData.Gauge as TemperatureGauge, false);
                        newGauge.MonitoredTemperatures.Add(newGaugeData as MonitoredTemperature);
                        addParents(library, (existingGaugeData as MonitoredTemperature).TemperatureGauge, newGauge);
                        return;
                    }

                    if (existingGaugeData.Gauge is EvaporationGauge)
                    {
                        EvaporationGauge newGauge = new EvaporationGauge(existingGaugeData.Gauge as EvaporationGauge, false);
                        newGauge.MonitoredEvaporations.Add(newGaugeData as MonitoredEvaporation);
                        addParents(library, (existingGaugeData as MonitoredEvaporation).EvaporationGauge, newGauge);
                        return;
                    }

                    if (existingGaugeData.Gauge is FlowGauge)
                    {
                        FlowGauge newGauge = new FlowGauge(existingGaugeData.Gauge as FlowGauge, false);
                        newGauge.MonitoredFlows.Add(newGaugeData as MonitoredFlow);
                        addParents(library, (existingGaugeData as MonitoredFlow).FlowGauge, newGauge);
                        return;
                    }

                    if (existingGaugeData.Gauge is GroundwaterGauge)
                    {
                        GroundwaterGauge newGauge = new GroundwaterGauge(existingGaugeData.Gauge as GroundwaterGauge, false);
                        newGauge.MonitoredGroundwaters.Add(newGaugeData as MonitoredGroundwater);
                        addParents(library, (existingGaugeData as MonitoredGroundwater).GroundwaterGauge, newGauge);
                    }
                }
            }
        }
        /// <summary>
        /// Writes one item, with a copy of its ancestor chain, into the file at databasePath after
        /// running the schema script on it.
        /// </summary>
        public static void Export(string databasePath, StormLibraryBase item)
        {
            using (StormLibrary library = new StormLibrary(databasePath, true))
            {
                // Turning off automatic change detection lets the many adds below skip the
                // context's change scan on each call.
                library.DBContext.Configuration.AutoDetectChangesEnabled = false;

                // Each check runs on its own, and every copy is passed to addParents together with
                // the original so its parents can be rebuilt.
                if (item is Group)
                {
                    addParents(library, item, new Group(item as Group, true));
                }

                if (item is IDFGroup)
                {
                    addParents(library, item, new IDFGroup(item as IDFGroup));
                }

                if (item is DesignStormChicago)
                {
                    addParents(library, item, new DesignStormChicago(item as DesignStormChicago));
                }

                if (item is DesignStormMass)
                {
                    addParents(library, item, new DesignStormMass(item as DesignStormMass));
                }

                if (item is DesignStormRead)
                {
                    addParents(library, item, new DesignStormRead(item as DesignStormRead));
                }

                if (item is DesignStormManualInput)
                {
                    addParents(library, item, new DesignStormManualInput(item as DesignStormManualInput));
                }

                if (item is DesignStormAES)
                {
                    addParents(library, item, new DesignStormAES(item as DesignStormAES));
                }

                if (item is DesignStormSCS)
                {
                    addParents(library, item, new DesignStormSCS(item as DesignStormSCS));
                }

                if (item is RainGauge)
                {
                    addParents(library, item, new RainGauge(item as RainGauge, true));
                }

                if (item is TemperatureGauge)
                {
                    addParents(library, item, new TemperatureGauge(item as TemperatureGauge, true));
                }

                if (item is EvaporationGauge)
                {
                    addParents(library, item, new EvaporationGauge(item as EvaporationGauge, true));
                }

                if (item is FlowGauge)
                {
                    addParents(library, item, new FlowGauge(item as FlowGauge, true));
                }

                if (item is GroundwaterGauge)
                {
                    addParents(library, item, new GroundwaterGauge(item as GroundwaterGauge, true));
                }

                if (item is MonitoredStorm)
                {
                    addParents(library, item, new MonitoredStorm(item as MonitoredStorm));
                }
                if (item is MonitoredTemperature)
                {
                    addParents(library, item, new MonitoredTemperature(item as MonitoredTemperature));
                }

                if (item is MonitoredEvaporation)
                {
                    addParents(library, item, new MonitoredEvaporation(item as MonitoredEvaporation));
                }

                if (item is MonitoredFlow)
                {
                    addParents(library, item, new MonitoredFlow(item as MonitoredFlow));
                }

                if (item is MonitoredGroundwater)
                {
                    addParents(library, item, new MonitoredGroundwater(item as MonitoredGroundwater));
                }

                // Entity rows are saved first, then the context's own time-series save; disposing
                // the library at the end closes the context.
                library.DBContext.SaveChanges();
                library.DBContext.SaveAllTimeSeries();
            }
        }

        /// <summary>
        /// Reads every top group from another library file into this instance's context and returns
        /// the items the context recorded as imported.
        /// </summary>
        public ObservableCollection<StormLibraryItem> Import(string databasePath)
        {
            // With overwrite false an existing source file is not changed; the source context is
            // disposed when the using block ends.
            using (StormLibrary source = new StormLibrary(databasePath, false))
            {
                DBContext.Configuration.AutoDetectChangesEnabled = false;
                try
                {
                    // Clearing first leaves only this call's items in the returned collection.
                    DBContext.ImportedItems.Clear();
                    source.DBContext.ReadTimeSeries();
                    // Loads the source groups before TopGroups is read, so that collection is
                    // built from groups already in the source context.
                    source.DBContext.Groups.Load();
                    foreach (var item in source.TopGroups)
                    {
                        DBContext.AddGroup(item);
                    }

                    // Nothing is saved here; the imported items stay in this instance's context.
                    return DBContext.ImportedItems;
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                    // On any failure the error is logged and an empty collection comes back
                    // instead of an exception.
                    return new ObservableCollection<StormLibraryItem>();
                }
                finally
                {
                    // Runs on both the success and the failure path, putting change detection back
                    // on for normal editing.
                    DBContext.Configuration.AutoDetectChangesEnabled = true;
                }
            }
        }

        /// <summary>
        /// Copies every top group into a fresh schema at databasePath, using copies made with true,
        /// and saves both the entity rows and the time series there.
        /// </summary>
        public void SaveAs(string databasePath)
        {
            StormLibrary newLibrary = new StormLibrary(databasePath, true);

            foreach (var group in this.TopGroups)
            {
                newLibrary.DBContext.Groups.Add(new Group(group, true));
            }

            newLibrary.DBContext.SaveChanges();
            newLibrary.DBContext.SaveAllTimeSeries();
        }

        /// <summary>
        /// Releases only the entity context; the library file and cached top groups are left alone.
        /// </summary>
        public void Dispose()
        {
            if (_EFContext != null)
            {
                _EFContext.Dispose();
                _EFContext = null;
            }
        }

    }

    /// <summary>
    /// Common base for library items, giving change notification and per-column validation
    /// messages.
    /// </summary>
    [Serializable]
    public abstract class StormLibraryBase : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Returns null here; subclasses may supply the group that contains them.
        /// </summary>
        public virtual Group getParentGroup()
        {
            return null;
        }

        /// <summary>
        /// Keeps subscribers out of serialized data, since delegates to handlers would otherwise be
        /// serialized with the item.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing happens when no one is subscribed, including the context notification; otherwise
        /// subscribers run first and the shared context is told of the change.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {

            var eh = PropertyChanged;
            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
                // Types whose name contains StormLibraryViewModel raise the event but do not mark
                // the shared context as changed.
                if (!GetType().Name.Contains("StormLibraryViewModel"))
                {
                    // Reading Singleton here builds the shared library on first use, with all its
                    // file setup.
                    StormLibrary.Singleton.DBContext.NotifyChange();
                }
            }
        }

        /// <summary>
        /// Drops every subscriber at once; afterwards property changes reach neither handlers nor
        /// the shared context.
        /// </summary>
        public void UnhookPropertyChangedEnventHandler()
        {
            PropertyChanged = null;
        }

        [Browsable(false)]
        public string Error
        {
            // Asking for a null column returns all messages joined, or an empty string when there
            // are none.
            get { return this[null]; }
        }

        /// <summary>
        /// A known column returns its own message; a null, empty or unknown column returns all
        /// messages, each followed by a line break. Example: with Name mapped to Required,
        /// this["Name"] gives Required, while this["Depth"] gives Required plus a line break.
        /// </summary>
        public virtual string this[string columnName]
        {
            get
            {
                if (_errors.Count == 0)
                {
                    return string.Empty;
                }

                if (string.IsNullOrEmpty(columnName) || (!_errors.ContainsKey(columnName)))
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();

                    foreach (object val in _errors.Values)
                    {
                        sb.AppendLine(val.ToString());
                    }
                    return sb.ToString();
                }

                // The cast gives null when the stored value is not a string.
                return _errors[columnName] as string;
            }
        }

        protected static bool IsProxy(object item)
        {
            // Entity Framework proxies are generated subclasses, so GetObjectType returns the
            // entity type behind the proxy and a difference from the runtime type marks a proxy;
            // null gives false.
            return item != null && System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(item.GetType()) != item.GetType();
        }
        /// <summary>
        /// Keyed by column name; values are joined through ToString when all messages are
        /// requested.
        /// </summary>
        protected System.Collections.Hashtable _errors = new System.Collections.Hashtable();
    }
}
