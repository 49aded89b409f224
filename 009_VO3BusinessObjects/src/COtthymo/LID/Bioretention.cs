/*
 * Extends the base bioretention model with continuous-simulation inputs: a rain gauge picked from
 * the scenario, climate series indices, land-cover evapotranspiration factors and soil-layer
 * properties. Changing Texture or LandCoverType fills dependent soil or evapotranspiration values
 * from the Soil and LandCover lookups, and the setters record each change through SetModified
 * before raising PropertyChanged. The indexer adds to the base validation and updates ErrorFlag,
 * while GetWarnings checks underdrain pipe spacing. GenerateParameters packs base geometry, these
 * inputs and three lookup tables into one flat Single array whose positions must stay in a fixed
 * order.
 */
namespace VO3.BusinessObjects.COtthymo.LID
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows.Controls.WpfPropertyGrid;
    using VALRENO;
    using VALRENO.Common;
    using VALRENO.Common.Metadata;
    using global::GIS.BusinessObjects;
    using global::GIS.BusinessObjects.Attributes;
    using VO3.BusinessObjects;
    using VO3.BusinessObjects.CustomEditors;
    using VO3.BusinessObjects.Interfaces;
    using VO3.BusinessObjects.Otthymo;
    using VO3.BusinessObjects.Otthymo.LID;
    using VO3.BusinessObjects.Properties;
    using VO3.BusinessObjects.Schema;

    [DataContract]
    public class Bioretention 
        : Otthymo.LID.Bioretention
        , IContinuousGlyph
        , IRainGauge
        , ILandCover
        , ISoil
    {
        #region Backing Fields

        /// <summary>
        /// Zero means unset for this and the next two indices; their getters turn zero into 1 on
        /// first read.
        /// </summary>
        [DataMember] private Int32 _stormIndex;
        [DataMember] private Int32 _tempIndex;
        [DataMember] private Int32 _evapIndex;
        /// <summary>
        /// Only the gauge's id is serialized; the instance below has no DataMember and is looked up
        /// again from the scenario by this id.
        /// </summary>
        [DataMember] private Guid _rainGaugeId;
        /// <summary>
        /// Cached instance that the RainGauge getter checks against the id and the scenario list
        /// before returning it.
        /// </summary>
        private RainGauge _rainGauge;
        /// <summary>
        /// These soil defaults apply until Texture is set; a texture change overwrites all of them
        /// except total porosity.
        /// </summary>
        [DataMember] private Decimal _soil_total_porosity = 0.463m;
        [DataMember] private Decimal _soil_field_capacity = 0.232m;
        [DataMember] private Decimal _soil_wilting_point = 0.116m;
        [DataMember] private Decimal _soil_k = 79.2m;
        [DataMember] private Decimal _soil_wetting_front_suctionhead = 88.9m;
        /// <summary>
        /// LandCover and the two evapotranspiration factors after it start as a matching set, and a
        /// new land cover replaces both factors.
        /// </summary>
        [DataMember] private LandCoverType _land_cover = LandCoverType.Crops;
        [DataMember] private Decimal _gi_pan = 1.4m;
        [DataMember] private Decimal _veg_k3 = 6.0m;

        #endregion

        #region Public Properties

        /// <summary>
        /// Hidden from the property grid but still passed straight to the base value.
        /// </summary>
        [Browsable(false)]
        public override Int32 DT
        {
            get { return base.DT; }
            set { base.DT = value; }
        }

        [Category("Parameter")]
        [DisplayName("RAINGAUGE")]
        [Description("RainGauge")]
        [ComboBoxEdit("RainGauges", false)]
        [PropertyOrder(50)]
        [PropertyUnits(false)]
        [Browsable(false)]
        public RainGauge RainGauge
        {
            get
            {
                // Without a scenario the cached instance is returned as it is, which may be null
                // after deserialization.
                if (Scenario != null)
                {
                    // See if we already have the right instance
                    if (ReferenceEquals(_rainGauge, null)
                        || _rainGauge.Id != _rainGaugeId
                        || Scenario.RainGauges.IndexOf(_rainGauge) == -1)
                    {
                        _rainGauge = null;

                        // Look for the right instance in our list
                        foreach (RainGauge s in Scenario.RainGauges)
                        {
                            if (s.Id == _rainGaugeId)
                            {
                                _rainGauge = s;
                                _rainGaugeId = _rainGauge.Id;
                                break;
                            }
                        }

                        // If we can't find the instance, get the first one
                        if (ReferenceEquals(_rainGauge, null))
                        {
                            // This fallback leaves _rainGaugeId unchanged, so the id still names
                            // the missing gauge and every later read repeats the search.
                            _rainGauge = Scenario.RainGauges.FirstOrDefault();
                        }
                    }
                }

                return _rainGauge;
            }
            set
            {
                // Assigning the same instance does nothing, so no modification is recorded and no
                // event is raised.
                if (ReferenceEquals(value, _rainGauge))
                {
                    return;
                }

                // A null value keeps the current gauge and id but still raises the change
                // notification below.
                if (!ReferenceEquals(value, null))
                {
                    SetModified(this, "RainGauge", _rainGauge, value);
                    _rainGauge = value;
                    _rainGaugeId = _rainGauge.Id;
                }

                OnPropertyChanged("RainGauge");
            }
        }
        
        [Category("Climate")]
        [DisplayName("Precip ID")]
        [Description("The index of the precipitation time series data in selected precipitation group. If it doesn't exist, the first precipitation time series data will be used.")]
        [PropertyOrder(51)]
        [ShowInAttributeTable("", "")]
        public Int32 StormIndex
        {
            get
            {
                // Normalizing here writes the field without SetModified, so reading never records
                // a modification.
                if (_stormIndex == 0)
                {
                    _stormIndex = 1;
                }
                return _stormIndex;
            }
            set
            {
                // The comparison uses the raw field, so setting 0 while it is already 0 returns
                // early; setting 0 from 3 stores 0, which reads back as 1.
                if (_stormIndex == value)
                {
                    return;
                }

                SetModified(this, "StormIndex", _stormIndex, value);
                _stormIndex = value;
                OnPropertyChanged("StormIndex");
            }
        }

        [Category("Climate")]
        [DisplayName("Temp ID")]
        [Description("The index of the temperature time series data in selected temperature group. If it doesn't exist, the first temperature time series data will be used.")]
        [PropertyOrder(51)]
        [ShowInAttributeTable("", "")]
        [NumberRange(1, 1000000, 0)]
        public Int32 TemperatureIndex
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
                if (_tempIndex == value)
                {
                    return;
                }

                SetModified(this, "TemperatureIndex", _tempIndex, value);
                _tempIndex = value;
                OnPropertyChanged("TemperatureIndex");
            }
        }

        [Category("Climate")]
        [DisplayName("Evap ID")]
        [Description("The index of the evaporation time series data in selected evaporation group. If it doesn't exist, the first evaparation time series data will be used.")]
        [PropertyOrder(52)]
        [ShowInAttributeTable("", "")]
        [NumberRange(1, 1000000, 0)]
        public Int32 EvaporationIndex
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
                if (_evapIndex == value)
                {
                    return;
                }

                SetModified(this, "EvaporationIndex", _evapIndex, value);
                _evapIndex = value;
                OnPropertyChanged("EvaporationIndex");
            }
        }

        [Category("Evapotranspiraton")]
        [DisplayName("Land Cover")]
        [Description("The dominant land cover of pervious area.")]
        [PropertyOrder(100)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public LandCoverType LandCoverType
        {
            get
            {
                return _land_cover;
            }
            set
            {
                // Only a real change goes on to replace the two evapotranspiration factors, so
                // values the user entered stay in place while the land cover is unchanged.
                if (_land_cover == value)
                {
                    return;
                }

                SetModified(this, "LandCover", _land_cover, value);
                _land_cover = value;
                OnPropertyChanged("LandCover");
                // The derived values go through their own setters, so each one records its own
                // modification and raises its own event after the land cover's.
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
        [ShowInAttributeTable("", "")]
        public Decimal GrowthIndexPanEvaporationRatio
        {
            get { return _gi_pan; }
            set
            {
                // With no equality check, assigning the current value still records a modification
                // and raises the event; the same holds for the other plain soil and
                // evapotranspiration setters.
                SetModified(this, "GrowthIndexPanEvaporationRatio", _gi_pan, value);
                _gi_pan = value;
                OnPropertyChanged("GrowthIndexPanEvaporationRatio");
            }
        }

        [Category("Evapotranspiraton")]
        [DisplayName("VEGK3")]
        [Description("ET opportunity coefficient. Used to calculate the evapotranspiration opportunity representing the maximal amount of water available for evaporatranspiration.")]
        [NumberRange(0, 10, 0)]
        [PropertyOrder(102)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public Decimal ETOpportunityCoefficient
        {
            get { return _veg_k3; }
            set
            {
                SetModified(this, "ETOpportunityCoefficient", _veg_k3, value);
                _veg_k3 = value;
                OnPropertyChanged("ETOpportunityCoefficient");
            }
        }

        [Category("Soil Layer")]
        public override SoilTextureType Texture
        {
            get
            {
                return _soil_texture;
            }
            set
            {
                if (_soil_texture == value)
                {
                    return;
                }

                SetModified(this, "Texture", _soil_texture, value);
                _soil_texture = value;
                OnPropertyChanged("Texture");
                // Four soil values are replaced from the texture lookup; TotalPorosity is not
                // derived here and keeps its current value.
                FieldCapacity = Soil.getFieldCapacity(value);
                WiltingPoint = Soil.getWiltingPoint(value);
                SaturatedHydaulicConductivity = Soil.getSaturatedHydraulicConductivity(value);
                WettingFrontSuctionHead = Soil.getWettingFrontSuctionHead(value);
            }
        }

        [Category("Soil Layer")]
        [DisplayName("Total Porosity")]
        [Description("The volumetric water content of a soil (volume of water per total volume) when its pore spaces are at saturated, vol/vol.")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(27)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public Decimal TotalPorosity
        {
            get { return  _soil_total_porosity; }
            set
            {
                SetModified(this, "TotalPorosity", _soil_total_porosity, value);
                _soil_total_porosity = value;
                OnPropertyChanged("TotalPorosity");
            }
        }

        [Category("Soil Layer")]
        [DisplayName("Field Capacity")]
        [Description("The amount of water a well-drained soil holds after free water has drained off, or the maximum amount it can hold against gravity, vol/vol. The moisture content at a tension of 1/3 atmosphere is usually used.")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(28)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public Decimal FieldCapacity
        {
            get { return _soil_field_capacity; }
            set
            {
                SetModified(this, "FieldCapacity", _soil_field_capacity, value);
                _soil_field_capacity = value;
                OnPropertyChanged("FieldCapacity");
            }
        }

        [Category("Soil Layer")]
        [DisplayName("Wilting Point")]
        [Description("The soil moisture content at which plants can no longer obtain enough moisture to meet transpiration requirements, vol/vol. They wilt and die unless water is added to the soil. The moisture content at a tension of 15 atmospheres is accepted as a good estimate of the wilting point.")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(29)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public Decimal WiltingPoint
        {
            get { return _soil_wilting_point; }
            set
            {
                SetModified(this, "WiltingPoint", _soil_wilting_point, value);
                _soil_wilting_point = value;
                OnPropertyChanged("WiltingPoint");
            }
        }

        [Category("Soil Layer")]
        [DisplayName("Saturated K")]
        [Description("Saturated Hydraulic Conductivity (mm/day)")]
        [NumberRange(0, 10000, 0)]
        [PropertyOrder(30)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public Decimal SaturatedHydaulicConductivity
        {
            get { return _soil_k; }
            set
            {
                SetModified(this, "SaturatedHydaulicConductivity", _soil_k, value);
                _soil_k = value;
                OnPropertyChanged("SaturatedHydaulicConductivity");
            }
        }

        [Category("Soil Layer")]
        [DisplayName("Suction Head")]
        [Description("Wetting Front Suction Head")]
        [NumberRange(0, 10000, 0)]
        [PropertyOrder(31)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public Decimal WettingFrontSuctionHead
        {
            get { return _soil_wetting_front_suctionhead; }
            set
            {
                SetModified(this, "WettingFrontSuctionHead", _soil_wetting_front_suctionhead, value);
                _soil_wetting_front_suctionhead = value;
                OnPropertyChanged("WettingFrontSuctionHead");
            }
        }

        [Browsable(false)]
        public Decimal PercolationCoefficient
        {
            // Always computed from Texture; the empty setter discards any assigned value, and
            // SoilInfiltrationRate below works the same way.
            get { return Soil.getPercolationCoefficient(Texture); }
            set { }
        }

        [Browsable(false)]
        public override Decimal SoilInfiltrationRate
        {
            get { return Soil.getInfiltrationRate(Texture); }
            set { }
        }

        #region ContinuousGlyphBase Implementation

        [Browsable(false)]
        public override Decimal Drawdown
        {
            get { return base.Drawdown; }
            set { base.Drawdown = value; }
        }

        public override Array ResultTypes
        {
            get
            {
                // Returns every member of the bioretention result-type enumeration, in declaration
                // order.
                return Enum.GetValues(typeof(ContinuousOtthymoBioretentionResultType));
            }
        }

        #endregion


        #endregion

        #region Data Validation

        public override string this[string columnName]
        {
            get
            {
                // Starts from the base class's message for the column; an empty result means the
                // column is valid.
                string result = base[columnName];

                if (string.IsNullOrEmpty(result) == false)
                {
                    result += Environment.NewLine;
                }

                // An empty char array makes TrimEnd strip trailing white space, so the newline
                // appended above is removed again.
                result = result.TrimEnd(new char[] { });

                // Reading any column updates ErrorFlag, so the flag reflects the column read most
                // recently.
                ErrorFlag = !string.IsNullOrEmpty(result);

                return result;
            }
        }

        public override string GetWarnings(string columnName)
        {
            string result = string.Empty;

            // A null or empty column name asks for every warning, and only the orifice coefficient
            // column triggers this check.
            if (string.IsNullOrEmpty(columnName) || columnName == "OrificeCoeff")
            {
                if (SimulateUnderdrain)
                {
                    // Spacing is the diameter left after the pipe rows, divided by the row count;
                    // for example, Diameter 1.0, PipeRows 2 and DValue 0.1 give (1.0 − 0.2) / 2 =
                    // 0.4, which warns when YValue exceeds 0.4.
                    Double rowSpacing = (Diameter - PipeRows * DValue) / PipeRows;
                    if (rowSpacing < YValue)
                    {
                        result += VO3.BusinessObjects.Properties.Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_WARNING;
                    }
                }
            }

            // Removes trailing CR and LF characters so the message ends without a line break.
            result = result.TrimEnd("\r\n".ToCharArray());
            return result;
        }

        #endregion

        /// <summary>
        /// Values are read by position, so inserting, removing or reordering any Add changes the
        /// meaning of every value after it.
        /// </summary>
        public override Single[] GenerateParameters()
        {
            List<Single> result = new List<Single>();

            // The array begins with a constant 1 and then the run sequence of the first parent
            // glyph, so at least one parent is required or indexing throws.
            result.Add(1F);
            result.Add(ParentGlyphs[0].RunSequence);
            // Decimal inputs are narrowed to Single, which keeps only about seven significant
            // digits.
            result.Add((Single)Width);
            result.Add((Single)Length);
            result.Add((Single)EngineeredDepth);
            result.Add((Single)Porosity);
            result.Add((Single)StorageSeepage);
            result.Add((Single)EngineeredMoisture);
            result.Add((Single)TotalPorosity);
            result.Add((Single)FieldCapacity);
            result.Add((Single)WiltingPoint);
            result.Add((Single)SaturatedHydaulicConductivity);
            result.Add((Single)WettingFrontSuctionHead);
            result.Add((Single)Height);
            result.Add((Single)MulchDepth);
            result.Add((Single)MulchPorosity);
            // For a stage-discharge outlet the invert is sent as 0 instead of the stored value.
            result.Add(OutletType == LIDOutletType.StageDischarge ? 0 : (Single)Invert);
            result.Add(StormIndex);
            result.Add(TemperatureIndex);
            result.Add(EvaporationIndex);
            result.Add((Single)GrowthIndexPanEvaporationRatio);
            result.Add((Single)ETOpportunityCoefficient);
            result.Add(InflowType);
            // Flags are encoded as 1 or 0.
            result.Add(SimulateUnderdrain ? 1 : 0);
            result.Add(SimulateOutflow ? 1 : 0);
            result.Add((Single)EngineeredInfil);

            // Each table is written as its count followed by value pairs; after the 26 fixed
            // values, 2 storage points, 1 discharge pair and 3 depth points give 5 + 3 + 7 more
            // values, and the 3 trailing ones make 44.
            result.Add(StorageCurve.Count);
            for (Int32 i = 0; i < StorageCurve.Count; i++)
            {
                StageArea storageCurveData = StorageCurve[i];
                result.Add(Convert.ToSingle(storageCurveData.Stage));
                result.Add(Convert.ToSingle(storageCurveData.Area));
            }

            result.Add(DischargeStorage.Count);
            for (Int32 i = 0; i < DischargeStorage.Count; i++)
            {
                DischargeStorage dischargeStorage = DischargeStorage[i];
                result.Add(Convert.ToSingle(dischargeStorage.Discharge));
                result.Add(Convert.ToSingle(dischargeStorage.Storage));
            }

            // At most 100 pairs are written, and the count matches the pairs emitted. With 120
            // points the header says 100 and 100 pairs are emitted.
            result.Add(Math.Min(100, DepthCurve.Count));
            for (Int32 i = 0; i < Math.Min(100, DepthCurve.Count); i++)
            {
                DepthDischarge depthDischargeData = DepthCurve[i];
                result.Add(Convert.ToSingle(depthDischargeData.Depth));
                result.Add(Convert.ToSingle(depthDischargeData.Discharge));
            }

            result.Add((Single)TSSRemovalEfficiency);
            result.Add((Single)TPRemovalEfficiency);
            // The -1 closes the array after the two removal efficiencies.
            result.Add(-1);

            return result.ToArray();
        }
    }
}
