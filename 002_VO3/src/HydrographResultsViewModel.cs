/*
 * Lists simulation summaries for the current scenario in a WPF DataGrid, either as hydrograph
 * results or as water-quality results, and builds the grid's columns by reflection over the
 * summary types. The constructor sets the title and icon, captures the scenario and its glyphs,
 * and registers the instance as the main viewer of its kind if that slot on the main view model is
 * still empty. Otherwise it attaches the instance to the active scenario view.
 * ResetSimulationSummaries rebuilds the run and summary views, and SimulationSummaryFilter narrows
 * the summaries by glyph and by run. PopulateDataGrid can only build columns once it has been
 * given a grid. Changes to the current project or scenario on the main view model drive refreshes,
 * and close secondary viewers.
 */
using ESRI.ArcGIS.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using VALRENO.Common;
using StormLibrary.BusinessObjects;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Otthymo;
using VO3.Converters;
using VO3.Windows;


namespace VO3
{
    /// <summary>
    /// ViewModel for the results summary results
    /// </summary>
    public class HydrographResultsViewModel : PaneViewModel
    {
        // The scenario owner
        private ScenarioMainViewModel _scenarioMainViewModel;

        // The current scenario
        private Scenario _scenario;

        // The glyphs (if selected they will have priority)
        private IEnumerable<Glyph> _glyphs;

        /// <summary>
        /// Determines if the results viewer is the main one.
        /// </summary>
        public bool IsMain { get; private set; }

        // Holds the currectd SimulationSummaryType Type
        private Type _currentSimulationSummaryType;

        // Indicates the type of output, hydrograph or water quality
        public bool IsHydrograph { get; set; }

        // Which runs to show in the grid
        private RunGroup _currentSimulationRun;
        /// <summary>
        /// Setting this replaces the filter on SimulationSummaries, which makes the view
        /// re-evaluate every item against the new run. SimulationSummaries must therefore already
        /// exist when this setter runs.
        /// </summary>
        public RunGroup CurrentSimulationRun
        {
            get { return _currentSimulationRun; }
            set
            {
                _currentSimulationRun = value;
                SimulationSummaries.Filter = SimulationSummaryFilter;
            }
        }

        // Show all rung columns
        private bool _showAllRuns;
        /// <summary>
        /// Setting this re-applies the filter in the same way as CurrentSimulationRun; when true,
        /// the run check in SimulationSummaryFilter is skipped.
        /// </summary>
        public bool ShowAllRuns
        {
            get { return _showAllRuns; }
            set
            {
                _showAllRuns = value;
                SimulationSummaries.Filter = SimulationSummaryFilter;
            }
        }

        // A collection of the available runs
        public ICollectionView SelectedRuns { get; private set; }

        // The glyph results
        public ICollectionView SimulationSummaries { get; private set; }

        // The type of simulation summaries that are show.  Needed for the datagrid
        public Type SimulationSummaryBaseType { get; private set; }
        /// <summary>
        /// Picks the concrete summary type from the current project's type. Any project type other
        /// than the three tested falls back to the Otthymo summary type. PopulateDataGrid compares
        /// this value with its cached type to decide whether the columns must be rebuilt.
        /// </summary>
        public Type SimulationSummaryType
        {
            get
            {
                if (VO3MainViewModel.Singleton.CurrentProject.Type == ProjectType.Otthymo)
                {
                    return typeof(VO3.BusinessObjects.Otthymo.SimulationSummaryOtthymo);
                }
                else if (VO3MainViewModel.Singleton.CurrentProject.Type == ProjectType.Qualhymo)
                {
                    return typeof(VO3.BusinessObjects.Qualhymo.SimulationSummaryQualhymo);
                }
                else if (VO3MainViewModel.Singleton.CurrentProject.Type == ProjectType.ContinuousOtthymo)
                {
                    return typeof(VO3.BusinessObjects.COtthymo.SimulationSummaryContinuousOtthymo);
                }

                return typeof(VO3.BusinessObjects.Otthymo.SimulationSummaryOtthymo);
            }
        }


        public SimulationSummary SelectedSummary { get; set; }

