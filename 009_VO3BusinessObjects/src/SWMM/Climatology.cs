/*
 * Holds the climate settings of a SWMM scenario (temperature, evaporation, wind speed, snowmelt
 * parameters and areal depletion factors) as serializable, change-tracked properties whose
 * Category and DisplayName attributes group them for an editor. Every setter hands the old and new
 * value to SetModified before storing it and then raises a change notification; the two
 * time-series setters do this only when the reference actually changes. PopulateTemperature and
 * PopulateEvaporation take one input line already split into tokens and route it, by its first
 * keyword, into those same setters, creating a time series or time pattern in the owning scenario
 * when the named one is not there yet. Time-series links are persisted only as Guids and resolved
 * lazily against the scenario's list when first read. The string indexer gathers validation
 * messages for one property, or for all of them when given an empty or null name.
 */
using VALRENO;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using VALRENO.Common.Metadata;
using System.Runtime.Serialization;
using System;
using System.IO;
using System.Text;
using VALRENO.Common;
using ESRI.ArcGIS.Geometry;
using System.ComponentModel;
using ThirdParty.Logger;
using VO3.BusinessObjects.CustomEditors;

namespace VO3.BusinessObjects.SWMM
{
    /// <summary>
    /// Only the fields marked DataMember are written by the data-contract serializer; the two
    /// cached TimeSeries references are not, which is why each is paired with a serialized Guid
    /// further down.
    /// </summary>
    [DataContract]
    public class Climatology : VALRENOObject
    {
        #region Private Fields

        /// <summary>
        /// Owning scenario, set once in the constructor; it supplies the TimeSeries and
        /// TimePatterns lists that the lazy getters and both Populate methods search and add to.
        /// </summary>
        [DataMember]
        private ScenarioSWMM _scenario;

        [DataMember]
        private TemperatureDataSource _temperatureDataSource;
        [DataMember]
        private bool _temperatureUseExternal;
        [DataMember]
        private string _temperatureExternalFile;
        [DataMember]
        private string _externalClimateFilePath;
        [DataMember]
        private bool _startReadingFileAt;
        /// <summary>
        /// Defaults to the local date at the moment the object is built; it is only read when
        /// StartReadingFileAt is true.
        /// </summary>
        [DataMember]
        private DateTime _startReadingFileAtDate = DateTime.Today;

        [DataMember]
        private EvaporationRateSource _evaporationRateSource;
        [DataMember]
        private double _constantValue;
        [DataMember]
        private bool _evaporationUseExternal;
        [DataMember]
        private string _evaporationExternalFile;
        /// <summary>
        /// The three monthly collections below stay null until their getter first runs, which then
        /// fills them with twelve entries from Jan to Dec, so index 0 to 11 maps to January to
        /// December.
        /// </summary>
        [DataMember]
        private ObservableCollection<MonthlyEvaporationEntry> _monthlyEvaporation;
        [DataMember]
        private ObservableCollection<PanCoefficientEntry> _panCoefficients;
        [DataMember]
        private bool _evaporationOnlyDuringDryPeriods;
        [DataMember]
        private TimePattern _monthlySoilRecoveryPattern;

        /// <summary>
        /// MonthlyAverages by default, so a new object takes wind speeds from MonthlyWindSpeed
        /// until a WINDSPEED line with FILE is parsed.
        /// </summary>
        [DataMember]
        private WindSpeedSource _windSpeedSource = WindSpeedSource.MonthlyAverages;
        [DataMember]
        private ObservableCollection<MonthlyWindSpeedEntry> _monthlyWindSpeed;

        /// <summary>
        /// Snowmelt defaults used by new instances until a SNOWMELT line or the editor replaces
        /// them.
        /// </summary>
        [DataMember]
        private double _dividingTemp = 34.0;
        [DataMember]
        private double _atiWeight = 0.5;
        [DataMember]
        private double _negativeMeltRatio = 0.6;
        [DataMember]
        private double _elevation;
        [DataMember]
        private double _latitude = 50.0;
        [DataMember]
        private double _longitudeCorrection;
        /// <summary>
        /// Areal depletion table with one row per label from "0.0" to "0.9"; the preset methods
        /// below rely on it having at least ten rows.
        /// </summary>
        [DataMember]
        private ObservableCollection<PerviousnessEntry> _perviousnessCollection;

        #endregion

        #region Constructors

        /// <summary>
        /// Only the scenario is taken here; every collection is built lazily by its getter rather
        /// than in the constructor.
        /// </summary>
        public Climatology(ScenarioSWMM scenario)
        {
            _scenario = scenario;
        }

        #endregion

        #region Public Properties

