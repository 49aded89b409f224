/*
 * Node is a serializable SWMM hydraulic node that is edited through a property grid and tied to a
 * GIS point feature. Each property setter works in the same order: it calls SetModified with the
 * old and new values, assigns the field, and then raises OnPropertyChanged. The X and Y getters
 * read from the point geometry, and their setters write the new value back to the stored GIS
 * feature. The Populate methods take an input line already split into tokens and fill coordinates,
 * treatment and inflows. The class also limits which glyphs it may link to, copies scenario
 * defaults by property name, and reports whether the node is isolated.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO.Common.Metadata;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Support;
using VO3.BusinessObjects.SWMM.Hydrology;
using VO3.BusinessObjects.SWMM.Quality;
using ThirdParty.Logger;

#endregion

namespace VO3.BusinessObjects.SWMM.Hydraulics.Nodes
{
    /// <summary>
    /// Only fields marked DataMember are serialized. The two delineation fields are not, so
    /// delineation points are saved and restored through the DelineationPoints property, which
    /// carries its own DataMember attribute.
    /// </summary>
    [DataContract]
    [GlyphGroup(GlyphGroupType.Nodes)]
    public class Node : Glyph
    {
        #region Fields

        [DataMember] private string _tag;
        /// <summary>
        /// This field is created on the first read of Inflows, so it can be null until then. Read
        /// it through the property rather than directly.
        /// </summary>
        [DataMember] private Inflows _inflows;
        [DataMember] private double _invertEl;
        [DataMember] private ObservableCollection<TreatmentEntry> _treatment;
        [DataMember] private SewageType _systemType;
        [DataMember] private double _x;
        [DataMember] private double _y;
        [DataMember] private double _groundLevel;
        [DataMember] private Int32 _inlet;
        /// <summary>
        /// The sag flag is stored as an integer, not a bool, and its setter compares it as an
        /// integer.
        /// </summary>
        [DataMember] private Int32 _isSag;
        [DataMember] private bool _delineate;
        /// <summary>
        /// This field is nullable, but the constructor sets it to 0. Null and 0 count as different
        /// values in the ResultOffset setter.
        /// </summary>
        [DataMember] private decimal? _resultOffset;
        [DataMember] private string _floodAnalysisResult;
        [DataMember] private double _floodAnalysisDepth;
        [DataMember] private string _floodAnalysisPipeLevel;
        [DataMember] private decimal? _floodPlainDepth;
        /// <summary>
        /// Two forms of the same delineation. When _delineationIPoints is set, the
        /// DelineationPoints getter builds its result from it and ignores this field.
        /// </summary>
        private ObservableCollection<GenericPoint> _delineationPoints;
        private ObservableCollection<IPoint> _delineationIPoints;

        #endregion

        public Node()
        {
            // A new node starts with an offset of 0 rather than null. DataContractSerializer does
            // not run constructors when it deserializes, so a restored node keeps its serialized
            // offset instead.
            _resultOffset = 0;
        }

        #region Properties

        #region General

        /// <summary>
        /// Identification Tag of the node
        /// NODE NodeName (Conduit1)
        /// </summary>
        [Category("General")]
        [DisplayName("NHYD")]
        [Description("Hydrograph Number")]
        [PropertyOrder(0)]
        [MergableProperty(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [ShowInAttributeTable]
        [RequiredImportLayer]
        public override string NHYD
        {
            get
            {
                return base.NHYD;
            }

            set
            {
                // This override only forwards to the base property and adds no tracking of its
                // own. It exists so that the grid and attribute-table attributes above apply to
                // NHYD on nodes.
                base.NHYD = value;
            }
        }

        /// <summary>
        /// Optional Tag for Junction; used to sort and group report output
        /// </summary>
        [DisplayName("Tag")]
        [Description("Optional category or classification")]
        [Category("Parameter")]
        [PropertyOrder(2)]

        public string Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                // There is no equality check here. Assigning the same tag again still calls
                // SetModified and raises a change. SetModified runs before the assignment so that
                // _tag still holds the old value.
                SetModified(this, "Tag", _tag, value);
                _tag = value;
                OnPropertyChanged("Tag");
            }
        }

        /// <summary>
        /// External inflows received at the junction.
        /// </summary>
        [DisplayName("Inflows")]
        [Description("External inflows received at the junction")]
        [Category("Parameter")]
        [PropertyOrder(3)]
        [WPGEdit]
        [ShowInAttributeTable("ToStringProperty")]
        public Inflows Inflows
        {
            get
            {
                // Lazy creation means the getter never returns null.
                if (_inflows == null)
                {
                    _inflows = new Inflows();
                }

                // The scenario is copied onto the inflows on every read, so the inflows always
                // follow the node's current scenario. If Scenario is not a ScenarioSWMM, the `as`
                // cast sets it to null.
                _inflows.Scenario = Scenario as ScenarioSWMM;

                return _inflows;
            }
            set
            {
                // SetModified is only called when a different instance is assigned. The change
                // notification below still fires for the same instance.
                if (_inflows != value)
                {
                    SetModified(this, "Inflows", _inflows, value);
                    _inflows = value;
                }
                OnPropertyChanged("Inflows");
            }
        }

        /// <summary>
        /// Pollutant treatment applied at the junction, one entry per pollutant of the scenario.
        /// </summary>
        [DisplayName("Treatment")]
        [Description("Pollutant removal supplied at the junction")]
        [Category("Parameter")]
        [PropertyOrder(4)]
        [CollectionEditor("Treatment Editor", -1)]
        public ObservableCollection<TreatmentEntry> Treatment
        {
            get
            {
                // Lazy creation means the getter never returns null.
                if (_treatment == null)
                {
                    _treatment = new ObservableCollection<TreatmentEntry>();
                }

                // Without a scenario the collection is returned unchanged. With one, every read
                // brings it in line with the scenario's pollutants, which may change the
                // collection during a plain get.
                if (Scenario != null)
                {
                    ObservableCollection<Pollutant> pollutants = (Scenario as ScenarioSWMM).Pollutants;

                    // Remove treatment entries that have no pollutant
                    foreach (TreatmentEntry entry in _treatment.ToArray())
                    {
                        if (entry.Pollutant == null)
                        {
                            _treatment.Remove(entry);
                        }
                    }

                    // Add new if any pollutant defined
                    foreach (Pollutant pollutant in pollutants)
                    {
                        bool found = false;

                        foreach (TreatmentEntry entry in _treatment)
                        {
                            // Entries are matched with ==. The loop keeps going after a match,
                            // which only costs time.
                            if (entry.Pollutant == pollutant)
                            {
                                found = true;
                            }
                        }

                        if (!found)
                        {
                            _treatment.Add(new TreatmentEntry(pollutant, string.Empty));
                        }
                    }
                }

                return _treatment;
            }
            set
            {
                // There is no equality check, so any assignment is recorded and raises a change. A
                // null assigned here is replaced by a new empty collection on the next read.
                SetModified(this, "Treatment", _treatment, value);
                _treatment = value;
                OnPropertyChanged("Treatment");
            }
        }

        /// <summary>
        /// Invert elevation of the junction's invert
        /// </summary>
        /// <value>As double</value>
        [DisplayName("Invert El.")]
        [Description("Elevation of node's invert")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 1000000.0, 0)]
        [PropertyOrder(5)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double InvertEl
        {
            get
            {
                return _invertEl;
            }
            set
            {
                // The comparison is an exact double comparison against the current value. An equal
                // value returns without calling SetModified or raising a change.
                if (InvertEl == value)
                {
                    return;
                }

                SetModified(this, "InvertEl", _invertEl, value);
                _invertEl = value;
                OnPropertyChanged("InvertEl");
            }
        }

        /// <summary>
        /// Junction system type.
        /// </summary>
        [DisplayName("System Type")]
        [Description("Specifies the junction's system type, whether it belongs in the overland, storm, or sanitary system.")]
        [Category("GIS Attributes")]
        [PropertyOrder(50)]
        [ShowInAttributeTable]
        [RequiredImportLayer]
        public SewageType SystemType
        {
            get
            {
                return _systemType;
            }
            set
            {
                if (_systemType == value)
                {
                    return;
                }

                // This setter uses the two-argument SetModified form, passing only the old and new
                // values. Tag, Inflows, Treatment, InvertEl, X and Y pass the owner and property
                // name as well.
                SetModified(_systemType, value);
                _systemType = value;
                OnPropertyChanged("SystemType");
            }
        }

        /// <summary>
        /// The X position of the junction.
        /// </summary>
        [Description("The X co-ordinate of the junction.")]
        [Category("GIS Attributes")]
        [PropertyOrder(51)]
        [ShowInAttributeTable]
        public double X
        {
            get
            {
                // When the node has point geometry, the geometry is the source of truth. The
                // cached _x is refreshed from it on every read and is returned unchanged only when
                // there is no point geometry.
                if (Geometry is IPoint)
                {
                    _x = (Geometry as IPoint).X;
                }

                return _x;
            }
            set
            {
                // The comparison reads through the getter, so _x has just been refreshed from the
                // geometry. Setting the geometry's current X is a no-op, and the old value that
                // SetModified receives below is the geometry's X before the edit.
                if (X == value)
                {
                    return;
                }

                // Update GIS if GIS map is available
                try
                {
                    // The GIS write happens only when the scenario has a map and a feature is
                    // found for this node. Otherwise only the in-memory value changes below.
                    if (Scenario != null && Scenario.GISMap != null)
                    {
                        // Find feature
                        IFeature feature = Scenario.GISMap.GetFeature(this);
                        if (feature != null && Geometry is IPoint)
                        {
                            if ((Geometry as IPoint).X != value)
                            {
                                (Geometry as IPoint).X = value;
                                // The edited point is assigned back to the feature's Shape before
                                // storing, so the stored feature picks up the new coordinate.
                                feature.Shape = Geometry;

                                // If the first Store throws, it is tried once more. If the second
                                // attempt also fails, the outer catch swallows the error.
                                try
                                {
                                    feature.Store();
                                }
                                catch
                                {
                                    feature.Store();
                                }

                                // After a successful store, the local layer for this node type is
                                // refreshed so the moved point is redrawn.
                                Scenario.GISMap.RefreshLocalLayerByType(GetType());
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // This runs whether or not the GIS update succeeded or was attempted, because GIS
                // exceptions are swallowed above.
                SetModified(this, "X", _x, value);
                _x = value;
                OnPropertyChanged("X");
            }
        }

        /// <summary>
        /// The Y position of the junction.
        /// </summary>
        [Description("The Y co-ordinate of the junction.")]
        [Category("GIS Attributes")]
        [PropertyOrder(52)]
        [ShowInAttributeTable]
        public double Y
        {
            get
            {
                // Like X, the point geometry is the source of truth when present, and _y is
                // refreshed on every read.
                if (Geometry is IPoint)
                {
                    _y = (Geometry as IPoint).Y;
                }

                return _y;
            }
            set
            {
                // The getter refreshed _y from the geometry, so setting the current geometry Y
                // does nothing.
                if (Y == value)
                {
                    return;
                }

                // Update GIS if GIS map is available
                try
                {
                    if (Scenario != null && Scenario.GISMap != null)
                    {
                        // Find feature
                        IFeature feature = Scenario.GISMap.GetFeature(this);
                        if (feature != null && Geometry is IPoint)
                        {
                            if ((Geometry as IPoint).Y != value)
                            {
                                (Geometry as IPoint).Y = value;
                                // The point is assigned back as the feature shape and stored, with
                                // one retry if Store fails. Unlike X, no layer refresh follows.
                                feature.Shape = Geometry;

                                try
                                {
                                    feature.Store();
                                }
                                catch
                                {
                                    feature.Store();
                                }
                            }
                        }
                    }
                }
                catch(Exception)
                {
                }

                // This is reached even when the GIS write failed, because the outer catch swallows
                // every exception.
                SetModified(this, "Y", _y, value);
                _y = value;
                OnPropertyChanged("Y");
            }
        }

        /// <summary>
        /// The ground level of the node.
        /// </summary>
        [DisplayName("Ground Level")]
        [Description("The elevation for the ground level.")]
        [PropertyOrder(53)]
        [Category("GIS Attributes")]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double? GroundLevel
        {
            get
            {
                // The getter always returns a value, never null, because the backing field is a
                // plain double.
                return _groundLevel;
            }
            set
            {
                // Null is stored as 0. Clearing the ground level therefore records a change to 0.
                // There is no equality check, so every assignment is recorded.
                SetModified(_groundLevel, value == null ? 0 : value.Value);
                _groundLevel = value == null ? 0 : value.Value;
                OnPropertyChanged("GroundLevel");
            }
        }

        /// <summary>
        /// The number of inlets at the node.
        /// </summary>
        [DisplayName("# of Inlets")]
        [Description("The number of inlets (catchbasin) assigned to the junction.")]
        [PropertyOrder(55)]
        [Category("GIS Attributes")]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public Int32 Inlet
        {
            get
            {
                return _inlet;
            }
            set
            {
                // Setting the same inlet count returns early without recording a change.
                if (_inlet == value)
                {
                    return;
                }

                SetModified(_inlet, value);
                _inlet = value;
                OnPropertyChanged("Inlet");
            }
        }

        /// <summary>
        /// Whether the node is laid upon a sag area.
        /// </summary>
        [Description("If the junction is laid upon a sag area.")]
        [PropertyOrder(56)]
        [Category("GIS Attributes")]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public Int32 IsSag
        {
            get
            {
                return _isSag;
            }
            set
            {
                // Equal values return early. Any integer is accepted, not just 0 or 1.
                if (_isSag == value)
                {
                    return;
                }

                SetModified(_isSag, value);
                _isSag = value;
                OnPropertyChanged("IsSag");
            }
        }

        /// <summary>
        /// Whether to delineate the node.
        /// </summary>
        [Description("Whether to delineate this junction or not.")]
        [PropertyOrder(58)]
        [Category("GIS Attributes")]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public bool Delineate
        {
            get
            {
                return _delineate;
            }
            set
            {
                // Equal values return early, so toggling to the current state records nothing.
                if (_delineate == value)
                {
                    return;
                }

                SetModified(_delineate, value);
                _delineate = value;
                OnPropertyChanged("Delineate");
            }
        }

        #endregion

        #region Results

        /// <summary>
        /// The offset for the node ground or invert elevation in flood analysis.
        /// </summary>
        [Category("Results")]
        [DisplayName("Flood Analysis Depth Offset")]
        [Description("The offset from the invert elevation for flood analysis.")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [PropertyOrder(81)]
        [ShowInAttributeTable]
        public decimal? ResultOffset
        {
            get
            {
                return _resultOffset;
            }
            set
            {
                // Nullable decimal equality treats null == null as true and null == 0 as false.
                // Clearing an offset of 0 to null is recorded as a change.
                if (_resultOffset == value)
                {
                    return;
                }

                SetModified(_resultOffset, value);
                _resultOffset = value;
                OnPropertyChanged("ResultOffset");
            }
        }

        /// <summary>
        /// The flood analysis result.
        /// </summary>
        [Category("Results")]
        [DisplayName("Flood Analysis Result")]
        [Description("The flow analysis result.")]
        [PropertyOrder(82)]
        [ReadOnly(true)]
        [ShowInAttributeTable]
        public string FloodAnalysisResult
        {
            get
            {
                return _floodAnalysisResult;
            }
            set
            {
                // String == compares by value, ordinally, so an identical result string is
                // ignored.
                if (_floodAnalysisResult == value)
                {
                    return;
                }

                SetModified(_floodAnalysisResult, value);
                _floodAnalysisResult = value;
                OnPropertyChanged("FloodAnalysisResult");
            }
        }

        /// <summary>
        /// The result for flood analysis depth.
        /// </summary>
        [Category("Results")]
        [DisplayName("Flood Analysis Depth")]
        [Description("The flow analysis depth result.")]
        [PropertyOrder(83)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [ReadOnly(true)]
        [ShowInAttributeTable]
        public double FloodAnalysisDepth
        {
            get
            {
                return _floodAnalysisDepth;
            }
            set
            {
                // Exact double comparison. NaN never equals itself, so assigning NaN is always
                // recorded even when the field already holds NaN.
                if (_floodAnalysisDepth == value)
                {
                    return;
                }

                SetModified(_floodAnalysisDepth, value);
                _floodAnalysisDepth = value;
                OnPropertyChanged("FloodAnalysisDepth");
            }
        }

        /// <summary>
        /// The result for flood analysis pipe level.
        /// </summary>
        [Category("Results")]
        [DisplayName("Flood Analysis Pipe Level")]
        [Description("The flow analysis pipe level result.")]
        [PropertyOrder(84)]
        [ReadOnly(true)]
        [ShowInAttributeTable]
        public string FloodAnalysisPipeLevel
        {
            get
            {
                return _floodAnalysisPipeLevel;
            }
            set
            {
                // Value comparison of strings. A null and an empty string count as different.
                if (_floodAnalysisPipeLevel == value)
                {
                    return;
                }

                SetModified(_floodAnalysisPipeLevel, value);
                _floodAnalysisPipeLevel = value;
                OnPropertyChanged("FloodAnalysisPipeLevel");
            }
        }

        /// <summary>
        /// The result for flood plain depth.
        /// </summary>
        [Category("Results")]
        [DisplayName("Flood Plain Depth")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [Description("The flood plain depth result.")]
        [PropertyOrder(84)]
        [ReadOnly(true)]
        [ShowInAttributeTable]
        public decimal? FloodPlainDepth
        {
            get
            {
                return _floodPlainDepth;
            }
            set
            {
                // Nullable comparison. Null and 0 count as different depths.
                if (_floodPlainDepth == value)
                {
                    return;
                }

                SetModified(_floodPlainDepth, value);
                _floodPlainDepth = value;
                OnPropertyChanged("FloodPlainDepth");
            }
        }

        /// <summary>
        /// Because this property carries DataMember, serialization goes through this getter and
        /// setter rather than the private fields.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public virtual ObservableCollection<GenericPoint> DelineationPoints
        {
            get
            {
                if (_delineationPoints == null)
                {
                    _delineationPoints = new ObservableCollection<GenericPoint>();
                }

                // When IPoints exist, a new collection is built from them using the ArcLayer of
                // this node's local layer. This needs Scenario and its GIS map to be present.
                // Items added to that returned collection are not kept.
                if (_delineationIPoints != null)
                {
                    return GISFunctions.CreatePointCollectionFromIPoints(_delineationIPoints,
                                                                         Scenario.GISMap.GetLocalLayer(this).ArcLayer);
                }

                return _delineationPoints;
            }
            set
            {
                // A non-null value is also converted to IPoints with ShapeTypes.Unknown, and those
                // then take precedence in the getter. Setting null leaves the previous IPoints in
                // place, so the getter keeps returning them.
                _delineationPoints = value;
                if (value != null)
                {
                    _delineationIPoints = GISFunctions.CreateIPointsFromPointCollection(value, ShapeTypes.Unknown);
                }
            }
        }

        [Browsable(false)]
        public ObservableCollection<IPoint> DelineationIPoints
        {
            get
            {
                // Without stored IPoints, a new empty collection is returned and not stored, so
                // adding to it has no effect on the node.
                if (_delineationIPoints != null)
                {
                    return _delineationIPoints;
                }

                return new ObservableCollection<IPoint>();
            }
            set
            {
                // The collection is replaced, not merged. Each point is cloned through IClone, so
                // later edits to the caller's points do not reach this node. A null value throws
                // in the foreach.
                _delineationIPoints = new ObservableCollection<IPoint>();
                foreach (IPoint point in value)
                {
                    _delineationIPoints.Add((point as ESRI.ArcGIS.esriSystem.IClone).Clone() as IPoint);
                }
            }
        }
        #endregion
        #endregion

        #region Links

        //validates the node to accept a shapeless glyph as a child
        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            // Only links may be children of a node.
            return childGlyph is Link;
        }

        //validates the node to accept a glyph as a parent
        protected override bool ValidateParentLink(Glyph parentGlyph)
        {
            // A node accepts links, subcatchments, catch basins and delineation nodes as parents.
            // Any other glyph type is rejected.
            return parentGlyph is Link || parentGlyph is Subcatchment || parentGlyph is CatchBasin ||
                   parentGlyph is DelineationNode;
        }
        #endregion

        public override void ApplyDefaultValue()
        {
            // Without a scenario no defaults are applied and the node is left unchanged.
            if (Scenario != null)
            {
                // DeclaredOnly limits the copy to the public instance properties declared directly
                // on DefaultNodesLinksValues, not inherited ones.
                PropertyInfo[] propertyInfos = typeof(DefaultNodesLinksValues).GetProperties(BindingFlags.DeclaredOnly |
                                                                                              BindingFlags.Public |
                                                                                              BindingFlags.Instance);

                foreach (PropertyInfo info in propertyInfos)
                {
                    // Each default is copied by name. A property on DefaultNodesLinksValues is
                    // matched to the node property with the same name and given the scenario's
                    // stored default.
                    SetPropertyValue(info.Name,
                                     (Scenario as ScenarioSWMM).DefaultValues.DefaultNodesLinksValues.
                                     GetPropertyValue(info.Name));
                }
            }
        }

        public override void PopulateCoordinates(string[] parameters)
        {
            try
            {
                X = Convert.ToDouble(parameters[1]);
                Y = Convert.ToDouble(parameters[2]);

                // With GIS, the geometry is replaced by a new point built from X and Y. This
                // happens after the setters, so the new point reflects the values just set.
                if (Scenario.HasGIS)
                {
                    Geometry = new PointClass {X = X, Y = Y};
                }
            }
            catch (Exception e)
            {
                // A short token list or an unparsable number is logged at debug level. Assignments
                // made before the failure stay in place.
                Logger.Log.Debug(e);
            }
        }

        /// <summary>
        /// TREATMENT
        /// Global:   J1    TSS	C = 25 * (food_fraq + roa_fraq + road_fraq)
        /// </summary>
        public void PopulateTreatment(string[] parameters)
        {
            try
            {
                // Index 1 names the pollutant, which is looked up in the scenario or created there
                // if it does not exist.
                Pollutant pollutant = BaseQuality.GetOrCreate(parameters[1], typeof (Pollutant),
                                                              Scenario as ScenarioSWMM) as Pollutant;

                string treatmentFunction = string.Empty;

                // Every token from index 2 onward is joined with a trailing space. Example: ["J1",
                // "TSS", "C", "=", "25"] gives the function "C = 25 " with a space at the end.
                for (int i = 2; i < parameters.Length; i++)
                {
                    treatmentFunction += parameters[i] + " ";
                }

                // Reading Treatment first brings the list in line with the scenario's pollutants.
                // An entry for this pollutant therefore usually exists already and is replaced in
                // place rather than appended.
                ObservableCollection<TreatmentEntry> treatment = Treatment;
                TreatmentEntry existing = treatment.FirstOrDefault(entry => entry.Pollutant == pollutant);

                if (existing != null)
                {
                    // Assigning by index keeps the entry's position in the list and raises a
                    // Replace notification instead of a Remove followed by an Add.
                    treatment[treatment.IndexOf(existing)] = new TreatmentEntry(pollutant, treatmentFunction);
                }
                else
                {
                    treatment.Add(new TreatmentEntry(pollutant, treatmentFunction));
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
        }

        /// <summary>
        /// INFLOWS
        /// DC      J1       FLOW      TIME1     1.0       1.0       2	   2       pat1
        /// </summary>
        public void PopulateDirectInflow(string[] parameters)
        {
            try
            {
                // The token "FLOW", in any case, means the inflow is flow and sets DirectPollutant
                // to null. Any other token is treated as a pollutant name and looked up or
                // created.
                Inflows.DirectPollutant = parameters[1].ToUpper() == "FLOW"
                                              ? null
                                              : BaseQuality.GetOrCreate(parameters[1], typeof (Pollutant),
                                                                        Scenario as ScenarioSWMM) as Pollutant;
                // An empty token, or one made only of double quotes, means there is no time
                // series. Otherwise the series is looked up or created by name.
                Inflows.TimeSeries = !string.IsNullOrEmpty(parameters[2].Trim("\"".ToCharArray()))
                                         ? TimeSeries.GetOrCreate(parameters[2], Scenario as ScenarioSWMM)
                                         : null;

                // Tokens from index 3 on are optional and are applied only when present, so a
                // short line leaves the remaining Inflows values as they were. Example: ["J1",
                // "TSS", "TS1", "MASS", "1.0", "2.0"] sets the pollutant TSS, series TS1, type
                // MASS, conversion factor 1.0 and scale factor 2.0. Baseline and its pattern are
                // left unchanged.
                if (parameters.Length > 3)
                {
                    // Only "MASS", in any case, selects MASS. Every other token, including an
                    // unknown one, selects CONCEN.
                    Inflows.InflowType = parameters[3].ToUpper() == "MASS" ? SWMM.InflowType.MASS : SWMM.InflowType.CONCEN;
                }

                if (parameters.Length > 4)
                {
                    Inflows.ConversionFactor = Convert.ToDouble(parameters[4]);
                }

                if (parameters.Length > 5)
                {
                    Inflows.ScaleFactor = Convert.ToDouble(parameters[5]);
                }

                if (parameters.Length > 6)
                {
                    Inflows.Baseline = Convert.ToDouble(parameters[6]);
                }

                if (parameters.Length > 7)
                {
                    Inflows.BaselinePattern = TimePattern.GetOrCreate(parameters[7], Scenario as ScenarioSWMM);
                }
            }
            catch (Exception e)
            {
                // A parse failure stops processing at that token. Values already assigned stay,
                // and the error is logged at debug level.
                Logger.Log.Debug(e);
            }
        }


        /// <summary>
        /// DW              CO              1.0       1       2       3       4  
        /// DW              TSS             1.02      321     334     345     123  
        /// </summary> 
        public void PopulateDryWeatherInflow(string[] parameters)
        {
            try
            {
                // Each call overwrites DryWeatherPollutant, so the last dry-weather line read for
                // a node decides which pollutant the stored values belong to.
                Inflows.DryWeatherPollutant = parameters[1].ToUpper() == "FLOW"
                                                  ? null
                                                  : BaseQuality.GetOrCreate(parameters[1], typeof (Pollutant),
                                                                            Scenario as ScenarioSWMM) as Pollutant;

                // Index 2 goes to the flow average when the line is for FLOW and to the pollutant
                // average otherwise. Example: ["J1", "FLOW", "1.0", "P1"] sets FlowAverageValue to
                // 1.0 and TimePattern1 to P1.
                if (Inflows.DryWeatherPollutant == null)
                {
                    Inflows.FlowAverageValue = Convert.ToDouble(parameters[2]);
                }
                else
                {
                    Inflows.PollutantAverageValue = Convert.ToDouble(parameters[2]);
                }

                // Indexes 3 to 6 fill pattern slots 1 to 4. A missing, empty or quotes-only token
                // skips its slot and leaves any earlier pattern in place. Quotes are trimmed
                // before the name is looked up.
                if (parameters.Length > 3 && !string.IsNullOrEmpty(parameters[3].Trim("\"".ToCharArray())))
                {
                    Inflows.TimePattern1 = TimePattern.GetOrCreate(parameters[3].Trim("\"".ToCharArray()),
                                                                   Scenario as ScenarioSWMM);
                }

                if (parameters.Length > 4 && !string.IsNullOrEmpty(parameters[4].Trim("\"".ToCharArray())))
                {
                    Inflows.TimePattern2 = TimePattern.GetOrCreate(parameters[4].Trim("\"".ToCharArray()),
                                                                   Scenario as ScenarioSWMM);
                }

                if (parameters.Length > 5 && !string.IsNullOrEmpty(parameters[5].Trim("\"".ToCharArray())))
                {
                    Inflows.TimePattern3 = TimePattern.GetOrCreate(parameters[5].Trim("\"".ToCharArray()),
                                                                   Scenario as ScenarioSWMM);
                }

                if (parameters.Length > 6 && !string.IsNullOrEmpty(parameters[6].Trim("\"".ToCharArray())))
                {
                    Inflows.TimePattern4 = TimePattern.GetOrCreate(parameters[6].Trim("\"".ToCharArray()),
                                                                   Scenario as ScenarioSWMM);
                }
            }
            catch (Exception e)
            {
                // Errors are logged at debug level. Slots filled before the failure keep their new
                // values.
                Logger.Log.Debug(e);
            }
        }

        public override string GetWarnings(string propertyName)
        {
            string warnings = String.Empty;

            // Warnings are only produced for the node as a whole, when the property name is null
            // or empty. A query for a single property always returns an empty string.
            if (string.IsNullOrEmpty(propertyName))
            {
                // A node with neither parents nor children, meaning no connected links or other
                // glyphs, is reported as isolated.
                if (ParentGlyphs.Count == 0 && ChildGlyphs.Count == 0)
                {
                    warnings += Resources.NODE_E_ISOLATEDNODE + Environment.NewLine;
                }
            }

            // Each warning is added with a trailing newline, so trailing CR and LF characters are
            // stripped here. The result is either empty or ends without a line break.
            warnings = warnings.TrimEnd("\r\n".ToCharArray());

            return warnings;
        }
    }
}
