/*
 * Loads calibration time series from disk, either from a text format of named series with dated or
 * time-only readings, or from a CSV file of date/value rows that becomes one series. ReadFile
 * picks the reader by file extension. Each reader builds TimeSeriesDataEntry lists and wraps them
 * in CalibrationData objects, which carry a fresh Guid and the series name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.Globalization;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class CalibrationData : VALRENO.VALRENOObject
    {
        /// <summary>
        /// Serialized directly, so a deserialized object keeps its stored Id even though the
        /// property has no setter.
        /// </summary>
        [DataMember] private Guid _id;
        [DataMember] private string _name;
        [DataMember] private List<TimeSeriesDataEntry> _collection;

        #region Properties
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // Raises the base class's change notification so bound views see the rename.
                OnPropertyChanged("Name");
            }
        }

        public List<TimeSeriesDataEntry> Collection
        {
            get
            {
                return _collection;
            }
        }
        #endregion 

        #region Constructors
        public CalibrationData(string name, List<TimeSeriesDataEntry> collection)
        {
            // Each construction gets a new Guid, so two objects with the same name and data still
            // have different Ids.
            this._id = Guid.NewGuid();
            this._name = name;
            // The caller's list is stored as given; later changes through either reference affect
            // the same series.
            this._collection = collection;
        }
        #endregion

        #region Functions
        public override string ToString()
        {
            return base.ToString();
        }

        public static List<CalibrationData> ReadFile(string filePath)
        {
            FileInfo fi = new FileInfo(filePath);
            // Any extension containing "csv" goes to the CSV reader; every other file is read as
            // the series text format.
            if (fi.Extension.ToLower().Contains("csv"))
                return ReadCSVFile(filePath);
            return ReadCalibrationDataFile(filePath);
        }

        public static List<CalibrationData> ReadCalibrationDataFile(string filePath)
        {
            List<CalibrationData> calibrationData = new List<CalibrationData>();
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (TextReader reader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // A line made only of word characters, digits included, starts a new series named
                // by the whole line.
                Regex entryRegex = new Regex("^(?<Name>\\w)+$");
                Regex sameDayRegex = new Regex("^\\s*(?<Month>\\d+)\\D+(?<Day>\\d+)\\D+(?<Year>\\d+)\\s+(?<Hour>\\d+):(?<Minute>\\d+)(:(?<Second>\\d+))?\\s+(?<Value>[-+]?(?:[0-9]*\\.[0-9]+|[0-9]+))");
                Regex timeRegex = new Regex("[^\\d]*(?<Hour>\\d+):(?<Minute>\\d+)(:(?<Second>\\d+))?\\s+(?<Value>[-+]?(?:[0-9]*\\.[0-9]+|[0-9]+))");
                string inputLine;
                Match m;
                DateTime dt;
                // Starting at MaxValue means no reading is kept until a name line resets it to
                // MinValue.
                DateTime lastTime = DateTime.MaxValue;
                while ((inputLine = reader.ReadLine()) != null)
                {
                    inputLine = inputLine.Trim();
                    if (inputLine.StartsWith(";"))
                    {
                        //Comment line... skip
                    }
                    else
                    {
                        // Taken before a name line on this pass can add a new series, so a name
                        // line only opens the series for the lines that follow.
                        CalibrationData currentTimeSeries = calibrationData.LastOrDefault();
                        TimeSeriesDataEntry lastDataEntry = currentTimeSeries == null ? null : currentTimeSeries.Collection.LastOrDefault();

                        // Stays empty when no reading pattern matches, so the parse below fails
                        // and the line is ignored.
                        string dtString = string.Empty;
                        if ((m = entryRegex.Match(inputLine)) != null && m.Success)
                        {
                            lastTime = DateTime.MinValue;
                            calibrationData.Add(new CalibrationData(m.Groups[0].Value, new List<TimeSeriesDataEntry>()));
                        }
                        else if (currentTimeSeries != null && (m = sameDayRegex.Match(inputLine)) != null && m.Success)
                            dtString = string.Format("{0}/{1}/{2} {3}:{4}", m.Groups["Month"].Value.PadLeft(2, '0'), m.Groups["Day"].Value.PadLeft(2, '0'), m.Groups["Year"].Value.PadLeft(2, '0'), m.Groups["Hour"].Value.PadLeft(2, '0'), m.Groups["Minute"].Value.PadLeft(2, '0'));
                        else if ((m = timeRegex.Match(inputLine)) != null && m.Success && lastDataEntry != null)
                            dtString = string.Format("{0} {1}:{2}", lastDataEntry.DateTime.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), m.Groups["Hour"].Value.PadLeft(2, '0'), m.Groups["Minute"].Value.PadLeft(2, '0'));

                        // Seconds are dropped and parts padded to two digits, so "1/5/2020 3:07
                        // 2.5" becomes "01/05/2020 03:07" and "1/5/20 3:07" matches the
                        // two-digit-year format. A time-only line such as "4:15 3.0" borrows the
                        // previous entry's date.
                        if ((DateTime.TryParseExact(dtString, "MM/dd/yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AllowInnerWhite, out dt) ||
                            DateTime.TryParseExact(dtString, "MM/dd/yy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AllowInnerWhite, out dt)))
                            if (lastTime < dt)
                            {
                                // Value comes from whichever of the two reading patterns matched
                                // last.
                                currentTimeSeries.Collection.Add(new TimeSeriesDataEntry(dt, double.Parse(m.Groups["Value"].Value, CultureInfo.InvariantCulture)));
                                lastTime = dt;
                            }
                    }
                }
            }

            // Iterates over a copy so empty series can be removed from the list being scanned.
            foreach (CalibrationData tsd in calibrationData.ToList())
                if (tsd.Collection.Count == 0)
                    calibrationData.Remove(tsd);

            return calibrationData;
        }

        public static List<CalibrationData> ReadCSVFile(string csvFile)
        {
            List<CalibrationData> calibrationData = new List<CalibrationData>();
            // A missing file yields an empty list instead of an exception.
            if (!File.Exists(csvFile)) { return calibrationData; }
            try
            {
                using (StreamReader sr = new StreamReader(csvFile))
                {
                    string inputLine;
                    int iteration = 0;
                    double convertedValue = 0.0;
                    DateTime dt = DateTime.MinValue, lastTime = DateTime.MaxValue;
                    double timeInterval = -1;
                    List<TimeSeriesDataEntry> outputCollection = new List<TimeSeriesDataEntry>();
                    while ((inputLine = sr.ReadLine()) != null)
                    {
                        iteration++;
                        // The first line is treated as a header and skipped.
                        if (iteration >= 2)
                        {
                            string[] dataSplit = inputLine.Split(',');
                            if (dataSplit.Length >= 2)
                            {
                                // The value is parsed with invariant culture, while the date uses
                                // the current culture.
                                if (double.TryParse(dataSplit[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out convertedValue) &&
                                    DateTime.TryParse(dataSplit[0], out dt))
                                {
                                    // The step between the first two valid rows becomes the
                                    // expected interval for the rest of the file.
                                    if (timeInterval < 0)
                                    {
                                        if (outputCollection.Count == 1)
                                            timeInterval = (dt - outputCollection[0].DateTime).TotalMinutes;
                                    }
                                    else
                                    {
                                        // The third row only sets the reference time, so a gap
                                        // between rows two and three is not filled.
                                        if (lastTime == DateTime.MaxValue)
                                            lastTime = dt;
                                        else
                                        {
                                            lastTime = lastTime.AddMinutes(timeInterval);
                                            // Missing steps are filled with double.MaxValue
                                            // placeholders; with a 15-minute step, moving from
                                            // 10:00 to 10:45 adds 10:15 and 10:30. A zero or
                                            // negative step fills nothing.
                                            while (timeInterval > 0 && lastTime < dt)
                                            {
                                                outputCollection.Add(new TimeSeriesDataEntry() { DateTime = lastTime, Value = double.MaxValue });
                                                lastTime = lastTime.AddMinutes(timeInterval);
                                            }
                                            lastTime = dt;
                                        }
                                    }
                                    outputCollection.Add(new TimeSeriesDataEntry() { DateTime = dt, Value = convertedValue });
                                }
                            }
                        }
                    }

                    // The whole CSV becomes one series named after the file, extension included.
                    calibrationData.Add(new CalibrationData(new FileInfo(csvFile).Name, outputCollection));
                }
                return calibrationData;
            }
            catch (Exception ex)
            {
                // Failures are only logged at debug level; the caller gets the list built so far,
                // which is normally empty.
                Logger.Log.Debug(ex);
                return calibrationData;
            }
        }
        #endregion
    }
}
