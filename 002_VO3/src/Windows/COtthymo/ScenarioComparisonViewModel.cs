/*
 * Lets the user compare continuous runs across all scenarios of the active project, and optionally
 * save that comparison. The constructor calls getDefaultScenarioRun to wrap every run that has
 * data, checking only those similar to a default run. When a saved comparison is given, it then
 * restores that comparison's checks, colours, glyph and variable. The checked runs feed lazily
 * built lists: Glyphs, Years, Months, TimeSeries and WaterBalance. These are nulled and announced
 * through OnPropertyChanged when the selection changes, so bindings rebuild them on the next read.
 * The save command writes the selected glyph name, the variable and the checked runs with their
 * colours into a ScenarioComparisons object.
 */
using VALRENO.Common;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Geodatabase;
using GIS.BusinessObjects;
using IronPython.Modules;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using System.Runtime.Remoting.Contexts;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects;
using System.Data;
using VO3.BusinessObjects.Interfaces;
using NLog;
using System.Drawing;
using Fluent;
using System.Windows.Media;

namespace VO3.Windows.COtthymo
{
    public class ScenarioComparisonViewModel : ViewModelBase
    {
        #region Declaration

        /// <summary>
        /// The comparison being edited. It is null for a new comparison until saveComparison
        /// creates it; Title appends its name once it exists.
        /// </summary>
        ScenarioComparisons _scenarioComparison;

        #region Glyph

        /// <summary>
        /// Cache for Glyphs. A run wrapper's CheckedChanged handler nulls it, so the next read
        /// rebuilds it from the current checked runs.
        /// </summary>
        List<GlyphWrapper> _glyphs;
        /// <summary>
        /// Backing field for SelectedGlyph, whose setter keeps this wrapper's IsChecked true and
        /// the previous one's false.
        /// </summary>
        GlyphWrapper _selectedGlyph;
        #endregion Glyph

        #region Variables

        /// <summary>
        /// Assigned only inside the Variables getter and passed to each TimeSeriesWrapper, so
        /// TimeSeries uses whatever type the last read of Variables chose.
        /// </summary>
        ScenarioComparisonType _comparisonType;
        Enum _selectedVariable;
        List<TimeSeriesWrapper> _timeseries;
        #endregion Variables

        #region Water Balance
        /// <summary>
        /// Labels set by updateWaterBalance from the active period, such as "Data Table (2015)" for
        /// year 2015, and exposed through SelectedDataTableName and SelectedChartName.
        /// </summary>
        public string _dataTableName;
        public string _chartName;

        /// <summary>
        /// The four period flags each make updateWaterBalance run their own branch. None of the
        /// setters clears the other flags, so when several are true the last branch run
        /// (user-defined, then season, then month, then year) sets the labels.
        /// </summary>
        bool _isYearChecked;
        bool _isYearMonthly;
        List<int> _years;
        int _selectedYear;

        bool _isMonthChecked;
        Array _months;
        WaterBalanceMonthType _selectedMonth;

        bool _isSeasonChecked;
        WaterBalanceSeasonType _selectedSeason;

        bool _isUserDefinedChecked;
        /// <summary>
        /// Wide default bounds that the ScenarioStartingDay and ScenarioEndingDay getters pull
        /// inside the checked runs' dates when they are read.
        /// </summary>
        DateTime _userDefinedStartingDay = new DateTime(1, 1, 1);
        DateTime _userDefinedEndingDay = new DateTime(3000, 1, 1);

        /// <summary>
        /// Cache for WaterBalance. It is nulled to force a rebuild whenever the glyph or the period
        /// changes.
        /// </summary>
        List<WaterBalanceWrapper> _waterblance;

        #endregion Water Balance
        #endregion Declaration.

