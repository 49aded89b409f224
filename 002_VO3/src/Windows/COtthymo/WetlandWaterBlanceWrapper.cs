/*
 * Produces water balance figures for wetland glyphs of a continuous run. Season, year and month
 * figures are taken from the run's simulation summary. Time-range figures are summed from the time
 * series output file. A glyph's time series is read once into seven parallel dictionaries keyed by
 * glyph and reused on later calls; getTimeSeriesResult loads it on first use, before
 * GetTimeRangeWaterBalance reads the dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.Schema;

namespace VO3.Windows.COtthymo
{
    public class WetlandWaterBlanceWrapper:IWaterBalanceWrapper
    {
        private RunGroupContinuousOtthymo _run;

        /// <summary>
        /// There is one dictionary per result type; all seven receive a glyph together, so a key
        /// present in _pList is present in the others.
        /// </summary>
        private Dictionary<Glyph, List<IDateTimeValue>> _pList = new Dictionary<Glyph, List<IDateTimeValue>>();
        private Dictionary<Glyph, List<IDateTimeValue>> _inflowUpList = new Dictionary<Glyph, List<IDateTimeValue>>();
        private Dictionary<Glyph, List<IDateTimeValue>> _seepageList = new Dictionary<Glyph, List<IDateTimeValue>>();
        private Dictionary<Glyph, List<IDateTimeValue>> _infilList = new Dictionary<Glyph, List<IDateTimeValue>>();
        private Dictionary<Glyph, List<IDateTimeValue>> _etStorageList = new Dictionary<Glyph, List<IDateTimeValue>>();
        private Dictionary<Glyph, List<IDateTimeValue>> _etFringeList = new Dictionary<Glyph, List<IDateTimeValue>>();
        private Dictionary<Glyph, List<IDateTimeValue>> _outflowList = new Dictionary<Glyph, List<IDateTimeValue>>();

        public WetlandWaterBlanceWrapper(RunGroupContinuousOtthymo run)
        {
            _run = run;
        }

        private void getTimeSeriesResult(Glyph glyph)
        {
            // _pList acts as the loaded marker for all seven caches.
            if (!_pList.ContainsKey(glyph))
            {
                // The file name is appended directly, so TempFolderPath must end with its
                // separator; a new reader is built on every cache miss.
                ContinuousOtthymoOutputReader reader = new ContinuousOtthymoOutputReader(_run.TempFolderPath + "timeseries.out");
                // When the file has no result nothing is cached, so the caller returns null and a
                // later call for the same glyph reads the file again.
                if (reader.HasResult)
                {
                    List<IDateTimeValue> PList = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoRouteWetlandResultType.P));
                    List<IDateTimeValue> InflowUpList = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoRouteWetlandResultType.InflowUpstream));
                    List<IDateTimeValue> ETSList = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoRouteWetlandResultType.StorageET));
                    List<IDateTimeValue> ETFList = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoRouteWetlandResultType.FringeET));
                    List<IDateTimeValue> SeepageList = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoRouteWetlandResultType.Seepage));
                    List<IDateTimeValue> InfilList = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoRouteWetlandResultType.FringeInfil));
                    List<IDateTimeValue> OutflowList = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoRouteWetlandResultType.Outflow));

                    _pList.Add(glyph, PList);
                    _inflowUpList.Add(glyph, InflowUpList);
                    _etStorageList.Add(glyph, ETSList);
                    _etFringeList.Add(glyph, ETFList);
                    _seepageList.Add(glyph, SeepageList);
                    _infilList.Add(glyph, InfilList);
                    _outflowList.Add(glyph, OutflowList);
                }
            }
        }

        private void getSeasonMonth(WaterBalanceSeasonType season, out int startMonth, out int endMonth)
        {
            // Any season not handled below keeps 1 for both months.
            startMonth = 1;
            endMonth = 1;
            switch (season)
            {
                case WaterBalanceSeasonType.Spring:
                    startMonth = 3;
                    endMonth = 5;
                    break;
                case WaterBalanceSeasonType.Summer:
                    startMonth = 6;
                    endMonth = 8;
                    break;
                case WaterBalanceSeasonType.Fall:
                    startMonth = 9;
                    endMonth = 11;
                    break;
                case WaterBalanceSeasonType.Winter:
                    // Winter wraps the year end from December to February, so here startMonth is
                    // greater than endMonth.
                    startMonth = 12;
                    endMonth = 2;
                    break;
            }
        }

        public WaterBalance GetSeasonWaterBalance(Glyph glyph, WaterBalanceSeasonType season)
        {
            // Each summary entry is cast to WaterBalanceSeasonal; the first match is returned, or
            // null when the summary holds none for that season.
            IEnumerable<WaterBalance> wb = _run.GetWaterBalanceFromSumulationSummary(glyph, WaterBalanceSummaryType.Season).Where(sum => (sum as WaterBalanceSeasonal).Season == season);
            if (wb.Count() > 0)
            {
                return wb.First();
            }
            return null;
        }

        public WaterBalance GetTimeRangeWaterBalance(Glyph glyph, DateTime startingTime, DateTime endingTime)
        {
            getTimeSeriesResult(glyph);
            if (!_pList.ContainsKey(glyph))
            {
                return null;
            }            
            // Both bounds are inclusive, and these Where queries are deferred until they are
            // summed below.
            var PList = _pList[glyph].Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime);
            var InflowUpList = _inflowUpList[glyph].Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime);
            var ETSList = _etStorageList[glyph].Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime);
            var ETFList = _etFringeList[glyph].Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime);
            var SeepageList = _seepageList[glyph].Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime);
            var InfilList = _infilList[glyph].Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime);
            var OutflowList = _outflowList[glyph].Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime);

            // The glyph must be a RouteWetland, and the largest Area on its storage curve becomes
            // the divisor.
            double wetlandStrageArea = Convert.ToDouble((glyph as RouteWetland).StorageCurve.Max(curve => curve.Area));
            double ts = Project.ActiveProject.ContinuousOtthymoEngineParameters.TimeStepParameters.SimulationTimeStep * 60;
            // Summed flows are scaled by time step over storage area; for a time step value of 5,
            // ts is 300, and with a maximum area of 10000 the factor is 300 / 10000 * 1000 = 30.
            double factor = ts / wetlandStrageArea * 1000;

            // A WaterBalanceYearly carries the totals for any range; precipitation is left
            // unscaled, ET adds storage and fringe ET, and Infiltration adds seepage and fringe
            // infiltration.
            WaterBalanceYearly wb = new WaterBalanceYearly()
            {
                Precipitation = PList.Sum(t => t.Value),
                GWI = InflowUpList.Sum(t => t.Value) * factor,
                ET = (ETSList.Sum(t => t.Value) + ETFList.Sum(t => t.Value)) * factor,
                Infiltration = (SeepageList.Sum(t => t.Value) + InfilList.Sum(t => t.Value)) * factor,
                Runoff = OutflowList.Sum(t => t.Value) * factor
            };

            return wb;
        }

        public WaterBalance GetYearWaterBalance(Glyph glyph, int year)
        {
            // Each summary entry is cast to WaterBalanceYearly and matched on Year; null is
            // returned when no year matches.
            IEnumerable<WaterBalance> wb = _run.GetWaterBalanceFromSumulationSummary(glyph, WaterBalanceSummaryType.Year).Where(sum => (sum as WaterBalanceYearly).Year == year);
            if (wb.Count() > 0)
            {
                return wb.First();
            }
            return null;
        }

        public WaterBalance GetMonthWaterBalance(Glyph glyph, WaterBalanceMonthType month)
        {
            // The month enum is compared by its underlying integer value against each
            // WaterBalanceMonthly's Month.
            IEnumerable<WaterBalance> wb = _run.GetWaterBalanceFromSumulationSummary(glyph, WaterBalanceSummaryType.Month).Where(sum => (sum as WaterBalanceMonthly).Month == Convert.ToInt32(month));
            if (wb.Count() > 0)
            {
                return wb.First();
            }
            return null;
        }
    }
}
