/*
 * Holds the settings of a node that splits flow. The settings are depth and ponding values like a
 * junction's, the name of the link that receives the diverted flow, and settings for each divider
 * type (cutoff, tabular, weir, overflow). Every property setter calls SetModified with the old and
 * new values, then stores the value, then raises a change notification. PopulateProperties fills
 * the object from a list of text values whose length depends on the divider type. ConvertTo builds
 * a Junction, StorageUnit or other node that copies the shared values. Clone keeps the diversion
 * curve out of the base copy and then points the clone at the same curve. The indexer adds a
 * warning when the node has no child glyphs.
 */
#region

using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.SWMM.Curves;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using Pri.LongPath;
using VO3.BusinessObjects.Properties;
using ThirdParty.Logger;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

#endregion

namespace VO3.BusinessObjects.SWMM.Hydraulics.Nodes
{
    /// <summary>
    /// Class implementing a VO3 Divider.
    /// Divides flow between two connecting links.
    /// </summary>
    [DataContract]
    public class Divider : Node
    {
        /// <summary>
        /// The data contract serializer writes and reads this field directly, like every other
        /// [DataMember] field here, so deserializing does not go through SetModified or raise
        /// change notifications.
        /// </summary>
        [DataMember]
        private double _maxDepth;
        [DataMember]
        private double _initialDepth;
        [DataMember]
        private double _surchargeDepth;
        [DataMember]
        private double _pondedArea;
        [DataMember]
        private string _divertedLink;
        /// <summary>
        /// Decides which type-specific values PopulateProperties reads: Cutoff reads _cutoffFlow,
        /// Tabular reads _diversionCurve, Weir reads the three weir fields, and Overflow reads
        /// none.
        /// </summary>
        [DataMember]
        private DividerType _dividerType;
        [DataMember]
        private double _cutoffFlow;
        /// <summary>
        /// Holds an object reference that Clone leaves out of the base copy and then reassigns, so
        /// the clone and the original point to the same curve instance.
        /// </summary>
        [DataMember]
        private DiversionCurve _diversionCurve;
        [DataMember]
        private double _weirMinFlow;
        [DataMember]
        private double _weirMaxDepth;
        [DataMember]
        private double _weirCoefficient;
        [DataMember]
        private int _isRoofNode;

