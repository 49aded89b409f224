/*
 * Main ribbon window that hooks the shared view model's tool panes into the docking manager, keeps
 * the property grid in step with the current scenario's glyph selection, and saves and restores
 * the docking layout. The constructor gives each pane view model its instance before
 * InitializeComponent, then subscribes to view-model changes and defers the auto-load and version
 * check until the dispatcher is idle. Scenario switches, selection changes and UpdatePropertyGrid
 * all only restart one 100 ms DispatcherTimer, whose tick rebuilds the grid, so a burst of changes
 * produces a single refresh. The layout is saved when closing is accepted.
 */
using VALRENO;
using VALRENO.Common;
using LicenseManager;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;
using Fluent;
using System.Collections.ObjectModel;
using System.IO;
using AvalonDock.Layout.Serialization;
using ThirdParty.Logger;
using System.Windows.Threading;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;
using VO3.Windows;
using VO3.BusinessObjects;
using System.Windows.Controls.WpfPropertyGrid;

namespace VO3
{
    /// <summary>
    /// Interaction logic for VO3Main.xaml
    /// </summary>
    public partial class VO3Main : RibbonWindow
    {
        #region Fields
        /// <summary>
        /// Holds the same singleton that is set as DataContext, so code here and the XAML bindings
        /// act on one object.
        /// </summary>
        private VO3MainViewModel _viewModel;
        #endregion

        /// <summary>
        /// Set in the constructor, so it refers to the most recently constructed window.
        /// </summary>
        public static VO3Main MainForm { get; private set; }

        public VO3.Windows.History HistoryWindow { get; set; }

        /// <summary>
        /// For example, this gives
        /// CommonApplicationData\Ixlevan\&lt;CurrentApplication&gt;\Layout.config.
        /// </summary>
        private string LayoutFilePath
        {
            get
            {
                // Evaluated on every access, so it follows the value of CurrentApplication at that
                // moment.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + "Ixlevan" + Path.DirectorySeparatorChar + VALRENO.Functions.CurrentApplication + Path.DirectorySeparatorChar + "Layout.config";
            }
        }

        public VO3Main()
        {
            try
            {
                BindingErrorTraceListener.SetTrace();

                MainForm = this;

                // Set before InitializeComponent so the XAML bindings resolve against the
                // singleton from the start.
                this.DataContext = VO3MainViewModel.Singleton;

                this._viewModel = VO3MainViewModel.Singleton;

                // A saved AvalonDock layout refers to panes by ContentId, so these strings, not
                // the property names, must match stored layouts; the project manager keeps the id
                // "ScenarioManagerViewModel".
                this._viewModel.ErrorListViewModel = new ErrorListViewModel() { ContentId = "ErrorListViewModel" };
                this._viewModel.ObservedViewModel = new ObservedViewModel() { ContentId = "ObservedViewModel" };
                this._viewModel.ObservedViewModel.IsVisible = false;
                // The same type serves both result panes; the flag is true for hydrographs and
                // false for water quality.
                this._viewModel.HydrographResultsViewModel = new HydrographResultsViewModel(true) { ContentId = "HydrographResultsViewModel" };
                this._viewModel.WaterQualityResultsViewModel = new HydrographResultsViewModel(false) { ContentId = "WaterQualityResultsViewModel" };
                this._viewModel.ToolboxViewModel = new ToolboxViewModel() { ContentId = "ToolboxViewModel" };
                this._viewModel.PropertyGridViewModel = new ContentControlViewModel(ContentControlViewModel.ContentControlType.PropertyGrid, "", null) { ContentId = "PropertyGridViewModel" };
                this._viewModel.ScenarioSummaryViewModel = new ScenarioSummaryViewModel() { ContentId = "ScenarioSummaryViewModel" };
                this._viewModel.ProjectManagerViewModel = new ProjectManagerViewModel() { ContentId = "ScenarioManagerViewModel" };

                this.InitializeComponent();

                this._viewModel.PropertyChanged += ViewModel_PropertyChanged;

                // No scenario is open yet at start; the grid follows the first one through
                // ViewModel_PropertyChanged.
                if (this._viewModel.ScenarioExists)
                {
                    AssignScenarioToPropertyGrid();
                }

                SetupGlyphSelectionTimer();

                // ContextIdle runs this after the window has rendered and input is idle, so the
                // auto-load and any upgrade dialog appear over a visible window.
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(() =>
                {
                    // Auto open latest file
                    VO3MainViewModel.Singleton.LoadAutoSaveProjectFile();

                    System.Windows.Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

                    if (this._viewModel.AvailableVersion != null)
                    {
                        // The upgrade dialog opens only when ValidateReminder returns false and
                        // the installed version is lower than the available one; a null
                        // AvailableVersion skips the check.
                        if (!this._viewModel.ValidateReminder() 
                            && this._viewModel.ExistingVersion < this._viewModel.AvailableVersion)
                        {

                            new VO3.Windows.VOUpgrade(this._viewModel.AvailableVersion) { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow }.ShowDialog();
                        }
                    }
                }));
            }
            catch (Exception exc)
            {
                // Any failure during construction is logged at debug level and swallowed, so the
                // window can still open partly set up.
                Logger.Log.Debug(exc);
            }
        }

