/*
 * Builds the data behind a hydrograph output window, where two ZedGraph panes share one x range.
 * Each selected glyph yields one or more flow series view models, depending on its type and flow
 * options. The distinct storms of those glyphs' parent rain gauges in the selected run each yield
 * a hyetograph view model. Setting a new SelectedRun clears both panes, rebuilds both lists with
 * PopulateData, regenerates every curve and resets both x axes, but only once Glyphs and ZedGraph
 * are set. The "check all" properties compute their value from the children and push a new value
 * down to them, while _isAllCheckUpdating stops each child's refresh request from re-raising the
 * aggregate during that loop. Failures are logged at debug level and swallowed.
 */
using VALRENO.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VO3.BusinessObjects;
using ThirdParty.Logger;
using ZedGraph;
using System.Windows;
using VO3.BusinessObjects.Otthymo.LID;
using VO3.BusinessObjects.Otthymo.LID.Chamber;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Otthymo.Operation;
using VO3.BusinessObjects.Otthymo;
using VO3.BusinessObjects.Interfaces;

namespace VO3.Windows
{
    public class HydrographOutputViewModel : ViewModelBase
    {
        /// <summary>
        /// The constructor copies the glyphs into a new list, so later changes to the caller's
        /// collection do not reach PopulateData.
        /// </summary>
        private List<Glyph> _selectedGlyphs;
        private IRunSimulationSummary _selectedRun;
        private bool _isAllHyetographChecked=false;
        private bool _isAllHydrographChecked=false;
        /// <summary>
        /// True only while a "check all" setter loops over its children; RefreshCheckBox raises
        /// nothing while it is set.
        /// </summary>
        private bool _isAllCheckUpdating=false;
        private Scenario _scenario;

        public ObservableCollection<HydrographOutputGlyphViewModel> Glyphs { get; set; }

        public ObservableCollection<HydrographOutputStormViewModel> Storms { get; set; }

        public List<IRunSimulationSummary> Runs { get; private set; }

        public IRunSimulationSummary SelectedRun
        {
            get { return _selectedRun; }
            set
            {
                // Choosing the same run again does not clear and rebuild the graph.
                if (_selectedRun == value)
                    return;

                _selectedRun = value;

                // During construction Glyphs is still null here, so this does nothing until the
                // window has set up its panes and control.
                ClearGraphAndLines();
            }
        }

        public bool IsAllHyetographChecked
        {
            get
            {
                //check if all are checked and return true only if all are checked
                _isAllHyetographChecked = true;
                foreach (HydrographOutputStormViewModel item in Storms)
                {
                    if(!item.IsSelected)
                    {
                        _isAllHyetographChecked = false;
                        break;
                    }
                }
                return _isAllHyetographChecked;
            }
            set
            {
                _isAllHyetographChecked = value;
                _isAllCheckUpdating = true;
                foreach (HydrographOutputStormViewModel item in Storms)
                {
                    // Only children whose state differs are changed, since each child setter
                    // redraws the graph.
                    if (_isAllHyetographChecked != item.IsSelected)
                    {
                        // The child setter calls RefreshCheckBox, which is skipped while
                        // _isAllCheckUpdating is true, so the change is announced once below.
                        item.IsSelected = _isAllHyetographChecked;
                    }
                }
                _isAllCheckUpdating = false;
                OnPropertyChanged("IsAllHyetographChecked");
            }
        }

        public bool IsAllHydrographChecked
        {
            get
            {
                //check if all are checked and return true only if all are checked
                _isAllHydrographChecked = true;
                foreach (HydrographOutputGlyphViewModel item in Glyphs)
                {
                    if (!item.IsSelected)
                    {
                        _isAllHydrographChecked = false;
                        break;
                    }
                }
                return _isAllHydrographChecked;
            }
            set
            {
                _isAllHydrographChecked = value;
                _isAllCheckUpdating = true;
                foreach (HydrographOutputGlyphViewModel item in Glyphs)
                {
                    if (_isAllHydrographChecked != item.IsSelected)
                    {
                        item.IsSelected = _isAllHydrographChecked;
                    }
                }
                _isAllCheckUpdating = false;
                OnPropertyChanged("IsAllHydrographChecked");
            }
        }

        public GraphPane PrecipitationPane { get; set; }
        public GraphPane FlowPane { get; set; }