        public ScenarioSWMM Scenario
        {
            get { return _scenario; }
        }

        [Category("Temperature")]
        [DisplayName("Source of Temperature Data")]
        public TemperatureDataSource TemperatureDataSource
        {
            get { return _temperatureDataSource; }
            set
            {
                // SetModified receives the value before assignment, so the old value must be read
                // from the field before the next line overwrites it.
                SetModified(this, "TemperatureDataSource", _temperatureDataSource, value);
                _temperatureDataSource = value;
                OnPropertyChanged("TemperatureDataSource");
            }
        }

        /// <summary>
        /// Persisted identity of the chosen temperature series; Guid.Empty means none is selected.
        /// </summary>
        [DataMember]
        private Guid _temperatureTimeseriesId;
        /// <summary>
        /// Cache of the resolved series, filled on first read from the Guid above.
        /// </summary>
        private TimeSeries _temperatureTimeSeries;

        [Category("Temperature")]
        [DisplayName("Time Series")]
        [ComboBoxEdit("TimeSeries", includeEmpty: true, showEditor: true, displayPath: "")]
        public TimeSeries TemperatureTimeSeries
        {
            get
            {
                // Resolves only when an id exists, nothing is cached and a scenario is present. If
                // no series in the scenario has this id, the cache stays null and the search runs
                // again on every read.
                if (_temperatureTimeseriesId != Guid.Empty && _temperatureTimeSeries == null && this.Scenario != null)
                {
                    _temperatureTimeSeries = this.Scenario.TimeSeries.Where(item => item.Id == _temperatureTimeseriesId).FirstOrDefault();
                }
                return _temperatureTimeSeries;
            }
            set
            {
                // Assigning the same reference returns early, so no modification is recorded and
                // no notification is raised.
                if (_temperatureTimeSeries == value)
                {
                    return;
                }
                SetModified(this, "TemperatureTimeSeries", _temperatureTimeSeries, value);
                _temperatureTimeSeries = value;
                // Keeps the serialized Guid in step with the reference; clearing the series stores
                // Guid.Empty, so after a reload the getter does not try to resolve it.
                _temperatureTimeseriesId = _temperatureTimeSeries == null ? Guid.Empty : _temperatureTimeSeries.Id;
                OnPropertyChanged("TemperatureTimeSeries");
            }
        }

        [Category("Temperature")]
        [DisplayName("Use External File")]
        public bool TemperatureUseExternal
        {
            get { return _temperatureUseExternal; }
            set
            {
                SetModified(this, "TemperatureUseExternal", _temperatureUseExternal, value);
                _temperatureUseExternal = value;
                OnPropertyChanged("TemperatureUseExternal");
            }
        }

        [Category("Temperature")]
        public string TemperatureExternalFile
        {
            get { return _temperatureExternalFile; }
            set
            {
                SetModified(this, "TemperatureExternalFile", _temperatureExternalFile, value);
                _temperatureExternalFile = value;
                OnPropertyChanged("TemperatureExternalFile");
                // Also signals TemperatureUseExternal so that anything bound to the flag refreshes
                // when the path changes.
                OnPropertyChanged("TemperatureUseExternal");
            }
        }

        [Category("Temperature")]
        [DisplayName("External Climate File")]
        public string ExternalClimateFilePath
        {
            get { return _externalClimateFilePath; }
            set
            {
                SetModified(this, "ExternalClimateFilePath", _externalClimateFilePath, value);
                _externalClimateFilePath = value;
                OnPropertyChanged("ExternalClimateFilePath");
            }
        }

        [Category("Temperature")]
        [DisplayName("Start Reading File at")]
        public bool StartReadingFileAt
        {
            get { return _startReadingFileAt; }
            set
            {
                SetModified(this, "StartReadingFileAt", _startReadingFileAt, value);
                _startReadingFileAt = value;
                OnPropertyChanged("StartReadingFileAt");
            }
        }

        [Category("Temperature")]
        public DateTime StartReadingFileAtDate
        {
            get { return _startReadingFileAtDate; }
            set
            {
                SetModified(this, "StartReadingFileAtDate", _startReadingFileAtDate, value);
                _startReadingFileAtDate = value;
                OnPropertyChanged("StartReadingFileAtDate");
            }
        }

