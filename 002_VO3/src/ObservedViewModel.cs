/*
 * Drives a calibration pane that plots rainfall above flow for one CalibrationConfig of the active
 * scenario and tabulates how the modeled series compares with the measured one. InitializeZedGraph
 * must run before anything is drawn: it builds the rainfall and flow panes that RefreshGraph
 * fills, and until then RefreshGraph only picks a default config. RefreshGraph clears both panes,
 * then loads rainfall from the subcatchment result or the hyetograph, measured points from the
 * calibration data and modeled points from the simulation run. It then scales the axes and calls
 * UpdateStatistics. The measured and modeled point lists are kept in fields so UpdateStatistics
 * can recompute min, max and volume for SWMM projects, or R2 and NSE for continuous projects, over
 * another X range. Next and Previous commands step through the scenario's configs with
 * wrap-around, and a change of the main view model's current scenario resets the selection to that
 * scenario's first config.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VALRENO.Common;
using ThirdParty.Controls;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.SWMM;
using VO3.Properties;
using ZedGraph;

namespace VO3
{
    public class ObservedViewModel : PaneViewModel
    {
        #region Fields

        /// <summary>
        /// The config being shown. RefreshGraph and the scenario handler assign this field
        /// directly, whereas the property setter also redraws.
        /// </summary>
        CalibrationConfig _calibrationConfig;

        /// <summary>
        /// Bound view of the table built by UpdateStatistics; it is set to null at the start of
        /// each refresh.
        /// </summary>
        DataView _statisticsTable;

        /// <summary>
        /// Measured and modeled series from the last refresh, reset to null at its start.
        /// UpdateStatistics reads them, so its figures fall back to "~" or zero until a refresh has
        /// loaded them.
        /// </summary>
        FilteredPointList _measuredPoints;
        FilteredPointList _modeledPoints;
        RelayCommand _nextCommand;
        
        RelayCommand _previousCommand;

        /// <summary>
        /// Set only by InitializeZedGraph; RefreshGraph draws nothing while either pane is null.
        /// </summary>
        ZedGraph.ZedGraphControl _zedGraph;
        GraphPane _rainFallPane;
        GraphPane _flowPane;

        #endregion
        #region Constructors

        /// <summary>
        /// No panes exist yet at construction, so the RefreshGraph call here only selects the
        /// scenario's first config, if there is one.
        /// </summary>
        public ObservedViewModel()
        {
            Title = Resources.OBSERVEDVIEWMODEL_TITLE;
            IconSource = new Uri("/VO;component/images/DiagramDesigner/16x16/calibration.png", UriKind.RelativeOrAbsolute);
            VO3MainViewModel.Singleton.ObservedViewModel = this;
            RefreshGraph();
            VO3MainViewModel.Singleton.PropertyChanged += VO3MainViewModel_PropertyChanged;
        }

        #endregion

        #region Properties

        public CalibrationConfig CalibrationConfig
        {
            get { return _calibrationConfig; }
            // Every assignment redraws, even when the same config is set again, because the setter
            // does not compare values.
            set
            {
                _calibrationConfig = value;
                OnPropertyChanged("CalibrationConfig");
                RefreshGraph();
            }
        }

        public DataView StatisticsTable
        {
            get { return _statisticsTable; }
            set
            {
                _statisticsTable = value;
                OnPropertyChanged("StatisticsTable");
            }
        }
        public ICommand NextCommand
        {
            get
            {
                // Built once on first access; the command is enabled only while the active
                // scenario has at least one config.
                return _nextCommand ??
                       (_nextCommand = new RelayCommand(
                                                    param => { NextExecute(); },
                                                    param => Scenario.ActiveScenario.CalibrationConfig.Count > 0));
            }
        }

        private void NextExecute()
        {
            try
            {
                int indexOfCurrent = Scenario.ActiveScenario.CalibrationConfig.IndexOf(CalibrationConfig);

                // Moves forward with wrap-around: with 3 configs and the current one at index 2, 2
                // + 1 equals the count, so index 0 is chosen. Assigning the property redraws the
                // graph.
                CalibrationConfig = indexOfCurrent + 1 ==
                    Scenario.ActiveScenario.CalibrationConfig.Count
                                        ? Scenario.ActiveScenario.CalibrationConfig[0]
                                        : Scenario.ActiveScenario.CalibrationConfig[indexOfCurrent + 1];
                
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                
            }
        }

        public ICommand PreviousCommand
        {
            get
            {
                return _previousCommand ??
                       (_previousCommand = new RelayCommand(
                           param => { PreviousExecute(); },
                           param => Scenario.ActiveScenario.CalibrationConfig.Count > 0));
            }
        }

        private void PreviousExecute()
        {
            try
            {
                int indexOfCurrent = Scenario.ActiveScenario.CalibrationConfig.IndexOf(CalibrationConfig);
                // Moves backward with wrap-around: from index 0 with 3 configs it picks index 2,
                // otherwise the index just before the current one.
                CalibrationConfig = indexOfCurrent == 0
                                        ? Scenario.ActiveScenario.CalibrationConfig
                                                  [Scenario.ActiveScenario.CalibrationConfig.Count - 1]
                                        : Scenario.ActiveScenario.CalibrationConfig[indexOfCurrent - 1];
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Redraws both panes from _calibrationConfig and rebuilds the statistics. It needs
        /// InitializeZedGraph to have run; otherwise it stops after choosing a default config.
        /// </summary>
        public void RefreshGraph()
        {
            if (Scenario.ActiveScenario == null) return;
            // Writing the field rather than the property avoids the setter calling RefreshGraph
            // again from inside this call.
            if (_calibrationConfig == null && Scenario.ActiveScenario.CalibrationConfig.Count > 0)
            {
                _calibrationConfig = Scenario.ActiveScenario.CalibrationConfig.First();
                OnPropertyChanged("CalibrationConfig"); 
            }

            if (_rainFallPane == null || _flowPane == null) return;
            //Clear curves
            _rainFallPane.CurveList.Clear();
            _flowPane.CurveList.Clear();
            
            //Clear statistics
            StatisticsTable = null;
            _measuredPoints = null;
            _modeledPoints = null;

            // Without a config or a simulation run, the panes stay cleared and no statistics table
            // is set.
            if (_calibrationConfig == null || _calibrationConfig.SimulationRun == null) return;
            
            FilteredPointList rainInPointList = null;
            double[] rainInXValues = null, rainInYValues = null;
            Rect rainInRect = Rect.Empty;
            Rect flowRect = Rect.Empty;

            double measuredFlowVolume = 0, modeledFlowVolume = 0;
            double flowTotalVolume = 0;
            
            // SWMM and continuous scenarios label the flow axis with the converted name of the
            // config's result type; other scenarios use a fixed label.
            _flowPane.YAxis.Title.Text = Scenario.ActiveScenario is ScenarioSWMM || Scenario.ActiveScenario is ScenarioContinuousOtthymo
                                                    ? VALRENO.ResourceEnumConverter.ConvertToString(_calibrationConfig.Type)
                                                    : "Flow";
            try
            {
                //Setup rainIn graph
                if (_calibrationConfig.Subcatchment != null)
                {
                    // A subcatchment takes priority. Its rainfall result is read from the run with
                    // child index 0 and the config's time offset, and the hyetograph is used only
                    // when no subcatchment is set.
                    _calibrationConfig.SimulationRun.GetDataResult(_calibrationConfig.Subcatchment, SubcatchmentFields.Rainfall, 0, _calibrationConfig.DateTimeOffset,
                                                                    out rainInXValues, out rainInYValues);
                    
                }
                else if (_calibrationConfig.Hyetograph != null)
                {
                    // The hyetograph window starts at the first measured time with no upper bound,
                    // except for a continuous run, whose analysis start and end replace both.
                    DateTime startTime = _calibrationConfig.CalibrationData.Collection.FirstOrDefault().DateTime;
                    DateTime endTime = DateTime.MaxValue;
                    if (_calibrationConfig.SimulationRun is RunGroupContinuousOtthymo)
                    {
                        startTime = (_calibrationConfig.SimulationRun as RunGroupContinuousOtthymo).StartAnalysisOn;
                        endTime = (_calibrationConfig.SimulationRun as RunGroupContinuousOtthymo).EndAnalysisOn;
                    }
                    
                    _calibrationConfig.Hyetograph.GetDataValuesXY(startTime, endTime, out rainInXValues, out rainInYValues);
                }



                if (rainInXValues != null && rainInYValues != null)
                {
                    rainInPointList = new FilteredPointList(rainInXValues, rainInYValues);

                    // Rainfall bounds are computed with zero included, so positive rainfall gives
                    // an axis that starts at zero.
                    rainInRect = CalculateStatistics(rainInPointList, out flowTotalVolume);

                    var rainInBarItem = new BarItem("Precipitation", rainInPointList, System.Drawing.Color.Blue);
                    rainInBarItem.Bar.Fill = new Fill(System.Drawing.Color.Blue);
                    _rainFallPane.CurveList.Add(rainInBarItem);
                } 
                

                //Setup measured graph
                GetMeasuredData(out rainInXValues, out rainInYValues);
                // GetMeasuredData reuses the rainfall arrays as outputs, so from here on they hold
                // measured values and then modeled values.
                if (rainInXValues != null && rainInYValues != null)
                {
                    _measuredPoints = new FilteredPointList(rainInXValues, rainInYValues);

                    // Union grows flowRect to cover both the measured and modeled bounds. A Union
                    // with Rect.Empty simply takes the other rect, so either series alone still
                    // sets the axes.
                    flowRect.Union(CalculateStatistics(_measuredPoints, out measuredFlowVolume));


                    LineItem measuredLineItem = new LineItem("Measured", _measuredPoints, System.Drawing.Color.Green, SymbolType.None)
                                                    {
                                                        Line = {IsAntiAlias = true, Width = 2},
                                                        Symbol = {IsVisible = false}
                                                    };
                    _flowPane.CurveList.Add(measuredLineItem);
                }

                //Draw modeled results
                _calibrationConfig.SimulationRun.GetDataResult(_calibrationConfig.Glyph, _calibrationConfig.Type,
                                                               _calibrationConfig.ChildIndex,
                                                               _calibrationConfig.DateTimeOffset,
                                                               out rainInXValues, out rainInYValues);
                // The modeled series comes from the config's glyph, result type and child index,
                // shifted by the same time offset.
                if (rainInXValues != null && rainInYValues != null)
                {
                    _modeledPoints = new FilteredPointList(rainInXValues, rainInYValues);

                    flowRect.Union(CalculateStatistics(_modeledPoints, out modeledFlowVolume));

                    LineItem modeledLineItem = new LineItem("Modeled", _modeledPoints, System.Drawing.Color.DarkRed, SymbolType.None)
                                                   {
                                                       Line = {IsAntiAlias = true, Width = 2},
                                                       Symbol = {IsVisible = false}
                                                   };
                    _flowPane.CurveList.Add(modeledLineItem);
                }

                // Both panes take the X range of the flow data. In a Rect built from two points,
                // Top is the smaller Y and Bottom the larger, so they serve as min and max.
                if (flowRect != Rect.Empty)
                {
                    _rainFallPane.XAxis.Scale.Min = flowRect.Left;
                    _flowPane.XAxis.Scale.Min = flowRect.Left;
                    _rainFallPane.XAxis.Scale.Max = flowRect.Right;
                    _flowPane.XAxis.Scale.Max = flowRect.Right;
                    _flowPane.YAxis.Scale.Min = flowRect.Top;
                    _flowPane.YAxis.Scale.Max = flowRect.Bottom;

                    // Pads each bound by 5% of its own value: a range of 0 to 20 becomes 0 to 21,
                    // a minimum of -10 moves to -10.5, and a zero minimum is not padded.
                    _flowPane.YAxis.Scale.Min -= _flowPane.YAxis.Scale.Min*.05;
                    _flowPane.YAxis.Scale.Max += _flowPane.YAxis.Scale.Max*.05;

                }
                if (rainInRect != Rect.Empty)
                {
                    // The rainfall Y range comes from its own bounds, which include zero.
                    _rainFallPane.YAxis.Scale.Min = rainInRect.Top;
                    _rainFallPane.YAxis.Scale.Max = rainInRect.Bottom;

                    _rainFallPane.YAxis.Scale.Min -= _rainFallPane.YAxis.Scale.Min * .05;
                    _rainFallPane.YAxis.Scale.Max += _rainFallPane.YAxis.Scale.Max * .05;
                }


                //Set statistics
                UpdateStatistics();
                // AxisChange makes ZedGraph recompute the axis layout for the new scales before
                // the control repaints.
                _zedGraph.AxisChange();
                _zedGraph.Refresh();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                
            }
        }
        /// <summary>
        /// Pairs measured and modeled points whose X values are exactly equal, and returns the
        /// squared correlation (r2) and Nash–Sutcliffe efficiency (nse) of those pairs. Both are 0
        /// when either series is null.
        /// </summary>
        private void CalculateStatistics(IPointList measured, IPointList modeled, out double r2, out double nse, double xMinLimit = Double.MinValue, double xMaxLimit = Double.MaxValue)
        {
            //Use Hashtables to find matching values and then do statistics. Prevent duplicate Time Keys.
            r2 = 0;
            nse = 0;

            if (measured == null || modeled == null) return;

            // Keys are measured times. Each value holds the measured value in X and
            // double.MaxValue in Y until a modeled value at the same time fills it.
            Hashtable valuesTable = new Hashtable();
            double valueMeasured, valueModeled, timeMeasured,  timeModeled;
            for (int i = 0; i < measured.Count; i++)
            {
                valueMeasured = measured[i].Y;
                timeMeasured = measured[i].X;

                // A Y of double.MaxValue marks a missing point and is skipped, as are times
                // outside the limits. A repeated measured time makes Hashtable.Add throw, and the
                // exception leaves this method.
                if (valueMeasured != double.MaxValue && timeMeasured >= xMinLimit && timeMeasured <= xMaxLimit)
                    valuesTable.Add(timeMeasured, new PointPair(valueMeasured, double.MaxValue));
            }

            for (int i = 0; i < modeled.Count; i++)
            {
                valueModeled = modeled[i].Y;
                timeModeled = modeled[i].X;
                // Only a modeled time that matches a stored measured time exactly, as a double, is
                // used; a later modeled point at the same time overwrites an earlier one.
                if (valueModeled != double.MaxValue && timeModeled >= xMinLimit && timeModeled <= xMaxLimit && valuesTable.ContainsKey(timeModeled))
                    (valuesTable[timeModeled] as PointPair).Y = valueModeled;
            }

            int pairsCount = 0;
            double xPairsSum = 0, yPairsSum = 0;
            double combinedSum = 0;
            double sumSquaredUnitsDifferencesFromMeanX = 0, sumSquaredUnitsDifferencesFromMeanY = 0;
            double sumSquaredDifferences = 0, sumSquaredUnitsDifferencesFromMean = 0;

            foreach (PointPair pp in valuesTable.Values)
            {

                // Measured points with no modeled match still hold double.MaxValue in Y and are
                // left out of every sum.
                if (pp.Y == double.MaxValue) continue;

                pairsCount++;
                xPairsSum += pp.X;
                yPairsSum += pp.Y;
            }
            // Turns the sums into means over the matched pairs. With no pairs, both means become
            // NaN (0/0), and so do r2 and nse.
            xPairsSum /= pairsCount;
            yPairsSum /= pairsCount;

            //Calculate local statistics

            foreach (PointPair pp in valuesTable.Values)
            {
                if (pp.Y == double.MaxValue) continue;

                // Sum of the products of deviations from the two means, which is the numerator of
                // the correlation before squaring.
                combinedSum +=  (pp.X - xPairsSum) * //Measured - Avg Measured
                                (pp.Y - yPairsSum); //Modled - Avg Modeled

                
                sumSquaredUnitsDifferencesFromMeanX += Math.Pow(pp.X - xPairsSum, 2);
                sumSquaredUnitsDifferencesFromMeanY += Math.Pow(pp.Y - yPairsSum, 2);

                
                // Squared error of modeled against measured is the NSE numerator; the sum on the
                // next line, measured deviations squared, is its denominator.
                sumSquaredDifferences += Math.Pow(pp.X - pp.Y, 2); //Measured - Modeled

                sumSquaredUnitsDifferencesFromMean += Math.Pow(pp.X - xPairsSum, 2);

                
            }

            // Example: measured 1, 2, 3 and modeled 1, 2, 4 give means 2 and 7/3, a combined sum
            // of 3 and squared-deviation sums of 2 and 14/3. So r2 = 9 / 2 / (14/3) = 27/28, about
            // 0.96.
            r2 = (combinedSum*combinedSum) / sumSquaredUnitsDifferencesFromMeanX / sumSquaredUnitsDifferencesFromMeanY;
            
            // Same example: the squared errors sum to 1 against 2 for the measured deviations, so
            // nse = 1 - 1/2 = 0.5. A value of 1 is a perfect match, and values can fall below 0.
            nse = 1 - (sumSquaredDifferences/sumSquaredUnitsDifferencesFromMean);
        }

        /// <summary>
        /// Rebuilds StatisticsTable from the stored measured and modeled series, counting only
        /// points whose X lies between minX and maxX. The columns depend on the active project's
        /// type, and other project types get an empty table.
        /// </summary>
        public void UpdateStatistics(double minX = Double.MinValue, double maxX = Double.MaxValue)
        {
            double measuredFlowVolume = 0;
            double modeledFlowVolume = 0;
            // Fixed-point format with the configured number of decimals: a precision of 2 gives
            // "F2", so 3.14159 shows as 3.14.
            string format = "F" + Settings.Singleton.Precision;
            //Update statistics table
            DataTable statisticsTable = new DataTable();
            statisticsTable.Rows.Clear();
            statisticsTable.Columns.Clear();

            if (Project.ActiveProject.Type == ProjectType.SWMM)
            {
                // includeZero is false here, so Min reports the data's own minimum rather than
                // zero.
                Rect measuredRect = CalculateStatistics(_measuredPoints, out measuredFlowVolume, minX, maxX, false);
                Rect modeledRect = CalculateStatistics(_modeledPoints, out modeledFlowVolume, minX, maxX, false);

                statisticsTable.Columns.Add("Header");
                statisticsTable.Columns.Add("Min");
                statisticsTable.Columns.Add("Max");
                statisticsTable.Columns.Add("Volume");

                // The first row repeats the column labels as data. All cells are strings, so "~"
                // can stand in for values that cannot be computed.
                DataRow row = statisticsTable.NewRow();
                row["Header"] = "";
                row["Min"] = "Min";
                row["Max"] = "Max";
                row["Volume"] = "Volume";
                statisticsTable.Rows.Add(row);

                row = statisticsTable.NewRow();
                row["Header"] = "Observed - " + _calibrationConfig.CalibrationData.Name;
                row["Min"] = measuredRect == Rect.Empty ? "~" : measuredRect.Top.ToString(format);
                row["Max"] = measuredRect == Rect.Empty ? "~" : measuredRect.Bottom.ToString(format);
                row["Volume"] = measuredFlowVolume.ToString(format);
                statisticsTable.Rows.Add(row);

                row = statisticsTable.NewRow();
                row["Header"] = "Modeled - " + _calibrationConfig.Glyph;
                row["Min"] = modeledRect == Rect.Empty ? "~" : modeledRect.Top.ToString(format);
                row["Max"] = modeledRect == Rect.Empty ? "~" : modeledRect.Bottom.ToString(format);
                row["Volume"] = modeledFlowVolume.ToString(format);
                statisticsTable.Rows.Add(row);

                row = statisticsTable.NewRow();
                row["Header"] = "% Difference";
                // Percent difference is taken relative to measured: measured 200 and modeled 250
                // give (250 - 200) / 200 * 100 = 25. "~" appears when either series has no kept
                // points or the measured figure is zero.
                row["Min"] = modeledRect == Rect.Empty || measuredRect == Rect.Empty || measuredRect.Top == 0 ? "~" : ((modeledRect.Top - measuredRect.Top) / measuredRect.Top * 100).ToString(format);
                row["Max"] = modeledRect == Rect.Empty || measuredRect == Rect.Empty || measuredRect.Bottom == 0 ? "~" : ((modeledRect.Bottom - measuredRect.Bottom) / measuredRect.Bottom * 100).ToString(format);
                row["Volume"] = modeledRect == Rect.Empty || measuredRect == Rect.Empty || measuredFlowVolume == 0 ? "~" : ((modeledFlowVolume - measuredFlowVolume) / measuredFlowVolume * 100).ToString(format);
                statisticsTable.Rows.Add(row);
            }
            else if (Project.ActiveProject.Type == ProjectType.ContinuousOtthymo)
            {
                // Continuous projects show only r2 and nse, again with a label row first.
                double r2 = 0, nse = 0;
                CalculateStatistics(_measuredPoints, _modeledPoints, out r2, out nse, minX, maxX);
                statisticsTable.Columns.Add("R2");
                statisticsTable.Columns.Add("NSE");


                DataRow row = statisticsTable.NewRow();
                row["R2"] = "R2";
                row["NSE"] = "NSE";
                statisticsTable.Rows.Add(row);

                row = statisticsTable.NewRow();
                row["R2"] = r2.ToString(format);
                row["NSE"] = nse.ToString(format);
                statisticsTable.Rows.Add(row);
            }

            // Setting the property raises the change notification that refreshes the bound table.
            StatisticsTable = statisticsTable.DefaultView;
        }
        /// <summary>
        /// Returns the bounding rect of the kept points, with X as time and Y as value, and their
        /// volume through the out parameter. Missing (double.MaxValue) values and X outside the
        /// limits are skipped.
        /// </summary>
        private Rect CalculateStatistics(IPointList points, out double volume, double xMinLimit = Double.MinValue, double xMaxLimit = Double.MaxValue, bool includeZero = true)
        {
            // With includeZero, value bounds start at zero, so zero is always within the range, as
            // the axes want. Without it, all-positive data reports its own minimum.
            double minValue = includeZero ? 0 : double.MaxValue, maxValue = includeZero ? 0 : double.MinValue;
            double minTime = double.MaxValue, maxTime = double.MinValue;
            volume = 0;
            Rect rect = Rect.Empty;

            // DateTime.MinValue marks that no point has been kept yet, so the first kept point
            // adds no volume.
            DateTime previousTime = DateTime.MinValue;

            try
            {
                if (points != null)
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        double valueMeasured = points[i].Y;
                        double timeMeasured = points[i].X;
                        if (valueMeasured != double.MaxValue && timeMeasured >= xMinLimit && timeMeasured <= xMaxLimit)
                        {
                            minTime = Math.Min(timeMeasured, minTime);
                            maxTime = Math.Max(timeMeasured, maxTime);
                            minValue = Math.Min(minValue, valueMeasured);
                            maxValue = Math.Max(maxValue, valueMeasured);

                            // X values are OLE Automation dates in days; converting them lets each
                            // interval be taken in seconds.
                            DateTime currentTime = DateTime.FromOADate(timeMeasured);
                            if (previousTime != DateTime.MinValue)
                            {
                                // Adds each kept point's value times the seconds since the
                                // previous kept point: values 1, 2, 4 at 5-minute steps give 2*300
                                // + 4*300 = 1800. A skipped point widens the next interval instead
                                // of breaking it.
                                volume = volume + valueMeasured * (currentTime - previousTime).TotalSeconds;
                            }
                            previousTime = currentTime;
                        }
                    }

                    // With no kept points the rect stays empty, so "~" is shown.
                    if (minTime <= maxTime)
                        rect = new Rect(new Point(minTime, minValue), new Point(maxTime, maxValue));
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and the method returns Rect.Empty with whatever volume
                // had been summed so far.
                Logger.Log.Debug(ex);
                
            }

            return rect;
        }

        /// <summary>
        /// Copies the calibration data into parallel arrays, with times as OLE Automation dates and
        /// values as given. If reading the data fails before the arrays are made, both stay null
        /// and RefreshGraph draws no measured curve.
        /// </summary>
        private void GetMeasuredData(out double[] x, out double[] y)
        {
            x = null;
            y = null;
            try
            {
                x = new double[_calibrationConfig.CalibrationData.Collection.Count];
                y = new double[_calibrationConfig.CalibrationData.Collection.Count];
                int valueIndex = 0;
                foreach (var data in _calibrationConfig.CalibrationData.Collection)
                {
                    x[valueIndex] = data.DateTime.ToOADate();
                    y[valueIndex] = data.Value;
                    valueIndex++;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                
            }
        }


        /// <summary>
        /// Takes the control, then builds the rainfall and flow panes and lays them out; a null
        /// control changes nothing. RefreshGraph draws only after this has run, and this method
        /// does not redraw on its own.
        /// </summary>
        public void InitializeZedGraph(ZedGraphControl z)
        {
            if (z == null) return;

            _zedGraph = z;
            MasterPane pane = _zedGraph.MasterPane;
            pane.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.White, 0.0f);
            pane.Title.IsVisible = true;
            
            pane.IsFontsScaled = false;
            pane.Margin.All = 5;
            pane.InnerPaneGap = 0;


            _rainFallPane = new GraphPane(new System.Drawing.Rectangle(0, 0, 0, 0), string.Empty, string.Empty, string.Empty);
            _flowPane = new GraphPane(new System.Drawing.Rectangle(0, 0, 0, 0), string.Empty, string.Empty, string.Empty);

            // Setup pane defaults
            SetupDefaultGraphPane(_rainFallPane);
            SetupDefaultGraphPane(_flowPane);

            // Precipitation stuff
            _rainFallPane.YAxis.Scale.IsReverse = true; 

            // Remove Title from x-Axis
            _rainFallPane.XAxis.Title.IsVisible = false;

            // Remove Legend from graph
            _rainFallPane.Legend.IsVisible = false;
            _flowPane.Legend.IsVisible = false;

            // The rainfall Y axis is reversed above, so its bars hang down from the top of the
            // upper pane.
            _rainFallPane.YAxis.Title.Text = "Rainfall";
            _rainFallPane.YAxis.MinSpace = 50;
            _flowPane.YAxis.MinSpace = 50;

            // Existing panes are removed so that only these two remain, in the order rainfall then
            // flow.
            pane.PaneList.Clear();
            pane.Add(_rainFallPane);
            pane.Add(_flowPane);

            using (System.Drawing.Graphics gfx = _zedGraph.CreateGraphics())
            {
                _zedGraph.MasterPane.SetLayout(
                    gfx,
                    PaneLayout.SingleColumn);

                // Two rows of one pane each, sized 1:3, so rainfall takes a quarter of the height
                // and flow three quarters.
                _zedGraph.MasterPane.SetLayout(
               gfx,
               true,
               new int[] { 1, 1 },
               new float[] { 1, 3 });


                _zedGraph.IsAutoScrollRange = true;
                _zedGraph.IsShowHScrollBar = true;
                _zedGraph.IsShowVScrollBar = true;
                // Zooming or scrolling one pane moves the other's X axis too, and zoom is
                // horizontal only, which keeps the two time axes aligned.
                _zedGraph.IsSynchronizeXAxes = true;
                _zedGraph.IsEnableVZoom = false;
            }
            
            
            
            _zedGraph.AxisChange();
        }


        /// <summary>
        /// Applies the shared look to a pane: a date X axis for OLE Automation date values, size-10
        /// axis titles, grids, margins, and overlay bars with no gaps. InitializeZedGraph then
        /// adjusts the legends and titles.
        /// </summary>
        private void SetupDefaultGraphPane(GraphPane pane)
        {
            pane.XAxis.Type = AxisType.Date;
            pane.XAxis.Title.Text = "Time";
            

            FontSpec titleFontSpec = new FontSpec(string.Empty, 10, System.Drawing.Color.Black, false, false, false);
            titleFontSpec.Border.IsVisible = false;
            pane.Fill.IsVisible = false;
            pane.IsFontsScaled = false;

            
            pane.XAxis.AxisGap = 10;
            pane.YAxis.AxisGap = 10;

            pane.YAxis.Title.FontSpec = titleFontSpec;
            pane.XAxis.Title.FontSpec = titleFontSpec;

            pane.Chart.Fill = new Fill(System.Drawing.Color.White,
                                System.Drawing.Color.White,
                                45);
            pane.BaseDimension = 1f;

            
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
            // Overlay draws bars in the same cluster on top of each other instead of side by side,
            // and both gaps are zero.
            pane.BarSettings.Type =ZedGraph.BarType.Overlay;

            pane.YAxis.Scale.FontSpec.Size = 8;
            pane.XAxis.Scale.FontSpec.Size = 8;
        }
        #endregion

        #region Events

        /// <summary>
        /// On a scenario switch, the selection is reset to the new scenario's first config, or to
        /// null. RefreshGraph alone would keep a config left over from the old scenario, because it
        /// only picks one when the field is null.
        /// </summary>
        void VO3MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "CurrentScenario")
                if (VO3MainViewModel.Singleton.ScenarioExists)
                {
                    if(Scenario.ActiveScenario.CalibrationConfig.Count > 0)
                    {
                        _calibrationConfig = Scenario.ActiveScenario.CalibrationConfig.First();
                    }
                    else
                    {

                        _calibrationConfig = null;
                    }

                    OnPropertyChanged("CalibrationConfig");
                    RefreshGraph();
                }
        }
        #endregion
    }
}
