/*
 * Backs the batch run window for continuous simulations: it shows the active scenario's run groups
 * from the project as a sorted, filtered view, offers lists of flow, temperature, evaporation,
 * groundwater and water quality groups to choose from, and exposes commands to add, delete,
 * re-date, clear and configure runs. Command handlers work on the project collections and on the
 * selected runs passed in as parameters, and log any exception instead of raising it. Validation
 * is gathered in the indexer, whose text is empty when nothing is wrong; BatchRunContinuous checks
 * Error for that before starting a simulation.
 */
namespace VO3.Windows
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Data;
    using VALRENO.Common;
    using ThirdParty.Logger;
    using VO3.BusinessObjects;
    using VO3.BusinessObjects.Data;
    using VO3.Properties;
    using VO3.Windows.COtthymo;
    using VO3.BusinessObjects.COtthymo.Utility;


    public class BatchRunContinuousViewModel : VALRENO.Common.ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Each command is created on the first read of its property and reused afterwards.
        /// </summary>
        private RelayCommand _addItemCommand;
        private RelayCommand _deleteItemCommand;
        private RelayCommand _setSimulationPeriodCommand;
        private RelayCommand _setupSimulationEngineCommand;
        private RelayCommand _clearResultsCommand;

        public BatchRunContinuousViewModel()
        {
            // The view wraps the project's full run group collection, so adds and removes there
            // show up here; it sorts by Name, and the filter keeps only run groups whose Scenario
            // is the active scenario, read each time the filter runs.
            this.RunGroups = new ListCollectionView(Project.ActiveProject.RunGroups);
            RunGroups.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            RunGroups.Filter = foo => (foo is RunGroup && (foo as RunGroup).Scenario == Scenario.ActiveScenario);

        }

        #region Public Properties

        public ObservableCollection<FlowGroup> FlowGroups
        {
            get
            {
                // Each read builds a new copy of the project's flow groups with null at index 0,
                // so a bound selector can offer no group; edits to the returned collection don't
                // reach the project. The other group lists below follow the same pattern.
                ObservableCollection<FlowGroup> obs = new ObservableCollection<FlowGroup>(Project.ActiveProject.FlowGroups);
                obs.Insert(0, null);
                return obs;
            }
        }

        public ObservableCollection<TemperatureGroup> TemperatureGroups
        {
            get
            {
                ObservableCollection<TemperatureGroup> obs = new ObservableCollection<TemperatureGroup>(Project.ActiveProject.TemperatureGroups);
                obs.Insert(0, null);
                return obs;
            }
        }

        public ObservableCollection<EvaporationGroup> EvaporationGroups
        {
            get
            {
                ObservableCollection<EvaporationGroup> obs = new ObservableCollection<EvaporationGroup>(Project.ActiveProject.EvaporationGroups);
                obs.Insert(0, null);
                return obs;
            }
        }

        public ObservableCollection<GroundwaterGroup> GroundwaterGroups
        {
            get
            {
                ObservableCollection<GroundwaterGroup> obs = new ObservableCollection<GroundwaterGroup>(Project.ActiveProject.GroundwaterGroups);
                obs.Insert(0, null);
                return obs;
            }
        }

        public ObservableCollection<WaterQuality> WaterQualitys
        {
            get
            {
                ObservableCollection<WaterQuality> obs = new ObservableCollection<WaterQuality>(Project.ActiveProject.WaterQualitys);
                obs.Insert(0, null);
                return obs;
            }
        }

        /// <summary>
        /// Enumerating this view yields only filtered items, so every check and loop over it below
        /// sees run groups of the active scenario only.
        /// </summary>
        public ListCollectionView  RunGroups { get; set; }

        public bool HasSelectedRuns
        {
            get { return RunGroups.OfType<RunGroup>().Any(f => f.IsSelected); }
        }

        public bool AllChecked
        {
            // True when no run in the view is unselected, so an empty view counts as all checked;
            // the setter sets IsSelected on each run in the view.
            get { return RunGroups.OfType<RunGroup>().Where(item => item.IsSelected == false).FirstOrDefault() == null; }
            set
            {
                foreach (RunGroup r in RunGroups.OfType<RunGroup>())
                {
                    r.IsSelected = value;
                }
            }
        }

        public bool IsFlowRequired
        {
            // Flow input matters only when the project has at least one flow group and the active
            // scenario holds at least one ReadHyd glyph.
            get { return Project.ActiveProject.FlowGroups.Count() > 0 && Scenario.ActiveScenario.Glyphs.OfType<ReadHyd>().Count() > 0;}
        }

        #endregion

        #region Command

        /// <summary>
        /// Gets the Command for adding new item
        /// </summary>
        public RelayCommand AddItemCommand
        {
            get
            {
                if (_addItemCommand == null)
                {
                    _addItemCommand = new RelayCommand(ExecutedAddItemCommand);
                }

                return _addItemCommand;
            }
        }

        /// <summary>
        /// Executed the add command.
        /// </summary>
        /// <param name="param">The parameter.</param>
        public void ExecutedAddItemCommand(object param)
        {
            try
            {
                // A new continuous run gets the active scenario and the first group of each kind,
                // null where the project has none, then a unique name and start and end dates from
                // the storm, all before it enters the project collection, where the filtered view
                // picks it up.
                RunGroupContinuousOtthymo ro = new RunGroupContinuousOtthymo();
                ro.Scenario = Scenario.ActiveScenario;
                ro.RainGroup = VO3.BusinessObjects.Project.ActiveProject.RainGroups.FirstOrDefault();
                ro.TemperatureGroup = VO3.BusinessObjects.Project.ActiveProject.TemperatureGroups.FirstOrDefault();
                ro.EvaporationGroup = VO3.BusinessObjects.Project.ActiveProject.EvaporationGroups.FirstOrDefault();
                ro.GroundwaterGroup = VO3.BusinessObjects.Project.ActiveProject.GroundwaterGroups.FirstOrDefault();
                ro.FlowGroup = VO3.BusinessObjects.Project.ActiveProject.FlowGroups.FirstOrDefault();
                ro.WaterQuality = VO3.BusinessObjects.Project.ActiveProject.WaterQualitys.FirstOrDefault();
                ro.SetUniqueRunName();
                ro.SetStartEndDateFromStorm();
                VO3.BusinessObjects.Project.ActiveProject.RunGroups.Add(ro);
            }
            catch (Exception ex)
            {
                // Failures here are only logged; the user sees no message.
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Gets the Command for delete the selected item
        /// </summary>
        public RelayCommand DeleteItemCommand
        {
            get
            {
                if (_deleteItemCommand == null)
                {
                    _deleteItemCommand = new RelayCommand(ExecutedDeleteCommand, CanExecuteDeleteCommand);
                }

                return _deleteItemCommand;
            }
        }

        /// <summary>
        /// Executed the delete command.
        /// </summary>
        /// <param name="param">The parameter.</param>
        public void ExecutedDeleteCommand(object param)
        {
            try
            {
                // The parameter is expected to be the list of selected items; anything else, or
                // null, does nothing, and items that aren't RunGroup are skipped.
                IList selectedRunGroups = param as IList;
                if (selectedRunGroups == null)
                    return;

                // ToList takes a snapshot first, since removing a run from the project can change
                // the selection list being iterated.
                foreach (RunGroup cr in selectedRunGroups.OfType<RunGroup>().ToList())
                {
                    Project.ActiveProject.RunGroups.Remove(cr);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Check whether delete command can be executed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <returns>Boolean value</returns>
        public bool CanExecuteDeleteCommand(object sender)
        {
            // Enabled only for a non-null parameter holding at least one item.
            return sender != null && ((IList)sender).Count > 0;
        }

        /// <summary>
        /// Gets the Command for setting with storm date range
        /// </summary>
        public RelayCommand SetSimulationPeriodCommand
        {
            get
            {
                if (_setSimulationPeriodCommand == null)
                {
                    _setSimulationPeriodCommand = new RelayCommand(ExecutedSetSimulationPeriodCommand);
                }

                return _setSimulationPeriodCommand;
            }
        }

        /// <summary>
        /// Executed the Set Simulation Period Command.
        /// </summary>
        /// <param name="param">The parameter.</param>
        public void ExecutedSetSimulationPeriodCommand(object param)
        {
            try
            {
                IList selectedRunGroups = param as IList;
                if (selectedRunGroups == null)
                    return;

                // Each selected run group resets its own start and end dates from the storm; runs
                // not selected are left alone.
                foreach (RunGroup r in selectedRunGroups.OfType<RunGroup>().ToList())
                {
                    r.SetStartEndDateFromStorm();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Gets the Command for setting up simulation engine
        /// </summary>
        public RelayCommand SetupSimulationEngineCommand
        {
            get
            {
                if (_setupSimulationEngineCommand == null)
                {
                    // The command parameter is ignored; the engine editor is modal, so this blocks
                    // until it closes.
                    _setupSimulationEngineCommand = new RelayCommand(param => ExecutedSetupSimulationEngineCommand());
                }

                return _setupSimulationEngineCommand;
            }
        }

        /// <summary>
        /// Shows Simulation Engine Editor dialog.
        /// </summary>
        public void ExecutedSetupSimulationEngineCommand()
        {
            try
            {
                SimulationEngineEditor ef = new SimulationEngineEditor();
                ef.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Gets the Command for clear simulation results
        /// </summary>
        public RelayCommand ClearResultsCommand
        {
            get
            {
                if (_clearResultsCommand == null)
                {
                    _clearResultsCommand = new RelayCommand(ExecutedClearResultsCommand);
                }

                return _clearResultsCommand;
            }
        }

        /// <summary>
        /// Executed the Results Command.
        /// </summary>
        /// <param name="param">The parameter.</param>
        public void ExecutedClearResultsCommand(object param)
        {
            try
            {
                // Only Yes clears; No and Cancel both leave results untouched.
                if (MessageBox.Show(Resources.SIMULATIONSETUP_Q_CLEARRESULTS, VO3.VO3Main.MainForm.Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Clearing covers the scenario's detailed and summary output and every run in
                    // the view, selected or not.
                    Scenario.ActiveScenario.OutputDetailed = null;
                    Scenario.ActiveScenario.OutputSummary = null;
                    foreach (RunGroup r in RunGroups.OfType<RunGroup>())
                    {
                        r.ClearSimulationResults();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// IDataErrorInfo lookup where an empty string means valid. A null or empty column name
        /// asks for object-level checks and adds the no-run-selected message; run errors are added
        /// for any column name. Example: run R1 valid and run R2 with error E gives R2 and a
        /// newline, then E.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                StringBuilder validationBuilder = new StringBuilder();

                if (string.IsNullOrEmpty(columnName))
                {
                    if (!HasSelectedRuns)
                        validationBuilder.AppendLine(Properties.Resources.SIMULATIONSETUP_E_NORUNSELECTED);
                }

                // Each run's name goes on its own line, followed by its error text as given, with
                // no newline added after it.
                foreach (RunGroup r in RunGroups.OfType<RunGroup>())
                {
                    string error = r.Error;
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        validationBuilder.AppendLine(r.Name);
                        validationBuilder.Append(error);
                    }
                }

                // Check whether Flow group is selected.
                if (string.IsNullOrEmpty(columnName) || columnName == "FlowGroups")
                {
                    // Example: flow groups exist, the scenario has a ReadHyd, and one selected
                    // continuous run has no FlowGroup; the no-flow message is added once however
                    // many selected runs lack one, and unselected runs are ignored.
                    if (IsFlowRequired)
                    {
                        if (RunGroups.OfType<RunGroupContinuousOtthymo>().Where(x => x.IsSelected).Any(f => f.FlowGroup == null))
                            validationBuilder.Append(Properties.Resources.SIMULATIONSETUP_E_NOFLOWSELECTED + Environment.NewLine);
                    }
                }

                return validationBuilder.ToString();
            }
        }
        #endregion

    }
}
