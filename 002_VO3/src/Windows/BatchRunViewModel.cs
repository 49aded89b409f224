/*
 * Presents the active project's run groups for the active scenario so they can be selected, added,
 * deleted and cleared, and reports their validation errors. All reads and bulk actions go through
 * the filtered RunGroups view, so run groups of other scenarios are never counted, selected,
 * cleared or validated here, while add and delete change the project's own collection directly.
 * The commands are built lazily and cached. Every handler logs exceptions at debug level and
 * swallows them instead of letting them reach the UI.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using VALRENO.Common;
using StormLibrary.BusinessObjects;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using ThirdParty.Logger;
using WaterQuality = VO3.BusinessObjects.Data.WaterQuality;

namespace VO3.Windows
{
    public class BatchRunViewModel : ViewModelBase, System.ComponentModel.IDataErrorInfo
    {
        public BatchRunViewModel()
        {
            // The view wraps the project's collection rather than copying it, so it shows the
            // project's own run group objects.
            RunGroups = new ListCollectionView(Project.ActiveProject.RunGroups);
            // Assigning CustomSort makes this comparer decide the view's order in place of any
            // SortDescriptions.
            RunGroups.CustomSort = new NaturalComparer();
            // The view keeps only RunGroup items whose Scenario is the scenario active at the
            // moment the filter is evaluated.
            RunGroups.Filter = foo =>
            {
                return foo is RunGroup && (foo as RunGroup).Scenario == Scenario.ActiveScenario;
            };
        }

        #region Public Properties
        public ListCollectionView RunGroups { get; set; }
        /// <summary>
        /// Looks only at runs visible in the filtered view and returns false when the view is
        /// empty.
        /// </summary>
        public bool HasSelectedRuns
        {
            get 
            {
                foreach (RunGroup rg in RunGroups.OfType<RunGroup>())
                {
                    if (rg.IsSelected)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        public bool AllChecked
        {
            get
            {
                // True when no visible run is unselected, which makes it true for an empty view as
                // well.
                return RunGroups.OfType<RunGroup>().Where(item => item.IsSelected == false).FirstOrDefault() == null;
            }

            set
            {
                // Sets the flag on every visible run, leaving runs of other scenarios unchanged.
                foreach (RunGroup item in RunGroups.OfType<RunGroup>())
                {
                    item.IsSelected = value;
                }
            }
        }
        public ObservableCollection<WaterQuality> WaterQualitys
        {
            get
            {
                // A new collection is built on every read, so changes made to it never reach the
                // project's list.
                ObservableCollection<WaterQuality> newWQList = new ObservableCollection<WaterQuality>
                    (Project.ActiveProject.WaterQualitys);
                // The leading null gives a bound list an empty choice ahead of the project's
                // entries: two project entries yield three items, null first.
                newWQList.Insert(0, null);

                return newWQList;
            }
        }
        #endregion

        #region Add Item
        private RelayCommand _addItemCommand;
        public RelayCommand AddItemCommand
        {
            get
            {
                if (_addItemCommand == null)
                {
                    _addItemCommand = new RelayCommand(new Action<object>(ExecutedAddItemCommand));
                }

                return _addItemCommand;
            }
        }

        public void ExecutedAddItemCommand(object param)
        {
            try
            {
                //Add
                RunGroupOtthymo rg = new RunGroupOtthymo();
                rg.Scenario = Scenario.ActiveScenario;
                rg.RainGroup = Project.ActiveProject.RainGroups.FirstOrDefault();
                rg.WaterQuality = Project.ActiveProject.WaterQualitys.FirstOrDefault();
                // The name is made unique before the run is added, so the collection never holds
                // it under a clashing name.
                rg.SetUniqueRunName();

                Project.ActiveProject.RunGroups.Add(rg);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }                      
        #endregion

        #region Delete Item
        private RelayCommand _deleteItemCommand;
        public RelayCommand DeleteItemCommand
        {
            get
            {
                if (_deleteItemCommand == null)
                {
                    _deleteItemCommand = new RelayCommand(new Action<object>(ExecutedDeleteCommand),
                        new Predicate<object>(CanExecuteDeleteCommand));
                }
                return _deleteItemCommand;
            }
        }

        public void ExecutedDeleteCommand(object param)
        {
            try
            {
                // Anything that is not a list, such as a single item, is ignored without effect.
                System.Collections.IList items = param as System.Collections.IList;
                if (items == null)
                {
                    return;
                }
                // Non-RunGroup entries are skipped, and the list is copied first so removing runs
                // cannot change the sequence being looped over.
                foreach (RunGroup rg in items.OfType<RunGroup>().ToList())
                {
                    Project.ActiveProject.RunGroups.Remove(rg);
                }
            }
            catch (Exception ex)
            {
               Logger.Log.Debug(ex);
            }
        }

        public bool CanExecuteDeleteCommand(object sender)
        {
            // Enabled only for a non-null list holding at least one entry.
            return (sender != null) && (((System.Collections.IList)sender).Count > 0);
        }
        #endregion

        #region Clear Results
        private VALRENO.Common.RelayCommand _clearResultsCommand;
        public VALRENO.Common.RelayCommand ClearResultsCommand
        {
            get
            {
                if (_clearResultsCommand == null)
                {
                    _clearResultsCommand = new VALRENO.Common.RelayCommand(new Action<object>(ExecutedClearResultsCommand));
                }

                return _clearResultsCommand;
            }
        }
        public void ExecutedClearResultsCommand(object param)
        {
            try
            {
                // Only Yes clears; No and Cancel both leave the results in place.
                if (MessageBox.Show(Properties.Resources.SIMULATIONSETUP_Q_CLEARRESULTS,
                    VO3Main.MainForm.Title,
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Scenario-level output is cleared before each visible run's results, so
                    // results of runs in other scenarios are kept.
                    Scenario.ActiveScenario.OutputDetailed = null;
                    Scenario.ActiveScenario.OutputSummary = null;

                    foreach (RunGroup rg in RunGroups.OfType<RunGroup>())
                    {
                        rg.ClearSimulationResults();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
	    #endregion

        #region IDataErrorInfo Members
        /// <summary>
        /// An empty or null column name asks for the whole object's error, which is the only case
        /// that adds the no-selection message. Per-run errors are added for every column name. Each
        /// erring run contributes its name on one line followed by its error text; for example, no
        /// selection and run R1 with error E give the no-run message, R1 and E in turn. An empty
        /// result means no errors.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                if (string.IsNullOrEmpty(columnName) && !HasSelectedRuns)
                {
                    sb.AppendLine(Properties.Resources.SIMULATIONSETUP_E_NORUNSELECTED);
                }

                foreach (RunGroup rg in RunGroups.OfType<RunGroup>())
                {
                    string error = rg.Error;
                    if (string.IsNullOrWhiteSpace(error))
                    {
                        continue;
                    }

                    sb.AppendLine(rg.Name);
                    // Append adds no line break, so the next run's name starts right after this
                    // text unless the error ends with one.
                    sb.Append(error);
                }

                return sb.ToString();
            }
        }
        #endregion
    }
}