        // Add Flow Data button to Results window.
        // View of the data grid with results
        public DataGrid DataGridResults { get; set; }

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public HydrographResultsViewModel(bool hydrograph = true)
        {
            // The flag is stored before anything else because ResetSimulationSummaries and
            // PopulateDataGrid read IsHydrograph to choose between the hydrograph and
            // water-quality paths.
            IsHydrograph = hydrograph;
            // Initialize the fields
            if (hydrograph)
            {
                Title = Properties.Resources.HYDROGRAPHRESULTSVIEWMODEL_TITLE;

                IconSource = new Uri(@"/VO;component/Images/DiagramDesigner/16x16/hydrographresult.png", UriKind.RelativeOrAbsolute);
            }
            else
            {
                Title = Properties.Resources.WATERQUALITYRESULTSVIEWMODEL_TITLE;

                IconSource = new Uri(@"/VO;component/Images/DiagramDesigner/16x16/WaterQualityResult.png", UriKind.RelativeOrAbsolute);
            }
            IsMain = false;
            SimulationSummaryBaseType = typeof(VO3.BusinessObjects.SimulationSummary);
            
            // The scenario is taken once here. Only the main viewer later replaces it, in
            // ResetSimulationSummaries, so a secondary viewer keeps showing the scenario it was
            // opened on.
            _scenario = VO3MainViewModel.Singleton.CurrentScenario;
            if (_scenario != null && _scenario.Project.Type == ProjectType.ContinuousOtthymo)
            {
                // A continuous project overrides whichever title was chosen above, for both
                // hydrograph and water-quality viewers.
                Title = Properties.Resources.HYDROGRAPHRESULTSVIEWMODEL_TITLE_WATERBALANCE;
            }
            
            if (_scenario != null)
            {
                // The glyphs are copied into a new list, so later selection changes do not alter
                // this viewer. When nothing is selected, all of the scenario's glyphs are used
                // instead.
                _glyphs = new List<Glyph>(_scenario.SelectedGlyphs.Count() > 0 ? _scenario.SelectedGlyphs : _scenario.Glyphs);
            }

            // Determine if the Results Viewer is the main one
            if (hydrograph && VO3MainViewModel.Singleton.HydrographResultsViewModel == null)
            {
                // Only the first hydrograph viewer and the first water-quality viewer become main.
                // Every later instance takes the else branch and is treated as free floating.
                VO3MainViewModel.Singleton.HydrographResultsViewModel = this;
                IsMain = true;
            }
            else if (!hydrograph && VO3MainViewModel.Singleton.WaterQualityResultsViewModel == null)
            {
                VO3MainViewModel.Singleton.WaterQualityResultsViewModel = this;
                IsMain = true;
            }
            else
            {
                // Determien who the scenario is attached to
                // Free floating panels will be attached to main one for now
                _scenarioMainViewModel = VO3MainViewModel.Singleton.ActiveScenarioMainViewModel;

                // A secondary viewer is added to both the hydrograph and the water-quality lists,
                // whatever its kind; Close removes it from both.
                _scenarioMainViewModel.HydrographResultsViewModels.Add(this);
                _scenarioMainViewModel.WaterQualityResultsViewModels.Add(this);
            }

            // Initialize the views
            ResetSimulationSummaries();

            // The subscription keeps this instance alive for as long as the main view model lives.
            // Only Close removes it, and only for non-main viewers.
            VO3MainViewModel.Singleton.PropertyChanged += new PropertyChangedEventHandler(VO3MainViewModel_PropertyChanged);
        }

        /// <summary>
        /// A project change closes secondary viewers and rebuilds the main viewer's columns while a
        /// project is open. A scenario change refreshes only the main viewer, and only when a
        /// scenario exists.
        /// </summary>
        private void VO3MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentProject")
            {
                // Close the Results View if the primary project is closed
                if (!IsMain)
                {
                    Close();
                }
                else if (VO3MainViewModel.Singleton.CurrentProject != null)
                {
                    //repopulate the data grid
                    this.PopulateDataGrid();
                }
            }
            else if (e.PropertyName == "CurrentScenario")
            {
                if (VO3MainViewModel.Singleton.ScenarioExists)
                {
                    // Update if the main scenario
                    if (IsMain)
                        ResetSimulationSummaries();
                }
            }
        }

        #endregion Constructors

        #region Flow Data Command

        private RelayCommand _flowDataCommand;

        public ICommand FlowDataCommand
        {
            get
            {
                if (_flowDataCommand == null)
                {
                    // The command is created lazily on first access and ignores its parameter.
                    _flowDataCommand = new RelayCommand((param) => this.FlowDataExecute());
                }

                return _flowDataCommand;
            }
        }

