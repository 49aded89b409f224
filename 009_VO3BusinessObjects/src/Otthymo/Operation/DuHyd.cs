/*
 * Models a node with at most two downstream children: one is treated as the major flow, the other
 * as the minor flow. It also carries an inlet capacity (CInlet) and an inlet count (NInlet).
 * MajorFirst decides which child index is major, and MajorFlowGlyph and MinorFlowGlyph are derived
 * from it and from ChildGlyphs. The MinorFlow setter and DeleteChildGlyph recompute MajorFirst
 * after the child list changes, so that the remaining glyphs keep their roles. GenerateParameters
 * writes a six-value block, and PopulateProperties reads the same order back into properties and
 * glyphIdBlocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Media;
using VO3.BusinessObjects.Properties;
using System.ComponentModel;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.CustomEditors;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Otthymo.LID;
using VO3.BusinessObjects.Otthymo.LID.Chamber;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Otthymo;
using System.Text.RegularExpressions;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.Otthymo.Operation
{
    /// <summary>
    /// Dual hydrograph class
    /// </summary>
    [DataContract(Name = "Dual")]
    [GlyphGroup(GlyphGroupType.Operations)]
    public class DuHyd : Glyph
    {
        /// <summary>
        /// MajorFirst.
        /// </summary>
        [DataMember]
        private Boolean _majorFirst = true;

        /// <summary>
        /// CInlet.
        /// </summary>
        [DataMember]
        private decimal _cInlet = 0.06m;

        /// <summary>
        /// NInlet.
        /// </summary>
        [DataMember]
        private Int32 _nInlet = 10;

        /// <summary>
        /// Property MajorFirst
        /// </summary>
        [Browsable(false)]
        public Boolean MajorFirst
        {
            get
            {
                return _majorFirst;
            }
            // Changing MajorFirst swaps which child each flow getter returns, so both derived
            // names are announced. No SetModified call is made here.
            set
            {
                _majorFirst = value;
                
                OnPropertyChanged("MajorFlow");
                OnPropertyChanged("MinorFlow");
            }
        }

        /// <summary>
        /// Property MajorFlow
        /// 
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        public virtual string MajorFlow
        {
            get
            {
                // Gets HydroGraph NHYD
                if (MajorFlowGlyph == null)
                {
                    return null;
                }
                return MajorFlowGlyph.NHYD;
            }
            set
            {
                // Gets glyph using NHYD
                ConnectGlyphChildViaProperty<Glyph>(MajorFlowGlyph, value, "MajorFlow");
            }
        }

        /// <summary>
        /// Property MajorFlowGlyph
        /// 
        /// </summary>
        [Browsable(false)]
        public Glyph MajorFlowGlyph
        {
            // When MajorFirst is true, the major child is ChildGlyphs[0] once any child exists.
            // When it is false, the major child is ChildGlyphs[1], so a single child has no major.
            // For example, children A and B with MajorFirst false give major B and minor A.
            get
            {
                Glyph outlet = null;

                if (MajorFirst && ChildGlyphs.Count > 0)
                {
                    outlet = ChildGlyphs[0];
                }
                else if (!MajorFirst && ChildGlyphs.Count > 1)
                {
                    outlet = ChildGlyphs[1];
                }

                return outlet;
            }
        }

        /// <summary>
        /// Property MinorFlow
        /// 
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        public virtual string MinorFlow
        {
            get
            {
                // Gets HydroGraph NHYD
                if (MinorFlowGlyph == null)
                {
                    return null;
                }
                return MinorFlowGlyph.NHYD;
            }
            set
            {
                // The current major is captured first because the child list may differ after the
                // reconnect. MajorFirst is then set by whether that glyph is now first, so it
                // stays the major.
                Glyph major = MajorFlowGlyph;
                // Gets glyph using NHYD
                ConnectGlyphChildViaProperty<Glyph>(MinorFlowGlyph, value, "MinorFlow");

                // Check if major is now minor
                MajorFirst = major == ChildGlyphs.FirstOrDefault();
            }
        }

        /// <summary>
        /// Property MinorFlowGlyph
        /// 
        /// </summary>
        [Browsable(false)]
        public Glyph MinorFlowGlyph
        {
            get
            {
                // The minor child is whichever index is not major. With one child and MajorFirst
                // true, minor is null.
                Glyph outlet = null;

                if (MajorFirst && ChildGlyphs.Count > 1)
                {
                    outlet = ChildGlyphs[1];
                }
                else if (!MajorFirst && ChildGlyphs.Count > 0)
                {
                    outlet = ChildGlyphs[0];
                }

                return outlet;
            }
        }

        /// <summary>
        /// Property Flow
        /// </summary>
        [Category("Parameter")]
        [Description("Major and Minor Flows")]
        [DisplayName("FLOW")]
        [SwitchFlowEditor]
        [PropertyOrderAttribute(20)]
        public Boolean Flow
        {
            // Stores nothing: reads always give false and writes are dropped, so only the
            // property's attributes have an effect.
            get
            {
                return false;
            }
            set
            {
                // Do nothing
                return;
            }
        }

        /// <summary>
        /// Property CInlet
        /// 
        /// </summary>
        [DisplayName("CINLET")]
        [Description("Control capacity of one INLET")]
        [Category("Parameter")]
        [NumberRange(0, 100000000, 3)]
        [PropertyUnits("m³/s", "ft³/s", 35.3146667, 3)]
        [ShowInAttributeTable]
        [PropertyOrderAttribute(21)]
        public decimal CInlet
        {
            // The range is 0 to 100000000 with three decimals. The value is shown in m³/s, or in
            // ft³/s at 35.3146667 per m³/s. The default is 0.06.
            get
            {
                return _cInlet;
            }
            set
            {
                // SetModified receives the owner, the property name and the old and new values
                // before the field changes.
                SetModified(this, "CInlet", _cInlet, value);
                _cInlet = value;
                OnPropertyChanged("CInlet");
            }
        }

        /// <summary>
        /// Property NInlet
        /// 
        /// </summary>
        [DisplayName("NINLET")]
        [Description("Number of inlets")]
        [Category("Parameter")]
        [NumberRange(1, 100, 0)]
        [ShowInAttributeTable]
        [PropertyOrderAttribute(22)]
        public Int32 NInlet
        {
            // A whole number from 1 to 100, with a default of 10.
            get
            {
                return _nInlet;
            }
            set
            {
                SetModified(this, "NInlet", _nInlet, value);
                _nInlet = value;
                OnPropertyChanged("NInlet");
            }
        }

        /// <summary>
        /// Child pipes without geometry
        /// </summary>
        [Browsable(false)]
        public List<Glyph> ChildGlyphOrder { get; set; }

        [Browsable(false)]
        public override int InflowType
        {
            // Uses the same mapping as DivertHyd.InflowType: the result depends on the type of
            // ParentGlyphs[0] and on which of its outlets this node is. Later parents are ignored.
            get
            {
                var type = FlowType.Default;
                if (ParentGlyphs.Count == 0)
                {
                    return (int)type;
                }

                if (ParentGlyphs[0] is VO3.BusinessObjects.Otthymo.LID.LID)
                {
                    // For Chamber and Bioretention parents, major gives Outflow, minor gives
                    // Overflow and underdrain gives Underdrain. For any other LID, major gives
                    // Overflow and minor gives Underdrain. No match stays Default.
                    if (ParentGlyphs[0] is Chamber || ParentGlyphs[0] is Bioretention) // Greenroof
                    {
                        if (this == (ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).MajorFlowGlyph)
                        {
                            return (int)FlowType.Outflow;
                        }
                        else if (this == (ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).MinorFlowGlyph)
                        {
                            type = FlowType.Overflow;

                        }
                        else if (this == (ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).UnderdrainFlowGlyph)
                        {
                            type = FlowType.Underdrain;
                        }
                    }
                    else
                    {
                        if (this == (ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).MajorFlowGlyph)
                        {
                            return (int)FlowType.Overflow;
                        }
                        else if (this == (ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).MinorFlowGlyph)
                        {
                            type = FlowType.Underdrain;

                        }
                    }
                }
                else if (ParentGlyphs[0] is RouteReservoir)
                {
                    // For a reservoir parent, major gives Outflow and minor gives Overflow.
                    // Hydrograph and junction parents give Inflow, and any other parent type gives
                    // Outflow.
                    if (this == (ParentGlyphs[0] as RouteReservoir).MajorFlowGlyph)
                    {
                        return (int)FlowType.Outflow;
                    }
                    else if (this == (ParentGlyphs[0] as RouteReservoir).MinorFlowGlyph)
                    {
                        type = FlowType.Overflow;
                    }
                }
                else if (ParentGlyphs[0] is VO3.BusinessObjects.Otthymo.HydroGraph.HydroGraph || ParentGlyphs[0] is Junction)
                {
                    type = FlowType.Inflow;
                }
                else
                {
                    type = FlowType.Outflow;
                }

                return (int)type;
            }
        }

        /// <summary>
        /// Gets EditorSwitchToolTip.
        /// </summary>
        [Browsable(false)]
        public String EditorSwitchToolTip
        {
            get
            {
                // These editor texts are fixed strings, with no state behind them.
                return "Switch Major and Minor Flow";
            }
        }

        /// <summary>
        /// Gets EditorMajorLabel.
        /// </summary>
        [Browsable(false)]
        public String EditorMajorLabel
        {
            get
            {
                return "Major:";
            }
        }

        /// <summary>
        /// Gets EditorMajorToolTip.
        /// </summary>
        [Browsable(false)]
        public String EditorMajorToolTip
        {
            get
            {
                return "HydroGraph Number of Major Flow";
            }
        }

        /// <summary>
        /// Gets EditorMinorLabel.
        /// </summary>
        [Browsable(false)]
        public String EditorMinorLabel
        {
            get
            {
                return "Minor:";
            }
        }

        /// <summary>
        /// Gets EditorMinorToolTip.
        /// </summary>
        [Browsable(false)]
        public String EditorMinorToolTip
        {
            get
            {
                return "HydroGraph Number of Minor Flow";
            }
        }

        public DuHyd()
        {
        }

        protected override void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph)
        {
            // Only the child is passed to the base, and originalGlyph is unused. Both flow names
            // are announced because a new child can fill either slot.
            base.AddChildGlyph(childGlyph);

            OnPropertyChanged("MajorFlow");
            OnPropertyChanged("MinorFlow");
        }

        protected override void DeleteChildGlyph(Glyph childGlyph)
        {
            // The minor child is read before removal. MajorFirst then becomes false only when that
            // old minor is now the first child. For example, with A (major) and B (minor),
            // deleting A leaves [B], so B stays minor and there is no major. Deleting B instead
            // leaves [A] as major.
            Glyph minor = MinorFlowGlyph;

            // Remove from list
            base.DeleteChildGlyph(childGlyph);

            MajorFirst = minor == null || minor != ChildGlyphs.FirstOrDefault();
        }

        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            // A link is allowed only while fewer than two children exist, which gives at most one
            // major and one minor.
            return ChildGlyphs.Count < 2;
        }

        public override Color GetLinkColor(IVisualObject childGlyph)
        {
            // The link to the minor child is drawn red, and every other link is drawn black.
            if (childGlyph == MinorFlowGlyph)
            {
                return Colors.Red;
            }

            return Colors.Black;
        }

        public override string GetWarnings(String propertyName)
        {
            // Adds the missing-geometry notice only for a whole-object check in a scenario that
            // has GIS.
            var message = base.GetWarnings(propertyName);

            // Only when validating the whole object
            if ((String.IsNullOrEmpty(propertyName)) && Scenario.HasGIS && Geometry == null)
            {
                // Must have a geometry
                message += "No geometry is assigned. Please use the Assign Geometry tool to assign a geometry." + Environment.NewLine;
            }

            return message;
        }

        /// <summary>
        /// Gets the Indexer value for the string specified.
        /// </summary>
        /// <param name="columnName">The String to find the indexer for.</param>
        /// <returns>Indexer value.</returns>
        public override string this[string columnName]
        {
            get
            {
                var error = string.Empty;

                error += base[columnName];

                if (String.IsNullOrEmpty(columnName) || columnName == "ParentGlyphs")
                {
                    // One parent is enough here. Only zero parents adds the missing-source error.
                    if (ParentGlyphs.Count == 0)
                    {
                        //At least one hydrograph needs to be connected to this node
                        error += Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                    }
                }

                error = error.TrimEnd();
                ErrorFlag = !String.IsNullOrEmpty(error);

                return error;
            }
        }

        public override float[] GenerateParameters()
        {
            //1  1  25  2 25 3
            // Create list of single parameters
            List<float> parameters = new List<float>();

            // Build parameters
            parameters.Add(1);
            // The layout is 1, NHYD, CInlet, NInlet, 2, 3. For example, NHYD "25", CInlet 0.06 and
            // NInlet 10 give 1 25 0.06 10 2 3. Convert.ToInt32 throws FormatException for a
            // non-integer NHYD.
            parameters.Add(Convert.ToInt32(NHYD));
            parameters.Add(Convert.ToSingle(CInlet));
            parameters.Add(NInlet);
            parameters.Add(2);
            parameters.Add(3);

            return parameters.ToArray();
        }

        /// <summary>
        /// populate properties 
        /// </summary>
        /// <param name="parameter"></param>
        public override void PopulateProperties(string parameter, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks)
        {
            try
            {
                // The pattern allows no sign, so a minus is dropped and "-1" reads as 1.
                Regex regEx = new Regex(@"[0-9]+\.?[0-9]+|\.?[0-9]+");

                MatchCollection collection = regEx.Matches(parameter);
                //33 66 30 34 24 538 22 536 34 0 0 0
                int glyphId = ParseInt32(collection[0].Value);

                // Reading 1 25 0.06 10 2 3 gives glyph id 1, NHYD "25", CInlet 0.06, NInlet 10,
                // and output ids 2 and 3.
                this.NHYD = collection[1].Value;

                // Assigning through the properties runs SetModified and the change notices.
                this.CInlet = Convert.ToDecimal(collection[2].Value);
                
                this.NInlet = ParseInt32(collection[3].Value); 

                // Create new list
                ChildGlyphOrder = new List<Glyph> { null, null };

                // Too few tokens make the MatchCollection indexer throw
                // ArgumentOutOfRangeException, and the catch below handles it.
                int inputGlyphId1 = ParseInt32(collection[4].Value);

                int inputGlyphId2 = ParseInt32(collection[5].Value);

                // Connect as soon as we have read the ID's
                ConnectGlyphBlocks(glyphIdBlocks, glyphId);

                // Register this object as the output blocks
                glyphIdBlocks[inputGlyphId1] = new Tuple<Glyph, int>(this, 0);

                // The two output ids map to this glyph with slots 0 and 1, in token order.
                glyphIdBlocks[inputGlyphId2] = new Tuple<Glyph, int>(this, 1);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so values assigned before the failing
                // token stay set and the caller is not informed.
                Logger.Log.Debug(ex);
            }
        }
    }
}
