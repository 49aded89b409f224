/*
 * Plots one calibration configuration's rainfall as bars in a top pane and its measured, modeled
 * and, for wetlands, groundwater series as lines in a lower pane, and fills summary grids. Each
 * series is wrapped in a SummaryData that lazily builds and caches original, daily, weekly and
 * monthly versions. Setting CalibrationConfig clears those caches, and both it and
 * SelectedInterval call RefreshGraph, which rebuilds curves and axis ranges and then
 * UpdateStatistics refills the DataTables bound to the grids. Zoom and scroll recompute statistics
 * over the visible x range, and Export writes a CSV or JPEG. InitializeMasterPane must run before
 * any RefreshGraph, because it creates the two panes.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using VALRENO;
using VALRENO.Common;
using VO3;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.SWMM;
using System.Windows.Forms;
using ThirdParty.Logger;
using ZedGraph;
using Application = System.Windows.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using UserControl = System.Windows.Controls.UserControl;

#endregion

namespace VO3.Windows.SWMM
{
    /// <summary>
    ///     Interaction logic for PlotCalibrationGraphCOtthymo.xaml
    /// </summary>
    public partial class PlotCalibrationGraphCOtthymo : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region Private Field

        /// <summary>
        /// Rainfall bars go in this pane; the flow pane holds the measured, modeled and groundwater
        /// lines. Both are created in InitializeMasterPane and reused on every refresh.
        /// </summary>
        private GraphPane _rainFallPane = null;
        private GraphPane _flowPane = null;

        /// <summary>
        /// The four SummaryData fields below cache series built from this config; the
        /// CalibrationConfig setter nulls them all so the getters rebuild them for the new config.
        /// </summary>
        private CalibrationConfig _calibrationConfig;
        private Scenario _scenario;
        private SummaryData _measured;
        private SummaryData _modeled;
        private SummaryData _groundwater;
        private SummaryData _rainfall;
        private static IEnumerable<KeyValuePair<Enum, string>> _ContinuousOtthymoDataSummaryIntervalTypes = null;
        private ContinuousOtthymoDataSummaryIntervalType _selectedInterval;
        private RelayCommand _exportCommand;
        private RelayCommand _nextCommand;
        private RelayCommand _previousCommand;

        public double _initXAxisMax = 0;
        public double _initXAxisMin = 0;

        /// <summary>
        /// Holds the flow pane's x maximum from the previous zoom, so the next zoom can tell
        /// whether the view grew or shrank.
        /// </summary>
        public double _oldMax = 0;

        /// <summary>
        /// Bound to _datagrid; the second table is bound to _datagrid_timeSeriesSummary. Both are
        /// cleared and rebuilt with new columns on every UpdateStatistics.
        /// </summary>
        private DataTable _summaryTable = new DataTable();
        private DataTable _summaryTimeSeriesTable = new DataTable();
		
		#endregion

		#region Public Property

		/// <summary>
		/// Built once per config and summed rather than averaged per interval, since rainfall
		/// depths add up over a day, week or month.
		/// </summary>
		public SummaryData Rainfall
		{
			get
			{
				if (_rainfall == null)
				{
					DateTime startingTime = _calibrationConfig.CalibrationData.Collection.FirstOrDefault().DateTime;
					DateTime endingTime = DateTime.MaxValue;

					// By default the window runs from the first calibration point to
					// DateTime.MaxValue; a continuous run narrows it to its own analysis start and
					// end.
					if (_calibrationConfig.SimulationRun is RunGroupContinuousOtthymo)
					{
						startingTime = (_calibrationConfig.SimulationRun as RunGroupContinuousOtthymo).StartAnalysisOn;
						endingTime = (_calibrationConfig.SimulationRun as RunGroupContinuousOtthymo).EndAnalysisOn;
					}

					// Keeps only hyetograph values whose time lies inside the window, both ends
					// inclusive.
					_rainfall = new SummaryData(_calibrationConfig.Hyetograph.GetDataValues().Where(d => d.DateTime >= startingTime && d.DateTime <= endingTime), ContinouOtthymoDataSummaryType.Summation);
				}

				return _rainfall;
			}
		}

		/// <summary>
		/// Measured values are averaged per interval and, unlike Modeled and Groundwater, are built
		/// whatever kind of simulation run is attached.
		/// </summary>
		public SummaryData Measured
		{
			get
			{
				if (_measured == null)
				{
					_measured = new SummaryData(_calibrationConfig.CalibrationData.Collection, ContinouOtthymoDataSummaryType.Average);
				}
				return _measured;
			}
		}

		/// <summary>
		/// Stays null unless the run is a RunGroupContinuousOtthymo; it then holds that run's
		/// results for the config's glyph and result type.
		/// </summary>
		public SummaryData Modeled
		{
			get
			{
				if (_modeled == null && _calibrationConfig.SimulationRun is RunGroupContinuousOtthymo)
				{
					_modeled = new SummaryData((_calibrationConfig.SimulationRun as RunGroupContinuousOtthymo).GetDataResult(_calibrationConfig.Glyph, _calibrationConfig.Type), ContinouOtthymoDataSummaryType.Average);
				}

				return _modeled;
			}
		}

		/// <summary>
		/// Built only for a continuous run whose glyph is a RouteWetland and whose GroundwaterGroup
		/// is set; in every other case this returns null, which callers check before plotting or
		/// exporting.
		/// </summary>
		public SummaryData Groundwater
		{
			get
			{
				if (_groundwater == null && _calibrationConfig.SimulationRun is RunGroupContinuousOtthymo && _calibrationConfig.Glyph is RouteWetland)
				{
					var sim = _calibrationConfig.SimulationRun as RunGroupContinuousOtthymo;

					// Each groundwater value is turned into a height above the wetland bottom; for
					// example an elevation of 101.5 with a bottom of 100 becomes 1.5.
					var bottomElevation = Convert.ToDouble((_calibrationConfig.Glyph as RouteWetland).BottomElevation);

					if (sim.GroundwaterGroup != null)
					{
						var groundwater = sim.GetClimateData(_calibrationConfig.Glyph, TimeSeriesType.GroundwaterElevation);
						if (groundwater != null)
						{
							var data = groundwater.GetDataValues();

							foreach (var d in data)
							{
								// This writes into the value objects that GetDataValues returned,
								// before they are wrapped in SummaryData.
								d.Value -= bottomElevation;
							}

							_groundwater = new SummaryData(data, ContinouOtthymoDataSummaryType.Average);
						}
					}
				}

				return _groundwater;
			}
		}

		/// <summary>
		/// Swapping configs must clear the cached series before RefreshGraph runs, or the graph
		/// would be redrawn from the previous config's data.
		/// </summary>
		public CalibrationConfig CalibrationConfig
		{
			get { return _calibrationConfig; }
			set
			{
				_measured = null;
				_modeled = null;
				_groundwater = null;
				_rainfall = null;
				_calibrationConfig = value;
				OnPropertyChanged("CalibrationConfig");
				RefreshGraph(true);
			}
		}

		public Scenario Scenario
		{
			get { return _scenario; }
		}

		public DataTable SummaryTable
		{
			get { return _summaryTable; }
		}

		/// <summary>
		/// Supplies every interval value for the window's bindings, since DataContext is this
		/// window.
		/// </summary>
		public Array Intervals
		{
			get { return Enum.GetValues(typeof(ContinuousOtthymoDataSummaryIntervalType)); }
		}

		/// <summary>
		/// Changing the interval redraws the graph and statistics from the SummaryData caches;
		/// nothing is reloaded from the config.
		/// </summary>
		public ContinuousOtthymoDataSummaryIntervalType SelectedInterval
		{
			get { return _selectedInterval; }
			set
			{
				// Setting the same value again returns early, so no redraw and no change
				// notification happen.
				if (_selectedInterval == value) return;

				_selectedInterval = value;
				OnPropertyChanged("SelectedInterval");

				RefreshGraph(true);
			}
		}

		#endregion
		   
		/// <summary>
		/// The fields are assigned directly rather than through the CalibrationConfig setter,
		/// because that setter calls RefreshGraph, which needs the panes that InitializeMasterPane
		/// creates later.
		/// </summary>
		public PlotCalibrationGraphCOtthymo(Scenario scenario, CalibrationConfig calibrationConfig)
		{
			this._calibrationConfig = calibrationConfig;
			this._scenario = scenario;
			// DataContext is set before InitializeComponent so the XAML bindings find this
			// window's properties when they are first resolved.
			DataContext = this;
			InitializeComponent();
			InitializeMasterPane();

			RefreshGraph(true);
		}

		#region RelayCommands Codes

		/// <summary>
		/// The command is created on first access and reused afterwards; it has no can-execute
		/// condition.
		/// </summary>
		public ICommand ExportCommand
		{
			get
			{
				if (_exportCommand == null)
				{
					_exportCommand = new RelayCommand(param => this.ExportExecute());
				}
				return _exportCommand;
			}
		}

		/// <summary>
		/// Asks for a file name and writes either a JPEG of the graph or a CSV of the current
		/// interval's series. Any exception is logged and otherwise ignored, so a failed export
		/// shows no message.
		/// </summary>
		private void ExportExecute()
		{
			try
			{
				SaveFileDialog saveFileDialog = new SaveFileDialog();

				saveFileDialog.Filter = "data file (*.csv)|*.csv|graph file (*.jpg)|*.jpg";
				if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					// The branch is chosen by the file extension; any extension containing "jpg"
					// gives an image, and every other name is written as CSV.
					if (Path.GetExtension(saveFileDialog.FileName).ToLower().IndexOf("jpg") > -1)
					{
						// The master pane is cloned so the title added below appears only in the
						// exported image, not in the window's graph.
						var tempZedGraph = new ZedGraphControl()
						{
							MasterPane = this._zedGraph.MasterPane.Clone(),
						};

						tempZedGraph.MasterPane.Title.IsVisible = true;
						// The title uses the main view model's current scenario name, not the
						// scenario passed to this window.
						tempZedGraph.MasterPane.Title.Text = string.Format("Obsered/Simulaiton Graph\n{0}", VO3MainViewModel.Singleton.CurrentScenario.Name);

						tempZedGraph.AxisChange();
						tempZedGraph.Refresh();
						tempZedGraph.GetImage().Save(saveFileDialog.FileName, ImageFormat.Jpeg);

						MessageBox.Show("Export successfully!", "Observed/Simulation Comparison");

					}
					else
					{
						using (StreamWriter sw = new StreamWriter(saveFileDialog.FileName))
						{
							// Columns are time, rainfall (2 decimals), measured and modeled (3
							// decimals); for example 2020-05-01,12.35,0.123,0.456. Original data
							// adds the time of day and monthly data drops the day.
							var dateFormat = "{0:yyyy-MM-dd},{1:F2},{2:F3},{3:F3}";

							if (this.SelectedInterval == ContinuousOtthymoDataSummaryIntervalType.Original)
							{
								dateFormat = "{0:yyyy-MM-dd HH:mm:ss},{1:F2},{2:F3},{3:F3}";
							}

							if (this.SelectedInterval == ContinuousOtthymoDataSummaryIntervalType.Month)
							{
								dateFormat = "{0:yyyy-MM},{1:F2},{2:F3},{3:F3}";
							}

							var groundwaterFormat = ",{0:F3}";

							// A groundwater column is appended only when the config is a wetland
							// water level and a groundwater value exists for that row.
							var writeGroundwater = (this.CalibrationConfig.IsWetlandWaterLevel);

							sw.WriteLine("Time, Rainfall, Measured, Modeled, GW");

							var dataR = this.Rainfall.getData(this.SelectedInterval).ToList();
							var dataM = this.Modeled.getData(this.SelectedInterval).ToList();

							var measuredData = this.Measured.getData(this.SelectedInterval);

							var dataGW = new List<IDateTimeValue>();

							if (this.Groundwater != null)
							{
								dataGW = this.Groundwater.getData(this.SelectedInterval).ToList();
							}

							// Measured values are matched to rainfall rows by exact timestamp, so
							// a gap in the measured series does not shift later rows.
							// Dictionary.Add throws on a repeated timestamp, which ends the export
							// through the catch below.
							var dictionaryMeasured = new Dictionary<DateTime, IDateTimeValue>();

							foreach (var d in measuredData)
							{
								dictionaryMeasured.Add(d.DateTime, d);
							}

							// Rainfall drives the rows, and modeled and groundwater are read by
							// the same index, so the modeled list must be at least as long as the
							// rainfall list. Groundwater is written only where a value exists.
							var count = dataR.Count();
							for (var i = 0; i < count; i++)
							{
								// A row with no matching measured time keeps -99.
								var measured = -99.0;

								if (dictionaryMeasured.ContainsKey(dataR[i].DateTime))
								{
									measured = dictionaryMeasured[dataR[i].DateTime].Value;
								}

								// A measured value equal to double.MaxValue, the marker for no
								// value that CalculateStatistics also skips, is written as -99 as
								// well.
								sw.Write(dateFormat, dataR[i].DateTime, dataR[i].Value, measured == double.MaxValue ? -99.0 : measured, dataM[i].Value);


								if (writeGroundwater && i < dataGW.Count)
								{
									sw.Write(groundwaterFormat, dataGW[i].Value);
								}

								sw.WriteLine();
							}
							// The note about -99 is added only when there are fewer measured
							// points than rainfall rows.
							MessageBox.Show("Export successfully!" + (measuredData.Count() < dataR.Count() ? " Missing measured data is represented using -99." : ""), "Observed/Simulation Comparison");

						}

					}
					

				}
			}
			catch (System.Exception ex)
			{
				Logger.Log.Debug(ex);
			}
        }

        /// <summary>
        /// Both navigation commands are enabled only while the scenario holds at least one
        /// calibration config.
        /// </summary>
        public ICommand NextCommand
		{
			get
			{
				if (_nextCommand == null)
				{
					_nextCommand = new RelayCommand(
						param => this.NextExecute(),
						param => _scenario.CalibrationConfig.Count > 0
					);
				}
				return _nextCommand;
			}
		}

		/// <summary>
		/// Moves to the next config and wraps from the last back to the first. If the current
		/// config is not in the list, IndexOf returns -1 and the first config is chosen.
		/// </summary>
		private void NextExecute()
		{
			try
			{
				int index = _scenario.CalibrationConfig.IndexOf(this.CalibrationConfig);

				// Assigning through the property clears the caches and redraws; the y-axis title
				// is not updated by the setter, hence the call after it.
				if (index + 1 == _scenario.CalibrationConfig.Count)
					CalibrationConfig = _scenario.CalibrationConfig[0];
				else
					CalibrationConfig = _scenario.CalibrationConfig[index + 1];

				UpdateYAxisTitle();
			}
			catch (System.Exception ex)
			{
				Logger.Log.Debug(ex);
			}
        }

        /// <summary>
        /// Created on first use; enabled under the same condition as NextCommand.
        /// </summary>
        public ICommand PreviousCommand
		{
			get
			{
				if (_previousCommand == null)
				{
					_previousCommand = new RelayCommand(
						param => this.PreviousExecute(),
						param => _scenario.CalibrationConfig.Count > 0
					);
				}
				return _previousCommand;
			}
		}

		private void PreviousExecute()
		{
			try
			{
				int index = _scenario.CalibrationConfig.IndexOf(this.CalibrationConfig);

				// Stepping back from the first config wraps to the last.
				if (index == 0)
					CalibrationConfig = _scenario.CalibrationConfig[_scenario.CalibrationConfig.Count - 1];
				else
					CalibrationConfig = _scenario.CalibrationConfig[index - 1];

				UpdateYAxisTitle();
			}
			catch (System.Exception ex)
			{
				Logger.Log.Debug(ex);
			}
        }


        /// <summary>
        /// Keeps the flow pane's y title in step with the current config, using the same rule as
        /// InitializeMasterPane: the result type's display text for SWMM and continuous scenarios,
        /// "Flow" otherwise.
        /// </summary>
        private void UpdateYAxisTitle()
        {
            this._flowPane.YAxis.Title.Text = (this.Scenario is ScenarioSWMM || this.Scenario is ScenarioContinuousOtthymo) ? ResourceEnumConverter.ConvertToString(_calibrationConfig.Type) : "Flow";
            this._zedGraph.Refresh();
        }
        #endregion

        #region ZedGraph Plot Code

        /// <summary>
        /// Builds the two stacked panes once: rainfall with a reversed y axis so bars hang from the
        /// top, and flow below it. Curves are added later by RefreshGraph.
        /// </summary>
        private void InitializeMasterPane()
        {
            ZedGraph.MasterPane masterPane = _zedGraph.MasterPane;
            masterPane.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.White);
            masterPane.Title.IsVisible = true;
            masterPane.IsFontsScaled = false;
            masterPane.Margin.All = 5;
            masterPane.InnerPaneGap = 0;

            //Create Graph Default
            _rainFallPane = new GraphPane(new RectangleF(0, 0, 0, 0), string.Empty, string.Empty, string.Empty);
            // Both panes start with an empty rectangle; SetLayout below assigns their real size.
            _flowPane = new GraphPane(new RectangleF(0, 0, 0, 0), string.Empty, string.Empty, string.Empty);
            SetupDefaultGraphPane(_rainFallPane);
            SetupDefaultGraphPane(_flowPane);

            //Create Specific Plane
            _rainFallPane.YAxis.Scale.IsReverse = true;
            // The rainfall pane shares its x axis with the flow pane, so its own x title and
            // legend are hidden.
            _rainFallPane.XAxis.Title.IsVisible = false;
            _rainFallPane.Legend.IsVisible = false;

            if (this.Scenario is ScenarioSWMM || this.Scenario is ScenarioContinuousOtthymo)
            {
                _flowPane.YAxis.Title.Text = ResourceEnumConverter.ConvertToString(_calibrationConfig.Type);
            }
            else
            {
                _flowPane.YAxis.Title.Text = "Flow";
            }
            _rainFallPane.YAxis.Title.Text = "Rainfall(mm)";

            // Both y titles get the same 180 degree angle.
            _flowPane.YAxis.Title.FontSpec.Angle = 180;
            _rainFallPane.YAxis.Title.FontSpec.Angle = 180;

            _rainFallPane.YAxis.MinSpace = 50;
            _flowPane.YAxis.MinSpace = 50;
            

            //Add the pane
            masterPane.PaneList.Clear();
            // Order matters: rainfall is added first so it takes the first, smaller slot of the
            // layout below.
            masterPane.Add(_rainFallPane);
            masterPane.Add(_flowPane);
            using (Graphics g = _zedGraph.CreateGraphics())
            {
                _zedGraph.MasterPane.SetLayout(g, PaneLayout.SingleRow);
                // Two rows of one pane each, in a 1 to 3 ratio, so the flow pane gets three
                // quarters of the height.
                _zedGraph.MasterPane.SetLayout(g, true, new int[] { 1, 1 }, new float[] { 1f, 3f });

                _zedGraph.IsAutoScrollRange = true;
                _zedGraph.IsShowHScrollBar = true;
                _zedGraph.IsShowVScrollBar = true;
                // Synchronized x axes make zooming or scrolling one pane move the other, which
                // lets the zoom and scroll handlers read one pane's x range.
                _zedGraph.IsSynchronizeXAxes = true;
                _zedGraph.IsEnableVZoom = false;
            }
            _zedGraph.AxisChange();
        }

        /// <summary>
        /// Applies the common look shared by both panes: a date x axis, grids, plain fonts, tight
        /// margins and clustered bars with no gaps.
        /// </summary>
        private void SetupDefaultGraphPane(GraphPane pane)
        {
            pane.XAxis.Title.Text = "Date:Time";
            // With a date axis, X values are OLE Automation dates, so 1.0 on the axis is one day;
            // SummaryData produces X values in that unit.
            pane.XAxis.Type = AxisType.Date;
            pane.XAxis.Scale.Format = "dd-MMM-yy";
            pane.XAxis.Title.FontSpec.Angle = 180;

            // The steps here are only starting values for the date scale.
            pane.XAxis.Scale.MinorStep = 1;
            pane.XAxis.Scale.MajorStep = 10;
            
            FontSpec subtitlefs = new FontSpec(string.Empty, 10, System.Drawing.Color.Black, false, false, false);
            subtitlefs.Border.IsVisible = false;
            pane.Fill.IsVisible = false;
            pane.IsFontsScaled = false;
            pane.XAxis.AxisGap = 10;
            pane.YAxis.AxisGap = 10;

            //Set bold to false
            pane.XAxis.Title.FontSpec.IsBold = false;
            pane.YAxis.Title.FontSpec.IsBold = false;
            //Remove the FONT style
            pane.XAxis.Title.FontSpec.Family = string.Empty;
            pane.YAxis.Title.FontSpec.Family = string.Empty;

            // Gapless clustered bars below make rainfall for each interval look like a continuous
            // histogram.
            pane.Chart.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.White, 45);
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

            pane.YAxis.MinSpace = 5;
            pane.Y2Axis.MinSpace = 5;

            pane.BarSettings.MinBarGap = 0f;
            pane.BarSettings.MinClusterGap = 0;
            pane.BarSettings.Type = BarType.Cluster;

            pane.YAxis.Scale.FontSpec.Size = 9;
            pane.XAxis.Scale.FontSpec.Size = 9;
        }

        /// <summary>
        /// Returns the bounding box of the points within [xMinLimit, xMaxLimit] as a Rect whose
        /// Left/Right are the x range and Top/Bottom the minimum and maximum y. It also integrates
        /// y over time in seconds into volume. Errors are logged and give Rect.Empty.
        /// </summary>
        public Rect CalculateStatistics(IPointList points, out double volume, double xMinLimit = Double.MinValue, double xMaxLimit = Double.MaxValue, bool includeZero = true)
        {
            // With includeZero, the Y range starts at 0, so the returned range always includes
            // zero, as the axes want. Without it, an all-positive series reports its own minimum.
            double minY = includeZero ? 0 : Double.MaxValue;
            double maxY = includeZero ? 0 : Double.MinValue;
            double minX = Double.MaxValue;
            double maxX = Double.MinValue;
            volume = 0;

            Rect result = Rect.Empty;
            DateTime previousDate = DateTime.MinValue;
            try
            {
                if (points != null)
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        double Y = points[i].Y;
                        double X = points[i].X;

                        // Points whose Y equals double.MaxValue mark missing data and are skipped
                        // for both the range and the volume.
                        if (Y != Double.MaxValue && (X >= xMinLimit && X <= xMaxLimit))
                        {
                            minX = Math.Min(X, minX);
                            maxX = Math.Max(X, maxX);
                            minY = Math.Min(minY, Y);
                            maxY = Math.Max(maxY, Y);

                            // X is an OLE Automation date, so it converts straight back to a
                            // DateTime for measuring the gap to the previous point.
                            var date = DateTime.FromOADate(X);

                            if (previousDate != DateTime.MinValue)
                            {
                                // Each point's Y is multiplied by the seconds since the previous
                                // kept point, and the first point adds nothing. For example, Y=2
                                // at 00:00 then Y=3 at 01:00 gives 3 × 3600 = 10800.
                                volume += Y * (date - previousDate).TotalSeconds;
                            }

                            previousDate = date;
                        }
                    }

                    // If no point passes the filter, minX > maxX and, with includeZero, the Rect
                    // spans from MaxValue to MinValue rather than being Rect.Empty. Without
                    // includeZero, minY stays above maxY and the Rect stays empty.
                    if (minY <= maxY)
                        result = new Rect(new Point(minX, minY), new Point(maxX, maxY));
                }

            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            // A null point list returns Rect.Empty with volume 0.
            return result;
        }

        /// <summary>
        /// Rebuilds every curve from the cached SummaryData for the selected interval. Statistics
        /// are recomputed only when asked.
        /// </summary>
        private void RefreshGraph(bool updateStatistics)
        {
            // Rect.Empty means no data; the axes are changed only for ranges that become
            // non-empty.
            Rect rainfallData = Rect.Empty;
            Rect modeledAndMeasured = Rect.Empty;
            double measuredVolume = 0;
            double modeledVolume = 0;
            double rainfallVolume = 0;
            double groundwaterVolume = 0;

            // All curves are removed before the new ones are added, so switching interval or
            // config never leaves old curves behind.
            _rainFallPane.CurveList.Clear();
            _flowPane.CurveList.Clear();

            _rainFallPane.XAxis.Title.FontSpec.Angle = 0;
            _flowPane.XAxis.Title.FontSpec.Angle = 0;

            // Without a simulation run nothing is plotted, but statistics are still refreshed and
            // the graph redrawn.
            if (_calibrationConfig.SimulationRun != null)
            {
                var pointsRainfall = this.Rainfall.getPointList(this.SelectedInterval);
                if (pointsRainfall != null)
                {
                    // The rainfall range sets only the rainfall pane's y axis; the x range comes
                    // from the flow series.
                    rainfallData = this.CalculateStatistics(pointsRainfall, out rainfallVolume);
                    
                    BarItem barItem = new BarItem("Precipitation", pointsRainfall, Color.Blue);
                    barItem.Bar.Fill = new Fill(Color.Blue);
                    _rainFallPane.CurveList.Add(barItem);
                }

                var pointsMeasured = this.Measured.getPointList(this.SelectedInterval);
                if (pointsMeasured != null)
                {
                    // Rect.Union changes the local rect in place. Union with Rect.Empty yields the
                    // other rect, so the first series sets the range and later ones widen it.
                    modeledAndMeasured.Union(this.CalculateStatistics(pointsMeasured, out measuredVolume));

                    LineItem lineItemMeasured = new LineItem("Measured", pointsMeasured, Color.Green, SymbolType.None);
                    lineItemMeasured.Line.IsAntiAlias = true;
                    lineItemMeasured.Symbol.IsVisible = false;
                    lineItemMeasured.Line.Width = 2;

                    _flowPane.CurveList.Add(lineItemMeasured);
                }

                var pointsModeled = this.Modeled.getPointList(this.SelectedInterval);
                if(pointsModeled != null)
                {
                    modeledAndMeasured.Union(this.CalculateStatistics(pointsModeled, out modeledVolume));
                    LineItem lineItemModeled = new LineItem("Modelled", pointsModeled, Color.DarkRed, SymbolType.None);
                    lineItemModeled.Line.IsAntiAlias = true;
                    lineItemModeled.Symbol.IsVisible = false;
                    lineItemModeled.Line.Width = 2;

                    _flowPane.CurveList.Add(lineItemModeled);
                }

                if (this.Groundwater != null)
				{
					var pointsGroundwater = this.Groundwater.getPointList(this.SelectedInterval);

					if (pointsGroundwater != null)
					{
						modeledAndMeasured.Union(this.CalculateStatistics(pointsGroundwater, out groundwaterVolume));
						LineItem lineItemGroundwater = new LineItem("Groundwater", pointsGroundwater, Color.Blue, SymbolType.None);
						lineItemGroundwater.Line.IsAntiAlias = true;
						lineItemGroundwater.Symbol.IsVisible = false;
						lineItemGroundwater.Line.Width = 2;
						_flowPane.CurveList.Add(lineItemGroundwater);
					}
				}

				// Both panes get the same x range, taken from the union of measured, modeled and
				// groundwater.
				if (modeledAndMeasured != Rect.Empty)
				{
					_rainFallPane.XAxis.Scale.Min = modeledAndMeasured.Left;
					_flowPane.XAxis.Scale.Min = modeledAndMeasured.Left;

					_rainFallPane.XAxis.Scale.Max = modeledAndMeasured.Right;
					_flowPane.XAxis.Scale.Max = modeledAndMeasured.Right;

					// Top is the smallest y and Bottom the largest, as CalculateStatistics builds
					// the rect.
					_flowPane.YAxis.Scale.Min = modeledAndMeasured.Top;
					_flowPane.YAxis.Scale.Max = modeledAndMeasured.Bottom;
					// Each end is pushed out by 5% of its own value: a range of 10 to 100 becomes
					// 9.5 to 105. A minimum of 0, which includeZero gives, stays 0.
					_flowPane.YAxis.Scale.Min -= _flowPane.YAxis.Scale.Min * 0.05;
					_flowPane.YAxis.Scale.Max += _flowPane.YAxis.Scale.Max * 0.05;
				}

				// Padded in the same way; the rainfall axis is reversed, so the larger end is
				// drawn at the bottom.
				if (rainfallData != Rect.Empty)
				{
					_rainFallPane.YAxis.Scale.Min = rainfallData.Top;
					_rainFallPane.YAxis.Scale.Max = rainfallData.Bottom;
					_rainFallPane.YAxis.Scale.Min -= _rainFallPane.YAxis.Scale.Min * 0.05;
					_rainFallPane.YAxis.Scale.Max += _rainFallPane.YAxis.Scale.Max * 0.05;
				}               
			}

            // AxisChange comes after all scale changes so ZedGraph recomputes the layout before
            // the redraw.
            if (updateStatistics)
            {
                UpdateStatistics();
            }
            _zedGraph.AxisChange();
            _zedGraph.Refresh();
        }

        /// <summary>
        /// Writes one "yyyy-MM-dd HH:mm,value" line per point, converting X back from an OLE date.
        /// A null or empty list creates no file.
        /// </summary>
        private void Write2File(FilteredPointList points, string filePath)
        {
            if (points == null || points.Count == 0)
                return;

            using (StreamWriter sw = new StreamWriter(filePath))
            {
                int count = points.Count;
                for (int i = 0; i < count; i++)
                {
                    // For example, X of 43952.5 with Y of 1.2 is written as 2020-05-01 12:00,1.2.
                    sw.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm},{1}", DateTime.FromOADate(points[i].X), points[i].Y));
                }
            }
        }

        #endregion

        #region Statistics Codes

        /// <summary>
        /// Pairs measured and modeled values that share an exact X and computes, over the pairs,
        /// percent difference of the sums, R² and Nash–Sutcliffe efficiency. With no pairs the
        /// means divide by zero and the results come out NaN, which UpdateStatistics shows as
        /// blank.
        /// </summary>
        private void CalculateStatistics(IPointList measured, IPointList modeled, ContinuousOtthymoDataSummaryIntervalType sumType, out double perdiff, out double r2, out double nse, bool ignoreNegativeLevel = false, double xMinLimit = Double.MinValue, double xMaxLimit = Double.MaxValue)
        {
            Hashtable hashTable = new Hashtable();
            DateTime startingDate = DateTime.MinValue;
            DateTime endingDate = DateTime.MaxValue;

            try
            {
                // FromOADate throws for the default limits (±double.MaxValue), so the catch leaves
                // the dates at MinValue and MaxValue and the window is unbounded.
                startingDate = DateTime.FromOADate(xMinLimit);
            }
            catch
            {

            }

            try
            {
                endingDate = DateTime.FromOADate(xMaxLimit);
            }
            catch
            {

            }

            // First pass: each measured point whose whole period fits in the window is stored by X
            // as a PointPair, with X holding the measured value and Y set to MaxValue until a
            // modeled value arrives.
            for (int i = 0; i < measured.Count; i++)
            {
                double measuredValue = measured[i].Y;
                double measuredX = measured[i].X;

                if (measuredValue != Double.MaxValue)
                {
                    bool isValid = false;
                    DateTime measuredDate = DateTime.FromOADate(measuredX);

                    // A day counts only if the day after its date is still within the end limit, a
                    // week needs 7 days, and a month needs its own number of days. Any other
                    // interval matches no case and adds nothing.
                    switch (sumType)
                    {
                        case ContinuousOtthymoDataSummaryIntervalType.Day:
                            isValid = startingDate <= measuredDate && endingDate >= measuredDate.AddDays(1);
                            break;
                        case ContinuousOtthymoDataSummaryIntervalType.Week:
                            isValid = startingDate <= measuredDate && endingDate >= measuredDate.AddDays(7);
                            break;
                        case ContinuousOtthymoDataSummaryIntervalType.Month:
                            isValid = startingDate <= measuredDate && endingDate >= measuredDate.AddDays(DateTime.DaysInMonth(measuredDate.Year, measuredDate.Month));
                            break;
                    }

                    if (isValid)
                    {
                        if (!hashTable.Contains(measuredX))
                        {
                            // Only the first measured value for a given X is kept.
                            var data = new PointPair(measuredValue, Double.MaxValue);
                            hashTable.Add(measuredX, data);
                        }
                    }
                }
            }

            // Second pass: a modeled value fills Y only when a measured point with exactly the
            // same X exists; modeled points without one are ignored.
            for (int i = 0; i < modeled.Count; i++)
            {
                double modeledValue = modeled[i].Y;
                double modeledX = modeled[i].X;

                if (modeledValue != Double.MaxValue && (modeledX >= xMinLimit && modeledX <= xMaxLimit))
                {
                    if (hashTable.ContainsKey(modeledX))
                    {
                        // When ignoreNegativeLevel is set and the config's type converts to 1,
                        // negative measured values get no modeled partner, so they drop out of the
                        // statistics.
                        if (!((Convert.ToInt32(CalibrationConfig.Type) == 1 && ignoreNegativeLevel)
                            && (hashTable[modeledX] as PointPair).X < 0))
                        {
                            (hashTable[modeledX] as PointPair).Y = modeledValue;
                        }
                    }
                }
            }

            int length = 0;
            double meanX = 0;
            double meanY = 0;

            // Only complete pairs count; pairs whose Y is still MaxValue are skipped here and in
            // the sums below.
            foreach (var o in hashTable.Values)
            {
                var p = o as PointPair;
                if (p.Y != Double.MaxValue)
                {
                    length += 1;
                    meanX += p.X;
                    meanY += p.Y;
                }
            }

            meanX = meanX / length;
            meanY = meanY / length;

            double SSxy = 0;
            double SSxyeta = 0;
            double SSetayeta = 0;
            double SSxx = 0;
            double SSetaeta = 0;
            double sumOfOY = 0;
            double sumOfEY = 0;
            double sumOfEX = 0;
            // SSxx and SSetaeta both sum (measured − mean)², so NSE's denominator equals R²'s
            // SSxx.
            foreach (var o in hashTable.Values)
            {
                var p = o as PointPair;
                if (p.Y != Double.MaxValue)
                {
                    SSxy += (p.X - meanX) * (p.Y - meanY);
                    SSxx += Math.Pow(p.X - meanX, 2);
                    SSetayeta += Math.Pow(p.Y - meanY, 2);

                    //nse
                    SSxyeta += Math.Pow(p.X - p.Y, 2);
                    SSetaeta += Math.Pow(p.X - meanX, 2);

                    sumOfEY += p.Y;
                    sumOfEX += p.X;
                    sumOfOY += p.X;

                }
            }

            // R² = Sxy² / (Sxx · Syy). For measured 2, 4 and modeled 3, 5: Sxy = 2, Sxx = 2, Syy =
            // 2, so R² = 1.
            r2 = (SSxy * SSxy) / (SSxx) / (SSetayeta);
            // NSE = 1 − Σ(measured − modeled)² / Σ(measured − mean)²; the same example gives 1 −
            // 2/2 = 0.
            nse = 1 - (SSxyeta) / (SSetaeta);
            // Percent difference of totals, modeled against measured; the example gives (8 − 6)/6
            // × 100 ≈ 33.3.
            perdiff = (sumOfEY - sumOfEX) / (sumOfOY) * 100;
        }

        /// <summary>
        /// Rebuilds both summary tables for x in [minX, maxX], the visible range when called from
        /// zoom or scroll and unbounded otherwise. The table layout depends on the project type,
        /// and other types leave both tables empty.
        /// </summary>
        private void UpdateStatistics(double minX = Double.MinValue, double maxX = Double.MaxValue)
        {
            double outflow = 0;
            double influent = 0;

            // The number format follows the precision setting; a precision of 3 gives "F3", so
            // 12.3456 shows as 12.346.
            var format = "F" + Settings.Singleton.Precision.ToString();

            // Columns are cleared too, because the two project types use different column sets.
            _summaryTable.Rows.Clear();
            _summaryTable.Columns.Clear();
            _summaryTimeSeriesTable.Rows.Clear();
            _summaryTimeSeriesTable.Columns.Clear();

			// Continuous projects get one table of min, max and volume for observed and modeled,
			// with the column captions repeated as its first data row; the time-series table stays
			// empty.
			if (_scenario.Project.Type == ProjectType.ContinuousOtthymo)
			{
				var timeSeries = CalculateStatistics(this.Measured.getPointList(this.SelectedInterval), out outflow, minX, maxX, false);
				var emgaamte = CalculateStatistics(this.Modeled.getPointList(this.SelectedInterval), out influent, minX, maxX, false);

				_summaryTable.Columns.Add("Header");
				_summaryTable.Columns.Add("Min");
				_summaryTable.Columns.Add("Max");
				_summaryTable.Columns.Add("Volume");

				var data = _summaryTable.NewRow();

				data["Header"] = "";
				data["Min"] = "Min";
				data["Max"] = "Max";
				data["Volume"] = "Volume";
				_summaryTable.Rows.Add(data);

				data = _summaryTable.NewRow();
				data["Header"] = "Observed - " + _calibrationConfig.CalibrationData.Name;
				// includeZero is false here, so Top and Bottom are the series' real minimum and
				// maximum. "~" marks a series with no points in range.
				data["Min"] = timeSeries == Rect.Empty ? "~" : timeSeries.Top.ToString(format);
				data["Max"] = timeSeries == Rect.Empty ? "~" : timeSeries.Bottom.ToString(format);
				data["Volume"] = outflow.ToString(format);
				_summaryTable.Rows.Add(data);

				data = _summaryTable.NewRow();
				data["Header"] = "Modeled - " + _calibrationConfig.Glyph.ToString();
				data["Min"] = emgaamte == Rect.Empty ? "~" : emgaamte.Top.ToString(format);
				data["Max"] = emgaamte == Rect.Empty ? "~" : emgaamte.Bottom.ToString(format);
				data["Volume"] = influent.ToString(format);
				_summaryTable.Rows.Add(data);

				data = _summaryTable.NewRow();
				data["Header"] = "% Difference";
				// Modeled relative to observed, as a percent: an observed minimum of 10 and a
				// modeled one of 12 gives 20. "~" is shown when either series is empty or the
				// divisor is zero.
				data["Min"] = (emgaamte == Rect.Empty || timeSeries == Rect.Empty ||
							   timeSeries.Top == 0)
					? "~"
					: ((emgaamte.Top - timeSeries.Top) / timeSeries.Top * 100).ToString(format);
				data["Max"] = (emgaamte == Rect.Empty || timeSeries == Rect.Empty ||
							   timeSeries.Bottom == 0)
					? "~"
					: ((emgaamte.Bottom - timeSeries.Bottom) / timeSeries.Bottom * 100).ToString(format);
				// The volumes come from CalculateStatistics' time integration, so the same percent
				// formula compares the totals.
				data["Volume"] = (emgaamte == Rect.Empty || timeSeries == Rect.Empty || outflow == 0)
					? "~"
					: ((influent - outflow) / outflow * 100).ToString(format);
				_summaryTable.Rows.Add(data);
			}
			else if (_scenario.Project.Type == ProjectType.Calibration_COtthymo)
			{
				// Calibration projects get one fit row each for daily, weekly and monthly
				// averages, whatever interval is selected, and the min/max/volume comparison goes
				// into the second table.
				var r2 = 0.0;
				var perdiff = 0.0;
				var nse = 0.0;

				_summaryTable.Columns.Add("Interval");
				_summaryTable.Columns.Add("Percent Difference (%)");
				_summaryTable.Columns.Add("R2");
				_summaryTable.Columns.Add("NSE");

				// These three calls fill the out variables in turn, so each row must be built
				// right after its own call.
				CalculateStatistics(this.Measured.getPointList(ContinuousOtthymoDataSummaryIntervalType.Day),
					this.Modeled.getPointList(ContinuousOtthymoDataSummaryIntervalType.Day),
					ContinuousOtthymoDataSummaryIntervalType.Day, out perdiff,
					out r2, out nse, false, minX, maxX);

				var dataCalibration = _summaryTable.NewRow();
				dataCalibration["Interval"] = "Average Daily";
				// NaN or infinite results, from no pairs or zero variance, show as an empty cell.
				dataCalibration["Percent Difference (%)"] = double.IsNaN(perdiff) || double.IsInfinity(perdiff) ? "" : perdiff.ToString(format);
				dataCalibration["R2"] = double.IsNaN(r2) || double.IsInfinity(r2) ? "" : r2.ToString(format);
				dataCalibration["NSE"] = double.IsNaN(nse) || double.IsInfinity(nse) ? "" : nse.ToString(format);
				_summaryTable.Rows.Add(dataCalibration);

				CalculateStatistics(this.Measured.getPointList(ContinuousOtthymoDataSummaryIntervalType.Week),
					this.Modeled.getPointList(ContinuousOtthymoDataSummaryIntervalType.Week),
					ContinuousOtthymoDataSummaryIntervalType.Week, out perdiff,
					out r2, out nse, false, minX, maxX);

				dataCalibration = _summaryTable.NewRow();
				dataCalibration["Interval"] = "Average Weekly";
				dataCalibration["Percent Difference (%)"] = double.IsNaN(perdiff) || double.IsInfinity(perdiff) ? "" : perdiff.ToString(format);
				dataCalibration["R2"] = double.IsNaN(r2) || double.IsInfinity(r2) ? "" : r2.ToString(format);
				dataCalibration["NSE"] = double.IsNaN(nse) || double.IsInfinity(nse) ? "" : nse.ToString(format);
				_summaryTable.Rows.Add(dataCalibration);

				CalculateStatistics(this.Measured.getPointList(ContinuousOtthymoDataSummaryIntervalType.Month),
					this.Modeled.getPointList(ContinuousOtthymoDataSummaryIntervalType.Month),
					ContinuousOtthymoDataSummaryIntervalType.Month, out perdiff,
					out r2, out nse, false, minX, maxX);

				dataCalibration = _summaryTable.NewRow();
				dataCalibration["Interval"] = "Average Monthly";
				dataCalibration["Percent Difference (%)"] = double.IsNaN(perdiff) || double.IsInfinity(perdiff) ? "" : perdiff.ToString(format);
				dataCalibration["R2"] = double.IsNaN(r2) || double.IsInfinity(r2) ? "" : r2.ToString(format);
				dataCalibration["NSE"] = double.IsNaN(nse) || double.IsInfinity(nse) ? "" : nse.ToString(format);
				_summaryTable.Rows.Add(dataCalibration);

				// Only this part uses the selected interval, matching what the graph shows.
				var timeSeries = CalculateStatistics(this.Measured.getPointList(this.SelectedInterval), out outflow, minX, maxX, false);
				var emgaamte = CalculateStatistics(this.Modeled.getPointList(this.SelectedInterval), out influent, minX, maxX, false);

				_summaryTimeSeriesTable.Columns.Add("Header");
				_summaryTimeSeriesTable.Columns.Add("Min");
				_summaryTimeSeriesTable.Columns.Add("Max");
				_summaryTimeSeriesTable.Columns.Add("Volume");

				dataCalibration = _summaryTimeSeriesTable.NewRow();
				dataCalibration["Header"] = "Observed - " + _calibrationConfig.CalibrationData.Name;
				dataCalibration["Min"] = timeSeries == Rect.Empty ? "~" : timeSeries.Top.ToString(format);
				dataCalibration["Max"] = timeSeries == Rect.Empty ? "~" : timeSeries.Bottom.ToString(format);
				dataCalibration["Volume"] = outflow.ToString(format);

				_summaryTimeSeriesTable.Rows.Add(dataCalibration);

				dataCalibration = _summaryTimeSeriesTable.NewRow();
				dataCalibration["Header"] = "Modeled - " + _calibrationConfig.Glyph.ToString();
				dataCalibration["Min"] = emgaamte == Rect.Empty ? "~" : emgaamte.Top.ToString(format);
				dataCalibration["Max"] = emgaamte == Rect.Empty ? "~" : emgaamte.Bottom.ToString(format);
				dataCalibration["Volume"] = influent.ToString(format);
				_summaryTimeSeriesTable.Rows.Add(dataCalibration);

				dataCalibration = _summaryTimeSeriesTable.NewRow();
				dataCalibration["Header"] = "% Difference";
				dataCalibration["Min"] = (emgaamte == Rect.Empty || timeSeries == Rect.Empty ||
										   timeSeries.Top == 0)
					? "~"
					: ((emgaamte.Top - timeSeries.Top) / timeSeries.Top * 100).ToString(format);
				dataCalibration["Max"] = (emgaamte == Rect.Empty || timeSeries == Rect.Empty ||
										   timeSeries.Bottom == 0)
					? "~"
					: ((emgaamte.Bottom - timeSeries.Bottom) / timeSeries.Bottom * 100).ToString(format);
				dataCalibration["Volume"] = (emgaamte == Rect.Empty || timeSeries == Rect.Empty || outflow == 0)
					? "~"
					: ((influent - outflow) / outflow * 100).ToString(format);
				_summaryTimeSeriesTable.Rows.Add(dataCalibration);
			}

            // ItemsSource is cleared first because assigning the same DefaultView again would not
            // be a change, so the grid would not regenerate its columns after they were rebuilt.
            _datagrid.ItemsSource = null;
            _datagrid.ItemsSource = _summaryTable.DefaultView;

            _datagrid_timeSeriesSummary.ItemsSource = null;
            _datagrid_timeSeriesSummary.ItemsSource = _summaryTimeSeriesTable.DefaultView;
        }

        #endregion

        #region WPF Form Event Codes

        private void Window_Closed(object sender, EventArgs e)
        {
            //Remove windows forms control from the host before disposing it.
            _wfhChart.Child = null;
            _wfhChart.Dispose();

            //Dispose all the user controls you've added.
            _zedGraph.Dispose();
            // A garbage collection is forced once the chart controls have been disposed.
            GC.Collect();
        }

        #endregion

		#region Set Property

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged for the window's bindings; with no subscribers it does nothing.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				System.ComponentModel.PropertyChangedEventArgs e = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
				PropertyChanged(this, e);
			}
		}

		#endregion

		#region Double Range Zooming

		/// <summary>
		/// Recomputes the statistics for the newly visible x range and changes the flow pane's date
		/// format. A smaller maximum than at the last zoom gives a format with the time of day, a
		/// larger one gives the day with the year, and an equal one gives only day and month.
		/// </summary>
		private void zedGraph_ZoomEvent(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
		{
			this.UpdateStatistics(this._zedGraph.GraphPane.XAxis.Scale.Min, this._zedGraph.GraphPane.XAxis.Scale.Max);

			double newMax = this._flowPane.XAxis.Scale.Max;

			// _oldMax starts at 0, so the first zoom always takes the larger-maximum branch.
			if (this._oldMax > newMax)
				this._flowPane.XAxis.Scale.Format = "dd - MMM - yy: HH: mm: ss";
			else if (this._oldMax < newMax)
				this._flowPane.XAxis.Scale.Format = "d-MMM-yy";
			else
				this._flowPane.XAxis.Scale.Format = "d-MMM";

			this._oldMax = newMax;
		}

		/// <summary>
		/// Scrolling changes the visible range without a zoom event, so statistics are recomputed
		/// here too.
		/// </summary>
		private void _zedGraph_ScrollEvent(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			this.UpdateStatistics(this._zedGraph.GraphPane.XAxis.Scale.Min, this._zedGraph.GraphPane.XAxis.Scale.Max);
		}
		#endregion

		#region Help Codes

		private void _datagrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			if ((string)e.Column.Header == "Interval")
			{
				System.Windows.Style headerStyle = new System.Windows.Style(typeof(DataGridColumnHeader));
				headerStyle.Setters.Add(new System.Windows.Setter(ToolTipService.ToolTipProperty, "The Time Period used to summarize the data"));
				e.Column.HeaderStyle = headerStyle;
			}

			if ((string)e.Column.Header == "Percent Difference (%)")
			{
				System.Windows.Style headerStyle = new System.Windows.Style(typeof(DataGridColumnHeader));
				headerStyle.Setters.Add(new System.Windows.Setter(ToolTipService.ToolTipProperty, "Percent Difference (%)"));
				e.Column.HeaderStyle = headerStyle;
			}

			if ((string)e.Column.Header == "R2")
			{
				System.Windows.Style headerStyle = new System.Windows.Style(typeof(DataGridColumnHeader));
				headerStyle.Setters.Add(new System.Windows.Setter(ToolTipService.ToolTipProperty, "Cofficent of determination"));
				e.Column.HeaderStyle = headerStyle;
			}

			if ((string)e.Column.Header == "NSE")
			{
				System.Windows.Style headerStyle = new System.Windows.Style(typeof(DataGridColumnHeader));
				headerStyle.Setters.Add(new System.Windows.Setter(ToolTipService.ToolTipProperty, "Nash-Sutcliffe Efficiency"));
				e.Column.HeaderStyle = headerStyle;
			}
		}

		#endregion

		#region Summary Data Class

		/// <summary>
		/// Wraps one time series and lazily derives and caches its daily, weekly and monthly
		/// summaries, each both as values and as a ZedGraph point list. The summary type chooses
		/// summing or averaging, and nothing can reset a cache, so a new series needs a new
		/// instance.
		/// </summary>
		public class SummaryData
		{
			/// <summary>
			/// The interval caches stay null until first asked for and are then reused; the
			/// original series is never copied.
			/// </summary>
			private IEnumerable<IDateTimeValue> _original;
			private IEnumerable<IDateTimeValue> _daily;
			private IEnumerable<IDateTimeValue> _weekly;
			private IEnumerable<IDateTimeValue> _monthly;

			/// <summary>
			/// Point-list caches match the value caches one to one, with X as an OLE date and Y as
			/// the value.
			/// </summary>
			private FilteredPointList _originalList;
			private FilteredPointList _dailyList;
			private FilteredPointList _weeklyList;
			private FilteredPointList _monthlyList;
			private ContinouOtthymoDataSummaryType _summaryType = ContinouOtthymoDataSummaryType.Average;

			/// <summary>
			/// Maps an interval to its cached point list; an interval outside the four cases
			/// returns null, which RefreshGraph checks before plotting.
			/// </summary>
			public FilteredPointList getPointList(ContinuousOtthymoDataSummaryIntervalType summaryType)
			{
				switch (summaryType)
				{
					case ContinuousOtthymoDataSummaryIntervalType.Original:
						return this.OriginalList;
					case ContinuousOtthymoDataSummaryIntervalType.Day:
						return this.DailyList;
					case ContinuousOtthymoDataSummaryIntervalType.Week:
						return this.WeeklyList;
					case ContinuousOtthymoDataSummaryIntervalType.Month:
						return this.MonthlyList;
				}

				// Same null result as getPointList for an unknown interval.
				return null;
			}

			public IEnumerable<IDateTimeValue> getData(ContinuousOtthymoDataSummaryIntervalType summaryType)
			{
				switch (summaryType)
				{
					case ContinuousOtthymoDataSummaryIntervalType.Original:
						return this.Original;
					case ContinuousOtthymoDataSummaryIntervalType.Day:
						return this.Daily;
					case ContinuousOtthymoDataSummaryIntervalType.Week:
						return this.Weekly;
					case ContinuousOtthymoDataSummaryIntervalType.Month:
						return this.Monthly;
				}

				return null;
			}


			private IEnumerable<IDateTimeValue> Original
			{
				get
				{
					return _original;
				}
			}

			/// <summary>
			/// The daily, weekly and monthly summaries are computed only when first requested, from
			/// the original series with the instance's summary type.
			/// </summary>
			private IEnumerable<IDateTimeValue> Daily
			{
				get
				{
					if (_daily == null)
					{
						// With no original series the summary stays null and is tried again on the
						// next access.
						if (Original != null)
						{
							_daily = Original.YearMonthDaySummary(_summaryType);

						}
					}
					return _daily;
				}
			}

			private IEnumerable<IDateTimeValue> Weekly
			{
				get
				{
					if (_weekly == null)
					{
						if (Original != null)
						{
							_weekly = Original.YearWeekSummary(_summaryType);
						}
					}
					return _weekly;
				}
			}

			private IEnumerable<IDateTimeValue> Monthly
			{
				get
				{
					if (_monthly == null)
					{
						if (Original != null)
						{
							_monthly = Original.YearMonthSummary(_summaryType);
						}
					}
					return _monthly;
				}
			}

			/// <summary>
			/// Each list is built from its value series on first use and reused afterwards.
			/// </summary>
			private FilteredPointList OriginalList
			{
				get
				{
					if (_originalList == null)
					{
						_originalList = generatePointListFromData(Original);
					}
					return _originalList;
				}
			}

			private FilteredPointList DailyList
			{
				get
				{
					if (_dailyList == null)
					{
						_dailyList = generatePointListFromData(Daily);
					}
					return _dailyList;
				}
			}

			private FilteredPointList WeeklyList
			{
				get
				{
					if (_weeklyList == null)
					{

						_weeklyList = generatePointListFromData(Weekly);
					}
					return _weeklyList;
				}
			}


			private FilteredPointList MonthlyList
			{
				get
				{
					if (_monthlyList == null)
					{
						_monthlyList = generatePointListFromData(Monthly);
					}
					return _monthlyList;
				}
			}

			/// <summary>
			/// Copies the series into parallel arrays of OLE dates and values; the input is
			/// enumerated to count it before it is read, so it must yield the same items each time.
			/// </summary>
			private FilteredPointList generatePointListFromData(IEnumerable<IDateTimeValue> data)
			{
				double[] dateValues = new double[data.Count()];
				double[] dataValues = new double[data.Count()];
				var i = 0;

				foreach (var d in data)
				{
					// ToOADate gives days as a double, the X unit of the date axes and of
					// CalculateStatistics.
					dateValues[i] = d.DateTime.ToOADate();
					dataValues[i] = d.Value;
					i++;
				}

				return new FilteredPointList(dateValues, dataValues);
			}

			/// <summary>
			/// Only stores the inputs; all summaries and point lists are built later on demand.
			/// </summary>
			public SummaryData(IEnumerable<IDateTimeValue> original, ContinouOtthymoDataSummaryType summaryType)
			{
				this._original = original;
				this._summaryType = summaryType;
			}
		}

		#endregion
	}
}
