/*
 * Wraps one glyph's results from one scenario run so they can be shown as a curve on the cross
 * plot's shared FlowPane, along with Min, Max, Mean and Total figures. Changing IsSelected,
 * IsVisible or LineColor calls RedrawLineItem, which takes the old curve off the pane and, when
 * the glyph is both selected and visible, builds a new one. GenerateCurveItem chooses the reader
 * by run type: SWMM runs read a table from report.bin, and continuous Otthymo runs read
 * timeseries.out through TimeSeries. Both readers use the view model's SelectedField, and Otthymo
 * also uses SelectedInterval. updateStatistics recomputes Min, Max and Mean for a date window on
 * Otthymo runs.
 */
using System;
using System.Linq;

namespace VO3.Windows.SWMM
{
  public class CrossPlotResultsGlyphWrapper : VALRENO.Common.ViewModelBase
  {
    public CrossPlotResultsScenarioRunWrapper Run { get; set; }
    public VO3.BusinessObjects.Glyph Glyph { get; set; }
    public ZedGraph.CurveItem Line { get; set; }

    private bool _isSelected;
    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        if (_isSelected == value) return;
        _isSelected = value;
        OnPropertyChanged("IsSelected");
        RedrawLineItem();
      }
    }


    private bool _isVisible;
    public bool IsVisible
    {
      get { return _isVisible; }
      set 
      {
        if (_isVisible == value) return;
        _isVisible = value; 
        OnPropertyChanged("IsVisible");
        RedrawLineItem();
      }
    }

    public double Min { get; set; }
    public double Max { get; set; }
    public double Mean { get; set; }
    public double Total { get; set; }

    public string GlyphName
    {
      get { return Glyph.Name; }
    }

    public CrossPlotResultsGlyphWrapper(CrossPlotResultsScenarioRunWrapper run, VO3.BusinessObjects.Glyph glyph)
    {
      Run = run;
      Glyph = glyph;
    }

    /// <summary>
    /// The first read with no glyph color takes the next color from ColorRotator and stores it on
    /// the glyph, so later reads return that same color.
    /// </summary>
    public System.Windows.Media.Color LineColor
    {
      get
      {
        if (!Glyph.Color.HasValue)
        {
          var color = VALRENO.Common.ColorRotator.GetNextColor();
          Glyph.Color = new System.Windows.Media.Color() { R = color.R, G = color.G, B = color.B, A = color.A };
        }
        return Glyph.Color.Value;
      }
      set 
      {
        Glyph.Color = value;
        OnPropertyChanged("LineColor");
        RedrawLineItem();
        // RedrawLineItem has already rebuilt the curve with the new color if the glyph is shown,
        // so this recolors whatever curve Line refers to.
        if (Line != null) Line.Color = System.Drawing.Color.FromArgb(LineColor.A, LineColor.R, LineColor.G, LineColor.B);
      }
    }

    public void UpdateIsVisible(System.Type type)
    {
      // A null type leaves IsVisible as it is. Otherwise the glyph is visible when its runtime
      // type is the given type or derives from it.
      if (type != null) IsVisible = type.IsAssignableFrom(Glyph.GetType());
    }

    public void ExportWaterBalance(string location)
    {
      // Runs of other types do nothing here.
      if (Run.Run is VO3.BusinessObjects.Data.RunGroupContinuousOtthymo) (Run.Run as VO3.BusinessObjects.Data.RunGroupContinuousOtthymo).ExportWaterBalance(Glyph,location);
    }

    /// <summary>
    /// Each read builds a new reader and reads the output file again, so callers that need the
    /// series more than once should keep it in a local.
    /// </summary>
    public System.Collections.Generic.List<VO3.BusinessObjects.Interfaces.IDateTimeValue> TimeSeries
    {
      get
      {
        if (Run.Run is VO3.BusinessObjects.Data.RunGroupSWMM)
        {
         throw new System.NotImplementedException();  
        }
        if (Run.Run is VO3.BusinessObjects.Data.RunGroupContinuousOtthymo)
        {
          // The path is joined by plain concatenation, so TempFolderPath must end with a directory
          // separator.
          var outReader = new VO3.BusinessObjects.COtthymo.ContinuousOtthymoOutputReader(this.Run.Run.TempFolderPath + "timeseries.out");
          if (!outReader.HasResult) return null;
          // If no field is selected, -1 is passed as the mode. Otherwise the selected field is
          // converted to its integer value.
          int selectedMode = -1;
          if (Run.CrossPlotResultsViewModel.SelectedField != null) selectedMode = Convert.ToInt32(Run.CrossPlotResultsViewModel.SelectedField);
          return outReader.GetResult(Glyph, selectedMode,(VO3.BusinessObjects.COtthymo.ContinuousOtthymoDataSummaryIntervalType)Run.CrossPlotResultsViewModel.SelectedInterval);
        }
        throw new System.NotImplementedException();
      }
    }

    /// <summary>
    /// Returns null when there is no result or the series is empty. Any exception is logged at
    /// debug level, and whatever curve was built before it is still returned.
    /// </summary>
    private ZedGraph.CurveItem generateCurveItem_ContinuousOtthymo()
    {
      var pointList = new System.Collections.Generic.List<System.Windows.Point>();
      ZedGraph.CurveItem curve = null;
      try
      {
        var timeSeries = TimeSeries;

        if (timeSeries != null)
        {
          if (timeSeries.Count() > 0)
          {

            foreach (var timeValue in timeSeries)
            {

              // X is the OLE Automation date, the number of days from 1899-12-30, so 2000-01-01
              // becomes 36526. ZedGraph's date axis plots this number.
              pointList.Add(new System.Windows.Point(new ZedGraph.XDate(Convert.ToDateTime(timeValue.DateTime).ToOADate()), Convert.ToDouble(timeValue.Value)));

            }


            var filteredList = new ZedGraph.FilteredPointList(pointList.Select(point => point.X).ToArray(), pointList.Select(point => point.Y).ToArray());

            // The X bounds are wide enough to take in every point. The point limit here is -1,
            // while the SWMM path passes 100000.
            filteredList.SetBounds(-1E20, 1E20, -1);

            if (Run.Run is VO3.BusinessObjects.Data.RunGroupContinuousOtthymo)
            {
              // Yearly and monthly summaries are drawn as bars. Every other interval leaves curve
              // null and falls through to the line below.
              if (Run.CrossPlotResultsViewModel.SelectedInterval == VO3.BusinessObjects.COtthymo.ContinuousOtthymoDataSummaryIntervalType.Year || Run.CrossPlotResultsViewModel.SelectedInterval == VO3.BusinessObjects.COtthymo.ContinuousOtthymoDataSummaryIntervalType.Month)
              {
                curve = new ZedGraph.BarItem(Glyph.ToString(), filteredList, System.Drawing.Color.FromArgb(LineColor.A, LineColor.R, LineColor.G, LineColor.B))
                { IsVisible = true };
              }
            }

            if (curve == null)
            {
              curve = new ZedGraph.LineItem(Glyph.ToString(), filteredList, System.Drawing.Color.FromArgb(LineColor.A, LineColor.R, LineColor.G, LineColor.B), ZedGraph.SymbolType.None) { Line = { Width = 2, IsAntiAlias = true }, IsVisible = true, Symbol = { IsVisible = true }, Label = { IsVisible = true } };
            }

            // Each figure is rounded by formatting it with the app's precision format and parsing
            // it back. For example, with "0.00" the value 3.14159 becomes "3.14" and then 3.14.
            // These setters raise no property-change events.
            Min = Convert.ToDouble(timeSeries.Min(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
            Max = Convert.ToDouble(timeSeries.Max(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
            Mean = Convert.ToDouble(timeSeries.Average(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
            Total = Convert.ToDouble(timeSeries.Sum(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
          }
        }
      }

      catch (System.Exception exc)
      {
        ThirdParty.Logger.Logger.Log.Debug(exc);
      }
      return curve;
    }

    /// <summary>
    /// Returns null when report.bin won't open, the glyph has no result, no field is selected, or
    /// the table has no column with the field's localized name.
    /// </summary>
    private ZedGraph.LineItem generateCurveItem_SWMM()
    {
      var pointList = new System.Collections.Generic.List<System.Windows.Point>();
      var outReader = new VO3.BusinessObjects.SWMM.SWMMOutputReader();
      int index = 0;

      ZedGraph.LineItem curve = null;

      try
      {

        if (outReader.OpenSwmmOutFile(this.Run.Run.TempFolderPath + "report.bin"))
        {

          var info = outReader.GetSwmmResult(Glyph);

          if (info != null)
          {
            var table = info.Results;

            // index is set inside the condition. It is the position of the column whose header
            // matches the selected field's localized text.
            if (Run.CrossPlotResultsViewModel.SelectedField != null && (index = table.Columns.IndexOf(VO3.BusinessObjects.LocalizedEnumConverter.ConvertToString(Run.CrossPlotResultsViewModel.SelectedField))) > -1)
            {

              foreach (System.Data.DataRow row in table.Rows)
              {

                // Column 0 holds the timestamp, and column index holds the selected field's value.
                pointList.Add(new System.Windows.Point(new ZedGraph.XDate(Convert.ToDateTime(row[0]).ToOADate()), Convert.ToDouble(row[index])));

              }

              var filteredList = new ZedGraph.FilteredPointList(pointList.Select(point => point.X).ToArray(), pointList.Select(point => point.Y).ToArray());
              filteredList.SetBounds(-1E20, 1E20, 100000);
              curve = new ZedGraph.LineItem(Glyph.ToString(), filteredList, System.Drawing.Color.FromArgb(LineColor.A, LineColor.R, LineColor.G, LineColor.B), ZedGraph.SymbolType.None) { Line = { Width = 2, IsAntiAlias = true }, IsVisible = true, Symbol = { IsVisible = true }, Label = { IsVisible = true } };

            }
          }

        }
      }
      catch (System.Exception exc)
      {
        ThirdParty.Logger.Logger.Log.Debug(exc);
      }
      return curve;
    }

    /// <summary>
    /// Runs that are neither SWMM nor continuous Otthymo get no curve.
    /// </summary>
    private ZedGraph.CurveItem GenerateCurveItem()
    {
      if (Run.Run is VO3.BusinessObjects.Data.RunGroupSWMM)
      {
        return generateCurveItem_SWMM();
      }
      else if (Run.Run is VO3.BusinessObjects.Data.RunGroupContinuousOtthymo)
      {
        return generateCurveItem_ContinuousOtthymo();
      }
      return null;
    }

    public void RedrawLineItem()
    {
      // The previous curve is always removed first, so the pane never holds two curves for this
      // glyph.
      if (Line != null) Run.CrossPlotResultsViewModel.FlowPane.CurveList.Remove(Line);

      if (IsSelected && IsVisible)
      {
        // Line is reassigned only when both flags are set. If either flag is off, Line still
        // refers to the removed curve.
        if ((Line = GenerateCurveItem()) != null) Run.CrossPlotResultsViewModel.FlowPane.CurveList.Add(Line);
      }
    }
    
    /// <summary>
    /// Both ends of the window are inclusive. If no point falls inside it, the statistics stay as
    /// they were. Total is not recomputed, and the file is read once per call.
    /// </summary>
    public void updateStatistics (System.DateTime startingTime, System.DateTime endingTime)
    {
      if (!(Run.Run is VO3.BusinessObjects.Data.RunGroupContinuousOtthymo)) return;
      var timeSeries = TimeSeries;
      if (timeSeries == null) return;
      if (timeSeries.Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime).Count() > 0)
      {
        Min = Convert.ToDouble(timeSeries.Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime).Min(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
        Max = Convert.ToDouble(timeSeries.Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime).Max(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
        Mean = Convert.ToDouble(timeSeries.Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime).Average(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
        OnPropertyChanged("Mean");
        OnPropertyChanged("Min");
        OnPropertyChanged("Max");
      }
    }
  }
}
