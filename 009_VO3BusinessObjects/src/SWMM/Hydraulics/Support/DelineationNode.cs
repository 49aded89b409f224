using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.WpfPropertyGrid;
using System.Xml.Serialization;
using ESRI.ArcGIS.Geometry;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using GIS.BusinessObjects.Attributes;

namespace VO3.BusinessObjects.SWMM.Hydraulics.Support
{
    /// <summary>
    /// Represents a delineation node.
    /// </summary>
    public class DelineationNode : Glyph
    {
        #region Properties

        /// <summary>
        /// The name of the associated node on the map layer.
        /// </summary>
        [DisplayName("Node")]
        [Description("Node")]
        [Category("General")]
        [PropertyOrder(4)]
        [ShowInAttributeTable]
        [MergablePropertyAttribute(false)]
        [System.Runtime.Serialization.IgnoreDataMember]
        public virtual string AssociatedNodeId
        {
            get
            {
                // The associated node is not stored in a field. It is the first Node among the
                // child glyphs, so it disappears when that child link is removed.
                if (AssociatedNode == null) return null;
                return AssociatedNode.NHYD;
            }

            set
            {
                // The change is routed through the child-link mechanism so that it passes
                // ValidateChildLink. A second node is therefore refused while one is already
                // attached.
                ConnectGlyphChildViaProperty<Node>(AssociatedNode, value, "AssociatedNodeId");
            }
        }

        /// <summary>
        /// Represents the associated node.
        /// </summary>
        [Browsable(false)]
        public Node AssociatedNode
        {
            get
            {
                return (from x in ChildGlyphs.OfType<Node>() select x).FirstOrDefault();
            }
        }

        /// <summary>
        /// Determines whether the glyph is visible or not.
        /// </summary>
        [Browsable(false)]
        public override bool IsVisible
        {
            get
            {
                // Delineation nodes are never drawn, whatever state the base class holds.
                return false;
            }
        }// ENDPROP
        #endregion

        #region Constructors
        public DelineationNode() { }
        #endregion

        #region Methods

        /// <summary>
        /// Validates the childGlyph linkage.
        /// </summary>
        /// <param name="childGlyph">The child glyph.</param>
        /// <returns>True if the linkage is valid; false otherwise.</returns>
        protected override bool ValidateChildLink(VO3.BusinessObjects.Glyph childGlyph)
        {
            // At most one child is allowed, and it must be a Node.
            return (childGlyph is Node && ChildGlyphs.Count == 0);
        }

        /// <summary>
        /// Validates the passed in parentGlyph for valid linkage.  Called only when parentGlyph is not null.
        /// </summary>
        /// <param name="parentGlyph">The parent glyph.</param>
        /// <returns>True if the linkage is valid; false otherwise.</returns>
        protected override bool ValidateParentLink(VO3.BusinessObjects.Glyph parentGlyph)
        {
            // A delineation node can never be the child of another glyph.
            return false;
        }

        #endregion
    }// ENDCLASS
}// ENDNAMESPACE
