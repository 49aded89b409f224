/*
 * Holds the simulation options of a SWMM scenario: process switches, routing and time-step
 * choices, reporting intervals and per-run date ranges. Each setter passes the old and new value
 * to SetModified before storing and then raises OnPropertyChanged, so edits are tracked and bound
 * views refresh. PopulateProperties fills these settings from one keyword/value pair per call and
 * also writes the flow unit onto the scenario passed to it. DatesOption carries the analysis,
 * reporting and sweeping dates that DatesOptions stores for each SimulationRun.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using VALRENO;
using VALRENO.Common;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class Options : VALRENOObject
    {
        /// <summary>
        /// Field initializers give a new instance its defaults: rainfall runoff, snowmelt,
        /// groundwater, flow routing, water quality and ponding all start switched on.
        /// </summary>
        [DataMember]
        private Boolean _rainFallRunoff = true;
        public Boolean RainFallRunoff
        {
            get { return _rainFallRunoff; }
            set
            {
                // SetModified must read the old value before the field is overwritten; if these
                // two lines were swapped, the new value would be recorded as both old and new.
                SetModified(this, "RainFallRunoff", _rainFallRunoff, value);
                _rainFallRunoff = value;
                OnPropertyChanged("RainFallRunoff");
            }
        }

        [DataMember]
        private Boolean _snowMelt = true;
        public Boolean SnowMelt
        {
            get { return _snowMelt; }
            set
            {
                SetModified(this, "SnowMelt", _snowMelt, value);
                _snowMelt = value;
                OnPropertyChanged("SnowMelt");
            }
        }

        [DataMember]
        private Boolean _groundWater = true;
        public Boolean GroundWater
        {
            get { return _groundWater; }
            set
            {
                SetModified(this, "GroundWater", _groundWater, value);
                _groundWater = value;
                OnPropertyChanged("GroundWater");
            }
        }

        [DataMember]
        private Boolean _flowRouting = true;
        public Boolean FlowRouting
        {
            get { return _flowRouting; }
            set
            {
                SetModified(this, "FlowRouting", _flowRouting, value);
                _flowRouting = value;
                OnPropertyChanged("FlowRouting");
            }
        }

        [DataMember]
        private Boolean _waterQuality = true;
        public Boolean WaterQuality
        {
            get { return _waterQuality; }
            set
            {
                SetModified(this, "WaterQuality", _waterQuality, value);
                _waterQuality = value;
                OnPropertyChanged("WaterQuality");
            }
        }

        /// <summary>
        /// Defaults to Elevation; PopulateProperties chooses Depth for any LINK_OFFSETS text other
        /// than ELEVATION.
        /// </summary>
        [DataMember]
        private LinkOffsets _linkOffsets = LinkOffsets.Elevation;
        public LinkOffsets LinkOffsets
        {
            get { return _linkOffsets; }
            set
            {
                SetModified(_linkOffsets, value);
                _linkOffsets = value;
                OnPropertyChanged("LinkOffsets");
            }
        }

        [DataMember]
        private Boolean _allowPonding = true;
        public Boolean AllowPonding
        {
            get { return _allowPonding; }
            set
            {
                SetModified(this, "AllowPonding", _allowPonding, value);
                _allowPonding = value;
                OnPropertyChanged("AllowPonding");
            }
        }

        /// <summary>
        /// The two report switches and SkipSteadyPeriods have no initializer, so they start false.
        /// </summary>
        [DataMember]
        private Boolean _reportControlActions;
        public Boolean ReportControlActions
        {
            get { return _reportControlActions; }
            set
            {
                SetModified(this, "ReportControlActions", _reportControlActions, value);
                _reportControlActions = value;
                OnPropertyChanged("ReportControlActions");
            }
        }

        [DataMember]
        private Boolean _reportInputSummary;
        public Boolean ReportInputSummary
        {
            get { return _reportInputSummary; }
            set
            {
                SetModified(this, "ReportInputSummary", _reportInputSummary, value);
                _reportInputSummary = value;
                OnPropertyChanged("ReportInputSummary");
            }
        }

        [DataMember]
        private Boolean _skipSteadyPeriods;
        public Boolean SkipSteadyPeriods
        {
            get { return _skipSteadyPeriods; }
            set
            {
                SetModified(this, "SkipSteadyPeriods", _skipSteadyPeriods, value);
                _skipSteadyPeriods = value;
                OnPropertyChanged("SkipSteadyPeriods");
            }
        }

        [DataMember]
        private double _minimumConduitSlope;
        public double MinimumConduitSlope
        {
            get { return _minimumConduitSlope; }
            set
            {
                SetModified(this, "MinimumConduitSlope", _minimumConduitSlope, value);
                _minimumConduitSlope = value;
                OnPropertyChanged("MinimumConduitSlope");
            }
        }

        /// <summary>
        /// With no initializer, the enum's zero value is the default; PopulateProperties sets this
        /// from the INFILTRATION keyword.
        /// </summary>
        [DataMember]
        private InfiltrationModel _infiltrationModel;
        public InfiltrationModel InfiltrationModel
        {
            get { return _infiltrationModel; }
            set
            {
                SetModified(this, "InfiltrationModel", _infiltrationModel, value);
                _infiltrationModel = value;
                OnPropertyChanged("InfiltrationModel");
            }
        }

        /// <summary>
        /// Dynamic wave is the default routing model.
        /// </summary>
        [DataMember]
        private RoutingModel _routingModel = RoutingModel.DynamicWave;
        public RoutingModel RoutingModel
        {
            get { return _routingModel; }
            set
            {
                SetModified(this, "RoutingModel", _routingModel, value);
                _routingModel = value;
                OnPropertyChanged("RoutingModel");
            }
        }

        /// <summary>
        /// Options per SimulationRun. The getter never returns null: a null field, including one
        /// assigned through the setter, is replaced by a new empty dictionary on the next read.
        /// </summary>
        [DataMember]
        private Dictionary<SimulationRun,DatesOption> _datesOptions;
        public Dictionary<SimulationRun,DatesOption> DatesOptions
        {
            get
            {
                // The dictionary is created here without calling SetModified, so reading the
                // property alone does not mark the options modified.
                if (_datesOptions == null)
                {
                    _datesOptions = new Dictionary<SimulationRun, DatesOption>();
                }
                return _datesOptions;
            }
            set
            {
                SetModified(_datesOptions,value);
                _datesOptions = value;
                OnPropertyChanged("DatesOptions");
            }
        }

        /// <summary>
        /// ReportDays holds the whole days of the report step and ReportingTime the remaining time
        /// of day; PopulateProperties splits one hours:minutes:seconds value across the two.
        /// </summary>
        [DataMember]
        private int _reportDays;
        public int ReportDays
        {
            get { return _reportDays; }
            set
            {
                SetModified(this, "ReportDays", _reportDays, value);
                _reportDays = value;
                OnPropertyChanged("ReportDays");
            }
        }

        [DataMember]
        private DateTime _reportingTime;
        public DateTime ReportingTime
        {
            get
            {
                // An unset DateTime field equals DateTime.MinValue, so that value means "not set".
                // The first read replaces it with today at 00:15:00 and keeps it without calling
                // SetModified or raising a change notification.
                if (_reportingTime == DateTime.MinValue)
                {
                    _reportingTime = new DateTime(DateTime.Today.Year,
                        DateTime.Today.Month, DateTime.Today.Day, 0, 15, 0);
                }
                return _reportingTime;
            }
            set
            {
                SetModified(this, "ReportingTime", _reportingTime, value);
                _reportingTime = value;
                OnPropertyChanged("ReportingTime");
            }
        }

        [DataMember]
        private int _runoffDryWeatherDays;
        public int RunoffDryWeatherDays
        {
            get { return _runoffDryWeatherDays; }
            set
            {
                SetModified(this, "RunoffDryWeatherDays", _runoffDryWeatherDays, value);
                _runoffDryWeatherDays = value;
                OnPropertyChanged("RunoffDryWeatherDays");
            }
        }

        [DataMember]
        private DateTime _runoffDryWeatherTime;
        public DateTime RunoffDryWeatherTime
        {
            get
            {
                // Same lazy default as ReportingTime, but the dry-weather step falls back to
                // 01:00:00 today.
                if (_runoffDryWeatherTime == DateTime.MinValue)
                {
                    _runoffDryWeatherTime = new DateTime(DateTime.Today.Year,
                        DateTime.Today.Month, DateTime.Today.Day, 1, 0, 0);
                }
                return _runoffDryWeatherTime;
            }
            set
            {
                SetModified(this, "RunoffDryWeatherTime", _runoffDryWeatherTime, value);
                _runoffDryWeatherTime = value;
                OnPropertyChanged("RunoffDryWeatherTime");
            }
        }

        [DataMember]
        private int _runoffWetWeatherDays;
        public int RunoffWetWeatherDays
        {
            get { return _runoffWetWeatherDays; }
            set
            {
                SetModified(this, "RunoffWetWeatherDays", _runoffWetWeatherDays, value);
                _runoffWetWeatherDays = value;
                OnPropertyChanged("RunoffWetWeatherDays");
            }
        }
        
        [DataMember]
        private DateTime _runoffWetWeatherTime;
        public DateTime RunoffWetWeatherTime
        {
            get
            {
                // Same lazy default again; the wet-weather step falls back to 00:05:00 today.
                if (_runoffWetWeatherTime == DateTime.MinValue)
                {
                    _runoffWetWeatherTime = new DateTime(DateTime.Today.Year,
                        DateTime.Today.Month, DateTime.Today.Day, 0, 5, 0);
                }
                return _runoffWetWeatherTime;
            }
            set
            {
                SetModified(this, "RunoffWetWeatherTime", _runoffWetWeatherTime, value);
                _runoffWetWeatherTime = value;
                OnPropertyChanged("RunoffWetWeatherTime");
            }
        }

        /// <summary>
        /// Routing step in seconds, 30 by default; ROUTING_STEP accepts either a plain number or a
        /// time span.
        /// </summary>
        [DataMember]
        private double _routingSeconds = 30;
        public double RoutingSeconds
        {
            get { return _routingSeconds; }
            set
            {
                SetModified(this, "RoutingSeconds", _routingSeconds, value);
                _routingSeconds = value;
                OnPropertyChanged("RoutingSeconds");
            }
        }

        /// <summary>
        /// The default, Dampen, is also the value PopulateProperties maps from PARTIAL.
        /// </summary>
        [DataMember]
        private InertialTerms _inertialTerms = InertialTerms.Dampen;
        public InertialTerms InertialTerms
        {
            get { return _inertialTerms; }
            set
            {
                SetModified(this, "InertialTerms", _inertialTerms, value);
                _inertialTerms = value;
                OnPropertyChanged("InertialTerms");
            }
        }

        /// <summary>
        /// Both is the default, and it is also the result for any NORMAL_FLOW_LIMITED value other
        /// than SLOPE or FROUDE.
        /// </summary>
        [DataMember]
        private SupercriticalFlowDefinition _supercriticalFlowDefinition = SupercriticalFlowDefinition.Both;
        public SupercriticalFlowDefinition SupercriticalFlowDefinition
        {
            get { return _supercriticalFlowDefinition; }
            set
            {
                SetModified(this, "SupercriticalFlowDefinition", _supercriticalFlowDefinition, value);
                _supercriticalFlowDefinition = value;
                OnPropertyChanged("SupercriticalFlowDefinition");
            }
        }

        /// <summary>
        /// With no initializer, the enum's zero value is the default; FORCE_MAIN_EQUATION selects
        /// HazenWilliams only for H-W.
        /// </summary>
        [DataMember]
        private ForceMainEquation _forceMainEquation;
        public ForceMainEquation ForceMainEquation
        {
            get { return _forceMainEquation; }
            set
            {
                SetModified(this, "ForceMainEquation", _forceMainEquation, value);
                _forceMainEquation = value;
                OnPropertyChanged("ForceMainEquation");
            }
        }

        /// <summary>
        /// On by default; PopulateProperties does not read this directly but derives it from the
        /// VARIABLE_STEP factor.
        /// </summary>
        [DataMember]
        private Boolean _variableTimeStepUse = true;
        public Boolean VariableTimeStepUse
        {
            get { return _variableTimeStepUse; }
            set
            {
                SetModified(this, "VariableTimeStepUse", _variableTimeStepUse, value);
                _variableTimeStepUse = value;
                OnPropertyChanged("VariableTimeStepUse");
            }
        }

        /// <summary>
        /// Stored as a percentage: PopulateProperties multiplies the VARIABLE_STEP fraction by 100,
        /// so 0.75 becomes 75, which is also the default.
        /// </summary>
        [DataMember]
        private double _variableTimeStepAdjustmentFactor = 75;
        public double VariableTimeStepAdjustmentFactor
        {
            get { return _variableTimeStepAdjustmentFactor; }
            set
            {
                SetModified(this, "VariableTimeStepAdjustmentFactor", _variableTimeStepAdjustmentFactor, value);
                _variableTimeStepAdjustmentFactor = value;
                OnPropertyChanged("VariableTimeStepAdjustmentFactor");
            }
        }

        /// <summary>
        /// Zero by default; LENGTHENING_STEP sets it from a number.
        /// </summary>
        [DataMember]
        private double _conduitLengtheningTimeStep;
        public double ConduitLengtheningTimeStep
        {
            get { return _conduitLengtheningTimeStep; }
            set
            {
                SetModified(this, "ConduitLengtheningTimeStep", _conduitLengtheningTimeStep, value);
                _conduitLengtheningTimeStep = value;
                OnPropertyChanged("ConduitLengtheningTimeStep");
            }
        }

        /// <summary>
        /// Zero by default; MIN_SURFAREA sets it from a number.
        /// </summary>
        [DataMember]
        private double _minimumSurfaceAreaSquareFeet;
        public double MinimumSurfaceAreaSquareFeet
        {
            get { return _minimumSurfaceAreaSquareFeet; }
            set
            {
                SetModified(this, "MinimumSurfaceAreaSquareFeet", _minimumSurfaceAreaSquareFeet, value);
                _minimumSurfaceAreaSquareFeet = value;
                OnPropertyChanged("MinimumSurfaceAreaSquareFeet");
            }
        }

        /// <summary>
        /// Like DatesOptions, the collection is created empty on the first read, so the getter
        /// never returns null.
        /// </summary>
        [DataMember]
        private ObservableCollection<InterfaceFile> _interfaceFiles;
        public ObservableCollection<InterfaceFile> InterfaceFiles
        {
            get
            {
                if (_interfaceFiles == null)
                {
                    _interfaceFiles = new ObservableCollection<InterfaceFile>();
                }
                return _interfaceFiles;
            }
            set
            {
                SetModified(this, "InterfaceFiles", _interfaceFiles, value);
                _interfaceFiles = value;
                OnPropertyChanged("InterfaceFiles");
            } 
        }

        /// <summary>
        /// Applies one option line that has already been split into a keyword and a value, such as
        /// ROUTING_STEP and 0:00:30. Arrays of any other length are ignored, and an unknown keyword
        /// changes nothing. Every assignment goes through a property setter, so imported values are
        /// recorded as modifications and raise change notifications.
        /// </summary>
        public void PopulateProperties(string[] parameters, ScenarioSWMM scenario)
        {
            try
            {
                if (parameters.Length == 2)
                {
                    // Upper-casing the keyword lets lowercase or mixed-case input match the case
                    // labels.
                    string typeName = parameters[0].ToUpper();
                    switch (typeName)
                    {
                        case "FLOW_UNITS":
                            // The flow unit is stored on the scenario, not on these options.
                            // Enum.Parse ignores case and throws for a name that is not in
                            // SWMMUnits; the catch below logs that exception.
                            scenario.Unit = (SWMMUnits)Enum.Parse(typeof(SWMMUnits), parameters[1], true);
                            break;
                        case "INFILTRATION":
                            // Underscores are removed before parsing, so a value written as X_Y is
                            // matched as XY against the InfiltrationModel names, ignoring case.
                            InfiltrationModel = (InfiltrationModel)Enum.Parse(typeof(InfiltrationModel), (parameters[1].Replace("_", "")), true);
                            break;
                        case "FLOW_ROUTING":
                            // Both the long and the short spellings are accepted; any other value
                            // leaves RoutingModel as it was.
                            switch (parameters[1].Trim().ToUpper())
                            {
                                case "STEADY": 
                                case "SF":
                                    RoutingModel = SWMM.RoutingModel.SteadyFlow;
                                    break;
                                case "KINWAVE": 
                                case "KW":
                                    RoutingModel = SWMM.RoutingModel.KinematicWave;
                                    break;
                                case "DYNWAVE": 
                                case "DW":
                                    RoutingModel = SWMM.RoutingModel.DynamicWave;
                                    break;
                            }
                            break;
                        case "LINK_OFFSETS":
                            // Only ELEVATION, trimmed and in any case, selects Elevation; every
                            // other text, including an empty one, selects Depth.
                            LinkOffsets = parameters[1].Trim().ToUpper() == "ELEVATION" ? LinkOffsets.Elevation : LinkOffsets.Depth;
                            break;
                        case "FORCE_MAIN_EQUATION":
                            ForceMainEquation = parameters[1].Trim().ToUpper() == "H-W" ? ForceMainEquation.HazenWilliams : ForceMainEquation.DarcyWeisbach;
                            break;
                        // The IGNORE_ keys are inverted into enable switches: IGNORE_RAINFALL NO
                        // turns RainFallRunoff on, and any other value, YES included, turns it
                        // off. The next four keys work the same way.
                        case "IGNORE_RAINFALL":
                            RainFallRunoff = parameters[1].Trim().ToUpper() == "NO";
                            break;
                        case "IGNORE_SNOWMELT":
                            SnowMelt = parameters[1].Trim().ToUpper() == "NO";
                            break;
                        case "IGNORE_GROUNDWATER":
                            GroundWater = parameters[1].Trim().ToUpper() == "NO";
                            break;
                        case "IGNORE_ROUTING":
                            FlowRouting = parameters[1].Trim().ToUpper() == "NO";
                            break;
                        case "IGNORE_QUALITY":
                            WaterQuality = parameters[1].Trim().ToUpper() == "NO";
                             break;
                        // ALLOW_PONDING and SKIP_STEADY_STATE are not inverted: only YES sets them
                        // true.
                        case "ALLOW_PONDING":
                            AllowPonding = parameters[1].Trim().ToUpper() == "YES";
                            break;
                        case "SKIP_STEADY_STATE":                            
                            SkipSteadyPeriods = parameters[1].Trim().ToUpper() == "YES";
                            break;
                        case "REPORT_STEP":
                            // Example: 26:30:00 splits into 26, 30 and 0. ReportDays becomes 26 /
                            // 24 = 1, and ReportingTime becomes today at 26 % 24 = 2 hours, that
                            // is 02:30:00. Missing or non-numeric parts throw, and the catch below
                            // logs the exception.
                            string[] time = parameters[1].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                            ReportDays =Convert.ToInt32(time[0])/24;
                            ReportingTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Convert.ToInt32(time[0]) % 24,Convert.ToInt32(time[1]), Convert.ToInt32(time[2]));
                            break;
                        case "WET_STEP":
                            string[] wetTime = parameters[1].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                            // Same hour split as REPORT_STEP: 30:05:00 gives 1 day and a time of
                            // 06:05:00.
                            RunoffWetWeatherDays = Convert.ToInt32(wetTime[0]) / 24;
                            RunoffWetWeatherTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Convert.ToInt32(wetTime[0]) % 24, Convert.ToInt32(wetTime[1]), Convert.ToInt32(wetTime[2]));
                            break;
                        case "DRY_STEP":
                            string[] dryTime = parameters[1].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                            // Same split for the dry-weather step: 48:00:00 gives 2 days and a
                            // time of 00:00:00.
                            RunoffDryWeatherDays = Convert.ToInt32(dryTime[0]) / 24;
                            RunoffDryWeatherTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Convert.ToInt32(dryTime[0]) % 24, Convert.ToInt32(dryTime[1]), Convert.ToInt32(dryTime[2]));
                            break;
                        case "ROUTING_STEP":
                            double seconds;
                            TimeSpan timeSpan;
                            // A plain number, parsed with the current culture, is taken as
                            // seconds. Otherwise a time span such as 0:00:30 gives TotalSeconds =
                            // 30. If neither form parses, RoutingSeconds keeps its value.
                            if (Double.TryParse(parameters[1], out seconds))
                            {
                                RoutingSeconds = seconds;
                            }
                            else if (TimeSpan.TryParse(parameters[1], out timeSpan))
                            {
                                RoutingSeconds = timeSpan.TotalSeconds;
                            }
                            break;
                        case "LENGTHENING_STEP":
                            ConduitLengtheningTimeStep = Convert.ToDouble(parameters[1]);
                            break;
                        case "VARIABLE_STEP":
                            // The value is a fraction. 0.75 stores 75 and switches variable steps
                            // on; 0 or a negative value switches them off, because use is derived
                            // from a factor above zero.
                            VariableTimeStepAdjustmentFactor = Convert.ToDouble(parameters[1]) * 100;
                            VariableTimeStepUse = VariableTimeStepAdjustmentFactor > 0;
                            break;
                        case "INERTIAL_DAMPING":
                            // NONE keeps the inertial terms and PARTIAL dampens them. Every other
                            // value, including FULL, selects Ignore.
                            switch (parameters[1].Trim().ToUpper())
                            {
                                case "NONE":
                                    InertialTerms = SWMM.InertialTerms.Keep;
                                    break;
                                case "PARTIAL":
                                    InertialTerms = SWMM.InertialTerms.Dampen;
                                    break;
                                default:
                                    InertialTerms = SWMM.InertialTerms.Ignore;
                                    break;
                            }
                            break;
                        case "NORMAL_FLOW_LIMITED":
                            switch (parameters[1].Trim().ToUpper())
                            {
                                case "SLOPE":
                                    SupercriticalFlowDefinition = SWMM.SupercriticalFlowDefinition.Slope;
                                    break;
                                case "FROUDE":
                                    SupercriticalFlowDefinition = SWMM.SupercriticalFlowDefinition.FroudeNo;
                                    break;
                                default:
                                    SupercriticalFlowDefinition = SWMM.SupercriticalFlowDefinition.Both;
                                    break;
                            }
                            break;
                        case "MIN_SURFAREA":
                            // Parsed like LENGTHENING_STEP and stored as given, with no
                            // conversion.
                            MinimumSurfaceAreaSquareFeet = Convert.ToDouble(parameters[1]);
                            break;
                        case "MIN_SLOPE":
                            MinimumConduitSlope = Convert.ToDouble(parameters[1]);
                            break;
                        case "INPUT":
                            // INPUT and CONTROLS set the two report switches; only YES, in any
                            // case, sets them true.
                            ReportInputSummary = parameters[1].ToUpper() == "YES";
                            break;
                        case "CONTROLS":
                            ReportControlActions = parameters[1].ToUpper() == "YES";
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from a bad value is logged at debug level and not rethrown, so one
                // unreadable line does not stop the caller. Settings assigned before the failure
                // stay in place.
                Logger.Log.Debug(ex);
            }
        }
    }

    /// <summary>
    /// Date settings for one SimulationRun entry in Options.DatesOptions. The fields have no
    /// initializers, so each date starts at DateTime.MinValue and AntecedentDryDays at 0, and no
    /// getter supplies a default the way Options does.
    /// </summary>
    public class DatesOption : VALRENOObject
    {
        [DataMember]
        private DateTime _startAnalysisOn;
        public DateTime StartAnalysisOn
        {
            get 
            {
                return _startAnalysisOn; 
            }
            set
            {
                SetModified(this, "StartAnalysisOn", _startAnalysisOn, value);
                _startAnalysisOn = value;
                OnPropertyChanged("StartAnalysisOn");
            }
        }

        [DataMember]
        private DateTime _startReportingOn;
        public DateTime StartReportingOn
        {
            get { return _startReportingOn; }
            set
            {
                SetModified(this, "StartReportingOn", _startReportingOn, value);
                _startReportingOn = value;
                OnPropertyChanged("StartReportingOn");
            }
        }

        [DataMember]
        private DateTime _endAnalysisOn;
        public DateTime EndAnalysisOn
        {
            get { return _endAnalysisOn; }
            set
            {
                SetModified(this, "EndAnalysisOn", _endAnalysisOn, value);
                _endAnalysisOn = value;
                OnPropertyChanged("EndAnalysisOn");
            }
        }

        [DataMember]
        private DateTime _startSweepingOn;
        public DateTime StartSweepingOn
        {
            get { return _startSweepingOn; }
            set
            {
                SetModified(this, "StartSweepingOn", _startSweepingOn, value);
                _startSweepingOn = value;
                OnPropertyChanged("StartSweepingOn");
            }
        }

        [DataMember]
        private DateTime _endSweepingOn;
        public DateTime EndSweepingOn
        {
            get { return _endSweepingOn; }
            set
            {
                SetModified(this, "EndSweepingOn", _endSweepingOn, value);
                _endSweepingOn = value;
                OnPropertyChanged("EndSweepingOn");
            }
        }

        [DataMember]
        private double _antecedentDryDays;
        public double AntecedentDryDays
        {
            get { return _antecedentDryDays; }
            set
            {
                SetModified(this, "AntecedentDryDays", _antecedentDryDays, value);
                _antecedentDryDays = value;
                OnPropertyChanged("AntecedentDryDays");
            }
        }
    }
}
