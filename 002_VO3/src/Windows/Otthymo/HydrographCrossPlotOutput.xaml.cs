using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using VALRENO.Common;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Otthymo;
using VO3.BusinessObjects.Schema;
using ZedGraph;
using Point = System.Windows.Point;
using VO3.BusinessObjects.Qualhymo;

namespace VO3.Windows.Otthymo
{
    /// <summary>
    /// A window for plotting the outflow hydrographs of glyphs across scenarios and simulation runs.
    /// </summary>
    public partial class HydrographCrossPlotOutput : Window
    {
        /// <summary>
        /// The single pane all curves are drawn on; it is created in InitializeZedGraph and shared
        /// with every wrapper, so it must exist before InitializeWrappers runs.
        /// </summary>
        private GraphPane _flowPane;

        private HydrographCrossPlotOutputViewModel _viewModel;

        private IEnumerable<CrossPlotPackageWrapper> _wrappers;

        /// <summary>
        /// Walks the whole tree on every read, so the result reflects the current check state and
        /// holds only glyph-level wrappers, never scenario or run wrappers.
        /// </summary>
        private IEnumerable<CrossPlotPackageWrapper> SelectedWrappers
        {
            get
            {
                IList<CrossPlotPackageWrapper> wrappers = new List<CrossPlotPackageWrapper>();

                foreach (CrossPlotPackageWrapper wrapper in _wrappers)
                {
                    // Recurse down the chain and add the checked glyph wrappers to the given list.
                    PopulateListWithCheckedGlyphWrappers(wrapper, wrappers);
                }

                return wrappers;
            }
        }

        // Timers are used to limit the number of updates from CheckBox.
        private DispatcherTimer _timer;

        /// <summary>
        /// Constructor for the <c>HydrographCrossPlotOutput</c> that creates the view model for all data.
        /// </summary>
        public HydrographCrossPlotOutput()
        {
            // The view model must exist before InitializeWrappers, which reads its scenario
            // packages to build the tree.
            _viewModel = new HydrographCrossPlotOutputViewModel();
            this.DataContext = _viewModel;
            // The timer is created before InitializeComponent because the check boxes it serves
            // are wired up there.
            InitializeTimer();
            InitializeComponent();
            // InitializeZedGraph has to run before InitializeWrappers, since each wrapper keeps
            // the flow pane reference passed in at construction and a null pane would break curve
            // adding later.
            InitializeZedGraph();
            InitializeWrappers(); 
        }

        private void CrossPlotOutput_Closing(object sender, CancelEventArgs e)
        {
            // Stop any timers
            _timer.IsEnabled = false;

            // Remove any events.
            _timer.Tick -= _timer_Tick;

            // Dispose of the ZedGraph.
            _zedGraph.Dispose();

            // Dropping these references lets the wrappers, their curves and the summary data they
            // reach be collected once the window is gone.
            _wrappers = null;
            _viewModel = null;

            // Clean the memory. 
            GC.Collect();
        }

        /// <summary>
        /// Checking a parent cascades to many children, each firing this handler; restarting the
        /// timer each time folds the burst into one redraw 200 ms after the last change.
        /// </summary>
        private void CheckBox_Refresh(object sender, RoutedEventArgs e)
        {
            _timer.Start();
        }

        private String _zedGraph_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            // The tag holds the glyph, scenario and run on separate lines, so the hover tooltip
            // names which series the point belongs to.
            return curve.Tag as String;
        }

        private void _timer_Tick(object sender, System.EventArgs e)
        {
            // Stopped first so one burst of check changes produces only a single redraw.
            _timer.Stop();
            RefreshFlowPane();
            _zedGraph.Refresh();
        }

        private void PopulateListWithCheckedGlyphWrappers(CrossPlotPackageWrapper wrapper, IList<CrossPlotPackageWrapper> wrapperList)
        {
            // Only glyph wrappers carry curves; scenario and run wrappers are recursed through but
            // never added.
            if (wrapper.IsGlyphWrapper &&
                wrapper.IsChecked)
            {
                wrapperList.Add(wrapper);
            }

            foreach (CrossPlotPackageWrapper child in wrapper.Children)
            {
                PopulateListWithCheckedGlyphWrappers(child, wrapperList);
            }
        }

