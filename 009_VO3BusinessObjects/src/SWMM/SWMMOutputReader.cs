/*
 * Reads a binary SWMM output file and turns the time series of one or all subcatchments, nodes or
 * links into DataTables. OpenSwmmOutFile must run first: it checks the file's trailer and leading
 * magic number, indexes object names per result type, and stores the offsets and sizes that every
 * GetSwmmResult overload uses to seek straight to a value. Within each period the values of
 * subcatchments come first, then nodes, then links, with each object's values stored together as
 * 4-byte floats. The reading overloads reopen the file with shared read-write access and close it
 * in a finally block, and they log failures instead of passing them on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using VALRENO;
using VO3.BusinessObjects.SWMM.Hydrology;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.Interfaces;
using System.Collections.ObjectModel;

namespace VO3.BusinessObjects.SWMM
{
    public class SWMMOutputReader
    {
        /// <summary>
        /// For each result type, maps each trimmed, lower-cased object name to its zero-based
        /// position within that type's section of a period. Lookups must normalise the name the
        /// same way.
        /// </summary>
        private Dictionary<ResultType, Dictionary<string, Int32>> _idIndex = new Dictionary<ResultType, Dictionary<string, int>>();
        /// <summary>
        /// For each result type, how many 4-byte values each object has in every period. POLLUTANTS
        /// keeps the 0 set at open, because no count is read for it.
        /// </summary>
        private Dictionary<ResultType, int> _variables = new Dictionary<ResultType, int>();
        private Int32 _periodsCount;
        private Int32 _flowUnitCode;
        private Double _reportStartDate;
        private Int32 _reportStep;
        /// <summary>
        /// Size in bytes of each int32 or float record that the offsets count in.
        /// </summary>
        private const Int32 RECORDSIZE = 4;
        /// <summary>
        /// These fields belong to each reader instance, so opening a file changes only the offsets
        /// seen by that reader.
        /// </summary>
        private Int32 _systemVariableCount;
        /// <summary>
        /// Byte offset where the first period's results begin, read from the file trailer. The
        /// report start date and step sit in the 12 bytes just before it.
        /// </summary>
        private Int32 _fileStartPos;
        /// <summary>
        /// Total bytes of one period, so period p starts at _fileStartPos + p * _bytesPerPeriod.
        /// </summary>
        private Int32 _bytesPerPeriod;
        private string _binaryInputFile;
        public enum ResultType
        {
            SUBCATCH,
            NODE,
            LINK,
            POLLUTANTS
        }

        /// <summary>
        /// Validates the file and loads everything the GetSwmmResult overloads need. It returns
        /// true only when the two magic numbers match, the error flag is 0 and there is at least
        /// one period.
        /// </summary>
        public bool OpenSwmmOutFile(string binaryInputFile)
        {
            BinaryReader binaryReader = null;
            Int32 lnInputPos, lnFlag, lnMagic1, lnMagic2, lnPos;
            Boolean isValid = false;

            try
            {
                _idIndex.Clear();
                _variables.Clear();

                // A key for every ResultType is added before the file is touched, so
                // _idIndex[type] and _variables[type] always find their key, even for POLLUTANTS
                // or after a failed open.
                foreach (var n in Enum.GetValues(typeof(ResultType)))
                {
                    _idIndex.Add((ResultType)n, new Dictionary<string, int>());
                    _variables.Add((ResultType)n, 0);
                }

                if (File.Exists(binaryInputFile))
                {
                    binaryReader = new BinaryReader(new FileStream(binaryInputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                    binaryReader.BaseStream.Seek(0, SeekOrigin.End);
                    if (binaryReader.BaseStream.Position > 56)
                    {
                        // The last 20 bytes are five int32 values: the offset used for the skip
                        // below, the results start, the period count, an error flag, and a magic
                        // number that must equal the file's first int32.
                        binaryReader.BaseStream.Seek(-20, SeekOrigin.End);
                        lnInputPos = binaryReader.ReadInt32();
                        _fileStartPos = binaryReader.ReadInt32();
                        _periodsCount = binaryReader.ReadInt32();
                        lnFlag = binaryReader.ReadInt32();
                        lnMagic1 = binaryReader.ReadInt32();
                        binaryReader.BaseStream.Seek(0, SeekOrigin.Begin);
                        lnMagic2 = binaryReader.ReadInt32();

                        if (lnMagic2 == lnMagic1 && lnFlag == 0 && _periodsCount > 0)
                        {
                            binaryReader.ReadInt32();      //version
                            _flowUnitCode = binaryReader.ReadInt32();
                            Int32 lnSubcatchs = binaryReader.ReadInt32();
                            Int32 lnNodes = binaryReader.ReadInt32();
                            Int32 lnLinks = binaryReader.ReadInt32();
                            Int32 lnpolluts = binaryReader.ReadInt32();

                            // Each name is stored as an int32 length followed by that many
                            // characters, in the order subcatchments, nodes, links, pollutants.
                            // The loop index becomes the object's position. A name that repeats
                            // after trimming and lower-casing makes Add throw; the catch logs it
                            // and the open returns false.
                            for (Int32 i = 0; i < lnSubcatchs; i++)
                            {
                                _idIndex[ResultType.SUBCATCH].Add(new string(binaryReader.ReadChars(binaryReader.ReadInt32())).Trim().ToLower(), i);
                            }

                            for (Int32 i = 0; i < lnNodes; i++)
                            {
                                _idIndex[ResultType.NODE].Add(new string(binaryReader.ReadChars(binaryReader.ReadInt32())).Trim().ToLower(), i);
                            }

                            for (Int32 i = 0; i < lnLinks; i++)
                            {
                                _idIndex[ResultType.LINK].Add(new string(binaryReader.ReadChars(binaryReader.ReadInt32())).Trim().ToLower(), i);
                            }

                            for (Int32 i = 0; i < lnpolluts; i++)
                            {
                                _idIndex[ResultType.POLLUTANTS].Add(new string(binaryReader.ReadChars(binaryReader.ReadInt32())).Trim().ToLower(), i);
                            }

                            // Skips a block sized from the counts, measured from the trailer
                            // offset. For 2 subcatchments, 3 nodes and 1 link it is (2+2)*4 +
                            // (9+4)*4 + (5+6)*4 = 16 + 52 + 44 = 112 bytes.
                            lnPos = (lnSubcatchs + 2) * RECORDSIZE + (3 * lnNodes + 4) * RECORDSIZE + (5 * lnLinks + 6) * RECORDSIZE;
                            lnPos = lnInputPos + lnPos;
                            binaryReader.BaseStream.Seek(lnPos, SeekOrigin.Begin);
                            // Each count is followed by that many int32 codes, which are skipped
                            // so the next count can be read. The system variable count comes last.
                            _variables[ResultType.SUBCATCH] = binaryReader.ReadInt32();
                            binaryReader.BaseStream.Seek(_variables[ResultType.SUBCATCH] * RECORDSIZE, SeekOrigin.Current);
                            _variables[ResultType.NODE] = binaryReader.ReadInt32();
                            binaryReader.BaseStream.Seek(_variables[ResultType.NODE] * RECORDSIZE, SeekOrigin.Current);
                            _variables[ResultType.LINK] = binaryReader.ReadInt32();
                            binaryReader.BaseStream.Seek(_variables[ResultType.LINK] * RECORDSIZE, SeekOrigin.Current);
                            _systemVariableCount = binaryReader.ReadInt32();

                            // The report start date (a double) and the report step in seconds (an
                            // int32) fill the 12 bytes that end at _fileStartPos.
                            lnPos = _fileStartPos - 12;
                            binaryReader.BaseStream.Seek(lnPos, SeekOrigin.Begin);
                            _reportStartDate = binaryReader.ReadDouble();
                            _reportStep = binaryReader.ReadInt32();

                            // A period holds 8 leading bytes plus one float per variable of each
                            // object and per system variable. For example, 2 subcatchments with 8
                            // variables, 3 nodes with 6, 1 link with 5 and 10 system variables
                            // give 8 + (16 + 18 + 5 + 10) * 4 = 204 bytes.
                            _bytesPerPeriod = 2 * RECORDSIZE +
                                (lnSubcatchs * _variables[ResultType.SUBCATCH] + lnNodes * _variables[ResultType.NODE]
                                + lnLinks * _variables[ResultType.LINK] + _systemVariableCount) * RECORDSIZE;
                            // The path is kept only on success, and each read reopens the file by
                            // this path.
                            _binaryInputFile = binaryInputFile;
                            isValid = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any read failure, including a truncated file, ends here with isValid still
                // false.
                ThirdParty.Logger.Logger.Log.Debug(e);
            }
            finally
            {
                if (binaryReader != null)
                {
                    binaryReader.Close();
                }
            }

            return isValid;
        }

        /// <summary>
        /// Reads every object of one type in one pass per period and returns one SWMMObject per
        /// name, each with a row per period. POLLUTANTS returns null. On a failure the error is
        /// logged and the collection is returned as filled so far.
        /// </summary>
        public ObservableCollection<SWMMObject> GetSwmmResult(ResultType type)
        {
            BinaryReader binaryReader = null;
            ObservableCollection<SWMMObject> res = new ObservableCollection<SWMMObject>();
            Int64 curPos;
            Int32 variableCount;

            variableCount = 0;
            try
            {
                binaryReader = new BinaryReader(new FileStream(_binaryInputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

                // The stored start date is a day count in the OLE Automation base that
                // DateTime.FromOADate also uses.
                DateTime reportStartDate = new DateTime(1899, 12, 30).AddDays(_reportStartDate);

                curPos = _fileStartPos;
                if (type == ResultType.POLLUTANTS)
                    return null;

                variableCount = _variables[type];

                // Objects are created in the enumeration order of _idIndex[type], and res[i] is
                // then filled from the i-th record of the section. The results line up only while
                // that order matches the order in which the names were read.
                foreach (var id in _idIndex[type].Keys)
                {
                    res.Add(new SWMMObject(type, id, reportStartDate, _reportStep, variableCount));
                }
                
                for (int p = 0; p < _periodsCount; p++)
                {
                    // This product is Int64, as in the single-id overload, so large files do not
                    // overflow.
                    curPos = _fileStartPos + (Int64)p * _bytesPerPeriod;
                    // Skips the 8 leading bytes of the period and then the whole sections of
                    // earlier types. Nodes start after all subcatchment values, and links after
                    // both subcatchment and node values.
                    curPos = curPos + 2 * RECORDSIZE;
                    if (type == ResultType.NODE)
                    {
                        curPos = curPos + RECORDSIZE * (_idIndex[ResultType.SUBCATCH].Count * _variables[ResultType.SUBCATCH]);
                    }
                    else if (type == ResultType.LINK)
                    {
                        curPos = curPos + RECORDSIZE * (_idIndex[ResultType.SUBCATCH].Count * _variables[ResultType.SUBCATCH] + _idIndex[ResultType.NODE].Count * _variables[ResultType.NODE]);
                    }

                    binaryReader.BaseStream.Seek(curPos, SeekOrigin.Begin);

                    // Records of one type are stored one after another, so the reads run on from
                    // the single seek.
                    for (int i = 0; i < _idIndex[type].Count; i++)
                    {
                        DataRow rowA = res[i].Results.NewRow();
                        // The row for period p is stamped (p + 1) report steps after the report
                        // start. With a 300-second step, period 0 gets +300 s and period 2 gets
                        // +900 s.
                        rowA[0] = reportStartDate.AddSeconds(_reportStep * (p + 1));
                        for (int j = 0; j < variableCount; j++)
                        {
                            // Column j + 1 takes the j-th value, because column 0 holds the date.
                            rowA[j + 1] = binaryReader.ReadSingle();
                        }
                        res[i].Results.Rows.Add(rowA);
                    }
                }
            }
            catch(Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            finally
            {
                if (binaryReader != null)
                {
                    binaryReader.Close();
                }
            }

            return res;
        }

        /// <summary>
        /// Holds one object's name, type and report timing, plus a lazily built table of its
        /// results with one row per period.
        /// </summary>
        public class SWMMObject
        {
            private string _name;
            private DataTable _results;
            private DateTime _reportStartDate;
            private int _reportStep;
            private int _variables;
            private ResultType _type;

            public ResultType Type
            {
                get { return _type; }
            }

            public string Name
            {
                get { return _name;}
            }
          
            public DateTime ReportStartDate
            {
                get { return _reportStartDate;}
            }

            public int ReportStep
            {
                get { return _reportStep;}
            }

            public DataTable Results
            {
                get 
                {
                    // The table is created on first access and named after the object.
                    // SetupDataTable needs _results to exist, so it runs after the assignment.
                    if (_results == null)
                    {
                        _results = new DataTable(_name);
                        SetupDataTable();
                    }

                    return _results;
                }
            }

            public SWMMObject(ResultType resultType, string name, DateTime reportStartDate, int reportStep, int variables)
            {
                _type = resultType;
                _name = name;
                _reportStartDate = reportStartDate;
                _reportStep = reportStep;
                _variables = variables;
            }

            /// <summary>
            /// Adds a DateTime "Date" column and then _variables float columns. They are named from
            /// the type's field enum through ResourceEnumConverter, and any extra columns get
            /// PollutantN names. POLLUTANTS matches no case, so all of its value columns get
            /// Pollutant names.
            /// </summary>
            public void SetupDataTable()
            {
                List<string> fieldNames = new List<string>();

                switch (_type)
                {
                    case ResultType.SUBCATCH:
                        foreach (var n in Enum.GetValues(typeof(SubcatchmentFields)))
                        {
                            fieldNames.Add(ResourceEnumConverter.ConvertToString(n as Enum));
                        }
                        break;
                    case ResultType.NODE:
                        foreach (var n in Enum.GetValues(typeof(NodeFields)))
                        {
                            fieldNames.Add(ResourceEnumConverter.ConvertToString(n as Enum));
                        }
                        break;
                    case ResultType.LINK:
                        foreach (var n in Enum.GetValues(typeof(LinkFields)))
                        {
                            fieldNames.Add(ResourceEnumConverter.ConvertToString(n as Enum));
                        }
                        break;
                }

                _results.Columns.Add(new DataColumn("Date", typeof(DateTime)));
                for (int j = 0; j < _variables; j++)
                {
                    if (j < fieldNames.Count)
                    {
                        _results.Columns.Add(new DataColumn(fieldNames[j], typeof(float)));
                    }
                    else
                    {
                        // Numbering restarts after the enum names: with 8 enum names and 10
                        // variables, the 9th and 10th value columns are Pollutant1 and Pollutant2.
                        _results.Columns.Add(new DataColumn("Pollutant" + (j - fieldNames.Count + 1).ToString(System.Globalization.CultureInfo.InvariantCulture), typeof(float)));
                    }
                }
            }
        }

        /// <summary>
        /// Reads one named object's values for every period, seeking straight to its record so that
        /// only its floats are read. The name is normalised as at open. An unknown name gives null,
        /// and a failure is logged and returns whatever was built.
        /// </summary>
        public SWMMObject GetSwmmResult(string id = null, ResultType type = ResultType.POLLUTANTS)
        {
            BinaryReader binaryReader = null;
            SWMMObject result = null;
            DateTime reportStartDate = new DateTime(1899, 12, 30).AddDays(_reportStartDate);
            DataRow rowA;
            Int64 curPos, index;

            try
            {
                binaryReader = new BinaryReader(new FileStream(_binaryInputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

                id = id.Trim().ToLower();
                if (_idIndex[type].ContainsKey(id))
                {
                    index = _idIndex[type][id];
                    curPos = _fileStartPos;

                    result = new SWMMObject(type, id, reportStartDate, _reportStep, _variables[type]);

                    for (int p = 0; p < _periodsCount; p++)
                    {
                        curPos = _fileStartPos + (Int64)p * _bytesPerPeriod;
                        curPos = curPos + 2 * RECORDSIZE;
                        if (type == ResultType.NODE)
                        {
                            curPos = curPos + RECORDSIZE * (_idIndex[ResultType.SUBCATCH].Count * _variables[ResultType.SUBCATCH]);
                        }
                        else if (type == ResultType.LINK)
                        {
                            curPos = curPos + RECORDSIZE * (_idIndex[ResultType.SUBCATCH].Count * _variables[ResultType.SUBCATCH] + _idIndex[ResultType.NODE].Count * _variables[ResultType.NODE]);
                        }

                        // Within its section the object starts index * _variables[type] records
                        // in. Node index 2 with 6 variables sits 2 * 6 * 4 = 48 bytes after the
                        // first node's values.
                        curPos = curPos + index * _variables[type] * RECORDSIZE;
                        binaryReader.BaseStream.Seek(curPos, SeekOrigin.Begin);

                        rowA = result.Results.NewRow();
                        rowA[0] = reportStartDate.AddSeconds(_reportStep * (p + 1));
                        for (int j = 0; j < _variables[type]; j++)
                        {
                            rowA[j + 1] = binaryReader.ReadSingle();
                        }
                        result.Results.Rows.Add(rowA);
                    }
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            finally
            {
                if (binaryReader != null)
                {
                    binaryReader.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Picks the section from the glyph's runtime type, checked in the order Subcatchment,
        /// Node, Link, and uses the glyph's NHYD as the name. Any other glyph is looked up among
        /// the pollutant names.
        /// </summary>
        public SWMMObject GetSwmmResult(Glyph glyph)
        {
            ResultType type = ResultType.POLLUTANTS;

            if (glyph is Subcatchment)
                type = ResultType.SUBCATCH;
            else if (glyph is Node)
                type = ResultType.NODE;
            else if (glyph is Link)
                type = ResultType.LINK;

            return GetSwmmResult(glyph.NHYD, type);
        }

        /// <summary>
        /// Extracts one column of the object's table as date/value pairs. The column is found by
        /// the same ResourceEnumConverter text that SetupDataTable used as its name. An object that
        /// cannot be read gives an empty list.
        /// </summary>
        public List<IDateTimeValue> GetSwmmResult(Glyph glyph, Enum enumValue)
        {
            List<IDateTimeValue> res = new List<IDateTimeValue>();
            string fieldIndex;
            SWMMObject swmmObject = GetSwmmResult(glyph);

            if (swmmObject == null)
            {
                return res;
            }

            fieldIndex = ResourceEnumConverter.ConvertToString(enumValue);
            foreach (DataRow r in swmmObject.Results.Rows)
            {
                res.Add(new SWMMTimeSeries() { DateTime = (DateTime)r["Date"], Value = Convert.ToDouble(r[fieldIndex]) });
            }

            return res;
        }

        /// <summary>
        /// Returns an empty list for anything but a Node, and otherwise the node's TotalInflow
        /// column.
        /// </summary>
        public List<IDateTimeValue> GetFlow(Glyph glyph)
        {
            if(!(glyph is Node))
            {
                return new List<IDateTimeValue>();
            }
            return GetSwmmResult(glyph, NodeFields.TotalInflow);
        }

        /// <summary>
        /// Returns an empty list for anything but a Subcatchment, and otherwise its Rainfall
        /// column.
        /// </summary>
        public List<IDateTimeValue> GetPrecipitation(Glyph glyph)
        {
            if(!(glyph is Subcatchment))
            {
                return new List<IDateTimeValue>();
            }
            return GetSwmmResult(glyph, SubcatchmentFields.Rainfall);
        }
        /// <summary>
        /// Same pattern as above, but for the SoilMoisture column.
        /// </summary>
        public List<IDateTimeValue> GetSoilMoisture(Glyph glyph)
        {
            if(!(glyph is Subcatchment))
            {
                return new List<IDateTimeValue>();
            }
            return GetSwmmResult(glyph, SubcatchmentFields.SoilMoisture);
        }
    }
}
