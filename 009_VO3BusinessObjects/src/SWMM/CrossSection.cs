/*
 * Holds the geometry of one conduit cross section: a pipe shape plus the numeric parameters and
 * optional transect or shape-curve reference that the shape needs. Every setter records the change
 * through SetModified and raises a change notification. The shape decides which parameters apply:
 * GetPropertiesAndBrowsables and GetPropertiesByPipeShape pick the properties to show or use, and
 * Geometry1 to Geometry4 map numbered parameter slots onto the named fields. PopulateProperties
 * reads a token array into the shape first and then into those slots. Transect and shape curve are
 * persisted only as Guids and resolved lazily against the active scenario's collections, which
 * Clone relies on when it detaches and reattaches them.
 */
namespace VO3.BusinessObjects.SWMM
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Runtime.Serialization;
    using System.Windows.Controls.WpfPropertyGrid;
    using System.Xml.Serialization;

    using VALRENO;
    using VALRENO.Common.Metadata;

    using VO3.BusinessObjects.CustomEditors;
    using VO3.BusinessObjects.SWMM.Curves;
    using VO3.BusinessObjects.SWMM.Hydraulics;
    using VO3.BusinessObjects.SWMM.Hydraulics.Links;

    /// <summary>
    /// Only members marked DataMember are serialized, so the cached _transect and _shapeCurve
    /// objects are never written; only their Guids are.
    /// </summary>
    [DataContract]
    public class CrossSection : VALRENOObject
    {
        [DataMember]
        private PipeShape _pipeShape;
        [DataMember]
        private int _barrels = 1;
        [DataMember]
        private double _maxDepth = 1.0;
        [DataMember]
        private double _filledDepth;
        [DataMember]
        private double _maxWidth;
        [DataMember]
        private double _topWidth;
        [DataMember]
        private double _bottomWidth;
        [DataMember]
        private double _roughness;
        [DataMember]
        private double _leftSlope;
        [DataMember]
        private double _rightSlope;
        [DataMember]
        private double _exponent;
        [DataMember]
        private double _triangleHeight;
        [DataMember]
        private double _topRadius;
        [DataMember]
        private double _bottomRadius;
        /// <summary>
        /// This is the persisted key for the transect; the Transect getter uses it to find the
        /// matching object when the cache is empty.
        /// </summary>
        [DataMember]
        private Guid _transectId;
        [DataMember]
        private Guid _shapeCurveId;

        /// <summary>
        /// This is a lookup cache rebuilt from _transectId on demand; Clone clears it temporarily
        /// so the base clone does not carry the reference.
        /// </summary>
        private Transect _transect;
        private ShapeCurve _shapeCurve;

        #region Properties

        /// <summary>
        ///   Gets or sets pipe shape.
        /// </summary>
        [DisplayName("Pipe Shape")]
        [Description("Shape of the pipe")]
        [Category("Parameter")]
        [PropertyOrderAttribute(1)]
        public PipeShape PipeShape
        {
            get
            {
                return _pipeShape;
            }
            set
            {
                // SetModified is called before the field changes so it receives both the old and
                // the new shape.
                SetModified(this, "PipeShape", _pipeShape, value);
                _pipeShape = value;
                OnPropertyChanged("PipeShape");

                // The owning conduit also raises PipeShape so views bound to the conduit refresh;
                // it is null while the cross section is not attached to a conduit.
                if (ParentConduit != null)
                {
                    ParentConduit.OnPropertyChanged("PipeShape");
                }
            }
        }

        /// <summary>
        ///   Gets or sets number of barrels.
        /// </summary>
        [DisplayName("Barrels")]
        [Description("Number of barrels")]
        [Category("Parameter")]
        [PropertyOrderAttribute(2)]
        public int Barrels
        {
            get
            {
                return _barrels;
            }
            set
            {
                SetModified(this, "Barrels", _barrels, value);
                _barrels = value;
                OnPropertyChanged("Barrels");
            }
        }

        [DisplayName("Dimensions")]
        [Description("User-assigned dimensions")]
        [Category("Parameter")]
        [ReadOnly(true)]
        [PropertyOrderAttribute(3)]
        public string Dimensions
        {
            get
            {
                // This is a constant with no backing field, so it is neither edited nor persisted.
                return "Meters";
            }
        }

        /// <summary>
        ///   Gets or sets maximum depth.
        /// </summary>
        [DisplayName("Max. Depth")]
        [Description("Maximum depth of the cross section (m or ft)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0.0, 1000000.0, 0.0)]
        [PropertyOrderAttribute(4)]
        public double MaxDepth
        {
            get
            {
                return _maxDepth;
            }
            set
            {
                SetModified(this, "MaxDepth", _maxDepth, value);
                _maxDepth = value;
                OnPropertyChanged("MaxDepth");
            }
        }

        /// <summary>
        ///   Gets or sets filled depth.
        /// </summary>
        [DisplayName("Filled Depth")]
        [Category("Parameter")]
        [PropertyOrderAttribute(5)]
        public double FilledDepth
        {
            get
            {
                return _filledDepth;
            }
            set
            {
                SetModified(this, "FilledDepth", _filledDepth, value);
                _filledDepth = value;
                OnPropertyChanged("FilledDepth");
            }
        }

        /// <summary>
        ///   Gets or sets max width.
        /// </summary>
        [DisplayName("Max. Width")]
        [Category("Parameter")]
        [PropertyOrderAttribute(6)]
        public double MaxWidth
        {
            get
            {
                return _maxWidth;
            }
            set
            {
                SetModified(this, "MaxWidth", _maxWidth, value);
                _maxWidth = value;
                OnPropertyChanged("MaxWidth");
            }
        }

        /// <summary>
        ///   Gets or sets top width.
        /// </summary>
        [DisplayName("Top Width")]
        [Category("Parameter")]
        [PropertyOrderAttribute(7)]
        public double TopWidth
        {
            get
            {
                return _topWidth;
            }
            set
            {
                SetModified(this, "TopWidth", _topWidth, value);
                _topWidth = value;
                OnPropertyChanged("TopWidth");
            }
        }

        /// <summary>
        ///   Gets or sets bottom width.
        /// </summary>
        [DisplayName("Bottom Width")]
        [Category("Parameter")]
        [PropertyOrderAttribute(8)]
        public double BottomWidth
        {
            get
            {
                return _bottomWidth;
            }
            set
            {
                SetModified(this, "BottomWidth", _bottomWidth, value);
                _bottomWidth = value;
                OnPropertyChanged("BottomWidth");
            }
        }

        /// <summary>
        ///   Gets or sets roughness.
        /// </summary>
        [DisplayName("Roughness")]
        [Category("Parameter")]
        [PropertyOrderAttribute(9)]
        public double Roughness
        {
            get
            {
                return _roughness;
            }
            set
            {
                SetModified(this, "Roughness", _roughness, value);
                _roughness = value;
                OnPropertyChanged("Roughness");
            }
        }

        /// <summary>
        ///   Gets or sets left slope.
        /// </summary>
        [DisplayName("Left Slope")]
        [Category("Parameter")]
        [PropertyOrderAttribute(10)]
        public double LeftSlope
        {
            get
            {
                return _leftSlope;
            }
            set
            {
                SetModified(this, "LeftSlope", _leftSlope, value);
                _leftSlope = value;
                OnPropertyChanged("LeftSlope");
            }
        }

        /// <summary>
        ///   Gets or sets right slope.
        /// </summary>
        [DisplayName("Right Slope")]
        [Category("Parameter")]
        [PropertyOrderAttribute(11)]
        public double RightSlope
        {
            get
            {
                return _rightSlope;
            }
            set
            {
                SetModified(this, "RightSlope", _rightSlope, value);
                _rightSlope = value;
                OnPropertyChanged("RightSlope");
            }
        }

        /// <summary>
        ///   Gets or sets exponent.
        /// </summary>
        [DisplayName("Exponent")]
        [Category("Parameter")]
        [PropertyOrderAttribute(12)]
        public double Exponent
        {
            get
            {
                return _exponent;
            }
            set
            {
                SetModified(this, "Exponent", _exponent, value);
                _exponent = value;
                OnPropertyChanged("Exponent");
            }
        }

        /// <summary>
        ///   Gets or sets triangle height.
        /// </summary>
        [DisplayName("Triangle Height")]
        [Category("Parameter")]
        [PropertyOrderAttribute(13)]
        public double TriangleHeight
        {
            get
            {
                return _triangleHeight;
            }
            set
            {
                SetModified(this, "TriangleHeight", _triangleHeight, value);
                _triangleHeight = value;
                OnPropertyChanged("TriangleHeight");
            }
        }

        /// <summary>
        ///   Gets or sets top roundness.
        /// </summary>
        [DisplayName("Top Radius")]
        [Category("Parameter")]
        [PropertyOrderAttribute(14)]
        public double TopRadius
        {
            get
            {
                return _topRadius;
            }
            set
            {
                SetModified(this, "TopRadius", _topRadius, value);
                _topRadius = value;
                OnPropertyChanged("TopRadius");
            }
        }

        /// <summary>
        ///   Gets or sets bottom roundness.
        /// </summary>
        [DisplayName("Bottom Radius")]
        [Category("Parameter")]
        [PropertyOrderAttribute(15)]
        public double BottomRadius
        {
            get
            {
                return _bottomRadius;
            }
            set
            {
                SetModified(this, "BottomRadius", _bottomRadius, value);
                _bottomRadius = value;
                OnPropertyChanged("BottomRadius");
            }
        }

        /// <summary>
        /// Gets or sets transect.
        /// </summary>
        [DisplayName("Transect")]
        [Category("Parameter")]
        [PropertyOrderAttribute(16)]
        [ComboBoxEdit("Transects", true, true, "", "")]
        public Transect Transect
        {
            get
            {
                // A cached transect that is no longer in the active scenario's Transects is
                // dropped, then the list is searched linearly by _transectId; if nothing matches,
                // null is returned. The active scenario must be a ScenarioSWMM, because the
                // as-cast result is dereferenced directly.
                if (_transect != null && (Scenario.ActiveScenario as ScenarioSWMM).Transects.IndexOf(_transect) == -1)
                    _transect = null;
                if (_transect == null)
                    foreach (Transect transect in (Scenario.ActiveScenario as ScenarioSWMM).Transects)
                        if (transect.Id == _transectId) { _transect = transect; break; }
                return _transect;
            }
            set
            {
                SetModified(this, "Transect", _transect, value);
                _transect = value;
                // Keeping the Guid in step with the object lets the reference survive
                // serialization and Clone, which persist or copy only the id.
                _transectId = value == null ? Guid.Empty : value.Id;
                OnPropertyChanged("Transect");
            }
        }

        /// <summary>
        /// Gets or sets curve.
        /// </summary>
        [DisplayName("Shape Curve")]
        [Category("Parameter")]
        [ComboBoxEdit("ShapeCurves", true, true, "", "")]
        [PropertyOrderAttribute(17)]
        public ShapeCurve ShapeCurve
        {
            get
            {
                // This uses the same drop-and-re-resolve steps as Transect, against the active
                // scenario's ShapeCurves.
                if (_shapeCurve != null && (Scenario.ActiveScenario as ScenarioSWMM).ShapeCurves.IndexOf(_shapeCurve) == -1)
                    _shapeCurve = null;
                if (_shapeCurve == null)
                    foreach (ShapeCurve shapeCurve in (Scenario.ActiveScenario as ScenarioSWMM).ShapeCurves)
                        if (shapeCurve.Id == _shapeCurveId) { _shapeCurve = shapeCurve; break; }
                return _shapeCurve;
            }
            set
            {
                // Change tracking and notification use the name ShapeCurveCollection, so a
                // listener for this property must watch that name.
                SetModified(this, "ShapeCurveCollection", _shapeCurve, value);
                _shapeCurve = value;
                _shapeCurveId = value == null ? Guid.Empty : value.Id;
                OnPropertyChanged("ShapeCurveCollection");
            }
        }

        /// <summary>
        /// For xml deserialization only.
        /// </summary>
        [DataMember(Name = "_transect")]
        [Browsable(false)]
        public Transect OldTransect
        {
            get { return null; }
            // Data stored under the member name _transect is read here only for its Id. The getter
            // returns null, so nothing except null is written back under that name.
            set { if (value != null) _transectId = value.Id; }
        }

        /// <summary>
        /// For xml deserialization only.
        /// </summary>
        [DataMember(Name = "_shapeCurve")]
        [Browsable(false)]
        public ShapeCurve OldShapCurve
        {
            get { return null; }
            // This works like OldTransect: a shape curve read under the name _shapeCurve
            // contributes only its Id.
            set { if (value != null) _shapeCurveId = value.Id; }
        }

        #region Remote Data Access
        /// <summary>
        /// Parameter slot 1 is MaxDepth for every shape except NONE, IRREGULAR and DUMMY, which
        /// read back 0 whatever MaxDepth holds.
        /// </summary>
        [Browsable(false)]
        public double Geometry1
        {
            get
            {
                double geometry = 0.0;
                switch (PipeShape)
                {
                    case PipeShape.NONE:
                        break;
                    case PipeShape.IRREGULAR:
                        break;
                    case PipeShape.DUMMY:
                        break;
                    default:
                        geometry = MaxDepth;
                        break;
                }
                return geometry;
            }
            set
            {
                // The setter ignores the shape and always writes MaxDepth, so MaxDepth raises its
                // notification twice.
                MaxDepth = value;
                OnPropertyChanged("MaxDepth");
            }
        }

        /// <summary>
        /// Parameter slot 2 maps to a different field for each shape group. Any shape not listed in
        /// the switch reads 0. For example, FORCE_MAIN reads Roughness and ARCH reads MaxWidth.
        /// </summary>
        [Browsable(false)]
        public double Geometry2
        {
            get
            {
                double geometry = 0.0;
                switch (PipeShape)
                {
                    case PipeShape.FORCE_MAIN: // Parameter row 2
                        geometry = Roughness;
                        break;
                    case PipeShape.FILLED_CIRCULAR: // Parameter row 2
                        geometry = FilledDepth;
                        break;
                    case PipeShape.RECT_CLOSED: // Parameter row 2
                    case PipeShape.RECT_OPEN: // Parameter row 2
                    case PipeShape.TRAPEZOIDAL: // Parameter row 2
                    case PipeShape.MODBASKETHANDLE: // Parameter row 2
                        geometry = BottomWidth;
                        break;
                    case PipeShape.TRIANGULAR: // Parameter row 2
                    case PipeShape.POWER: // Parameter row 2
                    case PipeShape.RECT_TRIANGULAR: // Parameter row 2
                    case PipeShape.RECT_ROUND: // Parameter row 2
                    case PipeShape.PARABOLIC: // Parameter row 2
                        geometry = TopWidth;
                        break;
                    case PipeShape.HORIZ_ELLIPSE: // Parameter row 2
                    case PipeShape.VERT_ELLIPSE: // Parameter row 2
                    case PipeShape.ARCH: // Parameter row 2
                        geometry = MaxWidth;
                        break;
                }
                return geometry;
            }
            set
            {
                // The setter does not look at the shape; it writes the value into all five
                // candidate fields so the field the current shape reads holds it. For example,
                // setting 2.5 on a RECT_OPEN section makes BottomWidth 2.5, and also sets
                // Roughness, FilledDepth, TopWidth and MaxWidth to 2.5. Each assignment raises its
                // own SetModified call and two notifications.
                Roughness = value;
                OnPropertyChanged("Roughness");
                FilledDepth = value;
                OnPropertyChanged("FilledDepth");
                BottomWidth = value;
                OnPropertyChanged("BottomWidth");
                TopWidth = value;
                OnPropertyChanged("TopWidth");
                MaxWidth = value;
                OnPropertyChanged("MaxWidth");
            }
        }

        /// <summary>
        /// Parameter slot 3 maps to a field chosen by shape. TRAPEZOIDAL and every unlisted shape
        /// fall through to LeftSlope.
        /// </summary>
        [Browsable(false)]
        public double Geometry3
        {
            get
            {
                double geometry = 0.0;
                switch (PipeShape)
                {
                    case PipeShape.TRAPEZOIDAL: // Parameter row 3
                        geometry = LeftSlope;
                        break;
                    case PipeShape.POWER: // Parameter row 3
                        geometry = Exponent;
                        break;
                    case PipeShape.RECT_TRIANGULAR:
                        geometry = TriangleHeight;
                        break;
                    case PipeShape.RECT_ROUND:
                        geometry = BottomRadius;
                        break;
                    case PipeShape.MODBASKETHANDLE:
                        geometry = TopRadius;
                        break;
                    default:
                        geometry = LeftSlope;
                        break;
                }
                return geometry;
            }
            set
            {
                // Like Geometry2, this writes all five fields that slot 3 can map to, whatever the
                // current shape is.
                LeftSlope = value;
                OnPropertyChanged("LeftSlope");
                Exponent = value;
                OnPropertyChanged("Exponent");
                TriangleHeight = value;
                OnPropertyChanged("TriangleHeight");
                BottomRadius = value;
                OnPropertyChanged("BottomRadius");
                TopRadius = value;
                OnPropertyChanged("TopRadius");
            }
        }

        [Browsable(false)]
        public double Geometry4
        {
            // Both branches return RightSlope, so slot 4 is RightSlope for every shape.
            get
            {
                double geometry = 0.0;
                switch (PipeShape)
                {
                    case PipeShape.TRAPEZOIDAL: // Parameter row 4
                        geometry = RightSlope;
                        break;
                    default:
                        geometry = RightSlope;
                        break;
                }
                return geometry;
            }
            set
            {
                RightSlope = value;
                OnPropertyChanged("RightSlope");
            }
        }
        #endregion
        #endregion

        #region XMLIgnoredProperty

        /// <summary>
        ///   Gets or sets the parent Conduit object.
        /// </summary>
        [Browsable(false)]
        public Conduit ParentConduit { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        ///   Clone this object instance.
        /// </summary>
        /// <returns></returns>
        public override VALRENOObject Clone()
        {
            // State is saved here and restored last, so whatever the cloning steps do to this
            // object's State does not persist. The fields are read rather than the properties, so
            // a reference that was never resolved stays null here.
            State currentState = State;
            Transect transect = _transect;
            ShapeCurve shapeCurve = _shapeCurve;

            // Clearing the caches means base.Clone sees no transect or shape-curve object on this
            // instance.
            _transect = null;
            _shapeCurve = null;
            CrossSection crossSection = (CrossSection)base.Clone();

            // The originals are restored on this object, and assigned to the clone through its
            // setters, which also set the clone's Guid and record a modification on it.
            _transect = transect;
            if (transect != null)
                crossSection.Transect = transect;
            _shapeCurve = shapeCurve;
            if (shapeCurve != null)
                crossSection.ShapeCurve = shapeCurve;
            State = currentState;

            return crossSection;
        }

        /// <summary>
        /// Gets the propertyname/browserable dictionary.
        /// Default: key = property name, value = PropertyBrowsable
        /// </summary>
        /// <returns>Dictionary&lt;System.String,System.Boolean&gt;.</returns>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            // This maps each shape-dependent property name to whether it is shown for the current
            // shape. NONE hides every entry.
            Dictionary<string, bool> propertiesAndBrowsables = new Dictionary<string, bool>();

            bool isIrregular = (PipeShape == PipeShape.IRREGULAR);
            // IRREGULAR and DUMMY hide Barrels, Dimensions and MaxDepth. IRREGULAR shows Transect
            // instead, and DUMMY shows none of the listed properties.
            bool isVariableCount = (isIrregular || PipeShape == PipeShape.DUMMY);
            bool isTrapezoidal = (PipeShape == PipeShape.TRAPEZOIDAL);
            bool isModeBasekethandle = (PipeShape == PipeShape.MODBASKETHANDLE);
            bool isCustomSurvey = (PipeShape == PipeShape.POWER);

            bool isShapeNone = (PipeShape == PipeShape.NONE);
            //This attribute must be declared this way.
            propertiesAndBrowsables.Add(GetPropertyName(() => Barrels), !isShapeNone && !isVariableCount);
            propertiesAndBrowsables.Add(GetPropertyName(() => Dimensions), !isShapeNone && !isVariableCount);
            propertiesAndBrowsables.Add(GetPropertyName(() => MaxDepth), !isShapeNone && !isVariableCount);
            propertiesAndBrowsables.Add(GetPropertyName(() => Roughness), !isShapeNone && (PipeShape == PipeShape.FORCE_MAIN));
            propertiesAndBrowsables.Add(GetPropertyName(() => FilledDepth), !isShapeNone && (PipeShape == PipeShape.FILLED_CIRCULAR));
            propertiesAndBrowsables.Add(GetPropertyName(() => MaxWidth), !isShapeNone && ((PipeShape == PipeShape.HORIZ_ELLIPSE) || (PipeShape == PipeShape.VERT_ELLIPSE) || (PipeShape == PipeShape.ARCH)));

            // The | operator binds tighter than &&, so this reads as !isShapeNone && ((TRIANGULAR
            // or PARABOLIC) | POWER). TopWidth is therefore shown for TRIANGULAR, PARABOLIC and
            // POWER.
            propertiesAndBrowsables.Add(
                GetPropertyName(() => TopWidth),
                !isShapeNone && ((PipeShape == PipeShape.TRIANGULAR) || (PipeShape == PipeShape.PARABOLIC)) | isCustomSurvey);

            // By the same precedence, BottomWidth is shown for RECT_CLOSED, RECT_OPEN, TRAPEZOIDAL
            // and MODBASKETHANDLE. For example, TRAPEZOIDAL also shows LeftSlope and RightSlope,
            // which are listed next.
            propertiesAndBrowsables.Add(
                GetPropertyName(() => BottomWidth),
                !isShapeNone && ((PipeShape == PipeShape.RECT_CLOSED) || (PipeShape == PipeShape.RECT_OPEN)) | isTrapezoidal | isModeBasekethandle);
            propertiesAndBrowsables.Add(GetPropertyName(() => LeftSlope), !isShapeNone & isTrapezoidal);
            propertiesAndBrowsables.Add(GetPropertyName(() => RightSlope), !isShapeNone & isTrapezoidal);

            propertiesAndBrowsables.Add(GetPropertyName(() => Exponent), !isShapeNone & isCustomSurvey);
            propertiesAndBrowsables.Add(
                GetPropertyName(() => TriangleHeight),
                !isShapeNone && (PipeShape == PipeShape.RECT_TRIANGULAR));

            propertiesAndBrowsables.Add(GetPropertyName(() => TopRadius), !isShapeNone & isModeBasekethandle);
            propertiesAndBrowsables.Add(GetPropertyName(() => BottomRadius), !isShapeNone && (PipeShape == PipeShape.RECT_ROUND));

            propertiesAndBrowsables.Add(GetPropertyName(() => Transect), !isShapeNone & isIrregular);
            // The shape curve is offered only for CUSTOM, which also keeps Barrels and MaxDepth
            // visible.
            propertiesAndBrowsables.Add(GetPropertyName(() => ShapeCurve), !isShapeNone && (PipeShape == PipeShape.CUSTOM));
            return propertiesAndBrowsables;
        }

        public override string ToString()
        {
            // The list and combo text for a cross section is the converted display text of its
            // shape.
            return ResourceEnumConverter.ConvertToString(_pipeShape);
        }

        #endregion

        /// <summary>
        /// Tokens are read from index 1 onward, so token 0 is never read. The shape comes first,
        /// and the token layout after it depends on that shape: CUSTOM takes depth then a curve
        /// name, IRREGULAR takes a transect name then a depth, and other shapes take two numbers.
        /// Slots 3 and 4 and an optional barrel count follow. For example, X rect_open 1.5 3 0 0 2
        /// gives RECT_OPEN (matched case-insensitively), MaxDepth 1.5, BottomWidth 3, both slopes 0
        /// and Barrels 2, since the length 7 exceeds index 6.
        /// </summary>
        public void PopulateProperties(string[] parameters, ScenarioSWMM scenario)
        {
            int index = 1;
            try
            {
                PipeShape = (PipeShape)Enum.Parse(typeof(PipeShape), parameters[index++], true);
                if (PipeShape == PipeShape.CUSTOM)
                {
                    Geometry1 = Convert.ToDouble(parameters[index++]);
                    // The curve is looked up by name in the scenario, or created if it is absent,
                    // then cast. The as-cast leaves ShapeCurve null if the returned object is not
                    // a ShapeCurve.
                    ShapeCurve = BaseCurve.GetOrCreate(parameters[index++], typeof(ShapeCurve), scenario) as ShapeCurve;
                }
                else if (PipeShape == PipeShape.IRREGULAR)
                {
                    Transect = Transect.GetOrCreate(parameters[index++], scenario);
                    // For IRREGULAR this sets MaxDepth, although Geometry1 reads back 0 for that
                    // shape.
                    Geometry1 = Convert.ToDouble(parameters[index++]);
                }
                else
                {
                    Geometry1 = Convert.ToDouble(parameters[index++]);
                    Geometry2 = Convert.ToDouble(parameters[index++]);
                }
                Geometry3 = Convert.ToDouble(parameters[index++]);
                Geometry4 = Convert.ToDouble(parameters[index++]);
                // The barrel count is optional: when the array ends after slot 4, Barrels keeps
                // its current value.
                if (parameters.Length > index)
                    Barrels = Convert.ToInt32(parameters[index++]);
            }
            catch (Exception e)
            {
                // Any failure, such as a missing token, an unknown shape or a bad number, is
                // logged at debug level and ends parsing. Properties set before the failure keep
                // their new values.
                ThirdParty.Logger.Logger.Log.Debug(e);
            }
        }

        /// <summary>
        /// This is a static counterpart to GetPropertiesAndBrowsables that returns only the
        /// applicable geometry property names, in a fixed order. Barrels, Dimensions, Transect and
        /// ShapeCurve are never included. For example, TRAPEZOIDAL yields MaxDepth, BottomWidth,
        /// LeftSlope and RightSlope.
        /// </summary>
        public static List<string> GetPropertiesByPipeShape(PipeShape pipeShape)
        {
            List<string> result = new List<string>();
            // DUMMY is grouped with IRREGULAR here, so both omit MaxDepth.
            bool isIrregular = (pipeShape == PipeShape.IRREGULAR) || (pipeShape == PipeShape.DUMMY);
            bool isTrapezoidal = (pipeShape == PipeShape.TRAPEZOIDAL);
            bool isModeBasekethandle = (pipeShape == PipeShape.MODBASKETHANDLE);
            bool isCustomSurvey = pipeShape == PipeShape.POWER;

            // The instance exists only so the lambda expressions below have an object to refer to;
            // its values are not read by this method.
            var crossSection = new CrossSection();

            if (!isIrregular)
            {
                result.Add(GetPropertyName(() => crossSection.MaxDepth));
            }
            if(pipeShape == PipeShape.FORCE_MAIN)
            {
                result.Add(GetPropertyName(() => crossSection.Roughness));
            }
            if(pipeShape == PipeShape.FILLED_CIRCULAR)
            {
                result.Add(GetPropertyName(() => crossSection.FilledDepth));
            }
            if((pipeShape == PipeShape.HORIZ_ELLIPSE) || (pipeShape == PipeShape.VERT_ELLIPSE) || (pipeShape == PipeShape.ARCH))
            {
                result.Add(GetPropertyName(() => crossSection.MaxWidth));
            }
            if(((pipeShape == PipeShape.TRIANGULAR) || (pipeShape == PipeShape.PARABOLIC)) || isCustomSurvey)
            {
                result.Add(GetPropertyName(() => crossSection.TopWidth));
            }
            if(((pipeShape == PipeShape.RECT_CLOSED) || (pipeShape == PipeShape.RECT_OPEN)) || isTrapezoidal || isModeBasekethandle)
            {
                result.Add(GetPropertyName(() => crossSection.BottomWidth));
            }
            if(isTrapezoidal)
            {
                result.Add(GetPropertyName(() => crossSection.LeftSlope));
                result.Add(GetPropertyName(() => crossSection.RightSlope));
            }
            if(isCustomSurvey)
            {
                result.Add(GetPropertyName(() => crossSection.Exponent));
            }
            if(pipeShape == PipeShape.RECT_TRIANGULAR)
            {
                result.Add(GetPropertyName(() => crossSection.TriangleHeight));
            }
            if(isModeBasekethandle)
            {
                result.Add(GetPropertyName(() => crossSection.TopRadius));
            }
            if(pipeShape == PipeShape.RECT_ROUND)
            {
                result.Add(GetPropertyName(() => crossSection.BottomRadius));
            }
            // NONE and IRREGULAR give an empty list. A shape with no other matching condition,
            // such as CUSTOM, gives only MaxDepth.
            return result;
        }
    }
}
