/*
 * Describes one continuous simulation run and serves its results. The run links flow, temperature,
 * evaporation and groundwater groups by Id, and resolves each object from the active project when
 * it is first read. Each time a group changes, the analysis window is recomputed as the overlap of
 * every linked series. Results are read back from output files in TempFolderPath: per-step series
 * come from "timeseries.out", and monthly balances and quality come from the monthly summary file.
 * The monthly data also feeds a lazily built list of simulation summaries. The string indexer
 * validates the run's inputs against the climate data.
 */
using Microsoft.Scripting.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ThirdParty.Logger;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.COtthymo.HydroGraph;
using VO3.BusinessObjects.COtthymo.LID;
using VO3.BusinessObjects.COtthymo.Operation;
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.COtthymo.Utility;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VALRENO.Common;
using System.Collections.ObjectModel;
using VO3.BusinessObjects.Qualhymo;

namespace VO3.BusinessObjects.Data
{

    /// <summary>
    /// Both interfaces are served from the same two output files. Nothing is computed here until a
    /// result or summary is asked for, and each call opens the file it needs again.
    /// </summary>
    public class RunGroupContinuousOtthymo : RunGroup, IRunSimulationSummary, IRun
    {
        #region Attributes

        /// <summary>
        /// Cached group objects are resolved from the matching Id properties. Each stays null until
        /// it is read after its Id is set, or until it is assigned directly.
        /// </summary>
        private FlowGroup _flowGroup;
        private TemperatureGroup _temperatureGroup;
        private EvaporationGroup _evaporationGroup;
        private GroundwaterGroup _groundwaterGroup;
        /// <summary>
        /// Only the two window dates are serialized as fields. The climate groups are persisted
        /// through their Id properties, which carry DataMember, while the object properties are
        /// NotMapped.
        /// </summary>
        [DataMember]
        private DateTime _startAnalysisOn;
        [DataMember]
        private DateTime _endAnalysisOn;
        /// <summary>
        /// Backing store for SimulationSummary. Null means not loaded yet. An empty collection
        /// means it was loaded with no result file, or it was cleared.
        /// </summary>
        private MTObservableCollection<SimulationSummary> _simulationSummary;
        /// <summary>
        /// Created on first read of ArrayWriter and emptied by ClearSimulationResults.
        /// </summary>
        private ArrayWriter<float> _arrayWriter;
        #endregion Attributes
        #region Constructors

        public RunGroupContinuousOtthymo()
        {
        }

        #endregion Constructors
        /// <summary>
        /// The persisted link to the flow group. The FlowGroup object is looked up from this value
        /// and is not stored itself.
        /// </summary>
        [DataMember]
        public Guid FlowGroupId { get; set; }

        [NotMapped]
        public FlowGroup FlowGroup
        {
            get
            {
                // The lookup runs only while the cache is empty and the Id is not Guid.Empty. If
                // no group in the active project has that Id, the cache stays null and every later
                // read searches again.
                if (FlowGroupId != Guid.Empty && _flowGroup == null)
                    _flowGroup = Project.ActiveProject.FlowGroups.Where(item => item.Id == FlowGroupId).FirstOrDefault();
                return _flowGroup;
            }
            set
            {
                // Assigning the same instance returns early. No change event is raised and the
                // analysis window is not reset.
                if (_flowGroup == value)
                    return;
                _flowGroup = value;
                // A null group clears the Id to Guid.Empty, which the getter treats as no link.
                FlowGroupId = value != null ? value.Id : Guid.Empty;
                OnPropertyChanged("FlowGroup");
                // Any change of climate group recomputes the analysis window from the overlap of
                // all linked groups. This overwrites dates that were entered by hand, but only
                // when both ends of the overlap are known.
                SetStartEndDateFromStorm();
            }
        }

        [DataMember]
        public Guid TemperatureGroupId { get; set; }

        [NotMapped]
        public TemperatureGroup TemperatureGroup
        {
            // Same Id-and-cache pattern as FlowGroup, searching the active project's
            // TemperatureGroups.
            get
            {
                if (TemperatureGroupId != Guid.Empty && _temperatureGroup == null)
                    _temperatureGroup = Project.ActiveProject.TemperatureGroups.Where(item => item.Id == TemperatureGroupId).FirstOrDefault();
                return _temperatureGroup;
            }
            set
            {
                if (_temperatureGroup == value)
                    return;
                _temperatureGroup = value;
                TemperatureGroupId = value != null ? value.Id : Guid.Empty;
                OnPropertyChanged("TemperatureGroup");
                SetStartEndDateFromStorm();
            }
        }

        [DataMember]
        public Guid EvaporationGroupId { get; set; }

        [NotMapped]
        public EvaporationGroup EvaporationGroup
        {
            // Same Id-and-cache pattern as FlowGroup, searching the active project's
            // EvaporationGroups.
            get
            {
                if (EvaporationGroupId != Guid.Empty && _evaporationGroup == null)
                    _evaporationGroup = Project.ActiveProject.EvaporationGroups.Where(item => item.Id == EvaporationGroupId).FirstOrDefault();
                return _evaporationGroup;
            }
            set
            {
                if (_evaporationGroup == value)
                    return;
                _evaporationGroup = value;
                EvaporationGroupId = value != null ? value.Id : Guid.Empty;
                OnPropertyChanged("EvaporationGroup");
                SetStartEndDateFromStorm();
            }
        }

        [DataMember]
        public Guid GroundwaterGroupId { get; set; }

        [NotMapped]
        public GroundwaterGroup GroundwaterGroup
        {
            // Same Id-and-cache pattern as FlowGroup, searching the active project's
            // GroundwaterGroups.
            get
            {
                if (GroundwaterGroupId != Guid.Empty && _groundwaterGroup == null)
                    _groundwaterGroup = Project.ActiveProject.GroundwaterGroups.Where(item => item.Id == GroundwaterGroupId).FirstOrDefault();
                return _groundwaterGroup;
            }
            set
            {
                if (_groundwaterGroup == value)
                    return;
                _groundwaterGroup = value;
                GroundwaterGroupId = value != null ? value.Id : Guid.Empty;
                OnPropertyChanged("GroundwaterGroup");
                SetStartEndDateFromStorm();
            }
        }

