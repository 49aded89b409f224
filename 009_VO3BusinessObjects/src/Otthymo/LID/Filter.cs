/*
 * Models a filter LID element that splits flow into a bypass branch and a treated branch, with
 * only the treated flow rate and the removal efficiencies as its own inputs. It forces the
 * underdrain on and hides the inherited soil and dimension properties from the property grid,
 * while their values pass straight through to the base. Reading SimulateUnderdrain also moves the
 * second child glyph when it sits at the same Left as the first. GenerateParameters writes a
 * seven-value array.
 */
using VALRENO;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Media;
using VO3.BusinessObjects.Metadata;
using System.ComponentModel.DataAnnotations;

namespace VO3.BusinessObjects.Otthymo.LID
{
    [DataContract]
    public class Filter : LID
    {
        [DataMember]
        private decimal _treatedFlow = 0.02M;

        /// <summary>
        /// Replaces the inherited removal efficiencies with this type's defaults of 80 and 69.
        /// </summary>
        public Filter()
        {
            TSSRemovalEfficiency = 80;
            TPRemovalEfficiency = 69;
        }


        [Browsable(false)]
        public override bool SimulateUnderdrain
        {
            // Every read repositions overlapping child glyphs before returning.
            get
            {
                UpdateChildLocation();
                // Writes true into the base on each read, so the value is always true whatever was
                // stored or assigned.
                return base.SimulateUnderdrain = true;
            }
            // Assignments are ignored, so nothing can switch the underdrain off.
            set { }
        }

        [Category("General")]
        [DisplayName("Treated Flow")]
        [Description("Amount of Pollutant treatment done to Treated Flow")]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(25)]
        [PropertyUnits("m³/s", "ft³/s", 35.3146667, 3)]
        [VisibleInFormula]
        [ShowInAttributeTable]
        public virtual decimal TreatedFlow
        {
            get { return _treatedFlow; }
            set
            {
                // An equal value returns before SetModified; unlike the swale setters, zero is
                // accepted.
                if (_treatedFlow == value)
                    return;

                SetModified(this, "TreatedFlow", _treatedFlow, value);
                _treatedFlow = value;
                OnPropertyChanged("TreatedFlow");
            }
        }

        [Browsable(false)]
        public override Glyph UnderdrainFlowGlyph
        {
            get
            {
                // No separate underdrain glyph is offered for this element.
                return null;
            }
        }

        [Browsable(false)]
        public override string EditorSwitchToolTip
        {
            get { return "Switch Bypass and Treated"; }
        }

        /// <summary>
        /// The editor's major hydrograph field is labelled as the bypass and its minor field as the
        /// treated flow.
        /// </summary>
        [Browsable(false)]
        public override string EditorMajorLabel
        {
            get { return "Bypass:"; }
        }

        [Browsable(false)]
        public override string EditorMajorToolTip
        {
            get { return "HydroGraph Number of Bypass"; }
        }

        [Browsable(false)]
        public override string EditorMinorLabel
        {
            get { return "Treated:"; }
        }

        [Browsable(false)]
        public override string EditorMinorToolTip
        {
            get { return "HydroGraph Number of Treated"; }
        }

        /// <summary>
        /// These overrides only add Browsable(false); reads and writes go straight to the base, so
        /// values are kept but hidden from the grid.
        /// </summary>
        [Browsable(false)]
        public override SoilTextureType Texture
        {
            get { return base.Texture; }
            set { base.Texture = value; }
        }

        [Browsable(false)]
        public override decimal SoilInfiltrationRate
        {
            get { return base.SoilInfiltrationRate; }
            set { base.SoilInfiltrationRate = value; }
        }

        [Browsable(false)]
        public override decimal Porosity
        {
            get { return base.Porosity; }
            set { base.Porosity = value; }
        }

        [Browsable(false)]
        public override decimal Height
        {
            get { return base.Height; }
            set { base.Height = value; }
        }

        [Browsable(false)]
        public override decimal Width
        {
            get { return base.Width; }
            set { base.Width = value; }
        }

        [Browsable(false)]
        public override decimal Length
        {
            get { return base.Length; }
            set { base.Length = value; }
        }

        [Browsable(false)]
        public override decimal Drawdown
        {
            get { return base.Drawdown; }
            set { base.Drawdown = value; }
        }

        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            Dictionary<string, bool> list = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();

            // Outlet is always hidden. Flow is always shown, because SimulateUnderdrain always
            // returns true, and reading it also repositions glyphs.
            list.Add(GetPropertyName(() => Outlet), false);
            list.Add(GetPropertyName(() => Flow), SimulateUnderdrain);

            return list;
        }

        public override Color GetLinkColor(VALRENO.Common.IVisualObject childGlyph)
        {
            // Links to the minor flow glyph, the treated branch by the editor labels, are drawn
            // red; all others are black.
            if (childGlyph == MinorFlowGlyph)
                return Colors.Red;

            return Colors.Black;
        }

        private void UpdateChildLocation()
        {
            // Acts only when at least two children exist and the first two share a Left value. For
            // example, if child 0 is at Left 200, Top 300 and this element's Top is 100, child 1
            // moves to Left 300, Top 200.
            if (ChildGlyphs.Count > 1 && ChildGlyphs[0].Left == ChildGlyphs[1].Left)
            {
                ChildGlyphs[1].Left = ChildGlyphs[0].Left + 100;
                ChildGlyphs[1].Top = (ChildGlyphs[0].Top + Top) / 2;
            }
        }

        public override float[] GenerateParameters()
        {
            // Unlike the swale, no dimensions, curves or end marker are written: only the header,
            // the treated flow and the two efficiencies.
            List<float> param = new List<float>()
                                    {
                                        1,                                  //Nhyd
                                        Convert.ToInt32(NHYD),              //Ihyd
                                        2,                                  //Iacty
                                        (float)DT,                          //DT
                                        (float)TreatedFlow,//TreatedFlow                                     

                                        (float)TSSRemovalEfficiency,        //TSS_Removal_Eff
                                        (float)TPRemovalEfficiency,          //TP_Removal_Eff
                                    };
            return param.ToArray();
        }
    }
}
