/*
 * Describes a SWMM rain gauge whose values come either from an in-project time series or from a
 * rainfall data file, selected by DataSource. GetDataValues streams the values lazily from
 * whichever source is selected, and GetPropertiesAndBrowsables tells the property grid which
 * fields to show for that source. PopulateProperties fills the settings from the split fields of a
 * gauge line, and GetOrCreate finds or adds a storm in a rain group. Setters report the old value
 * to SetModified before storing it; FilePath is the only one that stores and notifies without
 * SetModified.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using ThirdParty.Logger;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.SWMM;

namespace VO3.BusinessObjects.Data
{
	[Serializable]
	[DataContract(IsReference = true)]
	[CategoryOrder("General", 0)]
	[CategoryOrder("Parameter", 1)]
	[CategoryOrder("Time Series", 10)]
	[CategoryOrder("Data Files", 11)]
	public class StormSWMM : Storm
	{
		[DataMember]
		private string _tag;

		[DataMember]
		private RainFormat _rainFormat;

		[DataMember]
		private RainGaugeTimeInterval _timeInterval = RainGaugeTimeInterval.ONE_HOUR;

		[DataMember]
		private double _snowCatchFactor = 1.0;

		[DataMember]
		private RainGaugeDataSource _dataSource;

		[DataMember]
		private bool _useExternalDataFile;

		[DataMember]
		private string _externalDataFile;

		[DataMember]
		private string _stationID;

		[DataMember]
		private RainUnits _rainUnits = RainUnits.MM;

		private RelativeFilePath _relativeFilePath;

		private string _filePath = string.Empty;

		[DisplayName("Tag")]
		[Description("Optional category or classification")]
		[Category("Parameter")]
		[PropertyOrder(3)]
		public string Tag
		{
			get
			{
				return _tag;
			}
			set
			{
				SetModified(this, "Tag", _tag, value);
				_tag = value;
				OnPropertyChanged("Tag");
			}
		}

		[DisplayName("Rain Format")]
		[Description("Type of rainfall data recorded at rain gauge")]
		[Category("Parameter")]
		[PropertyOrder(4)]
		public RainFormat RainFormat
		{
			get
			{
				return _rainFormat;
			}
			set
			{
				SetModified(this, "RainFormat", _rainFormat, value);
				_rainFormat = value;
				OnPropertyChanged("RainFormat");
			}
		}

		[DisplayName("Time Interval")]
		[Description("Data recording time interval at rain gauge")]
		[Category("Parameter")]
		[PropertyOrder(5)]
		public RainGaugeTimeInterval TimeInterval
		{
			get
			{
				return _timeInterval;
			}
			set
			{
				SetModified(this, "TimeInterval", _timeInterval, value);
				_timeInterval = value;
				OnPropertyChanged("TimeInterval");
			}
		}

		[DisplayName("Snow Catch Factor")]
		[Description("Correction factor applied to snowfall")]
		[Category("Parameter")]
		[PropertyOrder(6)]
		public double SnowCatchFactor
		{
			get
			{
				return _snowCatchFactor;
			}
			set
			{
				SetModified(this, "SnowCatchFactor", _snowCatchFactor, value);
				_snowCatchFactor = value;
				OnPropertyChanged("SnowCatchFactor");
			}
		}

		[DisplayName("Data Source")]
		[Description("Source of rainfall data")]
		[Category("Parameter")]
		[PropertyOrder(7)]
		public RainGaugeDataSource DataSource
		{
			get
			{
				return _dataSource;
			}
			set
			{
				SetModified(this, "DataSource", _dataSource, value);
				_dataSource = value;
				OnPropertyChanged("DataSource");
			}
		}

		[DisplayName("Use external data file")]
		[Category("TIME SERIES")]
		[PropertyOrder(1)]
		[Browsable(false)]
		public bool UseExternalDataFile
		{
			get
			{
				return _useExternalDataFile;
			}
			set
			{
				SetModified(this, "UseExternalDataFile", _useExternalDataFile, value);
				_useExternalDataFile = value;
				OnPropertyChanged("UseExternalDataFile");
				// DataValues is also notified, so views bound to it refresh when the source flag
				// changes.
				OnPropertyChanged("DataValues");
			}
		}

		[DisplayName("External data file")]
		[Description("locate the file's name")]
		[Category("Time Series")]
		[FilePathEdit("Time Series Files (*.DAT)|*.DAT")]
		[PropertyOrder(2)]
		[Browsable(false)]
		public string ExternalDataFile
		{
			get
			{
				return _externalDataFile;
			}
			set
			{
				SetModified(this, "ExternalDataFile", _externalDataFile, value);
				_externalDataFile = value;
				OnPropertyChanged("ExternalDataFile");
			}
		}

		[DisplayName("Time Series Data")]
		[Category("Time Series")]
		[PropertyOrder(4)]
		[CollectionEditor("Time Series Editor", 0, "", false, "", "", "", false, true, SortedColumnName = "DateTime", DisplayChart = true, ChartTitle = "Time Series", ChartXAxis = "DateTime", ChartYAxis = "Value")]
		[NotMapped]
		public List<StormTimeSeries> TimeSeriesCollection
		{
			get
			{
				// A new list is built on each read, so adding to or removing from it has no effect
				// until the list is assigned back through the setter, which calls SaveTimeSeries.
				return GetTimeSeries().OfType<StormTimeSeries>().ToList();
			}
			set
			{
				SaveTimeSeries(value, false);
				OnPropertyChanged("TimeSeriesCollection");
			}
		}

		[DisplayName("File Name")]
		[Description("Name of rainfall data file")]
		[Category("Data Files")]
		[FilePathEdit("Rain Data Files (*.DAT)|*.DAT")]
		[PropertyOrder(1)]
		public string FilePath
		{
			get
			{
				return _filePath;
			}
			// Unlike the other setters, this one does not call SetModified.
			set
			{
				_filePath = value;
				OnPropertyChanged("FilePath");
			}
		}

		[DisplayName("Station ID")]
		[Description("Sstation ID contained in data file")]
		[Category("Data Files")]
		[PropertyOrder(2)]
		public string StationID
		{
			get
			{
				return _stationID;
			}
			set
			{
				SetModified(this, "StationID", _stationID, value);
				_stationID = value;
				OnPropertyChanged("StationID");
			}
		}

		[DisplayName("Rain Units")]
		[Description("Units of rainfall data")]
		[Category("Data Files")]
		[PropertyOrder(3)]
		public RainUnits RainUnits
		{
			get
			{
				return _rainUnits;
			}
			set
			{
				SetModified(this, "RainUnits", _rainUnits, value);
				_rainUnits = value;
				OnPropertyChanged("RainUnits");
			}
		}

		[Browsable(false)]
		[NotMapped]
		public TimeSeries TempImportTimeSeries { get; set; }

		public StormSWMM()
		{
			Name = "Storm";
		}

		public StormSWMM(string name, string description = "")
			: base(name, description)
		{
		}

		public override IEnumerable<IDateTimeValue> GetDataValues()
		{
			// StationID is escaped and, when set, must begin the line after any spaces. A null or
			// empty ID adds no prefix.
			Regex regex = new Regex("^\\s*" + (string.IsNullOrEmpty(StationID) ? "" : Regex.Escape(StationID)) + "[\\D]*(?<Year>\\d{4})\\D+(?<Month>\\d{1,2})\\D+(?<Day>\\d{1,2})\\D+(?<Hour>\\d{1,2})\\D+(?<Minute>\\d{1,2})\\D+(?<Value>\\d*(?:\\.\\d*)?)");
			// Only strictly later timestamps are yielded, so duplicates and out-of-order lines are
			// dropped; lines at 06:00, 07:00, 07:00 and 06:30 yield only 06:00 and 07:00.
			DateTime lastDateTime = DateTime.MinValue;
			// Any DataSource other than TIMESERIES falls through to reading FilePath.
			if (DataSource == RainGaugeDataSource.TIMESERIES)
			{
				foreach (IDateTimeValue item in GetTimeSeriesEnumerable())
				{
					yield return item;
				}
				yield break;
			}
			// The iterator is lazy, so the file opens only when enumeration reaches this point and
			// closes when enumeration ends or the enumerator is disposed; FileShare.ReadWrite lets
			// other writers keep the file open.
			using (StreamReader streamReader = new StreamReader(new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				string line;
				while ((line = streamReader.ReadLine()) != null)
				{
					Match match = regex.Match(line);
					// Lines without a station prefix, year, month, day, hour, minute and value
					// separated by non-digits are skipped.
					if (match == null || !match.Success)
					{
						continue;
					}
					// An impossible date, or an empty Value group that makes double.Parse fail,
					// throws out of the enumeration instead of being skipped.
					DateTime lineDateTime = new DateTime(int.Parse(match.Groups["Year"].Value), int.Parse(match.Groups["Month"].Value), int.Parse(match.Groups["Day"].Value), int.Parse(match.Groups["Hour"].Value), int.Parse(match.Groups["Minute"].Value), 0);
					if (lineDateTime > lastDateTime)
					{
						yield return new StormTimeSeries
						{
							DateTime = lineDateTime,
							Value = double.Parse(match.Groups["Value"].Value, System.Globalization.CultureInfo.InvariantCulture)
						};
						lastDateTime = lineDateTime;
					}
				}
			}
		}

		public override Dictionary<string, bool> GetPropertiesAndBrowsables()
		{
			Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
			// Maps property names to visibility: the file fields show only for FILE, and the
			// collection shows only for TIMESERIES.
			dictionary.Add(GetPropertyName(() => StationID), DataSource == RainGaugeDataSource.FILE);
			dictionary.Add(GetPropertyName(() => FilePath), DataSource == RainGaugeDataSource.FILE);
			dictionary.Add(GetPropertyName(() => RainUnits), DataSource == RainGaugeDataSource.FILE);
			dictionary.Add(GetPropertyName(() => TimeSeriesCollection), DataSource == RainGaugeDataSource.TIMESERIES);
			return dictionary;
		}

		public static StormSWMM GetOrCreate(string name, RainGroup raingroup)
		{
			// Names are compared case-insensitively and the last match wins; if that match is not
			// a StormSWMM, a new storm is added anyway.
			StormSWMM stormSWMM = raingroup.Storms.Where((Storm item) => string.Compare(item.Name, name, ignoreCase: true) == 0).LastOrDefault() as StormSWMM;
			if (stormSWMM == null)
			{
				stormSWMM = new StormSWMM(name, "");
				// New storms are numbered one past the current count, so a group with three storms
				// gives the new one Order 4.
				stormSWMM.Order = raingroup.Storms.Count() + 1;
				raingroup.Storms.Add(stormSWMM);
			}
			return stormSWMM;
		}

		/// <summary>
		/// Fields are read from index 1: format, interval, snow catch factor, source, then a series
		/// name or a file, station and units; a failure is logged and keeps the properties already
		/// set.
		/// </summary>
		public void PopulateProperties(string[] parameters, ScenarioSWMM scenario)
		{
			try
			{
				RainFormat = (RainFormat)Enum.Parse(typeof(RainFormat), parameters[1], ignoreCase: true);
				// The interval is read as decimal hours or as h:mm, so "0.25" and "0:15" both give
				// 15 minutes.
				TimeSpan timeSpan = ((parameters[2].IndexOf(":") <= -1) ? TimeSpan.FromHours(Convert.ToDouble(parameters[2])) : TimeSpan.Parse(parameters[2].Trim()));
				// The enum is parsed from the minute count as a number, so its underlying values
				// are read as minutes.
				TimeInterval = (RainGaugeTimeInterval)Enum.Parse(typeof(RainGaugeTimeInterval), Math.Round(timeSpan.TotalMinutes).ToString());
				SnowCatchFactor = Convert.ToDouble(parameters[3]);
				DataSource = (RainGaugeDataSource)Enum.Parse(typeof(RainGaugeDataSource), parameters[4], ignoreCase: true);
				// Quotes are stripped from the series name; when the name is empty, or the source
				// is not TIMESERIES, only an eight-field line sets the file properties.
				if (DataSource == RainGaugeDataSource.TIMESERIES && !string.IsNullOrEmpty(parameters[5].Trim('"')))
				{
					TempImportTimeSeries = TimeSeries.GetOrCreate(parameters[5].Trim('"'), scenario);
				}
				else if (parameters.Length == 8)
				{
					FilePath = parameters[5].Trim();
					StationID = parameters[6].Trim();
					RainUnits = (RainUnits)Enum.Parse(typeof(RainUnits), parameters[7], ignoreCase: true);
				}
			}
			catch (Exception exception)
			{
				Logger.Log.Debug(exception);
			}
		}
	}
}