        #region Constructor
        /// <summary>
        /// Builds the run list first, then restores state from existingComparison when one is
        /// given, and finally picks the default period values.
        /// </summary>
        public ScenarioComparisonViewModel(ScenarioComparisons existingComparison)
        {
            _scenarioComparison = existingComparison;
            // Must run before anything else here, since every later step reads ScenarioRuns and
            // the lists derived from its checked entries.
            getDefaultScenarioRun();

            if (existingComparison != null)
            {
                // Resets the rotator before colours are handed out a second time below, replacing
                // those given by getDefaultScenarioRun.
                ColorRotator.ResetColorIndex();

                using (var i = ScenarioRuns.GetEnumerator())
                {
                    while (i.MoveNext())
                    {
                        var r = i.Current;

                        var nextColor = ColorRotator.GetNextColor();
                        var clr = System.Windows.Media.Color.FromArgb(nextColor.A, nextColor.R, nextColor.G, nextColor.B);
                        System.Windows.Media.Color ccClr = new System.Windows.Media.Color();
                        // A saved entry matches a wrapper only when both its run name and its
                        // scenario name are equal, so the restored checks follow the names stored
                        // by saveComparison.
                        var compData = existingComparison.ScenarioRun.Where(e => e.RunName == r.Run.Name && e.ScenarioName == r.Scenario.Name);

                        r.IsChecked = compData.Count() > 0;
                        if (compData.Count() > 0)
                        {
                            // A saved colour equal to the default Color struct value is treated as
                            // unset, and the rotated colour is used instead.
                            if (compData.First().Color != ccClr)
                            {
                                r.Color = compData.First().Color;
                            }
                            else
                            {
                                r.Color = clr;
                            }
                        }
                        else
                        {
                            r.Color = clr;
                        }
                    }
                }
            }

            if (existingComparison == null)
            {
                SelectedGlyph = (Glyphs.Count > 0) ? Glyphs.First() : null;
            }
            else
            {
                // The saved Command holds the glyph name written by saveComparison. If no current
                // glyph has that name, the first glyph is used, or null when none exist.
                var gs = Glyphs.Where(g => g.Name.Equals(existingComparison.Command));
                if (gs.Count() > 0)
                {
                    SelectedGlyph = gs.First();
                }
                else
                {
                    SelectedGlyph = (Glyphs.Count > 0) ? Glyphs.First() : null;
                }
            }

            // Reading Variables here may itself reset SelectVariable to the first value of the
            // list, so the saved variable is applied only when it is in the list for the chosen
            // glyph.
            if (existingComparison != null && SelectedGlyph != null && Variables.OfType<Enum>().Where(v => v.Equals(existingComparison.SelectVariable)).Count() > 0)
            {
                SelectVariable = existingComparison.SelectVariable;
            }

            // -1 stands for "no year" when no run is checked.
            SelectedYear = (Years.Count > 0) ? Years.First() : -1;
            SelectedSeason = WaterBalanceSeasonType.Spring;
            SelectedMonth = Months.OfType<WaterBalanceMonthType>().FirstOrDefault();
            // Set last so the year branch of updateWaterBalance runs with SelectedYear already
            // chosen. The earlier setters called it while no flag was true.
            IsYearChecked = true;
        }
        #endregion Constructor

