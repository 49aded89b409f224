using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls.WpfPropertyGrid;
using System.Xml.Serialization;
using System.Windows;
using ESRI.ArcGIS.Geometry;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.Metadata;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;

namespace VO3.BusinessObjects.SWMM.Hydraulics.Support
{
    /// <summary>
    /// Represents a catch basin in an SWMM model.
    /// </summary>
    public class CatchBasin : Glyph
    {
        #region Attributes

        /// <summary>
        /// The catch basin grate type.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "_gridType")]
        private string _grateType;

        /// <summary>
        /// Defines the degree to which the catch basin is blocked
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private double _blockage;

        /// <summary>
        /// Enables the Inlet Control Device flow limit concept (0/1 - Off/On)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private int _icdEnabled;

        /// <summary>
        /// Maximum limit of catchbasin allowable flow
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private double _icdFlow;

        /// <summary>
        /// The catch basin multiplier
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private int _multiplier = 1;

        #endregion Attributes

        #region Properties

        /// <summary>
        /// The NHYD name of the outlet node
        /// </summary>
        [DisplayName("Outlet")]
        [Description("The NHYD of the outlet node")]
        [Category("General")]
        [PropertyOrder(5)]
        [ShowInAttributeTable]
        [RequiredImportLayerAttribute]
        [System.Runtime.Serialization.IgnoreDataMember]
        public virtual string Outlet
        {
            get
            {
                // The outlet is the first child glyph, with no separate field. With no child
                // linked, the outlet name is null.
                if (OutletNode == null) return null;
                return OutletNode.NHYD;
            }

            set
            {
                // Linking through the child mechanism enforces the single-Node rule in
                // ValidateChildLink.
                ConnectGlyphChildViaProperty<Node>(OutletNode, value, "Outlet");
            }
        }

        /// <summary>
        /// Represents the outlet node.
        /// </summary>
        [Browsable(false)]
        public Glyph OutletNode
        {
            get
            {
                // Any glyph type is returned here, but ValidateChildLink only admits a Node.
                return ChildGlyphs.FirstOrDefault();
            }
        }

        /// <summary>
        /// The number of the catchbasin.
        /// </summary>
        [Category("GIS Attributes")]
        [Description("The number/multiplier of catchbasin.")]
        [PropertyOrder(11)]
        [ShowInAttributeTable]
        [RequiredImportLayerAttribute]
        public int Multiplier
        {
            get { return _multiplier; }
            set
            {
                SetModified(_multiplier, value);
                _multiplier = value;
                OnPropertyChanged("Multiplier");
            }
        }

        /// <summary>
        /// The grate type of the catchbasin.
        /// </summary>
        [Category("GIS Attributes")]
        [DisplayName("Type")]
        [Description("Catchbasin grate type")]
        [PropertyOrder(12)]
        [ShowInAttributeTable]
        [RequiredImportLayerAttribute]
        public string GrateType
        {
            get { return _grateType; }
            set
            {
                SetModified(_grateType, value);
                _grateType = value;
                OnPropertyChanged("GrateType");
            }
        }

        /// <summary>
        /// The amount of blockage on the grate (0-100).  Clogged grates are not able to receive as much flow, and instead the excess flow will get
        /// routed as specefied instead.
        /// </summary>
        [Category("GIS Attributes")]
        [DisplayName("Blockage %")]
        [Description("Degree to which the catchbasin is blocked")]
        [NumberRange(0, 100.0, 0, 2)]
        [PropertyOrder(14)]
        [ShowInAttributeTable]
        public double Blockage
        {
            get { return _blockage; }
            set
            {
                SetModified(_blockage, value);
                _blockage = value;
                OnPropertyChanged("Blockage");
            }
        }

        /// <summary>
        /// Enables the Inlet Control Device flow limit concept (0/1 - Off/On)
        /// </summary>
        [Category("GIS Attributes")]
        [DisplayName("ICD")]
        [Description("Enable Inlet Control Device flow limit (0/1 - Disabled/Enabled)")]
        [NumberRange(0, 1)]
        [PropertyOrder(15)]
        [ShowInAttributeTable]
        public int ICDEnabled
        {
            get { return _icdEnabled; }
            set
            {
                //keep it 0 or 1
                if (value != 0) value = 1;

                SetModified(_icdEnabled, value);
                _icdEnabled = value;
                OnPropertyChanged("ICDEnabled");
            }
        }

        /// <summary>
        /// Maximum limit of catchbasin allowable flow: 0-infinity (max amout catchbasin can handle)
        /// </summary>
        [Category("GIS Attributes")]
        [DisplayName("ICD Flow")]
        [Description("The maximum catchbasin flow.")]
        [NumberRange(0, Double.MaxValue)]
        [PropertyOrder(16)]
        [PropertyUnitsAttribute("CMS", "CFS", 35.31466621266132)]
        [ShowInAttributeTable]
        public double ICDFlow
        {
            get { return _icdFlow; }
            set
            {
                SetModified(_icdFlow, value);
                _icdFlow = value;
                OnPropertyChanged("ICDFlow");
            }
        }
        
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public CatchBasin() { }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Adds a childGlyph passed down through the factory method.
        /// </summary>
        /// <param name="childGlyph">The childGlyph.</param>
        protected override void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph)
        {
            // The original glyph is passed on to the base.
            base.AddChildGlyph(childGlyph, originalGlyph);
            // Outlet is derived from ChildGlyphs, so bindings must be told it changed whenever a
            // child is added or removed.
            OnPropertyChanged("Outlet");
        }

        /// <summary>
        /// Deletes a childGlyph passed down through the class hierarchy.
        /// </summary>
        /// <param name="childGlyph">The glyph to be deleted as a child of the current glyph.</param>
        protected override void DeleteChildGlyph(Glyph childGlyph)
        {
            base.DeleteChildGlyph(childGlyph);
            OnPropertyChanged("Outlet");
        }

        /// <summary>
        /// Validates the childGlyph linkage.
        /// </summary>
        /// <param name="childGlyph">The child glyph.</param>
        /// <returns>True if the linkage is valid; false otherwise.</returns>
        protected override bool ValidateChildLink(VO3.BusinessObjects.Glyph childGlyph)
        {
            // At most one child is allowed, and it must be a Node; this keeps OutletNode
            // unambiguous.
            return (childGlyph is Node && ChildGlyphs.Count == 0);
        }

        /// <summary>
        /// Validates the passed in parentGlyph for valid linkage.  Called only when parentGlyph is not null.
        /// </summary>
        /// <param name="parentGlyph">The parent glyph.</param>
        /// <returns>True if the linkage is valid; false otherwise.</returns>
        protected override bool ValidateParentLink(VO3.BusinessObjects.Glyph parentGlyph)
        {
            // A catch basin can never be linked as a child of another glyph.
            return false;
        }
        #endregion

    }
}
