/*
 * Models a time pattern as a list of labelled multipliers whose labels follow the pattern type: 12
 * months, 7 weekdays or 24 hours. PopulateTimePatternCollection rebuilds the list for a type and
 * carries over non-default values by position. Both the Type setter and the lazy
 * TimePatternCollection getter go through it. PopulateProperties reads the tokens of one input
 * line, may set the type, and appends values after those already filled, so a pattern can span
 * several lines. GetOrCreate finds or registers a pattern by name in a scenario.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using VALRENO;
using VALRENO.Common.Metadata;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using VO3.BusinessObjects.CustomEditors;

using ThirdParty.Logger;
using System.Windows.Controls.WpfPropertyGrid;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class TimePattern : BaseDataObject
    {
        #region instance variables
        [DataMember] private double _perCapitaFlow;
        [DataMember] private TimePatternType _type;
        [DataMember] private ObservableCollection<TimePatternDataEntry> _timePatternCollection;
        #endregion

        #region properties

        [DisplayName("Per Capita Flow (l/day)")]
        [Category("Parameter")]
        [NumberRange(0.0, double.MaxValue, 1.0)]
        public double PerCapitaFlow
        {
            get
            {
                return _perCapitaFlow;
            }
            set
            {
                // Negative input is clamped to 0 before SetModified, so the recorded new value is
                // the clamped one.
                if (value < 0) value = 0;
                SetModified(this, "PerCapitaFlow", _perCapitaFlow, value);
                _perCapitaFlow = value;
                OnPropertyChanged("PerCapitaFlow");
            }
        }

        [DisplayName("Type")]
        [Category("Parameter")]
        [PropertyOrder(0)]
        public TimePatternType Type
        {
            get
            {
                return _type;
            }
            set
            {
                // SetModified runs even when the type is unchanged. The list is relabelled only on
                // a real change, and the notification raised afterwards is for Name.
                SetModified(this, "Type", _type, value);
                if (_type != value)
                {
                    _type = value;
                    // The list is rebuilt in place and assigned back through the setter, which
                    // raises the TimePatternCollection change.
                    this.TimePatternCollection = PopulateTimePatternCollection(this.TimePatternCollection, _type);
                }
                OnPropertyChanged("Name");
            }
        }

        [DisplayName("Multipliers")]
        [Category("Parameter")]
        [PropertyOrder(1)]
        [CollectionEditor("Time Pattern Editor", -1, "", false, "", "", "", false, true)]
        public ObservableCollection<TimePatternDataEntry> TimePatternCollection
        {
            get
            {
                // Created on first read and labelled for the current Type.
                if (this._timePatternCollection == null)
                {
                    this._timePatternCollection = new ObservableCollection<TimePatternDataEntry>();

                    this._timePatternCollection = PopulateTimePatternCollection(this._timePatternCollection, this.Type);
                }
                return this._timePatternCollection;
            }
            set
            {
                this.SetModified(this, "TimePatternCollection", this._timePatternCollection, value);
                // Stores the given list without relabelling it to match Type.
                this._timePatternCollection = value;
                this.OnPropertyChanged("TimePatternCollection");
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Initializes a new instance of the <see cref="TimePattern"/> class.
        /// </summary>
        public TimePattern()
            : base()
        { }

        /// <summary>
        /// Matches by exact name within the scenario, and a new pattern is added with the default
        /// Type. On an exception the error is logged and whatever was found or created so far is
        /// returned, possibly null.
        /// </summary>
        public static TimePattern GetOrCreate(string name, ScenarioSWMM scenario)
        {
            TimePattern timePattern = null;
            try
            {
                timePattern = scenario.TimePatterns.Where(item => item.Name == name).FirstOrDefault();

                if (timePattern == null)
                {
                    timePattern = new TimePattern { Name = name };
                    scenario.TimePatterns.Add(timePattern);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return timePattern;
        }

        /// <summary>
        /// Populates the time pattern collection.
        /// </summary>
        public static ObservableCollection<TimePatternDataEntry> PopulateTimePatternCollection(ObservableCollection<TimePatternDataEntry> collection, TimePatternType type)
        {
            // For Monthly, Daily, or any other type (treated as hourly), the collection is
            // returned untouched if its first label already matches. Otherwise it is cleared and
            // refilled in place, so the returned instance is the one passed in unless that was
            // null. Values that are not default are carried over by index: Monthly to Daily puts
            // January's value on Sun and drops the last five months. Daily to hourly keeps the 7
            // values on 12 AM to 6 AM and leaves the other 17 at their defaults.
            string[] labels;
            TimePatternDataEntry[] previousEntries;

            if (collection == null)
            {
                collection = new ObservableCollection<TimePatternDataEntry>();
            }
            // Sized to the current count, so the copy below fits exactly.
            previousEntries = new TimePatternDataEntry[collection.Count];

            switch (type)
            {
                case TimePatternType.Monthly:
                    if (collection.Count > 0 && collection[0].Label == "Jan") return collection;
                    labels = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
                    break;
                case TimePatternType.Daily:
                    if (collection.Count > 0 && collection[0].Label == "Sun") return collection;
                    labels = new string[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
                    break;
                default://hourly
                    if (collection.Count > 0 && collection[0].Label == "12 AM") return collection;
                    labels = new string[] { "12 AM", "1 AM", "2 AM", "3 AM", "4 AM", "5 AM", "6 AM", "7 AM", "8 AM", "9 AM", "10 AM", "11 AM", "12 PM", "1 PM", "2 PM", "3 PM", "4 PM", "5 PM", "6 PM", "7 PM", "8 PM", "9 PM", "10 PM", "11 PM" };
                    break;
            }

            //save the values in case the user has already entered them
            collection.CopyTo(previousEntries, 0);
            collection.Clear();

            TimePatternDataEntry entry;
            for (int i = 0; i < labels.Length; i++)
            {
                entry = new TimePatternDataEntry { Label = labels[i] };
                // Entries still marked as default are not carried over, so the new entry keeps its
                // own default.
                if (i < previousEntries.Length && !previousEntries[i].IsDefaultValue) entry.Value = previousEntries[i].Value;
                collection.Add(entry);
            }
            return collection;
        }

        /// <summary>
        /// Populates the properties the specified parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public void PopulateProperties(string[] parameters)
        {
            TimePatternType type;
            int position = 1;
            int surrLabelPosition = 0;

            try
            {
                // Index 0 is not read. If index 1 names a type (case-insensitively; Enum.TryParse
                // also accepts integer text), the type is set and values begin at index 2.
                // Otherwise every remaining token is a value, as on a continuation line.
                if (Enum.TryParse(parameters[1], true, out type))
                {
                    this.Type = type;
                    position = 2;
                }

                //find the first position to start adding the set value
                for (int i = 0; i < this.TimePatternCollection.Count; i++)
                {
                    // Finds the first slot still at its default, so values from a later line
                    // continue after those set earlier. If no slot is at its default, filling
                    // starts again at 0.
                    if (this.TimePatternCollection[i].IsDefaultValue)
                    {
                        surrLabelPosition = i;
                        break;
                    }
                }

                for (int i = position; i < parameters.Length; i++)//go in order of whats entered into the INP file
                {
                    // Values are parsed with the current culture. More values than slots throws,
                    // and the values written before that point remain.
                    this.TimePatternCollection[surrLabelPosition++].Value = Convert.ToDouble(parameters[i]);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion
    }
}