        [Category("Evaporation")]
        [DisplayName("Source of Evaporation Rates")]
        public EvaporationRateSource EvaporationRateSource
        {
            get { return _evaporationRateSource; }
            set
            {
                SetModified(this, "EvaporationRateSource", _evaporationRateSource, value);
                // Reads MonthlyEvaporation through its getter, which builds the twelve default
                // months if needed, so index 0 exists unless an empty collection was assigned.
                // When switching to Monthly and January holds NaN, every month is reset to 0, so
                // the table never shows NaN values.
                if (value == EvaporationRateSource.Monthly &&
                    double.IsNaN(MonthlyEvaporation[0].Evaporation))
                {
                    foreach (MonthlyEvaporationEntry entry in MonthlyEvaporation)
                    {
                        entry.Evaporation = 0;
                    }
                }
                _evaporationRateSource = value;
                OnPropertyChanged("EvaporationRateSource");
                // The header text is derived from the source (see MonthlyEvaporationHeader), so it
                // is signalled here together with the source itself.
                OnPropertyChanged("MonthlyEvaporationHeader");
            }
        }

        /// <summary>
        /// The factor 1/25.4 matches the millimetre-to-inch ratio, e.g. 25.4 mm/day corresponds to
        /// 1 in/day.
        /// </summary>
        [Category("Evaporation")]
        [DisplayName("Constant Value")]
        [PropertyUnits("mm/day", "in/day", 1 / 25.4, 3)]
        public double ConstantValue
        {
            get { return _constantValue; }
            set
            {
                SetModified(this, "ConstantValue", _constantValue, value);
                _constantValue = value;
                OnPropertyChanged("ConstantValue");
            }
        }

        /// <summary>
        /// Same Guid-plus-cache pairing as the temperature series: the Guid is serialized and the
        /// reference is rebuilt from it.
        /// </summary>
        [DataMember]
        private Guid _evaporationTimeSeriesId;
        private TimeSeries _evaporationTimeSeries;

        [Category("Evaporation")]
        [DisplayName("Time Series")]
        [ComboBoxEdit("TimeSeries", includeEmpty: true, showEditor: true, displayPath: "")]
        public TimeSeries EvaporationTimeSeries
        {
            get
            {
                // Lazy lookup by id, repeated on each read while no matching series is found.
                if (_evaporationTimeSeriesId != Guid.Empty && _evaporationTimeSeries == null && this.Scenario != null)
                {
                    _evaporationTimeSeries = this.Scenario.TimeSeries.Where(item => item.Id == _evaporationTimeSeriesId).FirstOrDefault();
                }
                return _evaporationTimeSeries;
            }
            set
            {
                // Same-reference guard: no SetModified call and no notification when nothing
                // changes.
                if (_evaporationTimeSeries == value)
                {
                    return;
                }
                SetModified(this, "EvaporationTimeSeries", _evaporationTimeSeries, value);
                _evaporationTimeSeries = value;
                _evaporationTimeSeriesId = _evaporationTimeSeries == null ? Guid.Empty : _evaporationTimeSeries.Id;
                OnPropertyChanged("EvaporationTimeSeries");
            }
        }

        [Category("Evaporation")]
        [DisplayName("Use External File")]
        public bool EvaporationUseExternal
        {
            get { return _evaporationUseExternal; }
            set
            {
                SetModified(this, "EvaporationUseExternal", _evaporationUseExternal, value);
                _evaporationUseExternal = value;
                OnPropertyChanged("EvaporationUseExternal");
            }
        }

        [Category("Evaporation")]
        public string EvaporationExternalFile
        {
            get { return _evaporationExternalFile; }
            set
            {
                SetModified(this, "EvaporationExternalFile", _evaporationExternalFile, value);
                _evaporationExternalFile = value;
                OnPropertyChanged("EvaporationExternalFile");
                // Re-raises the flag's notification for the same reason as
                // TemperatureExternalFile.
                OnPropertyChanged("EvaporationUseExternal");
            }
        }

        public string MonthlyEvaporationHeader
        {
            get
            {
                // Only the File source switches the caption to "Pan Coefficients"; Constant,
                // Monthly, TimeSeries and Temperature all keep "Monthly Evaporation".
                return EvaporationRateSource != EvaporationRateSource.File ?
                    "Monthly Evaporation" : "Pan Coefficients";
            }
        }

