/*
 * Holds paths to observed-data text files, one per simulation output variable, and turns them into
 * parsed series in MeasuredDatas. Each property setter passes the old and new value to SetModified
 * before storing the new value and raising a change notification. The indexer is the entry point.
 * For each requested, non-empty path it checks that the file exists and then calls CheckFileFormat
 * under a fixed element type name and variable label, so validating also fills MeasuredDatas.
 * CheckFileFormat reads a file line by line, grouping values by element Id under those two keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.SWMM.Hydrology;
using VALRENO;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.SWMM
{
    public class CalibrationFile : VALRENOObject
    {
        /// <summary>
        /// Subcatchment runoff file, parsed under the keys Subcatchment and Runoff.
        /// </summary>
        [DataMember] private string _subcatchmentRunoff;
        public string SubcatchmentRunoff
        {
            get { return _subcatchmentRunoff; }
            set
            {
                // SetModified runs before the field changes, so it receives both the previous and
                // the new path.
                SetModified(this, "SubcatchmentRunoff", _subcatchmentRunoff, value);
                _subcatchmentRunoff = value;
                OnPropertyChanged("SubcatchmentRunoff");
            }
        }

        /// <summary>
        /// Parsed under Subcatchment and Washoff.
        /// </summary>
        [DataMember] private string _subcatchmentWashoff;
        public string SubcatchmentWashoff
        {
            get { return _subcatchmentWashoff; }
            set
            {
                SetModified(this, "SubcatchmentWashoff", _subcatchmentWashoff, value);
                _subcatchmentWashoff = value;
                OnPropertyChanged("SubcatchmentWashoff");
            }
        }

        /// <summary>
        /// Parsed under Node and Depth, which is kept apart from the link depth file because the
        /// element type key differs.
        /// </summary>
        [DataMember] private string _nodeWaterDepth;
        public string NodeWaterDepth
        {
            get { return _nodeWaterDepth; }
            set
            {
                SetModified(this, "NodeWaterDepth", _nodeWaterDepth, value);
                _nodeWaterDepth = value;
                OnPropertyChanged("NodeWaterDepth");
            }
        }

        /// <summary>
        /// Parsed under Link and Flow.
        /// </summary>
        [DataMember] private string _linkFlowRate;
        public string LinkFlowRate
        {
            get { return _linkFlowRate; }
            set
            {
                SetModified(this, "LinkFlowRate", _linkFlowRate, value);
                _linkFlowRate = value;
                OnPropertyChanged("LinkFlowRate");
            }
        }

        /// <summary>
        /// Parsed under Node and Quality.
        /// </summary>
        [DataMember] private string _nodeWaterQuality;
        public string NodeWaterQuality
        {
            get { return _nodeWaterQuality; }
            set
            {
                SetModified(this, "NodeWaterQuality", _nodeWaterQuality, value);
                _nodeWaterQuality = value;
                OnPropertyChanged("NodeWaterQuality");
            }
        }

        /// <summary>
        /// Parsed under Node and the label "Lateral Inflow", which contains a space.
        /// </summary>
        [DataMember] private string _nodeLateralInflow;
        public string NodeLateralInflow
        {
            get { return _nodeLateralInflow; }
            set
            {
                SetModified(this, "NodeLateralInflow", _nodeLateralInflow, value);
                _nodeLateralInflow = value;
                OnPropertyChanged("NodeLateralInflow");
            }
        }

        /// <summary>
        /// Parsed under Node and Flooding.
        /// </summary>
        [DataMember] private string _nodeFlooding;
        public string NodeFlooding
        {
            get { return _nodeFlooding; }
            set
            {
                SetModified(this, "NodeFlooding", _nodeFlooding, value);
                _nodeFlooding = value;
                OnPropertyChanged("NodeFlooding");
            }
        }

        /// <summary>
        /// Groundwater files are keyed by subcatchment: this one under Subcatchment and "GW Flow".
        /// </summary>
        [DataMember] private string _groundwaterFlow;
        public string GroundwaterFlow
        {
            get { return _groundwaterFlow; }
            set
            {
                SetModified(this, "GroundwaterFlow", _groundwaterFlow, value);
                _groundwaterFlow = value;
                OnPropertyChanged("GroundwaterFlow");
            }
        }

        /// <summary>
        /// Parsed under Subcatchment and "GW Elev.", with the trailing period as part of the key.
        /// </summary>
        [DataMember] private string _groundwaterElevation;
        public string GroundwaterElevation
        {
            get { return _groundwaterElevation; }
            set
            {
                SetModified(this, "GroundwaterElevation", _groundwaterElevation, value);
                _groundwaterElevation = value;
                OnPropertyChanged("GroundwaterElevation");
            }
        }

        /// <summary>
        /// Parsed under Subcatchment and "Snow Depth".
        /// </summary>
        [DataMember] private string _snowPackDepth;
        public string SnowPackDepth
        {
            get { return _snowPackDepth; }
            set
            {
                SetModified(this, "SnowPackDepth", _snowPackDepth, value);
                _snowPackDepth = value;
                OnPropertyChanged("SnowPackDepth");
            }
        }

        /// <summary>
        /// Parsed under Link and Depth.
        /// </summary>
        [DataMember] private string _linkFlowDepth;
        public string LinkFlowDepth
        {
            get { return _linkFlowDepth; }
            set
            {
                SetModified(this, "LinkFlowDepth", _linkFlowDepth, value);
                _linkFlowDepth = value;
                OnPropertyChanged("LinkFlowDepth");
            }
        }

        /// <summary>
        /// Parsed observations: element type name, then variable label, then element Id, each Id
        /// mapping to its entries in file order. Example: MeasuredDatas["Link"]["Flow"] maps each
        /// link Id read from the flow file to its series.
        /// </summary>
        [DataMember]
        private Dictionary<string, Dictionary<string, Dictionary<string, List<TimeSeriesDataEntry>>>>
            _measuredDatas =
                new Dictionary<string, Dictionary<string, Dictionary<string, List<TimeSeriesDataEntry>>>>();

        /// <summary>
        /// Parsed under Link and Velocity.
        /// </summary>
        [DataMember] private string _linkFlowVelocity;
        public string LinkFlowVelocity
        {
            get { return _linkFlowVelocity; }
            set
            {
                SetModified(this, "LinkFlowVelocity", _linkFlowVelocity, value);
                _linkFlowVelocity = value;
                OnPropertyChanged("LinkFlowVelocity");
            }
        }

        /// <summary>
        /// Returns the live dictionary itself, so its contents change whenever the indexer
        /// re-parses a file.
        /// </summary>
        public Dictionary<string, Dictionary<string, Dictionary<string, List<TimeSeriesDataEntry>>>> MeasuredDatas
        {
            get { return _measuredDatas; }
        }

        /// <summary>
        /// Returns true only when every line parses. Any exception, such as an unreadable file or a
        /// malformed time or value, is logged at debug level and yields false.
        /// </summary>
        public bool CheckFileFormat(string typeName, string variableName, FileInfo file)
        {
            bool result = false;
            // Group 1 is a date, "0" or an element Id; group 2 is the "H:MM" time; group 3
            // is the value.
            Regex timeRegex = new Regex(@"([a-zA-Z0-9:/_\.\-]*)\s*([0-9:]*)\s*([0-9\.]*)");
            Match match;
            // Id from the last header line; each data line is added to its list. A data line
            // before any header finds no list under this key, so the file fails to parse.
            string currentId = string.Empty;
            try
            {
                var lines = File.ReadAllLines(file.FullName);
                // The type-level map is created once and shared by every variable of that element
                // type.
                if (!_measuredDatas.ContainsKey(typeName))
                {
                    _measuredDatas.Add(typeName,
                        new Dictionary<string, Dictionary<string, List<TimeSeriesDataEntry>>>());
                }

                // Re-parsing replaces this variable's series entirely; other variables and element
                // types keep what they had.
                if (_measuredDatas[typeName].ContainsKey(variableName))
                {
                    _measuredDatas[typeName][variableName].Clear();
                }
                else
                {
                    _measuredDatas[typeName].Add(variableName, new Dictionary<string, List<TimeSeriesDataEntry>>());
                }

                foreach (var line in lines)
                {
                    // Lines starting with ";" are comments and are skipped, as are blank lines.
                    if (line.Trim().Length > 0 && !line.Trim().StartsWith(";"))
                    {
                        match = timeRegex.Match(line.Trim());
                        // A line that is only an identifier starts a new element: group 1 spans
                        // the whole match and there is no time or value. Example: "J1" gives group
                        // 1 "J1" with empty groups 2 and 3. A repeated Id makes Add throw, so the
                        // file is reported invalid.
                        if (match.Value == match.Groups[1].Value && string.IsNullOrEmpty(match.Groups[2].Value) &&
                            string.IsNullOrEmpty(match.Groups[3].Value))
                        {
                            currentId = match.Value;
                            _measuredDatas[typeName][variableName].Add(currentId, new List<TimeSeriesDataEntry>());
                        }
                        else
                        {
                            DateTime startDate = default(DateTime);
                            // A date column of "0" means no calendar date, so the time is added to
                            // DateTime's default value and acts as an offset. Any other text is
                            // parsed as an invariant-culture date.
                            if (match.Groups[1].Value != "0")
                                startDate = Convert.ToDateTime(match.Groups[1].Value, CultureInfo.InvariantCulture);
                            // Group 2 must contain a colon, or index 1 of the split is out of
                            // range and the file fails. Example: "0 1:30 2.5" gives 1 hour 30
                            // minutes after the default DateTime, with value 2.5.
                            startDate = startDate.AddHours(Convert.ToDouble(match.Groups[2].Value.Split(':')[0]));
                            startDate = startDate.AddMinutes(Convert.ToDouble(match.Groups[2].Value.Split(':')[1]));
                            // The value is parsed with the invariant culture, so its decimal
                            // separator must be a period, which is also the only separator group 3
                            // accepts.
                            _measuredDatas[typeName][variableName][currentId].Add(new TimeSeriesDataEntry()
                            {
                                DateTime = startDate,
                                Value =
                                    Convert.ToDouble(match.Groups[3].Value, CultureInfo.InvariantCulture)
                            });
                        }
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                // Entries added before the failing line stay in MeasuredDatas, and the new element
                // and variable maps are kept.
                Logger.Log.Debug(ex);
            }

            return result;
        }

        /// <summary>
        /// Every read re-reads and re-parses each selected file, so validation costs file I/O on
        /// each pass.
        /// </summary>
        public override string this[string propertyName]
        {
            get
            {
                // isInvalid collects parse failures, so a single format message is added however
                // many files fail, while each missing file gets its own message.
                string result = string.Empty;
                bool isInvalid = false;
                // With an empty propertyName, every non-empty path is checked and parsed.
                if ((string.IsNullOrEmpty(propertyName) || propertyName == "SubcatchmentRunoff") &&
                    !string.IsNullOrEmpty(this.SubcatchmentRunoff))
                {
                    // Every block follows this pattern: skip an empty path, report a missing file
                    // by its display name, otherwise parse it under its element type name and
                    // variable label.
                    var file = new FileInfo(this.SubcatchmentRunoff);
                    if (!file.Exists)
                    {
                        result += string.Format(Resources.CALIBRATIONFILE_E_FILENOTEXISTS,
                            "Subcatchment Runoff") + Environment.NewLine;
                    }
                    else if (!CheckFileFormat(typeof (Subcatchment).Name, "Runoff", file))
                    {
                        isInvalid = true;
                    }
                }
                if ((string.IsNullOrEmpty(propertyName) || propertyName == "SubcatchmentWashoff") &&
                    !string.IsNullOrEmpty(this.SubcatchmentWashoff))
                {
                    var file = new FileInfo(this.SubcatchmentWashoff);
                    if (!file.Exists)
                    {
                        result += string.Format(Resources.CALIBRATIONFILE_E_FILENOTEXISTS,
                            "Subcatchment Washoff") + Environment.NewLine;
                    }
                    else if (!CheckFileFormat(typeof (Subcatchment).Name, "Washoff", file))
                    {
                        isInvalid = true;
                    }
                }
                if ((string.IsNullOrEmpty(propertyName) || propertyName == "NodeWaterDepth") &&
                    !string.IsNullOrEmpty(this.NodeWaterDepth))
                {
                    // Node depth uses the Node type key, so it does not overwrite the link depth
                    // series parsed later under Link.
                    var file = new FileInfo(this.NodeWaterDepth);
                    if (!file.Exists)
                    {
                        result += string.Format(Resources.CALIBRATIONFILE_E_FILENOTEXISTS,
                            "Node Water Depth") + Environment.NewLine;
                    }
                    else if (!CheckFileFormat(typeof (Hydraulics.Nodes.Node).Name, "Depth", file))
                    {
                        isInvalid = true;
                    }
                }
                if ((string.IsNullOrEmpty(propertyName) || propertyName == "LinkFlowRate") &&
                    !string.IsNullOrEmpty(this.LinkFlowRate))
                {
                    var file = new FileInfo(this.LinkFlowRate);
                    if (!file.Exists)
                    {
                        result += string.Format(Resources.CALIBRATIONFILE_E_FILENOTEXISTS,
                            "Link Flow Rate") + Environment.NewLine;
                    }
                    else if (!CheckFileFormat(typeof (Hydraulics.Links.Link).Name, "Flow", file))
                    {
                        isInvalid = true;
                    }
                }
                if ((string.IsNullOrEmpty(propertyName) || propertyName == "NodeWaterQuality") &&
                    !string.IsNullOrEmpty(this.NodeWaterQuality))
                {
                    var file = new FileInfo(this.NodeWaterQuality);
                    if (!file.Exists)
                    {
                        result += string.Format(Resources.CALIBRATIONFILE_E_FILENOTEXISTS,
                            "Node Water Quality") + Environment.NewLine;
                    }
                    else if (!CheckFileFormat(typeof (Hydraulics.Nodes.Node).Name, "Quality", file))
                    {
                        isInvalid = true;
                    }
                }
                if ((string.IsNullOrEmpty(propertyName) || propertyName == "NodeLateralInflow") &&
                    !string.IsNullOrEmpty(this.NodeLateralInflow))
                {
                    var file = new FileInfo(this.NodeLateralInflow);
                    if (!file.Exists)
                    {
                        result += string.Format(Resources.CALIBRATIONFILE_E_FILENOTEXISTS,
                            "Node Lateral Inflow") + Environment.NewLine;
                    }
                    else if (!CheckFileFormat(typeof (Hydraulics.Nodes.Node).Name, "Lateral Inflow", file))
                    {
                        isInvalid = true;
                    }
                }
                if ((string.IsNullOrEmpty(propertyName) || propertyName == "NodeFlooding") &&
                    !string.IsNullOrEmpty(this.NodeFlooding))
                {
                    var file = new FileInfo(this.NodeFlooding);
                    if (!file.Exists)
                    {
                        result += string.Format(Resources.CALIBRATIONFILE_E_FILENOTEXISTS,
                            "Node Flooding") + Environment.NewLine;
                    }
                    else if (!CheckFileFormat(typeof (Hydraulics.Nodes.Node).Name, "Flooding", file))
                    {
                        isInvalid = true;
                    }
                }
                if ((string.IsNullOrEmpty(propertyName) || propertyName == "GroundwaterFlow") &&
                    !string.IsNullOrEmpty(this.GroundwaterFlow))
                {
                    // Groundwater flow is stored under the Subcatchment type key, not under Node.
                    var file = new FileInfo(this.GroundwaterFlow);
                    if (!file.Exists)
                    {
                        result += string.Format(Resources.CALIBRATIONFILE_E_FILENOTEXISTS,
                            "Groundwater Flow") + Environment.NewLine;
                    }
                    else if (!CheckFileFormat(typeof (Subcatchment).Name, "GW Flow", file))
                    {
                        isInvalid = true;
                    }
                }
                if ((string.IsNullOrEmpty(propertyName) || propertyName == "GroundwaterElevation") &&
                    !string.IsNullOrEmpty(this.GroundwaterElevation))
                {
                    var file = new FileInfo(this.GroundwaterElevation);
                    if (!file.Exists)
                    {
                        result += string.Format(Resources.CALIBRATIONFILE_E_FILENOTEXISTS,
                            "Groundwater Elevation") + Environment.NewLine;
                    }
                    else if (!CheckFileFormat(typeof (Subcatchment).Name, "GW Elev.", file))
                    {
                        isInvalid = true;
                    }
                }
                if ((string.IsNullOrEmpty(propertyName) || propertyName == "SnowPackDepth") &&
                    !string.IsNullOrEmpty(this.SnowPackDepth))
                {
                    var file = new FileInfo(this.SnowPackDepth);
                    if (!file.Exists)
                    {
                        result += string.Format(Resources.CALIBRATIONFILE_E_FILENOTEXISTS,
                            "Snow Pack Depth") + Environment.NewLine;
                    }
                    else if (!CheckFileFormat(typeof (Subcatchment).Name, "Snow Depth", file))
                    {
                        isInvalid = true;
                    }
                }
                if ((string.IsNullOrEmpty(propertyName) || propertyName == "LinkFlowDepth") &&
                    !string.IsNullOrEmpty(this.LinkFlowDepth))
                {
                    // Link depth shares the Depth label with node depth but lives under the Link
                    // type key.
                    var file = new FileInfo(this.LinkFlowDepth);
                    if (!file.Exists)
                    {
                        result += string.Format(Resources.CALIBRATIONFILE_E_FILENOTEXISTS,
                            "Link Flow Depth") + Environment.NewLine;
                    }
                    else if (!CheckFileFormat(typeof (Hydraulics.Links.Link).Name, "Depth", file))
                    {
                        isInvalid = true;
                    }
                }
                if ((string.IsNullOrEmpty(propertyName) || propertyName == "LinkFlowVelocity") &&
                    !string.IsNullOrEmpty(this.LinkFlowVelocity))
                {
                    var file = new FileInfo(this.LinkFlowVelocity);
                    if (!file.Exists)
                    {
                        result += string.Format(Resources.CALIBRATIONFILE_E_FILENOTEXISTS,
                            "Link Flow Velocity") + Environment.NewLine;
                    }
                    else if (!CheckFileFormat(typeof (Hydraulics.Links.Link).Name, "Velocity", file))
                    {
                        isInvalid = true;
                    }
                }
                // The single format message comes after all the missing-file messages.
                if (isInvalid)
                {
                    result += Resources.CALIBRATIONFILE_E_INVALIDFILEFORMAT + Environment.NewLine;
                }

                // Only the trailing line break is removed, so messages in between stay separated.
                // An empty result means every checked path exists and parsed.
                return result.TrimEnd("\r\n".ToCharArray());
            }
        }
    }
}
