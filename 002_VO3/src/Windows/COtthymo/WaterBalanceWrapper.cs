/*
 * Supplies a view with the water balance of one glyph from a continuous simulation run, and looks
 * up water quality summaries the same way. WaterBalanceWrapper takes a scenario run and a glyph
 * and, from the glyph's type, picks a wetland or a catchment balance source. Each of its get
 * methods replaces the held balance and then raises a WaterBalance change notice, so bound views
 * read the new value. CatchmentWaterBlanceWrapper reads month, season and year summaries per glyph
 * from the run, or sums monthly records over a date range. CommandWaterQualityWrapper does the
 * month, season and year lookups for water quality. In these two classes a summary lookup with no
 * match returns null, and WaterBalance is null until a get method has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using VO3.BusinessObjects.Data;
using VALRENO.Common;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.COtthymo.LID;
using VO3.BusinessObjects.COtthymo.Operation;
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.COtthymo.HydroGraph;
using WaterQuality = VO3.BusinessObjects.COtthymo.WaterQuality;


namespace VO3.Windows.COtthymo
{
    /// <summary>
    /// a wrapper for water balance
    /// </summary>
    public class WaterBalanceWrapper : ViewModelBase
    {
        private ScenarioRunWrapper _scenarioRun;
        private VO3.BusinessObjects.Glyph _glyph;

        //internal data
        private WaterBalance _balance;
        /// <summary>
        /// Set once in the constructor, and every get method below goes through it, so the glyph's
        /// type at construction fixes which source is used for the wrapper's whole life.
        /// </summary>
        private IWaterBalanceWrapper _waterBlanceWrapper;

        public string ScenarioRunName
        {
            get { return _scenarioRun.Name; }
        }

        public WaterBalance WaterBalance
        {
            get { return _balance; }
        }

        public bool IsLID
        {
            get
            {
                // LID types count directly, and a junction or add-hyd node counts too when
                // IsOperation holds, so such operation nodes are treated like LID devices here.
                return (_glyph is SoakawayPit || _glyph is Chamber || _glyph is Pavement ||
                        _glyph is Bioretention || _glyph is EnhancedSwale || _glyph is GreenRoof ||
                        _glyph is RainGarden || IsOperation);
            }
        }

        /// <summary>
        /// Returns false for any glyph that is neither a Junction nor an AddHyd, since isValid
        /// stays at its initial value.
        /// </summary>
        public Boolean validateOperation(VO3.BusinessObjects.Glyph glyph)
        {
            bool isValid = false;
            // Parents are ordered by NHYD before Distinct, so index 0 is the parent with the
            // lowest NHYD; a glyph with no parents gives an empty list and the checks below return
            // false.
            var parentGlyphs = new List<VO3.BusinessObjects.Glyph>(glyph.ParentGlyphs.OrderBy(item => item.NHYD).Distinct());

            if (glyph is Junction)
            {
                // Only the lowest-NHYD parent decides for a junction: parents with NHYD 1 (a
                // route) and NHYD 3 (a StandHyd) give false, because the parent at index 0 is the
                // route.
                isValid = parentGlyphs.Count > 0 && (parentGlyphs[0] is NasHyd || parentGlyphs[0] is StandHyd);
            }
            else if (glyph is AddHyd)
            {
                // An add-hyd node needs just one NasHyd or StandHyd among any of its parents.
                isValid = parentGlyphs.Any(g => (g is NasHyd || g is StandHyd));
            }


            return isValid;
        }

        public bool IsOperation
        {
            // The type test runs first and short-circuits, so validateOperation only walks the
            // parents of junction and add-hyd glyphs.
            get { return (_glyph is Junction || _glyph is AddHyd) && validateOperation(_glyph); }
        }

        public bool IsWetland
        {
            get { return _glyph is RouteWetland; }
        }

        public WaterBalanceWrapper(ScenarioRunWrapper scenarioRun, VO3.BusinessObjects.Glyph glyph)
        {
            _scenarioRun = scenarioRun;
            _glyph = glyph;

            if (_glyph is RouteWetland)
            {
                // The run is passed through an as-cast, so a run of another type reaches the
                // source as null.
                _waterBlanceWrapper = new WetlandWaterBlanceWrapper(_scenarioRun.Run as RunGroupContinuousOtthymo);
            }
            else
            {
                _waterBlanceWrapper = new CatchmentWaterBlanceWrapper(_scenarioRun.Run as RunGroupContinuousOtthymo);
            }

        }

        /// <summary>
        /// get water balance of the glyph for a specified year
        /// </summary>
        /// <param name="year"></param>
        public void getYearBalance(int year)
        {
            // Assigned before the notice is raised, so handlers that read WaterBalance see the new
            // year's values.
            _balance = _waterBlanceWrapper.GetYearWaterBalance(_glyph, year);
            OnPropertyChanged("WaterBalance");
        }

        /// <summary>
        /// get water balance of the glyph for a specified month
        /// </summary>
        /// <param name="month"></param>
        public void getMonthBalance(WaterBalanceMonthType month)
        {
            _balance = _waterBlanceWrapper.GetMonthWaterBalance(_glyph, month);
            OnPropertyChanged("WaterBalance");
        }

        public void getSeasonBalance(WaterBalanceSeasonType season)
        {
            _balance = _waterBlanceWrapper.GetSeasonWaterBalance(_glyph, season);
            OnPropertyChanged("WaterBalance");
        }

        public void getTimeRangeBalance(DateTime startingTime, DateTime endingTime)
        {
            // The end is pushed to the last time step of the ending day so that the whole day is
            // included; with a 5 minute step, an ending time of June 30 00:00 becomes July 1 00:00
            // minus 5 minutes, June 30 23:55.
            _balance = _waterBlanceWrapper.GetTimeRangeWaterBalance(_glyph, startingTime, endingTime.AddDays(1).AddMinutes(-1 * VO3.BusinessObjects.Project.ActiveProject.ContinuousOtthymoEngineParameters.TimeStepParameters.SimulationTimeStep));
            OnPropertyChanged("WaterBalance");
        }

    }

    public class CommandWaterQualityWrapper : IWaterQualityWrapper
    {
        #region internal variables
        private RunGroupContinuousOtthymo _run;
        private Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>> _pList = new Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>>();
        private Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>> _etList = new Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>>();
        private Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>> _infilList = new Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>>();
        private Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>> _gwiList = new Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>>();
        private Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>> _runoffList = new Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>>();
        #endregion

        public CommandWaterQualityWrapper(RunGroupContinuousOtthymo run)
        {
            _run = run;
        }



        public WaterQuality GetMonthWaterQuality(VO3.BusinessObjects.Glyph glyph, WaterQualityMonthType month)
        {

            // The month enum is converted to its integer value and compared with each monthly
            // summary's Month; the first match is returned.
            var wqs = _run.GetWaterQualityFromSumulationSummary(glyph, WaterQualitySummaryType.Month).Where(sum => (sum as WaterQualityMonthly).Month == (Convert.ToInt32(month)));
            if (wqs.Count() > 0)
            {
                return wqs.First();
            }
            return null;

        }

        public WaterQuality GetSeasonWaterQuality(VO3.BusinessObjects.Glyph glyph, WaterQualitySeasonType season)
        {
            // Season summaries are matched on the enum value itself, with no integer conversion.
            var wqs = _run.GetWaterQualityFromSumulationSummary(glyph, WaterQualitySummaryType.Season).Where(sum => (sum as WaterQualitySeasonal).Season == season);
            if (wqs.Count() > 0)
            {
                return wqs.First();
            }
            return null;
        }

        public WaterQuality GetYearWaterQuality(VO3.BusinessObjects.Glyph glyph, int year)
        {
            // Returns the first yearly summary for the given year, or null when the run holds none
            // for that year.
            var wqs = _run.GetWaterQualityFromSumulationSummary(glyph, WaterQualitySummaryType.Year).Where(sum => (sum as WaterQualityYearly).Year == year);
            if (wqs.Count() > 0)
            {
                return wqs.First();
            }
            return null;
        }

    }

    /// <summary>
    /// Catchment water balance wrapper
    /// </summary>
    public class CatchmentWaterBlanceWrapper : IWaterBalanceWrapper
    {
        #region internal variables
        private RunGroupContinuousOtthymo _run;
        private Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>> _pList = new Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>>();
        private Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>> _etList = new Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>>();
        private Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>> _infilList = new Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>>();
        private Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>> _gwiList = new Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>>();
        private Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>> _runoffList = new Dictionary<VO3.BusinessObjects.Glyph, List<VO3.BusinessObjects.Interfaces.IDateTimeValue>>();
        #endregion

        public CatchmentWaterBlanceWrapper(RunGroupContinuousOtthymo run)
        {
            _run = run;
        }

        public WaterBalance GetTimeRangeWaterBalance(VO3.BusinessObjects.Glyph glyph, DateTime startingTime, DateTime endingTime)
        {
            // Monthly records are kept when their PeakFlowTime lies within the range, both ends
            // inclusive; a record whose peak falls just after endingTime is left out even if its
            // month overlaps the range.
            var wbs = _run.GetMonthlyWaterBalance(glyph).Where(t => t.PeakFlowTime >= startingTime && t.PeakFlowTime <= endingTime);
            // A yearly object only serves as the container for the totals; when no monthly record
            // matches, every sum is zero, so this method returns zeros rather than null.
            WaterBalanceYearly wb = new WaterBalanceYearly();
            wb.Precipitation = wbs.Sum(t => t.Precipitation);
            wb.Runoff = wbs.Sum(t => t.Runoff);
            wb.Infiltration = wbs.Sum(t => t.Infiltration);
            wb.GWI = wbs.Sum(t => t.GWI);
            wb.ET = wbs.Sum(t => t.ET);
            return wb;
        }

        public WaterBalance GetMonthWaterBalance(VO3.BusinessObjects.Glyph glyph, WaterBalanceMonthType month)
        {

            // The month enum becomes an integer to match WaterBalanceMonthly.Month; if no summary
            // has that month, null is returned and the caller's WaterBalance becomes null.
            var wbs = _run.GetWaterBalanceFromSumulationSummary(glyph, WaterBalanceSummaryType.Month).Where(sum => (sum as WaterBalanceMonthly).Month == (Convert.ToInt32(month)));
            if (wbs.Count() > 0)
            {
                return wbs.First();
            }
            return null;
        }

        public WaterBalance GetSeasonWaterBalance(VO3.BusinessObjects.Glyph glyph, WaterBalanceSeasonType season)
        {
            // Picks the first season summary whose Season equals the requested enum value.
            var wbs = _run.GetWaterBalanceFromSumulationSummary(glyph, WaterBalanceSummaryType.Season).Where(sum => (sum as WaterBalanceSeasonal).Season == season);
            if (wbs.Count() > 0)
            {
                return wbs.First();
            }
            return null;
        }

        public WaterBalance GetYearWaterBalance(VO3.BusinessObjects.Glyph glyph, int year)
        {
            // Yearly summaries are matched on Year; asking for a year outside the simulation gives
            // null.
            var wbs = _run.GetWaterBalanceFromSumulationSummary(glyph, WaterBalanceSummaryType.Year).Where(sum => (sum as WaterBalanceYearly).Year == (year));
            if (wbs.Count() > 0)
            {
                return wbs.First();
            }
            return null;
        }
    }
}