        [Category("Evaporation")]
        public ObservableCollection<MonthlyEvaporationEntry> MonthlyEvaporation
        {
            get
            {
                // Built on first read with twelve entries, Jan to Dec, each set to 0;
                // PopulateEvaporation MONTHLY writes token i into entry i - 1.
                if (_monthlyEvaporation == null)
                {
                    _monthlyEvaporation = new ObservableCollection<MonthlyEvaporationEntry>();
                    _monthlyEvaporation.Add(new MonthlyEvaporationEntry("Jan", 0));
                    _monthlyEvaporation.Add(new MonthlyEvaporationEntry("Feb", 0));
                    _monthlyEvaporation.Add(new MonthlyEvaporationEntry("Mar", 0));
                    _monthlyEvaporation.Add(new MonthlyEvaporationEntry("Apr", 0));
                    _monthlyEvaporation.Add(new MonthlyEvaporationEntry("May", 0));
                    _monthlyEvaporation.Add(new MonthlyEvaporationEntry("Jun", 0));
                    _monthlyEvaporation.Add(new MonthlyEvaporationEntry("Jul", 0));
                    _monthlyEvaporation.Add(new MonthlyEvaporationEntry("Aug", 0));
                    _monthlyEvaporation.Add(new MonthlyEvaporationEntry("Sep", 0));
                    _monthlyEvaporation.Add(new MonthlyEvaporationEntry("Oct", 0));
                    _monthlyEvaporation.Add(new MonthlyEvaporationEntry("Nov", 0));
                    _monthlyEvaporation.Add(new MonthlyEvaporationEntry("Dec", 0));
                }
                return _monthlyEvaporation;
            }
            set
            {
                SetModified(this, "MonthlyEvaporation", _monthlyEvaporation, value);
                _monthlyEvaporation = value;
                OnPropertyChanged("MonthlyEvaporation");
            }
        }

        [Category("Evaporation")]
        public ObservableCollection<PanCoefficientEntry> PanCoefficients
        {
            get
            {
                // Twelve monthly pan coefficients, each starting at 0; filled by the FILE
                // evaporation line in month order.
                if (_panCoefficients == null)
                {
                    _panCoefficients = new ObservableCollection<PanCoefficientEntry>();
                    _panCoefficients.Add(new PanCoefficientEntry("Jan", 0));
                    _panCoefficients.Add(new PanCoefficientEntry("Feb", 0));
                    _panCoefficients.Add(new PanCoefficientEntry("Mar", 0));
                    _panCoefficients.Add(new PanCoefficientEntry("Apr", 0));
                    _panCoefficients.Add(new PanCoefficientEntry("May", 0));
                    _panCoefficients.Add(new PanCoefficientEntry("Jun", 0));
                    _panCoefficients.Add(new PanCoefficientEntry("Jul", 0));
                    _panCoefficients.Add(new PanCoefficientEntry("Aug", 0));
                    _panCoefficients.Add(new PanCoefficientEntry("Sep", 0));
                    _panCoefficients.Add(new PanCoefficientEntry("Oct", 0));
                    _panCoefficients.Add(new PanCoefficientEntry("Nov", 0));
                    _panCoefficients.Add(new PanCoefficientEntry("Dec", 0));
                }
                return _panCoefficients;
            }
            set
            {
                SetModified(this, "PanCoefficients", _panCoefficients, value);
                _panCoefficients = value;
                OnPropertyChanged("PanCoefficients");
            }
        }

        [Category("Evaporation")]
        [DisplayName("Evaporate Only During Dry Periods")]
        public bool EvaporationOnlyDuringDryPeriods
        {
            get { return _evaporationOnlyDuringDryPeriods; }
            set
            {
                SetModified(this, "EvaporationOnlyDuringDryPeriods", _evaporationOnlyDuringDryPeriods, value);
                _evaporationOnlyDuringDryPeriods = value;
                OnPropertyChanged("EvaporationOnlyDuringDryPeriods");
            }
        }

        [Category("Evaporation")]
        [DisplayName("Monthly Soil Recovery Pattern")]
        public TimePattern MonthlySoilRecoveryPattern
        {
            get { return _monthlySoilRecoveryPattern; }
            set
            {
                SetModified(this, "MonthlySoilRecoveryPattern", _monthlySoilRecoveryPattern, value);
                _monthlySoilRecoveryPattern = value;
                OnPropertyChanged("MonthlySoilRecoveryPattern");
            }
        }

        [Category("Wind Speed")]
        [DisplayName("Source of Wind Speeds")]
        public WindSpeedSource WindSpeedSource
        {
            get { return _windSpeedSource; }
            set
            {
                SetModified(this, "WindSpeedSource", _windSpeedSource, value);
                _windSpeedSource = value;
                OnPropertyChanged("WindSpeedSource");
            }
        }

