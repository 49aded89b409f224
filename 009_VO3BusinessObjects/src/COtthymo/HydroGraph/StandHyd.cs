/*
 * Extends the base stand hydrograph glyph with soil and land-cover parameters, temperature and
 * evaporation series indexes and an inter-event time, edited through the property grid. Choosing a
 * texture or land cover through the enum properties fills the related numeric properties from the
 * Soil and LandCover lookups, and each number can still be edited on its own afterwards. The
 * indexer checks that porosity, field capacity and wilting point descend in that order. ConvertTo
 * carries these values over when the glyph becomes a NasHyd, and GenerateParameters flattens
 * everything into a fixed-order float array.
 */
using VALRENO;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.Schema;

namespace VO3.BusinessObjects.COtthymo.HydroGraph
{
    /// <summary>
    /// Cn and Ia are re-exposed as top-level properties that read and write LossMethod directly,
    /// while LossMethod itself and several other base members are hidden from the grid.
    /// </summary>
    [DataContract]
    public class StandHyd : Otthymo.HydroGraph.StandHyd, IContinuousGlyph, ISoil, ILandCover
    {
        #region Parameters

        /// <summary>
        /// Default values: 475/1000 = 0.475 porosity, 378/1000 = 0.378 field capacity, 265/1000 =
        /// 0.265 wilting point and 61/10 = 6.1 mm/day saturated conductivity. These defaults
        /// satisfy the porosity &gt; field capacity &gt; wilting point order that the indexer
        /// checks.
        /// </summary>
        [DataMember]
        private SoilTextureType _soil_texture = SoilTextureType.Clay;
        [DataMember]
        private decimal _soil_total_porosity = 475M / 1000;
        [DataMember]
        private decimal _soil_field_capacity = 378M / 1000;
        [DataMember]
        private decimal _soil_wilting_point = 265M / 1000;
        [DataMember]
        private decimal _soil_k = 61M / 10;

        [Category("Soil")]
        [DisplayName("Soil Texture")]
        [Description("The soil texture.")]
        [PropertyOrder(26)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public SoilTextureType Texture
        {
            get
            {
                return _soil_texture;
            }
            set
            {
                // The early return matters: without it, reassigning the same texture would rerun
                // the lookups below and overwrite any hand-edited porosity, capacity, wilting
                // point or conductivity.
                if (_soil_texture == value)
                    return;
                // SetModified receives the old value, so it must run before the field is
                // overwritten.
                SetModified(this, "Texture", _soil_texture, value);

                _soil_texture = value;
                OnPropertyChanged("Texture");

                // Each derived value goes through its public setter, so each raises its own change
                // notification and SetModified call. A later manual edit of these numbers is kept
                // until the texture changes again.
                TotalPorosity = Soil.getTotalPorosity(value);
                FieldCapacity = Soil.getFieldCapacity(value);
                WiltingPoint = Soil.getWiltingPoint(value);
                SaturatedHydaulicConductivity = Soil.getSaturatedHydraulicConductivity(value);
            }
        }

        [Category("Soil")]
        [DisplayName("Total Porosity")]
        [Description("The volumetric water content of a soil (volume of water per total volume) when its pore spaces are at saturated, vol/vol.")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(27)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal TotalPorosity
        {
            get
            {
                return _soil_total_porosity;
            }
            set
            {
                // Unlike Texture, there is no equality check here: assigning the current value
                // still calls SetModified and raises a change notification.
                SetModified(this, "TotalPorosity", _soil_total_porosity, value);

                _soil_total_porosity = value;
                OnPropertyChanged("TotalPorosity");
            }
        }

        [Category("Soil")]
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
                SetModified(this, "FieldCapacity", _soil_field_capacity, value);

                _soil_field_capacity = value;
                OnPropertyChanged("FieldCapacity");
            }
        }

        [Category("Soil")]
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

        [Category("Soil")]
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
                SetModified(this, "SaturatedHydaulicConductivity", _soil_k, value);

