/*
 * Represents a link glyph drawn as a polyline between two nodes. Its source node is the first
 * entry in the inherited ParentGlyphs list and its target node is the first entry in ChildGlyphs,
 * and the FromNodeId and ToNodeId name properties read and change those connections. Serialized
 * fields hold the description, tag, system type and flood-analysis results; their setters report
 * the change through SetModified and then raise OnPropertyChanged. Imported coordinate rows are
 * appended as polyline vertices when the scenario has GIS, and GetLinkVertices reads them back.
 * Validation rejects any non-Node endpoint, and the column-name indexer reports a missing source
 * or target and sets ErrorFlag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using ESRI.ArcGIS.Geometry;
using System.Diagnostics;
using Excel;
using ESRI.ArcGIS.Carto;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using System.ComponentModel;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.Properties;
using System.Reflection;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.Metadata;

namespace VO3.BusinessObjects.SWMM.Hydraulics.Links
{
    /// <summary>
    /// The data contract serializes only the fields marked DataMember, so the node-name properties
    /// below are not stored themselves; the endpoints live in the inherited glyph connection lists.
    /// </summary>
    [DataContract]
    [ShapeType(ShapeTypes.Polylines)]
    [GlyphGroup(GlyphGroupType.Links)]
    public class Link : Glyph
    {
        #region Data Members

        [DataMember]
        string _description;

        /// <summary>
        /// The optional classification label.
        /// </summary>
        [DataMember]
        string _tag;

        /// <summary>
        /// Backing field for SystemType, which is serialized with the link.
        /// </summary>
        [DataMember]
        SewageType _systemType;

        /// <summary>
        /// Backing fields for the three Results properties. They are read-only in the property
        /// grid, but code can still assign them through the setters.
        /// </summary>
        [DataMember]
        double _floodAnalysisDepth;
        [DataMember]
        string _floodAnalysisPipeLevel;
        [DataMember]
        string _floodAnalysisResult;
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the conduit.
        /// </summary>
        /// <value>The name of the conduit.</value>
        [DisplayName("NHYD")]
        [Description("Hydrograph Number")]
        [Category("General")]
        [PropertyOrder(0)]
        [MergableProperty(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [ShowInAttributeTable("", "")]
        [RequiredImportLayer]     
        public override string NHYD
        {
            // The override adds no logic and forwards both ways to the base NHYD. It only carries
            // the grid, attribute-table and import attributes.
            get
            {
                return base.NHYD;
            }
            set
            {
                base.NHYD = value;
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [DisplayName("Description")]
        [Description("Edit an optional description of the conduit")]
        [Category("Parameter")]
        [PropertyOrder(2)]
        [ShowInAttributeTable("", "")]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                // SetModified runs before the assignment so it receives the old value alongside
                // the new one. No equality check is made, so assigning the same text still records
                // a change and raises a notification.
                SetModified(this, "Description", _description, value);

                _description = value;

                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets or sets the classification label of the conduit.
        /// </summary>
        /// <value>The tag.</value>
        [DisplayName("Tag")]
        [Description("Optional label used to categorize or classify the conduit")]
        [Category("General")]
        [PropertyOrder(3)]
        public string Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                SetModified(this, "Tag", _tag, value);

                _tag = value;

                OnPropertyChanged("Tag");
            }
        }

        /// <summary>
        /// Reading returns the NHYD of the first parent Node, or null when the link has no source.
        /// Writing passes the current FromNode and the new name to ConnectGlyphParentViaProperty,
        /// which resolves the connection.
        /// </summary>
        [DisplayName("From Node")]
        [Description("The name of the from node")]
        [Category("General")]
        [PropertyOrder(4)]
        [ShowInAttributeTable("", "")]
        [RequiredImportLayer]     
        [MergableProperty(false)]
        public virtual string FromNodeId
        {
            get
            {
                if (FromNode == null)
                    return null;

                return FromNode.NHYD;
            }
            set
            {
                this.ConnectGlyphParentViaProperty<Node>(FromNode, value, "FromNodeId");
            }
        }

        /// <summary>
        /// Mirrors FromNodeId on the child side through ConnectGlyphChildViaProperty. This property
        /// is explicitly excluded from serialization.
        /// </summary>
        [DisplayName("To Node")]
        [Description("The name of the destinated node")]
        [Category("General")]
        [PropertyOrder(5)]
        [ShowInAttributeTable("", "")]
        [RequiredImportLayer]     
        [MergableProperty(false)]
        [IgnoreDataMember]
        public virtual string ToNodeId
        {
            get
            {
                if (ToNode == null)
                    return null;

                return ToNode.NHYD;
            }
            set
            {
                this.ConnectGlyphChildViaProperty<Node>(ToNode, value, "ToNodeId");
            }
        }

        /// <summary>
        /// Only index 0 of ParentGlyphs is consulted. The result is null when the list is empty or
        /// when its first entry is not a Node.
        /// </summary>
        [Browsable(false)]
        public Node FromNode
        {
            get
            {
                if (this.ParentGlyphs.Count <= 0)
                    return null;

                return this.ParentGlyphs[0] as Node;
            }
        }

        /// <summary>
        /// Only index 0 of ChildGlyphs is consulted. The result is null when the list is empty or
        /// when its first entry is not a Node.
        /// </summary>
        [Browsable(false)]
        public Node ToNode
        {
            get
            {
                if (this.ChildGlyphs.Count <= 0)
                    return null;

                return this.ChildGlyphs[0] as Node;
            }            
        }

        /// <summary>
        /// Returns the from node's InvertEl, or 0 when there is no from node. In this class the
        /// setter stores nothing, so the value always follows FromNode.
        /// </summary>
        [Browsable(false)]
        public virtual double UpStreamInvert
        {
            get
            {
                if (FromNode != null)
                    return FromNode.InvertEl;

                return 0;
            }
            set
            {
                
            }
        }

        /// <summary>
        /// Returns the to node's InvertEl, or 0 when there is no to node. In this class the setter
        /// stores nothing, so the value follows ToNode.
        /// </summary>
        [Browsable(false)]
        public virtual double DownStreamInvert
        {
            get
            {
                if (ToNode != null)
                    return ToNode.InvertEl;

                return 0;
            }
            set
            {
                
            }
        }

        /// <summary>
        /// Gets or sets the sewage type.
        /// </summary>
        /// <value>The type of the sewage.</value>
        [DisplayName("System Type")]
        [Description("Specifies the junction's system type, whether it belongs in the overland, storm, or sanitary system.")]
        [Category("GIS Attributes")]
        [PropertyOrder(50)]
        [ShowInAttributeTable("", "")]
        [RequiredImportLayer]   
        public SewageType SystemType
        {
            get
            {
                return _systemType;
            }
            set
            {
                // Uses the two-argument SetModified form without a property name, unlike
                // Description and Tag.
                SetModified(_systemType, value);

                _systemType = value;

                OnPropertyChanged("SystemType");
            }
        }

        /// <summary>
        /// Gets or sets the flood analysis depth.
        /// </summary>
        /// <value>The flood analysis depth.</value>
        [Category("Results")]
        [DisplayName("Flood Analysis Depth")]
        [Description("The flow analysis depth result.")]
        [PropertyOrder(81)]
        [ReadOnly(true)]
        [ShowInAttributeTable("", "")]
        public double FloodAnalysisDepth
        {
            get
            {
                return _floodAnalysisDepth;
            }
            set
            {
                SetModified(_floodAnalysisDepth, value);

                _floodAnalysisDepth = value;

                OnPropertyChanged("FloodAnalysisDepth");
            }
        }

        /// <summary>
        /// Gets or sets the flood analysis pipe level.
        /// </summary>
        /// <value>The flood analysis pipe level.</value>
        [Category("Results")]
        [DisplayName("Flood Analysis Pipe Level")]
        [Description("The flow analysis pipe level result.")]
        [PropertyOrder(82)]
        [ReadOnly(true)]
        [ShowInAttributeTable("", "")]
        public string FloodAnalysisPipeLevel
        {
            get
            {
                return _floodAnalysisPipeLevel;
            }
            set
            {
                SetModified(_floodAnalysisPipeLevel, value);

                _floodAnalysisPipeLevel = value;

                OnPropertyChanged("FloodAnalysisPipeLevel");
            }
        }

        /// <summary>
        /// Gets or sets the flood analysis result.
        /// </summary>
        /// <value>The flood analysis result.</value>
        [Category("Results")]
        [DisplayName("Flood Analysis Result")]
        [Description("The flood analysis result.")]
        [PropertyOrder(83)]
        [ReadOnly(true)]
        [ShowInAttributeTable("", "")]
        public string FloodAnalysisResult
        {
            get
            {
                return _floodAnalysisResult;
            }
            set
            {
                SetModified(_floodAnalysisResult, value);

                _floodAnalysisResult = value;

                OnPropertyChanged("FloodAnalysisResult");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each call appends exactly one vertex, taking X from parameters[1] and Y from
        /// parameters[2], so calls must arrive in vertex order. Index 0 is not read. The numbers
        /// are parsed with the current culture. A short array, an unparsable number or a null
        /// Scenario throws; the exception is logged at debug level and swallowed, and that vertex
        /// is skipped.
        /// </summary>
        public override void PopulateCoordinates(string[] parameters)
        {
            try
            {
                if (this.Scenario.HasGIS)
                {
                    // The polyline is created lazily on the first coordinate row, and later rows
                    // extend it.
                    if (Geometry == null)
                        Geometry = new PolylineClass();

                    IPointCollection points = Geometry as IPointCollection;

                    PointClass point = new PointClass();
                    point.X = Convert.ToDouble(parameters[1]);
                    point.Y = Convert.ToDouble(parameters[2]);

                    // Passing Type.Missing for both the before and after arguments appends the
                    // point at the end of the collection. Each argument needs its own variable
                    // because both are passed by ref.
                    object missing = Type.Missing;
                    object missing2 = Type.Missing;

                    points.AddPoint(point, ref missing, ref missing2);
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Only Node children pass this check; anything else is rejected before the base rules run.
        /// </summary>
        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            if (!(childGlyph is Node))
                return false;

            return base.ValidateChildLink(childGlyph);
        }

        /// <summary>
        /// Only Node parents pass this check; anything else is rejected before the base rules run.
        /// </summary>
        protected override bool ValidateParentLink(Glyph parentGlyph)
        {
            if (!(parentGlyph is Node))
                return false;

            return base.ValidateParentLink(parentGlyph);
        }
         

        /// <summary>
        /// Reflects over the public instance properties declared directly on
        /// DefaultNodesLinksValues, skipping inherited ones. Each property is copied by name from
        /// the scenario's defaults onto this glyph through SetPropertyValue. Nothing happens when
        /// Scenario is null.
        /// </summary>
        public override void ApplyDefaultValue()
        {
            if (this.Scenario != null)
            {
                Type paramsType = typeof(DefaultNodesLinksValues);

                PropertyInfo[] props = paramsType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);

                foreach (PropertyInfo p in props)
                {
                    // Relies on Scenario being a ScenarioSWMM, because the as-cast yields null for
                    // any other scenario type.
                    base.SetPropertyValue(p.Name,  (this.Scenario as ScenarioSWMM).DefaultValues.DefaultNodesLinksValues.GetPropertyValue(p.Name));
                }
            }
        }
        
        /// <summary>
        /// This is a lazy iterator, so Geometry is read only when enumeration starts. It yields
        /// nothing when Geometry is null or not a point collection, and otherwise yields points 0
        /// through PointCount-1.
        /// </summary>
        public IEnumerable<IPoint>  GetLinkVertices()
        {
            if (Geometry == null)
                yield break;

            IPointCollection pointColl = Geometry as IPointCollection;
            
            if (pointColl == null)
                yield break;

            for (int i = 0; i < pointColl.PointCount; i++)
            {
                yield return pointColl.get_Point(i);
            }
        }

        /// <summary>
        /// Starts from the base errors. For an empty column name or "ParentGlyphs", it also adds
        /// one line for a missing target and one for a missing source. For example, with no base
        /// error, no children and one parent, only the SWMM_LINK_E_TARGET text is returned and
        /// ErrorFlag becomes true. Every query resets ErrorFlag, so asking about a column with no
        /// error clears it.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string result = String.Empty;

                // Appending to an empty string turns a null base result into "" rather than null.
                result += base[columnName];

                if ((String.IsNullOrEmpty(columnName)) || columnName == "ParentGlyphs")
                {
                    if (this.ChildGlyphs.Count == 0)
                        result += Properties.Resources.SWMM_LINK_E_TARGET + Environment.NewLine;

                    if (this.ParentGlyphs.Count == 0)
                        result += Properties.Resources.SWMM_LINK_E_SOURCE + Environment.NewLine;
                }

                // TrimEnd with no arguments strips the trailing newline and any other trailing
                // whitespace, so a result holding only whitespace counts as no error.
                result = result.TrimEnd();

                this.ErrorFlag = !String.IsNullOrEmpty(result);

                return result;
            }
        }

        #endregion        
    }
}
