/*
 * A WPF view model that drives the storm library explorer: it turns toolbar commands, menu
 * operations and drag-and-drop gestures into edits on the library tree held by
 * StormLibrary.Singleton and its DBContext, and copies storms or water quality data into the model
 * Project. Most handlers resolve a target group or gauge from the clicked item, may collect input
 * through a modal dialog owned by the library window, attach the new object, and then call
 * NotifyNewItem. NotifyNewItem raises OnNewLibraryItemAdded and refreshes the HasChanges binding,
 * which reads the shared context's change state. Most failures are caught and written to the debug
 * log rather than rethrown.
 */
using VALRENO;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using StormLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;
using ThirdParty.Controls;
using ThirdParty.Logger;

namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// Data context for the library window; it inherits StormLibraryBase and implements
    /// IDropTarget, so the GongSolutions drag-and-drop handler calls DragOver while an item hovers
    /// and Drop when it is released over a tree node.
    /// </summary>
    public class StormLibraryViewModel : StormLibraryBase, IDropTarget
    {
        #region Private field
        /// <summary>
        /// Backing store for SelectedItem; ExecuteLibraryOperation runs every operation against
        /// this value, so the view must set it before a menu operation is dispatched.
        /// </summary>
        private StormLibraryBase _selectedItem;
        /// <summary>
        /// Owner for every modal dialog opened by the handlers below, so each dialog stays in front
        /// of the library window while it runs.
        /// </summary>
        private Window _libraryWindow;
        #endregion

        #region public construction/destruction
        /// <summary>
        /// The window passed in is kept only as the owner of later dialogs; Areas and all command
        /// objects are built once here and their properties have private setters.
        /// </summary>
        public StormLibraryViewModel(Window libraryWindow)
        {
            _libraryWindow = libraryWindow;
            // Areas is a view over the singleton's TopGroups collection; OnRemove counts its
            // entries to refuse deleting the last top group, and refreshTopGroups replaces it with
            // a new view.
            Areas = new ListCollectionView(StormLibrary.Singleton.TopGroups);

            // Parameterless commands act on the whole library; the generic ones receive the
            // clicked tree item as their command parameter and pass it straight to the matching
            // handler.
            SaveAsCommand = new DelegateCommand(OnSaveAs);

            ImportCommand = new DelegateCommand(OnImport);
            
            SaveCommand = new DelegateCommand(OnSave);

            // RemoveCommand and the generic add commands below take the clicked item, which may be
            // null when nothing is selected; each handler checks the type or null itself.
            RemoveCommand = new DelegateCommand<StormLibraryBase>(OnRemove);

            AddTopGroupCommand = new DelegateCommand(OnAddTopGroup);
            AddSubGroupCommand = new DelegateCommand<StormLibraryBase>(OnAddSubGroup);
            AddRainGaugeCommand = new DelegateCommand<StormLibraryBase>(OnAddRainGauge);
            AddFlowGaugeCommand = new DelegateCommand<StormLibraryBase>(OnAddFlowGauge);
            AddTemperatureGaugeCommand = new DelegateCommand<StormLibraryBase>(OnAddTemperatureGauge);
            AddEvaporationGaugeCommand = new DelegateCommand<StormLibraryBase>(OnAddEvaporationGauge);
            AddGroundwaterGaugeCommand = new DelegateCommand<StormLibraryBase>(OnAddGroundwaterGauge);
            AddIDFCurveCommand = new DelegateCommand<StormLibraryBase>(OnAddIDFCurve);
            AddIDFCommand = new DelegateCommand<StormLibraryBase>(OnAddIDF);
            AddDesignStormManualInputCommand = new DelegateCommand<StormLibraryBase>(OnAddDesignStormManualInput);
            AddMonitoredStormManualInputCommand = new DelegateCommand<StormLibraryBase>(OnAddMonitoredStormManualInput);

            // File and dialog based additions: each of these handlers first finds a gauge or group
            // from the given item, then reads data through a dialog before attaching it.
            AddMonitoredStormFromDataCurrentCommand = new DelegateCommand<StormLibraryBase>(OnAddMoniteredStormFromDataCurrent);
            AddMonitoredFlowFromFileCommand = new DelegateCommand<StormLibraryBase>(OnAddMonitoredFlowFromFile);
            AddMonitoredTemperatureFromFileCommand = new DelegateCommand<StormLibraryBase>(OnAddMoniteredTemperatureFromFile);
            AddMonitoredEvaporationFromFileCommand = new DelegateCommand<StormLibraryBase>(OnAddMoniteredEvaporationFromFile);
            AddMonitoredGroundwaterFromFileCommand = new DelegateCommand<StormLibraryBase>(OnAddMoniteredGroundwaterFromFile);

            AddMASSDesignStormFromFileCommand = new DelegateCommand<StormLibraryBase>(OnAddMASSDesignStormFromFile);
            ReadDesignStormFromFileCommand = new DelegateCommand<StormLibraryBase>(OnReadDesignStormFromFile);
            AddChicagoCommand = new DelegateCommand<StormLibraryBase>(OnAddChicagoInGroup);
            AddChicagosFromIDFGroupCommand = new DelegateCommand<StormLibraryBase>(OnAddChicagoFromIDFGroup);
            ImportMonitoredStormFromDataCurrentCommand = new DelegateCommand<StormLibraryBase>(OnImportMonitoredStormFromDataCurrent);

            // Export chooses its file dialog and output format from the runtime type of the item.
            ExportCommand = new DelegateCommand<StormLibraryBase>(OnExport);

            Add2RainGroupCommand = new DelegateCommand<StormLibraryBase>(OnAdd2RainGroup);

            AddWaterQualityManualInputCommand = new DelegateCommand<StormLibraryBase>(OnAddWaterQualityManualInput);

            // Help takes the item so onHelp can pick a topic that matches its type.
            HelpCommand = new DelegateCommand<StormLibraryBase>(onHelp);
        }


        /// <summary>
        /// Asks the shared library context to announce its change state; when AddNotifyChangeEvent
        /// has been called, the resulting HasChanges notification is relayed to this view model's
        /// bindings. Handlers call it after edits so the save button state follows the context.
        /// </summary>
        private void updateHasChangeProperty()
        {
            StormLibrary.Singleton.DBContext.NotifyChange();
        }

        /// <summary>
        /// Relays the context's HasChanges notification as this view model's own, which is what
        /// HasChanges bindings on the window listen to. Each call adds another handler, so calling
        /// it more than once raises the notification more than once.
        /// </summary>
        public void AddNotifyChangeEvent()
        {
            StormLibrary.Singleton.DBContext.PropertyChanged += (s, e) =>
            {
                // Only the HasChanges property is forwarded; other property changes on the context
                // are ignored here.
                if (e.PropertyName.Equals("HasChanges"))
                {
                    OnPropertyChanged("HasChanges");
                }
            };
        }

        /// <summary>
        /// Dispatches a menu operation to its handler, using SelectedItem as the target in every
        /// case; the rain argument is not read by any case. Several handlers, such as Duplicate,
        /// the SCS and AES generators, batch reading, scenario gauges and the SWMHYMO export, have
        /// no command property and are reached through this switch.
        /// </summary>
        public void ExecuteLibraryOperation(LibraryOperationType operation, RainGroup rain)
        {
            switch (operation)
            {
                case LibraryOperationType.AddSubGroup:
                    OnAddSubGroup(this.SelectedItem);
                    break;
                case LibraryOperationType.AddRainGauge:
                    OnAddRainGauge(this.SelectedItem);
                    break;
                case LibraryOperationType.AddTemperatureGauge:
                    OnAddTemperatureGauge(this.SelectedItem);
                    break;
                case LibraryOperationType.AddFlowGauge:
                    OnAddFlowGauge(this.SelectedItem);
                    break;
                case LibraryOperationType.AddEvaporationGauge:
                    OnAddEvaporationGauge(this.SelectedItem);
                    break;
                case LibraryOperationType.AddGroundwaterGauge:
                    OnAddGroundwaterGauge(this.SelectedItem);
                    break;
                case LibraryOperationType.AddIDF:
                    OnAddIDF(this.SelectedItem);

                    break;
                case LibraryOperationType.AddIDFCurve:
                    OnAddIDFCurve(this.SelectedItem);
                    break;
                case LibraryOperationType.AddMonitoredStormFromDataCurrent:
                    OnAddMoniteredStormFromDataCurrent(this.SelectedItem);
                    break;
                case LibraryOperationType.AddMonitoredFlowFromFile:
                    OnAddMonitoredFlowFromFile(this.SelectedItem);
                    break;
                case LibraryOperationType.AddMonitoredTemperatureFromFile:
                    OnAddMoniteredTemperatureFromFile(this.SelectedItem);
                    break;
                case LibraryOperationType.AddMonitoredEvaporationFromFile:
                    OnAddMoniteredEvaporationFromFile(this.SelectedItem);
                    break;
                case LibraryOperationType.AddMonitoredGroundwaterFromFile:
                    OnAddMoniteredGroundwaterFromFile(this.SelectedItem);
                    break;
                case LibraryOperationType.AddMASSDesignStormFromFile:
                    OnAddMASSDesignStormFromFile(this.SelectedItem);
                    break;
                case LibraryOperationType.ImportMonitoredStormFromDataCurrent:
                    OnImportMonitoredStormFromDataCurrent(this.SelectedItem);
                    break;
                case LibraryOperationType.ReadDesignStormFromSingleFile:
                    OnReadDesignStormFromFile(this.SelectedItem);
                    break;
                case LibraryOperationType.ReadDesignStormFromMultipleFiles:
                    OnReadDesignStormFromFileBatch(this.SelectedItem);
                    break;
                case LibraryOperationType.Remove:
                    OnRemove(this.SelectedItem);
                    break;
                case LibraryOperationType.Export:
                    OnExport(this.SelectedItem);
                    break;
                case LibraryOperationType.Duplicate:
                    OnDuplicate(this.SelectedItem);
                    break;
                case LibraryOperationType.AddtoExistingGroup:
                    OnAdd2RainGroup(this.SelectedItem);
                    break;
                case LibraryOperationType.AddChicagoInGroup:
                    OnAddChicagoInGroup(this.SelectedItem);
                    break;
                case LibraryOperationType.AddSCSFromIDF:
                    OnAddSCSFromIDFGroup(this.SelectedItem);
                    break;
                case LibraryOperationType.AddAESFromIDF:
                    OnAddAESFromIDFGroup(this.SelectedItem);
                    break;
                case LibraryOperationType.AddChicagoFromIDF:
                    OnAddChicagoFromIDFGroup(this.SelectedItem);
                    break;
                case LibraryOperationType.AddDesignStormManualInput:
                    OnAddDesignStormManualInput(this.SelectedItem);
                    break;
                case LibraryOperationType.AddMonitoredStormManualInput:
                    OnAddMonitoredStormManualInput(this.SelectedItem);
                    break;
                case LibraryOperationType.AddRainGaugetoScenario:
                    OnAddRainGaugetoScenario(this.SelectedItem);
                    break;
                case LibraryOperationType.ExportToSWMHYMOHourlyAES:
                    onExportToSWMHYMOHourlyAES(this.SelectedItem);
                    break;
                case LibraryOperationType.AddtoModelAutomatically:
                    OnAdd2RainGroupAutomatically(this.SelectedItem);
                    break;
                case LibraryOperationType.AddWaterQualityToModel:
                    OnAddWaterQualityToModel(this.SelectedItem);
                    break;
                default:
                    // Any LibraryOperationType value without a case here throws
                    // NotImplementedException to the caller, since this method has no catch of its
                    // own.
                    throw new NotImplementedException();
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// SelectedItem in the library grid/tree
        /// </summary>
        public StormLibraryBase SelectedItem
        {
            get { return _selectedItem; }
            // Selecting a StormLibraryItem also expands it, so the tree opens the node the user
            // picked; other StormLibraryBase values are stored without that side effect.
            set
            {
                _selectedItem = value;
                if (_selectedItem is StormLibraryItem)
                {
                    (_selectedItem as StormLibraryItem).IsExpanded = true;
                }
            }
        }
        #endregion

        #region Commands

        public DelegateCommand ImportCommand { get; private set; }

        public DelegateCommand SaveAsCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }

        /// <summary>
        /// RemoveCommand handles both library items and IDF curves; see OnRemove for the rules that
        /// block a removal.
        /// </summary>
        public DelegateCommand<StormLibraryBase> RemoveCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> ExportCommand { get; private set; }
        public DelegateCommand AddTopGroupCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddSubGroupCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddRainGaugeCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddTemperatureGaugeCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddEvaporationGaugeCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddGroundwaterGaugeCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddIDFCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddIDFCurveCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddDesignStormManualInputCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddMonitoredStormManualInputCommand { get; private set; }

        public DelegateCommand<StormLibraryBase> AddMonitoredStormFromDataCurrentCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddMonitoredFlowFromFileCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddMonitoredTemperatureFromFileCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddMonitoredEvaporationFromFileCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddMonitoredGroundwaterFromFileCommand { get; private set; }
        
        public DelegateCommand<StormLibraryBase> AddMASSDesignStormFromFileCommand { get; private set; }

        public DelegateCommand<StormLibraryBase> AddChicagoCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddChicagosFromIDFGroupCommand { get; private set; }

        public DelegateCommand<StormLibraryBase> ReadDesignStormFromFileCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> ImportMonitoredStormFromDataCurrentCommand { get; private set; }

        public DelegateCommand<StormLibraryBase> Add2RainGroupCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> HelpCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddWaterQualityManualInputCommand { get; private set; }
        public DelegateCommand<StormLibraryBase> AddFlowGaugeCommand { get; private set; }
        #endregion
        /// <summary>
        /// Shows a help topic chosen by the runtime type of the item; a null item, or a type
        /// outside the listed families, opens the general StormLibrary topic.
        /// </summary>
        private void onHelp(StormLibraryBase item)
        {
            if (item == null)
            {
                HelpProvider.ShowHelp("StormLibrary_helpfile");
            }
            else
            {
                // Equals or IsSubclassOf together match the type itself or any subclass, the same
                // as an "is" test.
                Type t = item.GetType();
                // The checks run in order and the first match wins, so a type that matched several
                // families would get the topic of the earliest one listed.
                if (t.Equals(typeof(IDFCurve)) || t.IsSubclassOf(typeof(IDFCurve)))
                {
                    HelpProvider.ShowHelp("IDFCurve_helpfile");
                }
                else if (t.Equals(typeof(IDFGroup)) || t.IsSubclassOf(typeof(IDFGroup)))
                {
                    HelpProvider.ShowHelp("IDFGroup_helpfile");
                }
                else if (t.Equals(typeof(DesignStormManualInput)) || t.IsSubclassOf(typeof(DesignStormManualInput)))
                {
                    HelpProvider.ShowHelp("manualinput_helpfile");
                }
                else if (t.Equals(typeof(DesignStormRead)) || t.IsSubclassOf(typeof(DesignStormRead)))
                {
                    HelpProvider.ShowHelp("readin_helpfile");
                }
                else if (t.Equals(typeof(DesignStormChicago)) || t.IsSubclassOf(typeof(DesignStormChicago)))
                {
                    HelpProvider.ShowHelp("chicago_helpfile");
                }
                else if (t.Equals(typeof(DesignStormMass)) || t.IsSubclassOf(typeof(DesignStormMass)))
                {
                    HelpProvider.ShowHelp("mass_helpfile");
                }
                else
                {
                    HelpProvider.ShowHelp("StormLibrary_helpfile");
                }
            }
        }

        /// <summary>
        /// Adds each storm to the model with its own new rain group and a new run group for the
        /// current Scenario, then saves the model once and lists the storm names. A null or empty
        /// list returns without touching the Project.
        /// </summary>
        void AddStorms2Model(List<IStorm> storms)
        {
            if (storms == null || storms.Count == 0) return;
            StringBuilder names = new StringBuilder();
            names.AppendLine();
            foreach (IStorm s in storms)
            {
                // Each storm gets a rain group named after it, with a description that records it
                // was created automatically for that storm.
                RainGroup rg = new RainGroup(s.Name, "Automatically created for design storm " + s.Name);
                Project.RainGroups.Add(rg);
                s.Add2RainGroup(Project.Type, rg);

                RunGroupOtthymo runGroup = new RunGroupOtthymo();
                runGroup.Scenario = Scenario;
                runGroup.RainGroup = rg;
                // The run group takes the storm's name only when no run in the Project has that
                // name yet; otherwise SetUniqueRunName picks one. Example: storms "A" and "A" in
                // one call: the first run is named "A", and because that run is added before the
                // second pass, the second one goes through SetUniqueRunName.
                if (Project.RunGroups.Where((rrg) => rrg.Name.Equals(s.Name)).Count() == 0)
                {
                    runGroup.Name = s.Name;
                }
                else
                {
                    runGroup.SetUniqueRunName();
                }
                // The run group is added inside the loop, so later storms in the same call see it
                // in the name check above.
                Project.RunGroups.Add(runGroup);

                names.AppendLine(s.Name);
            }
            // One SaveChanges covers all groups and runs created in the loop; an exception before
            // this point leaves them unsaved in the model context.
            Project.DBContext.SaveChanges();
            // The count shown is storms.Count, and names starts with a blank line so the list
            // appears below the sentence.
            MessageBox.Show(string.Format("{0} desing storms has been added to model: {1}", storms.Count, names), StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);

        }


        /// <summary>
        /// Sends the selected storm, or the storms directly inside a selected group, to the model
        /// without asking which rain group to use; any exception is only logged.
        /// </summary>
        private void OnAdd2RainGroupAutomatically(StormLibraryBase item)
        {
            try
            {
                List<IStorm> storms = getStormsFromItem(item);

                // The empty-selection message is shown before the Project check, so it appears
                // even when no model is open.
                if (storms.Count == 0)
                {
                    MessageBox.Show("No storm is found. Please choose a storm or a storm group and try again. ", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                };

                // Without an open model project nothing is added and no message is shown.
                if (Project == null) return;

                AddStorms2Model(storms);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Adds the selected storms to a rain group of the model chosen through RainGroupWindow; a
        /// WaterQuality item is redirected to the water quality path instead.
        /// </summary>
        private void OnAdd2RainGroup(StormLibraryBase item)
        {
            try
            {
                // Water quality records are not storms, so they go to OnAddWaterQualityToModel and
                // skip the rain group dialog entirely.
                if (item is WaterQuality)
                {
                    OnAddWaterQualityToModel(item);
                    return;
                }

                // Storm collection is the same as in the automatic path: the item itself if it is
                // a storm, plus any storms directly under it when it is a collection.
                List<IStorm> storms = getStormsFromItem(item);

                if(storms.Count == 0)
                {
                    MessageBox.Show("No storm is found. Please choose a storm or a storm group and try again. ", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                };

                if (Project == null) return;

                // initialize new window
                RainGroupWindow groupWindow = new RainGroupWindow(Project, storms);
                // The dialog gets the Project and the storm list; only a true result continues, so
                // closing or cancelling it changes nothing.
                groupWindow.Owner = _libraryWindow;
                if (groupWindow.ShowDialog() == true)
                {
                    // The automatic choice in the dialog hands over to AddStorms2Model, which
                    // creates one rain group and run per storm and saves on its own.
                    if(groupWindow.IsCreateNewRainGroupAutomatic)
                    {
                        AddStorms2Model(storms);
                        return;
                    }

                    RainGroup existingGroup = null;
                    // The dialog either names a new rain group, which is created here with an
                    // empty description and added to the Project, or returns an existing one.
                    if (groupWindow.IsCreateNewRainGroup)
                    {
                        // add new rain group to project
                        existingGroup = new RainGroup(groupWindow.NewRainGroupName, "");
                        Project.RainGroups.Add(existingGroup);
                    }
                    else
                    {
                        existingGroup = groupWindow.RainGroup;
                    }
                    // The chosen rain group is expanded only while it holds fewer than 20 storms,
                    // so large groups stay collapsed. Example: 19 storms expands it, 20 does not;
                    // the count is taken before the new storms are added.
                    if (existingGroup.Storms.Count < 20)
                    {
                        existingGroup.IsExpanded = true;
                    }
                    // add rain to project
                    foreach (IStorm s in storms)
                    {
                        // Each storm is added on its own; the first failure shows its message and
                        // returns before SaveChanges, so storms added earlier in the loop stay in
                        // the model context unsaved by this call.
                        try
                        {
                            s.Add2RainGroup(Project.Type, existingGroup);
                        }
                        catch (Exception exc)
                        {
                            MessageBox.Show(exc.Message, StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                    }
                    // Saves the model context once after every storm was added to the rain group.
                    Project.DBContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Collects storms from a tree item: the item itself when it is an IStorm, plus the
        /// immediate IStorm children when it is an IDFGroupCollection. Nested collections are not
        /// searched, and a null item yields an empty list.
        /// </summary>
        private List<IStorm> getStormsFromItem(StormLibraryBase item)
        {
            List<IStorm> storms = new List<IStorm>();
            if (item is IStorm)
            {
                storms.Add(item as IStorm);
            }

            // Both tests can match the same item, in which case the item comes first in the list
            // followed by its child storms.
            if (item is IDFGroupCollection)
            {
                foreach (StormLibraryItem si in (item as IDFGroupCollection).Items)
                {
                    if (si is IStorm)
                    {
                        storms.Add(si as IStorm);
                    }
                }
            }
            return storms;
        }

        /// <summary>
        /// Writes the whole library to a new database file chosen by the user, first offering to
        /// save pending changes.
        /// </summary>
        private void OnSaveAs()
        {
            try
            {
                // Cancel aborts the whole operation, Yes saves the current context first, and No
                // goes on to SaveAs without saving.
                if (HasChanges)
                {
                    MessageBoxResult result = MessageBox.Show("Do you want to save changes before the operation?", StormLibrary.LibraryName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                    else if (result == MessageBoxResult.Yes)
                    {
                        StormLibrary.Singleton.DBContext.SaveChanges();
                    }
                }

                // The suggested file name carries a 14-digit local timestamp from year down to
                // seconds, so repeated saves do not propose the same name.
                string exportFileName = getExportLibraryDatabaseFile(string.Format("VO_Storm_Library_{0:yyyyMMddHHmmss}", DateTime.Now));
                // An empty name means the dialog was cancelled; this early return, like the Cancel
                // above, also skips the HasChanges refresh at the end.
                if (string.IsNullOrEmpty(exportFileName))
                {
                    return;
                }
                StormLibrary.Singleton.SaveAs(exportFileName);
                MessageBox.Show(string.Format("The library is saved successfully to \n{0}.", exportFileName), StormLibrary.LibraryName);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            // Runs after success or after a logged exception, since it sits outside the try block.
            updateHasChangeProperty();
        }
        
        /// <summary>
        /// Imports items from another library database into this one, selects the first new item
        /// and reports what was added.
        /// </summary>
        private void OnImport()
        {
            try
            {
                string fileName = getImportLibraryDatabaseFile();
                
                // Returning here still runs the finally block, so the cursor is reset to the arrow
                // even though it was never set to wait.
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                Mouse.OverrideCursor = Cursors.Wait;
                // Import returns only the items that were added; items already present in the
                // library are not in this collection.
                ObservableCollection<StormLibraryItem> importedItems = StormLibrary.Singleton.Import(fileName);
                // An empty result means the file was read but every item was already in the
                // library.
                if (importedItems.Count == 0)
                {
                    MessageBox.Show("The given library is read successfully but no new item is added as they already exist in the library.", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // The first imported item is expanded and announced so the tree scrolls to it;
                    // the count check above keeps First from running on an empty list.
                    StormLibraryItem firstNewItem = importedItems.First();
                    if (firstNewItem != null)
                    {
                        firstNewItem.IsExpanded = true;
                        NotifyNewItem(firstNewItem);
                    }
                    StringBuilder info = new StringBuilder();
                    // More than ten items are reported as counts per type, ten or fewer by name.
                    // Example: 12 items with 2 groups and 10 design storms gives "2 groups" and
                    // "10 design storms"; 3 items list each name under its type heading.
                    if (importedItems.Count > 10)
                    {

                        // Each type line is added only when its count is above zero, so empty
                        // categories are left out of the message.
                        if (importedItems.OfType<Group>().Count() > 0)
                        {
                            info.AppendLine(string.Format("{0} groups", importedItems.OfType<Group>().Count()));
                        }
                        if (importedItems.OfType<RainGauge>().Count() > 0)
                        {
                            info.AppendLine(string.Format("{0} rain gauges", importedItems.OfType<RainGauge>().Count()));
                        }

                        if (importedItems.OfType<IDFGroup>().Count() > 0)
                        {
                            info.AppendLine(string.Format("{0} IDF groups", importedItems.OfType<IDFGroup>().Count()));
                        }
                        if (importedItems.OfType<DesignStorm>().Count() > 0)
                        {
                            info.AppendLine(string.Format("{0} design storms", importedItems.OfType<DesignStorm>().Count()));
                        }
                        if (importedItems.OfType<MonitoredStorm>().Count() > 0)
                        {
                            info.AppendLine(string.Format("{0} monitored storms", importedItems.OfType<MonitoredStorm>().Count()));
                        }

                            MessageBox.Show(string.Format("{0} items are imported into the library, including \n\n{1}", importedItems.Count, info.ToString()), StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        // Short lists print each name indented with a tab under a heading per
                        // type.
                        if (importedItems.OfType<Group>().Count() > 0)
                        {
                            info.AppendLine("Group:");
                            foreach (Group g in importedItems.OfType<Group>())
                            {
                                info.AppendLine(string.Format("\t{0}", g.Name));
                            }
                        }
                        if (importedItems.OfType<RainGauge>().Count() > 0)
                        {
                            info.AppendLine("Rain Gauge:");
                            foreach (RainGauge rg in importedItems.OfType<RainGauge>())
                            {
                                info.AppendLine(string.Format("\t{0}", rg.Name));
                            }
                        }

                        if (importedItems.OfType<IDFGroup>().Count() > 0)
                        {
                            info.AppendLine("IDF Group:");
                            foreach (IDFGroup ig in importedItems.OfType<IDFGroup>())
                            {
                                info.AppendLine(string.Format("\t{0}", ig.Name));
                            }
                        }
                        if (importedItems.OfType<DesignStorm>().Count() > 0)
                        {
                            info.AppendLine("Design Storm:");
                            foreach (DesignStorm ds in importedItems.OfType<DesignStorm>())
                            {
                                info.AppendLine(string.Format("\t{0}", ds.Name));
                            }
                        }
                        if (importedItems.OfType<MonitoredStorm>().Count() > 0)
                        {
                            info.AppendLine("Monitored Storm:");
                            foreach (MonitoredStorm ms in importedItems.OfType<MonitoredStorm>())
                            {
                                info.AppendLine(string.Format("\t{0}", ms.Name));
                            }
                        }
                        MessageBox.Show("The following item(s) are imported into the library. \n\n" + info.ToString(), StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            finally
            {
                // The cursor reset is in finally so it happens even when the import throws.
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            // Skipped by the early return for a cancelled file dialog, because that return leaves
            // the method before reaching this line.
            updateHasChangeProperty();
        }
        
        /// <summary>
        /// Saves all pending library changes through the shared context and reports success; a
        /// failure is logged and reported as a warning instead of being rethrown.
        /// </summary>
        private void OnSave()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                StormLibrary.Singleton.DBContext.SaveChanges();
                MessageBox.Show("All changes have been saved to the library.", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                MessageBox.Show("Something wrong happens during saving. Changes couldn't be saved", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            finally
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            // Runs after both success and failure, so the save button reflects whatever the
            // context still holds.
            updateHasChangeProperty();
        }

        /// <summary>
        /// Removes a library item or an IDF curve after confirmation, moving the tree's focus to a
        /// neighbouring node first. Change detection is switched off for the duration and restored
        /// in finally.
        /// </summary>
        private void OnRemove(StormLibraryBase item)
        {
            try
            {
                // Automatic change detection is disabled during the removal, and the finally block
                // turns it back on even when a guard below returns early.
                StormLibrary.Singleton.DBContext.Configuration.AutoDetectChangesEnabled = false;
                StormLibraryBase removedItem = item;
                if (removedItem != null)
                {
                    if (removedItem is StormLibraryItem)
                    {
                        // Only a Yes answer removes; No and Cancel both leave the item in place.
                        // The warning about children is added when the item is a collection that
                        // still has items.
                        if (MessageBox.Show(string.Format("Are you sure you want to remove {0}?", (removedItem as StormLibraryItem).Name)
                        + (removedItem is IDFGroupCollection && (removedItem as IDFGroupCollection).Items.Count > 0 ? " All children items will also be removed. " : ""),
                        StormLibrary.LibraryName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            if (removedItem is Group)
                            {
                                Group g = removedItem as Group;
                                // A top group has no parent, so it is removed through its own
                                // Remove call rather than through a parent group.
                                if (g.IsTopGroup)
                                {
                                    ListCollectionView lc = this.Areas as ListCollectionView;
                                    // The last remaining top group cannot be removed, so the
                                    // library keeps at least one top group shown in Areas.
                                    if (lc != null && lc.Count == 1)
                                    {
                                        MessageBox.Show("This group is the only one in the library. It can't be removed. ", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                                        return;
                                    }
                                    // The loop keeps the last top group in Areas that is not the
                                    // one being removed. Example: with top groups A, B and C,
                                    // removing B selects C and removing C selects B.
                                    Group nextUsedGroup = null;
                                    foreach (object go in Areas)
                                    {
                                        if (g.Equals(go)) continue;
                                        nextUsedGroup = go as Group;
                                    }
                                    if (nextUsedGroup != null)
                                    {
                                        nextUsedGroup.IsExpanded = true;
                                        NotifyNewItem(nextUsedGroup);
                                    }
                                    // The neighbouring group is announced before Remove so the
                                    // tree already has a valid node to move to.
                                    g.Remove();
                                    updateHasChangeProperty();
                                }
                                else
                                {
                                    // A subgroup is removed through its parent, which is expanded
                                    // and announced first so focus lands on it.
                                    g.ParentGroup.IsExpanded = true;
                                    NotifyNewItem(g.ParentGroup);
                                    g.ParentGroup.RemoveGroup(g, true);
                                    updateHasChangeProperty();
                                }
                            }
                            else
                            {
                                // Any other library item is removed through its own Remove, after
                                // its parent group, when there is one, is expanded and selected.
                                Group parentGroup = (removedItem as StormLibraryItem).getParentGroup();
                                if (parentGroup != null)
                                {
                                    parentGroup.IsExpanded = true;
                                    NotifyNewItem(parentGroup);
                                }
                                (removedItem as StormLibraryItem).Remove();
                                updateHasChangeProperty();
                            }
                        }
                    }
                    else if (removedItem is IDFCurve)
                    {
                        IDFCurve c = (removedItem as IDFCurve);
                        // An IDF group must keep at least one curve, so its only curve cannot be
                        // removed. This branch is reached only when the item is not a
                        // StormLibraryItem.
                        if (c.IDFGroup.NumberOfCurves == 1)
                        {
                            MessageBox.Show("This IDF curve is the only one in the IDF group. It can't be removed. ", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                        // The prompt names the curve by its return period, for example "10-yr",
                        // and by its IDF group's name.
                        if (MessageBox.Show(string.Format("Are you sure you want to remove IDF curve: {0}-yr in IDF Group: {1}?", c.ReturnPeriod, c.IDFGroup.Name),
                            StormLibrary.LibraryName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            NotifyNewItem(c.IDFGroup);
                            c.IDFGroup.RemoveIDFCurve(c);
                            updateHasChangeProperty();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            finally
            {
                // Restored here so a failure or early return never leaves the context with change
                // detection off.
                StormLibrary.Singleton.DBContext.Configuration.AutoDetectChangesEnabled = true;
                updateHasChangeProperty();
            }
        }

        /// <summary>
        /// Exports a single library item to a file whose format follows the item's type and the
        /// extension the user picks; items that are not StormLibraryItem are ignored.
        /// </summary>
        private void OnExport(StormLibraryBase item)
        {
            StormLibraryItem _item = item as StormLibraryItem;
            if (_item != null)
            {
                string filename;
                // Both branches build the same name, the trimmed item name, which the save dialog
                // proposes.
                if(item is MonitoredTemperature || item is MonitoredEvaporation || item is MonitoredFlow)
                {
                    filename = string.Format("{0}", _item.Name.Trim());
                }
                else
                {
                    filename = string.Format("{0}", _item.Name.Trim());
                }
                string exportFileName = string.Empty;
                // DesignStorm is tested before MonitoredStorm, so a type matching both would use
                // the design storm dialog; items of no listed type get the library database dialog
                // only.
                if (item is DesignStorm)
                {
                    exportFileName = getExportDesignStormFile(filename);
                }
                else if (item is MonitoredStorm)
                {
                    exportFileName = getExportMonitoredStormFile(filename);
                }
                else if (item is MonitoredTemperature)
                {
                    exportFileName = getExportMonitoredTemperatureFile(filename);
                }
                else if (item is MonitoredFlow)
                {
                    exportFileName = getExportMonitoredFlowFile(filename);
                }
                else if (item is MonitoredEvaporation)
                {
                    exportFileName = getExportMonitoredEvaporationFile(filename);
                }
                else
                {
                    exportFileName = getExportLibraryDatabaseFile(filename);
                }

                // An empty name means the save dialog was cancelled, so nothing is written and no
                // message appears.
                if (string.IsNullOrEmpty(exportFileName))
                {
                    return;
                }
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    // The export type tests mirror the dialog choice above, but the writer is
                    // chosen again from the extension of the name actually returned.
                    if (item is DesignStorm)
                    {
                        FileInfo fi = new FileInfo(exportFileName);
                        // The extension is lower-cased and matched by substring, so ".CSV" is
                        // treated as csv. A design storm goes to CSV, STM or a library database,
                        // and any other extension falls back to CSV.
                        if (fi.Extension.ToLower().Contains("csv"))
                        {
                            (item as DesignStorm).Export2CSV(exportFileName);
                        }
                        else if (fi.Extension.ToLower().Contains("stm"))
                        {
                            (item as DesignStorm).Export2STM(exportFileName);
                        }
                        else if (fi.Extension.ToLower().Contains("db"))
                        {
                            // A db extension writes the single item into a library database file
                            // through the static StormLibrary.Export.
                            StormLibrary.Export(exportFileName, item);
                        }
                        else  //  always export other extension to csv
                        {
                            (item as DesignStorm).Export2CSV(exportFileName);
                        }
                    }
                    else if (item is MonitoredStorm)
                    {
                        // Monitored storms support CSV, AES and database export; any other
                        // extension is written as CSV.
                        FileInfo fi = new FileInfo(exportFileName);
                        if (fi.Extension.ToLower().Contains("csv"))
                        {
                            (item as MonitoredStorm).Export2CSV(exportFileName);
                        }
                        else if (fi.Extension.ToLower().Contains("aes"))
                        {
                            (item as MonitoredStorm).ExportAESFile(exportFileName);
                        }
                        else if (fi.Extension.ToLower().Contains("db"))
                        {
                            StormLibrary.Export(exportFileName, item);
                        }
                        else  //  always export other extension to csv
                        {
                            (item as MonitoredStorm).Export2CSV(exportFileName);
                        }
                    }
                    else if (item is DataWithTimeStampCollection)
                    {
                        // Other time-stamped data supports AES and database export; any other
                        // extension is written as AES.
                        FileInfo fi = new FileInfo(exportFileName);
                        if (fi.Extension.ToLower().Contains("aes"))
                        {
                            (item as DataWithTimeStampCollection).ExportAESFile(exportFileName);
                        }
                        else if (fi.Extension.ToLower().Contains("db"))
                        {
                            StormLibrary.Export(exportFileName, item);
                        }
                        else  //  always export other extension to aes
                        {
                            (item as DataWithTimeStampCollection).ExportAESFile(exportFileName);
                        }
                    }
                    else
                    {
                        // Items of any other type can only be exported as a library database.
                        StormLibrary.Export(exportFileName, item);
                    }
                    // Reached only when the writer returned without throwing; write failures show
                    // the rights warning instead.
                    MessageBox.Show("Export Succsessfully!", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                    MessageBox.Show("Something is wrong when trying to write the data! Please check if you have rights to the given file.", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                finally
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Writes a monitored storm in the hourly SWMHYMO AES layout; other item types return
        /// without a message.
        /// </summary>
        private void onExportToSWMHYMOHourlyAES(StormLibraryBase item)
        {
            MonitoredStorm storm = item as MonitoredStorm;
            if (storm == null) return;

            // The save dialog proposes the storm name with "_SWMHYMO" appended and filters on
            // *.123 files, while "aes" is the default extension passed to the dialog.
            string file = getFile("aes", "AES File (*.123) | *.123", true, storm.Name + "_SWMHYMO");
            if (!string.IsNullOrWhiteSpace(file))
            {
                try
                {
                    // A write failure is logged and reported as a warning; a blank path from a
                    // cancelled dialog skips the export.
                    storm.ExportSWMHYMOAESHourlyFile(file);
                    MessageBox.Show("Export Succsessfully!", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                    MessageBox.Show("Something is wrong when trying to write the data! Please check if you have rights to the given file.", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Copies a design storm or water quality record into its own parent group and names the
        /// copy with " Copy" appended; no try block is used here, so an exception reaches the
        /// caller of ExecuteLibraryOperation.
        /// </summary>
        private void OnDuplicate(StormLibraryBase item)
        {
            if (item is DesignStorm)
            {
                Group parentGroup = item.getParentGroup();
                if (parentGroup != null)
                {
                    // The parent group builds the copy from the source storm; the copy's name is
                    // then set, so "Storm 5yr" becomes "Storm 5yr Copy". Items without a parent
                    // group are not duplicated.
                    DesignStorm newStorm = parentGroup.AddDesignStorm(item as DesignStorm, true);
                    newStorm.Name = (item as DesignStorm).Name + " Copy";
                    NotifyNewItem(newStorm);
                }
            }
            else if (item is WaterQuality)
            {
                // A water quality record with no land use rows is not duplicated.
                if (((item as WaterQuality).WaterQualityLandUse).Count() <= 0) return;
                Group parentGroup = item.getParentGroup();
                if (parentGroup != null)
                {
                    WaterQuality wq = parentGroup.AddWaterQuality(item as WaterQuality, true);
                    wq.Name = (item as WaterQuality).Name + " Copy";
                    NotifyNewItem(wq);
                }

            }
        }
        /// <summary>
        /// Raised by NotifyNewItem with the item the tree should show and select after an add, move
        /// or removal.
        /// </summary>
        public event NewLibraryItemAddedEventHandler OnNewLibraryItemAdded;

        /// <summary>
        /// Finds the group an add operation should target: the item itself when it is a Group, else
        /// its parent group, which is expanded so the new child is visible. Null input, or an item
        /// without a parent, returns null and callers then do nothing.
        /// </summary>
        private Group getGroupFromItem(StormLibraryBase item)
        {
            if (item == null)
            {
                return null;
            }
            if (item is Group)
            {
                return item as Group;
            }
            else
            {
                Group group = item.getParentGroup();
                if (group != null)
                {
                    group.IsExpanded = true;
                }
                return group;
            }
        }
        /// <summary>
        /// Creates a new top level group through the shared context and selects it; failures are
        /// only logged.
        /// </summary>
        private void OnAddTopGroup()
        {
            try
            {

                // The context creates and registers the group; because Areas wraps TopGroups, the
                // new group shows up in the tree through that collection.
                Group newGroup = StormLibrary.Singleton.DBContext.AddNewGroup();
                
                newGroup.IsExpanded = true;
                NotifyNewItem(newGroup);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Adds an empty subgroup under the group resolved from the item, expanding both parent and
        /// child so the new node is visible and selected.
        /// </summary>
        private void OnAddSubGroup(StormLibraryBase item)
        {
            try
            {
                Group group = getGroupFromItem(item);
                if (group != null)
                {
                    group.IsExpanded = true;
                    // The parent group creates the child itself and returns it; nothing happens
                    // when no group could be resolved.
                    Group newGroup = group.AddNewGroup();
                    newGroup.IsExpanded = true;
                    NotifyNewItem(newGroup);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Adds a new rain gauge to the resolved group and selects it; the group's AddNewRainGauge
        /// creates the gauge and returns it for the notification.
        /// </summary>
        private void OnAddRainGauge(StormLibraryBase item)
        {
            try
            {
                Group group = getGroupFromItem(item);
                if (group != null)
                {
                    group.IsExpanded = true;
                    NotifyNewItem(group.AddNewRainGauge());
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Same pattern as OnAddRainGauge, creating a temperature gauge in the resolved group.
        /// </summary>
        private void OnAddTemperatureGauge(StormLibraryBase item)
        {
            try
            {
                Group group = getGroupFromItem(item);
                if (group != null)
                {
                    group.IsExpanded = true;
                    NotifyNewItem(group.AddNewTemperatureGauge());
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Same pattern, creating an evaporation gauge in the resolved group.
        /// </summary>
        private void OnAddEvaporationGauge(StormLibraryBase item)
        {
            try
            {
                Group group = getGroupFromItem(item);
                if (group != null)
                {
                    group.IsExpanded = true;
                    NotifyNewItem(group.AddNewEvaporationGauge());
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Same pattern, creating a groundwater gauge in the resolved group.
        /// </summary>
        private void OnAddGroundwaterGauge(StormLibraryBase item)
        {
            try
            {
                Group group = getGroupFromItem(item);
                if (group != null)
                {
                    group.IsExpanded = true;
                    NotifyNewItem(group.AddNewGroundwaterGauge());
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Same pattern, creating a flow gauge in the resolved group.
        /// </summary>
        private void OnAddFlowGauge(StormLibraryBase item)
        {
            try
            {
                Group group = getGroupFromItem(item);
                if (group != null)
                {
                    group.IsExpanded = true;
                    NotifyNewItem(group.AddNewFlowGauge());
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Creates a new IDF group inside the clicked collection, or inside the item's group, after
        /// the user names it in NewIDFGroupWindow.
        /// </summary>
        private void OnAddIDF(StormLibraryBase item)
        {
            try
            {
                // The item is used directly when it is itself an IDF group collection; otherwise
                // its group from getGroupFromItem is used, which is also such a collection.
                IDFGroupCollection 
                    group = item as IDFGroupCollection;
                if (group == null)
                {
                    group = getGroupFromItem(item);
                }
                if (group != null)
                {
                    // The dialog receives the item as a RainGauge, which is null for any other
                    // item type.
                    NewIDFGroupWindow window = new NewIDFGroupWindow(item as RainGauge);
                    window.Owner = _libraryWindow;
                    window.ShowDialog();
                    // A false dialog result leaves the tree unchanged; the name and the UsingABC
                    // choice from the dialog are passed to AddNewIDF.
                    if (window.DialogResult == false) return;
                    group.IsExpanded = true;
                    IDFGroup idf = group.AddNewIDF(window.GivenName, window.UsingABC);
                    idf.IsExpanded = true;
                    NotifyNewItem(idf);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Adds a new curve to an IDF group found from the clicked item: the group itself, a
        /// curve's group, or an IDF group found by walking up from the item's collection.
        /// </summary>
        private void OnAddIDFCurve(StormLibraryBase item)
        {
            try
            {
                IDFGroup group = item as IDFGroup;
                if (group == null)
                {
                    if (item is IDFCurve)
                    {
                        group = (item as IDFCurve).IDFGroup;
                    }
                    else
                    {
                        // A MonitoredStorm starts the search at its rain gauge instead of its
                        // parent group; other non-collection items start at their parent group.
                        IDFGroupCollection collection = item as IDFGroupCollection;
                        if (collection == null)
                        {
                            collection = item.getParentGroup();
                            if (item is MonitoredStorm)
                            {
                                MonitoredStorm ms = item as MonitoredStorm;
                                collection = ms.RainGauge;
                            }
                        }
                        // Climbs parent groups until one holds at least one IDF group. Example: a
                        // storm whose own group has none but whose grandparent has two stops at
                        // the grandparent; reaching the top without a match returns without adding
                        // anything.
                        while (collection != null && collection.IDFGroups.Count == 0)
                        {
                            collection = collection.getParentGroup();
                        }
                        if (collection == null)
                        {
                            return;
                        }
                        collection.IsExpanded = true;
                        // With one IDF group in the collection it is used directly; with several
                        // the user picks one in IDFGroupSelectionWindow, and cancelling leaves
                        // group null so no curve is added.
                        if (collection.IDFGroups.Count == 1)
                        {
                            group = collection.IDFGroups.First();
                        }
                        else
                        {
                            IDFGroupSelectionWindow window = new IDFGroupSelectionWindow(collection);
                            window.Owner = _libraryWindow;
                            if (window.ShowDialog() == true)
                            {
                                group = window.SelectedIDFGroup;
                            }
                        }
                    }
                }
                if (group != null)
                {
                    group.IsExpanded = true;
                    // The IDF group creates the curve and returns it so the tree can select it.
                    NotifyNewItem(group.AddNewIDFCurve());
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Adds a rain gauge to the current Scenario at this library gauge's longitude and
        /// latitude.
        /// </summary>
        private void OnAddRainGaugetoScenario(StormLibraryBase item)
        {
            RainGauge rg = item as RainGauge;
            if (rg == null)
            {
                return;
            }
            // Both coordinates must have values; a missing one gives a warning and nothing is
            // added.
            if (!rg.Longitude.HasValue || !rg.Latitude.HasValue)
            {
                MessageBox.Show("The longitude or latitude is empty!", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // With no Scenario set the call does nothing, silently.
            if (Scenario == null)
            {
                return;
            }
            try
            {
                // Errors from the Scenario are shown to the user as a warning, not logged.
                Scenario.AddRainGauge(rg.Longitude.Value, rg.Latitude.Value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        
        /// <summary>
        /// Creates an empty manual-input design storm in the resolved group and selects it.
        /// </summary>
        private void OnAddDesignStormManualInput(StormLibraryBase item)
        {
            try
            {
                Group group = getGroupFromItem(item);
                if (group != null)
                {
                    DesignStormManualInput storm = new DesignStormManualInput();
                    // The new storm starts with one time series row at time 0 with amount 0, so
                    // its table is never empty when first shown.
                    storm.MappedDesignStormTimeSeries.Add(new DesignStormTimeSeries(){ DateTime = 0, Amount = 0, DesignStormManualInput = storm });
                    storm.Group = group;
                    // The storm's Group is set before AddNewDesignStorm so both sides of the link
                    // point at each other.
                    group.AddNewDesignStorm(storm);
                    group.IsExpanded = true;
                    NotifyNewItem(storm);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        
        /// <summary>
        /// Adds a monitored storm to a rain gauge; the item must be the gauge itself, and any other
        /// selection only shows an explanatory message.
        /// </summary>
        private void OnAddMonitoredStormManualInput(StormLibraryBase item)
        {
            try
            {
                RainGauge group = item as RainGauge;
                if (group != null)
                {
                    // The gauge creates the storm and returns it; HasChanges is refreshed twice,
                    // once inside NotifyNewItem and once here.
                    MonitoredStorm storm = group.AddNewMoniteredStorm();
                    NotifyNewItem(storm);
                    updateHasChangeProperty();
                }
                else
                {
                    MessageBox.Show("Monitored storm is attached to a rain gauge. Please choose a rain gauge in the Library Explorer to add a monitored storm.",
                        StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Reads several design storm files in one pass and adds each readable one to the resolved
        /// group as a DesignStormRead.
        /// </summary>
        private void OnReadDesignStormFromFileBatch(StormLibraryBase item)
        {
            try
            {
                Group group = getGroupFromItem(item);
                if (group != null)
                {
                    // A cancelled dialog yields an empty array, which ends the operation without
                    // any message.
                    string[] fileNames = getDesignStormFiles();
                    if (fileNames == null || fileNames.Length == 0)
                    {
                        return;
                    }

                    DesignStormRead firstNewItem = null;
                    StringBuilder names = new StringBuilder();
                    int count = 0;
                    foreach (string fileName in fileNames)
                    {
                        DesignStormRead storm = new DesignStormRead();
                        storm.FilePath = fileName;
                        // The time series is read from FilePath before anything else; a file that
                        // yields no rows is skipped and not counted.
                        storm.calculateTimeSeries();
                        if (storm.DesignStormTimeSeries.Count == 0)
                        {
                            continue;
                        }
                        // Each storm takes its name from its file name, so files with the same
                        // name in different folders give storms with the same name.
                        storm.setNameAsFileName();
                        
                        // The read rows in DataCollection are stored as the storm's time series
                        // before it is attached to the group.
                        storm.SaveTimeSeries(storm.DataCollection);
                        storm.Group = group;
                        group.AddNewDesignStorm(storm);
                        if (firstNewItem == null)
                        {
                            firstNewItem = storm;
                        }
                        names.AppendLine(storm.Name);
                        count++;
                    }
                    // Only the first storm added is selected, so the tree jumps to the start of
                    // the batch.
                    if (firstNewItem != null)
                    {
                        group.IsExpanded = true;
                        NotifyNewItem(firstNewItem);
                    }

                    // Example: choosing 5 files where 2 produce no rows reports "3 storm files are
                    // read" followed by the three names.
                    if (count > 0)
                    {
                        MessageBox.Show(string.Format("{0} storm files are read. {1}{2}", count, Environment.NewLine, names), StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show("No storm file is read. Please check the storm files.", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Reads one design storm through NewReadDesignStormWindow, which returns the finished
        /// storm; it is then stored and attached to the resolved group.
        /// </summary>
        private void OnReadDesignStormFromFile(StormLibraryBase item)
        {
            try
            {
                Group group = getGroupFromItem(item);
                if (group != null)
                {
                    NewReadDesignStormWindow window = new NewReadDesignStormWindow();
                    window.Owner = _libraryWindow;
                    if (window.ShowDialog() == true)
                    {
                        DesignStormRead storm = window.ReadStorm;
                        // The dialog's rows are saved as the storm's time series before the storm
                        // joins the group.
                        storm.SaveTimeSeries(storm.DataCollection);
                        storm.Group = group;
                        group.AddNewDesignStorm(storm);
                        group.IsExpanded = true;
                        NotifyNewItem(storm);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Adds a MASS design storm to the group first and then lets the user fill it in
        /// NewMassDesignStormWindow; a false dialog result rolls the addition back.
        /// </summary>
        private void OnAddMASSDesignStormFromFile(StormLibraryBase item)
        {
            try
            {
                Group group = getGroupFromItem(item);
                if (group != null)
                {
                    // The storm is attached before the dialog opens because the dialog edits this
                    // instance in place.
                    DesignStormMass storm = new DesignStormMass();
                    storm.Group = group;
                    group.AddNewDesignStorm(storm);
                    group.IsExpanded = true;
                    NotifyNewItem(storm);

                    NewMassDesignStormWindow window = new NewMassDesignStormWindow(storm);
                    window.Owner = _libraryWindow;
                    // On a false result the mass curve rows are rejected before the storm itself,
                    // then the storm is detached from the group and the group is selected again.
                    if (window.ShowDialog() == false)
                    {
                        // ToList takes a copy of the series first, so rejecting entries cannot
                        // disturb the loop over the storm's own collection.
                        foreach (MassCurveSeries series in storm.MassCurveSeries.ToList())
                        {
                            StormLibrary.Singleton.DBContext.RejectAdds(series);
                        }
                        StormLibrary.Singleton.DBContext.RejectAdds(storm);
                        group.RemoveDesignStorm(storm, false);
                        NotifyNewItem(group);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }


        /// <summary>
        /// Adds a monitored storm read from a file to a rain gauge found from the item: the storm's
        /// gauge, the gauge itself, or the first rain gauge in the item's group.
        /// </summary>
        private void OnAddMoniteredStormFromDataCurrent(StormLibraryBase item)
        {
            try
            {
                RainGauge rainGauge = null;
                if (item is MonitoredStorm)
                {
                    rainGauge = (item as MonitoredStorm).RainGauge;
                }
                else if (item is RainGauge)
                {
                    rainGauge = item as RainGauge;
                }
                else
                {
                    // For other items the first rain gauge of the resolved group is used; a group
                    // without rain gauges leads to the message below.
                    Group group = getGroupFromItem(item);
                    if (group != null && group.RainGauges.Count > 0)
                    {
                        group.IsExpanded = true;
                        rainGauge = group.RainGauges.First();
                    }
                }
                if (rainGauge != null)
                {
                    NewReadMonitoredDesignStormWindow window = new NewReadMonitoredDesignStormWindow();
                    window.Owner = _libraryWindow;
                    // Only a true dialog result adds the storm; its rows are saved as the time
                    // series before it is linked to the gauge.
                    if (window.ShowDialog() == true)
                    {
                        MonitoredStorm mm = window.MointoredStorm;
                        mm.SaveTimeSeries(mm.DataCollection);
                        mm.RainGauge = rainGauge;
                        rainGauge.AddNewMoniteredStorm(mm);
                        rainGauge.IsExpanded = true;
                        NotifyNewItem(mm);
                    }
                }
                else
                {
                    // Shown when no rain gauge could be found for the selection.
                    MessageBox.Show("To add a new monitored storm, please choose a rain gauage.", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Same pattern as the rain gauge case, for flow data: the gauge comes from a
        /// MonitoredFlow, a FlowGauge, or the first flow gauge of the item's group, and
        /// NewReadMonitoredFlowWindow supplies the data.
        /// </summary>
        private void OnAddMonitoredFlowFromFile(StormLibraryBase item)
        {
            try
            {
                FlowGauge fg = null;
                if (item is MonitoredFlow)
                {
                    fg = (item as MonitoredFlow).FlowGauge;
                }
                else if (item is FlowGauge)
                {
                    fg = item as FlowGauge;
                }
                else
                {
                    Group group = getGroupFromItem(item);
                    if (group != null && group.FlowGauges.Count > 0)
                    {
                        group.IsExpanded = true;
                        fg = group.FlowGauges.First();
                    }
                }
                if (fg != null)
                {
                    NewReadMonitoredFlowWindow window = new NewReadMonitoredFlowWindow();
                    window.Owner = _libraryWindow;
                    if (window.ShowDialog() == true)
                    {
                        MonitoredFlow mf = window.MonitoredFlow;
                        mf.SaveTimeSeries(mf.DataCollection);
                        mf.FlowGauge = fg;
                        fg.AddNewFlow(mf);
                        fg.IsExpanded = true;
                        NotifyNewItem(mf);
                    }
                }
                else
                {
                    MessageBox.Show("To add a new flow data, please choose a Flow gauage.", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Same pattern for temperature data, resolving a TemperatureGauge and reading through
        /// NewReadMonitoredTemperatureWindow.
        /// </summary>
        private void OnAddMoniteredTemperatureFromFile(StormLibraryBase item)
        {
            try
            {
                TemperatureGauge tg = null;
                if (item is MonitoredTemperature)
                {
                    tg = (item as MonitoredTemperature).TemperatureGauge;
                }
                else if (item is TemperatureGauge)
                {
                    tg = item as TemperatureGauge;
                }
                else
                {
                    Group group = getGroupFromItem(item);
                    if (group != null && group.TemperatureGauges.Count > 0)
                    {
                        group.IsExpanded = true;
                        tg = group.TemperatureGauges.First();
                    }
                }
                if (tg != null)
                {
                    NewReadMonitoredTemperatureWindow window = new NewReadMonitoredTemperatureWindow();
                    window.Owner = _libraryWindow;
                    if (window.ShowDialog() == true)
                    {
                        MonitoredTemperature mt = window.MointoredTemperature;
                        mt.SaveTimeSeries(mt.DataCollection);
                        mt.TemperatureGauge = tg;
                        tg.AddNewMoniteredTemperature(mt);
                        tg.IsExpanded = true;
                        NotifyNewItem(mt);
                    }
                }
                else
                {
                    MessageBox.Show("To add a new monitored temperature, please choose a temperature gauage.", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Same pattern for groundwater data, resolving a GroundwaterGauge and reading through
        /// NewReadMonitoredGroundwaterWindow.
        /// </summary>
        private void OnAddMoniteredGroundwaterFromFile(StormLibraryBase item)
        {
            try
            {
                GroundwaterGauge gg = null;
                if (item is MonitoredGroundwater)
                {
                    gg = (item as MonitoredGroundwater).GroundwaterGauge;
                }
                else if (item is GroundwaterGauge)
                {
                    gg = item as GroundwaterGauge;
                }
                else
                {
                    Group group = getGroupFromItem(item);
                    if (group != null && group.GroundwaterGauges.Count > 0)
                    {
                        group.IsExpanded = true;
                        gg = group.GroundwaterGauges.First();
                    }
                }
                if (gg != null)
                {
                    NewReadMonitoredGroundwaterWindow window = new NewReadMonitoredGroundwaterWindow();
                    window.Owner = _libraryWindow;
                    if (window.ShowDialog() == true)
                    {
                        MonitoredGroundwater mg = window.MonitoredGroundwater;
                        mg.SaveTimeSeries(mg.DataCollection);
                        mg.GroundwaterGauge = gg;
                        gg.AddNewMoniteredGroundwater(mg);
                        gg.IsExpanded = true;
                        NotifyNewItem(mg);
                    }
                }
                else
                {
                    MessageBox.Show("To add a new groundwater elevation, please choose a groundwater gauage.", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Same pattern for evaporation data, resolving an EvaporationGauge and reading through
        /// NewReadMonitoredEvaporationWindow.
        /// </summary>
        private void OnAddMoniteredEvaporationFromFile(StormLibraryBase item)
        {
            try
            {
                EvaporationGauge eg = null;
                if (item is MonitoredEvaporation)
                {
                    eg = (item as MonitoredEvaporation).EvaporationGauge;
                }
                else if (item is EvaporationGauge)
                {
                    eg = item as EvaporationGauge;
                }
                else
                {
                    Group group = getGroupFromItem(item);
                    if (group != null && group.EvaporationGauges.Count > 0)
                    {
                        group.IsExpanded = true;
                        eg = group.EvaporationGauges.First();
                    }
                }
                if (eg != null)
                {
                    NewReadMonitoredEvaporationWindow window = new NewReadMonitoredEvaporationWindow();
                    window.Owner = _libraryWindow;
                    if (window.ShowDialog() == true)
                    {
                        MonitoredEvaporation me = window.MonitoredEvaporation;
                        me.SaveTimeSeries(me.DataCollection);
                        me.EvaporationGauge = eg;
                        eg.AddNewMoniteredEvaporation(me);
                        eg.IsExpanded = true;
                        NotifyNewItem(me);
                    }
                }
                else
                {
                    MessageBox.Show("To add a new monitored evaporation, please choose a rain gauage.", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Reads a CSV file into the selected monitored storm; other item types return at once.
        /// This handler has no try block, so read errors reach the caller.
        /// </summary>
        private void OnImportMonitoredStormFromDataCurrent(StormLibraryBase item)
        {
            MonitoredStorm monitoredStorm = item as MonitoredStorm;
            if (monitoredStorm != null)
            {
                string fileName = getDataCurrentFile();
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }
                // ReadCSV loads the file into the storm's DataCollection, and SaveTimeSeries then
                // stores those rows as its time series.
                monitoredStorm.ReadCSV(fileName);
                monitoredStorm.SaveTimeSeries(monitoredStorm.DataCollection);
                updateHasChangeProperty();
            }
        }
        /// <summary>
        /// Generates SCS Type II design storms from every usable curve of an IDF group and places
        /// them in a new sibling group named after the settings.
        /// </summary>
        private void OnAddSCSFromIDFGroup(StormLibraryBase item)
        {
            try
            {
                IDFGroup group = item as IDFGroup;
                if (group == null) return;

                NewSCSWindow window = new NewSCSWindow();
                window.Owner = _libraryWindow;
                window.ShowDialog();
                // A false dialog result stops before any group is created.
                if (window.DialogResult == false) return;
                Group destiniationGroup = group.getParentGroup();
                // Example: IDF group "North" with 24 hours and a 10 minute step gives the group
                // name "North - SCS Type II - 24hr - 10min".
                string groupName = string.Format("{0} - SCS Type II - {1}hr - {2}min", group.Name, window.TotalDurationHour, window.TimeStepMinute);
                // A sibling group with exactly this name blocks the run, so running the same
                // settings twice does not create duplicate storms.
                if (destiniationGroup.Groups.Where((g) => g.Name.Equals(groupName)).Count() > 0)
                {
                    MessageBox.Show("The group " + groupName + " already exist. No new SCS Type II design storms are created.", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                // The new group is created under the IDF group's parent group, so the storms sit
                // beside the IDF group in the tree.
                Group newGroup = destiniationGroup.AddNewGroup(groupName);
                newGroup.Description = string.Format("Created on {0:yyyy-MM-dd} based on IDF Group {1} on {2:yyyy-MM-dd}", DateTime.Now, group.Name, DateTime.Now);
                // The IDF group builds the storms from the dialog's time step and total duration;
                // each is then linked to the new group and added.
                List<DesignStormSCS> scss = group.CreateSCSs(window.TimeStepMinute, window.TotalDurationHour);
                DesignStormSCS firstScs = null;
                foreach (DesignStormSCS scs in scss)
                {
                    if (firstScs == null)
                    {
                        firstScs = scs;
                    }
                    scs.Group = newGroup;
                    newGroup.AddNewDesignStorm(scs);
                }
                newGroup.IsExpanded = true;
                NotifyNewItem(newGroup);
                // The group is announced first and then the first storm, so the selection ends on
                // the first storm; with no storms created the second call passes null.
                NotifyNewItem(firstScs);

            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Same flow as the SCS generator, but the dialog supplies a region and duration and the
        /// IDF group builds AES storms from them.
        /// </summary>
        private void OnAddAESFromIDFGroup(StormLibraryBase item)
        {
            try
            {
                IDFGroup group = item as IDFGroup;
                if (group == null) return;

                NewAESWindow window = new NewAESWindow();
                window.Owner = _libraryWindow;
                window.ShowDialog();
                if (window.DialogResult == false) return;
                Group destiniationGroup = group.getParentGroup();
                // Example: IDF group "North", a region value R and 12 hours give "North - AES - R
                // - 12hr".
                string groupName = string.Format("{0} - AES - {1} - {2}hr", group.Name, window.Region, window.Duration);
                if (destiniationGroup.Groups.Where((g) => g.Name.Equals(groupName)).Count() > 0)
                {
                    MessageBox.Show("The group " + groupName + " already exist. No new AES design storms are created.", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                Group newGroup = destiniationGroup.AddNewGroup(groupName);
                newGroup.Description = string.Format("Created on {0:yyyy-MM-dd} based on IDF Group {1} on {2:yyyy-MM-dd}", DateTime.Now, group.Name, DateTime.Now);
                List<DesignStormAES> aess = group.CreateAESs(window.Region, window.Duration);
                DesignStormAES firstAes = null;
                foreach (DesignStormAES aes in aess)
                {
                    if (firstAes == null)
                    {
                        firstAes = aes;
                    }
                    aes.Group = newGroup;
                    newGroup.AddNewDesignStorm(aes);
                }
                newGroup.IsExpanded = true;
                NotifyNewItem(newGroup);
                NotifyNewItem(firstAes);

            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Same flow again for Chicago storms, with time step, total duration and peak ratio taken
        /// from NewChicagoWindow.
        /// </summary>
        private void OnAddChicagoFromIDFGroup(StormLibraryBase item)
        {
            try
            {
                IDFGroup group = item as IDFGroup;
                if (group == null) return;

                NewChicagoWindow window = new NewChicagoWindow();
                window.Owner = _libraryWindow;
                window.ShowDialog();
                if (window.DialogResult == false) return;
                Group destiniationGroup = group.getParentGroup();
                // Example: IDF group "North", 6 hours and a 5 minute step give "North - Chicagos -
                // 6hr - 5min"; the peak ratio is not part of the name.
                string groupName = string.Format("{0} - Chicagos - {1}hr - {2}min", group.Name, window.TotalDurationHour, window.TimeStepMinute);
                if (destiniationGroup.Groups.Where((g) => g.Name.Equals(groupName)).Count() > 0)
                {
                    MessageBox.Show("The group " + groupName + " already exist. No new Chicago design storms are created.", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                Group newGroup = destiniationGroup.AddNewGroup(groupName);
                newGroup.Description = string.Format("Created on {0:yyyy-MM-dd} based on IDF Group {1} on {2:yyyy-MM-dd}", DateTime.Now, group.Name, DateTime.Now);
                // The peak ratio is passed to the IDF group together with the step and duration
                // when it builds the storms.
                List<DesignStormChicago> chis = group.CreateChicagos(window.TimeStepMinute, window.TotalDurationHour, window.PeakRatio);
                DesignStormChicago firstChi = null;
                foreach (DesignStormChicago chi in chis)
                {
                    if (firstChi == null)
                    {
                        firstChi = chi;
                    }
                    chi.Group = newGroup;
                    newGroup.AddNewDesignStorm(chi);
                }
                newGroup.IsExpanded = true;
                NotifyNewItem(newGroup);
                NotifyNewItem(firstChi);

            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Adds a default Chicago design storm to the resolved group; the group creates it from the
        /// storm type and returns it for selection.
        /// </summary>
        private void OnAddChicagoInGroup(StormLibraryBase item)
        {
            try
            {
                Group group = getGroupFromItem(item);
                if (group != null)
                {
                    group.IsExpanded = true;
                    NotifyNewItem(group.AddNewDesignStorm(DesignStormType.Chicago));
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Builds a Chicago storm from one IDF curve: the curve must report valid A, B and C values
        /// and belong to an IDF group, otherwise null is returned.
        /// </summary>
        private DesignStormChicago createChicago(IDFCurve curve, DesignStormChicago template, Group destinationGroup)
        {
            if (curve != null && curve.isABCValid && curve.IDFGroup != null)
            {
                DesignStormChicago storm = null;
                if (destinationGroup == null)
                {
                    // Without a destination the storm goes to the group of the rain gauge that
                    // owns the curve's IDF group.
                    destinationGroup = curve.IDFGroup.RainGauge.Group;
                }
                if (destinationGroup != null)
                {
                    storm = destinationGroup.AddNewDesignStorm(DesignStormType.Chicago) as DesignStormChicago;
                }
                // A template copies time step, total duration and peak ratio into the new storm;
                // without one the storm keeps the values it was created with.
                if (template != null)
                {
                    storm.TimeStepMinute = template.TimeStepMinute;
                    storm.TotalDurationHour = template.TotalDurationHour;
                    storm.PeakRatio = template.PeakRatio;
                }
                storm.IDFCurve = curve;
                // The curve is linked before calculateTimeSeries runs, so the series is computed
                // from this curve's coefficients.
                storm.calculateTimeSeries();

                NotifyNewItem(storm);
                return storm;
            }
            return null;
        }

        /// <summary>
        /// Moves an IDF group between collections by detaching it from its source and attaching it
        /// to the destination; null arguments or an unchanged collection do nothing.
        /// </summary>
        private void OnMoveIDF(IDFGroup idf, IDFGroupCollection destinationCollection)
        {
            if (idf == null || destinationCollection == null) return;
            // The source is the IDF group's Group, or its RainGauge when it has no group.
            IDFGroupCollection source = idf.Group;
            if (source == null)
            {
                source = idf.RainGauge;
            }
            if (source.Equals(destinationCollection))
            {
                return;
            }
            if (source != null)
            {
                // The move pairs RemoveIDF with AddIDFOnly, the same detach-and-attach pattern
                // Drop uses for groups, storms and gauges.
                source.RemoveIDF(idf, false);
            }
            destinationCollection.AddIDFOnly(idf);
            updateHasChangeProperty();
            NotifyNewItem(idf);
        }

        /// <summary>
        /// Creates a water quality record in the resolved group, seeded with seven land use rows
        /// with preset TSS and TP values.
        /// </summary>
        private void OnAddWaterQualityManualInput(StormLibraryBase item)
        {
            try
            {
                Group group = getGroupFromItem(item);
                if (group != null)
                {
                    WaterQuality wq = new WaterQuality();
                    // Each preset row points back at the new record through both the WaterQuality
                    // reference and WaterQualityId, so they are linked before the record joins the
                    // group.
                    wq.WaterQualityLandUse = new ObservableCollection<WaterQualityLandUse>() 
                    {
                        new WaterQualityLandUse() { Name = "Paved Surface", TSS = 90, TP = 0.23, WaterQuality = wq, WaterQualityId = wq.Id },
                        new WaterQualityLandUse() { Name = "Roof", TSS = 7, TP = 0.09, WaterQuality = wq, WaterQualityId = wq.Id },
                        new WaterQualityLandUse() { Name = "LandScape Area", TSS = 100, TP = 0.32, WaterQuality = wq, WaterQualityId = wq.Id },
                        new WaterQualityLandUse() { Name = "Row Crop", TSS = 100, TP = 0.23, WaterQuality = wq, WaterQualityId = wq.Id },
                        new WaterQualityLandUse() { Name = "Open Space/Parks", TSS = 27, TP = 0.20, WaterQuality = wq, WaterQualityId = wq.Id },
                        new WaterQualityLandUse() { Name = "Forest", TSS = 55, TP = 0.23, WaterQuality = wq, WaterQualityId = wq.Id },
                        new WaterQualityLandUse() { Name = "Wetland", TSS = 13, TP = 0.81, WaterQuality = wq, WaterQualityId = wq.Id }
                    };
                    // GroupId and Group are set together so the record's key and reference agree
                    // before AddWaterQuality stores it.
                    wq.GroupId = group.Id;
                    wq.Group = group;
                    group.AddWaterQuality(wq);
                    group.IsExpanded = true;
                    NotifyNewItem(wq);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Copies a library water quality record into the model Project's own water quality type
        /// and saves the model; empty or non-water-quality items return at once.
        /// </summary>
        private void OnAddWaterQualityToModel(StormLibraryBase item)
        {
            if (!(item is WaterQuality)) return;
            if (((item as WaterQuality).WaterQualityLandUse).Count() <= 0) return;

            try
            {
                WaterQuality lib_wq = item as WaterQuality;
                // The model uses different classes from the library, so each land use row is
                // copied field by field into a new model record rather than shared.
                ObservableCollection<VO3.BusinessObjects.Data.WaterQualityLandUse> wqluc = new ObservableCollection<VO3.BusinessObjects.Data.WaterQualityLandUse>();
                VO3.BusinessObjects.Data.WaterQuality wq = new VO3.BusinessObjects.Data.WaterQuality()
                {
                    Name = lib_wq.Name,
                    WaterQualityLandUse = wqluc,
                };
                foreach (WaterQualityLandUse wqlu in lib_wq.WaterQualityLandUse)
                {
                    wqluc.Add(new VO3.BusinessObjects.Data.WaterQualityLandUse() { Name = wqlu.Name, TSS = wqlu.TSS, TP = wqlu.TP, WaterQualityId = wq.Id, WaterQuality = wq });
                }
                // When the Project already holds water quality data, the copy must have the same
                // number of land use rows as the first existing record and pass ValidateLandUse,
                // otherwise it is refused with a stop message.
                if (Project.WaterQualitys.Count > 0)
                {
                    VO3.BusinessObjects.Data.WaterQuality projectWaterQuality = Project.WaterQualitys[0];
                    if (projectWaterQuality.WaterQualityLandUse.Count != wq.WaterQualityLandUse.Count || !wq.ValidateLandUse(Project, wq))
                    {
                        MessageBox.Show("LandUse data must be same for all Water Quality Data", StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Stop);
                        return;
                    }
                }
                // Only a record that passed the check is added, and the model context is saved
                // right away.
                Project.WaterQualitys.Add(wq);
                Project.DBContext.SaveChanges();
                MessageBox.Show(string.Format("Water Quality has been added to model: {0}", wq), StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

        }
        /// <summary>
        /// Tells the view which item to show and select, then refreshes HasChanges; nearly every
        /// edit in this class ends with this call.
        /// </summary>
        private void NotifyNewItem(StormLibraryBase newItem)
        {
            // The event is raised only when the view has subscribed; the HasChanges refresh below
            // runs either way.
            if (OnNewLibraryItemAdded != null)
            {
                OnNewLibraryItemAdded(this, new NewLibraryItemAddedEventArgs(newItem));
            }

            updateHasChangeProperty();
        }
        /// <summary>
        /// Shows a WinForms file dialog and returns the chosen path, or an empty string when the
        /// dialog is cancelled. In open mode the path is returned only when the file exists; in
        /// save mode any chosen path is returned.
        /// </summary>
        private  string getFile(string ext, string filter, bool isSave, string default_name="")
        {             
            // An open dialog is created first and replaced by a save dialog when isSave is true.
            System.Windows.Forms.FileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            if (isSave)
            {
                dlg = new System.Windows.Forms.SaveFileDialog();
            }
            dlg.DefaultExt = ext; // Default file extension
            // The filter uses WinForms' "label|pattern" pairs separated by "|", and the first pair
            // is the one selected when the dialog opens.
            dlg.Filter = filter; // Filter files by extension
            dlg.SupportMultiDottedExtensions = false;
            // The default name is applied only to save dialogs; open dialogs start without a file
            // name.
            if (isSave && !String.IsNullOrEmpty(default_name))
            {
                dlg.FileName = default_name;
            }
            // Show file dialog box               
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // For an open dialog a file that does not exist on disk falls through to the empty
                // string, as a cancel would.
                if (!isSave && File.Exists(dlg.FileName))
                {
                    return dlg.FileName;
                }
                else if (isSave)
                {
                    return dlg.FileName;
                }
            }
            return string.Empty;
        }
 
        /// <summary>
        /// Open-mode helpers, each returning a CSV path for its data type or an empty string.
        /// </summary>
        private string getEvaporationFile()
        {
            return getFile("csv", "evaporation data (*.csv) | *.csv", false); 
        }
        private string getTemperatureFile()
        {
            return getFile("csv", "temperature data (*.csv) | *.csv", false);
        }
        private string getFlowFile()
        {
            return getFile("csv", "flow data (*.csv) | *.csv", false);
        }
        private string getDataCurrentFile()
        {
            return getFile("csv", "DataCurrent rainfall data (*.csv) | *.csv", false); 
        }
        /// <summary>
        /// Open-mode helpers for single MASS curve and design storm files, filtered on their own
        /// extensions.
        /// </summary>
        private string getMassCurveFile()
        {
            return getFile("mst", "MASS curve file (*.mst) | *.mst", false); 
        }
        private string getDesignStormFile()
        {
            return getFile("stm", "Design storm file (*.stm) | *.stm", false);
        }
        /// <summary>
        /// Multi-select version of the design storm file picker used by the batch reader.
        /// </summary>
        private string[] getDesignStormFiles()
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.DefaultExt = "stm"; // Default file extension
            dlg.Filter = "Design storm file (*.stm) | *.stm"; // Filter files by extension
            dlg.SupportMultiDottedExtensions = false;
            dlg.Multiselect = true;
            // Show open file dialog box               
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return dlg.FileNames;
            }
            // A cancelled dialog returns an empty array rather than null, so callers can test
            // Length directly.
            return new string[0];
        }

        /// <summary>
        /// Save-mode helpers follow; each offers the formats OnExport and OnSaveAs can write for
        /// one item type, with the first filter entry selected when the dialog opens.
        /// </summary>
        private string getExportLibraryDatabaseFile(string default_name)
        {
            return getFile("db", "Storm Library Database (*.db) | *.db", true, default_name); 
        }
        /// <summary>
        /// Design storms offer CSV, STM and library database, with CSV selected first.
        /// </summary>
        private string getExportDesignStormFile(string default_name)
        {
            return getFile("csv", "CSV File (*.csv) | *.csv| Storm File (*.stm)|*.stm| Storm Library Database (*.db) | *.db",  true, default_name);  
        }
        private string getExportMonitoredTemperatureFile(string default_name)
        {
            return getFile("aes", "AES File (*.aes) | *.aes| Storm Library Database (*.db) | *.db",  true, default_name);
        }
        private string getExportMonitoredFlowFile(string default_name)
        {
            return getFile("aes", "AES File (*.aes) | *.aes| Storm Library Database (*.db) | *.db",  true, default_name);
        }
        private string getExportMonitoredEvaporationFile(string default_name)
        {
            return getFile("aes", "AES File (*.aes) | *.aes| Storm Library Database (*.db) | *.db",  true, default_name);
        }
        /// <summary>
        /// Monitored storms offer AES, CSV and library database, with AES selected first.
        /// </summary>
        private string getExportMonitoredStormFile(string default_name)
        {
            return getFile("aes", "AES File (*.aes) | *.aes | CSV File (*.csv) | *.csv| Storm Library Database (*.db) | *.db", true, default_name); 
        }
        /// <summary>
        /// Import accepts both .db and .sqlite library files through one filter entry.
        /// </summary>
        private string getImportLibraryDatabaseFile()
        {
            return getFile("db", "Storm Library Database (*.db, *.sqlite) | *.db;*.sqlite", false);
            
        }
        #region Library state members

        /// <summary>
        /// The model project the library feeds; while it is null the handlers that add storms or
        /// water quality to the model stop before touching it.
        /// </summary>
        public VO3.BusinessObjects.Project Project { get; set; }
        /// <summary>
        /// Scenario used for new run groups and for placing rain gauges; OnAddRainGaugetoScenario
        /// returns silently while it is null.
        /// </summary>
        public VO3.BusinessObjects.Scenario Scenario { get; set; }
        /// <summary>
        /// View over the top level groups that the tree binds to; only the constructor and
        /// refreshTopGroups replace it.
        /// </summary>
        public System.ComponentModel.ICollectionView Areas { get; private set; }

        /// <summary>
        /// Reloads the top groups in the singleton and builds a new view over the refreshed
        /// collection.
        /// </summary>
        public void refreshTopGroups()
        {
            StormLibrary.Singleton.refreshTopGroups();
            Areas = new ListCollectionView(StormLibrary.Singleton.TopGroups);
        }

        /// <summary>
        /// If current context has been modified
        /// </summary>
        public bool HasChanges
        {
            // Reads the change state straight from the shared library context, so it reflects
            // edits made from anywhere that uses that context.
            get
            {
                return StormLibrary.Singleton.DBContext.HasChanges;
            }
            // Assigning a value stores nothing; the setter only triggers the change notification,
            // and the value still comes from the context.
            set
            {
                updateHasChangeProperty();
            }
        }
        #endregion
        #region IDropTarget Members

        /// <summary>
        /// Decides, while an item hovers over a tree node, whether a drop is allowed and which
        /// effect and highlight to show; the same rules are repeated in Drop.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            // Hovering over any library item expands it, so the user can reach nodes inside
            // collapsed groups while dragging.
            if(dropInfo.TargetItem is StormLibraryItem)
            {
                (dropInfo.TargetItem as StormLibraryItem).IsExpanded = true;
            }
            // Moving an IDF group is tested first, so an IDF group dragged over a Group that is
            // also an IDF collection is handled here and not by the Group branch.
            if (dropInfo.Data is IDFGroup
                && dropInfo.TargetItem is IDFGroupCollection)
            {
                IDFGroup idf = dropInfo.Data as IDFGroup;
                IDFGroupCollection group = dropInfo.TargetItem as IDFGroupCollection;
                IDFGroupCollection source = idf.Group;
                if (source == null)
                {
                    source = idf.RainGauge;
                }
                // Dropping an IDF group back into the collection it already belongs to is refused.
                if (source.Equals(group))
                {
                    dropInfo.Effects = DragDropEffects.None;
                    return;
                }
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = DragDropEffects.Move;
            }
            else if (dropInfo.TargetItem is Group)
            {
                Group group = dropInfo.TargetItem as Group;
                if (dropInfo.Data is Group)
                {
                    Group dg = dropInfo.Data as Group;
                    // A group cannot be dropped onto itself, onto its current parent, or onto a
                    // group for which IsChildrenOf the dragged group returns true.
                    if (group.IsChildrenOf(dg) || group.Equals(dg.ParentGroup)
                        || group.Equals(dg))
                    {
                        dropInfo.Effects = DragDropEffects.None;
                        return;
                    }
                    dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                    dropInfo.Effects = DragDropEffects.Move;
                }
                else if (dropInfo.Data is DesignStorm)
                {
                    // Design storms, rain gauges and other gauges may move only to a group other
                    // than their current one.
                    if (((dropInfo.Data as DesignStorm).Group).Equals(group))
                    {
                        dropInfo.Effects = DragDropEffects.None;
                    }
                    else
                    {
                        dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                        dropInfo.Effects = DragDropEffects.Move;
                    }
                }
                else if (dropInfo.Data is VO3.BusinessObjects.Data.Storm)
                {
                    // A storm dragged in from the model project is accepted over any group; Drop
                    // converts it into a library item.
                    dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                    dropInfo.Effects = DragDropEffects.Move;
                }
                else if (dropInfo.Data is RainGauge)
                {
                    if (((dropInfo.Data as RainGauge).Group).Equals(group))
                    {
                        dropInfo.Effects = DragDropEffects.None;
                    }
                    else
                    {
                        dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                        dropInfo.Effects = DragDropEffects.Move;
                    }
                }
                else if (dropInfo.Data is Gauge)
                {
                    if (((dropInfo.Data as Gauge).Group).Equals(group))
                    {
                        dropInfo.Effects = DragDropEffects.None;
                    }
                    else
                    {
                        dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                        dropInfo.Effects = DragDropEffects.Move;
                    }
                }
                else
                {
                    // Any other data over a Group, including water quality records, is refused.
                    dropInfo.Effects = DragDropEffects.None;
                }
            }
            else if (dropInfo.TargetItem is DesignStormIDF
                && dropInfo.Data is IDFCurve)
            {
                // Dragging an IDF curve over a DesignStormIDF offers a copy, which Drop turns into
                // replacing that storm's curve.
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = DragDropEffects.Copy;
                // The hovered storm is announced while the drag is still in progress, which also
                // refreshes HasChanges.
                NotifyNewItem(dropInfo.TargetItem as StormLibraryBase);
            }
            else if (!(dropInfo.Data is WaterQuality))
            {
                // Water quality data over a target of another kind falls through this chain,
                // leaving the effect set by the drag-and-drop handler unchanged.
                dropInfo.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Carries out the move or copy that DragOver allowed; every exception is caught and
        /// logged, so a failed drop leaves no message for the user.
        /// </summary>
        public void Drop(IDropInfo dropInfo)
        {
            try
            {
                // An IDF group dropped on any IDF group collection is moved by OnMoveIDF, which
                // also ignores a drop on its current collection.
                if (dropInfo.Data is IDFGroup
                && dropInfo.TargetItem is IDFGroupCollection)
                {
                    OnMoveIDF(dropInfo.Data as IDFGroup, dropInfo.TargetItem as IDFGroupCollection);
                }
                else if (dropInfo.TargetItem is Group)
                {
                    Group group = dropInfo.TargetItem as Group;
                    if (dropInfo.Data is Group)
                    {
                        Group dg = dropInfo.Data as Group;
                        // Repeats the DragOver conditions, so the move is refused here too and not
                        // only signalled by the cursor effect.
                        if (group.IsChildrenOf(dg) || group.Equals(dg.ParentGroup)
                            || group.Equals(dg))
                        {
                            return;
                        }
                        // A group with a parent is detached through that parent; a top group is
                        // taken out of the top list through the context without being deleted from
                        // the database, and then attached under the target.
                        Group parentGroup = dg.ParentGroup;
                        if (parentGroup != null)
                        {
                            parentGroup.RemoveGroup(dg, false);
                        }
                        else
                        {
                            StormLibrary.Singleton.DBContext.RemoveTopGroupWithoutRemoveFromDatabase(dg);
                        }
                        group.AddGroupOnly(dg);
                        NotifyNewItem(dg);
                    }
                    else if (dropInfo.Data is DesignStorm)
                    {
                        DesignStorm storm = dropInfo.Data as DesignStorm;
                        if (storm.Group.Equals(group))
                        {
                            return;
                        }
                        // The storm is detached from its old group and attached to the target with
                        // the Only variant, keeping the same object.
                        storm.Group.RemoveDesignStorm(storm, false);
                        group.AddDesignStormOnly(storm);
                        NotifyNewItem(storm);
                    }
                    else if (dropInfo.Data is RainGauge)
                    {
                        RainGauge rg = dropInfo.Data as RainGauge;
                        if (rg.Group.Equals(group))
                        {
                            return;
                        }
                        // Rain gauges follow the same detach-and-attach pattern; this branch comes
                        // before the general Gauge branch.
                        rg.Group.RemoveRainGauge(rg, false);
                        group.AddRainGaugeOnly(rg);
                        NotifyNewItem(rg);
                    }
                    else if (dropInfo.Data is VO3.BusinessObjects.Data.Storm)
                    {
                        // A storm dragged in from the model project is converted according to the
                        // active project type. A continuous project creates a new rain gauge with a monitored
                        // storm, and an event project creates a design storm of the matching type; other
                        // project types add nothing.
                        List<IDateTimeValue> ts = (dropInfo.Data as VO3.BusinessObjects.Data.Storm).DesignStormTimeSeries;
                        // The target was already tested as a Group, so this cast yields the same
                        // object as group.
                        Group targetGroup = dropInfo.TargetItem as Group;

                        // Continuous projects get a new rain gauge in the target group holding one
                        // monitored storm built from the dragged storm's time series.
                        if (VO3.BusinessObjects.Project.ActiveProject.Type == ProjectType.ContinuousOtthymo)
                        {
                            RainGauge rainGauge = null;
                            if (targetGroup != null)
                            {
                                targetGroup.IsExpanded = true;
                                rainGauge = targetGroup.AddNewRainGauge();
                                NotifyNewItem(rainGauge);
                            }
                            MonitoredStorm mm = new MonitoredStorm();
                            mm.AddTimeSeries(ts);
                            mm.RainGauge = rainGauge;
                            rainGauge.AddNewMoniteredStorm(mm);
                            rainGauge.IsExpanded = true;
                            NotifyNewItem(mm);
                        }
                        else if (VO3.BusinessObjects.Project.ActiveProject.Type == ProjectType.Otthymo)
                        {
                            // The design storm type is found by the name of the model storm's
                            // Type, so both enums must use the same member names; an unknown name
                            // throws from Enum.Parse and the drop is only logged.
                            DesignStormType type = (DesignStormType)Enum.Parse(typeof(DesignStormType), (dropInfo.Data as VO3.BusinessObjects.Data.StormOtthymo).Type.ToString());
                            DesignStorm storm = targetGroup.AddNewDesignStorm(type);
                            // The new storm copies its data from the model storm and then takes
                            // the model storm's name.
                            storm.toResourceLibraryStorm(dropInfo.Data as VO3.BusinessObjects.Data.StormOtthymo);
                            storm.Name = (dropInfo.Data as VO3.BusinessObjects.Data.StormOtthymo).Name;
                            NotifyNewItem(storm);
                        }
                    }
                    else if (dropInfo.Data is Gauge)
                    {
                        Gauge gg = dropInfo.Data as Gauge;
                        if (gg.Group.Equals(group))
                        {
                            return;
                        }
                        // Temperature, evaporation and flow gauges each use their own remove and
                        // add calls on the old and new group.
                        if (gg is TemperatureGauge)
                        {
                            gg.Group.RemoveTemperatureGauge(gg as TemperatureGauge, false);
                            group.AddTemperatureGaugeOnly(gg as TemperatureGauge);
                        }
                        else if (gg is EvaporationGauge)
                        {
                            gg.Group.RemoveEvaporationGauge(gg as EvaporationGauge, false);
                            group.AddEvaporationGaugeOnly(gg as EvaporationGauge);
                        }
                        else if (gg is FlowGauge)
                        {
                            gg.Group.RemoveFlowGauge(gg as FlowGauge, false);
                            group.AddFlowGaugeOnly(gg as FlowGauge);
                        }
                        // The gauge is announced once, after whichever branch ran.
                        NotifyNewItem(gg);
                    }
                }
                else if (dropInfo.TargetItem is DesignStormIDF
                    && dropInfo.Data is IDFCurve)
                {
                    DesignStormIDF storm = dropInfo.TargetItem as DesignStormIDF;
                    IDFCurve curve = dropInfo.Data as IDFCurve;
                    if (storm != null && curve != null)
                    {
                        // A curve whose A, B and C are not valid cannot be applied; the message
                        // names it by return period.
                        if (!curve.isABCValid)
                        {
                            MessageBox.Show(string.Format("The IDF Curve {0}-yr is not valid. ", curve.ReturnPeriod), StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                        // The prompt shows the storm's current A, B and C next to the curve's
                        // values so the user can compare before overwriting.
                        StringBuilder info = new StringBuilder();
                        info.AppendLine(string.Format("Do you wish to overwrite the A, B, C value of {0} with values from IDF cuver {1}-yr? ", storm.Name, curve.ReturnPeriod));
                        info.AppendLine();
                        info.AppendLine("----- Existing A, B, C -----");
                        info.AppendLine(string.Format("A = {0}, B = {1}, C = {2}", storm.A, storm.B, storm.C));
                        info.AppendLine();
                        info.AppendLine("----- New A, B, C -----");
                        info.AppendLine(string.Format("A = {0}, B = {1}, C = {2}", curve.A, curve.B, curve.C));
                        // Only Yes replaces the curve; No and Cancel leave the storm unchanged.
                        if (MessageBox.Show(info.ToString(), StormLibrary.LibraryName, MessageBoxButton.YesNoCancel, MessageBoxImage.Information) == MessageBoxResult.Yes)
                        {
                            // Assigning IDFCurve is what brings the curve's coefficients into the
                            // storm; the storm is then announced so the view refreshes it.
                            storm.IDFCurve = curve;
                            updateHasChangeProperty();
                            NotifyNewItem(storm);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from any drop branch end up here and are only logged.
                Logger.Log.Debug(ex);
            }
        }

        #endregion
    }
}