        #region Properties
        /// <summary>
        /// The unit attribute links metres to feet through 3.28083990, so a depth of 2 m
        /// corresponds to about 6.56 ft.
        /// </summary>
        [DisplayName("Max. Depth")]
        [Description("Maximum water depth (i.e., distance from invert to ground surface or 0 to use distance from invert to top of highest connecting link)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(5)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double MaxDepth
        {
            get { return _maxDepth; }
            // SetModified receives the old value before the field is overwritten, so the call must
            // come first; the notification is raised only after the field holds the new value.
            set
            {
                SetModified(this, "MaxDepth", _maxDepth, value);
                _maxDepth = value;
                OnPropertyChanged("MaxDepth");
            }
        }

        [DisplayName("Initial Depth")]
        [Description("Initial water depth in junction")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(6)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double InitialDepth
        {
            get { return _initialDepth; }
            set
            {
                SetModified(this, "InitialDepth", _initialDepth, value);
                _initialDepth = value;
                OnPropertyChanged("InitialDepth");
            }
        }

        [DisplayName("Surcharge Depth")]
        [Description("Depth in excess of maximum depth before flooding occurs")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(7)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double SurchargeDepth
        {
            get { return _surchargeDepth; }
            set
            {
                SetModified(this, "SurchargeDepth", _surchargeDepth, value);
                _surchargeDepth = value;
                OnPropertyChanged("SurchargeDepth");
            }
        }

        /// <summary>
        /// The area factor 10.76391040 is the square of the metre-to-foot factor (3.2808399² ≈
        /// 10.764), so 1 m² corresponds to about 10.76 ft².
        /// </summary>
        [DisplayName("Ponded Area")]
        [Description("Area of ponded water when flooded")]
        [Category("Parameter")]
        [PropertyUnits("m²", "ft²", 10.76391040, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(8)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double PondedArea
        {
            get { return _pondedArea; }
            set
            {
                SetModified(this, "PondedArea", _pondedArea, value);
                _pondedArea = value;
                OnPropertyChanged("PondedArea");
            }
        }

        [DisplayName("Diverted Link")]
        [Description("Name of link which receives the diverted flow")]
        [Category("Parameter")]
        [PropertyOrder(9)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public string DivertedLink
        {
            get { return _divertedLink; }
            set
            {
                SetModified(this, "DivertedLink", _divertedLink, value);
                _divertedLink = value;
                OnPropertyChanged("DivertedLink");
            }
        }

        [DisplayName("Divider Type")]
        [Description("Type of flow Divider")]
        [Category("Parameter")]
        [PropertyOrder(10)]
        [ShowInAttributeTable]
        public DividerType DividerType
        {
            get { return _dividerType; }
            set
            {
                SetModified(this, "DividerType", _dividerType, value);
                _dividerType = value;
                OnPropertyChanged("DividerType");
            }
        }

        /// <summary>
        /// PopulateProperties fills this only when DividerType is Cutoff. The factor 35.31466670
        /// converts cubic metres to cubic feet, so 0.1 m³/s corresponds to about 3.53 ft³/s.
        /// </summary>
        [DisplayName("Cutoff Flow")]
        [Description("Cutoff flow value for a CUTOFF divider")]
        [Category("Cutoff Divider")]
        [PropertyUnits("m³/s", "ft³/s", 35.31466670, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(11)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double CutoffFlow
        {
            get { return _cutoffFlow; }
            set
            {
                SetModified(this, "CutoffFlow", _cutoffFlow, value);
                _cutoffFlow = value;
                OnPropertyChanged("CutoffFlow");
            }
        }

        /// <summary>
        /// PopulateProperties fills this only for a Tabular divider, by looking up or creating a
        /// diversion curve from the name it is given.
        /// </summary>
        [DisplayName("Curve")]
        [Description("Diversion Curve used with a TABULAR divider")]
        [Category("Tabular Divider")]
        [ComboBoxEdit("DiversionCurves", true, true, "", "")]
        [PropertyOrder(12)]
        [ShowInAttributeTable("ToStringProperty", "")]
        public DiversionCurve DiversionCurve
        {
            get { return _diversionCurve; }
            set
            {
                SetModified(this, "DiversionCurveCollection", _diversionCurve, value);
                _diversionCurve = value;
                OnPropertyChanged("DiversionCurveCollection");
            }
        }

        [DisplayName("Min. Flow")]
        [Description("Minimum flow at whihc diversion begins for a WEIR divider")]
        [Category("Weir Divider")]
        [PropertyUnits("m³/s", "ft³/s", 35.31466670, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(13)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double WeirMinFlow
        {
            get { return _weirMinFlow; }
            set
            {
                SetModified(this, "WeirdMinFlow", _weirMinFlow, value);
                _weirMinFlow = value;
                OnPropertyChanged("WeirMinFlow");
            }
        }

        [DisplayName("Max. Depth")]
        [Description("Vertical height of WEIR opening")]
        [Category("Weir Divider")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(14)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double WeirMaxDepth
        {
            get { return _weirMaxDepth; }
            set
            {
                SetModified(this, "WeirMaxDepth", _weirMaxDepth, value);
                _weirMaxDepth = value;
                OnPropertyChanged("WeirMaxDepth");
            }
        }

        /// <summary>
        /// Has no unit attribute, so the value is shown as entered; the allowed range is 0 to 10.
        /// </summary>
        [DisplayName("Coefficient")]
        [Description("Product of WEIR's discharge coefficient and its length.")]
        [Category("Weir Divider")]
        [NumberRange(0, 10, 0)]
        [PropertyOrder(15)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double Coefficient
        {
            get { return _weirCoefficient; }
            set
            {
                SetModified(this, "Coefficient", _weirCoefficient, value);
                _weirCoefficient = value;
                OnPropertyChanged("Coefficient");
            }
        }

        [Description("If the junction represents a roof node.")]
        [PropertyOrder(57)]
        [Category("GIS Attributes")]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public int IsRoofNode
        {
            get { return _isRoofNode; }
            set
            {
                SetModified(_isRoofNode, value);
                _isRoofNode = value;
                OnPropertyChanged("IsRoofNode");
            }
        }
        #endregion

        /// <summary>
        /// Leaves every field at its default: zero depths and flows, a null link name and curve,
        /// and DividerType at its zero value.
        /// </summary>
        public Divider()
        {
        }

        #region ICreatable
        /// <summary>
        /// Reads values by position. The name, invert elevation, diverted link and type come first,
        /// then the values for that type, then max depth, initial depth, surcharge depth and ponded
        /// area. For example, a WEIR line has 4 + 3 + 4 = 11 values, a CUTOFF or TABULAR line has
        /// 9, and an OVERFLOW line has 8.
        /// </summary>
        public override void PopulateProperties(String[] parameters)
        {
            // Read cursor: each value read moves it forward, so the position of the final four
            // values depends on which case ran.
            int i = 0;
            try
            {
                // The first value becomes both Name and NHYD.
                Name = NHYD = parameters[i++];
                // InvariantCulture makes "12.5" parse as twelve and a half whatever the machine's
                // regional settings are.
                InvertEl = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                DivertedLink = parameters[i++];
                // The comparison ignores case, so "weir" and "WEIR" both match; text that matches
                // no member throws, and the catch below handles it.
                DividerType = DividerType = (DividerType)Enum.Parse(typeof(DividerType), parameters[i++], true);
                switch (DividerType)
                {
                    case DividerType.Cutoff:
                        CutoffFlow = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                        break;
                    case DividerType.Tabular:
                        DiversionCurve =
                            BaseCurve.GetOrCreate(parameters[i++], typeof (DiversionCurve),
                                                  Scenario as ScenarioSWMM) as DiversionCurve;
                        break;
                    case DividerType.Weir:
                        WeirMinFlow = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                        WeirMaxDepth = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                        Coefficient = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                        break;
                    // Overflow reads no type-specific value, so the shared depth values come right
                    // after the type.
                    case DividerType.Overflow:
                        break;
                }
                MaxDepth = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                InitialDepth = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                SurchargeDepth = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                // The cursor is not advanced after this last read, and any extra values beyond it
                // are ignored.
                PondedArea = Convert.ToDouble(parameters[i], CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // A missing value (index out of range) or text that is not a number stops the
                // parse here; properties set before the failure keep their new values, later ones
                // keep their old values, and the error is only logged at debug level.
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Creates a node of the requested type with the same NHYD. Depth values are copied only
        /// when the target is a Junction (four values) or a StorageUnit (no surcharge depth).
        /// Returns null when the factory result is not a Node.
        /// </summary>
        public override Glyph ConvertTo(Type type)
        {
            Node newElement = null;
            try
            {
                newElement = GlyphFactory.CreateGlyphInstance(type, NHYD, null) as Node;
                if (type == typeof (Junction))
                {
                    ((Junction) (newElement)).MaxDepth = MaxDepth;
                    ((Junction) (newElement)).InitialDepth = InitialDepth;
                    ((Junction) (newElement)).SurchargeDepth = SurchargeDepth;
                    ((Junction) (newElement)).PondedArea = PondedArea;
                }
                else if (type == typeof (StorageUnit))
                {
                    ((StorageUnit) (newElement)).MaxDepth = MaxDepth;
                    ((StorageUnit) (newElement)).InitialDepth = InitialDepth;
                    ((StorageUnit) (newElement)).PondedArea = PondedArea;
                }

                // The factory result is cast with "as", so a type that is not a Node gives null
                // here and nothing is copied.
                if (newElement != null)
                {
                    newElement.Id = Id;
                    newElement.Left = Left;
                    newElement.Top = Top;
                    // For example, converting to Junction with NHYD "D1" gives the name "Junction
                    // - D1".
                    newElement.Name = type.Name + " - " + NHYD;
                    newElement.Tag = Tag;
                    newElement.Inflows = Inflows;
                    newElement.Treatment = Treatment;
                    newElement.InvertEl = InvertEl;
                    newElement.SystemType = SystemType;
                    // The point is cloned through IClone so the new node has its own geometry
                    // object rather than sharing this one; this happens only when the scenario has
                    // GIS and a geometry exists.
                    if (Scenario.HasGIS)
                        if (Geometry != null)
                            newElement.Geometry = (Geometry as IClone).Clone() as IPoint;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, and the method returns whatever
                // newElement held at that point, which may be null or only partly filled.
                Logger.Log.Debug(ex);
            }
            return newElement;
        }

        public override VALRENOObject Clone()
        {
            // State is saved first and restored last, so this object's State after Clone is the
            // same as before.
            State holder = State;
            DiversionCurve savedata = _diversionCurve;
            // The field is cleared so the base clone does not copy the curve.
            _diversionCurve = null;
            // Clone
            Divider clone = (Divider)base.Clone();

            // The original's field is restored before the clone is given the curve; assigning
            // through the clone's property setter records the change on the clone and raises its
            // notification.
            _diversionCurve = savedata;
            clone.DiversionCurve = savedata;
            State = holder;
            return clone;
        }

        public override string GetDefaultPrefix()
        {
            // Returns the divider prefix from the scenario's default values; with no scenario the
            // prefix is an empty string.
            if (Scenario != null)
                return (Scenario as ScenarioSWMM).DefaultValues.DefaultIDPrefix.DividersPrefix;
            return string.Empty;
        }

        #endregion

        #region ISWMMData

        /// <summary>
        /// Validation text for one column. When columnName is null or empty, the whole object is
        /// checked and a warning is added if the node has no child glyphs. For a named column only
        /// the base result is returned.
        /// </summary>
        [Browsable(false)]
        public override string this[string columnName]
        {
            get
            {
                string error = base[columnName];
                // If not query the entire object, return only the current field...                
                if ((String.IsNullOrEmpty(columnName)))
                {
                    // Check links out
                    if (this.ChildGlyphs.Count == 0)
                        error += Properties.Resources.NODE_E_NOCHILDOUTFALL + Environment.NewLine;
                }
                // Removes every trailing \r and \n character, so "message\r\n" becomes "message"
                // and joined messages do not end with a blank line.
                error = error.TrimEnd("\r\n".ToCharArray());
                return error;
            }
        }

        #endregion

    }
}
