/*
 * Models a SWMM orifice link as a serializable object whose parameters are shown in a property
 * grid. Each property setter records the old and new value through SetModified before storing,
 * then raises a change notification. PopulateProperties fills the object from one tokenized line
 * of an external model file and queues its endpoint node names into the shared childParent list.
 * UpStreamInvert converts between the stored InletOffset and an elevation, using the scenario's
 * LinkOffsets mode. ConvertTo builds another link type carrying over the fields both types share,
 * and GetWarnings checks the inlet offset against the upstream node's depth.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.Metadata;

namespace VO3.BusinessObjects.SWMM.Hydraulics.Links
{
    [DataContract]
    public class Orifice : Link
    {
        #region Member Variables

        /// <summary>
        /// Fields marked DataMember are what gets serialized. The initializers for height, width
        /// and discharge coefficient apply only to objects built through the constructor, because
        /// DataContractSerializer does not run initializers when it deserializes.
        /// </summary>
        [DataMember]
        private OrificeType _orificeType;

        [DataMember]
        private OrificeShape _orificeShape;
        [DataMember]
        private double _height = 1.0;
        [DataMember]
        private double _width = 1.0;
        [DataMember]
        private double _inletOffset;
        [DataMember]
        private double _dischargeCoeff = 0.65;
        [DataMember]
        private YESNO _flapGate;
        [DataMember]
        private double _timeToOpenClose;
        [DataMember]
        private double _upStreamInvert;
        #endregion

        #region Properties

        [DisplayName("Type")]
        [Description("Type of orifice")]
        [Category("Parameter")]
        [PropertyOrder(20)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        public OrificeType OrificeType
        {
            get { return _orificeType; }
            set
            {
                // The old value is passed before the field is overwritten, so SetModified sees
                // both values. The change is reported under the name "Type", not the property
                // name.
                SetModified(this, "Type", _orificeType, value);
                _orificeType = value;
                OnPropertyChanged("Type");
            }
        }

        [DisplayName("Shape")]
        [Description("Orifice shape")]
        [Category("Parameter")]
        [PropertyOrder(21)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        public OrificeShape OrificeShape
        {
            get { return _orificeShape; }
            set
            {
                SetModified(this, "Shape", _orificeShape, value);
                _orificeShape = value;
                OnPropertyChanged("Shape");
            }
        }

        [DisplayName("Height")]
        [Description("Height of orifice opening when fully open (m or ft). Corresponds to the diameter of a circular orifice or the height of a rectangular orifice")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0.0, 1000000.0, 0)]
        [PropertyOrder(22)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double Height
        {
            get { return _height; }
            set
            {
                SetModified(this, "Height", _height, value);
                _height = value;
                OnPropertyChanged("Height");
            }
        }

        [DisplayName("Width")]
        [Description("Width of rectangular orifice when fully opened (m or ft)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0.0, 1000000.0, 0)]
        [PropertyOrder(23)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double Width
        {
            get { return _width; }
            set
            {
                SetModified(this, "Width", _width, value);
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        [DisplayName("Inlet Offset")]
        [Description("Depth or elevation of bottom of orifice above invert of inlet node (m or ft)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0.0, 1000000.0, 0)]
        [PropertyOrder(24)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double InletOffset
        {
            get { return _inletOffset; }
            set
            {
                SetModified(this, "InletOffset", _inletOffset, value);
                _inletOffset = value;
                OnPropertyChanged("InletOffset");
            }
        }

        [DisplayName("Discharge Coeff.")]
        [Description("Discharge coefficient (unitless). A typical value is 0.65.")]
        [Category("Parameter")]
        [PropertyOrder(25)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        public double DischargeCoeff
        {
            get { return _dischargeCoeff; }
            set
            {
                SetModified(this, "DischargeCoeff", _dischargeCoeff, value);
                _dischargeCoeff = value;
                OnPropertyChanged("DischargeCoeff");
            }
        }

        [DisplayName("Flap Gate")]
        [Description("YES if a flap gate exists which prevents backflow through the orifice, or NO if no flap gate exists")]
        [Category("Parameter")]
        [PropertyOrder(26)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        public YESNO FlapGate
        {
            get { return _flapGate; }
            set
            {
                SetModified(this, "FlapGate", _flapGate, value);
                _flapGate = value;
                OnPropertyChanged("FlapGate");
            }
        }

        [DisplayName("Time to Open/Close")]
        [Description("The time to open a closed (or close an open) gated orifice in decimal hours. Use 0 or leave blank if timed opening/closings do not apply")]
        [Category("Parameter")]
        [PropertyOrder(27)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        public double TimeToOpenClose
        {
            get { return _timeToOpenClose; }
            set
            {
                SetModified(this, "TimeToOpenClose", _timeToOpenClose, value);
                _timeToOpenClose = value;
                OnPropertyChanged("TimeToOpenClose");
            }
        }

        [Browsable(false)]
        public override double UpStreamInvert
        {
            get 
            {
                // Falls back to the active scenario when this link has none. If neither is a
                // ScenarioSWMM, the cast gives null and the offset is returned as is. In Depth
                // mode the offset is relative to the inlet node: with InletOffset 0.5 and
                // FromNode.InvertEl 100 the result is 100.5. In Elevation mode the result is 0.5.
                ScenarioSWMM currentScenario = (this.Scenario ?? Scenario.ActiveScenario) as ScenarioSWMM;
                double upStreamInvert = InletOffset;
                if (currentScenario != null && currentScenario.SwmmOptions.LinkOffsets == LinkOffsets.Depth && FromNode != null)
                {
                    upStreamInvert += FromNode.InvertEl; 
                }
                return upStreamInvert;
            }
            set 
            {
                // This inverts the getter. In Depth mode an elevation of 100.5 over an invert of
                // 100 is stored as InletOffset 0.5. Otherwise the value is stored unchanged.
                ScenarioSWMM currentScenario = (this.Scenario ?? Scenario.ActiveScenario) as ScenarioSWMM;
                if (currentScenario != null && currentScenario.SwmmOptions.LinkOffsets == LinkOffsets.Depth && FromNode != null)
                {
                    value -= FromNode.InvertEl; 
                }
                // Assigning through the InletOffset property, not the field, means the
                // modification record and the change notification both fire.
                InletOffset = value;
            }
        }

        #endregion

        #region Constructors
        public Orifice()
            : base()
        { }
        #endregion

        #region Overrides

        /// <summary>
        /// Populate property from the list of paratemers parsed from the external
        /// model file.
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="childParent"></param>
        public override void PopulateProperties(string[] parameters, List<Tuple<object, object>> childParent)
        {
            // Tokens are read in fixed order: name, from node, to node, type, offset, discharge
            // coefficient, then an optional flap gate and an optional open/close time. Height,
            // width and shape are not read here.
            int count = 0;
            try
            {
                // The same token becomes both the display Name and the NHYD identifier.
                Name = NHYD = parameters[count++]; // Orifice Name
                // Each tuple is ordered parent then child. The from-node name is paired as parent
                // of this link, and on the next line this link is the parent of the to-node name.
                childParent.Add(new Tuple<object, object>((parameters[count++]), this)); //from node
                childParent.Add(new Tuple<object, object>((this), parameters[count++])); //to node
                // Enum.Parse is case-insensitive here, so "side" and "SIDE" both match.
                OrificeType = (OrificeType)Enum.Parse(typeof(OrificeType), parameters[count++], true); // Orifice Type
                InletOffset = Convert.ToDouble(parameters[count++]); // Offset
                DischargeCoeff = Convert.ToDouble(parameters[count++]);  // Discharge Coeff
                // The trailing fields are read only if tokens remain, so a shorter line leaves
                // FlapGate and TimeToOpenClose at their current values.
                if (parameters.Length > count) { FlapGate = (YESNO)Enum.Parse(typeof(YESNO), parameters[count++], true); } // Flap Gate
                if (parameters.Length > count) { TimeToOpenClose = Convert.ToDouble(parameters[count++]); } //Time to Open/Close
            }
            catch (Exception ex)
            {
                // A missing token or bad number stops parsing at that field. Fields and tuples
                // already set stay in place, later ones keep their defaults, and the error is only
                // logged at debug level.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Converts Orifice object to specified object. 
        /// Should be overriden by derived class in order to convert properties of only their type.
        /// </summary>
        /// <param name="type">object type</param>
        /// <returns>Link object after conversion has happened</returns>
        public override Glyph ConvertTo(Type type)
        {
            Link newGlyph = null;
            try
            {
                // The factory creates the target glyph with this link's NHYD. The `as Link` cast
                // yields null if the result is not a Link, which skips the copying below.
                newGlyph = GlyphFactory.CreateGlyphInstance(type, NHYD, null) as Link;
                // Only parameters that exist on the target type are copied. A Weir also takes the
                // discharge coefficient and height, while a Conduit or Outlet takes just the
                // offset and flap gate.
                if (type == typeof(Conduit))
                {
                    ((Conduit)newGlyph).InletOffset = this.InletOffset;
                    ((Conduit)newGlyph).FlapGate = this.FlapGate;
                }
                else if (type == typeof(Weir))
                {
                    ((Weir)newGlyph).FlapGate = this.FlapGate;
                    ((Weir)newGlyph).InletOffset = this.InletOffset;
                    ((Weir)newGlyph).DischargeCoeff = this.DischargeCoeff;
                    ((Weir)newGlyph).Height = this.Height;
                }
                else if (type == typeof(Outlet))
                {
                    ((Outlet)newGlyph).FlapGate = this.FlapGate;
                    ((Outlet)newGlyph).InletOffset = this.InletOffset;
                }
                if (newGlyph != null)
                {
                    newGlyph.Id = this.Id;
                    // The new name is prefixed with the target type, so converting "OR1" to a Weir
                    // gives "Weir - OR1".
                    newGlyph.Name = type.Name + " - " + this.NHYD;
                    newGlyph.Tag = this.Tag;
                    newGlyph.Description = this.Description;
                    newGlyph.Left = this.Left;
                    newGlyph.Top = this.Top;
                    newGlyph.SystemType = this.SystemType;
                    if (this.Scenario.HasGIS && this.Geometry != null)
                    {
                        // The geometry is cloned through IClone, so the new glyph does not share
                        // this link's polyline instance.
                        newGlyph.Geometry = ((ESRI.ArcGIS.esriSystem.IClone)this.Geometry).Clone() as ESRI.ArcGIS.Geometry.IPolyline;
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the glyph is returned as far as it was filled in, or null if creation
                // itself failed.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return newGlyph;
        }

        /// <summary>
        /// Gets the default id prefix for this glyph type
        /// </summary>
        /// <returns></returns>
        public override string GetDefaultPrefix()
        {
            // Orifices take the regulators prefix from the scenario defaults. Without a scenario
            // the prefix is an empty string.
            return this.Scenario != null ? (this.Scenario as ScenarioSWMM).DefaultValues.DefaultIDPrefix.RegulatorsPrefix : "";
        }

        /// <summary>
        /// Orifice Warnings.
        /// </summary>
        [Browsable(false)]
        public override string GetWarnings(string columnName)
        {
            // Starts from the base class warnings and appends orifice-specific messages, each
            // ending with a newline.
            string result = base.GetWarnings(columnName);

            // An empty column name means the whole object is validated. Otherwise the check runs
            // only for the InletOffset column.
            if (string.IsNullOrEmpty(columnName) || columnName == "InletOffset")
            {
                // A negative offset is reported on its own; the else branch means the depth check
                // runs only when the offset is not negative.
                if (this.InletOffset < 0)
                {
                    result += Properties.Resources.LINK_E_INLETOFFSET + Environment.NewLine;
                }
                else if (this.FromNode != null && !(this.FromNode is VO3.BusinessObjects.SWMM.Hydraulics.Nodes.Outfall))
                {
                    // Outfalls are excluded from the depth check. Example in Depth mode:
                    // InletOffset 3 over an invert of 100 gives UpStreamInvert 103, so the height
                    // above the invert is 3, which exceeds a MaxDepth of 2 and triggers the
                    // warning.
                    double nodeMaxDepth = (double)this.FromNode.GetPropertyValue("MaxDepth");

                    // The upstream invert's height above the node invert is compared with the
                    // node's depth, whichever the offset mode.
                    if (this.UpStreamInvert - this.FromNode.InvertEl > nodeMaxDepth)
                    {
                        result += Properties.Resources.LINK_E_LARGEINLETOFFSET + Environment.NewLine;
                    }
                }
            }

            // Removes any trailing run of carriage returns and line feeds, so the combined message
            // has no final line break.
            result = result.TrimEnd("\r\n".ToCharArray());

            return result;
        }

        #endregion
    }
}