        [Category("Wind Speed")]
        [DisplayName("Monthly Wind Speed")]
        public ObservableCollection<MonthlyWindSpeedEntry> MonthlyWindSpeed
        {
            get
            {
                // Twelve monthly wind speeds starting at 0; a WINDSPEED line writes its third
                // token into January, the fourth into February and so on.
                if (_monthlyWindSpeed == null)
                {
                    _monthlyWindSpeed = new ObservableCollection<MonthlyWindSpeedEntry>();
                    _monthlyWindSpeed.Add(new MonthlyWindSpeedEntry("Jan", 0));
                    _monthlyWindSpeed.Add(new MonthlyWindSpeedEntry("Feb", 0));
                    _monthlyWindSpeed.Add(new MonthlyWindSpeedEntry("Mar", 0));
                    _monthlyWindSpeed.Add(new MonthlyWindSpeedEntry("Apr", 0));
                    _monthlyWindSpeed.Add(new MonthlyWindSpeedEntry("May", 0));
                    _monthlyWindSpeed.Add(new MonthlyWindSpeedEntry("Jun", 0));
                    _monthlyWindSpeed.Add(new MonthlyWindSpeedEntry("Jul", 0));
                    _monthlyWindSpeed.Add(new MonthlyWindSpeedEntry("Aug", 0));
                    _monthlyWindSpeed.Add(new MonthlyWindSpeedEntry("Sep", 0));
                    _monthlyWindSpeed.Add(new MonthlyWindSpeedEntry("Oct", 0));
                    _monthlyWindSpeed.Add(new MonthlyWindSpeedEntry("Nov", 0));
                    _monthlyWindSpeed.Add(new MonthlyWindSpeedEntry("Dec", 0));
                }
                return _monthlyWindSpeed;
            }
            set
            {
                SetModified(this, "MonthlyWindSpeed", _monthlyWindSpeed, value);
                _monthlyWindSpeed = value;
                OnPropertyChanged("MonthlyWindSpeed");
            }
        }

        [DisplayName("Dividing Temperature Between Snow and Rain")]
        [Description("Enter the temperature below which precipitation falls as snow instead of rain.")]
        [Category("Parameter")]
        [NumberRange(0f, 100000f, 0)]
        [PropertyUnits("degrees C", "degrees F", 1, 3)]
        public double DividingTemp
        {
            get { return _dividingTemp; }
            set
            {
                SetModified(this, "Dividing Temperature", _dividingTemp, value);
                _dividingTemp = value;
                OnPropertyChanged("Dividing Temperature");
            }
        }

        [DisplayName("ATI Weight (fraction)")]
        [Description("Antecedent Temperature Index -  reflects to what degree heat transfer within a snow pack during non-melt periods is affected by prior air temperatures.")]
        [Category("Parameter")]
        [NumberRange(0f, 1f, 0)]
        public double AtiWeight
        {
            get { return _atiWeight; }
            set
            {
                SetModified(this, "ATI Weight", _atiWeight, value);
                _atiWeight = value;
                OnPropertyChanged("ATI Weight");
            }
        }

        [DisplayName("Negative Melt Ratio (fraction)")]
        [Description("This is the ratio of heat transfer coefficient of a snow pack during non-melt conditions to the coefficient during melt conditions.")]
        [Category("Parameter")]
        [NumberRange(0f, 1f, 0)]
        public double NegativeMeltRatio
        {
            get { return _negativeMeltRatio; }
            set
            {
                SetModified(this, "Negative Melt Ratio", _negativeMeltRatio, value);
                _negativeMeltRatio = value;
                OnPropertyChanged("Negative Melt Ratio");
            }
        }

        /// <summary>
        /// The factor 3.28083990 matches the number of feet in a metre, e.g. 100 meters corresponds
        /// to about 328.084 feet.
        /// </summary>
        [DisplayName("Elevation Above MSL")]
        [Description("The average elevation above mean sea level for the study area")]
        [Category("Parameter")]
        [PropertyUnits("meters", "feet", 3.28083990, 3)]
        [NumberRange(0f, 100000f, 0)]
        public double Elevation
        {
            get { return _elevation; }
            set
            {
                SetModified(this, "Elevation Above MSL", _elevation, value);
                _elevation = value;
                OnPropertyChanged("Elevation Above MSL");
            }
        }

        [DisplayName("Latitude (degrees)")]
        [Description("Latitude, in degrees North, of the study area")]
        [Category("Parameter")]
        [NumberRange(0f, 100000f, 0)]
        public double Latitude
        {
            get { return _latitude; }
            set
            {
                SetModified(this, "Latitude", _latitude, value);
                _latitude = value;
                OnPropertyChanged("Latitude");
            }
        }

        [DisplayName("Longitude Correction (+/- minutes)")]
        [Description("Correction, in minutes of time, between the true solar time and the standard clock time")]
        [Category("Parameter")]
        [NumberRange(0f, 100000f, 0)]
        public double LongitudeCorrection
        {
            get { return _longitudeCorrection; }
            set
            {
                SetModified(this, "LongitudeCorrection", _longitudeCorrection, value);
                _longitudeCorrection = value;
                OnPropertyChanged("LongitudeCorrection");
            }
        }