        public DateTime StartAnalysisOn
        {
            get
            {
                return _startAnalysisOn;
            }
            set
            {
                // SetModified gets the old value before the field is overwritten. Reversing these
                // two lines would report the new value as both old and new.
                SetModified(this, "StartAnalysisOn", _startAnalysisOn, value);
                _startAnalysisOn = value;
                OnPropertyChanged("StartAnalysisOn");
            }
        }
        public DateTime EndAnalysisOn
        {
            get
            {
                return _endAnalysisOn;
            }
            set
            {
                // Same order as StartAnalysisOn: the old value is handed to SetModified before the
                // assignment.
                SetModified(this, "EndAnalysisOn", _endAnalysisOn, value);
                _endAnalysisOn = value;
                OnPropertyChanged("EndAnalysisOn");
            }
        }

        public override bool HasData()
        {
            // Results count as present only when the time-series output file exists. The path is
            // joined by plain concatenation, so TempFolderPath must end with a directory
            // separator.
            return File.Exists(TempFolderPath + "timeseries.out");
        }

        /// <summary>
        /// Gives the latest start among the linked groups, which is the first moment at which every
        /// series has data. For example, rain starting at tick 100 and temperature at tick 250 give
        /// 250. Unlinked groups and groups without a StartingTime are skipped, and the result is
        /// null when none has one.
        /// </summary>
        private DateTime? StartingTimeFromClimateData
        {
            get
            {
                DateTime? startDate = null;

                if (this.RainGroup != null)
                {
                    // The first available start seeds the value. Each later group replaces it only
                    // when its start is later, compared by Ticks.
                    if (this.RainGroup.StartingTime.HasValue)
                        startDate = !startDate.HasValue ? this.RainGroup.StartingTime : new DateTime(Math.Max(startDate.Value.Ticks, this.RainGroup.StartingTime.Value.Ticks));
                }
                if (this.TemperatureGroup != null)
                {
                    if (this.TemperatureGroup.StartingTime.HasValue)
                        startDate = !startDate.HasValue ? this.TemperatureGroup.StartingTime : new DateTime(Math.Max(startDate.Value.Ticks, this.TemperatureGroup.StartingTime.Value.Ticks));
                }
                if (this.EvaporationGroup != null)
                {
                    if (this.EvaporationGroup.StartingTime.HasValue)
                        startDate = !startDate.HasValue ? this.EvaporationGroup.StartingTime : new DateTime(Math.Max(startDate.Value.Ticks, this.EvaporationGroup.StartingTime.Value.Ticks));
                }
                if (this.GroundwaterGroup != null)
                {
                    if (this.GroundwaterGroup.StartingTime.HasValue)
                        startDate = !startDate.HasValue ? this.GroundwaterGroup.StartingTime : new DateTime(Math.Max(startDate.Value.Ticks, this.GroundwaterGroup.StartingTime.Value.Ticks));
                }
                if (this.FlowGroup != null)
                {
                    if (this.FlowGroup.StartingTime.HasValue)
                        startDate = !startDate.HasValue ? this.FlowGroup.StartingTime : new DateTime(Math.Max(startDate.Value.Ticks, this.FlowGroup.StartingTime.Value.Ticks));
                }
                return startDate;
            }
        }
        /// <summary>
        /// Gives the earliest end among the linked groups, mirroring the start rule with Math.Min.
        /// For example, rain ending at tick 900 and flow at tick 700 give 700. The temperature
        /// group is visited twice in the sequence, and taking the minimum again with the same value
        /// leaves the result unchanged.
        /// </summary>
        private DateTime? EndingTimeFromClimateData
        {
            get
            {
                DateTime? endDate = null;

                if (this.RainGroup != null)
                {
                    if (this.RainGroup.EndingTime.HasValue)
                        endDate = !endDate.HasValue ? this.RainGroup.EndingTime : new DateTime(Math.Min(endDate.Value.Ticks, this.RainGroup.EndingTime.Value.Ticks));
                }
                if (this.TemperatureGroup != null)
                {
                    if (this.TemperatureGroup.EndingTime.HasValue)
                        endDate = !endDate.HasValue ? this.TemperatureGroup.EndingTime : new DateTime(Math.Min(endDate.Value.Ticks, this.TemperatureGroup.EndingTime.Value.Ticks));
                }
                if (this.EvaporationGroup != null)
                {
                    if (this.EvaporationGroup.EndingTime.HasValue)
                        endDate = !endDate.HasValue ? this.EvaporationGroup.EndingTime : new DateTime(Math.Min(endDate.Value.Ticks, this.EvaporationGroup.EndingTime.Value.Ticks));
                }
                if (this.GroundwaterGroup != null)
                {
                    if (this.GroundwaterGroup.EndingTime.HasValue)
                        endDate = !endDate.HasValue ? this.GroundwaterGroup.EndingTime : new DateTime(Math.Min(endDate.Value.Ticks, this.GroundwaterGroup.EndingTime.Value.Ticks));
                }
                if (this.TemperatureGroup != null)
                {
                    if (this.TemperatureGroup.EndingTime.HasValue)
                        endDate = !endDate.HasValue ? this.TemperatureGroup.EndingTime : new DateTime(Math.Min(endDate.Value.Ticks, this.TemperatureGroup.EndingTime.Value.Ticks));
                }
                if (this.FlowGroup != null)
                {
                    if (this.FlowGroup.EndingTime.HasValue)
                        endDate = !endDate.HasValue ? this.FlowGroup.EndingTime : new DateTime(Math.Min(endDate.Value.Ticks, this.FlowGroup.EndingTime.Value.Ticks));
                }
                return endDate;
            }
        }