        private void FlowDataExecute()
        {
            try
            {
                // Only the grid's selected rows that are SimulationSummary objects are passed to
                // the dialog. The dialog is modal and owned by the main window, and any exception
                // here is only logged at debug level.
                HydrographFlowData flowData = new HydrographFlowData(this.DataGridResults.SelectedItems.OfType<SimulationSummary>());
                flowData.Owner = Application.Current.MainWindow;
                flowData.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return;
        }

        #endregion Flow Data Command

        #region DataGrid Left Double Click Command

        private RelayCommand _dataGridLeftDoubleClickCommand;

        public ICommand DataGridLeftDoubleClickCommand
        {
            get
            {
                if (_dataGridLeftDoubleClickCommand == null)
                {
                    _dataGridLeftDoubleClickCommand = new RelayCommand((param) => this.DataGridLeftDoubleClickExecute());
                }

                return _dataGridLeftDoubleClickCommand;
            }
        }

        private void DataGridLeftDoubleClickExecute()
        {
            try
            {
                // A double-click selects and zooms to the glyph behind SelectedSummary in the
                // active scenario view. If either the view or the selection is missing, nothing
                // happens.
                ScenarioMainViewModel viewModel = VO3MainViewModel.Singleton.ActiveScenarioMainViewModel;

                if (viewModel != null && SelectedSummary != null)
                {
                    viewModel.SelectGlyphAndZoomIn(SelectedSummary.Glyph);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return;
        }

        #endregion DataGrid Left Double Click Command

        /// <summary>
        /// Resets the simulation summaries based on various options.
        /// </summary>
        /// <param name="hydrograph">if true then it hydrograph results or else it is waterquality results</param>
        public void ResetSimulationSummaries(bool hydrograph = true)
        {
            // Despite its name, this list feeds the grid in both modes. In hydrograph mode it
            // holds the non-water-quality summaries.
            IList<SimulationSummary> qualitySimulationSummaries = new List<SimulationSummary>();
            IList<RunGroup> projectRuns = new List<RunGroup>();

            // The current scenario.  If this is the main Results view then set the scenario to the current
            if (IsMain && VO3MainViewModel.Singleton.ScenarioExists)
            {
                // The main viewer follows the current scenario and shows all of its glyphs,
                // dropping any selection captured in the constructor.
                _scenario = VO3MainViewModel.Singleton.CurrentScenario;
                _glyphs = _scenario.Glyphs;
            }

            if (_scenario != null)
            {
                // A run is kept only if its first summary is not null. For a project type other
                // than these three, projectRuns stays empty and GetSimulationSummaries yields
                // nothing.
                if (_scenario.Project.Type == BusinessObjects.ProjectType.Otthymo || _scenario.Project.Type == BusinessObjects.ProjectType.Qualhymo)
                {
                    // Determine the runs that have results
                    projectRuns = new List<RunGroup>(
                        (from item in this._scenario.ScenarioRuns.OfType<RunGroupOtthymo>()
                         where item.SimulationSummary.FirstOrDefault() != null
                         select item).ToList());
                }
                else if (this._scenario.Project.Type == VO3.BusinessObjects.ProjectType.ContinuousOtthymo)
                {
                    projectRuns = new List<RunGroup>(
                        (from item in this._scenario.ScenarioRuns.OfType<VO3.BusinessObjects.Data.RunGroupContinuousOtthymo>()
                         where item.SimulationSummary.FirstOrDefault() != null
                         select item).ToList());
                }

                // Set the simulation summaries
                foreach (SimulationSummary simulationSummary in GetSimulationSummaries(this._scenario).ToList())
                {
                    // Filter out the WaterQualitySimulationSummaryOtthymo items
                    if (!(simulationSummary is WaterQualitySimulationSummaryOtthymo))
                        qualitySimulationSummaries.Add(simulationSummary);
                }

                // In water-quality mode the hydrograph list built above is discarded. It is
                // replaced by only the water-quality summary type that matches the project.
                if (IsHydrograph == false)//for WaterQuality
                {
                    if (this._scenario.Project.Type == BusinessObjects.ProjectType.ContinuousOtthymo)
                    {
                        qualitySimulationSummaries = GetSimulationSummaries(this._scenario).Where(item => (item is VO3.BusinessObjects.COtthymo.WaterQualitySimulationSummaryContinuousOtthymo)).ToList();
                    }
                    else//to get results for Otthymo
                    {
                        qualitySimulationSummaries = GetSimulationSummaries(this._scenario).Where(item => (item is WaterQualitySimulationSummaryOtthymo)).ToList();
                    }
                }
            }

            // New collection views are created rather than refreshed, so the PropertyChanged
            // notifications below are needed for bindings to pick up the new instances.
            SelectedRuns = new ListCollectionView(projectRuns.ToList());

            SimulationSummaries = new ListCollectionView(qualitySimulationSummaries.ToList());

            // Going through the property installs SimulationSummaryFilter on the new summary view.
            // The first run with results is selected by default, or null when there is none.
            this.CurrentSimulationRun = projectRuns.FirstOrDefault();

            OnPropertyChanged("SelectedRuns");
            OnPropertyChanged("SimulationSummaries");
        }

        /// <summary>
        /// Populates the data grid with generated columns using reflection
        /// </summary>
        /// <param name="resultsGrid">The datagrid to populate.  If null the DataGridResults is used</param>
        public void PopulateDataGrid(DataGrid resultsGrid = null, bool reinitialize = false)
        {
            // X-Reference the grid
            if (resultsGrid != null && DataGridResults != resultsGrid)
            {
                // The grid passed in by the view is remembered. Later calls with no argument, such
                // as the one from the project-change handler, can then rebuild it.
                DataGridResults = resultsGrid;
            }

            // Get the current SimulationSummaryType Type
            Type simulationSummaryType = SimulationSummaryType;

            // Until a grid has been supplied, this method does nothing.
            if (DataGridResults != null)
            {
                // Populate the grid if the simulation summary type changes
                if ((simulationSummaryType != null &&
                    (_currentSimulationSummaryType != simulationSummaryType)) || reinitialize)
                {
                    // The type is cached so that repeated calls with the same project type leave
                    // the columns alone; reinitialize forces a rebuild. For example, switching
                    // from an Otthymo project to a continuous one changes the type, which clears
                    // the grid and rebuilds it.
                    _currentSimulationSummaryType = simulationSummaryType;
                    DataGridResults.Columns.Clear();

                    // Add the run name
                    AddDataGridColumns(SimulationSummaryBaseType.GetProperty("Run"), true, false, "Run.Name");

                    // Add the nydro number
                    AddDataGridColumns(SimulationSummaryBaseType.GetProperty("NHYD"), true, false, null);
                    // Run, NHYD and FlowType are force-added, so they appear even if marked not
                    // browsable. Run binds to Run.Name without the value converter.
                    if (IsHydrograph)
                    {
                        AddDataGridColumns(SimulationSummaryBaseType.GetProperty("FlowType"), true, false);
                    }
                    
                    // Add the columns
                    foreach (PropertyInfo propertyInfo in (from item in typeof(SimulationSummary).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                                                           where !(simulationSummaryType.Equals(typeof(VO3.BusinessObjects.COtthymo.SimulationSummaryContinuousOtthymo)) && item.Name.Equals("DT"))
                                                           select item).ToList())
                    {
                        // Add the columns
                        AddDataGridColumns(propertyInfo, false, true, null);
                    }

                    // The water-quality columns are the properties declared on the project's
                    // water-quality summary type, skipping any found among the base summary type's
                    // declared properties. A Qualhymo project gets no extra columns in this mode.
                    if (IsHydrograph == false)//for WaterQuality
                    {
                        if (VO3MainViewModel.Singleton.CurrentProject.Type == BusinessObjects.ProjectType.Otthymo)
                        {
                            // Add the WaterQualitySimulationSummaryOtthymo columns
                            foreach (PropertyInfo propertyInfo in
                                (from item in typeof(WaterQualitySimulationSummaryOtthymo).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                                 where !typeof(SimulationSummaryOtthymo).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Contains(item)
                                 select item))
                            {
                                AddDataGridColumns(propertyInfo, false, true, null);
                            }
                        }
                        else if (VO3MainViewModel.Singleton.CurrentProject.Type == BusinessObjects.ProjectType.ContinuousOtthymo)
                        {
                            // Add the WaterQualitySimulationSummaryContinuousOtthymo columns
                            foreach (PropertyInfo propertyInfo in
                                (from item in typeof(VO3.BusinessObjects.COtthymo.WaterQualitySimulationSummaryContinuousOtthymo).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                                 where !typeof(VO3.BusinessObjects.COtthymo.SimulationSummaryContinuousOtthymo).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Contains(item)
                                 select item))
                            {
                                AddDataGridColumns(propertyInfo, false, true, null);
                            }
                        }
                    }
                    else
                    {
                        // In hydrograph mode the extra columns are the properties declared
                        // directly on the concrete summary type. Inherited properties are excluded
                        // by DeclaredOnly.
                        foreach (PropertyInfo propertyInfo in simulationSummaryType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                        {
                            AddDataGridColumns(propertyInfo, false, true, null);
                        }
                    }
                }
            }
        }

        #region Column Generation using Reflection

        /// <summary>
        /// Determine the columns to display and use the value converter
        /// </summary>
        /// <param name="propertyInfo"></param>
        private void AddDataGridColumns(PropertyInfo propertyInfo, bool forceAdd = false, bool useValueConverter = true, string bindingPath = null)
        {
            // Fresh converter instances are created for every column.
            SimulationSummaryValueConverter simulationSummaryValueConverter = new SimulationSummaryValueConverter();
            ColumnHeaderWithUnitsConverter columnHeaderConverter = new ColumnHeaderWithUnitsConverter();

            // Display some properties
            Object[] attributes = propertyInfo.GetCustomAttributes(typeof(BrowsableAttribute), false);
            // A property becomes a column when it is readable and either has no Browsable
            // attribute or is marked browsable. forceAdd bypasses both checks. The
            // non-short-circuit | gives the same result as || here, because both sides are plain
            // booleans.
            if ((propertyInfo.CanRead && (attributes.Length == 0 || ((BrowsableAttribute)attributes[0]).Browsable)) | forceAdd)
            {
                DataGridTextColumn column = new DataGridTextColumn();

                // The binding path falls back to the property name when no explicit path is given.
                // For the Run column, "Run.Name" is used instead.
                Binding binding = new Binding(String.IsNullOrEmpty(bindingPath) ? propertyInfo.Name : bindingPath);

                if (useValueConverter)
                {
                    binding.Converter = simulationSummaryValueConverter;
                }

                // The property name is always passed as the converter parameter, so the value
                // converter can tell which property it is formatting. This also applies to columns
                // that have no converter.
                binding.ConverterParameter = propertyInfo.Name;

                column.Binding = binding;
                
                // Data bind to the settings property
                PresentationFunctions.SetBinding(
                    column,
                    DataGridColumn.HeaderProperty,
                    VO3MainViewModel.Singleton,
                    "CurrentScenario.Unit",
                    columnHeaderConverter,
                    propertyInfo);

                // Columns are appended in call order, so the order of AddDataGridColumns calls in
                // PopulateDataGrid is the left-to-right order of the grid.
                DataGridResults.Columns.Add(column);
            }
        }

        #endregion Column Generation using Reflection

        /// <summary>
        /// Gets the simulation summaries of the scenario runs
        /// </summary>
        /// <param name="scenario"></param>
        /// <returns></returns>
        private IEnumerable<SimulationSummary> GetSimulationSummaries(Scenario scenario)
        {
            // Summaries are yielded lazily, run by run, in the scenario's run order. Each call
            // re-enumerates the runs, so ResetSimulationSummaries walks them again on every call.
            if (scenario.Project.Type == VO3.BusinessObjects.ProjectType.Otthymo || scenario.Project.Type == VO3.BusinessObjects.ProjectType.Qualhymo)
            {
                foreach (RunGroupOtthymo run in scenario.ScenarioRuns.OfType<RunGroupOtthymo>())
                {
                    foreach (SimulationSummary simulationSummary in run.SimulationSummary)
                    {
                        yield return simulationSummary;
                    }
                }
            }
            else if (scenario.Project.Type == ProjectType.ContinuousOtthymo)
            {
                foreach (RunGroupContinuousOtthymo run in scenario.ScenarioRuns.OfType<RunGroupContinuousOtthymo>())
                {
                    foreach (SimulationSummary simulationSummary in run.SimulationSummary)
                    {
                        yield return simulationSummary;
                    }
                }
            }
        }

        /// <summary>
        /// Simulation summary filter
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool SimulationSummaryFilter(object value)
        {
            // If there is no opened project just don't show anything
            if (IsMain && !VO3MainViewModel.Singleton.ScenarioExists)
            {
                // A main viewer with no scenario hides every row.
                return false;
            }

            // A row is kept when its glyph is among the captured glyphs and, unless ShowAllRuns is
            // set, it belongs to the current run. For example, with two runs and run 1 selected,
            // only run 1's summaries for those glyphs remain.
            SimulationSummary summary = value as SimulationSummary;

            // Check whether the glyph name is selected or not.
            return _glyphs.Contains(summary.Glyph) && (ShowAllRuns || (CurrentSimulationRun as IRunSimulationSummary).SimulationSummary.Contains(summary));
        }

        /// <summary>
        /// Close the view
        /// </summary>
        private void Close()
        {
            // Only secondary viewers unsubscribe and detach. Removing a new delegate instance
            // works because delegates compare equal by target and method. A main viewer is only
            // hidden and keeps receiving project and scenario changes.
            if (!IsMain)
            {
                VO3MainViewModel.Singleton.PropertyChanged -= new PropertyChangedEventHandler(VO3MainViewModel_PropertyChanged);
                _scenarioMainViewModel.HydrographResultsViewModels.Remove(this);
                _scenarioMainViewModel.WaterQualityResultsViewModels.Remove(this);
            }

            IsVisible = false;
        }
    }
}
