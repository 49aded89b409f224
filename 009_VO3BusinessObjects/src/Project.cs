/*
 * Holds a project made of scenarios, rain and run data and a per-project database context, and
 * writes it to disk or reads it back. Data-contract fields carry the project settings, its
 * scenarios and older rain, time series and run lists. The group collections are read lazily from
 * the VHContext, which sits on a temporary database file created on first use. Open deserializes
 * the file, copies saved results into a temp folder and unzips the sibling .vdata archive into
 * that database path. Save and SaveAs serialize the project, flush and zip the context and copy
 * each run group's output into a Results folder. RainGroups converts older projects once, turning
 * legacy rains and runs into database rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using VO3.BusinessObjects.Properties;
using System.Windows.Forms;
using ThirdParty.Logger;
using Pri.LongPath;
using VALRENO;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.COtthymo.Parameters;
using VO3.BusinessObjects.Otthymo.Route;
using System.Data.Entity;
using FileInfo = Pri.LongPath.FileInfo;
using DirectoryInfo = Pri.LongPath.DirectoryInfo;
using Path = System.IO.Path;
using File = System.IO.File;

namespace VO3.BusinessObjects
{
    /// <summary>
    /// The KnownType list lets the data-contract serializer restore the Scenarios collection when
    /// it holds these derived scenario types; a new scenario subtype stored in a project needs an
    /// entry here.
    /// </summary>
    [DataContract]
    [KnownType(typeof(VO3.BusinessObjects.Otthymo.ScenarioOtthymo))]
    [KnownType(typeof(VO3.BusinessObjects.Qualhymo.ScenarioQualhymo))]
    [KnownType(typeof(VO3.BusinessObjects.SWMM.ScenarioSWMM))]
	[KnownType(typeof(VO3.BusinessObjects.COtthymo.ScenarioContinuousOtthymo))]
    public class Project : VALRENO.VALRENOObject
    {
        #region Private fields

        [DataMember]
        private Guid _id;
        [DataMember]
        private String _name;
        [DataMember]
        private ObservableCollection<Scenario> _scenarios;
        [DataMember]
        private Guid _defaultScenarioId;
        /// <summary>
        /// Cache for DefaultScenario, kept out of the data contract and rebuilt from
        /// _defaultScenarioId on the next read.
        /// </summary>
        private Scenario _defaultScenario;
        [DataMember]
        private ProjectType _projectType;
        [DataMember]
        private double _refreshInterval = 2500;
        [DataMember]
        private bool _saveResults = true;
        [DataMember]
        private Nullable<double> _commandSize;
        /// <summary>
        /// Neither path is a data member: FilePath is set by Open and SaveAs, and _dbFilePath is
        /// created fresh for each instance by DbFilePath.
        /// </summary>
        private string _filePath;
        private string _dbFilePath;
        /// <summary>
        /// Not serialized, so it starts false on every new or loaded instance, and the first
        /// Scenarios read then sets the back-reference on each scenario.
        /// </summary>
        private bool loadedScenarios;
        [DataMember]
        private ObservableCollection<Rain> _rains;
        [DataMember]
        private ObservableCollection<SWMM.TimeSeries> _timeSeries;
        [DataMember]
        private ObservableCollection<Run> _runs;
        [DataMember]
        private ContinuousOtthymoEngineParameters _continuousOtthymoEngineParameters;
        [DataMember]
        private ObservableCollection<TimeSeriesGroup> _inflows;
        /// <summary>
        /// These caches are not data members; once filled they are the context's Local collections,
        /// so they are repopulated from the database after each load.
        /// </summary>
        private ObservableCollection<GroundwaterGroup> _groundwaterGroups;
        private ObservableCollection<EvaporationGroup> _evaporationGroups;
        private ObservableCollection<TemperatureGroup> _temperatureGroups;
        private ObservableCollection<FlowGroup> _flowGroups;
        private ObservableCollection<RainGroup> _rainGroups;
        [DataMember]
        private ObservableCollection<ScenarioComparisons> _scenarioComparisons;
		/// <summary>
		/// A new Project starts with true. Under data-contract deserialization field initializers
		/// are skipped, so a stored file that lacks this member loads with false and RainGroups
		/// then runs its one-time conversion.
		/// </summary>
		[DataMember]
		private bool _upgradedToDatabaseContext = true;
        [DataMember]
        private ObservableCollection<WaterQuality> _waterqualitys;
        private ObservableCollection<RunGroup> _runGroups;
        /// <summary>
        /// Created lazily by DBContext over DbFilePath; it stays null when creation fails, and
        /// every later read tries again.
        /// </summary>
        private VHContext _dbContext;

        #endregion

        /// <summary>
        /// Static and shared by all instances; GetUniqueScenarioName reads the scenarios of this
        /// project rather than those of the instance it is called on.
        /// </summary>
        [Browsable(false)]
        [PropertyUnits(false)]
		public static Project ActiveProject { get; set; }

        #region Public properties
        /// <summary>
        /// Project ID
        /// </summary>
        public Guid Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Project name
        /// </summary>
        public String Name
        {
            get { return _name; }
            set 
            {
                // SetModified receives the old and new values before the field is overwritten.
                SetModified(_name, value);
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// File path
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set 
            { 
                // Returns early when the value is unchanged, so no change notification is raised.
                if (_filePath == value) return;
                _filePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// Directory path
        /// </summary>
        public string DirectoryPath
        {
            get 
            {
                string path = string.Empty;
                // With no file path the result is an empty string rather than a directory name.
                if (!string.IsNullOrEmpty(FilePath))
                    path = new FileInfo(FilePath).Directory.FullName;
                return path;
            }
        }


		public string DbFilePath
		{
			get 
            {
                // Created on first read as the temp folder plus a new Guid, then cached. Open
                // unzips the saved database into this path, so it has to be chosen before the
                // context is opened.
                if (string.IsNullOrWhiteSpace(_dbFilePath))
                {
                    _dbFilePath = Functions.GetTempFolder() + Guid.NewGuid();
                }
                return _dbFilePath; 
            }	
		}

        /// <summary>
        /// Project scenarios
        /// </summary>
        public ObservableCollection<Scenario> Scenarios
        {
            get 
            {
                if (_scenarios == null)
                    _scenarios = new ObservableCollection<Scenario>();
                // Runs once per instance: each stored scenario gets its Project reference pointed
                // back at this project before the list is handed out.
                if (!loadedScenarios)
                {
                    _scenarios.ToList().ForEach(item => item.Project = this);
                    loadedScenarios = true;
                }
                return _scenarios; 
            }
        }

        /// <summary>
        /// Default scenario ID
        /// </summary>
        public Guid DefaultScenarioId
        {
            get { return _defaultScenarioId; }
            set
            {
                SetModified(_defaultScenarioId, value);
                _defaultScenarioId = value;
                OnPropertyChanged("DefaultScenarioId");
            }
        }

        /// <summary>
        /// Default scenario object
        /// </summary>
        public Scenario DefaultScenario
        {
            get
            {
                // The cached scenario is refreshed whenever the Id changes. It reads through
                // Scenarios, which creates the list when needed.
                if (_defaultScenario == null || _defaultScenario.Id != _defaultScenarioId)
                    _defaultScenario = Scenarios.Where(item => item.Id == _defaultScenarioId).FirstOrDefault();
                return _defaultScenario;
            }
            set
            {
                _defaultScenario = value;
                if (_defaultScenario != null)
                    DefaultScenarioId = _defaultScenario.Id;
                OnPropertyChanged("DefaultScenario");
            }
        }

        /// <summary>
        /// Project type
        /// </summary>
        public ProjectType Type
        {
            get { return _projectType; }
			set { _projectType = value; }
        }

		/// <summary>
		/// Duration in milliseconds between updates
		/// </summary>
		public double RefreshInterval
		{
			get { return _refreshInterval; }
			set { _refreshInterval = value; }
		}

        /// <summary>
        /// Scenario state
        /// </summary>
        public override VALRENO.State State
        {
            get
            {
                // Starts from the project's own state and reports Unsave when the project is Saved
                // but any non-null scenario is not, so the project shows unsaved whenever one
                // scenario is.
                var state = base.State;
                if (state == VALRENO.State.Saved)
                {
                    foreach (Scenario scenario in Scenarios)
                    {
                        if (scenario != null && scenario.State != VALRENO.State.Saved)
                        {
                            state = VALRENO.State.Unsave;
                            break;
                        }
                    }
                }
                return state;
            }
            set
            {
                //Set all scenario states to default
                if (value == VALRENO.State.Saved)
                {
                    foreach (var item in this.Scenarios)
                    {
                        if (item != null)
                        {
                            item.State = VALRENO.State.Saved;
                        }
                    }
                }
                base.State = value;
            }
        }

        /// <summary>
        /// Save simulation results along with project
        /// </summary>
        public bool SaveResults
        {
            get { return _saveResults; }
            set 
            {
                SetModified(_saveResults, value);
                _saveResults = value;
                OnPropertyChanged("SaveResults");
            }
        }

        public double CommandSize
        {
            get
            {
                // A missing value, for example from a file stored without this member, falls back
                // to 31 and is then kept.
                if (!_commandSize.HasValue)
                {
                    _commandSize = 31;
                }
                return _commandSize.Value;
            }
            set
            {
                _commandSize = value;
                OnPropertyChanged("CommandSize");
                // The two border sizes derive from CommandSize, so their change notifications are
                // raised here as well.
                OnPropertyChanged("CommandBorderSize");
                OnPropertyChanged("CommandErrorBorderSize");
            }
        }

        public double CommandBorderSize
        {
            get
            {
                // With the default CommandSize of 31 this gives 39.
                return this.CommandSize + 8;
            }
        }

        public double CommandErrorBorderSize
        {
            get
            {
                // With the default CommandSize of 31 this gives 35.
                return this.CommandSize + 4;
            }
        }

        public ObservableCollection<Rain> Rains
        {
            get
            {
                // Built only for SWMM projects whose rain list has not been created yet. Each run
                // of each SWMM scenario with glyphs becomes one Rain and one RunSWMM added to
                // Runs; for other project types a missing list is returned as null.
                if ((_rains == null) && (Type == ProjectType.SWMM))
                {
                    _rains = new ObservableCollection<Rain>();
                    foreach (ScenarioSWMM scenario in Scenarios.OfType<ScenarioSWMM>())
                    {
						// Clears the scenario's current run before new runs are built for it.
						scenario.Run = null;
                        if (scenario.Glyphs.Count > 0)
                        {
                            foreach (var item in scenario.Glyphs.OfType<VO3.BusinessObjects.SWMM.Hydrology.Subcatchment>())
                                item.StormIndex = Math.Max(1, scenario.RainGauges.IndexOf(item.RainGauge) + 1);
                            foreach (var item in scenario.Glyphs.OfType<VO3.BusinessObjects.Common.Raingauge>())
                                item.StormIndex = Math.Max(1, scenario.RainGauges.IndexOf(item.RainGauge) + 1);
                            foreach (var simulationRun in scenario.Runs)
                            {
                                // The run's position picks the matching input file from each rain
                                // gauge, so every gauge needs at least as many input files as the
                                // scenario has runs.
                                int runIndex = scenario.Runs.IndexOf(simulationRun);
                                var rain = new Rain(scenario.Name + " - Run " + (runIndex + 1), string.Empty);
                                int i = 1;
                                foreach (var raingauge in scenario.RainGauges)
                                {
                                    // Clones the gauge's input file for this run and numbers the
                                    // clones 1, 2, 3 in gauge order, so the scenario's own files
                                    // are left untouched.
                                    var inputFile = raingauge.InputFiles[runIndex].Clone() as InputFile;
                                    inputFile.Index = i++;
                                    rain.InputFiles.Add(inputFile);
                                    // One DRMT gauge marks the whole rain as DRMT. Its input file
                                    // is linked to the first subcatchment that uses the gauge, if
                                    // there is one.
                                    if (raingauge.IsDRMTRainGauge == true)
                                    {
                                        rain.IsDRMT = true;
                                        var item = scenario.Glyphs.OfType<VO3.BusinessObjects.SWMM.Hydrology.Subcatchment>().Where(item1 => item1.RainGauge == raingauge).FirstOrDefault();
                                        if (item != null)
                                            inputFile.GlyphId = item.Id;
                                    }
                                }
                                rain.Scenario = scenario;
                                _rains.Add(rain);
                                var run = new RunSWMM(scenario);
                                run.Name = scenario.Name + " - Run " + (runIndex + 1);
                                run.Rain = rain;
								// Analysis, reporting and sweeping dates are copied only when the
								// scenario's options hold an entry for this run; otherwise the new
								// RunSWMM keeps its own defaults.
								if (scenario.SwmmOptions.DatesOptions.ContainsKey(simulationRun))
								{
									var dateItem = scenario.SwmmOptions.DatesOptions[simulationRun];
									run.StartAnalysisOn = dateItem.StartAnalysisOn;
									run.StartReportingOn = dateItem.StartReportingOn;
									run.EndAnalysisOn = dateItem.EndAnalysisOn;
									run.StartSweepingOn = dateItem.StartSweepingOn;
									run.EndSweepingOn = dateItem.EndSweepingOn;
									run.AntecedentDryDays = dateItem.AntecedentDryDays;
								}
								Runs.Add(run);
                            }
                        }
                    }
                }
                // Runs while legacy project-level time series are still present. Each SWMM
                // scenario's TimeSeries is rebuilt from clones of the series its nodes' inflows
                // reference by Id, and each SWMMStorm input file gets the data of its referenced
                // series.
                if (_timeSeries != null)
                {
                    foreach (var scenario in Scenarios.OfType<ScenarioSWMM>())
                    {
                        // The scenario list is cleared first so repeated conversion does not add
                        // the same series twice.
                        scenario.TimeSeries.Clear();
                        foreach (var item in scenario.Glyphs.OfType<VO3.BusinessObjects.SWMM.Hydraulics.Nodes.Node>().Where(item => item.Inflows.TimeSeriesId != Guid.Empty))
                        {
                            var timeSeries = _timeSeries.Where(item1 => item1.Id == item.Inflows.TimeSeriesId).FirstOrDefault();
                            if (timeSeries != null)
                                scenario.TimeSeries.Add(timeSeries.Clone() as TimeSeries);
                        }
                    }
                    foreach (var rain in _rains)
                    {
                        foreach (var item in rain.InputFiles.OfType<VO3.BusinessObjects.SWMM.Hydrology.SWMMStorm>())
                        {
                            var timeSeries = _timeSeries.Where(i => i.Id == item.TimeSeriesId).FirstOrDefault();
                            if (timeSeries != null)
                            {
                                timeSeries = timeSeries.Clone() as TimeSeries;
                                item.TimeSeriesCollection = timeSeries.TimeSeriesCollection;
                            }
                        }
                    }
                    // Dropping the project-level list makes this conversion happen once; later
                    // reads skip the block.
                    _timeSeries = null;
                }
                return _rains;
            }
        }

        public ObservableCollection<TimeSeries> TimeSeries
        {
            get { return _timeSeries; }
            set
            {
                // Uses the SetModified overload that also takes the owner and property name.
                SetModified(this, "TimeSeries", _timeSeries, value);
                _timeSeries = value;
                OnPropertyChanged("TimeSeries");
            }
        }

        public ObservableCollection<Run> Runs
        {
            get
            {
                if (_runs == null)
                    _runs = new ObservableCollection<Run>();
                return _runs;
            }
        }

		public ContinuousOtthymoEngineParameters ContinuousOtthymoEngineParameters
		{
			get
			{
				// Only ContinuousOtthymo projects have engine parameters; other types read null
				// even when a value was assigned or stored.
				if (this.Type != ProjectType.ContinuousOtthymo)
					return null;
				if (_continuousOtthymoEngineParameters == null)
					_continuousOtthymoEngineParameters = new ContinuousOtthymoEngineParameters();
				return _continuousOtthymoEngineParameters;
			}

			set
			{
				_continuousOtthymoEngineParameters = value;
			}
		}

        public ObservableCollection<TimeSeriesGroup> Inflows
        {
            get
            {
                if (_inflows == null)
                    _inflows = new ObservableCollection<TimeSeriesGroup>();
                return _inflows;
            }
        }



        #region TimeSeriesGroups
        public ObservableCollection<GroundwaterGroup> GroundwaterGroups
        {
            get
            {
                // When the context cannot be created, a new empty collection is returned on each
                // read and nothing is cached.
                if (DBContext == null)
                    return new ObservableCollection<GroundwaterGroup>();
                if (_groundwaterGroups == null)
                {
                    // Eager-loads groups with their child rows, then binds to the DbSet's Local
                    // collection, so groups added to this collection are tracked by the context
                    // and stored on SaveChanges.
                    DBContext.GroundwaterGroups.Include(item => item.Groundwaters).Load();
                    _groundwaterGroups = DBContext.GroundwaterGroups.Local;
                    foreach (var group in _groundwaterGroups)
                        group.Groundwaters = new ObservableCollection<Groundwater>(group.Groundwaters.OrderBy(item => item.Order));                
                }
                return _groundwaterGroups;
            }
        }

        public ObservableCollection<EvaporationGroup> EvaporationGroups
        {
            get
            {
                if (DBContext == null)
                    return new ObservableCollection<EvaporationGroup>();
                if (_evaporationGroups == null)
                {
                    DBContext.EvaporationGroups.Include(item => item.Evaporations).Load();
                    _evaporationGroups = DBContext.EvaporationGroups.Local;
                    foreach (var group in _evaporationGroups)
                        group.Evaporations = new ObservableCollection<Evaporation>(group.Evaporations.OrderBy(item => item.Order));
                }
                return _evaporationGroups;
            }
        }

        public ObservableCollection<TemperatureGroup> TemperatureGroups
        {
            get
            {
                if (DBContext == null)
                    return new ObservableCollection<TemperatureGroup>();
                if (_temperatureGroups == null)
                {
                    DBContext.TemperatureGroups.Include(item => item.Temperatures).Load();
                    _temperatureGroups = DBContext.TemperatureGroups.Local;
                    foreach (var group in _temperatureGroups)
                        group.Temperatures = new ObservableCollection<Temperature>(group.Temperatures.OrderBy(item => item.Order));
                }
                return _temperatureGroups;
            }
        }

        public ObservableCollection<FlowGroup> FlowGroups
        {
            get
            {
                if (DBContext == null)
                    return new ObservableCollection<FlowGroup>();
                if (_flowGroups == null)
                {
                    DBContext.FlowGroups.Include(item => item.Flows).Load();
                    _flowGroups = DBContext.FlowGroups.Local;
                    foreach (var group in _flowGroups)
                        group.Flows = new ObservableCollection<Flow>(group.Flows.OrderBy(item => item.Order));
                }
                return _flowGroups;
            }
        }

        public ObservableCollection<RainGroup> RainGroups
        {
            get
            {
                if (DBContext == null)
                    return new ObservableCollection<RainGroup>();
                if (_rainGroups == null)
                {
                    // Loads and sorts rain groups the same way as the other group collections
                    // before the one-time conversion below.
                    DBContext.RainGroups.Include(item => item.Storms).Load();
                    _rainGroups = DBContext.RainGroups.Local;
                    foreach (var group in _rainGroups)
                        group.Storms = new ObservableCollection<Storm>(group.Storms.OrderBy(item => item.Order));
                }
                try
                {
                    // An empty rain group table means the database has not been upgraded yet. Rain
                    // groups and run groups are then built from the older data. This block runs
                    // only while the upgrade flag is not set.
                    if (_rainGroups.Count == 0 && !_upgradedToDatabaseContext)
                    {
                        // Legacy path with stored Rain and Run lists: each Rain becomes a
                        // RainGroup with the same Id, so Id references to the rain carry over.
                        // AssignByName copies the rain's DRMT flag, and each Run is converted to a
                        // RunGroup.
                        if (_rains != null && _runs != null)
                        {
                            var rainGroupsByRain = new Dictionary<Rain, RainGroup>();
                            foreach (var rain in _rains)
                            {
                                var group = new RainGroup(rain.Name, rain.Description);
                                group.Id = rain.Id;
                                rainGroupsByRain.Add(rain, group);
                                group.AssignByName = rain.IsDRMT;
                                foreach (var item in rain.InputFiles)
                                {
                                    group.Storms.Add(item.ConvertToStorm());
                                }
                                _rainGroups.Add(group);
                            }
                            foreach (var item in _runs)
                            {
                                var runGroup = item.ConvertToRunGroup();
                                RunGroups.Add(runGroup);
                            }
                        }
                        else
                        {
                            // Path without legacy lists: rain groups are built from scenario runs.
                            // The input files of one run across all gauges are hashed, and runs
                            // with the same hash share one RainGroup, so identical rain sets in
                            // several runs or scenarios are stored once.
                            var rainGroups = new Dictionary<string, RainGroup>();
                            var storms = new Dictionary<InputFile, Storm>();
                            foreach (var scenario in Scenarios)
                            {
                                scenario.Run = null;
                                if (scenario.Glyphs.Count > 0)
                                {
									foreach (var item in scenario.Glyphs.OfType<VO3.BusinessObjects.Interfaces.IRainGauge>())
                                        item.StormIndex = Math.Max(1, scenario.RainGauges.IndexOf(item.RainGauge) + 1);
									foreach (var simulationRun in scenario.Runs)
									{
										int runIndex = scenario.Runs.IndexOf(simulationRun);
										// Selects, for this run index, one input file per rain
										// gauge in gauge order; a scenario with no gauges gives an
										// empty set and the run is skipped.
										var inputFiles = scenario.RainGauges.Select(item => item.InputFiles[runIndex]);
										if (inputFiles.Count() != 0)
										{
											string hash = InputFile.ComputeHash(inputFiles);

											RunGroup runGroup;
											RainGroup rainGroup;
											if (!rainGroups.ContainsKey(hash))
											{
												// Names use the 1-based run index padded to two
												// digits: run index 1 in scenario Main gives "Main -
												// Rain 02".
												rainGroup = new RainGroup(scenario.Name + " - Rain " + (runIndex + 1).ToString("00"), "");
												_rainGroups.Add(rainGroup);
												int order = 1;
												foreach (var inputFile in inputFiles)
												{
													var storm = inputFile.ConvertToStorm();
													storm.Order = order++;
													rainGroup.Storms.Add(storm);
													storms.Add(inputFile, storm);
													// A DRMT gauge switches the group to assignment by
													// name; the storm is tied to the first glyph using
													// the gauge and takes that glyph's NHYD as its name.
													if (inputFile.RainGauge.IsDRMTRainGauge == true)
													{
														rainGroup.AssignByName = true;
														var item = scenario.Glyphs.OfType<VO3.BusinessObjects.Interfaces.IRainGauge>().Where(item1 => item1.RainGauge == inputFile.RainGauge).FirstOrDefault() as Glyph;
														if (item != null)
														{
															storm.GlyphId = item.Id;
															storm.Name = item.NHYD;
														}
													}
												}
												// A group holding a single storm is renamed after
												// that storm.
												if (rainGroup.Storms.Count == 1)
													rainGroup.Name = rainGroup.Storms.FirstOrDefault().Name;
												rainGroups.Add(hash, rainGroup);
											}
											// Every run becomes its own RunGroup named "Run 01",
											// "Run 02" and so on, pointing at the shared rain
											// group found by hash.
											runGroup = simulationRun.ConvertToRunGroup();
											runGroup.Name = "Run " + (runIndex + 1).ToString("00");
											runGroup.RainGroup = rainGroups[hash];

											RunGroups.Add(runGroup);
										}
									}
                                }
                            }
                        }
                        // The new groups are written to the database before any rain gauges are
                        // removed from the scenarios.
                        DBContext.SaveChanges();
                        foreach (var scenario in Scenarios)
                        {
                            // ToArray takes a snapshot, so removing DRMT gauges does not modify
                            // the collection being enumerated.
                            foreach (var item in scenario.RainGauges.ToArray())
                            {
                                if (item.IsDRMTRainGauge)
                                {
                                    scenario.RemoveRainGauge(item);
                                }
                            }
                        }
						// Set only when the whole conversion succeeds; if an exception is thrown
						// first, it is logged and a later read with no rain groups tries again.
						_upgradedToDatabaseContext = true;
					}

				}
				catch (Exception ex)
				{
					Logger.Log.Debug(ex);
				}
				return _rainGroups;
            }
        }
        #endregion

        public ObservableCollection<ScenarioComparisons> ScenarioComparisons
        {
            get
            {
                if (_scenarioComparisons == null)
                    _scenarioComparisons = new ObservableCollection<ScenarioComparisons>();
                return _scenarioComparisons;
            }
        }

		
        public ObservableCollection<WaterQuality> WaterQualitys
        {
            get
            {
                if (DBContext == null)
                    return new ObservableCollection<WaterQuality>();
                if (_waterqualitys == null)
                {
                    // Loaded like the group collections, with land uses sorted by Name instead of
                    // Order.
                    DBContext.WaterQualitys.Include(item => item.WaterQualityLandUse).Load();
                    _waterqualitys = DBContext.WaterQualitys.Local;
                    foreach (var group in _waterqualitys)
                        group.WaterQualityLandUse = new ObservableCollection<WaterQualityLandUse>(group.WaterQualityLandUse.OrderBy(item => item.Name));
                }
                return _waterqualitys;
            }
        }

        public ObservableCollection<RunGroup> RunGroups
        {
            get
            {
                if (DBContext == null)
                    return new ObservableCollection<RunGroup>();
				if (_runGroups == null)
				{
					// After the first load, run groups with no Scenario are deleted from the
					// database and saved before the Local collection is returned.
					DBContext.RunGroups.Load();
					_runGroups = DBContext.RunGroups.Local;
					if (_runGroups != null)
					{
						List<RunGroup> removableItems = new List<RunGroup>();
						foreach (var item in _runGroups)
						{
							if (item.Scenario == null)
								removableItems.Add(item);
						}
						if (removableItems.Count > 0)
						{
							DBContext.RunGroups.RemoveRange(removableItems);
							DBContext.SaveChanges();
						}
					}
				}
                return _runGroups;
            }
        }



        public VHContext DBContext
        {
            get
            {
                try
                {
                    // A failed construction is logged and yields null, so every group property
                    // falls back to an empty, uncached collection.
                    if (_dbContext == null) 
                        _dbContext = new VHContext(DbFilePath);
                    return _dbContext;
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                }
                return null;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Construct a new instance of a project
        /// </summary>
        /// <param name="type">Project type</param>
        public Project(ProjectType type)
        {
            // A new project gets a fresh Id and a default name from resources for the Otthymo,
            // Qualhymo and SWMM types.
            _id = Guid.NewGuid();
            switch (type)
            {
                case ProjectType.Otthymo:
                    _name = VO3.BusinessObjects.Properties.Resources.VO3_PROJECT_NEW_OTTHYMO;
                    break;
                case ProjectType.Qualhymo:
                    _name = VO3.BusinessObjects.Properties.Resources.VO3_PROJECT_NEW_QUALHYMO;
                    break;
                case ProjectType.SWMM:
                    _name = VO3.BusinessObjects.Properties.Resources.VO3_PROJECT_NEW_SWMM;
                    break;
            }
            _projectType = type;
        }

        /// <summary>
        /// Used when the Id and name are already known; nothing is generated.
        /// </summary>
        public Project(Guid id, string name, ProjectType type)
        {
            _id = id;
            _name = name;
            _projectType = type;
        }

        #endregion
        #region Public methods

        private void saveMassStorm()
        {
        }

        #endregion
        #region IO Methods

        public void Close(bool SaveOrReject)
        {
            // True writes pending context changes to the database; false calls RejectChanges on
            // the context instead.
            if (SaveOrReject)
               DBContext.SaveChanges();
            else DBContext.RejectChanges();
        }

        /// <summary>
        /// Save changes
        /// </summary>
        /// <returns>True on success, otherwise False</returns>
        public bool Save()
        {
            bool result = false;
            try
            {
                // Writes the serialized project to FilePath, then flushes and zips the database
                // and copies results. Success shows a message and sets State to Saved, which also
                // marks every scenario saved.
                if (!Functions.SaveCompressedObject<Project>(FilePath, this))
                {
                    MessageBox.Show(Resources.VO3_E_SAVE, Resources.VO3_SAVE,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    CopyDataAndResults(FilePath);
                    MessageBox.Show(Resources.VO3_S_SAVE, Resources.VO3_SAVE,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    State = VALRENO.State.Saved;
                    result = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from serializing or from the database save and zip in
                // CopyDataAndResults end here and are reported as a failed save.
                Logger.Log.Debug(ex);
                MessageBox.Show(Resources.VO3_E_SAVE, Resources.VO3_SAVE,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return result;
        }

        /// <summary>
        /// Save as project with new path
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>True on success, otherwise False</returns>
        public bool SaveAs(string path, bool isSaveAsVO3=false)
        {
            bool result = false;
            string filepath = FilePath;
            if (!string.IsNullOrEmpty(path))
            {
                // FilePath is switched before writing and restored to the previous value if the
                // write or the copy fails.
                FilePath = path;
                
                if (!Functions.SaveCompressedObject<Project>(path, this))
                {
                    FilePath = filepath;
                    MessageBox.Show(Resources.VO3_E_SAVE, Resources.VO3_SAVE,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    try
                    {
                        // With isSaveAsVO3 the database is neither saved nor zipped next to the
                        // new file; only the results folder is rebuilt.
                        CopyDataAndResults(path,isSaveAsVO3);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Debug(ex);
                        FilePath = filepath;
                        MessageBox.Show(Resources.VO3_E_SAVE, Resources.VO3_SAVE,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    MessageBox.Show(Resources.VO3_S_SAVE, Resources.VO3_SAVE,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // The name is the text after the last backslash with four more characters
                    // dropped: "C:\p\model.abc" has the backslash at 4 and length 14, giving
                    // Substring(5, 5) = "model".
                    Name = path.Substring(path.LastIndexOf('\\') + 1, path.Length - path.LastIndexOf('\\') - 5);
                    FilePath = path;
                    State = VALRENO.State.Saved;
                    // After a successful save under a new path the autosave state is cleared.
                    Autosave.Singleton.Clear();
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Autosave project
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>True on success, otherwise False</returns>
        public bool AutoSave(string path)
        {
			bool result = false;
			try
			{
				// Writes the project and zips the database next to the given path without changing
				// FilePath, Name or State. Exceptions are only logged, so the caller sees just the
				// false result.
				if (!Functions.SaveCompressedObject<Project>(path, this))
				{
					MessageBox.Show(Resources.PROJECT_E_AUTOSAVE, Resources.VO3_SAVE,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					Functions.ZipFile(DbFilePath, GetSaveDataPath(path));
					result = true;
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
			}
            return result;
        }

        private static string GetSaveDataPath(string savePath)
        {
			// Puts the data archive beside the project file: "C:\p\model.abc" maps to
			// "C:\p\model.vdata".
			return Path.GetDirectoryName(savePath) +
				Path.DirectorySeparatorChar +
				Path.GetFileNameWithoutExtension(savePath) + ".vdata";
        }

        /// <summary>
        /// Open project
        /// </summary>
        /// <param name="path">File path</param>
        /// <param name="autosave">Set to True if this is an autosave file</param>
        /// <returns>Project object if succesful, otherwise NULL</returns>
        public static Project Open(string path, bool autosave = false, bool template = false)
        {
            Project project = null;
            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    // A null result is turned into an exception so the catch block below reports
                    // the failure.
                    project = Functions.OpenCompressedObject<Project>(path);
					if (project == null)
						throw new Exception("Unable to open File");
                    // Templates and autosave files skip copying saved results into the temp
                    // folder.
                    if (!template && !autosave)
                        LoadSimulationResults(path, project);
					if (File.Exists(GetSaveDataPath(path)))
						Functions.UnzipFile(GetSaveDataPath(path), project.DbFilePath);
                    // Undo/redo stays off while labels and channel lengths are adjusted, so these
                    // load-time fixes are not recorded as user edits.
                    VALRENOObject.EnableUndoRedo = false;
                    foreach (var scenario in project.Scenarios)
                    {
                        foreach (var glyph in scenario.Glyphs)
                        {
                            glyph.Label.IsShowLabel = scenario.IsShowLabel;
                        }
                    }
                    foreach (var item in project.Scenarios)
                    {
                        foreach (RouteChannel channel in item.Glyphs.OfType<RouteChannel>())
                        {
                            // A channel with FpLgth of 0 takes its ChLgth value instead.
                            if (channel.FpLgth == 0)
                                channel.FpLgth = channel.ChLgth;
                        }
                    }
                    // An autosave file keeps its stored name and gets no FilePath; other files are
                    // named after the file.
                    if (!autosave)
                    {
                        project.Name = Path.GetFileNameWithoutExtension(path);
                        project.FilePath = path;
                    }
                    VALRENOObject.EnableUndoRedo = true;
                }
            }
            catch (Exception ex)
            {
                project = null;
                // Templates fail quietly with only a log entry; other files also show an error
                // message.
                if (!template)
                    MessageBox.Show(Resources.VO3_PROJECT_E_OPEN, Resources.VO3_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                Logger.Log.Debug(ex);
            }
            return project;
        }

        private void CopyDataAndResults(string path, bool isSaveAsVO3 = false)
        {
            if (!isSaveAsVO3)
            {
                // The context is flushed before zipping so the archive holds the current database
                // file.
                DBContext.SaveChanges();
                Functions.ZipFile(DbFilePath, GetSaveDataPath(path));
            }
            try
            {
                var info = new FileInfo(path);
                // Results go in a folder named after the whole file name under a Results
                // subfolder: "C:\p\model.abc" gives "C:\p\Results\model.abc\", with a trailing
                // separator.
                var dir = new DirectoryInfo(string.Format("{1}{0}Results{0}{2}{0}", Path.DirectorySeparatorChar, info.DirectoryName, info.Name));
                if (dir.Exists)
                {
                    try
                    {
                        // The old results are removed first so output of deleted run groups is not
                        // kept. A failed delete is logged, and the existing folder is then reused.
                        dir.Delete(true);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Debug(ex);
                    }
                }
                if (dir.Exists == false)
                    dir.Create();
                if (_saveResults == true)
                {
                    foreach (var group in RunGroups)
                    {
                        // Each run group's temp output is copied to a subfolder named by the
                        // group's Id; the trailing separator in dir.FullName makes the
                        // concatenation a child path.
                        Functions.CopyDirectory(new DirectoryInfo(group.TempFolderPath), new DirectoryInfo(dir.FullName + group.Id));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private static void LoadSimulationResults(string path, Project project)
        {
            try
            {
                var info = new FileInfo(path);
                var dir = new DirectoryInfo(string.Format("{1}{0}Results{0}{2}{0}", Path.DirectorySeparatorChar, info.DirectoryName, info.Name));
                // The project's temp folder, named by its Id, is emptied first, then refilled from
                // the saved Results folder only when results were saved and that folder exists.
                var tempDir = new DirectoryInfo(Functions.GetTempFolder() + project.Id);
                Functions.DeleteFolder(tempDir.FullName);
                if ((project.SaveResults == true) && (dir.Exists == true))
                    Functions.CopyDirectory(dir, tempDir);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #endregion
        /// <summary>
        /// Yields lazily, by reference comparison, the scenarios whose ParentScenario is the given
        /// one; each enumeration scans Scenarios again.
        /// </summary>
        internal IEnumerable<Scenario> FindChildScenarios(Scenario parentScenario)
        {
            foreach (Scenario item in Scenarios)
            {
                if (item.ParentScenario == parentScenario)
                    yield return item;
            }
        }

        #region Scenario Methods

        public void AddScenario(Scenario scenario)
        {
            // An Id already used by a different scenario instance is replaced with a new Guid, so
            // scenario Ids stay unique within the project.
            if (Scenarios.Where(item => item.Id == scenario.Id && item != scenario).Count() > 0)
                scenario.Id = Guid.NewGuid();
            scenario.Project = this;
            // Added scenarios always start at the top level with no parent.
            scenario.ParentScenario = null;
            this.Scenarios.Add(scenario);
        }

        /// <summary>
        /// Moves the child scenario to another scenario in the hierarchy. The hierarchies of scenarios always
        /// remain in the same index relative to the main scenarios in the project.Scenarios
        /// </summary>
        /// <param name="child"></param>
        /// <param name="newParent"></param>
        public void ChangeScenarioParent(Scenario child, Scenario newParent)
        {
            // The move is skipped when newParent.IsChildOf(child) is true; moving to the top level
            // with a null parent is always checked further.
            if (newParent == null ||  !newParent.IsChildOf(child))
            {
                if (child.ParentScenario != newParent)
                {
                    Scenario originalParent = child.ParentScenario;
                    child.ParentScenario = newParent;

                    if (originalParent != null)
                        originalParent.OnPropertyChanged("ChildScenarios");
                    if (newParent != null)
                        newParent.OnPropertyChanged("ChildScenarios");

                    if (newParent == null)
                    {
                        // A scenario moved to the top level is removed and re-added, so it ends up
                        // at the end of Scenarios.
                        this.Scenarios.Remove(child);
                        this.Scenarios.Add(child);
                    }
                    
                }
            }
        }

        public void RemoveScenario(Scenario scenario)
        {
            // Children are removed depth-first from a copied list, so removing them does not
            // change the sequence being enumerated.
            foreach (Scenario item in new List<Scenario>(scenario.ChildScenarios))
            {
                RemoveScenario(item);
            }
            scenario.Delete();
            this.Scenarios.Remove(scenario);
        }

        /// <summary>
        /// Returns a unique name by appending [#] to the scenarioName
        /// </summary>
        /// <param name="scenarioName">name of scenario</param>
        /// <returns>uniquename of scenario</returns>
        public string GetUniqueScenarioName(string scenarioName)
        {
            int appendedNo = 0;
            string uniqueName = scenarioName;
            // Tries the plain name, then name[1], name[2] and so on, compared ignoring case: with
            // "Base" and "base[1]" taken, "Base" yields "Base[2]".
            while (ActiveProject.Scenarios.Where(item => string.Equals(item.Name, uniqueName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault() != null)
            {
                uniqueName = string.Format("{0}[{1}]", scenarioName, ++appendedNo);
            }
            return uniqueName;
        }
        #endregion
    }
}