        /// <summary>
        /// Sets the window to the full climate-data overlap, but only when both a start and an end
        /// are known. If either is null, StartAnalysisOn and EndAnalysisOn keep their current
        /// values.
        /// </summary>
        public override void SetStartEndDateFromStorm()
        {
            var startDateTime = StartingTimeFromClimateData;
            var endDateTime = EndingTimeFromClimateData;

            if (startDateTime.HasValue && endDateTime.HasValue)
            {
                StartAnalysisOn = startDateTime.Value;
                EndAnalysisOn = endDateTime.Value;
                OnPropertyChanged("StartAnalysisOn");
                OnPropertyChanged("EndAnalysisOn");

            }
        }

        /// <summary>
        /// Opens the time-series output on every call. resultIndex picks a column whose meaning
        /// depends on the glyph's type, and summaryType picks the aggregation interval. Returns
        /// null when the file holds no result.
        /// </summary>
        public List<IDateTimeValue> GetDataResult(Glyph glyph, int resultIndex, ContinuousOtthymoDataSummaryIntervalType summaryType)
        {
            ContinuousOtthymoOutputReader reader = new ContinuousOtthymoOutputReader(TempFolderPath + "timeseries.out");
            if (reader.HasResult)
                return reader.GetResult(glyph, resultIndex, summaryType);
            return null;
        }

