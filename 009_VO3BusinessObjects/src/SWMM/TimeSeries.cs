/*
 * Models a named time series that keeps either a list of date-time and value points entered
 * directly or the path of an external file, and DataEntry decides which of the two the property
 * grid shows. PopulateProperties turns one tokenized input record into points or a file reference,
 * and ParseDecimalToTime reads each time token. GetDataValuesFromFile reads such a file line by
 * line into DataValue items. It carries the last date or time in one DateTime that the Set helpers
 * replace through ref. GetOrCreate returns the scenario's series with a given name and adds a new
 * one when none exists, and Equals compares content point by point.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using VALRENO;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.CustomEditors;
using System.Collections.ObjectModel;

using ThirdParty.Logger;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    [CategoryOrder("General", 0)]
    [CategoryOrder("Parameter", 1)]
    public class TimeSeries : BaseDataObject
    {
        [DataMember]
        private DataEntry _dataEntry = DataEntry.DirectDataEntry;

        [DataMember]
        private String _fileName;

        [DataMember]
        private ObservableCollection<TimeSeriesDataEntry> _timeSeriesCollection;

        [DisplayName("Data Entry")]
        [Category("Parameter")]
        [PropertyOrder(3)]
        public DataEntry DataEntry
        {
            get { return _dataEntry; }
            set
            {
                // The field still holds the old value here, so SetModified sees both the old and
                // the new value before the assignment.
                SetModified(_dataEntry, value);
                _dataEntry = value;
                OnPropertyChanged("DataEntry");
            }
        }

        [DisplayName("File Name")]
        [Category("Parameter")]
        [PropertyOrder(4)]
        [FilePathEdit("Time Series File(*.*)|*.*")]
        public String FileName
        {
            get { return _fileName; }
            set
            {
                SetModified(_fileName, value);
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        /// <summary>
        /// Shares order 4 with FileName; GetPropertiesAndBrowsables makes at most one of the two
        /// visible at a time.
        /// </summary>
        [DisplayName("Time Series Data")]
        [Category("Parameter")]
        [PropertyOrder(4)]
        [CollectionEditor("Time Series Editor", 0, "", false, "", "", "", false, true,
                                    SortedColumnName = "DateTime", DisplayChart = true,
                                    ChartTitle = "Time Series", ChartXAxis = "DateTime",
                                    ChartYAxis = "Value")]
        public ObservableCollection<TimeSeriesDataEntry> TimeSeriesCollection
        {
            get
            {
                // Created on first read, so callers such as PopulateProperties can Add without a
                // null check, even when the field is null after deserialization.
                if (_timeSeriesCollection == null)
                { _timeSeriesCollection = new ObservableCollection<TimeSeriesDataEntry>(); }

                return _timeSeriesCollection;
            }
            set
            {
                SetModified(this,"TimeSeriesCollection",_timeSeriesCollection, value);
                _timeSeriesCollection = value;
                OnPropertyChanged("TimeSeriesCollection");
            }
        }

        /// <summary>
        /// Token 0 is not read here, and token 1 decides the layout. FILE means token 2 is a file
        /// path, with surrounding double quotes trimmed. An odd token count means time-value pairs
        /// start at token 1. An even count means token 1 is a date, followed by pairs from token 2.
        /// </summary>
        public void PopulateProperties(String[] parameters)
        {
            try
            {
                if (parameters[1].ToUpper() == "FILE")
                {
                    DataEntry = DataEntry.ExternalFile;
                    FileName = parameters[2].Trim(new char[]{'"'});
                }
                else if (parameters.Length % 2 == 1)
                {
                    // The bound Length-1 keeps i+1 inside the array for the last pair.
                    for (int i = 1; i < parameters.Length-1; i += 2)
                    {
                        TimeSeriesCollection.Add(new TimeSeriesDataEntry(ParseDecimalToTime(parameters[i]), Convert.ToDouble(parameters[i + 1])));
                    }
                }
                else
                {
                    // Even-count example: TS1 01/15/2000 6:00 3.2 parses the date as
                    // month/day/year with the invariant culture, then adds 6 h, giving 2000-01-15
                    // 06:00 with value 3.2.
                    DateTime date = DateTime.Parse(parameters[1],System.Globalization.CultureInfo.InvariantCulture);

                    for (int i = 2; i < parameters.Length-1;i+=2)
                    {
                        // Subtracting DateTime.MinValue turns the parsed time back into a
                        // TimeSpan, so it can be added to the date.
                        TimeSeriesCollection.Add(new TimeSeriesDataEntry(date.Add(ParseDecimalToTime(parameters[i]) - DateTime.MinValue), Convert.ToDouble(parameters[i + 1])));
                    }
                }
            }
            catch (Exception ex)
            {
                // A bad token stops the loop; points added before it stay in the collection, and
                // the error is only logged.
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// A token with a colon after its first character, or with no dot at all, is read as hours
        /// and optional minutes, so 2:15 gives 2 h 15 min and 3 gives 3 h. Any other token is read
        /// as decimal hours, so 1.5 gives 1 h 30 min. The result is DateTime.MinValue plus that
        /// span.
        /// </summary>
        private DateTime ParseDecimalToTime(string hour)
        {
            DateTime time = DateTime.MinValue;

            if (hour.IndexOf(":") > 0 || hour.IndexOf(".") < 0)
            {
                var values = hour.Split(new char[]{':'}, StringSplitOptions.RemoveEmptyEntries);
                // TimeSpan accepts hours above 23, so 25:00 gives one day and one hour;
                // Convert.ToInt32 throws on a part such as 30.5.
                time = time.Add(new TimeSpan(Convert.ToInt32(values[0]), values.Length>1 ? Convert.ToInt32(values[1]):0, 0));
            }
            else
            {
                time = time.Add(TimeSpan.FromHours(Convert.ToDouble(hour)));
            }

            return time;
        }

        /// <summary>
        /// FileName is browsable only for ExternalFile and the point list only for DirectDataEntry,
        /// so the grid shows at most one of the two.
        /// </summary>
        public override Dictionary<String, Boolean> GetPropertiesAndBrowsables()
        {
            Dictionary<String, Boolean> propertiesAndBrowsables = new Dictionary<String, Boolean>();

            propertiesAndBrowsables.Add(GetPropertyName(() => this.FileName), (_dataEntry == DataEntry.ExternalFile));
            propertiesAndBrowsables.Add(GetPropertyName(() => this.TimeSeriesCollection), (_dataEntry == DataEntry.DirectDataEntry));

            return propertiesAndBrowsables;
        }

        /// <summary>
        /// NotSet matches neither branch in GetDataValuesFromFile, which then returns an empty
        /// list.
        /// </summary>
        public enum TimeSeriesFileFormat
        {
            NotSet,
            DateTimeValue,
            TimeValue
        }

        /// <summary>
        /// Reads every line that is not blank and does not start with ';' into one DataValue; runs
        /// of whitespace collapse to a single space before the line is split.
        /// </summary>
        public static List<DataValue> GetDataValuesFromFile(String filePath, TimeSeriesFileFormat format)
        {
            var valuesList = new List<DataValue>();

            var dateTime = new DateTime();
            double value = double.NaN;
            var reg = new System.Text.RegularExpressions.Regex(@"\s+");

            try
            {
                String text;
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(filePath))
                {
                    // A line holds either a date, a time and a value, or only a time and a value;
                    // the second form reuses the date of the line before it.
                    if (format == TimeSeriesFileFormat.DateTimeValue)
                    {
                        while ((text = streamReader.ReadLine()) != null)
                        {
                            text = reg.Replace(text, " ");
                            // A blank line is skipped, since text[0] may not exist.
                            if (text.Trim().Length > 0 && text[0] != ';')
                            {
                                var words = text.Trim().Split(new char[]{' '});

                                if (words.Length == 2)
                                {
                                    SetDateTime(ref dateTime, words[0]);
                                    value = GetValue(words[1]);
                                }
                                else if (words.Length == 3)
                                {
                                    SetDateTime(ref dateTime, words[0],words[1]);
                                    value = GetValue(words[2]);
                                }

                                // Every accepted line adds a point; with a word count other than
                                // two or three, dateTime and value keep their earlier contents,
                                // and value is NaN before the first parsed line.
                                valuesList.Add(new DataValue(dateTime, value));
                            }
                        }
                    }
                    else if (format == TimeSeriesFileFormat.TimeValue)
                    {
                        while ((text = streamReader.ReadLine()) != null)
                        {
                            text = reg.Replace(text, " ");
                            if (text.Trim().Length > 0 && text[0] != ';')
                            {
                                var words = text.Trim().Split(new Char[] { ' ' });

                                // Double.TryParse accepts 1.5 but rejects 1:30, so decimal hours
                                // are tried first and clock time second; if neither matches, the
                                // previous time is kept.
                                if (ValidateDecimalHours(words[0]))
                                { SetDecimalHours(ref dateTime, words[0]); }
                                else if (ValidateMilitaryTime(words[0]))
                                { SetMilitaryTime(ref dateTime, words[0]); }
                                // A line holding only a time has no words[1], so this throws and
                                // ends the read.
                                valuesList.Add(new DataValue(dateTime, GetValue(words[1])));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse error ends the read; the points gathered so far are returned, and the
                // using block has already closed the reader.
                Logger.Log.Debug(ex);
            }
            return valuesList;
        }

        /// <summary>
        /// The date is month/day/year, so 01/15/2000 becomes 15 January 2000; seconds come from the
        /// previous value and stay zero, because no helper sets them.
        /// </summary>
        private static void SetDateTime(ref DateTime dateTime, String date, String time)
        {
            var dateArray = date.Split(new char[] { '/' });
            var timeArray = time.Split(new char[] { ':' });

            dateTime = new DateTime(int.Parse(dateArray[2]), int.Parse(dateArray[0]), int.Parse(dateArray[1]),
                                          int.Parse(timeArray[0]), int.Parse(timeArray[1]), dateTime.Second);
        }

        /// <summary>
        /// Keeps the year, month and day already in dateTime and replaces only the hours and
        /// minutes.
        /// </summary>
        private static void SetDateTime(ref DateTime dateTime, String time)
        {
            var timeArray = time.Split(new char[] { ':' });

            dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                                          int.Parse(timeArray[0]), int.Parse(timeArray[1]), dateTime.Second);
        }

        /// <summary>
        /// Starts from 0001-01-01 00:00 rather than the passed value; 2.25 splits into 2 and 25,
        /// which adds 2 h and then 0.25 times 60, that is 15 min.
        /// </summary>
        private static void SetDecimalHours(ref DateTime dateTime, String s)
        {
            var decimalToTime = s.Split(new char[] { '.' });
            dateTime = new DateTime();

            dateTime = dateTime.AddHours(Double.Parse(decimalToTime[0]));
            if (decimalToTime.Length > 1)
            { dateTime = dateTime.AddMinutes((Double.Parse("0." + decimalToTime[1])) * 60); }
        }

        /// <summary>
        /// Also starts from 0001-01-01; hours have no cap, so 25:00 becomes 0001-01-02 01:00.
        /// </summary>
        private static void SetMilitaryTime(ref DateTime dateTime, String s)
        {
            var timeArray = s.Split(new char[] {':'});
            dateTime = new DateTime();

            dateTime = dateTime.AddHours(Double.Parse(timeArray[0]));
            dateTime = dateTime.AddMinutes(Double.Parse(timeArray[1]));
        }

        private static Double GetValue(String s)
        {
            return Double.Parse(s);
        }

        private static Boolean ValidationDate(String s)
        {
            Int32 val;
            var nums = s.Split(new char[] { '/' });

            if (nums.Length == 3 && Int32.TryParse(nums[0], out val) && 1 <= val && val <= 12 && Int32.TryParse(nums[1], out val) && 1 <= val &&
                val <= 31 && Int32.TryParse(nums[2], out val) && 1 <= val)
            {
                return true;
            }
            return false;
        }

        private static Boolean ValidationTime(String s)
        {
            Int32 val;
            var nums = s.Split(new char[] { ':' });

            if (nums.Length == 2 && Int32.TryParse(nums[0], out val) && 0 <= val && val <= 23 && Int32.TryParse(nums[1], out val) &&
                0 <= val && val <= 59)
            {
                return true;
            }
            return false;
        }

        private static Boolean ValidateValue(String s)
        {
            Double val;
            if (Double.TryParse(s, out val))
            {
                return true;
            }
            return false;
        }

        private static Boolean ValidateDecimalHours(String s)
        {
            Double val;
            if (Double.TryParse(s, out val))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike ValidationTime, this sets no upper limit on the hour, so times past 24 h pass;
        /// minutes must be 0 to 59.
        /// </summary>
        private static Boolean ValidateMilitaryTime(String s)
        {
            Int32 val;
            var nums = s.Split(new char[] { ':' });

            if (nums.Length == 2 && Int32.TryParse(nums[0], out val) && 0 <= val && Int32.TryParse(nums[1], out val) && 0 <= val && val <= 59)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A name of * means no series and returns null without touching the scenario. Otherwise
        /// the first exact name match is returned, or a new series with that name is added to
        /// scenario.TimeSeries.
        /// </summary>
        public static TimeSeries GetOrCreate(String name, ScenarioSWMM scenario)
        {
            TimeSeries timeSeries = null;
            try
            {
                if (name == "*")
                { return null; }

                timeSeries = scenario.TimeSeries.Where(item => item.Name == name).FirstOrDefault();
                if (timeSeries == null)
                {
                    timeSeries = new TimeSeries() { Name = name };
                    scenario.TimeSeries.Add(timeSeries);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return timeSeries;
        }

        /// <summary>
        /// Two series are equal when Id, Name, Description, FileName and every point's DateTime and
        /// Value match in the same order, so the same points in a different order compare unequal.
        /// An argument that is not a TimeSeries falls back to base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var ts = obj as TimeSeries;
            if (ts != null)
            {
                // Reading TimeSeriesCollection through its getter turns a null list into an empty
                // one, so a null list and an empty list compare equal.
                if (ts.Id != Id || ts.Name != Name || ts.Description != Description || ts.FileName != FileName ||
                    ts.TimeSeriesCollection.Count != TimeSeriesCollection.Count)
                { return false; }

                for (var i = 0; i < TimeSeriesCollection.Count; i++)
                {
                    if (TimeSeriesCollection[i].DateTime != ts.TimeSeriesCollection[i].DateTime || TimeSeriesCollection[i].Value != ts.TimeSeriesCollection[i].Value)
                    { return false; }
                }
                return true;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Falls back to the base hash, which is by Id, so two series that are Equal hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
