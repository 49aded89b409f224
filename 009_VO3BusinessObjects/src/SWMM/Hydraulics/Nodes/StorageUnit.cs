/*
 * Holds the parameters of a storage node (depths, ponded area, evaporation, Green-Ampt
 * infiltration and the storage shape) and fills them from a row of text tokens in a fixed order.
 * The storage shape is either the functional coefficients or a tabular StorageCurve, and
 * StorageCurveMethod decides which is parsed and which validation rules apply. Most setters record
 * the old and new value through SetModified, then store the value, then raise OnPropertyChanged.
 * The class can also turn itself into a Junction or Divider, clone itself while sharing its curve,
 * and report per-property errors and warnings about the curve.
 */
using VO3.BusinessObjects.SWMM.Infiltration;
using VO3.BusinessObjects.SWMM.Curves;
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using VALRENO;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.Metadata;
using GIS.BusinessObjects.Attributes;
using ESRI.ArcGIS.Geometry;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.CustomEditors;

namespace VO3.BusinessObjects.SWMM.Hydraulics.Nodes
{
    /// <summary>
    /// Storage Unit
    /// </summary>
    [DataContract, DisplayName("Storage Unit")]
    public class StorageUnit : Node
    {
        #region Private variables.

        [DataMember]
        private double _maxDepth;

        [DataMember]
        private double _initialDepth;

        [DataMember]
        private double _pondedArea;

        [DataMember]
        private double _evapFactor;

        [DataMember]
        private GreenAmpt _infiltration;

        [DataMember]
        private StorageCurveMethod _storageCurveMethod;

        [DataMember]
        private double _functionalCurveExponent;

        [DataMember]
        private double _functionalCurveConstant;

        /// <summary>
        /// The initializer gives new instances a coefficient of 1000 while exponent and constant
        /// start at 0, so a new unit's area formula is 1000*Depth^0 + 0, a constant area of 1000.
        /// </summary>
        [DataMember]
        private double _functionalCurveCoefficient = 1000;

        [DataMember]
        private StorageCurve _storageCurve;

        [DataMember]
        private int _isRoofNode;
        #endregion

        #region SWMM5-Valued Properties