        /// <summary>
        /// Maps a calibration quantity to the output column for the glyph's type, then reads that
        /// column. Flow maps to the outflow or total-flow column of hydrographs, AddHyd and the
        /// routing and storage elements. Water level is mapped only for RouteChannel (depth) and
        /// RouteWetland (stage).
        /// </summary>
        public IEnumerable<IDateTimeValue> GetDataResult(Glyph glyph, Enum calbrationColType)
        {
            {
                ContinuousOtthymoOutputReader reader = new ContinuousOtthymoOutputReader(TempFolderPath + "timeseries.out");
                try
                {
                    if (reader.HasResult)
                    {
                        // Stays -1 when no branch matches the glyph's type, and that value is
                        // still passed to the reader.
                        int resultIndex = -1;
                        // The cast throws if the argument belongs to another enum type. The
                        // exception is caught below, logged at debug level, and null is returned.
                        ContinuousOtthymoCalibrationDataType continuousOtthymoCalibrationDataType = (ContinuousOtthymoCalibrationDataType)calbrationColType;
                        if (continuousOtthymoCalibrationDataType == ContinuousOtthymoCalibrationDataType.Flow)
                            #region Flow
                        {
                            if (glyph is Otthymo.HydroGraph.NasHyd)
                            {
                                resultIndex = Convert.ToInt32(ContinuousOtthymoNasHydResultType.Flow);
                            }
                            else if (glyph is Otthymo.HydroGraph.StandHyd)
                            {
                                resultIndex = Convert.ToInt32(ContinuousOtthymoStandHydResultType.FlowTotal);
                            }
                            else if (glyph is AddHyd)
                            {
                                resultIndex = Convert.ToInt32(ContinuousOtthymoAddHydResultType.Flow);
                            }
                            else if (glyph is RouteChannel)
                            {
                                resultIndex = Convert.ToInt32(ContinuousOtthymoRouteChannelResultType.Outflow);
                            }
                            else if (glyph is RouteReservoir)
                            {
                                resultIndex = Convert.ToInt32(ContinuousOtthymoRouteReservoirResultType.Outflow);
                            }
                            else if (glyph is RouteWetland)
                            {
                                resultIndex = Convert.ToInt32(ContinuousOtthymoRouteWetlandResultType.Outflow);
                            }
                            else if (glyph is SoakawayPit)
                            {
                                resultIndex = Convert.ToInt32(ContinuousOtthymoSoakawayPitResultType.Outflow);
                            }
                            else if (glyph is Chamber)
                            {
                                resultIndex = Convert.ToInt32(ContinuousOtthymoChamberResultType.Outflow);
                            }
                        }
                        else if (continuousOtthymoCalibrationDataType == ContinuousOtthymoCalibrationDataType.WaterLevel)
                            #endregion
                            #region Water Level
                        {
                            if (glyph is RouteChannel)
                            {
                                resultIndex = Convert.ToInt32(ContinuousOtthymoRouteChannelResultType.WaterDepth);
                            }
                            else if (glyph is RouteWetland)
                            {
                                resultIndex = Convert.ToInt32(ContinuousOtthymoRouteWetlandResultType.Stage);
                            }
                        }
                        #endregion

                        return reader.GetResult(glyph, resultIndex);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log.Debug(e);
                }
                return null;

            }
        }

        /// <summary>
        /// Fills parallel arrays for charting. x holds each step's time as an OLE Automation date
        /// from ToOADate, and y holds its value. Returns true only when results exist and the
        /// quantity is Flow or WaterLevel; otherwise it returns false with both arrays left null.
        /// Reader failures are logged at debug level and also give false.
        /// </summary>
        public override bool GetDataResult(Glyph glyph, Enum enumValue, int childIndex, DateTime dateTimeOffset, out double[] x, out double[] y)
        {
            ContinuousOtthymoOutputReader reader = new ContinuousOtthymoOutputReader(TempFolderPath + "timeseries.out");
            x = null;
            y = null;
            bool res = false;
            try
            {
                if (reader.HasResult)
                {
                    ContinuousOtthymoCalibrationDataType continuousOtthymoCalibrationDataType = (ContinuousOtthymoCalibrationDataType)enumValue;
                    List<IDateTimeValue> timeseries = null;
                    if (continuousOtthymoCalibrationDataType == ContinuousOtthymoCalibrationDataType.Flow)
                        #region Flow
                        timeseries = reader.GetFlow(glyph);
                    else if (continuousOtthymoCalibrationDataType == ContinuousOtthymoCalibrationDataType.WaterLevel)
                        #endregion
                        #region Water Level
                        timeseries = reader.GetWaterLevel(glyph);
                    #endregion
                    else return false;

                    // Both arrays take their size from the series count, so an empty series yields
                    // two empty arrays and still returns true.
                    x = new double[timeseries.Count];
                    y = new double[timeseries.Count];
                    int i = 0;
                    foreach (var item in timeseries)
                    {
                        x[i] = item.DateTime.ToOADate();
                        y[i] = item.Value;
                        i++;
                    }
                    res = true;
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
            return res;
        }

        /// <summary>
        /// Picks the lookup for the series type and uses the index stored on the glyph. A glyph
        /// without that kind of index gives null, such as a temperature request for a glyph that is
        /// not an IContinuousGlyph. Any unlisted series type also gives null.
        /// </summary>
        public TimeSeriesData GetClimateData(Glyph glyph, TimeSeriesType datatype)
        {
            switch (datatype)
            {
                case TimeSeriesType.Precipitation:
                    if (glyph is IRainGauge)
                        return GetStorm(glyph as VO3.BusinessObjects.Interfaces.IRainGauge);
                    return null;
                case TimeSeriesType.Temperature:
                    if (glyph is IContinuousGlyph)
                        return GetTemperature((glyph as IContinuousGlyph).TemperatureIndex);
                    return null;
                case TimeSeriesType.Evaporation:
                    if (glyph is IContinuousGlyph)
                        return GetEvaporation((glyph as IContinuousGlyph).EvaporationIndex);
                    return null;
                case TimeSeriesType.GroundwaterElevation:
                    if (glyph is RouteWetland)
                        return GetGroundwater((glyph as RouteWetland).GroundwaterIndex);
                    return null;
                case TimeSeriesType.Flow:
                    if (glyph is ReadHyd)
                        return GetFlow((glyph as ReadHyd).FlowIndex);
                    return null;

            }
            return null;
        }

        /// <summary>
        /// Glyph indexes are 1-based, so index 1 returns Temperatures[0]. Index 0, negative indexes
        /// and indexes past the count give null instead of throwing, and so does a run with no
        /// temperature group.
        /// </summary>
        public Temperature GetTemperature(int index)
        {
            Temperature res = null;
            int tempindex = index - 1;
            TemperatureGroup temperatureGroup = this.TemperatureGroup;
            if (temperatureGroup != null)
            {
                res = tempindex < 0 || temperatureGroup.Temperatures.Count <= tempindex ? null : temperatureGroup.Temperatures[tempindex];
            }
            return res;
        }

        /// <summary>
        /// Same 1-based, range-checked lookup as GetTemperature, over the flow group's Flows.
        /// </summary>
        public Flow GetFlow(int index)
        {
            Flow res = null;
            int tempindex = index - 1;
            FlowGroup flowGroup = this.FlowGroup;
            if (flowGroup != null)
            {
                res = tempindex < 0 || flowGroup.Flows.Count <= tempindex ? null : flowGroup.Flows[tempindex];
            }
            return res;
        }
        /// <summary>
        /// Same 1-based, range-checked lookup as GetTemperature, over Evaporations.
        /// </summary>
        public Evaporation GetEvaporation(int index)
        {
            Evaporation res = null;
            int tempindex = index - 1;
            EvaporationGroup evaporationGroup = this.EvaporationGroup;
            if (evaporationGroup != null)
            {
                res = tempindex < 0 || evaporationGroup.Evaporations.Count <= tempindex ? null : evaporationGroup.Evaporations[tempindex];
            }
            return res;
        }
        /// <summary>
        /// Same 1-based, range-checked lookup as GetTemperature, over Groundwaters.
        /// </summary>
        public Groundwater GetGroundwater(int index)
        {
            Groundwater res = null;
            int tempindex = index - 1;
            GroundwaterGroup groundwaterGroup = this.GroundwaterGroup;
            if (groundwaterGroup != null)
            {
                res = tempindex < 0 || groundwaterGroup.Groundwaters.Count <= tempindex ? null : groundwaterGroup.Groundwaters[tempindex];
            }
            return res;
        }

        /// <summary>
        /// Reads the monthly summary file and projects each entry to its water balance part.
        /// Without results it returns an empty list. The Select is deferred, so the projection runs
        /// when the caller enumerates it.
        /// </summary>
        public IEnumerable<WaterBalance> GetMonthlyWaterBalance(Glyph glyph)
        {
            List<WaterBalance> waterBalanceSummaries = new List<WaterBalance>();

            ContinuousOtthymoMonthlySummaryReader reader = new ContinuousOtthymoMonthlySummaryReader(TempFolderPath + ContinuousOtthymoMonthlySummaryReader.DEFAULT_NAME);
            if (reader.HasResult)
            {
                return reader.GetMonthlyWaterBalance(glyph).Select(wb => wb.WaterBalance);
            }

            return waterBalanceSummaries;
        }
        /// <summary>
        /// Junctions get an empty list without the file being opened. For other glyphs, the water
        /// quality part of each monthly entry is copied into a list straight away.
        /// </summary>
        public IEnumerable<COtthymo.WaterQuality> GetMonthlyWaterQuality(Glyph glyph)
        {
            if (glyph is Junction)
                return new List<COtthymo.WaterQuality>();
            List<COtthymo.WaterQuality> waterBalanceSummaries = new List<COtthymo.WaterQuality>();

            ContinuousOtthymoMonthlySummaryReader reader = new ContinuousOtthymoMonthlySummaryReader(TempFolderPath + ContinuousOtthymoMonthlySummaryReader.DEFAULT_NAME);
            if (reader.HasResult)
            {
                foreach (var item in reader.GetMonthlyWaterBalance(glyph))
                {
                    waterBalanceSummaries.Add(item.WaterQuality);
                }
            }

            return waterBalanceSummaries;
        }

        /// <summary>
        /// Totals each component by summing per-step values inside the inclusive range startingTime
        /// to endingTime. Only NasHyd and StandHyd are handled; other glyphs give null, and so does
        /// a missing result. Apart from runoff, the NasHyd column indices are used for both types,
        /// so StandHyd output must place those columns in the same positions.
        /// </summary>
        public WaterBalance GetWaterBalance(Glyph glyph, DateTime startingTime, DateTime endingTime)
        {
            if (glyph is COtthymo.HydroGraph.NasHyd || glyph is COtthymo.HydroGraph.StandHyd)
            {
                ContinuousOtthymoOutputReader reader = new ContinuousOtthymoOutputReader(TempFolderPath + "timeseries.out");
                if (reader.HasResult)
                {
                    var precipitation = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoNasHydResultType.Precipitation)).Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime);
                    var runoff = reader.GetResult(glyph, glyph is COtthymo.HydroGraph.NasHyd ? Convert.ToInt32(ContinuousOtthymoNasHydResultType.SurfaceRunoff) : Convert.ToInt32(ContinuousOtthymoStandHydResultType.SurfaceRunoffTotal)).Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime);
                    var infiltration = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoNasHydResultType.Infiltration)).Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime);
                    var groundwaterRecharge = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoNasHydResultType.GroundwaterRecharge)).Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime);
                    var evapotranspiration = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoNasHydResultType.Evapotranspiration)).Where(t => t.DateTime >= startingTime && t.DateTime <= endingTime);
                    // Only the five summed totals are set, and Year and Area keep their defaults.
                    return new WaterBalanceYearly()
                    {
                        Precipitation = precipitation.Sum(t => t.Value),
                        Runoff = runoff.Sum(t => t.Value),
                        Infiltration = infiltration.Sum(t => t.Value),
                        GWI = groundwaterRecharge.Sum(t => t.Value),
                        ET = evapotranspiration.Sum(t => t.Value),
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Runs as an iterator, so the file is opened only when enumeration starts. Each component
        /// is aggregated by summation per year or per month, and the aggregated lists are then
        /// paired up by position into one balance per period.
        /// </summary>
        public IEnumerable<WaterBalance> GetWaterBalance(Glyph glyph, WaterBalanceSummaryType summaryType)
        {
            if (glyph is COtthymo.HydroGraph.NasHyd || glyph is COtthymo.HydroGraph.StandHyd)
            {
                ContinuousOtthymoOutputReader reader = new ContinuousOtthymoOutputReader(TempFolderPath + "timeseries.out");
                if (reader.HasResult)
                {
                    var precipitation = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoNasHydResultType.Precipitation));
                    var rainfall = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoNasHydResultType.Rainfall));
                    var snowfall = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoNasHydResultType.Snowfall));
                    var snowMelt = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoNasHydResultType.Snowmelt));
                    var runoff = reader.GetResult(glyph, glyph is COtthymo.HydroGraph.NasHyd ? Convert.ToInt32(ContinuousOtthymoNasHydResultType.SurfaceRunoff) : Convert.ToInt32(ContinuousOtthymoStandHydResultType.SurfaceRunoffTotal));
                    var infiltration = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoNasHydResultType.Infiltration));
                    var groundwaterRecharge = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoNasHydResultType.GroundwaterRecharge));
                    var evapotranspiration = reader.GetResult(glyph, Convert.ToInt32(ContinuousOtthymoNasHydResultType.Evapotranspiration));

                    if (summaryType == WaterBalanceSummaryType.Year)
                    {
                        List<IDateTimeValue> precipitationFiltered = precipitation.YearlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> rainfallFiltered = rainfall.YearlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> snowfallFiltered = snowfall.YearlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> snowMeltFiltered = snowMelt.YearlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> runoffFiltered = runoff.YearlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> infiltrationFiltered = infiltration.YearlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> groundwaterRechargeFiltered = groundwaterRecharge.YearlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> evapotranspirationFiltered = evapotranspiration.YearlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();

                        // Precipitation sets the loop count, and every other list is read at the
                        // same position. All eight series must therefore aggregate to the same
                        // number of periods in the same order, or indexing fails. For example,
                        // three yearly precipitation sums need three sums in each other list.
                        for (int i = 0; i < precipitationFiltered.Count(); i++)
                        {
                            // Area comes from the glyph definition, not from the output file, and
                            // a StandHyd takes the second branch of that conditional.
                            yield return new WaterBalanceYearly()
                            {
                                Year = precipitationFiltered[i].DateTime.Year,
                                Area = Convert.ToDouble(glyph is COtthymo.HydroGraph.NasHyd ? (glyph as COtthymo.HydroGraph.NasHyd).Area : (glyph as COtthymo.HydroGraph.StandHyd).Area),
                                Precipitation = precipitationFiltered[i].Value,
                                Rainfall = rainfallFiltered[i].Value,
                                Snowfall = snowfallFiltered[i].Value,
                                SnowMelt = snowMeltFiltered[i].Value,
                                Runoff = runoffFiltered[i].Value,
                                Infiltration = infiltrationFiltered[i].Value,
                                GWI = groundwaterRechargeFiltered[i].Value,
                                ET = evapotranspirationFiltered[i].Value,
                            };
                        }


                    }
                    else if (summaryType == WaterBalanceSummaryType.Month)
                    {
                        List<IDateTimeValue> precipitationFiltered = precipitation.MonthlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> rainfallFiltered = rainfall.MonthlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> snowfallFiltered = snowfall.MonthlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> snowMeltFiltered = snowMelt.MonthlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> runoffFiltered = runoff.MonthlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> infiltrationFiltered = infiltration.MonthlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> groundwaterRechargeFiltered = groundwaterRecharge.MonthlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();
                        List<IDateTimeValue> evapotranspirationFiltered = evapotranspiration.MonthlySummary(ContinouOtthymoDataSummaryType.Summation).ToList();

                        // Same positional pairing as the yearly branch, and only the month number
                        // of each period is kept on the entry.
                        for (int i = 0; i < precipitationFiltered.Count(); i++)
                        {
                            yield return new WaterBalanceMonthly()
                            {
                                Month = precipitationFiltered[i].DateTime.Month,
                                Area = Convert.ToDouble(glyph is COtthymo.HydroGraph.NasHyd ? (glyph as COtthymo.HydroGraph.NasHyd).Area : (glyph as COtthymo.HydroGraph.StandHyd).Area),
                                Precipitation = precipitationFiltered[i].Value,
                                Rainfall = rainfallFiltered[i].Value,
                                Snowfall = snowfallFiltered[i].Value,
                                SnowMelt = snowMeltFiltered[i].Value,
                                Runoff = runoffFiltered[i].Value,
                                Infiltration = infiltrationFiltered[i].Value,
                                GWI = groundwaterRechargeFiltered[i].Value,
                                ET = evapotranspirationFiltered[i].Value,
                            };
                        }
                    }
                }
            }
            // Season and any other summary type yield nothing, as do unsupported glyphs and a
            // missing result file.
            yield break;

        }

        public void ExportWaterBalance(Glyph glyph, string location)
        {

        }

        // Export climate data to AES climate data files
        public void ExportClimateData2AESFiles(Glyph glyph, string desFolder)
        {
            // If the folder cannot be created, the export ends silently without writing any file.
            if (!Directory.Exists(desFolder))
            {
                try
                {
                    Directory.CreateDirectory(desFolder);
                }
                catch
                {
                    return;
                }
            }
            // Rain, temperature and evaporation are exported only for glyphs that are both a
            // hydrograph and an IContinuousGlyph. Each file is named after its series Id and is
            // handed the current analysis window. A series whose index is out of range returns
            // null and is skipped.
            if (glyph is Otthymo.HydroGraph.HydroGraph && glyph is IContinuousGlyph)
            {
                var storm = GetStorm((glyph as Otthymo.HydroGraph.HydroGraph).StormIndex);
                var temp = GetTemperature((glyph as IContinuousGlyph).TemperatureIndex);
                var evap = GetEvaporation((glyph as IContinuousGlyph).EvaporationIndex);
                if (storm != null)
                    storm.ExportAESFile(Path.Combine(desFolder, storm.Id.ToString()), StartAnalysisOn, EndAnalysisOn);

                if (temp != null)
                    temp.ExportAESFile(Path.Combine(desFolder, temp.Id.ToString()), StartAnalysisOn, EndAnalysisOn);

                if (evap != null)
                    evap.ExportAESFile(Path.Combine(desFolder, evap.Id.ToString()), StartAnalysisOn, EndAnalysisOn);

            }
            if (glyph is ReadHyd)
            {
                var flow = GetFlow((glyph as ReadHyd).FlowIndex);
            }
        }

        /// <summary>
        /// Compares only the calendar years of the window's start and end, ignoring month, day and
        /// time. Passing null gives false.
        /// </summary>
        public bool IsSimiarTo(RunGroupContinuousOtthymo otherRun)
        {
            if (otherRun != null)
            {
                if (otherRun.StartAnalysisOn.Year == this.StartAnalysisOn.Year)
                    if (otherRun.EndAnalysisOn.Year == this.EndAnalysisOn.Year)
                        return true;
            }
            return false;

        }

        [NotMapped]
        public ObservableCollection<SimulationSummary> SimulationSummary
        {
            // Loads on first read. LoadSimulationResults replaces the field before it checks for
            // the file, so a missing file leaves an empty collection that later reads do not
            // retry.
            get
            {
                if (_simulationSummary == null)
                    LoadSimulationResults();
                return _simulationSummary;
            }
        }

        /// <summary>
        /// Builds the list in a fixed order. First comes one entry per hydrograph, wetland or LID
        /// glyph, then the combined total of those entries, then one upstream aggregate per AddHyd,
        /// and finally one entry per Junction.
        /// </summary>
        public void LoadSimulationResults()
        {
            _simulationSummary = new MTObservableCollection<SimulationSummary>();
            ContinuousOtthymoMonthlySummaryReader reader = new ContinuousOtthymoMonthlySummaryReader(TempFolderPath + ContinuousOtthymoMonthlySummaryReader.DEFAULT_NAME);
            if (!reader.HasResult) return;
            // Holds only the per-glyph entries, kept apart from _simulationSummary. This lets the
            // total and the AddHyd aggregates combine glyph entries without counting any aggregate
            // twice.
            List<SimulationSummaryContinuousOtthymo> simulationSummaryContinuousOtthymos = new List<SimulationSummaryContinuousOtthymo>();
            foreach (var item in Scenario.Glyphs)
            {
                #region Catchment

                // RouteWetland is grouped with the hydrographs, so wetlands are summarized and
                // totalled as catchments.
                if (item is Otthymo.HydroGraph.HydroGraph || item is RouteWetland)
                {
                    var summary = new SimulationSummaryContinuousOtthymo(this, item);
                    simulationSummaryContinuousOtthymos.Add(summary);
                    _simulationSummary.Add(summary);
                }

                #endregion Catchment

                #region Treatment

                else if (item is Otthymo.LID.LID)
                {
                    // This summary type can be added to a list of
                    // SimulationSummaryContinuousOtthymo, so it derives from that type. That lets
                    // LID treatment entries take part in the combined totals.
                    var summary = new WaterQualitySimulationSummaryContinuousOtthymo(this, item);
                    simulationSummaryContinuousOtthymos.Add(summary);
                    _simulationSummary.Add(summary);
                }

                #endregion Treatment
            }

            #region Total And Other Detailed

            // The total over all glyph entries is placed after them and before the AddHyd
            // aggregates.
            _simulationSummary.Add(SimulationSummaryContinuousOtthymo.CombineSimulationSummary(simulationSummaryContinuousOtthymos));

            #endregion Total And Other Detailed


            #region AddHyd

            foreach (var item in this.Scenario.Glyphs.OfType<AddHyd>())
            {
                // The AddHyd's own summary supplies only the peak flow and its time. The balance
                // volumes come from the upstream glyphs.
                SimulationSummaryContinuousOtthymo summary = new SimulationSummaryContinuousOtthymo(this, item);

                List<Glyph> catchments = GetAllUpstreamCatchments(item);
                // An AddHyd with no upstream hydrograph, LID or wetland gets no entry at all.
                if (catchments.Count > 0)
                {
                    // For example, an AddHyd fed by two hydrographs gets their combined balance.
                    // It is then relabelled with the AddHyd's Id and NHYD, so lookups by that
                    // glyph find this entry.
                    var upstreamSummary = SimulationSummaryContinuousOtthymo.CombineSimulationSummary(simulationSummaryContinuousOtthymos.Where(x => catchments.Contains(x.Glyph)));
                    upstreamSummary.PeakFlow = summary.PeakFlow;
                    upstreamSummary.PeakFlowTime = summary.PeakFlowTime;
                    upstreamSummary.GlyphId = item.Id;
                    upstreamSummary.NHYD = Convert.ToInt32(item.NHYD);
                    _simulationSummary.Add(upstreamSummary);
                }

            }

            #endregion AddHyd

            #region Junction

            foreach (var item in this.Scenario.Glyphs.OfType<Junction>())
            {
                SimulationSummaryContinuousOtthymo junctionSummary = new SimulationSummaryContinuousOtthymo(this, item);

                // Each junction's entry may take its balances from its first parent glyph. See
                // AssignWaterQualityBalance for when that happens.
                _simulationSummary.Add(AssignWaterQualityBalance(junctionSummary, item));

            }
            #endregion Junction

        }
        /// <summary>
        /// Applies when the junction's first parent is neither a RouteReservoir nor a RouteChannel.
        /// In that case it copies the parent's monthly, yearly and seasonal balances and takes the
        /// scalar totals from the last yearly entry. With a reservoir or channel parent, the
        /// junction summary comes back unchanged. Only ParentGlyphs[0] is consulted, so the
        /// junction needs at least one parent.
        /// </summary>
        public SimulationSummaryContinuousOtthymo AssignWaterQualityBalance(SimulationSummaryContinuousOtthymo junctionSimulation, Glyph junction)
        {
            SimulationSummaryContinuousOtthymo parentSimulation = new SimulationSummaryContinuousOtthymo(this, junction.ParentGlyphs[0]);
            if (!(junction.ParentGlyphs[0] is RouteReservoir) && !(junction.ParentGlyphs[0] is RouteChannel))
            {
                junctionSimulation.WaterBalanceMonthly = parentSimulation.WaterBalanceMonthly;
                junctionSimulation.WaterBalanceYearly = parentSimulation.WaterBalanceYearly;
                junctionSimulation.WaterBalanceSeasonal = parentSimulation.WaterBalanceSeasonal;
                // Last() requires at least one yearly entry, and the as-cast gives null if that
                // entry is not a WaterBalanceYearly. The scalars describe the final year, not a
                // total over several years.
                WaterBalanceYearly wb = junctionSimulation.WaterBalanceYearly.Last() as WaterBalanceYearly;
                junctionSimulation.Area = wb.Area;
                junctionSimulation.Precipitation = wb.Precipitation;
                junctionSimulation.Rainfall = wb.Rainfall;
                junctionSimulation.Snowfall = wb.Snowfall;
                junctionSimulation.SnowMelt = wb.SnowMelt;
                junctionSimulation.ET = wb.ET;
                junctionSimulation.Infiltration = wb.Infiltration;
                junctionSimulation.GWI = wb.GWI;
                junctionSimulation.Runoff = wb.Runoff;



            }
            return junctionSimulation;
        }
        /// <summary>
        /// Walks parent links depth-first and collects every hydrograph, LID and wetland upstream
        /// of the glyph. The same list serves as the result and as the guard against visiting a
        /// collected glyph again. Other glyph types are not recorded, so they are walked through
        /// each time they are reached by a different path.
        /// </summary>
        public List<Glyph> GetAllUpstreamCatchments(Glyph _glyph, List<Glyph> processedGlyphs = null)
        {
            if (processedGlyphs == null)
            {
                processedGlyphs = new List<Glyph>();
            }
            foreach (var glyph in _glyph.ParentGlyphs)
            {
                if (processedGlyphs.IndexOf(glyph) == -1)
                {
                    if (glyph is Otthymo.HydroGraph.HydroGraph || glyph is Otthymo.LID.LID || glyph is RouteWetland)
                    {
                        processedGlyphs.Add(glyph);
                    }
                    // Recursion continues through collected glyphs too, so catchments lying
                    // upstream of another catchment are also included.
                    GetAllUpstreamCatchments(glyph, processedGlyphs);
                }
            }
            return processedGlyphs;
        }
        /// <summary>
        /// Season is also the fallback for any type not listed. Returns null when the summary is
        /// missing or is not a SimulationSummaryContinuousOtthymo.
        /// </summary>
        public IEnumerable<WaterBalance> GetWaterBalanceFromSumulationSummary(Glyph glyph, WaterBalanceSummaryType summaryType)
        {
            SimulationSummaryContinuousOtthymo simulationSummaryContinuousOtthymo = GetSimulationSummary(glyph, null) as SimulationSummaryContinuousOtthymo;
            if (simulationSummaryContinuousOtthymo == null)
                return null;
            switch (summaryType)
            {
                case WaterBalanceSummaryType.Month:
                    return simulationSummaryContinuousOtthymo.WaterBalanceMonthly;
                default:
                case WaterBalanceSummaryType.Season:
                    return simulationSummaryContinuousOtthymo.WaterBalanceSeasonal;
                case WaterBalanceSummaryType.Year:
                    return simulationSummaryContinuousOtthymo.WaterBalanceYearly;
            }

        }
        /// <summary>
        /// Only LID entries are of the water quality summary type, so other glyphs give null.
        /// Season is the fallback for any type not listed.
        /// </summary>
        public IEnumerable<COtthymo.WaterQuality> GetWaterQualityFromSumulationSummary(Glyph glyph, WaterQualitySummaryType summaryType)
        {
            WaterQualitySimulationSummaryContinuousOtthymo simulationSummaryContinuousOtthymo = GetSimulationSummary(glyph, null) as WaterQualitySimulationSummaryContinuousOtthymo;
            if (simulationSummaryContinuousOtthymo == null)
                return null;
            switch (summaryType)
            {
                case WaterQualitySummaryType.Month:
                    return simulationSummaryContinuousOtthymo.WaterQualityMonthly;
                default:
                case WaterQualitySummaryType.Season:
                    return simulationSummaryContinuousOtthymo.WaterQualitySeasonal;
                case WaterQualitySummaryType.Year:
                    return simulationSummaryContinuousOtthymo.WaterQualityYearly;
            }
        }

        /// <summary>
        /// With no glyph, returns the entry whose GlyphId equals the scenario's Id and that has no
        /// child. Otherwise it prefers an entry for the given glyph and child. When childGlyph is
        /// null, that first query matches the glyph's first entry of any kind. If no entry matches
        /// the child, it falls back to the glyph's own entry without a child.
        /// </summary>
        public SimulationSummary GetSimulationSummary(Glyph glyph, Glyph childGlyph)
        {
            if (glyph == null)
                return SimulationSummary.FirstOrDefault(item => item.GlyphId == Scenario.Id && item.ChildGlyphId == null);
            var res = SimulationSummary.FirstOrDefault(item => item.GlyphId == glyph.Id && (childGlyph == null || (item.ChildGlyphId != null && item.ChildGlyphId == childGlyph.Id)));
            if (res == null)
                res = SimulationSummary.FirstOrDefault(item => item.GlyphId == glyph.Id && item.ChildGlyphId == null);

            return res;
        }
        /// <summary>
        /// Returns every entry for that glyph Id, child entries included. Reading SimulationSummary
        /// may load the results first.
        /// </summary>
        public List<SimulationSummary> GetSimulationSummary(Guid parentID)
        {
            return SimulationSummary.Where(item => item.GlyphId == parentID).ToList();
        }

        [NotMapped]
        public ObservableCollection<SimulationTextSummary> SimulationTextSummary
        {
            // Returns a new empty collection on every read, so items added to it are not kept.
            get
            {
                return new ObservableCollection<SimulationTextSummary>();
            }
        }

        [NotMapped]
        public ArrayWriter<float> ArrayWriter
        {
            get
            {
                // Created on first read, named by the run Id inside TempFolderPath. Qualhymo and
                // continuous scenarios pass 5242880 as the size argument, which is five times the
                // 1048576 used for all other scenarios.
                if (_arrayWriter == null)
                {
                    if (Scenario is ScenarioQualhymo || Scenario is ScenarioContinuousOtthymo)
                        _arrayWriter = new ArrayWriter<float>(TempFolderPath, Id.ToString(), 5242880);
                    else
                        _arrayWriter = new ArrayWriter<float>(TempFolderPath, Id.ToString(), 1048576);
                }
                return _arrayWriter;
            }
        }


        public void SaveSimulationResults()
        {

        }

        /// <summary>
        /// Goes through the properties, so a summary list or writer that does not exist yet is
        /// first built, and the summary loaded, just to be cleared. The collection stays non-null
        /// afterwards, so SimulationSummary does not reload until LoadSimulationResults is called.
        /// </summary>
        public override void ClearSimulationResults()
        {
            this.SimulationSummary.Clear();
            this.ArrayWriter.Clear();
            base.ClearSimulationResults();
        }

        /// <summary>
        /// Validates by column name. A null or empty name runs every check and joins the messages
        /// with line breaks. An empty string means the checked columns are valid.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                StringBuilder error = new StringBuilder();
                if (String.IsNullOrEmpty(columnName) || columnName == "RainGroup")
                {
                    if (RainGroup == null)
                    {
                        error.AppendLine(Properties.Resources.RUNGROUPCONTINUOUSOTTHYMO_E_RAINGROUP);
                    }
                }
                if (String.IsNullOrEmpty(columnName) || columnName == "StartingTime")
                {
                    var startingTime = StartAnalysisOn;
                    var startingTimeFromClimateData = StartingTimeFromClimateData;
                    // This comparison lifts over a nullable, so with no climate start available it
                    // is false and no error is added.
                    if (startingTime < startingTimeFromClimateData)
                    {
                        error.AppendLine(string.Format(Properties.Resources.RUNGROUPCONTINUOUSOTTHYMO_E_STARTINGTIME, StartingTimeFromClimateData));
                    }
                }
                if (String.IsNullOrEmpty(columnName) || columnName == "EndingTime")
                {
                    var endingTime = EndAnalysisOn;
                    var endingTimeFromClimateData = EndingTimeFromClimateData;
                    // As for the start, a null climate end makes this comparison false, so no
                    // error is raised.
                    if (endingTime > endingTimeFromClimateData)
                    {
                        error.AppendLine(string.Format(Properties.Resources.RUNGROUPCONTINUOUSOTTHYMO_E_ENDINGTIME, EndingTimeFromClimateData));
                    }
                }
                if (String.IsNullOrEmpty(columnName) || columnName == "GroundwaterElevation")
                {
                    // Groundwater data is required only when the scenario contains at least one
                    // RouteWetland.
                    if (this.GroundwaterGroup == null && this.Scenario.Glyphs.OfType<RouteWetland>().Count() > 0)
                    {
                        error.AppendLine(Properties.Resources.RUNGROUPCONTINUOUSOTTHYMO_E_GROUNDWATER);
                    }
                }
                return error.ToString();
            }
        }

    }
}