        public ObservableCollection<PerviousnessEntry> PerviousnessCollection
        {
            get
            {
                if (_perviousnessCollection == null)
                {
                    // Ten rows labelled "0.0" to "0.9", each with impervious and pervious factors
                    // of 1.0, which is the same state NoDepletionImpervious and
                    // NoDepletionPervious restore.
                    _perviousnessCollection = new ObservableCollection<PerviousnessEntry>();
                    _perviousnessCollection.Add(new PerviousnessEntry("0.0", 1.0, 1.0));
                    _perviousnessCollection.Add(new PerviousnessEntry("0.1", 1.0, 1.0));
                    _perviousnessCollection.Add(new PerviousnessEntry("0.2", 1.0, 1.0));
                    _perviousnessCollection.Add(new PerviousnessEntry("0.3", 1.0, 1.0));
                    _perviousnessCollection.Add(new PerviousnessEntry("0.4", 1.0, 1.0));
                    _perviousnessCollection.Add(new PerviousnessEntry("0.5", 1.0, 1.0));
                    _perviousnessCollection.Add(new PerviousnessEntry("0.6", 1.0, 1.0));
                    _perviousnessCollection.Add(new PerviousnessEntry("0.7", 1.0, 1.0));
                    _perviousnessCollection.Add(new PerviousnessEntry("0.8", 1.0, 1.0));
                    _perviousnessCollection.Add(new PerviousnessEntry("0.9", 1.0, 1.0));
                }
                return _perviousnessCollection;
            }
            set
            {
                SetModified(this, "PerviousnessCollection", _perviousnessCollection, value);
                _perviousnessCollection = value;
                OnPropertyChanged("PerviousnessCollection");
            }
        }

        #endregion

        #region Public Methods

        public void NoDepletionImpervious()
        {
            // Changes each row in place; ObservableCollection reports only added, removed or
            // replaced items, so the collection-level notification after the loop is what tells
            // bindings the values changed.
            foreach (PerviousnessEntry value in PerviousnessCollection)
            {
                value.Impervious = 1.0;
            }
            OnPropertyChanged("PerviousnessCollection");
        }

        public void NoDepletionPervious()
        {
            foreach (PerviousnessEntry value in PerviousnessCollection)
            {
                value.Pervious = 1.0;
            }
            OnPropertyChanged("PerviousnessCollection");
        }

        public void NaturalAreaImpervious()
        {
            // Writes fixed, rising values from 0.1 to 0.98 into the first ten rows by index; a
            // collection with fewer than ten rows would make this throw, and rows past the tenth
            // are left unchanged.
            PerviousnessCollection[0].Impervious = 0.1;
            PerviousnessCollection[1].Impervious = 0.35;
            PerviousnessCollection[2].Impervious = 0.53;
            PerviousnessCollection[3].Impervious = 0.66;
            PerviousnessCollection[4].Impervious = 0.75;
            PerviousnessCollection[5].Impervious = 0.82;
            PerviousnessCollection[6].Impervious = 0.87;
            PerviousnessCollection[7].Impervious = 0.92;
            PerviousnessCollection[8].Impervious = 0.95;
            PerviousnessCollection[9].Impervious = 0.98;
            OnPropertyChanged("PerviousnessCollection");
        }

        /// <summary>
        /// Same ten values as NaturalAreaImpervious, applied to the pervious column instead.
        /// </summary>
        public void NaturalAreaPervious()
        {
            PerviousnessCollection[0].Pervious = 0.1;
            PerviousnessCollection[1].Pervious = 0.35;
            PerviousnessCollection[2].Pervious = 0.53;
            PerviousnessCollection[3].Pervious = 0.66;
            PerviousnessCollection[4].Pervious = 0.75;
            PerviousnessCollection[5].Pervious = 0.82;
            PerviousnessCollection[6].Pervious = 0.87;
            PerviousnessCollection[7].Pervious = 0.92;
            PerviousnessCollection[8].Pervious = 0.95;
            PerviousnessCollection[9].Pervious = 0.98;
            OnPropertyChanged("PerviousnessCollection");
        }

