/*
 * Extends the base enhanced-swale model with native-soil properties, an initial soil moisture and
 * a soil depth for continuous simulation. Setting Texture refills all five soil hydraulic values
 * from the Soil lookup, and each setter logs the change through SetModified before raising
 * PropertyChanged. Percolation and infiltration rates are not stored but read from the texture
 * each time. GenerateParameters writes channel geometry, soil values and three lookup tables into
 * one flat Single array in a fixed positional order.
 */
namespace VO3.BusinessObjects.COtthymo.LID
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows.Controls.WpfPropertyGrid;
    using VALRENO;
    using VALRENO.Common;
    using VALRENO.Common.Metadata;
    using global::GIS.BusinessObjects;
    using global::GIS.BusinessObjects.Attributes;
    using VO3.BusinessObjects;
    using VO3.BusinessObjects.Interfaces;
    using VO3.BusinessObjects.Otthymo;
    using VO3.BusinessObjects.Otthymo.LID;
    using VO3.BusinessObjects.Properties;
    using VO3.BusinessObjects.Schema;

    [DataContract]
    public class EnhancedSwale
        : Otthymo.LID.EnhancedSwale
        , ISoil
    {
        /// <summary>
        /// These five soil defaults apply until Texture is set; a texture change overwrites all of
        /// them.
        /// </summary>
        [DataMember] private Decimal _soil_total_porosity = 0.463m;
        [DataMember] private Decimal _soil_field_capacity = 0.232m;
        [DataMember] private Decimal _soil_wilting_point = 0.116m;
        [DataMember] private Decimal _soil_k = 79.2m;
        [DataMember] private Decimal _soil_wetting_front_suctionhead = 88.9m;
        /// <summary>
        /// Initial moisture and native soil depth are independent of texture and are never changed
        /// by the Texture setter.
        /// </summary>
        [DataMember] private Decimal _initalSoilMoisture = 0.3m;
        [DataMember] private Decimal _soil_depth = 1m;

        #region Public Properties

        [Browsable(false)]
        public override Int32 DT
        {
            get { return base.DT; }
            set { base.DT = value; }
        }

        /// <summary>
        /// Hidden from the property grid while still passing values through to the base class.
        /// </summary>
        [Browsable(false)]
        public override Decimal Drawdown
        {
            get { return base.Drawdown; }
            set { base.Drawdown = value; }
        }

        [Category("Native Soil")]
        [DisplayName("Soil Texture")]
        [Description("The dominant soil texture.")]
        [PropertyOrder(26)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public override SoilTextureType Texture
        {
            get
            {
                return _soil_texture;
            }
            set
            {
                // The early return keeps the soil values the user entered when the same texture is
                // picked again.
                if (_soil_texture == value)
                {
                    return;
                }

                SetModified(this, "Texture", _soil_texture, value);
                _soil_texture = value;
                OnPropertyChanged("Texture");
                // Each derived value goes through its own setter, so five more modifications are
                // recorded and five more events follow the texture change.
                TotalPorosity = Soil.getTotalPorosity(value);
                FieldCapacity = Soil.getFieldCapacity(value);
                WiltingPoint = Soil.getWiltingPoint(value);
                SaturatedHydaulicConductivity = Soil.getSaturatedHydraulicConductivity(value);
                WettingFrontSuctionHead = Soil.getWettingFrontSuctionHead(value);
            }
        }

        [Category("Native Soil")]
        [DisplayName("Total Porosity")]
        [Description("The volumetric water content of a soil (volume of water per total volume) when its pore spaces are at saturated, vol/vol.")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(27)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public Decimal TotalPorosity
        {
            get { return _soil_total_porosity; }
            set
            {
                // Like the other soil setters here, there is no equality check, so assigning the
                // current value still records a modification and raises the event.
                SetModified(this, "TotalPorosity", _soil_total_porosity, value);
                _soil_total_porosity = value;
                OnPropertyChanged("TotalPorosity");
            }
        }

        [Category("Native Soil")]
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

        [Category("Native Soil")]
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

        [Category("Native Soil")]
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

        [Category("Native Soil")]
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

        [Category("Native Soil")]
        [DisplayName("Depth [m]")]
        [Description("Depth of native Soil Layer(1m-1.5m)")]
        [NumberRange(0, 2, 0)]
        [PropertyOrder(32)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public Decimal SoilDepth
        {
            get { return _soil_depth; }
            set
            {
                // The change is recorded and announced as "SoilDepth", separate from the
                // channel depth parameter.
                SetModified(this, "SoilDepth", _soil_depth, value);
                _soil_depth = value;
                OnPropertyChanged("SoilDepth");
            }
        }

        [Category("Native Soil")]
        [DisplayName("Initial Soil Moisture")]
        [Description("Initial Soil Moisture")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(33)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public Decimal Moisture
        {
            get { return _initalSoilMoisture; }
            set
            {
                // Recorded and announced as "Moisture", the name the serialized field and the
                // parameter array both rely on.
                SetModified(this, "Moisture", _initalSoilMoisture, value);
                _initalSoilMoisture = value;
                OnPropertyChanged("Moisture");
            }
        }

        [Browsable(false)]
        public Decimal PercolationCoefficient
        {
            // The value always follows Texture through the Soil lookup, and the empty setter
            // discards any assignment; SoilInfiltrationRate below behaves the same way.
            get { return Soil.getPercolationCoefficient(Texture); }
            set { }
        }

        [Browsable(false)]
        public override Decimal SoilInfiltrationRate
        {
            get { return Soil.getInfiltrationRate(Texture); }
            set { }
        }

        #endregion

        #region ContinuousGlyphBase Implementation

        public override Array ResultTypes
        {
            get
            {
                // Returns every member of the enhanced-swale result-type enumeration, in
                // declaration order.
                return Enum.GetValues(typeof(ContinuousOtthymoEnhancedSwalesResultType));
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The order differs from bioretention: depth comes before width and length, and the
        /// initial moisture takes the slot right after the two top widths.
        /// </summary>
        public override Single[] GenerateParameters()
        {
            List<Single> result = new List<Single>();

            // Starts with a constant 1 and the run sequence of the first parent glyph, which must
            // exist or indexing throws.
            result.Add(1F);
            result.Add(ParentGlyphs[0].RunSequence);
            result.Add((Single)Depth);
            result.Add((Single)Width);
            result.Add((Single)Length);
            result.Add((Single)LTCWidth);
            result.Add((Single)RTCWidth);
            result.Add((Single)Moisture);
            result.Add((Single)TotalPorosity);
            result.Add((Single)FieldCapacity);
            result.Add((Single)WiltingPoint);
            result.Add((Single)SaturatedHydaulicConductivity);
            result.Add((Single)WettingFrontSuctionHead);
            // Native soil depth is sent after the five soil hydraulic values, separate from the
            // channel depth sent near the start.
            result.Add((Single)SoilDepth);
            result.Add((Single)SRoughness);
            result.Add((Single)SSlope);
            // For a stage-discharge outlet the invert is sent as 0.
            result.Add(OutletType == LIDOutletType.StageDischarge ? 0 : (Single)Invert);
            result.Add((Single)Height);
            result.Add((Single)Porosity);
            result.Add(InflowType);
            // The underdrain flag is encoded as 1 or 0; this model sends no separate outflow flag.
            result.Add(SimulateUnderdrain ? 1 : 0);
            result.Add((Single)SLInfiltrationRate);
            // Each table is written as its count and then its value pairs; after the 22 fixed
            // values, 2 depth-storage points, no depth-length points and 1 depth-discharge point
            // give 5 + 1 + 3 more values, and the 3 trailing ones make 34.
            result.Add(DepthStorage.Count);
            for (Int32 i = 0; i < DepthStorage.Count; i++)
            {
                DepthStorage depthStorageData = DepthStorage[i];
                result.Add(Convert.ToSingle(depthStorageData.Depth));
                result.Add(Convert.ToSingle(depthStorageData.Storage));
            }

            result.Add(DepthLength.Count);
            for (Int32 i = 0; i < DepthLength.Count; i++)
            {
                DepthLength depthLengthData = DepthLength[i];
                result.Add(Convert.ToSingle(depthLengthData.Depth));
                result.Add(Convert.ToSingle(depthLengthData.Length));
            }

            // At most 100 pairs are written, and the count matches the pairs that follow.
            result.Add(Math.Min(100, DepthCurve.Count));
            for (Int32 i = 0; i < Math.Min(100, DepthCurve.Count); i++)
            {
                DepthDischarge depthDischargeData = DepthCurve[i];
                result.Add(Convert.ToSingle(depthDischargeData.Depth));
                result.Add(Convert.ToSingle(depthDischargeData.Discharge));
            }

            result.Add((Single)TSSRemovalEfficiency);
            result.Add((Single)TPRemovalEfficiency);
            // The -1 marks the end of the array after the two removal efficiencies.
            result.Add(-1);

            return result.ToArray();
        }

        #endregion
    }
}
