/*
 * Holds a land use's street sweeping settings and its per-pollutant buildup and washoff
 * parameters, shown in a property grid through two pollutant selectors. BuildupPollutant and
 * WashoffPollutant pick which entry of BuildUpCollection or WashoffCollection the flat Buildup and
 * Washoff properties reach. They do so through GetLandUseBuildUp and GetLandUseWashoff, which
 * match on pollutant id and add an entry only on writes. The Populate methods fill the object from
 * split text records, setting a selector before its dependent values. GetPropertiesAndBrowsables
 * decides which dependent properties to show, and RemoveExtraEntries drops entries whose pollutant
 * has left the scenario.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using Pri.LongPath;
using ThirdParty.Logger;
using VO3.BusinessObjects.CustomEditors;

namespace VO3.BusinessObjects.SWMM.Quality
{
    /// <summary>
    /// Land Use Class
    /// </summary>
    [DataContract]
    public class LandUse : BaseQuality
    {
        public LandUse()
        {
        }

        #region Street Sweeping
        
        /// <summary>
        /// The DataMember carries no Name, so the field is serialized under its own name,
        /// _interval, not under the property name.
        /// </summary>
        [DataMember]
        private double _interval;
        /// <summary>
        /// Interval
        /// </summary>
        /// <value>The street sweeping interval.</value>
        [Category("Street Sweeping")]
        [DisplayName("Interval")]
        [Description("Days between street sweeping within the land use (0 for no sweeping)")]
        [PropertyOrder(1)]
        public double StreetSweepingInterval
        {
            get { return _interval; }
            set
            {
                // SetModified receives the old value, so it must run before the assignment, which
                // overwrites that value. No equality check guards this setter, so assigning the
                // same number still calls SetModified and raises the notification.
                SetModified(this, "StreetSweepingInterval", _interval, value );
                _interval = value;
                OnPropertyChanged("StreetSweepingInterval");
            }
        }

        [DataMember]
        private double _availability;
        /// <summary>
        /// Availability
        /// </summary>
        /// <value>The street sweeping availability.</value>
        [Category("Street Sweeping")]
        [DisplayName("Availability")]
        [Description("Fraction of the buildup of all pollutants that is available for removal by sweeping")]
        [PropertyOrder(2)]
        public double StreetSweepingAvailability
        {
            get { return _availability; }
            set
            {
                SetModified(this, "StreetSweepingAvailability", _availability, value);
                _availability = value;
                OnPropertyChanged("StreetSweepingAvailability");
            }
        }

        /// <summary>
        /// Backs LastSwept, a day count measured at the start of the simulation, and is serialized
        /// under the field name _last.
        /// </summary>
        [DataMember]
        private double _last;
        /// <summary>
        /// Last Swept
        /// </summary>
        /// <value>The street sweeping last.</value>
        [Category("Street Sweeping")]
        [DisplayName("Last Swept")]
        [Description("Number of days since last swept at the start of the simulation")]
        [PropertyOrder(3)]
        public double LastSwept
        {
            get { return _last; }
            set
            {
                SetModified(this, "LastSwept", _last, value);
                _last = value;
                OnPropertyChanged("LastSwept");
            }
        }
        #endregion

        #region Buildup
        
        /// <summary>
        /// Holds one LandUseBuildUp per pollutant that has had a buildup value written. The grid
        /// hides the list and reaches it only through the flat Buildup properties below.
        /// </summary>
        [DataMember]
        private List<LandUseBuildUp> _buildUpCollection;
        /// <summary>
        /// Gets the build up collection.
        /// </summary>
        /// <value>The build up collection.</value>
        [Browsable(false)]
        public List<LandUseBuildUp> BuildUpCollection
        {
            // Created on first read, so callers never get null, even when the field was left null.
            get { return _buildUpCollection ?? (_buildUpCollection = new List<LandUseBuildUp>()); }
        }

        /// <summary>
        /// The selection is not a DataMember, so it is not part of the serialized state. Until it
        /// is set, every dependent Buildup property returns its default and ignores writes.
        /// </summary>
        private Pollutant _buildUpPollutant;
        /// <summary>
        /// Pollutant
        /// </summary>
        /// <value>The current buildup pollutant.</value>
        [Category("Buildup")]
        [DisplayName("Pollutant")]
        [Description("Pollutant whose buildup properties are being edited")]
        [ComboBoxEdit("Pollutants", false)]
        [PropertyOrder(0)]
        public Pollutant BuildupPollutant
        {
            get { return _buildUpPollutant; }
            set
            {
                // Reassigning the same pollutant returns here and raises nothing.
                if (_buildUpPollutant == value) return;
                _buildUpPollutant = value;
                // Every Buildup property derives its value from the selected pollutant, so each is
                // announced as changed to make the grid reread the values of the newly chosen
                // entry.
                OnPropertyChanged("BuildupPollutant");
                OnPropertyChanged("BuildupFunction");
                OnPropertyChanged("MaxBuildup");
                OnPropertyChanged("RateConstant");
                OnPropertyChanged("PowerSatConstant");
                OnPropertyChanged("Normalizer");
                OnPropertyChanged("ScalingFactor");
                OnPropertyChanged("TimeSeries");
            }
        }
        /// <summary>
        /// Function
        /// </summary>
        /// <value>The current buildup function.</value>
        [Category("Buildup")]
        [DisplayName("Function")]
        [Description("Buildup function: POW = power, EXP = exponential, SAT = satuation, EXT = external time series")]
        [PropertyOrder(1)]
        public BuildupFunction BuildupFunction
        {
            get
            {
                // Reading never creates an entry. With no selected pollutant or no entry yet, the
                // getter falls back to NONE.
                LandUseBuildUp currentEntry = GetLandUseBuildUp();
                return currentEntry != null ? currentEntry.BuildupFunction : BuildupFunction.NONE;
            }
            set
            {
                // Passing true makes GetLandUseBuildUp add an entry for the selected pollutant
                // before the comparison, so even an unchanged value leaves an entry behind. With
                // no pollutant selected, the write is dropped without notice.
                LandUseBuildUp currentEntry = GetLandUseBuildUp(true);
                if (currentEntry == null || currentEntry.BuildupFunction == value) return;
                currentEntry.BuildupFunction = value;
                OnPropertyChanged("BuildupFunction");
            }
        }
        
        /// <summary>
        /// Max Buildup
        /// </summary>
        /// <value>The current buildup max.</value>
        [Category("Buildup")]
        [DisplayName("Max. Buildup")]
        [PropertyUnits("kg", "lbs", 2.20462262, 3)]
        [Description("Maximum possible buildup (kg or lbs  per unit of normalizer variable)")]
        [PropertyOrder(2)]
        public double MaxBuildup
        {
            get
            {
                LandUseBuildUp currentEntry = GetLandUseBuildUp();
                // Returns 0 when the selected pollutant has no entry, which a reader cannot tell
                // apart from a stored 0.
                return currentEntry != null ? currentEntry.MaxBuildup : 0;
            }
            set
            {
                LandUseBuildUp currentEntry = GetLandUseBuildUp(true);
                // The doubles are compared with ==, so only an exactly equal value skips the
                // notification. By then the entry has already been created.
                if (currentEntry == null || currentEntry.MaxBuildup == value) return;
                currentEntry.MaxBuildup = value;
                OnPropertyChanged("MaxBuildup");
            }
        }
        
        /// <summary>
        /// Rate Constant
        /// </summary>
        /// <value>The current buildup rate constant.</value>
        [Category("Buildup")]
        [DisplayName("Rate Constant")]
        [PropertyUnits("kg", "lbs", 2.20462262, 3)]
        [Description("Rate constant of buildup function (kg or lbs per normailzer per day for power buildup or 1/days for exponential buildup)")]
        [PropertyOrder(3)]
        public double RateConstant
        {
            get
            {
                LandUseBuildUp currentEntry = GetLandUseBuildUp();
                // As with MaxBuildup, a missing entry reads as 0.
                return currentEntry != null ? currentEntry.RateConstant : 0;
            }
            set
            {
                // Writing creates the entry for the selected pollutant if needed, even when the
                // value then proves unchanged.
                LandUseBuildUp currentEntry = GetLandUseBuildUp(true);
                if (currentEntry == null || currentEntry.RateConstant == value) return;
                currentEntry.RateConstant = value;
                OnPropertyChanged("RateConstant");
            }
        }

        /// <summary>
        /// Power/Sat Constant
        /// </summary>
        /// <value>The power sat constant.</value>
        [Category("Buildup")]
        [DisplayName("Power/Sat. Constant")]
        [Description("Time exponent for power buildup or half saturation constant (days) for saturation buildup")]
        [PropertyOrder(4)]
        public double PowerSatConstant
        {
            get
            {
                LandUseBuildUp currentEntry = GetLandUseBuildUp();
                // A missing entry reads as 0.
                return currentEntry != null ? currentEntry.PowerSatConstant : 0;
            }
            set
            {
                // Same create-then-compare order as the other Buildup setters.
                LandUseBuildUp currentEntry = GetLandUseBuildUp(true);
                if (currentEntry == null || currentEntry.PowerSatConstant == value) return;
                currentEntry.PowerSatConstant = value;
                OnPropertyChanged("PowerSatConstant");
            }
        }

        /// <summary>
        /// Normalizer
        /// </summary>
        /// <value>The build up normalizer.</value>
        [Category("Buildup")]
        [DisplayName("Normalizer")]
        [PropertyUnits("m^2", "hectares", 0.0001, 3)]
        [Description("Subcatchment variable to which buildup is normalized: area (m^2 or hectares) or curb length (any units)")]
        [PropertyOrder(5)]
        public BuildupNormalizer Normalizer
        {
            get
            {
                LandUseBuildUp currentEntry = GetLandUseBuildUp();
                // Falls back to AREA when there is no entry. A newly created entry instead holds
                // the enum's zero value, which need not be AREA.
                return currentEntry != null ? currentEntry.Normalizer : BuildupNormalizer.AREA;
            }
            set
            {
                // The entry is created before the comparison, so a first write of the zero-valued
                // member still adds an entry but raises no notification.
                LandUseBuildUp currentEntry = GetLandUseBuildUp(true);
                if (currentEntry == null || currentEntry.Normalizer == value) return;
                currentEntry.Normalizer = value;
                OnPropertyChanged("Normalizer");
            }
        }

        /// <summary>
        /// Scaling Factor
        /// </summary>
        /// <value>The build up scaling factor.</value>
        [Category("Buildup")]
        [DisplayName("Scaling Factor")]
        [Description("")]
        [PropertyOrder(6)]
        public double ScalingFactor
        {
            get
            {
                LandUseBuildUp currentEntry = GetLandUseBuildUp();
                // A missing entry reads as 0, and a new entry also starts at 0.
                return currentEntry != null ? currentEntry.ScalingFactor : 0;
            }
            set
            {
                LandUseBuildUp currentEntry = GetLandUseBuildUp(true);
                if (currentEntry == null || currentEntry.ScalingFactor == value) return;
                currentEntry.ScalingFactor = value;
                OnPropertyChanged("ScalingFactor");
            }
        }

        /// <summary>
        /// Time Series
        /// </summary>
        /// <value>The build up time series.</value>
        [Category("Buildup")]
        [DisplayName("Time Series")]
        [Description("")]
        [PropertyOrder(7)]
        [ComboBoxEdit("TimeSeries", false)]
        public TimeSeries TimeSeries
        {
            get
            {
                LandUseBuildUp currentEntry = GetLandUseBuildUp();
                // The entry keeps only the series id. Each read resolves the object against the
                // owning scenario's TimeSeries list, and that scenario must be a ScenarioSWMM.
                ScenarioSWMM scenario = Scenario as ScenarioSWMM;
                // Returns null when there is no entry or no ScenarioSWMM, and the lookup below
                // also yields null when no series has the stored id.
                if (currentEntry == null || scenario == null) return null;
                return scenario.TimeSeries.Where(item => item.Id == currentEntry.TimeSeriesId).FirstOrDefault();
            }
            set
            {
                // Clearing the series stores Guid.Empty, so the getter then finds no match unless
                // a series carries that id.
                Guid timeSeriesId = value == null ? Guid.Empty : value.Id;
                // The entry is created before the id comparison, so clearing a series on a
                // pollutant without an entry still adds one.
                LandUseBuildUp currentEntry = GetLandUseBuildUp(true);
                if (currentEntry == null || currentEntry.TimeSeriesId == timeSeriesId) return;
                currentEntry.TimeSeriesId = timeSeriesId;
                OnPropertyChanged("TimeSeries");
            }
        }
        #endregion

        #region Washoff

        /// <summary>
        /// Washoff counterpart of BuildUpCollection: one LandUseWashoff per pollutant that has had
        /// a washoff value written.
        /// </summary>
        [DataMember]
        private List<LandUseWashoff> _washoffCollection;
        /// <summary>
        /// Gets the wash off collection.
        /// </summary>
        /// <value>The wash off collection.</value>
        [Browsable(false)]
        public List<LandUseWashoff> WashoffCollection
        {
            // Created on first read, so the getter never returns null.
            get { return _washoffCollection ?? (_washoffCollection = new List<LandUseWashoff>()); }
        }
        
        /// <summary>
        /// Not a DataMember, so the washoff selection is not serialized, and the dependent Washoff
        /// properties read defaults until it is set.
        /// </summary>
        private Pollutant _washOffPollutant;
        /// <summary>
        /// Pollutant
        /// </summary>
        /// <value>The current washoff pollutant.</value>
        [Category("Washoff")]
        [DisplayName("Pollutant")]
        [Description("Pollutant whose buildup properties are being edited")]
        [ComboBoxEdit("Pollutants", false)]
        [PropertyOrder(0)]
        public Pollutant WashoffPollutant
        {
            get { return _washOffPollutant; }
            set
            {
                // Reselecting the same pollutant raises nothing.
                if (_washOffPollutant == value) return;
                _washOffPollutant = value;
                // Each Washoff property reads through the selected pollutant's entry, so all of
                // them are announced as changed to refresh the grid.
                OnPropertyChanged("WashoffPollutant");
                OnPropertyChanged("WashoffFunction");
                OnPropertyChanged("Coefficient");
                OnPropertyChanged("Exponent");
                OnPropertyChanged("CleaningEfficiency");
                OnPropertyChanged("BMPEfficiency");
            }
        }

        /// <summary>
        /// Function
        /// </summary>
        /// <value>The current washoff function.</value>
        [Category("Washoff")]
        [DisplayName("Function")]
        [Description("Washoff function: EXP = exponential, PC = rating curve, EMC = event mean concentration")]
        [PropertyOrder(1)]
        public WashoffFunction WashoffFunction
        {
            get
            {
                // Falls back to NONE when no entry exists, although a newly created entry starts
                // as EMC.
                LandUseWashoff currentEntry = GetLandUseWashoff();
                return currentEntry != null ? currentEntry.WashoffFunction : WashoffFunction.NONE;
            }
            set
            {
                // Writing creates an entry first, so even an unchanged value adds one for the
                // selected pollutant.
                LandUseWashoff currentEntry = GetLandUseWashoff(true);
                if (currentEntry == null || currentEntry.WashoffFunction == value) return;
                currentEntry.WashoffFunction = value;
                OnPropertyChanged("WashoffFunction");
            }
        }

        /// <summary>
        /// Coefficient
        /// </summary>
        /// <value>The coefficient.</value>
        [Category("Washoff")]
        [DisplayName("Coefficient")]
        [Description("Washoff coefficient or Event Mean Concentration (EMC)")]
        [PropertyOrder(2)]
        public double Coefficient
        {
            get
            {
                LandUseWashoff currentEntry = GetLandUseWashoff();
                // A missing entry reads as 0.
                return currentEntry != null ? currentEntry.Coefficient : 0;
            }
            set
            {
                // Same create-then-compare order as the other Washoff setters.
                LandUseWashoff currentEntry = GetLandUseWashoff(true);
                if (currentEntry == null || currentEntry.Coefficient == value) return;
                currentEntry.Coefficient = value;
                OnPropertyChanged("Coefficient");
            }
        }

        /// <summary>
        /// Exponent
        /// </summary>
        /// <value>The exponent.</value>
        [Category("Washoff")]
        [DisplayName("Exponent")]
        [Description("Runoff exponent in washoff function")]
        [PropertyOrder(3)]
        public double Exponent
        {
            get
            {
                LandUseWashoff currentEntry = GetLandUseWashoff();
                return currentEntry != null ? currentEntry.Exponent : 0;
            }
            set
            {
                // Writes are ignored while no washoff pollutant is selected.
                LandUseWashoff currentEntry = GetLandUseWashoff(true);
                if (currentEntry == null || currentEntry.Exponent == value) return;
                currentEntry.Exponent = value;
                OnPropertyChanged("Exponent");
            }
        }

        /// <summary>
        /// Cleaning Effic.
        /// </summary>
        /// <value>The cleaning efficiency.</value>
        [Category("Washoff")]
        [DisplayName("Cleaning Effic.")]
        [Description("Street cleaning removal efficiency (percent) for the pollutant")]
        [PropertyOrder(4)]
        public double CleaningEfficiency
        {
            get
            {
                LandUseWashoff currentEntry = GetLandUseWashoff();
                // Per the description this is a percent, stored as written with no range check.
                return currentEntry != null ? currentEntry.CleaningEfficiency : 0;
            }
            set
            {
                LandUseWashoff currentEntry = GetLandUseWashoff(true);
                if (currentEntry == null || currentEntry.CleaningEfficiency == value) return;
                currentEntry.CleaningEfficiency = value;
                OnPropertyChanged("CleaningEfficiency");
            }
        }

        /// <summary>
        /// BMP Effic.
        /// </summary>
        /// <value>The BMP efficiency.</value>
        [Category("Washoff")]
        [DisplayName("BMP Effic.")]
        [Description("Remove efficiency (percent) associated with any Best Management Practice utilized")]
        [PropertyOrder(5)]
        public double BMPEfficiency
        {
            get
            {
                LandUseWashoff currentEntry = GetLandUseWashoff();
                return currentEntry != null ? currentEntry.BMPEfficiency : 0;
            }
            set
            {
                // Stored as written, with no range check.
                LandUseWashoff currentEntry = GetLandUseWashoff(true);
                if (currentEntry == null || currentEntry.BMPEfficiency == value) return;
                currentEntry.BMPEfficiency = value;
                OnPropertyChanged("BMPEfficiency");
            }
        }
        #endregion

        /// <summary>
        /// Reads a land use record in which index 0 is the name and up to three following values
        /// fill interval, availability and last swept, in that order. Each value is read only if
        /// present, so a shorter record keeps the current values of the rest. For example,
        /// {"A","7"} sets Name to A and the interval to 7, and leaves the other two untouched. The
        /// scenario argument is not used.
        /// </summary>
        public override void PopulateProperties(string[] parameters, ScenarioSWMM scenario)
        {
            // Name
            int i = 0;
            try
            {
                Name = parameters[i++];
                if (parameters.Length > i) StreetSweepingInterval = Convert.ToDouble(parameters[i++]);
                if (parameters.Length > i) StreetSweepingAvailability = Convert.ToDouble(parameters[i++]);
                if (parameters.Length > i) LastSwept = Convert.ToDouble(parameters[i++]);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Reads a buildup record from index 1 onward: pollutant, function, max buildup, rate
        /// constant, power/sat constant and normalizer. Index 0 is not read. The pollutant is set
        /// first because every later setter writes to the selected pollutant's entry, and that
        /// pollutant stays selected afterwards.
        /// </summary>
        public void PopulateBuildup(string[] parameters, ScenarioSWMM scenario)
        {
            try
            {   // Pollutant;BuildupFunction;MaxBuildup;RateConstant;PowerSatConstant;Normalizer
                // If GetOrCreate returns anything other than a Pollutant, the cast yields null and
                // the following setters change nothing.
                BuildupPollutant = GetOrCreate(parameters[1], typeof(Pollutant), scenario) as Pollutant;
                // This Enum.Parse is case-sensitive, unlike the washoff one, so a name that
                // differs from its member only in case throws. The exception is logged and the
                // remaining fields are skipped.
                BuildupFunction = (BuildupFunction)Enum.Parse(typeof(BuildupFunction), parameters[2]);
                MaxBuildup = Convert.ToDouble(parameters[3]);
                RateConstant = Convert.ToDouble(parameters[4]);
                PowerSatConstant = Convert.ToDouble(parameters[5]);
                Normalizer = (BuildupNormalizer)Enum.Parse(typeof(BuildupNormalizer), parameters[6]);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Reads a washoff record from index 1 onward: pollutant, function, coefficient, exponent,
        /// cleaning efficiency and BMP efficiency. Index 0 is not read. Setting WashoffPollutant
        /// first routes the later setters to that pollutant's entry and leaves it selected.
        /// </summary>
        public void PopulateWashoff(string[] parameters, ScenarioSWMM scenario)
        {
            try
            {   // Pollutant;WashoffFunction;Coeff;Exp;CleaningEffic;BMPEffic
                WashoffPollutant = GetOrCreate(parameters[1], typeof(Pollutant), scenario) as Pollutant;
                // The parse ignores case, so "emc" and "EMC" both match.
                WashoffFunction = (WashoffFunction)Enum.Parse(typeof(WashoffFunction), parameters[2], true);
                Coefficient = Convert.ToDouble(parameters[3]);
                Exponent = Convert.ToDouble(parameters[4]);
                CleaningEfficiency = Convert.ToDouble(parameters[5]);
                BMPEfficiency = Convert.ToDouble(parameters[6]);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Maps each dependent property name to whether it should be shown. Buildup names require a
        /// selected buildup pollutant, and the function then splits them: EXT shows ScalingFactor
        /// and TimeSeries and hides RateConstant and PowerSatConstant, while any other function
        /// does the reverse. For example, with a pollutant selected and the function POW,
        /// RateConstant maps to true and TimeSeries to false. With no pollutant selected, every
        /// buildup name maps to false. Washoff names depend only on a selected washoff pollutant.
        /// </summary>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            var propertiesAndBrowsable = new Dictionary<string, bool>();
            bool buildupIsEnabled = BuildupPollutant != null;
            bool washoffIsEnabled = WashoffPollutant != null;

            // Dictionary.Add throws on a repeated key, so each property name may be added only
            // once.
            propertiesAndBrowsable.Add(GetPropertyName(() => BuildupFunction), buildupIsEnabled);
            propertiesAndBrowsable.Add(GetPropertyName(() => MaxBuildup), buildupIsEnabled);
            // BuildupFunction here goes through the getter, so it reads the selected pollutant's
            // entry, or NONE when there is none.
            propertiesAndBrowsable.Add(GetPropertyName(() => RateConstant), buildupIsEnabled && BuildupFunction != BuildupFunction.EXT);
            propertiesAndBrowsable.Add(GetPropertyName(() => PowerSatConstant), buildupIsEnabled && BuildupFunction != BuildupFunction.EXT);
            propertiesAndBrowsable.Add(GetPropertyName(() => ScalingFactor), buildupIsEnabled && BuildupFunction == BuildupFunction.EXT);
            propertiesAndBrowsable.Add(GetPropertyName(() => TimeSeries), buildupIsEnabled && BuildupFunction == BuildupFunction.EXT);
            propertiesAndBrowsable.Add(GetPropertyName(() => Normalizer), buildupIsEnabled);

            propertiesAndBrowsable.Add(GetPropertyName(() => WashoffFunction), washoffIsEnabled);
            propertiesAndBrowsable.Add(GetPropertyName(() => Coefficient), washoffIsEnabled);
            propertiesAndBrowsable.Add(GetPropertyName(() => Exponent), washoffIsEnabled);
            propertiesAndBrowsable.Add(GetPropertyName(() => CleaningEfficiency), washoffIsEnabled);
            propertiesAndBrowsable.Add(GetPropertyName(() => BMPEfficiency), washoffIsEnabled);

            return propertiesAndBrowsable;
        }

        public override string ToString()
        {
            // The land use appears as its Name wherever it is turned into text.
            return Name;
        }

        /// <summary>
        /// Gets the land use build up for the current pollutant.
        /// </summary>
        /// <param name="createEntry">if set to <c>true</c> [create entry].</param>
        /// <returns>Returns the LandUseBuildUp currently selected for the land use</returns>
        private LandUseBuildUp GetLandUseBuildUp(bool createEntry = false)
        {
            // With no selected pollutant there is no id to match, so readers and writers both get
            // null.
            if (BuildupPollutant == null) return null;
            // Matches on pollutant id. Entries added here are unique per id, and if the list ever
            // holds several for one id, the first wins.
            LandUseBuildUp currentEntry = BuildUpCollection.Where(item => item.PollutantId == BuildupPollutant.Id).FirstOrDefault();
            // Only setters pass createEntry, so reading never grows the collection. The new entry
            // starts with field defaults and is added before being returned.
            if (createEntry && currentEntry == null)
            {
                BuildUpCollection.Add(currentEntry = new LandUseBuildUp
                                                     {
                                                         PollutantId = BuildupPollutant.Id
                                                     });
            }
            return currentEntry;
        }
        /// <summary>
        /// Gets the land use wash off for the current pollutant.
        /// </summary>
        /// <param name="createEntry">if set to <c>true</c> [create entry].</param>
        /// <returns>Returns the LandUseWashoff currently selected for the land use</returns>
        private LandUseWashoff GetLandUseWashoff(bool createEntry = false)
        {
            // With no washoff pollutant selected, there is nothing to key on.
            if (WashoffPollutant == null) return null;
            // Matches on pollutant id, taking the first match.
            LandUseWashoff currentEntry = WashoffCollection.Where(item => item.PollutantId == WashoffPollutant.Id).FirstOrDefault();
            // Only writers create an entry, which then starts with the EMC function and zeroed
            // numbers.
            if (createEntry && currentEntry == null)
            {
                WashoffCollection.Add(currentEntry = new LandUseWashoff
                                                     {
                                                         PollutantId = WashoffPollutant.Id
                                                     });
            }
            return currentEntry;
        }
        
        /// <summary>
        /// Removes the extra entries: extra land use landuse buildup or landuse washoff items which have no corresponding pollutant.
        /// </summary>
        public void RemoveExtraEntries()
        {
            // Returns when no scenario is attached. Otherwise each collection drops every entry
            // whose pollutant id matches no pollutant of the scenario, including an entry for a
            // pollutant still selected here.
            if (Scenario == null) return;
            BuildUpCollection.RemoveAll(item => item.IsEmpty(Scenario as ScenarioSWMM));
            WashoffCollection.RemoveAll(item => item.IsEmpty(Scenario as ScenarioSWMM));
        }
    }
}
