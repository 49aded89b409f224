using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.CustomEditors;
using VALRENO.Common.Metadata;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using GIS.BusinessObjects.Attributes;

namespace VO3.BusinessObjects.Otthymo.HydroGraph
{
    /// <summary>
    /// Object representing a standHydrograph
    /// </summary>
    [DataContract]
    public class StandHyd : HydroGraph
    {
        /// <summary>
        /// Area of subcatchment(ha)
        /// </summary>
        [DataMember]
        private decimal _area = 10; //ha
        /// <summary>
        /// Area of subcatchment(ha)
        /// </summary>
        [Category("Parameter")]
        [DisplayName("AREA")]
        [Description("Area of subcatchment.")]
        [PropertyUnits("ha", "acres", 2.47105381, 3)]
        [NumberRange(0, 100000, 3)]
        [PropertyOrder(20)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public override decimal Area
        {
            get { return _area; }
            set
            {
                SetModified(this, "Area", _area, value);
                _area = value; OnPropertyChanged("Area");
                // Lgi is raised as well because in Auto mode it is derived from Area.
                OnPropertyChanged("Lgi");
                if (GeometryLink)
                    UpdateGeometryData();
                if (this.LandUseGroup.Count > 0)
                    UpdateLandUseArea();
            }
        }
        /// <summary>
        /// Directly connected imperviousness of subcatchment
        /// </summary>
        [DataMember]
        private decimal _ximp = 0.35m;//(1);
        /// <summary>
        /// Imperviousness of subcatchment
        /// </summary>
        [Category("Parameter")]
        [DisplayName("XIMP")]
        [Description("Directly Connected (i.e sewer or street) imperviousness.")]
        [NumberRange(0, 1, 2)]
        [PropertyOrder(22)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Ximp
        {
            get { return _ximp; }
            set
            {
                SetModified(this, "Ximp", _ximp, value);
                _ximp = value; OnPropertyChanged("Ximp");
            }
        }

        /// <summary>
        /// Total impervious area when Standard unit Hydrograph is used
        /// </summary>
        [DataMember]
        private decimal _timp = 0.5m; //(1)
        /// <summary>
        /// Total impervious area when Standard unit Hydrograph is used
        /// </summary>
        [Category("Parameter")]
        [DisplayName("TIMP")]
        [Description("Total impervious area when Standard unit Hydrograph is used.")]
        [NumberRange(0, 1, 2)]
        [PropertyOrder(21)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Timp
        {
            get { return _timp; }
            set
            {
                SetModified(this, "Timp", _timp, value);
                _timp = value; OnPropertyChanged("Timp");
            }
        }
        /// <summary>
        /// Constant dry weather flow when Standard Hydrograph is used
        /// </summary>
        [DataMember]
        private decimal _dwf;// (m3/s)
        /// <summary>
        /// Constant dry weather flow when Standard Hydrograph is used
        /// </summary>
        [Category("General")]
        [DisplayName("DWF")]
        [Description("Constant dry weather flow when Standard Hydrograph is used.")]
        [PropertyUnits("m³/s", "ft³/s", 35.3146667, 3)]
        [NumberRange(0, 100000000, 3)]
        [PropertyOrder(23)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public virtual decimal Dwf
        {
            get { return _dwf; }
            set
            {
                SetModified(this, "Dwf", _dwf, value);
                _dwf = value; OnPropertyChanged("Dwf");
            }
        }
        /// <summary>
        /// Choice of infiltration equation
        /// </summary>
        [DataMember]
        private LossMethod _lossmethod;
        /// <summary>
        /// Choice of infiltration equation
        /// </summary>
        [Category("Pervious Area")]
        [DisplayName("LOSS")]
        [Description("Choice of infiltration equation.")]
        [PropertyOrder(24)]
        [VisibleInFormula(true)]
        [WPGEdit]
        [ShowInAttributeTable]
        public virtual LossMethod LossMethod
        {
            get
            {
                // The getter creates a default LossMethod on demand, so callers never receive
                // null.
                if (_lossmethod == null) _lossmethod = new LossMethod();
                return _lossmethod;
            }
            // Assigning null is allowed, because the getter replaces it with a new default
            // LossMethod on the next read.
            set { SetModified(_lossmethod, value); _lossmethod = value; OnPropertyChanged("LossMethod"); }
        }

        /// <summary>
        /// Pervious area ground slope
        /// </summary>
        [DataMember]
        private decimal _slpp = 2.0m;
        /// <summary>
        /// Pervious area ground slope
        /// </summary>
        [Category("Pervious Area")]
        [DisplayName("SLPP [%]")]
        [Description("Pervious area ground slope.")]
        [NumberRange(0, 100, 1)]
        [PropertyOrder(25)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Slpp
        {
            get { return _slpp; }
            set
            {
                SetModified(this, "Slpp", _slpp, value);
                _slpp = value; OnPropertyChanged("Slpp");
            }
        }
        /// <summary>
        /// Flow length of pervious area when Standard Unit Hydrograph is used
        /// </summary>
        [DataMember]
        private decimal _lgp = 40.0m;//metre 
        /// <summary>
        /// Flow length of pervious area when Standard Unit Hydrograph is used
        /// </summary>
        [Category("Pervious Area")]
        [DisplayName("LGP")]
        [Description("Flow length of pervious area when Standard Unit Hydrograph is used.")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0.0001, 100000000, 1)]
        [PropertyOrder(26)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Lgp
        {
            get { return _lgp; }
            set
            {
                SetModified(this, "Lgp", _lgp, value);
                _lgp = value; OnPropertyChanged("Lgp");
            }
        }

        /// <summary>
        /// Pervious area Manning's roughness
        /// </summary>
        [DataMember]
        private decimal _mnp = 0.25m;
        /// <summary>
        /// Pervious area Manning's roughness
        /// </summary>
        [Category("Pervious Area")]
        [DisplayName("MNP")]
        [Description("Pervious area Manning's roughness (Sheet Flow).")]
        [NumberRange(0, 10000, 2)]
        [PropertyOrder(26)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Mnp
        {
            get { return _mnp; }
            set
            {
                SetModified(this, "Mnp", _mnp, value);
                _mnp = value; OnPropertyChanged("Mnp");
            }
        }

        /// <summary>
        /// Pervious area storage coefficent
        /// </summary>
        [DataMember]
        private decimal _scp = 0.0m;
        /// <summary>
        /// Pervious area storage coefficent
        /// </summary>
        [Category("Pervious Area")]
        [DisplayName("SCP [hr]")]
        [Description("Pervious area storage coefficent.")]
        [NumberRange(0, 10000, 1)]
        [PropertyOrder(27)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Scp
        {
            get { return _scp; }
            set
            {
                SetModified(this, "Scp", _scp, value);
                _scp = value; OnPropertyChanged("Scp");
            }
        }

        /// <summary>
        /// Available impervious area depression storage
        /// </summary>
        [DataMember]
        private decimal _dpsi = 1.0m;//mm
        /// <summary>
        /// Available impervious area depression storage
        /// </summary>
        [Category("Impervious Area")]
        [DisplayName("DPSI")]
        [Description("Available impervious area depression storage.")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [NumberRange(0, 10000, 1)]
        [PropertyOrder(28)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Dpsi
        {
            get { return _dpsi; }
            set
            {
                SetModified(this, "Dpsi", _dpsi, value);
                _dpsi = value; OnPropertyChanged("Dpsi");
            }
        }
        /// <summary>
        /// Impervious area ground slope
        /// </summary>
        [DataMember]
        private decimal _slpi = 1.0m;
        /// <summary>
        /// Impervious area ground slope
        /// </summary>
        [Category("Impervious Area")]
        [DisplayName("SLPI [%]")]
        [Description("Impervious area ground slope.")]
        [NumberRange(0, 10000, 1)]
        [PropertyOrder(29)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Slpi
        {
            get { return _slpi; }
            set
            {
                SetModified(this, "Slpi", _slpi, value);
                _slpi = value; OnPropertyChanged("Slpi");
            }
        }
        /// <summary>
        /// Type of LGI calculation type
        /// </summary>
        [DataMember]
        private LgiCalculationType _lgiType = LgiCalculationType.Manual;

        /// <summary>
        /// Type of LGI calculation type
        /// </summary>
        [Category("Impervious Area")]
        [DisplayName("LGI Type")]
        [Description("LGI Calulation method.")]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(30)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public LgiCalculationType LGIType
        {
            get
            {
                return _lgiType;
            }
            set
            {
                if (_lgiType != value)
                {
                    // Notifications fire only on a real change. Lgi is raised too because
                    // switching the mode changes what its getter returns.
                    SetModified(this, "LGIType", _lgiType, value);
                    _lgiType = value; OnPropertyChanged("LGIType");
                    OnPropertyChanged("Lgi");
                }
            }
        }

        /// <summary>
        /// Flow length of impervious area when Standard Unit Hydrograph is used
        /// </summary>
        [DataMember]
        private decimal _lgi = 258.2m;//m
        /// <summary>
        /// Flow length of impervious area when Standard Unit Hydrograph is used
        /// </summary>
        [Category("Impervious Area")]
        [DisplayName("LGI")]
        [Description("Flow length of impervious area when Standard Unit Hydrograph is used.")]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0.0001, 100000000, 1)]
        [PropertyOrder(31)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Lgi
        {
            get
            {
                // In Auto mode the length is recomputed from Area on every read and overwrites the
                // stored value. Area is in ha, times 10000 gives m², and the result is sqrt(m² /
                // 1.5). The default 10 ha gives sqrt(100000 / 1.5) ≈ 258.20 m, which is the
                // field's default.
                if (_lgiType == LgiCalculationType.Auto)
                    _lgi = Convert.ToDecimal(Math.Round(Math.Sqrt((Convert.ToDouble(Area) * 100 * 100) / 1.5), 2));
                
                return _lgi;
            }
            set
            {
                // In Auto mode the assigned value is ignored. The change event is still raised so
                // the grid shows the computed length again.
                if (_lgiType == LgiCalculationType.Manual)
                {
                    SetModified(this, "Lgi", _lgi, value);
                    _lgi = value;
                }
                OnPropertyChanged("Lgi");
            }
        }

        /// <summary>
        /// Impervious area Manning's roughness
        /// </summary>
        [DataMember]
        private decimal _mni = new decimal(0.013);
        /// <summary>
        /// Impervious area Manning's roughness
        /// </summary>
        [Category("Impervious Area")]
        [DisplayName("MNI")]
        [Description("Impervious area Manning's roughness (Channel Flow).")]
        [NumberRange(0, 10000, 3)]
        [PropertyOrder(32)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Mni
        {
            get { return _mni; }
            set
            {
                SetModified(this, "Mni", _mni, value);
                _mni = value; OnPropertyChanged("Mni");
            }
        }

        /// <summary>
        /// Impervious area storage coefficient
        /// </summary>
        [DataMember]
        private decimal _sci = 0.0m;
        /// <summary>
        /// Impervious area storage coefficient
        /// </summary>
        [Category("Impervious Area")]
        [DisplayName("SCI [hr]")]
        [Description("Impervious area storage coefficient.")]
        [NumberRange(0, 10000, 1)]
        [PropertyOrder(33)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal Sci
        {
            get { return _sci; }
            set
            {
                SetModified(this, "Sci", _sci, value);
                _sci = value; OnPropertyChanged("Sci");
            }
        }
        /// <summary>
        /// Default ctor
        /// </summary>
        public StandHyd()
        {
            // New commands start in Auto mode even though the field defaults to Manual.
            // DataContract deserialization does not run this constructor, so a loaded command
            // keeps its stored mode.
            _lgiType = LgiCalculationType.Auto;
        }
        /// <summary>
        /// Index operator
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public override string this[string columnName]
        {
            get
            {
                string strError = string.Empty;

                strError += base[columnName];

                if (string.IsNullOrEmpty(columnName) || columnName == "XIMP" ||
                    columnName == "TIMP")
                {
                    // XIMP is the directly connected part of TIMP, so it may not exceed it. Equal
                    // values are accepted.
                    if (_ximp > _timp)
                        strError += VO3.BusinessObjects.Properties.Resources.STANDHYD_E_XIMPTIMP +
                            System.Environment.NewLine;
                }
                strError = strError.TrimEnd();
                // ErrorFlag reflects only the last column that was queried, so an empty column
                // name is needed to check every rule.
                ErrorFlag = !string.IsNullOrEmpty(strError);
                return strError;

            }
        }
        /// <summary>
        /// Obtain Glyph warning(s)
        /// </summary>
        /// <returns></returns>
        public override string GetWarnings(string propertyName)
        {
            string strError =  string.Empty;
            strError += base.GetWarnings(propertyName);
            if (string.IsNullOrEmpty(propertyName) || propertyName == "Slpi" || propertyName == "Slpp")
            {
                // A warning, not an error, is raised when either slope lies outside 0.25 to 5 %.
                // Each slope bound is inclusive.
                if ((Slpi < 0.25m || Slpi > 5) || (Slpp < 0.25m || Slpp > 5))
                    strError += VO3.BusinessObjects.Properties.Resources.STANDHYD_W_SLP + Environment.NewLine;
            }
            if (string.IsNullOrEmpty(propertyName) || propertyName == "LandUseGroup")
            {
                // Area is rounded away from zero before it is compared, so TotalArea must match
                // that rounding exactly or the warning is raised.
                if (this.LandUseGroup.Count > 0 && TotalArea != System.MathExtensions.Round(Area, MidpointRounding.AwayFromZero))
                    strError += "Total Area in LandUse property does not match commands Area" + Environment.NewLine;
            }
            return strError;
          
        }
        /// <summary>
        /// Create vector containing parameters for this glyph for dynamic link library
        /// </summary>
        /// <returns></returns>
        public override float[] GenerateParameters()
        {
            System.Collections.Generic.List<float> parameters = new System.Collections.Generic.List<float>();
            // The order and count written here must match what PopulateProperties reads: block,
            // NHYD, DT, area terms, loss type with its own parameter set, the nine slope and
            // length terms, then the rain values.
            parameters.Add(1f);
            parameters.Add(Convert.ToInt32(NHYD));
            parameters.Add(DT);
            parameters.Add((float)Area);
            parameters.Add((float)Ximp);
            parameters.Add((float)Timp);
            parameters.Add((float)Dwf);

            // The loss branch decides how many values follow, 2 for SCS and Proportional and 5
            // otherwise. The reader picks its branch from this same type number.
            parameters.Add(Convert.ToInt32(LossMethod.Type));
            if (LossMethod.Type == LossMethodType.SCS)
            {
                parameters.Add((float)LossMethod.Cn);
                parameters.Add((float)LossMethod.Ia);
            }
            else if (LossMethod.Type == LossMethodType.Proportional)
            {
                parameters.Add((float)LossMethod.C);
                parameters.Add((float)LossMethod.Ia);
            }
            else
            {
                parameters.Add((float)LossMethod.Fo);
                parameters.Add((float)LossMethod.Fc);
                parameters.Add((float)LossMethod.Dcay);
                parameters.Add((float)LossMethod.F);
                parameters.Add((float)LossMethod.Dpsp);
            }

            parameters.Add((float)Slpp);
            parameters.Add((float)Lgp);
            parameters.Add((float)Mnp);
            parameters.Add((float)Scp);
            parameters.Add((float)Dpsi);
            parameters.Add((float)Slpi);
            parameters.Add((float)Lgi);
            parameters.Add((float)Mni);
            parameters.Add((float)Sci);

            for (int i = 0; i < Rain.Count; i++)
                parameters.Add(Convert.ToSingle(Rain[i].Rain));
            // -1 ends the rain series for the engine.
            parameters.Add(-1);
            return parameters.ToArray();
        }
        /// <summary>
        /// Update area from corresponding geometry (if link exists)
        /// </summary>
        public override void UpdateGeometryData()
        {
            //get the area of the geometry 
            ESRI.ArcGIS.Geometry.IArea area = Geometry as ESRI.ArcGIS.Geometry.IArea;
            if (area != null)
            {
                //ensure that the area property causes the value to be in hectares
                //and that the value is rounded to the correct precisions
                
                decimal newArea = Convert.ToDecimal(Math.Round(Math.Abs(area.Area) / 10000, Settings.Singleton.Precision));
                // Area is assigned only when the value differs. Its setter calls back into this
                // method while GeometryLink is set, and repeated assignment would keep firing
                // change and modified notifications.
                if (newArea != Area)
                    Area = newArea;
                
            }
        }
        /// <summary>
        /// Update land use area
        /// </summary>
        public override void UpdateLandUseArea()
        {
            foreach (LandUseGroup lug in LandUseGroup)
                lug.Area = Area * (decimal)lug.Percentage / 100;
        }

        /// <summary>
        /// convert a StandHyd into another hydrograph type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public override Glyph ConvertTo(Type type)
        {
            // The base conversion creates the target command. Only the fields set below are
            // carried over, and the target's other fields keep their defaults.
            Glyph standHyd = base.ConvertTo(type);
            if (standHyd != null)
            {
                if (type == typeof(NasHyd))
                {
                    (standHyd as NasHyd).Area = this.Area;
                    (standHyd as NasHyd).Dwf = this.Dwf;
                    (standHyd as NasHyd).Cn = this.LossMethod.Cn;
                    (standHyd as NasHyd).Ia = this.Dpsi;
                    (standHyd as NasHyd).Name = Name;
                    (standHyd as NasHyd).Comments = "Stand to Nash " + NHYD.ToString();
                }
                else if (type == typeof(WilHyd))
                {
                    (standHyd as WilHyd).Area = this.Area;
                    (standHyd as WilHyd).Dwf = this.Dwf;
                    (standHyd as WilHyd).Cn = this.LossMethod.Cn;
                    (standHyd as WilHyd).Ia = this.Dpsi;
                }
                else if (type == typeof(ScsHyd))
                {
                    (standHyd as ScsHyd).Area = this.Area;
                    (standHyd as ScsHyd).Dwf = this.Dwf;
                    (standHyd as ScsHyd).Cn = this.LossMethod.Cn;
                }
            }
            return standHyd;
        }

        public override Glyph ToContinuousOTTHYMO()
        {
            BusinessObjects.COtthymo.HydroGraph.StandHyd standHyd = new BusinessObjects.COtthymo.HydroGraph.StandHyd();
            CopyBasicInformation(standHyd);
            standHyd.Area = this.Area;
            standHyd.Timp = this.Timp;
            standHyd.Ximp = this.Ximp;
            if (this.LossMethod.Type == LossMethodType.SCS)
            {
                standHyd.LossMethod.Cn = this.LossMethod.Cn;
                standHyd.LossMethod.IsCNStar = this.LossMethod.IsCNStar;
                standHyd.LossMethod.Ia = this.LossMethod.Ia;
            }
            else if (this.LossMethod.Type == LossMethodType.Horton)
            {
                // Horton has no CN of its own, so one is derived from Fc, and the pervious
                // depression storage Dpsp stands in for Ia. A Proportional loss method copies none
                // of its values.
                standHyd.LossMethod.Cn = QUALHYMOParameter.GetHortonFcCN(this.LossMethod.Fc);
                standHyd.LossMethod.IsCNStar = false;
                standHyd.LossMethod.Ia = this.LossMethod.Dpsp;
            }

            standHyd.Slpp = this.Slpp;
            standHyd.Lgp = this.Lgp;
            standHyd.Mnp = this.Mnp;
            standHyd.Scp = this.Scp;
            standHyd.Dpsi = this.Dpsi;
            standHyd.Slpi = this.Slpi;

            // LGIType must be copied before Lgi. The Lgi setter stores a value only in Manual
            // mode, so reversing the order would drop a manual length.
            standHyd.LGIType = this.LGIType;
            standHyd.Lgi = this.Lgi;

            standHyd.Mni = this.Mni;
            standHyd.Sci = this.Sci;

            return standHyd;
        }

        public override Glyph ToQUALHYMO()
        {
            BusinessObjects.Qualhymo.Commands.Generate generate = new BusinessObjects.Qualhymo.Commands.Generate();
            CopyBasicInformation(generate);
            // DT is divided by 60 and kept to three decimals for the QUALHYMO time step.
            generate.DT = Math.Round(DT / 60m, 3);
            generate.DA = Area;
            generate.FRIMP = Ximp;

            var S0 = (Slpi * Lgi + Slpp * Lgp) / (Lgi + Lgp);

            // S0 is the flow-length weighted mean of the two slopes. With Slpi 1, Lgi 258.2, Slpp
            // 2 and Lgp 40 it gives (258.2 + 80) / 298.2 ≈ 1.134 %.
            generate.PerviousTP = Convert.ToDecimal(6.54 * Math.Pow(Convert.ToDouble(Area / 259), 0.39) * Math.Pow(Convert.ToDouble(S0 * 52.8m), -0.5));
            // Area / 259 turns hectares into square miles, and S0 * 52.8 turns a percent slope
            // into feet per mile (1 % = 52.8 ft/mi). Together they give the pervious time to peak.
            generate.PerviousTP = Math.Round(generate.PerviousTP, 3);
            generate.PerviousXK = Math.Round(generate.PerviousTP * 1.18m, 3);

            generate.ImperviousTP = Math.Round(generate.PerviousTP * QUALHYMOParameter.GetImperviousTpCoefficient(Timp), 3);
            // The impervious K is built from the pervious K/TP ratio. With PerviousXK = 1.18 * TP
            // that ratio is about 1.18, so the value is (0.68 * ∆K + 0.5) * ImperviousTP. At ∆K =
            // 0 the impervious K/TP ratio stays at the fixed 0.5.
            generate.ImperviousXK = Math.Round(((generate.PerviousXK / generate.PerviousTP - 0.5m) * QUALHYMOParameter.GetImperviousKDelta(Timp) + 0.5m) * generate.ImperviousTP, 3);
            generate.ImperviousAA = Qualhymo.AA.Williams;
            generate.ImperviousABSIMP = Dpsi;
            generate.PerviousAA = Qualhymo.AA.Williams;
            // The CN stays at 85 when the loss method is neither SCS nor Horton. In that case
            // PerviousABSER is left at its default.
            var CN = 85m;
            if (this.LossMethod.Type == LossMethodType.SCS)
            {
                CN = this.LossMethod.Cn;
                generate.PerviousABSER = this.LossMethod.Ia;
            }
            else if (this.LossMethod.Type == LossMethodType.Horton)
            {
                CN = QUALHYMOParameter.GetHortonFcCN(this.LossMethod.Fc);
                generate.PerviousABSER = this.LossMethod.Dpsp;
            }

            // Compute SMAX
            var SMAX = 25400m / CN - 254m;
            generate.PerviousSMAX = Math.Round(SMAX / 0.85m, 3);
            generate.PerviousSMIN = Math.Round(generate.PerviousSMAX * 0.15m, 3);
            return generate;
        }

        /// <summary>
        /// Populate object from parameter string
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="glyphIdBlocks"></param>
        public override void PopulateProperties(string parameter, 
            Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks)
        {
            try
            {
                int startIndex = 0;
                // Values come out of the string by regex in the same fixed order that
                // GenerateParameters writes them.
                parameter = parameter.TrimEnd().TrimEnd("-1".ToCharArray());
                System.Text.RegularExpressions.Regex regx = new System.Text.RegularExpressions.Regex("[0-9]+\\.?[0-9]+|\\.?[0-9]+");
                System.Text.RegularExpressions.MatchCollection mtcs = regx.Matches(parameter);

                int block = base.ParseInt32(mtcs[startIndex++].Value);
                this.NHYD = mtcs[startIndex++].Value;
                this.DT = ParseInt32(mtcs[startIndex++].Value);
                this.Area = Convert.ToDecimal(mtcs[startIndex++].Value);
                this.Ximp = Convert.ToDecimal(mtcs[startIndex++].Value);
                this.Timp = Convert.ToDecimal(mtcs[startIndex++].Value);
                this.Dwf = Convert.ToDecimal(mtcs[startIndex++].Value);

                // Type 1 is Horton, 2 is SCS and 3 is Proportional. Any other number reads no loss
                // values and assigns a fresh default LossMethod.
                var losstype = ParseInt32(mtcs[startIndex++].Value);
                LossMethod losshMethod = new LossMethod();
                if (losstype == 1)
                {
                    losshMethod.Type = LossMethodType.Horton;
                    losshMethod.Fo = Convert.ToDecimal(mtcs[startIndex++].Value);
                    losshMethod.Fc = Convert.ToDecimal(mtcs[startIndex++].Value);
                    losshMethod.Dcay = Convert.ToDecimal(mtcs[startIndex++].Value);
                    losshMethod.F = Convert.ToDecimal(mtcs[startIndex++].Value);
                    losshMethod.Dpsp = Convert.ToDecimal(mtcs[startIndex++].Value);
                }
                else if (losstype == 2)
                {
                    losshMethod.Type = LossMethodType.SCS;
                    losshMethod.Cn = Convert.ToDecimal(mtcs[startIndex++].Value);
                    losshMethod.Ia = Convert.ToDecimal(mtcs[startIndex++].Value);
                }
                else if (losstype == 3)
                {
                    losshMethod.Type = LossMethodType.Proportional;
                    losshMethod.C = Convert.ToDecimal(mtcs[startIndex++].Value);
                    losshMethod.Ia = Convert.ToDecimal(mtcs[startIndex++].Value);
                }
                this.LossMethod = losshMethod;

                this.Slpp = Convert.ToDecimal(mtcs[startIndex++].Value);
                this.Lgp = Convert.ToDecimal(mtcs[startIndex++].Value);
                this.Mnp = Convert.ToDecimal(mtcs[startIndex++].Value);
                this.Scp = Convert.ToDecimal(mtcs[startIndex++].Value);
                this.Dpsi = Convert.ToDecimal(mtcs[startIndex++].Value);
                this.Slpi = Convert.ToDecimal(mtcs[startIndex++].Value);
                // Lgi is assigned while the mode is still whatever it was before, and in Auto mode
                // the value read here is discarded.
                this.Lgi = Convert.ToDecimal(mtcs[startIndex++].Value);
                this.Mni = Convert.ToDecimal(mtcs[startIndex++].Value);
                this.Sci = Convert.ToDecimal(mtcs[startIndex++].Value);

                // Every match left after the fixed parameters is taken as a rain value, and a
                // value of -1 is skipped.
                for (int i = startIndex; i < mtcs.Count; i++)
                {
                    if (Convert.ToDecimal(mtcs[i].Value) != -1)
                        this.Rain.Add(new RainFall() { Rain = Convert.ToDecimal(mtcs[i].Value) });
                }
                
                // The command is registered under its block number so later blocks can refer to
                // it.
                glyphIdBlocks[block] = new Tuple<Glyph, int>(this, -1);
            }
            catch (Exception e)
            {
                // Any parse failure is only logged. Properties already assigned keep their new
                // values and the command is not registered.
                ThirdParty.Logger.Logger.Log.Debug(e);
            }

        }

        private class QUALHYMOParameter
        {
            /// <summary>
            /// 1) Determine the appropriate ratio, TC(P)/TC(I), based on the percent imperviousness for the subbasin
            /// using the table below. Enter that ratio in the Tpcoeff field. This ratio is then used to estimate the
            /// parameter Tc. The ratio was derived from 30 years of analysis for a 750 ha watershed, including up
            /// to 80% imperviousness, by comparing peak discharges obtained by routing an impervious surface-type
            /// hydrograph with Tc = 2 minutes with peak discharges obtained by direct routing of a pervious
            /// surface-type hydrograph. The adjusted S-graph peaks and times were used to calculate the new Tc
            /// values. If the ratio given in the following table does not fit in with other known Tc data, the user may
            /// modify the ratio to force the desired Tc value.
            /// </summary>
            public static decimal[] IMPERVIOUSNESSES = new decimal[] { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
            /// <summary>
            /// Each entry pairs by index with IMPERVIOUSNESSES, so both arrays must keep the same
            /// length and order.
            /// </summary>
            public static decimal[] IMPERVIOUS_TP_COEFFICIENT = new decimal[] { 1.00m, 0.87m, 0.76m, 0.65m, 0.55m, 0.48m, 0.42m, 0.38m, 0.35m, 0.33m, 0.31m };

            /// <summary>
            /// 2) Using the above table, determine the value of ∆K by linear interpolation between the imperviousness
            /// % limits and enter it in the Dk field. Note that the ∆K value may be negative for certain cases.
            /// This procedure accounts for the changes in routing coefficient, K, by adjusting the fixed impervious
            /// K/TC ratio to a value that results in a peak and time to peak approximately equal to the peak and
            /// time to peak of the corresponding pervious area. Judgment will be necessary to avoid calculating
            /// Dt for storage facilities.
            /// </summary>
            public static decimal[] IMPERVIOUS_K_DELTA = new decimal[] { 1.0m, 1.0m, 0.54m, 0.2m, 0, 0, 0, 0, 0, 0, 0 };

            /// <summary>
            /// Linear interpolation over imperviousness in percent. TIMP 0.35 gives 35, which falls
            /// between 30 and 40, so the result is 0.65 + 5 * (0.55 - 0.65) / 10 = 0.60. A value of
            /// 100 % or more returns the last entry, 0.31.
            /// </summary>
            public static decimal GetImperviousTpCoefficient(decimal imperviousness)
            {
                decimal im = imperviousness * 100;
                int index = 0;
                for (; index < IMPERVIOUSNESSES.Length; index++)
                    if (im < IMPERVIOUSNESSES[index]) break;

                if (index >= IMPERVIOUSNESSES.Length)
                    return IMPERVIOUS_TP_COEFFICIENT[IMPERVIOUSNESSES.Length - 1];

                return IMPERVIOUS_TP_COEFFICIENT[index - 1] + (im - IMPERVIOUSNESSES[index - 1])
                    * (IMPERVIOUS_TP_COEFFICIENT[index] - IMPERVIOUS_TP_COEFFICIENT[index - 1])
                    / (IMPERVIOUSNESSES[index] - IMPERVIOUSNESSES[index - 1]);
            }

            /// <summary>
            /// The same interpolation over the ∆K table. At 35 % it gives 0.2 + 5 * (0 - 0.2) / 10
            /// = 0.1, and from 40 % on it is 0.
            /// </summary>
            public static decimal GetImperviousKDelta(decimal imperviousness)
            {
                decimal im = imperviousness * 100;
                int index = 0;
                for (; index < IMPERVIOUSNESSES.Length; index++)
                    if (im < IMPERVIOUSNESSES[index]) break;

                if (index >= IMPERVIOUSNESSES.Length)
                    return IMPERVIOUS_K_DELTA[IMPERVIOUSNESSES.Length - 1];

                return IMPERVIOUS_K_DELTA[index - 1] + (im - IMPERVIOUSNESSES[index - 1])
                    * (IMPERVIOUS_K_DELTA[index] - IMPERVIOUS_K_DELTA[index - 1])
                    / (IMPERVIOUSNESSES[index] - IMPERVIOUSNESSES[index - 1]);
            }
            /// <summary>
            /// When loss type determined as Horton, use the following relation
            /// between Horton’s f0 and SCS Antecedent Moisture Condition Type II initial CN.
            /// 
            /// </summary>
            public static decimal[] HORTON_FC = new decimal[] { 9.5m, 5.7m, 2.5m, 0.6m };
            /// <summary>
            /// Each CN pairs by index with HORTON_FC, whose values run in descending order.
            /// </summary>
            public static decimal[] HORTON_FC_CN = new decimal[] { 49, 69, 79, 84 };
            public static decimal GetHortonFcCN(decimal Fc)
            {
                int index = 0;
                for (; index < HORTON_FC.Length; index++)
                    if (Fc >= HORTON_FC[index]) break;

                if (index == 0) return HORTON_FC_CN[0];
                if (index >= HORTON_FC.Length) return HORTON_FC_CN[HORTON_FC.Length - 1];

                return HORTON_FC_CN[index - 1] + (Fc - HORTON_FC[index - 1])
                    * (HORTON_FC_CN[index] - HORTON_FC_CN[index - 1])
                    / (HORTON_FC[index] - HORTON_FC[index - 1]);
            }

            public QUALHYMOParameter()
            {

            }
        }
    }
}
