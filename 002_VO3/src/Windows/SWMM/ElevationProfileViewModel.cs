/*
 * Builds a longitudinal elevation profile of a chain of selected sewer links and shows it in a
 * ZedGraph chart hosted in WPF, with a matching data table for a grid. GenerateData orders the
 * selected links into one connected path (GetSelectedLinkPath and GetPath), then walks it left to
 * right, calling DrawNode and DrawLink to append point lists, labels and table columns at a
 * running x distance. When a SWMM run's binary output can be opened, maximum depths and flows from
 * it add the water band, the hydraulic grade line and the table's result rows. RefreshGraph then
 * rebuilds the chart pane from those shared lists and publishes a copy of the table. A
 * DispatcherTimer repeats this cycle, running GenerateData on a worker task and RefreshGraph back
 * on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Linq;
using VALRENO;
using VALRENO.Common;
using ESRI.ArcGIS.Geometry;
using Microsoft.Win32;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using Point = System.Drawing.Point;
using Link = VO3.BusinessObjects.SWMM.Hydraulics.Links.Link;
using ZedGraph;
namespace VO3.Windows.SWMM
{
    /// <summary>
    /// Profile pane view model; all drawing state lives in the fields below and is rebuilt by each
    /// GenerateData call.
    /// </summary>
    public class ElevationProfileViewModel : PaneViewModel
    {
        /// <summary>
        /// Auto-refresh timer, created only by InitializeTimer; the focus handlers, the refresh
        /// command and PaneClosing use it, so InitializeTimer has to run before them.
        /// </summary>
        private DispatcherTimer _timer;
        EventHandler _timerTickEventHandler;

        private ZedGraphControl _zedGraph { get; set; }

        /// <summary>
        /// WPF host whose child is the WinForms ZedGraph control, so the chart can sit in a WPF
        /// pane.
        /// </summary>
        public System.Windows.Forms.Integration.WindowsFormsHost ZedGraphHost { get; set; }
        /// <summary>
        /// Copy of _linkDatatable handed to the grid on each RefreshGraph.
        /// </summary>
        public System.Data.DataTable DataGridSources { get; set; }

        /// <summary>
        /// When set, GenerateData reuses the stored _linkPath, as long as it is not empty, instead
        /// of reading the current selection again.
        /// </summary>
        public bool LockSelection { get; set; }
        public bool ShowLabels { get; set; }
        public bool ShowWaterDepthResult { get; set; }
        public bool ShowHydraulicGradeLine { get; set; }
        /// <summary>
        /// Point lists shared by GenerateData, DrawNode, DrawLink and RefreshGraph; a (NaN, NaN)
        /// pair inside a list separates one drawn shape from the next.
        /// </summary>
        private PointPairList _nodeGroundLevelElevation = new PointPairList();
        private PointPairList _linkElevation = new PointPairList();
        private PointPairList _nodeElevation = new PointPairList();
        private PointPairList _waterDepthLineElevation = new PointPairList();
        private PointPairList _waterDepthLowerElevation = new PointPairList();
        private PointPairList _hydraulicGradeLineElevation = new PointPairList();
        /// <summary>
        /// Profile table: column 0 holds the row headings, then each drawn node or link adds one
        /// column in left-to-right order; rows are Node, Link, Length, Max Depth, Depth, Flow.
        /// </summary>
        private DataTable _linkDatatable = new DataTable("LinkTable");
        /// <summary>
        /// Label text with its x and y position in axis units.
        /// </summary>
        private List<Tuple<string, double, double>> _labelPair = new List<Tuple<string, double, double>>();
        private VO3.BusinessObjects.Scenario _scenario;
        private List<Link> _linkPath;
        /// <summary>
        /// Horizontal width given to every node box on the x axis.
        /// </summary>
        private double _nodeDefaultWidth = 0.5;

        /// <summary>
        /// Length used for a link whose "Length" property is null, both for its drawn width and for
        /// advancing the x position.
        /// </summary>
        private double _minConduitWidth = 5;
        /// <summary>
        /// Builds the chart control and draws the current selection once; any exception is only
        /// logged, leaving a partly built pane.
        /// </summary>
        public ElevationProfileViewModel(VO3.BusinessObjects.Scenario scenario)
        {
            try
            {

                Title = Properties.Resources.ELEVATIONPROFILEVIEWMODEL_TITLE;

                _zedGraph = new ZedGraphControl();
                _zedGraph.Dock = System.Windows.Forms.DockStyle.Fill;
                _zedGraph.GotFocus += GraphControl_GotFocus;
                _zedGraph.LostFocus += GraphControl_LostFocus;
                this.ZedGraphHost = new System.Windows.Forms.Integration.WindowsFormsHost();
                this.ZedGraphHost.Child = _zedGraph;
                ShowLabels = true;
                ShowWaterDepthResult = true;
                ShowHydraulicGradeLine = true;
                _scenario = scenario;
                GenerateData();
                RefreshGraph();
            }
            catch (Exception ex)
            {

                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Pauses the auto refresh while the chart has keyboard focus, so the pane is not rebuilt
        /// while the user is working in it.
        /// </summary>
        private void GraphControl_GotFocus(object sender, EventArgs e)
        {
            if (_timer.IsEnabled)
            {
                _timer.IsEnabled = false;
            }
        }
        /// <summary>
        /// Resumes the auto refresh once the chart loses focus.
        /// </summary>
        private void GraphControl_LostFocus(object sender, EventArgs e)
        {
            if (!_timer.IsEnabled)
            {
                _timer.IsEnabled = true;
            }
        }


        private RelayCommand _refreshGraphCommand;
        /// <summary>
        /// Created lazily on first access and then reused for every later binding.
        /// </summary>
        public ICommand RefreshGraphCommand
        {
            get
            {
                if (_refreshGraphCommand == null)
                    _refreshGraphCommand = new RelayCommand(
                              (param) => RefreshGraphExecute());
                return _refreshGraphCommand;
            }
        }
        /// <summary>
        /// Runs synchronously on the calling thread, unlike the timer path, and re-enables the
        /// timer even if a tick had left it stopped.
        /// </summary>
        private void RefreshGraphExecute()
        {
            try
            {
                _timer.IsEnabled = true;
                GenerateData();
                RefreshGraph();
            }
            catch (Exception ex)
            {

                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Stops and unhooks the timer before disposing the control, so no tick can refresh a
        /// disposed chart.
        /// </summary>
        public override void PaneClosing()
        {
            _timer.IsEnabled = false;
            _timer.Tick -= _timerTickEventHandler;
            _zedGraph.Dispose();
        }

        /// <summary>
        /// Creates the timer only on the first call; later calls do nothing. The first tick comes
        /// after 2.5 s, and later intervals come from the project setting in RefreshList.
        /// </summary>
        public void InitializeTimer()
        {
            try
            {
                if (_timer == null)
                {
                    _timer = new DispatcherTimer();
                    _timer.Interval = TimeSpan.FromMilliseconds(2500);
                    _timerTickEventHandler = new EventHandler(RefreshList);
                    _timer.Tick += _timerTickEventHandler;
                    _timer.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {

                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }


        /// <summary>
        /// Does nothing before InitializeTimer has created the timer.
        /// </summary>
        public void StartPauseTimer(bool isStart)
        {
            if (_timer != null)
                _timer.IsEnabled = isStart;
        }

        Task _task;
        /// <summary>
        /// Timer tick handler: stops the timer, regenerates data off the UI thread, then redraws
        /// and restarts the timer on the UI thread.
        /// </summary>
        private void RefreshList(object sender, EventArgs args)
        {
            try
            {
                // Stopping first keeps further ticks from starting a second cycle while this one
                // is still running.
                _timer.IsEnabled = false;
                // A new cycle starts only when there is no previous task or it is not in the
                // Running state.
                if (_task == null || _task.Status != TaskStatus.Running)
                {
                    // The tick runs on the dispatcher thread, so this scheduler sends the
                    // continuation back to that thread, where the WinForms chart and the bound
                    // property may be touched.
                    var ui = TaskScheduler.FromCurrentSynchronizationContext();
                    var context = Task.Factory.CancellationToken;
                    // Exceptions inside GenerateData are swallowed here, so the continuation still
                    // redraws with whatever the lists hold.
                    _task = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            GenerateData();
                        }
                        catch (Exception ex) { }

                    });
                    // Runs once the data task completes, even if it faulted, because the
                    // continuation options are None.
                    _task.ContinueWith((task2) =>
                    {
                        try
                        {
                            RefreshGraph();
                            // From here on the interval is the project's RefreshInterval in
                            // milliseconds rather than the initial 2500.
                            _timer.Interval = TimeSpan.FromMilliseconds(VO3MainViewModel.Singleton.CurrentProject.RefreshInterval);
                            _timer.IsEnabled = true;
                        }
                        catch (Exception e) { }
                    }, context, TaskContinuationOptions.None, ui);
                }


            }
            catch (Exception ex)
            {

                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Level at the outlet of the last drawn link, set by DrawLink and read by the next
        /// DrawNode to add a vertical step to the water and grade lines; NaN before the first link,
        /// and then no comparison with it passes.
        /// </summary>
        private double _lastOutletHeightMin;
        private double _lastOutletHeightMax;
        /// <summary>
        /// Water surface elevation (invert plus max depth) of the last drawn node, which DrawLink
        /// compares with its upstream crown.
        /// </summary>
        private double _lastNodeWaterDepth;

        /// <summary>
        /// Walks from startGlyph through links, each time taking the first unused link that has
        /// that glyph as its first child or first parent and moving to the link's other end. It
        /// stops when no unused link touches the current glyph, so the result is one connected
        /// chain and may leave some links out.
        /// </summary>
        private List<Link> GetPath(List<Link> links, Glyph startGlyph)
        {
            List<Link> path = new List<Link>();
            while (startGlyph != null)
            {
                Link nextLink = null;
                // Excluding links already on the path stops the walk from turning back along the
                // link it just used.
                foreach (Link l in links.Except(path))
                {
                    if (l.ChildGlyphs.FirstOrDefault() == startGlyph)
                    {
                        startGlyph = (nextLink = l).ParentGlyphs.FirstOrDefault();
                        break;
                    }
                    else if (l.ParentGlyphs.FirstOrDefault() == startGlyph)
                    {
                        startGlyph = (nextLink = l).ChildGlyphs.FirstOrDefault();
                        break;
                    }
                }
                // No link touches the current glyph, so the chain ends here.
                if (nextLink == null) break;
                path.Add(nextLink);
            }
            return path;
        }
        /// <summary>
        /// Picks the longest chain through the selected links. Start points are glyphs that are a
        /// first parent but never a first child (upstream ends), and then those that are a first
        /// child but never a parent (downstream ends). Example: selecting A (n1→n2) and B (n2→n3)
        /// gives the upstream end n1 and the path [A, B]; starting from n3 gives [B, A], which is
        /// not longer, so [A, B] stays and startFromParent stays true.
        /// </summary>
        public List<Link> GetSelectedLinkPath(out bool startFromParent)
        {
            List<Link> selectedLinkList = _scenario.SelectedGlyphs.OfType<Link>().ToList();
            var parents = selectedLinkList.Select(item => item.ParentGlyphs.FirstOrDefault());
            var childs = selectedLinkList.Select(item => item.ChildGlyphs.FirstOrDefault());
            List<Link> result = new List<Link>();
            startFromParent = true;
            List<Link> path;
            // Only a strictly longer path replaces the current one, so among equal lengths the
            // first one found is kept.
            foreach (Glyph g in parents.Except(childs))
            {
                if ((path = GetPath(selectedLinkList, g)).Count() > result.Count())
                    result = path;
            }
            // A downstream start wins only when strictly longer, and then the path runs against
            // the flow, which GenerateData reads from startFromParent = false.
            foreach (Glyph g in childs.Except(parents).Distinct())
            {
                if ((path = GetPath(selectedLinkList, g)).Count() > result.Count())
                {
                    result = path;
                    startFromParent = false;
                }
            }

            return result;
        }
        /// <summary>
        /// Appends one node at x = currentLength: a table column, a label, a box from the invert up
        /// to invert plus MaxDepth, a ground-level segment across the top, and, when results are
        /// available, water and grade line points.
        /// </summary>
        public void DrawNode(Node node, double currentLength, SWMMOutputReader reader)
        {
            double height = 0;
            if (node != null)
            {
                // A missing or unparsable MaxDepth leaves the height at 0, so the box collapses
                // onto the invert line.
                double.TryParse(Convert.ToString(node.GetPropertyValue("MaxDepth") ?? ""), out height);

                // Each node adds a column; only row 0 (and row 4 when results exist) gets a value,
                // so the column lines up with this node's place in the profile.
                _linkDatatable.Columns.Add(new DataColumn());
                _linkDatatable.Rows[0][_linkDatatable.Columns.Count - 1] = node.NHYD.ToString();
                // Example: currentLength 30.5, InvertEl 10 and MaxDepth 2 give a box from x 30.5
                // to 31 and y 10 to 12.
                double xMin = currentLength, xMax = currentLength + _nodeDefaultWidth, yValue = node.InvertEl + height;

                _labelPair.Add(new Tuple<string, double, double>(node.NHYD.ToString(), currentLength + _nodeDefaultWidth / 2, node.InvertEl));

                // Closed outline: top-left, bottom-left, bottom-right, top-right and back to
                // top-left.
                _nodeElevation.Add(xMin, yValue);
                _nodeElevation.Add(xMin, node.InvertEl);
                _nodeElevation.Add(xMax, node.InvertEl);
                _nodeElevation.Add(xMax, yValue);
                _nodeElevation.Add(xMin, yValue);
                // Ends this box so the next box is not joined to it.
                _nodeElevation.Add(double.NaN, double.NaN);

                // With no NaN break in this list, the ground line runs from each node top straight
                // on to the next node's top across the link between them.
                _nodeGroundLevelElevation.Add(xMin, yValue);
                _nodeGroundLevelElevation.Add(xMax, yValue);
                if (reader != null && reader.GetSwmmResult(node) is SWMMOutputReader.SWMMObject resultObject)
                {
                    // DataTable.Compute over the node's result rows gives the largest value in the
                    // Depth column.
                    double waterDepth = Convert.ToDouble(resultObject.Results.Compute("max(Depth)", string.Empty));
                    double waterX = node.InvertEl + waterDepth;
                    _lastNodeWaterDepth = waterX;
                    if (ShowWaterDepthResult)
                    {
                        // If the outlet of the previous link sits above this node's water surface,
                        // a point at that level is placed first, giving a vertical step down at
                        // the node's left edge.
                        if (_lastOutletHeightMin != double.NaN && _lastOutletHeightMin > waterX)
                        {
                            _waterDepthLineElevation.Add(xMin, _lastOutletHeightMin);
                        }
                        if (_lastOutletHeightMax != double.NaN && _lastOutletHeightMax < waterX)
                        {
                            _waterDepthLineElevation.Add(xMin, _lastOutletHeightMax);
                        }
                        _waterDepthLineElevation.Add(xMin, waterX);
                        _waterDepthLineElevation.Add(xMax, waterX);
                        _waterDepthLineElevation.Add(double.NaN, double.NaN);
                        _waterDepthLowerElevation.Add(xMin, node.InvertEl - 0.001);
                        _waterDepthLowerElevation.Add(xMax, node.InvertEl - 0.001);
                        _waterDepthLowerElevation.Add(double.NaN, double.NaN);
                    }
                    // The grade line has no NaN breaks, so each node's level is joined to the next
                    // node's level across the link.
                    if (ShowHydraulicGradeLine)
                    {
                        if (_lastOutletHeightMin != double.NaN && _lastOutletHeightMin > waterX)
                        {
                            _hydraulicGradeLineElevation.Add(xMin, _lastOutletHeightMin);
                        }
                        _hydraulicGradeLineElevation.Add(xMin, waterX);
                        _hydraulicGradeLineElevation.Add(xMax, waterX);
                    }
                    // Row 4 is written whenever results were read for the node, even when neither
                    // result display is on.
                    _linkDatatable.Rows[4][_linkDatatable.Columns.Count - 1] = waterDepth.ToString("F2");
                }
            }
        }
        /// <summary>
        /// Appends one link from currentLength to currentLength plus its length; invertView swaps
        /// the ends so that the left side shows the downstream invert when the path runs against
        /// the flow. A link without a Node at both ends is skipped entirely, with no table column.
        /// </summary>
        public void DrawLink(Link link, double currentLength, bool invertView, SWMMOutputReader reader)
        {
            Node upNode = link.ParentGlyphs.FirstOrDefault() as Node;
            Node downNode = link.ChildGlyphs.FirstOrDefault() as Node;
            if (link == null || upNode == null || downNode == null) return;
            double upHeight, downHeight;

            // A null Length falls back to _minConduitWidth, the same value GenerateData uses to
            // advance x, so the next node starts exactly at this link's right end.
            double conduitWidth = Convert.ToDouble(link.GetPropertyValue("Length") ?? _minConduitWidth);
            double conduitHeight = Convert.ToDouble(link.GetPropertyValue("MaxDepth") ?? 0);

            Conduit conduit = link as Conduit;

            // Rows 1 to 3 take the link name, its length and its MaxDepth, all to two decimals.
            _linkDatatable.Columns.Add(new DataColumn());
            _linkDatatable.Rows[1][_linkDatatable.Columns.Count - 1] = link.NHYD.ToString();
            _linkDatatable.Rows[2][_linkDatatable.Columns.Count - 1] = conduitWidth.ToString("F2");
            // Dummy shapes get no Max Depth entry and, below, no crown line. Only the invert
            // line is drawn.
            if (conduit == null || conduit.Shape.PipeShape != PipeShape.DUMMY)
                _linkDatatable.Rows[3][_linkDatatable.Columns.Count - 1] = conduitHeight.ToString("F2");

            // The invert at each drawn end comes from the link itself, not from the node inverts.
            if (!invertView)
            {
                double upInvert = upNode.InvertEl, downInvert = downNode.InvertEl;
                upHeight = link.UpStreamInvert;
                downHeight = link.DownStreamInvert;
            }
            else
            {
                double upInvert = downNode.InvertEl, downInvert = upNode.InvertEl;
                upHeight = link.DownStreamInvert;
                downHeight = link.UpStreamInvert;
            }
            // Label sits at the middle of the link, halfway between its two inverts.
            _labelPair.Add(new Tuple<string, double, double>(link.NHYD.ToString(), (currentLength + currentLength + conduitWidth) / 2, (upHeight + downHeight) / 2));
            double xMin = currentLength, xMax = currentLength + conduitWidth;

            // Outline: left invert, left crown, right crown, right invert, back to left invert;
            // for dummy shapes only the invert line is traced.
            _linkElevation.Add(xMin, upHeight);
            if (conduit == null || conduit.Shape.PipeShape != PipeShape.DUMMY)
            {
                _linkElevation.Add(xMin, upHeight + conduitHeight);
                _linkElevation.Add(xMax, downHeight + conduitHeight);
            }

            _linkElevation.Add(xMax, downHeight);
            _linkElevation.Add(xMin, upHeight);
            // NaN y breaks the conduit outline from the next link's outline.
            _linkElevation.Add(xMin, double.NaN);
            if (reader != null && ShowWaterDepthResult)
            {
                SWMMOutputReader.SWMMObject resultObject = reader.GetSwmmResult(link);
                double waterDepth = resultObject != null ? Convert.ToDouble(resultObject.Results.Compute("max(Depth)", string.Empty)) : 0;
                double waterFlow = resultObject != null ? Convert.ToDouble(resultObject.Results.Compute("max(Flow)", string.Empty)) : 0;
                // Crown height at the upstream end of the link.
                double waterX = upHeight + conduitHeight;
                if (_lastNodeWaterDepth != double.NaN && _lastNodeWaterDepth > waterX)
                {
                    _waterDepthLineElevation.Add(xMin, waterX);
                    _waterDepthLineElevation.Add(double.NaN, double.NaN);
                }
                // Bottom of the water band under the link, 0.001 below the two inverts, as for
                // nodes.
                _waterDepthLowerElevation.Add(xMin, upHeight - 0.001);
                _waterDepthLowerElevation.Add(xMax, downHeight - 0.001);
                _waterDepthLowerElevation.Add(double.NaN, double.NaN);
                _linkDatatable.Rows[4][_linkDatatable.Columns.Count - 1] = waterDepth.ToString("F2");
                _linkDatatable.Rows[5][_linkDatatable.Columns.Count - 1] = waterFlow.ToString("F4");
                // Example: downstream invert 10.2 and link max depth 0.4 give 10.6 for a non-storm
                // link and 10.2 for a storm link; the next DrawNode adds a step at this level if
                // it is above that node's water surface.
                _lastOutletHeightMin = downHeight + (link.SystemType == SewageType.Storm ? 0 : waterDepth);
                // Crown at the outlet, read by DrawNode only for the water line.
                _lastOutletHeightMax = downHeight + conduitHeight;
            }
        }
        private double _maxXValue;
        /// <summary>
        /// Rebuilds all profile data for the current or locked path. Each link adds a node, the
        /// link, and, for the last link, the end node, with x advancing by 0.5 per node and by the
        /// link length. Example: links of length 30 and 35 give 0.5 + 30 + 0.5 + 35 = 66; the last
        /// node does not advance x.
        /// </summary>
        private void GenerateData()
        {
            double currentLength = 0;
            bool startFromParent = true;
            Link prevLink = null;
            try
            {
                // An unlocked view always re-reads the selection; a locked view does so only when
                // its stored path is empty.
                if (!LockSelection || _linkPath.Count() == 0)
                {
                    _linkPath = GetSelectedLinkPath(out startFromParent);
                }

                // With an empty path nothing is cleared, so the previous profile and table stay as
                // they were.
                if (_linkPath.Count() > 0)
                {
                    _nodeElevation.Clear();
                    _nodeGroundLevelElevation.Clear();
                    _linkElevation.Clear();
                    _waterDepthLineElevation.Clear();
                    _waterDepthLowerElevation.Clear();
                    _hydraulicGradeLineElevation.Clear();
                    _labelPair.Clear();
                    // Drops both rows and columns, then adds column 0 to hold the row headings
                    // below.
                    _linkDatatable.Clear();
                    _linkDatatable.Columns.Clear();
                    _linkDatatable.Columns.Add("");

                    // The reader is set to null if neither result display is on, there is no run,
                    // or the run's report.bin cannot be opened; DrawNode and DrawLink then draw
                    // only the geometry.
                    var reader = new SWMMOutputReader();
                    string unitMeasure = _scenario.IsImperial ? "[ft]" : "[m]";
                    _linkDatatable.Rows.Add(new string[] { "Node" });
                    _linkDatatable.Rows.Add(new string[] { "Link" });
                    _linkDatatable.Rows.Add(new string[] { "Length " + unitMeasure });
                    _linkDatatable.Rows.Add(new string[] { "Max Depth " + unitMeasure });
                    _linkDatatable.Rows.Add(new string[] { "Depth " + unitMeasure });
                    // The flow unit is taken from the active scenario, which has to be a SWMM
                    // scenario.
                    _linkDatatable.Rows.Add(new string[] { "Flow [" + (VO3.BusinessObjects.Scenario.ActiveScenario as VO3.BusinessObjects.SWMM.ScenarioSWMM).Unit.ToString() + "]" });

                    var run = _scenario.Run;

                    if ((!ShowWaterDepthResult && !ShowHydraulicGradeLine) || run == null || !reader.OpenSwmmOutFile(run.TempFolderPath + "report.bin"))
                    {
                        reader = null;
                    }
                    // Reset so that no step from the previous refresh carries over to the first
                    // node.
                    _lastOutletHeightMin = double.NaN;
                    _lastOutletHeightMax = double.NaN;
                    _lastNodeWaterDepth = double.NaN;

                    foreach (Link l in _linkPath)
                    {
                        // rev is true when this link is walked from its parent to its child: the
                        // first link of a path found from an upstream end, or a link whose parent
                        // is the previous link's child or parent.
                        bool rev = ((startFromParent && prevLink == null) || (prevLink != null
                                && (prevLink.ChildGlyphs.FirstOrDefault() == l.ParentGlyphs.FirstOrDefault()
                                || prevLink.ParentGlyphs.FirstOrDefault() == l.ParentGlyphs.FirstOrDefault())));
                        // The node on the entry side of the link is drawn first: its parent when
                        // walked with the flow, its child otherwise.
                        DrawNode((rev ? l.ParentGlyphs : l.ChildGlyphs).FirstOrDefault() as Node
                            , currentLength, reader);
                        currentLength += _nodeDefaultWidth;
                        // invertView is !rev, so a link walked against the flow shows its
                        // downstream invert on the left.
                        DrawLink(l, currentLength, !rev, reader);

                        currentLength += Convert.ToDouble(l.GetPropertyValue("Length") ?? _minConduitWidth);

                        // The exit-side node is drawn only after the last link; the earlier ones
                        // are drawn as the entry node of the following link.
                        if (l == _linkPath.Last())
                        {
                            DrawNode((rev ? l.ChildGlyphs : l.ParentGlyphs).FirstOrDefault() as Node
                                , currentLength, reader);
                        }
                        prevLink = l;
                    }
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            finally
            {
                // In finally, so the axis range is set even when generation throws. In the example
                // above this gives 66. An empty path keeps the previous range with the kept series.
                if (_linkPath != null && _linkPath.Count() > 0)
                    _maxXValue = currentLength;
            }
        }

        /// <summary>
        /// Replaces the chart pane with a new one built from the current point lists, labels and
        /// table, then lays out and repaints the control.
        /// </summary>
        public void RefreshGraph()
        {
            MasterPane master = _zedGraph.MasterPane;
            FontSpec labelFont = new FontSpec(string.Empty, 10.0f, Color.Black, false, false, false);

            string unitMeasure = _scenario.IsImperial ? "[ft]" : "[m]";
            GraphPane waterQualityGraphPane = new GraphPane(new RectangleF(20, 20, 20, 20), string.Empty, "Distance " + unitMeasure, "Elevation " + unitMeasure);

            try
            {
                // Removing the old pane first means each refresh draws only the new curves and
                // labels.
                master.PaneList.Clear();

                master.Border.IsVisible = false;
                master.Fill = new Fill(Color.White, Color.White, 0.0f);
                master.Title.IsVisible = false;
                master.IsFontsScaled = false;
                master.Margin.All = 2;
                master.InnerPaneGap = 10;

                labelFont.Border.IsVisible = false;

                waterQualityGraphPane.Fill.IsVisible = false;
                waterQualityGraphPane.IsFontsScaled = false;

                waterQualityGraphPane.Border.IsVisible = false;
                waterQualityGraphPane.XAxis.AxisGap = 10;
                waterQualityGraphPane.YAxis.AxisGap = 10;
                waterQualityGraphPane.YAxis.Title.FontSpec = labelFont;
                waterQualityGraphPane.XAxis.Title.FontSpec = labelFont;

                waterQualityGraphPane.Chart.Fill = new Fill(Color.White, Color.White, 45.0f);
                waterQualityGraphPane.BaseDimension = 1;

                waterQualityGraphPane.Legend.IsVisible = false;
                waterQualityGraphPane.Title.IsVisible = false;
                waterQualityGraphPane.Margin.All = 0;
                waterQualityGraphPane.Margin.Top = 10;
                waterQualityGraphPane.Margin.Bottom = 10;
                waterQualityGraphPane.YAxis.MinSpace = 5;

                waterQualityGraphPane.BarSettings.MinBarGap = 5;
                waterQualityGraphPane.BarSettings.MinClusterGap = 5;
                waterQualityGraphPane.BarSettings.ClusterScaleWidthAuto = false;

                // ZedGraph draws curves added earlier over those added later, so ground, nodes and
                // conduits sit on top of the water fills.
                var groundCurve = waterQualityGraphPane.AddCurve(string.Empty, _nodeGroundLevelElevation, Color.Green, SymbolType.None);
                groundCurve.Line.Width = 2.0f;
                groundCurve.Line.IsAntiAlias = true;

                var nodeCurve = waterQualityGraphPane.AddCurve(string.Empty, _nodeElevation, Color.Black, SymbolType.None);
                nodeCurve.Line.Width = 2.0f;
                nodeCurve.Line.IsAntiAlias = true;

                var conduitCurve = waterQualityGraphPane.AddCurve(string.Empty, _linkElevation, Color.Purple, SymbolType.None);
                conduitCurve.Line.Width = 2.0f;
                conduitCurve.Line.IsAntiAlias = true;
                // Curves whose lists are empty are not added.
                if(_hydraulicGradeLineElevation.Count>0)
                {
                    var hydraulicGradeLineCurve = waterQualityGraphPane.AddCurve(string.Empty, _hydraulicGradeLineElevation, Color.Red, SymbolType.None);
                    hydraulicGradeLineCurve.Line.Width = 2.0f;
                    hydraulicGradeLineCurve.Line.IsAntiAlias = true;
                }
                if (_waterDepthLineElevation.Count > 0)
                {
                    // The lower line is added before the water line so its white fill is drawn
                    // over the blue fill.
                    var waterLowerLineCurve = waterQualityGraphPane.AddCurve(string.Empty, _waterDepthLowerElevation, Color.DeepSkyBlue, SymbolType.None);
                    waterLowerLineCurve.Line.Width = 1.0f;
                    waterLowerLineCurve.Line.Fill = new Fill(Color.White);
                    var waterLineCurve = waterQualityGraphPane.AddCurve(string.Empty, _waterDepthLineElevation, Color.DeepSkyBlue, SymbolType.None);
                    waterLineCurve.Line.Width = 1.0f;
                    waterLineCurve.Line.IsAntiAlias = true;
                    waterLineCurve.Line.Fill = new Fill(Color.DeepSkyBlue);
                }

                DataGridSources = null;

                // A copy, so that a later GenerateData refill of _linkDatatable on the worker task
                // does not change rows already bound to the grid.
                DataGridSources = _linkDatatable.Copy();
                this.OnPropertyChanged("DataGridSources");
                // Fixed x range with a 3 percent margin each side. Example: _maxXValue 66 gives
                // (66 + 0.5) × -0.03 = -1.995 and 66.5 × 1.03 = 68.495.
                waterQualityGraphPane.XAxis.Scale.MaxAuto = false;
                waterQualityGraphPane.XAxis.Scale.MinAuto = false;
                waterQualityGraphPane.XAxis.Scale.Min = (_maxXValue + _nodeDefaultWidth) * -0.03;
                waterQualityGraphPane.XAxis.Scale.Max = (_maxXValue + _nodeDefaultWidth) * 1.03;
                // Y auto-scaling then uses only points inside the fixed x range.
                waterQualityGraphPane.IsBoundedRanges = true;

                if (ShowLabels)
                {
                    foreach (Tuple<string, double, double> label in _labelPair)
                    {
                        // Each label is anchored in axis units 0.1 below its point and aligned at
                        // its top, so the text hangs under the invert.
                        waterQualityGraphPane.GraphObjList.Add(new TextObj()
                        {
                            Location = { CoordinateFrame = CoordType.AxisXYScale, X = label.Item2, Y = label.Item3 - 0.1, AlignV = AlignV.Top },
                            Text = label.Item1,
                            FontSpec =
                     {
                         Angle = 0f, Size = 8f,
                         StringAlignment = StringAlignment.Center, Border = {IsVisible = false}
                     }
                        });
                    }
                }

                // Layout needs a Graphics from the control; AxisChange then recomputes the
                // automatic y scale for the new curves.
                master.Add(waterQualityGraphPane);
                using (Graphics g = _zedGraph.CreateGraphics())
                {
                    master.SetLayout(g, PaneLayout.ExplicitCol12);
                    _zedGraph.AxisChange();
                }

                // Repaints the hosted WinForms control with the new pane.
                _zedGraph.Refresh();

            }
            catch (Exception ex)
            {

                ThirdParty.Logger.Logger.Log.Debug(ex);
            }

        }
    }
}
