/*
 * Keeps an ArcObjects map in step with a scenario's glyphs and connectors, and manages the layer
 * list that is saved with the scenario. The ArcMap getter builds the map lazily from Layers, whose
 * first read creates one LocalLayer per command type and one ConnectorLayer per connector type. It
 * then draws each glyph as a feature plus a command point, and each parent-child link as a
 * two-point polyline. Several dictionaries tie glyphs to feature OIDs and back, and AddGlyph,
 * RemoveGlyph, AddConnector, RemoveConnector and the update methods keep them in step with the
 * features they create or delete. Selection, zoom and refresh go through ActiveView, which callers
 * set from outside; the DEM and flow layers are cross-checked through IDataErrorInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using VO3.BusinessObjects.GIS.Layer;
using ESRI.ArcGIS.Geometry;
using System.Windows;
using VALRENO;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using System.Runtime.Serialization;
using VALRENO.Common;
using VO3.BusinessObjects.Metadata;
using GIS.BusinessObjects;
using ThirdParty.Logger;
using ESRI.ArcGIS.ADF;
using System.Timers;
using VO3.BusinessObjects.Common;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydrology;
using VO3.BusinessObjects.Properties;
using Pri.LongPath;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using Application = System.Windows.Forms.Application;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using Point = System.Windows.Point;
using VO3.BusinessObjects.GIS.Geometry.CoordinateSystem;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;

namespace VO3.BusinessObjects.GIS
{
    [DataContract]
    [KnownType(typeof(LocalLayer))]
    [KnownType(typeof(ImportedLayer))]
    public partial class GenericMap : GISComponent, IDataErrorInfo
    {

        #region Private members
        [DataMember]
        private Guid _id;
        /// <summary>
        /// All layers in display order, group containers and their children alike. Order = 1 makes
        /// the serializer write it after TempSerilization (Order 0), whose getter first copies
        /// names, visibility and order from the live map.
        /// </summary>
        [DataMember(Order = 1)]
        private ObservableCollection<GenericLayer> _layers;
        /// <summary>
        /// DEM and flow input layers. Each must also be in Layers or its getter drops it, and the
        /// indexer reports when two of these roles point at the same layer.
        /// </summary>
        [DataMember]
        private ImportedLayer _layerDEM;
        [DataMember]
        private ImportedLayer _layerFlowPath;
        [DataMember]
        private ImportedLayer _layerFlowAccumulation;
        [DataMember]
        private ImportedLayer _layerFlowDirection;
        [DataMember]
        private ImportedLayer _layerCrosssection;
        /// <summary>
        /// Owning scenario. HasGIS gates nearly every GIS operation here, and Project.Type picks
        /// which glyph types the polygon checks inspect.
        /// </summary>
        [DataMember]
        private Scenario _scenario;
        /// <summary>
        /// Bit mask of visible SewageType flags. The SystemType getter casts it, the setter toggles
        /// bits in it, and SystemTypeFilterMap turns it into a layer filter.
        /// </summary>
        [DataMember]
        private int _systemType = 31;

        /// <summary>
        /// Live ArcObjects map. It is not serialized, so after loading it is null until ArcMap
        /// rebuilds it from Layers and the scenario's glyphs.
        /// </summary>
        private IMap _iMap;

        /// <summary>
        /// Last known view corners, kept so RestoreExtent can reapply the extent that was saved
        /// with the scenario.
        /// </summary>
        private Tuple<Point, Point, Point, Point> _mapEnvelope;

        /// <summary>
        /// Scratch workspace, opened on first use by the Workspace property.
        /// </summary>
        private IWorkspace _workspace;

        /// <summary>
        /// One LocalLayer per glyph command type, keyed by Type.Name. It is serialized, so the
        /// Layers getter reuses existing entries instead of creating them again.
        /// </summary>
        [DataMember(Order = 2)]
        private Dictionary<string, LocalLayer> _typeLayerMap;
        /// <summary>
        /// Groups keyed by GroupLayerTypes. They are persisted through the GroupLayerMap property,
        /// which strips four lookup group types on every read.
        /// </summary>
        private Dictionary<GroupLayerTypes, GroupedLayer> _groupLayerMap;

        /// <summary>
        /// One ConnectorLayer per ConnectorType, keyed by the enum's ToString() text.
        /// </summary>
        [DataMember(Order = 4)]
        private Dictionary<string, ConnectorLayer> _connectorLayerMap;

        /// <summary>
        /// Set after the first Layers read, so the command and connector layer check runs once per
        /// instance. It is not serialized, so a freshly loaded map starts false and checks again.
        /// </summary>
        private bool _layersValidated;

        /// <summary>
        /// Maps a glyph to the OID of its feature in the glyph's own LocalLayer feature class.
        /// </summary>
        private Dictionary<Glyph, int> _glyphFeatureMap;
        /// <summary>
        /// Maps a parent glyph to a child glyph to the OID of the connector polyline between them.
        /// Each pair has at most one connector feature.
        /// </summary>
        private Dictionary<Glyph, Dictionary<Glyph, int>> _connectorFeatureMap;
        /// <summary>
        /// Maps a glyph to the OID of its centroid point in CommandFeatureLayer.
        /// </summary>
        private Dictionary<Glyph, int> _commandFeatureMap;

        /// <summary>
        /// Reverse lookup from feature class ObjectClassID and OID to glyph. It is filled for both
        /// glyph features and command points, so a hit on either layer resolves to the same glyph.
        /// </summary>
        private Dictionary<int, Dictionary<int, Glyph>> _glyphGuidLookup;

        /// <summary>
        /// Maps a connector type to a connector feature OID to the schematic Connector object that
        /// feature draws.
        /// </summary>
        private Dictionary<ConnectorType, Dictionary<int, Connector>> _featureOIDConnectorLookup;

        //Timer for refreshing arc layers
        private Timer _refreshArcLayerTimer;

        //Arc layers to be refreshed
        private List<ILayer> _refreshArcLayerList;

        //The envelope of previously zoom-ed features
        //in map. It avoids multiple zooms to the same envelope
        private IEnvelope _previousZoomFeaturesEnvelope;
        #endregion

        #region Properties
        public SewageType SystemType
        {
            get { return (SewageType)this._systemType; }
            set
            {
                // XOR toggles bits, so assigning a flag that is already on turns it off. Example:
                // with mask 0b0110, assigning 0b0010 leaves 0b0100.
                this._systemType ^= (int)value;
                this.OnPropertyChanged("SystemType");
                // Rewrites the definition queries on the link and node layers. Because the default
                // refreshGraph is true, it also refreshes the view with a content change.
                this.SystemTypeFilterMap();

            }
        }
        /// <summary>
        /// Serialization hook. The value is always 0 and the setter ignores input, but reading it
        /// prepares the layer objects. With Order = 0 it is written before the ordered members
        /// _layers, _typeLayerMap, GroupLayerMap and _connectorLayerMap, so those are saved in the
        /// state this getter leaves.
        /// </summary>
        [DataMember(Order = 0)]
        public int TempSerilization
        {
            get
            {
                // Nothing is synced when the live map was never built, for example in a non-GIS
                // scenario or before the map was first read.
                if (_iMap != null)
                {
                    // Copies names, visibility and draw order from the ArcObjects map into Layers
                    // before they are written.
                    UpdateArcLayerProperties();
                    foreach (GenericLayer layer in Layers)
                    {
                        // Clears every ParentLayerId before any group runs UpdateChild, so the
                        // group calls below start from layers that all have an empty parent.
                        layer.ParentLayerId = Guid.Empty;
                    }
                    foreach (GroupedLayer layer in Layers.OfType<GroupedLayer>())
                    {
                        layer.UpdateChild();
                    }
                }
                return 0;
            }
            set
            {

            }
        }

        public Guid Id
        {
            get { return _id; }
            set { this.SetModified(_id, value); _id = value; OnPropertyChanged("Id"); }
        }
        public Scenario Scenario
        {
            get { return _scenario; }
            set { this.SetModified(_scenario, value); _scenario = value; OnPropertyChanged("Scenario"); }
        }
        public IMap ArcMap
        {
            get
            {
                try
                {
                    // Builds the map only once, and only for GIS scenarios; a non-GIS scenario
                    // gets null.
                    if (this.Scenario.HasGIS && _iMap == null)
                    {
                        // _iMap is set before layers and glyphs are added, so calls below that
                        // read ArcMap (AddGlyph, AddConnector) get this map instead of starting
                        // another build.
                        _iMap = new MapClass();
                        //Add layers to map
                        ICollection<GenericLayer> layersToAdd = Layers.ToList();
                        // Iterates a copy because imported layers that failed to load are removed
                        // from Layers inside the loop.
                        foreach (GenericLayer layer in layersToAdd)
                        {
                            layer.ParentMap = this;
                            // In effect, only layers with a loaded ArcLayer and an empty
                            // ParentLayerId go straight onto the map; grouped children are not
                            // added here.
                            if ((layer.ParentLayerId == Guid.Empty
                                || !(layer is LocalLayer))
                                && layer.ArcLayer != null
                                && layer.ParentLayerId == Guid.Empty)
                            {

                                _iMap.AddLayer(layer.ArcLayer);
                                // Moves the new layer to the end, so the map keeps the same order
                                // as Layers.
                                _iMap.MoveLayer(layer.ArcLayer, _iMap.LayerCount);
                            }
                            else if (!(layer is LocalLayer) && layer.ArcLayer == null)
                            {
                                // Imported layers without an ArcLayer are dropped from the list,
                                // while LocalLayers stay even when they have none.
                                Layers.Remove(layer);
                            }
                        }

                        // Distinct keeps a glyph listed twice from being drawn twice. The false
                        // argument means existing neighbours are not clipped while the map is
                        // rebuilt.
                        foreach (Glyph glyph in this.Scenario.Glyphs.Distinct().ToList<Glyph>())
                        {
                            AddGlyph(glyph, false);
                            foreach (Glyph child in glyph.ChildGlyphs)
                            {
                                // Draws one connector per parent-child pair; AddConnector skips
                                // pairs that are already in ConnectorFeatureMap.
                                AddConnector(glyph, child);
                            }
                        }
                        // Applies the sewage type filter with refreshGraph false, so no view
                        // refresh is attempted while the map is being built.
                        SystemTypeFilterMap(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and the partly built map is still returned. It is not
                    // rebuilt on the next read, because _iMap is no longer null.
                    Logger.Log.Debug(ex);
                }
                return _iMap;
            }
            set
            {
                _iMap = value;
                // Clearing the map also drops the view, so methods that check ActiveView for null
                // stop drawing.
                if (value == null)
                {
                    ActiveView = null;
                }
            }
        }

        /// <summary>
        /// Set from outside. Several methods test it for null first. AdjustNeighbouringPolygons,
        /// UpdateConnector, GetGlyphsWithinExtent, GetSelectedFeatures, ZoomToFeature and the
        /// refresh timer use it directly and need it set.
        /// </summary>
        public IActiveView ActiveView { get; set; }

        /// <summary>
        /// Serialized corners of the view. Reading it with a view attached replaces the stored
        /// value with the current extent, so a save captures what is on screen. Without a view it
        /// returns the last stored or loaded value.
        /// </summary>
        [DataMember]
        public Tuple<Point, Point, Point, Point> MapEnvelope
        {
            get
            {
                if (ActiveView != null)
                {
                    _mapEnvelope = new Tuple<Point, Point, Point, Point>(
                        new Point(ActiveView.Extent.Envelope.UpperLeft.X, ActiveView.Extent.Envelope.UpperLeft.Y),
                        new Point(ActiveView.Extent.Envelope.UpperRight.X, ActiveView.Extent.Envelope.UpperRight.Y),
                        new Point(ActiveView.Extent.Envelope.LowerRight.X, ActiveView.Extent.Envelope.LowerRight.Y),
                        new Point(ActiveView.Extent.Envelope.LowerLeft.X, ActiveView.Extent.Envelope.LowerLeft.Y));
                }
                return _mapEnvelope;
            }
            set
            {
                _mapEnvelope = value;
            }
        }

        /// <summary>
        /// Created empty on first access when nothing was loaded, so callers can always index it.
        /// </summary>
        public Dictionary<String, LocalLayer> TypeLayerMap
        {
            get
            {
                if (_typeLayerMap == null)
                {
                    _typeLayerMap = new Dictionary<string, LocalLayer>();
                }
                return _typeLayerMap;
            }
        }

        /// <summary>
        /// Keeps the serialized element name _groupLayerMap. Every read removes the four drainage
        /// lookup group types, so they are neither used nor saved. A null map stays null and is not
        /// created here.
        /// </summary>
        [DataMember(Name = "_groupLayerMap", Order = 3)]
        public Dictionary<GroupLayerTypes, GroupedLayer> GroupLayerMap
        {
            get
            {
                if (_groupLayerMap != null)
                {
                    if (_groupLayerMap.ContainsKey(GroupLayerTypes.DrainageConduitLookup))
                    {
                        _groupLayerMap.Remove(GroupLayerTypes.DrainageConduitLookup);
                    }
                    if (_groupLayerMap.ContainsKey(GroupLayerTypes.DrainageGrassedLookup))
                    {
                        _groupLayerMap.Remove(GroupLayerTypes.DrainageGrassedLookup);
                    }
                    if (_groupLayerMap.ContainsKey(GroupLayerTypes.DrainageInletLookupCombination))
                    {
                        _groupLayerMap.Remove(GroupLayerTypes.DrainageInletLookupCombination);
                    }
                    if (_groupLayerMap.ContainsKey(GroupLayerTypes.DrainageInletLookupOldRoundCurb))
                    {
                        _groupLayerMap.Remove(GroupLayerTypes.DrainageInletLookupOldRoundCurb);
                    }
                }
                return _groupLayerMap;
            }
            set
            {
                _groupLayerMap = value;
            }
        }
        /// <summary>
        /// Keyed by ConnectorType.ToString() and created empty on first access.
        /// </summary>
        public Dictionary<String, ConnectorLayer> ConnectorLayerMap
        {
            get
            {
                if (_connectorLayerMap == null)
                {
                    _connectorLayerMap = new Dictionary<String, ConnectorLayer>();
                }
                return _connectorLayerMap;
            }
        }

        public ObservableCollection<GenericLayer> Layers
        {
            get
            {
                if (_layers == null)
                {
                    _layers = new ObservableCollection<GenericLayer>();
                }
                // The first read per instance brings the list in line with the scenario: it drops
                // LocalLayers without a GlyphType and adds missing command and connector layers.
                // The flag is set even when the scenario is null or has no GIS, so the check does
                // not run on later reads.
                if (!_layersValidated)
                {
                    if (_scenario != null && _scenario.HasGIS)
                    {
                        // Walks backwards so RemoveAt does not shift entries that have not been
                        // visited yet.
                        for (int i = _layers.Count() - 1; i >= 0; i--)
                        {
                            // Only the list entry is removed; a matching entry in TypeLayerMap is
                            // left as it is.
                            if (_layers[i] is LocalLayer
                                && (_layers[i] as LocalLayer).GlyphType == null)
                            {
                                _layers.RemoveAt(i);
                            }
                        }
                        // Creates one LocalLayer per command type of the scenario. Glyph itself
                        // gets the name argument "Command" and becomes the layer for command
                        // points.
                        foreach (Type commandType in _scenario.GetCommandTypes().ToList())
                        {
                            LocalLayer layer = null;
                            String typeName = commandType.Name;
                            if (!TypeLayerMap.ContainsKey(typeName))
                            {
                                _typeLayerMap.Add(typeName, new LocalLayer(this, commandType, (commandType == typeof(Glyph) ? "Command" : null)));
                            }

                            // layer stays null when the map entry is already in Layers, so a
                            // deserialized layer is not added a second time.
                            if (!_layers.Contains(TypeLayerMap[typeName]))
                            {
                                layer = TypeLayerMap[typeName];
                            }

                            // Layers whose ArcLayer could not be created are not listed, but they
                            // stay in TypeLayerMap.
                            if (layer != null && layer.ArcLayer != null)
                            {
                                // Lists the layer under a group named after the type's
                                // GlyphGroupType; the ArcObjects map is not touched here.
                                this.AddLayer(layer, commandType);

                                //Set Command visibility to false
                                if (commandType == typeof(Glyph))
                                {
                                    // Command points start hidden, both on the layer object and on
                                    // its ArcObjects layer.
                                    layer.Visible = false;
                                    layer.ArcLayer.Visible = false;
                                }
                            }
                        }

                        //Read command layer
                        if (TypeLayerMap.ContainsKey(typeof(Glyph).Name))
                        {
                            // AddGlyph and RemoveGlyph create and delete command points only when
                            // this property is set.
                            CommandFeatureLayer = TypeLayerMap[typeof(Glyph).Name];
                        }

                        //Add connector layer
                        foreach (ConnectorType connectorType in ConnectorLayer.GetConectorTypes(_scenario))
                        {
                            ConnectorLayer layer = null;
                            String typeName = connectorType.ToString();
                            // Same pattern as the command layers, keyed by the connector type's
                            // text.
                            if (!ConnectorLayerMap.ContainsKey(typeName))
                            {
                                ConnectorLayerMap.Add(typeName, new ConnectorLayer(this, connectorType));
                            }

                            if (!_layers.Contains(ConnectorLayerMap[typeName]))
                            {
                                layer = ConnectorLayerMap[typeName];
                            }

                            if (layer != null && layer.ArcLayer != null)
                            {
                                // All connector layers share the group chosen for
                                // typeof(ConnectorType).
                                this.AddLayer(layer, typeof(ConnectorType));
                            }
                        }
                    }
                    _layersValidated = true;
                }
                return _layers;
            }
            set
            {
                this.SetModified(_layers, value);
                _layers = value;
                OnPropertyChanged("Layers");
            }
        }
        public IWorkspace Workspace
        {
            get
            {
                // Opened once per instance on the first read in a GIS scenario; for other
                // scenarios it stays null.
                if (this.Scenario.HasGIS && _workspace == null)
                {
                    _workspace = GISFunctions.OpenScratchWorkspace();
                }
                return _workspace;
            }
        }

        public static bool IsAddOrMoveFeature { get; set; }

        public Dictionary<Glyph, int> GlyphFeatureMap
        {
            get
            {
                if (_glyphFeatureMap == null)
                {
                    _glyphFeatureMap = new Dictionary<Glyph, int>();
                }
                return _glyphFeatureMap;
            }
        }

        public Dictionary<Glyph, Dictionary<Glyph, int>> ConnectorFeatureMap
        {
            get
            {
                if (_connectorFeatureMap == null)
                {
                    _connectorFeatureMap = new Dictionary<Glyph, Dictionary<Glyph, int>>();
                }
                return _connectorFeatureMap;
            }
        }

        public Dictionary<Glyph, int> CommandFeatureMap
        {
            get
            {
                if (_commandFeatureMap == null)
                {
                    _commandFeatureMap = new Dictionary<Glyph, int>();
                }
                return _commandFeatureMap;
            }
        }

        /// <summary>
        /// Layer for command points, set by the Layers getter from the TypeLayerMap entry named
        /// after Glyph.
        /// </summary>
        public LocalLayer CommandFeatureLayer { get; set; }

        public Dictionary<int, Dictionary<int, Glyph>> GlyphGuidLookup
        {
            get
            {
                if (_glyphGuidLookup == null)
                {
                    _glyphGuidLookup = new Dictionary<int, Dictionary<int, Glyph>>();
                }
                return _glyphGuidLookup;
            }
        }

        public Dictionary<ConnectorType, Dictionary<int, Connector>> FeatureOIDConnectorLookup
        {
            get
            {
                if (_featureOIDConnectorLookup == null)
                {
                    _featureOIDConnectorLookup = new Dictionary<ConnectorType, Dictionary<int, Connector>>();
                }
                return _featureOIDConnectorLookup;
            }
        }

        public Timer RefreshArcLayerTimer
        {
            get
            {
                if (_refreshArcLayerTimer == null)
                {
                    _refreshArcLayerTimer = new Timer();
                    // Works as a debounce for selection redraws. AutoReset false fires once, and
                    // UpdateFeatureSelection calls Stop and then Start on every change. A burst of
                    // changes less than 500 ms apart therefore gives one redraw 500 ms after the
                    // last change. Example: changes at 0, 200 and 400 ms are redrawn at 900 ms.
                    _refreshArcLayerTimer.AutoReset = false;
                    _refreshArcLayerTimer.Enabled = false;
                    _refreshArcLayerTimer.Interval = 500;
                    _refreshArcLayerTimer.Elapsed += (sender, e) =>
                    {
                        // Each queued layer is redrawn once, even when it was queued several
                        // times; ToList copies the list before the loop.
                        foreach (ILayer layer in RefreshArcLayerList.Distinct().ToList())
                        {
                            ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, layer, null);
                        }
                        // Empties the queue so the next burst starts fresh.
                        RefreshArcLayerList.Clear();
                        _refreshArcLayerTimer.Enabled = false;
                    };
                }
                return _refreshArcLayerTimer;
            }
        }

        public List<ILayer> RefreshArcLayerList
        {
            get
            {
                return _refreshArcLayerList ?? (_refreshArcLayerList = new List<ILayer>());
            }
        }

        public ImportedLayer LayerDEM
        {
            get
            {
                //Remove from map, if it is not inside this.Layers
                if (_layerDEM != null
                    && !this.Layers.Contains(_layerDEM))
                {
                    // Because Layers is read here, the first access to any of the four input layer
                    // properties can also run the Layers validation.
                    _layerDEM = null;
                }
                return _layerDEM;
            }
            set
            {
                this.SetModified(_layerDEM, value);
                _layerDEM = value;
                OnPropertyChanged("LayerDEM");
                // Notifies the other two roles as well, because the indexer check for each of them
                // compares against the DEM.
                OnPropertyChanged("LayerFlowAccumulation");
                OnPropertyChanged("LayerFlowDirection");
            }
        }
        public ImportedLayer LayerFlowPath
        {
            get
            {
                //Remove from map, if it is not inside this.Layers
                if (_layerFlowPath != null
                    && !this.Layers.Contains(_layerFlowPath))
                {
                    _layerFlowPath = null;
                }
                return _layerFlowPath;
            }
            set
            {
                this.SetModified(_layerFlowPath, value);
                _layerFlowPath = value;
                // Raises only its own change: the flow path layer is compared by the other roles'
                // checks, but the indexer has no check of its own for it.
                OnPropertyChanged("LayerFlowPath");
            }
        }
        public ImportedLayer LayerFlowAccumulation
        {
            get
            {
                //Remove from map, if it is not inside this.Layers
                if (_layerFlowAccumulation != null
                    && !this.Layers.Contains(_layerFlowAccumulation))
                {
                    _layerFlowAccumulation = null;
                }
                return _layerFlowAccumulation;
            }
            set
            {
                this.SetModified(_layerFlowAccumulation, value);
                _layerFlowAccumulation = value;
                OnPropertyChanged("LayerDEM");
                OnPropertyChanged("LayerFlowAccumulation");
                OnPropertyChanged("LayerFlowDirection");
            }
        }
        public ImportedLayer LayerFlowDirection
        {
            get
            {
                //Remove from map, if it is not inside this.Layers
                if (_layerFlowDirection != null
                    && !this.Layers.Contains(_layerFlowDirection))
                {
                    _layerFlowDirection = null;
                }
                return _layerFlowDirection;
            }
            set
            {
                this.SetModified(_layerFlowDirection, value);
                _layerFlowDirection = value;
                OnPropertyChanged("LayerDEM");
                OnPropertyChanged("LayerFlowAccumulation");
                OnPropertyChanged("LayerFlowDirection");
            }
        }

        public override BaseCoordinateSystem CoordinateSystem
        {
            get
            {
                // Falls back to the application's spatial reference setting for GIS scenarios; for
                // other scenarios it can stay null.
                if (_coordinateSystem == null && this.Scenario.HasGIS)
                {
                    _coordinateSystem = Settings.Singleton.SpatialReference;
                }
                return _coordinateSystem;
            }
            set
            {
                this.SetModified(this, "CoordinateSystem", _coordinateSystem, value);
                _coordinateSystem = value;
                // Reprojects the live map, and a null value is passed through as null. Reading
                // ArcMap here can first build the map.
                GISFunctions.ChangeSpatialReference(this.ArcMap, value == null ? null : _coordinateSystem.ArcObject);
                OnPropertyChanged("CoordinateSystem");
            }
        }

        #endregion

        #region Constructor
        public GenericMap(Scenario scenario)
        {
            // Only the scenario is set; layers, the ArcObjects map and all lookups are created
            // lazily on first use.
            _scenario = scenario;
        }

        private void AddFeatureGlyphLookup(IFeature feature, Glyph glyph)
        {
            // Two-level map: the class ID bucket is created on first use. Add then throws if the
            // same OID is already recorded in that class.
            if (!GlyphGuidLookup.ContainsKey(feature.Class.ObjectClassID))
            {
                GlyphGuidLookup.Add(feature.Class.ObjectClassID, new Dictionary<int, Glyph>());
            }
            GlyphGuidLookup[feature.Class.ObjectClassID].Add(feature.OID, glyph);
        }
        #endregion

        #region methods
        public bool IsGeometryOverlapOtherGlyphs(IPolygon newPolygon)
        {
            // Otthymo projects check the four hydrograph glyph layers and SWMM projects only
            // subcatchments. Any other project type reports no overlap.
            if (this.Scenario.Project.Type == ProjectType.Otthymo)
            {
                return IsGeometryOverlapOtherGlyphs(typeof(NasHyd), newPolygon) ||
                        IsGeometryOverlapOtherGlyphs(typeof(ScsHyd), newPolygon) ||
                        IsGeometryOverlapOtherGlyphs(typeof(StandHyd), newPolygon) ||
                        IsGeometryOverlapOtherGlyphs(typeof(WilHyd), newPolygon);
            }
            else if (this.Scenario.Project.Type == ProjectType.SWMM)
            {
                return IsGeometryOverlapOtherGlyphs(typeof(Subcatchment), newPolygon);
            }
            return false;
        }
        public bool IsGeometryOverlapOtherGlyphs(Type glyphType, IPolygon newPolygon)
        {
            // A glyph type without a LocalLayer counts as no overlap.
            LocalLayer layer = GetLocalLayer(glyphType);
            if (layer == null)
            {
                return false;
            }

            if (newPolygon == null)
            {
                return false;
            }

            // The ComReleaser releases the cursor when the using block ends, including on the
            // early return inside the loop.
            using (ComReleaser comReleaser = new ComReleaser())
            {
                // Overlaps selects features that share some area with the polygon, where neither
                // contains the other.
                var cursor = GISFunctions.SelectByLocation(layer.ArcLayer, newPolygon, esriSpatialRelEnum.esriSpatialRelOverlaps);
                comReleaser.ManageLifetime(cursor);
                IFeature feature = cursor.NextFeature();
                while (feature != null)
                {
                    // An existing feature spatially equal to the new polygon is ignored, so an
                    // unchanged polygon does not report an overlap with its own copy.
                    if (!(newPolygon as IRelationalOperator).Equals(feature.ShapeCopy))
                    {
                        return true;

                    }
                    feature = cursor.NextFeature();
                }
                return false;
            }
        }
        /// <summary>
        /// Same project dispatch as the overlap check, but asks whether the new polygon wholly
        /// contains existing polygons.
        /// </summary>
        public bool IsGeometryCoverOtherGlyphs(IPolygon newPolygon)
        {
            if (this.Scenario.Project.Type == ProjectType.Otthymo)
            {
                return IsGeometryCoverOtherGlyphs(typeof(NasHyd), newPolygon) ||
                        IsGeometryCoverOtherGlyphs(typeof(ScsHyd), newPolygon) ||
                        IsGeometryCoverOtherGlyphs(typeof(StandHyd), newPolygon) ||
                        IsGeometryCoverOtherGlyphs(typeof(WilHyd), newPolygon);
            }
            else if (this.Scenario.Project.Type == ProjectType.SWMM)
            {
                return IsGeometryCoverOtherGlyphs(typeof(Subcatchment), newPolygon);
            }
            return false;
        }
        public bool IsGeometryCoverOtherGlyphs(Type glyphType, IPolygon newPolygon)
        {
            LocalLayer layer = GetLocalLayer(glyphType);
            if (layer == null)
            {
                return false;
            }

            if (newPolygon == null)
            {
                return false;
            }

            using (ComReleaser comReleaser = new ComReleaser())
            {
                // Contains selects features that lie completely inside the new polygon.
                var cursor = GISFunctions.SelectByLocation(layer.ArcLayer, newPolygon, esriSpatialRelEnum.esriSpatialRelContains);
                comReleaser.ManageLifetime(cursor);
                IFeature feature = cursor.NextFeature();
                while (feature != null)
                {
                    if (!(newPolygon as IRelationalOperator).Equals(feature.ShapeCopy))
                    {
                        return true;

                    }
                    feature = cursor.NextFeature();
                }
                return false;
            }
        }
        /// <summary>
        /// Returns true when the new polygon would split an existing catchment polygon into
        /// separate pieces.
        /// </summary>
        public bool IsGeometryCutOtherGlyphs(IPolygon newPolygon)
        {
            if (this.Scenario.Project.Type == ProjectType.Otthymo)
            {
                return IsGeometryCutOtherGlyphs(typeof(NasHyd), newPolygon) ||
                        IsGeometryCutOtherGlyphs(typeof(ScsHyd), newPolygon) ||
                        IsGeometryCutOtherGlyphs(typeof(StandHyd), newPolygon) ||
                        IsGeometryCutOtherGlyphs(typeof(WilHyd), newPolygon);
            }
            else if (this.Scenario.Project.Type == ProjectType.SWMM)
            {
                return IsGeometryCutOtherGlyphs(typeof(Subcatchment), newPolygon);
            }
            return false;
        }
        public bool IsGeometryCutOtherGlyphs(Type glyphType, IPolygon newPolygon)
        {
            LocalLayer layer = GetLocalLayer(glyphType);
            if (layer == null)
            {
                return false;
            }

            if (newPolygon == null)
            {
                return false;
            }

            using (ComReleaser comReleaser = new ComReleaser())
            {
                var cursor = GISFunctions.SelectByLocation(layer.ArcLayer, newPolygon, esriSpatialRelEnum.esriSpatialRelOverlaps);
                comReleaser.ManageLifetime(cursor);
                IFeature feature = cursor.NextFeature();
                while (feature != null)
                {
                    if (!(newPolygon as IRelationalOperator).Equals(feature.ShapeCopy))
                    {
                        if (feature.ShapeCopy is ITopologicalOperator)
                        {
                            // Subtracts the new polygon from the existing shape; GeometryCount of
                            // the remainder counts its parts. Example: a 10 by 10 square crossed
                            // top to bottom by a 2-wide strip leaves two rectangles, so the count
                            // is 2 and a cut is reported.
                            var resultArea = ((ITopologicalOperator)feature.ShapeCopy).Difference(newPolygon) as IGeometryCollection;
                            if (resultArea != null
                                && resultArea.GeometryCount > 1)
                            {
                                return true;
                            }
                        }

                    }
                    feature = cursor.NextFeature();
                }
                return false;
            }
        }
        public void AdjustNeighbouringPolygons(Glyph glyph)
        {
            // Clips overlapping polygons of every catchment type in the project back to the
            // glyph's boundary.
            if (this.Scenario.Project.Type == ProjectType.Otthymo)
            {
                AdjustNeighbouringPolygons(typeof(NasHyd), glyph);
                AdjustNeighbouringPolygons(typeof(ScsHyd), glyph);
                AdjustNeighbouringPolygons(typeof(StandHyd), glyph);
                AdjustNeighbouringPolygons(typeof(WilHyd), glyph);
            }
            else if (this.Scenario.Project.Type == ProjectType.SWMM)
            {
                AdjustNeighbouringPolygons(typeof(Subcatchment), glyph);
            }
        }
        private void AdjustNeighbouringPolygons(Type localLayerType, Glyph glyph)
        {
            // Only a polygon glyph can clip its neighbours.
            if (glyph.Geometry == null
                || glyph.Geometry.GeometryType != esriGeometryType.esriGeometryPolygon)
            {
                return;
            }

            LocalLayer layer = GetLocalLayer(localLayerType);
            if (layer == null
                || !(layer.ArcLayer is IFeatureLayer))
            {
                return;
            }

            IFeatureLayer featureLayer = layer.ArcLayer as IFeatureLayer;
            // Skips layers whose feature class does not hold polygons.
            if (featureLayer.FeatureClass.ShapeType != esriGeometryType.esriGeometryPolygon)
            {
                return;
            }

            using (ComReleaser comReleaser = new ComReleaser())
            {
                ISpatialFilter spatialFilter = new SpatialFilterClass();
                spatialFilter.Geometry = glyph.Geometry;
                spatialFilter.GeometryField = featureLayer.FeatureClass.ShapeFieldName;
                spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelOverlaps;
                // An update cursor lets each clipped shape be written back through UpdateFeature
                // while iterating.
                IFeatureCursor cursor = (layer.ArcLayer as IFeatureLayer).FeatureClass.Update(spatialFilter, false);
                IFeature feature = cursor.NextFeature();

                comReleaser.ManageLifetime(spatialFilter);
                comReleaser.ManageLifetime(cursor);

                // The redraw area starts as the glyph's envelope and grows by each clipped
                // neighbour.
                IEnvelope envelope = glyph.Geometry.Envelope;
                // -1 when the class has no GUID field; in that case no feature is skipped as being
                // the glyph itself.
                int guidFieldIndex = (layer.ArcLayer as IFeatureLayer).FeatureClass.FindField("GUID");
                while (feature != null)
                {
                    //Don't affect itself
                    if (localLayerType.Equals(glyph.GetType()) && guidFieldIndex > -1)
                    {
                        // Compares the stored GUID text with the glyph's Id, so the glyph's own
                        // feature is not clipped by itself.
                        string guid = feature.get_Value(guidFieldIndex).ToString();
                        if (glyph.Id.ToString().Equals(guid))
                        {
                            feature = cursor.NextFeature();
                            continue;
                        }
                    }
                    ITopologicalOperator topologicalOperator = feature.ShapeCopy as ITopologicalOperator;
                    if (topologicalOperator != null)
                    {
                        // Difference removes the glyph's area from the neighbour. Example: a
                        // neighbour spanning x 0 to 10 and a glyph spanning x 8 to 12 over the
                        // same y range leave the neighbour at x 0 to 8.
                        IGeometry difference = topologicalOperator.Difference(glyph.Geometry);
                        if (difference != null)
                        {
                            feature.Shape = difference;
                            cursor.UpdateFeature(feature);
                            envelope.Union(feature.Shape.Envelope);

                            // Keeps the neighbour glyph's geometry, its command point and its
                            // connectors in step with the clipped feature.
                            Glyph neighbouringGlyph = this.GetGlyph(feature);
                            if (neighbouringGlyph != null)
                            {
                                neighbouringGlyph.Geometry = difference;
                                neighbouringGlyph.UpdateGeometryData();

                                this.UpdateCommandAndConnector(neighbouringGlyph);
                            }

                        }

                    }
                    feature = cursor.NextFeature();
                }

                // Redraws both the shapes and the selection over the combined envelope.
                ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, featureLayer, envelope);
                ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, featureLayer, envelope);
            }
        }

        public IFeature AddGlyph(Glyph glyph, bool needAdjustNeiboringPolygons)
        {

            IFeature feature = null;
            LocalLayer localLayer = null;
            try
            {
                // No feature is made when the glyph type has no LocalLayer or the glyph has no
                // geometry; the method then returns null.
                if ((localLayer = GetLocalLayer(glyph)) != null
                    && glyph.Geometry != null)
                {
                    // Project changes the glyph's geometry in place to the layer's spatial
                    // reference, so glyph.Geometry matches the stored feature afterwards.
                    glyph.Geometry.Project((localLayer.ArcLayer as IGeoDataset).SpatialReference);
                    feature = GISFunctions.CreateFeatureFromGeometry(glyph.Id, glyph.Geometry,
                     (localLayer.ArcLayer as FeatureLayerClass).FeatureClass,
                     this.ArcMap, glyph);
                }

                if (feature != null)
                {
                    // A glyph that is already on the map is removed first. Without this, the
                    // dictionary Add calls below would throw on a duplicate key and the old
                    // feature would stay behind.
                    if (this.GlyphFeatureMap.ContainsKey(glyph))
                    {
                        this.RemoveGlyph(glyph);
                    }
                    this.GlyphFeatureMap.Add(glyph, feature.OID);
                    this.AddFeatureGlyphLookup(feature, glyph);

                    // The glyph also gets a point in the command layer: the point itself, an
                    // area's centroid, or a line's midpoint.
                    if (this.CommandFeatureLayer != null)
                    {
                        IFeature commandFeature
                            = GISFunctions.CreateFeatureFromGeometry(
                                glyph.Id
                             , this.GetCentroidPointFromGeometry(glyph.Geometry)
                             , (this.CommandFeatureLayer.ArcLayer as IFeatureLayer).FeatureClass
                             , this.ArcMap
                             , glyph);
                        // Also registered in the reverse lookup, so a hit on the command point
                        // resolves to the glyph.
                        this.AddFeatureGlyphLookup(commandFeature, glyph);
                        this.CommandFeatureMap.Add(glyph, commandFeature.OID);
                    }

                    if (ActiveView != null)
                    {
                        ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography | esriViewDrawPhase.esriViewGeoSelection, null, feature.Shape.Envelope);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. The returned feature can be null, or can be the created
                // feature when a later step threw.
                Logger.Log.Debug(ex);
            }
            return feature;
        }

        public void RemoveGlyph(Glyph glyph)
        {
            IFeature commandFeature = null;
            IFeature feature = null;
            // A glyph that was never drawn, or a non-GIS scenario, leaves everything unchanged.
            if (this.Scenario.HasGIS
                && GlyphFeatureMap.ContainsKey(glyph))
            {
                // The feature is fetched before the map entries are removed, because its OID is
                // known only from GlyphFeatureMap.
                feature = (this.TypeLayerMap[glyph.GlyphType.Name].ArcLayer as IFeatureLayer).FeatureClass.GetFeature(GlyphFeatureMap[glyph]);

                //Remove glyph feature and command feature map
                GlyphFeatureMap.Remove(glyph);

                //remove from lookup GUID list
                GlyphGuidLookup[feature.Class.ObjectClassID].Remove(feature.OID);

                //Delete command feature
                if (this.CommandFeatureLayer != null)
                {
                    commandFeature = (this.CommandFeatureLayer.ArcLayer as IFeatureLayer).FeatureClass.GetFeature(CommandFeatureMap[glyph]);
                    CommandFeatureMap.Remove(glyph);

                    //remove from lookup GUID list
                    GlyphGuidLookup[commandFeature.Class.ObjectClassID].Remove(commandFeature.OID);

                }

                //Delete glyph and command feature
                GISFunctions.DeleteFeatures(new IFeature[] { feature, commandFeature });

                // Redraws the area the removed feature covered.
                if (this.ActiveView != null)
                {
                    ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography | esriViewDrawPhase.esriViewGeoSelection, null, feature.Shape.Envelope);
                }
            }
        }

        public int AddConnector(Glyph glyph, Glyph childGlyph, bool refresh = false, Connector schmeticConnector = null)
        {
            IFeature feature = null;
            ConnectorLayer connectorLayer = null;
            try
            {
                // The connector type depends on the two glyphs. Only pairs with geometry on both
                // ends and a registered ConnectorLayer get a feature.
                ConnectorType key = ConnectorLayer.GetConnectorType(glyph, childGlyph);
                if (this.Scenario.HasGIS
                    && glyph.Geometry != null
                    && childGlyph.Geometry != null
                    && ConnectorLayerMap.ContainsKey(key.ToString()))
                {
                    connectorLayer = ConnectorLayerMap[key.ToString()];
                    if (!ConnectorFeatureMap.ContainsKey(glyph))
                    {
                        ConnectorFeatureMap.Add(glyph, new Dictionary<Glyph, int>());
                    }
                    // A pair that is already drawn is left alone, and the method then returns -1.
                    if (!ConnectorFeatureMap[glyph].ContainsKey(childGlyph))
                    {
                        ISpatialReference sr = (connectorLayer.ArcLayer as IGeoDataset).SpatialReference;
                        // The parent side uses a point as it is, an area's centroid, or a
                        // polyline's ToPoint; the child side uses a polyline's FromPoint. Example:
                        // a parent link ending at (10,0) and a child node at (20,5) give a line
                        // from (10,0) to (20,5).
                        IPoint fromPoint = GetPointFromGeometry(glyph.Geometry, false);
                        IPoint toPoint = GetPointFromGeometry(childGlyph.Geometry, true);
                        // Both ends are projected to the connector layer's spatial reference
                        // before the line is built.
                        fromPoint.Project(sr);
                        toPoint.Project(sr);
                        PolylineClass line = new PolylineClass();
                        line.AddPoint(fromPoint);
                        line.AddPoint(toPoint);
                        line.Project(sr);
                        // The connector feature is created with a fresh Guid, and the parent glyph
                        // is passed along.
                        feature = GISFunctions.CreateFeatureFromGeometry(Guid.NewGuid(), line,
                                    (connectorLayer.ArcLayer as FeatureLayerClass).FeatureClass,
                                    this.ArcMap, glyph);

                        ConnectorFeatureMap[glyph].Add(childGlyph, feature.OID);

                        if (!FeatureOIDConnectorLookup.ContainsKey(key))
                        {
                            FeatureOIDConnectorLookup.Add(key, new Dictionary<int, Connector>());
                        }
                        // When no schematic Connector is passed, the first one in VisualItemSource
                        // with the same parent and child is used. If none exists, the feature is
                        // still drawn but gets no FeatureOIDConnectorLookup entry.
                        if (schmeticConnector == null)
                        {
                            schmeticConnector = this.Scenario.VisualItemSource.OfType<Connector>()
                                .Where(item => item.ParentGlyph == glyph && item.ChildGlyph == childGlyph)
                                .FirstOrDefault();
                        }
                        if (schmeticConnector != null)
                        {
                            FeatureOIDConnectorLookup[key].Add(feature.OID, schmeticConnector);
                        }
                    }
                }

                // Redraw is opt-in, so bulk callers such as the ArcMap getter draw without one
                // refresh per connector.
                if (refresh && this.ActiveView != null && feature != null)
                {
                    ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography | esriViewDrawPhase.esriViewGeoSelection, null, feature.Shape.Envelope);
                }

            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            // Returns the new OID, or -1 when nothing was created or an error was logged.
            return feature == null ? -1 : feature.OID;
        }

        public void RemoveConnector(Glyph glyph, Glyph childGlyph, bool refresh = true)
        {
            IFeature feature = null;
            ConnectorLayer connectorLayer = null;
            try
            {
                if (this.Scenario.HasGIS)
                {
                    // Only pairs whose connector type has a registered layer are handled; for
                    // other pairs nothing happens.
                    ConnectorType? key = ConnectorLayer.GetConnectorType(glyph, childGlyph);
                    if (key != null
                        && ConnectorLayerMap.ContainsKey(key.ToString()))
                    {
                        connectorLayer = ConnectorLayerMap[key.ToString()];
                        if (ConnectorFeatureMap.ContainsKey(glyph)
                            && ConnectorFeatureMap[glyph].ContainsKey(childGlyph))
                        {
                            // Fetches the feature by the OID recorded for this pair.
                            feature = (connectorLayer.ArcLayer as IFeatureLayer).FeatureClass.GetFeature(ConnectorFeatureMap[glyph][childGlyph]);
                            if (feature != null)
                            {
                                // Deletes the feature first, then drops its OID from both lookups
                                // so neither points at a deleted feature.
                                GISFunctions.DeleteFeatures(new IFeature[] { feature });

                                IEnvelope extent = feature.ShapeCopy.Envelope;

                                //remove from lookup lists
                                this.FeatureOIDConnectorLookup[(ConnectorType)key].Remove(feature.OID);

                                // This removes only this child's entry under the parent, so the
                                // parent's other child connectors stay recorded.
                                this.ConnectorFeatureMap[glyph].Remove(childGlyph);

                                // Redraw is on by default here, unlike in AddConnector.
                                if (refresh
                                    && this.ActiveView != null)
                                {
                                    ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography | esriViewDrawPhase.esriViewGeoSelection, null, feature.Shape.Envelope);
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
        /// Update connector location
        /// </summary>
        /// <param name="glyph"></param>
        /// <param name="childGlyph"></param>
        private void UpdateConnector(Glyph glyph, Glyph childGlyph)
        {
            IFeature feature = null;
            ConnectorLayer connectorLayer = null;
            if (this.Scenario.HasGIS)
            {
                ConnectorType? key = ConnectorLayer.GetConnectorType(glyph, childGlyph);
                if (key != null)
                {
                    // Indexes ConnectorLayerMap without a ContainsKey check, so a pair whose type
                    // has no layer throws. UpdateCommandAndConnector catches and logs that
                    // exception.
                    connectorLayer = ConnectorLayerMap[key.ToString()];
                    if (ConnectorFeatureMap.ContainsKey(glyph)
                        && ConnectorFeatureMap[glyph].ContainsKey(childGlyph))
                    {
                        feature = (connectorLayer.ArcLayer as IFeatureLayer).FeatureClass.GetFeature(ConnectorFeatureMap[glyph][childGlyph]);
                        if (feature != null)
                        {

                            // The old envelope is taken before the shape changes, so the redraw
                            // covers both where the line was and where it is now.
                            IEnvelope extent = feature.Shape.Envelope;
                            ISpatialReference sr = (connectorLayer.ArcLayer as IGeoDataset).SpatialReference;
                            // Uses the same end points as AddConnector: the parent's ToPoint or
                            // centroid to the child's FromPoint or centroid.
                            IPoint fromPoint = GetPointFromGeometry(glyph.Geometry, false);
                            IPoint toPoint = GetPointFromGeometry(childGlyph.Geometry, true);
                            fromPoint.Project(sr);
                            toPoint.Project(sr);
                            PolylineClass line = new PolylineClass();
                            line.AddPoint(fromPoint);
                            line.AddPoint(toPoint);
                            line.Project(sr);
                            feature.Shape = line;
                            // Store writes the new shape directly to the feature class.
                            feature.Store();

                            extent.Union(feature.Shape.Envelope);

                            ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography | esriViewDrawPhase.esriViewGeoSelection, null, extent);
                        }
                    }
                }
            }
        }

        private void UpdateCommandGlyphPosition(Glyph glyph)
        {
            // Moves the command point to the glyph's new centroid or midpoint; glyphs without a
            // command point are skipped.
            if (CommandFeatureMap.ContainsKey(glyph))
            {
                IFeature commandFeature = (this.CommandFeatureLayer.ArcLayer as IFeatureLayer).FeatureClass.GetFeature(CommandFeatureMap[glyph]);
                commandFeature.Shape = GetCentroidPointFromGeometry(glyph.Geometry);
                commandFeature.Store();
            }
        }

        public void UpdateCommandAndConnector(Glyph glyph)
        {
            try
            {
                if (this.Scenario.HasGIS)
                {
                    //Update command position
                    this.UpdateCommandGlyphPosition(glyph);

                    // For each parent and child link, AddConnector first creates a missing
                    // connector (returning -1 if one exists). UpdateConnector then reshapes it to
                    // the glyph's current position.
                    foreach (Glyph parent in glyph.ParentGlyphs)
                    {
                        this.AddConnector(parent, glyph);
                        this.UpdateConnector(parent, glyph);

                    }
                    foreach (Glyph child in glyph.ChildGlyphs)
                    {
                        this.AddConnector(glyph, child);
                        this.UpdateConnector(glyph, child);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error in any step stops the remaining updates for this glyph and is logged.
                Logger.Log.Debug(ex);
            }
        }

        public LocalLayer GetLocalLayer(Type type)
        {
            // Looks up by simple type name, so same-named types from different namespaces share
            // one entry. Returns null when no layer is registered.
            if (!TypeLayerMap.ContainsKey(type.Name))
            {
                return null;
            }
            return TypeLayerMap[type.Name];
        }
        /// <summary>
        /// Uses the runtime type of the glyph, not its GlyphType property.
        /// </summary>
        public LocalLayer GetLocalLayer(Glyph glyph)
        {
            return GetLocalLayer(glyph.GetType());
        }

        public Glyph GetGlyph(IFeature feature)
        {
            Glyph glyph = null;
            if (GlyphGuidLookup.ContainsKey(feature.Class.ObjectClassID))
            {
                // Returns null only when the feature's class has no entry; a known class with an
                // unknown OID makes the indexer throw KeyNotFoundException.
                glyph = GlyphGuidLookup[feature.Class.ObjectClassID][feature.OID];
            }
            return glyph;
        }
        /// <summary>
        /// Same lookup with an explicit class ID and OID, with the same null and exception cases.
        /// </summary>
        public Glyph GetGlyph(int classId, int oid)
        {
            Glyph glyph = null;
            if (GlyphGuidLookup.ContainsKey(classId))
            {
                glyph = GlyphGuidLookup[classId][oid];
            }
            return glyph;
        }

        public IEnumerable<Glyph> GetGlyphs(LocalLayer layer)
        {
            int classId
                = (layer.ArcLayer as FeatureLayerClass).FeatureClass.ObjectClassID;
            // Null when no glyph of that layer was drawn; otherwise a live view of the values that
            // changes as glyphs are added or removed.
            if (!GlyphGuidLookup.ContainsKey(classId))
            {
                return null;
            }
            return GlyphGuidLookup[classId].Values;
        }
        /// <summary>
        /// Lazy iterator: the features are queried only when the result is enumerated.
        /// </summary>
        public IEnumerable<Glyph> GetGlyphs(LocalLayer layer, IGeometry range)
        {
            //Get features
            IEnumerable<IFeature> features = GISFunctions.GetFeatureBySpatialRelationShip(layer.ArcLayer as IFeatureLayer, range, esriSpatialRelEnum.esriSpatialRelIntersects);
            foreach (IFeature feature in features)
            {
                yield return this.GetGlyph(feature);
            }
        }
        public IEnumerable<Glyph> GetGlyphs(IGeometry range)
        {
            List<Glyph> glyphList = new List<Glyph>();
            foreach (var layer in this.TypeLayerMap.Values)
            {
                // Skips the command point layer and the rain gauge layer, so only regular glyphs
                // within the range are returned.
                if (!layer.GlyphType.Equals(typeof(Glyph)) && !layer.GlyphType.Equals(typeof(Raingauge)))
                {
                    glyphList.AddRange(this.GetGlyphs(layer, range));
                }
            }
            return glyphList;
        }
        /// <summary>
        /// Uses the current view extent as the search range.
        /// </summary>
        public IEnumerable<Glyph> GetGlyphsWithinExtent()
        {
            return this.GetGlyphs(ActiveView.Extent);
        }

        public List<ILayer> GetNodeArcLayer()
        {
            // Matches Node and types derived directly from Node; a type two levels below Node is
            // not included. The link methods below follow the same rule with Link.
            return
                TypeLayerMap.Values
                .Where(item => item.GlyphType == typeof(Node) || item.GlyphType.BaseType == typeof(Node))
                .Select(x => x.ArcLayer).ToList();
        }
        public List<LocalLayer> GetNodeLocalLayer()
        {
            return
                TypeLayerMap.Values
                .Where(item => item.GlyphType == typeof(Node) || item.GlyphType.BaseType == typeof(Node))
                .ToList();
        }
        public List<ILayer> GetLinkArcLayer()
        {
            return
                TypeLayerMap.Values
                .Where(item => item.GlyphType == typeof(Link) || item.GlyphType.BaseType == typeof(Link))
                .Select(x => x.ArcLayer).ToList();
        }
        public List<LocalLayer> GetLinkLocalLayer()
        {
            return
                TypeLayerMap.Values
                .Where(item => item.GlyphType == typeof(Link) || item.GlyphType.BaseType == typeof(Link))
                .ToList();
        }
        /// <summary>
        /// Null when no layer is registered for that connector type.
        /// </summary>
        public ConnectorLayer GetConnectorLayer(ConnectorType connectorType)
        {
            if (!ConnectorLayerMap.ContainsKey(connectorType.ToString()))
            {
                return null;
            }
            return ConnectorLayerMap[connectorType.ToString()];
        }

        public void RefreshLocalLayerByType(Type type)
        {

            this.RefreshLocalLayerByType(new List<Type> { type });
        }
        public void RefreshLocalLayerByType(List<Type> types)
        {
            //Find layer with same type and refresh
            try
            {
                // Only types with a registered layer are refreshed. An error stops the remaining
                // types and is logged.
                foreach (Type type in types)
                {
                    if (TypeLayerMap.ContainsKey(type.Name))
                    {
                        TypeLayerMap[type.Name].Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Returns -1 when the glyph has no feature on the map.
        /// </summary>
        public int GetFeatureOID(Glyph glyph)
        {
            return GlyphFeatureMap.ContainsKey(glyph) ? GlyphFeatureMap[glyph] : -1;
        }
        public IFeature GetFeature(Glyph glyph)
        {
            // Returns null for non-GIS scenarios, null glyphs, unregistered glyph types and glyphs
            // that were never drawn.
            if (!this.Scenario.HasGIS || glyph == null || !(TypeLayerMap.ContainsKey(glyph.GlyphType.Name)) || !GlyphFeatureMap.ContainsKey(glyph))
            {
                return null;
            }
            return (this.TypeLayerMap[glyph.GlyphType.Name].ArcLayer as IFeatureLayer).FeatureClass.GetFeature(GlyphFeatureMap[glyph]);

        }

        public IEnumerable<Glyph> GetSelectedFeatureGlyphs()
        {
            // Lazy iterator over the view's selected features. Features that are not linked to a
            // glyph, such as those of imported layers, are skipped.
            if (this.Scenario.HasGIS && ActiveView != null)
            {
                var selection = ActiveView.Selection as IEnumFeature;
                if (selection != null)
                {
                    // Reset makes each enumeration start from the first selected feature.
                    selection.Reset();
                    IFeature feature = null;
                    while ((feature = selection.Next()) != null)
                    {
                        Glyph glyph = null;
                        if ((glyph = this.GetGlyph(feature)) != null)
                        {
                            yield return glyph;
                        }
                    }
                }
            }
            yield break;
        }
        /// <summary>
        /// Yields every selected feature of the map, without the HasGIS and view checks of
        /// GetSelectedFeatureGlyphs.
        /// </summary>
        public IEnumerable<IFeature> GetSelectedFeatures()
        {
            var selection = ActiveView.Selection as IEnumFeature;
            if (selection != null)
            {
                selection.Reset();
                IFeature feature = null;
                while ((feature = selection.Next()) != null)
                {
                    yield return feature;
                }
            }
        }

        /// <summary>
        /// Clears the feature selection of every layer of the map.
        /// </summary>
        public void ClearFeatureSelection()
        {
            if (this.Scenario.HasGIS)
            {
                this.ArcMap.ClearSelection();
            }
        }

        public void ZoomToGlyph(Glyph glyph)
        {
            ZoomToFeature(GetFeature(glyph));
        }
        public void ZoomToGlyph(IEnumerable<Glyph> glyphs)
        {
            // Null input and non-GIS scenarios do nothing. Undrawn glyphs give null features,
            // which ZoomToFeature skips.
            if (glyphs == null || !this.Scenario.HasGIS)
            {
                return;
            }
            IEnumerable<IFeature> features = glyphs.Select(g => GetFeature(g));
            ZoomToFeature(features);
        }
        public void ZoomToGlyph(IEnumerable<VALRENO.Common.IVisualObject> glyphs)
        {
            if (glyphs == null || !this.Scenario.HasGIS)
            {
                return;
            }
            // Objects that are not Glyph become null through the cast and are skipped the same
            // way.
            IEnumerable<IFeature> features = glyphs.Select(g => GetFeature(g as Glyph));
            ZoomToFeature(features);
        }

        public void ZoomToFeature(IFeature feature)
        {
            if (feature == null)
            {
                return;
            }
            ZoomToFeature(new IFeature[] { feature });
        }
        public void ZoomToFeature(IEnumerable<IFeature> features)
        {
            IEnvelope extent = null;
            // Builds the union envelope of all non-null features; when no usable feature is given,
            // the view is left as it is.
            if (features != null && features.Count() > 0)
            {
                foreach (var feature in features.Where(item => item != null))
                {
                    if (feature != null)
                    {
                        if (extent == null)
                        {
                            // The first feature's extent seeds the union, and the loop then unions
                            // that feature's own, possibly enlarged, extent into it.
                            extent = feature.Extent;
                        }
                        IEnvelope featureExtent = feature.Extent;
                        if (feature.Shape.GeometryType == esriGeometryType.esriGeometryPoint)
                        {
                            // A point has an empty envelope, so its width and height are set to 10
                            // to give the zoom some area. Example: a single point gives a 10 by 10
                            // box, which becomes 15 by 15 after the expansion.
                            featureExtent.Width = featureExtent.Height = 10;
                        }
                        extent.Union(featureExtent);
                    }
                }
            }

            // Expand with asRatio true scales width and height around the centre. Example: a 100
            // by 40 union becomes 150 by 60.
            if (extent != null)
            {
                //Expand by 50%
                extent.Expand(1.5, 1.5, true);

                // If the envelope is spatially equal to the last one, the call ends before the
                // view is moved or redrawn.
                if (_previousZoomFeaturesEnvelope != null
                    && (_previousZoomFeaturesEnvelope as IRelationalOperator).Equals(extent))
                {
                    return;
                }
                else
                {
                    _previousZoomFeaturesEnvelope = extent;
                }
                ActiveView.Extent = extent;
                ActiveView.Refresh();
            }
        }

        public void SelectFeature(IEnumerable<Glyph> glyphs, bool clearFeatureSelection = true, bool refreshMap = true, bool zoomToFeatures = false)
        {
            // Marks each glyph as selected, groups its features by LocalLayer and selects them one
            // layer at a time. The whole call does nothing in non-GIS scenarios.
            if (!this._scenario.HasGIS)
            {
                return;
            }

            LocalLayer localLayer;
            List<IFeature> selectGlyphs = new List<IFeature>();
            try
            {
                Dictionary<LocalLayer, List<IFeature>> layerFeatureMap = new Dictionary<LocalLayer, List<IFeature>>();
                if (clearFeatureSelection)
                {
                    this.ClearFeatureSelection();
                }
                foreach (var glyph in glyphs)
                {
                    if (glyph != null)
                    {
                        glyph.IsSelected = true;

                        localLayer = this._scenario.GISMap.GetLocalLayer(glyph);
                        IFeature feature = this._scenario.GISMap.GetFeature(glyph);
                        // Groups features by layer so that each layer's SelectFeature runs only
                        // once.
                        if (!layerFeatureMap.ContainsKey(localLayer))
                        {
                            layerFeatureMap.Add(localLayer, new List<IFeature> { feature });
                        }
                        else
                        {
                            layerFeatureMap[localLayer].Add(feature);
                        }

                        selectGlyphs.Add(feature);
                    }
                }

                foreach (LocalLayer layer in layerFeatureMap.Keys)
                {
                    // The false argument is passed for every layer; any requested clearing was
                    // already done once above through ClearFeatureSelection.
                    layer.SelectFeature(layerFeatureMap[layer], false);
                }
                if (zoomToFeatures)
                {
                    ZoomToFeature(selectGlyphs);
                }

                if (refreshMap)
                {
                    // Redraws without signalling a content change.
                    this.Refresh(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        public void UpdateFeatureSelection(IVisualObject visualObject)
        {
            int featureId = -1;
            ILayer arcLayer = null;
            try
            {
                // Copies one object's IsSelected into its ArcObjects selection set and schedules a
                // debounced redraw.
                if (!this._scenario.HasGIS)
                {
                    return;
                }
                if (visualObject is Glyph)
                {
                    Glyph glyph = visualObject as Glyph;
                    featureId = GetFeatureOID(glyph);
                    arcLayer = GetLocalLayer(glyph.GetType()).ArcLayer;
                }
                else if (visualObject is GlyphConnector)
                {
                    GlyphConnector glyphConnector = visualObject as GlyphConnector;
                    // Connectors are found through the parent-child map. An undrawn connector
                    // leaves featureId at -1, so nothing changes.
                    if (ConnectorFeatureMap.ContainsKey(glyphConnector.ParentGlyph as Glyph)
                        && ConnectorFeatureMap[glyphConnector.ParentGlyph as Glyph].ContainsKey(glyphConnector.ChildGlyph as Glyph))
                    {
                        featureId = ConnectorFeatureMap[(glyphConnector.ParentGlyph as Glyph)][(glyphConnector.ChildGlyph as Glyph)];
                        arcLayer = GetConnectorLayer(glyphConnector.ConnectorType).ArcLayer;
                    }
                }
                if (arcLayer != null && featureId != -1)
                {
                    ISelectionSet set = (arcLayer as IFeatureSelection).SelectionSet;
                    if (visualObject.IsSelected)
                    {
                        set.Add(featureId);

                    }
                    else
                    {
                        // RemoveList with count 1 removes just this OID from the set.
                        set.RemoveList(1, ref featureId);
                    }

                    RefreshArcLayerList.Add(arcLayer);
                    // Restarting the timer postpones the redraw, so layers queued by rapid
                    // selection changes are redrawn together.
                    RefreshArcLayerTimer.Stop();
                    RefreshArcLayerTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

        }
        /// <summary>
        /// Linear search; returns null when no layer has that Id.
        /// </summary>
        public GenericLayer GetLayer(Guid id)
        {
            foreach (GenericLayer candidateLayer in this.Layers)
            {
                if (candidateLayer.Id == id)
                {
                    return candidateLayer;
                }
            }
            return null;
        }
        public GenericLayer GetLayer(ILayer iLayer)
        {
            foreach (GenericLayer candidateLayer in this.Layers)
            {
                // Compares ArcObjects layer references, so only the same object matches.
                if (candidateLayer.ArcLayer == iLayer)
                {
                    return candidateLayer;
                }
            }
            return null;
        }
        #endregion

        #region Methods for adding layer

        public void OpenGISLayers(string[] files)
        {

            // Files are filtered by extension. Geodatabases are expanded into their datasets, and
            // every other accepted file is passed on as one path.
            string[] gisLayerExtensions =
                (".shp;.adf;.pkinfo;.gdb;.mdb;.lyr;.lpk;.pkinfo;.img;.bmp;.jpg;.jpeg;.png;.gif;.tif;.tiff;.bil;.bip;.bsq;.dt0;.dt1;.dt2;.lan;.gis;.jp2;.sid;.raw;.ntf;.dem;.xpm;.map;.pix;.jpc;.j2k;.j2c;.hdf;.kaf;.ecw").Split(';');
            /* Manually add support to .ecw*/
            List<string> pathToAdd = new List<string>();
            foreach (string path in files)
            {
                FileInfo fileInfo = new FileInfo(path);

                if (gisLayerExtensions.Contains(fileInfo.Extension))
                {
                    // A path containing .gdb or .mdb is opened as a workspace, and each dataset
                    // becomes its own path "workspace\dataset". Example: a geodatabase holding two
                    // datasets adds two layers.
                    if (path.ToLower().Contains(".gdb")
                        || path.ToLower().ToLower().Contains(".mdb"))
                    {

                        //Open geodatabase to search for featureclass and raster
                        IWorkspace workspace = (IWorkspace)(GISFunctions.LoadDataset(path));
                        if (workspace != null)
                        {
                            IEnumDataset enumDataset = workspace.Datasets[esriDatasetType.esriDTAny];
                            IDataset dataset;
                            while ((dataset = enumDataset.Next()) != null)
                            {
                                pathToAdd.Add(String.Format("{0}\\{1}", workspace.PathName, dataset.Name));
                            }
                        }

                    }
                    else
                    {
                        pathToAdd.Add(path);
                    }

                }
            }
            // All collected paths are added in one call, with no spatial reference override.
            if (pathToAdd.Count > 0)
            {
                AddImportedLayer(pathToAdd, null);
            }
        }


        /// <summary>
        /// Return imported layers
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="iSpatialReference"></param>
        /// <returns></returns>
        public List<ImportedLayer> AddImportedLayer(IEnumerable<string> paths, ISpatialReference iSpatialReference = null)
        {
            List<ImportedLayer> importedLayers = new List<ImportedLayer>();
            try
            {
                // Paths are added one by one. An exception stops the rest, and the layers already
                // added are returned.
                foreach (var path in paths)
                {
                    importedLayers.Add(AddImportedLayer(path, iSpatialReference));
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return importedLayers;
        }

        /// <summary>
        /// Return imported layer
        /// </summary>
        /// <param name="path"></param>
        /// <param name="iSpatialReference"></param>
        /// <returns></returns>
        public ImportedLayer AddImportedLayer(string path, ISpatialReference iSpatialReference = null)
        {
            ImportedLayer layer = null;
            try
            {
                if ((layer = new ImportedLayer(path, this)) != null)
                {
                    this.AddLayer(layer);
                    // When the source did not load, AddLayer has already taken the layer out of
                    // Layers, yet the object is still returned to the caller.
                    if (layer.ArcLayer != null)
                    {
                        // A supplied spatial reference overrides the layer's own; null keeps the
                        // layer's own.
                        if (iSpatialReference != null)
                        {
                            GISFunctions.ChangeSpatialReference(layer.ArcLayer, iSpatialReference);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                Logger.Log.Debug(ex);
            }
            return layer;
        }

        public bool AddImportedLayer(ImportedLayer importedLayer)
        {

            // Returns false for null or for a layer already in Layers, so the same object is not
            // added twice through this method.
            if (importedLayer != null
                && !this.Layers.Contains(importedLayer))
            {
                this.AddLayer(importedLayer);
                return true;
            }
            return false;
        }

        public void AddBaseMapLayer()
        {
            // Skips the base map when any layer name contains openstreetmap in any letter case.
            // Otherwise it loads the base map layer file from the application's Resources folder.
            foreach (GenericLayer genericLayer in this._layers)
            {
                if (genericLayer.Name.ToLower().Contains("openstreetmap"))
                {
                    return;
                }
            }
            // Added through AddLayer, so it is dropped again if the file does not load.
            this.AddLayer(new ImportedLayer(Application.StartupPath + "\\" + @"Resources\BasemapLayers\OpenStreetMap.lyr", this));

        }

        #endregion

        public void AddLayer(GenericLayer layer)
        {
            try
            {
                // Adds the layer to the list first, then to the end of the ArcObjects map's layer
                // order. A layer without an ArcLayer is taken out of the list again.
                this._layers.Add(layer);

                if (layer.ArcLayer != null)
                {
                    // Reading ArcMap here can build the map on first use.
                    this.ArcMap.AddLayer(layer.ArcLayer);
                    this.ArcMap.MoveLayer(layer.ArcLayer, this.ArcMap.LayerCount);
                }
                else
                {
                    this._layers.Remove(layer);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        public void AddLayer(GenericLayer layer, Type commandType)
        {

            GroupedLayer group;
            try
            {
                // Finds the group named after the type's GlyphGroupType, creating it on first use,
                // and records the layer as its child. Neither layer is put on the ArcObjects map
                // here.
                GlyphGroupType groupType = GlyphGroupAttribute.GetGroupType(commandType);
                group = _layers.OfType<GroupedLayer>().Where(item => item.Name == groupType.ToString()).FirstOrDefault();
                if (group == null)
                {
                    group = new GroupedLayer(this);
                    group.Name = groupType.ToString();
                    _layers.Add(group);
                }
                layer.ParentLayerId = group.Id;
                this._layers.Add(layer);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public void AddGroupLayer(IEnumerable<GenericLayer> layers, String name)
        {
            GroupedLayer group = new GroupedLayer(this);
            group.Name = name;
            foreach (GenericLayer layer in layers)
            {
                // Each member leaves the top level of the map and is reparented; only the new
                // group is then added to the map through AddLayer.
                this.ArcMap.DeleteLayer(layer.ArcLayer);
                layer.ParentLayerId = group.Id;
            }
            this.AddLayer(group);
        }
        public void RemoveLayer(ILayer layer)
        {
            // Unknown layers are ignored; a known one leaves both Layers and the map.
            GenericLayer genericLayer = this.GetLayer(layer);
            if (genericLayer != null)
            {
                this.Layers.Remove(genericLayer);
                this.ArcMap.DeleteLayer(layer);
            }
        }

        public void UpdateArcLayerProperties()
        {
            try
            {
                if (this.ArcMap != null)
                {
                    ILayer layer;

                    // Enumerates all map layers in map order, descending into groups because the
                    // recursive flag is true.
                    IEnumLayer iEnumLayer = ArcMap.get_Layers(null, true);
                    iEnumLayer.Reset();
                    int currentLocation = 0;
                    while ((layer = iEnumLayer.Next()) != null)
                    {
                        GenericLayer genericLayer = this.GetLayer(layer);
                        if (genericLayer != null)
                        {
                            genericLayer.Name = layer.Name;
                            genericLayer.Visible = layer.Visible;
                            // Moves each matched layer to its turn in the map order, so Layers
                            // follows the map. Example: map order B, A with Layers [A, B]: B is
                            // found at 1 and moved to 0, giving [B, A]; A is then already at 1.
                            if (Layers.IndexOf(genericLayer) != currentLocation && currentLocation < Layers.Count)
                            {
                                Layers.Move(Layers.IndexOf(genericLayer), currentLocation);
                            }
                            // The position advances only for layers that have a matching object in
                            // Layers.
                            currentLocation++;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public void Refresh(bool contentChanged = false)
        {
            if (this.ActiveView != null)
            {
                // ContentsChanged is sent only when asked, before the full redraw.
                if (contentChanged)
                {
                    ActiveView.ContentsChanged();
                }
                ActiveView.Refresh();
            }
        }
        public void PartialRefresh(esriViewDrawPhase drawPhase)
        {
            if (this.Scenario.HasGIS
                && this.ActiveView != null)
            {
                // Redraws the given phase over the whole view; nothing happens without GIS or a
                // view.
                ActiveView.PartialRefresh(drawPhase, null, null);
            }
        }

        public void RestoreExtent()
        {
            IEnvelope extent = new EnvelopeClass();

            // Picks the extent in this order: the saved corners, then a default box for the focus
            // map's spatial reference, then a fixed square centred on the origin. It then adds the
            // base map and redraws.
            if (this.ActiveView != null)
            {
                // Reads the field rather than MapEnvelope, whose getter would replace the saved
                // corners with the current view extent.
                if (_mapEnvelope != null)
                {
                    extent.UpperLeft = new PointClass { X = _mapEnvelope.Item1.X, Y = _mapEnvelope.Item1.Y };
                    extent.UpperRight = new PointClass { X = _mapEnvelope.Item2.X, Y = _mapEnvelope.Item2.Y };
                    extent.LowerRight = new PointClass { X = _mapEnvelope.Item3.X, Y = _mapEnvelope.Item3.Y };
                    extent.LowerLeft = new PointClass { X = _mapEnvelope.Item4.X, Y = _mapEnvelope.Item4.Y };
                }
                else if (this.ActiveView.FocusMap != null
                    && this.ActiveView.FocusMap.SpatialReference != null)
                {
                    extent = DefaultExtent(this.ActiveView.FocusMap.SpatialReference);
                }
                else
                {
                    extent = new EnvelopeClass() { XMax = 19987400, XMin = -19987400, YMax = 19987400, YMin = -19987400 };
                }
                // The base map is added only when a view exists, and after the extent has been
                // chosen.
                this.AddBaseMapLayer();
                ActiveView.Extent = extent;
                this.Refresh();
            }

        }

        private static IEnvelope DefaultExtent(ISpatialReference spatialReference)
        {
            // hard-coded centroids for standard zones
            double xMid = 630084.0;
            double yMid = 4833478.0;
            // Picks a centre by the spatial reference's factory code; codes not listed keep the
            // initial centre.
            if (spatialReference.FactoryCode == 26910)
            {
                xMid = 473868.0;
                yMid = 5366974.0;
            }
            else if (spatialReference.FactoryCode == 26911)
            {
                xMid = 705301.0;
                yMid = 5660073.0;
            }
            else if (spatialReference.FactoryCode == 26912)
            {
                xMid = 336498.0;
                yMid = 5935497.0;
            }
            else if (spatialReference.FactoryCode == 26913)
            {
                xMid = 386249.0;
                yMid = 5776198.0;
            }
            else if (spatialReference.FactoryCode == 26914)
            {
                xMid = 634390.0;
                yMid = 5527946.0;
            }
            else if (spatialReference.FactoryCode == 26915)
            {
                xMid = 392553.0;
                yMid = 5513643.0;
            }
            else if (spatialReference.FactoryCode == 26916)
            {
                xMid = 335817.0;
                yMid = 5365369.0;
            }
            else if (spatialReference.FactoryCode == 26918)
            {
                xMid = 445253.0;
                yMid = 5030442.0;
            }
            else if (spatialReference.FactoryCode == 26919)
            {
                xMid = 332520.0;
                yMid = 5189116.0;
            }
            else if (spatialReference.FactoryCode == 26920)
            {
                xMid = 453777.0;
                yMid = 4946070.0;
            }
            else if (spatialReference.FactoryCode == 26921)
            {
                xMid = 561869.0;
                yMid = 5181316.0;
            }
            else if (spatialReference.FactoryCode == 26922)
            {
                xMid = 371709.0;
                yMid = 5269531.0;
            }

            double dist = 10000;

            // Builds a square with sides of 2 × dist around the centre. Example: the initial
            // centre (630084, 4833478) gives X 620084 to 640084 and Y 4823478 to 4843478.
            EnvelopeClass xyDomainByZone = new EnvelopeClass();
            (xyDomainByZone as IEnvelope).PutCoords(xMid - dist, yMid - dist, xMid + dist, yMid + dist);

            return xyDomainByZone;
        }
        private void SystemTypeFilterMap(bool refreshGraph = true)
        {
            try
            {
                // Only SWMM scenarios with a built map are filtered; otherwise nothing happens.
                if (this._iMap == null
                    || !(this.Scenario is ScenarioSWMM))
                {
                    return;
                }

                ScenarioSWMM scenario = this.Scenario as ScenarioSWMM;
                // Applies to every link and node layer; Union drops repeated layer references.
                var layers = scenario.GISMap.GetLinkArcLayer().Union(scenario.GISMap.GetNodeArcLayer());
                // A base condition that is always true lets each exclusion be appended with "
                // and". With every flag on, the filter stays 1 = 1 and all features are shown.
                String displayFilter = "1 = 1";
                foreach (SewageType sewageType in Enum.GetValues(typeof(SewageType)))
                {
                    // Each non-Blank flag that shares no bit with the mask excludes features whose
                    // SystemType text is that flag's name. Example: for flags named X and Y with
                    // only X on, the filter becomes 1 = 1 and "SystemType" <> 'Y'.
                    if (sewageType != SewageType.Blank && ((this.SystemType & sewageType) == 0))
                    {

                        displayFilter += String.Format(" and \"SystemType\" <> '{0}'", sewageType.ToString());

                    }
                }
                foreach (var layer in layers)
                {
                    if (layer != null)
                    {
                        (layer as IFeatureLayerDefinition).DefinitionExpression = displayFilter;

                    }
                }


                // Refreshes with a content change unless the caller asked not to.
                if (refreshGraph)
                {
                    this.Scenario.GISMap.Refresh(true);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Hidden from property grids; returns an empty string when the column is valid.
        /// </summary>
        [Browsable(false)]
        public override string this[string columnName]
        {
            get
            {
                string ret = "";
                if (!string.IsNullOrEmpty(columnName))
                {
                    // The DEM, flow accumulation and flow direction columns each fail when their
                    // layer also fills another of the four roles; MicroDrainage checks all three.
                    // All cases share one condition, so at most one message is added.
                    if (((columnName == @"LayerDEM" || columnName == @"MicroDrainage")
                                && this.LayerDEM != null &&
                                (this.LayerDEM == this.LayerFlowPath ||
                                 this.LayerDEM == this.LayerFlowAccumulation ||
                                 this.LayerDEM == this.LayerFlowDirection))
                        || ((columnName == @"LayerFlowAccumulation" || columnName == @"MicroDrainage")
                                && this.LayerFlowAccumulation != null &&
                                (this.LayerFlowAccumulation == this.LayerFlowPath ||
                                 this.LayerFlowAccumulation == this.LayerDEM ||
                                 this.LayerFlowAccumulation == this.LayerFlowDirection))
                        || ((columnName == @"LayerFlowDirection" || columnName == @"MicroDrainage")
                                && this.LayerFlowDirection != null &&
                                (this.LayerFlowDirection == this.LayerFlowPath ||
                                 this.LayerFlowDirection == this.LayerFlowAccumulation ||
                                 this.LayerFlowDirection == this.LayerDEM)))
                    {
                        ret += Resources.GENERICMAP_E_MICRODRAINAGESAMELAYER + Environment.NewLine;
                    }
                }


                // Strips the trailing newline so a single message has no line break at its end.
                ret = ret.TrimEnd(Environment.NewLine.ToCharArray());
                return ret;
            }
        }

        #region private method

        private IPoint GetPointFromGeometry(IGeometry geometry, bool getFromPointInPolyline)
        {
            // A point is used as it is and an area gives its centroid. Any other geometry is read
            // as a polyline: its FromPoint when the flag is true, its ToPoint otherwise. A
            // geometry that is none of these throws on the null cast.
            if (geometry is IPoint)
            {
                return geometry as IPoint;
            }
            else if (geometry is IArea)
            {
                return (geometry as IArea).Centroid;
            }
            if (getFromPointInPolyline)
            {
                return (geometry as IPolyline).FromPoint;
            }
            else
            {
                return (geometry as IPolyline).ToPoint;
            }
        }

        private IPoint GetCentroidPointFromGeometry(IGeometry geometry)
        {
            if (geometry is IPoint)
            {
                return geometry as IPoint;
            }
            else if (geometry is IArea)
            {
                return (geometry as IArea).Centroid;
            }
            // A line gives its midpoint, because QueryPoint uses ratio 0.5 with asRatio true.
            // Example: a polyline 100 units long gives the point 50 units along it.
            IPoint point = new PointClass();
            (geometry as IPolyline).QueryPoint(esriSegmentExtension.esriNoExtension, 0.5, true, point);
            return point;
        }

        #endregion
    }
}
