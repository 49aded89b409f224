/*
 * Wraps one scenario run's daily result series for a glyph and picks which result column to fetch
 * from the comparison type. It exposes the series with rounded min, max and mean, plus a display
 * color, for binding. The constructor maps the variable to an integer result index, fetches the
 * series only when an index was found, and computes statistics over the whole series.
 * updateStatistics later recomputes them over a date window and raises change notices, which the
 * constructor does not.
 */
using System.Linq;

namespace VO3.Windows.COtthymo
{
    public class TimeSeriesWrapper : VALRENO.Common.ViewModelBase
    {
        ScenarioRunWrapper _scenarioRun;
        VO3.BusinessObjects.Glyph _glyph;
        System.Enum _variable;
        ScenarioComparisonType _compareType;
        System.Collections.Generic.IEnumerable<VO3.BusinessObjects.Interfaces.IDateTimeValue> _timeseries;
        /// <summary>
        /// Min, Max and Mean stay 0 when no series was fetched.
        /// </summary>
        public double Min { get; set; }
        public double Max { get; set; }
        public double Mean { get; set; }


        public TimeSeriesWrapper(ScenarioRunWrapper scenarioRun, VO3.BusinessObjects.Glyph glyph, System.Enum variable, ScenarioComparisonType compareType, System.Windows.Media.Color color)
        {
            _scenarioRun = scenarioRun;
            _glyph = glyph;
            _variable = variable;
            _compareType = compareType;
            Color = color;

            // A value of -1 means that no result column was chosen. It stays -1 for JustFlow on an
            // unlisted glyph type and for any comparison type not handled below; in both cases no
            // series is fetched.
            int resultIndex = -1;
            switch (_compareType)
            {
                case ScenarioComparisonType.SameType:
                    // The enum's underlying integer is used directly as the result index.
                    resultIndex = System.Convert.ToInt32(_variable);
                    break;
                case ScenarioComparisonType.DiffCatchments:
                    resultIndex = System.Convert.ToInt32(_variable);
                    //fix for projects pre 5.1.1
                    if (glyph is BusinessObjects.COtthymo.HydroGraph.StandHyd)
                    {
                        //Catchments used to have their own flow enum now use the hydrograph one
                        if (resultIndex == System.Convert.ToInt32(BusinessObjects.COtthymo.ContinuousOtthymoNasHydResultType.GroundwaterRecharge))
                        {
                            resultIndex = System.Convert.ToInt32(BusinessObjects.COtthymo.ContinuousOtthymoStandHydResultType.GroundwaterRecharge);
                        }

                        // This check runs after the one above, so an index that was already
                        // remapped is tested again against the NasHyd Flow value.
                        if (resultIndex == System.Convert.ToInt32(BusinessObjects.COtthymo.ContinuousOtthymoNasHydResultType.Flow))
                        {
                            resultIndex = System.Convert.ToInt32(BusinessObjects.COtthymo.ContinuousOtthymoStandHydResultType.FlowTotal);
                        }
                    }
                    break;
                case ScenarioComparisonType.JustFlow:
                    // JustFlow ignores the variable and picks each glyph type's flow or outflow
                    // column.
                    if (glyph is BusinessObjects.COtthymo.HydroGraph.NasHyd)
                    {
                        resultIndex = System.Convert.ToInt32(BusinessObjects.COtthymo.ContinuousOtthymoNasHydResultType.Flow);
                    }
                    else if (glyph is BusinessObjects.COtthymo.HydroGraph.StandHyd)
                    {
                        resultIndex = System.Convert.ToInt32(BusinessObjects.COtthymo.ContinuousOtthymoStandHydResultType.FlowTotal);
                    }
                    else if (glyph is BusinessObjects.COtthymo.Operation.AddHyd)
                    {
                        resultIndex = System.Convert.ToInt32(BusinessObjects.COtthymo.ContinuousOtthymoAddHydResultType.Flow);
                    }
                    else if (glyph is BusinessObjects.COtthymo.Route.RouteChannel)
                    {
                        resultIndex = System.Convert.ToInt32(BusinessObjects.COtthymo.ContinuousOtthymoRouteChannelResultType.Outflow);
                    }
                    else if (glyph is BusinessObjects.COtthymo.Route.RouteReservoir)
                    {
                        resultIndex = System.Convert.ToInt32(BusinessObjects.COtthymo.ContinuousOtthymoRouteReservoirResultType.Outflow);
                    }
                    else if (glyph is BusinessObjects.COtthymo.Route.RouteWetland)
                    {
                        resultIndex = System.Convert.ToInt32(BusinessObjects.COtthymo.ContinuousOtthymoRouteWetlandResultType.Outflow);
                    }
                    break;
            }

            // Results are taken from the run cast to RunGroupContinuousOtthymo and summarized by
            // day.
            if (resultIndex > -1)
                _timeseries = (scenarioRun.Run as BusinessObjects.Data.RunGroupContinuousOtthymo).GetDataResult(glyph, resultIndex, BusinessObjects.COtthymo.ContinuousOtthymoDataSummaryIntervalType.Day);

            if (_timeseries != null)
            {
                // Each statistic is formatted with the application's precision format string and
                // then parsed back, which rounds it to the shown precision; for example, with a
                // format like 0.00, a value of 3.14159 becomes 3.14.
                Min = System.Convert.ToDouble(_timeseries.Min(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
                Max = System.Convert.ToDouble(_timeseries.Max(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
                Mean = System.Convert.ToDouble(_timeseries.Average(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
            }
        }

        public void updateStatistics(System.DateTime startingTime, System.DateTime endingTime)
        {
            // The statistics change only when at least one point falls inside the inclusive
            // window; otherwise the previous values stay. The filter is evaluated again for each
            // statistic.
            if (_timeseries != null && _timeseries.Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime).Count() > 0)
            {
                Min = System.Convert.ToDouble(_timeseries.Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime).Min(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
                Max = System.Convert.ToDouble(_timeseries.Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime).Max(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
                Mean = System.Convert.ToDouble(_timeseries.Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime).Average(ts => ts.Value).ToString(VO3MainViewModel.Singleton.PrecisionStringFormat));
                // Notices are raised here because the auto-properties do not raise them when set.
                OnPropertyChanged("Mean");
                OnPropertyChanged("Min");
                OnPropertyChanged("Max");
            }
        }

        public string ScenarioRunName
        {
            get { return _scenarioRun.Name; }
        }

        /// <summary>
        /// Null when no result index was chosen or the run returned no series.
        /// </summary>
        public System.Collections.Generic.IEnumerable<VO3.BusinessObjects.Interfaces.IDateTimeValue> TimeSeries
        {
            get { return _timeseries; }
        }

        public System.Windows.Media.Color Color { get; set; }

    }
}
