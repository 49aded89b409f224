/*
 * Holds the input parameters for a wetland routing element: storage-area geometry and soil,
 * fringe-area soil and curve number, evapotranspiration, climate series indices and the outlet,
 * each shown in the property grid through its attributes. Every editable setter passes the old and
 * new value to SetModified before overwriting the field, and then raises OnPropertyChanged.
 * Choosing a soil texture or a land cover overwrites the dependent values through their own
 * setters. GenerateParameters flattens all of this into a float array whose meaning depends only
 * on position. The string indexer checks the water-quality land-use area against the largest area
 * on the storage curve.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.Schema;

namespace VO3.BusinessObjects.COtthymo.Route
{
    /// <summary>
    /// DataContract deserialization does not run field initializers or constructors, so any field
    /// missing from a stream arrives as 0 or null. The index getters turn 0 into 1, and the
    /// collection getters rebuild their lists when the field is null, so reads stay usable after
    /// loading.
    /// </summary>
    [DataContract]
    [ShapeType(global::GIS.BusinessObjects.ShapeTypes.Polylines)]
    [GlyphGroup(GlyphGroupType.Routes)]
    public class RouteWetland : VO3.BusinessObjects.Otthymo.Route.Route, ISoil, ILandCover, IContinuousGlyph, IRainGauge
    {
        /// <summary>
        /// Default starting depth of water in the storage area, in metres. GenerateParameters
        /// writes it at position 14.
        /// </summary>
        [DataMember] private decimal _initialWaterDepth = 0.1m;

        /// <summary>
        /// These five soil defaults belong together. Setting Texture replaces the last four with
        /// the values Soil returns for the chosen texture.
        /// </summary>
        [DataMember] private SoilTextureType _soil_texture = SoilTextureType.Clay;
        [DataMember] private decimal _soil_total_porosity = 0.475m;
        [DataMember] private decimal _soil_field_capacity = 0.378m;
        [DataMember] private decimal _soil_wilting_point = 0.265m;
        /// <summary>
        /// Exposed as SaturatedHydaulicConductivity, in mm/day according to its Description
        /// attribute.
        /// </summary>
        [DataMember] private decimal _soil_k = 6.1m;

        // Soil Percolation
        [DataMember] private decimal _bottomEffectiveK = 10.0m;
        /// <summary>
        /// Thickness of the soil layer under the ponded area, in metres. It is written next to
        /// BottomEffectiveK in the parameter array.
        /// </summary>
        [DataMember] private decimal _bottomThickness = 1.25m;

        /// <summary>
        /// CN and IA apply to the dry fringe area, and both are limited by NumberRange to 2 through
        /// 100.
        /// </summary>
        [DataMember] private decimal _cn = 80.0m;
        [DataMember] private decimal _bottomElevation = 10.0m;
        [DataMember] private decimal _ia = 5.0m;

        [DataMember] private LandCoverType _land_cover = LandCoverType.Crops;
        /// <summary>
        /// GI/PAN and VEGK3 defaults. Setting LandCoverType overwrites both with the values
        /// LandCover returns for the chosen cover.
        /// </summary>
        [DataMember] private decimal _gi_pan = 1.4m;
        [DataMember] private decimal _veg_k3 = 6.0m;
        /// <summary>
        /// Decides whether GenerateParameters writes the discharge curve at all.
        /// </summary>
        [DataMember] private WetlandOutletType _outletType = WetlandOutletType.StageDischarge;

        /// <summary>
        /// Land-use groups used by water quality. TotalArea sums their Area values.
        /// </summary>
        [DataMember] private ObservableCollection<LandUseGroup> _rwwaterquality = new ObservableCollection<LandUseGroup>();

        /// <summary>
        /// Stays null until StorageCurve is first read, which then fills in a default curve.
        /// </summary>
        [DataMember] private ObservableCollection<StageArea> _storageCurve;

        [DataMember] private ObservableCollection<StageFlow> _dischargeCurve;

        [Category("Water Quality")]
        [DisplayName("Land Use")]
        [Description("Simulates Water Quality.")]
        [PropertyOrder(24)]
        [OtthymoWaterQualityEditor]
        [System.ComponentModel.Browsable(false)]
        public virtual ObservableCollection<LandUseGroup> LandUseGroup
        {
            // Recreates the list when the field is null, for example after deserialization, so
            // callers never receive null.
            get 
            { 
                if (this._rwwaterquality == null)
                    this._rwwaterquality = new System.Collections.ObjectModel.ObservableCollection<LandUseGroup>();

                return this._rwwaterquality; 
            }
            set
            {
                // Collections are compared by reference here. Assigning the same instance does
                // nothing, but a different list with the same contents still counts as a change.
                if (
                    this._rwwaterquality == value)
                    return;

                // SetModified must run before the assignment so that it receives the previous
                // collection as the old value.
                SetModified(this, "LandUseGroup", _rwwaterquality, value);
                this._rwwaterquality = value;
                OnPropertyChanged(GetPropertyName(() => LandUseGroup));
            }
        }

        [System.ComponentModel.Browsable(false)]
        public virtual decimal TotalArea
        {
            get
            {
                // An empty list gives 0. The indexer treats 0 as no land use entered and reports
                // no area error.
                return this.LandUseGroup.Sum(a => a.Area);
            }
        }

        /// <summary>
        /// Zero means the index was never set. Each getter replaces it with 1, the first series.
        /// </summary>
        [DataMember] private int _stormIndex = 0, _tempIndex = 0, _evapIndex = 0, _gwIndex = 0;

        [Category("Climate")]
        [DisplayName("Precip ID")]
        [PropertyOrder(51)]
        [ShowInAttributeTable]
        [Description("The index of the precipitation time series data in selected precipitation group. If it doesn't exist, the first precipitation time series data will be used.")]
        public int StormIndex
        {
            get
            {
                // The getter writes 1 back into the field without calling SetModified or raising a
                // notification, so this lazy default is never recorded as an edit.
                if (_stormIndex == 0)
                {
                    _stormIndex = 1;
                }
                return _stormIndex;
            }
            set
            {
                // The comparison uses the raw field. If the field is still 0, assigning 1 counts
                // as a change even though the getter already returned 1.
                if (_stormIndex == value) return;
                SetModified(this, "StormIndex", _stormIndex, value);
                _stormIndex = value;
                OnPropertyChanged(GetPropertyName(() => StormIndex));
            }
        }

        [System.ComponentModel.Browsable(false)]
        public RainGauge RainGauge
        {
            // Always returns null, and the setter throws the value away. No rain gauge is stored
            // on this element.
            get { return null; }
            set { }
        }


        [Category("Climate")]
        [DisplayName("Temp ID")]
        [Description("The index of the temperature time series data in selected temperature group. If it doesn't exist, the first temperature time series data will be used.")]
        [PropertyOrder(51)]
        [ShowInAttributeTable]
        [NumberRange(1.0, 1000000.0, 0.0)]
        public int TemperatureIndex
        {
            get
            {
                if (_tempIndex == 0)
                {
                    _tempIndex = 1;
                }
                return _tempIndex;
            }
            set
            {
                // Same lazy-default and change-tracking pattern as StormIndex, applied to the
                // temperature series index.
                if (_tempIndex == value) return;
                SetModified(this, "TemperatureIndex", _tempIndex, value);
                _tempIndex = value;
                OnPropertyChanged(GetPropertyName(() => TemperatureIndex));
            }
        }

        [Category("Climate")]
        [DisplayName("Evap ID")]
        [Description("The index of the evaporation time series data in selected evaporation group. If it doesn't exist, the first evaparation time series data will be used.")]
        [PropertyOrder(52)]
        [ShowInAttributeTable]
        [NumberRange(1.0, 1000000.0, 0.0)]
        public int EvaporationIndex
        {
            get
            {
                if (_evapIndex == 0)
                {
                    _evapIndex = 1;
                }
                return _evapIndex;
            }
            set
            {
                // Same pattern again, for the evaporation series index.
                if (_evapIndex == value) return;
                SetModified(this, "EvaporationIndex", _evapIndex, value);
                _evapIndex = value;
                OnPropertyChanged(GetPropertyName(() => EvaporationIndex));
            }
        }


        [Category("Storage Area - Geometry")]
        [DisplayName("Initial Water Depth")]
        [PropertyUnits("m", "ft", 3.28084, 3)]
        [Description("The initial water depth (m)")]
        [NumberRange(0, 100, 0.1)]
        [PropertyOrder(20)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public decimal InitialWaterDepth
        {
            get { return _initialWaterDepth; }
            // There is no equality check, so assigning the current value still calls SetModified
            // and raises a notification. The same holds for the other plain decimal setters below.
            set
            {
                SetModified(this, "InitialWaterDepth", _initialWaterDepth, value);
                _initialWaterDepth = value;
                OnPropertyChanged(GetPropertyName(() => InitialWaterDepth));
            }
        }

        [Category("Storage Area - Geometry")]
        [DisplayName("Bottom Elevation")]
        [Description("Bottom elevation, m")]
        [NumberRange(0, 10000, 0)]
        [PropertyOrder(31)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public decimal BottomElevation
        {
            get { return _bottomElevation; }
            set
            {
                // Written at position 4 of the parameter array, in metres according to its
                // Description attribute.
                SetModified(this, "BottomElevation", _bottomElevation, value);
                _bottomElevation = value;
                OnPropertyChanged(GetPropertyName(() => BottomElevation));
            }
        }

        [Category("Storage Area - Geometry")]
        [DisplayName("Depth-Area Curve")]
        [Description("Depth-Area Curve")]
        [MergableProperty(true)]
        [PropertyOrder(32)]
        [CollectionEditor("Storage Curve Editor", MaxRows = 100, DisplayChart = true, ChartTitle = "Route Wetland",
            ChartXAxis = "Stage", ChartYAxis = "Area", SortedColumnName = "Stage")]
        public ObservableCollection<StageArea> StorageCurve
        {
            // The default curve has four points at stages 0, 0.5, 1.0 and 1.5, each with area 100,
            // so CalculateWetlandArea returns 100 until the user edits it.
            get
            {
                if (this._storageCurve == null)
                {
                    this._storageCurve = new System.Collections.ObjectModel.ObservableCollection<StageArea>();
                    this._storageCurve.Add(new StageArea() {Stage = 0.000m, Area = 100});
                    this._storageCurve.Add(new StageArea() {Stage = 0.5000m, Area = 100});
                    this._storageCurve.Add(new StageArea() {Stage = 1.0000m, Area = 100});
                    this._storageCurve.Add(new StageArea() {Stage = 1.5000m, Area = 100});
                }
                return this._storageCurve;
            }
            set
            {
                // This uses the two-argument SetModified overload with the old collection, and
                // runs before the field is replaced. There is no equality check, so every
                // assignment is treated as a change.
                SetModified(this._storageCurve, value);
                this._storageCurve = value;
                OnPropertyChanged(GetPropertyName(() => StorageCurve));
            }
        }

        [Category("Storage Area - Soil")]
        [DisplayName("Soil Thickness (m)")]
        [Description("Thickness of the soil layer constraining movement between surface and ground water, m")]
        [NumberRange(0, 10, 0)]
        [PropertyOrder(21)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public decimal BottomThickness
        {
            get { return _bottomThickness; }
            set
            {
                SetModified(this, "BottomThickness", _bottomThickness, value);
                _bottomThickness = value;
                OnPropertyChanged(GetPropertyName(() => BottomThickness));
            }
        }

        [Category("Storage Area - Soil")]
        [DisplayName("Hydraulic Conductivity (mm/day)")]
        [Description("Saturated hydraulic conductivity for soils in areas with ponded water, mm/day")]
        [NumberRange(0, 10000, 0)]
        [PropertyOrder(22)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public decimal BottomEffectiveK
        {
            get { return _bottomEffectiveK; }
            set
            {
                // Written at position 2 of the parameter array, in mm/day according to its
                // Description attribute.
                SetModified(this, "BottomEffectiveK", _bottomEffectiveK, value);
                _bottomEffectiveK = value;
                OnPropertyChanged(GetPropertyName(() => BottomEffectiveK));
            }
        }

        [Category("Storage Area - Soil")]
        [DisplayName("Groundwater ID")]
        [Description("The index of the groundwater elevation time series data in selected groundwater elevation group. ")]
        [PropertyOrder(23)]
        [ShowInAttributeTable]
        [NumberRange(1.0, 1000000.0, 0.0)]
        public int GroundwaterIndex
        {
            get
            {
                // Same lazy-default pattern as the climate indices. GenerateParameters never reads
                // this index.
                if (_gwIndex == 0)
                {
                    _gwIndex = 1;
                }
                return _gwIndex;
            }
            set
            {
                if (_gwIndex == value) return;
                SetModified(this, "GroundwaterIndex", _gwIndex, value);
                _gwIndex = value;
                OnPropertyChanged(GetPropertyName(() => GroundwaterIndex));
            }
        }

        public override System.Array ResultTypes
        {
            get
            {
                // The result kinds offered for this element are every value of
                // ContinuousOtthymoRouteWetlandResultType.
                return Enum.GetValues(typeof (ContinuousOtthymoRouteWetlandResultType));
            }
        }

        [Category("Fringe Area")]
        [DisplayName("Soil Texture")]
        [Description("The dominant soil texture.")]
        [PropertyOrder(26)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public SoilTextureType Texture
        {
            get { return _soil_texture; }
            set
            {
                // The early return keeps a reselection of the same texture from overwriting values
                // the user entered by hand for porosity, field capacity, wilting point or
                // conductivity.
                if (_soil_texture == value) return;
                SetModified(this, "Texture", _soil_texture, value);
                _soil_texture = value;
                OnPropertyChanged(GetPropertyName(() => Texture));

                // These four assignments go through the public setters, so each derived value
                // records its own modification and raises its own notification after the Texture
                // notification. Any hand-entered values are replaced.
                TotalPorosity = Soil.getTotalPorosity(value);
                FieldCapacity = Soil.getFieldCapacity(value);
                WiltingPoint = Soil.getWiltingPoint(value);
                SaturatedHydaulicConductivity = Soil.getSaturatedHydraulicConductivity(value);
            }
        }

        [Category("Fringe Area")]
        [DisplayName("Total Porosity")]
        [Description("The volumetric water content of a soil (volume of water per total volume) when its pore spaces are at saturated, vol/vol.")]
        [NumberRange(0, 1.0, 0)]
        [PropertyOrder(27)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal TotalPorosity
        {
            get { return _soil_total_porosity; }
            set
            {
                // Written at position 5 of the parameter array. NumberRange limits it to 0 through
                // 1, a fraction of volume.
                SetModified(this, "TotalPorosity", _soil_total_porosity, value);
                _soil_total_porosity = value;
                OnPropertyChanged(GetPropertyName(() => TotalPorosity));
            }
        }

        [Category("Fringe Area")]
        [DisplayName("Field Capacity")]
        [Description("The amount of water a well-drained soil holds after free water has drained off, or the maximum amount it can hold against gravity, vol/vol. The moisture content at a tension of 1/3 atmosphere is usually used.")]
        [NumberRange(0, 1.0, 0)]
        [PropertyOrder(28)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal FieldCapacity
        {
            get { return _soil_field_capacity; }
            set
            {
                // Written at position 6 of the parameter array.
                SetModified(this, "FieldCapacity", _soil_field_capacity, value);
                _soil_field_capacity = value;
                OnPropertyChanged(GetPropertyName(() => FieldCapacity));
            }
        }

        [Category("Fringe Area")]
        [DisplayName("Wilting Point")]
        [Description("The soil moisture content at which plants can no longer obtain enough moisture to meet transpiration requirements, vol/vol. They wilt and die unless water is added to the soil. The moisture content at a tension of 15 atmospheres is accepted as a good estimate of the wilting point.")]
        [NumberRange(0, 1.0, 0)]
        [PropertyOrder(29)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal WiltingPoint
        {
            get { return _soil_wilting_point; }
            set
            {
                // Written at position 7 of the parameter array.
                SetModified(this, "WiltingPoint", _soil_wilting_point, value);
                _soil_wilting_point = value;
                OnPropertyChanged(GetPropertyName(() => WiltingPoint));
            }
        }

        [Category("Fringe Area")]
        [DisplayName("Saturated K")]
        [Description("Saturated Hydraulic Conductivity (mm/day)")]
        [NumberRange(0, 10000, 0)]
        [PropertyOrder(30)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal SaturatedHydaulicConductivity
        {
            get { return _soil_k; }
            set
            {
                // Written at position 8 of the parameter array, right after the wilting point.
                SetModified(this, "SaturatedHydaulicConductivity", _soil_k, value);
                _soil_k = value;
                OnPropertyChanged(GetPropertyName(() => SaturatedHydaulicConductivity));
            }
        }

        [System.ComponentModel.Browsable(false)]
        public decimal PercolationCoefficient
        {
            // Recomputed from Texture on every read, and the setter ignores its value, so this
            // coefficient cannot be set separately. It fills position 9 of the parameter array.
            get { return Soil.getPercolationCoefficient(Texture); }
            set
            {

            }
        }

        [System.ComponentModel.Browsable(false)]
        public decimal SoilInfiltrationRate
        {
            // Derived from Texture on every read, and assignments are ignored. GenerateParameters
            // does not write it.
            get { return Soil.getInfiltrationRate(Texture); }
            set
            {

            }
        }

        [System.ComponentModel.Browsable(false)]
        public decimal WettingFrontSuctionHead
        {
            // Derived from Texture on every read, and assignments are ignored. GenerateParameters
            // does not write it.
            get { return Soil.getWettingFrontSuctionHead(Texture); }
            set
            {

            }
        }

        [Category("Fringe Area")]
        [DisplayName("CN Value")]
        [Description("The curve number for the dry area in the wetland")]
        [NumberRange(2, 100, 1)]
        [PropertyOrder(31)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public virtual decimal CN
        {
            get { return _cn; }
            set
            {
                // Written at position 12 of the parameter array.
                SetModified(this, "CN", _cn, value);
                _cn = value;
                OnPropertyChanged(GetPropertyName(() => CN));
            }
        }

        [Category("Fringe Area")]
        [DisplayName("IA")]
        [Description("The depression storage, mm")]
        [NumberRange(2, 100, 1)]
        [PropertyOrder(32)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public virtual decimal IA
        {
            get { return _ia; }
            set
            {
                // Depression storage in mm, written at position 13 of the parameter array.
                SetModified(this, "IA", _ia, value);
                _ia = value;
                OnPropertyChanged(GetPropertyName(() => IA));
            }
        }

        [Category("Evapotranspiraton")]
        [DisplayName("Land Cover")]
        [Description("The dominant land cover of pervious area.")]
        [PropertyOrder(100)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public LandCoverType LandCoverType
        {
            get { return _land_cover; }
            set
            {
                // The early return keeps a reselection of the same cover from discarding
                // hand-edited GI/PAN and VEGK3 values.
                if (_land_cover == value) return;
                // The modification is recorded, and the notification raised, under the name
                // "LandCover", not the property name LandCoverType.
                SetModified(this, "LandCover", _land_cover, value);
                _land_cover = value;
                OnPropertyChanged("LandCover");

                // Both assignments go through the public setters, so each records its own
                // modification and notification.
                GrowthIndexPanEvaporationRatio = LandCover.getGrowthIndexPanEvaporationRatio(value);
                ETOpportunityCoefficient = LandCover.getETOpportunityCoefficient(value);
            }
        }

        [Category("Evapotranspiraton")]
        [DisplayName("GI/PAN")]
        [Description("Ratio of growth index to pan evaporation. Used to convert the pan evaporation to potential evapotranspiration. 1.0-1.2 for short grasses, 1.2-1.6 for crops up to shoulder height, and 1.6-2.0 for forest.")]
        [NumberRange(0, 2, 0)]
        [PropertyOrder(101)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal GrowthIndexPanEvaporationRatio
        {
            get { return _gi_pan; }
            set
            {
                // Written at position 10 of the parameter array. NumberRange limits it to 0
                // through 2.
                SetModified(this, "GrowthIndexPanEvaporationRatio", _gi_pan, value);
                _gi_pan = value;
                OnPropertyChanged(GetPropertyName(() => GrowthIndexPanEvaporationRatio));
            }
        }

        [Category("Evapotranspiraton")]
        [DisplayName("VEGK3")]
        [Description("ET opportunity coefficient. Used to calculate the evapotranspiration opportunity representing the maximal amount of water available for evaporatranspiration.")]
        [NumberRange(0, 10, 0)]
        [PropertyOrder(102)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal ETOpportunityCoefficient
        {
            get { return _veg_k3; }
            set
            {
                // Written at position 11 of the parameter array, right after GI/PAN.
                SetModified(this, "ETOpportunityCoefficient", _veg_k3, value);
                _veg_k3 = value;
                OnPropertyChanged(GetPropertyName(() => ETOpportunityCoefficient));
            }
        }

        [Category("Outlet")]
        [DisplayName("Type")]
        [MergableProperty(true)]
        [PropertyOrder(22)]
        public WetlandOutletType OutletType
        {
            get { return _outletType; }
            set
            {
                // Has an equality check like the enum-valued Texture and LandCoverType setters.
                // GenerateParameters writes it as an integer.
                if (_outletType == value) return;
                SetModified(this, "OutletType", _outletType, value);
                _outletType = value;
                OnPropertyChanged(GetPropertyName(() => OutletType));
            }
        }

        [Category("Outlet")]
        [DisplayName("Discharge Curve")]
        [Description("Stage-Discharge Table")]
        [MergableProperty(true)]
        [PropertyOrder(23)]
        [CollectionEditor("Discharge Curve Editor", MaxRows = 100, DisplayChart = true, ChartTitle = "Route Wetland",
            ChartXAxis = "Stage", ChartYAxis = "Flow", SortedColumnName = "Stage")]
        public ObservableCollection<StageFlow> DischargeCurve
        {
            // The default discharge curve uses the same four stages as the default storage curve,
            // each with a flow of 0.010.
            get
            {
                if (this._dischargeCurve == null)
                {
                    this._dischargeCurve = new System.Collections.ObjectModel.ObservableCollection<StageFlow>();
                    this._dischargeCurve.Add(new StageFlow() {Stage = 0.000m, Flow = 0.010m});
                    this._dischargeCurve.Add(new StageFlow() {Stage = 0.5000m, Flow = 0.010m});
                    this._dischargeCurve.Add(new StageFlow() {Stage = 1.0000m, Flow = 0.010m});
                    this._dischargeCurve.Add(new StageFlow() {Stage = 1.5000m, Flow = 0.010m});
                }
                return this._dischargeCurve;
            }
            set
            {
                // Same two-argument SetModified call as StorageCurve. It must run before the field
                // is replaced.
                SetModified(this._dischargeCurve, value);
                this._dischargeCurve = value;
                OnPropertyChanged(GetPropertyName(() => DischargeCurve));
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override int DT
        {
            // Passes straight through to the base class. The override exists only to hide DT from
            // the property grid.
            get { return base.DT; }
            set { base.DT = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public override int InflowType
        {
            // Only the first parent glyph is checked. With no parent the result is 0. A parent
            // that is not an LID gives 1. A Chamber or Bioretention parent gives 1, 3 or 4 when
            // this wetland is its major, minor or underdrain flow glyph. Any other LID parent
            // gives 3 for major and 4 for minor. If no reference matches, the result stays 0. For
            // example, the wetland set as a Bioretention's underdrain flow glyph yields 4.
            get
            {
                int inflowType = 0;
                // Count() is the LINQ call; the shown code only needs it to be empty-safe before
                // indexing [0].
                if (this.ParentGlyphs.Count() == 0)
                    return inflowType;

                if (this.ParentGlyphs[0] is VO3.BusinessObjects.Otthymo.LID.LID)
                {
                    if (this.ParentGlyphs[0] is VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber || this.ParentGlyphs[0] is VO3.BusinessObjects.Otthymo.LID.Bioretention)
                    {
                        // ReferenceEquals matches on object identity, so a copy of this wetland
                        // attached to the LID does not match.
                        if (ReferenceEquals(this, (this.ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).MajorFlowGlyph))
                            inflowType = 1;
                        else if (ReferenceEquals(this, (this.ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).MinorFlowGlyph))
                            inflowType = 3;
                        else if (ReferenceEquals(this, (this.ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).UnderdrainFlowGlyph))
                            inflowType = 4;
                    }
                    else
                    {
                        if (ReferenceEquals(this, (this.ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).MajorFlowGlyph))
                            inflowType = 3;
                        else if (ReferenceEquals(this, (this.ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).MinorFlowGlyph))
                            inflowType = 4;
                    }
                }
                else
                {
                    inflowType = 1;
                }

                return inflowType;
            }
        }

        /// <summary>
        /// Base-class errors come first. The water-quality check runs only for the LandUseGroup
        /// column, or for an empty column name meaning the whole object, and only when the scenario
        /// has water quality available.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                var returnString = string.Empty;
                returnString += base[columnName];
                if ((string.IsNullOrEmpty(columnName) || columnName == GetPropertyName(() => this.LandUseGroup)) && this.Scenario.IsWaterQualityAvailable)
                {
                    // Since && binds tighter than ||, this flags any nonzero land-use total that
                    // differs from the largest storage area. With a largest area of 100, totals of
                    // 80 or 120 are errors, while 100 or 0 pass.
                    if (this.TotalArea > CalculateWetlandArea() || this.TotalArea > 0 && this.TotalArea < CalculateWetlandArea())
                    {
                        returnString += System.Environment.NewLine + Resources.VO3_E_WATERQUALITY_AREA + this.Name + System.Environment.NewLine;
                    }
                }

                // TrimEnd removes the trailing newline added above. ErrorFlag is set as a side
                // effect of reading the indexer, so it reflects the most recently queried column.
                returnString = returnString.TrimEnd();
                ErrorFlag = !string.IsNullOrEmpty(returnString);
                return returnString;
            }
        }

        public override float[] GenerateParameters()
        {
            // Values are identified only by position. The layout is: 1.0, parent run sequence or
            // -1, 14 scalar parameters ending with InflowType at position 15, the storage point
            // count at 16, then stage and area pairs, the outlet type, an optional discharge count
            // with stage and flow pairs, and a closing -1. With both default curves and a
            // StageDischarge outlet, the array has 36 floats.
            var parameters = new System.Collections.Generic.List<float>();
            parameters.Add(1.0f);
            parameters.Add(-1.0f);
            // Only the first parent's RunSequence is used. Without a parent, position 1 keeps -1.
            if (this.ParentGlyphs.Count > 0)
                parameters[1] = this.ParentGlyphs[0].RunSequence;

            parameters.Add((float)this.BottomEffectiveK);
            parameters.Add((float)this.BottomThickness);
            parameters.Add((float)this.BottomElevation);

            parameters.Add((float)this.TotalPorosity);
            parameters.Add((float)this.FieldCapacity);
            parameters.Add((float)this.WiltingPoint);
            parameters.Add((float)this.SaturatedHydaulicConductivity);

            parameters.Add((float)this.PercolationCoefficient);

            parameters.Add((float)this.GrowthIndexPanEvaporationRatio);
            parameters.Add((float)this.ETOpportunityCoefficient);

            parameters.Add((float)this.CN);
            parameters.Add((float)this.IA);
            parameters.Add((float)this.InitialWaterDepth);
            // The integer inflow code is converted implicitly to float.
            parameters.Add(this.InflowType);

            // The count comes before the pairs so that a reader can tell where the stage and area
            // list ends. Reading StorageCurve here also creates the default curve if none exists.
            parameters.Add(this.StorageCurve.Count);
            for (int i = 0; i < StorageCurve.Count; i++)
            {
                var area = StorageCurve[i];
                parameters.Add(System.Convert.ToSingle(area.Stage));
                parameters.Add(System.Convert.ToSingle(area.Area));
            }

            // The enum is cast to int and stored as float, so changing the enum's numeric values
            // would change what is written here.
            parameters.Add((int)this.OutletType);
            // Other outlet types write neither a count nor pairs, so the closing -1 follows the
            // outlet type directly.
            if (this.OutletType == WetlandOutletType.StageDischarge || this.OutletType == WetlandOutletType.StorageIndication)
            {
                parameters.Add(this.DischargeCurve.Count);
                for (int i = 0; i < DischargeCurve.Count; i++)
                {
                    var stageFlow = DischargeCurve[i];
                    parameters.Add(System.Convert.ToSingle(stageFlow.Stage));
                    parameters.Add(System.Convert.ToSingle(stageFlow.Flow));
                }
            }

            // Closes the record.
            parameters.Add(-1.0f);

            return parameters.ToArray();
        }

        public override System.Collections.Generic.Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            // A null from the base is replaced by an empty dictionary. Dictionary.Add throws if
            // the key already exists, so the base result must not already contain LandUseGroup.
            var browsableDict = base.GetPropertiesAndBrowsables() ?? new System.Collections.Generic.Dictionary<string, bool>();
            // The land-use editor is shown only when the scenario has water quality available,
            // which matches the indexer's check.
            browsableDict.Add(GetPropertyName(() => this.LandUseGroup), this.Scenario.IsWaterQualityAvailable);

            return browsableDict;
        }

        /// <summary>
        /// Returns the largest Area on the storage curve, starting from 0, so an empty curve or one
        /// with no positive area gives 0. The default curve gives 100. The indexer calls this to
        /// validate the land-use total.
        /// </summary>
        public decimal CalculateWetlandArea()
        {
            decimal ret = decimal.Zero;
            foreach (var item in StorageCurve)
            {
                if (item.Area > ret)
                    ret = item.Area;
            }
            return ret;
        }
    }
}