        private void InitializeTimer()
        {
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(200);
            _timer.Tick += _timer_Tick;
        }

        /// <summary>
        /// Creates the <c>CrossPlotPackageWrapper</c>s and loads them into the tree view control.
        /// </summary>
        private void InitializeWrappers()
        {
            IList<CrossPlotPackageWrapper> wrappers = new List<CrossPlotPackageWrapper>();

            // Reset the color index so the colors always start the same.
            ColorRotator.ResetColorIndex();

            foreach (CrossPlotScenarioPackage package in this._viewModel.ScenarioPackages)
            {
                wrappers.Add(new CrossPlotPackageWrapper(package, null, this._flowPane));
            }

            this._wrappers = wrappers;

            _tvCrossPlot.ItemsSource = wrappers;   

            // QPW-56 Crashes if more than 100 curves and then starts and re-starts an otthymo run.
            CrossPlotPackageWrapper.WarnedAboutLimit = false;
        }

        private void RefreshFlowPane()
        {
            Double minTime = Double.PositiveInfinity;
            Double maxTime = Double.NegativeInfinity;
            Double maxFlow = Double.NegativeInfinity;

            // Hide the legend if there are more than 10 curves to be drawing since it crashes the program.
            this._flowPane.Legend.IsVisible = this._flowPane.CurveList.Count <= 10;
            
            // QPW-56 Crashes if more than 100 curves and then starts and re-starts an otthymo run.            
            foreach (CurveItem curveItem in this._flowPane.CurveList)            
            {
                // Empty curves are skipped since Points[0] would throw; if every curve is empty
                // the time range stays at +/- infinity.
                if (curveItem.Points.Count == 0)
                    continue;

                // Assumes points are in time order, so the first and last points bound each
                // curve's time span.
                minTime = Math.Min(curveItem.Points[0].X, minTime);
                maxTime = Math.Max(curveItem.Points[curveItem.Points.Count - 1].X, maxTime);
            }
            
            // QPW-56 Crashes if more than 100 curves and then starts and re-starts an otthymo run.            
            foreach (CrossPlotPackageWrapper wrapper in this.SelectedWrappers)
            {
                // The cast is safe here because SelectedWrappers yields only glyph wrappers.
                // PeakFlow stays 0 for non-Otthymo summaries, so with nothing selected maxFlow
                // remains negative infinity.
                maxFlow = Math.Max((wrapper.Package as CrossPlotGlyphPackage).PeakFlow, maxFlow);
            }
            
            if (!Double.IsInfinity(minTime) && !Double.IsInfinity(maxTime))
            {
                this._flowPane.XAxis.Scale.Min = minTime;
                this._flowPane.XAxis.Scale.Max = maxTime;
            }

            if (!Double.IsInfinity(maxFlow))
                this._flowPane.YAxis.Scale.Max = maxFlow;
            // MaxAuto is set after the explicit max, so autoscaling overrides the peak-flow value
            // when axes are recalculated.
            this._flowPane.YAxis.Scale.MaxAuto = true;

        }

        /// <summary>
        /// Add the appropriate settings to the hydrograph graph.
        /// </summary>
        private void InitializeZedGraph()
        {
            MasterPane master = this._zedGraph.MasterPane;
            _zedGraph.IsShowPointValues = true;

            // To remove the outside border around the graph
            master.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.White, 0.0F);
            // The default pane is removed so the flow pane added below is the only one in the
            // master pane.
            master.PaneList.Clear();

            // Set the Master
            master.Title.IsVisible = true;
            master.Title.Text = "VH Cross-Scenario Hydrograph Plots";
            master.IsFontsScaled = false;
            master.Margin.All = 2;
            master.InnerPaneGap = 10;

            // The flow pane
            this._flowPane = new GraphPane( 
                    new RectangleF(40, 40, 20, 20), 
                    "Flow",
                    string.Empty,
                    string.Empty);
            SetupGraphPane(_flowPane);
            master.Add(_flowPane);
            _flowPane.Legend.IsVisible = false;

