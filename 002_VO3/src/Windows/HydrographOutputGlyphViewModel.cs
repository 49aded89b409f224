/*
 * Wraps one glyph's flow output for a hydrograph chart, turning simulation results into ZedGraph
 * curves and keeping statistics for them. The constructor gives the glyph a rotated color if it
 * has none and keeps the parent view model. GenerateCurveItem then reads either a continuous-model
 * output file or the run's simulation summaries, builds points and adds each curve both to the
 * parent's flow pane and to a local list. The visibility and color properties change every curve
 * in that list and ask the parent to redraw. updateStatistics later recomputes Min, Max and Mean
 * over a time window from whichever series was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VO3.BusinessObjects;
using ZedGraph;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.Schema;
using VALRENO.Common;
using VO3.BusinessObjects.Interfaces;
using System.Windows;
using System.Windows.Media;

namespace VO3.Windows
{
    public class HydrographOutputGlyphViewModel : ViewModelBase
    {
        /// <summary>
        /// Curves created by this glyph; they are also in the parent pane's CurveList, so changes
        /// made here show on the shared graph.
        /// </summary>
        private List<LineItem> _hydrograph = new List<LineItem>();
        private HydrographOutputViewModel _hydrographOutputViewModel;
        private List<IDateTimeValue> _timeseries;

        /// <summary>
        /// Reads as false until a curve exists, otherwise as the first curve's visibility; setting
        /// it applies to every curve, then redraws and refreshes the parent's check box state.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return (_hydrograph.Count != 0) ? _hydrograph.First().IsVisible : false;
            }
            set
            {
                foreach (LineItem line in _hydrograph)
                    line.IsVisible = value;

                _hydrographOutputViewModel.RefreshGraph();
                _hydrographOutputViewModel.RefreshCheckBox(false);

                OnPropertyChanged("IsSelected");
            }
        }

        public Glyph Glyph { get; set; }

        /// <summary>
        /// Before any curve is drawn this is the glyph's stored color; afterwards it is the first
        /// curve's color, which DrawCurveItems takes from ColorRotator rather than from the glyph.
        /// </summary>
        public System.Windows.Media.Color LineColor
        {
            get
            {
                if (_hydrograph.Count > 0)
                    return System.Windows.Media.Color.FromArgb(_hydrograph[0].Line.Color.A,
                        _hydrograph[0].Line.Color.R, _hydrograph[0].Line.Color.G, _hydrograph[0].Line.Color.B);
               else
                    return Glyph.Color.Value;
            }
            // Writes the color to the glyph and converts it from WPF to System.Drawing for every
            // curve, so both stay in step.
            set
            {
                Glyph.Color = value;

                foreach (LineItem line in _hydrograph)
                    line.Line.Color = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);

                _hydrographOutputViewModel.RefreshGraph();

                OnPropertyChanged("LineColor");
            }
        }

        public FlowType LegendType { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public double Mean { get; set; }

        public string LegendName
        {
            get { return LegendType.ToString(); }
        }

        /// <summary>
        /// Passes through Glyph.Name; Glyph must be set, as the constructor does.
        /// </summary>
        public string GlphName
        {
            get { return Glyph.Name; }
        }

        public List<IDateTimeValue> TimeSeries
        {
            get { return _timeseries; }
            set { _timeseries = value; }
        }

        public IEnumerable<OutflowData> OutflowData { get; set; }

        /// <summary>
        /// Resets the color index before taking a color, so a glyph without one gets whatever the
        /// rotator yields next after a reset.
        /// </summary>
        public HydrographOutputGlyphViewModel(Glyph glyph, HydrographOutputViewModel hydrographOutputViewModel, FlowType _lType)
        {
            //Reset color index
            ColorRotator.ResetColorIndex();

            Glyph = glyph;
            LegendType = _lType;
            if ( glyph.Color == null)
            {
                var color = ColorRotator.GetNextColor();
                glyph.Color = new System.Windows.Media.Color() { R = color.R, G = color.G, B = color.B, A = color.A};
            }
            _hydrographOutputViewModel = hydrographOutputViewModel;
        }

        /// <summary>
        /// Curves are built only once per instance and only when the parent has a selected run;
        /// later calls leave the graph alone. minX and maxX only ever widen, giving the caller the
        /// overall x range in OLE Automation days across glyphs.
        /// </summary>
        public void GenerateCurveItem(ref double minX, ref double maxX)
        {
            List<System.Windows.Point> points = new List<System.Windows.Point>();
            try
            {
                if (_hydrograph.Count == 0 && _hydrographOutputViewModel.SelectedRun != null)
                {
                    if (_hydrographOutputViewModel.SelectedRun.Scenario.Project.Type == ProjectType.ContinuousOtthymo)
                    {
                        // Reads "timeseries.out" in the run's temp folder; the path is plain
                        // concatenation, so TempFolderPath must end with a separator.
                        ContinuousOtthymoOutputReader creekOutput = new ContinuousOtthymoOutputReader(_hydrographOutputViewModel.SelectedRun.TempFolderPath + "timeseries.out");
                    
                        if (!creekOutput.HasResult)
                            return;

                        var timeseries= creekOutput.GetFlowFromLegend(this.Glyph, this.LegendType);
                        TimeSeries = timeseries;
                        DrawCurveItems(CalculatePoints(timeseries, ref minX, ref maxX), LegendType);
                    }
                    else
                    {
                        // Drawing the curve
                        foreach (SimulationSummary ss in _hydrographOutputViewModel.SelectedRun.GetSimulationSummary(Glyph.Id))
                        {
                            if (ss.FlowType == LegendType)
                            {
                                points = new List<System.Windows.Point>();

                                OutflowData = SimulationSummary.GetOutflowData(ss);
                                foreach (var item in OutflowData)
                                {
                                    minX = Math.Min(minX, item.DT);
                                    maxX = Math.Max(maxX, item.DT);
                                    points.Add(new System.Windows.Point(item.DT, item.Outflow));
                                }
                            

                                // For this glyph type the legend is renamed: Inflow becomes Major
                                // and Overflow becomes Minor. The new value stays on LegendType,
                                // so later summaries in this loop are compared against it and
                                // LegendName shows it.
                                if (Glyph is VO3.BusinessObjects.Otthymo.Operation.DuHyd)
                                {
                                    if (LegendType == FlowType.Inflow)
                                        LegendType = FlowType.Major;
                                    else if (LegendType == FlowType.Overflow)
                                        LegendType = FlowType.Minor;
                                }



                                DrawCurveItems(points, LegendType);

                                //calculating the statistics
                                Min = Convert.ToDouble(
                                    OutflowData.Min(ts => ts.Outflow).ToString(
                                        VO3MainViewModel.Singleton.PrecisionStringFormat));
                                Max = Convert.ToDouble(
                                    OutflowData.Max(ts => ts.Outflow).ToString(
                                        VO3MainViewModel.Singleton.PrecisionStringFormat));
                                Mean = Convert.ToDouble(
                                    OutflowData.Average(ts => ts.Outflow).ToString(
                                        VO3MainViewModel.Singleton.PrecisionStringFormat));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ThirdParty.Logger.Logger.Log.Debug(e);
            }
        }

        private void DrawCurveItems(List<System.Windows.Point> points, FlowType legend)
        {
            // ZedGraph takes separate x and y arrays, so the points are split; the bounds span so
            // wide an x range that in practice every point is inside it.
            FilteredPointList filteredPointList = new FilteredPointList(points.Select(point => point.X).ToArray(), points.Select(point => point.Y).ToArray());
            filteredPointList.SetBounds(-1e20, 1e20, -1);

            System.Drawing.Color gColor = ColorRotator.GetNextColor();

            // The label is "<glyph> - <legend>", and SymbolType.None draws a plain line with no
            // markers.
            LineItem line = new LineItem(Glyph.ToString() + " - " + legend.ToString(), filteredPointList, gColor, SymbolType.None);
            line.Line.Width = 2;
            line.Line.IsAntiAlias = true;
            line.IsVisible = true;
            line.Symbol.IsVisible = true;
            line.Label.IsVisible = true;
            // Adding to both lists lets IsSelected and LineColor reach this curve later.
            _hydrographOutputViewModel.FlowPane.CurveList.Add(line);
            _hydrograph.Add(line);
        }

        /// <summary>
        /// Converts each sample's date to an OLE Automation day number so the x values match the DT
        /// values used by the summary branch, and sets the statistics as a side effect.
        /// </summary>
        private List<System.Windows.Point> CalculatePoints(List<IDateTimeValue> flow, ref double minX, ref double maxX)
        {
            List<System.Windows.Point> points = new List<System.Windows.Point>();

            foreach (var item in flow)
            {
                points.Add(new System.Windows.Point(new XDate(Convert.ToDateTime(item.DateTime).ToOADate()), Convert.ToDouble(item.Value)));
            }

            // As in the other branch, minX and maxX only widen the range the caller passed in.
            // Empty flow throws and is caught by the caller's handler.
            minX = Math.Min(minX, flow.Min(f => new XDate(Convert.ToDateTime(f.DateTime).ToOADate())));
            maxX = Math.Max(maxX, flow.Max(f => new XDate(Convert.ToDateTime(f.DateTime).ToOADate())));

            //calculating the statistics
            Min = Convert.ToDouble(
                flow.Min(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
            Max = Convert.ToDouble(
                flow.Max(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
            Mean = Convert.ToDouble(
                flow.Average(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));

            return points;
        }
        /// <summary>
        /// update minimum, maximum, and mean for the selected time range
        /// </summary>
        /// <param name="startingTime"></param>
        /// <param name="endingTime"></param>
        public void updateStatistics(DateTime startingTime, DateTime endingTime)
        {


            // The branch follows the active project's type, not the selected run: SWMM reads
            // OutflowData, every other type reads TimeSeries. Only the continuous-model branch of
            // GenerateCurveItem fills TimeSeries.
            if (Project.ActiveProject.Type==ProjectType.SWMM)
            {
                // Returns before the notifications below, so bound views are not told of any
                // change.
                if (OutflowData == null)
                    return;
                //calculating the statistics
                if (OutflowData.Where(t => DateTime.FromOADate(t.DT) >= startingTime
                && DateTime.FromOADate(t.DT) <= endingTime).Count()>0)
                {
                    Min = Convert.ToDouble(
                        OutflowData.Where(t => DateTime.FromOADate(t.DT) >= startingTime
                            && DateTime.FromOADate(t.DT) <= endingTime)
                            .Min(ts => ts.Outflow).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
                    Max = Convert.ToDouble(
                        OutflowData.Where(t => DateTime.FromOADate(t.DT) >= startingTime
                            && DateTime.FromOADate(t.DT) <= endingTime)
                            .Max(ts => ts.Outflow).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
                    Mean = Convert.ToDouble(
                        OutflowData.Where(t => DateTime.FromOADate(t.DT) >= startingTime
                            && DateTime.FromOADate(t.DT) <= endingTime)
                            .Average(ts => ts.Outflow).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
                }
            }
            else
            {
                if (TimeSeries != null && TimeSeries.Where(t => t.DateTime >= startingTime
                && t.DateTime <= endingTime).Count()>0)
                {
                    Min = Convert.ToDouble(
                        TimeSeries.Where(t => t.DateTime >= startingTime
                            && t.DateTime <= endingTime)
                            .Min(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
                    Max = Convert.ToDouble(
                        TimeSeries.Where(t => t.DateTime >= startingTime
                            && t.DateTime <= endingTime)
                            .Max(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
                    Mean = Convert.ToDouble(
                        TimeSeries.Where(t => t.DateTime >= startingTime
                            && t.DateTime <= endingTime)
                            .Average(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
                }
            }

            // These are raised even when nothing matched and the values did not change.
            OnPropertyChanged("Mean");
            OnPropertyChanged("Min");
            OnPropertyChanged("Max");
        }
    }
}
