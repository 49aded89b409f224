/*
 * Defines the base model element of a scenario: a node placed on a canvas and linked into a
 * directed network of parent (upstream) and child (downstream) glyphs. Each link lives in two
 * lists, one on each end, and is mirrored into the scenario's canvas connectors and its GIS map,
 * so AddLink, DeleteLink and Delete keep all four in step. Property changes raise notifications,
 * record undo through the scenario, and are copied into a GIS feature field of the same name when
 * one exists. GetLabel builds canvas label text from glyph properties and run summaries.
 * ProcessProperty writes a text block and a float parameter list through the shared builder and
 * parameter fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Data;
using System.Windows.Media;
using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using ThirdParty.Logger;
using VO3.BusinessObjects.Extention;
using VO3.BusinessObjects.GIS.Layer;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.SWMM.Quality;

namespace VO3.BusinessObjects
{
    // The known types let the data contract serializer read and write the listed subclasses
    // wherever a member is typed as Glyph or object, such as the link collections. The category
    // orders fix the sequence of property grid groups, with lower numbers shown first and Misc
    // last.
    [DataContract]
    [KnownType(typeof(Label))]
    [KnownType(typeof(COtthymo.WaterBalance))]
    [KnownType(typeof(COtthymo.WaterBalanceYearly))]
    [KnownType(typeof(MatrixTransform))]
    [KnownType(typeof(SolidColorBrush))]

    // OTTHYMO
    [KnownType(typeof(Otthymo.HydroGraph.HydroGraph))]
    [KnownType(typeof(Otthymo.HydroGraph.LossMethod))]
    [KnownType(typeof(Otthymo.HydroGraph.NasHyd))]
    [KnownType(typeof(Otthymo.HydroGraph.ScsHyd))]
    [KnownType(typeof(Otthymo.HydroGraph.StandHyd))]
    [KnownType(typeof(Otthymo.HydroGraph.WilHyd))]
    [KnownType(typeof(Otthymo.Operation.AddHyd))]
    [KnownType(typeof(Otthymo.Operation.Junction))]
    [KnownType(typeof(Otthymo.Operation.DivertHyd))]
    [KnownType(typeof(Otthymo.Operation.DuHyd))]
    [KnownType(typeof(Otthymo.Operation.ShiftHyd))]
    [KnownType(typeof(Otthymo.Route.RouteChannel))]
    [KnownType(typeof(Otthymo.Route.CompoundChannel))]
    [KnownType(typeof(Otthymo.Route.MuskingumCunge))]
    [KnownType(typeof(Otthymo.Route.RoutePipe))]
    [KnownType(typeof(Otthymo.Route.RouteReservoir))]
    [KnownType(typeof(Otthymo.Route.Route))]
    [KnownType(typeof(Otthymo.LID.LID))]
    [KnownType(typeof(Otthymo.LID.SoakawayPit))]
    [KnownType(typeof(Otthymo.LID.Chamber.Chamber))]
    [KnownType(typeof(Otthymo.LID.Pavement))]
    [KnownType(typeof(Otthymo.LID.RainGarden))]
    [KnownType(typeof(Otthymo.LID.Bioretention))]
    [KnownType(typeof(Otthymo.LID.EnhancedSwale))]
    [KnownType(typeof(Otthymo.LID.GreenRoof))]
    [KnownType(typeof(Otthymo.LID.Filter))]
    [KnownType(typeof(Otthymo.Utility.ReadHyd))]
    [KnownType(typeof(Otthymo.Utility.StoreHyd))]
    [KnownType(typeof(Otthymo.DesignStorms.DesignStorm))]
    [KnownType(typeof(Otthymo.DesignStorms.ChicagoStorm))]
    [KnownType(typeof(Otthymo.DesignStorms.MassStorm))]
    [KnownType(typeof(Otthymo.DesignStorms.ReadStorm))]

    // QUALHYMO
    [KnownType(typeof(Qualhymo.Commands.Add))]
    [KnownType(typeof(Qualhymo.Commands.ExceedanceCurves))]
    [KnownType(typeof(Qualhymo.Commands.Generate))]
    [KnownType(typeof(Qualhymo.Commands.Pond))]
    [KnownType(typeof(Qualhymo.Commands.Reach))]
    [KnownType(typeof(Qualhymo.Commands.RouteReservoir))]
    [KnownType(typeof(Qualhymo.Commands.Shear))]
    [KnownType(typeof(Qualhymo.Commands.Split))]
    [KnownType(typeof(Qualhymo.Commands.PollutantRates))]
    [KnownType(typeof(Qualhymo.Commands.Store))]
    [KnownType(typeof(Qualhymo.ClimateData))]

    [KnownType(typeof(SWMM.Hydraulics.Nodes.Junction))]
    [KnownType(typeof(SWMM.Hydraulics.Nodes.Divider))]
    [KnownType(typeof(SWMM.Hydraulics.Nodes.Node))]
    [KnownType(typeof(SWMM.Hydraulics.Nodes.Outfall))]
    [KnownType(typeof(SWMM.Hydraulics.Nodes.StorageUnit))]
    [KnownType(typeof(SWMM.Hydraulics.Links.Conduit))]
    [KnownType(typeof(SWMM.Hydraulics.Links.Link))]
    [KnownType(typeof(SWMM.Hydraulics.Links.Orifice))]
    [KnownType(typeof(SWMM.Hydraulics.Links.Outlet))]
    [KnownType(typeof(SWMM.Hydraulics.Links.Pump))]
    [KnownType(typeof(SWMM.Hydraulics.Links.Weir))]
    [KnownType(typeof(SWMM.Hydraulics.Support.CatchBasin))]
    [KnownType(typeof(SWMM.Hydraulics.Support.DelineationNode))]
    [KnownType(typeof(SWMM.Hydrology.Subcatchment))]
    [KnownType(typeof(Common.Raingauge))]

    // C OTTHYMO
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.Operation.AddHyd))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.Operation.Junction))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.Route.RouteChannel))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.Route.RouteReservoir))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.Route.RouteWetland))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.Parameters.SnowParameters))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.Parameters.InitialAbstractionParameters))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.Parameters.SoilParameters))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.LID.SoakawayPit))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.LID.Chamber))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.LID.Pavement))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.LID.RainGarden))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.LID.Bioretention))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.LID.EnhancedSwale))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.LID.GreenRoof))]
    [KnownType(typeof(VO3.BusinessObjects.COtthymo.Utility.ReadHyd))]

    [CategoryOrder("General", 0)]
    [CategoryOrder("Parameter", 1)]
    [CategoryOrder("IUH", 2)]
    [CategoryOrder("Pervious Area", 3)]
    [CategoryOrder("Impervious Area", 4)]
    [CategoryOrder("Land Cover", 5)]
    [CategoryOrder("Surface Ponding Layer", 6)]
    [CategoryOrder("Mulch Layer", 7)]
    [CategoryOrder("Soil Layer", 8)]
    [CategoryOrder("Soil", 9)]
    [CategoryOrder("Engineered Soil Layer", 10)]
    [CategoryOrder("Storage Layer", 11)]
    [CategoryOrder("Chamber", 12)]
    [CategoryOrder("Triton", 13)]
    [CategoryOrder("TIME SERIES", 14)]
    [CategoryOrder("DATA FILE", 15)]
    [CategoryOrder("Outlet", 16)]
    [CategoryOrder("Outflow", 18)]
    [CategoryOrder("Functional Curve", 20)]
    [CategoryOrder("Tabular Curve", 21)]
    [CategoryOrder("Fixed Outfall", 30)]
    [CategoryOrder("Tidal Outfall", 31)]
    [CategoryOrder("Time Series Outfall", 32)]
    [CategoryOrder("Cutoff Divider", 40)]
    [CategoryOrder("Tabular Divider", 41)]
    [CategoryOrder("Weir Divider", 42)]
    [CategoryOrder("Parameter (Circular)", 50)]
    [CategoryOrder("Parameter (Rectangular)", 51)]
    [CategoryOrder("Parameter (Rectangular)", 52)]
    [CategoryOrder("Geometry", 53)]
    [CategoryOrder("GIS Attributes", 60)]
    [CategoryOrder("Results", 70)]
    [CategoryOrder("Climate", 71)]
    [CategoryOrder("Storage Area - Geometry", 72)]
    [CategoryOrder("Storage Area - Soil", 73)]
    [CategoryOrder("Fringe Area", 74)]
    [CategoryOrder("Evapotranspiraton", 75)]
    [CategoryOrder("Underdrain", 76)]
    [CategoryOrder("Perforations", 77)]
    [CategoryOrder("Native Soil", 78)]
    [CategoryOrder("Water Quality Removal Efficiency", 79)]
    [CategoryOrder("Water Quality", 80)]
    [CategoryOrder("Misc", 999)]
    public class Glyph : VALRENOObject, IVisualObject
    {
        #region Datamembers

        /// <summary>
        /// This is the identity that ConvertTo carries over to a replacement glyph. GetLabel uses
        /// it to fetch this glyph's simulation summaries.
        /// </summary>
        [DataMember]
        private Guid _id;

        /// <summary>
        /// The number is held as text. DeprecatedNhyd maps integer values written under the older
        /// "_nhyd" member name onto this field.
        /// </summary>
        [DataMember]
        private string _nhydString; // this is the ui bound NHYD field

        /// <summary>
        /// Stays null until a name is set. The Name getter turns null into an empty string.
        /// </summary>
        [DataMember]
        private string _name = null;

        [DataMember]
        private string _comments = string.Empty;

        [DataMember]
        private string _comments2 = string.Empty;

        [DataMember]
        private string _comments3 = string.Empty;

        [DataMember]
        private Label _label;

        [DataMember]
        private double _left;

        [DataMember]
        private double _top;

        [DataMember]
        private int _zIndex;

        /// <summary>
        /// Starts at -1, and only the RunSequence setter changes it in this class.
        /// </summary>
        [DataMember]
        private int _runSequence = -1;

        [DataMember]
        private Color? _color;

        [DataMember]
        private Scenario _scenario;

        /// <summary>
        /// Not serialized. ProcessProperty appends to this field directly rather than through
        /// Builder, so Builder must have been read or assigned before ProcessProperty runs.
        /// </summary>
        private StringBuilder _builder;

        /// <summary>
        /// Not serialized and filled by ProcessProperty in the same order as the text it writes. It
        /// must be created through Parameters first, for the same reason as _builder.
        /// </summary>
        private List<float> _parameters;

        private bool _isSelected;
        private bool _errorFlag;
        private bool _flash;

        /// <summary>
        /// The parent list is never serialized itself. When ChildGlyphs is assigned during loading,
        /// each child adds its owner to its own parent list, which rebuilds this field.
        /// </summary>
        private ObservableCollection<Glyph> _parentGlyphs;
        private ObservableCollection<Glyph> _childGlyphs;

        [DataMember]
        private bool _hasFlowGauge;

        /// <summary>
        /// _points and _geometry hold the same shape in two forms. Points read from data become a
        /// geometry on the first Geometry read in a GIS scenario, and _points is cleared after
        /// that.
        /// </summary>
        private ObservableCollection<GenericPoint> _points;
        private IGeometry _geometry;

        /// <summary>
        /// When true, assigning a geometry calls UpdateGeometryData, so subclasses can derive
        /// values from the shape.
        /// </summary>
        [DataMember]
        private bool _geometryLink;

        #endregion

        /// <summary>
        /// Every new glyph gets a fresh Id and starts in the Saved state. Data contract
        /// deserialization does not run this constructor; it sets _id from the stored data instead.
        /// </summary>
        protected Glyph()
        {
            _id = Guid.NewGuid();

            State = VALRENO.State.Saved;
        }

        #region CheckTimeStep

        /// <summary>
        /// The base answer is true and subclasses may override it. Nothing in this class reads it.
        /// </summary>
        protected virtual bool CheckTimeStep
        {
            get { return true; }
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Reads and writes hydrograph numbers stored as integers under the older "_nhyd" member
        /// name. The getter returns 0 when the text is not an integer; for example, "12a" reads as
        /// 0.
        /// </summary>
        [DataMember(Name = "_nhyd")]
        [Browsable(false)]
        public int DeprecatedNhyd
        {
            get
            {
                int nhyd = 0;
                int.TryParse(_nhydString, out nhyd);
                return nhyd;
            }
            set
            {
                // Only positive numbers are written, unless no text exists yet. A stored 0
                // therefore never replaces an NHYD already loaded from the text field, but does
                // give "0" when nothing else was loaded.
                if (value > 0 || _nhydString == null)
                    _nhydString = value.ToString();
            }
        }

        [Category("General")]
        [DisplayName("NHYD")]
        [Description("Hydrograph Number")]
        [PropertyOrder(0)]
        [MergableProperty(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [ShowInAttributeTable]
        [RequiredImportLayer]
        public virtual string NHYD
        {
            get { return _nhydString; }
            set
            {
                // Null is ignored, so an NHYD once set can't be cleared through this setter.
                if (_nhydString == value || value == null) return;

                bool removed = false;

                // If the scenario held this glyph under its old number, the glyph is removed
                // before the change and added back afterwards, so the scenario's registry follows
                // the new number. It is re-added only when the removal reported success.
                if (Scenario != null && _nhydString != null)
                {
                    removed = Scenario.RemoveHydroGraphNumber(this);
                }

                SetModified(this, "NHYD", _nhydString, value);
                _nhydString = value;
                OnPropertyChanged("NHYD");

                if (removed)
                {
                    Scenario.AddHydroGraphNumber(this);
                }
            }
        }

        [Category("General")]
        [DisplayName("NAME")]
        [Description("Name of component")]
        [MergableProperty(false)]
        [PropertyOrder(1)]
        [ShowInAttributeTable]
        [RequiredImportLayer]
        public virtual string Name
        {
            // Never returns null: an unset name reads as an empty string, which the validation
            // indexer reports as an error.
            get { return _name ?? string.Empty; }
            set
            {
                if (_name == value) return;

                // LabelContent is notified as well, because the canvas label can show the name.
                SetModified(this, "Name", _name, value);
                _name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("LabelContent");
            }
        }

        [Category("General")]
        [DisplayName("COMMENTS 1")]
        [Description("Comment for the command.")]
        [PropertyOrder(2)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public virtual string Comments
        {
            get { return _comments; }
            set
            {
                // A null current comment never counts as equal. Assigning null over null therefore
                // still records a change and raises notifications. Only Comments also refreshes
                // LabelContent; Comments2 and Comments3 do not.
                if (_comments != null && _comments.Equals(value)) return;

                SetModified(_comments, value);
                _comments = value;
                OnPropertyChanged("Comments");
                OnPropertyChanged("LabelContent");
            }
        }

        [Category("General")]
        [DisplayName("COMMENTS 2")]
        [Description("Comment for the command.")]
        [PropertyOrder(2)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public virtual string Comments2
        {
            get { return _comments2; }
            set
            {
                if (_comments2 != null && _comments2.Equals(value)) return;

                SetModified(_comments2, value);
                _comments2 = value;
                OnPropertyChanged("Comments2");
            }
        }

        [Category("General")]
        [DisplayName("COMMENTS 3")]
        [Description("Comment for the command.")]
        [PropertyOrder(2)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public virtual string Comments3
        {
            get { return _comments3; }
            set
            {
                if (_comments3 != null && _comments3.Equals(value)) return;

                SetModified(_comments3, value);
                _comments3 = value;
                OnPropertyChanged("Comments3");
            }
        }

        [Category("General")]
        [DisplayName("LABELS")]
        [Description("Set's labels to display on the canvas")]
        [Browsable(false)]
        public Label Label
        {
            // The label settings are created on first read, so callers never get null.
            get { return _label ?? (_label = new Label()); }
            set
            {
                _label = value;
            }
        }

        [Browsable(false)]
        public int RunSequence
        {
            get { return _runSequence; }
            set
            {
                _runSequence = value;
            }
        }

        [Browsable(false)]
        public bool HasFlowGauge
        {
            get { return _hasFlowGauge; }
            set { _hasFlowGauge = value; }
        }

        [Browsable(false)]
        public bool ErrorFlag
        {
            get { return _errorFlag; }
            protected set
            {
                if (_errorFlag == value) return;
                _errorFlag = value;
                OnPropertyChanged("ErrorFlag");
            }
        }

        [Browsable(false)]
        public ObservableCollection<Glyph> ParentGlyphs
        {
            // Created on first read. A glyph with no parents returns an empty list, not null.
            get { return _parentGlyphs ?? (_parentGlyphs = new ObservableCollection<Glyph>()); }
            set { _parentGlyphs = value; }
        }

        [Browsable(false)]
        [DataMember(Name = "_parentGlyphs")]
        public ObservableCollection<Glyph> DeprecatedParentGlyphs
        {
            // This member only swallows the old "_parentGlyphs" data so older files still load.
            // Writing discards the value and reading returns null, because parent lists are
            // rebuilt from children.
            get { return null; }
            set
            {
                // Do nothing
            }
        }

        [Browsable(false)]
        [DataMember(Name = "_childGlyphs")]
        public ObservableCollection<Glyph> ChildGlyphs
        {
            get { return _childGlyphs ?? (_childGlyphs = new ObservableCollection<Glyph>()); }
            set
            {
                // Assigning a list registers this glyph as a parent of every child in it, which is
                // how parent lists come back after deserialization through this data member.
                _childGlyphs = value;

                foreach (var childGlyph in _childGlyphs)
                {
                    childGlyph.ParentGlyphs.Add(this);
                }
            }
        }

        [Browsable(false)]
        [PropertyUnits(false)]
        public virtual Scenario Scenario
        {
            get { return _scenario; }
            set
            {
                // Compares by reference and records the change through SetModified. It does not
                // add the glyph to the scenario's glyph list.
                if (ReferenceEquals(_scenario, value)) return;

                SetModified(_scenario, value);
                _scenario = value;
            }
        }

        [Browsable(false)]
        public StringBuilder Builder
        {
            get { return _builder ?? (_builder = new StringBuilder()); }
            set
            {
                _builder = value;
            }
        }

        [Browsable(false)]
        public List<float> Parameters
        {
            get { return _parameters ?? (_parameters = new List<float>()); }
            set
            {
                _parameters = value;
            }
        }

        [Browsable(false)]
        public string LabelContent
        {
            // Recomputed on every read. Other members raise a "LabelContent" notification to make
            // bindings read it again.
            get { return GetLabel(); }
        }

        // The left-most point of the minimum bounding rectangle.
        [Browsable(false)]
        public double Left
        {
            get { return _left; }
            set
            {
                if (_left == value) return;

                _left = value;
                OnPropertyChanged("Left");
            }
        }

        // The top-most point of the minimum bounding rectangle.
        [Browsable(false)]
        public double Top
        {
            get { return _top; }
            set
            {
                if (_top == value) return;

                _top = value;
                OnPropertyChanged("Top");
            }
        }

        [Browsable(false)]
        public Rect Bound
        {
            // Returns a square of the project's CommandSize, placed at Left and Top. It needs
            // Scenario and its Project to be set, or the read throws.
            get { return new Rect(Left, Top, Scenario.Project.CommandSize, Scenario.Project.CommandSize); }
        }

        [Browsable(false)]
        public int ZIndex
        {
            get { return _zIndex; }
            set
            {
                if (_zIndex == value) return;

                _zIndex = value;
                OnPropertyChanged("ZIndex");
            }
        }

        // The hydrograph color
        [Browsable(false)]
        public Color? Color
        {
            get { return _color; }
            set
            {
                if (_color == value) return;

                _color = value;
                OnPropertyChanged("Color");
            }
        }

        [Browsable(false)]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Selection is mirrored into the scenario's SelectedGlyphs, the GIS feature
                // selection and the scenario's selection event. Without a scenario, only the flag
                // and the notification change.
                if (_isSelected == value) return;

                _isSelected = value;
                OnPropertyChanged("IsSelected");

                if (_scenario != null)
                {
                    if (_isSelected)
                    {
                        _scenario.SelectedGlyphs.Add(this);
                    }
                    else
                    {
                        _scenario.SelectedGlyphs.Remove(this);
                    }
                    _scenario.GISMap.UpdateFeatureSelection(this);
                    _scenario.OnGlyphSelectionChanged();
                }
            }
        }

        [Browsable(false)]
        public Type GlyphType
        {
            // Uses the runtime type, so a subclass or converted glyph reports its own class.
            // GlyphTypeName shows that class name in the attribute table.
            get { return GetType(); }
        }

        [Browsable(false)]
        [ShowInAttributeTable]
        public string GlyphTypeName
        {
            get { return GlyphType.Name; }
        }

        [Browsable(false)]
        public bool Flash
        {
            get { return _flash; }
            // Unlike the other setters, this one notifies on every assignment, even when the value
            // is unchanged.
            set
            {
                _flash = value;
                OnPropertyChanged("Flash");
            }
        }

        [Browsable(false)]
        public override UndoRedo UndoRedo
        {
            // While attached to a scenario, a glyph's edits join that scenario's undo history. A
            // detached glyph falls back to the base history.
            get
            {
                if (_scenario != null)
                {
                    return _scenario.UndoRedo;
                }

                return base.UndoRedo;
            }
        }

        [Browsable(false)]
        public virtual Array ResultTypes
        {
            get { return null; }
        }

        [Browsable(false)]
        public virtual int InflowType
        {
            get { return 0; }
        }

        [Browsable(false)]
        public virtual bool IsVisible
        {
            get { return true; }
        }

        [DataMember]
        [Browsable(false)]
        public virtual ObservableCollection<GenericPoint> Points
        {
            // When a geometry exists, it is first reprojected in place into the spatial reference
            // of the glyph's local GIS layer, and a point collection is then built from it on each
            // read. Reprojection errors are logged at debug level, and the geometry is then used
            // unprojected. Without a geometry, the stored points are returned, and they may be
            // null.
            get
            {
                try
                {
                    if (_geometry != null && _scenario != null)
                    {
                        var localLayer = _scenario.GISMap.GetLocalLayer(this);

                        if (localLayer != null)
                        {
                            _geometry.Project((localLayer.ArcLayer as IGeoDataset).SpatialReference);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                }

                if (_geometry != null)
                {
                    return _geometry.CreatePointCollectionFromGeometry();
                }

                return _points;
            }
            // Only the stored points are replaced. An existing geometry still wins on later reads
            // of Points.
            set { _points = value; }
        }

        [Browsable(false)]
        public IGeometry Geometry
        {
            get
            {
                // Points loaded from data become a geometry on the first read in a scenario with
                // GIS, using the shape type declared for the glyph's class. _points is then
                // cleared, leaving one copy. Without GIS or a scenario, null is returned while the
                // points stay stored.
                if (_scenario != null && _geometry == null && _points != null && _points.Count > 0 && _scenario.HasGIS)
                {
                    _geometry = _points.CreateGeometryFromPointCollection(ShapeTypeAttribute.GetShapeType(GlyphType));
                    _points = null;
                }

                return _geometry;
            }
            set
            {
                if (value != null)
                {
                    // The incoming geometry is cloned, so this glyph never shares the caller's
                    // object. With GeometryLink set, UpdateGeometryData then runs on the copy.
                    _geometry = ((IClone)value).Clone() as IGeometry;

                    if (_geometryLink)
                    {
                        UpdateGeometryData();
                    }
                }
                else
                {
                    // Both forms are cleared, so old points can't later be rebuilt into a
                    // geometry.
                    _geometry = null;
                    _points = null;
                }
            }
        }

        [Category("GIS Attributes")]
        [DisplayName("Geometry Link")]
        [Description("Link's the GIS geometery to model parameters")]
        [PropertyOrder(99)]
        [Browsable(false)]
        [MergableProperty(true)]
        public virtual bool GeometryLink
        {
            get { return _geometryLink; }
            set
            {
                // Switching the link either on or off calls UpdateGeometryData, but only when a
                // geometry exists.
                if (_geometryLink == value) return;

                _geometryLink = value;
                OnPropertyChanged("GeometryLink");

                if (_geometry != null)
                {
                    UpdateGeometryData();
                }
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// With no candidate child, this only asks whether this glyph accepts another child. The
        /// base rule allows a child only while the glyph has none.
        /// </summary>
        public bool CanAddLink()
        {
            return ValidateChildLink(null);
        }

        public bool CanAddLink(Glyph childGlyph)
        {
            // Applies the same tests as AddLink: no self link, no duplicate, and each end's
            // subclass rule. The child must also not be an ancestor of this glyph, which prevents
            // loops except when the active scenario is a ScenarioSWMM. The ancestor test walks
            // every upstream glyph, so its cost grows with the upstream network.
            return this != childGlyph
                && ChildGlyphs.IndexOf(childGlyph) == -1
                && ValidateChildLink(childGlyph)
                && childGlyph.ValidateParentLink(this)
                && ((Scenario.ActiveScenario is SWMM.ScenarioSWMM) || !this.FindParentGlyphs<Glyph>().Contains(childGlyph))
                && !ChildGlyphs.Contains(childGlyph);
        }

        /// <summary>
        /// Both ends are updated, the child's parent list first. A connector is then inserted at
        /// index 0 of the canvas items and added to the GIS map; without a scenario, only the lists
        /// change. originalGlyph is passed on to AddChildGlyph for subclasses. Returns false and
        /// changes nothing when a test fails.
        /// </summary>
        public virtual bool AddLink(Glyph childGlyph, bool ignoreLinkValidation = false, Glyph originalGlyph = null)
        {
            var result = false;

            if (this != childGlyph && ChildGlyphs.IndexOf(childGlyph) == -1)
            {
                // && binds tighter than ||, so ignoreLinkValidation skips the subclass rules and
                // the loop test, but never the self and duplicate checks above.
                if (ignoreLinkValidation || ValidateChildLink(childGlyph) && childGlyph.ValidateParentLink(this) &&
                    ((Scenario.ActiveScenario is SWMM.ScenarioSWMM) || !this.FindParentGlyphs<Glyph>().Contains(childGlyph)) &&
                    !ChildGlyphs.Contains(childGlyph))
                {
                    childGlyph.AddParentGlyph(this);
                    AddChildGlyph(childGlyph, originalGlyph);

                    if (Scenario != null)
                    {
                        var connectorType = ConnectorLayer.GetConnectorType(this, childGlyph);
                        var glyphConnector = new GlyphConnector(Scenario, this, childGlyph, connectorType);

                        Scenario.VisualItemSource.AddVisualObject(glyphConnector, 0);
                        Scenario.GISMap.AddConnector(this, childGlyph, true, glyphConnector);
                    }

                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Both lists are updated even if no link existed. The canvas connector is looked up among
        /// the child scenario's items. The GIS connector is removed only when a canvas connector
        /// was found.
        /// </summary>
        public virtual void DeleteLink(Glyph childGlyph)
        {
            DeleteChildGlyph(childGlyph);
            childGlyph.DeleteParentGlyph(this);

            if (childGlyph.Scenario != null)
            {
                Connector connector;
                if ((connector = childGlyph.Scenario.VisualItemSource.OfType<Connector>().Where(item => (item.ParentGlyph == this) && (item.ChildGlyph == childGlyph)).FirstOrDefault()) != null)
                {
                    Scenario.VisualItemSource.RemoveVisualObject(connector);
                    Scenario.GISMap.RemoveConnector(this, childGlyph, true);
                }
            }
        }

        /// <summary>
        /// These four hooks are the only places the base class edits the link lists, so subclasses
        /// can keep extra per-link data in step.
        /// </summary>
        protected virtual void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph = null)
        {
            ChildGlyphs.Add(childGlyph);
        }

        protected virtual void DeleteChildGlyph(Glyph childGlyph)
        {
            ChildGlyphs.Remove(childGlyph);
        }

        protected virtual void AddParentGlyph(Glyph parentGlyph)
        {
            ParentGlyphs.Add(parentGlyph);
        }

        protected virtual void DeleteParentGlyph(Glyph childGlyph)
        {
            ParentGlyphs.Remove(childGlyph);
        }

        /// <summary>
        /// Base rule: at most one child. The argument is not used here, which is why CanAddLink()
        /// can pass null.
        /// </summary>
        protected virtual bool ValidateChildLink(Glyph childGlyph)
        {
            return ChildGlyphs.Count == 0;
        }

        protected virtual bool ValidateParentLink(Glyph parentGlyph)
        {
            // Base rule: at most one parent.
            return ParentGlyphs.Count == 0;
        }

        /// <summary>
        /// A lazy depth-first walk upward. It yields this glyph first when it is a T, then every
        /// ancestor of type T, while passing through glyphs of other types. processedGlyphs is
        /// shared through the recursion, so a glyph reached by two paths, or through a loop, is
        /// visited once. For example, if A feeds B and B feeds C, C.FindParentGlyphs&lt;Glyph&gt;()
        /// yields C, B, A. Nothing runs until the result is enumerated.
        /// </summary>
        public virtual IEnumerable<Glyph> FindParentGlyphs<T>(List<Glyph> processedGlyphs = null)
        {
            processedGlyphs = processedGlyphs ?? new List<Glyph>();

            if (processedGlyphs.IndexOf(this) == -1)
            {
                processedGlyphs.Add(this);

                if (this is T) yield return this;

                foreach (var parentGlyphs in ParentGlyphs)
                {
                    foreach (var glyph in parentGlyphs.FindParentGlyphs<T>(processedGlyphs))
                    {
                        yield return glyph;
                    }
                }
            }
        }

        /// <summary>
        /// Yields the chain from glyph down to this glyph, upstream end first. For example, if A
        /// feeds B and B feeds C, C.FindParentGlyphPath(A) gets A from B's branch and then yields
        /// A, B, C. A branch that never reaches glyph yields nothing, and an unrelated glyph gives
        /// an empty result.
        /// </summary>
        public virtual IEnumerable<Glyph> FindParentGlyphPath(Glyph glyph)
        {
            if (this == glyph)
            {
                yield return this;
            }

            foreach (var parentGlyphs in ParentGlyphs)
            {
                var found = false;
                foreach (var g in parentGlyphs.FindParentGlyphPath(glyph))
                {
                    if (g == null)
                    {
                        yield return this;
                        break;
                    }

                    found = true;
                    yield return g;
                }

                if (found)
                {
                    yield return this;
                }
            }
        }

        public virtual float[] GenerateParameters()
        {
            return null;
        }

        public virtual void PopulateProperties(string parameter, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks)
        {
        }

        // Used with new importer
        public virtual void PopulateProperties(string[] parameters, List<Tuple<object, object>> childParent)
        {
        }

        // Used with old importer
        public virtual void PopulateProperties(string[] parameters)
        {
        }

        // Used with new block reader
        public virtual void PopulateProperties(List<decimal> parameters, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks, bool hasRainfall, bool hasTemperature)
        {
        }

        public virtual void PopulateCoordinates(string[] parameters)
        {
        }

        public virtual void AddQuality(BaseQuality quality)
        {
        }

        public virtual void RemoveQuality(BaseQuality quality)
        {
        }

        /// <summary>
        /// Links are removed through array copies because DeleteLink edits the lists during the
        /// loop. With a scenario, the glyph then leaves the selection, the glyph list, the canvas,
        /// the hydrograph-number registry and the per-type summary, keyed by class name. Every
        /// connector still naming it is also removed. Passing false leaves the neighbours' lists
        /// still pointing at this glyph.
        /// </summary>
        public virtual void Delete(bool deleteLinks = true)
        {
            if (deleteLinks)
            {
                foreach (var glyph in ParentGlyphs.ToArray())
                {
                    glyph.DeleteLink(this);
                }

                foreach (var glyph in ChildGlyphs.ToArray())
                {
                    DeleteLink(glyph);
                }
            }

            if (Scenario != null)
            {
                var typeKey = GetType().Name;

                Scenario.SelectedGlyphs.Remove(this);
                Scenario.Glyphs.Remove(this);
                Scenario.VisualItemSource.RemoveVisualObject(this);
                Scenario.RemoveHydroGraphNumber(this);

                if (Scenario.GlyphSummary.ContainsKey(typeKey))
                {
                    Scenario.GlyphSummary[typeKey].Remove(this);
                }

                foreach (IVisualObject connector in Scenario.VisualItemSource.OfType<Connector>().Where(item => (item.ChildGlyph == this) || (item.ParentGlyph == this)).ToList())
                {
                    Scenario.VisualItemSource.RemoveVisualObject(connector);
                }
            }
        }

        /// <summary>
        /// Applies the same removal to another glyph, but through this glyph's scenario. Unlike
        /// Delete, it always removes links and leaves SelectedGlyphs unchanged. The Count() checks
        /// only skip empty loops.
        /// </summary>
        public virtual void DeleteGlyph(Glyph glyph)
        {
            if (glyph.ParentGlyphs.Count() > 0)
            {
                foreach (var parentGlyph in glyph.ParentGlyphs.ToArray())
                {
                    parentGlyph.DeleteLink(glyph);
                }
            }

            if (glyph.ChildGlyphs.Count() > 0)
            {
                foreach (var childGlyph in glyph.ChildGlyphs.ToArray())
                {
                    glyph.DeleteLink(childGlyph);
                }
            }

            if (Scenario != null)
            {
                var typeKey = glyph.GetType().Name;

                Scenario.Glyphs.Remove(glyph);
                Scenario.VisualItemSource.RemoveVisualObject(glyph);
                Scenario.RemoveHydroGraphNumber(glyph);

                if (Scenario.GlyphSummary.ContainsKey(typeKey))
                {
                    Scenario.GlyphSummary[typeKey].Remove(glyph);
                }

                foreach (IVisualObject connector in Scenario.VisualItemSource.OfType<Connector>().Where(item => (item.ChildGlyph == glyph) || (item.ParentGlyph == glyph)).ToList())
                {
                    Scenario.VisualItemSource.RemoveVisualObject(connector);
                }
            }
        }

        /// <summary>
        /// Builds a glyph of another type through GlyphFactory with the same NHYD. It then copies
        /// the Id, the position and a clone of the geometry, and names the new glyph after its
        /// type; for example, NHYD "12" converted to a type named NasHyd is named "NasHyd - 12".
        /// Links and comments are not copied here. Returns null when the factory does. The GIS
        /// check needs Scenario to be set.
        /// </summary>
        public virtual Glyph ConvertTo(Type type)
        {
            var glyph = GlyphFactory.CreateGlyphInstance(type, NHYD, null, null);

            if (glyph != null)
            {
                glyph.Id = Id;
                glyph.Name = type.Name + " - " + NHYD;
                glyph.Left = Left;
                glyph.Top = Top;

                if (Scenario.HasGIS && Geometry != null)
                {
                    glyph.Geometry = ((IClone)Geometry).Clone() as IGeometry;
                }
            }

            return glyph;
        }

        /// <summary>
        ///  Override in class
        /// </summary>
        public virtual Color GetLinkColor(IVisualObject childGlyph)
        {
            return Colors.Black;
        }

        /// <summary>
        /// override this method in subclasses to provide assoicated glyph like Lid etc
        /// </summary>
        public virtual IEnumerable<Glyph> AssoicatedGlyphs()
        {
            return Enumerable.Empty<Glyph>();
        }

        public virtual string GetDefaultPrefix()
        {

            return string.Empty;
        }

        public virtual void ApplyDefaultValue()
        {
        }


        public virtual void UpdateGeometryData()
        {

        }

        public virtual Glyph ToQUALHYMO()
        {
            return null;
        }

        public virtual Glyph ToContinuousOTTHYMO()
        {
            return null;
        }

        public virtual Glyph ToOTTHYMO()
        {
            return null;
        }

        /// <summary>
        /// Copies through the target's public setters, so the target records each change and
        /// re-registers its NHYD if it is attached. Points is read through this glyph's getter,
        /// which builds the points from the geometry when one exists.
        /// </summary>
        protected void CopyBasicInformation(Glyph glyph)
        {
            glyph.NHYD = NHYD;
            glyph.Name = Name;
            glyph.Comments = Comments;
            glyph.Comments2 = Comments2;
            glyph.Comments3 = Comments3;
            glyph.Left = Left;
            glyph.Top = Top;
            glyph.Points = Points;
        }

        /// <summary>
        /// After the normal notification, a glyph in a GIS scenario also copies the new value into
        /// the feature field named like the property. Any exception is logged at debug level and
        /// otherwise ignored.
        /// </summary>
        public override void OnPropertyChanged(string name)
        {
            int propertyNumber = -1;
            try
            {
                base.OnPropertyChanged(name);

                if (Scenario != null && Scenario.HasGIS)
                {
                    LocalLayer layer;
                    IFeature feature;

                    if ((layer = Scenario.GISMap.GetLocalLayer(this)) != null)
                    {
                        // FindField gives the field's index, or -1 when there is none. Only
                        // indexes above 0 are written, so a property with no field, or one
                        // matching the first field, is not stored.
                        if ((propertyNumber = (layer.ArcLayer as FeatureLayerClass).Fields.FindField(name)) > 0)
                        {
                            object value = GetPropertyValue(name);
                            feature = Scenario.GISMap.GetFeature(this);

                            // Comparing first avoids a Store when the field already holds the
                            // value. Booleans are written as 0 or 1, while null, primitives and
                            // decimals are written as they are. Anything else, such as a string or
                            // an enum, is written as its ToString text.
                            if (feature != null && !feature.Value[propertyNumber].Equals(value))
                            {
                                if (value is bool)
                                {
                                    feature.Value[propertyNumber] = Convert.ToInt32(value);
                                }
                                else if (value == null || value.GetType().IsPrimitive || (value is decimal))
                                {
                                    feature.Value[propertyNumber] = value;
                                }
                                else
                                {
                                    feature.Value[propertyNumber] = value.ToString();
                                }

                                // A failed Store is tried once more. A second failure reaches the
                                // outer catch, where it is only logged.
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
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// GeometryLink is shown in the property grid only while the glyph has a geometry.
        /// </summary>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
            dictionary.Add(GetPropertyName(() => GeometryLink), _geometry != null);

            return dictionary;
        }

        /// <summary>
        /// Links, scenario and geometry are detached before base.Clone so the copy does not carry
        /// them, and they are restored on this glyph afterwards. Reading Geometry first may turn
        /// stored points into a geometry. The clone then gets its own copy through the Geometry
        /// setter. Without a geometry, _points is not detached. State is saved and restored, so
        /// cloning leaves this glyph's state as it was.
        /// </summary>
        public override VALRENOObject Clone()
        {
            var stateTemp = State;
            var scenarioTemp = Scenario;
            var parentGlyphsTemp = ParentGlyphs;
            var childGlyphsTemp = ChildGlyphs;

            Glyph clone = null;

            _parentGlyphs = null;
            _childGlyphs = null;
            var geometry = Geometry;

            if (geometry != null)
            {
                _geometry = null;
                _points = null;
            }

            _scenario = null;
            clone = (Glyph)base.Clone();

            // Any parents the copy ended up with are dropped, so a clone always starts unlinked
            // upstream.
            if (clone.ParentGlyphs.Count > 0)
            {
                clone.ParentGlyphs.Clear();
            }

            if (geometry != null)
            {
                _geometry = geometry;
                clone.Geometry = ((IClone)geometry).Clone() as IGeometry;
            }

            _scenario = scenarioTemp;
            _parentGlyphs = parentGlyphsTemp;
            _childGlyphs = childGlyphsTemp;

            State = stateTemp;
            return clone;
        }

        /// <summary>
        /// For example, NHYD "12" named "Pond" gives "12 - Pond"; an unset name gives "12 - ".
        /// </summary>
        public override string ToString()
        {
            return NHYD + " - " + Name;
        }

        /// <summary>
        /// Builds one label line for each entry in Label.Properties. Names that are Glyph
        /// properties are read from this object. Other names are looked up on the summary class for
        /// the project type and read from the run's summaries for this Id. An empty value gives no
        /// line. On an exception, the lines built so far are returned.
        /// </summary>
        public string GetLabel()
        {
            StringBuilder stringBuilder = new StringBuilder();

            List<SimulationSummary> table = new List<SimulationSummary>();
            string value = string.Empty;
            PropertyInfo prop;
            // Unit stays Metric unless the scenario is a ScenarioOtthymo, so the Metric-only AREA
            // scaling below also applies to every other scenario kind.
            Unit unit = Unit.Metric;
            double valueDouble = 0;

            try
            {
                if (Scenario != null)
                {
                    if (Scenario is Otthymo.ScenarioOtthymo)
                    {
                        unit = ((Otthymo.ScenarioOtthymo)Scenario).Unit;
                    }

                    foreach (string item in Label.Properties)
                    {
                        value = string.Empty;
                        // The name is checked on Glyph but read from the runtime type, so subclass
                        // overrides of that property supply the value.
                        prop = typeof(Glyph).GetProperty(item);
                        if (prop != null)
                        {
                            value = GetType().GetProperty(item).GetValue(this, null).ToString();
                        }
                        else
                        {
                            // Summaries exist only when the run implements IRunSimulationSummary.
                            // Otherwise, non-Glyph entries stay empty and produce no line.
                            if (Scenario.Run is IRunSimulationSummary)
                            {
                                table = (Scenario.Run as IRunSimulationSummary).GetSimulationSummary(Id);
                                if (Scenario.Project.Type == ProjectType.Otthymo)
                                {
                                    if (this is Otthymo.LID.LID)
                                    {
                                        prop = typeof(Otthymo.WaterQualitySimulationSummaryOtthymo).GetProperty(item);
                                    }
                                    else
                                    {
                                        prop = typeof(Otthymo.SimulationSummaryOtthymo).GetProperty(item);
                                    }
                                }
                                else if (Scenario.Project.Type == ProjectType.Qualhymo)
                                {
                                    prop = typeof(Qualhymo.SimulationSummaryQualhymo).GetProperty(item);
                                }
                                else if (Scenario.Project.Type == ProjectType.ContinuousOtthymo)
                                {
                                    if (this is COtthymo.LID.SoakawayPit || this is COtthymo.LID.Pavement || this is COtthymo.LID.EnhancedSwale || this is COtthymo.LID.RainGarden || this is COtthymo.LID.Chamber || this is COtthymo.LID.Bioretention)
                                    {
                                        prop = typeof(COtthymo.WaterQualitySimulationSummaryContinuousOtthymo).GetProperty(item);
                                    }
                                    else
                                    {
                                        prop = typeof(VO3.BusinessObjects.COtthymo.SimulationSummaryContinuousOtthymo).GetProperty(item);
                                    }
                                }
                                else
                                {
                                    prop = typeof(SimulationSummary).GetProperty(item);
                                }

                                if (prop != null)
                                {
                                    // value is overwritten for each summary row, so when several
                                    // rows qualify, the last one is shown.
                                    foreach (SimulationSummary simulationSummary in table)
                                    {
                                        // In Otthymo projects, an LID glyph uses only
                                        // water-quality summary rows; every other case uses all
                                        // rows.
                                        if (!((Scenario.Project.Type == ProjectType.Otthymo) && (this is Otthymo.LID.LID) && !(simulationSummary is Otthymo.WaterQualitySimulationSummaryOtthymo)))
                                        {
                                            if (prop.PropertyType.Equals(typeof(DateTime)))
                                            {
                                                value = Convert.ToDateTime(prop.GetValue(simulationSummary, null)).ToString("yyyy-MM-dd HH:mm:ss");
                                            }
                                            else
                                            {
                                                if (item.Equals("AREA"))
                                                {
                                                    // AREA is divided by a fixed factor only when the
                                                    // unit is Metric. Other items are taken as stored
                                                    // before the per-item scaling below.
                                                    valueDouble = unit == Unit.Metric ? Convert.ToDouble(prop.GetValue(simulationSummary, null)) / 2.4709999561309814 : Convert.ToDouble(prop.GetValue(simulationSummary, null));
                                                }
                                                else
                                                {
                                                    valueDouble = Convert.ToDouble(prop.GetValue(simulationSummary, null));
                                                }

                                                if (Scenario is Otthymo.ScenarioOtthymo)
                                                {
                                                    // Applies only to ScenarioOtthymo with Metric units:
                                                    // PKFW and DWF are divided by one fixed factor, and
                                                    // ROIN and RV are multiplied by another. The
                                                    // comparison uses the upper-cased item name, and
                                                    // other items are left unchanged.
                                                    switch (item.ToUpper())
                                                    {
                                                        case "PKFW":
                                                        case "DWF":
                                                            if (unit == Unit.Metric)
                                                            {
                                                                valueDouble = valueDouble / 35.31338119506836;
                                                            }
                                                            break;
                                                        case "ROIN":
                                                            if (unit == Unit.Metric)
                                                            {
                                                                valueDouble = valueDouble * 25.399999618530273;
                                                            }
                                                            break;
                                                        case "RV":
                                                            if (unit == Unit.Metric)
                                                            {
                                                                valueDouble = valueDouble * 25.399999618530273;
                                                            }
                                                            break;
                                                    }
                                                }

                                                if (Scenario.Project.Type != ProjectType.ContinuousOtthymo)
                                                {
                                                    // Non-continuous projects use the N format with the
                                                    // configured precision. For example, with precision
                                                    // 2, 1234.567 becomes "1,234.57" under a culture
                                                    // that groups with commas. The trailing ", " is
                                                    // trimmed when the line is written.
                                                    value = valueDouble.ToString(string.Format("N{0}", Settings.Singleton.Precision)) + ", ";
                                                }
                                                else
                                                {
                                                    // Continuous projects show values only for the
                                                    // listed glyph types. PeakFlow and RunoffCoefficient
                                                    // use the configured format string, and other items
                                                    // are rounded to whole numbers; for example, 12.6
                                                    // becomes "13". For any other type, value stays
                                                    // empty and no line is written.
                                                    if ((this is COtthymo.HydroGraph.NasHyd) || (this is COtthymo.HydroGraph.StandHyd) || (this is COtthymo.Operation.AddHyd) ||
                                                        (this is COtthymo.LID.SoakawayPit) ||
                                                        (this is COtthymo.LID.Chamber) ||
                                                        (this is COtthymo.LID.Bioretention) ||
                                                        (this is COtthymo.LID.Pavement) ||
                                                        (this is COtthymo.LID.RainGarden) ||
                                                        (this is COtthymo.LID.EnhancedSwale) ||
                                                        this is COtthymo.Operation.Junction)
                                                    {
                                                        if (prop.Name.Equals("PeakFlow"))
                                                        {
                                                            value = valueDouble.ToString(Settings.Singleton.StringFormat);
                                                        }
                                                        else if (prop.Name.Equals("RunoffCoefficient"))
                                                        {
                                                            value = valueDouble.ToString(Settings.Singleton.StringFormat);
                                                        }
                                                        else
                                                        {
                                                            value = valueDouble.ToString("F0");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            // A Name entry prints only its value. Other entries print "display
                            // name - value", with the display name taken from the property through
                            // GetName.
                            if (string.Equals(item, "Name", StringComparison.InvariantCultureIgnoreCase))
                            {
                                stringBuilder.AppendLine(value.TrimEnd(", ".ToCharArray()));
                            }
                            else
                            {
                                stringBuilder.AppendLine(prop == null ? item : prop.GetName() + " - " + value.TrimEnd(", ".ToCharArray()));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            // Removes trailing CR and LF characters, so the label has no blank last line.
            return stringBuilder.ToString().TrimEnd("\r\n".ToCharArray());
        }

        /// <summary>
        /// Raises the LabelContent notification so bound labels run GetLabel again, for example
        /// after new results arrive.
        /// </summary>
        public void UpdateLabel()
        {
            OnPropertyChanged("LabelContent");
        }

        /// <summary>
        /// Appends one property to the shared builder and parameter list. Reflection finds the
        /// property on the runtime type, and its display name comes from CheckAttribute. An unknown
        /// property name throws inside the try, and the exception is only logged.
        /// </summary>
        public void ProcessProperty(string property)
        {
            try
            {
                string propertyName;

                PropertyInfo propertyInfo = GetType().GetProperty(property);
                propertyName = CheckAttribute(propertyInfo);

                // case: property is a collection

                if (propertyInfo.GetValue(this, null) is ICollection)
                {
                    // A collection is written as a table. The header holds display names, each
                    // right-aligned in 10 characters and ended by "|", followed by one row per
                    // item in the same column order. Properties declared on VALRENOObject are
                    // skipped in both. An empty collection writes nothing.
                    var collectionView = CollectionViewSource.GetDefaultView(propertyInfo.GetValue(this, null));

                    if (collectionView.MoveCurrentToFirst())
                    {
                        PropertyInfo[] childProperties = collectionView.CurrentItem.GetType().GetProperties().ToArray();

                        foreach (var childProperty in childProperties)
                        {
                            // Members that are declared on VALRENOObject are left out of the
                            // columns.
                            if (typeof(VALRENOObject).GetProperty(childProperty.Name) == null)
                            {
                                _builder.AppendFormat("{0,10}|", CheckAttribute(childProperty));
                            }
                        }

                        _builder.AppendLine();

                        do
                        {
                            foreach (var childProperty in childProperties)
                            {
                                if (typeof(VALRENOObject).GetProperty(childProperty.Name) == null)
                                {
                                    _builder.AppendFormat("{0,10}|", childProperty.GetValue(collectionView.CurrentItem, null));

                                    //Adds parameters, some properties are strings
                                    if (!(childProperty.GetValue(collectionView.CurrentItem, null) is string))
                                    {
                                        // Every non-string cell is also added to _parameters as a
                                        // float, row by row, so the list follows the table's
                                        // order. A null cell converts to 0.
                                        _parameters.Add(Convert.ToSingle(childProperty.GetValue(collectionView.CurrentItem, null)));
                                    }
                                }
                            }

                            _builder.AppendLine();
                        }
                        while (collectionView.MoveCurrentToNext());
                    }
                }
                else
                {
                    // A single value is added to _parameters before its line is written. A value
                    // that can't become a float therefore throws first, leaving the builder
                    // unchanged. Enums and bools are written as integers; for example, true is
                    // written as "1".
                    _parameters.Add(Convert.ToSingle(propertyInfo.GetValue(this, null)));
                    _builder.AppendFormat("{0} = {1}", propertyName, (propertyInfo.GetValue(this, null) is Enum || propertyInfo.GetValue(this, null) is bool) ? Convert.ToInt32(propertyInfo.GetValue(this, null)).ToString() : propertyInfo.GetValue(this, null));
                    _builder.AppendLine();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// A date is written as the name followed by the two-digit year, month and day, and adds
        /// three parameters. For example, a year ending in 07, month 3 and day 9 writes "NAME 07 03
        /// 09" and adds 7, 3 and 9. Any other value writes "name = value" and adds one float.
        /// Conversion failures are logged, and part of the output may already have been written.
        /// </summary>
        public void ProcessProperty(string property, object value)
        {
            try
            {
                if (value is DateTime)
                {
                    DateTime date = (DateTime)value;
                    _builder.AppendFormat("{0} {1:00} {2:00} {3:00}", property, date.Year % 100, date.Month, date.Day);
                    _builder.AppendLine();

                    _parameters.Add(Convert.ToSingle(date.Year % 100));
                    _parameters.Add(Convert.ToSingle(date.Month));
                    _parameters.Add(Convert.ToSingle(date.Day));
                }

                else
                {
                    _parameters.Add(Convert.ToSingle(value));
                    _builder.AppendFormat("{0} = {1}", property, value);
                    _builder.AppendLine();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Returns the DisplayName attribute, searching inherited attributes too, or the property's
        /// own name when there is none.
        /// </summary>
        private string CheckAttribute(PropertyInfo pi)
        {
            string propertyName;
            object[] result = pi.GetCustomAttributes(typeof(DisplayNameAttribute), true);

            if (result.Length != 0)
            {
                propertyName = ((DisplayNameAttribute)result[0]).DisplayName;
            }
            else
            {
                propertyName = pi.Name;
            }

            return propertyName;
        }

        public virtual int? getUpstreamDT()
        {
            return null;
        }

        /// <summary>
        /// Walks upward from _glyph and collects the first Otthymo HydroGraph on each branch,
        /// without looking past it. Other glyphs are passed through but not added to the result.
        /// For example, a junction fed by hydrograph H1 and by a route fed by hydrograph H2 gives
        /// [H1, H2]. Pass the same list to accumulate results over several calls.
        /// </summary>
        public List<Glyph> GetUpstreamCatchment(Glyph _glyph, List<Glyph> processedGlyphs = null)
        {
            processedGlyphs = processedGlyphs ?? new List<Glyph>();

            foreach (Glyph item in _glyph.ParentGlyphs)
            {
                if (processedGlyphs.IndexOf(item) == -1)
                {
                    if (item is Otthymo.HydroGraph.HydroGraph)
                    {
                        processedGlyphs.Add(item);
                    }
                    else
                    {
                        GetUpstreamCatchment(item, processedGlyphs);
                    }
                }
            }

            return processedGlyphs;
        }

        /// <summary>
        /// Classifies how flow from glyph reaches this glyph. The answer comes from which outlet
        /// slot of glyph points at this glyph. A null glyph, or a LID or reservoir whose slots
        /// don't name this glyph, gives Default.
        /// </summary>
        public FlowType GetInflowType(Glyph glyph)
        {
            var flowType = FlowType.Default;

            if (glyph == null) return flowType;

            if (glyph is Otthymo.LID.LID)
            {
                // For the two listed LID kinds, the major slot is Outflow, minor is Overflow and
                // underdrain is Underdrain. For other LIDs, major is Overflow and minor is
                // Underdrain.
                if (glyph is VO3.BusinessObjects.COtthymo.LID.Chamber
                    || glyph is VO3.BusinessObjects.COtthymo.LID.Bioretention)
                {
                    if (this == (glyph as Otthymo.LID.LID).MajorFlowGlyph)
                        flowType = FlowType.Outflow;

                    else if (this == (glyph as Otthymo.LID.LID).MinorFlowGlyph)
                        flowType = FlowType.Overflow;

                    else if (this == (glyph as Otthymo.LID.LID).UnderdrainFlowGlyph)
                        flowType = FlowType.Underdrain;
                }

                else
                {
                    if (this == (glyph as Otthymo.LID.LID).MajorFlowGlyph)
                        flowType = FlowType.Overflow;

                    else if (this == (glyph as Otthymo.LID.LID).MinorFlowGlyph)
                        flowType = FlowType.Underdrain;
                }
            }

            else if (glyph is Otthymo.Route.RouteReservoir)
            {
                if (this == (glyph as Otthymo.Route.RouteReservoir).MajorFlowGlyph)
                    flowType = FlowType.Outflow;

                else if (this == (glyph as Otthymo.Route.RouteReservoir).MinorFlowGlyph)
                    flowType = FlowType.Overflow;
            }

            else
            {
                // For other upstream kinds in an Otthymo project, the result depends on this
                // glyph's first parent, so at least one parent must exist. It is Inflow when that
                // parent is a hydrograph or, for a glyph that is not an Otthymo Junction, one of
                // the listed route or operation types; otherwise it is Outflow. Other project
                // types always give Outflow.
                if (Project.ActiveProject.Type == ProjectType.Otthymo)
                {
                    if (ParentGlyphs[0] is Otthymo.HydroGraph.HydroGraph || !(this is Otthymo.Operation.Junction) && (ParentGlyphs[0] is Otthymo.Route.RoutePipe || ParentGlyphs[0] is Otthymo.Route.RouteChannel || ParentGlyphs[0] is Otthymo.Route.MuskingumCunge || ParentGlyphs[0] is Otthymo.Operation.AddHyd || ParentGlyphs[0] is Otthymo.Operation.ShiftHyd || ParentGlyphs[0] is Otthymo.Operation.DivertHyd || ParentGlyphs[0] is Otthymo.Operation.DuHyd || ParentGlyphs[0] is Otthymo.Operation.Junction))
                        flowType = FlowType.Inflow;

                    else
                        flowType = FlowType.Outflow;
                }
                else
                {
                    flowType = FlowType.Outflow;
                }
            }

            return flowType;
        }

        /// <summary>
        /// Records this glyph and an output slot index under an imported block id. A repeated id
        /// replaces the earlier entry.
        /// </summary>
        protected void InsertIntoGlyphIdBlocks(Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks, int id, int index)
        {
            if (glyphIdBlocks.ContainsKey(id))
            {
                glyphIdBlocks[id] = new Tuple<Glyph, int>(this, index);
            }
            else
            {
                glyphIdBlocks.Add(id, new Tuple<Glyph, int>(this, index));
            }
        }

        /// <summary>
        /// An imported hydrograph number with the smallest count appended that gives a name no
        /// other glyph of the scenario uses, e.g. "5" with "5" and "51" present gives "52"; a
        /// free number stays as it is.
        /// </summary>
        protected string UniqueImportedNHYD(string nhyd)
        {
            var name = nhyd;
            for (var count = 1; Scenario.Glyphs.Any(item => item.NHYD == name); count++)
            {
                name = nhyd + count.ToString();
            }
            return name;
        }

        /// <summary>
        /// Links the glyph recorded under id to this glyph, which becomes its child. The id must be
        /// present, or the indexer throws. For a DivertHyd or DuHyd, this glyph is first placed in
        /// the recorded ChildGlyphOrder slot.
        /// </summary>
        protected void ConnectGlyphBlocks(Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks, int id)
        {
            if (glyphIdBlocks[id] != null)
            {
                if (glyphIdBlocks[id].Item1 is Otthymo.Operation.DivertHyd)
                {
                    (((glyphIdBlocks[id].Item1) as Otthymo.Operation.DivertHyd).ChildGlyphOrder)[glyphIdBlocks[id].Item2] = this;
                }

                else if (glyphIdBlocks[id].Item1 is Otthymo.Operation.DuHyd)
                {
                    (((glyphIdBlocks[id].Item1) as Otthymo.Operation.DuHyd).ChildGlyphOrder)[glyphIdBlocks[id].Item2] = this;
                }

                glyphIdBlocks[id].Item1.AddLink(this);

                // For a DuHyd, MajorFirst becomes true only when its first ordered child is the
                // same object as its first parent.
                if (glyphIdBlocks[id].Item1 is Otthymo.Operation.DuHyd)
                {
                    (glyphIdBlocks[id].Item1 as Otthymo.Operation.DuHyd).MajorFirst = (((glyphIdBlocks[id].Item1) as Otthymo.Operation.DuHyd).ChildGlyphOrder[0] == glyphIdBlocks[id].Item1.ParentGlyphs.FirstOrDefault());
                }
            }
        }

        /// <summary>
        /// Backs a property that names a child by its NHYD. The first glyph of type T with that
        /// number in the active scenario becomes the new child. Empty text removes the old link. An
        /// unknown number changes nothing and returns false. Undo is recorded and the property is
        /// notified only when the link changes through the general path, not through the LID
        /// branches.
        /// </summary>
        public bool ConnectGlyphChildViaProperty<T>(Glyph oldGlyph, string value, string propertyName, int? position = null) where T : Glyph
        {
            var result = false;

            if (Scenario.ActiveScenario != null)
            {
                var currentGlyph = this;
                var newGlyph = Scenario.ActiveScenario.Glyphs.OfType<T>().Where(item => item.NHYD == value).FirstOrDefault();

                if (string.IsNullOrWhiteSpace(value))
                {
                    if (oldGlyph != null)
                    {
                        currentGlyph.DeleteLink(oldGlyph);
                        SetModified(this, propertyName, oldGlyph == null ? null : oldGlyph.NHYD, value);
                        OnPropertyChanged(propertyName);
                        result = true;
                    }
                }
                else if (newGlyph != null && newGlyph != oldGlyph && currentGlyph != null)
                {
                    if (oldGlyph != null)
                    {
                        currentGlyph.DeleteLink(oldGlyph);
                    }

                    // LID sources don't link directly. Chamber and Bioretention assign the flow
                    // slot through AssignflowType. Other LIDs add a junction command and link that
                    // junction to the new glyph. Both branches return false.
                    if (currentGlyph is Otthymo.LID.LID)
                    {
                        if (currentGlyph is Otthymo.LID.Chamber.Chamber || currentGlyph is Otthymo.LID.Bioretention)
                        {
                            (currentGlyph as Otthymo.LID.LID).AssignflowType(currentGlyph, newGlyph, propertyName);
                        }
                        else
                        {
                            (currentGlyph as Otthymo.LID.LID).AddJunctionCommand(this, null).AddLink(newGlyph);
                        }
                    }
                    else if (currentGlyph.AddLink(newGlyph))
                    {
                        SetModified(this, propertyName, oldGlyph == null ? null : oldGlyph.NHYD, value);
                        OnPropertyChanged(propertyName);
                        if (position.HasValue)
                        {
                            // The new child is appended last and then moved to the requested
                            // index. For example, children [X, Y] plus Z with position 0 gives [Z,
                            // X, Y]. A position at or beyond the count leaves Z last.
                            if (position < ChildGlyphs.Count)
                            {
                                int currentIndex = currentGlyph.ChildGlyphs.IndexOf(newGlyph);
                                currentGlyph.ChildGlyphs.Move(currentIndex, position.Value);
                            }
                        }
                        result = true;
                    }
                    else
                    {
                        // When the new link is refused, the old child is linked again so the
                        // property keeps its previous target.
                        if (oldGlyph != null)
                        {
                            currentGlyph.AddLink(oldGlyph);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Mirror of ConnectGlyphChildViaProperty for a property that names a parent. The glyph
        /// with the given NHYD becomes this glyph's parent, and a refused link restores the old
        /// parent.
        /// </summary>
        protected bool ConnectGlyphParentViaProperty<T>(Glyph oldGlyph, string value, string propertyName) where T : Glyph
        {
            var result = false;

            if (Scenario.ActiveScenario != null)
            {
                var currentGlyph = this;
                var newGlyph = Scenario.ActiveScenario.Glyphs.OfType<T>().Where(item => item.NHYD == value).FirstOrDefault();

                if (string.IsNullOrWhiteSpace(value))
                {
                    if (oldGlyph != null)
                    {
                        oldGlyph.DeleteLink(currentGlyph);
                        SetModified(this, propertyName, oldGlyph == null ? null : oldGlyph.NHYD, value);
                        OnPropertyChanged(propertyName);
                        result = true;
                    }
                }
                else if (newGlyph != null && newGlyph != oldGlyph && currentGlyph != null)
                {
                    if (oldGlyph != null)
                    {
                        oldGlyph.DeleteLink(currentGlyph);
                    }

                    if (newGlyph.AddLink(currentGlyph))
                    {
                        SetModified(this, propertyName, oldGlyph == null ? null : oldGlyph.NHYD, value);
                        OnPropertyChanged(propertyName);
                        result = true;
                    }
                    else
                    {
                        if (oldGlyph != null)
                        {
                            oldGlyph.AddLink(currentGlyph);
                        }
                    }
                }
            }

            return result;
        }
        #endregion
        #region IDataErrorInfo members

        [Browsable(false)]
        public override string this[string columnName]
        {
            // An empty or null columnName validates every rule. Messages are joined with line
            // breaks, and an empty result means valid.
            get
            {
                var result = string.Empty;

                if (string.IsNullOrEmpty(columnName) || columnName == "Name")
                {
                    if (string.IsNullOrEmpty(Name))
                    {
                        result += Resources.SCENARIO_E_NAME + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "NHYD")
                {
                    if (Scenario != null)
                    {
                        // Outside SWMM projects, a duplicated NHYD is reported first. Only for a
                        // unique number do Otthymo and Qualhymo projects also require a positive
                        // integer; for example, "12" passes, while "0" and "12a" fail.
                        if (Scenario.Project.Type != ProjectType.SWMM)
                        {
                            if (!Scenario.ValidateHydroGraphNumber(this))
                            {
                                result += Resources.GLYPH_E_DUPLICATED + Environment.NewLine;
                            }
                            else if (Scenario.Project.Type == ProjectType.Otthymo || Scenario.Project.Type == ProjectType.Qualhymo)
                            {
                                int value;

                                if (!Int32.TryParse(_nhydString, out value) || value <= 0)
                                {
                                    result += Resources.GLYPH_E_NHYDNOTANUMBER + Environment.NewLine;
                                }
                            }
                        }
                    }
                }

                return result;
            }
        }
        #endregion
    }
}
