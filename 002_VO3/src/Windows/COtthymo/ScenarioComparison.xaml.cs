using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VO3.BusinessObjects;
using ZedGraph;
using VO3.BusinessObjects.Interfaces;
using System.Drawing;
using VALRENO;
using VO3.BusinessObjects.COtthymo;
using ThirdParty.Logger;
using ESRI.ArcGIS.Geometry;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.COtthymo.Route;
using ESRI.ArcGIS.Controls;

namespace VO3.Windows.COtthymo
{
    /// <summary>
    /// Interaction logic for ScenarioComparison.xaml
    /// </summary>
    public partial class ScenarioComparison : Window
  {
    private ScenarioComparisonViewModel _viewModel;
    /// <summary>
    /// Holds the wetland water balances gathered by refreshPieGraph; createPieGraph reads this list
    /// to build the bar series, so it must be filled before the wetland pane is created.
    /// </summary>
    private List<WaterBalance> waterBalances = new List<WaterBalance>();
    private double haArea;
    public string _yAxisVariable;
    /// <summary>
    /// These six lists are shared between createPieGraph and _pieGraph_ZoomEvent, which redraws the
    /// bar labels from them after a zoom; clearing them elsewhere would leave the zoomed chart
    /// without labels.
    /// </summary>
    PointPairList pointPairsPre = new PointPairList();
    PointPairList pointPairsInflow = new PointPairList();
    PointPairList pointPairsET = new PointPairList();
    PointPairList pointPairsSeepage = new PointPairList();
    PointPairList pointPairsOutflow = new PointPairList();
    PointPairList pointPairsSC = new PointPairList();
    private GraphPane _timeSeriesPane;
    public double xAxisValue;
    public double yAxisValue;

    #region Constructors
    public ScenarioComparison(ScenarioComparisons existingComparison)
    {
      InitializeComponent();

      // Initialize the time-series graph
      initializeTimeSeriesGraph();
      // Create the view model classed based on the existing scenario comparison
      _viewModel = new ScenarioComparisonViewModel(existingComparison);

      // Set the data context
      DataContext = _viewModel;

      // Actions upon changes to the view model
      _viewModel.PropertyChanged += (ss, ee) =>
          {
            // If a glyph is selected then show its details
            if (_viewModel.SelectedGlyph != null)
            {
              // The pie or bar chart is rebuilt from the first glyph only; for a wetland,
              // refreshPieGraph casts that glyph to RouteWetland to read its storage curve.
              if (ee.PropertyName.Equals("WaterBalance"))
                refreshPieGraph(_viewModel.WaterBalance, _viewModel.SelectedGlyph.Glyphs[0]);
              if (ee.PropertyName.Equals("TimeSeries"))
                refreshTimeSeriesGraph(_viewModel.TimeSeries);
            }
          };
    }
    #endregion

    #region Time Series Plot

    /// <summary>
    /// Initializes the time-series Graph.
    /// </summary>
    private void initializeTimeSeriesGraph()
    {
      // get a reference to the MasterPane
      MasterPane master = _timeserisGraph.MasterPane;

      // Set the masterpane fill
      master.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.White, 0.0f);
      // Hide the title in the MasterPane
      master.Title.IsVisible = false;
      // Fonts are not scaled at print time
      master.IsFontsScaled = false;
      // Leave 2 pixels between graphs
      master.Margin.All = 2;
      // This overrides the IsFontsScaled = false set a few lines above, so fonts on the master
      // pane end up scaled.
      master.IsFontsScaled = true;
      // Add a GraphPane
      _timeSeriesPane = new GraphPane(new RectangleF(20, 20, 20, 60), "Flow", string.Empty, string.Empty);
      //Set the pane  and axes general properties
      SetupDefaultGraphPane(_timeSeriesPane);
      _timeSeriesPane.XAxis.Scale.Format = "dd-MMM-yy";
      // Clearing first keeps _timeSeriesPane as the only pane in the master pane;
      // refreshTimeSeriesGraph and the zoom and scroll handlers all work on that single pane.
      master.PaneList.Clear();
      master.Add(_timeSeriesPane);
      _timeserisGraph.IsAutoScrollRange = true;
      _timeserisGraph.IsShowHScrollBar = true;
      _timeserisGraph.IsSynchronizeXAxes = true;
      _timeserisGraph.IsEnableVZoom = false;
    }

