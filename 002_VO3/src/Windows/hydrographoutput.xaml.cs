/*
 * Plots precipitation and flow hydrographs for the selected glyphs in two stacked ZedGraph panes
 * inside a WPF window, with precipitation on top drawn downward and flow below. The constructor
 * builds and lays out both panes, hands them and the control to the view model, and lets it create
 * the curves and report the data's time range. It then pins both x axes to that range. Later
 * view-model property changes are debounced through a one-shot timer before the axes are
 * recomputed and redrawn, and zooming rescales the y axes from the glyph maxima over the visible
 * time span.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Timers;
using System.Windows;
using ZedGraph;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.Qualhymo;
using ZoomState = ZedGraph.ZoomState;
using ThirdParty.Logger;

namespace VO3.Windows
{
    /// <summary>
    /// Interaction logic for HydrographOutput.xaml
    /// </summary>
    public partial class HydrographOutput : Window
    {
        public HydrographOutputViewModel ViewModel { get; set; }
        /// <summary>
        /// One-shot timer that merges bursts of view-model changes into a single axis recalculation
        /// and repaint.
        /// </summary>
        private readonly Timer _timer = new Timer();
        private GraphPane _rainFallPane;
        private GraphPane _flowPane;

        public HydrographOutput(Scenario scenario, System.Collections.Generic.IEnumerable<Glyph> selectedGlyphs)
        {
            // Start from infinities so GenerateCurveItems can narrow them to the data range; with
            // no data the axes keep their own limits.
            var startDate = double.PositiveInfinity;
            var endDate = double.NegativeInfinity;

            // Any failure during construction is only logged, so the window can still open with
            // partly initialised graphs.
            try
            {
                ViewModel = new HydrographOutputViewModel(selectedGlyphs);
                InitializeComponent();
                // The panes must exist before ResetZedGraph runs and before the view model
                // receives them; in the other order both would see null panes.
                InitializeMasterPane();

                _zedGraph.PointValueEvent += zgControl_PointValueEvent;
                ViewModel.PropertyChanged += PlotResultsViewModel_PropertyChanged;

                ResetZedGraph();
                ViewModel.PrecipitationPane = _rainFallPane;
                ViewModel.FlowPane = _flowPane;
                ViewModel.ZedGraph = _zedGraph;
                ViewModel.GenerateCurveItems(ref startDate, ref endDate);
                // Both panes get identical limits so the stacked plots line up in time.
                if (!double.IsInfinity(startDate) && !double.IsInfinity(endDate))
                {
                    _flowPane.XAxis.Scale.Min = startDate;
                    _flowPane.XAxis.Scale.Max = endDate;
                    _rainFallPane.XAxis.Scale.Min = startDate;
                    _rainFallPane.XAxis.Scale.Max = endDate;
                }


                _timer.AutoReset = false;
                _timer.Interval = 500; //milliseconds                
                // SynchronizingObject marshals Elapsed onto the control's UI thread; without it,
                // System.Timers.Timer raises Elapsed on a thread-pool thread.
                _timer.SynchronizingObject = _zedGraph;
                _timer.Elapsed += (s, o) =>
                                    {
                                        _zedGraph.AxisChange();
                                        _zedGraph.Refresh();
                                    };
                // First scale computation and paint; the timer only comes into play after a
                // property change.
                _zedGraph.AxisChange();
                _zedGraph.Refresh();
                var data = _zedGraph.DataBindings;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            _zedGraph.PointValueEvent -= zgControl_PointValueEvent;
            _formsHost.Dispose();
            _zedGraph.Dispose();
            GC.Collect();
        }

        private void PlotResultsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Enabling, stopping and starting again restarts the 500 ms countdown, so a burst of
            // changes produces one redraw 500 ms after the last change.
            _timer.Enabled = true;
            _timer.Stop();
            _timer.Start();                                    
        }

        #region Child methods              

        private void InitializeMasterPane()
        {
            var myMasterPane = _zedGraph.MasterPane;
            myMasterPane.Fill = new Fill(Color.White, Color.White, 0);
            myMasterPane.Title.IsVisible = true;
            // The master title shows the current scenario's name on a second line.
            myMasterPane.Title.Text = string.Format("VH Hydrograph Plots\n{0}",VO3MainViewModel.Singleton.CurrentScenario.Name);                        
            myMasterPane.IsFontsScaled = false;
            myMasterPane.Margin.All = 2;
            myMasterPane.InnerPaneGap = 10;

            _rainFallPane = new GraphPane(new RectangleF(20, 20, 20, 20), "Precipitation", string.Empty, string.Empty);
            _flowPane = new GraphPane(new RectangleF(40, 40, 20, 20), "Flow", string.Empty, string.Empty);

            // Qualhymo and continuous scenarios label precipitation as a depth (in or mm); other
            // scenarios label it as a rate per hour.
            if (VO3MainViewModel.Singleton.CurrentScenario is ScenarioQualhymo ||
                VO3MainViewModel.Singleton.CurrentScenario is ScenarioContinuousOtthymo)
            {
                SetupDefaultGraphPane(_rainFallPane,
                                      VO3MainViewModel.Singleton.CurrentScenario.IsImperial
                                          ? "Precipitation (in)"
                                          : "Precipitation (mm)");
            }
            else
            {
                SetupDefaultGraphPane(_rainFallPane,
                                     VO3MainViewModel.Singleton.CurrentScenario.IsImperial
                                         ? "Precipitation (in/hr)"
                                         : "Precipitation (mm/hr)");   
            }
                                
            SetupDefaultGraphPane(_flowPane,
                                  VO3MainViewModel.Singleton.CurrentScenario.IsImperial ? "Flow (cfs)" : "Flow (cms)");
            // The reversed scale makes precipitation hang from the top of the upper pane; its x
            // title is hidden because the flow pane below shows one.
            _rainFallPane.YAxis.Scale.IsReverse = true;
            _rainFallPane.XAxis.Title.IsVisible = false;

            // The list is cleared so it holds exactly these two panes in this order; the layout
            // fills rows in list order, which puts precipitation in the first row.
            myMasterPane.PaneList.Clear();
            // Add the new GraphPane to the MasterPane
            myMasterPane.Add(_rainFallPane);
            myMasterPane.Add(_flowPane);           
            
        }

        private void ResetZedGraph()
        {
            try
            {
                _rainFallPane.CurveList.Clear();
                _flowPane.CurveList.Clear();
                // With bounded ranges off, auto-scaling considers every data point rather than
                // only those inside the visible x range.
                _flowPane.IsBoundedRanges = false;
                _rainFallPane.IsBoundedRanges = false;
                using (var g = _zedGraph.CreateGraphics())
                {
                    _zedGraph.MasterPane.SetLayout(g, PaneLayout.ExplicitCol12);

                    // Replaces the preceding layout with two rows of one pane each, sized 1:3, so
                    // precipitation takes a quarter of the height and flow three quarters.
                    _zedGraph.MasterPane.SetLayout(g, true, new[] {1, 1}, new[] {1.0f, 3.0f});
                    // Both panes then share the same magnitude multiplier on their scale labels.
                    _zedGraph.MasterPane.IsCommonScaleFactor = true;

                    _zedGraph.IsAutoScrollRange = true;
                    _zedGraph.IsShowHScrollBar = true;
                    _zedGraph.IsShowVScrollBar = true;
                    // Pans and zooms on one pane's x axis carry over to the other, and vertical
                    // zoom is off, so zooming only narrows the time range.
                    _zedGraph.IsSynchronizeXAxes = true;
                    _zedGraph.IsEnableVZoom = false;
                }

                _zedGraph.AxisChange();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private void SetupDefaultGraphPane(GraphPane pane, string yAxisTitle)
        {
            // Continuous-type scenarios plot against calendar dates, with x values as OLE
            // Automation dates; event scenarios plot hours starting at zero.
            if (VO3MainViewModel.Singleton.CurrentScenario is ScenarioQualhymo ||
                VO3MainViewModel.Singleton.CurrentScenario is ScenarioContinuousOtthymo)
            {
                pane.XAxis.Type = AxisType.Date;
                pane.XAxis.Title.Text = "Time";                
            }
            else
            {
                pane.XAxis.Scale.Min = 0;
                pane.XAxis.Title.Text = "Time (hours)";
            }

            pane.YAxis.Title.Text = yAxisTitle;

            pane.XAxis.Title.FontSpec.Angle = 0;
            pane.YAxis.Title.FontSpec.Angle = 180;
            var fontSpec = new FontSpec(string.Empty, 10, Color.Black, false, false, false)
                               {
                                   Border = {IsVisible = false}
                               };
            pane.Fill.IsVisible = false;
            pane.IsFontsScaled = false;
            pane.XAxis.AxisGap = 10;
            pane.YAxis.AxisGap = 10;
            pane.XAxis.Title.FontSpec.IsBold = false;
            pane.YAxis.Title.FontSpec.IsBold = false;
            pane.Chart.Fill = new Fill(Color.White, Color.White, 45);
            pane.BaseDimension = 1;
            pane.Legend.IsVisible = true;
            pane.Border.IsVisible = false;
            pane.Title.IsVisible = false;
            pane.XAxis.Title.IsVisible = true;
            pane.XAxis.Scale.IsVisible = true;            
            pane.XAxis.MajorGrid.IsVisible = true;
            pane.XAxis.MinorGrid.IsVisible = true;
            pane.Margin.All = 0;
            pane.Margin.Top = 5;
            pane.Margin.Bottom = 5;
            // The y axis starts at zero; on the precipitation pane, together with the reversed
            // scale, this anchors zero at the top edge.
            pane.YAxis.Scale.Min = 0;
            pane.YAxis.MinSpace = 5;
            pane.Y2Axis.MinSpace = 5;
            pane.BarSettings.MinBarGap = 0;
            pane.BarSettings.MinClusterGap = 0;
            // Bars are drawn side by side with no gap between bars or clusters.
            pane.BarSettings.Type = BarType.Cluster;
            pane.YAxis.Scale.FontSpec.Size = 8;
            pane.XAxis.Scale.FontSpec.Size = 8;
        }

        /// <summary>
        /// Recomputes each glyph's statistics over the visible x range, read as OLE Automation
        /// dates, and sets the flow axis top 5% above the largest glyph maximum. A largest maximum
        /// of 20 gives a flow top of 21 and a precipitation top of 20 + 20 × 60 = 1220. With no
        /// glyphs, or all maxima at or below 0, both tops become 0; errors are only logged.
        /// </summary>
        private void _zedGraph_ZoomEvent(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
        {
            var maxValue = 0.0;
            try
            {
                var startDateTime = DateTime.FromOADate(_flowPane.XAxis.Scale.Min);
                var endDateTime = DateTime.FromOADate(_flowPane.XAxis.Scale.Max);
                foreach (var glyph in ViewModel.Glyphs)
                {
                    glyph.updateStatistics(startDateTime, endDateTime);
                    if (glyph.Max > maxValue)
                        maxValue = glyph.Max;
                }
                _flowPane.YAxis.Scale.Max = maxValue + (maxValue * 0.05);
                _rainFallPane.YAxis.Scale.Max = maxValue + (maxValue * 60);
                _zedGraph.Refresh();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion
    }
}
