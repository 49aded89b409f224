/*
 * Reads a binary results file that holds time series for each command of a continuous run, and
 * maps model objects (glyphs) and their result kinds to columns in it. The constructor checks the
 * file by comparing the integer at its start with the one at its end. It then reads the header:
 * start and end dates, the step in seconds, and one byte offset per command. Per-type tables give
 * each glyph type's column count and the column that holds flow, level, soil moisture or
 * precipitation. GetResult reopens the file and walks one column across all records, and the
 * summarizing overload aggregates that series by day, week, month or year, summing or averaging as
 * GetSummaryType decides.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.COtthymo.HydroGraph;
using VO3.BusinessObjects.COtthymo.Operation;
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.COtthymo.Utility;
using VO3.BusinessObjects.COtthymo.LID;

namespace VO3.BusinessObjects.COtthymo
{
    public class ContinuousOtthymoOutputReader
    {
        /// <summary>
        /// Width in bytes of every integer and float field read from the file, including the marks
        /// at both ends; it sets both the header offsets and the per-column stride in GetResult.
        /// </summary>
        private static int BYTE_SIZE = 4; //Approximate this to 4
        /// <summary>
        /// Set true only after the whole header was read; stays false when the file is missing,
        /// shorter than two fields, or ends with a mark that differs from its first one.
        /// </summary>
        private bool _hasResult = false;
        private int _version = -1;
        private DateTime? _startingTime;
        private DateTime? _endingTime;
        /// <summary>
        /// Stays -1 until the header is read; GetResult adds it to each successive record's
        /// timestamp.
        /// </summary>
        private int _timeInterval = -1; //second
        private int _numberOfCommands = -1;
        /// <summary>
        /// One absolute stream offset per command, indexed by a glyph's RunSequence minus one;
        /// empty until the header is read, which makes GetResult return empty lists.
        /// </summary>
        private List<int> _resultOffsets = new List<int>();
        /// <summary>
        /// Count of records every column holds, derived from the date range and the step; GetResult
        /// reads exactly this many values per call.
        /// </summary>
        private int _numberOfRecords = -1;
        /// <summary>
        /// Kept only once both marks match; until then the offsets list is empty, so GetResult
        /// returns before it would open this path.
        /// </summary>
        private string _binaryOutputFile = "";

        public ContinuousOtthymoOutputReader(string binaryOutputFile)
        {
            if (File.Exists(binaryOutputFile))
            {
                // FileShare.ReadWrite lets this open succeed even while other handles have the
                // file open for reading or writing.
                using (BinaryReader _reader = new BinaryReader(new FileStream(binaryOutputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    // A file shorter than the two marks cannot be checked, so the reader is left
                    // without a result.
                    if (_reader.BaseStream.Length < 2 * BYTE_SIZE)
                    {
                        //incomplete write, do not compute
                        return;
                    }
                    // The first and last integers must be equal for the file to count as complete;
                    // reading the last one needs a seek to four bytes before the end.
                    int _fileRunSequenceBeginMark = _reader.ReadInt32();
                    _reader.BaseStream.Seek(-1 * BYTE_SIZE, SeekOrigin.End);
                    int _fileRunSequenceEndMark = _reader.ReadInt32();
                    if (_fileRunSequenceBeginMark != _fileRunSequenceEndMark)
                    {
                        //incomplete write, do not compute
                        _reader.Close();
                        return;
                    }

                    _binaryOutputFile = binaryOutputFile;

                    // The header starts right after the begin mark: version, a reserved integer,
                    // the start date as year, month and day, the step in seconds, the end date,
                    // the command count, and then the offsets.
                    _reader.BaseStream.Seek(1 * BYTE_SIZE, SeekOrigin.Begin);
                    _version = _reader.ReadInt32();
                    _reader.ReadInt32(); //basin area reserved
                    // Each date is three consecutive integers; values outside DateTime's valid
                    // ranges make the DateTime constructor throw, and that exception leaves this
                    // constructor.
                    _startingTime = new DateTime(_reader.ReadInt32(), _reader.ReadInt32(), _reader.ReadInt32());
                    _timeInterval = _reader.ReadInt32();
                    _endingTime = new DateTime(_reader.ReadInt32(), _reader.ReadInt32(), _reader.ReadInt32());

                    // The end day counts in full. For example, from Jan 1 to Jan 3 the span is 2
                    // days, plus 1 gives 3, so 3 × 86400 = 259200 seconds, and a 3600-second step
                    // yields 72 records. Integer division drops any remainder, and a zero step
                    // throws DivideByZeroException.
                    _numberOfRecords = ((_endingTime.Value.Subtract(_startingTime.Value).Days + 1) * 24 * 3600) / _timeInterval;

                    // The command count sets how many offsets follow and is also exposed as
                    // NumberOfCommands.
                    _numberOfCommands = _reader.ReadInt32();
                    for (int i = 0; i < _numberOfCommands; i++)
                    {
                        // Subtracting one and adding the begin mark's size gives an absolute
                        // stream position; a stored 101 becomes 104.
                        int _byteOffset = _reader.ReadInt32() - 1 + (1 * BYTE_SIZE); //size of _fileRunSequenceBeginMark
                        _resultOffsets.Add(_byteOffset);
                    }
                    // Reached only when the whole header, including every offset, was read without
                    // an exception.
                    _hasResult = true;
                    _reader.Close();
                }
            }
        }

        public bool HasResult
        {
            get { return _hasResult; }
        }

        public int Version
        {
            get { return _version; }
        }

        public DateTime? StartingTime
        {
            get { return _startingTime; }
        }

        public DateTime? EndingTime
        {
            get { return _endingTime; }
        }

        public int TimeInterval
        {
            get { return _timeInterval; }
        }

        public int NumberOfCommands
        {
            get { return _numberOfCommands; }
        }
        /// <summary>
        /// Returns how many float columns each record of the glyph's block has, taken as the value
        /// of the type's last result column plus one. Junction shares AddHyd's layout, while
        /// ReadHyd's count ends at AddHyd's Flow column. The order of the is-tests decides which
        /// branch a glyph matching more than one type takes.
        /// </summary>
        public int GetNumberOfColumns(Glyph glyph)
        {
            if (glyph is NasHyd)
            {
                return Convert.ToInt32(ContinuousOtthymoNasHydResultType.TPMg) + 1;
            }
            else if (glyph is StandHyd)
            {
                return Convert.ToInt32(ContinuousOtthymoStandHydResultType.TPMg) + 1;
            }
            else if (glyph is AddHyd)
            {
                return Convert.ToInt32(ContinuousOtthymoAddHydResultType.TP) + 1;
            }
            else if (glyph is Junction)
            {
                return Convert.ToInt32(ContinuousOtthymoAddHydResultType.TP) + 1;
            }
            else if (glyph is RouteChannel)
            {
                return Convert.ToInt32(ContinuousOtthymoRouteChannelResultType.TransmissionLoss) + 1;
            }
            else if (glyph is RouteReservoir)
            {
                return Convert.ToInt32(ContinuousOtthymoRouteReservoirResultType.AverageTP) + 1;
            }
            else if (glyph is RouteWetland)
            {
                return Convert.ToInt32(ContinuousOtthymoRouteWetlandResultType.PrecipitationMM) + 1;
            }
            else if (glyph is ReadHyd)
            {
                return Convert.ToInt32(ContinuousOtthymoAddHydResultType.Flow) + 1;
            }
            else if (glyph is SoakawayPit)
            {
                return Convert.ToInt32(ContinuousOtthymoSoakawayPitResultType.AverageTP) + 1;
            }
            else if (glyph is Pavement)
            {
                return Convert.ToInt32(ContinuousOtthymoPavementResultType.AverageTP) + 1;
            }
            else if (glyph is RainGarden)
            {
                return Convert.ToInt32(ContinuousOtthymoRainGardenResultType.AverageTP) + 1;
            }
            else if (glyph is GreenRoof)
            {
                return Convert.ToInt32(ContinuousOtthymoGreenRoofResultType.AverageTP) + 1;
            }
            else if (glyph is Chamber)
            {
                return Convert.ToInt32(ContinuousOtthymoChamberResultType.AverageTP) + 1;
            }
            else if (glyph is EnhancedSwale)
            {
                return Convert.ToInt32(ContinuousOtthymoEnhancedSwalesResultType.AverageTP) + 1;
            }
            else if (glyph is Bioretention)
            {
                return Convert.ToInt32(ContinuousOtthymoBioretentionResultType.AverageTP) + 1;
            }
            // Marks an unknown glyph type; GetResult rejects every non-negative index against this
            // count.
            return -1;
        }

        /// <summary>
        /// Picks the flow column for the glyph's type and reads it: Outflow for the routing types,
        /// FlowTotal for StandHyd, Flow for NasHyd, AddHyd, Junction and ReadHyd, and the Overflow
        /// column for each LID type listed.
        /// </summary>
        public List<IDateTimeValue> GetFlow(Glyph glyph)
        {
            int _index = -1;
            if (glyph is NasHyd)
            {
                _index = Convert.ToInt32(ContinuousOtthymoNasHydResultType.Flow);
            }
            else if (glyph is StandHyd)
            {
                _index = Convert.ToInt32(ContinuousOtthymoStandHydResultType.FlowTotal);
            }
            else if (glyph is AddHyd)
            {
                _index = Convert.ToInt32(ContinuousOtthymoAddHydResultType.Flow);
            }
            else if (glyph is Junction)
            {
                _index = Convert.ToInt32(ContinuousOtthymoAddHydResultType.Flow);
            }
            else if (glyph is RouteChannel)
            {
                _index = Convert.ToInt32(ContinuousOtthymoRouteChannelResultType.Outflow);
            }
            else if (glyph is RouteReservoir)
            {
                _index = Convert.ToInt32(ContinuousOtthymoRouteReservoirResultType.Outflow);
            }
            else if (glyph is RouteWetland)
            {
                _index = Convert.ToInt32(ContinuousOtthymoRouteWetlandResultType.Outflow);
            }
            else if (glyph is ReadHyd)
            {
                _index = Convert.ToInt32(ContinuousOtthymoAddHydResultType.Flow);
            }
            else if (glyph is SoakawayPit)
            {
                _index = Convert.ToInt32(ContinuousOtthymoSoakawayPitResultType.Overflow);
            }
            else if (glyph is Pavement)
            {
                _index = Convert.ToInt32(ContinuousOtthymoPavementResultType.Overflow);
            }
            else if (glyph is RainGarden)
            {
                _index = Convert.ToInt32(ContinuousOtthymoRainGardenResultType.Overflow);
            }
            else if (glyph is GreenRoof)
            {
                _index = Convert.ToInt32(ContinuousOtthymoGreenRoofResultType.Overflow);
            }
            else if (glyph is Chamber)
            {
                _index = Convert.ToInt32(ContinuousOtthymoChamberResultType.Overflow);
            }
            else if (glyph is EnhancedSwale)
            {
                _index = Convert.ToInt32(ContinuousOtthymoEnhancedSwalesResultType.Overflow);
            }
            else if (glyph is Bioretention)
            {
                _index = Convert.ToInt32(ContinuousOtthymoBioretentionResultType.Overflow);
            }
            // Reaching here with -1 means the type matched no branch above, so no file is opened.
            if (_index == -1)
                return new List<IDateTimeValue>();
            return GetResult(glyph, _index);
        }

        /// <summary>
        /// Flow type for LID objects
        /// </summary>
        public int getLIDFlowResultIndex(Glyph glyph, FlowType _type)
        {
            // Stays -1 for any pairing not covered, such as RainGarden with Outflow or Underdrain,
            // or Pavement, GreenRoof and EnhancedSwale with Outflow. It also stays -1 for a glyph
            // of none of these types. Callers treat -1 as no data.
            int _index = -1;
            if (glyph is SoakawayPit)
            {
                if (_type == FlowType.Overflow)
                    _index = Convert.ToInt32(ContinuousOtthymoSoakawayPitResultType.Overflow);
                else if (_type == FlowType.Outflow)
                    _index = Convert.ToInt32(ContinuousOtthymoSoakawayPitResultType.Outflow);
                else if (_type == FlowType.Underdrain)
                    _index = Convert.ToInt32(ContinuousOtthymoSoakawayPitResultType.Underdrainflow);
            }
            else if (glyph is Chamber)
            {
                if (_type == FlowType.Overflow)
                    _index = Convert.ToInt32(ContinuousOtthymoChamberResultType.Overflow);
                else if (_type == FlowType.Outflow)
                    _index = Convert.ToInt32(ContinuousOtthymoChamberResultType.Outflow);
                else if (_type == FlowType.Underdrain)
                    _index = Convert.ToInt32(ContinuousOtthymoChamberResultType.Underdrainflow);
            }
            else if (glyph is Pavement)
            {
                if (_type == FlowType.Overflow)
                    _index = Convert.ToInt32(ContinuousOtthymoPavementResultType.Overflow);
                else if (_type == FlowType.Underdrain)
                    _index = Convert.ToInt32(ContinuousOtthymoPavementResultType.Underdrainflow);
            }
            else if (glyph is RainGarden)
            {
                if (_type == FlowType.Overflow)
                    _index = Convert.ToInt32(ContinuousOtthymoRainGardenResultType.Overflow);
            }
            else if (glyph is GreenRoof)//Under drain
            {
                if (_type == FlowType.Overflow)
                    _index = Convert.ToInt32(ContinuousOtthymoGreenRoofResultType.Overflow);
                else if (_type == FlowType.Underdrain)
                    _index = Convert.ToInt32(ContinuousOtthymoGreenRoofResultType.Underdrainflow);
            }
            else if (glyph is Bioretention)
            {
                if (_type == FlowType.Overflow)
                    _index = Convert.ToInt32(ContinuousOtthymoBioretentionResultType.Overflow);

                else if (_type == FlowType.Outflow)
                    _index = Convert.ToInt32(ContinuousOtthymoBioretentionResultType.Outflow);
                else if (_type == FlowType.Underdrain)
                    _index = Convert.ToInt32(ContinuousOtthymoBioretentionResultType.Underdrainflow);
            }
            else if (glyph is EnhancedSwale)
            {
                if (_type == FlowType.Overflow)
                    _index = Convert.ToInt32(ContinuousOtthymoEnhancedSwalesResultType.Overflow);
                else if (_type == FlowType.Underdrain)
                    _index = Convert.ToInt32(ContinuousOtthymoEnhancedSwalesResultType.Underdrainflow);
            }
            return _index;
        }

        /// <summary>
        /// Uses the same mapping as GetFlow for non-LID types, where _type is ignored, but an LID
        /// glyph gets the column for the requested flow kind. The LID test comes first, so an LID
        /// glyph never reaches the branches below, and an unsupported flow kind for it yields an
        /// empty list.
        /// </summary>
        public List<IDateTimeValue> GetFlowFromLegend(Glyph glyph, FlowType _type)
        {
            int _index = -1;
            if (glyph is VO3.BusinessObjects.Otthymo.LID.LID)
            {
                _index = getLIDFlowResultIndex(glyph, _type);
            }
            else if (glyph is NasHyd)
            {
                _index = Convert.ToInt32(ContinuousOtthymoNasHydResultType.Flow);
            }
            else if (glyph is StandHyd)
            {
                _index = Convert.ToInt32(ContinuousOtthymoStandHydResultType.FlowTotal);
            }
            else if (glyph is AddHyd)
            {
                _index = Convert.ToInt32(ContinuousOtthymoAddHydResultType.Flow);
            }
            else if (glyph is Junction)
            {
                _index = Convert.ToInt32(ContinuousOtthymoAddHydResultType.Flow);
            }
            else if (glyph is RouteChannel)
            {
                _index = Convert.ToInt32(ContinuousOtthymoRouteChannelResultType.Outflow);
            }
            else if (glyph is RouteReservoir)
            {
                _index = Convert.ToInt32(ContinuousOtthymoRouteReservoirResultType.Outflow);
            }
            else if (glyph is RouteWetland)
            {
                _index = Convert.ToInt32(ContinuousOtthymoRouteWetlandResultType.Outflow);
            }
            else if (glyph is ReadHyd)
            {
                _index = Convert.ToInt32(ContinuousOtthymoAddHydResultType.Flow);
            }
            if (_index == -1)
                return new List<IDateTimeValue>();
            return GetResult(glyph, _index);
        }

        /// <summary>
        /// Only RouteChannel (WaterDepth column) and RouteWetland (Stage column) have a level
        /// column; any other glyph gets an empty list.
        /// </summary>
        public List<IDateTimeValue> GetWaterLevel(Glyph glyph)
        {
            int _index = -1;
            if (glyph is RouteChannel)
            {
                _index = Convert.ToInt32(ContinuousOtthymoRouteChannelResultType.WaterDepth);
            }
            else if (glyph is RouteWetland)
            {
                _index = Convert.ToInt32(ContinuousOtthymoRouteWetlandResultType.Stage);
            }
            if (_index == -1)
                return new List<IDateTimeValue>();
            return GetResult(glyph, _index);
        }
        /// <summary>
        /// Only NasHyd and StandHyd carry a soil moisture column; other glyphs get an empty list.
        /// </summary>
        public List<IDateTimeValue> GetSoilMoisture(Glyph glyph)
        {
            int _index = -1;
            if (glyph is NasHyd)
            {
                _index = Convert.ToInt32(ContinuousOtthymoNasHydResultType.SoilMoisture);
            }
            else if (glyph is StandHyd)
            {
                _index = Convert.ToInt32(ContinuousOtthymoStandHydResultType.SoilMoisture);
            }
            if (_index == -1)
                return new List<IDateTimeValue>();
            return GetResult(glyph, _index);
        }
        /// <summary>
        /// As with soil moisture, only NasHyd and StandHyd have this column.
        /// </summary>
        public List<IDateTimeValue> GetPrecipitation(Glyph glyph)
        {
            int _index = -1;
            if (glyph is NasHyd)
            {
                _index = Convert.ToInt32(ContinuousOtthymoNasHydResultType.Precipitation);
            }
            else if (glyph is StandHyd)
            {
                _index = Convert.ToInt32(ContinuousOtthymoStandHydResultType.Precipitation);
            }
            if (_index == -1)
                return new List<IDateTimeValue>();
            return GetResult(glyph, _index);
        }

        /// <summary>
        /// Reads the raw series first, then, unless Original is asked for, passes it to the day,
        /// week, month or year summary extension together with the aggregation chosen by
        /// GetSummaryType. A summary type outside these cases gives an empty list, although the raw
        /// series has already been read.
        /// </summary>
        public List<IDateTimeValue> GetResult(Glyph glyph, int resultIndex, ContinuousOtthymoDataSummaryIntervalType summaryType)
        {
            List<IDateTimeValue> _results = GetResult(glyph, resultIndex);
            // Original skips aggregation, so the list keeps one entry per record.
            if (summaryType == ContinuousOtthymoDataSummaryIntervalType.Original)
            {
                return _results;
            }
            if (TimeInterval == 24 && summaryType == ContinuousOtthymoDataSummaryIntervalType.Day)
            {
                return _results;
            }
            switch (summaryType)
            {
                case ContinuousOtthymoDataSummaryIntervalType.Day:
                    // Each case looks up the aggregation for this exact column, so the same glyph
                    // can have some columns summed and others averaged.
                    return _results.YearMonthDaySummary(GetSummaryType(glyph, resultIndex)).ToList();
                case ContinuousOtthymoDataSummaryIntervalType.Week:
                    return _results.YearWeekSummary(GetSummaryType(glyph, resultIndex)).ToList();
                case ContinuousOtthymoDataSummaryIntervalType.Month:
                    return _results.YearMonthSummary(GetSummaryType(glyph, resultIndex)).ToList();
                case ContinuousOtthymoDataSummaryIntervalType.Year:
                    return _results.YearlySummary(GetSummaryType(glyph, resultIndex)).ToList();
                default:
                    return new List<IDateTimeValue>();
            }
        }

        /// <summary>
        /// Decides whether a column is summed or averaged when aggregated: Summation by default,
        /// Average for the columns listed per type. AddHyd and ReadHyd average every column, while
        /// Junction and any glyph type not tested here sum every column.
        /// </summary>
        public static ContinouOtthymoDataSummaryType GetSummaryType(Glyph glyph, int resultIndex)
        {
            ContinouOtthymoDataSummaryType _type = ContinouOtthymoDataSummaryType.Summation;
            if (glyph is NasHyd)
            {
                // Casting an int to an enum does not fail in C#, so an index outside the enum
                // simply matches none of the listed members and keeps Summation.
                ContinuousOtthymoNasHydResultType _resultType = (ContinuousOtthymoNasHydResultType)resultIndex;
                if (_resultType == ContinuousOtthymoNasHydResultType.Temperature || _resultType == ContinuousOtthymoNasHydResultType.SnowDepth || _resultType == ContinuousOtthymoNasHydResultType.SolidWaterContent || _resultType == ContinuousOtthymoNasHydResultType.LiquidWaterContent
                    || _resultType == ContinuousOtthymoNasHydResultType.Flow || _resultType == ContinuousOtthymoNasHydResultType.TP || _resultType == ContinuousOtthymoNasHydResultType.TSS)
                {
                    _type = ContinouOtthymoDataSummaryType.Average;
                }
            }
            else if (glyph is StandHyd)
            {
                ContinuousOtthymoStandHydResultType _resultType = (ContinuousOtthymoStandHydResultType)resultIndex;
                if (_resultType == ContinuousOtthymoStandHydResultType.Temperature || _resultType == ContinuousOtthymoStandHydResultType.SnowDepth || _resultType == ContinuousOtthymoStandHydResultType.SolidWaterContent || _resultType == ContinuousOtthymoStandHydResultType.LiquidWaterContent
                     || _resultType == ContinuousOtthymoStandHydResultType.FlowImpervious || _resultType == ContinuousOtthymoStandHydResultType.FlowPervious || _resultType == ContinuousOtthymoStandHydResultType.FlowTotal || _resultType == ContinuousOtthymoStandHydResultType.TP || _resultType == ContinuousOtthymoStandHydResultType.TSS)
                {
                    _type = ContinouOtthymoDataSummaryType.Average;
                }
            }
            else if (glyph is AddHyd)
            {
                _type = ContinouOtthymoDataSummaryType.Average;
            }
            else if (glyph is ReadHyd)
            {
                _type = ContinouOtthymoDataSummaryType.Average;
            }
            else if (glyph is RouteChannel)
            {
                ContinuousOtthymoRouteChannelResultType _resultType = (ContinuousOtthymoRouteChannelResultType)resultIndex;
                if (_resultType == ContinuousOtthymoRouteChannelResultType.Inflow || _resultType == ContinuousOtthymoRouteChannelResultType.Outflow || _resultType == ContinuousOtthymoRouteChannelResultType.WaterDepth || _resultType == ContinuousOtthymoRouteChannelResultType.Velocity)
                {
                    _type = ContinouOtthymoDataSummaryType.Average;
                }
            }
            else if (glyph is RouteReservoir)
            {
                ContinuousOtthymoRouteReservoirResultType _resultType = (ContinuousOtthymoRouteReservoirResultType)resultIndex;
                if (_resultType == ContinuousOtthymoRouteReservoirResultType.Inflow || _resultType == ContinuousOtthymoRouteReservoirResultType.Outflow || _resultType == ContinuousOtthymoRouteReservoirResultType.Overflow || _resultType == ContinuousOtthymoRouteReservoirResultType.AverageTSS || _resultType == ContinuousOtthymoRouteReservoirResultType.AverageTP)
                {
                    _type = ContinouOtthymoDataSummaryType.Average;
                }
            }
            else if (glyph is RouteWetland)
            {
                // Every RouteWetland column is averaged except precipitation, which is summed.
                if ((ContinuousOtthymoRouteWetlandResultType)resultIndex != ContinuousOtthymoRouteWetlandResultType.PrecipitationMM)
                    _type = ContinouOtthymoDataSummaryType.Average;
            }
            else if (glyph is SoakawayPit)
            {
                ContinuousOtthymoSoakawayPitResultType _resultType = (ContinuousOtthymoSoakawayPitResultType)resultIndex;
                if (_resultType == ContinuousOtthymoSoakawayPitResultType.Inflow || _resultType == ContinuousOtthymoSoakawayPitResultType.Outflow || _resultType == ContinuousOtthymoSoakawayPitResultType.Volume ||
                    _resultType == ContinuousOtthymoSoakawayPitResultType.Infiltration || _resultType == ContinuousOtthymoSoakawayPitResultType.SoilMoisture || _resultType == ContinuousOtthymoSoakawayPitResultType.Seepage ||
                    _resultType == ContinuousOtthymoSoakawayPitResultType.Underdrainflow || _resultType == ContinuousOtthymoSoakawayPitResultType.AverageTSS || _resultType == ContinuousOtthymoSoakawayPitResultType.AverageTP)
                {
                    _type = ContinouOtthymoDataSummaryType.Average;
                }
            }
            else if (glyph is Chamber)
            {
                ContinuousOtthymoChamberResultType _resultType = (ContinuousOtthymoChamberResultType)resultIndex;
                if (_resultType == ContinuousOtthymoChamberResultType.Inflow || _resultType == ContinuousOtthymoChamberResultType.Outflow || _resultType == ContinuousOtthymoChamberResultType.Overflow || _resultType == ContinuousOtthymoChamberResultType.Volume
                    || _resultType == ContinuousOtthymoChamberResultType.Infiltration || _resultType == ContinuousOtthymoChamberResultType.SoilMoisture || _resultType == ContinuousOtthymoChamberResultType.Underdrainflow 
                    || _resultType == ContinuousOtthymoChamberResultType.AverageTSS || _resultType == ContinuousOtthymoChamberResultType.AverageTP)
                {
                    _type = ContinouOtthymoDataSummaryType.Average;
                }
            }
            else if (glyph is Pavement)
            {
                ContinuousOtthymoPavementResultType _resultType = (ContinuousOtthymoPavementResultType)resultIndex;
                if (_resultType == ContinuousOtthymoPavementResultType.Inflow || _resultType == ContinuousOtthymoPavementResultType.PondVolumeofWaterStored || _resultType == ContinuousOtthymoPavementResultType.Overflow 
                    || _resultType == ContinuousOtthymoPavementResultType.VolumeofWaterStored || _resultType == ContinuousOtthymoPavementResultType.Infiltration || _resultType == ContinuousOtthymoPavementResultType.SoilMoisture 
                    || _resultType == ContinuousOtthymoPavementResultType.Seepage || _resultType == ContinuousOtthymoPavementResultType.Underdrainflow || _resultType == ContinuousOtthymoPavementResultType.AverageTSS
                    || _resultType == ContinuousOtthymoPavementResultType.AverageTP)
                {
                    _type = ContinouOtthymoDataSummaryType.Average;
                }
            } 
            else if (glyph is RainGarden)
            {
                ContinuousOtthymoRainGardenResultType _resultType = (ContinuousOtthymoRainGardenResultType)resultIndex;
                if (_resultType == ContinuousOtthymoRainGardenResultType.Inflow || _resultType == ContinuousOtthymoRainGardenResultType.Overflow || _resultType == ContinuousOtthymoRainGardenResultType.Evapotranspiration 
                    || _resultType == ContinuousOtthymoRainGardenResultType.PondVolumeofWaterStored || _resultType == ContinuousOtthymoRainGardenResultType.VolumeofWaterStored || _resultType == ContinuousOtthymoRainGardenResultType.InfiltrationRate 
                    || _resultType == ContinuousOtthymoRainGardenResultType.Seepage || _resultType == ContinuousOtthymoRainGardenResultType.AverageTSS || _resultType == ContinuousOtthymoRainGardenResultType.AverageTP)
                {
                    _type = ContinouOtthymoDataSummaryType.Average;
                }
            }
            else if (glyph is GreenRoof)
            {
                ContinuousOtthymoGreenRoofResultType _resultType = (ContinuousOtthymoGreenRoofResultType)resultIndex;
                if (_resultType == ContinuousOtthymoGreenRoofResultType.Inflow || _resultType == ContinuousOtthymoGreenRoofResultType.Overflow || _resultType == ContinuousOtthymoGreenRoofResultType.Evapotranspiration 
                    || _resultType == ContinuousOtthymoGreenRoofResultType.PondVolumeofWaterStored || _resultType == ContinuousOtthymoGreenRoofResultType.SoilMoisture || _resultType == ContinuousOtthymoGreenRoofResultType.VolumeofWaterStored 
                    || _resultType == ContinuousOtthymoGreenRoofResultType.Infiltration || _resultType == ContinuousOtthymoGreenRoofResultType.Seepage || _resultType == ContinuousOtthymoGreenRoofResultType.Underdrainflow 
                    || _resultType == ContinuousOtthymoGreenRoofResultType.AverageTSS || _resultType == ContinuousOtthymoGreenRoofResultType.AverageTP)
                {
                    _type = ContinouOtthymoDataSummaryType.Average;
                }
            }
            else if (glyph is Bioretention)
            {
                ContinuousOtthymoBioretentionResultType _resultType = (ContinuousOtthymoBioretentionResultType)resultIndex;
                if (_resultType == ContinuousOtthymoBioretentionResultType.Inflow || _resultType == ContinuousOtthymoBioretentionResultType.Overflow || _resultType == ContinuousOtthymoBioretentionResultType.Evapotranspiration
                    || _resultType == ContinuousOtthymoBioretentionResultType.PondVolumeofWaterStored || _resultType == ContinuousOtthymoBioretentionResultType.VolumeofWaterStored || _resultType == ContinuousOtthymoBioretentionResultType.SoilMoisture
                    || _resultType == ContinuousOtthymoBioretentionResultType.Infiltration || _resultType == ContinuousOtthymoBioretentionResultType.Outflow || _resultType == ContinuousOtthymoBioretentionResultType.Underdrainflow
                    || _resultType == ContinuousOtthymoBioretentionResultType.AverageTSS || _resultType == ContinuousOtthymoBioretentionResultType.AverageTP)
                {
                    _type = ContinouOtthymoDataSummaryType.Average;
                }
            }
            else if (glyph is EnhancedSwale)
            {
                ContinuousOtthymoEnhancedSwalesResultType _resultType = (ContinuousOtthymoEnhancedSwalesResultType)resultIndex;
                if (_resultType == ContinuousOtthymoEnhancedSwalesResultType.Inflow || _resultType == ContinuousOtthymoEnhancedSwalesResultType.Outflow || _resultType == ContinuousOtthymoEnhancedSwalesResultType.Overflow || 
                    _resultType == ContinuousOtthymoEnhancedSwalesResultType.VolumeofWaterStored || _resultType == ContinuousOtthymoEnhancedSwalesResultType.PondVolumeofWaterStored || _resultType == ContinuousOtthymoEnhancedSwalesResultType.Infiltration ||
                    _resultType == ContinuousOtthymoEnhancedSwalesResultType.Underdrainflow || _resultType == ContinuousOtthymoEnhancedSwalesResultType.AverageTSS || _resultType == ContinuousOtthymoEnhancedSwalesResultType.AverageTP)
                {
                    _type = ContinouOtthymoDataSummaryType.Average;
                }
            }
            
            return _type;
        }
        /// <summary>
        /// Reads one column of one glyph as a time series. The glyph's block begins at its
        /// command's offset, and each record there holds GetNumberOfColumns floats. The value for a
        /// column therefore sits resultIndex × 4 bytes into a record, and successive records are
        /// one record width apart.
        /// </summary>
        public List<IDateTimeValue> GetResult(Glyph glyph, int resultIndex)
        {
            List<IDateTimeValue> _results = new List<IDateTimeValue>();
            // RunSequence is a 1-based index into the offsets list. When the header was not read
            // the list is empty, so every glyph fails here and no file is opened.
            if (glyph == null || glyph.RunSequence < 1 || glyph.RunSequence > _resultOffsets.Count) return _results;
            // Unknown glyph types report -1 columns, so every non-negative index is rejected here.
            if (resultIndex >= GetNumberOfColumns(glyph)) return _results;
            int _numberOfBlocks = GetNumberOfColumns(glyph);
            // Catches a -1 column count that got past the previous check because resultIndex was
            // below -1.
            if (_numberOfBlocks <= 0) return _results;
            // Stride between records of this block. For example, with 10 columns and a block at
            // byte 104, column 3 is read at 116, then 156, 196 and so on.
            int _offset = _numberOfBlocks * BYTE_SIZE;
            int _rangeOffsetBegin = _resultOffsets[glyph.RunSequence - 1] + resultIndex * BYTE_SIZE;
            // Timestamps begin at the header's start date (midnight), so record i is stamped start
            // plus i × step seconds.
            DateTime _dateTime = _startingTime.Value;
            using (BinaryReader _reader = new BinaryReader(new FileStream(_binaryOutputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                for (Int32 i = 0; i < _numberOfRecords; i++)
                {
                    // Seeking before each read keeps the position exact, because ReadSingle
                    // advances only four bytes while the next value is a full record further on.
                    // Each value is read as a 4-byte float and widened to the double Value.
                    _reader.BaseStream.Seek(_rangeOffsetBegin, SeekOrigin.Begin);
                    _results.Add(new ContinuousOtthymoTimeSeries()
                    {
                        DateTime = _dateTime,
                        Value = _reader.ReadSingle()
                    });
                    // Advancing the offset and the timestamp together keeps value i aligned with
                    // time i.
                    _rangeOffsetBegin += _offset;
                    _dateTime = _dateTime.AddSeconds(TimeInterval);
                }
                _reader.Close();
            }
            return _results;
        }
    }
}
