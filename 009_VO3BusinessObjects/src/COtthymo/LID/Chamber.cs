/*
 * Adds native soil settings to the inherited chamber LID element for continuous runs: soil depth,
 * initial moisture, total porosity, field capacity, wilting point, saturated conductivity and
 * suction head. Choosing a Texture fills the five hydraulic values from the Soil lookup. Every
 * soil setter passes the old and new value to SetModified and then raises a change notification.
 * The string indexer adds porosity and moisture checks to the base validation and sets ErrorFlag.
 * GetPropertiesAndBrowsables hides the soil settings for an impermeable chamber, ToOTTHYMO builds
 * a plain base-type copy, and GenerateParameters flattens settings and tables into a positional
 * float array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using VALRENO.Common.Metadata;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.Properties;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Otthymo.LID.Chamber;

namespace VO3.BusinessObjects.COtthymo.LID
{
    /// <summary>
    /// With DataContract, serialization is opt-in, so in this class only the fields marked
    /// DataMember are stored; the properties themselves are not serialized.
    /// </summary>
    [DataContract]
    public class Chamber : VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber, ISoil
    {
        #region Fields

        /// <summary>
        /// These defaults hold until Texture changes or a value is edited. The moisture default 0.3
        /// is below the porosity default 0.463, so a new chamber passes the moisture check in the
        /// indexer.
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
        /// Overridden only to add Browsable(false), which hides the time step from the property
        /// grid; reads and writes go straight to the base.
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

        #region NativeSoilProperties
        /// <summary>
        /// The setter does not check the NumberRange bounds, so a direct assignment outside 0 to 2
        /// is stored as is.
        /// </summary>
        [Category("Native Soil")]
        [DisplayName("Depth [m]")]
        [Description(@"Depth of native Soil Layer(1m-1.5m)")]
        [NumberRange(0, 2)]
        [PropertyOrder(24)]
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
                // SetModified runs before the field is overwritten so it receives the previous
                // value beside the new one; swapping these two lines would pass the new value
                // twice.
                SetModified(this, "Depth", _soil_depth, value);
                _soil_depth = value;

                OnPropertyChanged("Depth");
            }
        }
        #endregion

        #region InitalSoilMoisture

        /// <summary>
        /// The only limit applied to Moisture in this class is the validation indexer, which flags
        /// it when it exceeds TotalPorosity; the setter stores any value.
        /// </summary>
        [Category("Native Soil")]
        [DisplayName("Inital Soil Moisture")]
        [Description(@"Inital Soil Moisture")]
        [NumberRange(0.0, 1)]
        [PropertyOrder(25)]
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

        #endregion

        #region Soil

        /// <summary>
        /// Picking a texture replaces all five hydraulic properties with values from Soil, while
        /// Depth and Moisture are left as they are.
        /// </summary>
        [Category("Native Soil")]
        [DisplayName("Soil Texture")]
        [Description(@"The soil texture.")]
        [PropertyOrder(26)]
        public override SoilTextureType Texture
        {
            get
            {
                return _soil_texture;
            }
            set
            {
                // Returning on an unchanged texture keeps hand-edited soil values; without this
                // check, reselecting the same texture would overwrite them with the lookup values.
                if (_soil_texture == value)
                {
                    return;
                }

                SetModified(this, "Texture", _soil_texture, value);
                _soil_texture = value;
                OnPropertyChanged("Texture");

                // These assignments go through the public setters, so each replaced value also
                // reaches SetModified and raises its own notification after the Texture one.
                // Values edited afterwards persist until the texture changes again.
                TotalPorosity = Soil.getTotalPorosity(value);
                FieldCapacity = Soil.getFieldCapacity(value);
                WiltingPoint = Soil.getWiltingPoint(value);
                SaturatedHydaulicConductivity = Soil.getSaturatedHydraulicConductivity(value);
                WettingFrontSuctionHead = Soil.getWettingFrontSuctionHead(value);
            }
        }

        [Category("Native Soil")]
        [DisplayName("Total Porosity")]
        [Description(@"The volumetric water content of a soil (volume of water per total volume) when its pore spaces are at saturated, vol/vol.")]
        [NumberRange(0.0, 1)]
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
                SetModified(this, "TotalPorosity", _soil_total_porosity, value);
                _soil_total_porosity = value;

                OnPropertyChanged("TotalPorosity");
            }
        }

        [Category("Native Soil")]
        [DisplayName("Field Capacity")]
        [Description(@"The amount of water a well-drained soil holds after free water has drained off, or the maximum amount it can hold against gravity, vol/vol. The moisture content at a tension of 1/3 atmosphere is usually used.")]
        [NumberRange(0.0, 1)]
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

        [Category("Native Soil")]
        [DisplayName("Wilting Point")]
        [Description(@"The soil moisture content at which plants can no longer obtain enough moisture to meet transpiration requirements, vol/vol. They wilt and die unless water is added to the soil. The moisture content at a tension of 15 atmospheres is accepted as a good estimate of the wilting point.")]
        [NumberRange(0.0, 1)]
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

        /// <summary>
        /// The value is stored in the unit given in the description; GenerateParameters only casts
        /// it to float.
        /// </summary>
        [Category("Native Soil")]
        [DisplayName("Saturated K")]
        [Description(@"Saturated Hydraulic Conductivity (mm/day)")]
        [NumberRange(0, 10000)]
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

        [Category("Native Soil")]
        [DisplayName("Suction Head")]
        [Description(@"Wetting Front Suction Head")]
        [NumberRange(0, 10000)]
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
        #endregion

        #region HiddenProperties

        /// <summary>
        /// Always derived from Texture through Soil; the empty setter discards assignments, so the
        /// value cannot be set per chamber.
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
        /// Replaces the base value with the texture lookup; as with PercolationCoefficient,
        /// assigned values are ignored.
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

        /// <summary>
        /// Overridden only to hide Drawdown from the property grid; the value is kept by the base.
        /// </summary>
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

        #region Function

        /// <summary>
        /// Returns the members of the continuous chamber result-type enum, so anything listing
        /// results from this property offers those kinds.
        /// </summary>
        public override Array ResultTypes
        {
            get
            {
                return Enum.GetValues(typeof(VO3.BusinessObjects.COtthymo.ContinuousOtthymoChamberResultType));
            }
        }

        /// <summary>
        /// Starts from the base entries, or an empty dictionary when the base returns null, and
        /// marks the seven soil properties visible only when the chamber is not Impermeable.
        /// Dictionary.Add throws on a duplicate key, so the base must not already list any of these
        /// names.
        /// </summary>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            var browsableDict = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();
            browsableDict.Add(GetPropertyName(() => Depth), !Impermeable);
            browsableDict.Add(GetPropertyName(() => Moisture), !Impermeable);
            browsableDict.Add(GetPropertyName(() => TotalPorosity), !Impermeable);
            browsableDict.Add(GetPropertyName(() => FieldCapacity), !Impermeable);
            browsableDict.Add(GetPropertyName(() => WiltingPoint), !Impermeable);
            browsableDict.Add(GetPropertyName(() => SaturatedHydaulicConductivity), !Impermeable);
            browsableDict.Add(GetPropertyName(() => WettingFrontSuctionHead), !Impermeable);
            return browsableDict;
        }

        /// <summary>
        /// Returns an instance of the base chamber type carrying geometry, product, storage and
        /// outlet tables plus Texture. Depth, Moisture and the five soil values held here are not
        /// assigned to the copy.
        /// </summary>
        public override Glyph ToOTTHYMO()
        {
            var chamber = new VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber();
            CopyBasicInformation(chamber);
            chamber.Porosity = Porosity;
            chamber.Company = Company;
            chamber.StormTechUnit = StormTechUnit;
            chamber.TotalEndCaps = TotalEndCaps;
            chamber.TritonUnit = TritonUnit;
            chamber.Base = Base;
            chamber.AboveDepth = AboveDepth;
            chamber.BelowDepth = BelowDepth;
            chamber.UnitRows = UnitRows;
            chamber.UnitFootPrint = UnitFootPrint;
            chamber.MaxStorage = MaxStorage;
            chamber.BottomArea = BottomArea;
            chamber.Texture = Texture;//19-2213

            // New collections with new row objects keep the copy's tables separate, so editing a
            // row in one object leaves the other unchanged.
            chamber.DischargeStorage = new System.Collections.ObjectModel.ObservableCollection<DepthDischarge>();
            foreach (var pair in DischargeStorage)
            {
                chamber.DischargeStorage.Add(new DepthDischarge()
                {
                    Depth = pair.Depth,
                    Discharge = pair.Discharge
                });
            }

            chamber.DepthStorage = new System.Collections.ObjectModel.ObservableCollection<DepthStorage>();
            foreach (var pair in DepthStorage)
            {
                chamber.DepthStorage.Add(new DepthStorage()
                {
                    Storage = pair.Storage,
                    Depth = pair.Depth
                });
            }

            return chamber;
        }

        /// <summary>
        /// Looks up validation messages by property name; a null or empty name runs every check.
        /// Any base message is kept first and separated from the soil messages by a newline.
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
                    // Porosity must lie in the range above 0 up to 1: values 0 or 1.2 are flagged,
                    // 1 passes.
                    if (TotalPorosity <= 0 || TotalPorosity > 1)
                    {
                        result += Resources.SOAKAWAYPIT_VALIDATE_Porosity + Environment.NewLine;
                    }
                }

                if (String.IsNullOrEmpty(columnName) || columnName == "Moisture")
                {
                    // With the default porosity 0.463, a moisture of 0.5 is flagged while 0.463
                    // passes, because equality is allowed.
                    if (Moisture > TotalPorosity)
                    {
                        result += Resources.SOAKAWAYPIT_VALIDATE_Moisture + Environment.NewLine;
                    }
                }

                // TrimEnd with an empty array trims white space, which removes the newline left
                // after the last message.
                result = result.TrimEnd(new char[] { });
                // ErrorFlag is rewritten on every lookup, so it reflects only the latest check; a
                // single-column lookup can clear a flag set by an earlier full check.
                ErrorFlag = !String.IsNullOrEmpty(result);
                return result;
            }
        }


        #region Generate Parameters

        /// <summary>
        /// Values are appended in a fixed sequence with no labels, so each one's meaning comes only
        /// from its position; inserting or reordering an entry shifts everything after it.
        /// </summary>
        public override Single[] GenerateParameters()
        {
            var parameters = new List<Single>();

            parameters.Add(1.0f);
            // Reads the first parent glyph's RunSequence, so at least one parent must exist or the
            // indexing fails.
            parameters.Add(ParentGlyphs[0].RunSequence);//Sequence number

            parameters.Add((float)BottomArea);
            parameters.Add((float)MaxStorage);

            // Flags are written as 1 for true and 0 for false.
            parameters.Add(Impermeable ? 1 : 0);
            parameters.Add(SimulateOutflow ? 1 : 0);
            parameters.Add(SimulateUnderdrain ? 1 : 0);

            // Casting the decimal soil values to float rounds them to single precision.
            parameters.Add((float)Moisture);
            parameters.Add((float)TotalPorosity);
            parameters.Add((float)FieldCapacity);
            parameters.Add((float)WiltingPoint);
            parameters.Add((float)SaturatedHydaulicConductivity);
            parameters.Add((float)WettingFrontSuctionHead);

            parameters.Add((float)Depth);
            // The inflow type is written as its numeric value.
            parameters.Add((float)InflowType);

            // Both table counts come before any rows, with the invert between them: 2 discharge
            // rows and 3 storage rows give 2, the invert, 3, then 4 discharge values and 6 storage
            // values.
            parameters.Add(DischargeStorage.Count);
            // With a stage-discharge outlet, 0 is written in place of the Invert value.
            parameters.Add(OutletType == LIDOutletType.StageDischarge ? 0.0f : (float)Invert);

            parameters.Add(DepthStorage.Count);
            for (var i = 0; i < DischargeStorage.Count; i++)
            {
                var depthDischage = DischargeStorage[i];
                parameters.Add(Convert.ToSingle(depthDischage.Depth));
                parameters.Add(Convert.ToSingle(depthDischage.Discharge));
            }

            for (var i = 0; i < DepthStorage.Count; i++)
            {
                var depthStorage = DepthStorage[i];
                parameters.Add(Convert.ToSingle(depthStorage.Depth));
                parameters.Add(Convert.ToSingle(depthStorage.Storage));
            }

            // At most 100 pairs are written, and the count gives the number of pairs that follow.
            parameters.Add(Math.Min(100, DepthCurve.Count));
            // A curve with 150 rows writes only its first 100, giving 200 values after the count.
            for (var i = 0; i < Math.Min(100, DepthCurve.Count); i++)
            {
                var pair = DepthCurve[i];
                parameters.Add(Convert.ToSingle(pair.Depth));
                parameters.Add(Convert.ToSingle(pair.Discharge));
            }

            // The two removal efficiencies follow the curve values, and the array ends with -1.
            parameters.Add((float)TSSRemovalEfficiency);
            parameters.Add((float)TPRemovalEfficiency);

            parameters.Add(-1);//Undocumented

            return parameters.ToArray();
        }

        #endregion
        #endregion
    }
}
