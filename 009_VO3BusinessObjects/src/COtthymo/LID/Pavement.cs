/*
 * Models permeable pavement for continuous simulation, adding a native soil layer under the base
 * pavement. Choosing a soil texture refreshes five soil coefficients from the Soil lookups, and
 * each one can then be edited. The string indexer appends porosity and moisture checks to the base
 * validation and updates ErrorFlag as a side effect. GetWarnings flags an underdrain whose pipe
 * spacing is tighter than YValue. GenerateParameters flattens the state into a fixed-order float
 * array that ends with -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.CustomEditors;
using VALRENO;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Properties;

namespace VO3.BusinessObjects.COtthymo.LID
{
    /// <summary>
    /// With no namespace given, DataContractSerializer derives the contract namespace from the CLR
    /// namespace.
    /// </summary>
    [DataContract(Name = "C_VO_OTT_PAVEMENT")]
    public class Pavement:VO3.BusinessObjects.Otthymo.LID.Pavement, ISoil 
    {
        /// <summary>
        /// Hidden from the property grid; it reads and writes straight through to the base class.
        /// </summary>
        [Browsable(false)]
        public override int DT
        {
            get { return base.DT; }
            set { base.DT = value; }
        }

        [Category("Native Soil")]
        [DisplayName("Depth [m]")]
        [Description("Depth of native Soil Layer(1m-1.5m)")]
        [NumberRange(0, 2, 0)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(30)]
        [System.Windows.Controls.WpfPropertyGrid.VisibleInFormulaAttribute(true)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        public decimal Depth
        {
            get { return _soil_depth; }
            set
            {
                // No equality guard: every assignment, even of the same depth, is recorded as a
                // modification.
                SetModified(this, "Depth", _soil_depth, value);

                _soil_depth = value;
                OnPropertyChanged("Depth");
            }
        }

        /// <summary>
        /// With no Name given, the data member name is the field name _soil_depth, so renaming the
        /// field changes the serialized contract.
        /// </summary>
        [DataMember]
        private decimal _soil_depth = 1M;

        [Category("Native Soil")]
        [DisplayName("Inital Soil Moisture")]
        [Description("Inital Soil Moisture")]
        [NumberRange(0, 1, 0)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(31)]
        [System.Windows.Controls.WpfPropertyGrid.VisibleInFormulaAttribute(true)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        public decimal Moisture
        {
            get { return _initalSoilMoisture; }
            set
            {
                SetModified(this, "Moisture", _initalSoilMoisture, value);

                _initalSoilMoisture = value;
                OnPropertyChanged("Moisture");
            }
        }

        /// <summary>
        /// Serialized under its field name. The 0.3 default must not exceed TotalPorosity, or the
        /// indexer reports an error.
        /// </summary>
        [DataMember]
        private decimal _initalSoilMoisture = 0.3M;

        [Category("Native Soil")]
        [DisplayName("Soil Texture")]
        [Description("The soil texture.")]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(24)]
        public override SoilTextureType Texture
        {
            get { return _soil_texture; }
            set
            {
                // Re-selecting the same texture returns early, so hand-edited soil values survive.
                if (_soil_texture == value) return;

                SetModified(this, "Texture", _soil_texture, value);

                _soil_texture = value;
                OnPropertyChanged("Texture");
                // Five coefficients are refreshed, including total porosity. Each goes through its
                // own setter, so one texture change makes five more change records and
                // notifications.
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
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(25)]
        [System.Windows.Controls.WpfPropertyGrid.VisibleInFormulaAttribute(true)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable]
        public decimal TotalPorosity
        {
            get { return _soil_total_porosity; }
            set
            {
                SetModified(this, "TotalPorosity", _soil_total_porosity, value);

                _soil_total_porosity = value;
                OnPropertyChanged("TotalPorosity");
            }
        }

        [DataMember(Name = "TP")]
        private decimal _soil_total_porosity = 0.463M;

        [Category("Native Soil")]
        [DisplayName("Field Capacity")]
        [Description("The amount of water a well-drained soil holds after free water has drained off, or the maximum amount it can hold against gravity, vol/vol. The moisture content at a tension of 1/3 atmosphere is usually used.")]
        [NumberRange(0, 1, 0)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(26)]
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

        [Category("Native Soil")]
        [DisplayName("Wilting Point")]
        [Description("The soil moisture content at which plants can no longer obtain enough moisture to meet transpiration requirements, vol/vol. They wilt and die unless water is added to the soil. The moisture content at a tension of 15 atmospheres is accepted as a good estimate of the wilting point.")]
        [NumberRange(0, 1, 0)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(27)]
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

        [Category("Native Soil")]
        [DisplayName("Saturated K")]
        [Description("Saturated Hydraulic Conductivity (mm/day)")]
        [NumberRange(0, 10000, 0)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(28)]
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

        [Category("Native Soil")]
        [DisplayName("Suction Head")]
        [Description("Wetting Front Suction Head")]
        [NumberRange(0, 10000, 0)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(29)]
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
        /// Derived from Texture on every read. Assignments are discarded.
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
        /// Computed from Texture; the empty setter makes assignments no-ops.
        /// </summary>
        [Browsable(false)]
        public override decimal SoilInfiltrationRate
        {
            get { return Soil.getInfiltrationRate(Texture); }
            set { }
        }

        [Browsable(false)]
        public override decimal Drawdown
        {
            get { return base.Drawdown; }
            set { base.Drawdown = value; }
        }


        /// <summary>
        /// Lists every member of the pavement result enum.
        /// </summary>
        public override Array ResultTypes
        {
            get
            {
                return Enum.GetValues(typeof(ContinuousOtthymoPavementResultType));
            }
        }

        public override string this[string columnName]
        {
            get
            {
                // Base messages come first, followed by a newline separator when there are any.
                string result = base[columnName];

                if (!string.IsNullOrEmpty(result))
                    result += Environment.NewLine;

                // An empty column name means whole-object validation, so every check below runs.
                if (string.IsNullOrEmpty(columnName) || columnName == "TotalPorosity")
                {
                    // Porosity must be in (0, 1]. For example, 0 is rejected and 1 is accepted.
                    if (TotalPorosity <= 0 || TotalPorosity > 1)
                        result += Resources.SOAKAWAYPIT_VALIDATE_Porosity + Environment.NewLine;
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Moisture")
                {
                    // Initial moisture cannot exceed the pore space. With the default porosity of
                    // 0.463, a moisture of 0.5 is flagged.
                    if (Moisture > TotalPorosity)
                        result += Resources.SOAKAWAYPIT_VALIDATE_Moisture + Environment.NewLine;
                }

                // Trailing newlines are trimmed away. ErrorFlag is then set from this query alone,
                // so reading a column that passes, such as "Depth", clears the flag even if
                // another column failed earlier.
                result = result.TrimEnd();
                ErrorFlag = !string.IsNullOrEmpty(result);

                return result;
            }
        }

        public override string GetWarnings(string columnName)
        {
            string warnings = string.Empty;

            // This underdrain check is tied to the "OrificeCoeff" column, or to whole-object
            // validation.
            if (string.IsNullOrEmpty(columnName) || columnName == "OrificeCoeff")
            {
                // The warning is raised when the clear width per pipe row is smaller than YValue.
                // For example, Diameter 1, PipeRows 2 and DValue 0.3 give (1 − 0.6) / 2 = 0.2,
                // which warns if YValue is 0.25.
                if (this.SimulateUnderdrain == true
                    && (Diameter - PipeRows * DValue) / PipeRows < YValue)
                    warnings += Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_WARNING;
            }

            warnings = warnings.TrimEnd(new char[] { '\r', '\n' });
            return warnings;
        }

        /// <summary>
        /// The layout differs from the green roof: 17 scalar values, the storage-curve count and
        /// all its stage/area pairs (not capped), a depth-curve count capped at 100 with its pairs,
        /// then TSS, TP and -1. For example, 120 storage points and 120 depth points add 240 and
        /// 200 floats.
        /// </summary>
        public override float[] GenerateParameters()
        {
            List<float> parameters = new List<float>();

            parameters.Add(1);
            parameters.Add(ParentGlyphs[0].RunSequence);
            parameters.Add((float)Width);
            parameters.Add((float)Length);
            parameters.Add((float)Height);
            parameters.Add((float)Porosity);
            parameters.Add((float)PavementPermeability);
            parameters.Add((float)Moisture);
            parameters.Add((float)TotalPorosity);
            parameters.Add((float)FieldCapacity);
            parameters.Add((float)WiltingPoint);
            parameters.Add((float)SaturatedHydaulicConductivity);
            parameters.Add((float)WettingFrontSuctionHead);
            parameters.Add((float)Depth);
            parameters.Add((float)InflowType);
            // The underdrain flag is encoded as 1 or 0.
            parameters.Add(SimulateUnderdrain ? 1 : 0);
            // With a stage-discharge outlet the invert is written as 0, and the depth curve below
            // describes the outflow.
            parameters.Add(OutletType == LIDOutletType.StageDischarge ? 0 : (float)Invert);
            parameters.Add(StorageCurve.Count);
            for (int i = 0; i < StorageCurve.Count; i++)
            {
                StageArea sa = StorageCurve[i];
                parameters.Add(Convert.ToSingle(sa.Stage));
                parameters.Add(Convert.ToSingle(sa.Area));
            }
            parameters.Add(Math.Min(100, DepthCurve.Count));
            for (int i = 0; i < Math.Min(100,DepthCurve.Count); i++)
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
