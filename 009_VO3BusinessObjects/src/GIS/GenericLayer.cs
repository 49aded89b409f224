/*
 * Wraps an ArcObjects layer with serializable settings (id, name, visibility, parent layer,
 * symbology and labels) and pushes those settings onto the live layer. Most setters pass the old
 * and new value to SetModified before overwriting, then raise a change notification. Visible,
 * LabelEnabled and LabelExpression also change the ArcObjects layer or its selection and ask the
 * parent map to redraw. Layers form a tree through ParentLayerId: IsGloballyVisible walks it
 * upward, and hiding a layer clears the selections of its direct children. GenericSymbol stores a
 * style-gallery index with optional size, angle and colour, and rebuilds cloned ArcObjects symbols
 * or colour ramps for SetupSymbolRenderer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using VALRENO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using GIS.BusinessObjects;
using ESRI.ArcGIS.Geometry;
using VO3.BusinessObjects.GIS.Layer;
using ThirdParty.Logger;
using System.Collections;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using System.Windows.Media;

namespace VO3.BusinessObjects.GIS
{
    /// <summary>
    /// The KnownType entries let the data contract serializer write and read the listed subclasses
    /// and the symbol type wherever a GenericLayer-typed member holds them.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ConnectorLayer))]
    [KnownType(typeof(GroupedLayer))]
    [KnownType(typeof(LocalLayer))]
    [KnownType(typeof(ImportedLayer))]
    [KnownType(typeof(GenericSymbol))]

    public class GenericLayer : GISComponent
    {
        /// <summary>
        /// This is Guid.Empty until the constructor assigns a fresh Guid.
        /// </summary>
        [DataMember]
        private Guid _id = new Guid();
        [DataMember]
        private GenericMap _parentmap = null;
        [DataMember]
        private string _name = null;
        /// <summary>
        /// This field is not a data member, so a deserialized layer has no ArcObjects layer until
        /// one is assigned.
        /// </summary>
        protected ILayer _arcLayer = null;
        [DataMember]
        private bool _visible = true;
        [DataMember]
        private GenericSymbol _symbolWrapper = null;
        /// <summary>
        /// The outer key is a field name and the inner key is a field value mapped to its symbol;
        /// SetupSymbolRenderer renders on the first outer key, and GetLayerSymbols supplies the
        /// value/symbol pairs of every outer key.
        /// </summary>
        [DataMember]
        private Dictionary<string, Dictionary<string, GenericSymbol>> _uniqueSymbolWrappers = null;
        [DataMember]
        private LayerRendererType _rendererType = LayerRendererType.None;
        /// <summary>
        /// Guid.Empty marks a top-level layer, and IsGloballyVisible stops its upward walk there.
        /// </summary>
        [DataMember]
        private Guid _parentLayerId = Guid.Empty;
        [DataMember]
        private bool _labelEnabled = false;
        [DataMember]
        private string _labelExpression = string.Empty;
        public Guid Id
        {
            get { return _id; }
            set
            {
                // SetModified receives both the old and the new value, so it has to run before the
                // field is overwritten.
                SetModified(_id, value);
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public GenericMap ParentMap
        {
            get { return _parentmap; }
            set
            {
                SetModified(_parentmap, value);
                _parentmap = value;
                OnPropertyChanged("ParentMap");
            }
        }

        public virtual ILayer ArcLayer
        {
            get { return _arcLayer; }
            set
            {
                SetModified(_arcLayer, value);
                _arcLayer = value;
                OnPropertyChanged("ArcLayer");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                SetModified(_name, value);
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                // Returning early on an unchanged value skips change tracking, selection clearing
                // and the redraw.
                if (value == _visible) { return; }
                SetModified(_visible, value);                
                _visible = value;
                // Hiding a layer clears its own selection and the selections of layers whose
                // ParentLayerId equals this Id; it only reaches direct children, not deeper
                // descendants.
                if (!_visible)
                {
                    if (this.ArcLayer is IFeatureSelection)
                    {
                        (this.ArcLayer as IFeatureSelection).Clear();
                    }
                    foreach (var item in this.ParentMap.Layers)
                    {
                        if (item.ParentLayerId == this.Id)
                        {
                            if (item.ArcLayer is IFeatureSelection)
                            {
                                (item.ArcLayer as IFeatureSelection).Clear();
                            }
                        }
                    }
                    // Only the selection draw phase is redrawn so that the cleared selections
                    // disappear from the view.
                    ParentMap.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection);
                }
                OnPropertyChanged("Visible");
            }
        }

        /// <summary>
        /// The result is true only when this layer and every ancestor found in the parent map are
        /// visible, checked recursively. For example, if this layer and its parent are visible but
        /// the grandparent is hidden, the result is false. If a parent id matches no layer in the
        /// map, the walk stops and the layer's own flag is kept.
        /// </summary>
        public bool IsGloballyVisible
        {
            get
            {
                bool returnValue = _visible;
                if (returnValue && this.ParentMap != null && this.ParentLayerId != Guid.Empty)
                {
                    var parentLayer = (from item in this.ParentMap.Layers where item.Id == this.ParentLayerId select item).FirstOrDefault();
                    if (parentLayer != null)
                    {
                        returnValue = parentLayer.Visible ? parentLayer.IsGloballyVisible : false; ;
                    }
                }
                return returnValue;
            }
        }

        public Guid ParentLayerId
        {
            get { return _parentLayerId; }
            set
            {
                SetModified(_parentLayerId, value);
                _parentLayerId = value;
                OnPropertyChanged("ParentLayerId");
            }
        }
        
        /// <summary>
        /// This is stored symbology only; it reaches the ArcObjects layer when SetupSymbolRenderer
        /// runs.
        /// </summary>
        public GenericSymbol SymbolWrapper
        {
            get { return _symbolWrapper; }
            set
            {
                _symbolWrapper = value;
            }
        }

        public Dictionary<string, Dictionary<string, GenericSymbol>> UniqueSymbolWrappers
        {
            // The dictionary is created on first read, so callers never get null, even after
            // deserializing a null field.
            get
            {
                if (_uniqueSymbolWrappers == null)
                {
                    _uniqueSymbolWrappers = new Dictionary<string, Dictionary<string, GenericSymbol>>();
                }
                return _uniqueSymbolWrappers;
            }
            set
            {
                _uniqueSymbolWrappers = value;
                OnPropertyChanged("UniqueSymbolWrappers");
            }
        }

        /// <summary>
        /// The value picks the branch in SetupSymbolRenderer: UniqueValue for feature layers, and
        /// Classify for rasters that have no stored colour ramp.
        /// </summary>
        public LayerRendererType RendererType
        {
            get { return _rendererType; }
            set
            {
                _rendererType = value;
            }
        }

        public bool LabelEnabled
        {
            get { return _labelEnabled; }
            set
            {
                if (_labelEnabled == value) { return; }

                _labelEnabled = value;
                OnPropertyChanged("LabelEnabled");
                // Only layers that support geo-feature annotation display the change; for any
                // other layer the flag is just stored.
                IGeoFeatureLayer geoLayer = _arcLayer as IGeoFeatureLayer;
                if (geoLayer != null)
                {
                    geoLayer.DisplayAnnotation = value;
                }
                if (this.ParentMap != null && this.ParentMap.ActiveView != null)
                {
                    // The geography phase of the whole view is redrawn so that labels appear or
                    // vanish.
                    this.ParentMap.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                }
            }
        }

        public string LabelExpression
        {
            get { return _labelExpression; }
            set
            {
                if (_labelExpression == value) { return; }

                _labelExpression = value;
                OnPropertyChanged("LabelExpression");
                // Applying the expression also reapplies the current LabelEnabled flag to the
                // layer.
                UpdateLabelExpression();
            }
        }

        /// <summary>
        /// The layer gets a new unique id and is tied to its map at construction.
        /// </summary>
        public GenericLayer(GenericMap genericMap)
        {
            _id = Guid.NewGuid();
            _parentmap = genericMap;
        }

        /// <summary>
        /// An empty QueryFilterClass matches every feature, and esriSelectionResultNew replaces the
        /// current selection. The method returns false when the layer cannot select or the call
        /// throws, and the exception is logged at debug level.
        /// </summary>
        public bool SelectAllFeatures()
        {
            bool returnValue = false;
            try
            {
                if (this.ArcLayer is IFeatureSelection)
                {
                    (_arcLayer as IFeatureSelection).SelectFeatures(new QueryFilterClass(), esriSelectionResultEnum.esriSelectionResultNew, false);
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return returnValue;
        }

        /// <summary>
        /// The feature's OID is added to the layer's selection set, optionally after clearing it
        /// first. The map is not redrawn here; Refresh or a map redraw shows the change.
        /// </summary>
        public bool SelectFeature(IFeature feature, bool clearSelected)
        {
            bool returnValue = false;
            try
            {
                if (this.ArcLayer is IFeatureSelection)
                {
                    if (clearSelected)
                    {
                        (_arcLayer as IFeatureSelection).Clear();
                    }
                    (_arcLayer as IFeatureSelection).SelectionSet.Add(feature.OID);
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return returnValue;
        }
        /// <summary>
        /// If a feature throws partway through the loop, the OIDs added before it stay selected and
        /// the method returns false.
        /// </summary>
        public bool SelectFeature(IEnumerable<IFeature> features, bool clearSelected)
        {
            bool returnValue = false;
            try
            {
                if (this.ArcLayer is IFeatureSelection)
                {
                    if (clearSelected)
                    {
                        (_arcLayer as IFeatureSelection).Clear();
                    }
                    foreach (var feature in features)
                    {
                        (_arcLayer as IFeatureSelection).SelectionSet.Add(feature.OID);
                    }
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return returnValue;
        }

        /// <summary>
        /// RemoveList is called with a count of 1 and the single OID passed by ref. Layers that
        /// cannot select, and failures, are ignored apart from a debug log.
        /// </summary>
        public void RemoveSelection(IFeature feature)
        {
            try
            {
                if (this.ArcLayer is IFeatureSelection)
                {
                    int oid = feature.OID;
                    (this._arcLayer as IFeatureSelection).SelectionSet.RemoveList(1, ref oid);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public IEnumerable<IFeature> GetSelectedArcFeatures()
        {
            // A layer that is not a feature layer is passed as null by the as-cast.
            return GISFunctions.GetSelectedFeatures(this.ArcLayer as IFeatureLayer);
        }

        public IEnumerable<IFeature> GetAllArcFeatures(bool recyleCursor = false)
        {
            // An empty string is passed as the filter argument, and the cursor recycling flag is
            // forwarded unchanged.
            return GISFunctions.GetFeatures(this.ArcLayer as IFeatureLayer, string.Empty, recyleCursor);
        }

        /// <summary>
        /// Only this layer's geography is redrawn, and only when the map has an active view.
        /// </summary>
        public void Refresh()
        {
            if (this.ParentMap.ActiveView != null)
            {
                this.ParentMap.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, this.ArcLayer, null);
            }
        }


        /// <summary>
        /// The label expression is applied to the layer, annotation is set from LabelEnabled, and
        /// the graphics phase is redrawn. Layers without geo-feature support are left untouched.
        /// </summary>
        public void UpdateLabelExpression()
        {
            IGeoFeatureLayer geoLayer = _arcLayer as IGeoFeatureLayer;
            if (geoLayer != null)
            {
                GISFunctions.LayerLabel(geoLayer, _labelExpression);
                geoLayer.DisplayAnnotation = this.LabelEnabled;
                if (this.ParentMap != null && this.ParentMap.ActiveView != null)
                {
                    this.ParentMap.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }
            }
        }

        /// <summary>
        /// Puts the stored symbology on the ArcObjects layer: the unique-value symbols on the
        /// stored field, else the single symbol, or the colour ramp of a raster layer. A layer with
        /// nothing stored keeps the renderer it was created with.
        /// </summary>
        protected void SetupSymbolRenderer()
        {
            try
            {
                // The value is null when no unique-value symbols are stored, and control then
                // falls through to the single-symbol branch.
                string field = UniqueSymbolWrappers.Keys.FirstOrDefault();
                if (RendererType == LayerRendererType.UniqueValue && field != null && _arcLayer is IFeatureLayer)
                {
                    GISFunctions.SetFeatureLayerSymbols(_arcLayer as IFeatureLayer, field, GetLayerSymbols());
                }
                else if (SymbolWrapper != null && _arcLayer is IGeoFeatureLayer)
                {
                    // LoadSymbol may return null, in which case the layer keeps its current
                    // renderer.
                    ISymbol symbol = SymbolWrapper.LoadSymbol();
                    if (symbol != null)
                    {
                        (_arcLayer as IGeoFeatureLayer).Renderer = new SimpleRendererClass { Symbol = symbol, Label = SymbolWrapper.Label };
                    }
                }
                else if (_arcLayer is IRasterLayer)
                {
                    IRasterLayer rasterLayer = _arcLayer as IRasterLayer;
                    // A ramp is only produced when the stored wrapper has the ClassColorRamps
                    // style; otherwise the result is null.
                    IColorRamp colorRamp = SymbolWrapper == null ? null : SymbolWrapper.LoadColorRamp();
                    if (colorRamp != null)
                    {
                        // Update runs after the raster is bound and again after the ramp is
                        // assigned, so the renderer is rebuilt with both the raster and the new
                        // ramp.
                        IRasterStretchColorRampRenderer renderer = new RasterStretchColorRampRendererClass();
                        renderer.Raster = rasterLayer.Raster;
                        renderer.Update();
                        renderer.ColorRamp = colorRamp;
                        renderer.Update();
                        rasterLayer.Renderer = renderer;
                    }
                    else if (RendererType == LayerRendererType.Classify)
                    {
                        // A classified renderer is used only when no colour ramp is stored.
                        rasterLayer.Renderer = GISFunctions.ClassifyRenderer(rasterLayer.Raster);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// The nested dictionary is flattened into (field value, symbol) pairs, and each symbol is
        /// loaded as the sequence is enumerated. Enumerating twice loads the symbols twice, and a
        /// failed load is yielded as whatever LoadSymbol returned. The method is virtual so
        /// subclasses can supply their own pairs.
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<string, ESRI.ArcGIS.Display.ISymbol>> GetLayerSymbols()
        {
            foreach (string key in UniqueSymbolWrappers.Keys)
            {
                foreach (string value in UniqueSymbolWrappers[key].Keys)
                {
                    ISymbol symbol = UniqueSymbolWrappers[key][value].LoadSymbol();
                    yield return new KeyValuePair<string, ISymbol>(value, symbol);
                }
            }
        }
        public enum LayerRendererType
        {
            Simple,
            UniqueValue,
            Classify,
            Stretched,
            None
        }


        /// <summary>
        /// The layer shows by its Name, which may be null, wherever it is converted to text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }


    /// <summary>
    /// Describes a symbol chosen from the symbology control's style gallery by style class and
    /// index, with optional size, angle and colour overrides applied when it is loaded.
    /// </summary>
    [DataContract]
    public class GenericSymbol : VALRENOObject
    {
        /// <summary>
        /// LoadSymbol and LoadColorRamp read a negative index as 0.
        /// </summary>
        [DataMember]
        private int _index;      // the index associated with the symbol
        [DataMember]
        private string _label;
        /// <summary>
        /// A null size or angle keeps the gallery item's own value.
        /// </summary>
        [DataMember]
        private double? _size;
        [DataMember]
        private double? _angle;
        /// <summary>
        /// Only the R, G and B channels reach the ArcObjects colour; alpha is not used.
        /// </summary>
        [DataMember]
        private System.Windows.Media.Color _color;
        [DataMember]
        private StyleClass _style;

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                OnPropertyChanged("SymbolName");
            }
        }

        public double? Size
        {
            get { return _size; }
            set
            {
                _size = value;
                OnPropertyChanged("Size");
            }
        }

        public double? Angle
        {
            get { return _angle; }
            set
            {
                _angle = value;
                OnPropertyChanged("Angle");
            }
        }

        public System.Windows.Media.Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                OnPropertyChanged("Color");
            }
        }

        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                OnPropertyChanged("Label");
            }
        }

        public StyleClass Style
        {
            get { return _style; }
            set
            {
                _style = value;
                OnPropertyChanged("Style");
            }
        }

        /// <summary>
        /// The shorter overloads leave unset fields at their defaults: a null size and angle, and a
        /// default Color with all channels zero.
        /// </summary>
        public GenericSymbol(int index, double? size, double? angle, System.Windows.Media.Color color, StyleClass style)
        {
            _index = index;
            _size = size;
            _angle = angle;
            _color = color;
            _style = style;
        }
        public GenericSymbol(int index, double? size, System.Windows.Media.Color color, StyleClass style)
        {
            _index = index;
            _size = size;
            _color = color;
            _style = style;
        }

        public GenericSymbol(int index, StyleClass style, System.Windows.Media.Color color)
        {
            _index = index;
            _style = style;
            _color = color;
        }
        public GenericSymbol(int index, StyleClass style)
        {
            _index = index;
            _style = style;
        }

        /// <summary>
        /// The gallery item is cloned before it is changed, so the shared gallery entry stays
        /// untouched, and the result is cloned again before it is returned. The ClassColorRamps
        /// style gives null here. A failure is logged at debug level, and whatever symbol was built
        /// before it is returned.
        /// </summary>
        public ISymbol LoadSymbol()
        {
            ISymbol symbol = null;
            try
            {
                switch (_style)
                {
                    case StyleClass.ClassMarkerSymbols:
                        // Math.Max clamps the index, so an index of -3 fetches gallery item 0.
                        symbol = (GISFunctions.SymbologyControl.GetStyleClass(esriSymbologyStyleClass.esriStyleClassMarkerSymbols).GetItem(Math.Max(0, this._index)).Item as ESRI.ArcGIS.esriSystem.IClone).Clone() as ISymbol;
                        if (this._size != null)
                        {
                            (symbol as IMultiLayerMarkerSymbol).Size = (double)this._size;
                        }
                        if (this._angle != null)
                        {
                            (symbol as IMultiLayerMarkerSymbol).Angle = (double)this._angle;
                        }
                        (symbol as IMultiLayerMarkerSymbol).Color = new RgbColorClass { Red = this._color.R, Green = this._color.G, Blue = this._color.B };
                        break;

                    case StyleClass.ClassLineSymbols:
                        symbol = (GISFunctions.SymbologyControl.GetStyleClass(esriSymbologyStyleClass.esriStyleClassLineSymbols).GetItem(Math.Max(0, this._index)).Item as ESRI.ArcGIS.esriSystem.IClone).Clone() as ISymbol;
                        if (this._size != null)
                        {
                            (symbol as IMultiLayerLineSymbol).Width = (double)this._size;
                        }
                        (symbol as IMultiLayerLineSymbol).Color = new RgbColorClass { Red = this._color.R, Green = this._color.G, Blue = this._color.B };
                        break;

                    case StyleClass.ClassFillSymbols:
                        symbol = (GISFunctions.SymbologyControl.GetStyleClass(esriSymbologyStyleClass.esriStyleClassFillSymbols).GetItem(Math.Max(0, this._index)).Item as ESRI.ArcGIS.esriSystem.IClone).Clone() as ISymbol;
                        (symbol as IMultiLayerFillSymbol).Color = new RgbColorClass { Red = this._color.R, Green = this._color.G, Blue = this._color.B };
                        break;
                }
                if (symbol != null)
                {
                    symbol = (symbol as ESRI.ArcGIS.esriSystem.IClone).Clone() as ISymbol;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return symbol;
        }

        /// <summary>
        /// A ramp is returned only for the ClassColorRamps style, as a clone of the gallery item;
        /// every other style, or a failure, gives null.
        /// </summary>
        public IColorRamp LoadColorRamp()
        {
            IColorRamp colorramp = null;
            try
            {
                if (this._style == StyleClass.ClassColorRamps)
                {
                    colorramp = GISFunctions.SymbologyControl.GetStyleClass(esriSymbologyStyleClass.esriStyleClassColorRamps).GetItem(Math.Max(0, this._index)).Item as IColorRamp;
                }
                if (colorramp != null)
                {
                    colorramp = (colorramp as ESRI.ArcGIS.esriSystem.IClone).Clone() as IColorRamp;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return colorramp;
        }

        /// <summary>
        /// Each member is matched to the corresponding esriSymbologyStyleClass gallery in
        /// LoadSymbol and LoadColorRamp.
        /// </summary>
        public enum StyleClass
        {
            ClassMarkerSymbols,
            ClassLineSymbols,
            ClassFillSymbols,
            ClassColorRamps
        }
    }
}
