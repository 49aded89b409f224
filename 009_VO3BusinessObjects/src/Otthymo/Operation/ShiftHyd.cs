/*
 * Models a lag operation that delays a hydrograph by a fixed time and forwards it to one
 * downstream node. The first child glyph is the outlet, and Outlet reads or sets it through that
 * node's NHYD. TLag is the lag value. InflowType labels the incoming flow by the type of the first
 * parent and by which of that parent's flow glyphs this object is. The object is written out as a
 * four-value parameter array, and PopulateProperties builds it back from imported text by parsing
 * the numbers and wiring it into the shared id-to-glyph table.
 */
using VALRENO;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Controls.WpfPropertyGrid;
using System.Xml.Serialization;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Otthymo.LID;

namespace VO3.BusinessObjects.Otthymo.Operation
{
    /// <summary>
    /// Serialized under the contract name "Shift", not the class name.
    /// </summary>
    [DataContract(Name = "Shift")]
    [BusinessObjects.Metadata.GlyphGroup(GlyphGroupType.Operations)]
    public class ShiftHyd : Glyph
    {
        /// <summary>
        /// Lag time; it starts at 20 and is the only serialized field this class declares.
        /// </summary>
        [DataMember]
        private decimal _tLag= 20.0m;

        #region Properties

        /// <summary>
        /// Not serialized itself, because it is worked out from the child glyph list each time it
        /// is read.
        /// </summary>
        [DisplayName(@"OUTLET")]
        [Description("The NHYD of the outlet node")]
        [Category("General")]
        [PropertyOrder(5)]
        [MergableProperty(false), IgnoreDataMember]
        public virtual string Outlet
        {
            get
            {
                // With no child connected, the grid shows an empty outlet rather than failing.
                if (OutletNode == null) return null;
                return OutletNode.NHYD;
            }
            set
            {
                // Passes the current outlet along with the new NHYD text, so the base class can
                // reconnect the child from the old node to the new one.
                ConnectGlyphChildViaProperty<Glyph>(OutletNode, value, "Outlet");
            }
        }
        /// <summary>
        /// Only the first child counts as the outlet; any later children are ignored here.
        /// </summary>
        [Browsable(false)]
        public Glyph OutletNode { get { return ChildGlyphs.FirstOrDefault(); } }

        [DisplayName("TLAG")]
        [Description("Lag Time")]
        [Category("Parameter")]
        [PropertyOrder(20)]
        [NumberRange(1, 1000, 0)]
        [ShowInAttributeTable]
        public decimal TLag
        {
            get { return _tLag; }
            set
            {
                // Records the old and new values for change tracking before the field is
                // overwritten.
                SetModified(this, "TLag", _tLag, value);
                _tLag = value;
                OnPropertyChanged("TLag");
            }
        }

        [Browsable(false)]
        public override int InflowType
        {
            get
            {
                // Stays Default when there is no parent, or when this glyph is none of an LID
                // parent's flow glyphs.
                var inType = FlowType.Default;
                if (ParentGlyphs.Count == 0) return (int)inType;
                // Only the first parent is checked; any other parents have no effect on the
                // result.
                if (ParentGlyphs[0] is LID.LID)
                {
                    // Chamber and bioretention parents have three outlets: major maps to Outflow,
                    // minor to Overflow and underdrain to Underdrain.
                    if (ParentGlyphs[0] is LID.Chamber.Chamber || ParentGlyphs[0] is Bioretention)
                    {
                        if (this == ((ParentGlyphs[0] as LID.LID).MajorFlowGlyph))
                            inType = FlowType.Outflow;
                        else if (this == ((ParentGlyphs[0] as LID.LID).MinorFlowGlyph))
                            inType = FlowType.Overflow;
                        else if (this == ((ParentGlyphs[0] as LID.LID).UnderdrainFlowGlyph))
                            inType = FlowType.Underdrain;
                    }
                    else
                    {
                        // Other LID types have two outlets and shift the mapping down: major maps
                        // to Overflow and minor to Underdrain.
                        if (this == ((ParentGlyphs[0] as LID.LID).MajorFlowGlyph))
                            inType = FlowType.Overflow;
                        else if (this == ((ParentGlyphs[0] as LID.LID).MinorFlowGlyph))
                            inType = FlowType.Underdrain;
                    }
                }
                else if (ParentGlyphs[0] is Route.RouteReservoir)
                {
                    if (this == (ParentGlyphs[0] as RouteReservoir).MajorFlowGlyph)
                        inType = FlowType.Outflow;  //normal flow
                    else if (this == (ParentGlyphs[0] as RouteReservoir).MinorFlowGlyph)
                        inType = FlowType.Overflow;  // lateral flow or baseflow
                }
                else if (ParentGlyphs[0] is HydroGraph.HydroGraph)
                    inType = FlowType.Inflow; //Gauge readings flow
                else
                    inType = FlowType.Outflow; //Default-other type of flow
                // Returned as an int because the overridden property is declared as int.
                return (int)inType;
            }
        }

