/*
 * Models a stormwater subcatchment polygon for SWMM. It stores runoff, dry weather flow, RDII,
 * infiltration, groundwater, snow and water-quality parameters, shows them in a property grid and
 * supports data-contract serialization. It links to an outlet node, which is its first child
 * glyph. Most setters run the same sequence of SetModified, field assignment and
 * OnPropertyChanged, while several getters lazily create or repair their values against the owning
 * ScenarioSWMM, so reading a property can change stored state. The Populate methods fill an
 * instance from split text records, and CreateCatchments builds new subcatchments by delineating,
 * on a flow direction raster, the area that drains to each marked node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Infiltration;
using VO3.BusinessObjects.SWMM.Quality;
using ThirdParty.Logger;
using VO3.BusinessObjects.SWMM.Hydraulics.Support;
using VO3.BusinessObjects.GIS;
using ESRI.ArcGIS.Carto;
using System.IO;
using System.Reflection;
using System.Windows;
using VO3.BusinessObjects.Interfaces;
using VALRENO;

namespace VO3.BusinessObjects.SWMM.Hydrology
{
    /// <summary>
    /// The KnownType entries let the data contract serializer restore the _infiltration field,
    /// which is declared as BaseInfiltration, as whichever of the three concrete infiltration
    /// classes was stored.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Horton))]
    [KnownType(typeof(GreenAmpt))]
    [KnownType(typeof(CurveNumber))]
    [ShapeType(ShapeTypes.Polygons)]
    [GlyphGroup(GlyphGroupType.Hydrology)]
    public class Subcatchment : Glyph, IRainGauge
    {
        #region Private Members

        [DataMember]
        private string _tag;
        [DataMember]
        private InternalRouting _subareaRouting;
        [DataMember]
        private BaseInfiltration _infiltration;
        [DataMember]
        private GroundwaterFlow _groundwater;
        [DataMember]
        private SnowPack _snowPack;
        /// <summary>
        /// Null after deserialization of older data is tolerated; the LIDControls getter creates an
        /// empty collection on first read.
        /// </summary>
        [DataMember]
        private ObservableCollection<LIDUsage> _lidControls;
        /// <summary>
        /// Kept in step with the scenario's land uses every time LandUses is read, so its stored
        /// contents can differ from what was last serialized.
        /// </summary>
        [DataMember]
        private ObservableCollection<LandUseAssignment> _landUses;
        [DataMember]
        private ObservableCollection<BuildupAssignment> _initialBuildup;
        [DataMember]
        private double _curbLength;
        [DataMember]
        private double _area = 5;
        [DataMember]
        private double _width = 500;
        [DataMember]
        private double _slope = 0.5;
        [DataMember]
        private double _imperv = 25;
        [DataMember]
        private double _nImperv = 0.013;
        [DataMember]
        private double _nPerv = 0.1;
        [DataMember]
        private double _dstoreImperv = 1.5;
        [DataMember]
        private double _dstorePerv = 5;
        [DataMember]
        private double _zeroImperv = 25;
        [DataMember]
        private double _percentRouted = 100;
        [DataMember]
        private double _population;
        /// <summary>
        /// Holds a 1-based position in the scenario's TimePatterns list, or null for no pattern;
        /// the same convention applies to the daily, hourly and weekend fields below.
        /// </summary>
        [DataMember]
        public Nullable<int> _timePatternIndexMonthly;
        [DataMember]
        public Nullable<int> _timePatternIndexDaily;
        [DataMember]
        public Nullable<int> _timePatternIndexHourly;
        [DataMember]
        public Nullable<int> _timePatternIndexWeekend;
        /// <summary>
        /// Holds a 1-based position in the scenario's UnitHydrographs list, or null when no unit
        /// hydrograph is assigned.
        /// </summary>
        [DataMember]
        public Nullable<int> _RDIIUnitHydrographIndex;

        [DataMember]
        private RainGauge _rainGauge;
        /// <summary>
        /// Zero is treated as unset: the StormIndex getter replaces it with 1 on first read.
        /// </summary>
        [DataMember]
        private int _stormIndex;
        [DataMember]
        private short _connectivity = 100;
        /// <summary>
        /// Null means the curve number has not been set; the CN getter then fills it from a
        /// CurveNumber infiltration or with 0.
        /// </summary>
        [DataMember]
        private Nullable<double> _cn;
        [DataMember]
        private Nullable<int> _cnCondition;
        [DataMember]
        private int _isRoofDirectlyConnected;
        /// <summary>
        /// Double.MinValue is a sentinel for an unset contributing area; any negative value makes
        /// the ContributingArea getter copy the current Area into this field.
        /// </summary>
        [DataMember]
        private double _contributingArea = Double.MinValue;

        #endregion

        #region Custom SWMM Properties


        #region Dry Weather Inflow Properties

        [Category("Dry Weather Flow")]
        [DisplayName("Population")]
        [Description("Number of people live in the residential part of the sub-catchment.")]
        [DefaultValue(0.0d)]
        [NumberRange(0, double.MaxValue, 1)]
        public double Population
        {
            get { return _population; }
            set
            {
                // Negative input is clamped rather than rejected, so setting -3 stores 0.
                if (value < 0) value = 0;
                SetModified(this, "Population", _population, value);
                _population = value;
                OnPropertyChanged("Population");
            }
        }

        [Category("Dry Weather Flow")]
        [DisplayName("% Connectivity")]
        [Description("The percentage of connected area in the subcatchment.")]
        [DefaultValue(100)]
        [NumberRange(0, 100, 1)]
        public short Connectivity
        {
            get { return _connectivity; }
            set
            {
                // Out-of-range input is reset to 100 rather than clamped to the nearest bound, so
                // both 150 and -5 store 100.
                if ((value > 100) || (value < 0))
                    value = 100;
                SetModified(this, "Connectivity", _connectivity, value);
                _connectivity = value;
                OnPropertyChanged("Connectivity");
            }
        }

        /// <summary>
        /// Shared setter logic for the four pattern index properties; the ref parameter lets it
        /// write straight into the backing field that the caller passes. On every rejected value it
        /// raises OnPropertyChanged without changing the field, so a bound editor reads the old
        /// index back. An unchanged non-null index returns early, but setting null when the index
        /// is already null still goes through SetModified and the notification.
        /// </summary>
        void setTimePattern(string patternPropertyName, TimePatternType type, ref Nullable<int> previousPatternIndex, Nullable<int> newPatternIndex)
        {
            if (previousPatternIndex.HasValue && newPatternIndex.HasValue && previousPatternIndex.Value == newPatternIndex.Value)
                return;
            if (newPatternIndex.HasValue)
            {
                ScenarioSWMM scenario = Scenario as ScenarioSWMM;
                if (scenario == null || scenario.TimePatterns == null || scenario.TimePatterns.Count == 0)
                {
                    MessageBox.Show("Please add time pattern first!");
                    OnPropertyChanged(patternPropertyName);
                    return;
                }
                else if (scenario.TimePatterns.Count < newPatternIndex)
                {
                    MessageBox.Show("The given index doesn't exist!");
                    OnPropertyChanged(patternPropertyName);
                    return;
                }
                else if (scenario.TimePatterns[newPatternIndex.Value - 1].Type != type)
                {
                    MessageBox.Show("The selected pattern is not " + type.ToString().ToLower());
                    OnPropertyChanged(patternPropertyName);
                    return;
                }
            }
            // Only reached when newPatternIndex is null or has passed every check above, so
            // clearing a pattern needs no scenario.
            SetModified(this, patternPropertyName, previousPatternIndex, newPatternIndex);
            previousPatternIndex = newPatternIndex;
            OnPropertyChanged(patternPropertyName);
        }

        [Category("Dry Weather Flow")]
        [DisplayName("Monthly Pattern")]
        [Description("Index of monthly variation pattern of Dry Weather Flow")]
        [NumberRange(1, double.MaxValue, 0)]
        public Nullable<int> TimePatternIndexMonthly
        {
            get { return _timePatternIndexMonthly; }
            set
            {
                setTimePattern("TimePatternIndexMonthly", TimePatternType.Monthly, ref _timePatternIndexMonthly, value);
            }
        }

        [Category("Dry Weather Flow")]
        [DisplayName("Daily Pattern")]
        [Description("Index of daily variation pattern of Dry Weather Flow")]
        [NumberRange(1, double.MaxValue, 0)]
        public Nullable<int> TimePatternIndexDaily
        {
            get { return _timePatternIndexDaily; }
            set
            {
                setTimePattern("TimePatternIndexDaily", TimePatternType.Daily, ref _timePatternIndexDaily, value);
            }
        }

        [Category("Dry Weather Flow")]
        [DisplayName("Hourly Pattern")]
        [Description("Index of hourly variation pattern of Dry Weather Flow")]
        [NumberRange(1, double.MaxValue, 0)]
        public Nullable<int> TimePatternIndexHourly
        {
            get { return _timePatternIndexHourly; }
            set
            {
                setTimePattern("TimePatternIndexHourly", TimePatternType.Hourly, ref _timePatternIndexHourly, value);
            }
        }

        [Category("Dry Weather Flow")]
        [DisplayName("Weekend Pattern")]
        [Description("Index of weekend hourly variation pattern of Dry Weather Flow")]
        [NumberRange(1, double.MaxValue, 0)]
        public Nullable<int> TimePatternIndexWeekend
        {
            get { return _timePatternIndexWeekend; }
            set
            {
                setTimePattern("TimePatternIndexWeekend", TimePatternType.Weekend, ref _timePatternIndexWeekend, value);
            }
        }

        /// <summary>
        /// Resolved on every read, so it yields null whenever the stored index no longer points at
        /// a monthly pattern, for example after the scenario's pattern list has changed.
        /// </summary>
        [Browsable(false)]
        public TimePattern TimePatternMonthly
        {
            get
            {
                return getTimePattern(TimePatternType.Monthly, TimePatternIndexMonthly);
            }
        }

        [Browsable(false)]
        public TimePattern TimePatternDaily
        {
            get
            {
                return getTimePattern(TimePatternType.Daily, TimePatternIndexDaily);
            }
        }

        [Browsable(false)]
        public TimePattern TimePatternHourly
        {
            get
            {
                return getTimePattern(TimePatternType.Hourly, TimePatternIndexHourly);
            }
        }

        [Browsable(false)]
        public TimePattern TimePatternWeekend
        {
            get
            {
                return getTimePattern(TimePatternType.Weekend, TimePatternIndexWeekend);
            }
        }


        /// <summary>
        /// Takes the per-capita flow from the first resolved pattern whose value is positive,
        /// checking monthly, daily, hourly and weekend in that order; returns null when none of
        /// them has a positive value.
        /// </summary>
        [Browsable(false)]
        public Nullable<double> PerCapitaFlow
        {
            get
            {
                if (TimePatternMonthly != null && TimePatternMonthly.PerCapitaFlow > 0)
                    return TimePatternMonthly.PerCapitaFlow;
                if (TimePatternDaily != null && TimePatternDaily.PerCapitaFlow > 0)
                    return TimePatternDaily.PerCapitaFlow;
                if (TimePatternHourly != null && TimePatternHourly.PerCapitaFlow > 0)
                    return TimePatternHourly.PerCapitaFlow;
                if (TimePatternWeekend != null && TimePatternWeekend.PerCapitaFlow > 0)
                    return TimePatternWeekend.PerCapitaFlow;
                return null;
            }
        }

        /// <summary>
        /// Maps a 1-based index to a pattern only when the scenario has patterns, the index lies
        /// between 1 and Count, and the pattern there has the requested type; every other case
        /// returns null instead of throwing.
        /// </summary>
        TimePattern getTimePattern(TimePatternType type, Nullable<int> index)
        {
            ScenarioSWMM scenario = Scenario as ScenarioSWMM;
            if (scenario == null || scenario.TimePatterns == null || scenario.TimePatterns.Count == 0)
                return null;
            if (!index.HasValue || index.Value <= 0)
                return null;
            if (scenario.TimePatterns.Count < index.Value)
                return null;
            TimePattern pattern = scenario.TimePatterns[index.Value - 1];
            if (pattern.Type == type)
                return pattern;
            else
                return null;
        }

        public bool HasDryWeatherInflow()
        {
            // Dry weather flow is reported only when both people and connected area exist; a
            // population of 500 with 0% connectivity yields false.
            return Population > 0 && Connectivity > 0;
        }

        #endregion

        #region RDII Properties

        [Category("RDII")]
        [DisplayName("RDII Unit Hydrograph")]
        [Description("Index of Unit Hydrograph")]
        [NumberRange(1, double.MaxValue, 0)]
        public Nullable<int> RDIIUnitHydrographIndex
        {
            get { return _RDIIUnitHydrographIndex; }
            // Uses the same 1-based index checks as setTimePattern but has no type check, and on
            // rejection it only shows a message, without raising a change notification.
            set
            {
                if (_RDIIUnitHydrographIndex.HasValue && value.HasValue && _RDIIUnitHydrographIndex.Value == value.Value)
                    return;
                if (value.HasValue)
                {
                    ScenarioSWMM scenario = Scenario as ScenarioSWMM;
                    if (scenario == null || scenario.UnitHydrographs == null || scenario.UnitHydrographs.Count == 0)
                    {
                        MessageBox.Show("Please add unit hydrograph first!");
                        return;
                    }
                    else if (scenario.UnitHydrographs.Count < value)
                    {
                        MessageBox.Show("The given index doesn't exist!");
                        return;
                    }
                }
                SetModified(this, "RDIIUnitHydrographIndex", _RDIIUnitHydrographIndex, value);
                _RDIIUnitHydrographIndex = value;
                OnPropertyChanged("RDIIUnitHydrographIndex");
            }
        }

        [Browsable(false)]
        public UnitHydrograph RDIIUnitHydrograph
        {
            // Resolves the 1-based index against the scenario's UnitHydrographs, returning null
            // when there is no scenario or list, when the index is missing or below 1, or when it
            // exceeds the count.
            get
            {
                ScenarioSWMM scenario = Scenario as ScenarioSWMM;
                if (scenario == null || scenario.UnitHydrographs == null || scenario.UnitHydrographs.Count == 0)
                    return null;
                if (!RDIIUnitHydrographIndex.HasValue || RDIIUnitHydrographIndex.Value <= 0)
                    return null;
                if (scenario.UnitHydrographs.Count < RDIIUnitHydrographIndex.Value)
                    return null;
                return scenario.UnitHydrographs[RDIIUnitHydrographIndex.Value - 1];
            }
        }

        public bool HasRDIIInflow()
        {
            // Reading ContributingArea here can initialise it from Area, so a subcatchment with an
            // assigned hydrograph and an unset contributing area counts as having RDII inflow as
            // long as its Area is positive.
            return RDIIUnitHydrograph != null && ContributingArea > 0;
        }

        [Category("RDII")]
        [DisplayName("RDII Contributing Area")]
        [Description("The area contributing flow to the outlet")]
        [PropertyUnits("ha", "ac", 2.47105, 3)]
        [NumberRange(0, double.MaxValue, 0)]
        public double ContributingArea
        {
            get
            {
                // The default is copied once and then kept: with Area 5 the first read stores 5,
                // and a later change of Area to 8 leaves ContributingArea at 5. Setting any
                // negative value makes the next read copy Area again.
                if (_contributingArea < 0)
                    _contributingArea = Area;
                return _contributingArea;
            }
            set
            {
                SetModified(this, "ContributingArea", _contributingArea, value);
                _contributingArea = value;
                OnPropertyChanged("ContributingArea");
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the Glyph NHYD.
        /// </summary>
        [Category("General")]
        [DisplayName("NHYD")]
        [Description("Hydrograph Number")]
        [PropertyOrder(0)]
        [MergableProperty(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [ShowInAttributeTable("", "")]
        [RequiredImportLayer]
        public override string NHYD
        {
            // The override only forwards to the base implementation; it exists so the property
            // carries this class's grid, attribute-table and import attributes.
            get { return base.NHYD; }
            set { base.NHYD = value; }
        }

        [DisplayName("Tag")]
        [Description("Optional category or classification")]
        [Category("Parameter")]
        [PropertyOrder(2)]
        public string Tag
        {
            get { return _tag; }
            set
            {
                SetModified(this, "Tag", _tag, value);
                _tag = value;
                OnPropertyChanged("Tag");
            }
        }

        [DisplayName("Rain Gauge")]
        [Description("Rain gauge assigned to subcatchment")]
        [Category("Parameter")]
        [ComboBoxEdit("RainGauges", false, false, "", "")]
        [PropertyOrder(3)]
        [ShowInAttributeTable("ToStringProperty", "")]
        [Browsable(false)]
        public RainGauge RainGauge
        {
            get
            {
                // When the scenario has rain gauges, a missing gauge or one that is no longer in
                // the scenario's list is replaced by the first gauge; this replacement is written
                // to the field without SetModified or a change notification.
                if (Scenario != null && Scenario.RainGauges.Count > 0)
                {
                    if (_rainGauge == null || Scenario.RainGauges.IndexOf(_rainGauge) == -1)
                        _rainGauge = Scenario.RainGauges[0];
                }
                return _rainGauge;
            }
            set
            {
                // Reference equality short-circuits, so assigning the same gauge records no
                // modification and raises no event.
                if (_rainGauge == value)
                    return;

                SetModified(this, "RainGauge", _rainGauge, value);
                _rainGauge = value;
                OnPropertyChanged("RainGauge");
            }
        }
        [DisplayName("Storm Index")]
        [Description("The storm index of the storm to use with the raingauge group")]
        [Category("Parameter")]
        [PropertyOrder(4)]
        [ShowInAttributeTable("", "")]
        [NumberRange(1, 1000000, 0)]
        public int StormIndex
        {
            
            get
            {
                // Stores 1 the first time an unset index is read, so later reads and serialization
                // see 1 rather than 0.
                if (_stormIndex == 0)
                    _stormIndex = 1;
                return _stormIndex;
            }
            set
            {

                // Identical values return before SetModified, so re-entering the same storm index
                // does not mark the glyph as modified.
                if (_stormIndex == value)
                    return;

                SetModified(this, "StormIndex", _stormIndex, value);
                _stormIndex = value;
                OnPropertyChanged("StormIndex");
            }
        }

        /// <summary>
        /// Gets or sets the NHYD of the outlet <see cref="Node"/> for this <see cref="Subcatchment"/>
        /// </summary>
        [DisplayName("Outlet")]
        [Description("The NHYD of the outlet node")]
        [Category("General")]
        [PropertyOrder(5)]
        [ShowInAttributeTable("", "")]
        [RequiredImportLayer]
        [MergableProperty(false), IgnoreDataMember]
        public virtual string Outlet
        {
            // Not stored; the outlet is derived from the first child glyph, which is why the
            // property is excluded from the data contract.
            get
            {
                if (OutletNode == null)
                    return null;

                return OutletNode.NHYD;
            }
            // Delegates to ConnectGlyphChildViaProperty with the current outlet glyph, the
            // requested NHYD and this property's name, so changing the outlet goes through the
            // glyph linking code instead of assigning a field.
            set { this.ConnectGlyphChildViaProperty<Node>(OutletNode, value, "Outlet"); }
        }

        /// <summary>
        /// Gets the outlet glyph for this <see cref="Subcatchment"/>
        /// </summary>
        [Browsable(false)]
        public Glyph OutletNode
        {
            // The first child glyph is treated as the outlet; returns null when no child is
            // linked.
            get { return ChildGlyphs.FirstOrDefault(); }
        }

        [DisplayName("Area")]
        [Description("Area of subcatchment")]
        [Category("Parameter")]
        [PropertyUnits("ha", "ac", 2.47105, 3)]
        [PropertyOrder(3)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [RequiredImportLayer]
        public double Area
        {
            get { return _area; }
            set
            {
                // The modification is recorded before the field changes so that SetModified
                // receives both the old and new values.
                SetModified(this, "Area", _area, value);
                _area = value;
                OnPropertyChanged("Area");
                // With GeometryLink on, the polygon's measured area takes precedence:
                // UpdateGeometryData may assign Area again, but that second pass finds the rounded
                // value equal and stops, so the recursion ends after at most one extra call.
                if (GeometryLink)
                    UpdateGeometryData();
            }
        }

        [DisplayName("Width")]
        [Description("Width of overland flow path (m or ft)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [PropertyOrder(5)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double Width
        {
            get { return _width; }
            set
            {
                // Width is stored as given; CreateCatchments derives it from the square root of
                // the polygon area.
                SetModified(this, "Width", _width, value);
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        [DisplayName("% Slope")]
        [Description("Average surface slope (%)")]
        [Category("Parameter")]
        [PropertyOrder(6)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double PercentSlope
        {
            get { return _slope; }
            set
            {
                // Stored without range checks; CreateCatchments fills it from a length-weighted
                // average of the outlet's link slopes.
                SetModified(this, "PercentSlope", _slope, value);
                _slope = value;
                OnPropertyChanged("PercentSlope");
            }
        }

        [DisplayName("% Imperv")]
        [Description("Percent of impervious area (%)")]
        [Category("Parameter")]
        [PropertyOrder(7)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double PercentImperv
        {
            get { return _imperv; }
            set
            {
                // No range check is applied, unlike Connectivity, so values outside 0–100 are
                // stored as given.
                SetModified(this, "PercentImperv", _imperv, value);
                _imperv = value;
                OnPropertyChanged("PercentImperv");
            }
        }

        [DisplayName("N-Imperv")]
        [Description("Mannings N for impervious area")]
        [Category("Parameter")]
        [PropertyOrder(8)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double NImperv
        {
            get { return _nImperv; }
            set
            {
                SetModified(this, "NImperv", _nImperv, value);
                _nImperv = value;
                OnPropertyChanged("NImperv");
            }
        }

        [DisplayName("N-Perv")]
        [Description("Mannings N for pervious area")]
        [Category("Parameter")]
        [PropertyOrder(9)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double NPerv
        {
            get { return _nPerv; }
            set
            {
                SetModified(this, "NPerv", _nPerv, value);
                _nPerv = value;
                OnPropertyChanged("NPerv");
            }
        }

        [DisplayName("Dstore-Imperv")]
        [Description("Depth of depression storage on impervious area (mm or in)")]
        [Category("Parameter")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrder(10)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double DstoreImperv
        {
            get { return _dstoreImperv; }
            set
            {
                SetModified(this, "DstoreImperv", _dstoreImperv, value);
                _dstoreImperv = value;
                OnPropertyChanged("DstoreImperv");
            }
        }

        [DisplayName("Dstore-Perv")]
        [Description("Depth of depression storage on pervious area (mm or in)")]
        [Category("Parameter")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrder(11)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double DstorePerv
        {
            get { return _dstorePerv; }
            set
            {
                SetModified(this, "DstorePerv", _dstorePerv, value);
                _dstorePerv = value;
                OnPropertyChanged("DstorePerv");
            }
        }

        [DisplayName("%Zero-Imperv")]
        [Description("Percent of impervious area with no depression storage (%)")]
        [Category("Parameter")]
        [PropertyOrder(12)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        public double ZeroImperv
        {
            get { return _zeroImperv; }
            set
            {
                // No range check is applied, so values outside 0–100 are stored as given.
                SetModified(this, "ZeroImperv", _zeroImperv, value);
                _zeroImperv = value;
                OnPropertyChanged("ZeroImperv");
            }
        }

        [DisplayName("Subarea Routing")]
        [Description("Choice of internal routing between pervious and impervious sub-areas")]
        [Category("Parameter")]
        [PropertyOrder(13)]
        [ShowInAttributeTable("", "")]
        public InternalRouting SubareaRouting
        {
            get { return _subareaRouting; }
            set
            {
                // SubareaRouting is an enum, so it always holds a value; PopulateSubAreaProperties
                // parses it from text case-insensitively.
                SetModified(this, "SubareaRouting", _subareaRouting, value);
                _subareaRouting = value;
                OnPropertyChanged("SubareaRouting");
            }
        }

        [DisplayName("Percent Routed")]
        [Description("Percent of runoff routed between sub-areas")]
        [Category("Parameter")]
        [PropertyOrder(14)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double PercentRouted
        {
            get { return _percentRouted; }
            set
            {
                // Stored as given; PopulateSubAreaProperties leaves it unchanged when the text
                // record has fewer than eight fields.
                SetModified(this, "PercentRouted", _percentRouted, value);
                _percentRouted = value;
                OnPropertyChanged("PercentRouted");
            }
        }

        [DisplayName("Infiltration")]
        [Description("Infiltration parameters")]
        [Category("Parameter")]
        [PropertyOrder(15)]
        [WPGEdit]
        [ShowInAttributeTable("ToStringProperty", "")]
        public BaseInfiltration Infiltration
        {
            get
            {
                // Falls back to the active scenario when this glyph has none yet, so the
                // infiltration object can be resolved before the glyph is attached.
                ScenarioSWMM scenario = (Scenario ?? VO3.BusinessObjects.Scenario.ActiveScenario) as ScenarioSWMM;

                // Whenever the scenario's infiltration model and the stored object's class
                // disagree, a fresh default object of the required class replaces it, discarding
                // the previous parameters; the swap is not passed to SetModified. For example,
                // switching the scenario from Horton to GreenAmpt yields a new GreenAmpt object on
                // the next read.
                if (scenario.SwmmOptions.InfiltrationModel == InfiltrationModel.Horton && !(_infiltration is Horton))
                {
                    _infiltration = new Horton();
                }
                else if (scenario.SwmmOptions.InfiltrationModel == InfiltrationModel.GreenAmpt && !(_infiltration is GreenAmpt))
                {
                    _infiltration = new GreenAmpt();
                }
                else if (scenario.SwmmOptions.InfiltrationModel == InfiltrationModel.CurveNumber && !(_infiltration is CurveNumber))
                {
                    _infiltration = new CurveNumber();
                }
                return _infiltration;
            }
            set
            {

                // Assigning an object whose class differs from the scenario's model is accepted
                // here, but the next read of the getter replaces it.
                SetModified(this, "Infiltration", _infiltration, value);
                _infiltration = value;
                OnPropertyChanged("Infiltration");
            }
        }

        [DisplayName("Groundwater")]
        [Description("Groundwater flow parameters")]
        [Category("Parameter")]
        [PropertyOrder(16)]
        [WPGEdit]
        [ShowInAttributeTable("ToStringProperty", "")]
        public GroundwaterFlow Groundwater
        {
            get
            {
                // Created lazily and tied to this glyph's scenario on read, so callers always
                // receive a GroundwaterFlow whose Scenario is set whenever this glyph has one.
                if (_groundwater == null)
                {
                    _groundwater = new GroundwaterFlow();
                }
                if (_groundwater.Scenario == null)
                {
                    _groundwater.Scenario = Scenario;
                }
                return _groundwater;
            }
            set
            {
                SetModified(this, "Groundwater", _groundwater, value);
                _groundwater = value;
                OnPropertyChanged("Groundwater");
            }
        }

        [DisplayName("Snow Pack")]
        [Description("Name of snow pack parameter set (for snow mult analysis only)")]
        [Category("Parameter")]
        [PropertyOrder(17)]
        [ComboBoxEdit("SnowPacks", true, true, "", "")]
        [ShowInAttributeTable("ToStringProperty", "")]
        public SnowPack SnowPack
        {
            get { return _snowPack; }
            set
            {
                // The old value is read through the SnowPack property, which returns the same
                // field, before the new reference is stored.
                SetModified(this, "SnowPack", SnowPack, value);
                _snowPack = value;
                OnPropertyChanged("SnowPack");
            }
        }

        [DisplayName("LID Controls")]
        [Description("LID controls")]
        [Category("Parameter")]
        [PropertyOrder(18)]
        [CollectionEditor("LID Editor", 0, "", false, "", "", "", false, true)]
        public ObservableCollection<LIDUsage> LIDControls
        {
            get
            {
                // Lazy creation guarantees callers a non-null collection even when the field was
                // not present in deserialized data.
                if (_lidControls == null)
                {
                    _lidControls = new ObservableCollection<LIDUsage>();
                }
                return _lidControls;
            }
            set
            {

                SetModified(this, "LIDControls", _lidControls, value);
                _lidControls = value;
                OnPropertyChanged("LIDControls");
            }
        }

        [DisplayName("Land Uses")]
        [Description("Assignment of land uses to subcatchment")]
        [Category("Parameter")]
        [PropertyOrder(19)]
        [CollectionEditor("Land Use Assignment",-1)]
        public ObservableCollection<LandUseAssignment> LandUses
        {
            get
            {
                if (_landUses == null)
                {
                    _landUses = new ObservableCollection<LandUseAssignment>();
                }

                // Remove any land use assignments that no longer exist in the scenario
                foreach (var assignment in (from s1 in _landUses
                                            from s2 in (Scenario as ScenarioSWMM).LandUses
                                                .Where(landuse => landuse.Id == s1.LandUseId)
                                                .DefaultIfEmpty()
                                            where s2 == null
                                            select s1).ToList())
                {
                    _landUses.Remove(assignment);
                }

                // Add any missing land use assignments
                foreach (var landUse in (Scenario as ScenarioSWMM).LandUses)
                {
                    // Look for the assignment
                    var assignment = _landUses.Where(item => item.LandUseId == landUse.Id).FirstOrDefault();

                    // Add a new assignment if a match wasn't found
                    if (assignment == null)
                    {
                        _landUses.Add(new LandUseAssignment(landUse, 0));
                    }
                }

                return _landUses;
            }
            set
            {
                SetModified(this, "LandUses", _landUses, value);
                _landUses = value;
                OnPropertyChanged("LandUses");
            }
        }

        [DisplayName("Initial Buildup")]
        [Description("Initial pollutant buildup on subcatchment")]
        [Category("Parameter")]
        [PropertyOrder(20)]
        [CollectionEditor("Initial Buildup Editor", -1)]
        public ObservableCollection<BuildupAssignment> InitialBuildup
        {
            get
            {
                if (_initialBuildup == null)
                {
                    _initialBuildup = new ObservableCollection<BuildupAssignment>();
                }

                // The collection is reconciled only when a scenario is set; without one it is
                // returned as stored.
                if (Scenario != null)
                {
                    ObservableCollection<Pollutant> allPollutants = (Scenario as ScenarioSWMM).Pollutants;

                    // Remove all invalid assignments
                    foreach (var assignment in _initialBuildup.ToArray())
                    {
                        if (assignment.Pollutant == null)
                        {
                            _initialBuildup.Remove(assignment);
                        }
                    }

                    // Add assignments for any missing pollutants
                    foreach (var pollutant in allPollutants)
                    {
                        bool found = false;
                        foreach (var assignment in _initialBuildup)
                        {
                            if (assignment.Pollutant == pollutant)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            _initialBuildup.Add(new BuildupAssignment(pollutant, 0));
                        }
                    }

                }
                return _initialBuildup;
            }
            set
            {

                SetModified(this, "InitialBuildup", _initialBuildup, value);
                _initialBuildup = value;
                OnPropertyChanged("InitialBuildup");
            }
        }

        [DisplayName("Curb Length")]
        [Description("Curb length (if needed for pollutant buildup functions)")]
        [Category("Parameter")]
        [PropertyOrder(21)]
        [ShowInAttributeTable("", "")]
        [RequiredImportLayer]
        public double CurbLength
        {
            get { return _curbLength; }
            set
            {
                SetModified(this, "CurbLength", _curbLength, value);
                _curbLength = value;
                OnPropertyChanged("CurbLength");
            }
        }
        #endregion
                
        /// <summary>
        /// Coefficient
        /// </summary>
        [Category("GIS Attributes")]
        [DisplayName("CN")]
        [Description("The curve number for the catchment area.")]
        [PropertyOrder(50)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double CN
        {
            // Reading Infiltration here may first swap the infiltration object to match the
            // scenario's model. An unset value is taken from a CurveNumber infiltration's Number,
            // or otherwise fixed at 0, and then cached even if the model changes later.
            get
            {
                if (_cn == null && Infiltration is CurveNumber)
                    _cn = (Infiltration as CurveNumber).Number;
                else if (_cn == null)
                    _cn = 0;
                return _cn.Value;
            }
            set
            {
                // Unlike the other setters, this one uses the two-argument SetModified overload
                // without a property name.
                SetModified(_cn, value);
                _cn = value;
                OnPropertyChanged("CN");
                // Keeps a CurveNumber infiltration's Number equal to CN; with any other
                // infiltration model only the cached CN changes.
                if (Infiltration is CurveNumber )
                    (Infiltration as CurveNumber).Number = _cn.Value;
            }
        }

        /// <summary>
        /// Coefficient Condition
        /// </summary>
        [Category("GIS Attributes")]
        [DisplayName("CN Condition")]
        [Description("The CN condition for the catchment area.")]
        [PropertyOrder(51)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        public int CNCondition
        {
            get
            {
                // An unset condition reads as 2, and that value is stored on first read.
                if (_cnCondition == null)
                    _cnCondition = 2;
                return _cnCondition.Value;
            }
            set
            {
                SetModified(_cnCondition, value);
                _cnCondition = value;
                OnPropertyChanged("CNCondition");
            }
        }

        /// <summary>
        /// Roof connection
        /// </summary>
        [Category("GIS Attributes")]
        [Description("If it is the roof that is directly connected to the minor system")]
        [PropertyOrder(52)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        public int IsRoofDirectlyConnected
        {
            get { return _isRoofDirectlyConnected; }
            set
            {
                // Stored as an int rather than a bool, so any integer is accepted; the setter does
                // no range check.
                SetModified(_isRoofDirectlyConnected, value);
                _isRoofDirectlyConnected = value;
                OnPropertyChanged("IsRoofDirectlyConnected");
            }
        }

        #region Methods

        /// <summary>
        /// Creates a clone of this <see cref="Subcatchment"/>
        /// </summary>
        /// <returns>The cloned <see cref="Subcatchment"/></returns>
        public override VALRENO.VALRENOObject Clone()
        {
            // Any exception during cloning is swallowed and this method then returns null, so
            // callers must handle a null clone.
            Subcatchment clone = null;
            try
            {
                VALRENO.State previousState = State;
                // The snow pack is moved out of the field before base.Clone runs, so the base
                // clone sees no snow pack; it is then restored here and the clone receives the
                // same SnowPack reference through its setter.
                SnowPack temporarySP = _snowPack;
                _snowPack = null;
                clone = (Subcatchment)base.Clone();
                _snowPack = temporarySP;
                clone.SnowPack = temporarySP;
                // The State captured before cloning is written back, so whatever base.Clone or the
                // steps above did to this instance's State is undone.
                State = previousState;
            }
            catch (Exception)
            {
            }

            return clone;

        }

        /// <summary>
        /// Adds the specified quality to this glyph, provided it:
        /// 1) Is either a Pollutant or LandUse and 
        /// 2) Was not already associated with this glyph.
        /// </summary>
        /// <param name="quality">The quality to add.</param>
        public override void AddQuality(BaseQuality quality)
        {
            // Land uses are matched by Id and pollutants by reference. Reading LandUses or
            // InitialBuildup first reconciles them with the scenario, so a quality that is already
            // in the scenario is normally found and not added twice.
            bool found = false;

            // Check if quality is a pollutant or land use
            if (quality is LandUse)
            {
                // Found, now look for any matches
                foreach (LandUseAssignment item in LandUses)
                {
                    if (item.LandUseId == quality.Id)
                    {
                        found = true;
                        break;
                    }
                }


            }
            else if (quality is Pollutant)
            {
                // Found, now look for any matches
                foreach (BuildupAssignment item in InitialBuildup)
                {
                    if (item.Pollutant == quality)
                    {
                        found = true;
                        break;
                    }
                }

            }
            if (!found)
            {
                // Didn't find a match so add this quality
                if (quality is LandUse)
                {
                    // Going through the property rather than the field ensures the collection
                    // exists and has been reconciled before the new assignment is appended.
                    LandUses.Add(new LandUseAssignment(quality as LandUse, 0));
                }
                else if (quality is Pollutant)
                {
                    InitialBuildup.Add(new BuildupAssignment(quality as Pollutant, 0));
                }
            }

        }

        /// <summary>
        /// Removes the specified quality to this glyph, provided it:
        /// 1) Is either a Pollutant or LandUse and 
        /// 2) Was already associated with this glyph.
        /// </summary>
        /// <param name="quality">The quality to remove.</param>
        public override void RemoveQuality(BaseQuality quality)
        {
            if (quality is LandUse)
            {
                // Quality item is a land use so look for a match in the land uses collection
                foreach (LandUseAssignment item in LandUses)
                {
                    if (item.LandUseId == quality.Id)
                    {
                        // Found, so remove and return
                        LandUses.Remove(item);
                        // Returning right after the removal also ends the foreach, which would
                        // otherwise continue over a collection that has just changed. If the land
                        // use still exists in the scenario, the next read of LandUses adds a
                        // zero-area assignment for it again.
                        return;
                    }
                }
            }
            // Check if quality is a pollutant or land use
            else if (quality is Pollutant)
            {
                foreach (BuildupAssignment item in InitialBuildup)
                {
                    if (item.Pollutant == quality)
                    {
                        // Removal is by reference to the matched assignment; a later read of
                        // InitialBuildup re-adds a zero-buildup entry if the pollutant is still in
                        // the scenario.
                        InitialBuildup.Remove(item);
                        
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Validates if the specified <see cref="Glyph"/> can be linked to this <see cref="Hydrology.Subcatchment"/>
        /// </summary>
        /// <param name="childGlyph">The child <see cref="Glyph"/> to validate linking.</param>
        /// <returns>
        /// Returns True if child is either <see cref="Node"/> or <see cref="Subcatchment"/>
        /// </returns>
        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            // Both the type check and the base class check must pass, so a subcatchment can drain
            // to a node or to another subcatchment.
            return (childGlyph is Node || childGlyph is Subcatchment) && base.ValidateChildLink(childGlyph);
        }

        /// <summary>
        /// Validates if the specified <see cref="Glyph"/> can be linked to this <see cref="Hydrology.Subcatchment"/>
        /// </summary>
        /// <param name="parentGlyph">The parent <see cref="Glyph"/> to validate linking.</param>
        /// <returns>
        /// Returns True if parent is a <see cref="Subcatchment"/>
        /// </returns>
        protected override bool ValidateParentLink(Glyph parentGlyph)
        {
            // Only another subcatchment may be a parent; this override does not consult the base
            // class rule.
            return parentGlyph is Subcatchment;
        }

        /// <summary>
        /// Returns the base string representation.
        /// </summary>
        /// <returns>Returns the string representation of this instance.</returns>
        public override string ToString()
        {
            // Simply forwards to the base implementation.
            return base.ToString();
        }

        /// <summary>
        /// Overridden to send notification that the Outlet property has changed
        /// </summary>
        public override bool AddLink(Glyph childGlyph, bool ignoreLinkValidation = false, Glyph originalGlyph = null)
        {
            // The base class does the linking; on success Outlet is announced as changed because
            // it is computed from the first child glyph.
            bool result = base.AddLink(childGlyph, ignoreLinkValidation, originalGlyph);

            if (result)
            {
                OnPropertyChanged("Outlet");
            }
            return result;
        }


        /// <summary>
        /// Gets the prefix used for default values for this type glyph
        /// </summary>
        /// <returns>Prefix for ids when used with default values</returns>
        public override string GetDefaultPrefix()
        {
            // Without a scenario there are no default values to read, so an empty prefix is
            // returned.
            if (Scenario != null)
            {
                return (Scenario as ScenarioSWMM).DefaultValues.DefaultIDPrefix.SubcatchmentsPrefix;
            }
            return String.Empty;
        }

        /// <summary>
        /// Applies the default values are set into the active scenario.
        /// </summary>
        public override void ApplyDefaultValue()
        {
            if (Scenario != null)
            {
                // DeclaredOnly limits the copy to public instance properties defined on
                // DefaultSubcatchmentValues itself. Each property's value is written to the
                // same-named property of this subcatchment through SetPropertyValue, so names on
                // the two types need to match.
                foreach (PropertyInfo propertyInfo in typeof(DefaultSubcatchmentValues).GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public))
                {
                    SetPropertyValue(propertyInfo.Name,
                        (Scenario as ScenarioSWMM).DefaultValues.DefaultSubcatchmentValues.GetPropertyValue(propertyInfo.Name));
                }
            }
        }

        /// <summary>
        /// Update the subcatchment value according to its geometry.
        /// </summary>
        public override void UpdateGeometryData()
        {
            // Geometries that do not implement IArea, including a null geometry, leave Area
            // unchanged.
            IArea area = this.Geometry as IArea;
            if (area != null)
            {
                // Divides the measured area by 10000 and rounds to the configured precision; a
                // polygon measuring 25000 gives 2.5. Area is assigned only when it differs, which
                // ends the round trip from the Area setter.
                var newarea = Math.Round(area.Area / 10000, Settings.Singleton.Precision);
                if (newarea != this.Area)
                    this.Area = newarea;
            }
        }

        /// <summary>
        /// An iterator, so nothing runs until the caller enumerates the result; the geometry is
        /// read at that point and not when the method is called.
        /// </summary>
        public IEnumerable<IPoint> GetSubcatchmentVertices()
        {
            if (this.Geometry != null)
            {
                var poly = this.Geometry as IPointCollection;

                // Yields no points when the geometry is not a point collection or has fewer than
                // three points.
                if (poly != null && poly.PointCount > 2)
                {
                    for (int i = 0; i < poly.PointCount; i++)
                    {
                        // get_Point(i) returns the collection's point at that index, starting from 0.
                        yield return poly.get_Point(i);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one subcatchment per delineated outlet node and returns them without adding them
        /// to any layer here. When overwrite is false, nodes that already drain a subcatchment are
        /// skipped. Any exception is logged and ends the loop, and the subcatchments built before
        /// it are still returned.
        /// </summary>
        public static List<Subcatchment> CreateCatchments(GenericMap map, bool overwrite)
        {
            var results = new List<Subcatchment>();
            try
            {
                GISFunctions.ShowGeoprocessingStatusDialog();
                // Keys are the map OIDs of the outlet nodes; each value pairs the node with the
                // polygon that drains to it.
                var regionList = DelineateCatchmentments(map);
                Subcatchment sub;
                var spatialRef = (map.GetLocalLayer(typeof(Subcatchment)).ArcLayer as IGeoDataset).SpatialReference;
                Node node;
                foreach (var item in regionList.Keys)
                {
                    var poly = regionList[item].Item2;
                    node = regionList[item].Item1;
                    // Without overwrite, a node that already has a subcatchment as a parent is
                    // left alone.
                    if (overwrite || node.ParentGlyphs.OfType<Subcatchment>().Count() == 0)
                    {

                        var links = node.ParentGlyphs.OfType<Link>().ToList();
                        double slope = 0.0;
                        // The slope is a length-weighted average over the links that feed the
                        // node, with a non-conduit link counted at 0.01. For example, a 100-long
                        // conduit with slope 0.02 and a 50-long non-conduit link give (100×0.02 +
                        // 50×0.01) / 150 ≈ 0.0167.
                        if (links.Count > 0)
                        {
                            double totalLength = 0, totalSlopeS = 0;
                            foreach (var link in links)
                            {
                                var curSlope = link is Conduit ? (link as Conduit).Slope : 0.01;
                                totalSlopeS += (link.Geometry as IPolyline).Length * curSlope;
                                totalLength += (link.Geometry as IPolyline).Length;
                            }
                            slope = totalSlopeS / totalLength;
                        }
                        else if (node.ChildGlyphs.Count > 0)
                        {
                            slope = node.ChildGlyphs[0] is Conduit ? (node.ChildGlyphs[0] as Conduit).Slope : 0.01;
                        }
                        // The polygon is projected into the subcatchment layer's spatial reference
                        // before any measurement, so width and area are computed in that layer's
                        // units.
                        poly.Project(spatialRef);
                        sub = GlyphFactory.CreateGlyphInstance(typeof(Subcatchment), map.Scenario.NextHydrographNumber()) as Subcatchment;
                        sub.Geometry = poly;
                        // Width is the side of a square with the polygon's area: an area of 40000
                        // gives a width of 200.
                        sub.Width = Math.Round(Math.Sqrt((poly as IArea).Area), Settings.Singleton.Precision);
                        sub.UpdateGeometryData();
                        sub.PercentSlope = Math.Round(slope, Settings.Singleton.Precision);
                        // Making the node a child of the new subcatchment makes that node its
                        // outlet.
                        sub.AddChildGlyph(node, null);
                        results.Add(sub);

                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
            return results;
        }

        /// <summary>
        /// Writes a temporary point feature class into the scratch workspace, using the junction
        /// layer's spatial reference, and adds one point for each outlet with its map OID in an
        /// OriginalOid field. It then has GISFunctions derive a polygon per OID from the flow
        /// direction raster, and returns only the OIDs that received a polygon, each paired with
        /// its node.
        /// </summary>
        static Dictionary<int, Tuple<Node, IPolygon>> DelineateCatchmentments(GenericMap map)
        {

            var temporaryWorkspace = GISFunctions.OpenScratchWorkspace();
            var file = GISFunctions.CreateFeatureClass(temporaryWorkspace.PathName,
                            Path.GetFileNameWithoutExtension(Path.GetTempFileName()), esriGeometryType.esriGeometryPoint,
                            string.Empty, "DISABLED", "DISABLED", (map.GetLocalLayer(typeof(Junction)).ArcLayer as IGeoDataset).SpatialReference).AliasName;
            // The temporary file name from Path.GetTempFileName is used only without its
            // extension, to give the feature class a unique name.
            var outletPointLayer = GISFunctions.LoadEsriLayer(temporaryWorkspace.PathName + "\\" + file) as IFeatureLayer;

            outletPointLayer.FeatureClass.AddField(GISFunctions.CreateField("OriginalOid", "OriginalOid",
                                                                             esriFieldType.esriFieldTypeInteger));
            var origDestOidField = outletPointLayer.FeatureClass.Fields.FindFieldByAliasName("OriginalOid");

            int origOID = -1;
            var resultRegions = new Dictionary<int, Tuple<Node, IPolygon>>();
            var nodes = new Dictionary<int, Node>();



            // Plain nodes are listed before delineation nodes, so when both resolve to the same
            // OID the plain node is the one recorded in the dictionary.
            var outletNodes = new List<Glyph>(map.Scenario.Glyphs.OfType<Node>().ToList());
            outletNodes.AddRange(map.Scenario.Glyphs.OfType<DelineationNode>());
            foreach (var glyph in outletNodes)
            {
                try
                {
                    origOID = -1;
                    // A delineation node whose first child is a Node stands in for that child: the
                    // child's OID is stored, but the point is taken from the delineation node's
                    // own geometry.
                    if (glyph is DelineationNode && glyph.ChildGlyphs.Count > 0 && glyph.ChildGlyphs[0] is Node)
                    {
                        origOID = map.GetFeatureOID(glyph.ChildGlyphs[0]);
                    }
                    else if (glyph is Node && (glyph as Node).Delineate)
                    {
                        origOID = map.GetFeatureOID(glyph);
                    }
                    if (origOID != -1)
                    {
                        // Only the first node for an OID is kept, but a point feature is still
                        // written for every glyph that resolved to that OID.
                        if (!nodes.ContainsKey(origOID))
                            nodes.Add(origOID, glyph is Node ? glyph as Node : glyph.ChildGlyphs[0] as Node);
                        var pos = outletPointLayer.FeatureClass.CreateFeature();
                        // The geometry is cloned so the feature does not share the glyph's point
                        // object.
                        pos.Shape = (glyph.Geometry as IClone).Clone() as IPoint;
                        pos.set_Value(origDestOidField, origOID);
                        pos.Store();
                    }
                }
                catch (Exception)
                {
                }
            }
            var regionList = GISFunctions.CreateSubcatchmentPolygonDictionary(outletPointLayer as IGeoDataset,
                                                                              (map.LayerFlowDirection.ArcLayer as IRasterLayer).Raster as IGeoDataset, "OriginalOid");

            foreach (var item in nodes.Keys)
            {
                // OIDs for which the raster produced no polygon are left out of the result.
                if (regionList.ContainsKey(item))
                {
                    resultRegions.Add(item, new Tuple<Node, IPolygon>(nodes[item], regionList[item]));
                }
            }

            return resultRegions;
        }



        public override void PopulateCoordinates(string[] parameters)
        {
            try
            {
                if (Scenario.HasGIS)
                {
                    if (this.Geometry == null)
                        this.Geometry = new PolygonClass();
                    var geoPoints = Geometry as IPointCollection;
                    var newPoint = new PointClass();
                    newPoint.X = Convert.ToDouble(parameters[1]);
                    newPoint.Y = Convert.ToDouble(parameters[2]);
                    // Type.Missing fills the optional before and after arguments of AddPoint,
                    // which places the new point at the end of the collection.
                    var missing = Type.Missing;
                    geoPoints.AddPoint(newPoint, ref missing, ref missing);
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Populates the properties that belongs to this <see cref="Subcatchment"/>
        /// </summary>
        /// <param name="parameters">The parameters that should be passed are: Name, RainGageName, OutletName, Area, PercentImperv, Width, PercentSlope, CurbLength</param>
        public override void PopulateProperties(string[] parameters, List<Tuple<object, object>> childParent)
        {
            try
            {
                // The same text is used as both NHYD and Name.
                NHYD = Name = parameters[0];
                // The rain gauge name is resolved to a storm under a Rain object named after the
                // scenario, both created if missing, and only that storm's index is kept on the
                // subcatchment.
                var rainGage = SWMMStorm.GetOrCreate(parameters[1], Rain.GetOrCreate(Scenario.Name, Scenario));
                StormIndex = rainGage.Index;
                // The outlet is not linked here; the pair of this subcatchment and the outlet's
                // name is appended to childParent and left for the caller.
                childParent.Add(new Tuple<Object, object>(this, parameters[2]));
                // Setting Area goes through its setter, so with GeometryLink on the value can be
                // replaced right away by the area measured from the polygon.
                Area = Convert.ToDouble(parameters[3]);
                PercentImperv = Convert.ToDouble(parameters[4]);
                Width = Convert.ToDouble(parameters[5]);
                PercentSlope = Convert.ToDouble(parameters[6]);
                CurbLength = Convert.ToDouble(parameters[7]);
                // The optional ninth field names a snow pack; an existing one with that name is
                // reused, otherwise a new SnowPack with that name is assigned without being added
                // to the scenario's SnowPacks here.
                if (parameters.Length > 8)
                {
                    var snowpack = (Scenario as ScenarioSWMM).SnowPacks.Where(item => item.Name == parameters[8]).FirstOrDefault();
                    if (snowpack == null)
                        snowpack = new SnowPack() { Name = parameters[8] };
                    SnowPack = snowpack;
                }
            }
            catch (Exception exception)
            {
                // A parse failure stops at the failing field; properties already assigned before
                // it keep their new values.
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Populates the subarea properties that belongs to this <see cref="Subcatchment"/>
        /// </summary>
        /// <param name="parameters">The parameters that should be passed are: Name, NImperv, NPerv, DstoreImperv, DstorePerv, ZeroImperv, SubareaRouting, PercentRouted</param>
        public void PopulateSubAreaProperties(string[] parameters)
        {
            try
            {
                // parameters[0] holds the subcatchment name and is not read; the fields from index
                // 1 onward follow the order given in the summary.
                NImperv = Convert.ToDouble(parameters[1]);
                NPerv = Convert.ToDouble(parameters[2]);
                DstoreImperv = Convert.ToDouble(parameters[3]);
                DstorePerv = Convert.ToDouble(parameters[4]);
                ZeroImperv = Convert.ToDouble(parameters[5]);
                // Routing and percent routed are optional, so records with six or seven fields
                // leave the existing values in place.
                if (parameters.Length > 6)
                    SubareaRouting = (InternalRouting)Enum.Parse(typeof(InternalRouting), parameters[6], true);
                if (parameters.Length > 7)
                    PercentRouted = Convert.ToDouble(parameters[7]);
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Populates the infiltration properties that belongs to this <see cref="Subcatchment"/>
        /// </summary>
        /// <param name="parameters">The parameters that should be passed are: Name, MaxInfiltrationRate,MinInfiltrationRate,DecayConstant,DiyingTime,MaxInfiltrationVolume</param>
        public void PopulateInfiltrationProperties(string[] parameters)
        {
            try
            {
                // The Infiltration getter first swaps the stored object to the class of the
                // scenario's model, so each cast below matches the branch it is in. Curve number
                // and Green-Ampt read three values, Horton reads four plus an optional fifth.
                switch ((Scenario as ScenarioSWMM).SwmmOptions.InfiltrationModel)
                {
                    case InfiltrationModel.CurveNumber:
                        (Infiltration as CurveNumber).Number = Convert.ToDouble(parameters[1]);
                        (Infiltration as CurveNumber).Conductivity = Convert.ToDouble(parameters[2]);
                        (Infiltration as CurveNumber).DryingTime = Convert.ToDouble(parameters[3]);
                        break;
                    case InfiltrationModel.GreenAmpt:
                        (Infiltration as GreenAmpt).SuctionHead = Convert.ToDouble(parameters[1]);
                        (Infiltration as GreenAmpt).Conductivity = Convert.ToDouble(parameters[2]);
                        (Infiltration as GreenAmpt).InitialDeficit = Convert.ToDouble(parameters[3]);
                        break;
                    case InfiltrationModel.Horton:
                        (Infiltration as Horton).MaxInfiltrationRate = Convert.ToDouble(parameters[1]);
                        (Infiltration as Horton).MinInfiltrationRate = Convert.ToDouble(parameters[2]);
                        (Infiltration as Horton).DecayConstant = Convert.ToDouble(parameters[3]);
                        (Infiltration as Horton).DryingTime = Convert.ToDouble(parameters[4]);
                        if (parameters.Length > 5)
                            (Infiltration as Horton).MaxInfiltrationVolume = Convert.ToDouble(parameters[5]);
                        break;
                }

            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Populates the land use coverages that belongs to this <see cref="Subcatchment"/>
        /// </summary>
        /// <param name="parameters">The parameters that should be passed are: SubcatcmentName, LandUseName, Area1, LandUse2, Area2, LandUse3, Area3, LandUse4, Area4, LandUse5, Area5</param>
        public void PopulateCoverages(string[] parameters)
        {
            LandUse landUse = null;
            try
            {
                // Fields after the name alternate between a land use name at odd indices and its
                // area at even indices. For example, ["S1", "Res", "60", "Com", "40"] gives Res an
                // area of 60 and Com an area of 40.
                for (int i = 1; i < parameters.Length; i++)
                {
                    if (i % 2 == 1)
                    {
                        // GetOrCreate adds the land use to the scenario if it is new.
                        landUse = BaseQuality.GetOrCreate(parameters[i], typeof(LandUse), Scenario as ScenarioSWMM) as LandUse;
                    }
                    else
                    {
                        // Reading LandUses reconciles it first, so a land use just created usually
                        // already has a zero-area assignment, which is then updated in place.
                        var landUseAssign = LandUses.Where(item => item.LandUseId == landUse.Id).FirstOrDefault();
                        if (landUseAssign != null)
                        {
                            landUseAssign.Area = Convert.ToDouble(parameters[i]);
                        }
                        else
                        {
                            LandUses.Add(new LandUseAssignment(landUse, Convert.ToDouble(parameters[i])));
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Populates the buildup loadings that belongs to this <see cref="Subcatchment"/>
        /// </summary>
        /// <param name="parameters">The parameters that should be passed are: SubcatcmentName, Pollutant1, Loading1, Pollutant2, Loading2, Pollutant3, Loading3, Pollutant4, Loading4, Pollutant5, Loading5</param>
        public void PopulateBuildUpLoadings(string[] parameters)
        {
            // Each pollutant is applied only once its loading has been read, at the next pollutant
            // name or after the loop. For example, ["S1", "TSS", "10", "Pb", "0.5"] applies TSS at
            // 10 when "Pb" is reached and Pb at 0.5 at the end. A name without a following number
            // reuses the previous load, or -1 if no load has been read yet.
            double load = -1;
            Pollutant pollutant = null;
            try
            {
                for (int i = 1; i < parameters.Length; i++)
                {
                    if (i % 2 == 1)
                    {
                        if (pollutant != null)
                        {
                            SetBuildupLoad(pollutant, load);
                        }
                        pollutant = BaseQuality.GetOrCreate(parameters[i], typeof(Pollutant), Scenario as ScenarioSWMM) as Pollutant;
                    }
                    else
                    {
                        load = Convert.ToDouble(parameters[i]);
                    }
                }
                // Applies the last pollutant, which the loop never reaches because no further name
                // follows it.
                if (pollutant != null)
                {
                    SetBuildupLoad(pollutant, load);
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }


        }
        /// <summary>
        /// Replaces the existing assignment for the pollutant, or adds one if none exists.
        /// </summary>
        private void SetBuildupLoad(Pollutant pollutant, double load)
        {
            // Reading InitialBuildup reconciles it with the scenario before the search.
            var buildup = InitialBuildup;
            var existing = buildup.Where(item => item.Pollutant == pollutant).FirstOrDefault();
            // The existing assignment is replaced by a new object at the same position instead of
            // being changed in place, so the observable collection reports a replacement to its
            // listeners.
            if (existing != null)
                buildup[buildup.IndexOf(existing)] = new BuildupAssignment(pollutant, load);
            else
                buildup.Add(new BuildupAssignment(pollutant, load));
        }
        #endregion
    }
}
