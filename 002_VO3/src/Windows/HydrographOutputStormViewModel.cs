/*
 * Shows one storm's rainfall as a bar series in the parent hydrograph view model's precipitation
 * pane. The constructor gives the storm a color from ColorRotator when it has none.
 * GenerateCurveItem then builds the bar series once from the storm's data values and widens the
 * caller's x range. When the selected run is continuous, it keeps only values inside that run's
 * analysis window. IsSelected and BarColor change that bar and ask the parent to redraw, so they
 * rely on GenerateCurveItem having built it first.
 */
using VALRENO.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using VO3.BusinessObjects;
using ThirdParty.Logger;
using ZedGraph;
using System.Windows;
using System.Windows.Media;
using VO3.BusinessObjects.Otthymo.LID;
using VO3.BusinessObjects.Otthymo.LID.Chamber;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Otthymo.Route;


namespace VO3.Windows
{
    public class HydrographOutputStormViewModel : ViewModelBase
    {

        #region Fields

        /// <summary>
        /// Built once by GenerateCurveItem and null until then; the getter and setter of IsSelected
        /// and the BarColor setter dereference it.
        /// </summary>
        private BarItem _rainGraph;
        private HydrographOutputViewModel _hydrographOutputViewModel;

        #endregion

        #region Properties

        /// <summary>
        /// Shows or hides the bar and redraws, then passes true so the parent re-raises its
        /// all-hyetographs checkbox state, which the parent skips while it is setting every storm
        /// itself.
        /// </summary>
        public bool IsSelected { get { return _rainGraph.IsVisible; } set { _rainGraph.IsVisible = value; _hydrographOutputViewModel.RefreshGraph(); _hydrographOutputViewModel.RefreshCheckBox(true); OnPropertyChanged("IsSelected"); } }

        public Storm Storm { get; set; }

        #endregion

        public System.Windows.Media.Color BarColor
        {
            get
            {
                // The constructor always fills Storm.Color, so Value does not throw here for a
                // storm passed through it.
                return Storm.Color.Value;
            }
            set
            {
                Storm.Color = value;
                // Reads the new color back through the getter and converts it to a System.Drawing
                // color, which the ZedGraph bar fill uses.
                _rainGraph.Bar.Fill.Color = System.Drawing.Color.FromArgb(BarColor.A, BarColor.R, BarColor.G, BarColor.B);
                _hydrographOutputViewModel.RefreshGraph();
                OnPropertyChanged("BarColor");
            }
        }



        #region Constructors

        public HydrographOutputStormViewModel(Storm storm, HydrographOutputViewModel hydrographOutputViewModel)
        {
            Storm = storm;
            // Only a storm without a color gets one, so a storm that already carries a color keeps
            // it when the view model is rebuilt.
            if (!Storm.Color.HasValue)
            {
                //set color
                var color = ColorRotator.GetNextColor();
                storm.Color = new System.Windows.Media.Color() { A = color.A, R = color.R, G = color.G, B = color.B };
            }
            _hydrographOutputViewModel = hydrographOutputViewModel;

            
        }
        #endregion

        #region Methods

        public void GenerateCurveItem(ref double minX, ref double maxX)
        {
            List<System.Windows.Point> points = new List<System.Windows.Point>();

            try
            {
                // Take out the rain data to create the bar chart
                if (_rainGraph == null && _hydrographOutputViewModel.SelectedRun != null)
                {
                    double xValue;
                    // For any run that is not continuous this is null, and every data value is
                    // charted without date filtering.
                    RunGroupContinuousOtthymo run = _hydrographOutputViewModel.SelectedRun as RunGroupContinuousOtthymo;
                    try
                    {
                        foreach (var dataValues in Storm.GetDataValuesList())
                        {
                            if(run!=null)
                            {
                                if (dataValues.DateTime < run.StartAnalysisOn)
                                    continue; //ignore this data, not in the analysis time
                                // The end bound runs one full day past EndAnalysisOn, so when
                                // EndAnalysisOn falls at midnight, every value on that last day is
                                // kept.
                                if (dataValues.DateTime >= run.EndAnalysisOn.AddDays(1))
                                    continue;
                            }

                            //convert time unit for continuous type
                            if(Project.ActiveProject.Type!= ProjectType.Otthymo)
                            {
                                xValue = dataValues.DateTime.ToOADate();
                                
                            }
                            else
                            {
                                // For Otthymo projects the x value is in hours since
                                // DateTime.MinValue. Other projects use OLE automation dates,
                                // which count days, so two values one day apart are 24.0 apart
                                // here but 1.0 apart there.
                                xValue = (dataValues.DateTime - DateTime.MinValue).TotalHours;
                            }

                            // Widens the caller's running range rather than replacing it.
                            minX = Math.Min(minX, xValue);
                            maxX = Math.Max(maxX, xValue);

                            points.Add(new System.Windows.Point(xValue, dataValues.Value));
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // If reading the values throws, the points gathered so far are still charted.
                    FilteredPointList precipitationPointlist = new FilteredPointList(points.Select(point => point.X).ToArray(), points.Select(point => point.Y).ToArray());
                    // The bounds are wide enough to cover any x value produced above.
                    precipitationPointlist.SetBounds(-1e20, 1e20, -1);

                    _rainGraph = new BarItem(Storm.Name, precipitationPointlist,
                        System.Drawing.Color.FromArgb(BarColor.A, BarColor.R, BarColor.G, BarColor.B));
                    _rainGraph.IsVisible = true;
                    _rainGraph.Label.IsVisible = true;
                    // The bar is added to the parent's precipitation pane, which the parent clears
                    // before rebuilding its storms.
                    _hydrographOutputViewModel.PrecipitationPane.CurveList.Add(_rainGraph);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion
    }
}