        /// <summary>
        /// (m) Maximum water depth
        /// </summary>
        [DisplayName("Max. Depth")]
        [Description("Maximum water depth (i.e., distance from invert to ground surface or 0 to use distance from invert to top of highest connecting link)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 1000000, 0)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [PropertyOrderAttribute(5)]
        [VisibleInFormulaAttribute(true)]
        [RequiredImportLayer]
        public double MaxDepth
        {
            get { return _maxDepth; }
            set
            {
                this.SetModified(this, "MaxDepth", _maxDepth, value);
                _maxDepth = value;
                this.OnPropertyChanged("MaxDepth");
            }
        }

        /// <summary>
        /// (m) Initial water depth
        /// </summary>
        [DisplayName("Initial Depth")]
        [Description("Initial water depth in junction")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 1000000, 0)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [PropertyOrderAttribute(6)]
        [VisibleInFormulaAttribute(true)]
        public double InitialDepth
        {
            get { return _initialDepth; }
            set
            {
                this.SetModified(this, "InitialDepth", _initialDepth, value);
                _initialDepth = value;
                this.OnPropertyChanged("InitialDepth");
            }
        }

        /// <summary>
        /// (m^2) Area of ponded water when flooded.
        /// </summary>
        [DisplayName("Ponded Area")]
        [Description("Area of ponded water when flooded")]
        [Category("Parameter")]
        [PropertyUnits("m²", "ft²", 10.7639104, 3)]
        [NumberRange(0, 1000000, 0)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [PropertyOrderAttribute(7)]
        [VisibleInFormulaAttribute(true)]
        public double PondedArea
        {
            get { return _pondedArea; }
            set
            {
                this.SetModified(this, "PondedArea", _pondedArea, value);
                _pondedArea = value;
                this.OnPropertyChanged("PondedArea");
            }
        }

        /// <summary>
        /// Evaporation Factor
        /// </summary>
        [DisplayName("Evap. Factor")]
        [Description("The fraction of the potential evaporation from the storage unit's water surface that is actually realized")]
        [Category("Parameter")]
        [NumberRange(0, 1000000, 0)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [PropertyOrderAttribute(8)]
        [VisibleInFormulaAttribute(true)]
        public double EvapFactor
        {
            get { return _evapFactor; }
            set
            {
                this.SetModified(this, "EvapFactor", _evapFactor, value);
                _evapFactor = value;
                this.OnPropertyChanged("EvapFactor");
            }
        }

        /// <summary>
        /// Infiltration option
        /// </summary>
        [DisplayName("Green-Ampt Infiltration")]
        [Description("Infiltration Option")]
        [Category("Parameter")]
        [NumberRange(0, 1000000, 0)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [PropertyOrderAttribute(9)]
        [WPGEdit]
        public GreenAmpt Infiltration
        {
            // Creates a GreenAmpt object the first time the getter runs, so the getter never
            // returns null; PopulateProperties writes into it without checking.
            get { if (_infiltration == null) { _infiltration = new GreenAmpt(); } return _infiltration; }
            set
            {
                this.SetModified(this, "Infiltration", _infiltration, value);
                _infiltration = value;
                this.OnPropertyChanged("Infiltration");
            }
        }

        /// <summary>
        /// Method of describing the storage shape
        /// </summary>
        [DisplayName("Storage Curve")]
        [Description("Method of describing the geometric shape of the storage unit")]
        [Category("Parameter")]
        [NumberRange(0, 1000000, 0)]
        [PropertyUnits("m²", "ft²", 10.7639104, 3)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [PropertyOrderAttribute(10)]
        public StorageCurveMethod StorageCurveMethod
        {
            get { return _storageCurveMethod; }
            set
            {
                this.SetModified(this, "StorageCurveMethod", _storageCurveMethod, value);
                _storageCurveMethod = value;
                this.OnPropertyChanged("StorageCurveMethod");
            }
        }

        /// <summary>
        /// Functional Curve Coefficient in Depth in ft
        /// </summary>
        [DisplayName("Coefficient")]
        [Description("A-value in expression Area = A*Depth^B + C for Depth in ft")]
        [Category("Functional Curve")]
        [PropertyOrderAttribute(21)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [VisibleInFormulaAttribute(true)]
        public double FunctionalCurveCoefficient
        {
            get { return _functionalCurveCoefficient; }
            set
            {
                this.SetModified(this, "FunctionalCurveCoefficient", _functionalCurveCoefficient, value);
                _functionalCurveCoefficient = value;
                this.OnPropertyChanged("FunctionalCurveCoefficient");
            }
        }

        /// <summary>
        /// (...) Functional Curve Exponent in Depth in ft
        /// </summary>
        [DisplayName("Exponent")]
        [Description("B-value in expression Area = A*Depth^B + C for Depth in ft")]
        [Category("Functional Curve")]
        [PropertyOrderAttribute(22)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [VisibleInFormulaAttribute(true)]
        public double FunctionalCurveExponent
        {
            get { return _functionalCurveExponent; }
            set
            {
                this.SetModified(this, "FunctionalCurveExponent", _functionalCurveExponent, value);
                _functionalCurveExponent = value;
                this.OnPropertyChanged("FunctionalCurveExponent");
            }
        }

        /// <summary>
        /// (...) Functional Curve Constant in Depth in ft
        /// </summary>
        [DisplayName("Constant")]
        [Description("C-value in expression Area = A*Depth^B + C for Depth in ft")]
        [Category("Functional Curve")]
        [PropertyOrderAttribute(23)]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [VisibleInFormulaAttribute(true)]
        public double FunctionalCurveConstant
        {
            get { return _functionalCurveConstant; }
            set
            {
                this.SetModified(this, "FunctionalCurveConstant", _functionalCurveConstant, value);
                _functionalCurveConstant = value;
                this.OnPropertyChanged("FunctionalCurveConstant");
            }
        }

        /// <summary>
        /// Name of curve describing storage volume vs. water depth.
        /// </summary>
        [DisplayName("Curve")]
        [Description("Storage curve to use")]
        [Category("Tabular Curve")]
        [ComboBoxEdit("StorageCurves", true, true, "", "")]
        [PropertyOrderAttribute(31)]
        public StorageCurve StorageCurve
        {
            get { return _storageCurve; }
            set
            {
                // The change is recorded and announced under the name "StorageCurveCollection",
                // not the property name.
                this.SetModified(this, "StorageCurveCollection", _storageCurve, value);
                _storageCurve = value;
                this.OnPropertyChanged("StorageCurveCollection");
            }
        }

        /// <summary>
        /// If the junction is a roof node or not
        /// </summary>
        [Description("If the junction represents a roof node.")]
        [PropertyOrderAttribute(57)]
        [Category("GIS Attributes")]
        [global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
        [VisibleInFormulaAttribute(true)]
        public int IsRoofNode
        {
            get
            {
                return _isRoofNode;
            }
            set
            {
                // Uses the SetModified overload that takes only the old and new values, unlike the
                // other setters, which also pass the object and property name.
                this.SetModified(_isRoofNode, value);
                _isRoofNode = value;
                this.OnPropertyChanged("IsRoofNode");
            }
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// Reads tokens in order: name, invert, max depth, initial depth, shape type, then shape
        /// data, ponded area, evaporation factor and optionally three Green-Ampt values. A
        /// FUNCTIONAL row uses tokens 0 to 9 plus 10 to 12 for infiltration; a TABULAR row uses 0
        /// to 7 plus 8 to 10.
        /// </summary>
        public override void PopulateProperties(string[] parameters)
        {
            // The running token index; each read advances it, so the position of every later field
            // depends on how many tokens the shape branch used.
            int i = 0;
            // Any failure, such as a missing token, a bad number or an unknown type word, is
            // logged at debug level and swallowed; properties set before the failure keep their
            // new values.
            try
            {
                // 1 >Name
                this.Name = this.NHYD = parameters[i++];

                // 2 >Z
                this.InvertEl = System.Convert.ToDouble(parameters[i++]);

                // 3 >Ymax
                this.MaxDepth = System.Convert.ToDouble(parameters[i++]);

                // 4 >Y0
                this.InitialDepth = System.Convert.ToDouble(parameters[i++]);

                // 5 >Type [FUNCTIONAL or TABULAR]
                StorageCurveMethod method = this.StorageCurveMethod = (StorageCurveMethod)Enum.Parse(typeof(StorageCurveMethod), parameters[i++], true);
                // Enum.Parse above ignores case, so "functional" and "FUNCTIONAL" both match; any
                // other enum value reads no shape tokens here.
                switch (method)
                {
                    case StorageCurveMethod.Functional:
                        // Parameters: 6 A1  7 A2  8 A0
                        this.FunctionalCurveCoefficient = System.Convert.ToDouble(parameters[i++]);
                        this.FunctionalCurveExponent = System.Convert.ToDouble(parameters[i++]);
                        this.FunctionalCurveConstant = System.Convert.ToDouble(parameters[i++]);
                        break;
                    case StorageCurveMethod.Tabular:
                        // Parameters:  6 Scurve
                        this.StorageCurve = BaseCurve.GetOrCreate(parameters[i++], typeof(StorageCurve),this.Scenario as ScenarioSWMM) as StorageCurve;
                        break;
                }
                this.PondedArea = System.Convert.ToDouble(parameters[i++]);
                this.EvapFactor = System.Convert.ToDouble(parameters[i++]);

                // Infiltration is read only when the scenario uses the Green-Ampt model and at
                // least three tokens remain; for example, a tabular row has i = 8 here and needs
                // length 11 or more.
                if (((ScenarioSWMM)this.Scenario).SwmmOptions.InfiltrationModel == InfiltrationModel.GreenAmpt && i + 3 <= parameters.Length)
                {
                    this.Infiltration.SuctionHead = System.Convert.ToDouble(parameters[i++]);
                    this.Infiltration.Conductivity = System.Convert.ToDouble(parameters[i++]);
                    // The index is not advanced after the last token because nothing else is read.
                    this.Infiltration.InitialDeficit = System.Convert.ToDouble(parameters[i]);
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Converts this storage unit to another node type, copying the shared properties.
        /// This method is called using code such as this: Node b = node.ConvertTo(typeof(junction));
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public override Glyph ConvertTo(Type type)
        {
            // Stays null if creation fails or the new glyph is not a Node; the caller then
            // receives null.
            Node to = null;
            try
            {
                // The factory builds the new glyph under the same NHYD as this unit.
                to = GlyphFactory.CreateGlyphInstance(type, this.NHYD, null, null) as Node;
                // Only Junction and Divider receive the depth and ponded area values; any other
                // target type gets just the shared fields below.
                if (type == typeof(Junction))
                {
                    ((Junction)to).MaxDepth = this.MaxDepth;
                    ((Junction)to).InitialDepth = this.InitialDepth;
                    ((Junction)to).PondedArea = this.PondedArea;
                }
                else if (type == typeof(Divider))
                {
                    ((Divider)to).MaxDepth = this.MaxDepth;
                    ((Divider)to).InitialDepth = this.InitialDepth;
                    ((Divider)to).PondedArea = this.PondedArea;
                }

                if (to != null)
                {
                    to.Id = this.Id;
                    to.Left = this.Left;
                    to.Top = this.Top;
                    // The name becomes the target type name joined to NHYD, e.g. converting unit
                    // "S1" to Junction gives "Junction - S1".
                    to.Name = type.Name + " - " + this.NHYD;
                    to.Tag = this.Tag;
                    to.Inflows = this.Inflows;
                    to.Treatment = this.Treatment;
                    to.InvertEl = this.InvertEl;
                    to.SystemType = this.SystemType;

                    if (Scenario.HasGIS && this.Geometry != null)
                    {
                        // Clones the point through ArcObjects IClone, so the new node gets its own
                        // point object rather than this unit's.
                        to.Geometry = (this.Geometry as ESRI.ArcGIS.esriSystem.IClone).Clone() as ESRI.ArcGIS.Geometry.IPoint;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and whatever has been built so far is still returned, which
                // may be null or a partly filled node.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return to;
        }

        /// <summary>
        /// Produces a copy that points to the same StorageCurve object instead of a copied curve.
        /// </summary>
        public override VALRENO.VALRENOObject Clone()
        {
            // The State is captured here and written back at the end, so this object's State is
            // the same after cloning as before.
            State state = this.State;
            // The clone shares the same StorageCurve reference.
            StorageCurve old_reference = this._storageCurve;
            // The field is cleared for the duration of base.Clone so the base copy has no curve of
            // its own to copy.
            this._storageCurve = null;
            StorageUnit storage_unit = (StorageUnit)base.Clone();
            // Restores the original reference on this object before it is used again.
            this._storageCurve = old_reference;
            // Goes through the public setter, so the clone records and announces the curve
            // assignment.
            storage_unit.StorageCurve = old_reference;
            this.State = state;
            return storage_unit;
        }

        /// <summary>
        /// Returns an empty string when the unit has no scenario; otherwise it takes the storage
        /// unit prefix from the scenario's default values.
        /// </summary>
        public override string GetDefaultPrefix()
        {
            if (this.Scenario != null)
                return ((ScenarioSWMM)Scenario).DefaultValues.DefaultIDPrefix.StorageUnitsPrefix;
            else return string.Empty;
        }
        #endregion

        #region Validation methods
        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        [Browsable(false)]
        public override string this[string columnName]
        {
            get
            {
                // Starts from the base class errors; an empty or null column name means the whole
                // object is checked.
                var result = base[columnName];
                if (string.IsNullOrEmpty(columnName) || columnName == "StorageCurve")
                {
                    // A missing curve is an error only in Tabular mode; in Functional mode a null
                    // curve passes.
                    if (this.StorageCurve == null && this.StorageCurveMethod == StorageCurveMethod.Tabular)
                    {
                        result += Resources.STORAGEUNIT_E_STORAGECURVE + Environment.NewLine;
                    }
                    else if (this.StorageCurve != null)
                    {
                        if (this.StorageCurve.Collection.Count == 0)
                        {
                            result += Resources.STORAGEUNIT_E_CURVEEMPTY + Environment.NewLine;
                        }
                        else if (this.StorageCurve.Collection[0].Depth != 0)
                        {
                            result += Resources.STORAGEUNIT_E_DEPTHSTARTSZERO + Environment.NewLine;
                        }
                    }
                }
                // TrimEnd removes every trailing carriage return and line feed, so no newline is
                // left after the last message.
                result = result.TrimEnd("\r\n".ToCharArray());
                return result;
            }
        }

        /// <summary>
        /// Gets all warnings for either all properties or a specific proeprty (by property name)
        /// </summary>
        public override string GetWarnings(string propertyName)
        {
            // Warnings follow the same pattern as errors: base warnings first, then this unit's
            // own, one message per line.
            string result = base.GetWarnings(propertyName);
            // The missing-child warning is added only when warnings for the whole object are
            // requested, not for a single property.
            if (string.IsNullOrEmpty(propertyName) && this.ChildGlyphs.Count == 0)
            {
                result += Resources.STORAGEUNIT_W_NOCHILD + Environment.NewLine;
            }
            if (string.IsNullOrEmpty(propertyName) || propertyName == "StorageCurve")
            {
                if (this.StorageCurve != null)
                {
                    // A curve that is set while the Functional method is chosen produces this
                    // warning, and the depth check below is then skipped.
                    if (this.StorageCurveMethod == StorageCurveMethod.Functional)
                    {
                        result += Resources.STORAGEUNIT_W_FUNCTIONALCURVE + Environment.NewLine;
                    }
                    else if (this.StorageCurve.Collection.Count > 0 && this.StorageCurve.Collection[this.StorageCurve.Collection.Count - 1].Depth != this.MaxDepth)
                    {
                        result += Resources.STORAGEUNIT_W_MAXDEPTH + Environment.NewLine;
                    }
                }
            }
            // Strips trailing line breaks, so a unit with no warnings returns whatever the base
            // returned without a final newline.
            result = result.TrimEnd("\r\n".ToCharArray());
            return result;
        }
        #endregion
    }
}
