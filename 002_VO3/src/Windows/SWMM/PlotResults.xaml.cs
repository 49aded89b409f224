/*
 * Shows simulation results for the active scenario as time-series curves in a single ZedGraph flow
 * pane hosted in a WPF window, and exports the plotted series to CSV. The window builds the pane
 * first and hands it to PlotResultsViewModel, which owns the run, element type and result field
 * choices and writes the pane's Y axis title when the field changes. Choosing a run pushes it into
 * the scenario wrapper; choosing a type raises Fields, picks the first field and refreshes every
 * glyph's visibility. The window's handlers then redraw: a combo change resets zoom and rebuilds
 * each glyph's line, and a zoom rescales Y from glyph statistics over the visible dates.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ThirdParty.Logger;
using ZedGraph;
using VALRENO;
using VALRENO.Common;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydrology;
using VO3.BusinessObjects.COtthymo.HydroGraph;
using VO3.BusinessObjects.COtthymo.Operation;
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.COtthymo.LID;
using VO3.BusinessObjects.Interfaces;

#endregion

namespace VO3.Windows.SWMM
{
    /// <summary>
    /// Interaction logic for PlotResults.xaml
    /// </summary>
    public partial class PlotResults : Window
    {
        /// <summary>
        /// Also the window's DataContext, so XAML bindings and the code-behind handlers read the
        /// same view model and its Scenario.Glyphs.
        /// </summary>
        private PlotResultsViewModel _viewmodel = null;
        /// <summary>
        /// The only pane in the master pane; created in InitializeMasterPane and shared with the
        /// view model so it can set the Y axis title.
        /// </summary>
        private GraphPane _flowPane = null;

        public PlotResults()
        {
            InitializeComponent();

            // Must run before the view model is built on the next lines, because it creates
            // _flowPane; passing it earlier would hand the view model a null pane.
            InitializeMasterPane();

            // Subscribed here and removed again in Window_Closing before the control is disposed.
            _zedGraph.PointValueEvent += new ZedGraphControl.PointValueHandler(zgControl_PointValueEvent);

            // The constructor chooses the run, type and field, so the pane's Y title and glyph
            // visibility are set before the window first renders.
            this.DataContext = _viewmodel = new PlotResultsViewModel(VO3.BusinessObjects.Scenario.ActiveScenario, _flowPane);
        }
        
        #region MasterPane Code

        private void InitializeMasterPane()
        {
            #region Create the Master Pane

            MasterPane viewMasterPane = _zedGraph.MasterPane;
            viewMasterPane.Fill = new Fill(Color.White, Color.White, 0.0f);
            viewMasterPane.Title.IsVisible = true;
            // The heading is chosen by project type and names the current scenario from the main
            // view model singleton, on a second line.
            viewMasterPane.Title.Text = String.Format(VO3MainViewModel.Singleton.CurrentScenario.Project.Type == ProjectType.ContinuousOtthymo ? "Continuous OTTHYMO Output Plots\n{0}" : "SWMM Output Plots\n{0}", VO3MainViewModel.Singleton.CurrentScenario.Name);
            viewMasterPane.IsFontsScaled = false;
            viewMasterPane.Margin.All = 2;
            viewMasterPane.IsFontsScaled = true;

            #endregion

            #region Create the GraphPaneItems

            // The pane starts with empty axis titles; SetupDefaultGraphPane fills in "Time" and
            // "Flow".
            _flowPane = new GraphPane(new RectangleF(20.0f, 20.0f, 20.0f, 60.0f), "Flow", string.Empty, string.Empty);

            SetupDefaultGraphPane(_flowPane);

            #endregion

            // Removing the default pane leaves _flowPane as the first and only pane, so
            // _zedGraph.GraphPane in the zoom handler refers to it.
            viewMasterPane.PaneList.Clear();
            viewMasterPane.Add(_flowPane);

            // The scroll range follows the data, so a horizontal scroll bar can pan a zoomed time
            // window.
            _zedGraph.IsAutoScrollRange = true;
            _zedGraph.IsShowHScrollBar = true;
            _zedGraph.IsSynchronizeXAxes = true;

            // Only the X (time) range zooms; the Y maximum is set by _zedGraph_ZoomEvent from the
            // glyph statistics instead.
            _zedGraph.IsEnableVZoom = false;
        }

        /// <summary>
        /// Applies the pane's fixed look: date X axis, grids, margins, legend and 12-point scale
        /// fonts.
        /// </summary>
        private void SetupDefaultGraphPane(GraphPane pane)
        {
            pane.IsFontsScaled = true;
            // With a date axis the X values are OLE Automation dates stored as doubles, which is
            // why the zoom handler converts Scale.Min and Scale.Max with DateTime.FromOADate.
            pane.XAxis.Type = AxisType.Date;
            pane.XAxis.Title.Text = "Time";
            pane.YAxis.Title.Text = "Flow";
            pane.YAxis.Title.FontSpec.Angle = 180;
            pane.XAxis.Title.FontSpec.Angle = 0;

            FontSpec lgSpec = new FontSpec(string.Empty, 10, Color.Black, false, false, false);
            lgSpec.Border.IsVisible = false;

            pane.Fill.IsVisible = false; //Graph Background

            // This later assignment leaves the pane with fonts unscaled, so the 12-point scale
            // fonts below keep their size when the window is resized.
            pane.IsFontsScaled = false;
            pane.XAxis.AxisGap = 10;
            pane.YAxis.AxisGap = 10;
            pane.XAxis.Title.FontSpec.IsBold = false;
            pane.YAxis.Title.FontSpec.IsBold = false;
            pane.XAxis.Title.FontSpec.Family = string.Empty;
            pane.YAxis.Title.FontSpec.Family = string.Empty;
            pane.Chart.Fill = new Fill(Color.White, Color.White, 45.0f); //Plot background

            pane.BaseDimension = 1.0f;
            pane.Legend.IsVisible = true; 
            pane.Border.IsVisible = false; //Plot Border

            pane.Title.IsVisible = false;
            pane.XAxis.Title.IsVisible = true;
            pane.XAxis.Scale.IsVisible = true;
            pane.XAxis.MajorGrid.IsVisible = true;
            pane.XAxis.MinorGrid.IsVisible = true;

            pane.Margin.All = 0;
            pane.Margin.Top = 5;
            pane.Margin.Bottom = 5;
            pane.YAxis.MinSpace = 5;
            pane.Y2Axis.MinSpace = 5;

            pane.YAxis.Scale.FontSpec.Size = 12;
            pane.XAxis.Scale.FontSpec.Size = 12;

            // With bounded ranges off, Y autoscaling considers all data rather than only points
            // inside the visible X range, so after a zoom the handler below sets the Y maximum
            // itself.
            pane.IsBoundedRanges = false;
        }

        #endregion

        /// <summary>
        /// Converts the visible X range to dates, asks each glyph to recompute its statistics for
        /// that window, and sets the Y maximum to the largest glyph Max plus 5 percent, e.g. 40
        /// becomes 42. The running max starts at 0, so with no glyphs or only negative maxima the Y
        /// maximum becomes 0.
        /// </summary>
        private void _zedGraph_ZoomEvent(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
        {
            try
            {
                double max = 0d;
                DateTime minDate = DateTime.FromOADate(_zedGraph.GraphPane.XAxis.Scale.Min);
                DateTime maxDate = DateTime.FromOADate(_zedGraph.GraphPane.XAxis.Scale.Max);

                foreach (var item in _viewmodel.Scenario.Glyphs)
                {
                    // Max is read right after this call, so it is taken for the date window just
                    // passed in.
                    item.updateStatistics(minDate, maxDate);

                    if (item.Max > max)
                        max = item.Max;
                }

                _zedGraph.GraphPane.YAxis.Scale.Max = max + max * 0.05;
            }
            catch (Exception ex)
            {
                // Any failure is logged at debug level and swallowed, leaving the scale as
                // ZedGraph set it.
                Logger.Log.Debug(ex);
            }
        }

        #region Window Events

        /// <summary>
        /// Clearing Child first detaches the ZedGraph control from the WindowsFormsHost; the host,
        /// the event subscription and the control are then released separately, and a collection is
        /// forced.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            _wfhChart.Child = null;
            _wfhChart.Dispose();
            _zedGraph.PointValueEvent -= zgControl_PointValueEvent;
            _zedGraph.Dispose();

            GC.Collect();
        }

        #endregion

        /// <summary>
        /// Recomputes axis ranges and repaints without resetting zoom, unlike the combo handler.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            _zedGraph.AxisChange();
            _zedGraph.Refresh();
            e.Handled = true;
        }

        /// <summary>
        /// Zooming out first drops any zoom state from the previous selection; each glyph then
        /// rebuilds its curve, and the scroll range is taken from data only after the curves exist,
        /// so it matches the new series.
        /// </summary>
        private void RoutedComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _zedGraph.ZoomOutAll(_flowPane);

            foreach (var item in _viewmodel.Scenario.Glyphs)
            {
                item.RedrawLineItem();
            }

            _zedGraph.SetScrollRangeFromData();
            _zedGraph.AxisChange();
            _zedGraph.Refresh();
            e.Handled = true;
        }

        /// <summary>
        /// A colour change only needs a repaint of the existing curves.
        /// </summary>
        private void ColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            _zedGraph.AxisChange();
            _zedGraph.Refresh();
            e.Handled = true;
        }
    }

    #region Legacy ViewModelBase Code

    /// <summary>
    /// This class acts as the viewmodel for the plot results screen.
    /// </summary>
    public class PlotResultsViewModel : ViewModelBase
    {
        #region Methods

        #region Public Methods

        /// <summary>
        /// Writes a CSV with a "DateTime" column and one column per glyph that is both visible and
        /// selected, headed "NHYD - Name". Rows follow the first series' timestamps and read index
        /// i from every other series, so each must have at least as many points as the first. An
        /// exception is logged and swallowed, and rows already written stay in the file when the
        /// using block closes the writer.
        /// </summary>
        public void ExecutedExportCommand(object param)
        {
            try
            {
                System.Windows.Forms.SaveFileDialog fd = new System.Windows.Forms.SaveFileDialog();
                fd.DefaultExt = "csv";
                fd.Filter = "CSV File (*csv) | *.csv";
                fd.CheckPathExists = true;

                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    using (StreamWriter writer = new StreamWriter(fd.FileName))
                    {
                        // Header and body loops use the same visible-and-selected filter over the
                        // same Glyphs order, so column headings line up with the lists collected
                        // here.
                        List<List<BusinessObjects.Interfaces.IDateTimeValue>> lists = new List<List<BusinessObjects.Interfaces.IDateTimeValue>>();

                        foreach (var item in Scenario.Glyphs)
                        {
                            if (item.IsVisible && item.IsSelected)
                                lists.Add(item.TimeSeries);
                        }

                        writer.Write("DateTime");
                        foreach (var item in Scenario.Glyphs)
                        {
                            if (item.IsVisible && item.IsSelected)
                                writer.Write(string.Format(",{0}", item.Glyph.NHYD.ToString() + " - " + item.Glyph.Name));
                        }
                        writer.WriteLine();

                        // Needs at least one collected series; CanExecutedExportCommand only
                        // enables the command when a visible, selected glyph exists.
                        var firstSeries = lists[0];
                        for (int i = 0; i < firstSeries.Count; i++)
                        {
                            writer.Write(firstSeries[i].DateTime);

                            foreach (var item in lists)
                            {
                                // Values use the application's precision format string; the
                                // timestamp above uses DateTime's default text.
                                writer.Write(string.Format(",{0}", item[i].Value.ToString(VO3MainViewModel.Singleton.PrecisionStringFormat)));
                            }

                            writer.WriteLine();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Enables export only when run, type and field are all chosen and at least one glyph is
        /// both selected and visible.
        /// </summary>
        public bool CanExecutedExportCommand(object param)
        {
            if (SelectedRun != null && SelectedType != null && SelectedField != null)
                return Scenario.Glyphs.Where(g => g.IsSelected && g.IsVisible).Count() > 0;

            return false;
        }

        /// <summary>
        /// Precondition: the scenario has at least one selected glyph, because its runtime type
        /// decides the initial SelectedType and GetType on a missing glyph would throw.
        /// </summary>
        public PlotResultsViewModel(VO3.BusinessObjects.Scenario scenario, GraphPane flowPane) : base()
        {
            FlowPane = flowPane;

            Runs = scenario.ScenarioRuns.OfType<VO3.BusinessObjects.Interfaces.IRun>().ToList();
            // The wrapper starts on the first run, or null if there are none; the SelectedRun
            // assignment below replaces it with the scenario's own run when set.
            Scenario = new CrossPlotResultsScenarioRunWrapper(this, Runs.FirstOrDefault(), true);

            Type glyphType = scenario.SelectedGlyphs.FirstOrDefault().GetType();

            SelectedInterval = VO3.BusinessObjects.COtthymo.ContinuousOtthymoDataSummaryIntervalType.Original;

            // Setting the run before the type matters: Types and Fields read SelectedRun to pick
            // the project's list, and because Scenario already exists this setter also pushes the
            // run into the wrapper.
            SelectedRun = scenario.Run ?? Runs.FirstOrDefault();

            // Select the type of what was selected when results window opened (the glyph selected on map)
            // Will cause SelectedType to update (and all other associated bound properties)
            SelectedType = Types.Where(item => item.IsAssignableFrom(glyphType)).FirstOrDefault();
        }

        #endregion

        #endregion

        #region Properties

        #region View Related

        /// <summary>
        /// Set once from the window; SelectedField writes this pane's Y axis title.
        /// </summary>
        public ZedGraph.GraphPane FlowPane { get; private set; }

        #endregion

        #region Model Related

        #region Type and Field

        /// <summary>
        /// Stays null until the constructor selects a type; glyph visibility updates pass the
        /// current value.
        /// </summary>
        private Type _selectedType = null;
        /// <summary>
        /// For Continuous OTTHYMO projects, lists only element types with at least one selected
        /// glyph, in a fixed order; otherwise, including when no run is chosen, it returns the
        /// three SWMM base types Node, Link and Subcatchment.
        /// </summary>
        public virtual List<System.Type> Types
        {
            get
            {
                List<System.Type> ret = new List<System.Type>();

                if (SelectedRun != null && SelectedRun.Scenario.Project.Type == ProjectType.ContinuousOtthymo)
                {
                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd));
                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd));

                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.Operation.AddHyd>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.Operation.AddHyd));

                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.Route.RouteChannel>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.Route.RouteChannel));
                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.Route.RouteReservoir>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.Route.RouteReservoir));
                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.Route.RouteWetland>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.Route.RouteWetland));

                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.LID.SoakawayPit>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.LID.SoakawayPit));
                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.LID.Chamber>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.LID.Chamber));
                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.LID.Pavement>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.LID.Pavement));
                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.LID.RainGarden>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.LID.RainGarden));
                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.LID.GreenRoof>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.LID.GreenRoof));
                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.LID.Bioretention>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.LID.Bioretention));
                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.LID.EnhancedSwale>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.LID.EnhancedSwale));

                    if (SelectedRun.Scenario.SelectedGlyphs.OfType<VO3.BusinessObjects.COtthymo.Operation.Junction>().Count() > 0) ret.Add(typeof(VO3.BusinessObjects.COtthymo.Operation.Junction));
                }
                else
                {
                    ret.Add(typeof(VO3.BusinessObjects.SWMM.Hydraulics.Nodes.Node));
                    ret.Add(typeof(VO3.BusinessObjects.SWMM.Hydraulics.Links.Link));
                    ret.Add(typeof(Subcatchment));
                }

                return ret;
            }
        }
        /// <summary>
        /// Fields is derived from this value, so its change is raised too; the first field of the
        /// new list is then selected, which updates the Y axis title, and each glyph re-evaluates
        /// visibility for the new type.
        /// </summary>
        public System.Type SelectedType
        {
            get
            {
                return _selectedType;
            }
            set
            {
                if (_selectedType == value)
                    return;

                _selectedType = value;
                OnPropertyChanged("SelectedType");
                OnPropertyChanged("Fields");
                SelectedField = Fields.OfType<System.Enum>().FirstOrDefault();

                if (Scenario != null)
                {
                    // Update the Glyphs...
                    foreach (var item in Scenario.Glyphs)
                    {
                        item.UpdateIsVisible(_selectedType);
                    }
                }
            }
        }

        private System.Enum _selectedField = null;
        /// <summary>
        /// Maps SelectedType to the values of its result enum. Continuous OTTHYMO types match
        /// exactly, and Junction reuses the AddHyd result values. SWMM links and nodes match
        /// through IsAssignableFrom, so subclasses get LinkFields or NodeFields, while Subcatchment
        /// must match exactly. A null or unmatched type gives null.
        /// </summary>
        public virtual System.Array Fields
        {
            get
            {
                if (SelectedRun != null && SelectedRun.Scenario.Project.Type == ProjectType.ContinuousOtthymo)
                {
                    if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoNasHydResultType));
                    else if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoStandHydResultType));

                    else if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.Operation.AddHyd))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoAddHydResultType));

                    else if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.Route.RouteChannel))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoRouteChannelResultType));
                    else if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.Route.RouteReservoir))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoRouteReservoirResultType));
                    else if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.Route.RouteWetland))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoRouteWetlandResultType));

                    else if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.LID.SoakawayPit))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoSoakawayPitResultType));
                    else if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.LID.Chamber))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoChamberResultType));
                    else if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.LID.Pavement))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoPavementResultType));
                    else if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.LID.RainGarden))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoRainGardenResultType));
                    else if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.LID.GreenRoof))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoGreenRoofResultType));
                    else if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.LID.Bioretention))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoBioretentionResultType));
                    else if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.LID.EnhancedSwale))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoEnhancedSwalesResultType));

                    else if (SelectedType == typeof(VO3.BusinessObjects.COtthymo.Operation.Junction))
                        return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoAddHydResultType));
                    
                    // An unmatched type in a Continuous OTTHYMO project returns here without
                    // trying the SWMM mappings below.
                    return null;
                }

                if (SelectedType == typeof(Subcatchment))
                    return Enum.GetValues(typeof(SubcatchmentFields));
                else if (typeof(VO3.BusinessObjects.SWMM.Hydraulics.Links.Link).IsAssignableFrom(SelectedType))
                    return Enum.GetValues(typeof(LinkFields));
                else if (typeof(Node).IsAssignableFrom(SelectedType))
                    return Enum.GetValues(typeof(NodeFields));

                return null;
            }
        }
        /// <summary>
        /// Sets the Y axis title: SWMM projects show the units for the field, Continuous OTTHYMO
        /// projects show the field's resource display string; other project types, a null field or
        /// no run leave the title unchanged.
        /// </summary>
        public System.Enum SelectedField
        {
            get
            {
                return _selectedField;
            }
            set
            {
                if (_selectedField == value)
                    return;

                _selectedField = value;
                OnPropertyChanged("SelectedField");

                if (_selectedField != null && SelectedRun != null)
                {
                    if (SelectedRun.Scenario.Project.Type == ProjectType.SWMM)
                    {
                        FlowPane.YAxis.Title.Text = ScenarioSWMM.GetSWMMUnits(_selectedField);
                    }
                    else if (SelectedRun.Scenario.Project.Type == ProjectType.ContinuousOtthymo)
                    {
                        FlowPane.YAxis.Title.Text = VALRENO.ResourceEnumConverter.ConvertToString(_selectedField);
                    }
                }
            }
        }

        #endregion

        #region Run Related

        /// <summary>
        /// Filled once in the constructor from the scenario's runs that implement IRun.
        /// </summary>
        public List<VO3.BusinessObjects.Interfaces.IRun> Runs { get; set; }

        private VO3.BusinessObjects.Interfaces.IRun _selectedRun = null;
        /// <summary>
        /// Pushes the new run into the wrapper before refreshing visibility, and reuses the current
        /// type for the visibility update.
        /// </summary>
        public VO3.BusinessObjects.Interfaces.IRun SelectedRun
        {
            get
            {
                return _selectedRun;
            }
            set
            {
                if (_selectedRun == value)
                    return;

                _selectedRun = value;
                OnPropertyChanged("SelectedRun");

                if(Scenario != null)
                {
                    Scenario.Run = _selectedRun;

                    // Update the Glyphs...
                    foreach (var item in Scenario.Glyphs)
                    {
                        item.UpdateIsVisible(_selectedType);
                    }
                }
            }
        }

        #endregion

        #region Interval

        /// <summary>
        /// Every value of the summary interval enum, for the interval selector.
        /// </summary>
        public System.Array Intervals
        {
            get
            {
                return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoDataSummaryIntervalType));
            }
        }

        private System.Enum _selectedInterval = null;
        /// <summary>
        /// Starts at Original from the constructor; the setter only stores the value and raises the
        /// change.
        /// </summary>
        public System.Enum SelectedInterval
        {
            get
            {
                return _selectedInterval;
            }
            set
            {
                if (_selectedInterval == value)
                    return;

                _selectedInterval = value;
                OnPropertyChanged("SelectedInterval");
            }
        }
        #endregion

        #region Scenario

        private CrossPlotResultsScenarioRunWrapper _scenario = null;
        /// <summary>
        /// Wraps the selected run and its glyphs; the window's zoom, redraw and export logic all
        /// iterate Scenario.Glyphs.
        /// </summary>
        public CrossPlotResultsScenarioRunWrapper Scenario
        {
            get
            {
                return _scenario;
            }
            set
            {
                if (_scenario == value)
                    return;

                _scenario = value;
                OnPropertyChanged("Scenario");
            }
        }

        #endregion
        #endregion

        #endregion

        #region Commands

        private RelayCommand _exportCommand;
        /// <summary>
        /// Created on first access and then reused, so bindings keep one command whose enabled
        /// state comes from CanExecutedExportCommand.
        /// </summary>
        public RelayCommand ExportCommand
        {
            get
            {
                if (_exportCommand == null)
                    _exportCommand = new RelayCommand(ExecutedExportCommand, CanExecutedExportCommand);

                return _exportCommand;
            }
        }

        #endregion
    }

    #endregion
}
