/*
 * Serves as the view model for one open scenario. It holds the scenario's document panes: a GIS
 * map pane when the scenario has GIS, a schematic treeview pane, and text, result and validation
 * panes opened on demand. It also exposes the ribbon and context-menu commands that act on the
 * scenario. Each command is a lazily created RelayCommand whose execute method usually opens a
 * modal dialog or adds a pane and makes it ActivePane, and whose can-execute method checks the
 * selected glyphs, the project type or the runs' results. Map and schematic extents are kept in
 * step by paired handlers that detach their counterpart while zooming, gated by the
 * SyncMapSchematic setting, and simulation runs execute on a separate thread polled from a
 * BackgroundWorker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using VALRENO;
using VALRENO.Common;
using ESRI.ArcGIS.Controls;
using ThirdParty.Controls;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Common;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.Extention;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Qualhymo;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.GIS;
using VO3.Windows.COtthymo;
using VO3.Windows.Otthymo;
using VO3.Windows.PropertyEditor;
using VO3.Windows.Qualhymo;
using VO3.Windows.RainGaugeManagement;
using VO3.Windows.SWMM;
using VO3.Wrapper;
using RunFactory = VO3.Wrapper.RunFactory;
using RunInterface = VO3.Wrapper.RunInterface;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using VO3.Properties;

namespace VO3
{

    /// <summary>
    /// Extends PaneViewModel, so the scenario view is itself a pane. Its Title follows the scenario
    /// name, and PaneClosing cascades to every child pane held in DocumentPanes.
    /// </summary>
    public class ScenarioMainViewModel : PaneViewModel
    {
        /// <summary>
        /// The scenario this view model was built for, and most commands read it. Some commands
        /// instead read the static Scenario.ActiveScenario or
        /// VO3MainViewModel.Singleton.CurrentScenario, so those act on whichever scenario is active
        /// when they run.
        /// </summary>
        private Scenario _scenario;
        private System.Windows.Forms.Integration.WindowsFormsHost _tableOfContentsHost;
        private ObservableCollection<PaneViewModel> _documentPanes;
        private PaneViewModel _activePane;
        /// <summary>
        /// Cached model validation pane. ModelValidationExecute creates it on first use and adds
        /// this same instance again on later calls, because the field is not cleared when the pane
        /// closes.
        /// </summary>
        private VO3.Windows.SWMM.ModelValidationViewModel _modelValidationViewModel;
        /// <summary>
        /// Property grid that is reloaded after CN conversions. It is assigned only through the
        /// write-only PropertyGridViewModel setter and may stay null, in which case the conversions
        /// skip the reload.
        /// </summary>
        private ContentControlViewModel _propertyGridViewModel;

        #region constructor
        /// <summary>
        /// Setting the scenario raises change notification. It does not move the Name subscription
        /// made in the constructor, which stays attached to the scenario object passed in there.
        /// </summary>
        public Scenario Scenario
        {
            get
            {
                return _scenario;
            }
            set
            {
                _scenario = value;
                OnPropertyChanged("Scenario");
            }
        }

        /// <summary>
        /// Reads through TreeviewViewModel, so it can only be used after the constructor has
        /// created that pane. The GIS event wiring in the constructor depends on this order.
        /// </summary>
        public GraphCanvas Canvas
        {
            get
            {
                return TreeviewViewModel.Canvas;
            }
        }

        public System.Windows.Forms.Integration.WindowsFormsHost TableOfContentsHost
        {
            get { return _tableOfContentsHost; }
            set { _tableOfContentsHost = value; OnPropertyChanged("TableOfContentsHost"); }
        }

        /// <summary>
        /// Extra result panes that RunSimulation resets after every run: hydrograph panes with true
        /// and water-quality panes with false. Both lists start empty.
        /// </summary>
        public IList<HydrographResultsViewModel> HydrographResultsViewModels { get; private set; }
        public IList<HydrographResultsViewModel> WaterQualityResultsViewModels { get; private set; }

        #region Treeview
        public TreeviewViewModel TreeviewViewModel { get; private set; }
        #endregion

        #region GIS
        public GISViewModel GISViewModel { get; private set; }

        /// <summary>
        /// Reads the scenario flag directly rather than checking GISViewModel, so it stays true
        /// even when building the GIS pane failed in the constructor.
        /// </summary>
        public bool HasGIS
        {
            get
            {
                return _scenario.HasGIS;
            }
        }

        /// <summary>
        /// All three conditions must hold: the project is SWMM, the scenario has GIS, and the
        /// VHPermission singleton grants the micro-drainage permission.
        /// </summary>
        public bool HasMicrodrainage
        {
            get
            {
                return Scenario.Project.Type == ProjectType.SWMM && HasGIS && VHPermission.Singleton.HasPermission(VHPermission.EnabledMicroDrainage);
            }
        }

        /// <summary>
        /// Mirrors HasGIS, and its change notification is raised again each time the active
        /// document changes, through the handler hooked in the constructor.
        /// </summary>
        public bool DisplayGIS
        {
            get
            {
                return HasGIS;
            }
        }

        public bool DisplayDrianageTools
        {
            get
            {
                return DisplayGIS && HasMicrodrainage;
            }
        }
        #endregion

        #region DocumentPanes
        /// <summary>
        /// Compares references with the treeview pane. GlyphGISFilter uses it to drop the GIS
        /// visibility filter whenever the schematic is the active pane.
        /// </summary>
        public bool IsTreeViewActive
        {
            get
            {
                return (ActivePane == TreeviewViewModel);
            }
        }
        /// <summary>
        /// Created on first access, which the constructor triggers with its first Add. The GIS
        /// pane, when present, is added before the treeview, and ActivePane falls back to the first
        /// entry.
        /// </summary>
        public ObservableCollection<PaneViewModel> DocumentPanes
        {
            get
            {
                if (_documentPanes == null)
                {
                    _documentPanes = new ObservableCollection<PaneViewModel>();
                }
                return _documentPanes;
            }
        }

        /// <summary>
        /// The getter falls back to the first document pane and caches it, so the map pane is
        /// active at first when the scenario has GIS and the treeview otherwise. With no panes it
        /// returns null and retries on the next read.
        /// </summary>
        public PaneViewModel ActivePane
        {
            get
            {
                if (_activePane == null)
                {
                    _activePane = DocumentPanes.FirstOrDefault();
                }
                return _activePane;
            }
            set
            {
                // Assigning the pane that is already active does nothing: no notification, no
                // IsSelected change and no ActiveDocumentChanged event.
                if (_activePane != value)
                {
                    _activePane = value;
                    OnPropertyChanged("ActivePane");
                    if (_activePane != null)
                    {
                        // Marks the new pane selected. ZoomMapToCanvasExtent and
                        // ZoomCanvasToMapExtent both test IsSelected, so this decides which
                        // direction of extent sync can run.
                        _activePane.IsSelected = true;
                    }
                    if (ActiveDocumentChanged != null)
                    {
                        ActiveDocumentChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds a new list of menu controls on every read, so each consumer gets new MenuItems
        /// that reflect the current command types and GIS state.
        /// </summary>
        public List<Control> SelectionMenu
        {
            get { return SetupSelectionMenu(); }
        }
        #endregion constructor
        #region public method
        /// <summary>
        /// Construction order is fixed. First the result lists, then the treeview pane (Canvas
        /// depends on it), then the optional GIS pane and its extent handlers, then the treeview is
        /// added to DocumentPanes and ActiveDocumentChanged is hooked.
        /// </summary>
        public ScenarioMainViewModel(Scenario scenario)
        {
            VALRENO.Common.BindingErrorTraceListener.SetTrace();
            _scenario = scenario;
            // The pane's tab shows its scenario's name, renamed with it.
            Title = _scenario.Name;
            _scenario.PropertyChanged += (s, e) => { if (e.PropertyName == "Name") Title = _scenario.Name; };
            HydrographResultsViewModels = new List<HydrographResultsViewModel>();
            WaterQualityResultsViewModels = new List<HydrographResultsViewModel>();

            #region Treeview
            TreeviewViewModel = new TreeviewViewModel(_scenario);
            #endregion

            #region GIS
            
            if (_scenario.HasGIS)
            {
                // Any failure while creating the map pane or wiring its events is logged and
                // swallowed. Construction then continues with only the treeview pane, and
                // GISViewModel may be null or only partly wired.
                try
                {
                    GISViewModel = new GISViewModel(_scenario, this);
                    GISViewModel.ShownWarningMessage = false;
                    DocumentPanes.Add(GISViewModel);

                    // When the canvas asks for an extent update, the request goes to the map-side
                    // handler. With syncing on, that handler zooms the canvas to the map's current
                    // extent.
                    Canvas.OnCanvasExtentNeedUpdated += (s, e) => { this.OnMapExtentChanged(null, null); };
                    // Two-way extent sync: canvas extent changes drive the map, and map extent
                    // changes drive the canvas. Each zoom method detaches the opposite handler
                    // while it zooms, so the two do not keep triggering each other.
                    Canvas.ItemSource.ExtentChanged += OnCanvasExtentChanged;
                    GISViewModel.MapControl.OnExtentUpdated += new IMapControlEvents2_Ax_OnExtentUpdatedEventHandler(OnMapExtentChanged);
                }
                catch (Exception exception)
                {
                    Logger.Log.Debug(exception);
                }
            }
            #endregion

            // Added after the GIS pane, so with GIS the map pane is first in DocumentPanes and
            // becomes the default ActivePane.
            DocumentPanes.Add(TreeviewViewModel);
            // Keeps DisplayGIS and DisplayDrianageTools notified on every real change of
            // ActivePane, because the setter raises this event only when the pane differs.
            ActiveDocumentChanged += new EventHandler(ScenarioMainViewModel_ActiveDocumentChanged);
        }

        /// <summary>
        /// Canvas side of the sync. It does nothing unless the global SyncMapSchematic setting is
        /// on, so the user can decouple the two views.
        /// </summary>
        private void OnCanvasExtentChanged(object sender, EventArgs e)
        {
            if (VO3.BusinessObjects.Settings.Singleton.SyncMapSchematic)
            {
                ZoomMapToCanvasExtent();
            }
        }

        /// <summary>
        /// Map side of the sync. The constructor's canvas lambda calls it with two null arguments,
        /// which is harmless because neither argument is read.
        /// </summary>
        private void OnMapExtentChanged(object sender, IMapControlEvents2_OnExtentUpdatedEvent e)
        {
            if (VO3.BusinessObjects.Settings.Singleton.SyncMapSchematic)
            {
                this.ZoomCanvasToMapExtent();
            }
        }

        private void ScenarioMainViewModel_ActiveDocumentChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("DisplayGIS");
            OnPropertyChanged("DisplayDrianageTools");
        }
        #region GIS

        /// <summary>
        /// Fits the map to the glyphs currently visible on the canvas. It returns early when the
        /// scenario has no GIS or no map, and when the map pane is not the selected pane.
        /// </summary>
        public void ZoomMapToCanvasExtent()
        {
            if (!_scenario.HasGIS || _scenario.GISMap == null)
            {
                return;
            }
            if (!GISViewModel.IsSelected)
            {
                return;
            }
            // Detaching the map extent handler first keeps this zoom from calling
            // ZoomCanvasToMapExtent and bouncing back. The handler is reattached right after
            // ZoomToGlyph.
            this.GISViewModel.MapControl.OnExtentUpdated -= OnMapExtentChanged;
            _scenario.GISMap.ZoomToGlyph(this.Canvas.getGlyphsInCurrentView());
            this.GISViewModel.MapControl.OnExtentUpdated += OnMapExtentChanged;
        }

        /// <summary>
        /// Counterpart of ZoomMapToCanvasExtent: fits the canvas to the glyphs inside the map's
        /// extent. It runs only while the treeview pane is selected and the zoomable canvas exists.
        /// </summary>
        public void ZoomCanvasToMapExtent()
        {
            if (!_scenario.HasGIS || _scenario.GISMap == null || Canvas.ZoomableCanvas == null)
            {
                return;
            }
            if (!TreeviewViewModel.IsSelected)
            {
                return;
            }
            // Detaches the canvas extent handler for the same reason, so zooming the canvas does
            // not zoom the map again.
            this.Canvas.ItemSource.ExtentChanged -= OnCanvasExtentChanged;
            Canvas.ZoomToGlyphs(_scenario.GISMap.GetGlyphsWithinExtent());
            this.Canvas.ItemSource.ExtentChanged += OnCanvasExtentChanged;
        }

        /// <summary>
        /// Makes the glyph the only selection, flashes it on the canvas and zooms the map to it,
        /// refreshing the active map view when there is one. A null glyph does nothing, and errors
        /// such as a missing GIS map are logged.
        /// </summary>
        public void SelectGlyphAndZoomIn(Glyph glyph)
        {
            try
            {
                if (glyph != null)
                {
                    _scenario.ClearSelectedGlyphs();
                    glyph.IsSelected = true;

                    Canvas.FocusFlashElement(glyph);
                    _scenario.GISMap.ZoomToGlyph(glyph);
                    if (_scenario.GISMap.ActiveView != null)
                    {
                        _scenario.GISMap.ActiveView.Refresh();
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Brings the map pane forward. When there is no GIS pane, ActivePane becomes null and the
        /// dereference on the next line is caught and logged.
        /// </summary>
        public void ShowGISControl()
        {
            try
            {
                ActivePane = GISViewModel;
                GISViewModel.IsSelected = true;
                GISViewModel.IsActive = true;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion GIS
        #endregion

        #region contextual menu
        /// <summary>
        /// Builds one MenuItem and, when subMenu is given, appends it to that parent, so callers
        /// can ignore the return value for leaf items. Tag holds the optional glyph type, and
        /// command and parameter are set only when they are not null.
        /// </summary>
        private MenuItem CreateMenuItem(string header, MenuItem subMenu = null, Type type = null, ICommand command = null, object commandParameter = null)
        {

            MenuItem menu = new MenuItem();
            menu.Header = header;
            menu.Tag = type;
            if (subMenu != null)
            {
                subMenu.Items.Add(menu);
            }
            if (command != null)
            {
                menu.Command = command;
            }
            if (commandParameter != null)
            {
                menu.CommandParameter = commandParameter;
            }

            return menu;
        }

        /// <summary>
        /// Decides whether a glyph counts for the selection commands. With the treeview active or
        /// without GIS, every glyph passes; otherwise the glyph's local map layer must be visible
        /// and, in SWMM scenarios, its system type must match the map's.
        /// </summary>
        private bool GlyphGISFilter(Glyph glyph)
        {
            bool result = true;
            if (!IsTreeViewActive && this.HasGIS)
            {
                // The cast requires GetLocalLayer to return a GenericLayer for this glyph; any
                // other type throws InvalidCastException to the caller, and the traversal commands
                // catch and log it.
                result = ((GenericLayer)Scenario.GISMap.GetLocalLayer(glyph)).Visible;
                if (_scenario is ScenarioSWMM)
                {
                    object value = glyph.GetPropertyValue("SystemType");
                    // Bit test between the two system types. A glyph SystemType of 2 against a map
                    // SystemType of 1 gives 2 & 1 = 0, so the glyph is rejected; against 3 it
                    // gives 2 and passes. A null or non-enum value leaves the layer result as it
                    // is.
                    if (value != null && value is Enum && (Convert.ToInt32(value) & Convert.ToInt32(_scenario.GISMap.SystemType)) == 0)
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the selection context menu: Select All and Invert Selection, a separator, then
        /// Select Upstream and Select Downstream submenus. Each submenu has an unfiltered parent
        /// item, a GIS-filtered Select All entry and per-group entries built from the scenario's
        /// command types.
        /// </summary>
        private List<Control> SetupSelectionMenu()
        {
            List<Control> menuItems = new List<Control>();
            Dictionary<GlyphGroupType, List<Type>> dic = new Dictionary<GlyphGroupType, List<Type>>();

            // Groups the scenario's command types by GlyphGroupType, so each group becomes either
            // one leaf item or its own submenu in both traversal menus.
            foreach (Type type in _scenario.GetCommandTypes())
            {
                GlyphGroupType groupType = GlyphGroupAttribute.GetGroupType(type);
                if (!dic.ContainsKey(groupType))
                {
                    dic.Add(groupType, new List<Type>());
                }
                dic[groupType].Add(type);
            }

            // This filter is passed as a command parameter. The upstream and downstream commands
            // cast the parameter back to Func<Glyph, bool> and apply it to each glyph they reach.
            Func<Glyph, bool> filter = delegate(Glyph glyph)
            {
                return GlyphGISFilter(glyph);
            };
            // SelectAllCommandExecute and InvertSelectionExecute take no parameter, so the filter
            // attached to these two items is not read when they run.
            menuItems.Add(CreateMenuItem("Select All", null, null, SelectAllCommand, filter));
            menuItems.Add(CreateMenuItem("Invert Selection", null, null, InvertSelection, filter));

            menuItems.Add(new System.Windows.Controls.Separator());
            // Two passes build identical submenus: i = 0 for upstream and i = 1 for downstream.
            // They differ only in the command and the label.
            for (int i = 0; i < 2; i++)
            {
                ICommand command = (i == 0)
                                       ? SelectAllUpstream
                                       : SelectAllDownstream;
                string name = (i == 0) ? "Upstream" : "Downstream";
                // The parent item carries the command but no parameter, so clicking it selects
                // everything upstream or downstream with no filter.
                MenuItem upstreamMenu = CreateMenuItem("Select " + name, null, null, command);

                menuItems.Add(upstreamMenu);
                CreateMenuItem("Select All " + name, upstreamMenu, null, command, filter);
                upstreamMenu.Items.Add(new Separator());
                foreach (GlyphGroupType key in dic.Keys)
                {
                    List<Type> types = dic[key];
                    // A group with a single type gets one leaf item directly under the submenu.
                    // Raingauge and the base Glyph type never get an item, here or in the
                    // multi-type branch.
                    if (types.Count == 1)
                    {
                        Type type = types.FirstOrDefault();
                        if (!type.Equals(typeof(Raingauge)) && !type.Equals(typeof(Glyph)))
                        {
                            // The test is glyph.GlyphType.IsAssignableFrom(type). It holds when
                            // type equals the glyph's GlyphType or derives from it, so a glyph
                            // whose GlyphType is HydroGraph also matches a StandHyd item.
                            Func<Glyph, bool> condition = delegate(Glyph glyph) { return glyph.GlyphType.IsAssignableFrom(type) && GlyphGISFilter(glyph); };
                            CreateMenuItem(VO3.BusinessObjects.Extention.ExtentionMethods.GetName(type), upstreamMenu, null, command, condition);
                        }
                    }
                    else
                    {
                        // A group with several types gets its own submenu, and its parameter is
                        // the GlyphGroupType key. The commands' cast to Func<Glyph, bool> turns
                        // that key into null, so clicking the header itself applies no filter.
                        MenuItem groupMenu = CreateMenuItem(key.ToString(), upstreamMenu, null, command, key);
                        // Copied into a local so each group's condition delegate keeps its own
                        // key.
                        GlyphGroupType groupType = key;
                        // The All entry matches by the group attribute of the glyph's runtime
                        // class, not by GlyphType, so every glyph class tagged with this group
                        // qualifies.
                        Func<Glyph, bool> condition = delegate(Glyph glyph) { return GlyphGroupAttribute.GetGroupType(glyph.GetType()) == groupType && GlyphGISFilter(glyph); };
                        CreateMenuItem("All " + key.ToString(), groupMenu, null, command, condition);
                        groupMenu.Items.Add(new System.Windows.Controls.Separator());

                        foreach (Type type in types)
                        {
                            if (!type.Equals(typeof(Raingauge)) && !type.Equals(typeof(Glyph)))
                            {
                                // Local copy, so each leaf delegate captures its own type rather
                                // than the shared loop variable.
                                Type glyphType = type;
                                condition = delegate(Glyph glyph) { return glyph.GlyphType.IsAssignableFrom(glyphType) && GlyphGISFilter(glyph); };
                                CreateMenuItem(VO3.BusinessObjects.Extention.ExtentionMethods.GetName(glyphType), groupMenu, null, command, condition);
                            }
                        }
                    }
                }
            }

            return menuItems;
        }
        #endregion

        /// <summary>
        /// Lets every child pane run its own closing logic before the base class closes this pane.
        /// </summary>
        public override void PaneClosing()
        {
            foreach (PaneViewModel paneViewModel in DocumentPanes)
            {
                paneViewModel.PaneClosing();
            }
            base.PaneClosing();
        }
        #region ribbon
        #region editting
        #region Operation Undo
        private RelayCommand _undoCommand;
        /// <summary>
        /// Created once on first read and cached, as with every command property in this class, so
        /// bindings always see the same ICommand instance and its can-execute delegate.
        /// </summary>
        public ICommand UndoCommand
        {
            get
            {
                if (_undoCommand == null)
                {
                    _undoCommand = new RelayCommand(param => this.OperationUndoExecute(), param => this.OperationUndoCanExecute());
                }
                return _undoCommand;
            }
        }

        /// <summary>
        /// Resets the current GIS tool to None before undoing, so no map tool stays armed while the
        /// model changes, then undoes exactly one step.
        /// </summary>
        private void OperationUndoExecute()
        {
            if (HasGIS)
            {
                GISViewModel.SetCurrentTool(GISViewModel.ToolType.None);
            }
            _scenario.UndoRedo.Undo(1);
        }

        /// <summary>
        /// Enables Undo only while the scenario's undo stack has at least one entry.
        /// </summary>
        private bool OperationUndoCanExecute()
        {
            return _scenario.UndoRedo.UndoCount > 0;
        }
        #endregion

        #region Operation Redo
        private RelayCommand _redoCommand;
        public ICommand RedoCommand
        {
            get
            {
                if (_redoCommand == null)
                {
                    _redoCommand = new RelayCommand(param => this.OperationRedoExecute(), param => this.OperationRedoCanExecute());
                }
                return _redoCommand;
            }
        }

        /// <summary>
        /// Same pattern as undo: clears the GIS tool, then redoes exactly one step. The command is
        /// enabled only while RedoCount is above zero.
        /// </summary>
        private void OperationRedoExecute()
        {
            if (HasGIS)
            {
                GISViewModel.SetCurrentTool(GISViewModel.ToolType.None);
            }
            _scenario.UndoRedo.Redo(1);
        }

        private bool OperationRedoCanExecute()
        {
            return _scenario.UndoRedo.RedoCount > 0;
        }
        #endregion Operation Redo

        #region ConvertCNStar

        private RelayCommand _convertCNStarCommand;
        public ICommand ConvertCNStar
        {
            get
            {
                if (_convertCNStarCommand == null)
                {
                    _convertCNStarCommand = new RelayCommand(param => this.ConvertCNStarExecute(), param => this.ConvertCNStarCanExecute());
                }
                return _convertCNStarCommand;
            }
        }

        /// <summary>
        /// Write-only hook through which the property grid is handed in, so the CN conversions can
        /// reload it after changing values.
        /// </summary>
        public ContentControlViewModel PropertyGridViewModel
        {
            set { _propertyGridViewModel = value; }
        }

        /// <summary>
        /// Collects the selected hydrographs except ScsHyd, checks whether any already uses CNIII
        /// or CN*, and then opens CNStarEditor on the collected list.
        /// </summary>
        private void ConvertCNStarExecute()
        {
            var hydrographs = new List<HydroGraph>();

            try
            {
                bool hasCNStar = false;
                bool hasCNIII = false;
                // Reads the static Scenario.ActiveScenario rather than _scenario, so the selection
                // comes from whichever scenario is active.
                foreach (var item in Scenario.ActiveScenario.SelectedGlyphs.OfType<HydroGraph>().ToList())
                {
                    if (!(item is ScsHyd))
                    {
                        hydrographs.Add(item);
                        // StandHyd exposes its flags through LossMethod, while other hydrograph
                        // types are read by property name, where a null value converts to false.
                        // The |= keeps a flag true once any glyph has set it.
                        hasCNStar |= (item is StandHyd) ? ((StandHyd)item).LossMethod.IsCNStar : Convert.ToBoolean(item.GetPropertyValue("IsCNStar"));
                        hasCNIII |= (item is StandHyd) ? ((StandHyd)item).LossMethod.IsCNIII : Convert.ToBoolean(item.GetPropertyValue("IsCNIII"));
                    }
                }

                // CNIII anywhere in the selection blocks the conversion outright. CN* only asks
                // for confirmation, and both No and Cancel abort.
                if (hasCNIII)
                {
                    System.Windows.MessageBox.Show("CNIII has been use. It's not suggested to convert to CN*.", "Convert to CN*", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    return;
                }
                if (hasCNStar)
                {
                    if (System.Windows.MessageBox.Show("The Converted to CN* has been applied selected commands. It's not recommanded to do it twice. Do you want to continue?", "Convert to CN*", System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Warning) != System.Windows.MessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                var dialog = new VO3.Windows.Otthymo.CNStarEditor(hydrographs);
                // When the editor reports a change of the modified-CN check, the property grid is
                // reloaded. The cast requires the grid's Content to be a WpfPropertyGrid
                // PropertyGrid.
                dialog.onModifiedCNCheckChanged += (s, e) =>
                {
                    if (_propertyGridViewModel != null)
                    {
                        (_propertyGridViewModel.Content as System.Windows.Controls.WpfPropertyGrid.PropertyGrid).DoReload();
                    }
                };

                // Owned by the main window, so the modal dialog stays on top of it and centred
                // with it.
                dialog.Owner = System.Windows.Application.Current.MainWindow;
                dialog.ShowDialog();
            }
            catch (System.Exception e)
            {
                Logger.Log.Debug(e);
            }
        }

        /// <summary>
        /// Enabled when at least one NasHyd, StandHyd or WilHyd is selected. Execution then also
        /// takes any other selected hydrograph type except ScsHyd.
        /// </summary>
        private bool ConvertCNStarCanExecute()
        {
            bool result = false;
            if (Scenario.ActiveScenario != null)
            {
                result = Scenario.ActiveScenario.SelectedGlyphs.OfType<NasHyd>().ToList().Count > 0 ||
                         Scenario.ActiveScenario.SelectedGlyphs.OfType<StandHyd>().ToList().Count > 0 ||
                         Scenario.ActiveScenario.SelectedGlyphs.OfType<WilHyd>().ToList().Count > 0;
            }

            return result;
        }
        #endregion

        #region ConvertCNIII

        private RelayCommand _convertCNIIICommand;

        public ICommand ConvertCNIII
        {
            get
            {
                if (_convertCNIIICommand == null)
                {
                    _convertCNIIICommand = new RelayCommand(param => this.ConvertCNIIIExecute(), param => this.ConvertCNIIICanExecute());
                }
                return _convertCNIIICommand;
            }
        }
        /// <summary>
        /// Converts CN from AMC II to AMC III on every selected hydrograph except ScsHyd. It asks
        /// for one confirmation, whose wording depends on whether any glyph is already flagged
        /// IsCNIII.
        /// </summary>
        private void ConvertCNIIIExecute()
        {
            var hydrographs = new List<HydroGraph>();

            try
            {
                bool hasCNIII = false;
                foreach (var item in Scenario.ActiveScenario.SelectedGlyphs.OfType<HydroGraph>().ToList())
                {
                    if (!(item is ScsHyd))
                    {
                        hydrographs.Add(item);
                        hasCNIII |= (item is StandHyd) ? ((StandHyd)item).LossMethod.IsCNIII : Convert.ToBoolean(item.GetPropertyValue("IsCNIII"));
                    }
                }

                // Only Yes proceeds; No and Cancel both return before any glyph is changed.
                if (System.Windows.MessageBox.Show(hasCNIII ? "The Converted to CNIII has been applied selected commands. It's not recommanded to do it twice. Do you want to continue?" : "Do you want to convert CN (AMC II) to CN (AMC III)? This is only necessary when reginal storm (e.g. Hazel and Timmins) is used.", "Convert to CNIII", System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Information) != System.Windows.MessageBoxResult.Yes)
                {
                    return;
                }

                foreach (var hyd in hydrographs)
                {
                    if (hyd is StandHyd)
                    {
                        // CNIII = 23 × CN / (10 + 0.13 × CN), clamped to 2..100 and rounded to a
                        // whole number with banker's rounding. For example, CN 70 gives 1610 /
                        // 19.1 ≈ 84.29, stored as 84; CN 100 gives 2300 / 23 = 100; CN 0 gives 0,
                        // which is raised to 2.
                        decimal newCN = ((StandHyd)hyd).LossMethod.Cn;
                        ((StandHyd)hyd).LossMethod.Cn = Math.Round(Math.Min(100, Math.Max(2, (23 * newCN / (10 + 0.13m * newCN)))), MidpointRounding.ToEven);
                        ((StandHyd)hyd).LossMethod.IsCNIII = true;
                    }
                    else
                    {
                        // Other types are read and written by property name with the same formula
                        // and flag. A null Cn converts to 0, which the clamp turns into 2.
                        decimal newCN = Convert.ToDecimal(hyd.GetPropertyValue("Cn"));
                        hyd.SetPropertyValue("Cn", Math.Round(Math.Min(100, Math.Max(2, (23 * newCN / (10 + 0.13m * newCN)))), MidpointRounding.ToEven));
                        hyd.SetPropertyValue("IsCNIII", true);
                    }

                    // Appends a dated note to Comments3, adding | as a separator when notes
                    // already exist, so each repeated conversion leaves its own note.
                    if (hyd.Comments3 != null && hyd.Comments3.Length > 0)
                    {
                        hyd.Comments3 += "|";
                    }
                    hyd.Comments3 += String.Format("The CN is converted to CNIII on {0:yyyy-MM-dd}", DateTime.Now);
                    // Ends the edit on this glyph once its CN, flag and note have all been
                    // written.
                    hyd.EndEdit();
                }

                // The reload runs once, after every glyph has been converted, so the grid shows
                // the new CN values.
                if (_propertyGridViewModel != null)
                {
                    (_propertyGridViewModel.Content as System.Windows.Controls.WpfPropertyGrid.PropertyGrid).DoReload();
                }
            }
            catch (System.Exception e)
            {
                Logger.Log.Debug(e);
            }
        }

        /// <summary>
        /// Same enabling rule as ConvertCNStarCanExecute: any selected NasHyd, StandHyd or WilHyd.
        /// </summary>
        private bool ConvertCNIIICanExecute()
        {
            bool result = false;
            if (Scenario.ActiveScenario != null)
            {
                result = Scenario.ActiveScenario.SelectedGlyphs.OfType<NasHyd>().ToList().Count > 0 ||
                         Scenario.ActiveScenario.SelectedGlyphs.OfType<StandHyd>().ToList().Count > 0 ||
                         Scenario.ActiveScenario.SelectedGlyphs.OfType<WilHyd>().ToList().Count > 0;
            }

            return result;
        }
        #endregion

        #region Batch Assign Values
        public ICommand BatchAssignValues
        {
            get
            {
                if (_batchAssignValuesCommand == null)
                {
                    _batchAssignValuesCommand = new RelayCommand(param => this.BatchAssignValuesExecute());
                }
                return _batchAssignValuesCommand;
            }
        }

        private RelayCommand _batchAssignValuesCommand;
        /// <summary>
        /// Opens the batch assignment dialog modally over the main window. There is no can-execute
        /// check, so the command is always enabled.
        /// </summary>
        private void BatchAssignValuesExecute()
        {
            try
            {
                var dialog = new BatchAssignValues { Owner = Application.Current.MainWindow };
                dialog.ShowDialog();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        #region commandCalibration

        public ICommand CommandCalibration
        {
            get
            {
                if (_commandCalibration == null)
                {
                    _commandCalibration = new RelayCommand(param => this.CommandCalibrationExecute());
                }
                return _commandCalibration;
            }
        }

        private RelayCommand _commandCalibration;
        /// <summary>
        /// Opens the calibration dialog modally over the main window. The command has no
        /// can-execute check and is always enabled.
        /// </summary>
        private void CommandCalibrationExecute()
        {
            try
            {
                var dialog = new CommandCalibration { Owner = Application.Current.MainWindow };
                dialog.ShowDialog();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        #region Export Channel Cross Section
        public ICommand ExportChannelCrossSectionCommand
        {
            get
            {
                if (_exportChannelCrossSectionCommand == null)
                {
                    // Cross-section export passes data type 2. The command parameter is forwarded
                    // as the scope, where the boxed integer 0 exports every channel.
                    _exportChannelCrossSectionCommand = new RelayCommand(param => this.ExportChannelExecute(2, param),
                        param => this.ExportChannelCanExecute());
                }
                return _exportChannelCrossSectionCommand;
            }
        }

        private RelayCommand _exportChannelCrossSectionCommand;
        #endregion

        #region Export Channel Roughness Data
        public ICommand ExportChannelRoughnessCommand
        {
            get
            {
                if (_exportChannelRoughnessCommand == null)
                {
                    // Roughness export passes data type 1 and shares the scope handling and the
                    // enabling rule with the cross-section export.
                    _exportChannelRoughnessCommand = new RelayCommand(param => this.ExportChannelExecute(1, param),
                        param => this.ExportChannelCanExecute());
                }
                return _exportChannelRoughnessCommand;
            }
        }

        private RelayCommand _exportChannelRoughnessCommand;
        #endregion

        /// <summary>
        /// Enabled while the active scenario has any RouteChannel, selected or not.
        /// </summary>
        private bool ExportChannelCanExecute()
        {
            return VO3.BusinessObjects.Scenario.ActiveScenario.Glyphs.OfType<RouteChannel>().Count() > 0;
        }

        /// <summary>
        /// Writes one CSV row per table entry for each exported channel, after a header line. Data
        /// type 1 writes RoughnessSegmentTable rows and 2 writes DistanceElevationTable rows; when
        /// the save dialog returns null, nothing is written.
        /// </summary>
        private void ExportChannelExecute(int dataType, object scope)
        {
            try
            {
                var filePath = FileDialogs.SaveFileDialog("CSV File(*.csv)|*.csv", "");
                if (filePath != null)
                {
                    // The writer is disposed before the confirmation message, so the file is
                    // complete and closed by the time the user is told about it.
                    using (var streamwriter = new StreamWriter(filePath))
                    {
                        var selectedChannels = VO3.BusinessObjects.Scenario.ActiveScenario.SelectedGlyphs.OfType<RouteChannel>();
                        var channels = VO3.BusinessObjects.Scenario.ActiveScenario.Glyphs.OfType<RouteChannel>();
                        // Selected channels take priority. With none selected, or with scope 0
                        // (all), every channel in the active scenario is exported.
                        if (selectedChannels.Count() > 0 && !Equals(scope, 0))
                        {
                            channels = selectedChannels;
                        }

                        // Builds the row format from the precision setting. With Precision 2 it
                        // becomes {0},{1:F2},{2:F2}, so channel C1 at distance 12.5 with roughness
                        // 0.25 is written as C1,12.50,0.25 in a culture that uses a point as
                        // decimal separator.
                        var lineFormat = string.Format("{{0}},{{1:F{0}}},{{2:F{0}}}", VO3.BusinessObjects.Settings.Singleton.Precision);
                        if (dataType == 1)
                        {
                            streamwriter.WriteLine("ChannelID,SEGDIST[m],ROUGHNESS");
                            foreach (var RouteChannel in channels)
                            {
                                foreach (var item in RouteChannel.RoughnessSegmentTable)
                                {
                                    // Rows for a channel follow the order of its table, and
                                    // channels follow the order of the glyph sequence.
                                    streamwriter.WriteLine(lineFormat, RouteChannel.Name, item.SegmentDistance, item.Rough);
                                }
                            }
                        }
                        else if (dataType == 2)
                        {
                            streamwriter.WriteLine("ChannelID,DIST[m],ELEV[m]");
                            foreach (var RouteChannel in channels)
                            {
                                foreach (var item in RouteChannel.DistanceElevationTable)
                                {
                                    streamwriter.WriteLine(lineFormat, RouteChannel.Name, item.Distance, item.Elevation);
                                }
                            }
                        }
                    }
                    MessageBox.Show((dataType == 1 ? "Roughness data" : "Cross section data") + " is exported to " + filePath,
                        "Export Channel Data", MessageBoxButton.OK, MessageBoxImage.Information);

                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        #region Plot Calibration Data
        public ICommand PlotCalibrationDataCommand
        {
            get
            {
                if (_plotCalibrationDataCommand == null)
                {
                    _plotCalibrationDataCommand = new RelayCommand(param => this.PlotCalibrationDataExecute());
                }
                return _plotCalibrationDataCommand;
            }
        }

        private RelayCommand _plotCalibrationDataCommand;

        /// <summary>
        /// Three checks run in order, each stopping with an information message: some run has
        /// results, the active scenario has a calibration config or a flow gauge, and it has at
        /// least one run. Only then does the calibration setup dialog open.
        /// </summary>
        private void PlotCalibrationDataExecute()
        {
            try
            {
                if (!ValidateSummaryResultsExists())
                {
                    MessageBox.Show("Current scenario does not have simulation results. Run or Re-run simuation",
                        VO3Main.MainForm.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // A gauge counts as missing only when the calibration config list is empty and
                // HasFlowGauge is also false.
                if (VO3.BusinessObjects.Scenario.ActiveScenario.CalibrationConfig.Count == 0
                    && VO3.BusinessObjects.Scenario.ActiveScenario.HasFlowGauge == false)
                {
                    MessageBox.Show("There is no gauge defined in current scenario. Please define one by selecting the glyph correspinding to the gauge and then check \"Has Gauge Here\".",
                        VO3Main.MainForm.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (VO3.BusinessObjects.Scenario.ActiveScenario.ScenarioRuns.Count == 0)
                {
                    MessageBox.Show("This is no run defined. Please define one by using the Run button in simulation ribbon.",
                        VO3Main.MainForm.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                var dialog = new VO3.Windows.PlotCalibrationSetup(VO3.BusinessObjects.Scenario.ActiveScenario) { Owner = Application.Current.MainWindow };
                // Registers the help topic key on the dialog before it is shown, so help inside
                // the dialog resolves to this topic.
                HelpProvider.SetHelpString(dialog, "plotCalibrationdata_helpfile");
                dialog.ShowDialog();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        #endregion

        #region ScenarioComparison
        public ICommand ScenarioComparisonCommand
        {
            get
            {
                if (_scenarioComparisonCommand == null)
                {
                    _scenarioComparisonCommand = new RelayCommand(param => this.ScenarioComparisonExecute());
                }
                return _scenarioComparisonCommand;
            }
        }

        private RelayCommand _scenarioComparisonCommand;

        /// <summary>
        /// Opens the comparison dialog modally, passing null to its constructor. The command has no
        /// can-execute check.
        /// </summary>
        private void ScenarioComparisonExecute()
        {
            try
            {
                new ScenarioComparison(null) { Owner = Application.Current.MainWindow }.ShowDialog();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        #endregion

        #region WaterBalance

        public ICommand WaterBalanceCommand
        {
            get
            {
                if (_waterBalanceCommand == null)
                {
                    _waterBalanceCommand = new RelayCommand(param => this.WaterBalanceExecute(),
                        parm => this.WaterBalanceCanExecute());
                }
                return _waterBalanceCommand;
            }
        }

        private RelayCommand _waterBalanceCommand;

        /// <summary>
        /// Opens the viewer on the active scenario's current run, with the first selected glyph, or
        /// null when nothing is selected.
        /// </summary>
        private void WaterBalanceExecute()
        {
            try
            {
                new VO3.Windows.WaterBalanceViewer(VO3.BusinessObjects.Scenario.ActiveScenario.Run, VO3.BusinessObjects.Scenario.ActiveScenario.SelectedGlyphs.Count > 0 ? VO3.BusinessObjects.Scenario.ActiveScenario.SelectedGlyphs[0] : null) { Owner = Application.Current.MainWindow }.ShowDialog();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Needs at least one selected glyph in this view model's scenario, and water balance
        /// available on that glyph's scenario. Only the first selected glyph is checked.
        /// </summary>
        public bool WaterBalanceCanExecute()
        {
            return _scenario.SelectedGlyphs.Count > 0 && _scenario.SelectedGlyphs[0].Scenario.IsWaterBalanceAvailable;
        }

        #endregion
        #region QUALHYMO

        #region SetupQualhymoOptions

        public ICommand SetupQualhymoOptions
        {
            get
            {
                if (_setupQualhymoOptionsCommand == null)
                {
                    _setupQualhymoOptionsCommand = new RelayCommand(param => this.SetupQualhymoOptionsExecute(), this.SetupQualhymoOptionsCanExecute);
                }
                return _setupQualhymoOptionsCommand;
            }
        }

        private RelayCommand _setupQualhymoOptionsCommand;

        /// <summary>
        /// Has no try block, unlike most dialog commands here, so an exception propagates to
        /// whoever invoked the command.
        /// </summary>
        private void SetupQualhymoOptionsExecute()
        {
            var dialog = new VO3.Windows.Qualhymo.SimulationEngineEditor { Owner = Application.Current.MainWindow };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Enabled only for QUALHYMO scenarios. The RelayCommand receives this method directly,
        /// which is why it takes an unused parameter.
        /// </summary>
        private bool SetupQualhymoOptionsCanExecute(object value)
        {
            return Scenario is ScenarioQualhymo;
        }
        #endregion
        #endregion
        #endregion
        #region glyph

        #region SelectAllCommand

        public ICommand SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    _selectAllCommand = new RelayCommand(param => this.SelectAllCommandExecute());
                }
                return _selectAllCommand;
            }
        }

        private RelayCommand _selectAllCommand;
        /// <summary>
        /// Marks every item of the scenario's VisualItemSource as selected. Existing selections
        /// stay selected, and the command parameter is not read.
        /// </summary>
        private void SelectAllCommandExecute()
        {
            foreach (IVisualObject visualItem in Scenario.VisualItemSource)
            {
                visualItem.IsSelected = true;
            }
        }
        #endregion

        /// <summary>
        /// Both traversal commands are enabled only with exactly one glyph selected, and that glyph
        /// is the starting point of the walk.
        /// </summary>
        public ICommand SelectAllUpstream
        {
            get
            {
                if (_selectAllUpstreamCommand == null)
                {
                    _selectAllUpstreamCommand = new RelayCommand(param => this.SelectAllUpstreamExecute(param),
                        param => this.SelectFeatureCanExecute());
                }
                return _selectAllUpstreamCommand;
            }
        }

        private RelayCommand _selectAllUpstreamCommand;
        /// <summary>
        /// Takes the single selected glyph as the start, clears the selection, then selects its
        /// ancestors. The start glyph ends up unselected unless it is reachable from itself; a
        /// parameter that is not a Func&lt;Glyph, bool&gt; becomes null, and every ancestor is
        /// selected.
        /// </summary>
        private void SelectAllUpstreamExecute(object param)
        {
            try
            {
                Glyph selectedGlyph = _scenario.SelectedGlyphs.FirstOrDefault();
                _scenario.ClearSelectedGlyphs();
                // If this runs with nothing selected, the null start glyph throws inside the walk,
                // and the exception is logged.
                SelectAllUpstreamFeature(selectedGlyph, param as Func<Glyph, bool>);
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        public ICommand SelectAllDownstream
        {
            get
            {
                if (_selectAllDownstreamCommand == null)
                {
                    _selectAllDownstreamCommand = new RelayCommand(param => this.SelectAllDownstreamExecute(param),
                        param => this.SelectFeatureCanExecute());
                }
                return _selectAllDownstreamCommand;
            }
        }

        private RelayCommand _selectAllDownstreamCommand;
        /// <summary>
        /// Downstream counterpart of SelectAllUpstreamExecute: same start glyph, same clearing and
        /// same parameter handling, walking children instead of parents.
        /// </summary>
        private void SelectAllDownstreamExecute(object param)
        {
            try
            {
                Glyph selectedGlyph = _scenario.SelectedGlyphs.FirstOrDefault();
                _scenario.ClearSelectedGlyphs();
                SelectAllDownstreamFeature(selectedGlyph, param as Func<Glyph, bool>);
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #region Invert selection
        public ICommand InvertSelection
        {
            get
            {
                if (_invertSelectionCommand == null)
                {
                    _invertSelectionCommand = new RelayCommand(param => this.InvertSelectionExecute());
                }
                return _invertSelectionCommand;
            }
        }

        private RelayCommand _invertSelectionCommand;
        /// <summary>
        /// Flips IsSelected on every glyph in the scenario's Glyphs collection, so selected glyphs
        /// become unselected and the rest become selected.
        /// </summary>
        private void InvertSelectionExecute()
        {
            try
            {
                foreach (Glyph glyph in _scenario.Glyphs)
                {
                    glyph.IsSelected = !glyph.IsSelected;
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        /// <summary>
        /// Depth-first walk over ParentGlyphs. processedGlyphs is created on the outer call and
        /// shared through the recursion, so each glyph is visited once even with loops or shared
        /// ancestors; a glyph that fails the condition is not selected, but its parents are still
        /// walked.
        /// </summary>
        private void SelectAllUpstreamFeature(Glyph glyph, Func<Glyph, bool> condition = null,
            List<Glyph> processedGlyphs = null)
        {
            if (processedGlyphs == null)
            {
                processedGlyphs = new List<Glyph>();
            }
            foreach (Glyph item in glyph.ParentGlyphs)
            {
                // Skips glyphs that are already selected or already visited. For example, if A has
                // parents B and C and both have parent D, then D is visited through B, recorded,
                // and skipped when reached again through C.
                if (!item.IsSelected && processedGlyphs.IndexOf(item) == -1)
                {
                    processedGlyphs.Add(item);
                    if (condition == null || condition.Invoke(item))
                    {
                        item.IsSelected = true;
                    }
                    SelectAllUpstreamFeature(item, condition, processedGlyphs);
                }
            }
        }

        /// <summary>
        /// Same walk as SelectAllUpstreamFeature, over ChildGlyphs instead of ParentGlyphs. The
        /// recursion depth grows with the length of the longest downstream path.
        /// </summary>
        private void SelectAllDownstreamFeature(Glyph glyph, Func<Glyph, bool> condition = null, List<Glyph> processedGlyphs = null)
        {
            if (processedGlyphs == null)
            {
                processedGlyphs = new List<Glyph>();
            }
            foreach (Glyph item in glyph.ChildGlyphs)
            {
                if (!item.IsSelected && processedGlyphs.IndexOf(item) == -1)
                {
                    processedGlyphs.Add(item);
                    if (condition == null || condition.Invoke(item))
                    {
                        item.IsSelected = true;
                    }
                    SelectAllDownstreamFeature(item, condition, processedGlyphs);
                }
            }
        }

        /// <summary>
        /// Requires exactly one selected glyph. With none or several, both traversal commands are
        /// disabled.
        /// </summary>
        private bool SelectFeatureCanExecute()
        {
            return _scenario.SelectedGlyphs.Count == 1;
        }

        #endregion
        #region SWMM
        #region Setup Aquifer
        public ICommand SetupAquifer
        {
            get
            {
                if (_setupAquiferCommand == null)
                {
                    _setupAquiferCommand = new RelayCommand(param => this.SetupAquiferExecute());
                }
                return _setupAquiferCommand;
            }
        }

        private RelayCommand _setupAquiferCommand;
        private void SetupAquiferExecute()
        {
            // Each SWMM collection editor here opens the same CollectionEdit dialog on a different
            // collection of the scenario, named by a SWMMProperties member, with its own title and
            // help key.
            var dialog = new VO3.Windows.CollectionEdit(_scenario, VO3.Windows.SWMMProperties.Aquifers)
            {
                Title = "Aquifer Editor",
                Owner = Application.Current.MainWindow
            };
            HelpProvider.SetHelpString(dialog, "aquiferEditor_helpfile");
            dialog.ShowDialog();
        }
        #endregion

        #region Setup Snow Pack
        public ICommand SetupSnowPack
        {
            get
            {
                if (_setupSnowPackCommand == null)
                {
                    _setupSnowPackCommand = new RelayCommand(param => this.SetupSnowPackExecute());
                }
                return _setupSnowPackCommand;
            }
        }

        private RelayCommand _setupSnowPackCommand;
        private void SetupSnowPackExecute()
        {
            // Same CollectionEdit pattern, for the scenario's snow packs.
            var dialog = new VO3.Windows.CollectionEdit(_scenario, VO3.Windows.SWMMProperties.SnowPacks)
            {
                Title = "Snow Pack Editor",
                Owner = Application.Current.MainWindow
            };
            HelpProvider.SetHelpString(dialog, "snowPackEditor_helpfile");
            dialog.ShowDialog();
        }
        #endregion

        #region Setup Unit Hydrograhp
        public ICommand SetupUnitHydrograph
        {
            get
            {
                if (_setupUnitHydrographCommand == null)
                {
                    _setupUnitHydrographCommand = new RelayCommand(param => this.SetupUnitHydrographExecute());
                }
                return _setupUnitHydrographCommand;
            }
        }

        private RelayCommand _setupUnitHydrographCommand;
        private void SetupUnitHydrographExecute()
        {
            // Same CollectionEdit pattern, for unit hydrographs.
            var dialog = new VO3.Windows.CollectionEdit(_scenario, VO3.Windows.SWMMProperties.UnitHydrographs)
            {
                Title = "Unit Hydrograph Editor",
                Owner = Application.Current.MainWindow
            };
            HelpProvider.SetHelpString(dialog, "unitHydrographEditor_helpfile");
            dialog.ShowDialog();
        }
        #endregion

        #region Setup LID Control
        public ICommand SetupLIDControl
        {
            get
            {
                if (_setupLIDControlCommand == null)
                {
                    _setupLIDControlCommand = new RelayCommand(param => this.SetupLIDControlExecute());
                }
                return _setupLIDControlCommand;
            }
        }

        private RelayCommand _setupLIDControlCommand;
        private void SetupLIDControlExecute()
        {
            // Same CollectionEdit pattern, for LID controls.
            var dialog = new VO3.Windows.CollectionEdit(_scenario, VO3.Windows.SWMMProperties.LIDControls)
            {
                Title = "LID Control Editor",
                Owner = Application.Current.MainWindow
            };
            HelpProvider.SetHelpString(dialog, "lidControlEditor_helpfile");
            dialog.ShowDialog();
        }
        #endregion

        #region Setup Transect
        public ICommand SetupTransect
        {
            get
            {
                if (_setupTransectCommand == null)
                {
                    _setupTransectCommand = new RelayCommand(param => this.SetupTransectExecute());
                }
                return _setupTransectCommand;
            }
        }

        private RelayCommand _setupTransectCommand;
        private void SetupTransectExecute()
        {
            // Same CollectionEdit pattern, for transects.
            var dialog = new VO3.Windows.CollectionEdit(_scenario, VO3.Windows.SWMMProperties.Transects)
            {
                Title = "Transects",
                Owner = Application.Current.MainWindow
            };
            HelpProvider.SetHelpString(dialog, "transectEditor_helpfile");
            dialog.ShowDialog();
        }
        #endregion

        #region Setup Land Use
        public ICommand SetupLandUse
        {
            get
            {
                if (_setupLandUseCommand == null)
                {
                    _setupLandUseCommand = new RelayCommand(param => this.SetupLandUseExecute());
                }
                return _setupLandUseCommand;
            }
        }

        private RelayCommand _setupLandUseCommand;
        private void SetupLandUseExecute()
        {
            // Same CollectionEdit pattern, for land uses.
            var dialog = new VO3.Windows.CollectionEdit(_scenario, VO3.Windows.SWMMProperties.LandUses)
            {
                Title = "Land Use Editor",
                Owner = Application.Current.MainWindow
            };
            HelpProvider.SetHelpString(dialog, "landUseEditor_helpfile");
            dialog.ShowDialog();
        }
        #endregion

        #region Setup Pollutant
        public ICommand SetupPollutant
        {
            get
            {
                if (_setupPollutantCommand == null)
                {
                    _setupPollutantCommand = new RelayCommand(param => this.SetupPollutantExecute());
                }
                return _setupPollutantCommand;
            }
        }

        private RelayCommand _setupPollutantCommand;
        private void SetupPollutantExecute()
        {
            // Same CollectionEdit pattern, for pollutants.
            var dialog = new VO3.Windows.CollectionEdit(_scenario, VO3.Windows.SWMMProperties.Pollutants)
            {
                Title = "Pollutant Editor",
                Owner = Application.Current.MainWindow
            };
            HelpProvider.SetHelpString(dialog, "pollutantEditor_helpfile");
            dialog.ShowDialog();
        }
        #endregion

        #region Setup Time Series
        public ICommand SetupTimeSeries
        {
            get
            {
                if (_setupTimeSeriesCommand == null)
                {
                    _setupTimeSeriesCommand = new RelayCommand(param => this.SetupTimeSeriesExecute());
                }
                return _setupTimeSeriesCommand;
            }
        }

        private RelayCommand _setupTimeSeriesCommand;
        private void SetupTimeSeriesExecute()
        {
            // The collection is named by a literal string here instead of a SWMMProperties member,
            // and CollectionEdit receives it the same way.
            var dialog = new VO3.Windows.CollectionEdit(_scenario, "TimeSeries")
            {
                Title = "Time Series Editor",
                Owner = Application.Current.MainWindow
            };
            HelpProvider.SetHelpString(dialog, "timeSeriesEditor_helpfile");
            dialog.ShowDialog();
        }
        #endregion

        #region Setup Time Pattern
        public ICommand SetupTimePattern
        {
            get
            {
                if (_setupTimePatternCommand == null)
                {
                    _setupTimePatternCommand = new RelayCommand(param => this.SetupTimePatternExecute());
                }
                return _setupTimePatternCommand;
            }
        }

        private RelayCommand _setupTimePatternCommand;
        private void SetupTimePatternExecute()
        {
            // Same CollectionEdit pattern, for time patterns.
            var dialog = new VO3.Windows.CollectionEdit(_scenario, VO3.Windows.SWMMProperties.TimePatterns)
            {
                Title = "Time Pattern Editor",
                Owner = Application.Current.MainWindow
            };
            HelpProvider.SetHelpString(dialog, "timePatternEditor_helpfile");
            dialog.ShowDialog();
        }
        #endregion

        #region Setup Curves
        public ICommand SetupCurves
        {
            get
            {
                if (_setupCurvesCommand == null)
                {
                    _setupCurvesCommand = new RelayCommand(param => this.SetupCurvesExecute());
                }
                return _setupCurvesCommand;
            }
        }

        private RelayCommand _setupCurvesCommand;
        private void SetupCurvesExecute()
        {
            try
            {
                // Casts _scenario to ScenarioSWMM without a type check. For other scenario types,
                // the InvalidCastException is caught and logged, and no dialog opens.
                new VO3.Windows.SWMM.CurvesEdit((ScenarioSWMM)_scenario) { Owner = Application.Current.MainWindow }.ShowDialog();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        #region Setup Climatology
        public ICommand SetupClimatology
        {
            get
            {
                if (_setupClimatologyCommand == null)
                {
                    _setupClimatologyCommand = new RelayCommand(param => this.SetupClimatologyExecute());
                }
                return _setupClimatologyCommand;
            }
        }

        private RelayCommand _setupClimatologyCommand;
        private void SetupClimatologyExecute()
        {
            try
            {
                // Opens only for SWMM scenarios and does nothing otherwise. The editor receives
                // the scenario's Climatology object.
                if (_scenario is ScenarioSWMM)
                {
                    new VO3.Windows.SWMM.ClimatologyEdit(((ScenarioSWMM)_scenario).Climatology) { Owner = Application.Current.MainWindow }.ShowDialog();
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        #region Setup Control Rule
        public ICommand SetupControlRules
        {
            get
            {
                if (_setupControlRules == null)
                {
                    _setupControlRules = new RelayCommand(param => this.SetupControlRulesExecute());
                }
                return _setupControlRules;
            }
        }

        private RelayCommand _setupControlRules;
        private void SetupControlRulesExecute()
        {
            try
            {
                if (_scenario is ScenarioSWMM)
                {
                    // Edits the scenario's ControlRules text in the simple text editor, where the
                    // property is named by a string.
                    new VO3.Windows.SimpleTextEditor(_scenario, "ControlRules") { Owner = Application.Current.MainWindow }.ShowDialog();
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        #region SWMM Options
        public ICommand SetupSWMMOptions
        {
            get
            {
                if (_setupSWMMOptionsCommand == null)
                {
                    _setupSWMMOptionsCommand = new RelayCommand(param => this.SetupSWMMOptionsExecute());
                }
                return _setupSWMMOptionsCommand;
            }
        }

        private RelayCommand _setupSWMMOptionsCommand;
        private void SetupSWMMOptionsExecute()
        {
            try
            {
                if (_scenario is ScenarioSWMM)
                {
                    // Opens the options dialog on the SWMM scenario's SwmmOptions object; other
                    // scenario types do nothing.
                    new VO3.Windows.SWMM.SWMMOptions(((ScenarioSWMM)_scenario).SwmmOptions) { Owner = Application.Current.MainWindow }.ShowDialog();
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        #region Setup Continuous Otthymo Options
        public ICommand SetupContinuousOtthymoOptions
        {
            get
            {
                if (_setupContinuousOtthymoOptionsCommand == null)
                {
                    _setupContinuousOtthymoOptionsCommand = new RelayCommand(param => this.SetupContinuousOtthymoOptionsExecute());
                }
                return _setupContinuousOtthymoOptionsCommand;
            }
        }

        private RelayCommand _setupContinuousOtthymoOptionsCommand;
        private void SetupContinuousOtthymoOptionsExecute()
        {
            try
            {
                // Only ContinuousOtthymo scenarios open the engine editor, which takes no scenario
                // argument.
                if (_scenario is ScenarioContinuousOtthymo)
                {
                    new VO3.Windows.COtthymo.SimulationEngineEditor { Owner = Application.Current.MainWindow }.ShowDialog();
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        #region SWMM Default Values
        public ICommand SetupSWMMDefaultValues
        {
            get
            {
                if (_setupSWMMDefaultValuesCommand == null)
                {
                    _setupSWMMDefaultValuesCommand = new RelayCommand(param => this.SetupSWMMDefaultValuesExecute());
                }
                return _setupSWMMDefaultValuesCommand;
            }
        }

        private RelayCommand _setupSWMMDefaultValuesCommand;
        private void SetupSWMMDefaultValuesExecute()
        {
            try
            {
                if (_scenario is ScenarioSWMM)
                {
                    // Opens the project defaults dialog for SWMM scenarios only; other scenario
                    // types do nothing.
                    new VO3.Windows.SWMM.ProjectDefaults(_scenario) { Owner = Application.Current.MainWindow }.ShowDialog();
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        #region NodeConvertTo

        #region NodeConvertToJunction

        public ICommand NodeConvertToJunctionCommand
        {
            get
            {
                if (_nodeConvertToJunctionCommand == null)
                {
                    _nodeConvertToJunctionCommand = new RelayCommand(param => this.NodeConvertToJunctionCommandExecute(), param => this.NodeConvertToCommandCanExecute());
                }
                return _nodeConvertToJunctionCommand;
            }
        }

        private RelayCommand _nodeConvertToJunctionCommand;
        private void NodeConvertToJunctionCommandExecute()
        {
            // Every node and link conversion goes through ConvertTo with the target SWMM type, so
            // each one lands on the undo stack.
            ConvertTo(typeof(Junction));
        }
        #endregion
        #region NodeConvertToStorage

        public ICommand NodeConvertToStorageCommand
        {
            get
            {
                if (_nodeConvertToStorageCommand == null)
                {
                    _nodeConvertToStorageCommand = new RelayCommand(param => this.NodeConvertToStorageCommandExecute(), param => this.NodeConvertToCommandCanExecute());
                }
                return _nodeConvertToStorageCommand;
            }
        }

        private RelayCommand _nodeConvertToStorageCommand;
        private void NodeConvertToStorageCommandExecute()
        {
            ConvertTo(typeof(StorageUnit));
        }
        #endregion
        #region NodeConvertToDivider

        public ICommand NodeConvertToDividerCommand
        {
            get
            {
                if (_nodeConvertToDividerCommand == null)
                {
                    _nodeConvertToDividerCommand = new RelayCommand(param => this.NodeConvertToDividerCommandExecute(), param => this.NodeConvertToCommandCanExecute());
                }
                return _nodeConvertToDividerCommand;
            }
        }

        private RelayCommand _nodeConvertToDividerCommand;
        private void NodeConvertToDividerCommandExecute()
        {
            ConvertTo(typeof(Divider));
        }
        #endregion
        #region NodeConvertToOutfall

        public ICommand NodeConvertToOutfallCommand
        {
            get
            {
                if (_nodeConvertToOutfallCommand == null)
                {
                    _nodeConvertToOutfallCommand = new RelayCommand(param => this.NodeConvertToOutfallCommandExecute(), param => this.NodeConvertToCommandCanExecute());
                }
                return _nodeConvertToOutfallCommand;
            }
        }

        private RelayCommand _nodeConvertToOutfallCommand;
        private void NodeConvertToOutfallCommandExecute()
        {
            ConvertTo(typeof(Outfall));
        }

        /// <summary>
        /// Node conversions need GIS and at least one selected Node.
        /// </summary>
        private bool NodeConvertToCommandCanExecute()
        {
            return _scenario.HasGIS && _scenario.SelectedGlyphs.OfType<Node>().Count() > 0;
        }
        #endregion

        #endregion
        #region LinkConvertTo

        #region LinkConvertToConduit

        public ICommand LinkConvertToConduitCommand
        {
            get
            {
                if (_linkConvertToConduitCommand == null)
                {
                    _linkConvertToConduitCommand = new RelayCommand(param => this.LinkConvertToConduitCommandExecute(), param => this.LinkConvertToCommandCanExecute());
                }
                return _linkConvertToConduitCommand;
            }
        }

        private RelayCommand _linkConvertToConduitCommand;
        private void LinkConvertToConduitCommandExecute()
        {
            ConvertTo(typeof(Conduit));
        }
        #endregion
        #region LinkConvertToOrifice

        public ICommand LinkConvertToOrificeCommand
        {
            get
            {
                if (_linkConvertToOrificeCommand == null)
                {
                    _linkConvertToOrificeCommand = new RelayCommand(param => this.LinkConvertToOrificeCommandExecute(), param => this.LinkConvertToCommandCanExecute());
                }
                return _linkConvertToOrificeCommand;
            }
        }

        private RelayCommand _linkConvertToOrificeCommand;
        private void LinkConvertToOrificeCommandExecute()
        {
            ConvertTo(typeof(Orifice));
        }
        #endregion
        #region LinkConvertToOutlet

        public ICommand LinkConvertToOutletCommand
        {
            get
            {
                if (_linkConvertToOutletCommand == null)
                {
                    _linkConvertToOutletCommand = new RelayCommand(param => this.LinkConvertToOutletCommandExecute(), param => this.LinkConvertToCommandCanExecute());
                }
                return _linkConvertToOutletCommand;
            }
        }

        private RelayCommand _linkConvertToOutletCommand;
        private void LinkConvertToOutletCommandExecute()
        {
            ConvertTo(typeof(Outlet));
        }
        #endregion
        #region LinkConvertToPump

        public ICommand LinkConvertToPumpCommand
        {
            get
            {
                if (_linkConvertToPumpCommand == null)
                {
                    _linkConvertToPumpCommand = new RelayCommand(param => this.LinkConvertToPumpCommandExecute(), param => this.LinkConvertToCommandCanExecute());
                }
                return _linkConvertToPumpCommand;
            }
        }

        private RelayCommand _linkConvertToPumpCommand;
        private void LinkConvertToPumpCommandExecute()
        {
            ConvertTo(typeof(Pump));
        }
        #endregion
        #region LinkConvertToWeir

        public ICommand LinkConvertToWeirCommand
        {
            get
            {
                if (_linkConvertToWeirCommand == null)
                {
                    _linkConvertToWeirCommand = new RelayCommand(param => this.LinkConvertToWeirCommandExecute(), param => this.LinkConvertToCommandCanExecute());
                }
                return _linkConvertToWeirCommand;
            }
        }

        private RelayCommand _linkConvertToWeirCommand;
        private void LinkConvertToWeirCommandExecute()
        {
            ConvertTo(typeof(Weir));
        }

        private bool LinkConvertToCommandCanExecute()
        {
            // Link conversions need GIS and at least one selected Link.
            return _scenario.HasGIS && _scenario.SelectedGlyphs.OfType<Link>().Count() > 0;
        }
        #endregion

        #endregion
        #region hydrographConvertTo

        #region HydrographConvertToStandHyd

        public ICommand HydrographConvertToStandHydCommand
        {
            get
            {
                if (_hydrographConvertToStandHydCommand == null)
                {
                    _hydrographConvertToStandHydCommand = new RelayCommand(param => this.HydrographConvertToJunctionCommandExecute(),
                        param => this.HydrographConvertToStandHydCommandCanExecute());
                }
                return _hydrographConvertToStandHydCommand;
            }
        }

        private RelayCommand _hydrographConvertToStandHydCommand;
        private void HydrographConvertToJunctionCommandExecute()
        {
            // Converts the selection to StandHyd, choosing the Otthymo or ContinuousOtthymo class
            // by project type. Other project types do nothing.
            if (_scenario.Project.Type == ProjectType.Otthymo)
            {
                ConvertTo(typeof(StandHyd));
            }
            else if (_scenario.Project.Type == ProjectType.ContinuousOtthymo)
            {
                ConvertTo(typeof(VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd));
            }
        }
        /// <summary>
        /// Enabled when at least one selected hydrograph has a GlyphType other than the target, so
        /// a selection made only of StandHyd glyphs disables it. Other project types return false.
        /// </summary>
        private bool HydrographConvertToStandHydCommandCanExecute()
        {
            if (_scenario.Project.Type == ProjectType.Otthymo)
            {
                return _scenario.SelectedGlyphs.OfType<HydroGraph>().Where(g => !g.GlyphType.Equals(typeof(StandHyd))).Count() > 0;
            }
            else if (_scenario.Project.Type == ProjectType.ContinuousOtthymo)
            {
                return _scenario.SelectedGlyphs.OfType<HydroGraph>().Where(g => !g.GlyphType.Equals(typeof(VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd))).Count() > 0;
            }
            return false;
        }
        #endregion
        #region HydrographConvertToNashHyd

        public ICommand HydrographConvertToNashHydCommand
        {
            get
            {
                if (_hydrographConvertToNashHydCommand == null)
                {
                    _hydrographConvertToNashHydCommand = new RelayCommand(param => this.HydrographConvertToNashHydCommandExecute(),
                        param => this.HydrographConvertToNashHydCommandCanExecute());
                }
                return _hydrographConvertToNashHydCommand;
            }
        }

        private RelayCommand _hydrographConvertToNashHydCommand;
        private void HydrographConvertToNashHydCommandExecute()
        {
            if (_scenario.Project.Type == ProjectType.Otthymo)
            {
                ConvertTo(typeof(NasHyd));
            }
            else if (_scenario.Project.Type == ProjectType.ContinuousOtthymo)
            {
                ConvertTo(typeof(VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd));
            }
        }
        /// <summary>
        /// Same rule for NasHyd: any selected hydrograph not already of the project-specific NasHyd
        /// type enables it.
        /// </summary>
        private bool HydrographConvertToNashHydCommandCanExecute()
        {
            if (_scenario.Project.Type == ProjectType.Otthymo)
            {
                return _scenario.SelectedGlyphs.OfType<HydroGraph>().Where(g => !g.GlyphType.Equals(typeof(NasHyd))).Count() > 0;
            }
            else if (_scenario.Project.Type == ProjectType.ContinuousOtthymo)
            {
                return _scenario.SelectedGlyphs.OfType<HydroGraph>().Where(g => !g.GlyphType.Equals(typeof(VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd))).Count() > 0;
            }
            return false;
        }
        #endregion
        #region HydrographConvertToWilHyd

        public ICommand HydrographConvertToWilHydCommand
        {
            get
            {
                if (_hydrographConvertToWilHydCommand == null)
                {
                    _hydrographConvertToWilHydCommand = new RelayCommand(param => this.HydrographConvertToWilHydCommandExecute(),
                        param => this.HydrographConvertToWilHydCommandCanExecute());
                }
                return _hydrographConvertToWilHydCommand;
            }
        }

        private RelayCommand _hydrographConvertToWilHydCommand;
        private void HydrographConvertToWilHydCommandExecute()
        {
            // Converts without a project-type check; the can-execute method limits the command to
            // Otthymo projects.
            ConvertTo(typeof(WilHyd));
        }
        private bool HydrographConvertToWilHydCommandCanExecute()
        {
            if (_scenario.Project.Type == ProjectType.Otthymo)
            {
                return _scenario.SelectedGlyphs.OfType<HydroGraph>().Where(g => !g.GlyphType.Equals(typeof(WilHyd))).Count() > 0;
            }
            return false;
        }
        #endregion
        #region HydrographConvertToScsHyd

        public ICommand HydrographConvertToScsHydlCommand
        {
            get
            {
                if (_hydrographConvertToScsHydCommand == null)
                {
                    _hydrographConvertToScsHydCommand = new RelayCommand(param => this.HydrographConvertToScsHydCommandExecute(),
                        param => this.HydrographConvertToScsHydCommandCanExecute());
                }
                return _hydrographConvertToScsHydCommand;
            }
        }

        private RelayCommand _hydrographConvertToScsHydCommand;
        private void HydrographConvertToScsHydCommandExecute()
        {
            // Like WilHyd, the project-type limit lives only in the can-execute method, which
            // allows Otthymo alone.
            ConvertTo(typeof(ScsHyd));
        }
        private bool HydrographConvertToScsHydCommandCanExecute()
        {
            if (_scenario.Project.Type == ProjectType.Otthymo)
            {
                return _scenario.SelectedGlyphs.OfType<HydroGraph>().Where(g => !g.GlyphType.Equals(typeof(ScsHyd))).Count() > 0;
            }
            return false;
        }
        private bool HydrographConvertToCommandCanExecute()
        {
            return _scenario.HasGIS && _scenario.SelectedGlyphs.OfType<HydroGraph>().Count() > 0;
        }
        #endregion

        #endregion
        #region ChannelConvertTo

        #region ChannelConvertToCompoundChannel

        public ICommand ChannelConvertToCompoundChannelCommand
        {
            get
            {
                if (_channelConvertToCompoundChannelCommand == null)
                {
                    _channelConvertToCompoundChannelCommand = new RelayCommand(param => this.ChannelConvertToCompoundChannelCommandExecute(), param => this.ChannelConvertToCompoundChannelCommandCanExecute());
                }
                return _channelConvertToCompoundChannelCommand;
            }
        }

        private RelayCommand _channelConvertToCompoundChannelCommand;
        private void ChannelConvertToCompoundChannelCommandExecute()
        {
            ConvertTo(typeof(CompoundChannel));
        }

        private bool ChannelConvertToCompoundChannelCommandCanExecute()
        {
            // Enabled only in Otthymo projects that have at least one RouteChannel selected.
            return _scenario.Project.Type == ProjectType.Otthymo && _scenario.SelectedGlyphs.OfType<RouteChannel>().Count() > 0;
        }
        #endregion

        #endregion
        #endregion
        #region simulation

        #region StormLibrary

        public ICommand OpenStormLibrary
        {
            get
            {
                if (_stormLibraryCommand == null)
                {
                    _stormLibraryCommand = new RelayCommand(param => this.OpenStormLibraryExecute());
                }
                return _stormLibraryCommand;
            }
        }

        private RelayCommand _stormLibraryCommand;
        private void OpenStormLibraryExecute()
        {
            try
            {
                // Passes the main view model's current project together with this scenario to the
                // storm library viewer.
                Window window = new StormLibraryViewer(VO3MainViewModel.Singleton.CurrentProject, Scenario);
                window.Owner = Application.Current.MainWindow;
                window.ShowDialog();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        #endregion
        #region RunSimulation
        public ICommand RunSimulationSetup
        {
            get
            {
                if (_runSimulationSetupCommand == null)
                {
                    _runSimulationSetupCommand = new RelayCommand(param => this.RunSimulationExecute(),
                        parm => this.RunSimulationCanExecute());
                }
                return _runSimulationSetupCommand;
            }
        }

        private RelayCommand _runSimulationSetupCommand;

        private void RunSimulationExecute()
        {
            // Refuses to start while the error list reports errors for this scenario; otherwise
            // the modal BatchRun form takes over.
            if (VO3MainViewModel.Singleton.ErrorListViewModel.HasErrors(_scenario))
            {
                MessageBox.Show(Resources.VO3MAIN_E_RUN, VO3Main.MainForm.Title,
                                                     MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }

            var form = new VO3.Windows.BatchRun { Owner = Application.Current.MainWindow };
            form.ShowDialog();
        }

        private bool RunSimulationCanExecute()
        {
            // Enabled for every scenario type except SWMM.
            return !(Scenario is ScenarioSWMM);
        }
        /// <summary>
        /// DoWork handler for a BackgroundWorker, so every UI touch goes through the application
        /// dispatcher. ReportProgress throws unless the worker has WorkerReportsProgress enabled,
        /// and CancellationPending only becomes true when the worker supports cancellation.
        /// </summary>
        public void RunSimulation(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            RunInterface run = null;
            var dispatcher = Application.Current.Dispatcher;
            try
            {
                // Runs the main view model's current scenario, which may be a different scenario
                // from _scenario.
                run = RunFactory.CreateRunInterface(VO3MainViewModel.Singleton.CurrentScenario);
                // The engine runs on its own thread while this thread polls it every 100 ms,
                // forwarding the percentage and the current command as progress.
                var runThread = new Thread(unused => run.Run());
                runThread.Start();

                while (runThread.IsAlive)
                {
                    worker.ReportProgress(run.PercentageComplete, run.CurrentCommand);
                    Thread.Sleep(100);

                    if (worker.CancellationPending)
                    {
                        // On cancellation StopProcess is set and polling stops at once, without
                        // waiting for the run thread to exit.
                        run.StopProcess = true;
                        break;
                    }
                }

                dispatcher.Invoke(DispatcherPriority.Background, new EventHandler((sender2, args2) =>
                {
                    VO3MainViewModel.Singleton.CurrentScenario.Run = VO3MainViewModel.Singleton.CurrentScenario.Run;
                }), sender, e);

                // Result panes are reset after each run, whether finished or stopped: hydrograph
                // panes with true and water-quality panes with false, first the main view model's,
                // then this scenario's.
                VO3MainViewModel.Singleton.HydrographResultsViewModel.ResetSimulationSummaries(true);
                foreach (HydrographResultsViewModel hydrographResultsViewModel in HydrographResultsViewModels)
                {
                    hydrographResultsViewModel.ResetSimulationSummaries(true);
                }

                VO3MainViewModel.Singleton.WaterQualityResultsViewModel.ResetSimulationSummaries(false);
                foreach (HydrographResultsViewModel hydrographResultsViewModel in WaterQualityResultsViewModels)
                {
                    hydrographResultsViewModel.ResetSimulationSummaries(false);
                }

                // Refreshes every glyph's label once the run has finished or stopped.
                foreach (Glyph glyph in this.Scenario.Glyphs)
                {
                    glyph.UpdateLabel();
                }

                // A stopped run shows no message. Otherwise success or failure is reported modally
                // on the UI thread through the dispatcher.
                if (!run.StopProcess)
                {
                    dispatcher.Invoke(DispatcherPriority.Normal, new EventHandler((sender2, args2) =>
                    {
                        if (run.SucessfullRun)
                        {
                            MessageBox.Show(Application.Current.MainWindow, Resources.VO3MAIN_I_RUNSUCCESS,
                                           Application.Current.MainWindow.Title, MessageBoxButton.OK,
                                           MessageBoxImage.Information, MessageBoxResult.OK);
                        }
                        else
                        {
                            MessageBox.Show(Application.Current.MainWindow, Resources.VO3MAIN_E_RUNERROR,
                                           Application.Current.MainWindow.Title, MessageBoxButton.OK,
                                           MessageBoxImage.Stop, MessageBoxResult.OK);
                        }
                    }), sender, e);
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
            finally
            {
                // Forces a full garbage collection whether the run succeeded, failed or threw.
                GC.Collect();
            }
        }
        #endregion
        #region RunSimulationContinuous

        public ICommand RunSimulationContinuousSetup
        {
            get
            {
                if (_runSimulationContinuousSetupCommand == null)
                {
                    _runSimulationContinuousSetupCommand = new RelayCommand(param => this.RunSimulationContinuousExecute(),
                        parm => this.RunSimulationContinuousCanExecute());
                }
                return _runSimulationContinuousSetupCommand;
            }
        }

        private RelayCommand _runSimulationContinuousSetupCommand;

        private void RunSimulationContinuousExecute()
        {
            // Same error-list guard as RunSimulationExecute, then the continuous batch form opens
            // modally.
            if (VO3MainViewModel.Singleton.ErrorListViewModel.HasErrors(_scenario))
            {
                MessageBox.Show(Resources.VO3MAIN_E_RUN, VO3Main.MainForm.Title,
                                                     MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }

            var form = new VO3.Windows.BatchRunContinuous { Owner = Application.Current.MainWindow };
            form.ShowDialog();
        }

        private bool RunSimulationContinuousCanExecute()
        {
            // Enabled for ContinuousOtthymo and WEELS projects.
            return Scenario.Project.Type == ProjectType.ContinuousOtthymo || Scenario.Project.Type == ProjectType.WEELS;
        }
        #endregion
        #region viewHydrograph

        public ICommand ViewHydrograph
        {
            get
            {
                if (_viewHydrographCommand == null)
                {
                    _viewHydrographCommand = new RelayCommand(param => this.ViewHydrographExecute(),
                        param => this.ValidateSummaryResultsExists());
                }
                return _viewHydrographCommand;
            }
        }

        private RelayCommand _viewHydrographCommand;
        public void ViewHydrographExecute()
        {
            // Requires 1 to 40 selected glyphs and at least one run implementing
            // IRunSimulationSummary that has data. Otherwise a message names the failed condition.
            if (Scenario.SelectedGlyphs.Count > 0 && Scenario.SelectedGlyphs.Count <= 40)
            {
                bool hasResult = false;
                foreach (var run in Scenario.ScenarioRuns.OfType<IRunSimulationSummary>().ToList())
                {
                    // Stops at the first run that has data.
                    if (((IRun)run).HasData())
                    {
                        hasResult = true;
                        break;
                    }
                }
                if (hasResult)
                {
                    VO3.Windows.HydrographOutput dialog = new VO3.Windows.HydrographOutput(_scenario, _scenario.SelectedGlyphs);
                    dialog.Owner = VO3Main.MainForm;
                    dialog.ShowDialog();
                }
                else
                {
                    System.Windows.MessageBox.Show("There is no hydrograph for choosen glyphs. Please run the simulation first.");
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Hydrograph needs at least 1 and no more than 40 glyphs selected.");
            }
        }
        #endregion

        #region viewCrossPlotHydrograph

        public ICommand ViewCrossPlotHydrograph
        {
            get
            {
                if (_viewCrossPlotHydrographCommand == null)
                {
                    // Enabled when any run group of the whole project has data, not only this
                    // scenario's runs.
                    _viewCrossPlotHydrographCommand = new RelayCommand(param => this.ViewCrossPlotHydrographExecute(),
                        param => this.ValidateSimulationResultsInProject());
                }
                return _viewCrossPlotHydrographCommand;
            }
        }

        private RelayCommand _viewCrossPlotHydrographCommand;
        public void ViewCrossPlotHydrographExecute()
        {
            var dialog = new VO3.Windows.Otthymo.HydrographCrossPlotOutput();
            try
            {
                dialog.Owner = Application.Current.MainWindow;
                dialog.ShowDialog();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        #region viewDetailOutput

        public ICommand ViewDetailOutput
        {
            get
            {
                if (_viewDetailOutputCommand == null)
                {
                    _viewDetailOutputCommand = new RelayCommand(param => this.ViewDetailOutputExecute(),
                        param => this.ViewDetailOutputCanExecute());
                }
                return _viewDetailOutputCommand;
            }
        }

        private RelayCommand _viewDetailOutputCommand;
        /// <summary>
        /// With glyphs selected, writes a detail summary for them across all runs into a uniquely
        /// named temp file and opens it. With no selection, it opens the current run's own detail
        /// file; nothing opens when neither applies or when the save returns false.
        /// </summary>
        public void ViewDetailOutputExecute()
        {
            try
            {
                IEnumerable<Glyph> selectedGlyphs = _scenario.SelectedGlyphs;

                if (selectedGlyphs.FirstOrDefault() != null)
                {
                    // Each call gets a new unique file name in the temp folder.
                    string output = Functions.GenerateUniqueFileName(Functions.GetTempFolder(), "scenariodetail.txt");

                    // The true argument selects the detail text; the summary commands pass false
                    // to the same method.
                    if (_scenario.SaveSimulationTextSummaries(selectedGlyphs, true, output))
                    {
                        string filePath = output;
                        string header = Resources.VO3_DETAIL + " - All Runs";
                        this.OpenTextFile(filePath, header);
                    }
                }
                else if (Scenario.Run != null)
                {
                    string filePath = Scenario.Run.TempFolderPath + "scenariodetail.txt";
                    string header = Resources.VO3_DETAIL + " - " + Scenario.Run.Name;
                    this.OpenTextFile(filePath, header);
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// With a selection, any run with data enables it. Without one, the current run's detail
        /// file must exist on disk.
        /// </summary>
        public bool ViewDetailOutputCanExecute()
        {
            bool result = false;

            if (_scenario.SelectedGlyphs.Count > 0)
            {
                result = ValidateSummaryResultsExists();
            }
            else if (Scenario.Run != null)
            {
                result = File.Exists(Scenario.Run.TempFolderPath + Path.DirectorySeparatorChar + "scenariodetail.txt");
            }

            return result;
        }

        /// <summary>
        /// Missing files are ignored. Files under 15 × 1024 × 1024 = 15,728,640 bytes are read
        /// whole into a new text pane; larger ones go to the Windows Open With dialog through
        /// rundll32 and are not loaded into memory.
        /// </summary>
        private void OpenTextFile(string filePath, string header)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                if (!fileInfo.Exists)
                {
                    return;
                }

                if (fileInfo.Length < 15 * 1024 * 1024)
                {
                    this.OpenText(File.ReadAllText(filePath), header);
                }
                else
                {
                    Process.Start("rundll32.exe", "shell32.dll, OpenAs_RunDLL " + filePath);
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Empty or null text adds no pane. Otherwise a new pane is appended and made active on
        /// every call, so repeated views open separate tabs.
        /// </summary>
        private void OpenText(string text, string header)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
                var paneViewModel = new VO3.Windows.TextOutputPanelViewModel(header, text);
                paneViewModel.IsSelected = true;
                paneViewModel.IsActive = true;
                DocumentPanes.Add(paneViewModel);
                ActivePane = paneViewModel;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        #region saveDetailOutput

        public ICommand SaveDetailOutput
        {
            get
            {
                if (_saveDetailOutputCommand == null)
                {
                    _saveDetailOutputCommand = new RelayCommand(param => this.SaveDetailOutputExecute(),
                        param => this.ViewDetailOutputCanExecute());
                }
                return _saveDetailOutputCommand;
            }
        }


        private RelayCommand _saveDetailOutputCommand;
        /// <summary>
        /// Selected glyphs are written fresh across all runs. With no selection, the current run's
        /// detail file is copied, overwriting the target; failures are logged and shown to the
        /// user.
        /// </summary>
        public void SaveDetailOutputExecute()
        {
            try
            {
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Text Files (*.txt)|*.txt";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (_scenario.SelectedGlyphs.Count > 0)
                    {
                        _scenario.SaveSimulationTextSummaries(_scenario.SelectedGlyphs, true, saveFileDialog.FileName);
                    }
                    else
                    {
                        File.Copy(Scenario.Run.TempFolderPath + "scenariodetail.txt", saveFileDialog.FileName, true);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                MessageBox.Show(exception.Message, VO3Main.MainForm.Title, MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
        #endregion

        #region outputDetail SelectedRun

        public ICommand OpenSelectedRunsDetailOutput
        {
            get
            {
                if (_openSelectedRunDetailOutputCommand == null)
                {
                    _openSelectedRunDetailOutputCommand = new RelayCommand(param => this.OpenSelectedRunsDetailOutputExecute(),
                        param => this.ValidateSummaryResultsExists());
                }
                return _openSelectedRunDetailOutputCommand;
            }
        }

        private RelayCommand _openSelectedRunDetailOutputCommand;
        /// <summary>
        /// Builds a GUID-named file in the temp folder and fills it by calling
        /// SaveSelectedRunsDetailOutputExecute with that path, which skips its dialog, then opens
        /// the file. Exceptions raised here are dropped without logging.
        /// </summary>
        public void OpenSelectedRunsDetailOutputExecute()
        {
            try
            {
                var filePath = Functions.GetTempFolder() + Guid.NewGuid().ToString();
                this.SaveSelectedRunsDetailOutputExecute(filePath);
                OpenTextFile(filePath, Scenario.Name + " - Selected Runs");
            }
            catch (Exception)
            {
            }
        }

        public ICommand SaveSelectedRunsDetailOutput
        {
            get
            {
                if (_saveSelectedRunsDetailOutputCommand == null)
                {
                    _saveSelectedRunsDetailOutputCommand = new RelayCommand(param => this.SaveSelectedRunsDetailOutputExecute(),
                        param => this.ValidateSummaryResultsExists());
                }
                return _saveSelectedRunsDetailOutputCommand;
            }
        }

        private RelayCommand _saveSelectedRunsDetailOutputCommand;
        /// <summary>
        /// With a filepath given, the || short-circuits and no dialog is shown; otherwise the
        /// user's choice is used. An existing target is deleted first so the appends start from
        /// empty, and selected runs are taken in name order, so runs B and A give A's text followed
        /// by B's.
        /// </summary>
        public void SaveSelectedRunsDetailOutputExecute(string filepath = null)
        {
            try
            {
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Text Files (*.txt)|*.txt";
                if (filepath != null || saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filepath = filepath ?? saveFileDialog.FileName;
                    if (File.Exists(filepath))
                    {
                        File.Delete(filepath);
                    }
                    foreach (IRun run in Scenario.ScenarioRuns.OfType<IRun>().ToList().OrderBy(item => item.Name).Where(item => item.IsSelected))
                    {
                        Functions.AppendFile(run.TempFolderPath + "scenariodetail.txt",
                            filepath);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                MessageBox.Show(exception.Message, VO3Main.MainForm.Title, MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
        #endregion
        #region viewSummaryOutput

        public ICommand ViewSummaryOutput
        {
            get
            {
                if (_viewSummaryOutputCommand == null)
                {
                    _viewSummaryOutputCommand = new RelayCommand(param => this.ViewSummaryOutputExecute(),
                        param => this.ViewSummaryOutputCanExecute());
                }
                return _viewSummaryOutputCommand;
            }
        }

        private RelayCommand _viewSummaryOutputCommand;
        /// <summary>
        /// Same flow as ViewDetailOutputExecute, using the summary file name and passing false to
        /// SaveSimulationTextSummaries.
        /// </summary>
        public void ViewSummaryOutputExecute()
        {
            try
            {
                IEnumerable<Glyph> selectedGlyphs = _scenario.SelectedGlyphs;

                if (selectedGlyphs.FirstOrDefault() != null)
                {
                    string output = Functions.GenerateUniqueFileName(Functions.GetTempFolder(), "scenariosum.txt");
                    if (_scenario.SaveSimulationTextSummaries(selectedGlyphs, false, output))
                    {
                        string filePath = output;
                        string header = Resources.VO3_SUMMARY + " - All Runs";
                        this.OpenTextFile(filePath, header);
                    }
                }
                else if (Scenario.Run != null)
                {
                    string filePath = Scenario.Run.TempFolderPath + Path.DirectorySeparatorChar + "scenariosum.txt";
                    string header = Resources.VO3_SUMMARY + " - " + Scenario.Run.Name;
                    this.OpenTextFile(filePath, header);
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Same enabling rule as ViewDetailOutputCanExecute, checking the current run's summary
        /// file instead.
        /// </summary>
        public bool ViewSummaryOutputCanExecute()
        {
            bool result = false;

            if (_scenario.SelectedGlyphs.Count > 0)
            {
                result = ValidateSummaryResultsExists();
            }
            else if (Scenario.Run != null)
            {
                result = File.Exists(Scenario.Run.TempFolderPath + Path.DirectorySeparatorChar + "scenariosum.txt");
            }

            return result;
        }
        #endregion
        #region saveSummaryOutput

        public ICommand SaveSummaryOutput
        {
            get
            {
                if (_saveSummaryOutputCommand == null)
                {
                    _saveSummaryOutputCommand = new RelayCommand(param => this.SaveSummaryOutputExecute(),
                        param => this.ViewSummaryOutputCanExecute());
                }
                return _saveSummaryOutputCommand;
            }
        }


        private RelayCommand _saveSummaryOutputCommand;
        /// <summary>
        /// Same flow as SaveDetailOutputExecute for summaries: write for the selected glyphs, or
        /// copy the current run's summary file.
        /// </summary>
        public void SaveSummaryOutputExecute()
        {
            try
            {
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Text Files (*.txt)|*.txt";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (_scenario.SelectedGlyphs.Count > 0)
                    {
                        _scenario.SaveSimulationTextSummaries(_scenario.SelectedGlyphs, false, saveFileDialog.FileName);
                    }
                    else
                    {
                        File.Copy(Scenario.Run.TempFolderPath + "scenariosum.txt", saveFileDialog.FileName, true);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                MessageBox.Show(exception.Message, VO3Main.MainForm.Title, MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
        #endregion

        #region outputSummary SelectedRun

        public ICommand OpenSelectedRunsSummaryOutput
        {
            get
            {
                if (_openSelectedRunSummaryOutputCommand == null)
                {
                    _openSelectedRunSummaryOutputCommand = new RelayCommand(param => this.OpenSelectedRunsSummaryOutputExecute(),
                        param => this.ValidateSummaryResultsExists());
                }
                return _openSelectedRunSummaryOutputCommand;
            }
        }

        private RelayCommand _openSelectedRunSummaryOutputCommand;
        public void OpenSelectedRunsSummaryOutputExecute()
        {
            try
            {
                var filePath = Functions.GetTempFolder() + Guid.NewGuid().ToString();
                // SaveSelectedRunsSummaryOutputExecute will concatenate all selected runs, and then OpenTextFile will open it
                this.SaveSelectedRunsSummaryOutputExecute(filePath);
                OpenTextFile(filePath, Scenario.Name + " - Selected Runs");
            }
            catch (Exception)
            {
            }
        }

        public ICommand SaveSelectedRunsSummaryOutput
        {
            get
            {
                if (_saveSelectedRunsSummaryOutputCommand == null)
                {
                    _saveSelectedRunsSummaryOutputCommand = new RelayCommand(param => this.SaveSelectedRunsSummaryOutputExecute(),
                        param => this.ValidateSummaryResultsExists());
                }
                return _saveSelectedRunsSummaryOutputCommand;
            }
        }

        private RelayCommand _saveSelectedRunsSummaryOutputCommand;
        /// <summary>
        /// Same flow as SaveSelectedRunsDetailOutputExecute, appending each selected run's summary
        /// file in name order.
        /// </summary>
        public void SaveSelectedRunsSummaryOutputExecute(string filepath = null)
        {
            try
            {
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Text Files (*.txt)|*.txt";
                if (filepath != null || saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filepath = filepath ?? saveFileDialog.FileName;
                    if (File.Exists(filepath))
                    {
                        File.Delete(filepath);
                    }
                    foreach (IRun run in Scenario.ScenarioRuns.OfType<IRun>().ToList().OrderBy(item => item.Name).Where(item => item.IsSelected))
                    {
                        Functions.AppendFile(run.TempFolderPath + "scenariosum.txt",
                            filepath);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
                MessageBox.Show(exception.Message, VO3Main.MainForm.Title, MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
        #endregion

        #region viewHydroGraphResult

        public ICommand ViewHydroGraphResult
        {
            get
            {
                if (_viewHydroGraphResultCommand == null)
                {
                    _viewHydroGraphResultCommand = new RelayCommand(param => this.ViewHydroGraphResultExecute(),
                        param => this.ValidateSummaryResultsExists());
                }
                return _viewHydroGraphResultCommand;
            }
        }

        private RelayCommand _viewHydroGraphResultCommand;
        /// <summary>
        /// Adds a new hydrograph results pane on every call and makes it the active pane.
        /// </summary>
        public void ViewHydroGraphResultExecute()
        {
            try
            {
                var hresultVM = new HydrographResultsViewModel(true);
                hresultVM.Title = Resources.HYDROGRAPHRESULT_TITLE;
                hresultVM.IsActive = true;
                hresultVM.IsSelected = true;

                DocumentPanes.Add(hresultVM);
                ActivePane = hresultVM;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        #region viewFlowData

        public ICommand ViewFlowData
        {
            get
            {
                if (_viewFlowDataCommand == null)
                {
                    // Needs results in some run and at least one selected glyph. The execute side
                    // also caps the selection at 100 glyphs.
                    _viewFlowDataCommand = new RelayCommand(param => this.ViewFlowDataExecute(),
                        param => this.ValidateSummaryResultsExists() && Scenario.SelectedGlyphs.Count > 0);
                }
                return _viewFlowDataCommand;
            }
        }

        private RelayCommand _viewFlowDataCommand;
        public void ViewFlowDataExecute()
        {
            try
            {
                if (Scenario.SelectedGlyphs.Count <= 100)
                {
                    new VO3.Windows.HydrographFlowData(Scenario) { Owner = Application.Current.MainWindow }.ShowDialog();
                }
                else
                {
                    System.Windows.MessageBox.Show("Please selected no more than 100 glyphs.");
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        #region SWMM input parameter
        public ICommand ViewSWMMInputParameter
        {
            get
            {
                if (_viewSWMMInputParameterCommand == null)
                {
                    _viewSWMMInputParameterCommand = new RelayCommand(param => this.ViewSWMMInputParameterExecute(),
                        param => this.ViewSWMMInputParameterCanExecute());
                }
                return _viewSWMMInputParameterCommand;
            }
        }

        private RelayCommand _viewSWMMInputParameterCommand;
        public void ViewSWMMInputParameterExecute()
        {
            try
            {
                // Reads the current run's input.in from its temp folder into a new text pane;
                // can-execute checks that the same file exists.
                if (_scenario.Run != null && new FileInfo(_scenario.Run.TempFolderPath + "input.in").Exists)
                {
                    VO3.Windows.TextOutputPanelViewModel paneViewModel = new VO3.Windows.TextOutputPanelViewModel(string.Format("{0} (Run - {1})", Resources.VO3MAIN_INPUTPARAMTERS, _scenario.Run.Name), Functions.ReadFile(_scenario.Run.TempFolderPath + "input.in"));
                    paneViewModel.IsActive = true;
                    paneViewModel.IsSelected = true;
                    DocumentPanes.Add(paneViewModel);
                    ActivePane = paneViewModel;
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        public bool ViewSWMMInputParameterCanExecute()
        {
            return (_scenario.Run != null) && new FileInfo(_scenario.Run.TempFolderPath + "input.in").Exists;
        }
        #endregion

        #region SWMM output parameter
        public ICommand ViewSWMMOutputParameter
        {
            get
            {
                if (_viewSWMMOutputParameterCommand == null)
                {
                    _viewSWMMOutputParameterCommand = new RelayCommand(param => this.ViewSWMMOutputParameterExecute(),
                        param => this.ViewSWMMOutputParameterCanExecute());
                }
                return _viewSWMMOutputParameterCommand;
            }
        }

        private RelayCommand _viewSWMMOutputParameterCommand;
        public void ViewSWMMOutputParameterExecute()
        {
            try
            {
                if (_scenario.Run != null && new FileInfo(_scenario.Run.TempFolderPath + "report.out").Exists)
                {
                    VO3.Windows.TextOutputPanelViewModel paneViewModel = new VO3.Windows.TextOutputPanelViewModel(string.Format("{0} (Run - {1})", Resources.VO3MAIN_OUTPUTRESULTS, _scenario.Run.Name), Functions.ReadFile(_scenario.Run.TempFolderPath + "report.out"));
                    paneViewModel.IsSelected = true;
                    paneViewModel.IsActive = true;
                    DocumentPanes.Add(paneViewModel);
                    ActivePane = paneViewModel;
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Also needs a non-empty temp folder path before it checks whether report.out exists.
        /// </summary>
        public bool ViewSWMMOutputParameterCanExecute()
        {
            return _scenario.Run != null && !string.IsNullOrEmpty(_scenario.Run.TempFolderPath) &&
                   new FileInfo(_scenario.Run.TempFolderPath + "report.out").Exists;
        }
        #endregion

        #region SWMM ViewResultTable
        public ICommand ViewSWMMViewResultTable
        {
            get
            {
                if (_viewSWMMViewResultTableCommand == null)
                {
                    _viewSWMMViewResultTableCommand = new RelayCommand(param => this.ViewSWMMViewResultTableExecute(), param => this.ViewSWMMViewResultTableCanExecute());
                }
                return _viewSWMMViewResultTableCommand;
            }
        }

        private RelayCommand _viewSWMMViewResultTableCommand;
        /// <summary>
        /// Opens the current run's binary report.bin and builds one table per selected glyph that
        /// has result rows, named from the glyph's NHYD and name; glyphs without rows are left out.
        /// The viewer opens non-modally, and a missing run or unreadable file shows an error
        /// instead.
        /// </summary>
        public void ViewSWMMViewResultTableExecute()
        {
            var reader = new SWMMOutputReader();
            IRun run = _scenario.Run;

            var datatableList = new List<DataTable>();
            if (run != null && reader.OpenSwmmOutFile(run.TempFolderPath + "report.bin"))
            {
                foreach (Glyph glyph in _scenario.SelectedGlyphs)
                {
                    var swmmResult = reader.GetSwmmResult(glyph);
                    if (swmmResult != null && swmmResult.Results.Rows.Count > 0)
                    {
                        swmmResult.Results.TableName = glyph.NHYD + " - " + glyph.Name;
                        datatableList.Add(swmmResult.Results);
                    }
                }
                var viewer = new DataTableViewer(Resources.VO3MAIN_SWMMSIMULATION + " - " + run.Name + ")", datatableList);
                viewer.Show();
            }
            else
            {
                System.Windows.MessageBox.Show(Resources.VO3MAIN_E_NODATA, VO3Main.MainForm.Title,
                                                     MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        /// <summary>
        /// Needs a selection and a current run that reports data.
        /// </summary>
        public bool ViewSWMMViewResultTableCanExecute()
        {
            return _scenario.SelectedGlyphs.FirstOrDefault() != null
                && _scenario.Run != null
                && _scenario.Run.HasData();
        }
        #endregion

        #region SWMM ViewResult Plot
        public ICommand ViewSWMMPlotResults
        {
            get
            {
                if (_viewSWMMPlotResults == null)
                {
                    _viewSWMMPlotResults = new RelayCommand(param => this.ViewSWMMPlotResultsExecute(),
                        param => this.ViewSWMMPlotResultsCanExecute());
                }
                return _viewSWMMPlotResults;
            }
        }
        private RelayCommand _viewSWMMPlotResults;
        public void ViewSWMMPlotResultsExecute()
        {
            // Requires 1 to 40 selected glyphs, the same range the hydrograph view uses; otherwise
            // a message is shown.
            if (Scenario.SelectedGlyphs.Count > 0 && Scenario.SelectedGlyphs.Count <= 40)
            {
                new VO3.Windows.SWMM.PlotResults { Owner = VO3Main.MainForm }.ShowDialog();
            }
            else
            {
                System.Windows.MessageBox.Show(Resources.SCENARIOMAINVIEWMODEL_E_SWMMPLOTRESULT);
            }
        }

        public bool ViewSWMMPlotResultsCanExecute()
        {
            return _scenario.SelectedGlyphs.FirstOrDefault() != null && _scenario.Run != null && _scenario.Run.HasData();
        }
        #endregion ViewResult Plot

        #region SWMM ViewResult CrossPlot
        public ICommand ViewSWMMCrossPlotResults
        {
            get
            {
                if (_viewSWMMCrossPlotResults == null)
                {
                    _viewSWMMCrossPlotResults = new RelayCommand(param => this.ViewSWMMCrossPlotResultsExecute());
                }
                return _viewSWMMCrossPlotResults;
            }
        }
        private RelayCommand _viewSWMMCrossPlotResults;

        /// <summary>
        /// Has no can-execute method, so it is always enabled; the dialog takes no arguments.
        /// </summary>
        public void ViewSWMMCrossPlotResultsExecute()
        {
            new VO3.Windows.SWMM.CrossPlotResults { Owner = VO3Main.MainForm }.ShowDialog();
        }
        #endregion ViewResult CrossPlot


        #region ViewElevationProfile
        public ICommand ViewElevationProfile
        {
            get
            {
                if (_viewElevationProfileCommand == null)
                {
                    _viewElevationProfileCommand = new RelayCommand(param => this.ViewElevationProfileExecute());
                }
                return _viewElevationProfileCommand;
            }
        }

        private RelayCommand _viewElevationProfileCommand;
        private void ViewElevationProfileExecute()
        {
            try
            {
                // Only SWMM scenarios get an elevation profile pane, and each call adds a new one.
                if (_scenario is ScenarioSWMM)
                {
                    VO3.Windows.SWMM.ElevationProfileViewModel paneViewModel = new VO3.Windows.SWMM.ElevationProfileViewModel(Scenario);
                    paneViewModel.IsSelected = true;
                    paneViewModel.IsActive = true;
                    DocumentPanes.Add(paneViewModel);
                    ActivePane = paneViewModel;
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion

        #endregion
        #region SWMMPlotCalibrationData
        public ICommand SWMMPlotCalibrationDataCommand
        {
            get
            {
                if (_swmmPlotCalibrationDataCommand == null)
                {
                    _swmmPlotCalibrationDataCommand = new RelayCommand(param => this.SWMMPlotCalibrationDataExecute());
                }
                return _swmmPlotCalibrationDataCommand;
            }
        }

        private RelayCommand _swmmPlotCalibrationDataCommand;

        /// <summary>
        /// Opens the same calibration setup dialog as PlotCalibrationDataExecute, but without its
        /// checks for results, gauges and runs.
        /// </summary>
        private void SWMMPlotCalibrationDataExecute()
        {
            try
            {
                var dialog = new VO3.Windows.PlotCalibrationSetup(VO3.BusinessObjects.Scenario.ActiveScenario) { Owner = Application.Current.MainWindow };
                HelpProvider.SetHelpString(dialog, "plotCalibrationdata_helpfile");
                dialog.ShowDialog();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion SWMMPlotCalibrationData
        #region GIS
        #region GenerateDRMT
        public ICommand GenerateDRMT
        {
            get
            {
                if (_generateDRMT == null)
                {
                    _generateDRMT = new RelayCommand(param => this.GenerateDRMTExecute(),
                        param => this.GenerateDRMTCanExecute());
                }
                return _generateDRMT;
            }
        }

        private bool GenerateDRMTCanExecute()
        {
            // Always returns true, so the command is always enabled.
            return true;
        }

        private RelayCommand _generateDRMT;
        private void GenerateDRMTExecute()
        {
            try
            {
                // Only ContinuousOtthymo projects open the rain group dialog, centred on the main
                // window. Other types do nothing, and exceptions are dropped without logging.
                if (this.Scenario.Project.Type == VO3.BusinessObjects.ProjectType.ContinuousOtthymo)
                {
                    ContinuousDRMTRainGroup dlg = new ContinuousDRMTRainGroup();
                    dlg.Owner = Application.Current.MainWindow;
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dlg.ShowDialog();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region AssignGeometry
        public ICommand AssignGeometry
        {
            get
            {
                if (_assignGeometryCommand == null)
                {
                    _assignGeometryCommand = new RelayCommand(param => this.AssignGeometryExecute(),
                        param => this.AssignGeometryCanExecute());
                }
                return _assignGeometryCommand;
            }
        }

        private void AssignGeometryExecute()
        {
            try
            {
                VO3.GIS.AssignGeometry dialog = new VO3.GIS.AssignGeometry();
                dialog.Owner = Application.Current.MainWindow;
                // Shown with Show rather than ShowDialog, unlike the other GIS tools, so the main
                // window stays usable while it is open.
                dialog.Show();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        private bool AssignGeometryCanExecute()
        {
            // Requires an active scenario that has GIS.
            return VO3.BusinessObjects.Scenario.ActiveScenario != null && VO3.BusinessObjects.Scenario.ActiveScenario.HasGIS;
        }

        private RelayCommand _assignGeometryCommand;
        #endregion AssignGeometry

        #region CalculateCNFromGis
        public ICommand CalculateCNFromGis
        {
            get
            {
                if (_calculateCnFromGisCommand == null)
                {
                    _calculateCnFromGisCommand = new RelayCommand(param => this.CalculateCnFromGisExecute(),
                        param => this.CalculateCnFromGisCanExecute());
                }
                return _calculateCnFromGisCommand;
            }
        }

        private void CalculateCnFromGisExecute()
        {
            try
            {
                VO3.GIS.CalculateCN dialog = new VO3.GIS.CalculateCN();
                dialog.Owner = Application.Current.MainWindow;
                dialog.ShowDialog();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        private bool CalculateCnFromGisCanExecute()
        {
            return VO3.BusinessObjects.Scenario.ActiveScenario != null && VO3.BusinessObjects.Scenario.ActiveScenario.HasGIS;
        }

        private RelayCommand _calculateCnFromGisCommand;
        #endregion CalculateCNFromGis

        #region CalculateAreaWeightedFromGis
        public ICommand CalculateAreaWeightedFromGis
        {
            get
            {
                if (_calculateAreaWeightedFromGisCommand == null)
                {
                    _calculateAreaWeightedFromGisCommand = new RelayCommand(param => this.CalculateAreaWeightedFromGisExecute(),
                        param => this.CalculateAreaWeightedFromGisCanExecute());
                }
                return _calculateAreaWeightedFromGisCommand;
            }
        }

        private void CalculateAreaWeightedFromGisExecute()
        {
            try
            {
                VO3.GIS.CalculateAreaWeighted dialog = new VO3.GIS.CalculateAreaWeighted();
                dialog.Owner = Application.Current.MainWindow;
                dialog.ShowDialog();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        private bool CalculateAreaWeightedFromGisCanExecute()
        {
            // Also requires at least one selected glyph with a geometry.
            return VO3.BusinessObjects.Scenario.ActiveScenario != null && VO3.BusinessObjects.Scenario.ActiveScenario.HasGIS && VO3.BusinessObjects.Scenario.ActiveScenario.SelectedGlyphs.Where(item => item.Geometry != null).Count() > 0;
        }

        private RelayCommand _calculateAreaWeightedFromGisCommand;
        #endregion CalculateAreaWeightedFromGis

        #region CalculateLandUseFromGis
        public ICommand CalculateLandUseFromGis
        {
            get
            {
                if (_calculateLandUseFromGisCommand == null)
                {
                    _calculateLandUseFromGisCommand = new RelayCommand(param => this.CalculateLandUseFromGisExecute(),
                        param => this.CalculateLandUseFromGisCanExecute());
                }
                return _calculateLandUseFromGisCommand;
            }
        }

        private void CalculateLandUseFromGisExecute()
        {
            try
            {
                VO3.GIS.CalculateLandUse dialog = new VO3.GIS.CalculateLandUse();
                dialog.Owner = Application.Current.MainWindow;
                dialog.ShowDialog();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        private bool CalculateLandUseFromGisCanExecute()
        {
            // Requires at least one selected HydroGraph that has a geometry.
            return VO3.BusinessObjects.Scenario.ActiveScenario != null && VO3.BusinessObjects.Scenario.ActiveScenario.HasGIS && VO3.BusinessObjects.Scenario.ActiveScenario.SelectedGlyphs.Where(item => item.Geometry != null).OfType<HydroGraph>().Count() > 0;
        }

        private RelayCommand _calculateLandUseFromGisCommand;
        #endregion CalculateLandUseFromGis
        #endregion GIS

        #region ModelValidation
        public ICommand ModelValidation
        {
            get
            {
                if (_modelValidationCommand == null)
                {
                    _modelValidationCommand = new RelayCommand(param => this.ModelValidationExecute());
                }
                return _modelValidationCommand;
            }
        }

        /// <summary>
        /// Raised by the ActivePane setter after each real change of the active pane.
        /// </summary>
        public event EventHandler ActiveDocumentChanged;

        private RelayCommand _modelValidationCommand;
        private void ModelValidationExecute()
        {
            try
            {
                //don't open another window if it already exists
                VO3.Windows.SWMM.ModelValidationViewModel modelValdiationViewModel = DocumentPanes.OfType<VO3.Windows.SWMM.ModelValidationViewModel>().FirstOrDefault();

                // When no validation pane is open, the cached instance is created on first use,
                // marked selected and added; either way the cached instance becomes the active
                // pane.
                if (modelValdiationViewModel == null)
                {
                    if (_modelValidationViewModel == null)
                    {
                        _modelValidationViewModel = new VO3.Windows.SWMM.ModelValidationViewModel();
                    }

                    _modelValidationViewModel.IsSelected = true;
                    DocumentPanes.Add(_modelValidationViewModel);
                }

                ActivePane = _modelValidationViewModel;
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion ModelValidation
        #endregion
        #region Private method
        /// <summary>
        /// Performs conversions through the undo stack. A GISSwmmConvertToCommand for the target
        /// type is inserted into the scenario's UndoRedo with the second argument true; a false
        /// return shows a conversion error message, and exceptions are logged.
        /// </summary>
        private void ConvertTo(Type type)
        {
            try
            {
                if (!_scenario.UndoRedo.InsertUndoRedo(new GISSwmmConvertToCommand(_scenario, type), true))
                {
                    System.Windows.MessageBox.Show(Resources.SCENARIOMAIN_E_SWMMCONVERTNODE,
                        Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Stop,
                        MessageBoxResult.OK);
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Returns true as soon as any run of this scenario has data, and false when there are no
        /// runs. The assignment inside the if both records and tests each run's result, stopping at
        /// the first true.
        /// </summary>
        public bool ValidateSummaryResultsExists()
        {
            bool result = false;
            foreach (IRun run in _scenario.ScenarioRuns.OfType<IRun>())
            {
                if (result = run.HasData())
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks the project's run groups rather than this scenario's runs. A null scenario or
        /// project gives false.
        /// </summary>
        public bool ValidateSimulationResultsInProject()
        {
            if (_scenario != null && _scenario.Project != null)
            {
                foreach (IRun runGroup in _scenario.Project.RunGroups.OfType<IRun>())
                {
                    if (runGroup.HasData())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
