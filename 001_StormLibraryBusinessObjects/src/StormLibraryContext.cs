/*
 * Keeps a SQLite-backed Entity Framework context for a library of groups that hold rain gauges and
 * other gauges, IDF curves, design storms, monitored series and water quality records. Groups with
 * no parent are read once into a cached TopGroups list. Every Current* property rebuilds a fresh
 * flat collection by walking that tree, and getLibraryItems maps an item kind to one of them for
 * name lookups, counts and new-name generation. RemoveItem deletes child entities first, then the
 * entity itself. A second connection with one shared transaction sits beside EF's own; SaveChanges
 * commits it before EF saves, and RejectChanges rolls it back and reverts tracked entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.SQLite;
using System.Linq;

using ThirdParty.Logger;
using VO3.BusinessObjects;

namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// Entity Framework context that also raises PropertyChanged, for "TopGroups" whenever the
    /// top-level list changes and for "HasChanges" when NotifyChange is called.
    /// </summary>
    public class StormLibraryContext : DbContext, INotifyPropertyChanged
    {
        #region Private varibles
        /// <summary>
        /// Created on first read of ImportedItems; AddGroup appends each top group it has to
        /// create, so the list holds only roots created by imports in this context's lifetime.
        /// </summary>
        private ObservableCollection<StormLibraryItem> _importedItems;
        /// <summary>
        /// Null means "not built yet" or "invalidated by refreshTopGroups"; the next read of
        /// TopGroups rebuilds it from the Groups table.
        /// </summary>
        private ObservableCollection<Group> _topGroups;
        /// <summary>
        /// Non-null from GetStartTransaction until SaveChanges commits it or RejectChanges or
        /// CloseDatabase rolls it back; while set, HasChanges reports true.
        /// </summary>
        private DbTransaction _currentTransaction;
        /// <summary>
        /// Second connection to the same file, separate from the one EF owns; opened lazily by
        /// GetSQLiteConnection and set back to null whenever the shared transaction ends.
        /// </summary>
        private SQLiteConnection _connection;
        /// <summary>
        /// Kept so GetSQLiteConnection can open a second connection to the same database file.
        /// </summary>
        private string _filePath = string.Empty;

        #endregion
        /// <summary>
        /// The EF connection uses WAL journal mode with foreign key enforcement on, and
        /// contextOwnsConnection lets the context dispose that connection when it is disposed. WAL
        /// mode allows a second connection, such as the one from GetSQLiteConnection, to read the
        /// file while another connection writes.
        /// </summary>
        public StormLibraryContext(string sqlitePath)
            : base(new SQLiteConnection(
                new SQLiteConnectionStringBuilder()
                    {
                        DataSource = sqlitePath,
                        JournalMode = SQLiteJournalModeEnum.Wal,
                        ForeignKeys = true
                    }.ToString()),
                    contextOwnsConnection: true)
        {
            _filePath = sqlitePath;         
        }
        /// <summary>
        /// Work done through the shared side transaction is not seen by EF's change tracker, so an
        /// open transaction alone is enough to report unsaved changes.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return ChangeTracker.HasChanges() || _currentTransaction != null;
            }
        }
        /// <summary>
        /// Changes no state; HasChanges is computed on each read and raises nothing itself, so
        /// callers invoke this after edits to make bound views re-read it.
        /// </summary>
        public void NotifyChange()
        {
            OnPropertyChanged("HasChanges");
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without the pluralizing convention each entity maps to a table named exactly after
            // its class, e.g. Group to table "Group" rather than "Groups"; the DbSet property
            // names below play no part in table naming.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            base.OnModelCreating(modelBuilder);
        }
        #region Override Database

        /// <summary>
        /// Rainfall-related entity sets; Remove and Load calls elsewhere in this class go through
        /// these properties.
        /// </summary>
        public DbSet<Group> Groups { get; set; }
        public DbSet<RainGauge> RainGauges { get; set; }
        public DbSet<DesignStormAES> DesignStormAES { get; set; }
        public DbSet<DesignStormChicago> DesignStormChicagoes { get; set; }
        public DbSet<DesignStormMass> DesignStormMasses { get; set; }
        public DbSet<DesignStormSCS> DesignStormSCS { get; set; }
        public DbSet<DesignStormRead> DesignStormReads { get; set; }
        public DbSet<DesignStormManualInput> DesignStormManualInputs { get; set; }
        public DbSet<DesignStormTimeSeries> DesignStormTimeSeries { get; set; }
        public DbSet<IDFGroup> IDFGroups { get; set; }
        public DbSet<IDFCurveAB> IDFCurveABs { get; set; }
        public DbSet<IDFCurveABC> IDFCurveABCs { get; set; }
        public DbSet<IDFCurveDataPair> IDFCurveDataPairs { get; set; }
        public DbSet<IDFDurationIntensity> IDFDurationIntensities { get; set; }
        public DbSet<MassCurveSeries> MassCurveSeries { get; set; }
        public DbSet<MonitoredStorm> MonitoredStorms { get; set; }

        /// <summary>
        /// Sets for the non-rain gauges and their monitored series, and for water quality records.
        /// </summary>
        public DbSet<FlowGauge> FlowGauges { get; set; }
        public DbSet<MonitoredFlow> MonitoredFlows { get; set; }
        public DbSet<TemperatureGauge> TemperatureGauges { get; set; }
        public DbSet<MonitoredTemperature> MonitoredTemperatures { get; set; }
        public DbSet<EvaporationGauge> EvaporationGauges { get; set; }
        public DbSet<MonitoredEvaporation> MonitoredEvaporations { get; set; }
        public DbSet<GroundwaterGauge> GroundwaterGauges { get; set; }
        public DbSet<MonitoredGroundwater> MonitoredGroundwaters { get; set; }
        public DbSet<WaterQuality> WaterQualitys { get; set; }
        #endregion
        #region Imported Items

        /// <summary>
        /// Created on first access and never replaced afterwards, so a binding to it keeps seeing
        /// later additions.
        /// </summary>
        public ObservableCollection<StormLibraryItem> ImportedItems
        {
            get
            {
                if (_importedItems == null) _importedItems = new ObservableCollection<StormLibraryItem>();
                return _importedItems;
            }
        }
        /// <summary>
        /// Merges a group into this library by name. The top group with the same name is reused, or
        /// a new one built from existingGroup is added to TopGroups, to the Groups set and to
        /// ImportedItems; every child collection is then handed to the root's own Add methods.
        /// Example: importing "Region A" while a top group "Region A" exists adds only children to
        /// that group; otherwise a new top group appears first.
        /// </summary>
        public void AddGroup(Group existingGroup)
        {
            // A null group is ignored and nothing changes.
            if (existingGroup == null) return;
            Group groupRoot = null;
            // Matching looks only at top groups and uses an exact, case-sensitive name comparison,
            // so "region a" does not match "Region A".
            IEnumerable<Group> lstRoot = TopGroups.Where(g => { return g.Name.Equals(existingGroup.Name); });
            if (lstRoot.Count() > 0)
                groupRoot = lstRoot.First();

            if (groupRoot == null)
            {
                // Only reached when no top group has that name; the new group goes into both the
                // cached list for display and the DbSet so it is inserted on the next save.
                groupRoot = new Group(existingGroup, false);
                TopGroups.Add(groupRoot);
                Groups.Add(groupRoot);
                OnPropertyChanged("TopGroups");
                ImportedItems.Add(groupRoot);
            }

            // Children are merged into groupRoot whether it was just created or already existed,
            // so an existing root gains the imported children alongside its own.
            foreach (var group in existingGroup.Groups)
            {
                groupRoot.AddGroup(group);
            }

            foreach (var rainGauge in existingGroup.RainGauges)
            {
                groupRoot.AddRainGauge(rainGauge);
            }
            foreach (var flowGauge in existingGroup.FlowGauges)
            {
                groupRoot.AddFlowGauge(flowGauge);
            }
            foreach (var temperatureGauge in existingGroup.TemperatureGauges)
            {
                groupRoot.AddTemperatureGauge(temperatureGauge);
            }
            foreach (var evaporationGauge in existingGroup.EvaporationGauges)
            {
                groupRoot.AddEvaporationGauge(evaporationGauge);
            }
            foreach (var groundwaterGauge in existingGroup.GroundwaterGauges)
            {
                groupRoot.AddGroundwaterGauge(groundwaterGauge);
            }
            foreach (var idfGroup in existingGroup.IDFGroups)
            {
                groupRoot.AddIDF(idfGroup);
            }

            // Design storms are taken from Items by type, not from one list per storm kind, so
            // every DesignStorm subtype goes through the same AddDesignStorm call.
            foreach (DesignStorm designStorm in existingGroup.Items.OfType<DesignStorm>())
            {
                groupRoot.AddDesignStorm(designStorm, false);
            }
            foreach (var waterQuality in existingGroup.WaterQuality)
            {
                groupRoot.AddWaterQuality(waterQuality, false);
            }
        }
        #endregion
        #region Top Groups

        /// <summary>
        /// On the first read, groups whose ParentGroup is null are queried from the Groups set and
        /// cached. That query goes to the database, so groups added but not yet saved only show up
        /// if code adds them to this list directly, as AddGroup and AddNewGroup do. Later changes
        /// to the set are not picked up until refreshTopGroups clears the cache.
        /// </summary>
        public ObservableCollection<Group> TopGroups
        {
            get
            {
                if (_topGroups == null)
                {
                    _topGroups = new ObservableCollection<Group>();
                    foreach (Group group in Groups.Where(g => g.ParentGroup == null))
                    {
                        _topGroups.Add(group);
                    }
                }
                return _topGroups;
            }
        }
        /// <summary>
        /// Only drops the cache and raises no event, so bound views see the rebuilt list only once
        /// something reads TopGroups again.
        /// </summary>
        public void refreshTopGroups()
        {
            _topGroups = null;
        }
        #endregion
        #region Current Items

        /// <summary>
        /// Depth-first, parent before children. Example: top group A with children B (which holds
        /// C) and D yields A, B, C, D. A null parent adds nothing.
        /// </summary>
        private void getAllGroups(Group parentGroup, ObservableCollection<StormLibraryItem> groups)
        {
            if (parentGroup != null)
            {
                groups.Add(parentGroup);
                foreach (Group g in parentGroup.Groups)
                {
                    getAllGroups(g, groups);
                }
            }
        }
        /// <summary>
        /// Builds a new collection on every read by flattening the tree under TopGroups; adding to
        /// or removing from the result does not change the library. Every other Current* property
        /// starts from this walk, so each call walks the whole tree again.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentGroups
        {
            get
            {
                ObservableCollection<StormLibraryItem> groups = new ObservableCollection<StormLibraryItem>();
                foreach (Group group in TopGroups)
                {
                    getAllGroups(group, groups);
                }
                return groups;
            }
        }
        /// <summary>
        /// Rain gauges of every group, in the same depth-first group order, each group's gauges
        /// kept together.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentLocations
        {
            get
            {
                ObservableCollection<StormLibraryItem> locations = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem item in CurrentGroups)
                {
                    foreach (RainGauge rainGauge in (item as Group).RainGauges)
                    {
                        locations.Add(rainGauge);
                    }
                }
                return locations;
            }
        }
        /// <summary>
        /// Same pattern as CurrentLocations for flow gauges: a fresh collection filled group by
        /// group in tree order.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentFlowGauges
        {
            get
            {
                ObservableCollection<StormLibraryItem> gauges = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem item in CurrentGroups)
                {
                    foreach (FlowGauge flowGauge in (item as Group).FlowGauges)
                    {
                        gauges.Add(flowGauge);
                    }
                }
                return gauges;
            }
        }
        /// <summary>
        /// Temperature gauges gathered group by group in tree order, in a new collection per read.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentTemperatureGauges
        {
            get
            {
                ObservableCollection<StormLibraryItem> gauges = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem item in CurrentGroups)
                {
                    foreach (TemperatureGauge temperatureGauge in (item as Group).TemperatureGauges)
                    {
                        gauges.Add(temperatureGauge);
                    }
                }
                return gauges;
            }
        }
        /// <summary>
        /// Evaporation gauges gathered group by group in tree order, in a new collection per read.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentEvaporationGauges
        {
            get
            {
                ObservableCollection<StormLibraryItem> gauges = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem item in CurrentGroups)
                {
                    foreach (EvaporationGauge evaporationGauge in (item as Group).EvaporationGauges)
                    {
                        gauges.Add(evaporationGauge);
                    }
                }
                return gauges;
            }
        }
        /// <summary>
        /// Groundwater gauges gathered group by group in tree order, in a new collection per read.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentGroundwaterGauges
        {
            get
            {
                ObservableCollection<StormLibraryItem> gauges = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem item in CurrentGroups)
                {
                    foreach (GroundwaterGauge groundwaterGauge in (item as Group).GroundwaterGauges)
                    {
                        gauges.Add(groundwaterGauge);
                    }
                }
                return gauges;
            }
        }
        /// <summary>
        /// IDF groups come from two places: those attached directly to groups, listed first, then
        /// those attached to rain gauges. Both kinds of item are cast to IDFGroupCollection, so
        /// this relies on Group and RainGauge each being usable through that interface.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentIDFs
        {
            get
            {
                ObservableCollection<StormLibraryItem> IDFs = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem item in CurrentGroups)
                {
                    foreach (IDFGroup idfGroup in (item as IDFGroupCollection).IDFGroups)
                    {
                        IDFs.Add(idfGroup);
                    }
                }
                foreach (StormLibraryItem item in CurrentLocations)
                {
                    foreach (IDFGroup idfGroup in (item as IDFGroupCollection).IDFGroups)
                    {
                        IDFs.Add(idfGroup);
                    }
                }
                return IDFs;
            }
        }
        /// <summary>
        /// Reaches monitored storms only through rain gauges, so a storm shows up only if its gauge
        /// sits in a group under TopGroups.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentMonitoredStorms
        {
            get
            {
                ObservableCollection<StormLibraryItem> monitoredStorm = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem location in CurrentLocations)
                {
                    foreach (MonitoredStorm storm in (location as RainGauge).MonitoredStorms)
                    {
                        monitoredStorm.Add(storm);
                    }
                }
                return monitoredStorm;
            }
        }
        /// <summary>
        /// Monitored flows reached through CurrentFlowGauges, so only flows of gauges inside the
        /// group tree are listed.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentMonitoredFlows
        {
            get
            {
                ObservableCollection<StormLibraryItem> monitoredFlows = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem gauge in CurrentFlowGauges)
                {
                    foreach (MonitoredFlow flow in (gauge as FlowGauge).MonitoredFlows)
                    {
                        monitoredFlows.Add(flow);
                    }
                }
                return monitoredFlows;
            }
        }
        /// <summary>
        /// Monitored temperatures reached through CurrentTemperatureGauges, in gauge order.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentMonitoredTemperatures
        {
            get
            {
                ObservableCollection<StormLibraryItem> monitoredTemperatures = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem gauge in CurrentTemperatureGauges)
                {
                    foreach (MonitoredTemperature temperature in (gauge as TemperatureGauge).MonitoredTemperatures)
                    {
                        monitoredTemperatures.Add(temperature);
                    }
                }
                return monitoredTemperatures;
            }
        }
        /// <summary>
        /// Monitored evaporations reached through CurrentEvaporationGauges, in gauge order.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentMonitoredEvaporations
        {
            get
            {
                ObservableCollection<StormLibraryItem> monitoredEvaporations = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem gauge in CurrentEvaporationGauges)
                {
                    foreach (MonitoredEvaporation evaporation in (gauge as EvaporationGauge).MonitoredEvaporations)
                    {
                        monitoredEvaporations.Add(evaporation);
                    }
                }
                return monitoredEvaporations;
            }
        }
        /// <summary>
        /// Monitored groundwater series reached through CurrentGroundwaterGauges, in gauge order.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentMonitoredGroundwaters
        {
            get
            {
                ObservableCollection<StormLibraryItem> monitoredGroundwaters = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem gauge in CurrentGroundwaterGauges)
                {
                    foreach (MonitoredGroundwater groundwater in (gauge as GroundwaterGauge).MonitoredGroundwaters)
                    {
                        monitoredGroundwaters.Add(groundwater);
                    }
                }
                return monitoredGroundwaters;
            }
        }
        /// <summary>
        /// Design storms of one kind per property, read from each group's own typed list in tree
        /// order; the same holds for the storm properties below.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentDesignStormChicagoes
        {
            get
            {
                ObservableCollection<StormLibraryItem> designStorm = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem group in CurrentGroups)
                {
                    foreach (DesignStormChicago storm in (group as Group).DesignStormChicagoes)
                    {
                        designStorm.Add(storm);
                    }
                }
                return designStorm;
            }
        }
        public ObservableCollection<StormLibraryItem> CurrentDesignStormMasses
        {
            get
            {
                ObservableCollection<StormLibraryItem> designStorm = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem group in CurrentGroups)
                {
                    foreach (DesignStormMass storm in (group as Group).DesignStormMasses)
                    {
                        designStorm.Add(storm);
                    }
                }
                return designStorm;
            }
        }
        public ObservableCollection<StormLibraryItem> CurrentDesignStormAESes
        {
            get
            {
                ObservableCollection<StormLibraryItem> designStorm = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem group in CurrentGroups)
                {
                    foreach (DesignStormAES storm in (group as Group).DesignStormAES)
                    {
                        designStorm.Add(storm);
                    }
                }
                return designStorm;
            }
        }
        public ObservableCollection<StormLibraryItem> CurrentDesignStormSCSes
        {
            get
            {
                ObservableCollection<StormLibraryItem> designStorm = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem group in CurrentGroups)
                {
                    foreach (DesignStormSCS storm in (group as Group).DesignStormSCS)
                    {
                        designStorm.Add(storm);
                    }
                }
                return designStorm;
            }
        }
        public ObservableCollection<StormLibraryItem> CurrentDesignStormReads
        {
            get
            {
                ObservableCollection<StormLibraryItem> designStorm = new ObservableCollection<StormLibraryItem>();
                foreach (StormLibraryItem group in CurrentGroups)
                {
                    foreach (var storm in (group as Group).DesignStormReads)
                    {
                        designStorm.Add(storm);
                    }
                }
                return designStorm;
            }
        }
        public ObservableCollection<StormLibraryItem> CurrentDesignStormManualInputs
        {
            get
            {
                var designStorm = new ObservableCollection<StormLibraryItem>();
                foreach (var group in CurrentGroups)
                {
                    foreach (var storm in (group as Group).DesignStormManualInputs)
                    {
                        designStorm.Add(storm);
                    }
                }
                return designStorm;
            }
        }

        /// <summary>
        /// Water quality records from each group, in tree order.
        /// </summary>
        public ObservableCollection<StormLibraryItem> CurrentWaterQualitys
        {
            get
            {
                var waterQualities = new ObservableCollection<StormLibraryItem>();
                foreach (var group in CurrentGroups)
                {
                    foreach (var waterQuality in (group as Group).WaterQuality)
                    {
                        waterQualities.Add(waterQuality);
                    }
                }
                return waterQualities;
            }
        }
        #endregion
        #region Database Operators

        /// <summary>
        /// Returns the largest Id plus one, or 1 when the sequence is null or empty. Example: Ids
        /// 3, 7 and 5 give 8; gaps such as 4 or 6 are never reused.
        /// </summary>
        public static long GetUniqueID(IEnumerable<StormLibraryItem> existingItems)
        {
            if (existingItems == null || existingItems.Count() == 0) return 1L;
            var max = existingItems.Max(item => item.Id);
            return max + 1L;
        }
        /// <summary>
        /// Deletes an entity and everything hanging from it. The if/else chain is tested in this
        /// order and only the first matching branch runs; an item of a type that no branch matches
        /// is ignored. Parents call RemoveItem on each child before removing themselves, and each
        /// child list is copied with ToList first because removing entities can change the
        /// collection being iterated. Any exception is only logged, and removals already made
        /// before it stay marked as deleted.
        /// </summary>
        public void RemoveItem(StormLibraryBase item)
        {
            try
            {
                #region Remove Normal Item
                if (item is IDFDurationIntensity)
                {
                    IDFDurationIntensities.Remove(item as IDFDurationIntensity);
                }        
                else if (item is IDFCurve)
                {
                    // A data-pair curve first removes its duration-intensity rows so no row is
                    // left pointing at a deleted curve.
                    if (item is IDFCurveDataPair)
                    {
                        foreach (IDFDurationIntensity idd in (item as IDFCurveDataPair).IDFDurationIntensities.ToList())
                        {
                            this.RemoveItem(idd);
                        }
                    }

                    // These are separate ifs inside the IDFCurve branch, so the curve is removed
                    // from every curve set whose type it matches.
                    if (item is IDFCurveAB)
                    {
                        IDFCurveABs.Remove(item as IDFCurveAB);
                    }
                    if (item is IDFCurveABC)
                    {
                        IDFCurveABCs.Remove(item as IDFCurveABC);
                    }
                    if (item is IDFCurveDataPair)
                    {
                        IDFCurveDataPairs.Remove(item as IDFCurveDataPair);
                    }

                }
                else if (item is IDFGroup)
                {
                    // An IDF group removes its AB, ABC and data-pair curves, each through
                    // RemoveItem so data pairs also drop their intensity rows, before removing
                    // itself.
                    IDFGroup IDFItem = item as IDFGroup;
                    foreach (IDFCurveAB idd in IDFItem.IDFCurveABs.ToList())
                    {
                        this.RemoveItem(idd);
                    }
                    foreach (IDFCurveABC idd in IDFItem.IDFCurveABCs.ToList())
                    {
                        this.RemoveItem(idd);
                    }
                    foreach (IDFCurveDataPair idd in IDFItem.IDFCurveDataPairs.ToList())
                    {
                        this.RemoveItem(idd);
                    }
                    IDFGroups.Remove(IDFItem);
                }
                else if (item is DesignStormTimeSeries)
                {
                    DesignStormTimeSeries.Remove(item as DesignStormTimeSeries);
                }
                else if (item is MassCurveSeries)
                {
                    MassCurveSeries.Remove(item as MassCurveSeries);
                }
                else if (item is MonitoredStorm)
                {
                    (item as MonitoredStorm).DeleteTimeSeries();
                    // The storm's time series is deleted before the entity is marked deleted.
                    MonitoredStorms.Remove(item as MonitoredStorm);
                }
                else if (item is DesignStorm)
                {
                    // Every design storm deletes its time series first, then its kind-specific
                    // children (mass curve series, or the mapped series of a manual input storm),
                    // and is finally removed from the set for its own kind.
                    var designStorm = item as DesignStorm;
                    designStorm.DeleteTimeSeries();
                    if (designStorm is DesignStormMass)
                    {
                        foreach (MassCurveSeries idd in (designStorm as DesignStormMass).MassCurveSeries.ToList())
                        {
                            this.RemoveItem(idd);
                        }
                    }
                    if (designStorm is DesignStormManualInput)
                    {
                        foreach (DesignStormTimeSeries idd in (designStorm as DesignStormManualInput).MappedDesignStormTimeSeries.ToList())
                        {
                            this.RemoveItem(idd);
                        }
                    }

                    if (item is DesignStormChicago)
                    {
                        DesignStormChicagoes.Remove(item as DesignStormChicago);
                    }
                    if (item is DesignStormMass)
                    {
                        DesignStormMasses.Remove(item as DesignStormMass);
                    }
                    if (item is DesignStormAES)
                    {
                        DesignStormAES.Remove(item as DesignStormAES);
                    }
                    if (item is DesignStormSCS)
                    {
                        DesignStormSCS.Remove(item as DesignStormSCS);
                    }
                    if (item is DesignStormRead)
                    {
                        DesignStormReads.Remove(item as DesignStormRead);
                    }
                    if (item is DesignStormManualInput)
                    {
                        DesignStormManualInputs.Remove(item as DesignStormManualInput);
                    }
                }
                else if (item is WaterQuality)
                {
                    // Each land-use entry is passed back to RemoveItem before the water quality
                    // record itself is removed.
                    var waterQuality = item as WaterQuality;
                    foreach (WaterQualityLandUse idd in waterQuality.WaterQualityLandUse.ToList())
                    {
                        this.RemoveItem(idd);
                    }
                    WaterQualitys.Remove(waterQuality);
                }
                else if (item is RainGauge)
                {
                    #region Remove Raingauge
                    // A rain gauge removes its IDF groups and monitored storms before itself, so
                    // the gauge is deleted last.
                    RainGauge rg = item as RainGauge;
                    //Cascade delete IDFGroup
                    foreach (IDFGroup idd in rg.IDFGroups.ToList())
                    {
                        this.RemoveItem(idd);
                    }
                    // Cascade delete monitoredstorm
                    foreach (MonitoredStorm ms in rg.MonitoredStorms.ToList())
                    {
                        this.RemoveItem(ms);
                    }
                    RainGauges.Remove(rg);
                    #endregion
                }
                else if (item is FlowGauge)
                {
                    #region Remove Flow Gauge
                    // A flow gauge removes each monitored flow, including its time series, before
                    // itself.
                    var fg = item as FlowGauge;
                    foreach (MonitoredFlow monitoredFlow in fg.MonitoredFlows.ToList())
                    {
                        this.RemoveItem(monitoredFlow);
                    }
                    FlowGauges.Remove(fg);
                    #endregion
                }
                else if (item is MonitoredFlow)
                {
                    (item as MonitoredFlow).DeleteTimeSeries();
                    // The flow's time series is deleted before the entity is marked deleted.
                    MonitoredFlows.Remove(item as MonitoredFlow);
                }
                else if (item is TemperatureGauge)
                {
                    #region Remove Temperature Gauge
                    // A temperature gauge removes each monitored temperature, including its time
                    // series, before itself.
                    var temperatureGauge = item as TemperatureGauge;
                    foreach (MonitoredTemperature monitoredTemperature in temperatureGauge.MonitoredTemperatures.ToList())
                    {
                        this.RemoveItem(monitoredTemperature);
                    }
                    TemperatureGauges.Remove(temperatureGauge);
                    #endregion
                }
                else if (item is MonitoredTemperature)
                {
                    (item as MonitoredTemperature).DeleteTimeSeries();
                    MonitoredTemperatures.Remove(item as MonitoredTemperature);
                }
                else if (item is EvaporationGauge)
                {
                    #region Remove Evaporation Gauge
                    // An evaporation gauge removes each monitored evaporation, including its time
                    // series, before itself.
                    var evaporationGauge = item as EvaporationGauge;
                    foreach (MonitoredEvaporation monitoredEvaporation in evaporationGauge.MonitoredEvaporations.ToList())
                    {
                        this.RemoveItem(monitoredEvaporation);
                    }
                    EvaporationGauges.Remove(evaporationGauge);
                    #endregion
                }
                else if (item is MonitoredEvaporation)
                {
                    (item as MonitoredEvaporation).DeleteTimeSeries();
                    MonitoredEvaporations.Remove(item as MonitoredEvaporation);
                }
                else if (item is GroundwaterGauge)
                {
                    #region Remove Groundwater Gauge
                    // A groundwater gauge removes each monitored groundwater series, including its
                    // time series, before itself.
                    var groundwaterGauge = item as GroundwaterGauge;
                    foreach (MonitoredGroundwater monitoredGroundwater in groundwaterGauge.MonitoredGroundwaters.ToList())
                    {
                        this.RemoveItem(monitoredGroundwater);
                    }
                    GroundwaterGauges.Remove(groundwaterGauge);
                    #endregion
                }
                else if (item is MonitoredGroundwater)
                {
                    (item as MonitoredGroundwater).DeleteTimeSeries();
                    MonitoredGroundwaters.Remove(item as MonitoredGroundwater);
                }
                else if (item is Group)
                {
                    #region Remove Group
                    // Removes the whole subtree: subgroups recursively first, then gauges, IDF
                    // groups, each kind of design storm and water quality records, and the group
                    // itself last. Only a top group is also taken out of the cached TopGroups
                    // list; a nested group vanishes from views once its parent's collections
                    // change.
                    Group group = item as Group;
                    // Cascade delete groups

                    foreach (Group g in group.Groups.ToList())
                    {
                        this.RemoveItem(g);
                    }

                    // Cascade delete raingauges
                    foreach (RainGauge rg in group.RainGauges.ToList())
                    {
                        this.RemoveItem(rg);
                    }
                    foreach (FlowGauge flowGauge in group.FlowGauges.ToList())
                    {
                        this.RemoveItem(flowGauge);
                    }
                    foreach (TemperatureGauge temperatureGauge in group.TemperatureGauges.ToList())
                    {
                        this.RemoveItem(temperatureGauge);
                    }
                    foreach (EvaporationGauge evaporationGauge in group.EvaporationGauges.ToList())
                    {
                        this.RemoveItem(evaporationGauge);
                    }
                    foreach (GroundwaterGauge groundwaterGauge in group.GroundwaterGauges.ToList())
                    {
                        this.RemoveItem(groundwaterGauge);
                    }

                    // Cascade IDFGroups
                    foreach (IDFGroup idfGroup in group.IDFGroups.ToList())
                    {
                        this.RemoveItem(idfGroup);
                    }

                    // Cascade DesignStormChicago
                    foreach (DesignStormChicago chicago in group.DesignStormChicagoes.ToList())
                    {
                        this.RemoveItem(chicago);
                    }

                    // Cascade DesignStormMass
                    foreach (DesignStormMass mass in group.DesignStormMasses.ToList())
                    {
                        this.RemoveItem(mass);
                    }

                    // Cascade DesignStormAES
                    foreach (DesignStormAES aes in group.DesignStormAES.ToList())
                    {
                        this.RemoveItem(aes);
                    }

                    // Cascade DesignStormSCS
                    foreach (DesignStormSCS scs in group.DesignStormSCS.ToList())
                    {
                        this.RemoveItem(scs);
                    }

                    // Cascade DesignStormRead
                    foreach (DesignStormRead read in group.DesignStormReads.ToList())
                    {
                        this.RemoveItem(read);
                    }

                    // Cascade DesignStormManualInput
                    foreach (DesignStormManualInput manualInput in group.DesignStormManualInputs.ToList())
                    {
                        this.RemoveItem(manualInput);
                    }
                    // Cascade WaterQuality
                    foreach (WaterQuality waterQuality in group.WaterQuality.ToList())
                    {
                        this.RemoveItem(waterQuality);
                    }   
                    this.Groups.Remove(group);
                    if (group.IsTopGroup)
                    {
                        TopGroups.Remove(group);
                        OnPropertyChanged("TopGroups");
                    }
                    #endregion
                }
                #endregion
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Takes a top group off the displayed list only; the entity stays in the Groups set and in
        /// the database. A group that is not a top group is left as it is.
        /// </summary>
        public void RemoveTopGroupWithoutRemoveFromDatabase(Group group)
        {
            if (group.IsTopGroup)
            {
                TopGroups.Remove(group);
                OnPropertyChanged("TopGroups");
            }
        }
        /// <summary>
        /// Creates an empty group at level 0, shows it as a top group and adds it to the Groups
        /// set; it is written to the database only on the next SaveChanges.
        /// </summary>
        public Group AddNewGroup()
        {
            Group aGroup = new Group();
            aGroup.Level = 0;
            TopGroups.Add(aGroup);
            Groups.Add(aGroup);
            OnPropertyChanged("TopGroups");
            return aGroup;
        }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event with the given property name, or does nothing when no one is
        /// subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #region Extra methods
        /// <summary>
        /// Maps an item kind to the matching Current* property, so each call builds a fresh
        /// collection by walking the whole tree; Location means rain gauges. Kinds without a case
        /// return null, which callers below treat as "no items".
        /// </summary>
        public ObservableCollection<StormLibraryItem> getLibraryItems(StormLibraryItemType itemType)
        {
            switch (itemType)
            {
                case StormLibraryItemType.Group:
                    return CurrentGroups;
                case StormLibraryItemType.Location:
                    return CurrentLocations;
                case StormLibraryItemType.IDF:
                    return CurrentIDFs;
                case StormLibraryItemType.MonitoredStorm:
                    return CurrentMonitoredStorms;
                case StormLibraryItemType.DesignStormChicago:
                    return CurrentDesignStormChicagoes;
                case StormLibraryItemType.DesignStormMass:
                    return CurrentDesignStormMasses;
                case StormLibraryItemType.DesignStormAES:
                    return CurrentDesignStormAESes;
                case StormLibraryItemType.DesignStormSCS:
                    return CurrentDesignStormSCSes;
                case StormLibraryItemType.DesignStormRead:
                    return CurrentDesignStormReads;
                case StormLibraryItemType.DesignStormManualInput:
                    return CurrentDesignStormManualInputs;
                case StormLibraryItemType.FlowGauge:
                    return CurrentFlowGauges;
                case StormLibraryItemType.MonitoredFlow:
                    return CurrentMonitoredFlows;
                case StormLibraryItemType.TemperatureGauge:
                    return CurrentTemperatureGauges;
                case StormLibraryItemType.MonitoredTemperature:
                    return CurrentMonitoredTemperatures;
                case StormLibraryItemType.EvaporationGauge:
                    return CurrentEvaporationGauges;
                case StormLibraryItemType.MonitoredEvaporation:
                    return CurrentMonitoredEvaporations;
                case StormLibraryItemType.GroundwaterGauge:
                    return CurrentGroundwaterGauges;
                case StormLibraryItemType.MonitoredGroundwater:
                    return CurrentMonitoredGroundwaters;
                case StormLibraryItemType.WaterQuality:
                    return CurrentWaterQualitys;
            }
            return null;
        }
        /// <summary>
        /// Same mapping keyed by CLR type. The test is exact type equality, so a base type such as
        /// DesignStorm or IDFCurve, or any type not listed, returns null.
        /// </summary>
        public ObservableCollection<StormLibraryItem> getLibraryItems(Type itemType)
        {
            if (itemType.Equals(typeof(Group)))
                return CurrentGroups;
            if (itemType.Equals(typeof(RainGauge)))
                return CurrentLocations;
            if (itemType.Equals(typeof(IDFGroup)))
                return CurrentIDFs;
            if (itemType.Equals(typeof(MonitoredStorm)))
                return CurrentMonitoredStorms;
            if (itemType.Equals(typeof(DesignStormChicago)))
                return CurrentDesignStormChicagoes;
            if (itemType.Equals(typeof(DesignStormMass)))
                return CurrentDesignStormMasses;
            if (itemType.Equals(typeof(DesignStormAES)))
                return CurrentDesignStormAESes;
            if (itemType.Equals(typeof(DesignStormSCS)))
                return CurrentDesignStormSCSes;
            if (itemType.Equals(typeof(DesignStormRead)))
                return CurrentDesignStormReads;
            if (itemType.Equals(typeof(DesignStormManualInput)))
                return CurrentDesignStormManualInputs;
            if (itemType.Equals(typeof (FlowGauge)))
                return CurrentFlowGauges;
            if (itemType.Equals(typeof(MonitoredFlow)))
                return CurrentMonitoredFlows;
            if (itemType.Equals(typeof(TemperatureGauge)))
                return CurrentTemperatureGauges;
            if (itemType.Equals(typeof(MonitoredTemperature)))
                return CurrentMonitoredTemperatures;
            if (itemType.Equals(typeof(EvaporationGauge)))
                return CurrentEvaporationGauges;
            if (itemType.Equals(typeof(MonitoredEvaporation)))
                return CurrentMonitoredEvaporations;
            if (itemType.Equals(typeof(GroundwaterGauge)))
                return CurrentGroundwaterGauges;
            if (itemType.Equals(typeof(MonitoredGroundwater)))
                return CurrentMonitoredGroundwaters;
            if (itemType.Equals(typeof(WaterQuality)))
                return CurrentWaterQualitys;
            return null;
        }

        /// <summary>
        /// Finds a name not yet used by items of that type. The default prefix is "New " plus the
        /// type name. Example for RainGauge with "New RainGauge" and "New RainGauge - 1" already
        /// taken: the loop tries "- 1", then "- 2", and returns "New RainGauge - 2". For a type
        /// with no collection the prefix is returned unchanged.
        /// </summary>
        public string getNewName(Type itemType, string preffix = "")
        {
            ObservableCollection<StormLibraryItem> items = getLibraryItems(itemType);
            string thePreffix = string.IsNullOrEmpty(preffix) ? string.Format("New {0}", itemType.Name) : preffix;
            if (items == null || items.Where(item => item.Name.Equals(thePreffix)).Count() == 0)
            {
                return thePreffix;
            }
            string aNewName = string.Empty;
            int i = 1;
            do
            {
                aNewName = string.Format("{0} - {1}", thePreffix, i++);
            } while (items.Where(item => item.Name.Equals(aNewName)).Count() > 0);
            return aNewName;
        }

        /// <summary>
        /// Exact, case-sensitive name match over a freshly built collection; a kind with no
        /// collection gives false.
        /// </summary>
        public bool Exists(StormLibraryItemType itemType, string name)
        {
            ObservableCollection<StormLibraryItem> items = getLibraryItems(itemType);
            if (items == null) return false;
            return items.Where(region => region.Name.Equals(name)).Count() > 0;
        }

        public bool Exists(Type itemType, string name)
        {
            ObservableCollection<StormLibraryItem> items = getLibraryItems(itemType);
            if (items == null) return false;
            return items.Where(region => region.Name.Equals(name)).Count() > 0;
        }

        /// <summary>
        /// Returns the first item with that name, or null if none; the collection is built twice,
        /// once inside Exists and once here.
        /// </summary>
        public StormLibraryItem GetItem(StormLibraryItemType itemType, string name)
        {
            if (!Exists(itemType, name)) return null;
            return getLibraryItems(itemType).Where(region => region.Name.Equals(name)).First();
        }

        public StormLibraryItem GetItem(Type itemType, string name)
        {
            if (!Exists(itemType, name)) return null;
            return getLibraryItems(itemType).Where(region => region.Name.Equals(name)).First();
        }

        /// <summary>
        /// Number of items of that kind in the current tree, or 0 for a kind with no collection.
        /// </summary>
        public int getNumberOfItem(StormLibraryItemType itemType)
        {
            ObservableCollection<StormLibraryItem> items = getLibraryItems(itemType);
            if (items == null) return 0;
            return items.Count();
        }
        #endregion Extra methods
        #region Methods

        /// <summary>
        /// Opens a second connection to the same file on first call and returns it until the shared
        /// transaction ends or CloseDatabase runs. Unlike the EF connection, foreign keys are off
        /// here, so this connection does not enforce foreign key constraints.
        /// </summary>
        public SQLiteConnection GetSQLiteConnection()
        {
            if (_connection != null)
                return _connection;

            string connectionString =
            new SQLiteConnectionStringBuilder()
            {
                DataSource = _filePath,
                JournalMode = SQLiteJournalModeEnum.Wal,
                ForeignKeys = false
            }.ToString();
            _connection = new SQLiteConnection(connectionString);
            _connection.Open();
            return _connection;
        }

        /// <summary>
        /// Only one shared transaction exists; repeated calls return it, and the first call opens
        /// the side connection if needed. While it is open, HasChanges is true.
        /// </summary>
        public DbTransaction GetStartTransaction()
        {
            if (_currentTransaction != null)
                return _currentTransaction;

            _currentTransaction = GetSQLiteConnection().BeginTransaction();
            return _currentTransaction;
        }
        /// <summary>
        /// Rolls back any uncommitted side work and closes the side connection; EF's own connection
        /// and its tracked changes are left alone.
        /// </summary>
        public void CloseDatabase()
        {
            if (_currentTransaction != null)
            {
                _currentTransaction.Rollback();
                _currentTransaction.Dispose();
                _currentTransaction = null;
            }
            if (_connection != null)
            {
                _connection.Close();
                _connection.Dispose();
                _connection = null;
            }
        }
        /// <summary>
        /// The side transaction is committed and its connection closed before EF saves. SQLite
        /// admits one writer at a time, so a write transaction still open there would block EF's
        /// writes. If the EF save then fails, the side work stays committed.
        /// </summary>
        public override int SaveChanges()
        {
            int result = 0;
            try
            {
                if (_currentTransaction != null)
                {
                    _currentTransaction.Commit();
                    _currentTransaction.Dispose();
                    _currentTransaction = null;
                    _connection.Close();
                    _connection.Dispose();
                    _connection = null;
                }
                // With auto-detect off, base.SaveChanges does not call DetectChanges itself, so
                // only changes the tracker already knows about are written; with validation off,
                // entity validation errors are not raised before the save.
                Configuration.AutoDetectChangesEnabled = false;
                Configuration.ValidateOnSaveEnabled = false;
                result = base.SaveChanges();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Restored in finally so later edits are detected and validated again even when
                // the save throws.
                Configuration.AutoDetectChangesEnabled = true;
                Configuration.ValidateOnSaveEnabled = true;
            }
            return result;
        }

        /// <summary>
        /// Detaches obj only if it is tracked as Added, so an unsaved new entity is not inserted on
        /// the next save; entries in any other state are left alone. Matching uses Equals, so an
        /// entity type that overrides Equals affects which entry matches. Errors are logged, not
        /// thrown.
        /// </summary>
        public void RejectAdds(object obj)
        {
            try
            {
                var addedEntities = ChangeTracker.Entries().ToList();
                foreach (var entity in addedEntities)
                {
                    if (entity.State == EntityState.Added)
                    {
                        if (entity.Entity.Equals(obj))
                        {
                            entity.State = EntityState.Detached;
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
        /// Undoes all unsaved work. The side transaction is rolled back and its connection closed.
        /// Tracked deletions return to Unchanged, additions are detached and dropped from the
        /// cached top groups, and modified entries get their original values back. Then each group
        /// resets its item lists and views are told TopGroups changed. Change detection is off
        /// during the loop and switched back on in finally, even when an error is logged.
        /// </summary>
        public void RejectChanges()
        {
            try
            {
                if (_currentTransaction != null)
                {
                    _currentTransaction.Rollback();
                    _currentTransaction.Dispose();
                    _currentTransaction = null;
                    _connection.Close();
                    _connection.Dispose();
                    _connection = null;
                }
                this.Configuration.AutoDetectChangesEnabled = false;
                foreach (var entry in ChangeTracker.Entries().ToList())
                {
                    switch (entry.State)
                    {
                        // A deleted entity becomes Unchanged again, so it is neither deleted nor
                        // updated on the next save.
                        case EntityState.Deleted:
                            entry.State = EntityState.Unchanged;
                            break;
                        case EntityState.Added:
                            entry.State = EntityState.Detached;
                            if (_topGroups != null && entry.Entity is Group)
                                _topGroups.Remove(entry.Entity as Group);
                            break;
                        case EntityState.Modified:
                            // The entity's handler is unhooked first, so copying the original
                            // values back happens without that handler attached.
                            StormLibraryBase subEntity = entry.Entity as StormLibraryBase;
                            if (subEntity != null)
                                subEntity.UnhookPropertyChangedEnventHandler();
                            entry.CurrentValues.SetValues(entry.OriginalValues);
                            entry.State = EntityState.Unchanged;
                            break;
                    }
                }
                // CurrentGroups is built after added groups were detached and dropped from the
                // cache, so only groups that remain in the tree are reset.
                foreach (var group in CurrentGroups)
                {
                    group.ResetItems();
                }

                OnPropertyChanged("TopGroups");
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            finally
            {
                this.Configuration.AutoDetectChangesEnabled = true;
            }
        }
        /// <summary>
        /// Numbers each kind of series from 1 in tree order and overwrites its Id before saving its
        /// time series with this context, then saves all pending changes. Example: three read
        /// storms get Ids 1, 2 and 3 whatever their previous Ids were; numbering restarts for each
        /// kind, so the same Id appears in several kinds. Only items reachable from TopGroups are
        /// saved.
        /// </summary>
        public void SaveAllTimeSeries()
        {
            int count = 1;
            foreach (DesignStormRead read in CurrentDesignStormReads)
            {
                read.Id = count++;
                read.SaveTimeSeries(read.DataCollection, this);
            }
            count = 1;
            foreach (DesignStormManualInput manualInput in CurrentDesignStormManualInputs)
            {
                manualInput.Id = count++;
                // A manual storm's rows are its mapped ones; DataCollection of a copy reads another library.
                manualInput.SaveTimeSeries(manualInput.DesignStormTimeSeries, this);
            }
            count = 1;

            foreach (MonitoredStorm storm in CurrentMonitoredStorms)
            {
                storm.Id = count++;
                storm.SaveTimeSeries(storm.DataCollection, this);
            }
            count = 1;
            foreach (MonitoredEvaporation evaporation in CurrentMonitoredEvaporations)
            {
                evaporation.Id = count++;
                evaporation.SaveTimeSeries(evaporation.DataCollection, this);
            }
            count = 1;
            foreach (MonitoredGroundwater groundwater in CurrentMonitoredGroundwaters)
            {
                groundwater.Id = count++;
                groundwater.SaveTimeSeries(groundwater.DataCollection, this);
            }
            count = 1;
            foreach (MonitoredTemperature temperature in CurrentMonitoredTemperatures)
            {
                temperature.Id = count++;
                temperature.SaveTimeSeries(temperature.DataCollection, this);
            }
            count = 1;
            foreach (MonitoredFlow flow in CurrentMonitoredFlows)
            {
                flow.Id = count++;
                flow.SaveTimeSeries(flow.DataCollection, this);
            }
            this.SaveChanges();
        }
        /// <summary>
        /// Load brings every row of each set into the context before each entity reads its own
        /// series, so this covers all rows in the database, including entities outside the group
        /// tree, unlike SaveAllTimeSeries.
        /// </summary>
        public void ReadTimeSeries()
        {
            DesignStormReads.Load();
            foreach (DesignStormRead read in DesignStormReads)
            {
                read.ReadTimeSeries(this);
            }
            DesignStormManualInputs.Load();
            foreach (DesignStormManualInput read in DesignStormManualInputs)
            {
                read.ReadTimeSeries(this);
            }
            MonitoredStorms.Load();
            foreach (MonitoredStorm storm in MonitoredStorms)
            {
                storm.ReadTimeSeries(this);
            }
            MonitoredTemperatures.Load();
            foreach (MonitoredTemperature storm in MonitoredTemperatures)
            {
                storm.ReadTimeSeries(this);
            }
            MonitoredFlows.Load();
            foreach (MonitoredFlow storm in MonitoredFlows)
            {
                storm.ReadTimeSeries(this);
            }
            MonitoredEvaporations.Load();
            foreach (MonitoredEvaporation storm in MonitoredEvaporations)
            {
                storm.ReadTimeSeries(this);
            }
            MonitoredGroundwaters.Load();
            foreach (MonitoredGroundwater storm in MonitoredGroundwaters)
            {
                storm.ReadTimeSeries(this);
            }
        }
        #endregion
    }
}