        private void RibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadLayout();
        }

        private void RibbonWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // If the project change request is refused, the close is cancelled and the window
                // stays open.
                if (VO3MainViewModel.Singleton.ValidateProjectChangeRequest())
                {
                    Application.Current.Shutdown();
                    SaveLayout();
                }
                else
                {
                    e.Cancel = true;
                }
            }
            catch(Exception exc)
            {
                Logger.Log.Debug(exc);
            }
        }

        private void RibbonWindow_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Drops that carry no files give null; of several files only the first is opened.
            string[] files = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);

            if (files != null && files.Length != 0)
            {
                _viewModel.GetProjectFromFilePath(files[0]);
            }
        }

        private void gallerySampleInRibbonGallery_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Clears the recent-files gallery selection; a change that only removes a selection
            // has an empty AddedItems and does nothing.
            this._fgRecent.SelectedItem = null;

            if (e.AddedItems.Count > 0)
            {
                // The item's ToString is used as the file path, and it opens only after the change
                // request is accepted.
                if(_viewModel.ValidateProjectChangeRequest()) _viewModel.OpenProjectFile(e.AddedItems[0].ToString(), false);
            }
        }

        private void DockingManager_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a saved file the layout defined in XAML stays in place.
                if (File.Exists(LayoutFilePath))
                {
                    var serializer = new XmlLayoutSerializer(_dockingManager);

                    using (var stream = new StreamReader(LayoutFilePath))
                    {
                        serializer.Deserialize(stream);
                    }
                }
            }
            catch(Exception exc)
            {
                Logger.Log.Debug(exc);
            }   
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other properties are ignored, and a switch to no scenario leaves the grid and the
            // current subscription unchanged.
            if (e.PropertyName == "CurrentScenario")
            {
                if (_viewModel.ScenarioExists)
                {
                    AssignScenarioToPropertyGrid();
                }
            }
        }

        /// <summary>
        /// Remembered so its CollectionChanged handler can be removed when another scenario's
        /// collection takes over.
        /// </summary>
        private ObservableCollection<Glyph> _lastSelectedObservableCollection;

        private void Selections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Start restarts the 100 ms countdown, so rapid selection changes collapse into one
            // grid refresh.
            _selectGlyphTimer.Start();
            _selectGlyphTimer.IsEnabled = true;
        }

        private void DockingManager_DocumentClosed(object sender, AvalonDock.DocumentClosedEventArgs e) {
            try {
                // Only PaneViewModel documents get PaneClosing and are removed from DocumentPanes;
                // other content is ignored.
                if(e.Document.Content is PaneViewModel) {
                    ((PaneViewModel)e.Document.Content).PaneClosing();
                    VO3MainViewModel.Singleton.DocumentPanes.Remove((PaneViewModel)e.Document.Content);
                }
            } catch(Exception exc) {
                Logger.Log.Debug(exc);
            }
        }

        private void AssignScenarioToPropertyGrid()
        {
            if (_lastSelectedObservableCollection != null)
            {
                //Remove events, we don't need this anymore
                if (_lastSelectedObservableCollection != VO3MainViewModel.Singleton.CurrentScenario.SelectedGlyphs)
                {
                    _lastSelectedObservableCollection.CollectionChanged -= Selections_CollectionChanged;
                }
            }

            // CurrentScenario must be non-null here; both callers check ScenarioExists first.
            _lastSelectedObservableCollection = VO3MainViewModel.Singleton.CurrentScenario.SelectedGlyphs;
            _lastSelectedObservableCollection.CollectionChanged += Selections_CollectionChanged;

            // Refreshes the grid for the new scenario even if its selection never changes.
            _selectGlyphTimer.Start();
            _selectGlyphTimer.IsEnabled = true;
        }

        private void SetupGlyphSelectionTimer()
        {
            _selectGlyphTimer.Interval = TimeSpan.FromMilliseconds(100);
            _selectGlyphTimer.Tick += (sender, args) =>
            {
                // Disabling on each tick makes the timer one-shot: it fires once per restart.
                _selectGlyphTimer.IsEnabled = false;

                Scenario ss = VO3MainViewModel.Singleton.CurrentScenario;

                if (ss != null)
                {
                    // Copies the selection so later changes to the collection do not affect this
                    // update.
                    List<Glyph> glyphs = ss.SelectedGlyphs.ToList();

                    PropertyGrid pg = this._viewModel.PropertyGridViewModel.Content as PropertyGrid;
                    if (pg != null)
                    {
                        pg.UnitType = ss.IsImperial ? PropertyGrid.UnitTypes.Imperial : PropertyGrid.UnitTypes.Metric;
                        // Both are cleared first so nothing from the previous selection stays
                        // shown.
                        pg.SelectedObjects = null;
                        pg.SelectedObject = null;

                        if (glyphs.Count > 0)
                        {
                            // Only glyphs that are VALRENOObject are shown. Other selected glyphs are
                            // left out.
                            pg.SelectedObjects = glyphs.OfType<VALRENOObject>().ToArray();

                        }
                        else
                        {
                            // With nothing selected the scenario itself is edited; for example,
                            // selecting two glyphs shows those two, and clearing the selection
                            // shows the scenario.
                            pg.SelectedObject = ss;
                        }

                        // Tells the pane view model that its content has been updated.
                        this._viewModel.PropertyGridViewModel.ContentChanged();
                    }
                }
            };
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the timer exists when
        /// SetupGlyphSelectionTimer and AssignScenarioToPropertyGrid use it.
        /// </summary>
        private DispatcherTimer _selectGlyphTimer = new DispatcherTimer();

        /// <summary>
        /// Lets other code request a grid refresh; it goes through the same delayed, one-shot
        /// timer.
        /// </summary>
        public void UpdatePropertyGrid()
        {
            _selectGlyphTimer.Start();
            _selectGlyphTimer.IsEnabled = true;
        }

        public void SaveLayout()
        {
            try
            {
                var serializer = new XmlLayoutSerializer(_dockingManager);

                FileInfo fileInfo = new FileInfo(LayoutFilePath);
                // Creates any missing folders on the layout path before writing.
                if (!fileInfo.Directory.Exists)
                {
                    fileInfo.Directory.Create();
                }

                serializer.Serialize(LayoutFilePath);
            }
            catch(Exception exc)
            {
                Logger.Log.Debug(exc);
            }
        }

        public void LoadLayout()
        {
            try
            {
                // The config folder string is joined directly to the file name, so this may be a
                // different file from LayoutFilePath.
                if (File.Exists(VALRENO.Functions.GetConfigFolder() + "Layout.config"))
                {
                    var serializer = new XmlLayoutSerializer(_dockingManager);
                    // The callback is empty, so every saved pane is restored as serialized with no
                    // content replaced.
                    serializer.LayoutSerializationCallback += (s, e) => {
                    };
                    serializer.Deserialize(VALRENO.Functions.GetConfigFolder() + "Layout.config");
                }
            }   
            catch(Exception exc)
            {
                Logger.Log.Debug(exc);
            }
        }
    }
}
