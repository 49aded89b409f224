/*
 * Models a rain garden for continuous simulation by extending the base rain garden with a rain
 * gauge link, climate series indices, land cover and engineered soil parameters. Choosing a soil
 * texture or land cover pushes looked-up defaults into the dependent properties through their own
 * setters. Most setters follow one pattern: record the change with SetModified, store the field,
 * then raise OnPropertyChanged. The indexer adds porosity and moisture checks to the base
 * validation and sets ErrorFlag. GenerateParameters flattens the current values into a float array
 * in a fixed order that the consumer of the array relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Schema;
using VALRENO;
using System.Windows.Controls.WpfPropertyGrid;
using GIS.BusinessObjects.Attributes;
using VALRENO.Common;
using VALRENO.Common.Metadata;

namespace VO3.BusinessObjects.COtthymo.LID
{
    /// <summary>
    /// Only fields marked DataMember are serialized, so the cached gauge object is rebuilt from the
    /// stored gauge id when it is read.
    /// </summary>
    [DataContract]
    public class RainGarden : VO3.BusinessObjects.Otthymo.LID.RainGarden, ILandCover, IContinuousGlyph, VO3.BusinessObjects.Interfaces.IRainGauge
    {
        public RainGarden()
            :base()
        {
        }

        #region Properties
        /// <summary>
        /// Initial engineered soil values; setting Texture overwrites all four from the Soil
        /// lookups.
        /// </summary>
        [DataMember]
        private decimal _soil_field_capacity = 0.232M;

        [DataMember]
        private decimal _soil_wilting_point = 0.116M;

        [DataMember]
        private decimal _soil_k = 79.2M;

        [DataMember]
        private decimal _soil_wetting_front_suctionhead = 88.9M;

        #endregion

        /// <summary>
        /// A stored zero means unset; each index getter reports and stores 1 in its place.
        /// </summary>
        [DataMember]
        private int _stormIndex;

        [DataMember]
        private int _tempIndex;

        [DataMember]
        private int _evapIndex;

        /// <summary>
        /// Hidden from the property grid only; the value is still kept by the base class.
        /// </summary>
        [Browsable(false)]
        public override int DT
        {
            get
            {
                return base.DT;
            }
            set
            {
                base.DT = value;
            }
        }
        [Browsable(false)]
        public override bool Flow
        {
            get
            {
                return base.Flow;
            }
            set
            {
                base.Flow = value;
            }
        }

        #region Rainfall Series
        [DataMember]
        private Guid _rainGaugeId;
        /// <summary>
        /// Cache of the gauge resolved from _rainGaugeId; it is not serialized.
        /// </summary>
        private RainGauge _rainGauge;

        [Category("Parameter")]
        [DisplayName("RAINGAUGE")]
        [Description("RainGauge")]
        [ComboBoxEdit("RainGauges", false, false, "", "")]
        [PropertyOrder(50)]
        [PropertyUnits(false)]
        [Browsable(false)]
        public RainGauge RainGauge
        {
            get
            {
                // Without a scenario there is nothing to resolve against, so the cached value,
                // possibly null, is returned as is.
                if (this.Scenario != null)
                {
                    // The cache is rebuilt when it is empty, when its id no longer matches the
                    // stored id, or when the gauge is no longer in the scenario list.
                    if (_rainGauge == null || _rainGauge.Id != _rainGaugeId || this.Scenario.RainGauges.IndexOf(_rainGauge) == -1)
                    {
                        _rainGauge = null;
                        foreach (var item in this.Scenario.RainGauges)
                        {
                            if (item.Id == _rainGaugeId)
                            {
                                _rainGauge = item;
                                _rainGaugeId = _rainGauge.Id;
                                break;
                            }
                        }

                        // If no gauge matches the stored id, the first gauge is used, or null if
                        // the scenario has none. The stored id is left unchanged in this case, so
                        // the mismatch check above runs the lookup again on every read.
                        if (_rainGauge == null)
                        {
                            _rainGauge = this.Scenario.RainGauges.FirstOrDefault();
                        }
                    }
                }

                return _rainGauge;
            }
            set 
            {
                // Compares references, so assigning the gauge already held does nothing.
                if (value == _rainGauge)
                {
                    return;
                }

                // Assigning null leaves both the cached gauge and its id unchanged, yet the
                // notification below is still raised.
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
        [PropertyOrder(51)]
        [ShowInAttributeTable]
        [Description("The index of the precipitation time series data in selected precipitation group. If it doesn't exist, the first precipitation time series data will be used.")]
        public int StormIndex
        {
            get
            {
                // Reading the index writes 1 into the field, so a fresh object that is read and
                // then saved stores 1 rather than 0.
                if (_stormIndex == 0)
                {
                    _stormIndex = 1;
                }
                return _stormIndex;
            }
            set
            {
                // Setting 0 is stored, but the next read turns it back into 1.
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
        [ShowInAttributeTable]
        [NumberRange(1, 1000000, 0)]
        public int TemperatureIndex
        {
            get
            {
                // Same zero-to-one rule as StormIndex.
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
        [ShowInAttributeTable]
        [NumberRange(1, 1000000, 0)]
        public int EvaporationIndex
        {
            get
            {
                // Same zero-to-one rule as StormIndex.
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
        #endregion

        #region Land Cover Component
        [DataMember]
        private LandCoverType _land_cover = LandCoverType.Crops;
        [Category("Land Cover")]
        [PropertyOrder(100)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        [DisplayName("Land Cover")]
        [Description("The dominant land cover of pervious area.")]
        public LandCoverType LandCoverType
        {
            get
            {
                return _land_cover;
            }
            set
            {
                if (_land_cover == value)
                {
                    return;
                }
                // The change is recorded and announced under the name "LandCover", not
                // "LandCoverType".
                SetModified(this, "LandCover", _land_cover, value);
                _land_cover = value;
                OnPropertyChanged("LandCover");
                // The ratio and the coefficient are set through their own setters, so each records
                // its own modification and notification after the land cover change.
                GrowthIndexPanEvaporationRatio = LandCover.getGrowthIndexPanEvaporationRatio(value);
                ETOpportunityCoefficient = LandCover.getETOpportunityCoefficient(value);
            }
        }

        [DataMember]
        private decimal _gi_pan = 1.4M;
        [Category("Land Cover")]
        [PropertyOrder(101)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        [DisplayName("GI/PAN")]
        [Description("Ratio of growth index to pan evaporation. Used to convert the pan evaporation to potential evapotranspiration. 1.0-1.2 for short grasses, 1.2-1.6 for crops up to shoulder height, and 1.6-2.0 for forest.")]
        [NumberRange(0, 2, 0)]
        public decimal GrowthIndexPanEvaporationRatio
        {
            get
            {
                return _gi_pan;
            }
            set
            {
                // There is no equality check here, so every assignment is recorded as a
                // modification even when the value is the same.
                SetModified(this, "GrowthIndexPanEvaporationRatio", _gi_pan, value);
                _gi_pan = value;
                OnPropertyChanged("GrowthIndexPanEvaporationRatio");
            }
        }

        [DataMember]
        private decimal _veg_k3 = 6.0M;
        [Category("Land Cover")]
        [PropertyOrder(102)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        [DisplayName("VEGK3")]
        [Description("ET opportunity coefficient. Used to calculate the evapotranspiration opportunity representing the maximal amount of water available for evaporatranspiration.")]
        [NumberRange(0, 10, 0)]
        public decimal ETOpportunityCoefficient
        {
            get
            {
                return _veg_k3;
            }
            set
            {
                // Same unconditional record-and-notify pattern as GrowthIndexPanEvaporationRatio.
                SetModified(this, "ETOpportunityCoefficient", _veg_k3, value);
                _veg_k3 = value;
                OnPropertyChanged("ETOpportunityCoefficient");
            }
        }
        #endregion

        #region Engineered Soil
        [Category("Engineered Soil Layer")]
        public override SoilTextureType Texture
        {
            get
            {
                // _soil_texture is inherited from the base rain garden.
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
                // Every texture change resets porosity, field capacity, wilting point,
                // conductivity and suction head. Any values the user entered for them earlier are
                // replaced.
                EngineeredPorosity = Soil.getTotalPorosity(value);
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
        [PropertyOrder(28)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal FieldCapacity
        {
            get
            {
                return _soil_field_capacity;
            }
            set
            {
                // Unconditional record-and-notify. The NumberRange of 0 to 1 is declared by
                // attribute only and is not enforced in this setter.
                SetModified(this, "FieldCapacity", _soil_field_capacity, value);
                _soil_field_capacity = value;
                OnPropertyChanged("FieldCapacity");
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Wilting Point")]
        [Description("The soil moisture content at which plants can no longer obtain enough moisture to meet transpiration requirements, vol/vol. They wilt and die unless water is added to the soil. The moisture content at a tension of 15 atmospheres is accepted as a good estimate of the wilting point.")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(29)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal WiltingPoint
        {
            get
            {
                return _soil_wilting_point;
            }
            set
            {
                SetModified(this, "WiltingPoint", _soil_wilting_point, value);
                _soil_wilting_point = value;
                OnPropertyChanged("WiltingPoint");
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Saturated K")]
        [Description("Saturated Hydraulic Conductivity (mm/day)")]
        [NumberRange(0, 10000, 0)]
        [PropertyOrder(30)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal SaturatedHydaulicConductivity
        {
            get
            {
                return _soil_k;
            }
            set
            {
                // Stored as entered. The attribute declares a 0 to 10000 range, and the
                // description gives the unit as mm/day.
                SetModified(this, "SaturatedHydaulicConductivity", _soil_k, value);
                _soil_k = value;
                OnPropertyChanged("SaturatedHydaulicConductivity");
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Suction Head")]
        [Description("Wetting Front Suction Head")]
        [NumberRange(0, 10000, 0)]
        [PropertyOrder(31)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal WettingFrontSuctionHead
        {
            get
            {
                return _soil_wetting_front_suctionhead;
            }
            set
            {
                SetModified(this, "WettingFrontSuctionHead", _soil_wetting_front_suctionhead, value);
                _soil_wetting_front_suctionhead = value;
                OnPropertyChanged("WettingFrontSuctionHead");
            }
        }

        [Browsable(false)]
        public decimal PercolationCoefficient
        {
            get
            {
                // Always derived from Texture; assignments to this property are discarded.
                return Soil.getPercolationCoefficient(this.Texture);
            }
            set
            {
            }
        }

        [Browsable(false)]
        public override decimal SoilInfiltrationRate
        {
            get
            {
                // Like PercolationCoefficient, derived from Texture, and the setter ignores its
                // value.
                return Soil.getInfiltrationRate(this.Texture);
            }
            set
            {
            }
        }

        [Browsable(false)]
        public override decimal EngineeredInfil
        {
            get
            {
                // Seepage comes from the texture lookup, so EngineeredInfil cannot be set on its
                // own.
                return Soil.getSeepage(Texture);
            }
            set
            {
            }
        }

        [Browsable(false)]
        public override decimal Drawdown
        {
            get
            {
                return base.Drawdown;
            }
            set
            {
                base.Drawdown = value;
            }
        }
        #endregion

        public override Array ResultTypes
        {
            get
            {
                // Lists the continuous rain garden result types instead of those of the base
                // class.
                return Enum.GetValues(typeof(ContinuousOtthymoRainGardenResultType));
            }
        }

        /// <summary>
        /// An empty or null columnName runs every check. A specific name runs only the checks
        /// registered for it, plus whatever the base indexer returns.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                // Base messages come first. A newline is added after them so the messages added
                // here start on their own line.
                string result = base[columnName];

                if (!string.IsNullOrEmpty(result))
                {
                    result += System.Environment.NewLine;
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "TotalPorosity")
                {
                    // Porosity must lie in (0, 1]. For example, 0 or 1.2 add the message and 1.0
                    // passes.
                    if (EngineeredPorosity <= 0 || EngineeredPorosity > 1)
                    {
                        result += Properties.Resources.SOAKAWAYPIT_VALIDATE_Porosity + System.Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Moisture")
                {
                    // Moisture may not exceed porosity. For example, moisture 0.40 with porosity
                    // 0.35 adds the message, and 0.35 with 0.35 passes.
                    if (EngineeredMoisture > EngineeredPorosity)
                    {
                        result += Properties.Resources.SOAKAWAYPIT_VALIDATE_Moisture + System.Environment.NewLine;
                    }
                }

                // Removes the trailing newline left by the last message, so a result with no
                // messages ends up empty.
                result = result.TrimEnd();

                // ErrorFlag reflects only the checks run by this call, so querying a single column
                // can clear a flag that was set by an earlier full check.
                ErrorFlag = !string.IsNullOrEmpty(result);
                return result;
            }
        }

        /// <summary>
        /// The array is ordered as follows: a leading 1.0, sixteen scalar parameters, the inflow
        /// type, the storage point count n with n stage/area pairs, the two removal efficiencies,
        /// and a trailing -1. Its length is 21 + 2n, so a three-point curve gives 27 floats.
        /// </summary>
        public override float[] GenerateParameters()
        {
            List<float> paras = new List<float>();
            paras.Add(1.0f);
            // Index 0 is read without a guard, so ParentGlyphs must hold at least one glyph. Its
            // RunSequence identifies the surface that drains into the garden.
            paras.Add(ParentGlyphs[0].RunSequence);//controlled surface id
            paras.Add((float)Width);//width
            paras.Add((float)Length);//length
            // The three indices go through their getters, so an unset index is written as 1.
            paras.Add(StormIndex);//precipitation
            paras.Add(TemperatureIndex);//temperature
            paras.Add(EvaporationIndex);//evaporation
            paras.Add((float)EngineeredMoisture);//moisture
            paras.Add((float)EngineeredPorosity);//porosity
            paras.Add((float)FieldCapacity);
            paras.Add((float)WiltingPoint);
            paras.Add((float)SaturatedHydaulicConductivity);
            paras.Add((float)WettingFrontSuctionHead);
            // The decimal and double values in this list are narrowed to float, so they can lose
            // precision.
            paras.Add((float)EngineeredDepth);//depth                                    
            paras.Add((float)GrowthIndexPanEvaporationRatio);//gi_pan
            paras.Add((float)ETOpportunityCoefficient);//veg_k3
            paras.Add((float)InflowType);//inflow type
            // The count comes before the pairs so the reader knows how many stage/area values
            // follow.
            paras.Add((float)StorageCurve.Count);//depth-area
            for (int i = 0; i < StorageCurve.Count; i++)
            {
                StageArea item = StorageCurve[i];
                // Stage is written before area for each point, in list order.
                paras.Add(Convert.ToSingle(item.Stage));
                paras.Add(Convert.ToSingle(item.Area));
            }
            paras.Add((float)TSSRemovalEfficiency);
            paras.Add((float)TPRemovalEfficiency);
            // The trailing -1 marks the end of this element's parameters.
            paras.Add(-1.0f);

            return paras.ToArray();
        }

    }
}
