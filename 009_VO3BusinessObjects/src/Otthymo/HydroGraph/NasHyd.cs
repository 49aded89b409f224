using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;


using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Qualhymo;
using VO3.BusinessObjects.Qualhymo.Commands;
using VO3.BusinessObjects.Schema;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ThirdParty.Logger;

using System.Text.RegularExpressions;


namespace VO3.BusinessObjects.Otthymo.HydroGraph
{
    /// <summary>
    /// Nash Unit hydrograph model. 
    /// </summary>
    [DataContract]
    public class NasHyd : HydroGraph
    {
        #region Common Properties
        /// <summary>
        /// Area in ha
        /// </summary>
        [DataMember]
        decimal _area = 10;
        /// <summary>
        /// Area in ha
        /// </summary>
        [Category("Parameter")]
        [DisplayName("AREA")]
        [PropertyUnits("ha", "acres", 2.47105381, 3)]
        [Description("Area of Subcatchment")]
        [NumberRange(0, 100000, 3)]
        [PropertyOrder(21)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public override decimal Area
        {
            // Setting Area refreshes the linked geometry area and rescales the land-use group
            // areas, so a new value spreads to both.
            get { return _area; }
            set
            {
                SetModified(this, "Area", _area, value);
                _area = value;
                OnPropertyChanged("Area");

                // UpdateGeometryData assigns Area again only when the geometry value differs, so
                // the re-entry into this setter stops after one extra pass, leaving Area at the
                // geometry value.
                if (GeometryLink)
                {
                    UpdateGeometryData();
                }

                // Each group's area is rebuilt from its percentage, so this must run after _area
                // holds the new value.
                if (LandUseGroup.Count > 0)
                {
                    UpdateLandUseArea();
                }
            }
        }

        /// <summary>
        /// Constant dry weather flow when using Standard Unit Hydrograph
        /// </summary>
        [DataMember]
        decimal _dwf;
        /// <summary>
        /// Constant dry weather flow when using Standard Unit Hydrograph
        /// </summary>
        [Category("Parameter")]
        [DisplayName("DWF")]
        [Description("Constant dry weather flow when Standard Unit Hydrograph is used")]
        [PropertyUnits("m³/s", "ft³/s", 35.3146667, 3)]
        [NumberRange(0, 100000000, 3)]
        [PropertyOrder(22)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public virtual decimal Dwf
        {
            get { return _dwf; }
            set
            {
                SetModified(this, "Dwf", _dwf, value);
                _dwf = value;
                OnPropertyChanged("Dwf");
            }
        }

        /// <summary>
        /// Curve Number of SCS method
        /// </summary>
        [DataMember]
        decimal _cn = Convert.ToDecimal(80.0);

        /// <summary>
        /// Backup copy of original cn value
        /// </summary>
        [DataMember]
        decimal _originalCn = Convert.ToDecimal(80.0);

        /// <summary>
        /// Curve Number of SCS method
        /// </summary>
        [Category("Parameter")]
        [DisplayName("CN")]
        [Description("CN procedure curve number")]
        [NumberRange(2, 100, 1)]
        [PropertyOrder(23)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [CheckBoxEditor("IsCNStar", "CN*", "IsCNIII", "CNIII")]
        public virtual decimal Cn
        {
            // While CN* or CNIII is applied, Cn holds the adjusted number and _originalCn keeps
            // the last plain value, so that value can be restored later.
            get { return _cn; }
            set
            {
                SetModified(this, "Cn", _cn, value);
                _cn = value;

                // Only a Cn set with neither option on counts as the original value.
                if (IsCNStar == false && IsCNIII == false)
                {
                    _originalCn = _cn;
                }

                OnPropertyChanged("Cn");
            }
        }

        /// <summary>
        /// Original Curve number of the model
        /// </summary>
        [Browsable(false)]
        public decimal OriginalCn
        {
            get { return _originalCn; }
            set
            {
                SetModified(this, "OriginalCn", _originalCn, value);
                _originalCn = value;
                OnPropertyChanged("OriginalCn");
            }
        }

        [DataMember]
        bool _isCNStar = false;
        /// <summary>
        /// Indicates whether the CN* option is applied
        /// </summary>
        [Browsable(false)]
        public bool IsCNStar
        {
            get { return _isCNStar; }
            set
            {
                SetModified(this, "IsCNStar", _isCNStar, value);
                _isCNStar = value;
                OnPropertyChanged("IsCNStar");
            }
        }

        [DataMember]
        bool _isCNIII = false;
        [Browsable(false)]
        public bool IsCNIII
        {
            get { return _isCNIII; }
            set
            {
                SetModified(this, "IsCNIII", _isCNIII, value);
                _isCNIII = value;
                OnPropertyChanged("IsCNIII");
            }
        }
        /// <summary>
        /// Pervious area depression storage
        /// </summary>
        [DataMember]
        decimal _ia = Convert.ToDecimal(5);

        /// <summary>
        /// Pervious area depression storage
        /// </summary>
        [Category("Parameter")]
        [DisplayName("IA")]
        [Description("Pervious area depression storage")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrder(24)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public decimal Ia
        {
            get { return _ia; }
            set
            {
                SetModified(this, "Ia", _ia, value);
                _ia = value;
                OnPropertyChanged("Ia");
            }
        }

        /// <summary>
        /// Nash number of stages
        /// </summary>
        [DataMember]
        decimal _n = new decimal(3.0);

        /// <summary>
        /// Nash number of stages
        /// </summary>
        [Category("IUH")]
        [DisplayName("N")]
        [Description("Number of linear reservoirs")]
        [NumberRange(1, 100, 1)]
        [PropertyOrder(24)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public decimal N
        {
            get { return _n; }
            set
            {
                SetModified(this, "N", _n, value);
                _n = value;
                OnPropertyChanged("N");
            }
        }

        /// <summary>
        /// Time to peak of unit hydrograph
        /// </summary>
        [DataMember]
        decimal _tp = Convert.ToDecimal(0.2);

        /// <summary>
        /// Time to peak of unit hydrograph
        /// </summary>
        [Category("IUH")]
        [DisplayName("TP [hr]")]
        [Description("Time to peak of unit hydrograph (equal to (N-1)/N x time of concentration)")]
        [NumberRange(0, 10000, 3)]
        [PropertyOrder(25)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public decimal Tp
        {
            get { return _tp; }
            set
            {
                SetModified(this, "Tp", _tp, value);
                _tp = value;
                OnPropertyChanged("Tp");
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="NasHyd"/> class.
        /// </summary>
        public NasHyd()
        {
        }

        /// <summary>
        /// The error text is trimmed before the check, so trailing newlines alone do not set
        /// ErrorFlag.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                result += base[columnName];
                result = result.TrimEnd();
                ErrorFlag = !string.IsNullOrEmpty(result);
                return result;
            }
        }

        /// <summary>
        /// This method holds warnings for a glyph. If any condition is not true, it adds a property value to warning string and returns it at the end.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public override string GetWarnings(string propertyName)
        {
            //condition fails show a warnings, make sure to accumulate. If a new condition is added just do the check as less duplicating code as possible
            string str = base.GetWarnings(propertyName);

            // An empty property name means all properties are checked, so this land-use check also
            // runs then.
            if (string.IsNullOrEmpty(propertyName) || propertyName == "LandUseGroup")
            {
                // Area is rounded to a whole number, away from zero, before it is compared, e.g.
                // an Area of 10.5 ha must match a land-use total of 11.
                if (LandUseGroup.Count > 0 && TotalArea != Area.Round(MidpointRounding.AwayFromZero))
                {
                    str += "Total Area in LandUse property does not match commands Area" + Environment.NewLine;
                }
            }

            return str;
        }
        /// <summary>
        /// Generates the OTTHYMO raw parameters to be inserted in the nefs. Overrides the default to specify model specific attributes.
        /// </summary>
        /// <returns>An 1D array of float representing parameters to be run in OTTHYMO exe</returns>
        public override float[] GenerateParameters()
        {
            // The order of values here is the order the engine reads them, and PopulateProperties
            // reads them back by position, so both must change together.
            List<float> li = new List<float>();
            //Units
            li.Add(1);
            //Output Hydrograph ID
            li.Add(System.Convert.ToInt32(NHYD));
            // Timestep interval
            li.Add(DT);

            // subarea
            li.Add((float)Area);

            //Dry weather flow constant
            li.Add((float)Dwf);

            // Curve Number
            li.Add((float)Cn);

            //Initial abstraction needed for otthymo
            li.Add((float)Ia);

            //N
            li.Add((float)N);

            //TP needed for otthymo
            li.Add((float)Tp);

            // Depth of rainfall in mm
            for (int index = 0; index < Rain.Count; index++)
            {
                // Rainfall depths follow the fixed parameters, one value per time step.
                li.Add(Convert.ToSingle(Rain[index].Rain));
            }

            // -1 marks the end of the rainfall list.
            li.Add(-1);
            return li.ToArray();
        }

        /// <summary>
        /// Conversion to Continuous Otthymo File.
        /// </summary>
        /// <returns></returns>
        public override Glyph ToContinuousOTTHYMO()
        {
            // N and Tp carry over unchanged, and IsCNStar goes with Cn so the copy reads Cn the
            // same way.
            COtthymo.HydroGraph.NasHyd item = new COtthymo.HydroGraph.NasHyd();
            CopyBasicInformation(item);

            item.Ia = Ia;
            item.Area = Area;
            item.Cn = Cn;
            item.IsCNStar = IsCNStar;
            item.Tp = Tp;
            item.N = N;

            return item;
        }

        /// <summary>
        /// Conversion to Qualhymo File
        /// </summary>
        /// <returns></returns>
        public override Glyph ToQUALHYMO()
        {
            Generate item = new Generate();
            CopyBasicInformation(item);

            // DT is divided by 60 and kept to three decimals, e.g. 5 becomes 0.083.
            item.DT = Math.Round(DT / 60M, 3);
            item.DA = Area;

            // The Nash model has no impervious part, so the whole area is treated as pervious.
            item.FRIMP = 0.0M;

            //Williams AA method.
            item.PerviousAA = VO3.BusinessObjects.Qualhymo.AA.Williams;

            //Time of peak via Nash
            item.PerviousTP = Tp;

            //Storage Coefficient per Nash
            item.PerviousXK = Math.Round(Tp * 1.18M, 3);
            // The storage follows from the curve number, in mm: with Cn 80, 25400/80 - 254 = 63.5.
            // Cn must be nonzero, because the range attribute allows values from 2 upward.
            decimal s = ((25400M / Cn) - 254M);
             
            // With Cn 80, SMAX = 63.5/0.85 = 74.706 and SMIN = 74.706 x 0.15 = 11.206. XK above is
            // 0.2 x 1.18 = 0.236 for the default Tp.
            item.PerviousSMAX = Math.Round(s / 0.85M, 3);
            item.PerviousSMIN = Math.Round(item.PerviousSMAX * 0.15M, 3);

            item.PerviousABSER = Ia;

            return item;
        }

        /// <summary>
        /// Updates area base on Geometry property
        /// </summary>
        public override void UpdateGeometryData()
        {
            // Only area geometries are used. Any other geometry leaves Area as it is.
            IArea ia = this.Geometry as IArea;
            if (ia != null)
            {
                // The geometry area is read as square metres and turned into hectares, e.g. 150000
                // becomes 15 ha. Abs keeps the area positive whatever the ring orientation.
                decimal geomarea = System.Convert.ToDecimal(Math.Round(Math.Abs(ia.Area) / 10000, Settings.Singleton.Precision));
                // Area is set only on a real change, which avoids needless change events and ends
                // the loop back through the Area setter.
                if (geomarea != Area)
                {
                    Area = geomarea;
                }
            }
        }

        #region Landuse

        /// <summary>
        /// Adjust landuse areas based on glyph-area
        /// </summary>
        public override void UpdateLandUseArea()
        {
            foreach (VO3.BusinessObjects.Schema.LandUseGroup i in LandUseGroup)
            {
                // Percentage is read on a 0 to 100 scale, e.g. Area 10 ha at 25 gives 2.5 ha.
                i.Area = Area * (decimal)i.Percentage / 100;
            }
        }

        #endregion

        /// <summary>
        /// Converts this glyph into another glyph type
        /// </summary>
        /// <param name="type">The type of glyph to be converted to</param>
        /// <returns>A converted glyph </returns>
        public override Glyph ConvertTo(Type type)
        {
            // The base class creates the target glyph. A null result means the type is not
            // supported, and it is returned as is.
            Glyph retGlyph = base.ConvertTo(type);

            if (retGlyph != null)
            {
                if (type == typeof(StandHyd))
                {
                    (retGlyph as StandHyd).Area = this.Area;
                    (retGlyph as StandHyd).Dwf = this.Dwf;
                    StandHyd retHyd = retGlyph as StandHyd;
                    // StandHyd holds the curve number inside its loss method, so SCS is chosen
                    // before Cn is copied. Ia becomes StandHyd's Dpsi.
                    retHyd.LossMethod.Type = LossMethodType.SCS;
                    retHyd.LossMethod.Cn = this.Cn;
                    retHyd.Dpsi = this.Ia;
                    retHyd.Name = this.Name;
                    retHyd.Comments = "Nash to Stand " + this.NHYD.ToString();
                }
                else if (type == typeof(WilHyd))
                {
                    (retGlyph as WilHyd).Area = this.Area;
                    (retGlyph as WilHyd).Dwf = this.Dwf;
                    (retGlyph as WilHyd).Cn = this.Cn;
                    (retGlyph as WilHyd).Ia = this.Ia;
                    (retGlyph as WilHyd).Tp = this.Tp;
                }
                else if (type == typeof(ScsHyd))
                {
                    (retGlyph as ScsHyd).Area = this.Area;
                    (retGlyph as ScsHyd).Dwf = this.Dwf;
                    (retGlyph as ScsHyd).Cn = this.Cn;
                    (retGlyph as ScsHyd).Tp = this.Tp;
                }
            }

            return retGlyph;
        }

        /// <summary>
        /// Parses given parameter text and sets some parameters in this object
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="glyphIdBlocks"></param>
        public override void PopulateProperties(string parameter, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks)
        {
            try
            {
                int glyphid;
                // Trailing whitespace and trailing '-' or '1' characters are removed before the
                // numbers are read.
                var trimmedString = parameter.TrimEnd().TrimEnd("-1".ToCharArray());

                // Only unsigned numbers match, with or without a decimal part.
                Regex reg = new Regex(@"[0-9]+\.?[0-9]+|\.?[0-9]+");

                MatchCollection matches = reg.Matches(trimmedString);
                // Values are read by position: 0 is the glyph id, 1 NHYD, 2 DT, 3 Area, 4 Dwf, 5
                // Cn, 6 Ia, 7 N, 8 Tp, and the rest are rainfall.
                glyphid = ParseInt32(matches[0].Value);

                this.NHYD = matches[1].Value; DT = ParseInt32(matches[2].Value);

                Area = System.Convert.ToDecimal(matches[3].Value);

                Dwf = System.Convert.ToDecimal(matches[4].Value);

                // Cn is set before any CN* or CNIII flag, so it also becomes OriginalCn.
                Cn = System.Convert.ToDecimal(matches[5].Value);

                Ia = System.Convert.ToDecimal(matches[6].Value);

                N = System.Convert.ToDecimal(matches[7].Value);

                Tp = System.Convert.ToDecimal(matches[8].Value);

                for (int ndx = 9; ndx < matches.Count; ndx++)
                {
                    if (System.Convert.ToDecimal(matches[ndx].Value) != -1)
                    {
                        // Parsed rainfall is appended to the existing Rain entries, not put in
                        // their place.
                        Rain.Add(new RainFall() { Rain = System.Convert.ToDecimal(matches[ndx].Value) });
                    }
                }

                // The glyph is registered under its id only when every value before this line
                // parsed.
                glyphIdBlocks[glyphid] = new Tuple<Glyph, int>(this, -1);
            }
            catch (Exception ex)
            {
                // Any parse failure is only logged. Properties already assigned keep their new
                // values, and the glyph is not registered.
                Logger.Log.Debug(ex);
            }
        }
    }
}
