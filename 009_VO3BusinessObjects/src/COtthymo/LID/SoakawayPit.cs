/*
 * Adds native soil settings to the inherited soakaway pit LID element for continuous runs,
 * following the same pattern as the chamber: a Texture choice fills the five hydraulic values from
 * Soil, and each setter reports its change through SetModified and OnPropertyChanged. The string
 * indexer adds porosity and moisture checks to the base validation and sets ErrorFlag.
 * GenerateParameters writes the pit geometry, water level, soil values, outlet settings and the
 * depth curve into a positional float array. Unlike the chamber, it does not change which
 * properties are browsable and does not override Drawdown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using VALRENO.Common.Metadata;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.Properties;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Otthymo.LID;

namespace VO3.BusinessObjects.COtthymo.LID
{
    /// <summary>
    /// As with DataContract generally, only members marked DataMember are serialized; here that
    /// means the soil fields below.
    /// </summary>
    [DataContract]
    public class SoakawayPit : VO3.BusinessObjects.Otthymo.LID.SoakawayPit, ISoil
    {
        #region Fields

        /// <summary>
        /// These defaults hold until Texture changes or a value is edited. Moisture 0.3 stays below
        /// porosity 0.463, so a new pit passes the moisture check.
        /// </summary>
        [DataMember]
        private decimal _soil_total_porosity = 0.463m;
        [DataMember]
        private decimal _soil_field_capacity = 0.232m;
        [DataMember]
        private decimal _soil_wilting_point = 0.116m;
        [DataMember]
        private decimal _soil_k = 79.2m;
        [DataMember]
        private decimal _soil_wetting_front_suctionhead = 88.9m;
        [DataMember]
        private decimal _soil_depth = 1m;
        [DataMember]
        private decimal _initalSoilMoisture = 0.3m;

        #endregion

        #region HiddenProperties

        /// <summary>
        /// Overridden only to hide the time step from the property grid; the value stays in the
        /// base.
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

        #endregion

        #region Soil

        /// <summary>
        /// The grid order comes from PropertyOrder, not declaration order: Texture is 24, the five
        /// hydraulic values 25 to 29, then Depth 30 and Moisture 31.
        /// </summary>
        [Category("Native Soil")]
        [DisplayName("Soil Texture")]
        [Description(@"The soil texture.")]
        [PropertyOrder(24)]
        [ShowInAttributeTable]
        public override SoilTextureType Texture
        {
            get
            {
                return _soil_texture;
            }
            set
            {
                // Skipping an unchanged texture keeps hand-edited soil values from being reset to
                // the lookup values.
                if (_soil_texture == value)
                {
                    return;
                }

                SetModified(this, "Texture", _soil_texture, value);
                _soil_texture = value;
                OnPropertyChanged("Texture");

                // Each assignment goes through its public setter, so every replaced value is
                // passed to SetModified and raises its own notification after the Texture one.
                TotalPorosity = Soil.getTotalPorosity(value);
                FieldCapacity = Soil.getFieldCapacity(value);
                WiltingPoint = Soil.getWiltingPoint(value);
                SaturatedHydaulicConductivity = Soil.getSaturatedHydraulicConductivity(value);
                WettingFrontSuctionHead = Soil.getWettingFrontSuctionHead(value);
            }
        }

        [Category("Native Soil")]
        [DisplayName("Depth [m]")]
        [Description(@"Depth of native Soil Layer(1m-1.5m)")]
        [NumberRange(0, 2)]
        [PropertyOrder(30)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Depth
        {
            get
            {
                return _soil_depth;
            }
            set
            {
                // SetModified must run before the assignment to receive the previous value; the
                // same order holds in every soil setter here.
                SetModified(this, "Depth", _soil_depth, value);
                _soil_depth = value;

                OnPropertyChanged("Depth");
            }
        }

        /// <summary>
        /// The setter accepts any value; the validation indexer flags a moisture above
        /// TotalPorosity.
        /// </summary>
        [Category("Native Soil")]
        [DisplayName("Inital Soil Moisture")]
        [Description(@"Inital Soil Moisture")]
        [NumberRange(0.0, 1)]
        [PropertyOrder(31)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Moisture
        {
            get
            {
                return _initalSoilMoisture;
            }
            set
            {
                SetModified(this, "Moisture", _initalSoilMoisture, value);
                _initalSoilMoisture = value;

                OnPropertyChanged("Moisture");
            }
        }

        [Category("Native Soil")]
        [DisplayName("Total Porosity")]
        [Description(@"The volumetric water content of a soil (volume of water per total volume) when its pore spaces are at saturated, vol/vol.")]
        [NumberRange(0.0, 1)]
        [PropertyOrder(25)]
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
                SetModified(this, "TotalPorosity", _soil_total_porosity, value);
                _soil_total_porosity = value;

                OnPropertyChanged("TotalPorosity");
            }
        }

        [Category("Native Soil")]
        [DisplayName("Field Capacity")]
        [Description(@"The amount of water a well-drained soil holds after free water has drained off, or the maximum amount it can hold against gravity, vol/vol. The moisture content at a tension of 1/3 atmosphere is usually used.")]
        [NumberRange(0.0, 1)]
        [PropertyOrder(26)]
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

        [Category("Native Soil")]
        [DisplayName("Wilting Point")]
        [Description(@"The soil moisture content at which plants can no longer obtain enough moisture to meet transpiration requirements, vol/vol. They wilt and die unless water is added to the soil. The moisture content at a tension of 15 atmospheres is accepted as a good estimate of the wilting point.")]
        [NumberRange(0.0, 1)]
        [PropertyOrder(27)]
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

        /// <summary>
        /// The value is stored in the unit stated in the description and only cast to float when
        /// parameters are generated.
        /// </summary>
        [Category("Native Soil")]
        [DisplayName("Saturated K")]
        [Description(@"Saturated Hydraulic Conductivity (mm/day)")]
        [NumberRange(0, 10000)]
        [PropertyOrder(28)]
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

        [Category("Native Soil")]
        [DisplayName("Suction Head")]
        [Description(@"Wetting Front Suction Head")]
        [NumberRange(0, 10000)]
        [PropertyOrder(29)]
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
        #endregion
        #region TextureValues
        /// <summary>
        /// Always computed from Texture; the empty setter discards assigned values.
        /// </summary>
        [Browsable(false)]
        public decimal PercolationCoefficient
        {
            get
            {
                return Soil.getPercolationCoefficient(Texture);
            }
            set { }
        }

        /// <summary>
        /// Replaces the base infiltration rate with the texture lookup; assignments are ignored.
        /// </summary>
        [Browsable(false)]
        public override decimal SoilInfiltrationRate
        {
            get
            {
                return Soil.getInfiltrationRate(Texture);
            }
            set { }
        }
        #endregion

        #region Function

        /// <summary>
        /// Returns the members of the continuous soakaway pit result-type enum.
        /// </summary>
        public override Array ResultTypes
        {
            get
            {
                return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoSoakawayPitResultType));
            }
        }


        /// <summary>
        /// A null or empty column name runs every check. Base messages come first, separated from
        /// the soil messages by a newline.
        /// </summary>
        public override String this[String columnName]
        {
            get
            {

                String result = base[columnName];
                if (!String.IsNullOrEmpty(result))
                {
                    result += Environment.NewLine;
                }

                if (String.IsNullOrEmpty(columnName) || columnName == "TotalPorosity")
                {
                    // Porosity must lie in the range above 0 up to 1: 0 or 1.2 are flagged, 1
                    // passes.
                    if (TotalPorosity <= 0 || TotalPorosity > 1)
                    {
                        result += Resources.SOAKAWAYPIT_VALIDATE_Porosity + Environment.NewLine;
                    }
                }

                if (String.IsNullOrEmpty(columnName) || columnName == "Moisture")
                {
                    // With porosity 0.463, a moisture of 0.5 is flagged and 0.463 passes.
                    if (Moisture > TotalPorosity)
                    {
                        result += Resources.SOAKAWAYPIT_VALIDATE_Moisture + Environment.NewLine;
                    }
                }

                // TrimEnd with an empty array trims white space, dropping the newline after the
                // last message.
                result = result.TrimEnd(new char[] { });
                // ErrorFlag reflects only the latest lookup, so checking one column can clear a
                // flag set by a full check.
                ErrorFlag = !String.IsNullOrEmpty(result);
                return result;
            }
        }

        /// <summary>
        /// Writes values in a fixed order whose meaning comes only from position. Compared with the
        /// chamber it sends width, length, height, porosity and water level instead of area and
        /// storage, only the underdrain flag, and only the depth curve table.
        /// </summary>
        public override Single[] GenerateParameters()
        {
            var parameters = new List<Single>();

            parameters.Add(1.0f);
            // Requires at least one parent glyph; the first parent's RunSequence is written.
            parameters.Add(ParentGlyphs[0].RunSequence);//Sequence number

            parameters.Add((float)Width);
            parameters.Add((float)Length);

            parameters.Add((float)Height);
            // This is the pit's own Porosity from the base, written separately from the native
            // soil TotalPorosity a few values later.
            parameters.Add((float)Porosity);
            parameters.Add((float)WaterLevel);

            parameters.Add((float)Moisture);
            parameters.Add((float)TotalPorosity);
            parameters.Add((float)FieldCapacity);
            parameters.Add((float)WiltingPoint);
            parameters.Add((float)SaturatedHydaulicConductivity);
            parameters.Add((float)WettingFrontSuctionHead);

            parameters.Add((float)Depth);
            parameters.Add((float)InflowType);

            // Only the underdrain flag is written, as 1 or 0.
            parameters.Add(SimulateUnderdrain ? 1 : 0);
            // A stage-discharge outlet sends 0 in place of the Invert value.
            parameters.Add(OutletType == LIDOutletType.StageDischarge ? 0.0f : (float)Invert);

            // This count is capped at 100, matching the pairs the loop below writes.
            parameters.Add(Math.Min(100, DepthCurve.Count()));

            // With 150 curve rows only the first 100 are written, giving 200 values after the
            // count.
            for (var i = 0; i < Math.Min(100, DepthCurve.Count); i++)
            {
                var pair = DepthCurve[i];
                parameters.Add(Convert.ToSingle(pair.Depth));
                parameters.Add(Convert.ToSingle(pair.Discharge));
            }
            // The two removal efficiencies follow the curve values, and the array closes with -1.
            parameters.Add((float)TSSRemovalEfficiency);
            parameters.Add((float)TPRemovalEfficiency);

            parameters.Add(-1);//Undocumented
            return parameters.ToArray();
        }

        #endregion

    }
}
