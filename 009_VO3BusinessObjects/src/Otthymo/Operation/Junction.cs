/*
 * Junction operation node in the glyph graph, linked to upstream parent glyphs and an outlet child
 * glyph. Outlet shows the first child's NHYD and hands a new value to the base connecting helper;
 * adding or removing a child raises its change notice. The indexer requires exactly one parent and
 * records the outcome in ErrorFlag. GenerateParameters emits a code, the NHYD and a trailing 1.
 */
namespace VO3.BusinessObjects.Otthymo.Operation
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows.Controls.WpfPropertyGrid;
    using VALRENO;
    using global::GIS.BusinessObjects;
    using Properties;
    using VO3.BusinessObjects.Data;
    using VO3.BusinessObjects.Metadata;
    using VO3.BusinessObjects.Schema;
    using System.Linq;

    [DataContract(Name = "Junction")]
    [GlyphGroup(GlyphGroupType.Operations)]
    public class Junction : Glyph
    {
        public Junction() : base() { }

        #region Properties

        [DisplayName("OUTLET")]
        [Description("The NHYD of the outlet node")]
        [Category("General")]
        [PropertyOrder(5)]
        [MergableProperty(false), IgnoreDataMember]
        public virtual string Outlet
        {
            get
            {
                // Null when there is no child yet.
                if (this.OutletNode == null) return null;
                return this.OutletNode.NHYD;
            }
            set
            {
                // The connecting is left to the base helper, which gets the current outlet, the
                // new NHYD text and the property name.
                this.ConnectGlyphChildViaProperty<Glyph>(this.OutletNode, value, "Outlet");
            }
        }

        [Browsable(false)]
        public Glyph OutletNode
        {
            get
            {
                // Only the first child counts as the outlet; the result is null when there are no
                // children.
                return this.ChildGlyphs.FirstOrDefault();
            }
        }

        [Browsable(false)]
        public override int InflowType
        {
            get
            {
                // Based on the first parent only, or on null when there is none.
                return (int)GetInflowType(this.ParentGlyphs.Count > 0 ? this.ParentGlyphs[0] : null);
            }
        }

        #endregion

        protected override void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph)
        {
            // Null is passed for the original glyph whatever the caller gave; raising Outlet
            // afterwards refreshes the displayed outlet NHYD.
            base.AddChildGlyph(childGlyph, null);
            this.OnPropertyChanged("Outlet");
        }

        protected override void DeleteChildGlyph(Glyph childGlyph)
        {
            base.DeleteChildGlyph(childGlyph);
            this.OnPropertyChanged("Outlet");
        }

        public override string GetWarnings(string propertyName)
        {
            string warningString = base.GetWarnings(propertyName);
            // Added only for a whole-object check (empty property name), when the scenario has GIS
            // and no geometry is set.
            if (string.IsNullOrEmpty(propertyName) && this.Scenario.HasGIS && this.Geometry == null)
            {
                warningString += "No geometry is assigned. Please use the Assign Geometry tool to assign a geometry." + Environment.NewLine;
            }
            return warningString;
        }

        public override string this[string columnName]
        {
            get
            {
                string errorString = string.Empty;
                // Base errors come first, then the parent-count rules: no parent adds the
                // source-required message, and more than one adds the other, so only exactly one
                // parent passes.
                errorString += base[columnName];
                if (string.IsNullOrEmpty(columnName) || columnName == "ParentGlyphs")
                {
                    if (this.ParentGlyphs.Count == 0)
                    {
                        errorString += Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "ParentGlyphs")
                {
                    if (this.ParentGlyphs.Count > 1)
                    {
                        errorString += Resources.JUNCTION_E_SOURCEDELETE + Environment.NewLine;
                    }
                }
                errorString = errorString.TrimEnd();
                // Reading the indexer also sets ErrorFlag, which is true whenever any message
                // remains.
                this.ErrorFlag = !string.IsNullOrEmpty(errorString);
                return errorString;
            }
        }

        public override float[] GenerateParameters()
        {
            // Code 3, this node's NHYD as an integer, then 1; Convert.ToInt32 throws if the NHYD
            // text is not a whole number.
            List<float> Parameters = new List<float>{3, Convert.ToInt32(this.NHYD), 1};
            return Parameters.ToArray();
        }
    }
}
