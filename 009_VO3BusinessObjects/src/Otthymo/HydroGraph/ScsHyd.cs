/*
 * Holds one hydrograph subcatchment as area, dry weather flow, curve number and time to peak, and
 * moves those values in and out of solver text. GenerateParameters writes them as a flat float
 * list in a fixed order, and PopulateProperties reads the same order back from parameter text that
 * begins with a glyph id. Setting Area also refreshes the land use group areas, and when a
 * geometry link is on it recomputes the area from the shape. ConvertTo copies the shared values
 * onto another hydrograph type that the base class creates.
 */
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
using GIS.BusinessObjects.Attributes;
using VALRENO.Common.Metadata;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ThirdParty.Logger;


using System.Text.RegularExpressions;



namespace VO3.BusinessObjects.Otthymo.HydroGraph
{
    /// <summary>
    /// Only the fields marked DataMember are serialized; the property setters, with their change
    /// tracking and side effects, do not run when an object is loaded.
    /// </summary>
    [DataContract]
    public class ScsHyd : HydroGraph
    {
        #region Common Properties
        [DataMember]
        decimal _area = new decimal (10.0);
        /// <summary>
        /// Area in ha
        /// </summary>
        [Category("Parameter")]
        [DisplayName("AREA")]
        [Description("Area of Subcatchment")]
        [PropertyUnits("ha", "acres", 2.47105381, 3)]
        [NumberRange(0, 100000, 3)]
        [PropertyOrder(20)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public override decimal Area
        {
            get { return _area; }
            set
            {
                // SetModified must run before the field is assigned so that it still receives the
                // old value next to the new one.
                SetModified(this, "Area", _area, value);
                _area = value;
                OnPropertyChanged("Area");

                // UpdateGeometryData recomputes the area from the shape and, if it differs, sets
                // Area again, which re-enters this setter. On that second pass the values are
                // equal, so it stops, and the shape's area replaces the value that was typed in.
                if (GeometryLink)
                {
                    UpdateGeometryData();
                }

                // Each land use group is rescaled from its percentage, so the groups follow every
                // change of Area.
                if (LandUseGroup.Count > 0)
                {
                    UpdateLandUseArea();
                }
            }
        }

        [DataMember]
        decimal _dwf = new decimal(0);
        /// <summary>
        /// Constant dry weather flow when using Standard Unit Hydrograph
        /// </summary>
        [Category("Parameter")]
        [DisplayName("DWF")]
        [Description("Constant dry weather flow when Standard Unit Hydrograph is used")]
        [PropertyUnits("m³/s", "ft³/s", 35.3146667, 3)]
        [NumberRange(0, 100000000, 3)]
        [PropertyOrder(21)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public decimal Dwf
        {
            get { return _dwf; }
            set
            {
                SetModified(this, "Dwf", _dwf, value);
                _dwf = value;
                OnPropertyChanged("Dwf");
            }
        }

        [DataMember]
        decimal _cn = new decimal(80.0);
        /// <summary>
        /// Curve Number of SCS method
        /// </summary>
        [Category("Parameter")]
        [DisplayName("CN")]
        [Description("CN procedure curve number")]
        [NumberRange(2, 100, 1)]
        [PropertyOrder(22)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public decimal Cn
        {
            get { return _cn; }
            set
            {
                SetModified(this, "Cn", _cn, value);
                _cn = value;
                OnPropertyChanged("Cn");
            }
        }

        /// <summary>
        /// Time to Peak of unit hydrograph (see equation 3.4-86 in technical manual)
        /// </summary>
        [DataMember]
        decimal _tp = new decimal(0.2);
        /// <summary>
        /// Time to Peak of unit hydrograph (see equation 3.4-86 in technical manual)
        /// </summary>
        [Category("Parameter")]
        [DisplayName("TP")]
        [Description("Time to peak of unit hydrograph")]
        [NumberRange(0, 10000, 3)]
        [PropertyOrder(23)]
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


        public ScsHyd()
        {
        }

        /// <summary>
        /// Returns the validation message for one property, taken from the base class with trailing
        /// whitespace and newlines trimmed. ErrorFlag is set whenever any text remains.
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

            // An empty or null property name means every warning is checked at once.
            if (string.IsNullOrEmpty(propertyName) || propertyName == "LandUseGroup")
            {
                // Warns only when land use groups exist and their TotalArea differs from Area
                // after Area passes through the Round helper with midpoint-away-from-zero.
                if (LandUseGroup.Count > 0 && TotalArea != Area.Round(MidpointRounding.AwayFromZero))
                {
                    str += "Total Area in LandUse property does not match commands Area" + Environment.NewLine;
                }
            }

            return str;
        }

        /// <summary>
        /// Writes the units flag 1, then NHYD, DT, Area, Dwf, Cn and Tp, followed by the rain
        /// depths and a closing -1. PopulateProperties reads these fields in the same order, so
        /// both methods must change together.
        /// </summary>
        public override float[] GenerateParameters()
        {
            List<float> li = new List<float>();

            li.Add(1);//Units
            // NHYD is text, and Convert.ToInt32 throws if it is not a whole number.
            li.Add(System.Convert.ToInt32(NHYD));
            li.Add(DT);
            li.Add((float)Area);
            li.Add((float)Dwf);

            li.Add((float)Cn);

            li.Add((float)Tp);

            // Depth of rainfall in mm
            for (int index = 0; index < Rain.Count; index++)
            {
                li.Add(Convert.ToSingle(Rain[index].Rain));
            }

            // The -1 marks the end of the variable-length rain list.
            li.Add(-1);
            return li.ToArray();
        }

        /// <summary>
        /// Updates area base on Geometry property
        /// </summary>
        public override void UpdateGeometryData()
        {
            // A null geometry, or one that does not implement IArea, leaves Area unchanged.
            IArea ia = this.Geometry as IArea;
            if (ia != null)
            {
                // Square map units are divided by 10000 to give hectares, and the result is
                // rounded to the configured precision. For example, 25000 gives 2.5; Abs keeps the
                // result positive whatever sign the shape reports.
                decimal geomarea = System.Convert.ToDecimal(Math.Round(Math.Abs(ia.Area) / 10000, Settings.Singleton.Precision));
                // This equality check is what ends the round trip through the Area setter.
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
                // Example: with Area 12 and a group at 40 percent, the group gets 12 * 40 / 100 =
                // 4.8.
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
            // The base class creates the target glyph; when it returns null, no values are copied
            // and null is returned.
            Glyph retGlyph = base.ConvertTo(type);

            if (retGlyph != null)
            {
                // A StandHyd receives area, flow and curve number through an SCS loss method; Tp
                // has no counterpart there and is not copied.
                if (type == typeof(StandHyd))
                {
                    (retGlyph as StandHyd).Area = this.Area;
                    (retGlyph as StandHyd).Dwf = this.Dwf;
                    StandHyd retHyd = retGlyph as StandHyd;
                    retHyd.LossMethod.Type = LossMethodType.SCS;
                    retHyd.LossMethod.Cn = this.Cn;
                }
                else if (type == typeof(NasHyd))
                {
                    (retGlyph as NasHyd).Area = this.Area;
                    (retGlyph as NasHyd).Dwf = this.Dwf;
                    (retGlyph as NasHyd).Cn = this.Cn;
                    (retGlyph as NasHyd).Tp = this.Tp;
                }
                else if (type == typeof(WilHyd))
                {
                    (retGlyph as WilHyd).Area = this.Area;
                    (retGlyph as WilHyd).Dwf = this.Dwf;
                    (retGlyph as WilHyd).Cn = this.Cn;
                    (retGlyph as WilHyd).Tp = this.Tp;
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
                // TrimEnd with a character array removes any trailing run of '-' and '1'
                // characters, which drops the closing -1 marker before matching.
                var trimmedString = parameter.TrimEnd().TrimEnd("-1".ToCharArray());

                // Matches unsigned numbers only, either digits with an optional inner dot, such as
                // 12.5, or a leading dot, such as .3. A minus sign is never part of a match.
                Regex reg = new Regex(@"[0-9]+\.?[0-9]+|\.?[0-9]+");

                MatchCollection matches = reg.Matches(trimmedString);
                // Match positions are fixed: 0 is the glyph id, 1 is NHYD, 2 is DT, 3 to 6 are
                // Area, Dwf, Cn and Tp, and the rest are rain depths.
                glyphid = ParseInt32(matches[0].Value);

                this.NHYD = matches[1].Value; DT = ParseInt32(matches[2].Value);

                // Area is assigned through its setter, so land use groups and geometry syncing
                // react here too.
                Area = System.Convert.ToDecimal(matches[3].Value);

                Dwf = System.Convert.ToDecimal(matches[4].Value);

                Cn = System.Convert.ToDecimal(matches[5].Value);

                Tp = System.Convert.ToDecimal(matches[6].Value);

                // Every number from position 7 onward is appended as a rain depth, after any
                // RainFall entries already in the list.
                for (int ndx = 7; ndx < matches.Count; ndx++)
                {
                    if (System.Convert.ToDecimal(matches[ndx].Value) != -1)
                    {
                        Rain.Add(new RainFall() { Rain = System.Convert.ToDecimal(matches[ndx].Value) });
                    }
                }

                // Registers this glyph under its id with -1 as the second value, replacing any
                // earlier entry with the same id.
                glyphIdBlocks[glyphid] = new Tuple<Glyph, int>(this, -1);
            }
            catch (Exception ex)
            {
                // Too few matches or an unparsable number ends up here and is only logged at debug
                // level. Properties set before the failure keep their new values.
                Logger.Log.Debug(ex);
            }
        }
    }
}
