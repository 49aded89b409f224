/*
 * Models a soakaway pit LID element: a storage layer with width, length, height, porosity and an
 * initial water level, plus the outlet and underdrain settings inherited from LID. The column
 * indexer checks porosity and, for orifice underdrains, the pipe geometry, and it sets ErrorFlag
 * from its result. GetWarnings adds a softer spacing check. GenerateParameters writes the pit in a
 * fixed float layout ending in -1. ToContinuousOTTHYMO copies the settings onto a new
 * COtthymo.LID.SoakawayPit, and it copies the pipe fields only for an Orifice outlet.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using System.ComponentModel;

using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;

using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Properties;

using GIS.BusinessObjects.Attributes;


namespace VO3.BusinessObjects.Otthymo.LID
{
    [DataContract]
    [GlyphGroup(GlyphGroupType.LID)]
    public class SoakawayPit : LID
    {

        /// <summary>
        /// Protected, so derived classes can reach the stored level directly without going through
        /// the setter.
        /// </summary>
        [DataMember]
        protected decimal _waterlevel = 0;

        #region " Propeties"

        [Category("Storage Layer")]
        [DisplayName("Initial Water Level")]
        [Description("Depth of water in the storage layer at the start of a model run")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [NumberRange(0, 10)]
        [PropertyOrder(57)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public virtual decimal WaterLevel
        {
            get
            {
                return _waterlevel;
            }
            // There is no equality check, so each assignment records a change and raises the
            // event. The 0 to 10 NumberRange applies only through the grid.
            set
            {
                SetModified(this, "WaterLevel", _waterlevel, value);
                _waterlevel = value;
                OnPropertyChanged("WaterLevel");
            }
        }


        #endregion

        #region " Constructors"

        public SoakawayPit()
            : base()
        {
            // Set after the base constructor, so TSS 75 and TP 60 replace any base defaults.
            this.TSSRemovalEfficiency = 75;
            this.TPRemovalEfficiency = 60;
        }
        #endregion

        #region " Extended Properties"
        /// <summary>
        /// An empty columnName runs every check. Messages are joined with newlines after the base
        /// message, and the trailing one is trimmed before returning.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string msg = base[columnName];

                if (!string.IsNullOrEmpty(msg))
                {
                    msg = msg + Environment.NewLine;
                }

                #region RainGarden
                if (string.IsNullOrEmpty(columnName) || columnName.Equals("ChildGlyphs"))
                {
                    if (this.SimulateUnderdrain)
                    {
                        // Fewer than two linked children, with the underdrain on, adds the
                        // source-required error.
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
                            // Worked example: XValue 5, DValue 40 and YValue 50 give 200 + 300 =
                            // 500. This exceeds 0.4·1000 = 400 for a PipeLength of 0.4, so the
                            // error is added.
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
                            // The rows times (DValue + YValue) must fit within the circumference
                            // π·Diameter. With 3 rows, DValue 40, YValue 50 and Diameter 80, 270
                            // exceeds about 251.3, so the error is added.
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

                // The flag follows whichever column was validated last.
                this.ErrorFlag = !string.IsNullOrEmpty(msg);

                return msg;
            }
        }


        public override string GetWarnings(string columnName)
        {
            string msg = string.Empty;


            if (string.IsNullOrEmpty(columnName) || columnName.Equals("OrificeCoeff"))
            {
                if (SimulateUnderdrain)
                {
                    if (OutletType.Equals(LIDOutletType.Orifice))
                    {
                        // Warns when the space left per row, (π·Diameter − rows·DValue)/rows, is
                        // below YValue. With Diameter 80, 2 rows and DValue 40 it is about 85.7.
                        if ((Math.PI * Diameter - PipeRows * DValue) / PipeRows < YValue)
                        {
                            msg += Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_WARNING;
                        }
                    }
                }
            }


            msg = msg.TrimEnd("\r\n".ToCharArray());
            return msg;
        }
 
        /// <summary>
        /// The layout differs from the pavement one: Drawdown comes before SoilInfiltrationRate,
        /// WaterLevel follows, and there is only a depth-discharge table. Positions must match what
        /// the consumer reads.
        /// </summary>
        public override float[] GenerateParameters()
        {
            List<float> param = new List<float>();

            //Land_use
            param.Add(1);
            param.Add(Convert.ToInt32(this.NHYD));

            //Method_58
            param.Add(2);
            param.Add((float)this.DT);
            param.Add((float)this.Width);
            param.Add((float)this.Length);
            param.Add((float)this.Height);
            param.Add((float)this.Porosity);
            param.Add((float)this.Drawdown);
            param.Add((float)this.SoilInfiltrationRate);
            param.Add((float)this.WaterLevel);


            // A stage-discharge outlet writes 0 here, so the invert slot still exists and the
            // later positions do not shift.
            param.Add(this.OutletType == LIDOutletType.StageDischarge ? 0 : (float)this.Invert);
            
            // At most 100 depth-discharge rows are written. A 130-row curve writes the count 100
            // and its first 100 pairs.
            param.Add((float)(Math.Min(100, DepthCurve.Count)));
            for (int i = 0; i < Math.Min(100, DepthCurve.Count); i++)
            {
                DepthDischarge dd = DepthCurve[i];
                param.Add(Convert.ToSingle(dd.Depth));
                param.Add(Convert.ToSingle(dd.Discharge));
            }

            param.Add((float)TSSRemovalEfficiency);
            param.Add((float)TPRemovalEfficiency);

            // Closing -1 marks the end of the list.
            param.Add(-1);

            return param.ToArray();
        }

        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            Dictionary<string, bool> dict = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();
            // Outlet is shown only without an underdrain and Flow only with one. Add throws if the
            // base already lists either name.
            dict.Add(GetPropertyName(() => Outlet), !SimulateUnderdrain);
            dict.Add(GetPropertyName(() => Flow), SimulateUnderdrain);
            return dict;
        }

        #endregion

        #region " Methods"

        public override Glyph ToContinuousOTTHYMO()
        {
            COtthymo.LID.SoakawayPit glyph = new COtthymo.LID.SoakawayPit();
            CopyBasicInformation(glyph);

            glyph.Width = this.Width;
            glyph.Length = this.Length;
            glyph.Height = this.Height;
            glyph.Porosity = this.Porosity;
            glyph.WaterLevel = this.WaterLevel;

            glyph.TSSRemovalEfficiency = this.TSSRemovalEfficiency;
            glyph.TPRemovalEfficiency = this.TPRemovalEfficiency;
            glyph.Drawdown = this.Drawdown;

            glyph.Texture = this.Texture;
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

            return glyph;

        }

        #endregion

    }
}
