/*
 * Holds the settings of one SWMM run group: simulation dates, the street-sweeping window,
 * antecedent dry days and an inflow id. Dates come either from the storms of the attached rain
 * group through SetStartEndDateFromStorm, or from key/value pairs through PopulateProperties.
 * Results are read back from report.bin in TempFolderPath by GetDataResult, and HasData checks
 * only that this file exists. GetOrCreate finds or adds a run group by name and scenario in the
 * project's collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using VALRENO;
using ESRI.ArcGIS.Geometry;
using ThirdParty.Logger;
using VO3.BusinessObjects.SWMM;

namespace VO3.BusinessObjects.Data
{
	public class RunGroupSWMM : RunGroup
	{
		[DataMember]
		private DateTime _startAnalysisOn;

		[DataMember]
		private DateTime _startReportingOn;

		[DataMember]
		private DateTime _endAnalysisOn;

		[DataMember]
		private DateTime _startSweepingOn;

		[DataMember]
		private DateTime _endSweepingOn;

		[DataMember]
		private double _antecedentDryDays;

		[DataMember]
		public Guid InflowId { get; set; }

		public DateTime StartAnalysisOn
		{
			get
			{
				return _startAnalysisOn;
			}
			set
			{
				// SetModified receives the previous value, so it must run before the field is
				// overwritten; every setter in this class keeps the same order.
				SetModified(this, "StartAnalysisOn", _startAnalysisOn, value);
				_startAnalysisOn = value;
				OnPropertyChanged("StartAnalysisOn");
			}
		}

		public DateTime StartReportingOn
		{
			get
			{
				return _startReportingOn;
			}
			set
			{
				SetModified(this, "StartReportingOn", _startReportingOn, value);
				_startReportingOn = value;
				OnPropertyChanged("StartReportingOn");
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
				SetModified(this, "EndAnalysisOn", _endAnalysisOn, value);
				_endAnalysisOn = value;
				OnPropertyChanged("EndAnalysisOn");
			}
		}

		public DateTime StartSweepingOn
		{
			get
			{
				return _startSweepingOn;
			}
			set
			{
				SetModified(this, "StartSweepingOn", _startSweepingOn, value);
				_startSweepingOn = value;
				OnPropertyChanged("StartSweepingOn");
			}
		}

		public DateTime EndSweepingOn
		{
			get
			{
				return _endSweepingOn;
			}
			set
			{
				SetModified(this, "EndSweepingOn", _endSweepingOn, value);
				_endSweepingOn = value;
				OnPropertyChanged("EndSweepingOn");
			}
		}

		public double AntecedentDryDays
		{
			get
			{
				return _antecedentDryDays;
			}
			set
			{
				SetModified(this, "AntecedentDryDays", _antecedentDryDays, value);
				_antecedentDryDays = value;
				OnPropertyChanged("AntecedentDryDays");
			}
		}

		public RunGroupSWMM()
		{
		}

		public override bool HasData()
		{
			// The file name is appended with no separator, so TempFolderPath is expected to end
			// with one.
			return File.Exists(TempFolderPath + "report.bin");
		}

		public override void SetStartEndDateFromStorm()
		{
			DateTime? startDateTime = null;
			DateTime? endDateTime = null;
			if (RainGroup != null)
			{
				// Each storm's first and last values are taken as its start and end, so each list
				// is treated as ordered by time; storms spanning 02:00–06:00 and 01:00–04:00 merge
				// to 01:00–06:00.
				foreach (Storm item in RainGroup.Storms)
				{
					List<VO3.BusinessObjects.Interfaces.IDateTimeValue> dataValuesList = item.GetDataValuesList();
					if (dataValuesList == null || dataValuesList.Count <= 0)
					{
						continue;
					}
					if (!startDateTime.HasValue)
					{
						startDateTime = dataValuesList.First().DateTime;
						endDateTime = dataValuesList.Last().DateTime;
						continue;
					}
					startDateTime = new DateTime(Math.Min(startDateTime.Value.Ticks, dataValuesList.First().DateTime.Ticks));
					endDateTime = new DateTime(Math.Max(endDateTime.Value.Ticks, dataValuesList.Last().DateTime.Ticks));
				}
				// When no storm has values, the dates are left unchanged; the reporting start is
				// always set equal to the analysis start.
				if (startDateTime.HasValue && endDateTime.HasValue)
				{
					StartAnalysisOn = startDateTime.Value;
					StartReportingOn = startDateTime.Value;
					EndAnalysisOn = endDateTime.Value;
				}
			}
		}

		/// <summary>
		/// Returns true only when report.bin opens and every row converts; if an exception occurs
		/// after the arrays are created, x and y stay allocated while false is returned.
		/// </summary>
		public override bool GetDataResult(Glyph glyph, Enum enumValue, int childIndex, DateTime dateTimeOffset, out double[] x, out double[] y)
		{
			SWMMOutputReader swmmOutputReader = new SWMMOutputReader();
			x = null;
			y = null;
			bool result = false;
			try
			{
				if (HasData() && swmmOutputReader.OpenSwmmOutFile(TempFolderPath + "report.bin"))
				{
					SWMMOutputReader.SWMMObject swmmResult = swmmOutputReader.GetSwmmResult(glyph);
					x = new double[swmmResult.Results.Rows.Count];
					y = new double[swmmResult.Results.Rows.Count];
					int rowIndex = 0;
					// The enum value is turned into a column name of the result table, so it must
					// match a column in Results or the row lookup throws.
					string columnName = ResourceEnumConverter.ConvertToString(enumValue);
					foreach (DataRow row in swmmResult.Results.Rows)
					{
						// ToOADate gives days as a double, so a time of 06:00 adds 0.25 to that
						// day's whole number.
						x[rowIndex] = ((DateTime)row["Date"]).ToOADate();
						y[rowIndex] = Convert.ToDouble(row[columnName]);
						rowIndex++;
					}
					result = true;
				}
			}
			catch (Exception exception)
			{
				Logger.Log.Debug(exception);
			}
			return result;
		}

		/// <summary>
		/// Only two-field lines are handled and unknown keys are ignored; a parse failure is logged
		/// and leaves that property at its earlier value.
		/// </summary>
		public void PopulateProperties(string[] parameters)
		{
			try
			{
				if (parameters.Length == 2)
				{
					switch (parameters[0].ToUpper())
					{
					case "START_DATE":
						StartAnalysisOn = DateTime.Parse(parameters[1], CultureInfo.InvariantCulture);
						break;
					case "START_TIME":
						// The time is added to the current value, so START_TIME must follow
						// START_DATE; "06:30" after a date at midnight gives 06:30 that day, while
						// a later START_DATE would discard it.
						StartAnalysisOn = StartAnalysisOn.Add(TimeSpan.Parse(parameters[1]));
						break;
					case "END_DATE":
						EndAnalysisOn = DateTime.Parse(parameters[1], CultureInfo.InvariantCulture);
						break;
					case "END_TIME":
						EndAnalysisOn = EndAnalysisOn.Add(TimeSpan.Parse(parameters[1]));
						break;
					case "REPORT_START_DATE":
						StartReportingOn = DateTime.Parse(parameters[1], CultureInfo.InvariantCulture);
						break;
					case "REPORT_START_TIME":
						StartReportingOn = StartReportingOn.Add(TimeSpan.Parse(parameters[1]));
						break;
					case "SWEEP_START":
					{
						// Accepts month/day as "MM/DD" or "MM-DD" in the current year; "12-31"
						// gives month 12, day 31, and "02-29" in a non-leap year throws and is
						// logged.
						string[] monthDay = parameters[1].Replace('-', '/').Split(new char[1] { '/' }, StringSplitOptions.RemoveEmptyEntries);
						StartSweepingOn = new DateTime(DateTime.Now.Year, Convert.ToInt32(monthDay[0]), Convert.ToInt32(monthDay[1]));
						break;
					}
					case "SWEEP_END":
					{
						string[] monthDay = parameters[1].Replace('-', '/').Split(new char[1] { '/' }, StringSplitOptions.RemoveEmptyEntries);
						EndSweepingOn = new DateTime(DateTime.Now.Year, Convert.ToInt32(monthDay[0]), Convert.ToInt32(monthDay[1]));
						break;
					}
					case "DRY_DAYS":
						// Invariant culture means "5.5" is always read with a dot as the decimal
						// mark.
						AntecedentDryDays = Convert.ToDouble(parameters[1], CultureInfo.InvariantCulture);
						break;
					}
				}
			}
			catch (Exception exception)
			{
				Logger.Log.Debug(exception);
			}
		}

		public static RunGroupSWMM GetOrCreate(string name, Scenario scenario)
		{
			RunGroupSWMM runGroupSWMM;
			try
			{
				// A group that matches on name and scenario but is not a RunGroupSWMM yields null
				// here, so a new SWMM group is added beside it.
				runGroupSWMM = scenario.Project.RunGroups.Where((RunGroup item) => item.Name == name && item.ScenarioId == scenario.Id).FirstOrDefault() as RunGroupSWMM;
				if (runGroupSWMM == null)
				{
					runGroupSWMM = new RunGroupSWMM();
					runGroupSWMM.ScenarioId = scenario.Id;
					runGroupSWMM.Name = name;
					scenario.Project.RunGroups.Add(runGroupSWMM);
				}
			}
			catch (Exception exception)
			{
				// Any failure, such as a missing project, returns null rather than throwing.
				runGroupSWMM = null;
				Logger.Log.Debug(exception);
			}
			return runGroupSWMM;
		}
	}
}
