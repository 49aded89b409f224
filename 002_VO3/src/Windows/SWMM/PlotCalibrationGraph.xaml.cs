/*
 * Shows a window that plots one calibration configuration of a scenario as two stacked ZedGraph
 * panes: rainfall bars on a small upper pane and measured, modeled and, for wetlands, groundwater
 * lines on a larger lower pane. RefreshGraph pulls the series from the configuration's simulation
 * run, hyetograph and calibration data, keeps the measured and modeled point lists in fields, and
 * sets shared X limits so both panes line up. UpdateStatistics reads those stored lists to rebuild
 * the summary table bound to the data grid, for the whole series after a redraw or for the visible
 * X range after a zoom or scroll. Next and previous commands cycle through the scenario's
 * configurations, and each change goes through the CalibrationConfig setter, which triggers a full
 * redraw.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZedGraph;

using VALRENO;
using VALRENO.Common;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;

namespace VO3.Windows.SWMM
{
    /// <summary>
    /// Interaction logic for PlotCalibrationGraph.xaml
    /// </summary>
    public partial class PlotCalibrationGraph : Window, INotifyPropertyChanged
    {
        #region Fields
        //declare some objects used to manipulate the graph
        GraphPane _rainFallPane;
        /// <summary>
        /// The lower pane; it gets three quarters of the chart height and takes the measured,
        /// modeled and groundwater curves.
        /// </summary>
        GraphPane _flowPane;

        /// <summary>
        /// The configuration currently plotted; RefreshGraph and UpdateStatistics read all of their
        /// inputs from it.
        /// </summary>
        private CalibrationConfig _calibrationConfig;
        private Scenario _scenario;
        /// <summary>
        /// Bound to the data grid through its DefaultView; UpdateStatistics rebuilds both its
        /// columns and its rows on every call.
        /// </summary>
        private DataTable _summaryTable = new DataTable();

        /// <summary>
        /// Kept after each redraw so zoom and scroll handlers can recompute statistics without
        /// fetching the data again; null when there is no simulation run.
        /// </summary>
        private FilteredPointList _measuredPoints ;
        private FilteredPointList _modeledPoints;
        #endregion

        #region Public Methods

        #region New  - for Migration

        /// <summary>
        /// Bindable current configuration; assigning it, including from the next and previous
        /// commands, raises PropertyChanged and then redraws both panes and the table.
        /// </summary>
        public CalibrationConfig CalibrationConfig
        {
            get { return _calibrationConfig; }
            set 
            {
                _calibrationConfig = value;
                OnPropertyChanged("CalibrationConfig");
                // Runs even when the same configuration is assigned again, so every assignment
                // rebuilds the curves.
                RefreshGraph();
            }
        }

        public Scenario Scenario
        {
            get { return _scenario; }
        }

        public System.Data.DataTable SummaryTable
        {
            get { return _summaryTable; }
        }

		
        #endregion
	
        /// <summary>
        /// The constructor of the window. Takes in the scenario and the calibration configuration
        /// that we're drawing the hydrograph for.
        /// </summary>
        /// <param name="scenario"></param>
        /// <param name="calibrationConfig"></param>
        public PlotCalibrationGraph(Scenario scenario, CalibrationConfig calibrationConfig)
        {
            // Both fields must be set before InitializeMasterPane, which reads the configuration
            // type and scenario kind for the flow axis title.
            this._calibrationConfig = calibrationConfig;
            this._scenario = scenario;

            // Set before InitializeComponent so the XAML bindings to the commands and properties
            // resolve against this window.
            this.DataContext = this;

            InitializeComponent();

            // Needs _zedGraph, which only exists after InitializeComponent, and must run before
            // RefreshGraph, which adds curves to the panes created here.
            this.InitializeMasterPane();

            this.RefreshGraph();
        }

		#region NextCommand
        
        /// <summary>
        /// Created lazily on first access; CanExecute is true only while the scenario holds at
        /// least one configuration.
        /// </summary>
        private RelayCommand _nextCommand;

        /// <summary>
        /// Gets the NextCommand.
        /// </summary>
        public ICommand NextCommand
        {
            get
            {
                if (_nextCommand == null)
                {
                    _nextCommand = new RelayCommand(param => this.NextExecute(), param => _scenario.CalibrationConfig.Count > 0);
                }

                return _nextCommand;
            }
        }

        /// <summary>
        /// Moves to the next configuration, wrapping past the end; with three configurations, index
        /// 2 goes to index 0. Any exception is logged and the current configuration stays in place.
        /// </summary>
        private void NextExecute()
        {
            try
            {
                int index = _scenario.CalibrationConfig.IndexOf(this.CalibrationConfig);
                // When IndexOf returns -1 because the current configuration is not in the list,
                // index + 1 is 0 and the first entry is chosen.
                if (index + 1 == _scenario.CalibrationConfig.Count)
                    this.CalibrationConfig = _scenario.CalibrationConfig[0];
                else 
                    this.CalibrationConfig = _scenario.CalibrationConfig[index + 1];

            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        #endregion NextCommand

        #region PreviousCommand
        
        private RelayCommand _previousCommand;

        /// <summary>
        /// Gets the PreviousCommand.
        /// </summary>
        public ICommand PreviousCommand
        {
            get
            {
                if (_previousCommand == null)
                {
                    _previousCommand = new RelayCommand(param => this.PreviousExecute(), param => _scenario.CalibrationConfig.Count > 0);
                }

                return _previousCommand;
            }
        }

        /// <summary>
        /// Moves to the previous configuration, wrapping from the first to the last; with three
        /// configurations, index 0 goes to index 2. Exceptions from the lookup are logged and leave
        /// the selection unchanged.
        /// </summary>
        private void PreviousExecute()
        {
            try
            {
                int index = _scenario.CalibrationConfig.IndexOf(this.CalibrationConfig);

                if (index == 0)
                    this.CalibrationConfig = _scenario.CalibrationConfig[_scenario.CalibrationConfig.Count - 1];
                else 
                    this.CalibrationConfig = _scenario.CalibrationConfig[index - 1];

            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        #endregion PreviousCommand
		
        /// <summary>
        /// Initialize the master pane in order to get the hydrograph to draw correctly. Setup adds new graphs with
        /// the correct styling.
        /// </summary>
        private void InitializeMasterPane()
        {
            // Replaces the master pane contents with exactly two panes, rainfall first and flow
            // second, and configures scrolling and zoom on the control.
            MasterPane masterPane = _zedGraph.MasterPane;

            // Zero-size bounds; SetLayout below computes the real pane rectangles.
            Rectangle rectangle = new Rectangle(0, 0, 0, 0);

            masterPane.Fill = new Fill(Color.White, Color.White, 0.0f);
            masterPane.Title.IsVisible = true;
            masterPane.IsFontsScaled = false;
            masterPane.Margin.All = 5;
            masterPane.InnerPaneGap = 0;

            // Empty titles and axis labels; SetupDefaultGraphPane and the lines below supply the
            // styling and titles.
            _rainFallPane = new GraphPane(rectangle, string.Empty, string.Empty, string.Empty);
            _flowPane     = new GraphPane(rectangle, string.Empty, string.Empty, string.Empty);

            SetupDefaultGraphPane(_rainFallPane);
            SetupDefaultGraphPane(_flowPane);

            // Reversed so rainfall bars hang down from the top edge of the upper pane instead of
            // rising from the bottom.
            this._rainFallPane.YAxis.Scale.IsReverse = true;
            this._rainFallPane.XAxis.Title.IsVisible = false;

            this._rainFallPane.Legend.IsVisible = false;
            this._flowPane.Legend.IsVisible = false;

            // Set once from the configuration given to the constructor; SWMM and continuous
            // scenarios show the configuration type's resource text, others show "Flow".
            this._flowPane.YAxis.Title.Text =
                    (
                    (Scenario is ScenarioSWMM || Scenario is ScenarioContinuousOtthymo) ? 
                    ResourceEnumConverter.ConvertToString(this._calibrationConfig.Type) : 
                    "Flow"
                    );

            this._rainFallPane.YAxis.Title.Text =
                "Rainfall";
            
            // Both panes reserve the same space for the Y axis so their plot areas start at the
            // same horizontal position and times line up vertically.
            this._rainFallPane.YAxis.MinSpace = 50;
            this._flowPane.YAxis.MinSpace = 50;

            // Order matters: the first pane added is the upper one and the second the lower one in
            // the layout below.
            masterPane.PaneList.Clear();
            masterPane.Add(this._rainFallPane);
            masterPane.Add(this._flowPane);

            using (System.Drawing.Graphics g = _zedGraph.CreateGraphics())
            {

                _zedGraph.MasterPane.SetLayout(g, PaneLayout.ExplicitCol12);
                // Two rows with one pane each, heights in the ratio 1:3, so the rainfall pane
                // takes a quarter of the height. This call replaces the layout set on the previous
                // line.
                _zedGraph.MasterPane.SetLayout(g, true, new int[] { 1, 1 },
                    new float[] { 1.0f, 3.0f });

                _zedGraph.IsAutoScrollRange = true;
                _zedGraph.IsShowHScrollBar = true;
                _zedGraph.IsShowVScrollBar = true;
                // Zooming or scrolling the X axis on one pane applies the same range to the other,
                // which keeps rainfall and flow aligned in time.
                _zedGraph.IsSynchronizeXAxes = true;
                // Only horizontal zoom is allowed, so a zoom changes the time window that
                // UpdateStatistics summarises.
                _zedGraph.IsEnableVZoom = false;
            }
            //Generate the chart.
            _zedGraph.AxisChange();
        }

        /// <summary>
        /// Applies the style shared by both panes; the caller then overrides the pane-specific
        /// settings such as legend visibility and axis titles.
        /// </summary>
        private void SetupDefaultGraphPane(GraphPane pane)
        {
            // X values throughout are OLE Automation dates, matching the ToOADate conversions used
            // when the point arrays are built.
            pane.XAxis.Type = AxisType.Date;
            pane.XAxis.Title.Text = "Time";

            FontSpec fontSpec = new FontSpec(string.Empty, 10.0f, System.Drawing.Color.Black, false, false, false);
            fontSpec.Border.IsVisible = false;

            pane.Fill.IsVisible = false;
            pane.IsFontsScaled = false;

            pane.XAxis.AxisGap = 10;
            pane.YAxis.AxisGap = 10;
            pane.YAxis.Title.FontSpec = fontSpec;
            pane.XAxis.Title.FontSpec = fontSpec;
            pane.Chart.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.White, 45.0f);

            pane.BaseDimension = 1.0f;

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
            pane.YAxis.MinSpace = 5;
            pane.Y2Axis.MinSpace = 5;

            // Zero gaps with clustered bars make adjacent rainfall bars touch, so the series reads
            // as a continuous hyetograph.
            pane.BarSettings.MinBarGap = 0;
            pane.BarSettings.MinClusterGap = 0;
            pane.BarSettings.Type = BarType.Cluster;

            pane.YAxis.Scale.FontSpec.Size = 8;
            pane.XAxis.Scale.FontSpec.Size = 8;
        }


        /// <summary>
        /// This function takes our list of point pairs and calculates the relevant
        /// statistics that we require to show on the side-bar in the hydrograph.
        /// </summary>
        /// <param name="points">The list of point pairs we're plotting.</param>
        public Rect CalculateStatistics(IPointList points, out double volume, double xMinLimit = double.MinValue, double xMaxLimit = double.MaxValue, bool includeZero = true)
        {
            // With includeZero, min and max start at 0 rather than at the first value, so the
            // returned Y range always includes zero, as the axes want. For values 2..7 the range is
            // 0..7, and for -3..5 it is -3..5. Without it, values 2..7 give their own range 2..7.
            double min = includeZero ? 0.0 : double.MaxValue;
            double max = includeZero ? 0.0 : double.MinValue;
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            // Volume integrates Y over time in seconds using each counted point's value times the
            // seconds since the previous counted point, so the first point adds nothing. Values 5
            // then 3 one minute apart give 3 × 60 = 180.
            volume = 0.0;
            Rect rect = Rect.Empty;
            DateTime lastDate = DateTime.MinValue;
            try
            {
                if (points != null)
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        double value = points[i].Y;
                        double xValue = points[i].X;

                        // Points with Y equal to double.MaxValue are skipped as gaps, and only X
                        // values inside the inclusive limits count toward the extent and the
                        // volume.
                        if (value != double.MaxValue && xValue >= xMinLimit && xValue <= xMaxLimit)
                        {
                            minX = Math.Min(xValue, minX);
                            maxX = Math.Max(xValue, maxX);

                            min = Math.Min(min, value);
                            max = Math.Max(max, value);


                            DateTime dtValue = DateTime.FromOADate(xValue);

                            if (lastDate != DateTime.MinValue)
                            {
                                volume += value * (dtValue - lastDate).TotalSeconds;
                            }
                            lastDate = dtValue;
                        }
                    }
                    // In a WPF Rect, Top holds the smaller Y (the minimum) and Bottom the larger
                    // (the maximum). Callers read min and max from these. Without includeZero and
                    // with no point counted, min stays above max and the rect stays empty.
                    if (min <= max)
                        rect = new Rect(new System.Windows.Point(minX, min), new System.Windows.Point(maxX, max));
                }
            }
            catch (Exception ex) { ThirdParty.Logger.Logger.Log.Debug(ex); }
            // Rect.Empty comes back for a null list, and also when an exception is logged before
            // the rectangle is built.
            return rect;
        }

        /// <summary>
        /// A function that retrieves the measured data from the calibrationdata.
        /// </summary>
        public void GetMeasuredData(out double[] x, out double[] y)
        {
            // Nulls let the caller's null check skip the measured curve when the calibration data
            // cannot be read before the arrays are allocated.
            x = null;
            y = null;

            try
            {
                x = new double[_calibrationConfig.CalibrationData.Collection.Count];
                y = new double[_calibrationConfig.CalibrationData.Collection.Count];

                int index = 0;
                foreach (TimeSeriesDataEntry dataEntry in _calibrationConfig.CalibrationData.Collection)
                {
                    // Dates become OLE Automation doubles so the measured series shares the date X
                    // axis with the modeled series.
                    x[index] = dataEntry.DateTime.ToOADate();
                    y[index] = dataEntry.Value;
                    index++;
                }
            }
            catch (Exception ex) { ThirdParty.Logger.Logger.Log.Debug(ex); }
        }
        

        /// <summary>
        /// Another rather large function that takes our simulationRun and calibrationPoints, 
        /// and will calculate a hydrograph from this to show
        /// in the UI as a chart.
        /// </summary>
        private void RefreshGraph()
        {
            // Clears all curves and stored point lists and then rebuilds them in a fixed order:
            // rainfall, measured, modeled and groundwater. Next it sets the axis limits and
            // refreshes the table and the chart. The x and y locals are reused for each series,
            // and each out call replaces them.
            FilteredPointList hietographPoints = null;
            double[] x = null;
            double[] y = null;
            Rect granularityExtent = Rect.Empty;

            Rect statisticsExtent = Rect.Empty;
            double measuredExtentVolume = 0.0;
            double modeledExtentVolume = 0.0;
            double hietographExtentVolume = 0.0;
            
            // Without these clears, curves from the previously shown configuration would remain
            // when the next or previous command switches configuration.
            _rainFallPane.CurveList.Clear();
            _flowPane.CurveList.Clear();
            this._measuredPoints = null;
            this._modeledPoints = null;

            // Without a simulation run nothing is plotted, and the summary table is rebuilt
            // without points.
            if (_calibrationConfig.SimulationRun != null)
            {
                // Rainfall comes from the run's subcatchment result at child index 0 when a
                // subcatchment is set; otherwise it comes from the hyetograph. With neither, x and
                // y stay null and no rainfall bars are drawn.
                if (_calibrationConfig.Subcatchment != null)
                {
                    _calibrationConfig.SimulationRun.GetDataResult(
                        _calibrationConfig.Subcatchment,
                        VO3.BusinessObjects.SWMM.SubcatchmentFields.Rainfall,
                        0,
                        this._calibrationConfig.DateTimeOffset,
                        out x,
                        out y);
                }
                else if( _calibrationConfig.Hyetograph != null)
                {
                    // The hyetograph window starts at the first measured date and passes
                    // DateTime.MaxValue as the end, unless the run is a continuous run, which
                    // supplies its own analysis start and end.
                    DateTime StartAnalysisOn = _calibrationConfig.CalibrationData.Collection.FirstOrDefault().DateTime;
                    DateTime EndAnalysisOn = DateTime.MaxValue;
                    if (_calibrationConfig.SimulationRun is RunGroupContinuousOtthymo)
                    {
                        StartAnalysisOn = (_calibrationConfig.SimulationRun as RunGroupContinuousOtthymo).StartAnalysisOn;
                        EndAnalysisOn = (_calibrationConfig.SimulationRun as RunGroupContinuousOtthymo).EndAnalysisOn;
                    }
                    _calibrationConfig.Hyetograph.GetDataValuesXY(
                        StartAnalysisOn,
                        EndAnalysisOn,
                        out x,
                        out y);
                 }

                if (x != null && y != null)
                {
                    hietographPoints = new FilteredPointList(x, y);
                    // The hyetograph extent only drives the rainfall Y axis; it is kept apart from
                    // the flow extent so rain depths do not stretch the flow axis.
                    granularityExtent = this.CalculateStatistics(hietographPoints, out hietographExtentVolume);

                    BarItem myCurve = new BarItem("Precipitation", hietographPoints, Color.Blue);

                    myCurve.Bar.Fill = new Fill(Color.Blue);

                    _rainFallPane.CurveList.Add(myCurve);
                }

                this.GetMeasuredData(out x, out y);

                if (x != null && y != null)
                {
                    this._measuredPoints = new FilteredPointList(x, y);
                    // Union into Rect.Empty yields the other rectangle, so the first series sets
                    // the extent and later series widen it to cover all flow-pane curves.
                    statisticsExtent.Union(this.CalculateStatistics(this._measuredPoints, out measuredExtentVolume));

                    LineItem myCurve = new LineItem(
                        "Measured",
                        this._measuredPoints,
                        Color.Green,
                        SymbolType.None);

                    myCurve.Line.IsAntiAlias = true;
                    myCurve.Symbol.IsVisible = false;
                    myCurve.Line.Width = 2;

                    _flowPane.CurveList.Add(myCurve);
                }

                // The modeled series is taken for the configuration's glyph, result type and child
                // index, with the same DateTimeOffset as the subcatchment rainfall.
                _calibrationConfig.SimulationRun.GetDataResult(
                    _calibrationConfig.Glyph,
                    _calibrationConfig.Type,
                    _calibrationConfig.ChildIndex,
                    this._calibrationConfig.DateTimeOffset,
					
                    out x,
                    out y);

                if (x != null && y != null)
                {
                    this._modeledPoints = new FilteredPointList(x, y);
                    statisticsExtent.Union(this.CalculateStatistics(this._modeledPoints, out modeledExtentVolume));

                    LineItem myCurve = new LineItem(
                        "Modeled",
                        this._modeledPoints,
                        Color.DarkRed,
                        SymbolType.None);

                    myCurve.Line.IsAntiAlias = true;
                    myCurve.Symbol.IsVisible = false;
                    myCurve.Line.Width = 2;

                    _flowPane.CurveList.Add(myCurve);
                }

                #region Show Groundwater inside Wetland
                // Only for a wetland in a continuous run with a groundwater group: the groundwater
                // series is drawn on the flow pane and widens its extent.
                if (_calibrationConfig.Glyph is RouteWetland && _calibrationConfig.SimulationRun is RunGroupContinuousOtthymo)
                {


                    RunGroupContinuousOtthymo run = _calibrationConfig.SimulationRun as RunGroupContinuousOtthymo;
                    double BottomElevation = Convert.ToDouble((_calibrationConfig.Glyph as RouteWetland).BottomElevation);
                    if (run.GroundwaterGroup != null)
                    {
                        TimeSeriesData DataGroundwater = run.GetClimateData(_calibrationConfig.Glyph, TimeSeriesType.GroundwaterElevation);
                        if (DataGroundwater != null)
                        {
                            var DataValueGroundwater = DataGroundwater.GetDataValues();
                            double[] TimeGroundwater = new double[DataValueGroundwater.Count()];
                            double[] ValueGroundwater = new double[DataValueGroundwater.Count()];
                            int l = 0;
                            foreach (var Time in DataValueGroundwater)
                            {
                                TimeGroundwater[l] = Time.DateTime.ToOADate();
                                // Plotted relative to the wetland bottom, so an elevation of 101.5
                                // with a bottom of 100 plots as 1.5.
                                ValueGroundwater[l] = Time.Value - BottomElevation;
                                l++;
                            }
                            FilteredPointList _Groundwaterpoints = new FilteredPointList(TimeGroundwater, ValueGroundwater);
                            // The groundwater volume is written into modeledExtentVolume, which is
                            // not read later, so only the rectangle from this call matters.
                            statisticsExtent.Union(this.CalculateStatistics(_Groundwaterpoints, out modeledExtentVolume));

                            LineItem myCurve = new LineItem(
                                "Groundwater",
                                _Groundwaterpoints,
                                Color.Blue,
                                SymbolType.None);

                            myCurve.Line.IsAntiAlias = true;
                            myCurve.Symbol.IsVisible = false;
                            myCurve.Line.Width = 2;

                            _flowPane.CurveList.Add(myCurve);
                        }
                    }
                }
                #endregion

                if (statisticsExtent != Rect.Empty)
                {
                    // Both panes get the same X limits from the flow curves so the rainfall bars
                    // line up in time with the flow.
                    this._rainFallPane.XAxis.Scale.Min = statisticsExtent.Left;
                    this._flowPane.XAxis.Scale.Min = statisticsExtent.Left;

                    this._rainFallPane.XAxis.Scale.Max   = statisticsExtent.Right;
                    this._flowPane.XAxis.Scale.Max       = statisticsExtent.Right;

                    this._flowPane.YAxis.Scale.Min = statisticsExtent.Top;

                    this._flowPane.YAxis.Scale.Max = statisticsExtent.Bottom;

                    // Pads the Y limits by 5% of their own values; with includeZero the Top is at
                    // most 0. An extent of 0..20 becomes 0..21.
                    this._flowPane.YAxis.Scale.Min -= (this._flowPane.YAxis.Scale.Min * 0.05);
                    this._flowPane.YAxis.Scale.Max += (this._flowPane.YAxis.Scale.Max * 0.05);
                }

                if (granularityExtent != Rect.Empty)
                {
                    // Rainfall limits come from the hyetograph alone; with the axis reversed, the
                    // padded maximum is drawn at the bottom of the upper pane.
                    this._rainFallPane.YAxis.Scale.Min = granularityExtent.Top;
                    this._rainFallPane.YAxis.Scale.Max = granularityExtent.Bottom;
                    this._rainFallPane.YAxis.Scale.Min -= (this._rainFallPane.YAxis.Scale.Min * 0.05);
                    this._rainFallPane.YAxis.Scale.Max += (this._rainFallPane.YAxis.Scale.Max * 0.05);
                }
            }

            // Called with no X limits, so after a redraw the table covers the full series rather
            // than the zoomed range.
            UpdateStatistics();

            // AxisChange recomputes scales and layout after the curves and limits change; Refresh
            // then repaints the control.
            _zedGraph.AxisChange();
            _zedGraph.Refresh();
        }
		/// <summary>
		/// Writes one "yyyy-MM-dd HH:mm,value" line per point, converting X from an OLE Automation
		/// date. The StreamWriter replaces any existing file, and a null or empty list writes
		/// nothing and creates no file.
		/// </summary>
		private void Write2File(FilteredPointList points, string filePath)
        {
            if (points == null || points.Count == 0)
            {
                return;
            }
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                int count = points.Count;
                for (int i = 0; i < count; i++)
                {
                    string line = (String.Format("{0:yyyy-MM-dd HH:mm},{1}", DateTime.FromOADate(points[i].X), points[i].Y));
                    sw.WriteLine(line);
                }
            }
        }

        /// <summary>
        /// A generic function that calculates the percent difference, R2 and NSE between the measured and modeled curves.
        /// </summary>
        /// <param name="measured">The measured IPointList.</param>
        /// <param name="modeled">The modeled IPointList.</param>
        /// <param name="perdiff">Percent difference</param>
        /// <param name="r2">R2 </param>
        /// <param name="nse">NSE</param>
        private void CalculateStatistics(IPointList measured, IPointList modeled, out double perdiff, out double r2, out double nse, bool ignoreNegativeLevel = false,
            double xMinLimit = double.MinValue, double xMaxLimit = double.MaxValue)
        {
            // With either list missing, all three statistics are NaN, which the table shows as
            // formatted NaN text.
            if (measured == null || modeled == null)
            {
                perdiff = r2 = nse = double.NaN;
                return;
            }

            // Keyed by exact X value: each entry holds the measured value in X and the modeled
            // value in Y. Y stays double.MaxValue until a modeled point with the identical time
            // fills it, and unmatched entries are left out of every sum.
            Hashtable pairs = new Hashtable();

            for (int i = 0; i < measured.Count; i++)
            {
                double value = measured[i].Y;
                double xValue = measured[i].X;

                if (value != double.MaxValue && xValue >= xMinLimit && xValue <= xMaxLimit)
                {
                    // Hashtable.Add throws ArgumentException when two measured points share an X
                    // value, and this method does not catch it.
                    pairs.Add(xValue, new PointPair(value, double.MaxValue));
                }
            }

            for (int i = 0; i < modeled.Count; i++)
            {
                double value = modeled[i].Y;
                double xValue = modeled[i].X;

                if (value != double.MaxValue && xValue >= xMinLimit && xValue <= xMaxLimit
                    && pairs.ContainsKey(xValue))
                {
                    // With ignoreNegativeLevel set and a configuration type whose integer value is
                    // 1, a negative measured value keeps its pair unmatched, which drops that time
                    // from the "Ignore Negative Level" statistics. The & binds tighter than &&, so
                    // both flag tests are combined before the sign test.
                    if(!(Convert.ToInt32(CalibrationConfig.Type) == 1 & ignoreNegativeLevel 
                        && (pairs[xValue] as PointPair).X < 0 )
                        )
                        (pairs[xValue] as PointPair).Y = value;
                }
            }

            int curCnt = 0;
            double xAvg = 0;
            double yAvg = 0;
            foreach (PointPair p in pairs.Values)
            {
                if (p.Y != double.MaxValue)
                {
                    curCnt += 1;
                    xAvg += p.X;
                    yAvg += p.Y;
                }
            }

            // With no matched pairs curCnt is 0, so both means become NaN and every statistic
            // below becomes NaN instead of throwing.
            xAvg /= curCnt;
            yAvg /= curCnt;

            double sumProdResiduals = 0.0;
            double sumSquareDiffObsAvg = 0.0;
            double sumDiffResidual = 0.0;
            double sumSquareResidual = 0.0;
            double sumSquareDiffObs = 0.0;

            double sumModeled = 0;
            double sumMeasured = 0;

            double sum = 0;

            foreach (PointPair p in pairs.Values)
            {
                if (p.Y != double.MaxValue)
                {
                    sumProdResiduals += (p.X - xAvg) * (p.Y - yAvg);
                    sumSquareDiffObsAvg += Math.Pow((p.X - xAvg), 2.0);
                    sumSquareDiffObs += Math.Pow((p.Y - yAvg), 2.0);
                    sumDiffResidual += Math.Pow((p.X - p.Y), 2.0);
                    sumSquareResidual += Math.Pow((p.X - xAvg), 2.0);

                    sumModeled += p.Y;
                    sumMeasured += p.X;

                    sum += p.X;
                }
            }

            // Squared Pearson correlation of measured (X) against modeled (Y). Measured 1,2,3 with
            // modeled 2,3,4 gives 2² / 2 / 2 = 1. A constant series makes a denominator zero.
            r2 = (sumProdResiduals * sumProdResiduals) / sumSquareDiffObsAvg / sumSquareDiffObs;
            // Nash–Sutcliffe efficiency with measured as the observed series. For the same data,
            // squared errors total 3 and measured variance sums to 2, so NSE = 1 − 3/2 = −0.5 even
            // though R2 is 1.
            nse = 1.0 - (sumDiffResidual / sumSquareResidual);
            // By what the sums hold (modeled in sumModeled, measured in sumMeasured and
            // sum), this is (modeled total - measured total) / measured total * 100. Measured
            // totalling 10 and modeled 12 gives 20.
            perdiff = ((sumModeled - sumMeasured) / sum) * 100.0;
        }

        /// <summary>
        /// This function updates the statistics table in the hydrograph.
        /// </summary>
        private void UpdateStatistics(double minX = double.MinValue, double maxX = double.MaxValue)
        {
            // Rebuilds the summary table for the X range given, which is the whole series by
            // default or the visible range from zoom and scroll. TUFLOW projects get min, max and
            // volume per curve; SWMM projects get percent difference, R2 and NSE. Any other
            // project type leaves the table empty.
            double volumnMeasured = 0;
            double volumnModeled = 0;
            // Precision 2 gives format "F2", so 3.14159 is shown as "3.14".
            string format = string.Format("F{0}", VO3.BusinessObjects.Settings.Singleton.Precision);

            _summaryTable.Rows.Clear();
            _summaryTable.Columns.Clear();
            if (_scenario.Project.Type == ProjectType.TUFLOW)
            {
                // includeZero is false here so Min shows the true smallest value in the range,
                // unlike the axis extents, which always include zero.
                Rect measuredStats = this.CalculateStatistics(this._measuredPoints, out volumnMeasured, minX, maxX, false);
                Rect modeledStats = this.CalculateStatistics(this._modeledPoints, out volumnModeled, minX, maxX, false);

                this._summaryTable.Columns.Add("Header");
                this._summaryTable.Columns.Add("Min");
                this._summaryTable.Columns.Add("Max");
                this._summaryTable.Columns.Add("Volume");

                DataRow row = this._summaryTable.NewRow();

                // The first data row holds the column captions, so the grid shows captions as an
                // ordinary row above the values.
                row["Header"] = string.Empty;
                row["Min"] = "Min";
                row["Max"] = "Max";
                row["Volume"] = "Volume";

                this._summaryTable.Rows.Add(row);

                row = this._summaryTable.NewRow();

                row["Header"] = "Observed - " + _calibrationConfig.CalibrationData.Name;
                // "~" marks a curve with no counted point in the range.
                row["Min"] = (measuredStats == Rect.Empty) ? "~" : measuredStats.Top.ToString(format);
                row["Max"] = (measuredStats == Rect.Empty) ? "~" : measuredStats.Bottom.ToString(format);
                row["Volume"] = volumnMeasured.ToString(format);

                this._summaryTable.Rows.Add(row);

                row = this._summaryTable.NewRow();

                row["Header"] = "Modeled - " + _calibrationConfig.Glyph.ToString();
                row["Min"] = (modeledStats == Rect.Empty) ? "~" : modeledStats.Top.ToString(format);
                row["Max"] = (modeledStats == Rect.Empty) ? "~" : modeledStats.Bottom.ToString(format);
                row["Volume"] = volumnModeled.ToString(format);

                this._summaryTable.Rows.Add(row);

                row = this._summaryTable.NewRow();

                row["Header"] = "% Difference";
                // Each percent difference is (modeled − measured) / measured × 100, with "~" when
                // either curve is missing or the measured value is 0. Measured max 10 and modeled
                // max 12 give 20.
                row["Min"]  = (modeledStats == Rect.Empty || measuredStats == Rect.Empty || measuredStats.Top == 0) ? "~" : ((modeledStats.Top - measuredStats.Top) / measuredStats.Top * 100).ToString(format);
                row["Max"]  = (modeledStats == Rect.Empty || measuredStats == Rect.Empty || measuredStats.Bottom == 0) ? "~" : ((modeledStats.Bottom - measuredStats.Bottom) / measuredStats.Bottom * 100).ToString(format);
                row["Volume"] = (modeledStats == Rect.Empty || measuredStats == Rect.Empty || volumnMeasured == 0) ? "~" : ((volumnModeled - volumnMeasured) / volumnMeasured * 100).ToString(format);

                this._summaryTable.Rows.Add(row);
            }
            else if (_scenario.Project.Type == ProjectType.SWMM)
            {
                double perDiff = 0;
                double r2 = 0;
                double nse = 0;

                double ePerDiff = 0;
                double eR2 = 0;
                double eNSE = 0;

                this.CalculateStatistics(this._measuredPoints, this._modeledPoints, out perDiff, out r2, out nse, false, minX, maxX);
                // The second call sets ignoreNegativeLevel, producing the "Ignore Negative Level"
                // columns beside the plain ones.
                this.CalculateStatistics(this._measuredPoints, this._modeledPoints, out ePerDiff, out eR2, out eNSE, true, minX, maxX);

                this._summaryTable.Columns.Add("PerDiff");
                this._summaryTable.Columns.Add("PerDiffIgnore");
                this._summaryTable.Columns.Add("R2");
                this._summaryTable.Columns.Add("R2Ignore");
                this._summaryTable.Columns.Add("NSE");
                this._summaryTable.Columns.Add("NSEIgnore");

                DataRow row = this._summaryTable.NewRow();

                row["PerDiff"] = "Percent Difference (%)";
                row["PerDiffIgnore"] = "Percent Difference (Ignore Negative Level, %)"; 
                row["R2"] = "R2";
                row["R2Ignore"] = "R2 (Ignore Negative Level)";
                row["NSE"] = "NSE";
                row["NSEIgnore"] = "NSE (Ignore Negative Level)";

                this._summaryTable.Rows.Add(row);

                row = this._summaryTable.NewRow();

                row["PerDiff"] = perDiff.ToString(format);
                row["PerDiffIgnore"] = ePerDiff.ToString(format);
                row["R2"] = r2.ToString(format);
                row["R2Ignore"] = eR2.ToString(format);
                row["NSE"] = nse.ToString(format);
                row["NSEIgnore"] = eNSE.ToString(format);

                this._summaryTable.Rows.Add(row);

            }

            // Cleared first so the grid regenerates its columns, which change between project
            // types and between calls.
            this._datagrid.ItemsSource = null;
            this._datagrid.ItemsSource = this._summaryTable.DefaultView;
        }

        #endregion

        /// <summary>
        /// Disposes of all the unmanaged objects created in XAML.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The ZedGraph control is detached from its WindowsFormsHost before both are disposed;
            // GC.Collect then forces a collection once the chart is released.
            _wfhChart.Child = null;
            _wfhChart.Dispose();
            _zedGraph.Dispose();
            GC.Collect();
        }

        /// <summary>
        /// When the hydrograph graph is zoomed in or out we need to re-draw to statistics to ensure we're
        /// showing the statistics relevant to the current zoom level.
        /// </summary>
        private void zedGraph_ZoomEvent(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
        {
            // Because the X axes are synchronized, the range read from this pane matches the flow
            // pane, so the table covers exactly the visible time window.
            UpdateStatistics(this._zedGraph.GraphPane.XAxis.Scale.Min, this._zedGraph.GraphPane.XAxis.Scale.Max);
        }

        /// <summary>
        /// Scrolling moves the visible time window just as zooming does, so the statistics are
        /// recomputed for the new range in the same way.
        /// </summary>
        private void _zedGraph_ScrollEvent(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            UpdateStatistics(this._zedGraph.GraphPane.XAxis.Scale.Min, this._zedGraph.GraphPane.XAxis.Scale.Max);
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
        #endregion
    }
}