        #endregion

        public ShiftHyd()
        {

        }

        #region Connection

        protected override void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph)
        {
            base.AddChildGlyph(childGlyph, null);
            // Outlet is derived from ChildGlyphs, so the grid is told to re-read it whenever a
            // child is added or removed.
            OnPropertyChanged("Outlet");
        }
        protected override void DeleteChildGlyph(Glyph childGlyph)
        {
            base.DeleteChildGlyph(childGlyph);
            OnPropertyChanged("Outlet");
        }

        #endregion

        #region IDataErrorInfo Members

        public override string GetWarnings(string propertyName)
        {
            var message = base.GetWarnings(propertyName);
            // Runs only for the whole-object check (null or empty property name), and only when
            // the scenario uses GIS.
            if (string.IsNullOrEmpty(propertyName) && Scenario.HasGIS && Geometry == null)
                message += "No geometry is assigned. Please use the Assign Geometry tool to assign a geometry." + Environment.NewLine;
            return message;
        }

        public override string this[string columnName]
        {
            get
            {

                var result = string.Empty;
                result += base[columnName];
                // A missing source is reported for the whole-object check and for ParentGlyphs, so
                // a shift with no upstream glyph is flagged.
                if (string.IsNullOrEmpty(columnName) || columnName == "ParentGlyphs")
                {
                    if (ParentGlyphs.Count == 0)
                        result += Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                }

                result = result.TrimEnd();
                // ErrorFlag is set from the final trimmed text, so trailing newlines alone never
                // count as an error.
                ErrorFlag = !string.IsNullOrEmpty(result);
                return result;
            }
        }

        #endregion

       public override float[] GenerateParameters()
        {
            var paraList=new List<float>();
            paraList.Add(1);
            // NHYD must be integer text; otherwise Convert.ToInt32 throws.
            paraList.Add(Convert.ToInt32(NHYD));
            paraList.Add(2);
            paraList.Add(Convert.ToSingle(TLag));
            return (paraList.ToArray());
        }


        #region Migration-Import

        public override void PopulateProperties(string parameter, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks)
        {
            try
            {
                // Takes unsigned numbers only; a minus sign is never part of a match, and a single
                // digit is matched by the second alternative.
                var r = new Regex(@"[0-9]+\.?[0-9]+|\.?[0-9]+");
                var matches = r.Matches(parameter);
                // Tokens in order: input id, NHYD, output id, lag. For example, "3 105 7 12.5"
                // gives input 3, NHYD "105", output 7 and TLag 12.5.
                var inputId = ParseInt32(matches[0].Value);
                NHYD = matches[1].Value;
                var outputId = ParseInt32(matches[2].Value);
                TLag= Convert.ToDecimal(matches[3].Value);
                // Connects this glyph to the block already registered under the output id.
                ConnectGlyphBlocks(glyphIdBlocks, outputId);
                // Registers this glyph under its input id so that a later upstream block can
                // connect to it.
                glyphIdBlocks[inputId] = new Tuple<Glyph, int>(this, -1);

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a bad line leaves the properties set before
                // the failure in place.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }
        #endregion

    }
}