        #region Data Source
        /// <summary>
        /// Picks a default run and wraps runs from every scenario. The default is the first run
        /// with data in the active scenario for which every project scenario has a similar run with
        /// data. Failing that, it is the first active-scenario run with data. With neither,
        /// ScenarioRuns stays empty.
        /// </summary>
        void getDefaultScenarioRun()
        {
            ScenarioRuns = new List<ScenarioRunWrapper>();
            Scenario activeScenario = Scenario.ActiveScenario;
            IRun defRun = null;
            foreach (var item in activeScenario.ScenarioRuns)
            {
                var existRun = item as RunGroupContinuousOtthymo;
                if (existRun.HasData())
                {
                    int moreCount = 0;
                    foreach (var scenario in Project.ActiveProject.Scenarios)
                    {
                        if (scenario.ScenarioRuns.SourceCollection.Cast<RunGroupContinuousOtthymo>().Where(r => r.HasData() && r.IsSimiarTo(existRun)).Count() > 0)
                        {
                            moreCount++;
                        }
                    }
                    // The default needs a match in every scenario, including the active one. For
                    // example, with 3 scenarios and matches in only 2, moreCount is 2 and the loop
                    // moves on to the next run.
                    if (moreCount == Project.ActiveProject.Scenarios.Count)
                    {
                        defRun = existRun;
                        break;
                    }
                }
            }
            if (defRun == null)
            {
                var rs = activeScenario.ScenarioRuns.SourceCollection.Cast<RunGroupContinuousOtthymo>().Where(r => r.HasData());
                if (rs.Count() > 0)
                {
                    defRun = rs.First();
                }
            }

            if (defRun == null)
            {
                return;
            }

            // Wraps runs with data from all scenarios, not only the active one, each taking the
            // next rotated colour.
            foreach (var scenario in Project.ActiveProject.Scenarios)
            {
                foreach (var item in scenario.ScenarioRuns)
                {
                    var existCOttRun = item as RunGroupContinuousOtthymo;
                    if (existCOttRun.HasData())
                    {
                        var nextColor = ColorRotator.GetNextColor();
                        var clr = System.Windows.Media.Color.FromArgb(nextColor.A, nextColor.R, nextColor.G, nextColor.B);
                        // Only runs similar to the default start checked, so the initial selection
                        // can be compared.
                        var wrapper = new ScenarioRunWrapper { Scenario = scenario, Run = item as IRun, Color = clr, IsChecked = existCOttRun.IsSimiarTo(defRun as RunGroupContinuousOtthymo) };

                        // On each check change, an incompatible selection is undone and reported,
                        // and then the cached glyph, year and month lists are dropped and
                        // announced so the bound views rebuild them.
                        wrapper.CheckedChanged += new EventHandler((object s, EventArgs e) =>
                        {
                            if (!ValidateScenarioRunsChecked())
                            {
                                var srtRun = wrapper.Run as RunGroupContinuousOtthymo;
                                string srtStart = srtRun.StartAnalysisOn.ToShortDateString();
                                string srtEnd = srtRun.EndAnalysisOn.ToShortDateString();
                                // The first other checked run serves as the reference named in the
                                // message, and desRName below looks up its wrapper name.
                                var desRun = SelectedScenarioRuns.Where(x => x.IsChecked && x.Name != wrapper.Name).Select(x => x.Run).First() as RunGroupContinuousOtthymo;
                                string desRName = "";

                                foreach (var run in SelectedScenarioRuns)
                                {
                                    if (run.Run.Name == desRun.Name)
                                    {
                                        desRName = run.Name;
                                    }
                                }

                                wrapper.IsChecked = false;

                                // The message appends "and other runs." when more than two runs
                                // are still checked.
                                var action = System.Windows.MessageBox.Show(wrapper.Name + " ( " + srtStart + " to " + srtEnd + " )" + Environment.NewLine + " can not be compared with " + Environment.NewLine + desRName + " ( " + desRun.StartAnalysisOn.ToShortDateString() + " to " + desRun.EndAnalysisOn.ToShortDateString() + " )" + (SelectedScenarioRuns.Count > 2 ? Environment.NewLine + "and other runs." : "."), "Scenario Comparison ", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.Cancel);
                            }
                            // Nulling these caches makes the next Glyphs, Years and Months reads
                            // rebuild them from the new selection. Rebuilding Glyphs also
                            // re-chooses SelectedGlyph.
                            _glyphs = null;

                            _years = null;
                            _months = null;

                            OnPropertyChanged("Glyphs");

                            OnPropertyChanged("Years");
                            OnPropertyChanged("Months");
                            OnPropertyChanged("Seasons");

                            OnPropertyChanged("ScenarioStartingDay");
                            OnPropertyChanged("ScenarioEndingDay");
                        });
                        ScenarioRuns.Add(wrapper);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false as soon as a checked run is not IsSimiarTo the first checked run, and true
        /// otherwise. It also returns true with nothing checked, and it skips the loop when
        /// ScenarioRuns holds at most one wrapper.
        /// </summary>
        private bool ValidateScenarioRunsChecked()
        {
            bool result = true;
            if (SelectedScenarioRuns.Count > 0)
            {
                var fScenarioRuns = SelectedScenarioRuns.Where(x => x.IsChecked).First(); // Get the first Run
                var scenarioRuns = SelectedScenarioRuns.Where(x => x.IsChecked && x != fScenarioRuns); // Get other run wrappers
                if (ScenarioRuns.Count > 1)
                {
                    foreach (var s in scenarioRuns)
                    {
                        if(!(s.Run as RunGroupContinuousOtthymo).IsSimiarTo(fScenarioRuns.Run as RunGroupContinuousOtthymo))
                        {
                            return result = false;
                        }
                        else
                        {
                            result = true;
                        }
                    }
    
                }
            }
            return result;
        }
        #endregion Data Source.

        #region Properties

        #region General

        /// <summary>
        /// The window title, which gains " - " and the comparison name once a comparison has been
        /// loaded or saved.
        /// </summary>
        public string Title
        {
            get
            {
                var title = "Scenario Comparison";
                if (_scenarioComparison != null)
                {
                    title += " - " + _scenarioComparison.Name;
                }

                return title;
            }
        }

        public List<ScenarioRunWrapper> ScenarioRuns { get; set; }

        /// <summary>
        /// Builds a new list on every read, in ScenarioRuns order. TimeSeries and WaterBalance pair
        /// entry i with SelectedGlyph.Glyphs[i], which Glyphs builds in this same order.
        /// </summary>
        public List<ScenarioRunWrapper> SelectedScenarioRuns
        {
            get { return ScenarioRuns.Where(r => r.IsChecked).Distinct().ToList(); }
        }
        #endregion General

        #region Glyph

        /// <summary>
        /// Keeps a glyph of the first checked scenario only if every other checked scenario has a
        /// glyph of the same name. For example, with 3 runs checked (othersCount 2), a name found
        /// in just one other scenario is dropped. Each wrapper's Glyphs list holds the first
        /// scenario's glyph followed by the matches, in checked order.
        /// </summary>
        public List<GlyphWrapper> Glyphs
        {
            get
            {
                if (_glyphs == null)
                {
                    _glyphs = new List<GlyphWrapper>();

                    var checkedScenarios = SelectedScenarioRuns;
                    if (checkedScenarios.Count() > 0)
                    {
                        var firstScenario = checkedScenarios.First();
                        var otherScenarios = checkedScenarios.Where(scen => scen != firstScenario);
                        var othersCount = otherScenarios.Count();

                        int index = 0;
                        int sameCount;
                        foreach (var glyph in firstScenario.Scenario.Glyphs)
                        {
                            sameCount = 0;

                            var dataGlyphs = new List<Glyph>();
                            dataGlyphs.Add(glyph);

                            foreach (var otherS in otherScenarios)
                            {
                                var otherGlyph = otherS.Scenario.GetGlyphByName(glyph.Name);
                                if (otherGlyph != null)
                                {
                                    dataGlyphs.Add(otherGlyph);
                                    sameCount++;
                                }
                            }

                            if (sameCount == othersCount)
                            {
                                index++;
                                var gWrapper = new GlyphWrapper { Name = glyph.Name, IsChecked = false, };
                                gWrapper.Glyphs = dataGlyphs;

                                // Checking a wrapper makes it the selected glyph. Unchecking does
                                // nothing here, because the SelectedGlyph setter handles clearing
                                // the old one.
                                gWrapper.CheckedChanged += new EventHandler((s, e) =>
                                {
                                    if (gWrapper.IsChecked)
                                    {
                                        SelectedGlyph = gWrapper;
                                    }
                                });

                                _glyphs.Add(gWrapper);
                            }
                        }
                    }

                    // _glyphs is already non-null here, so reading Glyphs does not rebuild it. The
                    // selection is kept by name across rebuilds, or else falls back to the first
                    // glyph or null.
                    if (SelectedGlyph != null && Glyphs.Count(g => g.Name.Equals(SelectedGlyph.Name)) > 0)
                    {
                        SelectedGlyph = Glyphs.First(g => g.Name.Equals(SelectedGlyph.Name));
                    }
                    else
                    {
                        SelectedGlyph = Glyphs.FirstOrDefault();
                    }
                }

                return _glyphs;
            }
        }

        /// <summary>
        /// Setting the same wrapper again returns early with no notifications. Otherwise the water
        /// balance cache is cleared before updateWaterBalance so WaterBalance rebuilds for the new
        /// glyph, and Variables is announced so the variable list follows.
        /// </summary>
        public GlyphWrapper SelectedGlyph
        {
            get { return _selectedGlyph; }
            set
            {
                if (_selectedGlyph != null && _selectedGlyph.Equals(value))
                {
                    return;
                }

                if (_selectedGlyph != null)
                {
                    _selectedGlyph.IsChecked = false;
                }

                _selectedGlyph = value;

                if (_selectedGlyph != null)
                {
                    _selectedGlyph.IsChecked = true;
                }

                _waterblance = null;

                OnPropertyChanged("SelectedGlyph");

                updateWaterBalance();

                OnPropertyChanged("Variables");
                OnPropertyChanged("SelectVariable");
                OnPropertyChanged("IsCatchment");
                OnPropertyChanged("IsWetland");
            }
        }
        #endregion Glyph

        #region Variables

        /// <summary>
        /// The variable list depends on the selected glyph: ResultTypes of its first glyph when
        /// IsSampeType, the NasHyd result types for all catchments, and the AddHyd result types
        /// otherwise. Each read also sets _comparisonType and invalidates TimeSeries, either
        /// directly or through the SelectVariable setter. Returns null with no glyph or an empty
        /// glyph list.
        /// </summary>
        public Array Variables
        {
            get
            {
                if (SelectedGlyph != null && SelectedGlyph.Glyphs.Count > 0)
                {
                    Array variables = null;
                    if (SelectedGlyph.IsSampeType)
                    {
                        variables = SelectedGlyph.Glyphs.First().ResultTypes;
                        _comparisonType = ScenarioComparisonType.SameType;
                    }
                    else if (SelectedGlyph.IsAllCatchments)
                    {
                        variables = Enum.GetValues(typeof(ContinuousOtthymoNasHydResultType));
                        _comparisonType = ScenarioComparisonType.DiffCatchments;
                    }
                    else
                    {
                        variables = Enum.GetValues(typeof(ContinuousOtthymoAddHydResultType));
                        _comparisonType = ScenarioComparisonType.JustFlow;
                    }

                    bool exists = false;
                    if (SelectVariable != null)
                    {
                        foreach (var v in variables)
                        {
                            if (v.Equals(SelectVariable))
                            {
                                exists = true;
                                break;
                            }
                        }
                    }

                    if (!exists)
                    {
                        // Falls back to the first value of the list when the current variable is
                        // null or not in it.
                        SelectVariable = variables.GetValue(0) as Enum;
                    }
                    else
                    {
                        _timeseries = null;
                        OnPropertyChanged("TimeSeries");
                    }

                    return variables;
                }

                return null;
            }
        }

        public Enum SelectVariable
        {
            get { return _selectedVariable; }
            // Every set, even to the same value, drops and re-announces TimeSeries.
            set
            {
                _selectedVariable = value;
                OnPropertyChanged("SelectVariable");

                _timeseries = null;
                OnPropertyChanged("TimeSeries");
            }
        }
        #endregion Variables

        #region Time Series

        /// <summary>
        /// One series per checked run, pairing run i with glyph i and the run's colour. Stays empty
        /// when the number of checked runs differs from the glyph count, for example after a check
        /// change that Glyphs has not yet rebuilt for.
        /// </summary>
        public List<TimeSeriesWrapper> TimeSeries
        {
            get
            {
                if (_timeseries == null)
                {
                    _timeseries = new List<TimeSeriesWrapper>();
                    var scens = SelectedScenarioRuns;
                    if (scens.Count > 0 && SelectedGlyph != null && scens.Count == SelectedGlyph.Glyphs.Count)
                    {
                        for (int i = 0; i < scens.Count; i++)
                        {
                            _timeseries.Add(new TimeSeriesWrapper(scens[i], SelectedGlyph.Glyphs[i], SelectVariable, _comparisonType, scens[i].Color));
                        }
                    }
                }

                return _timeseries;
            }
        }
        #endregion Time Series

        #region Water Balance

        /// <summary>
        /// For each true period flag, asks every WaterBalanceWrapper to compute that period and
        /// sets the labels. Reading WaterBalance builds the list, the field is then nulled, and the
        /// foreach reads it again. So each branch works on a freshly built list, and only the last
        /// branch run keeps its results.
        /// </summary>
        void updateWaterBalance()
        {
            if (IsYearChecked)
            {
                if (WaterBalance != null) { _waterblance = null; }

                foreach (var item in WaterBalance)
                {
                    item.getYearBalance(SelectedYear);
                }

                _dataTableName = "Data Table (" + SelectedYear + ")";
                _chartName = "Chart (" + SelectedYear + ")";

            }

            if (IsMonthChecked)
            {
                if (WaterBalance != null) { _waterblance = null; }

                foreach (var item in WaterBalance)
                {
                    item.getMonthBalance(SelectedMonth);
                }

                _dataTableName = "Data Table (" + SelectedMonth + ")";
                _chartName = "Chart (" + SelectedMonth + ")";
            }

            if (IsSeasonChecked)
            {
                if (WaterBalance != null) { _waterblance = null; }

                foreach (var item in WaterBalance)
                {
                    item.getSeasonBalance(SelectedSeason);
                }

                _dataTableName = "Data Table (" + SelectedSeason + ")";
                _chartName = "Chart (" + SelectedSeason + ")";

            }

            if (IsUserDefinedChecked)
            {
                if (WaterBalance != null) { _waterblance = null; }

                foreach (var item in WaterBalance)
                {
                    item.getTimeRangeBalance(UserDefinedStartingDay, UserDefinedEndingDay);
                }

                _dataTableName = "Data Table (" + UserDefinedStartingDay.Date.ToShortDateString() + " - " + UserDefinedEndingDay.Date.ToShortDateString() + ")";
                _chartName = "Chart (" + UserDefinedStartingDay.Date.ToShortDateString() + " - " + UserDefinedEndingDay.Date.ToShortDateString() + ")";
            }

            OnPropertyChanged("WaterBalance");
            OnPropertyChanged("SelectedDataTableName");
            OnPropertyChanged("SelectedChartName");
        }

        #region Trigger
        /// <summary>
        /// After storing the value, updateWaterBalance rewrites the label from the active period,
        /// so a value set here stays only when no period flag is true.
        /// </summary>
        public string SelectedDataTableName
        {
            get { return _dataTableName; }
            set
            {
                _dataTableName = value;
                OnPropertyChanged("SelectedDataTableName");
                updateWaterBalance();
            }
        }

        /// <summary>
        /// Like SelectedDataTableName: a set value survives only when no period flag is true.
        /// </summary>
        public string SelectedChartName
        {
            get { return _chartName; }
            set
            {
                _chartName = value;
                OnPropertyChanged("SelectedChartName");
                updateWaterBalance();
            }
        }
        #endregion Trigger.

        #region Year

        public bool IsYearChecked
        {
            get { return _isYearChecked; }
            set
            {
                _isYearChecked = value;
                OnPropertyChanged("IsYearChecked");
                updateWaterBalance();
            }
        }

        public bool IsYearMonthly
        {
            get { return _isYearMonthly; }
            set
            {
                _isYearMonthly = value;
                OnPropertyChanged("IsYearMonthly");
            }
        }

        /// <summary>
        /// Every calendar year from the earliest start year to the latest end year of the checked
        /// runs. For example, runs over 2010–2012 and 2011–2014 give 2010 to 2014. Empty when
        /// nothing is checked.
        /// </summary>
        public List<int> Years
        {
            get
            {
                if (_years == null)
                {
                    _years = new List<int>();
                    var checkedRuns = SelectedScenarioRuns;

                    if (checkedRuns.Count() > 0)
                    {
                        var startDay = checkedRuns.Min(scen => (scen.Run as RunGroupContinuousOtthymo).StartAnalysisOn.Year);
                        var endingDay = checkedRuns.Max(scen => (scen.Run as RunGroupContinuousOtthymo).EndAnalysisOn.Year);

                        for (int i = startDay; i <= endingDay; i++)
                        {
                            _years.Add(i);
                        }
                    }
                }

                return _years;
            }
        }

        public int SelectedYear
        {
            get { return _selectedYear; }
            set
            {
                _selectedYear = value;
                OnPropertyChanged("SelectedYear");
                updateWaterBalance();
            }
        }
        #endregion Year

        #region Month

        public bool IsMonthChecked
        {
            get { return _isMonthChecked; }
            set
            {
                _isMonthChecked = value;
                OnPropertyChanged("IsMonthChecked");
                updateWaterBalance();
            }
        }

        /// <summary>
        /// Month numbers from the smallest start month to the largest end month of the checked
        /// runs, when each lies in one calendar year, cast to WaterBalanceMonthType. For example, a
        /// March start and an October end give months 3 to 10. With nothing checked, or when a
        /// checked run spans more than one calendar year, every enum value is listed.
        /// </summary>
        public Array Months
        {
            get
            {
                if (_months == null)
                {
                    var checkedRuns = SelectedScenarioRuns;
                    if (checkedRuns.Count() > 0)
                    {
                        var minMonth = checkedRuns.Min(scen => (scen.Run as RunGroupContinuousOtthymo).StartAnalysisOn.Month);
                        var maxMonth = checkedRuns.Max(scen => (scen.Run as RunGroupContinuousOtthymo).EndAnalysisOn.Month);
                        if (checkedRuns.Any(scen => (scen.Run as RunGroupContinuousOtthymo).StartAnalysisOn.Year < (scen.Run as RunGroupContinuousOtthymo).EndAnalysisOn.Year))
                        {
                            _months = Enum.GetValues(typeof(WaterBalanceMonthType));
                            return _months;
                        }
                        // Every run here starts and ends in one year, so the smallest start month
                        // is no later than its own run's end month and so no later than maxMonth.
                        // The array therefore always has at least one slot.
                        var months = new Enum[maxMonth - minMonth + 1];
                        int i = 0;

                        for (int j = minMonth; j <= maxMonth; j++)
                        {
                            months[i++] = (WaterBalanceMonthType)j;
                        }

                        _months = months;
                    }
                    else
                    {
                        _months = Enum.GetValues(typeof(WaterBalanceMonthType));
                    }
                }

                return _months;
            }
        }

        public WaterBalanceMonthType SelectedMonth
        {
            get { return _selectedMonth; }
            set
            {
                _selectedMonth = value;
                OnPropertyChanged("SelectedMonth");
                updateWaterBalance();
            }
        }
        #endregion Month

        #region Season

        public bool IsSeasonChecked
        {
            get { return _isSeasonChecked; }
            set
            {
                _isSeasonChecked = value;
                OnPropertyChanged("IsSeasonChecked");
                updateWaterBalance();
            }
        }


        /// <summary>
        /// Always every WaterBalanceSeasonType value, whatever is checked.
        /// </summary>
        public Array Seasons
        {
            get { return Enum.GetValues(typeof(WaterBalanceSeasonType)); }
        }

        public WaterBalanceSeasonType SelectedSeason
        {
            get { return _selectedSeason; }
            set
            {
                _selectedSeason = value;
                OnPropertyChanged("SelectedSeason");
                updateWaterBalance();
            }
        }
        #endregion Season.

        #region User Define

        public bool IsUserDefinedChecked
        {
            get { return _isUserDefinedChecked; }
            set
            {
                _isUserDefinedChecked = value;
                OnPropertyChanged("IsUserDefinedChecked");
                updateWaterBalance();
            }
        }

        /// <summary>
        /// The earliest StartAnalysisOn of the checked runs, floored at 1-1-1. As a side effect it
        /// moves UserDefinedEndingDay to ScenarioEndingDay when the end is before that date, and
        /// raises UserDefinedStartingDay to it. Each such set reruns updateWaterBalance.
        /// </summary>
        public DateTime ScenarioStartingDay
        {
            get
            {
                var checkedRuns = SelectedScenarioRuns;
                DateTime result = new DateTime(1, 1, 1);
                if (checkedRuns.Count() > 0)
                {
                    var minDay = checkedRuns.Min(scen => (scen.Run as RunGroupContinuousOtthymo).StartAnalysisOn);
                    if (minDay > result)
                    {
                        result = minDay;
                    }

                    if (UserDefinedEndingDay < result)
                    {
                        UserDefinedEndingDay = ScenarioEndingDay;
                    }

                    if (UserDefinedStartingDay < result)
                    {
                        UserDefinedStartingDay = result;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// The earliest EndAnalysisOn among the checked runs, capped at 3000-01-01. For example,
        /// runs ending 2012-12-31 and 2014-12-31 give 2012-12-31. It lowers UserDefinedEndingDay to
        /// this date when later, and resets UserDefinedStartingDay to ScenarioStartingDay when it
        /// falls after it.
        /// </summary>
        public DateTime ScenarioEndingDay
        {
            get
            {
                var checkedRuns = SelectedScenarioRuns;
                DateTime result = new DateTime(3000, 1, 1);
                if (checkedRuns.Count() > 0)
                {
                    var maxDay = checkedRuns.Min(scen => (scen.Run as RunGroupContinuousOtthymo).EndAnalysisOn);
                    if (maxDay < result)
                    {
                        result = maxDay;
                    }

                    if (UserDefinedEndingDay > result)
                    {
                        UserDefinedEndingDay = result;
                    }

                    if (UserDefinedStartingDay > result)
                    {
                        UserDefinedStartingDay = ScenarioStartingDay;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Each change recomputes the water balance at once. This setter does not check that the
        /// start precedes UserDefinedEndingDay.
        /// </summary>
        public DateTime UserDefinedStartingDay
        {
            get { return _userDefinedStartingDay; }
            set
            {
                _userDefinedStartingDay = value;
                OnPropertyChanged("UserDefinedStartingDay");
                updateWaterBalance();
            }
        }

        public DateTime UserDefinedEndingDay
        {
            get { return _userDefinedEndingDay; }
            set
            {
                _userDefinedEndingDay = value;
                OnPropertyChanged("UserDefinedEndingDay");
                updateWaterBalance();
            }
        }

        #endregion User Define

        /// <summary>
        /// Built only when the checked-run count equals the selected glyph's glyph count and the
        /// glyph is all catchments or all wetland, and empty otherwise. Each rebuild announces
        /// ShowWaterBalance.
        /// </summary>
        public List<WaterBalanceWrapper> WaterBalance
        {
            get
            {
                if (_waterblance == null)
                {
                    _waterblance = new List<WaterBalanceWrapper>();
                    var checkedRuns = SelectedScenarioRuns;

                    if (checkedRuns.Count > 0 && SelectedGlyph != null && checkedRuns.Count == SelectedGlyph.Glyphs.Count)
                    {
                        if (SelectedGlyph.IsAllCatchments || SelectedGlyph.IsAllWetland)
                        {
                            for (int i = 0; i < checkedRuns.Count; i++)
                            {
                                _waterblance.Add(new WaterBalanceWrapper(checkedRuns[i], SelectedGlyph.Glyphs[i]));
                            }
                        }
                    }

                    OnPropertyChanged("ShowWaterBalance");

                }

                return _waterblance;
            }
        }

        /// <summary>
        /// Reading this may build the WaterBalance list if it was nulled.
        /// </summary>
        public bool ShowWaterBalance
        {
            get { return WaterBalance != null && WaterBalance.Count > 0; }
        }

        public bool IsCatchment
        {
            get { return SelectedGlyph != null && SelectedGlyph.IsAllCatchments; }
        }

        public bool IsLID
        {
            get { return SelectedGlyph != null && (SelectedGlyph.IsAllLID || SelectedGlyph.IsLIDOperation); }
        }

        public bool IsWetland
        {
            get { return SelectedGlyph != null && SelectedGlyph.IsAllWetland; }
        }
        #endregion Water Balance

        #region Calcualtion
        public string UpstreamArea
        {
            get { return "Upstream Area" + " : " + getUpstreamAreaSum(); }
        }

        /// <summary>
        /// Returns zero unless the selected glyph is checked. It walks upstream from the first
        /// glyph in SelectedGlyph.Glyphs, which belongs to the first checked scenario. Only results
        /// that are COtthymo NasHyd or StandHyd add their HydroGraph Area; other glyphs add zero.
        /// </summary>
        public decimal getUpstreamAreaSum()
        {
            decimal area = decimal.Zero;
            var hyds = new List<Glyph>();
            if (SelectedGlyph != null && SelectedGlyph.IsChecked)
            {
                hyds = GetAllUpstreamCatchments(SelectedGlyph.Glyphs.First());
            }

            if (hyds.Count() > 0)
            {
                foreach (var h in hyds)
                {
                    area += (h is VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd) ? ((VO3.BusinessObjects.Otthymo.HydroGraph.HydroGraph)(h as VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd)).Area : (h is VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd) ? ((VO3.BusinessObjects.Otthymo.HydroGraph.HydroGraph)(h as VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd)).Area : decimal.Zero;
                }
            }

            return area;
        }

        /// <summary>
        /// Depth-first walk over ParentGlyphs, sharing one processedGlyphs list through the
        /// recursion. Only the two Otthymo hydrograph types are added, while the walk continues
        /// through every parent. The skip at the top therefore applies only to collected
        /// catchments, and other parents are walked again each time they are reached.
        /// </summary>
        public List<Glyph> GetAllUpstreamCatchments(Glyph _glyph, List<Glyph> processedGlyphs = null)
        {
            if (processedGlyphs == null)
            {
                processedGlyphs = new List<Glyph>();
            }

            foreach (Glyph _parent in (_glyph).ParentGlyphs)
            {
                if (processedGlyphs.IndexOf(_parent) != -1) { continue; }

                if (_parent is VO3.BusinessObjects.Otthymo.HydroGraph.NasHyd || _parent is VO3.BusinessObjects.Otthymo.HydroGraph.StandHyd)
                {
                    processedGlyphs.Add(_parent);
                }

                GetAllUpstreamCatchments(_parent, processedGlyphs);
            }

            return processedGlyphs;
        }
        #endregion Calculation

        #region Full Generator Commands

        RelayCommand _saveScenarioComparison;
        /// <summary>
        /// Creates the RelayCommand on first read and returns that same instance afterwards.
        /// </summary>
        public ICommand SaveScenarioComparison
        {
            get
            {
                if (_saveScenarioComparison == null)
                {
                    _saveScenarioComparison = new RelayCommand(param => this.SaveCurrentScenarioComparisonExecute());
                }
                return _saveScenarioComparison;
            }
        }
        /// <summary>
        /// Does nothing unless runs exist, a glyph is selected, and the checked-run count equals
        /// that glyph's count. A new comparison is named through a dialog and added to the project
        /// only on OK. An existing one is overwritten in place. Any exception is shown in a message
        /// box.
        /// </summary>
        public void SaveCurrentScenarioComparisonExecute()
        {
            if (ScenarioRuns.Count <= 0 || SelectedGlyph == null || SelectedScenarioRuns.Count != SelectedGlyph.Glyphs.Count)
            {
                return;
            }

            try
            {
                if (_scenarioComparison == null)
                {
                    var nameDialog = new ScenarioComparisonName { Owner = Application.Current.MainWindow };
                    nameDialog.ShowDialog();

                    if (nameDialog.DialogResult.HasValue && nameDialog.DialogResult.Value == true)
                    {
                        // saveComparison has to run first because it creates _scenarioComparison,
                        // which the next line names.
                        saveComparison();
                        _scenarioComparison.Name = nameDialog.SCName;
                        OnPropertyChanged("Title");
                        Project.ActiveProject.ScenarioComparisons.Add(_scenarioComparison);
                        MessageBox.Show("Scenario comparsion is saved to project. It could be found in the Project Manager.", VO3.Properties.Resources.VO3_MESSAGE_S_SAVE, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                    }
                }
                else
                {
                    saveComparison();
                    MessageBox.Show(string.Format("Changes has been saved to Scenario Comparsion {0}.", _scenarioComparison.Name), VO3.Properties.Resources.VO3_MESSAGE_S_SAVE, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                }
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message, VO3.Properties.Resources.SCENARIOCOMPARISON_SAVEERROR, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// Replaces the stored run list on each save. It records the glyph name as Command and the
        /// run and scenario names, which the constructor matches on when reloading, along with each
        /// run's colour.
        /// </summary>
        private void saveComparison()
        {
            if (_scenarioComparison == null)
            {
                _scenarioComparison = new ScenarioComparisons();
            }

            _scenarioComparison.Command = SelectedGlyph.Name;
            _scenarioComparison.SelectVariable = SelectVariable;
            _scenarioComparison.ScenarioRun = new List<ScenarioRun>();

            if (SelectedScenarioRuns.Count > 0)
            {
                foreach (ScenarioRunWrapper s in SelectedScenarioRuns)
                {
                    ScenarioRun scRun = new ScenarioRun();
                    scRun.ScenarioName = s.Scenario.Name.ToString();
                    scRun.RunName = s.Run.Name.ToString();
                    scRun.Color = s.Color;
                    _scenarioComparison.ScenarioRun.Add(scRun);
                }
            }
        }
        #endregion Full Generator Commands

        #endregion Properties.
    }
}
