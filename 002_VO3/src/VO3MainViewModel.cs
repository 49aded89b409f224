/*
 * Acts as the single view model of the main window: it keeps the open project, the scenario of the
 * active scenario pane and the docking manager's document and tool panes, and exposes the ribbon's
 * commands as RelayCommands created on first read. Setting CurrentProject pushes the same project
 * to Project.ActiveProject and to the autosave, then closes the previous project. Making a
 * ScenarioMainViewModel the ActivePane flows on to ActiveScenarioMainViewModel, then to
 * CurrentScenario and Scenario.ActiveScenario, and adding or removing document panes keeps that
 * chain pointing at a pane still open. Most commands read CurrentProject or CurrentScenario, so
 * their CanExecute checks test those for null first. New and open ask ValidateProjectChangeRequest
 * before replacing a project, and many handlers log their exceptions instead of letting them
 * escape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using VALRENO;
using VALRENO.Common;
using ThirdParty.Controls;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Qualhymo;
using VO3.Windows;
using VO3.Windows.ScenarioManagement;
using WpfPropertyOrderAttribute = System.Windows.Controls.WpfPropertyGrid.PropertyOrderAttribute;

namespace VO3
{
    /// <summary>
    /// The main window's view model: holds the current project and scenario, the document and tool
    /// panes, and the project, import, export and window commands of the ribbon. The project work
    /// itself (open, save, autosave, import, export) is done by the business objects.
    /// </summary>
    public class VO3MainViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Holds the one instance that Singleton creates; the constructor is private, so no other
        /// code can make another.
        /// </summary>
        private static VO3MainViewModel _singleton;

        /// <summary>
        /// Backing field of CurrentProject; it is written only in that setter, which keeps the
        /// active project, the autosave and the closing of the old project in step.
        /// </summary>
        private Project _currentProject;
        /// <summary>
        /// Backing field of CurrentScenario; it changes only when ActiveScenarioMainViewModel
        /// changes.
        /// </summary>
        private Scenario _currentScenario;
        /// <summary>
        /// Backing field of ActiveScenarioMainViewModel; DocumentPanes_CollectionChanged compares
        /// it directly with DocumentPanes to see whether the active scenario pane was removed.
        /// </summary>
        private ScenarioMainViewModel _activeScenarioMainViewModel;
        /// <summary>
        /// Backing field of ActivePane; DocumentPanes_CollectionChanged also reads it to see
        /// whether the active pane itself was removed.
        /// </summary>
        private PaneViewModel _activePane;
        /// <summary>
        /// Created on first read of DocumentPanes, which the constructor does in order to
        /// subscribe.
        /// </summary>
        private ObservableCollection<PaneViewModel> _documentPanes;
        /// <summary>
        /// Created on first read of Tools; SetToolPane adds panes to it and removes them.
        /// </summary>
        private ObservableCollection<PaneViewModel> _tools;

        /// <summary>
        /// Each tool pane field is changed only through SetToolPane, so Tools holds the non-null
        /// panes of these properties.
        /// </summary>
        private ErrorListViewModel _errorListViewModel;
        private ObservedViewModel _observedViewModel;
        private HydrographResultsViewModel _hydrographResultsViewModel;
        /// <summary>
        /// The water quality results use the same view model type as the hydrograph results, but in
        /// a separate field and pane.
        /// </summary>
        private HydrographResultsViewModel _waterQualityResultsViewModel;
        private ToolboxViewModel _toolboxViewModel;
        private ContentControlViewModel _propertyGridViewModel;
        private ScenarioSummaryViewModel _scenarioSummaryViewModel;
        private ProjectManagerViewModel _projectManagerViewModel;
        #endregion

        #region Constructors
        /// <summary>
        /// Reading DocumentPanes here creates the collection and subscribes once, so every later
        /// add or removal of a pane goes through DocumentPanes_CollectionChanged.
        /// </summary>
        private VO3MainViewModel()
        {
            DocumentPanes.CollectionChanged += DocumentPanes_CollectionChanged;
        }

        /// <summary>
        /// Created on first use, from the UI thread (the main window's constructor).
        /// </summary>
        public static VO3MainViewModel Singleton
        {
            get
            {
                // Only the first read finds null and constructs the view model; every later read
                // returns that same object.
                if (_singleton == null)
                {
                    _singleton = new VO3MainViewModel();
                }
                return _singleton;
            }
        }
        #endregion

        #region Project and Scenario

        /// <summary>
        /// The open project. It is also the business objects' active project and the project the
        /// autosave timer writes; the project manager pane follows it through a binding.
        /// </summary>
        public Project CurrentProject
        {
            get { return _currentProject; }
            // Private: the project changes only in LoadAutoSaveProjectFile, OpenProjectFile and
            // NewProject.
            private set
            {
                // Assigning the same project again does nothing, so that project is not closed and
                // no change is raised.
                if (_currentProject == value) return;

                // The old project is kept aside so that it is closed only after the new one has
                // become the active and autosaved project.
                Project previousProject = _currentProject;
                _currentProject = value;
                // The static ActiveProject and the autosave's project get exactly the value given
                // here, null included.
                Project.ActiveProject = value;
                Autosave.Singleton.Project = value;

                // Pending database changes of the project that is left are dropped; the user has
                // agreed to leave it (ValidateProjectChangeRequest) or has saved it.
                if (previousProject != null)
                {
                    // A failure while closing the old project is only logged, so the switch still
                    // completes and the change is raised.
                    try
                    {
                        previousProject.Close(false);
                    }
                    catch (Exception exc)
                    {
                        Logger.Log.Debug(exc);
                    }
                }

                OnPropertyChanged("CurrentProject");
            }
        }

        /// <summary>
        /// The scenario of the active scenario pane. Scenario.ActiveScenario keeps the last one once
        /// no scenario pane is left, as the project tree's commands call it.
        /// </summary>
        public Scenario CurrentScenario
        {
            get { return _currentScenario; }
            // Private: set only from the ActiveScenarioMainViewModel setter.
            private set
            {
                // An unchanged scenario raises nothing, also not for ScenarioExists.
                if (_currentScenario == value) return;
                _currentScenario = value;
                // Null does not overwrite the static value. For example, closing the only scenario
                // pane makes CurrentScenario null while ActiveScenario still names that pane's
                // scenario.
                Scenario.ActiveScenario = value ?? Scenario.ActiveScenario;
                OnPropertyChanged("CurrentScenario");
                // ScenarioExists is derived from CurrentScenario, so its change is raised here as
                // well; without this, bindings on it would keep the old value.
                OnPropertyChanged("ScenarioExists");
            }
        }

        /// <summary>
        /// The CanExecute of most scenario commands tests this before they touch CurrentScenario.
        /// </summary>
        public bool ScenarioExists
        {
            get { return CurrentScenario != null; }
        }

        /// <summary>
        /// The scenario pane last made active; it stays while a tool pane has the focus.
        /// </summary>
        public ScenarioMainViewModel ActiveScenarioMainViewModel
        {
            get { return _activeScenarioMainViewModel; }
            // Private: changed only by ActivePane, when a scenario pane becomes active, and by
            // DocumentPanes_CollectionChanged.
            private set
            {
                if (_activeScenarioMainViewModel == value) return;
                _activeScenarioMainViewModel = value;
                OnPropertyChanged("ActiveScenarioMainViewModel");
                // The scenario follows after the pane's change is raised; a null pane makes
                // CurrentScenario null.
                CurrentScenario = value == null ? null : value.Scenario;
            }
        }

        /// <summary>
        /// The active pane of the docking manager.
        /// </summary>
        public PaneViewModel ActivePane
        {
            get { return _activePane; }
            set
            {
                // Re-assigning the same pane returns at once, so IsSelected is not set again.
                if (_activePane == value) return;
                _activePane = value;
                OnPropertyChanged("ActivePane");
                // Each newly active pane is marked selected, also when ActivePane is set from
                // code.
                if (_activePane != null)
                {
                    _activePane.IsSelected = true;
                }
                // Only a ScenarioMainViewModel replaces the active scenario pane; setting
                // ActivePane to null or to a tool pane leaves it as it was.
                if (_activePane is ScenarioMainViewModel)
                {
                    ActiveScenarioMainViewModel = (ScenarioMainViewModel)_activePane;
                }
            }
        }

        /// <summary>
        /// The scenario panes (documents) of the main docking manager.
        /// </summary>
        public ObservableCollection<PaneViewModel> DocumentPanes
        {
            get
            {
                // Created on the first read, which is the constructor's subscription.
                if (_documentPanes == null)
                {
                    _documentPanes = new ObservableCollection<PaneViewModel>();
                }
                return _documentPanes;
            }
        }

        /// <summary>
        /// The tool panes (anchorables) of the main docking manager: the pane view models below.
        /// </summary>
        public ObservableCollection<PaneViewModel> Tools
        {
            get
            {
                // Created on the first read, normally the first SetToolPane call or a binding.
                if (_tools == null)
                {
                    _tools = new ObservableCollection<PaneViewModel>();
                }
                return _tools;
            }
        }

        /// <summary>
        /// Runs for each add, remove, replace or reset of the document panes.
        /// </summary>
        private void DocumentPanes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each new scenario pane reloads the main window's property grid after its conversions.
            foreach (ScenarioMainViewModel scenarioPane in (e.NewItems ?? new ArrayList()).OfType<ScenarioMainViewModel>())
            {
                // Every added scenario pane is handed the same PropertyGridViewModel; on a removal
                // or reset NewItems is null, and the empty ArrayList makes this loop run no times.
                scenarioPane.PropertyGridViewModel = PropertyGridViewModel;
            }
            // A closed or removed scenario pane hands the current scenario on to the last scenario
            // pane left, or to none.
            if (_activeScenarioMainViewModel != null && !DocumentPanes.Contains(_activeScenarioMainViewModel))
            {
                // The last scenario pane in DocumentPanes order becomes active. For example, with
                // panes A, B and C and B active, removing B makes C active; with none left the
                // value is null, which also makes CurrentScenario null.
                ActiveScenarioMainViewModel = DocumentPanes.OfType<ScenarioMainViewModel>().LastOrDefault();
                // The active pane moves only if it was removed too; an active tool pane stays
                // active.
                if (_activePane != null && !DocumentPanes.Contains(_activePane))
                {
                    // The ActivePane setter also marks the new pane selected; its own assignment
                    // of ActiveScenarioMainViewModel changes nothing, since that was set just
                    // above.
                    ActivePane = ActiveScenarioMainViewModel;
                }
            }
        }

        #endregion

        #region Panes
        /// <summary>
        /// Each tool pane property writes through SetToolPane, which moves the pane in and out of
        /// Tools and raises the property's change.
        /// </summary>
        public ErrorListViewModel ErrorListViewModel
        {
            get { return _errorListViewModel; }
            set { SetToolPane(ref _errorListViewModel, value, "ErrorListViewModel"); }
        }

        public ObservedViewModel ObservedViewModel
        {
            get { return _observedViewModel; }
            set { SetToolPane(ref _observedViewModel, value, "ObservedViewModel"); }
        }

        public HydrographResultsViewModel HydrographResultsViewModel
        {
            get { return _hydrographResultsViewModel; }
            set { SetToolPane(ref _hydrographResultsViewModel, value, "HydrographResultsViewModel"); }
        }

        public HydrographResultsViewModel WaterQualityResultsViewModel
        {
            get { return _waterQualityResultsViewModel; }
            set { SetToolPane(ref _waterQualityResultsViewModel, value, "WaterQualityResultsViewModel"); }
        }

        public ToolboxViewModel ToolboxViewModel
        {
            get { return _toolboxViewModel; }
            set { SetToolPane(ref _toolboxViewModel, value, "ToolboxViewModel"); }
        }

        /// <summary>
        /// This same object is handed to each scenario pane as it is added to DocumentPanes; a pane
        /// added earlier keeps whatever value it was given then.
        /// </summary>
        public ContentControlViewModel PropertyGridViewModel
        {
            get { return _propertyGridViewModel; }
            set { SetToolPane(ref _propertyGridViewModel, value, "PropertyGridViewModel"); }
        }

        public ScenarioSummaryViewModel ScenarioSummaryViewModel
        {
            get { return _scenarioSummaryViewModel; }
            set { SetToolPane(ref _scenarioSummaryViewModel, value, "ScenarioSummaryViewModel"); }
        }

        public ProjectManagerViewModel ProjectManagerViewModel
        {
            get { return _projectManagerViewModel; }
            set { SetToolPane(ref _projectManagerViewModel, value, "ProjectManagerViewModel"); }
        }

        /// <summary>
        /// Puts the pane in Tools in place of the one it replaces.
        /// </summary>
        private void SetToolPane<T>(ref T field, T value, string propertyName) where T : PaneViewModel
        {
            // The same object again: Tools is not touched and no change is raised.
            if (field == value) return;
            if (field != null)
            {
                // Setting null removes the old pane from Tools and adds nothing.
                Tools.Remove(field);
            }
            field = value;
            if (field != null)
            {
                Tools.Add(field);
            }
            // Raised after Tools has changed, so a handler of this change sees the new pane
            // already in Tools.
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Closes the pane of a scenario that was removed from the project.
        /// </summary>
        public void RemoveScenarioMainPane(Scenario scenario)
        {
            // ToList copies the matches first, because removing from DocumentPanes while
            // enumerating it would throw; every pane of that scenario is closed, not only the
            // first.
            foreach (ScenarioMainViewModel scenarioPane in DocumentPanes.OfType<ScenarioMainViewModel>().Where(item => item.Scenario == scenario).ToList())
            {
                // PaneClosing runs before the removal; the removal then raises
                // DocumentPanes_CollectionChanged, which picks another active scenario pane if
                // this one was active.
                scenarioPane.PaneClosing();
                DocumentPanes.Remove(scenarioPane);
            }
        }
        #endregion

        #region Settings and Version
        /// <summary>
        /// The numeric format of the precision set in the options, e.g. "F3".
        /// </summary>
        public string PrecisionStringFormat
        {
            // Read from the settings on every get; no change of this property is raised from here.
            get { return Settings.Singleton.StringFormat; }
        }

        /// <summary>
        /// The newest version known to be available; null while none is known.
        /// </summary>
        public Version AvailableVersion { get; set; }

        /// <summary>
        /// The version of the entry assembly, that is, of the running program; ValidateReminder
        /// compares it with AvailableVersion.
        /// </summary>
        public Version ExistingVersion
        {
            get { return Assembly.GetEntryAssembly().GetName().Version; }
        }

        /// <summary>
        /// True while the user's reminder (reminder.xml, written by the upgrade window) holds for the
        /// newer version that is available: the main window then does not offer the upgrade.
        /// </summary>
        public bool ValidateReminder()
        {
            // No reminder applies unless a newer version is known. For example, running 4.1.7 with
            // 4.1.7 available returns false here.
            if (AvailableVersion == null || ExistingVersion >= AvailableVersion)
            {
                return false;
            }

            try
            {
                // The config folder path is joined by plain concatenation, so it must end with a
                // separator.
                string filename = VALRENO.Functions.GetConfigFolder() + "reminder.xml";
                if (File.Exists(filename))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(filename);
                    // Reads the Reminder, Major, Minor and Build children of the VO root; any
                    // missing node makes the check fail.
                    XmlNode reminderNode = doc.SelectSingleNode("VO/Reminder");
                    XmlNode majorNode = doc.SelectSingleNode("VO/Major");
                    XmlNode minorNode = doc.SelectSingleNode("VO/Minor");
                    XmlNode buildNode = doc.SelectSingleNode("VO/Build");
                    bool reminder;
                    // Every part must match. For example, Reminder true with Major 4, Minor 1 and
                    // Build 7 holds only for an available 4.1.7; for 4.1.8 the method returns
                    // false. Revision is not compared.
                    if (reminderNode != null && bool.TryParse(reminderNode.InnerText, out reminder) && reminder &&
                        majorNode != null && majorNode.InnerText == AvailableVersion.Major.ToString() &&
                        minorNode != null && minorNode.InnerText == AvailableVersion.Minor.ToString() &&
                        buildNode != null && buildNode.InnerText == AvailableVersion.Build.ToString())
                    {
                        return true;
                    }
                }
            }
            catch (Exception exc)
            {
                // An unreadable or malformed file is logged and counts as no reminder.
                Logger.Log.Debug(exc);
            }
            return false;
        }
        #endregion

        #region Open, New, Save
        /// <summary>
        /// At start: offers the autosaved project for recovery, else opens the project given on
        /// the command line, else starts a new project of the type set in the options.
        /// </summary>
        public void LoadAutoSaveProjectFile()
        {
            try
            {
                // If the autosaved project's type is not licensed, ValidateProjectLicense shows
                // its message and the command-line file is tried instead.
                Project project = Autosave.Singleton.Load();
                if (project != null && ValidateProjectLicense(project))
                {
                    CurrentProject = project;
                }
                else
                {
                    // A missing or non-string ProjectFilePath entry gives null, and then no file
                    // is opened.
                    string filePath = Application.Current.Properties["ProjectFilePath"] as string;
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        // Opened as a project file rather than an autosave, so it is marked saved
                        // and put in the recent list.
                        OpenProjectFile(filePath, false);
                    }
                }

                // Also reached when the file fails to open or is not licensed; NewProject can
                // still leave CurrentProject null if that type is not licensed either.
                if (CurrentProject == null)
                {
                    NewProject(Settings.Singleton.ProjectType);
                }
            }
            catch (Exception exc)
            {
                // Any failure, including one inside NewProject, is only logged, so no exception
                // leaves this method.
                Logger.Log.Debug(exc);
            }
        }

        /// <summary>
        /// True when the current project may be left: it has no unsaved changes, or the user
        /// confirms leaving them.
        /// </summary>
        public bool ValidateProjectChangeRequest()
        {
            // No project, or a saved one, needs no question.
            if (CurrentProject == null || CurrentProject.State == VALRENO.State.Saved)
            {
                return true;
            }

            // No is the default button, so only an explicit Yes allows unsaved changes to be
            // dropped.
            return MessageBox.Show(Properties.Resources.VO3_Q_CONFIRMCLOSE, Application.Current.MainWindow.Title,
                MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Opens a project file (a dropped file) once the current project may be left.
        /// </summary>
        public void GetProjectFromFilePath(string filePath)
        {
            // A No answer leaves the current project open and ignores the dropped file.
            if (ValidateProjectChangeRequest())
            {
                OpenProjectFile(filePath, false);
            }
        }

        /// <summary>
        /// Opens the project file and makes it the current project, if the licence allows its
        /// type. A project file (not an autosave) opens as saved and goes to the recent list.
        /// </summary>
        public bool OpenProjectFile(string filePath, bool autosave)
        {
            try
            {
                // Project.Open does the reading; a null result or an unlicensed type leaves the
                // current project unchanged and returns false.
                Project project = Project.Open(filePath, autosave);
                if (project != null && ValidateProjectLicense(project))
                {
                    // An autosave copy keeps the state it was opened with and is not added to the
                    // recent list.
                    if (!autosave)
                    {
                        project.State = VALRENO.State.Saved;
                        Settings.Singleton.InsertRecentPath(filePath);
                    }
                    // The CurrentProject setter closes the project that was open before.
                    CurrentProject = project;
                    return true;
                }
            }
            catch (Exception exc)
            {
                // A failed open is logged and reported only as false; this method shows no message
                // of its own.
                Logger.Log.Debug(exc);
            }
            return false;
        }

        /// <summary>
        /// Saves the current project: to filePath if given, else to its own file (Save), else,
        /// or always with saveAs, to a file the user picks when promptForPath allows (SaveAs).
        /// </summary>
        public bool SaveCurrentProjectExecute(string filePath, bool promptForPath, bool saveAs)
        {
            bool result = false;
            try
            {
                // The return inside the try still yields false, the starting value of result.
                if (CurrentProject == null)
                {
                    return false;
                }

                // An explicit filePath wins; otherwise saveAs leaves the path null to force the
                // dialog, else the project's own FilePath is used. For example, Save on a project
                // whose FilePath is empty falls through to the dialog.
                string path = !string.IsNullOrEmpty(filePath) ? filePath : (saveAs ? null : CurrentProject.FilePath);
                if (string.IsNullOrEmpty(path))
                {
                    // Callers that must not prompt get false when there is nowhere to save.
                    if (!promptForPath)
                    {
                        return false;
                    }
                    // The dialog suggests the project name; cancelling gives an empty path and
                    // returns false.
                    path = FileDialogs.SaveFileDialog(Properties.Resources.VO3_PROJECT_FILE, CurrentProject.Name);
                    if (string.IsNullOrEmpty(path))
                    {
                        return false;
                    }
                }

                // A path equal to the project's own file saves in place; any other path goes
                // through SaveAs. For example, Save As that picks the current file still ends up
                // in Save.
                result = path == CurrentProject.FilePath ? CurrentProject.Save() : CurrentProject.SaveAs(path);
                if (result)
                {
                    // Only a successful save puts the project's FilePath in the recent list and
                    // clears the autosave.
                    Settings.Singleton.InsertRecentPath(CurrentProject.FilePath);
                    Autosave.Singleton.Clear();
                }
            }
            catch (Exception exc)
            {
                // Exceptions from the dialog or the save are logged, and the method returns false.
                Logger.Log.Debug(exc);
            }
            return result;
        }

        /// <summary>
        /// Makes a new project of the type with its first scenario the current project.
        /// </summary>
        private void NewProject(ProjectType type)
        {
            // Without permission for the type nothing happens and no message is shown here.
            if (!HasProjectTypePermission(type))
            {
                return;
            }

            Project project = new Project(type);
            // The scenario factory and the unique name read the active project.
            Project.ActiveProject = project;
            Scenario scenario = Scenario.CreateScenario(project);
            // When the factory returns null, the static active project is pointed back at the open
            // CurrentProject before leaving, so the half-made project is dropped.
            if (scenario == null)
            {
                // The scenario factory makes scenarios of the four model types only.
                Project.ActiveProject = CurrentProject;
                return;
            }
            // A new project's name may be blank (a continuous project has none): its first scenario
            // is then named after the project type.
            scenario.Name = project.GetUniqueScenarioName(string.IsNullOrWhiteSpace(project.Name) ? type.ToString() : project.Name);
            // The scenario is added before it becomes the default, and the project becomes current
            // last, so the change notification sees a complete project.
            project.AddScenario(scenario);
            project.DefaultScenario = scenario;
            // The setter also closes the project that was open before.
            CurrentProject = project;
        }

        /// <summary>
        /// Qualhymo and SWMM have their own permissions; every other type checks the OTTHYMO object
        /// permission.
        /// </summary>
        private static bool HasProjectTypePermission(ProjectType type)
        {
            switch (type)
            {
                case ProjectType.Qualhymo:
                    return VHPermission.Singleton.HasPermission(VHPermission.ObjectsQualhymo);
                case ProjectType.SWMM:
                    return VHPermission.Singleton.HasPermission(VHPermission.ObjectsSWMM);
                default:
                    return VHPermission.Singleton.HasPermission(VHPermission.ObjectsOtthymo);
            }
        }

        /// <summary>
        /// False, with the message of the type, when the licence does not allow the project's
        /// type.
        /// </summary>
        private static bool ValidateProjectLicense(Project project)
        {
            if (HasProjectTypePermission(project.Type))
            {
                return true;
            }

            // The message is chosen in the same order as the permission check: QUALHYMO, then
            // SWMM, else OTTHYMO.
            string message = project.Type == ProjectType.Qualhymo ? Properties.Resources.VO3MAIN_E_OPENQUALHYMONOLICENSE :
                project.Type == ProjectType.SWMM ? Properties.Resources.VO3MAIN_E_OPENSWMMNOLICENSE : Properties.Resources.VO3MAIN_E_OPENOTTHYMONOLICENSE;
            MessageBox.Show(message, Properties.Resources.VO3MAIN_VO3, MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        #region NewProjectCommand
        /// <summary>
        /// The parameter is the ProjectType; without one, the type set in the options.
        /// </summary>
        public ICommand NewProjectCommand
        {
            get
            {
                if (_newProjectCommand == null)
                {
                    // Like every command here, it is created on the first read and then reused, so
                    // all bindings share one object.
                    _newProjectCommand = new RelayCommand(param => this.NewProjectExecute(param), param => this.NewProjectCanExecute(param));
                }
                return _newProjectCommand;
            }
        }
        private RelayCommand _newProjectCommand;

        private void NewProjectExecute(object param)
        {
            try
            {
                // Asks before a new project replaces one with unsaved changes.
                if (ValidateProjectChangeRequest())
                {
                    // Any parameter that is not a ProjectType, such as null or a string, falls
                    // back to the type set in the options.
                    NewProject(param is ProjectType ? (ProjectType)param : Settings.Singleton.ProjectType);
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc);
            }
        }

        private bool NewProjectCanExecute(object param)
        {
            // CanExecute uses the same fallback, so the command cannot run when the licence lacks
            // that type.
            return HasProjectTypePermission(param is ProjectType ? (ProjectType)param : Settings.Singleton.ProjectType);
        }
        #endregion

        #region OpenProjectCommand
        public ICommand OpenProjectCommand
        {
            get
            {
                if (_openProjectCommand == null)
                {
                    // Has no CanExecute, so it can always run; the check for unsaved changes
                    // happens inside.
                    _openProjectCommand = new RelayCommand(param => this.OpenProjectExecute());
                }
                return _openProjectCommand;
            }
        }
        private RelayCommand _openProjectCommand;

        private void OpenProjectExecute()
        {
            if (!ValidateProjectChangeRequest())
            {
                return;
            }

            // No file name is suggested; a cancelled dialog opens nothing.
            string filePath = FileDialogs.OpenFileDialog(Properties.Resources.VO3_PROJECT_FILE, string.Empty);
            if (!string.IsNullOrEmpty(filePath))
            {
                OpenProjectFile(filePath, false);
            }
        }
        #endregion

        #region SaveProjectCommand
        public ICommand SaveProjectCommand
        {
            get
            {
                if (_saveProjectCommand == null)
                {
                    // Save: no fixed path, prompting allowed, not save-as; enabled only while a
                    // project is open.
                    _saveProjectCommand = new RelayCommand(param => this.SaveCurrentProjectExecute(string.Empty, true, false), param => CurrentProject != null);
                }
                return _saveProjectCommand;
            }
        }
        private RelayCommand _saveProjectCommand;
        #endregion

        #region SaveAsProjectCommand
        public ICommand SaveAsProjectCommand
        {
            get
            {
                if (_saveAsProjectCommand == null)
                {
                    // Save As: saveAs true always prompts for a new path, even when the project
                    // already has a file.
                    _saveAsProjectCommand = new RelayCommand(param => this.SaveCurrentProjectExecute(string.Empty, true, true), param => CurrentProject != null);
                }
                return _saveAsProjectCommand;
            }
        }
        private RelayCommand _saveAsProjectCommand;
        #endregion

        #endregion

        #region Windows
        #region AboutCommand
        public ICommand AboutCommand
        {
            get
            {
                if (_aboutCommand == null)
                {
                    // A modal window owned by the main window; it can always run.
                    _aboutCommand = new RelayCommand(param => new About { Owner = Application.Current.MainWindow }.ShowDialog());
                }
                return _aboutCommand;
            }
        }
        private RelayCommand _aboutCommand;
        #endregion

        #region OptionsCommand
        public ICommand OptionsCommand
        {
            get
            {
                if (_optionsCommand == null)
                {
                    // The options window gets the current project, which can still be null before
                    // one has been loaded.
                    _optionsCommand = new RelayCommand(param => new Options(CurrentProject) { Owner = Application.Current.MainWindow }.ShowDialog());
                }
                return _optionsCommand;
            }
        }
        private RelayCommand _optionsCommand;
        #endregion

        #region HistoryCommand
        /// <summary>
        /// The undo/redo history window stays open beside the main window; a second call brings
        /// the open one forward.
        /// </summary>
        public ICommand HistoryCommand
        {
            get
            {
                if (_historyCommand == null)
                {
                    // Enabled only while there is a current scenario.
                    _historyCommand = new RelayCommand(param => this.HistoryExecute(), param => ScenarioExists);
                }
                return _historyCommand;
            }
        }
        private RelayCommand _historyCommand;

        private void HistoryExecute()
        {
            // The open history window is kept on the main form, so it is still known to later runs
            // of the command.
            VO3Main mainForm = VO3Main.MainForm;
            if (mainForm.HistoryWindow == null)
            {
                mainForm.HistoryWindow = new History { Owner = mainForm };
                // Clearing the reference on Closed makes the next call create a new window instead
                // of activating one already closed.
                mainForm.HistoryWindow.Closed += (sender, e) => mainForm.HistoryWindow = null;
                mainForm.HistoryWindow.Show();
            }
            else
            {
                mainForm.HistoryWindow.Activate();
            }
        }
        #endregion

        #region FindGlyphsCommand
        public ICommand FindGlyphsCommand
        {
            get
            {
                if (_findGlyphsCommand == null)
                {
                    // Shown modeless with Show, and a new window is created on each run.
                    _findGlyphsCommand = new RelayCommand(param => new FindGlyphs { Owner = Application.Current.MainWindow }.Show(), param => ScenarioExists);
                }
                return _findGlyphsCommand;
            }
        }
        private RelayCommand _findGlyphsCommand;
        #endregion

        #region FieldCalculatorCommand
        /// <summary>
        /// Applies a formula to the selected glyphs; the parameter is the property path of the
        /// column the formula starts from.
        /// </summary>
        public ICommand FieldCalculatorCommand
        {
            get
            {
                if (_fieldCalculatorCommand == null)
                {
                    // Enabled only while there is a current scenario.
                    _fieldCalculatorCommand = new RelayCommand(param => this.FieldCalculatorExecute(param), param => ScenarioExists);
                }
                return _fieldCalculatorCommand;
            }
        }
        private RelayCommand _fieldCalculatorCommand;

        private void FieldCalculatorExecute(object param)
        {
            try
            {
                // The selection is copied first; CurrentScenario is non-null here only through the
                // ScenarioExists check in CanExecute.
                List<Glyph> glyphs = CurrentScenario.SelectedGlyphs.ToList();
                // An empty selection shows a hint instead of opening the calculator.
                if (glyphs.Count == 0)
                {
                    MessageBox.Show(Properties.Resources.VO3MAIN_E_SELECTGLYPHS, Properties.Resources.VO3MAIN_VO3, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                // A parameter that is not a string gives null as the starting column.
                new FieldCalculator(glyphs, param as string) { Owner = Application.Current.MainWindow }.ShowDialog();
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc);
            }
        }
        #endregion

        #region PrintPreviewCommand
        public ICommand PrintPreviewCommand
        {
            get
            {
                if (_printPreviewCommand == null)
                {
                    // Enabled only while a scenario pane is active.
                    _printPreviewCommand = new RelayCommand(param => new Windows.Printing.PrintPreview { Owner = Application.Current.MainWindow }.ShowDialog(),
                        param => ActiveScenarioMainViewModel != null);
                }
                return _printPreviewCommand;
            }
        }
        private RelayCommand _printPreviewCommand;
        #endregion

        #region CalibrationResultViewerCommand
        public ICommand CalibrationResultViewerCommand
        {
            get
            {
                if (_calibrationResultViewerCommand == null)
                {
                    // Enabled for OTTHYMO and continuous OTTHYMO projects; because of the &&
                    // order, CurrentProject.Type is read only after ScenarioExists is true.
                    _calibrationResultViewerCommand = new RelayCommand(
                        param => new Windows.Otthymo.CalibrationResultViewer(CurrentScenario) { Owner = Application.Current.MainWindow }.ShowDialog(),
                        param => ScenarioExists && (CurrentProject.Type == ProjectType.Otthymo || CurrentProject.Type == ProjectType.ContinuousOtthymo));
                }
                return _calibrationResultViewerCommand;
            }
        }
        private RelayCommand _calibrationResultViewerCommand;
        #endregion

        #region PipePropertyCalculatorCommand
        public ICommand PipePropertyCalculatorCommand
        {
            get
            {
                if (_pipePropertyCalculatorCommand == null)
                {
                    // Needs an active scenario pane that has GIS.
                    _pipePropertyCalculatorCommand = new RelayCommand(param => new GIS.PipePropertyCalculator { Owner = Application.Current.MainWindow }.ShowDialog(),
                        param => ActiveScenarioMainViewModel != null && ActiveScenarioMainViewModel.HasGIS);
                }
                return _pipePropertyCalculatorCommand;
            }
        }
        private RelayCommand _pipePropertyCalculatorCommand;
        #endregion
        #endregion

        #region Import
        /// <summary>
        /// Adds the scenario to the current project and shows its pane.
        /// </summary>
        private void DisplayImportedScenario(Scenario scenario)
        {
            // A null scenario, from a cancelled or failed import, is ignored.
            if (scenario != null)
            {
                ProjectManagerViewModel.DisplayScenario(scenario);
            }
        }

        #region ImportScenariosCommand
        /// <summary>
        /// Imports the chosen scenarios of another project file. OTTHYMO scenarios are converted
        /// when the current project is a continuous OTTHYMO or a QUALHYMO project.
        /// </summary>
        public ICommand ImportScenariosCommand
        {
            get
            {
                if (_importScenariosCommand == null)
                {
                    _importScenariosCommand = new RelayCommand(param => this.ImportScenariosExecute(), param => CurrentProject != null);
                }
                return _importScenariosCommand;
            }
        }
        private RelayCommand _importScenariosCommand;

        private void ImportScenariosExecute()
        {
            try
            {
                string filePath = FileDialogs.OpenFileDialog(Properties.Resources.VO3_PROJECT_FILE, Properties.Resources.VO3_TITLE_IMPORT);
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                // The window is given the chosen file; scenarios are imported only after OK and
                // only if it has a list of options.
                ImportScenarios window = new ImportScenarios(filePath) { Owner = Application.Current.MainWindow };
                if (window.ShowDialog() == true && window.ImportOptions != null)
                {
                    // Each included option is handled on its own, so a failed one shows its
                    // message and the loop goes on with the rest.
                    foreach (ImportOption option in window.ImportOptions.Where(item => item.Include))
                    {
                        Scenario scenario = option.Scenario;
                        // A scenario of the same project type is taken as it is.
                        if (scenario.Project.Type != CurrentProject.Type)
                        {
                            // Only continuous OTTHYMO and QUALHYMO targets have converters; any
                            // other mismatch, such as an OTTHYMO scenario going into a SWMM
                            // project, gives null and the error message.
                            scenario = CurrentProject.Type == ProjectType.ContinuousOtthymo ?
                                new ImportContinuousOTTHYMO().ImportFromOTTHYMO(scenario, CurrentProject) :
                                CurrentProject.Type == ProjectType.Qualhymo ?
                                new ImportQualhymo().ImportFromOTTHYMO(scenario, CurrentProject) : null;
                        }

                        if (scenario == null)
                        {
                            MessageBox.Show(Properties.Resources.VO3MAIN_E_IMPORTVO3SCENARIO, Properties.Resources.VO3_TITLE_IMPORT, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            DisplayImportedScenario(scenario);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc);
            }
        }
        #endregion

        #region ImportVO2ScenarioCommand
        public ICommand ImportVO2ScenarioCommand
        {
            get
            {
                if (_importVO2ScenarioCommand == null)
                {
                    // This and the other OTTHYMO-only imports are enabled only for plain OTTHYMO
                    // projects.
                    _importVO2ScenarioCommand = new RelayCommand(param => this.ImportVO2ScenarioExecute(), param => IsOtthymoProject());
                }
                return _importVO2ScenarioCommand;
            }
        }
        private RelayCommand _importVO2ScenarioCommand;

        private void ImportVO2ScenarioExecute()
        {
            try
            {
                string filePath = FileDialogs.OpenFileDialog(Properties.Resources.VO2_SCENARIO_FILE, Properties.Resources.VO3_TITLE_IMPORT);
                if (!string.IsNullOrEmpty(filePath))
                {
                    // ReadScenario builds the scenario for the current project; a null result is
                    // then ignored.
                    DisplayImportedScenario(BusinessObjects.Otthymo.Import.ReadScenario(filePath, CurrentProject));
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc);
            }
        }
        #endregion

        #region ImportVO2ProjectCommand
        public ICommand ImportVO2ProjectCommand
        {
            get
            {
                if (_importVO2ProjectCommand == null)
                {
                    _importVO2ProjectCommand = new RelayCommand(param => this.ImportVO2ProjectExecute(), param => IsOtthymoProject());
                }
                return _importVO2ProjectCommand;
            }
        }
        private RelayCommand _importVO2ProjectCommand;

        private void ImportVO2ProjectExecute()
        {
            try
            {
                string filePath = FileDialogs.OpenFileDialog(Properties.Resources.VO2_PROJECT_FILE, Properties.Resources.VO3_TITLE_IMPORT);
                // Only the first scenario read is shown; FirstOrDefault gives null when none was
                // read.
                if (!string.IsNullOrEmpty(filePath))
                {
                    // ReadProject adds the scenarios to the project itself.
                    DisplayImportedScenario(BusinessObjects.Otthymo.Import.ReadProject(filePath, CurrentProject).FirstOrDefault());
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc);
            }
        }
        #endregion

        #region ImportOtthymo89Command
        public ICommand ImportOtthymo89Command
        {
            get
            {
                if (_importOtthymo89Command == null)
                {
                    _importOtthymo89Command = new RelayCommand(param => this.ImportOtthymo89Execute(), param => IsOtthymoProject());
                }
                return _importOtthymo89Command;
            }
        }
        private RelayCommand _importOtthymo89Command;

        private void ImportOtthymo89Execute()
        {
            try
            {
                string filePath = FileDialogs.OpenFileDialog(Properties.Resources.OTT89_SCENARIO_FILE, Properties.Resources.VO3_TITLE_IMPORT);
                if (!string.IsNullOrEmpty(filePath))
                {
                    // The scenario is read for the current project and shown if the read returns
                    // one.
                    DisplayImportedScenario(BusinessObjects.Otthymo.Import.ReadOtthymo89(filePath, CurrentProject));
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc);
            }
        }
        #endregion

        #region ImportQualhymoCommand
        public ICommand ImportQualhymoCommand
        {
            get
            {
                if (_importQualhymoCommand == null)
                {
                    // Enabled only for QUALHYMO projects.
                    _importQualhymoCommand = new RelayCommand(param => this.ImportQualhymoExecute(),
                        param => CurrentProject != null && CurrentProject.Type == ProjectType.Qualhymo);
                }
                return _importQualhymoCommand;
            }
        }
        private RelayCommand _importQualhymoCommand;

        private void ImportQualhymoExecute()
        {
            // No try/catch here: the window's ImportedScenario is shown only after the window
            // closes with OK.
            var window = new Windows.Qualhymo.ImportQualhymo { Owner = Application.Current.MainWindow };
            if (window.ShowDialog() == true)
            {
                DisplayImportedScenario(window.ImportedScenario);
            }
        }
        #endregion

        #region ConvertSWMMToOtthymoCommand
        /// <summary>
        /// The conversion window adds the converted scenario to the active project itself; it is
        /// shown once the window closes with OK.
        /// </summary>
        public ICommand ConvertSWMMToOtthymoCommand
        {
            get
            {
                if (_convertSWMMToOtthymoCommand == null)
                {
                    _convertSWMMToOtthymoCommand = new RelayCommand(param => this.ConvertSWMMToOtthymoExecute(), param => IsOtthymoProject());
                }
                return _convertSWMMToOtthymoCommand;
            }
        }
        private RelayCommand _convertSWMMToOtthymoCommand;

        private void ConvertSWMMToOtthymoExecute()
        {
            // Like the QUALHYMO import, it has no try/catch of its own.
            var window = new ConvertSWMMToOtthymo { Owner = Application.Current.MainWindow };
            if (window.ShowDialog() == true)
            {
                DisplayImportedScenario(window.ConvertedScenario);
            }
        }
        #endregion

        private bool IsOtthymoProject()
        {
            // Only the plain Otthymo type counts; continuous OTTHYMO does not.
            return CurrentProject != null && CurrentProject.Type == ProjectType.Otthymo;
        }
        #endregion

        #region Export
        #region ExportScenarioCommand
        /// <summary>
        /// Writes the current OTTHYMO or QUALHYMO scenario as a command file.
        /// </summary>
        public ICommand ExportScenarioCommand
        {
            get
            {
                if (_exportScenarioCommand == null)
                {
                    _exportScenarioCommand = new RelayCommand(param => this.ExportScenarioExecute(),
                        param => ScenarioExists && (CurrentProject.Type == ProjectType.Otthymo || CurrentProject.Type == ProjectType.Qualhymo));
                }
                return _exportScenarioCommand;
            }
        }
        private RelayCommand _exportScenarioCommand;

        private void ExportScenarioExecute()
        {
            try
            {
                // CanExecute lets only OTTHYMO and QUALHYMO projects through, so every project
                // that is not OTTHYMO is written as QUALHYMO.
                bool otthymo = CurrentProject.Type == ProjectType.Otthymo;
                // OTTHYMO uses the OTTHYMO-89 file filter and QUALHYMO the all-files filter; the
                // scenario name is suggested as the file name.
                string filePath = FileDialogs.SaveFileDialog(otthymo ? Properties.Resources.OTT89_SCENARIO_FILE : Properties.Resources.VO3_ALL, CurrentScenario.Name);
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                // The extent of the drawing gives the size passed to the exporters; an empty
                // extent becomes a 0 by 0 Size instead of Size.Empty.
                Rect extent = CurrentScenario.VisualItemSource.Extent;
                Size size = extent.IsEmpty ? new Size() : extent.Size;
                bool result = otthymo ?
                    BusinessObjects.Otthymo.Export.ExportScenario(filePath, CurrentScenario, size) :
                    ExportQualhymo.ExportScenario(filePath, CurrentScenario, size);

                // The exporter's result alone chooses the message text and its icon.
                MessageBox.Show(result ? Properties.Resources.VO3MAIN_EXPORTSUCCESSFUL : Properties.Resources.VO3MAIN_E_EXPORTSCENARIO, Properties.Resources.VO3MAIN_VO3,
                    MessageBoxButton.OK, result ? MessageBoxImage.Information : MessageBoxImage.Error);
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc);
            }
        }
        #endregion

        #region ExportProjectToVO3Command
        /// <summary>
        /// Saves a copy of the OTTHYMO project in the earlier (VO3) form.
        /// </summary>
        public ICommand ExportProjectToVO3Command
        {
            get
            {
                if (_exportProjectToVO3Command == null)
                {
                    _exportProjectToVO3Command = new RelayCommand(param => this.ExportProjectToVO3Execute(), param => IsOtthymoProject());
                }
                return _exportProjectToVO3Command;
            }
        }
        private RelayCommand _exportProjectToVO3Command;

        private void ExportProjectToVO3Execute()
        {
            try
            {
                // The project name is suggested as the file name; a cancelled dialog exports
                // nothing.
                string filePath = FileDialogs.SaveFileDialog(Properties.Resources.VO3_PROJECT_FILE, CurrentProject.Name);
                if (!string.IsNullOrEmpty(filePath))
                {
                    // SaveAs reports success or failure itself.
                    BusinessObjects.Otthymo.Export.ExportProjectToVO3(filePath, CurrentProject);
                }
            }
            catch (Exception exc)
            {
                // The export refuses projects it cannot convert with a message for the user.
                MessageBox.Show(exc.Message, Properties.Resources.VO3MAIN_VO3, MessageBoxButton.OK, MessageBoxImage.Error);
                Logger.Log.Debug(exc);
            }
        }
        #endregion

        #region Data Table Export
        /// <summary>
        /// Parameter: the command type of the summary table.
        /// </summary>
        public ICommand ExportSelectedGlyphsCommand
        {
            get
            {
                if (_exportSelectedGlyphsCommand == null)
                {
                    // Enabled only when some selected glyph has exactly the parameter's type;
                    // subclasses do not match, because GetType() is compared.
                    _exportSelectedGlyphsCommand = new RelayCommand(param => this.ExportGlyphsExecute(param as Type, true),
                        param => ScenarioExists && param is Type && CurrentScenario.SelectedGlyphs.Any(glyph => glyph.GetType() == (Type)param));
                }
                return _exportSelectedGlyphsCommand;
            }
        }
        private RelayCommand _exportSelectedGlyphsCommand;

        /// <summary>
        /// Parameter: the command type of the summary table.
        /// </summary>
        public ICommand ExportAllGlyphsCommand
        {
            get
            {
                if (_exportAllGlyphsCommand == null)
                {
                    // Enabled for any Type parameter while there is a current scenario, even if no
                    // glyph of that type exists.
                    _exportAllGlyphsCommand = new RelayCommand(param => this.ExportGlyphsExecute(param as Type, false),
                        param => ScenarioExists && param is Type);
                }
                return _exportAllGlyphsCommand;
            }
        }
        private RelayCommand _exportAllGlyphsCommand;

        /// <summary>
        /// Exports the tables of all command types of the scenario into one file.
        /// </summary>
        public ICommand ExportAvailableCommand
        {
            get
            {
                if (_exportAvailableCommand == null)
                {
                    // A null type makes ExportGlyphsExecute write every command type of the
                    // scenario into one file.
                    _exportAvailableCommand = new RelayCommand(param => this.ExportGlyphsExecute(null, false), param => ScenarioExists);
                }
                return _exportAvailableCommand;
            }
        }
        private RelayCommand _exportAvailableCommand;

        private void ExportGlyphsExecute(Type type, bool selectedOnly)
        {
            try
            {
                // A CSV filter is used, with the scenario name suggested as the file name.
                string filePath = FileDialogs.SaveFileDialog("CSV File(*.csv)|*.csv", CurrentScenario.Name);
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                StringBuilder builder = new StringBuilder();
                // Either the one type given or every command type the scenario reports.
                IEnumerable<Type> types = type != null ? new[] { type } : CurrentScenario.GetCommandTypes();
                foreach (Type commandType in types)
                {
                    // GlyphSummary is indexed by the type's short Name, not its full name.
                    IEnumerable<Glyph> glyphs = CurrentScenario.GlyphSummary[commandType.Name];
                    if (selectedOnly)
                    {
                        // The selection filter is lazy; ToList below runs it once, before the
                        // table is written.
                        glyphs = glyphs.Where(glyph => CurrentScenario.SelectedGlyphs.Contains(glyph));
                    }
                    // The table of each type follows its name when several types are written.
                    if (type == null)
                    {
                        builder.AppendLine(commandType.Name);
                    }
                    // With a single type the file holds just its table, with no name line and no
                    // blank line.
                    AppendGlyphTable(builder, commandType, glyphs.ToList());
                    if (type == null)
                    {
                        builder.AppendLine();
                    }
                }

                // The whole text is built in memory and written in one call; the message follows
                // the result of that write.
                bool result = FileWriter.WriteStringToFile(builder.ToString(), filePath);
                MessageBox.Show(result ? Properties.Resources.VO3_EXPORTSUCCESSFUL : Properties.Resources.VO3_E_EXPORT, Properties.Resources.VO3MAIN_VO3,
                    MessageBoxButton.OK, result ? MessageBoxImage.Information : MessageBoxImage.Error);
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc);
            }
        }

        /// <summary>
        /// Writes the columns the scenario summary shows for the type (its public properties,
        /// in PropertyOrder, without Browsable(false) ones and indexers), one row per glyph;
        /// a collection is written as its count.
        /// </summary>
        private static void AppendGlyphTable(StringBuilder builder, Type type, IList<Glyph> glyphs)
        {
            // Public instance properties of the command type, without indexers. Ordering example:
            // properties with PropertyOrder 2, none and 1 come out as 1, 2 and then the unordered
            // one; ties keep reflection order, because OrderBy is stable.
            List<PropertyInfo> properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.Name != "Item" && p.GetIndexParameters().Length == 0)
                .Where(p =>
                {
                    // Only an attribute declared on the property itself counts (inherit false);
                    // Browsable(true) or no attribute keeps the column.
                    object[] atts = p.GetCustomAttributes(typeof(BrowsableAttribute), false);
                    return atts.Length == 0 || ((BrowsableAttribute)atts[0]).Browsable;
                })
                .OrderBy(p =>
                {
                    var order = p.GetCustomAttributes(typeof(WpfPropertyOrderAttribute), false).FirstOrDefault() as WpfPropertyOrderAttribute;
                    // int.MaxValue puts properties without an order after all ordered ones.
                    return order == null ? int.MaxValue : order.Order;
                })
                .ToList();

            // The header row is built from the property names, quoted where needed.
            builder.AppendLine(string.Join(",", properties.Select(p => CsvField(p.Name))));
            foreach (Glyph glyph in glyphs)
            {
                builder.AppendLine(string.Join(",", properties.Select(p =>
                {
                    // Each cell is read by reflection from the glyph.
                    object value = p.GetValue(glyph, null);
                    if (value is ICollection)
                    {
                        // A collection is written as its count; for example, a list of three items
                        // gives 3.
                        value = ((ICollection)value).Count;
                    }
                    // Null gives an empty field; other values use ToString with the current
                    // culture.
                    return CsvField(value == null ? string.Empty : value.ToString());
                })));
            }
        }

        private static string CsvField(string value)
        {
            // A field is quoted only when it holds a comma, a quote or a line break, and inner
            // quotes are doubled: a,b becomes "a,b" and say "hi" becomes "say ""hi""".
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }
        #endregion

        #region Channel and Rating Curve Export
        /// <summary>
        /// Parameter 1: the selected channels; 0: all channels. The scenario pane's export does
        /// the work.
        /// </summary>
        public ICommand ExportChannelCrossSectionCommand
        {
            get
            {
                if (_exportChannelCrossSectionCommand == null)
                {
                    // Forwards the parameter to the active scenario pane's command; CanExecute
                    // checks for the pane first, so Execute assumes there is one.
                    _exportChannelCrossSectionCommand = new RelayCommand(param => ActiveScenarioMainViewModel.ExportChannelCrossSectionCommand.Execute(param),
                        param => ActiveScenarioMainViewModel != null && ActiveScenarioMainViewModel.ExportChannelCrossSectionCommand.CanExecute(param));
                }
                return _exportChannelCrossSectionCommand;
            }
        }
        private RelayCommand _exportChannelCrossSectionCommand;

        /// <summary>
        /// Parameter 1: the selected channels; 0: all channels.
        /// </summary>
        public ICommand ExportChannelRoughnessCommand
        {
            get
            {
                if (_exportChannelRoughnessCommand == null)
                {
                    // Same forwarding as the cross-section export, to the pane's roughness
                    // command.
                    _exportChannelRoughnessCommand = new RelayCommand(param => ActiveScenarioMainViewModel.ExportChannelRoughnessCommand.Execute(param),
                        param => ActiveScenarioMainViewModel != null && ActiveScenarioMainViewModel.ExportChannelRoughnessCommand.CanExecute(param));
                }
                return _exportChannelRoughnessCommand;
            }
        }
        private RelayCommand _exportChannelRoughnessCommand;

        public ICommand ExportSelectedRatingCurvesCommand
        {
            get
            {
                if (_exportSelectedRatingCurvesCommand == null)
                {
                    // Enabled when the selection holds at least one RouteReservoir.
                    _exportSelectedRatingCurvesCommand = new RelayCommand(param => this.ExportRatingCurvesExecute(true),
                        param => ScenarioExists && CurrentScenario.SelectedGlyphs.OfType<RouteReservoir>().Any());
                }
                return _exportSelectedRatingCurvesCommand;
            }
        }
        private RelayCommand _exportSelectedRatingCurvesCommand;

        public ICommand ExportAllRatingCurvesCommand
        {
            get
            {
                if (_exportAllRatingCurvesCommand == null)
                {
                    // Enabled when the scenario has at least one RouteReservoir, selected or not.
                    _exportAllRatingCurvesCommand = new RelayCommand(param => this.ExportRatingCurvesExecute(false),
                        param => ScenarioExists && CurrentScenario.Glyphs.OfType<RouteReservoir>().Any());
                }
                return _exportAllRatingCurvesCommand;
            }
        }
        private RelayCommand _exportAllRatingCurvesCommand;

        /// <summary>
        /// Writes the discharge-storage table of each reservoir, in the format of the channel
        /// export.
        /// </summary>
        private void ExportRatingCurvesExecute(bool selectedOnly)
        {
            try
            {
                // No file name is suggested; a cancelled dialog writes nothing.
                string filePath = FileDialogs.SaveFileDialog("CSV File(*.csv)|*.csv", "");
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                // Lazy sequences, enumerated only while the file is being written.
                IEnumerable<RouteReservoir> reservoirs = selectedOnly ?
                    CurrentScenario.SelectedGlyphs.OfType<RouteReservoir>() :
                    CurrentScenario.Glyphs.OfType<RouteReservoir>();
                // Builds the row format from the precision in the options. With Precision 3 it is
                // {0},{1:F3},{2:F3}, so a discharge of 1.23456 is written as 1.235.
                string lineFormat = string.Format("{{0}},{{1:F{0}}},{{2:F{0}}}", Settings.Singleton.Precision);

                // using closes the file even when writing fails; the catch then logs the error and
                // shows the export error.
                using (var streamwriter = new StreamWriter(filePath))
                {
                    // The header is written even when no reservoir has rows.
                    streamwriter.WriteLine("ReservoirID,DISCHARGE,STORAGE");
                    foreach (RouteReservoir reservoir in reservoirs)
                    {
                        // One row for each discharge-storage pair, led by the reservoir's name; a
                        // reservoir without pairs writes no rows.
                        foreach (var item in reservoir.DischargeStorage)
                        {
                            streamwriter.WriteLine(lineFormat, reservoir.Name, item.Discharge, item.Storage);
                        }
                    }
                }
                // Success is reported only after the writer has been closed.
                MessageBox.Show(Properties.Resources.VO3_EXPORTSUCCESSFUL, Properties.Resources.VO3MAIN_VO3, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception exc)
            {
                // Every failure, from opening the file to formatting a row, is logged first and
                // then reported with the export error message.
                Logger.Log.Debug(exc);
                MessageBox.Show(Properties.Resources.VO3_E_EXPORT, Properties.Resources.VO3MAIN_VO3, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
        #endregion
    }
}
