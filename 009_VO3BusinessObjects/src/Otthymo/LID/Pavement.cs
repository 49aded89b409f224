/*
 * Models a pavement LID element: a surface ponding layer, described by a depth-area curve and a
 * permeability rate, on top of the storage, outlet and underdrain settings inherited from LID. The
 * column indexer and GetWarnings check the underdrain pipe geometry only while an orifice outlet
 * is simulated, and the indexer also sets ErrorFlag from its result. GenerateParameters flattens
 * the settings into a float array in a fixed order. ToContinuousOTTHYMO copies them onto a new
 * COtthymo.LID.Pavement, and it copies the orifice pipe fields only when the outlet type is
 * Orifice.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using System.Windows.Controls.WpfPropertyGrid;

using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;

using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.Properties;

using GIS.BusinessObjects.Attributes;

namespace VO3.BusinessObjects.Otthymo.LID
{
    /// <summary>
    /// Under DataContract serialization only members marked DataMember are written, so the two
    /// private fields below hold this class's own persisted state next to whatever the base class
    /// marks.
    /// </summary>
    [DataContract]
    [GlyphGroup(GlyphGroupType.LID)]
    public class Pavement : LID
    {
        /// <summary>
        /// Defaults to 1 in the grid's stored unit, m/hr; the PropertyUnits attribute converts to
        /// ft/hr with the factor 3.28084.
        /// </summary>
        [DataMember]
        private decimal _pavementPermeability = 1;

        /// <summary>
        /// Stays null until the getter first reads it, so an object created or deserialized without
        /// a curve gets the default rows on demand.
        /// </summary>
        [DataMember]
        private ObservableCollection<StageArea> _storageCurve;

        #region " Properties"

        [Category("Surface Ponding Layer")]
        [DisplayName("Depth-Area Curve")]
        [Description("Depth area curve for surface ponding area, depth is defined from the bottom of the ponding layer. ")]
        [MergableProperty(true)]
        [PropertyOrder(32)]
        [CollectionEditor("Storage Curve Editor", 0, "", false, "", "", "", false, true, MaxRows = 100,
            DisplayChart=true, ChartTitle="Pavement", ChartXAxis="Stage", ChartYAxis="Area",
            SortedColumnName = "Stage")]
        public ObservableCollection<StageArea> StorageCurve
        {
            // The first read of an empty field builds four rows at stages 0, 0.5, 1.0 and 1.5,
            // each with area 100, which is a flat 100-unit surface up to 1.5 deep.
            // GenerateParameters then writes a count of 4 followed by 8 values.
            get {
                if (_storageCurve == null)
                {
                    _storageCurve = new ObservableCollection<StageArea>();
                    _storageCurve.Add(new StageArea { Stage = 0.000m, Area = 100 });
                    _storageCurve.Add(new StageArea { Stage = 0.500m, Area = 100 });
                    _storageCurve.Add(new StageArea { Stage = 1.000m, Area = 100 });
                    _storageCurve.Add(new StageArea { Stage = 1.500m, Area = 100 });
                }

                return _storageCurve;
            }
            set {
                // The setter has no equality check, so assigning the same collection still records
                // a modification and raises the change event.
                SetModified(_storageCurve, value);
                _storageCurve = value;
                OnPropertyChanged("StorageCurve");
            }
        }

        [Category("Surface Ponding Layer")]
        [DisplayName("Permeability")]
        [Description("Rate which water moves through porous material (m/hour)")]
        [PropertyUnits("m/hr", "ft/hr", 3.28084, 3)]
        [PropertyOrder(31)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public virtual decimal PavementPermeability
        {
            get { return _pavementPermeability; }
            set
            {
                // Returning early on an unchanged value keeps SetModified from recording a no-op
                // change and stops a redundant PropertyChanged.
                if (_pavementPermeability == value) {
                    return;
                }
                SetModified(this, "PavementPermeability", _pavementPermeability, value);
                _pavementPermeability = value;
                OnPropertyChanged("PavementPermeability");
            }
        }

        #endregion

        #region " Constructors"

        public Pavement()
            : base()
        {
            // These run after the base constructor, so they replace any TSS and TP defaults that
            // LID sets.
            this.TSSRemovalEfficiency = 75;
            this.TPRemovalEfficiency = 60;

        }
        #endregion

        #region " Extended Properties"
        /// <summary>
        /// Validation text for one column, or for every check when columnName is null or empty. The
        /// base message comes first and gets a trailing newline, so each later message starts on
        /// its own line.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string msg = base[columnName];

                if (!string.IsNullOrEmpty(msg)) {
                    msg = msg + Environment.NewLine;
                }

                #region RainGarden
                if (string.IsNullOrEmpty(columnName) || columnName.Equals("ChildGlyphs"))
                {
                    if (this.SimulateUnderdrain)
                    {
                        // Together the two tests mean fewer than two children. With the underdrain
                        // on, zero or one linked glyph adds the source-required error.
                        if (this.ChildGlyphs.Count == 0 || ChildGlyphs.Count<2)
                        {
                            msg = msg + VO3.BusinessObjects.Properties.Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                        }
                    }
                }

                #endregion

                #region SoakawayPit


                if (string.IsNullOrEmpty(columnName) || columnName.Equals("Porosity"))
                {
                    // Porosity must lie in (0, 1]. A value of 0 fails, and so does 1.2, while 1
                    // itself passes.
                    if (this.Porosity <= 0 || Porosity > 1)
                    {
                        msg = msg + Resources.SOAKAWAYPIT_VALIDATE_Porosity + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName.Equals("XValue"))
                {
                    if (SimulateUnderdrain)
                    {
                        if (OutletType.Equals(LIDOutletType.Orifice))
                        {
                            // Worked example: XValue 10, DValue 20 and YValue 30 give 20·10 +
                            // 30·11 = 530. Against a PipeLength of 0.5 the limit is 500, so the
                            // pipe-length error is added.
                            if (DValue * XValue + YValue * (XValue + 1) > (double)PipeLength * 1000d)
                            {
                                msg = msg + Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_PIPELENGTH + Environment.NewLine;
                            }
                        }
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName.Equals("PipeRows"))
                {
                    if (SimulateUnderdrain)
                    {
                        if (OutletType.Equals(LIDOutletType.Orifice))
                        {
                            // Worked example: DValue 20, YValue 30 and 4 rows need (20+30)·4 =
                            // 200. With a Diameter of 60 the circumference is π·60 ≈ 188.5, which
                            // is smaller, so the diameter error is added.
                            if (((DValue + YValue) * PipeRows) > (Math.PI * Diameter))
                            {
                                msg = msg + Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_PIPEDIAMETER + Environment.NewLine;
                            }
                        }
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName.Equals("PipeLength"))
                {
                    if (SimulateUnderdrain)
                    {
                        if (OutletType.Equals(LIDOutletType.Orifice))
                        {
                            // Compared only under an orifice outlet with the underdrain on. A
                            // PipeLength greater than the element Length adds the underdrain
                            // error.
                            if (PipeLength > Length)
                            {
                                msg = msg + Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN + Environment.NewLine;
                            }
                        }
                    }
                }
                #endregion //SoakawayPit

                //clear the last newline
                msg = msg.TrimEnd();

                // ErrorFlag reflects only the last call. A call for a single column that passes
                // clears the flag even if another column has an error.
                this.ErrorFlag = !string.IsNullOrEmpty(msg);

                return msg;
            }
        }


        /// <summary>
        /// Warnings do not touch ErrorFlag. With an empty columnName every warning check runs.
        /// </summary>
        public override string GetWarnings(string columnName)
        {
            string msg = string.Empty;


            if (string.IsNullOrEmpty(columnName) || columnName.Equals("OrificeCoeff"))
            {
                if (SimulateUnderdrain)
                {
                    if (OutletType.Equals(LIDOutletType.Orifice))
                    {
                        // This is the circumference left per row after subtracting the DValue
                        // widths. Worked example: Diameter 100, 4 rows and DValue 20 give (314.16
                        // − 80)/4 ≈ 58.5, so a YValue above 58.5 warns.
                        if ((Math.PI * Diameter - PipeRows * DValue) / PipeRows < YValue)
                        {
                            msg += Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_WARNING;
                        }
                    }
                }
            }


            // Only trailing carriage returns and line feeds are removed, so inner separators stay.
            msg = msg.TrimEnd("\r\n".ToCharArray());
            return msg;
        }
 
        /// <summary>
        /// The array position of each value is its meaning, so the order here must match what the
        /// consumer reads. Markers 1 and 2 open two sections, storage and depth tables are written
        /// as a count followed by pairs, and -1 closes the array.
        /// </summary>
        public override float[] GenerateParameters()
        {
            List<float> param = new List<float>();

            //Land_use
            param.Add(1);
            // NHYD is converted to an integer first, so any fractional part is lost before the
            // value is widened back to float.
            param.Add(Convert.ToInt32(this.NHYD));

            //Method_58
            param.Add(2);
            param.Add((float)this.DT);
            param.Add((float)this.Width);
            param.Add((float)this.Length);
            param.Add((float)this.Height);
            param.Add((float)this.Porosity);
            param.Add((float)this.SoilInfiltrationRate);
            param.Add((float)this.PavementPermeability);


            // A stage-discharge outlet writes 0 in the invert slot instead of Invert, which keeps
            // the later positions unchanged.
            param.Add(this.OutletType == LIDOutletType.StageDischarge ? 0 : (float)this.Invert);
            
            // This count reads StorageCurve through its getter, so an unset curve is written as
            // the four default rows.
            param.Add((float)StorageCurve.Count);
            for (int i = 0; i < StorageCurve.Count; i++)
            {
                StageArea sa = StorageCurve[i];
                param.Add(Convert.ToSingle(sa.Stage));
                param.Add(Convert.ToSingle(sa.Area));
            }

            // The row count, capped at 100, is written first, then at most 100 (depth, discharge) pairs.
            param.Add((float)Math.Min(100, DepthCurve.Count));
            for (int i = 0; i < Math.Min(100, DepthCurve.Count); i++)
            {
                DepthDischarge dd = DepthCurve[i];
                param.Add(Convert.ToSingle(dd.Depth));
                param.Add(Convert.ToSingle(dd.Discharge));
            }

            param.Add((float)this.TSSRemovalEfficiency);
            param.Add((float)this.TPRemovalEfficiency);
            param.Add((float)this.Drawdown);

            // The -1 marks the end of the parameter list.
            param.Add(-1);


            return param.ToArray();
        }

        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            // A null base result is replaced by an empty dictionary. Add throws on a duplicate
            // key, so the base must not already list Outlet or Flow.
            Dictionary<string, bool> dict = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();
            // Outlet is shown only without an underdrain and Flow only with one, so only one of
            // the two is visible at a time.
            dict.Add(GetPropertyName(() => Outlet), !SimulateUnderdrain);
            dict.Add(GetPropertyName(() => Flow), SimulateUnderdrain);
            return dict;
        }

        #endregion //Extended Properties

        #region " Methods"

        public override Glyph ToContinuousOTTHYMO()
        {
            COtthymo.LID.Pavement glyph = new COtthymo.LID.Pavement();
            CopyBasicInformation(glyph);

            glyph.Width = this.Width;
            glyph.Length = this.Length;
            glyph.Height = this.Height;
            glyph.Porosity = this.Porosity;
            glyph.PavementPermeability = this.PavementPermeability;
            glyph.SimulateUnderdrain = this.SimulateUnderdrain;

            // The pipe and orifice fields are copied only for an Orifice outlet. The depth curve
            // is copied on both branches.
            if (OutletType == LIDOutletType.Orifice)
            {
                glyph.Invert = this.Invert;
                glyph.Diameter = this.Diameter;
                glyph.ManningCoeff = this.ManningCoeff;
                glyph.PipeLength = this.PipeLength;
                glyph.Qmax = this.Qmax;
                glyph.Slope = this.Slope;
                glyph.XValue = this.XValue;
                glyph.DValue = this.DValue;
                glyph.OrificeCoeff = this.OrificeCoeff;
                glyph.PipeRows = this.PipeRows;
                glyph.SafteyFactor = this.SafteyFactor;
                glyph.YValue = this.YValue;

                glyph.DepthCurve = this.DepthCurve;
            }
            else
            {
                glyph.DepthCurve = this.DepthCurve;
            }

            // Storage curve, removal efficiencies and texture are copied whatever the outlet type
            // is.
            glyph.StorageCurve = this.StorageCurve;
            glyph.TPRemovalEfficiency = this.TPRemovalEfficiency;
            glyph.TSSRemovalEfficiency = this.TSSRemovalEfficiency;
            glyph.Texture = this.Texture;

            return glyph;

        }

        #endregion

    }
}