    /// <summary>
    /// Sets the pane and axis general properties such as title, fonts, scales and default background.
    /// </summary>
    /// <param name="pane"></param>
    private void SetupDefaultGraphPane(GraphPane pane)
    {
      // The date axis expects X values as OLE Automation dates, which is why every point is
      // converted with ToOADate.
      pane.XAxis.Type = ZedGraph.AxisType.Date;
      pane.XAxis.Title.Text = "Time";

      pane.Fill.IsVisible = false;

      pane.IsFontsScaled = false;
      pane.XAxis.AxisGap = 10;
      pane.YAxis.AxisGap = 10;

      pane.XAxis.Title.FontSpec.IsBold = false;
      pane.YAxis.Title.FontSpec.IsBold = false;

      pane.XAxis.Title.FontSpec.Family = string.Empty;
      pane.YAxis.Title.FontSpec.Family = string.Empty;

      // A magnitude of zero stops ZedGraph from scaling the labels by a power of ten and showing a
      // multiplier in the axis title.
      pane.YAxis.Scale.Mag = 0;

      pane.Chart.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.White, 45.0f);

      pane.BaseDimension = 1f;

      pane.Legend.IsVisible = true;

      pane.Border.IsVisible = false;
      pane.Title.IsVisible = false;

      pane.XAxis.Title.IsVisible = true;
      pane.XAxis.Scale.IsVisible = true;
      pane.XAxis.MajorGrid.IsVisible = true;
      pane.XAxis.MinorGrid.IsVisible = true;
      pane.Margin.All = 0;
      pane.Margin.Top = 5f;
      pane.Margin.Bottom = 5f;
      pane.YAxis.MinSpace = 5;
      pane.Y2Axis.MinSpace = 5;
      pane.BarSettings.MinBarGap = 0;
      pane.BarSettings.MinClusterGap = 0;
      pane.BarSettings.Type = BarType.Cluster;
      pane.YAxis.Scale.FontSpec.Size = 9;
      pane.XAxis.Scale.FontSpec.Size = 9;
      // AxisChange recalculates the scale ranges from the current settings, so it has to come
      // after every property above has been set.
      pane.AxisChange();
    }

    /// <summary>
    /// Refreshes the time-series Graph
    /// </summary>
    private void refreshTimeSeriesGraph(List<TimeSeriesWrapper> ts)
    {
      // Clear the curves of the time-series pane
      _timeSeriesPane.CurveList.Clear();
      // Starting from Rect.Empty lets the first Union take the first series' extent as it is; if
      // no series is plotted, the rectangle stays empty and the scale is left alone.
      Rect rect = Rect.Empty;

      // Reset the colors
      VALRENO.Common.ColorRotator.ResetColorIndex();

      // Loop over the time-series and add them to the graph
      foreach (var timeSeries in ts)
      {
        // Find the range of the graph
        double minYAxis = timeSeries.TimeSeries.Min(tt => tt.Value);
        // Min and Max throw on an empty series, so every run's TimeSeries needs at least one
        // value.
        double maxYAxis = timeSeries.TimeSeries.Max(tt => tt.Value);
        // For example, one series spanning 1-Jan-2000 to 31-Dec-2000 gives OA dates 36526 to
        // 36891, which become the X range.
        double minXAxis = timeSeries.TimeSeries.Min(tt => tt.DateTime.ToOADate());
        double maxXAxis = timeSeries.TimeSeries.Max(tt => tt.DateTime.ToOADate());
        // update rectangle if needed
        rect.Union(new Rect(new System.Windows.Point(minXAxis, minYAxis), new System.Windows.Point(maxXAxis, maxYAxis)));
        // Create the line for the time series
        System.Drawing.Color color = System.Drawing.Color.FromArgb(timeSeries.Color.A, timeSeries.Color.R, timeSeries.Color.G, timeSeries.Color.B);
        // The curve label is the run name; ColorPicker_SelectedColorChanged looks the curve up by
        // that name, so two runs sharing a name would both resolve to the first curve.
        LineItem series = new LineItem(timeSeries.ScenarioRunName, generatePointListFromData(timeSeries.TimeSeries), color, SymbolType.None);
        series.Line.IsAntiAlias = true;
        series.Symbol.IsVisible = false;
        // Create the series line width
        series.Line.Width = 2f;
        // Add the series to the graph
        _timeSeriesPane.CurveList.Add(series);
      }

      // Set the axis scale. Set the scale manually the first time the variable is added
      if (rect != Rect.Empty && _timeSeriesPane.ZoomStack.Count == 0)
      {
        // The scale is set by hand only while the zoom stack is empty, so replotting after the
        // user has zoomed keeps the zoomed view.
        _timeSeriesPane.XAxis.Scale.Min = rect.Left;
        _timeSeriesPane.XAxis.Scale.Max = rect.Right;
        // In WPF Rect, Top is the smaller Y and Bottom the larger, so these give the data minimum
        // and maximum.
        _timeSeriesPane.YAxis.Scale.Min = rect.Top;
        _timeSeriesPane.YAxis.Scale.Max = rect.Bottom;

        // This adds a 5% margin. For a range of 10 to 200 the axis runs from 9.5 to 210. For a
        // negative minimum such as -10, subtracting 5% of it gives -9.5, which narrows the axis
        // instead of widening it.
        _timeSeriesPane.YAxis.Scale.Min -= _timeSeriesPane.YAxis.Scale.Min * 0.05;
        _timeSeriesPane.YAxis.Scale.Max += _timeSeriesPane.YAxis.Scale.Max * 0.05;
      }

      // The Y axis title comes from the resource text whose key matches the selected variable.
      // Catchment runs look in the NasHyd result types and wetland runs in the RouteWetland result
      // types.
      if (_viewModel.SelectVariable != null && (!string.IsNullOrEmpty(_viewModel.SelectVariable.ToString())))
      {
        if (_viewModel.SelectedGlyph.IsAllCatchments)
        {
          // When no key matches, the Y axis title keeps its previous text.
          foreach (var resourceEnum in ResourceEnumConverter.GetValues((typeof(ContinuousOtthymoNasHydResultType))))
          {
            if (resourceEnum.Key.ToString() == _viewModel.SelectVariable.ToString())
            {
              _timeSeriesPane.YAxis.Title.Text = resourceEnum.Value.ToString();
              _timeSeriesPane.YAxis.Title.FontSpec.Angle = 180;
              _timeSeriesPane.XAxis.Title.FontSpec.Angle = 0;
            }
          }
        }
        else
        {
          foreach (var resourceEnum in ResourceEnumConverter.GetValues((typeof(ContinuousOtthymoRouteWetlandResultType))))
          {
            if (resourceEnum.Key.ToString() == _viewModel.SelectVariable.ToString())
            {
              _timeSeriesPane.YAxis.Title.Text = resourceEnum.Value.ToString();
              _timeSeriesPane.YAxis.Title.FontSpec.Angle = 180;
              _timeSeriesPane.XAxis.Title.FontSpec.Angle = 0;
            }
          }
        }
      }

      // Update the graph
      _timeserisGraph.AxisChange();
      _timeserisGraph.Refresh();
    }

    /// <summary>
    ///  Returns a point list from a sequence of date-time values
    /// </summary>
    /// <param name="data">date-time values</param>
    /// <returns>point list</returns>
    private FilteredPointList generatePointListFromData(IEnumerable<IDateTimeValue> data)
    {
      // Create the arrays that are passed to the filteredpointlist constructor
      double[] xvalues = new double[data.Count()];
      // data is enumerated three times here, so a lazily evaluated sequence will be computed three
      // times.
      double[] yvalues = new double[data.Count()];
      // Loop through the source array and create the double arrays for the PointList
      int i = 0;
      foreach (var item in data)
      {
        xvalues[i] = item.DateTime.ToOADate();
        yvalues[i] = item.Value;
        i++;
      }

      // Create the PointList
      return new FilteredPointList(xvalues, yvalues);
    }

    /// <summary>
    /// Event handler to recalcualte the statistics when a zoom event is triggered
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="oldState"></param>
    /// <param name="newState"></param>
    private void _timeserisGraph_ZoomEvent(ZedGraph.ZedGraphControl sender, ZoomState oldState, ZoomState newState)
    {
      // maxY starts at zero, so if every series is negative or empty in the visible window, the Y
      // maximum becomes zero.
      double maxY = 0;

      try
      {
        // The statistics follow the X range that is currently visible, so updateStatistics gets
        // the window as DateTimes.
        DateTime min = DateTime.FromOADate(this._timeserisGraph.GraphPane.XAxis.Scale.Min);
        DateTime max = DateTime.FromOADate(this._timeserisGraph.GraphPane.XAxis.Scale.Max);
        // update the statistics in the active variable
        foreach (var ts in _viewModel.TimeSeries)
        {
          ts.updateStatistics(min, max);
          // Determine whether it plots the greatest y, adopt the greates
          if (ts.Max > maxY)
            maxY = ts.Max;
        }

        // Set the maximum value in the y axis, plus y-axis range
        _timeserisGraph.GraphPane.YAxis.Scale.Max = maxY + (maxY * 0.050);
      }
      catch (Exception ex)
      {
        // A bad scale value, such as an OA date outside DateTime's range, is logged and the axes
        // are left unchanged, so the graph stays usable.
        Logger.Log.Debug(ex);
      }

    }

    /// <summary>
    /// Event handler to recalcualte the statistics when a scroll event is triggered
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void _timeserisGraph_ScrollEvent(object sender, System.Windows.Forms.ScrollEventArgs e)
    {
      // This repeats the zoom handler so that scrolling across time also rescales Y to the visible
      // peak.
      double maxY = 0;

      try
      {
        DateTime min = DateTime.FromOADate(this._timeserisGraph.GraphPane.XAxis.Scale.Min);
        DateTime max = DateTime.FromOADate(this._timeserisGraph.GraphPane.XAxis.Scale.Max);
        // update the statistics in the active variable
        foreach (var ts in _viewModel.TimeSeries)
        {
          ts.updateStatistics(min, max);
          // Determine whether it plots the greatest y, adopt the greates
          if (ts.Max > maxY)
            maxY = ts.Max;
        }

        // Set the maximum value in the y axis, plus y-axis range
        _timeserisGraph.GraphPane.YAxis.Scale.Max = maxY + (maxY * 0.050);
      }
      catch (Exception ex)
      {
        Logger.Log.Debug(ex);
      }
    }
    #endregion

    #region Water Balance Plot

    /// <summary>
    /// Refreshes the Pie Graph
    /// </summary>
    /// 
    /// <remarks>
    /// Uses the values from the WaterBalance summaries to create a pie chart
    /// per scenario run, or a bar chart for a wetland.
    /// </remarks>
    private void refreshPieGraph(List<WaterBalanceWrapper> wbs, Glyph glyph)
    {
      double aArea = 0;
      MasterPane pieMasterPane = _pieGraph.MasterPane;
      pieMasterPane.Margin.All = 2;
      // Remove any panes that we have created
      pieMasterPane.PaneList.Clear();
      // GraphObjList holds text objects such as the wetland area label; clearing it stops labels
      // from a previous refresh from building up.
      pieMasterPane.GraphObjList.Clear();
      pieMasterPane.Border.IsVisible = false;
      // Only wetland balances are collected here. Catchment runs get one pie pane each, while all
      // wetland runs share a single bar pane built after the loop.
      waterBalances.Clear();

      foreach (var item in wbs)
      {
        if (item.IsWetland)
        {
          waterBalances.Add(item.WaterBalance);
        }
        else
        {
          pieMasterPane.Add(createPieGraph(item));
        }
      }

      GraphPane routingGraph = null;
      // The first item's IsWetland decides whether a bar pane is added, so the list is expected to
      // hold either all wetlands or all catchments.
      if (wbs.Count() > 0 && wbs.First().IsWetland)
      {
        routingGraph = createPieGraph(wbs[0]);
        pieMasterPane.Add(routingGraph);
      }

      // SetLayout needs a Graphics object to measure the panes; it is disposed straight after the
      // layout is done.
      using (System.Drawing.Graphics g = _pieGraph.CreateGraphics())
      {
        pieMasterPane.SetLayout(g, PaneLayout.SingleRow);
      }
      // The scales have to be calculated before they are read below for the label positions.
      _pieGraph.AxisChange();

      if (wbs.Count > 0 && wbs.First().IsWetland)
      {
        List<string> ranges = new List<string>();
        ranges = wbs.Select(x => x.ScenarioRunName).ToList();


        foreach (GraphPane gp in pieMasterPane.PaneList)
        {
          string[] barLabels = ranges.ToArray();
          gp.XAxis.Scale.TextLabels = barLabels;
          // One extra major step above the tallest bar leaves space for the vertical value labels
          // and the area text.
          gp.YAxis.Scale.Max += gp.YAxis.Scale.MajorStep;
        }

        // The area label is anchored at the top right of the largest scale across the panes, and
        // it is right and top aligned so that it stays inside the chart.
        double yAxisValue = pieMasterPane.PaneList.Max(x => x.YAxis.Scale.Max);
        this.yAxisValue = yAxisValue;
        this.xAxisValue = pieMasterPane.PaneList.Max(x => x.XAxis.Scale.Max);

        // The wetland area is the largest area on the storage curve. Dividing by 10000 converts it
        // to hectares, so 25000 gives 2.5 ha. The glyph must be a RouteWetland here.
        aArea = Convert.ToDouble(((glyph as RouteWetland).StorageCurve).Max(x => x.Area));
        haArea = Math.Round(aArea / 10000, 2);

        if (routingGraph != null)
        {
          TextObj tText = new TextObj("Wetland Area = (" + haArea + ") ha", xAxisValue, yAxisValue, ZedGraph.CoordType.AxisXYScale);
          tText.Location.AlignV = ZedGraph.AlignV.Top;
          tText.Location.AlignH = ZedGraph.AlignH.Right;
          tText.FontSpec.Border.IsVisible = false;
          tText.FontSpec.Fill.IsVisible = false;
          tText.FontSpec.Size = 14;
          routingGraph.GraphObjList.Add(tText);
        }

      }
      _pieGraph.Refresh();
    }

    /// <summary>
    /// Creates a Pie Graph fot the passed parameters
    /// </summary>
    /// <param name="waterBalance">Water Balance object</param>
    /// <returns>Configured GraphPane object</returns>
    private GraphPane createPieGraph(WaterBalanceWrapper waterBalance)
    {
      if (waterBalance == null)
      {
        return null;
      }
      // The pane starts with a zero rectangle because SetLayout on the master pane sizes it later.
      GraphPane gPane = new GraphPane(new RectangleF(0, 0, 0, 0), string.Empty, string.Empty, string.Empty);
      gPane.Title.FontSpec.IsBold = true;
      gPane.Title.FontSpec.Size = 20f;
      gPane.Title.Text = waterBalance.ScenarioRunName;

      gPane.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.White, 0.0f);
      gPane.Chart.Fill.Type = FillType.None;
      gPane.Legend.IsVisible = false;
      gPane.Border.IsVisible = false;

      gPane.CurveList.Clear();
      if (waterBalance.IsWetland)
      {
        try
        {
          gPane.Title.Text = "Water Balance Scenario Comparison";
          // These lists are cleared and refilled on every call, so the lists used by the zoom
          // handler always match the latest bar pane.
          pointPairsPre.Clear();
          pointPairsInflow.Clear();
          pointPairsET.Clear();
          pointPairsSeepage.Clear();
          pointPairsOutflow.Clear();
          pointPairsSC.Clear();

          // j keeps counting across runs, so each bar gets its own X slot. With two runs, run 1
          // uses X 0 to 5 and run 2 uses X 6 to 11.
          double j = 0;
          waterBalances.Where(per => per != null).ToList().ForEach(per =>
          {
            pointPairsPre.Add(j++, per.Precipitation);
            pointPairsInflow.Add(j++, per.Inflow);
            pointPairsET.Add(j++, per.ET);
            pointPairsSeepage.Add(j++, per.Seepage);
            pointPairsOutflow.Add(j++, per.Outflow);
            pointPairsSC.Add(j++, per.StorageChangeWetland);
          });
          gPane.Legend.IsVisible = true;
          gPane.AddBar("Precipitation", pointPairsPre, System.Drawing.Color.Purple);
          gPane.AddBar("Inflow", pointPairsInflow, System.Drawing.Color.DarkBlue);
          gPane.AddBar("ET", pointPairsET, System.Drawing.Color.LightGreen);
          gPane.AddBar("Seepage", pointPairsSeepage, System.Drawing.Color.DarkGreen);
          gPane.AddBar("Outflow", pointPairsOutflow, System.Drawing.Color.LightBlue);
          gPane.AddBar("StorageChangeWetland", pointPairsSC, System.Drawing.Color.Orange);


          gPane.XAxis.Type = ZedGraph.AxisType.Text;
          gPane.XAxis.MajorTic.IsBetweenLabels = true;
          gPane.YAxis.Title.Text = "Average Volume (mm)";
          gPane.YAxis.Scale.Mag = 0;
          gPane.YAxis.Scale.Format = "#,#";
          // The offsets 0.62 to 1.37 shift each series' labels sideways so they sit over their own
          // bar within the cluster.
          setTextLabelsforBars(pointPairsPre, 0.62, gPane);
          setTextLabelsforBars(pointPairsInflow, 0.77, gPane);
          setTextLabelsforBars(pointPairsET, 0.92, gPane);
          setTextLabelsforBars(pointPairsSeepage, 1.08, gPane);
          setTextLabelsforBars(pointPairsOutflow, 1.22, gPane);
          setTextLabelsforBars(pointPairsSC, 1.37, gPane);

        }
        catch (Exception ee)
        {
          Logger.Log.Debug(ee);
        }
      }
      else
      {
        if (waterBalance.WaterBalance == null)
        {
          return null;
        }
        // Pie slices are sized by share of the total, so the three values are drawn as proportions
        // of Runoff plus ET plus Infiltration.
        gPane.AddPieSlice(waterBalance.WaterBalance.Runoff, System.Drawing.Color.Red, System.Drawing.Color.White, 45f, 0, "Runoff");
        gPane.AddPieSlice(waterBalance.WaterBalance.ET, System.Drawing.Color.Green, System.Drawing.Color.White, 45f, 0, "ET");
        gPane.AddPieSlice(waterBalance.WaterBalance.Infiltration, System.Drawing.Color.Blue, System.Drawing.Color.White, 45f, 0, "Infiltration");
        foreach (CurveItem curve in gPane.CurveList)
        {
          PieItem pieItem = curve as PieItem;
          // The border inflate factor is scaled by the ratio of the new font size to the old one
          // before the size changes to 14, because it reads the old size.
          pieItem.LabelDetail.FontSpec.Border.InflateFactor = 14 / pieItem.LabelDetail.FontSpec.Size;
          pieItem.LabelDetail.FontSpec.Size = 14;
          pieItem.LabelType = PieLabelType.Name_Value_Percent;
        }
      }
      return gPane;
    }

    public void setTextLabelsforBars(PointPairList pointPairs, double space, GraphPane graphPane)
    {

      for (int i = 0; i < pointPairs.Count; ++i)
      {
        // Labels sit 5 Y units above the bar top, or above zero when the value is negative, so
        // they stay clear of downward bars. The "F1" text is replaced by the line below.
        TextObj text = new TextObj(Math.Round(pointPairs[i].Y).ToString("F1"), (float)i + space, (float)(pointPairs[i].Y < 0 ? 0 : pointPairs[i].Y) + 5.0f);
        int iValue = Convert.ToInt32(pointPairs[i].Y);
        // The text shows the value rounded to a whole number followed by mm; for example, 12.6
        // shows as 13mm.
        text.Text = iValue + "mm";

        // The coordinate frame is set to axis scale so that the labels move with zoom;
        // _pieGraph_ZoomEvent still rebuilds them and hides any that fall outside the axes.
        text.Location.CoordinateFrame = ZedGraph.CoordType.AxisXYScale;
        text.Location.AlignH = ZedGraph.AlignH.Left;
        text.Location.AlignV = ZedGraph.AlignV.Center;
        text.FontSpec.Border.IsVisible = false;
        text.FontSpec.Fill.IsVisible = false;
        text.FontSpec.Angle = 90;
        graphPane.GraphObjList.Add(text);
      }
    }

    /// <summary>
    /// Tooltips appear only for pie slices; bar points return an empty string, so no tooltip is
    /// shown for them.
    /// </summary>
    string _pieGraph_PointValueEvent(ZedGraph.ZedGraphControl sender, ZedGraph.GraphPane pane, ZedGraph.CurveItem curve, int iPt)
    {
      PieItem pi = curve as PieItem;
      if (pi != null)
        return string.Format("{0}\n{1} mm", pi.Label.Text, Math.Round(pi.Value));
      else
        return "";
    }
    #endregion

    private void validateWaterBalanceYear(bool year, bool month, bool season, bool userdefined)
    {
      if ((year == false) && (month == false) && (season == false) && (userdefined == false))
      {
        // Year is used as the fallback so that a water balance period is always selected.
        _viewModel.IsYearChecked = true;
      }
    }
    /// <summary>
    /// The chart is built only the first time the tab gets focus; after that, updates arrive
    /// through the WaterBalance property change.
    /// </summary>
    private bool pieChartRefreshed = false;
    private void catchmentWaterBalance_GotFocus(object sender, RoutedEventArgs e)
    {
      if (pieChartRefreshed == false)
      {
        refreshPieGraph(_viewModel.WaterBalance, _viewModel.SelectedGlyph.Glyphs[0]);
        pieChartRefreshed = true;
      }
    }

    private void _pieGraph_ZoomEvent(ZedGraph.ZedGraphControl sender, ZedGraph.ZoomState oldState, ZedGraph.ZoomState newState)
    {
      if (_viewModel == null)
        return;
      if (_viewModel.IsWetland)
      {
        // This recomputes the top right anchor after the zoom so the area label moves to the new
        // visible corner.
        double yAxisValue = sender.MasterPane.PaneList.Max(x => x.YAxis.Scale.Max);
        this.yAxisValue = yAxisValue;
        this.xAxisValue = sender.MasterPane.PaneList.Max(x => x.XAxis.Scale.Max);
        foreach (GraphPane gp in sender.MasterPane.PaneList)
        {
          // Clearing removes the old labels and the area text, and both are added again below, so
          // repeated zooms do not leave duplicates.
          gp.GraphObjList.Clear();
          setTextLabelsforBars(pointPairsPre, 0.62, gp);
          setTextLabelsforBars(pointPairsInflow, 0.77, gp);
          setTextLabelsforBars(pointPairsET, 0.92, gp);
          setTextLabelsforBars(pointPairsSeepage, 1.08, gp);
          setTextLabelsforBars(pointPairsOutflow, 1.22, gp);
          setTextLabelsforBars(pointPairsSC, 1.37, gp);
          foreach (TextObj tObj in gp.GraphObjList)
          {
            // Labels outside the zoomed X range, or above the pane's top, are hidden so they are
            // not drawn over the axes.
            if ((tObj.Location.X < gp.XAxis.Scale.Min || tObj.Location.X > gp.XAxis.Scale.Max) ||
              (tObj.Location.Y < gp.YAxis.Scale.Min || tObj.Location.Y > yAxisValue))
            {
              tObj.IsVisible = false;
            }
            else
            {
              tObj.IsVisible = true;
            }
          }
        }
        TextObj tText = new TextObj("Wetland Area = (" + haArea + ") ha", xAxisValue, yAxisValue, ZedGraph.CoordType.AxisXYScale);
        tText.Location.AlignV = ZedGraph.AlignV.Top;
        tText.Location.AlignH = ZedGraph.AlignH.Right;
        tText.FontSpec.Border.IsVisible = false;
        tText.FontSpec.Fill.IsVisible = false;
        tText.FontSpec.Size = 14;
        ((ZedGraph.GraphPane)sender.MasterPane.PaneList[0]).GraphObjList.Add(tText);
      }
    }

    // This code handles the color change event on the color picker control
    private void ColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
    {
      // Get the datacontext of the view modle which is a ScenarioRun item
      var scenarioRun = (ScenarioRunWrapper)(((Xceed.Wpf.Toolkit.ColorPicker)sender).DataContext);

      // Test the condition to see if it is necessary to change the color
      if (_timeserisGraph.GraphPane.CurveList[scenarioRun.Name] != null)
      {
        // The ColorPicker's WPF colour is turned into a System.Drawing colour, and the curve with
        // the same name as the run is updated.
        if (_timeserisGraph.GraphPane.CurveList[scenarioRun.Name].Color != System.Drawing.Color.FromArgb (e.NewValue.A, e.NewValue.R, e.NewValue.G, e.NewValue.B))
          _timeserisGraph.GraphPane.CurveList[scenarioRun.Name].Color = System.Drawing.Color.FromArgb (e.NewValue.A, e.NewValue.R, e.NewValue.G, e.NewValue.B);
      }

      // Refresh the colors
      _timeserisGraph.AxisChange();
      _timeserisGraph.Refresh();

      // We have handled this change
      e.Handled = true;
    }

    /// <summary>
    /// Adjusts properties of the TimeSeries tab depending on the
    /// value of the visibility flag that is passed in.
    /// </summary>
    /// <param name="visibility">Indicates whether calling element is visible or collapsed</param>
    public void VisibilityChange(System.Windows.Visibility visibility)
    {
      if (visibility == System.Windows.Visibility.Collapsed)
      {
        this.gbVariable.Visibility = System.Windows.Visibility.Visible;
        // Column 1 is the Color column; it is shown only alongside the Variable box because
        // colours apply only to the time series.
        this.dgScenarioRuns.Columns[1].Visibility = System.Windows.Visibility.Visible;
      }
      else if (visibility == System.Windows.Visibility.Visible)
      {
        this.gbVariable.Visibility = System.Windows.Visibility.Collapsed;
        this.dgScenarioRuns.Columns[1].Visibility = System.Windows.Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Called when selection of tabs has changed in the TabControl
    /// </summary>
    /// 
    /// <remarks>
    /// This method checks which tab item is now selected, then decides
    /// what to do in terms of adjusting visibility properties of tabs
    /// for presentation of data in the ScenarioComparison window.
    /// </remarks>
    /// 
    /// <see cref="http://stackoverflow.com/questions/1330867/wpf-select-first-tab-after-clicking-on-other-tab"/>
    private void ScenarioComparison_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // The visibility check avoids toggling again when the SelectionChanged event bubbles up from
      // child selectors such as the DataGrid or the combo box.
      if (this.tbTimeSeries.IsSelected && this.gbVariable.Visibility == System.Windows.Visibility.Collapsed)
      {
        this.VisibilityChange(System.Windows.Visibility.Collapsed);
      }
      else if (this.tbWaterBalance.IsSelected && this.gbVariable.Visibility == System.Windows.Visibility.Visible)
      {
        this.VisibilityChange(System.Windows.Visibility.Visible);
      }
    }

    private void tbWaterQuality_GotFocus(object sender, RoutedEventArgs e)
    {

    }
  }
}