                _soil_k = value;
                OnPropertyChanged("SaturatedHydaulicConductivity");
            }
        }

        /// <summary>
        /// Not stored: it is derived on every read from the current Texture, so it always matches
        /// it. GenerateParameters sends this value to the model.
        /// </summary>
        [Browsable(false)]
        public decimal PercolationCoefficient
        {
            get
            {
                return Soil.getPercolationCoefficient(this.Texture);
            }
            set
            {

            }
        }

        /// <summary>
        /// Like PercolationCoefficient, this is read from the Soil lookup for the current Texture
        /// on each access.
        /// </summary>
        [Browsable(false)]
        public decimal SoilInfiltrationRate
        {
            get
            {
                return Soil.getInfiltrationRate(this.Texture);
            }
            set
            {

            }
        }

        [Browsable(false)]
        public decimal WettingFrontSuctionHead
        {
            get
            {
                return Soil.getWettingFrontSuctionHead(this.Texture);
            }
            set
            {

            }
        }

        /// <summary>
        /// Default land cover is Crops, with GI/PAN 14/10 = 1.4, inside the 1.2-1.6 crop range
        /// given in the description below, and VEGK3 60/10 = 6.0.
        /// </summary>
        [DataMember]
        private LandCoverType _land_cover = LandCoverType.Crops;
        [DataMember]
        private decimal _gi_pan = 14M / 10;//Growth Index/Pan Evaporation
        [DataMember]
        private decimal _veg_k3 = 60M / 10;

        [Category("Land Cover")]
        [DisplayName("Land Cover")]
        [Description("The dominant land cover of pervious area.")]
        [PropertyOrder(100)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public LandCoverType LandCoverType
        {
            get
            {
                return _land_cover;
            }
            set
            {
                // As with Texture, the equality guard keeps hand-edited GI/PAN and VEGK3 values
                // from being reset when the same land cover is chosen again.
                if (_land_cover == value)
                    return;
                SetModified(this, "LandCover", _land_cover, value);

                _land_cover = value;
                OnPropertyChanged("LandCover");
                // The derived values are set after the field, so the lookups use the new land
                // cover. Both go through their setters and raise their own notifications.
                GrowthIndexPanEvaporationRatio = LandCover.getGrowthIndexPanEvaporationRatio(value);
                ETOpportunityCoefficient = LandCover.getETOpportunityCoefficient(value);
            }
        }

        [Category("Land Cover")]
        [DisplayName("GI/PAN")]
        [Description("Ratio of growth index to pan evaporation. Used to convert the pan evaporation to potential evapotranspiration. 1.0-1.2 for short grasses, 1.2-1.6 for crops up to shoulder height, and 1.6-2.0 for forest.")]
        [NumberRange(0, 2, 0)]
        [PropertyOrder(101)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal GrowthIndexPanEvaporationRatio
        {
            get
            {
                return _gi_pan;
            }
            set
            {
                SetModified(this, "GrowthIndexPanEvaporationRatio", _gi_pan, value);

                _gi_pan = value;
                OnPropertyChanged("GrowthIndexPanEvaporationRatio");
            }
        }

        [Category("Land Cover")]
        [DisplayName("VEGK3")]
        [Description("ET opportunity coefficient. Used to calculate the evapotranspiration opportunity representing the maximal amount of water available for evaporatranspiration.")]
        [NumberRange(0, 10, 0)]
        [PropertyOrder(102)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal ETOpportunityCoefficient
        {
            get
            {
                return _veg_k3;
            }
            set
            {
                SetModified(this, "ETOpportunityCoefficient", _veg_k3, value);

                _veg_k3 = value;
                OnPropertyChanged("ETOpportunityCoefficient");
            }
        }
        #endregion

        /// <summary>
        /// These overrides only add Browsable(false), hiding the base values from the property grid
        /// without changing how they are read or stored.
        /// </summary>
        [Browsable(false)]
        public override ObservableCollection<RainFall> Rain { get => base.Rain; set => base.Rain = value; }
        [Browsable(false)]
        public override decimal Dwf { get => base.Dwf; set => base.Dwf = value; }
        [Browsable(false)]
        public override int DT { get => base.DT; set => base.DT = value; }
        [Browsable(false)]
        public override Otthymo.HydroGraph.LossMethod LossMethod { get => base.LossMethod; set => base.LossMethod = value; }

        /// <summary>
        /// Overridden only to relabel the base storm index in the grid; the value itself is still
        /// held by the base property.
        /// </summary>
        [DisplayName("Precip ID")]
        [Description("The index of the precipitation time series data in selected precipitation group. If it doesn't exist, the first precipitation time series data will be used.")]
        public override int StormIndex { get => base.StormIndex; set => base.StormIndex = value; }

        #region Timeseries Sequence
        /// <summary>
        /// Zero means unset. The getter below turns it into 1, the first series, which matches the
        /// NumberRange lower bound of 1.
        /// </summary>
        [DataMember]
        private int _tempIndex = 0;
        [Category("Parameter")]
        [DisplayName("Temp ID")]
        [Description("The index of the temperature time series data in selected temperature group. If it doesn't exist, the first temperature time series data will be used.")]
        [PropertyOrder(51)]
        [ShowInAttributeTable]
        [NumberRange(1, 1000000)]
        public int TemperatureIndex
        {
            get
            {
                // Reading repairs a zero in place, so an object loaded with 0 reports 1 and keeps
                // 1 from then on. This write bypasses SetModified and raises no change
                // notification.
                if (_tempIndex == 0)
                    _tempIndex = 1;
                return _tempIndex;
            }
            set
            {
                if (_tempIndex == value)
                    return;
                SetModified(this, "TemperatureIndex", _tempIndex, value);

                _tempIndex = value;
                OnPropertyChanged("TemperatureIndex");
            }
        }

        /// <summary>
        /// Follows the same zero-means-first-series rule as _tempIndex.
        /// </summary>
        [DataMember]
        private int _evapIndex = 0;

        [Category("Parameter")]
        [DisplayName("Evap ID")]
        [Description("The index of the evaporation time series data in selected evaporation group. If it doesn't exist, the first evaparation time series data will be used.")]
        [PropertyOrder(52)]
        [ShowInAttributeTable]
        [NumberRange(1, 1000000)]
        public int EvaporationIndex
        {
            get
            {
                if (_evapIndex == 0)
                    _evapIndex = 1;
                return _evapIndex;
            }
            set
            {
                if (_evapIndex == value)
                    return;
                SetModified(this, "EvaporationIndex", _evapIndex, value);

                _evapIndex = value;
                OnPropertyChanged("EvaporationIndex");
            }
        }
        #endregion

        #region Hydrological Properties

        protected override bool CheckTimeStep => false;
        /// <summary>
        /// Default is 40/10 = 4.0 hours, within the 1 to 24 range declared below.
        /// </summary>
        [DataMember]
        decimal _interEventTime = 40M / 10;
        /// <summary>
        /// Gets the inter event time.
        /// </summary>
        /// <value>
        /// The inter event time.
        /// </value>
        [Category("Pervious Area")]
        [DisplayName("Inter-Event Time [hr]")]
        [Description("The minimum length of dry period to separate storm events in hours.")]
        [PropertyOrder(24)]
        [ShowInAttributeTable]
        [NumberRange(1, 24)]
        public decimal InterEventTime
        {
            get
            {
                return _interEventTime;
            }
            set
            {
                if (_interEventTime == value)
                    return;
                SetModified(this, "InterEventTime", _interEventTime, value);

                _interEventTime = value;
                OnPropertyChanged("InterEventTime");
            }
        }
        /// <summary>
        /// Gets or sets the cn.
        /// </summary>
        /// <value>
        /// The cn.
        /// </value>
        [Category("Pervious Area")]
        [DisplayName("CNII")]
        [Description("The curve number for antecedent moisture condtion II")]
        [NumberRange(2, 100, 1)]
        [PropertyOrder(22)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Cn
        {
            get
            {
                // Cn has no field of its own; it reads and writes LossMethod.Cn. LossMethod must
                // therefore be non-null, and replacing LossMethod changes the value shown here.
                return LossMethod.Cn;
            }
            set
            {
                SetModified(this, "Cn", LossMethod.Cn, value);

                LossMethod.Cn = value;
                OnPropertyChanged("Cn");
            }
        }

        /// <summary>
        /// Gets or sets the ia.
        /// </summary>
        /// <value>
        /// The ia.
        /// </value>
        [Category("Pervious Area")]
        [DisplayName("IA")]
        [Description("Pervious area depression storage")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [NumberRange(0, 10000, 1)]
        [PropertyOrder(23)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Ia
        {
            // Uses the same pass-through to LossMethod as Cn. The unit attribute converts
            // millimetres to inches at 0.0393700787 per mm, so 25 mm shows as 0.984 in with three
            // decimals.
            get
            {
                return LossMethod.Ia;
            }
            set
            {
                SetModified(this, "Ia", LossMethod.Ia, value);

                LossMethod.Ia = value;
                OnPropertyChanged("Ia");
            }
        }

        #endregion

        #region Results
        /// <summary>
        /// Offers every value of the continuous stand-hydrograph result enum as an available result
        /// type.
        /// </summary>
        public override Array ResultTypes => Enum.GetValues(typeof(ContinuousOtthymoStandHydResultType));

        /// <summary>
        /// Validation indexer. A null or empty column name runs every rule; otherwise only the rule
        /// for the named property runs, added on top of whatever the base indexer reports.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                var result = base[columnName];
                // A newline separates the base message from any messages added here; trailing
                // newlines are trimmed at the end.
                if (!string.IsNullOrEmpty(result))
                    result += System.Environment.NewLine;
                if (string.IsNullOrEmpty(columnName) || columnName == "TotalPorosity")
                {
                    // Equal values pass; only a strictly smaller porosity fails. Example: porosity
                    // 0.30 with field capacity 0.378 adds the first message.
                    if (this.TotalPorosity < this.FieldCapacity)
                        result += "Total porosity should be larger than field capacity." + System.Environment.NewLine;
                }
                if (string.IsNullOrEmpty(columnName) || columnName == "FieldCapacity")
                {
                    if (this.FieldCapacity < this.WiltingPoint)
                        result += "Field capacity should be larger than wilting point." + System.Environment.NewLine;
                }

                // ErrorFlag is recomputed on every read from the combined text, including base
                // errors, so a single-column query sets it from that column's checks alone.
                result = result.TrimEnd();
                ErrorFlag = !string.IsNullOrEmpty(result);

                return result;
            }
        }
        #endregion

        public override Glyph ConvertTo(Type type)
        {
            var g = base.ConvertTo(type);
            // Only a NasHyd target receives the soil, land-cover and series-index values; any
            // other type gets the base result unchanged. Texture and LandCoverType are copied
            // before the values their setters derive in this class, so if NasHyd derives them the
            // same way, the copied numbers end up winning.
            if (g != null && type == typeof(NasHyd))
            {
                (g as NasHyd).Texture = this.Texture;
                (g as NasHyd).TotalPorosity = this.TotalPorosity;
                (g as NasHyd).FieldCapacity = this.FieldCapacity;
                (g as NasHyd).WiltingPoint = this.WiltingPoint;
                (g as NasHyd).LandCoverType = this.LandCoverType;
                (g as NasHyd).SaturatedHydaulicConductivity = this.SaturatedHydaulicConductivity;
                (g as NasHyd).GrowthIndexPanEvaporationRatio = this.GrowthIndexPanEvaporationRatio;
                (g as NasHyd).ETOpportunityCoefficient = this.ETOpportunityCoefficient;
                (g as NasHyd).TemperatureIndex = this.TemperatureIndex;
                (g as NasHyd).EvaporationIndex = this.EvaporationIndex;
            }
            return g;
        }

        /// <summary>
        /// Builds the positional float array for the model: a leading 1, the shared hydrograph and
        /// pervious/impervious parameters, then the soil and land-cover values, TSS and TP, and a
        /// closing -1, for 28 values in all. The reader depends on position, so adding, removing or
        /// reordering an entry shifts every value after it.
        /// </summary>
        public override float[] GenerateParameters()
        {
            var param = new List<float>();
            param.Add(1);

            param.Add(Convert.ToInt32(this.NHYD));
            // Decimal values are cast to float here and below, keeping about seven significant
            // digits.
            param.Add((float)this.InterEventTime);
            param.Add((float)this.Area);
            param.Add((float)this.Ximp);
            param.Add((float)this.Timp);
            param.Add((float)this.Dwf);
            param.Add((float)this.LossMethod.Cn);
            param.Add((float)this.LossMethod.Ia);
            param.Add((float)this.Slpp);
            param.Add((float)this.Lgp);
            param.Add((float)this.Mnp);
            param.Add((float)this.Scp);
            param.Add((float)this.Dpsi);
            param.Add((float)this.Slpi);
            param.Add((float)this.Lgi);
            param.Add((float)this.Mni);
            param.Add((float)this.Sci);

            param.Add((float)this.TotalPorosity);
            param.Add((float)this.FieldCapacity);
            param.Add((float)this.WiltingPoint);
            param.Add((float)this.SaturatedHydaulicConductivity);
            // PercolationCoefficient is looked up from Texture at this moment rather than read
            // from a stored field.
            param.Add((float)this.PercolationCoefficient);
            param.Add((float)this.GrowthIndexPanEvaporationRatio);
            param.Add((float)this.ETOpportunityCoefficient);
            param.Add((float)this.TSS);
            param.Add((float)this.TP);
            param.Add(-1);
            return param.ToArray();
        }
    }
}
