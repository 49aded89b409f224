/*
 * Stores the simulation time settings of one SWMM run and connects the run to its results. The
 * settings can be applied from two-token option lines through PopulateProperties or derived from
 * the attached rainfall data through SetStartEndDateFromStorm. Each setter reports to SetModified
 * and then raises a change notification. Results come from report.bin in the run's temporary
 * folder, which is also the file HasData checks. GetDataResult turns one object's series into x/y
 * arrays. GetOrCreate finds or registers a run by name and scenario, and ConvertToRunGroup copies
 * the settings into a RunGroupSWMM.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;

using VALRENO;
using VALRENO.Common.Metadata;

using VO3.BusinessObjects.Data;

using ESRI.ArcGIS.Geometry;
using ThirdParty.Logger;
using ESRI.ArcGIS.Geodatabase;
using System.IO;
using System.Runtime.Serialization;
using ESRI.ArcGIS.Carto;

namespace VO3.BusinessObjects.SWMM
{
    /// <summary>
    /// Run object for SWMM computation
    /// </summary>
    [DataContract]
    public class RunSWMM : Run
    {
        #region instance fields

        /// <summary>
        /// All six settings are serialized. The setters store any value they are given, including
        /// an end that is earlier than the start.
        /// </summary>
        [DataMember] private DateTime _startAnalysisOn;
        [DataMember] private DateTime _startReportingOn;
        [DataMember] private DateTime _endAnalysisOn;
        [DataMember] private DateTime _startSweepingOn;
        [DataMember] private DateTime _endSweepingOn;
        [DataMember] private double _antecedentDryDays;
        #endregion

        #region constructors

        /// <summary>
        /// Creates a new instance of the <see cref="RunSWMM"/> class.
        /// </summary>
        public RunSWMM(Scenario scenario)
            :base(scenario)
        {}
       
        #endregion

        #region properties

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
        #endregion

        #region methods

        public override bool HasData()
        {
            // The path is a plain concatenation, so TempFolderPath must end with a directory
            // separator for the file to be found.
            return new FileInfo(this.TempFolderPath + "report.bin").Exists;
        }

        /// <summary>
        /// Spans the run over all rain input files: the earliest first value and the latest last
        /// value win. For example, one file covering days 1 to 3 and another covering days 2 to 5
        /// give an analysis from day 1 to day 5. Only the first and last entries of each list are
        /// read, so each list must be in time order. Sweep dates and dry days are not changed.
        /// </summary>
        public void SetStartEndDateFromStorm()
        {
            DateTime? startDate = null;
            DateTime? endDate = null;
            // With no Rain attached, nothing is changed.
            if (this.Rain != null)
            {
                foreach (InputFile inputFile in this.Rain.InputFiles)
                {
                    List<DataValue> DataValues = inputFile.DataValues;
                    if (DataValues != null && DataValues.Count > 0)
                    {
                        // The first file that has values sets both ends; later files can only
                        // widen the span.
                        if (startDate == null)
                        {
                            startDate = DataValues.First().DateTime;
                            endDate = DataValues.Last().DateTime;
                        }
                        else
                        {
                            // Rebuilding the value from Ticks gives a DateTime whose Kind is
                            // Unspecified.
                            startDate = new DateTime(Math.Min(startDate.Value.Ticks, DataValues.First().DateTime.Ticks));
                            endDate = new DateTime(Math.Max(endDate.Value.Ticks, DataValues.Last().DateTime.Ticks));
                        }
                    }
                }
                // If no input file has any values, the dates keep their earlier values.
                if (startDate != null)
                {
                    StartAnalysisOn = startDate.Value;
                    // Reporting is set to start at the same moment as the analysis.
                    StartReportingOn = startDate.Value;
                    EndAnalysisOn = endDate.Value;
                }
            }
        }

        /// <summary>
        /// Returns false when report.bin is missing, cannot be opened, or reading fails. In those
        /// cases x and y stay null, unless the failure happened after the arrays were allocated. x
        /// holds each row's Date as an OLE Automation date, and y holds the column named by the
        /// enum's resource string.
        /// </summary>
        public override bool GetDataResult(Glyph glyph, Enum enumValue, int childIndex, DateTime dateTimeOffset, out double[] x, out double[] y)
        {
            SWMMOutputReader reader = new SWMMOutputReader();
            x = y = null;

            bool hasData = false;
            try
            {
                // HasData is checked first, so the reader never tries to open a file that does not
                // exist.
                if (this.HasData() && reader.OpenSwmmOutFile(this.TempFolderPath + "report.bin"))
                {
                    SWMMOutputReader.SWMMObject runData = reader.GetSwmmResult(glyph);
                    x = new double[runData.Results.Rows.Count];
                    y = new double[runData.Results.Rows.Count];
                    int i = 0;
                    // The resource string must match a column name in the results table, or the
                    // conversion below throws.
                    string field = ResourceEnumConverter.ConvertToString(enumValue);
                    foreach (DataRow result in runData.Results.Rows)
                    {
                        x[i] = ((DateTime)result["Date"]).ToOADate();
                        y[i] = Convert.ToDouble(result[field]);
                        i++;
                    }
                    hasData = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return hasData;
        }

        /// <summary>
        /// The scenario prefix is stripped from the name: for scenario "Base", both "Base-Storm"
        /// and "Base - Storm" become "Storm". The second case works by removing "Base -" and then
        /// trimming. Replace removes every occurrence of the prefix, not only a leading one.
        /// </summary>
        public override RunGroup ConvertToRunGroup()
        {
            return new RunGroupSWMM
            {
                Id = this.ID,
                RainGroupId = this._rainId,
                Scenario = Scenario,
                Name = this.Name.Replace(Scenario.Name + (this.Name.Contains(Scenario.Name + "-") ? "-" : " -"), string.Empty).Trim(),
                StartAnalysisOn = this.StartAnalysisOn,
                StartReportingOn = this.StartReportingOn,
                EndAnalysisOn = this.EndAnalysisOn,
                StartSweepingOn = this.StartSweepingOn,
                EndSweepingOn = this.EndSweepingOn,
                AntecedentDryDays = this.AntecedentDryDays
            };
        }

        /// <summary>
        /// Gets the or create.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="scenario">The scenario.</param>
        /// <returns></returns>
        public static RunSWMM GetOrCreate(string name, Scenario scenario)
        {
            RunSWMM run = null;
            try
            {
                // A match needs the same name and the same Scenario reference. If the match is not
                // a RunSWMM, the as cast gives null and a new run is created next to it. On any
                // exception, null is returned.
                run = scenario.Project.Runs.Where(item => item.Name == name && item.Scenario == scenario).FirstOrDefault() as RunSWMM;
                if (run == null)
                {
                    run = new RunSWMM(scenario);
                    run.Name = name;
                    // The new run is registered in the project immediately.
                    scenario.Project.Runs.Add(run);
                }
            }
            catch (Exception ex)
            {
                run = null;
                Logger.Log.Debug(ex);
            }
            return run;
        }

        /// <summary>
        /// Applies one option line made of a name and a value. Lines with any other token count are
        /// ignored, names are compared case-insensitively, and unknown names are skipped. A DATE
        /// option replaces the whole value while the matching TIME option adds to it, so the date
        /// must come first. For example, a date followed by START_TIME 06:30:00 gives 06:30 on that
        /// day, and a repeated TIME line adds again.
        /// </summary>
        public void PopulateProperties(string[] parameters)
        {
            try
            {
                if (parameters.Length == 2)
                {
                    string optionName = parameters[0].ToUpper();
                    switch (optionName)
                    {
                        case "START_DATE":
                            // Dates are parsed with the invariant culture, so slashed dates are
                            // read as month/day/year.
                            StartAnalysisOn = DateTime.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "START_TIME":
                            // TimeSpan.Parse is called without a culture, so it uses the current
                            // one.
                            StartAnalysisOn = StartAnalysisOn.Add(TimeSpan.Parse(parameters[1]));
                            break;
                        case "END_DATE":
                            EndAnalysisOn = DateTime.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "END_TIME":
                            EndAnalysisOn = EndAnalysisOn.Add(TimeSpan.Parse(parameters[1]));
                            break;
                        case "REPORT_START_DATE":
                            StartReportingOn = DateTime.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "REPORT_START_TIME":
                            StartReportingOn = StartReportingOn.Add(TimeSpan.Parse(parameters[1]));
                            break;
                        case "SWEEP_START":
                            // Sweep dates are month then day, separated by '/' or '-'; for
                            // example, "6-15" becomes month 6, day 15. The year is always the
                            // current year, so the stored date depends on when the file is read.
                            // Fewer than two parts, or an invalid day, throws and is logged.
                            string[] sweepStart = parameters[1].Replace('-', '/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                            StartSweepingOn = new DateTime(DateTime.Now.Year, Convert.ToInt32(sweepStart[0]), Convert.ToInt32(sweepStart[1]));
                            break;
                        case "SWEEP_END":
                            string[] sweepEnd = parameters[1].Replace('-', '/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                            EndSweepingOn = new DateTime(DateTime.Now.Year, Convert.ToInt32(sweepEnd[0]), Convert.ToInt32(sweepEnd[1]));
                            break;
                        case "DRY_DAYS": AntecedentDryDays = Convert.ToDouble(parameters[1], System.Globalization.CultureInfo.InvariantCulture); break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Properties assigned before the exception keep their new values.
                Logger.Log.Debug(ex);
            }
        }
        #endregion
    }
}
