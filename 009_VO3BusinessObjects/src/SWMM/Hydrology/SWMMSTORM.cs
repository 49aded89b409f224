/*
 * Models one rainfall data source kept in a rain gauge's InputFiles. It holds either an inline
 * time series or a reference to an external rain file read through a station ID.
 * PopulateProperties fills the settings from an already split input line, and GetOrCreate finds or
 * adds the storm on a gauge. GetRain produces the dated rain values from whichever source
 * DataSource selects, and DataValues and ConvertToStorm both build on GetRain or the stored
 * collection. GetPropertiesAndBrowsables shows or hides the file and series properties according
 * to DataSource. Setters record each change through SetModified before they raise PropertyChanged.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls;
using VO3.BusinessObjects.CustomEditors;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.Data;
using VALRENO;

namespace VO3.BusinessObjects.SWMM.Hydrology
{
    [DataContract]
    [CategoryOrder("General", 0)]
    [CategoryOrder("Parameter",1)]
    [CategoryOrder("Time Series", 10)]
    [CategoryOrder("Data Files", 11)]
    public class SWMMStorm : InputFile
    {
        [DataMember]
        private string _tag;
        /// <summary>
        /// A new storm starts at a one-hour interval, a snow catch factor of 1.0 and millimetre
        /// units.
        /// </summary>
        [DataMember]
        private RainGaugeTimeInterval _timeInterval = RainGaugeTimeInterval.ONE_HOUR;
        [DataMember]
        private double _snowCatchFactor = 1.0;
        [DataMember]
        private RainFormat _rainFormat;
        [DataMember]
        private RainGaugeDataSource _dataSource;
        [DataMember]
        private RainUnits _rainUnits = RainUnits.MM;

        [DataMember]
        private bool _useExternalDataFile;
        [DataMember]
        private string _externalDataFile;
        [DataMember]
        private string _stationID;
        /// <summary>
        /// This field is not serialized itself. It is persisted through the private FilePath
        /// property, which carries the data-member attribute.
        /// </summary>
        private RelativeFilePath _relativeFilePath;
        /// <summary>
        /// Order 100 places this member before the legacy "_timeSeries" member (order 101). During
        /// reading, an old series object therefore arrives later and can overwrite the id.
        /// </summary>
        [DataMember(Order = 100)]
        private Guid _timeSeriesId;
        /// <summary>
        /// This is a cached series object. The TimeSeriesId setter clears it, so a changed id is
        /// never paired with a stale object.
        /// </summary>
        private TimeSeries _timeSeries;

        [DataMember]
        private ObservableCollection<TimeSeriesDataEntry> _timeSeriesCollection;

        [DisplayName("Tag"), Description("Optional category or classification"), Category("Parameter"), PropertyOrder(3)]
        public string Tag
        {
            get { return _tag; }
            set
            {
                this.SetModified(this, "Tag", this._tag, value);
                this._tag = value;
                this.OnPropertyChanged("Tag");
            }
        }

        [DisplayName("Rain Format"), Description("Type of rainfall data recorded at rain gauge"), Category("Parameter"), PropertyOrder(4)]
        public RainFormat RainFormat
        {
            get { return _rainFormat; }
            set
            {
                this.SetModified(this, "RainFormat", this._rainFormat, value);
                this._rainFormat = value;
                this.OnPropertyChanged("RainFormat");
            }
        }

        [DisplayName("Time Interval"), Description("Data recording time interval at rain gauge"), Category("Parameter"), PropertyOrder(5)]
        public RainGaugeTimeInterval TimeInterval
        {
            get { return _timeInterval; }
            set
            {
                this.SetModified(this, "TimeInterval", this._timeInterval, value);
                this._timeInterval = value;
                this.OnPropertyChanged("TimeInterval");
            }
        }

        [DisplayName("Snow Catch Factor"), Description("Correction factor applied to snowfall"), Category("Parameter"), PropertyOrder(6)]
        public double SnowCatchFactor
        {
            get { return _snowCatchFactor; }
            set
            {
                this.SetModified(this, "SnowCatchFactor", this._snowCatchFactor, value);
                this._snowCatchFactor = value;
                this.OnPropertyChanged("SnowCatchFactor");
            }
        }

        [DisplayName("Data Source"), Description("Source of rainfall data"), Category("Parameter"), PropertyOrder(7)]
        public RainGaugeDataSource DataSource
        {
            get { return _dataSource; }
            set
            {
                this.SetModified(this, "DataSource", this._dataSource, value);
                this._dataSource = value;
                this.OnPropertyChanged("DataSource");
            }
        }

        [DisplayName("Use external data file"),
Category("TIME SERIES"),
System.Windows.Controls.WpfPropertyGrid.PropertyOrder(1),
Browsable(false)]
        public bool UseExternalDataFile
        {
            get { return _useExternalDataFile; }
            set
            {
                this.SetModified(this, "UseExternalDataFile", this._useExternalDataFile, value);
                this._useExternalDataFile = value;
                this.OnPropertyChanged("UseExternalDataFile");
                // DataValues is computed, so it is also announced here to make bound views read it
                // again.
                this.OnPropertyChanged("DataValues");
            }
        }

        [DisplayName("External data file"),
        Description("locate the file's name"),
        Category("Time Series"),
        System.Windows.Controls.WpfPropertyGrid.PropertyOrder(2),
        FilePathEdit("Time Series Files (*.DAT)|*.DAT"),
        Browsable(false)]
        public string ExternalDataFile
        {
            get { return _externalDataFile; }
            set
            {
                this.SetModified(this, "ExternalDataFile", this._externalDataFile, value);
                this._externalDataFile = value;
                this.OnPropertyChanged("ExternalDataFile");
            }
        }

        /// <summary>
        /// Maps the older serialized member named "_timeSeries". Reading it keeps only the series
        /// Id, copied into _timeSeriesId, and a null value is ignored. The getter always returns
        /// null, so no series object is written back.
        /// </summary>
        [DataMember(Name = "_timeSeries", Order = 101)]
        [Browsable(false)]
        public TimeSeries DeprecatedTimeSeries {
            get { return null; }
            set
            {
                if (value != null)
                {
                    this._timeSeriesId = value.Id;
                }
            }
        }
        [Browsable(false)]
        public Guid TimeSeriesId
        {
            get { return _timeSeriesId; }
            // Unlike the other setters, this one calls no SetModified.
            set {
                _timeSeriesId = value;
                _timeSeries = null;
            }
        }

        [DisplayName("Time Series Data"),
        Category("Time Series"),
        PropertyOrder(4),
        CollectionEditor("Time Series Editor", 0, "", false, "", "", "", false, true,
                           SortedColumnName = "DateTime", DisplayChart = true, ChartTitle = "Time Series", ChartXAxis = "DateTime", ChartYAxis = "Value")]
        public ObservableCollection<TimeSeriesDataEntry> TimeSeriesCollection
        {
            get {
                // Created on first access, so the getter never returns null even after
                // deserialization leaves the field empty.
                if (this._timeSeriesCollection == null)
                    this._timeSeriesCollection = new ObservableCollection<TimeSeriesDataEntry>();
                return this._timeSeriesCollection;
            }
            set
            {
                this.SetModified(this, "TimeSeriesCollection", this._timeSeriesCollection, value);
                this._timeSeriesCollection = value;
                this.OnPropertyChanged("TimeSeriesCollection");
            }
        }

        [DisplayName("File Name"),
        Description("Name of rainfall data file"),
        Category("Data Files"),
        FilePathEdit("Rain Data Files (*.DAT)|*.DAT"),
        PropertyOrder(1)]
        public string FileName
        {
            // The path lives in the RelativeFilePath object rather than in a string field. This
            // setter calls no SetModified.
            get { return this.FilePath.CurrentFilePath; }
            set
            {
                this.FilePath.CurrentFilePath = value;
                this.OnPropertyChanged("FileName");
            }
        }
        
        /// <summary>
        /// Private but serialized, so the file path is saved and restored through this property.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        private RelativeFilePath FilePath {
            get { 
                if (_relativeFilePath == null)
                {
                    this._relativeFilePath = new RelativeFilePath();
                }
                // Attaches a delegate that reads the active project's path each time it runs. If
                // no project is active yet, the delegate is attached on a later access instead.
                if (_relativeFilePath.SaveFilePath == null && Project.ActiveProject != null) {
                    this._relativeFilePath.SaveFilePath = () => { return Project.ActiveProject.FilePath; };
                }
                return _relativeFilePath; }
            set {
                // A null value, such as from data that lacks this member, is ignored, and the
                // existing or lazily created object is kept.
                if (value != null) {
                    _relativeFilePath = value;
                }
            }
        }

        [DisplayName("Station ID"),
        Description("Sstation ID contained in data file"),
        Category("Data Files"),
        PropertyOrder(2)]
        public string StationID
        {
            get { return this._stationID; }
            set
            { this.SetModified(this, "StationID", this._stationID, value);
            this._stationID = value;
            this.OnPropertyChanged("StationID");
            }
        }

        [DisplayName("Rain Units"),
        Description("Units of rainfall data"),
        Category("Data Files"),
        PropertyOrder(3)]
        public RainUnits RainUnits
        {
            get { return this._rainUnits; }
            set
            {
                this.SetModified(this, "RainUnits", this._rainUnits, value);
                this._rainUnits = value;
                this.OnPropertyChanged("RainUnits");
            }
        }
        [Browsable(false)]
        public override List<DataValue> DataValues
        {
            get {
                var data = new List<DataValue>();
                foreach (var item in this.GetRain())
                {
                    data.Add(new DataValue(item.DateTime, item.Value));
                }
                return data;
            }
            set {
                // The setter hands the list to the base class, but the getter never reads it back.
                base.DataValues = value;
            }
        }

        [Browsable(false)]
        public TimeSeries TempImportTimeSeries { get; set; }

        public SWMMStorm(string name, string description)
            : base(name, description, null)
        { 


        }

        /// <summary>
        /// Without a name, the default name comes from the project resources and the description is
        /// empty.
        /// </summary>
        public static SWMMStorm Create(string name = null)
        {
            return new SWMMStorm(name ?? Properties.Resources.SWMMSTORM_NAME, string.Empty);
        }

        /// <summary>
        /// Token 1 is the rain format and token 2 the interval. Token 3 is the snow catch factor
        /// and token 4 the data source, the format and source parsed ignoring case. Token 5 onward
        /// depends on the source. Any failure is logged, and properties set before it keep their
        /// new values.
        /// </summary>
        public void PopulateProperties(string[] parameters, ScenarioSWMM scenario)
        {
            try
            {
                RainFormat = (RainFormat)Enum.Parse(typeof(RainFormat), parameters[1], true);
                TimeSpan timeIntervalSpan;
                // A colon means a clock value, so "0:15" gives 15 minutes. Otherwise the token is
                // decimal hours read with the invariant culture, so "0.25" also gives 15 minutes
                // and "1" gives 60.
                if (parameters[2].IndexOf(":") > -1)
                {
                    timeIntervalSpan = TimeSpan.Parse(parameters[2].Trim());
                }
                else
                {
                    timeIntervalSpan = TimeSpan.FromHours(Convert.ToDouble(parameters[2], System.Globalization.CultureInfo.InvariantCulture));
                }
                
                // The rounded minute count, such as "15", is parsed as an enum value. This picks
                // the member whose underlying number equals that count.
                TimeInterval = (RainGaugeTimeInterval)Enum.Parse(typeof(RainGaugeTimeInterval), Math.Round(timeIntervalSpan.TotalMinutes).ToString());
                SnowCatchFactor = Convert.ToDouble(parameters[3], System.Globalization.CultureInfo.InvariantCulture);
                DataSource = (RainGaugeDataSource)Enum.Parse(typeof(RainGaugeDataSource), parameters[4], true);
                // This branch needs a TIMESERIES source and a non-empty name once quotes are
                // removed. A TIMESERIES line with an empty name and exactly eight tokens falls
                // through to the file branch.
                if (DataSource == RainGaugeDataSource.TIMESERIES && !string.IsNullOrEmpty(parameters[5].Trim('"')))
                {
                    TempImportTimeSeries = SWMM.TimeSeries.GetOrCreate(parameters[5].Trim('"'), scenario);
                }
                else if (parameters.Length == 8)
                {
                    
                    // For a file source, token 5 is the file name, 6 the station ID and 7 the
                    // units, parsed ignoring case.
                    FileName = parameters[5].Trim();
                    StationID = parameters[6].Trim();
                    RainUnits = (RainUnits)Enum.Parse(typeof(RainUnits), parameters[7], true);
                }
            }
            catch (Exception exc)
            {
                ThirdParty.Logger.Logger.Log.Debug(exc);
            }
        }

        public static SWMMStorm GetOrCreate(string name, Rain raingague)
        {
            // The name match ignores case and takes the last match. If that item is not a
            // SWMMStorm, the cast yields null and a new storm is added.
            var storm = raingague.InputFiles.Where(item => string.Compare(item.Name, name, true) == 0).LastOrDefault() as SWMMStorm;
                 

            if (storm == null)
            {
                storm = SWMMStorm.Create(name);
                // Index continues the list from one: a gauge with two input files gives the new
                // storm index 3.
                storm.Index = raingague.InputFiles.Count() + 1;
                raingague.InputFiles.Add(storm);
            }
            return storm;
        }


        public override System.Collections.Generic.Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            // Maps each property name to its visibility. The three file properties show only for a
            // FILE source and the series editor only for TIMESERIES; any other source hides all
            // four.
            var pairs = new Dictionary<string, bool>();
            pairs.Add(GetPropertyName(() => this.StationID), this.DataSource == RainGaugeDataSource.FILE);
            pairs.Add(GetPropertyName(() => this.FileName), this.DataSource == RainGaugeDataSource.FILE);
            pairs.Add(GetPropertyName(() => this.RainUnits), this.DataSource == RainGaugeDataSource.FILE);
            pairs.Add(GetPropertyName(() => this.TimeSeriesCollection), this.DataSource == RainGaugeDataSource.TIMESERIES);
            return pairs;
        }

        public System.Collections.Generic.List<TimeSeriesDataEntry> GetRain()
        {
            // StationID is escaped and, when set, must begin the line after any spaces. A null or
            // empty ID adds no prefix. Each line needs a year, month, day, hour, minute and value,
            // each separated by non-digits.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^\\s*" + (string.IsNullOrEmpty(StationID) ? "" : System.Text.RegularExpressions.Regex.Escape(StationID)) + "[\\D]*(?<Year>\\d{4})\\D+(?<Month>\\d{1,2})\\D+(?<Day>\\d{1,2})\\D+(?<Hour>\\d{1,2})\\D+(?<Minute>\\d{1,2})\\D+(?<Value>\\d*(?:\\.\\d*)?)");
            List<TimeSeriesDataEntry> timeSeriesDataEntries = new List<TimeSeriesDataEntry>();
            string line;
            System.Text.RegularExpressions.Match match;
            DateTime time;
            DateTime previousTime = DateTime.MinValue;
            try
            {
                if (DataSource == RainGaugeDataSource.TIMESERIES)
                {
                    // Returns a new list over the same entry objects, so reordering the result
                    // does not touch the collection.
                    if (TimeSeriesCollection != null)
                    timeSeriesDataEntries = TimeSeriesCollection.ToList();
                }
                else
                {
                    // FileShare.ReadWrite lets the file be read while another process holds it
                    // open for writing.
                    using (System.IO.TextReader reader = new System.IO.StreamReader(new System.IO.FileStream(FilePath.CurrentFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite)))
                    {
                        while ((line = reader.ReadLine()) != null)
                        {
                            match = regex.Match(line);
                            if (match != null && match.Success)
                            {
                                time = new DateTime(int.Parse(match.Groups["Year"].Value),
                                                        int.Parse(match.Groups["Month"].Value),
                                                        int.Parse(match.Groups["Day"].Value),
                                                        int.Parse(match.Groups["Hour"].Value),
                                                        int.Parse(match.Groups["Minute"].Value), 0);
                                // Only strictly later times are kept. After 2020-01-01 01:00, a
                                // line stamped 00:30 or 01:00 is skipped, and seconds are always
                                // 0.
                                if (time > previousTime)
                                {
                                    // The value group can match an empty string, and a date such
                                    // as month 13 is invalid. Either one throws here, ends the
                                    // read, and the catch returns the entries gathered before that
                                    // line.
                                    timeSeriesDataEntries.Add(new TimeSeriesDataEntry(time, double.Parse(match.Groups["Value"].Value, System.Globalization.CultureInfo.InvariantCulture)));
                                    previousTime = time;
                                }
                            }
                        }
                    }
                } 
            }
            catch (Exception)
            { }
            // With station ID STA01, the line "STA01 2020 1 5 13 30 0.25" yields 2020-01-05 13:30
            // with value 0.25. Lines that do not match are skipped, and a missing file gives an
            // empty list.
            return timeSeriesDataEntries;
        }

        public override VO3.BusinessObjects.Data.Storm ConvertToStorm()
        {
            // Copies this storm's settings into a new StormSWMM. Index becomes Order and the
            // current file path becomes FilePath.
            var storm = new StormSWMM(this.Name, this.Description);
            storm.Order = this.Index;
            storm.RainFormat = this.RainFormat;
            storm.TimeInterval = this.TimeInterval;
            storm.SnowCatchFactor = this.SnowCatchFactor;
            storm.FilePath = this.FileName;
            storm.StationID = this.StationID;
            storm.RainUnits = this.RainUnits;
            storm.ExternalDataFile = this.ExternalDataFile;
            storm.UseExternalDataFile = this.UseExternalDataFile;
            storm.DataSource = this.DataSource;
            storm.SnowCatchFactor = this.SnowCatchFactor;
            storm.RainFormat = this.RainFormat;
            storm.Tag = this.Tag;
            // The inline collection is saved whatever DataSource is, so a file-based storm passes
            // its possibly empty collection.
            storm.SaveTimeSeries(this.TimeSeriesCollection);
            return storm;
        }
    }
}
