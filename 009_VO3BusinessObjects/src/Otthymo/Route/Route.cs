/*
 * Models a routing element that has a time step and a downstream outlet, which is the first of its
 * child glyphs. Outlet reads that child's NHYD and writes through the base connect helper. The
 * child add and delete overrides raise a change notice for Outlet so that bindings refresh.
 * InflowType classifies how flow enters the route from its first parent glyph. The indexer checks
 * the time step and the source, getUpstreamDT lowers DT to the smallest upstream hydrograph step,
 * and GetWarnings reports a missing geometry in GIS scenarios.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;

using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Metadata;

namespace VO3.BusinessObjects.Otthymo.Route
{
    [DataContract]
    [GlyphGroup(GlyphGroupType.Routes)]
    public class Route : Glyph
    {
        #region Route Parameter
        [DataMember]
        private int _dt = 5;//default : dt=5 min

        /// <summary>
        /// Excluded from the data contract; the value is read from OutletNode on every get, so it
        /// is null whenever the route has no child glyph.
        /// </summary>
        [DisplayName("Outlet")]
        [Description("The NHYD of the outlet node")]
        [Category("General")]
        [PropertyOrder(5)]
        [ShowInAttributeTable()]
        [RequiredImportLayer]
        [MergableProperty(false)]
        [IgnoreDataMember]//编属性的XML，要把这个属性排除在外面
        public virtual string Outlet
        {
            get
            {
                if (OutletNode == null)
                {
                    return null;
                }
                else
                {
                    return OutletNode.NHYD;
                }
            }
            set
            {
                // Passes the current outlet glyph, the new NHYD text and the property name to the
                // base helper, which does the reconnection.
                ConnectGlyphChildViaProperty<Glyph>(OutletNode, value, "Outlet");
            }
        }
        /// <summary>
        /// Only the first child glyph counts as the outlet; any further children are not looked at
        /// here.
        /// </summary>
        [Browsable(false)]
        public Glyph OutletNode
        {
            get
            {
                return this.ChildGlyphs.FirstOrDefault();
            }
        }

        [Category("Parameter")]
        [DisplayName("DT [min]")]
        [Description("Time Step")]
        [PropertyOrder(10)]
        [NumberRange(1, 1000, 0)]
        [ShowInAttributeTable()]
        public virtual int DT
        {
            get
            {
                return _dt;
            }
            set
            {
                // SetModified receives the old value before _dt is overwritten, and observers are
                // notified only after the store is updated.
                SetModified(this, "DT", _dt, value);
                _dt = value;
                OnPropertyChanged("DT");
            }
        }

        [Browsable(false)]
        public override int InflowType
        {
            get
            {
                // Stays Default unless one of the rules below picks a port role; only
                // ParentGlyphs[0] is ever examined.
                FlowType type = FlowType.Default;//store the FlowType id

                //without a parent, the flow type is the default
                if (this.ParentGlyphs.Count == 0)
                {
                    return (int)type;
                }

                // For Chamber and Bioretention parents, the major, minor and underdrain ports map
                // to Outflow, Overflow and Underdrain. For other LIDs, major maps to Overflow and
                // minor to Underdrain. A route that is on none of the parent's ports keeps
                // Default.
                if (this.ParentGlyphs[0] is LID.LID)
                {
                    //LID has outflow port
                    if (this.ParentGlyphs[0] is LID.Chamber.Chamber || this.ParentGlyphs[0] is LID.Bioretention)
                    {
                        if (this == (ParentGlyphs[0] as LID.LID).MajorFlowGlyph)
                        {
                            type = FlowType.Outflow;
                        }
                        else if (this == (ParentGlyphs[0] as LID.LID).MinorFlowGlyph)
                        {
                            type = FlowType.Overflow;
                        }
                        else if (this == (ParentGlyphs[0] as LID.LID).UnderdrainFlowGlyph)
                        {
                            type = FlowType.Underdrain;
                        }
                    }
                    //LIDs have different roles when connecting CM, except Chamber
                    else
                    {
                        if (this == (ParentGlyphs[0] as LID.LID).MajorFlowGlyph)
                        {
                            type = FlowType.Overflow;
                        }
                        else if (this == (ParentGlyphs[0] as LID.LID).MinorFlowGlyph)
                        {
                            type = FlowType.Underdrain;
                        }
                    }
                }
                else
                {
                    //TheeD only accept inflow when chanining the HYG
                    //Channel, Pipe, MuskingumCunge
                    if (VO3.BusinessObjects.Project.ActiveProject.Type == ProjectType.TheeD)
                    {
                        // In a 3D project, a route that is not a channel and is fed by a
                        // hydrograph, channel, pipe, MuskingumCunge or AddHyd is Inflow. Every
                        // other non-LID parent falls through to Outflow.
                        if (!(this is RouteChannel))
                        {
                            if (this.ParentGlyphs[0] is HydroGraph.HydroGraph
                                || this.ParentGlyphs[0] is RouteChannel
                                || this.ParentGlyphs[0] is RoutePipe
                                || this.ParentGlyphs[0] is MuskingumCunge
                                || this.ParentGlyphs[0] is Operation.AddHyd)
                            {
                                type = FlowType.Inflow;
                                return (int)type;
                            }
                        }
                    }
                    return (int)FlowType.Outflow;
                }
                
                // Reached only when the first parent is an LID.
                return (int)type;

            }
        }
        #endregion

        #region Route Method
        public Route()
        {
        }

        #region Proof
        /// <summary>
        /// Validates the whole object when columnName is null or empty, or one named column
        /// otherwise. Each failing rule appends a line, the trailing newline is trimmed, and
        /// reading the indexer also sets ErrorFlag.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                //Rule1, works for all conditions
                string error = string.Empty;
                error += base[columnName];

                //Rule2, the time step should be greater than 0
                if (string.IsNullOrEmpty(columnName) || columnName == "TimeStep")
                {
                    if (_dt <= 0)
                    {
                        error += BusinessObjects.Properties.Resources.HYDROGRAPH_E_TIMESTEP + Environment.NewLine;
                    }
                }

                //Rule3, the route should have a source
                if (string.IsNullOrEmpty(columnName) || columnName == "ParentGlyphs")
                {
                    if (this.ParentGlyphs.Count == 0)
                    {
                        error += BusinessObjects.Properties.Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                    }
                }

                error = error.TrimEnd();
                ErrorFlag = !string.IsNullOrEmpty(error);
                return error;
            }
        }
        /// <summary>
        /// Takes the minimum of this route's DT and every upstream hydrograph's DT, skipping other
        /// upstream glyphs. For example, DT 10 with upstream hydrographs at 5 and 15 returns 5. The
        /// result is never larger than the route's own DT.
        /// </summary>
        public override int? getUpstreamDT()
        {
            int dt = this.DT;
            foreach (Glyph g in this.GetUpstreamCatchment(this, null))
            {
                if (g is BusinessObjects.Otthymo.HydroGraph.HydroGraph)
                {
                    if (dt > (g as BusinessObjects.Otthymo.HydroGraph.HydroGraph).DT)
                    {
                        dt = (g as BusinessObjects.Otthymo.HydroGraph.HydroGraph).DT;
                    }
                }
            }
            return dt;
        }
        #endregion

        #region Connect processing
        protected override void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph)
        {
            // The base receives null in place of originalGlyph. Outlet is re-announced afterwards
            // because the first child, and so the outlet, may have changed.
            base.AddChildGlyph(childGlyph, null);

            OnPropertyChanged("Outlet");
        }
        protected override void DeleteChildGlyph(Glyph childGlyph)
        {
            // Removing a child can empty or shift the first child, so Outlet is re-announced after
            // the base removal.
            base.DeleteChildGlyph(childGlyph);

            OnPropertyChanged("Outlet");
        }
        #endregion

        #region Functions
        public override string GetWarnings(string propertyName)
        {
            string warnings = base.GetWarnings(propertyName);

            // The geometry warning is added only for whole-object checks, where the property name
            // is empty, and only in scenarios that have GIS.
            if (string.IsNullOrEmpty(propertyName) && this.Scenario.HasGIS)
            {
                if (this.Geometry == null)
                {
                    warnings += string.Format("No geometry is assigned. Please use the Assign Geometry tool to assign a geometry.{0}", System.Environment.NewLine);
                }
            }

            return warnings;
        }
        #endregion

        #endregion
       
    }
}
