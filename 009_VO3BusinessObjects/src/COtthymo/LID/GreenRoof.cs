/*
 * Models a green roof for continuous simulation. It extends the base green roof with
 * climate-series indices, a rain-gauge link, land-cover coefficients and engineered-soil
 * parameters, all edited through a property grid. Most setters record the old and new value with
 * SetModified, then store the value and raise OnPropertyChanged. Changing land cover or soil
 * texture overwrites the dependent coefficients with values from the LandCover and Soil lookups.
 * The rain gauge is serialized only as a Guid; the getter rebuilds the object reference from the
 * scenario. GenerateParameters flattens the current state into a fixed-order float array that ends
 * with -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Interfaces;
using VALRENO;
using VALRENO.Common.Metadata;

namespace VO3.BusinessObjects.COtthymo.LID
{
    /// <summary>
    /// DataContractSerializer matches stored data by this contract name and namespace, so changing
    /// either stops existing saved data from mapping onto this class.
    /// </summary>
    [DataContract(Name = "C_VO_OTT_GREENROOF", Namespace = "http://schemas.datacontract.org/2004/07/VO3.BusinessObjects.COtthymo.LID")]
    public class GreenRoof : VO3.BusinessObjects.Otthymo.LID.GreenRoof, VO3.BusinessObjects.COtthymo.IContinuousGlyph, VO3.BusinessObjects.Interfaces.IRainGauge, VO3.BusinessObjects.COtthymo.ILandCover
    {
        /// <summary>
        /// Serialized as StormIndex. An unset value of 0 is turned into 1 the first time the getter
        /// reads it, and the same holds for the temperature and evaporation indices below.
        /// </summary>
        [DataMember(Name = "StormIndex")]
        private int _stormIndex;
        [DataMember(Name = "TempIndex")]
        private int _tempIndex;
        [DataMember(Name = "EvapIndex")]
        private int _evapIndex;

        /// <summary>
        /// The gauge's identity is persisted only as this Guid. _rainGauge is a cache that is not
        /// serialized and is rebuilt by the RainGauge getter after loading.
        /// </summary>
        [DataMember(Name = "RainGaugeId")]
        private Guid _rainGaugeId;
        private RainGauge _rainGauge;


        /// <summary>
        /// Hidden from the property grid; it reads and writes straight through to the base class.
        /// </summary>
        [Browsable(false)]
        public override int DT
        {
            get { return base.DT; }
            set { base.DT = value; }
        }


        /// <summary>
        /// Browsable(false) keeps this property out of the grid even though it carries a combo-box
        /// editor bound to RainGauges.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("RAINGAUGE")]
        [Description("RainGauge")]
        [ComboBoxEdit("RainGauges",false, false)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(50)]
        [PropertyUnitsAttribute(false)]
        [Browsable(false)]
        public RainGauge RainGauge
        {
            get
            {
                // Without a scenario nothing is resolved, and the cached reference is returned as
                // it is; it can be null right after deserialization.
                if (Scenario != null)
                {
                    // The gauge is looked up again when the cache is empty, when it no longer
                    // matches the stored id, or when it has been removed from the scenario's list.
                    if (_rainGauge == null || _rainGauge.Id != _rainGaugeId || Scenario.RainGauges.IndexOf(_rainGauge) == -1)
                    {
                        _rainGauge = null;
                        // Linear search by Id. When a match is found, both the cache and the id
                        // refer to it.
                        foreach (RainGauge gauge in Scenario.RainGauges)
                        {
                            if (gauge.Id == _rainGaugeId)
                            {
                                _rainGauge = gauge;
                                _rainGaugeId = _rainGauge.Id;
                                break;
                            }
                        }

                        // If no gauge has the stored id, the first gauge is used, or null if the
                        // list is empty. _rainGaugeId keeps the old id, so every later read
                        // searches again and picks up that gauge if it reappears.
                        if (_rainGauge == null)
                        {
                            _rainGauge = Scenario.RainGauges.FirstOrDefault();
                        }
                    }
                }

                return _rainGauge;
            }
            set
            {
                // Assigning the current gauge again does nothing and raises no notification.
                if (value == _rainGauge) return;
                // A null assignment leaves the stored gauge and id unchanged but still raises
                // PropertyChanged. The getter will then resolve the old id again.
                if (value != null)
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
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(51)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        [Description("The index of the precipitation time series data in selected precipitation group. If it doesn't exist, the first precipitation time series data will be used.")]
        public int StormIndex
        {
            get
            {
                // The getter writes the default back to the field, so a freshly created object
                // returns 1 and later serializes StormIndex as 1 rather than 0.
                if (_stormIndex == 0)
                    _stormIndex = 1;
                return _stormIndex;
            }
            set
            {
                // The equality guard stops repeated assignments of the same index from creating
                // change records.
                if (_stormIndex == value) return;

                SetModified(this, "StormIndex", _stormIndex, value);

                _stormIndex = value;
                OnPropertyChanged("StormIndex");
            }
        }

        [Category("Climate")]
        [DisplayName("Temp ID")]
        [Description("The index of the temperature time series data in selected temperature group. If it doesn't exist, the first temperature time series data will be used.")]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(51)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        [NumberRange(1, 1000000, 0)]
        public int TemperatureIndex
        {
            get
            {
                // Same rule as StormIndex: a stored 0 reads as 1 and is written back.
                if (_tempIndex == 0)
                    _tempIndex = 1;
                return _tempIndex;
            }
            set
            {
                if (_tempIndex == value) return;

                SetModified(this, "TemperatureIndex", _tempIndex, value);

                _tempIndex = value;
                OnPropertyChanged("TemperatureIndex");
            }
        }

        [Category("Climate")]
        [DisplayName("Evap ID")]
        [Description("The index of the evaporation time series data in selected evaporation group. If it doesn't exist, the first evaparation time series data will be used.")]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(52)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        [NumberRange(1, 1000000, 0)]
        public int EvaporationIndex
        {
            get
            {
                // Same rule as StormIndex: a stored 0 reads as 1 and is written back.
                if (_evapIndex == 0)
                    _evapIndex = 1;
                return _evapIndex;
            }
            set
            {
                if (_evapIndex == value) return;

                SetModified(this, "EvaporationIndex", _evapIndex, value);

                _evapIndex = value;
                OnPropertyChanged("EvaporationIndex");
            }
        }

        [Category("Land Cover")]
        [DisplayName("Land Cover")]
        [Description("The dominant land cover of pervious area.")]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(100)]
        [System.Windows.Controls.WpfPropertyGrid.VisibleInFormulaAttribute(true)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        public LandCoverType LandCoverType
        {
            get { return _land_cover; }
            set
            {
                // Unlike the coefficient setters below, this one skips assignments that change
                // nothing, so re-selecting the same cover keeps any hand-edited coefficients.
                if (_land_cover == value) return;

                // The change record and the notification both use the key "LandCover", which is
                // also the data member name of the backing field.
                SetModified(this, "LandCover", _land_cover, value);

                _land_cover = value;
                OnPropertyChanged("LandCover");

                // A new land cover replaces GI/PAN and VEGK3 with lookup values, discarding manual
                // edits. Each assignment goes through its own setter, so each is recorded and
                // notified separately.
                GrowthIndexPanEvaporationRatio = LandCover.getGrowthIndexPanEvaporationRatio(value);
                ETOpportunityCoefficient = LandCover.getETOpportunityCoefficient(value);
            }
        }

        [DataMember(Name = "LandCover")]
        private LandCoverType _land_cover = LandCoverType.Crops;

        [Category("Land Cover")]
        [DisplayName("GI/PAN")]
        [Description("Ratio of growth index to pan evaporation. Used to convert the pan evaporation to potential evapotranspiration. 1.0-1.2 for short grasses, 1.2-1.6 for crops up to shoulder height, and 1.6-2.0 for forest.")]
        [NumberRange(0, 2, 0)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(101)]
        [System.Windows.Controls.WpfPropertyGrid.VisibleInFormulaAttribute(true)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        public decimal GrowthIndexPanEvaporationRatio
        {
            get { return _gi_pan; }
            set
            {
                // There is no equality guard here, so every assignment is recorded as a
                // modification, even one that keeps the same value.
                SetModified(this, "GrowthIndexPanEvaporationRatio", _gi_pan, value);

                _gi_pan = value;
                OnPropertyChanged("GrowthIndexPanEvaporationRatio");
            }
        }

        [DataMember(Name = "GIPAN")]
        private decimal _gi_pan = 1.4M;

        [Category("Land Cover")]
        [DisplayName("VEGK3")]
        [Description("ET opportunity coefficient. Used to calculate the evapotranspiration opportunity representing the maximal amount of water available for evaporatranspiration.")]
        [NumberRange(0, 10, 0)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(102)]
        [System.Windows.Controls.WpfPropertyGrid.VisibleInFormulaAttribute(true)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        public decimal ETOpportunityCoefficient
        {
            get { return _veg_k3; }
            set
            {
                SetModified(this, "ETOpportunityCoefficient", _veg_k3, value);

                _veg_k3 = value;
                OnPropertyChanged("ETOpportunityCoefficient");
            }
        }

        [DataMember(Name = "K3")]
        private decimal _veg_k3 = 6.0M;

        [Category("Engineered Soil Layer")]
        [DisplayName("Soil Moisture")]
        [Description(" Initial soil moisture content of the engineered soil layer (fraction)")]
        [NumberRange(0, 1, 0)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(11)]
        [System.Windows.Controls.WpfPropertyGrid.VisibleInFormulaAttribute(true)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        public virtual decimal EngineeredMoisture
        {
            // The value is stored in _initalSoilMoisture, a field not declared in this class.
            get { return _initalSoilMoisture; }
            set
            {
                SetModified(this, "EngineeredMoisture", _initalSoilMoisture, value);

                _initalSoilMoisture = value;
                OnPropertyChanged("EngineeredMoisture");
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Depth")]
        [Description("Depth of Soil Layer")]
        [PropertyUnitsAttribute("m", "ft", 3.2808399, 3)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(12)]
        [System.Windows.Controls.WpfPropertyGrid.VisibleInFormulaAttribute(true)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        public virtual decimal EngineeredDepth
        {
            // The value is stored in _soil_depth, a field not declared in this class.
            get { return _soil_depth; }
            set
            {
                SetModified(this, "EngineeredDepth", _soil_depth, value);

                _soil_depth = value;
                OnPropertyChanged("EngineeredDepth");
            }
        }

        [Category("Engineered Soil Layer")]
        public override SoilTextureType Texture
        {
            get { return _soil_texture; }
            set
            {
                // Re-selecting the same texture returns early, so soil values typed in by hand are
                // not reset.
                if (_soil_texture == value) return;

                SetModified(this, "Texture", _soil_texture, value);

                _soil_texture = value;
                OnPropertyChanged("Texture");
                // A texture change overwrites these four soil coefficients with the Soil lookup
                // values, and each assignment makes its own change record. Total porosity is not
                // refreshed here.
                FieldCapacity = Soil.getFieldCapacity(value);
                WiltingPoint = Soil.getWiltingPoint(value);
                SaturatedHydaulicConductivity = Soil.getSaturatedHydraulicConductivity(value);
                WettingFrontSuctionHead = Soil.getWettingFrontSuctionHead(value);
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Field Capacity")]
        [Description("The amount of water a well-drained soil holds after free water has drained off, or the maximum amount it can hold against gravity, vol/vol. The moisture content at a tension of 1/3 atmosphere is usually used.")]
        [NumberRange(0, 1, 0)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(28)]
        [System.Windows.Controls.WpfPropertyGrid.VisibleInFormulaAttribute(true)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        public decimal FieldCapacity
        {
            get { return _soil_field_capacity; }
            set
            {
                SetModified(this, "FieldCapacity", _soil_field_capacity, value);

                _soil_field_capacity = value;
                OnPropertyChanged("FieldCapacity");
            }
        }

        [DataMember(Name = "FC")]
        private decimal _soil_field_capacity = 0.232M;

        [Category("Engineered Soil Layer")]
        [DisplayName("Wilting Point")]
        [Description("The soil moisture content at which plants can no longer obtain enough moisture to meet transpiration requirements, vol/vol. They wilt and die unless water is added to the soil. The moisture content at a tension of 15 atmospheres is accepted as a good estimate of the wilting point.")]
        [NumberRange(0, 1, 0)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(29)]
        [System.Windows.Controls.WpfPropertyGrid.VisibleInFormulaAttribute(true)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        public decimal WiltingPoint
        {
            get { return _soil_wilting_point; }
            set
            {
                SetModified(this, "WiltingPoint", _soil_wilting_point, value);

                _soil_wilting_point = value;
                OnPropertyChanged("WiltingPoint");
            }
        }

        [DataMember(Name = "WP")]
        private decimal _soil_wilting_point = 0.116M;

        [Category("Engineered Soil Layer")]
        [DisplayName("Saturated K")]
        [Description("Saturated Hydraulic Conductivity (mm/day)")]
        [NumberRange(0, 10000, 0)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(30)]
        [System.Windows.Controls.WpfPropertyGrid.VisibleInFormulaAttribute(true)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        public decimal SaturatedHydaulicConductivity
        {
            get { return _soil_k; }
            set
            {
                SetModified(this, "SaturatedHydaulicConductivity", _soil_k, value);

                _soil_k = value;
                OnPropertyChanged("SaturatedHydaulicConductivity");
            }
        }

        [DataMember(Name = "Ksat")]
        private decimal _soil_k = 79.2M;

        [Category("Engineered Soil Layer")]
        [DisplayName("Suction Head")]
        [Description("Wetting Front Suction Head")]
        [NumberRange(0, 10000, 0)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(31)]
        [System.Windows.Controls.WpfPropertyGrid.VisibleInFormulaAttribute(true)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        public decimal WettingFrontSuctionHead
        {
            get { return _soil_wetting_front_suctionhead; }
            set
            {
                SetModified(this, "WettingFrontSuctionHead", _soil_wetting_front_suctionhead, value);

                _soil_wetting_front_suctionhead = value;
                OnPropertyChanged("WettingFrontSuctionHead");
            }
        }

        [DataMember(Name = "WFSH")]
        private decimal _soil_wetting_front_suctionhead = 88.9M;

        #region BRAP Backward compapability

        /// <summary>
        /// Always derived from Texture. The setter ignores assignments, so a value supplied by a
        /// caller or by old data is dropped.
        /// </summary>
        [Browsable(false)]
        public decimal PercolationCoefficient
        {
            get { return Soil.getPercolationCoefficient(Texture); }
            set { }
        }

        #endregion

        #region Base


        /// <summary>
        /// Computed from Texture on every read, and the empty setter discards assignments, so this
        /// value can only be changed by changing the texture.
        /// </summary>
        [Browsable(false)]
        public override decimal SoilInfiltrationRate
        {
            get { return Soil.getInfiltrationRate(Texture); }
            set { }
        }

        /// <summary>
        /// Reports the texture's seepage value from the Soil lookup. Assignments are ignored.
        /// </summary>
        [Browsable(false)]
        public override decimal EngineeredInfil
        {
            get { return Soil.getSeepage(Texture); }
            set { }
        }

        [Browsable(false)]
        public override decimal Drawdown
        {
            get { return base.Drawdown; }
            set { base.Drawdown = value; }
        }

        /// <summary>
        /// Lists every member of the green-roof result enum, in the order Enum.GetValues returns
        /// them.
        /// </summary>
        public override Array ResultTypes
        {
            get
            {
                return Enum.GetValues(typeof(ContinuousOtthymoGreenRoofResultType));
            }
        }

        /// <summary>
        /// Builds the simulation input in a fixed order: 20 scalar values, a storage-curve count
        /// followed by stage/area pairs, a depth-curve count followed by depth/discharge pairs,
        /// then TSS, TP and -1. For example, 3 storage points and 2 depth points give 20 + 1 + 6 +
        /// 1 + 4 + 3 = 35 floats. ParentGlyphs must have at least one entry.
        /// </summary>
        public override float[] GenerateParameters()
        {
            List<float> parameters = new List<float>();

            parameters.Add(1);
            parameters.Add(ParentGlyphs[0].RunSequence);
            parameters.Add((float)Width);
            parameters.Add((float)Length);
            parameters.Add(StormIndex);
            parameters.Add(TemperatureIndex);
            parameters.Add(EvaporationIndex);
            parameters.Add((float)EngineeredMoisture);
            parameters.Add((float)TotalPorosity);
            parameters.Add((float)FieldCapacity);
            parameters.Add((float)WiltingPoint);
            parameters.Add((float)SaturatedHydaulicConductivity);
            parameters.Add((float)WettingFrontSuctionHead);
            parameters.Add((float)EngineeredDepth);
            parameters.Add((float)Height);
            parameters.Add((float)Porosity);
            // With a stage-discharge outlet the invert is written as 0, and the depth curve below
            // describes the outflow.
            parameters.Add(OutletType == LIDOutletType.StageDischarge ? 0 : (float)Invert);
            parameters.Add((float)GrowthIndexPanEvaporationRatio);
            parameters.Add((float)ETOpportunityCoefficient);
            parameters.Add((float)InflowType);
            // Each curve is capped at 100 points. The count written matches the number of pairs
            // that follow, so a curve with 150 points writes 100 and then 200 floats.
            parameters.Add(Math.Min(100, StorageCurve.Count));
            for (int i = 0; i < Math.Min(100, StorageCurve.Count); i++)
            {
                StageArea sa = StorageCurve[i];
                // Stage and area are narrowed to single precision, so small differences in the
                // stored values can round away.
                parameters.Add(Convert.ToSingle(sa.Stage));
                parameters.Add(Convert.ToSingle(sa.Area));
            }
            parameters.Add(Math.Min(100, DepthCurve.Count));
            for (int i = 0; i < Math.Min(100, DepthCurve.Count); i++)
            {
                DepthDischarge dd = DepthCurve[i];
                parameters.Add(Convert.ToSingle(dd.Depth));
                parameters.Add(Convert.ToSingle(dd.Discharge));
            }

            parameters.Add((float)TSSRemovalEfficiency);
            parameters.Add((float)TPRemovalEfficiency);
            parameters.Add((float)-1); // end marker

            return parameters.ToArray();
        }
                
        #endregion
    }
}