        public void PopulateTemperature(string[] parameters)
        {
            try
            {
                // Tokens of one line, with the keyword first; it is trimmed and upper-cased, so
                // "timeseries" and " TIMESERIES" both match, while later tokens are mostly used as
                // given.
                string headerWord = parameters[0].Trim().ToUpper();

                switch (headerWord)
                {
                    case "TIMESERIES":
                        TemperatureDataSource = TemperatureDataSource.TimeSeries;
                        // The name is compared exactly, without trimming or case folding; an
                        // unknown name creates an empty series with that name and adds it to the
                        // scenario, so repeated lines with the same name reuse it.
                        var timeSeries = this.Scenario.TimeSeries.Where(item => item.Name == parameters[1]).FirstOrDefault();
                        if (timeSeries == null)
                        {
                            timeSeries = new TimeSeries() { Name = parameters[1] };
                            this.Scenario.TimeSeries.Add(timeSeries);
                        }
                        TemperatureTimeSeries = timeSeries;
                        break;
                    case "FILE":
                        TemperatureDataSource = TemperatureDataSource.ExternalClimateFile;
                        // Strips surrounding whitespace and then double quotes, so the token
                        // "\"climate.txt\"" becomes climate.txt.
                        ExternalClimateFilePath = parameters[1].Trim().Trim(new char[] { '"' });
                        // A third token turns on StartReadingFileAt and is parsed with the
                        // invariant culture; without it both start-reading properties keep their
                        // earlier values rather than being reset.
                        if (parameters.Length > 2)
                        {
                            StartReadingFileAt = true;
                            StartReadingFileAtDate = DateTime.Parse(parameters[2], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        break;
                    case "WINDSPEED":
                        // Only the exact word FILE (case-insensitive, untrimmed) selects the
                        // climate file; any other second token means monthly averages.
                        WindSpeedSource wind = parameters[1].ToUpper() == "FILE" ?
                            WindSpeedSource.FromClimateFile : WindSpeedSource.MonthlyAverages;
                        WindSpeedSource = wind;
                        if (wind == WindSpeedSource.MonthlyAverages)
                        {
                            // Values start at the third token, so ["WINDSPEED", "MONTHLY", "1.5",
                            // "2.0"] sets January to 1.5 and February to 2.0 and leaves the other
                            // months as they were. More than twelve values run past the collection
                            // and throw, which the catch below absorbs after the earlier months
                            // are already written.
                            for (int i = 2; i < parameters.Length; i++)
                            {
                                MonthlyWindSpeed[i - 2].WindSpeed = Convert.ToDouble(parameters[i]);
                            }
                        }
                        break;
                    case "SNOWMELT":
                        DividingTemp = Convert.ToDouble(parameters[1]);
                        AtiWeight = Convert.ToDouble(parameters[2]);
                        NegativeMeltRatio = Convert.ToDouble(parameters[3]);
                        Elevation = Convert.ToDouble(parameters[4]);
                        Latitude = Convert.ToDouble(parameters[5]);
                        LongitudeCorrection = Convert.ToDouble(parameters[6]);
                        break;
                    case "ADC":
                        // The second token picks the column, and the values that follow fill rows
                        // 0 to 9 in order, e.g. ["ADC", "PERVIOUS", "0.1", "0.35"] sets rows 0 and
                        // 1. Any other second token changes nothing.
                        if (parameters[1].ToUpper().Trim() == "IMPERVIOUS")
                        {
                            for (int i = 2; i < parameters.Length; i++)
                            {
                                PerviousnessCollection[i - 2].Impervious = Convert.ToDouble(parameters[i]);
                            }
                        }
                        else if (parameters[1].ToUpper().Trim() == "PERVIOUS")
                        {
                            for (int i = 2; i < parameters.Length; i++)
                            {
                                PerviousnessCollection[i - 2].Pervious = Convert.ToDouble(parameters[i]);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any parse or indexing failure, including a null Scenario, ends up here and is
                // only logged at debug level; no exception reaches the caller, and properties set
                // before the failure keep their new values.
                Logger.Log.Debug(ex);
            }
        }

        public void PopulateEvaporation(string[] parameters)
        {
            try
            {
                // Same token layout as PopulateTemperature: one keyword, then its values.
                string headerWord = parameters[0].Trim().ToUpper();

                switch (headerWord)
                {
                    case "CONSTANT":
                        EvaporationRateSource = EvaporationRateSource.Constant;
                        ConstantValue = Convert.ToDouble(parameters[1]);
                        break;
                    case "MONTHLY":
                        // The source is set before the values are written, so the setter's
                        // NaN-to-zero reset cannot overwrite the parsed numbers. Token i fills
                        // month i - 1, e.g. ["MONTHLY", "3.0", "4.0"] sets January to 3.0 and
                        // February to 4.0.
                        EvaporationRateSource = EvaporationRateSource.Monthly;
                        for (int i = 1; i < parameters.Length; i++)
                        {
                            MonthlyEvaporation[i - 1].Evaporation = Convert.ToDouble(parameters[i]);
                        }
                        break;
                    case "TIMESERIES":
                        // Looks the series up by exact name and creates and registers it when
                        // absent, exactly as for temperature.
                        EvaporationRateSource = EvaporationRateSource.TimeSeries;
                        var timeSeries = this.Scenario.TimeSeries.Where(item => item.Name == parameters[1]).FirstOrDefault();
                        if (timeSeries == null)
                        {
                            timeSeries = new TimeSeries() { Name = parameters[1] };
                            this.Scenario.TimeSeries.Add(timeSeries);
                        }
                        EvaporationTimeSeries = timeSeries;
                        break;
                    case "TEMPERATURE":
                        // The Temperature source takes no values, so the rest of the line is
                        // ignored.
                        EvaporationRateSource = EvaporationRateSource.Temperature;
                        break;
                    case "FILE":
                        EvaporationRateSource = EvaporationRateSource.File;
                        // Pan coefficients are read in month order starting from the second token;
                        // more than twelve values throw and are caught below.
                        for (int i = 1; i < parameters.Length; i++)
                        {
                            PanCoefficients[i - 1].Coefficient = Convert.ToDouble(parameters[i]);
                        }
                        break;
                    case "RECOVERY":
                        // Soil recovery patterns come from the scenario's TimePatterns, found by
                        // exact name or created and added when missing; this line does not change
                        // EvaporationRateSource.
                        var recovery = this.Scenario.TimePatterns.Where(item => item.Name == parameters[1]).FirstOrDefault();
                        if (recovery == null)
                        {
                            recovery = new TimePattern() { Name = parameters[1] };
                            this.Scenario.TimePatterns.Add(recovery);
                        }
                        MonthlySoilRecoveryPattern = recovery;
                        break;
                    case "DRY_ONLY":
                        // Only YES, after trimming and in any case, gives true; any other word
                        // sets the flag to false.
                        EvaporationOnlyDuringDryPeriods = parameters[1].Trim().ToUpper() == "YES";
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are swallowed and logged at debug level, as in PopulateTemperature.
                Logger.Log.Debug(ex);
            }
        }

        #endregion

        #region INotifyDataErrorInfo Members

        /// <summary>
        /// Returns all messages for the given property joined by line breaks; an empty string means
        /// no error, and an empty or null name runs every check.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // With the usual precedence this reads as: (temperature column selected and either
                // time series with the external flag but no file, or climate-file source without a
                // path) or (evaporation column selected and time series with the external flag but
                // no file). Either branch adds the same single message, so it appears at most once
                // even when both hold.
                if ((string.IsNullOrEmpty(columnName) || columnName == "TemperatureDataSource") &&
                    ((_temperatureDataSource == TemperatureDataSource.TimeSeries &&
                    _temperatureUseExternal && string.IsNullOrEmpty(_temperatureExternalFile)) ||
                    _temperatureDataSource == TemperatureDataSource.ExternalClimateFile &&
                    string.IsNullOrEmpty(_externalClimateFilePath)) ||
                    ((string.IsNullOrEmpty(columnName) || columnName == "EvaporationRateSource") &&
                    _evaporationRateSource == EvaporationRateSource.TimeSeries &&
                    _evaporationUseExternal && string.IsNullOrEmpty(_evaporationExternalFile)))
                {
                    sb.AppendLine("Select an external file.");
                }
                if (string.IsNullOrEmpty(columnName) || columnName == "TemperatureExternalFile")
                {
                    // Checks the disk on every call, but only for a non-empty path; an empty path
                    // is never reported as invalid here.
                    if (!string.IsNullOrEmpty(TemperatureExternalFile) && !File.Exists(TemperatureExternalFile))
                    {
                        sb.AppendLine("Temperature Time Series External File Path is invalid.");
                    }
                }
                if (string.IsNullOrEmpty(columnName) || columnName == "ExternalClimateFilePath")
                {
                    if (!string.IsNullOrEmpty(ExternalClimateFilePath) && !File.Exists(ExternalClimateFilePath))
                    {
                        sb.AppendLine("External Climate File Path is invalid.");
                    }
                }
                if (string.IsNullOrEmpty(columnName) || columnName == "EvaporationExternalFile")
                {
                    if (!string.IsNullOrEmpty(EvaporationExternalFile) && !File.Exists(EvaporationExternalFile))
                    {
                        sb.AppendLine("Evaporation Time Series External File Path is invalid.");
                    }
                }
                // Messages appear in the fixed order of the checks above, each followed by a line
                // break.
                return sb.ToString();
            }
        }

        #endregion

    }
}
