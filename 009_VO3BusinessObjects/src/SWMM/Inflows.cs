/*
 * Edits the inflow settings of one SWMM node in a property grid. Direct and dry-weather inflows
 * are lists of entries keyed by pollutant Id, and a unit hydrograph reference and a sewershed area
 * are kept beside them. DirectPollutant and DryWeatherPollutant choose which entry the flat grid
 * properties read and write, through GetDirectInflow and GetDryWeatherInflow. Getters never add
 * entries, but setters create the selected entry on its first write. Pattern, series and
 * hydrograph references are stored as Ids and looked up in Scenario. The Has* checks feed
 * ToString, and RemoveExtraEntries drops orphaned entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.SWMM.Hydrology;
using VO3.BusinessObjects.SWMM.Quality;

namespace VO3.BusinessObjects.SWMM {
    /// <summary>
    /// Only the two entry lists, the unit hydrograph Id and the sewershed area are DataMembers.
    /// After loading, the pollutant selections and the cached hydrograph object are null, and Id
    /// lookups return nothing until Scenario is assigned.
    /// </summary>
    [DataContract]
    public class Inflows:VALRENOObject {

        #region Root Properties

        /// <summary>
        /// This is the shared lookup source for every Id-based property and for the Has* checks.
        /// While it is null, those resolve to null, Guid.Empty or false.
        /// </summary>
        [Browsable(false)]
        public ScenarioSWMM Scenario {
            get;
            set;
        }

        [DisplayName("Constituent")]
        [Description("Selects the constituent")]
        [Category("Direct")]
        [PropertyOrder(1)]
        [VO3.BusinessObjects.CustomEditors.ComboBoxEdit("Pollutants", true, true, "FLOW")]
        public Pollutant DirectPollutant {
            get { return _directPollutant; }
            // Changing the selection changes which entry every Direct property reads, so all of
            // them raise change notifications, although only the selection field is written. No
            // entry is created here.
            set {
                _directPollutant = value;
                OnPropertyChanged("DirectPollutant");
                OnPropertyChanged("Baseline");
                OnPropertyChanged("BaselinePattern");
                OnPropertyChanged("TimeSeries");
                OnPropertyChanged("ScaleFactor");
                OnPropertyChanged("InflowType");
                OnPropertyChanged("ConversionFactor");
            }
        }
        private Pollutant _directPollutant;

        [Browsable(false)]
        public List<DirectInflow> DirectInflowCollection {
            // The list is created lazily, so the field is never null when read, even when it was
            // not set on a new or loaded object.
            get { return _directInflowCollection = _directInflowCollection ?? new List<DirectInflow>(); }
        }
        [DataMember]
        private List<DirectInflow> _directInflowCollection;


        [DisplayName("Baseline")]
        [Description("Specifies the value of the constant baseline component of the constituent's inflow")]
        [Category("Direct")]
        [PropertyOrder(2)]
        public double Baseline {
            // This reads 0.0 when the selected pollutant has no entry yet.
            get {
                DirectInflow entry = GetDirectInflow();
                return entry == null ? 0.0 : entry.Baseline;
            }
            set {
                // The entry is created before the comparison. Writing an unchanged value, such as
                // 0.0, for a pollutant with no entry still adds an entry, holding Baseline 0.0,
                // and raises no notification. IsValid counts such an entry as holding no data.
                DirectInflow entry = GetDirectInflow(createEntry:true);
                if(entry != null && entry.Baseline != value) {
                    entry.Baseline = value;
                    OnPropertyChanged("Baseline");
                }
            }
        }

        [DisplayName("Baseline Pattern")]
        [Description("An optional time pattern whose factors adjust the baseline inflow")]
        [Category("Direct")]
        [PropertyOrder(4)]
        [VO3.BusinessObjects.CustomEditors.ComboBoxEdit("TimePatterns", true, true, "")]
        public TimePattern BaselinePattern {
            // The pattern is looked up by the Id stored in the entry. Guid.Empty, or an Id no
            // longer in Scenario.TimePatterns, yields null.
            get {
                DirectInflow currentEntry = GetDirectInflow();
                if(currentEntry == null || Scenario == null) { return null; }
                return Scenario
                    .TimePatterns
                    .Where(item => item.Id == currentEntry.BaselinePatternId)
                    .FirstOrDefault();
            }
            set {
                // Clearing the selection stores Guid.Empty, which is also the value a new entry
                // starts with.
                Guid id = value == null ? Guid.Empty : value.Id;
                DirectInflow entry = GetDirectInflow(createEntry: true);
                if(entry != null && entry.BaselinePatternId != id) {
                    entry.BaselinePatternId = id;
                    OnPropertyChanged("BaselinePattern");
                }
            }
        }

        [DisplayName("Time Series")]
        [Description("Rainfall time series")]
        [Category("Direct")]
        [VO3.BusinessObjects.CustomEditors.ComboBoxEdit("TimeSeries", true, true, "")]
        [PropertyOrder(6)]
        public TimeSeries TimeSeries {
            get {
                DirectInflow currentEntry = GetDirectInflow();
                if(currentEntry == null || Scenario == null) { return null; }
                return Scenario
                    .TimeSeries
                    .Where(item => item.Id == currentEntry.TimeSeriesId)
                    .FirstOrDefault();
            }
            set {
                // A non-empty series Id here is enough for IsValid to accept the entry, even when
                // Baseline is 0.0.
                Guid id = value == null ? Guid.Empty : value.Id;
                DirectInflow entry = GetDirectInflow(createEntry: true);
                if(entry != null && entry.TimeSeriesId != id) {
                    entry.TimeSeriesId = id;
                    OnPropertyChanged("TimeSeries");
                }
            }
        }

        [Browsable(false)]
        public Guid TimeSeriesId {
            // This returns the stored Id without resolving it. It still reports Guid.Empty while
            // Scenario is null, even if the entry holds an Id.
            get {
                DirectInflow currentEntry = GetDirectInflow();
                if(currentEntry == null || Scenario == null) { return Guid.Empty; }
                return currentEntry.TimeSeriesId;
            }
        }

        [DisplayName("Scale Factor")]
        [Description("A multiplier used to adjust the values of the constituent's inflow time series")]
        [Category("Direct")]
        [PropertyOrder(7)]
        public double ScaleFactor {
            get {
                // With no entry this reads 0.0, yet a new entry starts with ScaleFactor 1.0. For
                // example, setting Baseline to 5 first creates the entry, after which this reads
                // 1.0.
                DirectInflow entry = GetDirectInflow();
                return entry == null ? 0.0 : entry.ScaleFactor;
            }
            set {
                DirectInflow entry = GetDirectInflow(createEntry: true);
                if(entry != null && entry.ScaleFactor != value) {
                    entry.ScaleFactor = value;
                    OnPropertyChanged("ScaleFactor");
                }
            }
        }

        [DisplayName("Inflow Type")]
        [Description("selects the type of inflow data as being either a CONCENTRATION (mass/volume) or a MASS FLOW RATE (mass/time)")]
        [Category("Direct")]
        [PropertyOrder(8)]
        public InflowType InflowType {
            get {
                DirectInflow entry = GetDirectInflow();
                // With no entry for the selected pollutant, this reports CONCEN.
                return entry == null ? InflowType.CONCEN : entry.InflowType;
            }
            set {
                DirectInflow entry = GetDirectInflow(createEntry: true);
                if(entry != null && entry.InflowType != value) {
                    entry.InflowType = value;
                    OnPropertyChanged("InflowType");
                }
            }
        }

        [DisplayName("Mass Units Conversion Factor")]
        [Description("A numerical factor used to convert the units of pollutant mass flow rate into concentration mass units per second")]
        [Category("Direct")]
        [PropertyOrder(9)]
        public double ConversionFactor {
            get {
                DirectInflow entry = GetDirectInflow();
                return entry == null ? 0.0 : entry.ConversionFactor;
            }
            set {
                DirectInflow entry = GetDirectInflow(createEntry: true);
                if(entry != null && entry.ConversionFactor != value) {
                    entry.ConversionFactor = value;
                    OnPropertyChanged("ConversionFactor");
                }
            }
        }

        [DisplayName("Constituent")]
        [Description("constituent (FLOW or one of the project's specified pollutants) whose dry weather inflow will be specified")]
        [Category("Dry Weather")]
        [PropertyOrder(1)]
        [VO3.BusinessObjects.CustomEditors.ComboBoxEdit("Pollutants", true, true, "FLOW")]
        public Pollutant DryWeatherPollutant {
            get { return _dryWeatherPollutant; }
            // This works like DirectPollutant: every Dry Weather property depends on the
            // selection, so each one is announced again. No entry is created here.
            set {
                _dryWeatherPollutant = value;
                OnPropertyChanged("DryWeatherPollutant");
                OnPropertyChanged("FlowAverageValue");
                OnPropertyChanged("PollutantAverageValue");
                OnPropertyChanged("TimePattern1");
                OnPropertyChanged("TimePattern2");
                OnPropertyChanged("TimePattern3");
                OnPropertyChanged("TimePattern4");
            }
        }
        private Pollutant _dryWeatherPollutant;

        [Browsable(false)]
        public List<DryWeatherInflow> DryWeatherInflowCollection {
            // The list is created lazily, like DirectInflowCollection.
            get { return _dryWeatherInflowCollection = _dryWeatherInflowCollection ?? new List<DryWeatherInflow>(); }
        }
        [DataMember]
        private List<DryWeatherInflow> _dryWeatherInflowCollection;

        [DisplayName("Average Value")]
        [Description("Specifies the average value of the dry weather inflow of the constituent")]
        [Category("Dry Weather")]
        [PropertyOrder(2)]
        [PropertyUnitsAttribute("CMS", "CFS", 35.31466621266132, 3)]
        public double FlowAverageValue {
            // This is shown only while no dry-weather pollutant is selected, so it edits the entry
            // keyed by Guid.Empty. GetPropertiesAndBrowsables hides it otherwise.
            get {
                DryWeatherInflow entry = GetDryWeatherInflow();
                return entry == null ? 0.0 : entry.FlowAverageValue;
            }
            set {
                DryWeatherInflow entry = GetDryWeatherInflow(createEntry: true);
                if(entry != null && entry.FlowAverageValue != value) {
                    entry.FlowAverageValue = value;
                    OnPropertyChanged("FlowAverageValue");
                }
            }
        }

        [DisplayName("Average Value [MG/L]")]
        [Description("Specifies the average value of the dry weather inflow of the constituent")]
        [Category("Dry Weather")]
        [PropertyOrder(2)]
        public double PollutantAverageValue {
            // This is shown only while a dry-weather pollutant is selected, so it edits that
            // pollutant's entry.
            get {
                DryWeatherInflow entry = GetDryWeatherInflow();
                return entry == null ? 0.0 : entry.PollutantAverageValue;
            }
            set {
                DryWeatherInflow entry = GetDryWeatherInflow(createEntry: true);
                if(entry != null && entry.PollutantAverageValue != value) {
                    entry.PollutantAverageValue = value;
                    OnPropertyChanged("PollutantAverageValue");
                }
            }
        }

        [DisplayName("Time Pattern 1")]
        [Description("Specifies the names of the time patterns")]
        [Category("Dry Weather")]
        [PropertyOrder(4)]
        [VO3.BusinessObjects.CustomEditors.ComboBoxEdit("TimePatterns", true, true, "")]
        public TimePattern TimePattern1 {
            // The four pattern slots each resolve on their own against Scenario.TimePatterns. A
            // slot left at Guid.Empty reads as null.
            get {
                DryWeatherInflow currentEntry = GetDryWeatherInflow();
                if(currentEntry == null || Scenario == null) { return null; }
                return Scenario
                    .TimePatterns
                    .Where(item => item.Id == currentEntry.TimePatternId1)
                    .FirstOrDefault();
            }
            set {
                Guid id = value == null ? Guid.Empty : value.Id;
                DryWeatherInflow entry = GetDryWeatherInflow(createEntry: true);
                if(entry != null && entry.TimePatternId1 != id) {
                    entry.TimePatternId1 = id;
                    OnPropertyChanged("TimePattern1");
                }
            }
        }

        [DisplayName("Time Pattern 2")]
        [Description("Specifies the names of the time patterns")]
        [Category("Dry Weather")]
        [VO3.BusinessObjects.CustomEditors.ComboBoxEdit("TimePatterns", true, true, "")]
        [PropertyOrder(6)]
        public TimePattern TimePattern2 {
            get {
                DryWeatherInflow currentEntry = GetDryWeatherInflow();
                if(currentEntry == null || Scenario == null) { return null; }
                return Scenario
                    .TimePatterns
                    .Where(item => item.Id == currentEntry.TimePatternId2)
                    .FirstOrDefault();
            }
            set {
                Guid id = value == null ? Guid.Empty : value.Id;
                DryWeatherInflow entry = GetDryWeatherInflow(createEntry: true);
                if(entry != null && entry.TimePatternId2 != id) {
                    entry.TimePatternId2 = id;
                    OnPropertyChanged("TimePattern2");
                }
            }
        }

        [DisplayName("Time Pattern 3")]
        [Description("Specifies the names of the time patterns")]
        [Category("Dry Weather")]
        [VO3.BusinessObjects.CustomEditors.ComboBoxEdit("TimePatterns", true, true, "")]
        [PropertyOrder(8)]
        public TimePattern TimePattern3 {
            get {
                DryWeatherInflow currentEntry = GetDryWeatherInflow();
                if(currentEntry == null || Scenario == null) { return null; }
                return Scenario
                    .TimePatterns
                    .Where(item => item.Id == currentEntry.TimePatternId3)
                    .FirstOrDefault();
            }
            set {
                Guid id = value == null ? Guid.Empty : value.Id;
                DryWeatherInflow entry = GetDryWeatherInflow(createEntry: true);
                if(entry != null && entry.TimePatternId3 != id) {
                    entry.TimePatternId3 = id;
                    OnPropertyChanged("TimePattern3");
                }
            }
        }

        [DisplayName("Time Pattern 4")]
        [Description("Specifies the names of the time patterns")]
        [Category("Dry Weather")]
        [VO3.BusinessObjects.CustomEditors.ComboBoxEdit("TimePatterns", true, true, "")]
        [PropertyOrder(10)]
        public TimePattern TimePattern4 {
            get {
                DryWeatherInflow currentEntry = GetDryWeatherInflow();
                if(currentEntry == null || Scenario == null) { return null; }
                return Scenario
                    .TimePatterns
                    .Where(item => item.Id == currentEntry.TimePatternId4)
                    .FirstOrDefault();
            }
            set {
                Guid id = value == null ? Guid.Empty : value.Id;
                DryWeatherInflow entry = GetDryWeatherInflow(createEntry: true);
                if(entry != null && entry.TimePatternId4 != id) {
                    entry.TimePatternId4 = id;
                    OnPropertyChanged("TimePattern4");
                }
            }
        }

        [DataContract]
        public sealed class DirectInflow {
            [DataMember]
            public Guid PollutantId;
            [DataMember]
            public double Baseline;
            [DataMember]
            public Guid BaselinePatternId;
            [DataMember]
            public Guid TimeSeriesId;
            /// <summary>
            /// This is the only field with a non-default starting value. GetDirectInflow sets only
            /// PollutantId on creation, so the other fields start at zero, Guid.Empty or the enum
            /// default.
            /// </summary>
            [DataMember]
            public double ScaleFactor = 1.0;
            [DataMember]
            public InflowType InflowType;
            [DataMember]
            public double ConversionFactor;
            /// <summary>
            /// Returns true only for an orphaned entry, one whose non-empty pollutant Id is absent
            /// from scenario.Pollutants. The Guid.Empty entry is never empty. The scenario must not
            /// be null.
            /// </summary>
            public bool IsEmpty(ScenarioSWMM scenario) {
                return this.PollutantId != Guid.Empty && scenario.Pollutants.Where(item => item.Id == this.PollutantId).FirstOrDefault() == null;
            }
            /// <summary>
            /// Returns true when the entry holds data: a nonzero baseline or any time series Id.
            /// For example, Baseline 0 with a series set is valid, while Baseline 0 with no series
            /// is not.
            /// </summary>
            public bool IsValid() {
                return this.Baseline != 0.0 || this.TimeSeriesId != Guid.Empty;
            }
        }

        [DataContract]
        public sealed class DryWeatherInflow {
            [DataMember]
            public Guid PollutantId;
            [DataMember]
            public double FlowAverageValue;
            [DataMember]
            public double PollutantAverageValue;
            [DataMember]
            public Guid TimePatternId1;
            [DataMember]
            public Guid TimePatternId2;
            [DataMember]
            public Guid TimePatternId3;
            [DataMember]
            public Guid TimePatternId4;
            public bool IsEmpty(ScenarioSWMM scenario) {
                // This applies the same rule as DirectInflow.IsEmpty, written as a conditional:
                // the Guid.Empty entry is never orphaned.
                return this.PollutantId == Guid.Empty ? false : scenario.Pollutants.Where(item => item.Id == this.PollutantId).FirstOrDefault() == null;
            }
            public bool IsValid() {
                // Returns true when either average is nonzero. Time patterns alone do not make the
                // entry valid.
                return this.FlowAverageValue != 0.0 || this.PollutantAverageValue != 0.0;
            }
        }

        [DisplayName("Unit Hydrograph Group")]
        [Description("")]
        [Category("RDII")]
        [VO3.BusinessObjects.CustomEditors.ComboBoxEdit("UnitHydrographs", true, true, "")]
        [PropertyOrder(1)]
        public UnitHydrograph UnitHydrograph {
            get {
                // Only the Id is serialized, so the object is looked up on the first read after
                // Scenario is set, then cached. If the Id matches nothing, the field stays null
                // and the search repeats on every later read.
                if(Scenario != null && _unitHydrograph == null && _unitHydrographId != Guid.Empty) {
                    _unitHydrograph = Scenario.UnitHydrographs.Where(item => item.Id == _unitHydrographId).FirstOrDefault();
                }
                return _unitHydrograph;
            }
            set {
                // The comparison is by reference, so assigning the same object again raises
                // nothing. Assigning null also clears the stored Id.
                if(_unitHydrograph == value) { return; }
                _unitHydrograph = value;
                _unitHydrographId = _unitHydrograph == null ? Guid.Empty : _unitHydrograph.Id;
                OnPropertyChanged("UnitHydrograph");
            }
        }
        private UnitHydrograph _unitHydrograph;

        [DataMember]
        private Guid _unitHydrographId;

        [DisplayName("Sewershed Area")]
        [Category("RDII")]
        [PropertyUnitsAttribute("ha", "acres", 247.1053810, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(2)]
        public double SewershedArea {
            get { return _sewershedArea; }
            set {
                // SetModified receives both the old and new values, so it must run before the
                // field is overwritten.
                SetModified(this, "SewershedArea", _sewershedArea, value);
                _sewershedArea = value;
                OnPropertyChanged("SewershedArea");
            }
        }
        [DataMember]
        private double _sewershedArea;

        #endregion

        #region Public Methods

        public override VALRENOObject Clone() {
            // Saves State and the cached unit hydrograph, and runs base.Clone with that field
            // null. It then restores the field and gives the clone the reference through its own
            // setter, which also sets the clone's Id. State is reassigned last, so this object's
            // State after the call matches the one before it.
            State state = State;
            UnitHydrograph unit = _unitHydrograph;
            _unitHydrograph = null;
            Inflows clone = (Inflows)base.Clone();
            _unitHydrograph = unit;
            clone.UnitHydrograph = _unitHydrograph;
            State = state;
            return clone;
        }

        public override Dictionary<string, Boolean> GetPropertiesAndBrowsables() {
            // Tells the grid which properties to show. InflowType and ConversionFactor appear only
            // when a direct pollutant is selected. Of the two average values, exactly one appears,
            // depending on whether a dry-weather pollutant is selected.
            Dictionary<String, Boolean> dictionary = new Dictionary<string, bool>();
            Boolean directPollutant = this.DirectPollutant != null;
            Boolean dryWeatherPollutant = this.DryWeatherPollutant != null;
            dictionary.Add(GetPropertyName(() => this.InflowType), directPollutant);
            dictionary.Add(GetPropertyName(() => this.ConversionFactor), directPollutant);
            dictionary.Add(GetPropertyName(() => this.FlowAverageValue), !dryWeatherPollutant);
            dictionary.Add(GetPropertyName(() => this.PollutantAverageValue), dryWeatherPollutant);
            return dictionary;
        }

        public override String ToString() {
            // Summarises the node for display: "YES" when any of the three inflow kinds holds
            // data, otherwise "NO".
            if(this.HasDirectInflow() || this.HasDryWeatherInflow() || this.HasRDIIInflow()) { return "YES"; }
            return "NO";
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Finds the entry for the selected pollutant, using Guid.Empty when none is selected. With
        /// createEntry, it appends a new entry with only PollutantId set. Since it adds only when
        /// no match exists, this method never adds a second entry for the same Id. FirstOrDefault
        /// returns the earliest match if duplicates exist.
        /// </summary>
        private DirectInflow GetDirectInflow(Boolean createEntry = false) {
            Guid pollutantId = this.DirectPollutant == null ? Guid.Empty : this.DirectPollutant.Id;
            DirectInflow entry = this.DirectInflowCollection.Where(item => item.PollutantId == pollutantId).FirstOrDefault();
            if(createEntry && entry == null) {
                this.DirectInflowCollection.Add(entry = new DirectInflow() { PollutantId = pollutantId });
            }
            return entry;
        }

        /// <summary>
        /// Works like GetDirectInflow, for dry-weather entries keyed by DryWeatherPollutant.
        /// </summary>
        private DryWeatherInflow GetDryWeatherInflow(Boolean createEntry = false) {
            Guid pollutantId = this.DryWeatherPollutant == null ? Guid.Empty : this.DryWeatherPollutant.Id;
            DryWeatherInflow entry = this.DryWeatherInflowCollection.Where(item => item.PollutantId == pollutantId).FirstOrDefault();
            if(createEntry && entry == null) {
                this.DryWeatherInflowCollection.Add(entry = new DryWeatherInflow() { PollutantId = pollutantId });
            }
            return entry;
        }

        public Boolean HasDirectInflow() {
            // Returns true at the first entry that is neither orphaned nor empty of data, and
            // false whenever Scenario is null. For example, a FLOW entry with Baseline 0 and no
            // series, plus an entry for a deleted pollutant with Baseline 3, gives false.
            foreach(DirectInflow entry in this.DirectInflowCollection) {
                if(this.Scenario != null && !entry.IsEmpty(this.Scenario) && entry.IsValid()) { return true; }
            }
            return false;
        }

        public Boolean HasDryWeatherInflow() {
            // Applies the same test to dry-weather entries: an entry counts only when its
            // pollutant still exists and an average is nonzero.
            foreach(DryWeatherInflow entry in this.DryWeatherInflowCollection) {
                if(this.Scenario != null && !entry.IsEmpty(this.Scenario) && entry.IsValid()) { return true; }
            }
            return false;
        }

        public Boolean HasRDIIInflow() {
            // This goes through the getter, so a stored Id that matches nothing in Scenario counts
            // as no RDII inflow.
            return this.UnitHydrograph != null;
        }

        public void RemoveExtraEntries() {
            // Removes only orphaned entries; entries that exist but hold only zero values stay.
            // Nothing is removed while Scenario is null.
            if(this.Scenario != null) {
                this.DirectInflowCollection.RemoveAll(item => item.IsEmpty(this.Scenario));
                this.DryWeatherInflowCollection.RemoveAll(item => item.IsEmpty(this.Scenario));
            }
        }

        #endregion
    }
}