            // Set axis dimensions
            _flowPane.XAxis.Scale.Min = 0.0;
            _flowPane.XAxis.Scale.Max = 18.0;
            _flowPane.YAxis.Scale.MaxAuto = true;

            // Size everything
            using (Graphics g = this._zedGraph.CreateGraphics()) 
            {
                // Layout needs a Graphics from the control to measure text; it is disposed right
                // after.
                master.SetLayout(g, PaneLayout.ExplicitRow12);

                _zedGraph.IsAutoScrollRange = true;
                _zedGraph.IsShowHScrollBar = true;
                _zedGraph.IsShowVScrollBar = true;
                _zedGraph.IsSynchronizeXAxes = true;
                _zedGraph.IsEnableVZoom = false;
            }

            // Force the graph to redraw
            this._zedGraph.AxisChange();
        }

        /// <summary>
        /// Setups the various parameters of the <c>GraphPane</c> for the flow graph.
        /// </summary>
        /// <param name="pane">The graph pane being set up.</param>
        private void SetupGraphPane(GraphPane pane)
        {
            // Qualhymo runs give date-based time, so the X axis becomes a date axis; otherwise
            // time is in hours from zero.
            if (Scenario.ActiveScenario is ScenarioQualhymo)
            {
                // These branches set _flowPane directly rather than the pane argument, so this
                // method only works on the flow pane after it has been assigned.
                _flowPane.XAxis.Type = AxisType.Date;
                _flowPane.XAxis.Title.Text = "Time";
                _flowPane.YAxis.Title.Text = "Flow";
                _flowPane.YAxis.Title.FontSpec.Angle = 180;
                _flowPane.XAxis.Title.FontSpec.Angle = 0;
                      
            }
            else
            {
                _flowPane.XAxis.Scale.Min = 0.0;
                _flowPane.XAxis.Title.Text = "Time (hours)";
                _flowPane.YAxis.Title.Text = "Flow (cms)";
                _flowPane.YAxis.Title.FontSpec.Angle = 180;
                _flowPane.XAxis.Title.FontSpec.Angle = 0;
            }           

            // Generic settings
            FontSpec noBorder = new FontSpec(String.Empty, 10.0f, System.Drawing.Color.Black, false, false, false);
            noBorder.Border.IsVisible = false;
            pane.Fill.IsVisible = false;
            pane.IsFontsScaled = false;
            pane.XAxis.AxisGap = 10;
            pane.YAxis.AxisGap = 10;
            pane.XAxis.Title.FontSpec.IsBold = false;
            pane.YAxis.Title.FontSpec.IsBold = false;
            pane.Chart.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.White, 45.0F);

            // Turn off the title of the pane.
            pane.BaseDimension = 1.0f;
            pane.Legend.IsVisible = true;
            pane.Border.IsVisible = false;
            pane.Title.IsVisible = false;
            pane.XAxis.Title.IsVisible = true;
            pane.XAxis.Scale.IsVisible = true;
            pane.XAxis.MajorGrid.IsVisible = true;
            pane.XAxis.MinorGrid.IsVisible = true;

            // Margins
            pane.Margin.All = 0;
            pane.Margin.Top = 5;
            pane.Margin.Bottom = 5;

            // Scale the axis
            pane.YAxis.Scale.Min = 0;
            pane.YAxis.MinSpace = 5;
            pane.Y2Axis.MinSpace = 5;
            pane.BarSettings.MinBarGap = 0;
            pane.BarSettings.MinClusterGap = 0;
            pane.BarSettings.Type = BarType.Cluster;
            pane.YAxis.Scale.FontSpec.Size = 8;
            pane.XAxis.Scale.FontSpec.Size = 8;
            pane.YAxis.Scale.MaxAuto = true;
        }
    }

    /// <summary>
    /// A wrapper around the <see cref="ICrossPlotPackage"/> interface.  This wrapper allows a program the
    /// ability to use the MVVM version of a package in a <c>TreeView</c> control.  In addition to merely wrapping
    /// a package, the wrapper manages its own children and parent packages to create a hierarchy of packages to
    /// represent, scenario's, runs and individual glyphs.
    /// </summary>
    /// <remarks>This wrapper has intimate knowledge of the style in which a <see cref="ICrossPlotPackage"/> is used
    /// when dealing with Colour, ScenarioPackage, and GlyphPackages.</remarks>
    public class CrossPlotPackageWrapper : ViewModelBase
    {
        private Boolean _isChecked;
        private Color _color;
        private GraphPane _graphPane;

        public static Boolean WarnedAboutLimit { get; set; }

        /// <summary>
        /// Sets or gets if this wrapper is checked or not.
        /// </summary>
        public Boolean IsChecked 
        { 
            get 
            {
                return _isChecked;
            }

            set
            {
                // Drill through to all things contained within this wrapper.
                SetIsChecked(value, true);
            }
        }

        // Indicates if the wrapped package has any outflow data that can be displayed in a graphic.
        public Boolean HasOutflowData { get { return (this.Package as CrossPlotScenarioPackage) == null;  } }

        /// <summary>
        /// Gets the underlying <see cref="ICrossPlotPackage"/> being wrapped.
        /// </summary>
        public ICrossPlotPackage Package { get; private set; }

        /// <summary>
        /// Gets the <c>CrossPlotPackageWrapper</c> parent of this wrapper.
        /// </summary>
        public CrossPlotPackageWrapper Parent { get; private set; }

        /// <summary>
        /// Gets the children of this package.
        /// </summary>
        public IList<CrossPlotPackageWrapper> Children { get; private set; }

        /// <summary>
        /// Gets the <c>CurveItem</c> associatd with this wrapper.
        /// </summary>
        public CurveItem CurveItem { get; private set; }

        /// <summary>
        /// Indicates if this wrapper is considered a Glyph wrapper.
        /// </summary>
        public Boolean IsGlyphWrapper { get { return this.Package as CrossPlotGlyphPackage != null; } }

        public CrossPlotPackageWrapper(ICrossPlotPackage package, CrossPlotPackageWrapper parent, GraphPane graphPane)
        {
            // Set through the field, not IsChecked, so construction never adds curves to the pane.
            this._isChecked = false;
            this._graphPane = graphPane;

            this.Parent = parent;
            this.Package = package;
            this.Children = new List<CrossPlotPackageWrapper>();

            // Builds the whole scenario, run and glyph tree eagerly; glyph wrappers have no
            // children.
            if (package is CrossPlotScenarioPackage)
            {
                foreach (CrossPlotSimulationRunPackage subPackage in (package as CrossPlotScenarioPackage).SimulationRunPackages)
                {
                    this.Children.Add(new CrossPlotPackageWrapper(subPackage, this, graphPane));
                }
            }
            else if (package is CrossPlotSimulationRunPackage)
            {
                foreach (CrossPlotGlyphPackage glyphPackage in (package as CrossPlotSimulationRunPackage).GlyphPackages)
                {
                    this.Children.Add(new CrossPlotPackageWrapper(glyphPackage, this, graphPane));
                }
            }
        }

        /// <summary>
        /// Sets if this wrapper is checked and optionally, if its children should be checked as well.
        /// </summary>
        /// <param name="value">Indicates if the wrapper should be checked or unchecked.</param>
        /// <param name="includeChildren">Indicates if the check state should include all the wrapper's children.</param>
        public void SetIsChecked(Boolean value, Boolean includeChildren)
        {
            // Returning early on an unchanged value stops repeated events and keeps the cascade to
            // children from running twice.
            if (this._isChecked == value)
            {
                return;
            }

            // Added/Removed the CrossPlot
            if (!value)
            {
                this._isChecked = false;
                if (this.CurveItem != null)
                    this._graphPane.CurveList.Remove(this.CurveItem);
                this.CurveItem = null;

                // Removing a curve frees room below the limit, so the warning may show again next
                // time the limit is hit.
                WarnedAboutLimit = false;

                if (!this.IsGlyphWrapper)
                {
                    GC.Collect();
                }

            }
            else if (_graphPane.CurveList.Count > 100)
            {
                this._isChecked = false;

                // The static flag shows the message once per cascade instead of once per refused
                // glyph.
                if (!WarnedAboutLimit)
                    MessageBox.Show("The Flow Pane has reached its 100 curves limit.");

                WarnedAboutLimit = true;
            }
            else
            {
                // Non-glyph wrappers never get a curve, so for them this branch only sets the
                // check state.
                if (CurveItem == null)
                    this.CreateCurveItem();

                // If CreateCurveItem failed and logged, the wrapper is still marked checked with
                // no curve drawn.
                if ((this.CurveItem != null) &&
                    (!this._graphPane.CurveList.Contains(this.CurveItem)))
                {
                    this._graphPane.CurveList.Add(CurveItem);
                }

                this._isChecked = true;
            }

            if (includeChildren)
            {
                foreach (var child in this.Children)
                {
                    // Goes through the property, so each child cascades to its own children as
                    // well.
                    child.IsChecked = value;
                }
            }

            OnPropertyChanged("IsChecked");
        }

        /// <summary>
        /// Creates a curve item for the wrapped package if it is a glyph package.
        /// </summary>
        private void CreateCurveItem()
        {
            try
            {
                if (this.IsGlyphWrapper)
                {
                    // Get the outflow points of the glyph.
                    CrossPlotGlyphPackage package = this.Package as CrossPlotGlyphPackage;

                    IEnumerable<Point> points = package.GetOutflowPoints();

                    FilteredPointList filteredPointList = new FilteredPointList(
                            points.Select(point => point.X).ToArray(),
                            points.Select(point => point.Y).ToArray());
                    // Wide X bounds with a negative point budget leave the filtered list passing
                    // every point unchanged.
                    filteredPointList.SetBounds(-1e20, 1e20, -1);

                    // Colors come from a shared rotation reset when the window opens, so the first
                    // checked curve always gets the same color.
                    this._color = ColorRotator.GetNextColor();
                    LineItem curve = new LineItem(package.Label, filteredPointList, this._color, SymbolType.None);
                    curve.Line.Width = 2;
                    curve.Tag = package.Tag;

                    this.CurveItem = curve;
                }

            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Prints the wrapped package's name.
        /// </summary>
        /// <returns>A string representing the wrapped package.</returns>
        public override String ToString()
        {
            return this.Package.ToString();
        }

    }

    /// <summary>
    /// The view model for all data needed when generating a Cross Plotting of Scenarios.  This view model keeps 
    /// track of all the non-filtered scenarios to be displayed in the cross plot.
    /// </summary>
    /// <remarks>This view model doesn't implement the presentation interfaces since not all the data will be used for
    /// separation in a Binding context.  Thus, we'll keep the gateway to this window code-behind.</remarks>
    public class HydrographCrossPlotOutputViewModel : ViewModelBase
    {
        /// <summary>
        /// Gets the list of <c>CrossPlotScenarioPackage</c>s representing all the data in this view model.
        /// </summary>
        public IList<CrossPlotScenarioPackage> ScenarioPackages { get; private set; }

        /// <summary>
        /// Constructor that creates a package for each Scenario in the current Project.
        /// </summary>
        public HydrographCrossPlotOutputViewModel()
        {
            ScenarioPackages = new List<CrossPlotScenarioPackage>();

            // One package per scenario in the project, captured when the window opens; later runs
            // are not reflected.
            foreach (Scenario scenario in VO3MainViewModel.Singleton.CurrentProject.Scenarios)
            {
                ScenarioPackages.Add(new CrossPlotScenarioPackage(scenario));
            }
        }
    }

    /// <summary>
    /// Allows a Scenario to be responsible for holding a glyph indicating its own UniqueId.  This allows the Cross Plotting
    /// to collect all these unique id's together for ease of transport in the MVVM pattern.
    /// </summary>
    public class CrossPlotScenarioPackage : ICrossPlotPackage
    {
        private Scenario _scenario;

        /// <summary>
        /// Gets a List of SimulationRunPackages for each SimulationRun in this scenario.
        /// </summary>
        public IList<CrossPlotSimulationRunPackage> SimulationRunPackages { get; private set; }

        /// <summary>
        /// Constructs a new ScenarioPackage object for the given Scenario object.
        /// </summary>
        /// <param name="scenario">The Scenario object to create this Scenario for.</param>
        public CrossPlotScenarioPackage(Scenario scenario)
        {
            SimulationRunPackages = new List<CrossPlotSimulationRunPackage>();

            _scenario = scenario;
            
            foreach (IRunSimulationSummary run in scenario.ScenarioRuns.OfType<IRunSimulationSummary>())
            {
                // Runs with no summary rows are left out of the tree.
                if (run.SimulationSummary.Count > 0)
                {
                    SimulationRunPackages.Add(new CrossPlotSimulationRunPackage(run, scenario));
                }
            }
        }

        /// <summary>
        /// Prints the Scenario's name.
        /// </summary>
        /// <returns>The Scenario's name.</returns>
        public override String ToString()
        {
            return _scenario.Name;
        }
    }

    public class CrossPlotSimulationRunPackage : ICrossPlotPackage
    {
        private IRunSimulationSummary _simulatioRun;

        /// <summary>
        /// Gets a List of GlyphPackages for each Glpyh in this Scenario.
        /// </summary>
        public IList<CrossPlotGlyphPackage> GlyphPackages { get; private set; }

        /// <summary>
        /// Constructs a new SimulationRunPackage object for the given IRunSimulationSummary object.
        /// </summary>
        /// <param name="simulationRun">The SimulationRun object to create this SimulationRun for.</param>
        public CrossPlotSimulationRunPackage(IRunSimulationSummary simulationRun, Scenario scenario)
        {
            GlyphPackages = new List<CrossPlotGlyphPackage>();

            _simulatioRun = simulationRun;

            // Every glyph in the scenario gets a package for each run, even ones the run has no
            // summary for; GetOutflowPoints then yields nothing.
            foreach (Glyph glyph in scenario.FindGlyphs<Glyph>())
            {
                // The tag is "glyph, scenario, Run name" on three lines; it becomes the curve's
                // hover text.
                GlyphPackages.Add(new CrossPlotGlyphPackage(glyph, simulationRun, glyph.ToString(), String.Format("{1}{0}{2}{0}Run {3}", Environment.NewLine, glyph.ToString(), scenario.Name, simulationRun.Name)));
            }
        }

        /// <summary>
        /// Prints the SimulationRun's name.
        /// </summary>
        /// <returns>The SimulationRun's name.</returns>
        public override String ToString()
        {
            return _simulatioRun.Name;
        }
    }

    /// <summary>
    /// Allows a Glyph to be responsible for holding a glyph indicating its own UniqueId.  This allows the Cross Plotting
    /// to collect all these unique id's together for ease of transport in the MVVM pattern.
    /// </summary>
    public class CrossPlotGlyphPackage : ICrossPlotPackage
    {
        private Glyph _glyph;
        private IRunSimulationSummary _simulationRun;

        public Double PeakFlow { get; private set; }
        public String Label { get; private set; }
        public String Tag { get; private set; }

        /// <summary>
        /// Constructs a new GlyphPackage object for the given Glyph object.
        /// </summary>
        /// <param name="glyph">The Glyph object to create this Glyph package for.</param>
        public CrossPlotGlyphPackage(Glyph glyph, IRunSimulationSummary simulationRun, String label, String tag)
        {
            _glyph = glyph;
            _simulationRun = simulationRun;
            Label = label;
            Tag = tag;

            this.PeakFlow = 0.0;

            SimulationSummary temp = _simulationRun.GetSimulationSummary(_glyph, null);

            if (temp is SimulationSummaryOtthymo)
            {
                // Peak flow is scaled by the outflow factor so it matches the units of the plotted
                // outflow.
                this.PeakFlow = (temp as SimulationSummaryOtthymo).PKFW * temp.OutflowFactor;
            }
        }

        public IEnumerable<Point> GetOutflowPoints()
        {
            // The summary is fetched again on each call instead of cached, and the points are
            // produced lazily.
            SimulationSummary temp = _simulationRun.GetSimulationSummary(_glyph, null);

            if (temp != null)
            {
                foreach (OutflowData data in SimulationSummary.GetOutflowData(temp))
                {
                    yield return new Point(data.DT, data.Outflow);
                }
            }
        }

        /// <summary>
        /// Prints the Glyph's name.
        /// </summary>
        /// <returns>The Glyph's name.</returns>
        public override String ToString()
        {
            return _glyph.ToString();
        }
    }
}
