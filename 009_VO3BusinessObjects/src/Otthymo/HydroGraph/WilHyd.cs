/*
 * Holds the inputs of one hydrograph command whose losses use a curve number (Cn with Ia) and
 * whose unit hydrograph is shaped by K and Tp, alongside area, dry weather flow and BB.
 * GenerateParameters writes these as a positional float array ending in the rain ordinates and a
 * -1, and PopulateProperties reads the same positions back out of text. Area is linked both ways:
 * setting it can pull the value back from the polygon geometry, and it re-splits the land-use
 * areas by percentage. ConvertTo carries the overlapping values across when this glyph is turned
 * into a StandHyd, NasHyd or ScsHyd.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VO3.BusinessObjects.CustomEditors;

using System.Windows.Controls.WpfPropertyGrid;
using System.ComponentModel;

using VALRENO.Common.Metadata;
using System.Runtime.Serialization;

using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Schema;


using ThirdParty.Logger;


namespace VO3.BusinessObjects.Otthymo.HydroGraph
{
    /// <summary>
    /// DataMember sits on the private fields, so DataContractSerializer fills the fields directly
    /// and none of the property setters, with their SetModified, geometry and land-use side
    /// effects, run on deserialization.
    /// </summary>
    [DataContract]
    public class WilHyd : HydroGraph
    {
        #region Fields

        # region Glyph Fields
        [DataMember]
        decimal _area = 10.0m; // Area of subcatchment

        [DataMember]
        decimal _dwf = 0.0m; // Constant dry weather flow when Standard Unit Hydrograph is used

        [DataMember]
        int _bb = 3; // If BB is positive then the rainfall excess ordinates will be printed
        
        #endregion

        #region Loss Method

        /// <summary>
        /// The loss parameters live on this glyph itself rather than in a LossMethod object;
        /// ConvertTo maps them onto StandHyd's LossMethod when converting.
        /// </summary>
        [DataMember]
        decimal _cn = 80.0m; // CN procedure curve number

        [DataMember]
        bool _isCNStar; // CN Star
        [DataMember]
        bool _isCNIII; // CN III
        [DataMember]
        decimal _ia = 5.0m; // Pervious area depression storage

        # endregion

        #region Unit Hydrograph

        [DataMember]
        decimal _k = 4m; // Recession constant in the Williams and Hahn unit hydrograph equation

        [DataMember]
        decimal _tp = 0.2m; // Time to peak of unit hydrograph

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// 247105381e-8 is 2.47105381, the acres-per-hectare ratio matching the ha and acres unit
        /// names.
        /// </summary>
        [DisplayName("AREA")]
        [Description("Area of subcatchment")]
        [PropertyUnits("ha", "acres", 247105381e-8, 3)]
        [Category("Parameter")]
        [NumberRange(0, 100000, 3)]
        [PropertyOrder(20)]
        [VisibleInFormulaAttribute(true)]
        [ShowInAttributeTable]
        public override decimal Area
        {
            get
            {
                return _area;
            }
            set
            {
                SetModified(this, "Area", this._area, value);
                _area = value;
                OnPropertyChanged("Area");
                // With a linked geometry a typed value does not stick: setting 12.3 on a polygon
                // of 123456 m² calls UpdateGeometryData, which assigns 12.346 at precision 3; that
                // nested set runs this setter again, finds the same value and stops.
                if(GeometryLink)
                    UpdateGeometryData();
                // Land-use areas are recomputed from whatever Area holds after the geometry step,
                // so they follow the final value.
                if(LandUseGroup.Count > 0)
                    UpdateLandUseArea();
            }
        }

        [DisplayName("AA/DWF")]
        [Description("Constant dry weather flow when Standard Unit Hydrograph is used")]
        [Category("Parameter")]
        [NumberRange(0, 100, 2)]
        [PropertyOrder(21)]
        [VisibleInFormulaAttribute(true)]
        [ShowInAttributeTable]
        public decimal Dwf
        {
            get
            {
                return _dwf;
            }
            set
            {
                SetModified(this, "Dwf", this._dwf, value);
                _dwf = value;
                OnPropertyChanged("Dwf");
            }
        }

        [DisplayName("BB")]
        [Description("If BB is positive then the rainfall excess ordinates will be printed\t if BB is zero then no excess rainfall ordinates will be printed")]
        [Category("Parameter")]
        [NumberRange(0, 100, 0)]
        [PropertyOrder(22)]
        [VisibleInFormulaAttribute(true)]
        [ShowInAttributeTable]
        public int Bb
        {
            get
            {
                return _bb;
            }
            set
            {
                SetModified(this, "Bb", this._bb, value);
                _bb = value;
                OnPropertyChanged("Bb");
            }
        }

        [DisplayName("CN")]
        [Description("CN procedure curve number")]
        [Category("Parameter")]
        [NumberRange(2,100,1)]
        [PropertyOrder(23)]
        [VisibleInFormulaAttribute(true)]
        [VO3.BusinessObjects.CustomEditors.CheckBoxEditor("IsCNStar", "CN*", "IsCNIII", "CNIII")]
        [ShowInAttributeTable]
        public decimal Cn
        {
            get
            {
                return _cn;
            }
            set
            {
                SetModified(this, "Cn", this._cn, value);
                _cn = value;
                OnPropertyChanged("Cn");
            }
        }
        [Browsable(false)]
        public bool IsCNStar
        {
            get
            {
                return _isCNStar;
            }
            set
            {
                SetModified(this, "IsCNStar", this._isCNStar, value);
                _isCNStar = value;
                OnPropertyChanged("IsCNStar");
            }
        }
        [Browsable(false)]
        public bool IsCNIII
        {
            get
            {
                return _isCNIII;
            }
            set
            {
                SetModified(this, "IsCNIII", this._isCNIII, value);
                _isCNIII = value;
                OnPropertyChanged("IsCNIII");
            }
        }

        [DisplayName("IA")]
        [Description("Pervious area depression storage")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [Category("Parameter")]
        [NumberRange(0, 10000, 1)]
        [VisibleInFormulaAttribute(true)]
        [PropertyOrder(24)]
        [ShowInAttributeTable]
        public decimal Ia
        {
            get
            {
                return _ia;
            }
            set
            {
                SetModified(this, "Ia", this._ia, value);
                _ia = value;
                OnPropertyChanged("Ia");
            }
        }

        [DisplayName("K [hr]")]
        [Description("Recession constant in the Williams and Hahn unit hydrograph equation")]
        [Category("Parameter")]
        [NumberRange(0, 10000, 2)]
        [PropertyOrder(25)]
        [VisibleInFormulaAttribute(true)]
        [ShowInAttributeTable]
        public decimal K
        {
            get
            {
                return _k;
            }
            set
            {
                SetModified(this,"K",this._k, value);
                _k = value;
                OnPropertyChanged("K");
            }
        }

        [DisplayName("TP [hr]")]
        [Description("Time to peak of unit hydrograph")]
        [Category("Parameter")]
        [NumberRange(0, 10000, 3)]
        [PropertyOrder(26)]
        [VisibleInFormulaAttribute(true)]
        [ShowInAttributeTable]
        public decimal Tp
        {
            get
            {
                return _tp;
            }
            set
            {
                SetModified(this, "Tp", this._tp, value);
                _tp = value;
                OnPropertyChanged("Tp");
            }
        }

        #endregion

        #region Overriden Functions

        public override string this[string columnName]
        {
            get
            {
                var error = string.Empty;
                error += base[columnName];
                error = error.TrimEnd();
                // ErrorFlag is overwritten on each lookup, so it reflects the last column queried,
                // not the whole object; trimming first means an all-blank result counts as no
                // error.
                ErrorFlag = !string.IsNullOrEmpty(error);
                return error;
            }
        }

        public override string GetWarnings(string propertyName)
        {
            var message = base.GetWarnings(propertyName);

            // The area check runs only for a whole-object request (null or empty name) or for
            // LandUseGroup, and only when land uses exist.
            if (string.IsNullOrEmpty(propertyName) || propertyName == "LandUseGroup")
            {
                if(LandUseGroup.Count > 0)
                {
                    // Area is rounded to a whole number, midpoints away from zero, before
                    // comparing: an Area of 10.5 is compared as 11, so a TotalArea of 10.5 still
                    // raises the warning.
                    if (TotalArea != Math.Round(Area, MidpointRounding.AwayFromZero))
                        message += "Total Area in LandUse property does not match commands Area" + Environment.NewLine;
                }
            }

            return message;
        }

        public override float[] GenerateParameters()
        {
            var para = new List<float>();
            // The first ten values are fixed slots: 1, NHYD, DT, Area, Dwf, Bb, Cn, Ia, K and Tp;
            // PopulateProperties reads these positions back, taking slot 0 as the glyph id.
            para.Add(1);
            // NHYD is assigned from text in PopulateProperties; converting it here throws
            // FormatException if it does not hold an integer.
            para.Add(Convert.ToInt32(NHYD));
            para.Add((float)DT);
            para.Add((float)Area);
            para.Add((float)Dwf);
            para.Add((float)Bb);
            para.Add((float)Cn);
            para.Add((float)Ia);
            para.Add((float)K);
            para.Add((float)Tp);
            for (int i = 0; i < Rain.Count; i++)
                para.Add(Convert.ToSingle(Rain[i].Rain));
            // The -1 closes the variable-length rain list; with an empty Rain the array is the ten
            // fixed values followed by -1.
            para.Add(-1.0f);

            return para.ToArray();
        }

        public override void UpdateGeometryData()
        {
            var area = Geometry as IArea;
            if (area != null)
            {
                // The geometry area is made positive with Abs and divided by 10000, turning square
                // metres into hectares when the map units are metres, then rounded to
                // Settings.Singleton.Precision: 123456 becomes 12.3456, then 12.346 at precision
                // 3.
                var areahanew = Convert.ToDecimal(Math.Round(Math.Abs(area.Area) / 10000, Settings.Singleton.Precision));
                // Assigning only on a difference is what ends the recursion between this method
                // and the Area setter.
                if (areahanew != Area)
                    Area = areahanew;
            }
        }

        public override void UpdateLandUseArea()
        {
            // Each land use gets its percentage share of Area: an Area of 10 with a land use at 25
            // percent gives 2.5.
            foreach (var landuse in LandUseGroup)
                landuse.Area = (Area * (decimal)landuse.Percentage) / 100;
        }

        public override Glyph ConvertTo(Type type)
        {
            var glyph = base.ConvertTo(type);

            if (glyph != null)
            {
                if (type == typeof(StandHyd))
                {
                    (glyph as StandHyd).Area = this.Area;
                    (glyph as StandHyd).Dwf = this.Dwf;

                    var stndhyd = glyph as StandHyd;
                    // The curve number goes into StandHyd's LossMethod with its type forced to
                    // SCS, while Ia is stored as StandHyd's Dpsi rather than LossMethod.Ia.
                    stndhyd.LossMethod.Type = LossMethodType.SCS;
                    stndhyd.LossMethod.Cn = Cn;
                    stndhyd.Dpsi = Ia;
                }

                else if (type == typeof(NasHyd))
                {
                    (glyph as NasHyd).Area = this.Area;
                    (glyph as NasHyd).Dwf = this.Dwf;
                    (glyph as NasHyd).Cn = Cn;
                    (glyph as NasHyd).Ia = Ia;
                    (glyph as NasHyd).Tp = Tp;

                }
                else if (type == typeof(ScsHyd))
                {
                    (glyph as ScsHyd).Area = this.Area;
                    (glyph as ScsHyd).Dwf = this.Dwf;
                    (glyph as ScsHyd).Cn = Cn;
                    (glyph as ScsHyd).Tp = Tp;
                }
            }

            // K and Bb are never carried over; NasHyd receives Ia and Tp too, ScsHyd receives Tp
            // but not Ia, any other target keeps only what base.ConvertTo set, and a null base
            // result comes back unchanged.
            return glyph;
        }

        /// <summary>
        /// Reads the positional layout of GenerateParameters back from text, assigning each value
        /// through its property setter, so Area's geometry and land-use follow-ups run during
        /// parsing.
        /// </summary>
        public override void PopulateProperties(string parameter, Dictionary<int, Tuple<Glyph,int>> glyphIdBlocks)
        {
            try
            {
                // TrimEnd with a character array strips any trailing run of '-' and '1'
                // characters, which removes the closing -1 that follows the rain ordinates.
                parameter = parameter.TrimEnd().TrimEnd("-1".ToCharArray());
                // The pattern has no sign, so a minus is never captured; a single digit such as 3
                // falls to the second alternative, while values like 10 or 0.2 match the first.
                var regexPattern = @"[0-9]+\.?[0-9]+|\.?[0-9]+";
                var rx = new System.Text.RegularExpressions.Regex(regexPattern);

                int id;

                var matchCol = rx.Matches(parameter);
                // Fewer than ten matches makes an index fail here or below, which the catch logs;
                // any properties already assigned keep their new values.
                id = ParseInt32(matchCol[0].Value);
                NHYD = matchCol[1].Value;
                DT = ParseInt32(matchCol[2].Value);
                Area = Convert.ToDecimal(matchCol[3].Value);
                Dwf = Convert.ToDecimal(matchCol[4].Value);
                Bb = ParseInt32(matchCol[5].Value);
                Cn = Convert.ToDecimal(matchCol[6].Value);
                Ia = Convert.ToDecimal(matchCol[7].Value);
                K = Convert.ToDecimal(matchCol[8].Value);
                Tp = Convert.ToDecimal(matchCol[9].Value);

                // Matches from index 10 on are rain ordinates and are appended to Rain as it
                // stands, without clearing earlier entries.
                for (int i = 10; i < matchCol.Count; i++)
                {
                    if (Convert.ToDecimal(matchCol[i].Value) != -1)
                        Rain.Add(new RainFall() { Rain = Convert.ToDecimal(matchCol[i].Value) });
                }

                // The indexer assignment records this glyph under the parsed id, replacing any
                // earlier entry for that id.
                glyphIdBlocks[id] = Tuple.Create<Glyph, int>(this, -1);
            }
            catch (Exception ex)
            {
                // Parse and index errors stop here with only a debug log instead of propagating,
                // so a partly filled object can remain.
                Logger.Log.Debug(ex);
            }
        }

        #endregion
    }
}