        public ZedGraph.ZedGraphControl ZedGraph { get; set; }

        public bool IsStatisticsVisible
        {
            get
            {
                return true;
            }
        }

        public string StatisticsUnits
        {
            get
            {
                // Any unit setting other than Metric shows cubic feet per second.
                if (Settings.Singleton.Unit != Unit.Metric)
                {
                    return "cfs";
                }
                else
                {
                    return "cms";
                }
            }
        }

        public HydrographOutputViewModel(IEnumerable<Glyph> selectedGlyphs)
        {
            try
            {
                // The scenario is read once, and every later rebuild uses the runs of this same
                // scenario.
                _scenario = VO3MainViewModel.Singleton.CurrentScenario;

                // Clone glyph to isolate 
                _selectedGlyphs = new List<Glyph>(selectedGlyphs);

                // Only runs with data are offered for selection.
                Runs = _scenario.ScenarioRuns.OfType<IRunSimulationSummary>().Where(run => run.HasData()).ToList();
                // The first run flagged as selected becomes current. With none, SelectedRun stays
                // null and no storms are loaded.
                SelectedRun = Runs.Where(run => run.IsSelected && run.HasData()).OfType<IRunSimulationSummary>().FirstOrDefault();

                Glyphs = new ObservableCollection<HydrographOutputGlyphViewModel>();
                Storms = new ObservableCollection<HydrographOutputStormViewModel>();

                PopulateData();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Populate graph view model with hydrograph (according to filter settings)
        /// and rain data
        /// </summary>
        public void PopulateData()
        {
            try
            {
                // Rebuilding replaces every child view model, so storm view models start again
                // with no bar and build a new one on the next curve generation.
                Glyphs.Clear();
                Storms.Clear();

                // A container the store the storms of all distinct rain gauge
                List<Storm> stormList = new List<Storm>();

                //All results corresponding to the selected scenario must be checked in each glyph
                foreach (Glyph glyph in _selectedGlyphs)
                {
                    // Each glyph can give several entries, one per flow type: LIDs always get an
                    // overflow series plus optional outflow or underdrain series.
                    if (glyph is LID)
                    {
                        if (((LID)glyph).SimulateUnderdrain)
                        {
                            // With underdrain on, a Filter charts its outflow and any other LID
                            // its underdrain flow.
                            if (glyph is Filter)
                            {
                                Glyphs.Add(new HydrographOutputGlyphViewModel(glyph as LID, this, FlowType.Outflow));
                            }
                            else
                            {
                                Glyphs.Add(new HydrographOutputGlyphViewModel(glyph as LID, this, FlowType.Underdrain));
                            }

                        }
                        // Chambers and bioretention LIDs also chart outflow when they simulate it,
                        // and this can add a second outflow series alongside the underdrain one.
                        if (glyph is VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber)
                        {
                            if ((glyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).SimulateOutflow)
                            {
                                Glyphs.Add(new HydrographOutputGlyphViewModel(glyph, this, FlowType.Outflow));
                            }
                        }
                        if (glyph is VO3.BusinessObjects.Otthymo.LID.Bioretention)
                        {
                            if ((glyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).SimulateOutflow)
                            {
                                Glyphs.Add(new HydrographOutputGlyphViewModel(glyph, this, FlowType.Outflow));
                            }
                        }
                        // Every LID always ends with an overflow series, whatever options came
                        // before it.
                        Glyphs.Add(new HydrographOutputGlyphViewModel(glyph, this, FlowType.Overflow));
                    }
                    else if (glyph is RouteReservoir)
                    {
                        // A reservoir's overflow series is optional, but its outflow series is
                        // always added.
                        if ((glyph as RouteReservoir).SimulateOverflow)
                        {
                            Glyphs.Add(new HydrographOutputGlyphViewModel(glyph, this, FlowType.Overflow));
                        }
                        Glyphs.Add(new HydrographOutputGlyphViewModel(glyph, this, FlowType.Outflow));
                    }
                    else if (glyph is DuHyd)
                    {
                        // A minor flow series is added only when a minor flow glyph is attached;
                        // the major series is always added.
                        if ((glyph as DuHyd).MinorFlowGlyph != null)
                        {
                            Glyphs.Add(new HydrographOutputGlyphViewModel(glyph, this, FlowType.Minor));
                        }
                        Glyphs.Add(new HydrographOutputGlyphViewModel(glyph, this, FlowType.Major));
                    }
                    else if (glyph is AddHyd)
                    {
                        // The inflow type is cast by its numeric value, so it maps to the FlowType
                        // member with the same number.
                        Glyphs.Add(new HydrographOutputGlyphViewModel(glyph, this, (FlowType)(glyph as AddHyd).InflowType));
                    }
                    else
                    {
                        // Any other glyph type gets a single outflow series.
                        Glyphs.Add(new HydrographOutputGlyphViewModel(glyph, this, FlowType.Outflow));
                    }

                    // Check if this glyph has parent rain gauge. If it has, draw the hyetograph from the rain gauge
                    IRainGauge rainGauge = glyph.FindParentGlyphs<IRainGauge>().OfType<IRainGauge>().FirstOrDefault();
                    if (rainGauge != null && SelectedRun != null)
                    {
                        // Each glyph adds its gauge's storm, so the list can hold repeats.
                        stormList.Add(SelectedRun.GetStorm(rainGauge));
                    }
                }

                // Create rainguage view model base on stormList
                foreach (Storm storm in stormList.Distinct())
                {
                    Storms.Add(new HydrographOutputStormViewModel(storm, this));
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public void RefreshGraph()
        {
            // Raising change notices for both panes lets anything bound to them redraw without the
            // panes being replaced.
            OnPropertyChanged("PrecipitationPane");
            OnPropertyChanged("FlowPane");
        }

        public void RefreshCheckBox(bool isHyetograph)
        {
            // Child requests are ignored while a "check all" setter is looping.
            if (!_isAllCheckUpdating)
            {
                if (isHyetograph)
                {
                    OnPropertyChanged("IsAllHyetographChecked");
                }
                else
                {
                    OnPropertyChanged("IsAllHydrographChecked");
                }
            }
        }

        public void GenerateCurveItems(ref double minX, ref double maxX)
        {
            // These running bounds start at infinity and are shared by every child, so each child
            // widens one common range. A child that adds no points leaves them unchanged, and
            // Math.Min and Math.Max then leave the caller's values as they were.
            double curveMinX = double.PositiveInfinity, curveMaxX = double.NegativeInfinity;

            try
            {
                foreach (HydrographOutputGlyphViewModel glyph in Glyphs)
                {
                    glyph.GenerateCurveItem(ref curveMinX, ref curveMaxX);
                    minX = Math.Min(minX, curveMinX);
                    maxX = Math.Max(maxX, curveMaxX);
                }

                foreach (HydrographOutputStormViewModel storm in Storms)
                {
                    storm.GenerateCurveItem(ref curveMinX, ref curveMaxX);
                    minX = Math.Min(minX, curveMinX);
                    maxX = Math.Max(maxX, curveMaxX);
                }

                // Notifies once, after all curves have been added.
                RefreshGraph();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private void ClearGraphAndLines()
        {
            // Both bounds start at zero, so the axis range always contains zero.
            double minX = 0, maxX = 0;

            try
            {
                // Glyphs is null while the constructor sets the first run, and ZedGraph stays null
                // until the window assigns it, so no rebuild happens before then.
                if (Glyphs != null)
                {
                    if (ZedGraph != null)
                    {
                        // The old curves are removed before PopulateData, because the new storm
                        // view models add fresh bars and the old ones would otherwise stay on the
                        // pane.
                        FlowPane.CurveList.Clear();
                        PrecipitationPane.CurveList.Clear();

                        PopulateData();

                        GenerateCurveItems(ref minX, ref maxX);

                        if (ZedGraph != null)
                        {
                            // Both panes get the same x range, so rainfall bars and flow curves
                            // line up in time.
                            FlowPane.XAxis.Scale.Min = minX;
                            FlowPane.XAxis.Scale.Max = maxX;

                            PrecipitationPane.XAxis.Scale.Min = minX;
                            PrecipitationPane.XAxis.Scale.Max = maxX;

                            // AxisChange recalculates the axis layout for the new scale, and
                            // Refresh then repaints the control.
                            ZedGraph.AxisChange();
                            ZedGraph.Refresh();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }


    }
}
