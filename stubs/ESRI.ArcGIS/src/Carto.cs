// Stand-in for ESRI.ArcGIS.Carto (ArcObjects maps, layers and renderers): maps keep their layers and layers
// their settings; nothing is drawn, and selections and labels have no data behind them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Display;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public enum esriViewDrawPhase
    {
        esriViewGeography = 2,
        esriViewGeoSelection = 4,
        esriViewGraphics = 8,
    }
    public enum esriBasicNumLabelsOption
    {
        esriOneLabelPerPart,
    }
    public enum esriSelectionResultEnum
    {
        esriSelectionResultNew,
    }
    public enum esriLabelWhichFeatures
    {
        esriAllFeatures,
    }

    public interface ILayer
    {
        string Name { get; set; }
        bool Visible { get; set; }
        bool Cached { get; set; }
        bool Valid { get; }
        IEnvelope AreaOfInterest { get; }
        ISpatialReference SpatialReference { set; }
        double MinimumScale { get; set; }
        double MaximumScale { get; set; }
    }
    public interface ILayerEffects
    {
        short Transparency { get; set; }
    }
    public interface ILayerExtensions
    {
        int ExtensionCount { get; }
        object get_Extension(int Index);
        Indexed<int, object> Extension { get; }
        void AddExtension(object ext);
    }
    public interface ILegendGroup
    {
        bool Visible { get; set; }
        string Heading { get; set; }
    }
    public interface ILegendInfo
    {
        int LegendGroupCount { get; }
        ILegendGroup get_LegendGroup(int Index);
        bool SymbolsAreGraduated { get; set; }
    }
    public interface IFeatureLayer : ILayer
    {
        IFeatureClass FeatureClass { get; set; }
        bool Selectable { get; set; }
        IFeatureCursor Search(IQueryFilter QueryFilter, bool Recycling);
    }
    public interface IFeatureLayer2 : IFeatureLayer
    {
        esriGeometryType ShapeType { get; }
    }
    public interface ILayerFields
    {
        int FieldCount { get; }
        IField get_Field(int Index);
        int FindField(string FieldName);
    }
    public interface IFeatureLayerDefinition
    {
        string DefinitionExpression { get; set; }
    }
    public interface IFeatureRenderer
    {
    }
    public interface ISimpleRenderer : IFeatureRenderer
    {
        ISymbol Symbol { get; set; }
        string Label { get; set; }
        string Description { get; set; }
    }
    public interface IUniqueValueRenderer : IFeatureRenderer
    {
        int FieldCount { get; set; }
        string get_Field(int Index);
        void set_Field(int Index, string value);
        Indexed<int, string> Field { get; }
        bool get_FieldType(int Index);
        void set_FieldType(int Index, bool value);
        Indexed<int, bool> FieldType { get; }
        string ColorScheme { get; set; }
        ISymbol DefaultSymbol { get; set; }
        bool UseDefaultSymbol { get; set; }
        int ValueCount { get; }
        string get_Value(int Index);
        string get_Label(string Value);
        void set_Label(string Value, string Label);
        ISymbol get_Symbol(string Value);
        void set_Symbol(string Value, ISymbol Symbol);
        void AddValue(string Value, string Heading, ISymbol Symbol);
    }
    public class SimpleRendererClass : ISimpleRenderer, IFeatureRenderer
    {
        public ISymbol Symbol { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
    }
    public class UniqueValueRendererClass : IUniqueValueRenderer, IFeatureRenderer
    {
        private readonly List<string> _values = new List<string>();
        private readonly Dictionary<string, ISymbol> _symbols = new Dictionary<string, ISymbol>();
        private readonly Dictionary<string, string> _labels = new Dictionary<string, string>();
        public int ValueCount { get { return _values.Count; } }
        public string get_Value(int Index) { return _values[Index]; }
        public string get_Label(string Value) { string l; return _labels.TryGetValue(Value, out l) ? l : null; }
        public void set_Label(string Value, string Label) { _labels[Value] = Label; }
        public ISymbol get_Symbol(string Value) { ISymbol s; return _symbols.TryGetValue(Value, out s) ? s : null; }
        public void set_Symbol(string Value, ISymbol Symbol) { if (!_values.Contains(Value)) _values.Add(Value); _symbols[Value] = Symbol; }
        /// <summary>
        /// Heading is ignored in this stub, whereas the ArcObjects renderer files the value under
        /// that legend heading.
        /// </summary>
        public void AddValue(string Value, string Heading, ISymbol Symbol) { set_Symbol(Value, Symbol); }
        public int FieldCount { get; set; }
        private readonly Dictionary<int, string> _Field = new Dictionary<int, string>();
        public string get_Field(int Index) { string v; return _Field.TryGetValue(Index, out v) ? v : default(string); }
        public void set_Field(int Index, string value) { _Field[Index] = value; }
        public Indexed<int, string> Field { get { return new Indexed<int, string>(get_Field, set_Field); } }
        private readonly Dictionary<int, bool> _FieldType = new Dictionary<int, bool>();
        public bool get_FieldType(int Index) { bool v; return _FieldType.TryGetValue(Index, out v) ? v : default(bool); }
        public void set_FieldType(int Index, bool value) { _FieldType[Index] = value; }
        public Indexed<int, bool> FieldType { get { return new Indexed<int, bool>(get_FieldType, set_FieldType); } }
        public string ColorScheme { get; set; }
        public ISymbol DefaultSymbol { get; set; }
        public bool UseDefaultSymbol { get; set; }
    }

    public interface IAnnotateLayerProperties
    {
        IFeatureLayer FeatureLayer { get; set; }
        esriLabelWhichFeatures LabelWhichFeatures { get; set; }
        string Class { get; set; }
        string WhereClause { get; set; }
        bool DisplayAnnotation { get; set; }
    }
    public interface IAnnotateLayerPropertiesCollection
    {
        int Count { get; }
        void Add(IAnnotateLayerProperties item);
        void Clear();
    }
    public class AnnotateLayerPropertiesCollectionClass : IAnnotateLayerPropertiesCollection
    {
        private readonly List<IAnnotateLayerProperties> _items = new List<IAnnotateLayerProperties>();
        public int Count { get { return _items.Count; } }
        public void Add(IAnnotateLayerProperties item) { _items.Add(item); }
        public void Clear() { _items.Clear(); }
    }
    public interface IBasicOverposterLayerProperties
    {
        esriBasicNumLabelsOption NumLabelsOption { get; set; }
    }
    public class BasicOverposterLayerPropertiesClass : IBasicOverposterLayerProperties
    {
        public esriBasicNumLabelsOption NumLabelsOption { get; set; }
    }
    public interface ILabelEngineLayerProperties
    {
        ITextSymbol Symbol { get; set; }
        IBasicOverposterLayerProperties BasicOverposterLayerProperties { get; set; }
        string Expression { get; set; }
    }
    public class LabelEngineLayerPropertiesClass : ILabelEngineLayerProperties, IAnnotateLayerProperties
    {
        public LabelEngineLayerPropertiesClass() { Symbol = new TextSymbolClass(); }
        public ITextSymbol Symbol { get; set; }
        public IBasicOverposterLayerProperties BasicOverposterLayerProperties { get; set; }
        public string Expression { get; set; }
        public IFeatureLayer FeatureLayer { get; set; }
        public esriLabelWhichFeatures LabelWhichFeatures { get; set; }
        public string Class { get; set; }
        public string WhereClause { get; set; }
        public bool DisplayAnnotation { get; set; }
    }

    public interface IGeoFeatureLayer : IFeatureLayer
    {
        IFeatureRenderer Renderer { get; set; }
        IAnnotateLayerPropertiesCollection AnnotationProperties { get; set; }
        bool DisplayAnnotation { get; set; }
    }
    public interface IFeatureSelection
    {
        ISelectionSet SelectionSet { get; set; }
        void Clear();
        void Add(IFeature Feature);
        void SelectionChanged();
        void SelectFeatures(IQueryFilter Filter, esriSelectionResultEnum Method, bool justOne);
    }
    public interface FeatureLayer : IGeoFeatureLayer, IFeatureLayer2, IFeatureSelection, ILayerFields
    {
    }
    [ComImport, Guid("D02371C7-35F7-11D2-B1F2-00C04F8EDEFF"), CoClass(typeof(RasterLayerClass))]
    public interface RasterLayer : IRasterLayer
    {
    }
    public interface TinLayer : ITinLayer
    {
    }
    public class FeatureLayerClass : FeatureLayer, IGeoFeatureLayer, IFeatureLayer2, IFeatureLayer, ILayer, ILayerFields, IGeoDataset, IDataset, IFeatureSelection, IFeatureLayerDefinition, ILayerEffects, ILayerExtensions, ILegendInfo, ITable
    {
        // As in the engine, the layer is the table of its feature class: each ITable call hands on to it.
        private ITable Table { get { return FeatureClass as ITable; } }
        string IClass.OIDFieldName { get { return FeatureClass != null ? FeatureClass.OIDFieldName : null; } }
        UID IClass.CLSID { get { return FeatureClass != null ? FeatureClass.CLSID : null; } }
        void IClass.DeleteField(IField Field) { FeatureClass.DeleteField(Field); }
        void IClass.AddField(IField Field) { FeatureClass.AddField(Field); }
        ICursor ITable.Search(IQueryFilter QueryFilter, bool Recycling) { return Table != null ? Table.Search(QueryFilter, Recycling) : null; }
        IRow ITable.CreateRow() { return Table.CreateRow(); }
        int ITable.RowCount(IQueryFilter QueryFilter) { return Table != null ? Table.RowCount(QueryFilter) : 0; }
        ICursor ITable.Insert(bool useBuffering) { return Table.Insert(useBuffering); }
        private readonly List<object> _extensions = new List<object>();
        /// <summary>
        /// A new layer reports Valid even with no FeatureClass set, whereas in ArcObjects Valid is
        /// read-only and false until the layer has a data source.
        /// </summary>
        public FeatureLayerClass() { Valid = true; Renderer = new SimpleRendererClass(); AnnotationProperties = new AnnotateLayerPropertiesCollectionClass(); }
        public int ExtensionCount { get { return _extensions.Count; } }
        public object get_Extension(int Index) { return _extensions[Index]; }
        public Indexed<int, object> Extension { get { return new Indexed<int, object>(get_Extension, null); } }
        public void AddExtension(object ext) { _extensions.Add(ext); }
        public IWorkspace Workspace { get { var dataset = FeatureClass as IDataset; return dataset != null ? dataset.Workspace : null; } }
        public IEnvelope Extent { get { var geoDataset = FeatureClass as IGeoDataset; return geoDataset != null ? geoDataset.Extent : null; } }
        public IFields Fields { get { return FeatureClass != null ? FeatureClass.Fields : null; } }
        public int FieldCount { get { return Fields != null ? Fields.FieldCount : 0; } }
        public IField get_Field(int Index) { return Fields.get_Field(Index); }
        public int FindField(string FieldName) { return FeatureClass != null ? FeatureClass.FindField(FieldName) : -1; }
        public esriGeometryType ShapeType { get { return FeatureClass != null ? FeatureClass.ShapeType : esriGeometryType.esriGeometryNull; } }
        public IFeatureCursor Search(IQueryFilter QueryFilter, bool Recycling) { return FeatureClass != null ? FeatureClass.Search(QueryFilter, Recycling) : null; }
        public IFeatureRenderer Renderer { get; set; }
        public IAnnotateLayerPropertiesCollection AnnotationProperties { get; set; }
        public bool DisplayAnnotation { get; set; }
        public IFeatureClass FeatureClass { get; set; }
        public bool Selectable { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public bool Cached { get; set; }
        public bool Valid { get; set; }
        public IEnvelope AreaOfInterest { get; set; }
        public ISpatialReference SpatialReference { get; set; }
        public double MinimumScale { get; set; }
        public double MaximumScale { get; set; }
        public ISelectionSet SelectionSet { get; set; }
        /// <summary>
        /// The selection calls do nothing here, and SelectionSet stays null unless set. An
        /// ArcObjects feature layer keeps a real selection set and changes it through these
        /// methods.
        /// </summary>
        public void Clear() { }
        public void Add(IFeature Feature) { }
        public void SelectionChanged() { }
        public void SelectFeatures(IQueryFilter Filter, esriSelectionResultEnum Method, bool justOne) { }
        public IName FullName { get; set; }
        public esriDatasetType Type { get; set; }
        public bool CanDelete() { return default(bool); }
        public void Delete() { }
        public IDataset Copy(string copyName, IWorkspace copyWorkspace) { return default(IDataset); }
        public string DefinitionExpression { get; set; }
        public short Transparency { get; set; }
        public int LegendGroupCount { get; set; }
        /// <summary>
        /// This always gives null here, and LegendGroupCount is a plain settable number, whereas in
        /// ArcObjects the legend groups come from the layer's renderer.
        /// </summary>
        public ILegendGroup get_LegendGroup(int Index) { return default(ILegendGroup); }
        public bool SymbolsAreGraduated { get; set; }
    }
    public class GeoFeatureLayerClass : FeatureLayerClass
    {
    }

    public interface IRasterRenderer
    {
        IRaster Raster { get; set; }
        void Update();
    }
    public interface IRasterStretchColorRampRenderer : IRasterRenderer
    {
        IColorRamp ColorRamp { get; set; }
    }
    public interface IRasterClassifyColorRampRenderer : IRasterRenderer
    {
        int ClassCount { get; set; }
        bool SortClassesAscending { get; set; }
        double get_Break(int Index);
        void set_Symbol(int Index, ISymbol Symbol);
        void set_Label(int Index, string Label);
    }
    public class RasterStretchColorRampRendererClass : IRasterStretchColorRampRenderer, IRasterRenderer
    {
        public IColorRamp ColorRamp { get; set; }
        public IRaster Raster { get; set; }
        /// <summary>
        /// Update does nothing in this stub, whereas in ArcObjects it builds the stretch from the
        /// raster and the colour ramp.
        /// </summary>
        public void Update() { }
    }
    public class RasterClassifyColorRampRendererClass : IRasterClassifyColorRampRenderer, IRasterRenderer
    {
        public int ClassCount { get; set; }
        public bool SortClassesAscending { get; set; }
        /// <summary>
        /// Class breaks read 0 here, and the symbols and labels given per class are dropped. The
        /// ArcObjects renderer works out the breaks from the raster on Update and keeps the symbols
        /// and labels set for each class.
        /// </summary>
        public double get_Break(int Index) { return default(double); }
        public void set_Symbol(int Index, ISymbol Symbol) { }
        public void set_Label(int Index, string Label) { }
        public IRaster Raster { get; set; }
        public void Update() { }
    }
    public interface IRasterLayer : ILayer
    {
        IRaster Raster { get; }
        IRasterRenderer Renderer { get; set; }
        string FilePath { get; }
        void CreateFromDataset(IRasterDataset rasterDataset);
        void CreateFromRaster(IRaster raster);
    }
    public class RasterLayerClass : RasterLayer, IRasterLayer, ILayer, IGeoDataset, IDataset, ILayerEffects, ILegendInfo
    {
        public RasterLayerClass() { Valid = true; }
        public IRaster Raster { get; set; }
        public IRasterRenderer Renderer { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// Both do nothing in this stub, so Raster, Name and FilePath stay unset, whereas
        /// ArcObjects builds the layer from the dataset or raster and fills those in.
        /// </summary>
        public void CreateFromDataset(IRasterDataset rasterDataset) { }
        public void CreateFromRaster(IRaster raster) { }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public bool Cached { get; set; }
        public bool Valid { get; set; }
        public IEnvelope AreaOfInterest { get; set; }
        public ISpatialReference SpatialReference { get; set; }
        public double MinimumScale { get; set; }
        public double MaximumScale { get; set; }
        public IEnvelope Extent { get; set; }
        public IWorkspace Workspace { get; set; }
        public IName FullName { get; set; }
        public esriDatasetType Type { get; set; }
        public bool CanDelete() { return default(bool); }
        public void Delete() { }
        public IDataset Copy(string copyName, IWorkspace copyWorkspace) { return default(IDataset); }
        public short Transparency { get; set; }
        public int LegendGroupCount { get; set; }
        public ILegendGroup get_LegendGroup(int Index) { return default(ILegendGroup); }
        public bool SymbolsAreGraduated { get; set; }
    }
    public interface ITinLayer : ILayer
    {
        ITin Dataset { get; set; }
    }
    public class TinLayerClass : TinLayer, ITinLayer, ILayer, IGeoDataset, IDataset
    {
        public TinLayerClass() { Valid = true; }
        public ITin Dataset { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public bool Cached { get; set; }
        public bool Valid { get; set; }
        public IEnvelope AreaOfInterest { get; set; }
        public ISpatialReference SpatialReference { get; set; }
        public double MinimumScale { get; set; }
        public double MaximumScale { get; set; }
        public IEnvelope Extent { get; set; }
        public IWorkspace Workspace { get; set; }
        public IName FullName { get; set; }
        public esriDatasetType Type { get; set; }
        public bool CanDelete() { return default(bool); }
        public void Delete() { }
        public IDataset Copy(string copyName, IWorkspace copyWorkspace) { return default(IDataset); }
    }

    public interface ICompositeLayer
    {
        int Count { get; }
        ILayer get_Layer(int Index);
    }
    public interface IGroupLayer : ILayer
    {
        void Add(ILayer Layer);
        void Clear();
        void Delete(ILayer Layer);
    }
    public class GroupLayerClass : IGroupLayer, ICompositeLayer, ILayer
    {
        private readonly List<ILayer> _layers = new List<ILayer>();
        public GroupLayerClass() { Valid = true; }
        public int Count { get { return _layers.Count; } }
        public ILayer get_Layer(int Index) { return _layers[Index]; }
        public void Add(ILayer Layer) { _layers.Add(Layer); }
        public void Clear() { _layers.Clear(); }
        public void Delete(ILayer Layer) { _layers.Remove(Layer); }
        public void Insert(ILayer Layer, int toIndex) { _layers.Insert(Math.Max(0, Math.Min(toIndex, _layers.Count)), Layer); }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public bool Cached { get; set; }
        public bool Valid { get; set; }
        public IEnvelope AreaOfInterest { get; set; }
        public ISpatialReference SpatialReference { get; set; }
        public double MinimumScale { get; set; }
        public double MaximumScale { get; set; }
    }

    public interface IEnumLayer
    {
        ILayer Next();
        void Reset();
    }
    /// <summary>Hands out a list of layers in order.</summary>
    public class EnumLayer : IEnumLayer
    {
        private readonly List<ILayer> _layers;
        private int _position;
        public EnumLayer(IEnumerable<ILayer> layers) { _layers = new List<ILayer>(layers); }
        public ILayer Next() { return _position < _layers.Count ? _layers[_position++] : null; }
        public void Reset() { _position = 0; }
    }

    public interface ISelection
    {
    }
    public interface IActiveView
    {
        IScreenDisplay ScreenDisplay { get; }
        ISelection Selection { get; set; }
        void ContentsChanged();
        IEnvelope Extent { get; set; }
        IEnvelope FullExtent { get; set; }
        tagRECT ExportFrame { get; }
        IMap FocusMap { get; }
        void Refresh();
        void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope);
        void Output(int hDC, short Dpi, ref tagRECT pixelBounds, IEnvelope VisibleBounds, ITrackCancel TrackCancel);
    }
    public interface IBasicMap
    {
        string Name { get; set; }
        int LayerCount { get; }
        ILayer get_Layer(int Index);
    }
    public interface IMap : IBasicMap
    {
        ILayer get_Layer(int Index);
        Indexed<int, ILayer> Layer { get; }
        ISpatialReference SpatialReference { get; set; }
        IEnumLayer get_Layers(UID uid, bool recursive);
        void AddLayer(ILayer Layer);
        void DeleteLayer(ILayer Layer);
        void MoveLayer(ILayer Layer, int toIndex);
        void ClearLayers();
        void SelectFeature(ILayer Layer, IFeature Feature);
        void ClearSelection();
        double MapScale { get; set; }
    }
    public interface IPageLayout
    {
    }
    public interface IMapLayers
    {
    }
    public interface IMapLayers2 : IMapLayers
    {
        void MoveLayerEx(IGroupLayer fromGroupLayer, IGroupLayer toGroupLayer, ILayer Layer, int toIndex);
    }
    public interface IViewRefresh
    {
        void Refresh();
        void RefreshCaches();
    }
    /// <summary>A map that keeps its layers in drawing order; it draws nothing.</summary>
    public class MapClass : IMap, IBasicMap, IActiveView, IMapLayers2, IMapLayers, IViewRefresh
    {
        public void MoveLayerEx(IGroupLayer fromGroupLayer, IGroupLayer toGroupLayer, ILayer Layer, int toIndex)
        {
            if (fromGroupLayer != null) fromGroupLayer.Delete(Layer); else _layers.Remove(Layer);
            var toComposite = toGroupLayer as GroupLayerClass;
            if (toComposite != null) toComposite.Insert(Layer, toIndex); else _layers.Insert(Math.Max(0, Math.Min(toIndex, _layers.Count)), Layer);
        }
        private readonly List<ILayer> _layers = new List<ILayer>();
        public MapClass() { ScreenDisplay = new ScreenDisplayClass(); }
        public int LayerCount { get { return _layers.Count; } }
        public ILayer get_Layer(int Index) { return _layers[Index]; }
        public Indexed<int, ILayer> Layer { get { return new Indexed<int, ILayer>(get_Layer, null); } }
        /// <summary>
        /// The uid is ignored here, so every layer comes back, whereas in ArcObjects a UID limits
        /// the list to layers of that interface type.
        /// </summary>
        public IEnumLayer get_Layers(UID uid, bool recursive) { return new EnumLayer(recursive ? _layers.SelectMany(Flatten) : _layers); }
        private static IEnumerable<ILayer> Flatten(ILayer layer)
        {
            yield return layer;
            var composite = layer as ICompositeLayer;
            if (composite != null)
            {
                for (int i = 0; i < composite.Count; i++)
                {
                    foreach (ILayer inner in Flatten(composite.get_Layer(i))) yield return inner;
                }
            }
        }
        public void AddLayer(ILayer Layer) { _layers.Insert(0, Layer); }
        public void DeleteLayer(ILayer Layer) { _layers.Remove(Layer); }
        public void MoveLayer(ILayer Layer, int toIndex) { if (_layers.Remove(Layer)) _layers.Insert(Math.Min(toIndex, _layers.Count), Layer); }
        public void ClearLayers() { _layers.Clear(); }
        public IMap FocusMap { get { return this; } }
        public ISpatialReference SpatialReference { get; set; }
        /// <summary>
        /// Selecting, clearing the selection and the refresh and output calls below do nothing
        /// here, and Extent, FullExtent and MapScale are plain stored values, whereas an ArcObjects
        /// map selects, draws and works out its extents from its layers and display.
        /// </summary>
        public void SelectFeature(ILayer Layer, IFeature Feature) { }
        public void ClearSelection() { }
        public double MapScale { get; set; }
        public string Name { get; set; }
        public IScreenDisplay ScreenDisplay { get; set; }
        public ISelection Selection { get; set; }
        public void ContentsChanged() { }
        public IEnvelope Extent { get; set; }
        public IEnvelope FullExtent { get; set; }
        public tagRECT ExportFrame { get; set; }
        public void Refresh() { }
        public void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope) { }
        public void Output(int hDC, short Dpi, ref tagRECT pixelBounds, IEnvelope VisibleBounds, ITrackCancel TrackCancel) { }
        public void RefreshCaches() { }
    }
    public interface IMapDocument
    {
        int MapCount { get; }
        IMap get_Map(int mapIndex);
        string DocumentFilename { get; }
        void Open(string sDocument, string bsPassword);
        void Close();
    }
    public class MapDocumentClass : IMapDocument
    {
        private readonly List<IMap> _maps = new List<IMap>();
        public int MapCount { get { return _maps.Count; } }
        public IMap get_Map(int mapIndex) { return _maps[mapIndex]; }
        /// <summary>
        /// Open only records the file name here, so MapCount stays 0 and get_Map throws for any
        /// index, whereas ArcObjects reads the map document and loads its maps.
        /// </summary>
        public void Open(string sDocument, string bsPassword) { DocumentFilename = sDocument; }
        public string DocumentFilename { get; set; }
        public void Close() { }
    }

    public interface IFeatureIndex
    {
        IFeatureClass FeatureClass { get; set; }
        IFeatureCursor FeatureCursor { get; set; }
        void Index(ITrackCancel pTrackCancel, IEnvelope pEnvelope);
    }
    public interface IIndexQuery
    {
        void NearestFeature(IGeometry pGeometry, out int pFID, out double pDistance);
    }
    public class FeatureIndexClass : IFeatureIndex, IIndexQuery
    {
        /// <summary>
        /// This always gives FID -1 and a NaN distance here, and Index does nothing, whereas in
        /// ArcObjects the index is built over the feature class and the query finds the nearest
        /// feature.
        /// </summary>
        public void NearestFeature(IGeometry pGeometry, out int pFID, out double pDistance) { pFID = -1; pDistance = double.NaN; }
        public IFeatureClass FeatureClass { get; set; }
        public IFeatureCursor FeatureCursor { get; set; }
        public void Index(ITrackCancel pTrackCancel, IEnvelope pEnvelope) { }
    }
}
