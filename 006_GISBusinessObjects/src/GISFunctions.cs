using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;

using ESRI.ArcGIS;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Analyst3DTools;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.SpatialAnalyst;
using ESRI.ArcGIS.SpatialAnalystTools;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataSourcesFile;

using ThirdParty.Logger;

namespace GIS.BusinessObjects
{
    /// <summary>
    /// Common GIS functions
    /// </summary>
    public static partial class GISFunctions
    {
        #region private parameters

        private static ISpatialReferenceFactory4 _spatialReferenceFactory;
        private static Geoprocessor _processor;   
        private static SymbologyControl _symbologyControl;
        private static SymbologyControl _symbologyControlI3MS;

        #endregion

        #region public parameters

        public static ISpatialReferenceFactory4 SpatialReferenceFactory
        {
            get
            {
                if(_spatialReferenceFactory == null)
                {
                    // Created once and then shared through the static field, with no locking.
                    _spatialReferenceFactory = (ISpatialReferenceFactory4)Activator.CreateInstance(Type.GetTypeFromProgID("esriGeometry.SpatialReferenceEnvironment"));
                }
                return _spatialReferenceFactory;
            }
        }

        public static Geoprocessor Processor
        {
            get
            {
                if(_processor == null)
                {
                    // The event handlers are attached only once, when the shared instance is first
                    // created.
                    _processor = new Geoprocessor();
                    _processor.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(Geoprocessor_ProgressChanged);
                    _processor.MessagesCreated += new EventHandler<MessagesCreatedEventArgs>(Geoprocessor_MessagesCreated);
                    _processor.ToolExecuting += new EventHandler<ToolExecutingEventArgs>(Geoprocessor_ToolExecuting);
                    _processor.ToolExecuted += new EventHandler<ToolExecutedEventArgs>(Processor_ToolExecuted);
                }
                return _processor;
            }
        }

        public static SymbologyControl SymbologyControl
        {
            get
            {
                if (_symbologyControl == null)
                {
                    _symbologyControl = new SymbologyControlClass();
                    _symbologyControl.LoadStyleFile(RuntimeManager.ActiveRuntime.Path + @"\Styles\ESRI.ServerStyle");
                }
                return _symbologyControl;
            }
        }

        public static SymbologyControl SymbologyControlI3MS
        {
            get
            {
                if (_symbologyControlI3MS == null)
                {
                    try
                    {
                        // The style file is looked for in a styles folder next to the startup
                        // folder, one level up. Any failure leaves the control null, and every
                        // later access will try again.
                        string path = System.Windows.Forms.Application.StartupPath;
                        path = path.Substring(0, path.LastIndexOf(@"\")) + @"\styles\I3MSLayers.ServerStyle";

                        _symbologyControlI3MS = new SymbologyControlClass();
                        _symbologyControlI3MS.LoadStyleFile(path);
                    }
                    catch (Exception)
                    {

                    }                    
                }
                return _symbologyControlI3MS;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Converts a standard ESRI feature layer into a datatable object. Only spatial data attributes are added to the datatble.
        /// </summary>
        /// <param name="layer">Feature layer to convert to datatable</param>
        /// <param name="filter">where clause</param>
        /// <returns>Populated datatable</returns>
        public static System.Data.DataTable ConvertToDataTable(IFeatureLayer layer, string filter = "")
        {
            // Failures anywhere in the read are logged and swallowed, so callers can get an empty
            // table or one holding only the rows read before the error.
            System.Data.DataTable returnResult = new System.Data.DataTable();

            // An empty where clause is passed through as is, and the search returns every feature.
            IQueryFilter qFilter = new QueryFilterClass();
            try
            {
                qFilter.WhereClause = filter;

                using (ComReleaser comReleaser = new ComReleaser())
                {
                    // The cursor is non-recycling, so every feature returned is a separate object.
                    IFeatureCursor cursor = layer.FeatureClass.Search(qFilter, false);
                    comReleaser.ManageLifetime(cursor);

                    IFeature feature = cursor.NextFeature();
                    // Counts trailing fields to leave out per geometry type: 1 for points, 2 for
                    // polylines, 3 for polygons. Any other shape leaves 0, so every field from
                    // index 3 on is kept.
                    int featureShapeOffset = 0;

                    // Columns come only from the first feature's field list. An empty result gives
                    // a table with no columns and no rows.
                    if (feature != null)
                    {
                        if (feature.Shape is IPoint)
                        {
                            featureShapeOffset = 1;
                        }
                        else if (feature.Shape is IPolyline)
                        {
                            featureShapeOffset = 2;
                        }
                        else if (feature.Shape is IPolygon)
                        {
                            featureShapeOffset = 3;
                        }

                        //Only add the SpatialReference defined fields - used for the symbology
                        for (int f = 3; f < (feature.Fields.FieldCount - featureShapeOffset); f++)
                        {
                            returnResult.Columns.Add(feature.Fields.get_Field(f).Name);
                        }
                    }

                    while (feature != null)
                    {
                        System.Data.DataRow dataRow = returnResult.NewRow();

                        //Only add the SpatialReference defined fields - used for the symbology - skip the non essential fields
                        for (int f = 0; f < returnResult.Columns.Count; f++)
                        {
                            dataRow[f] = feature.get_Value(f + 3);
                        }

                        returnResult.Rows.Add(dataRow);
                        feature = cursor.NextFeature();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return returnResult;
        }

        /// <summary>
        /// converts an ESRI feature class to an IEnumerable object
        /// </summary>
        /// <param name="table">Input feature class</param>
        /// <param name="field">descriptor field for the IEnumerable type - string</param>
        /// <returns>Populated IEnumerable</returns>
        public static IEnumerable<object> ConvertToIEnumerable(ITable table, IField field)
        {
            // The cursor is released only when the enumeration finishes or is disposed. A caller
            // that stops early without disposing the enumerator keeps the cursor alive.
            using (ComReleaser comReleaser = new ComReleaser())
            {
                ICursor cursor = table.Search(null, false);

                comReleaser.ManageLifetime(cursor);

                IRow row = cursor.NextRow();
                while (row != null)
                {
                    // FindField runs again for every row. A field name not in the table gives -1,
                    // which get_Value cannot use as an index.
                    yield return row.get_Value(table.FindField(field.Name));
                    row = cursor.NextRow();

                }
            }
        }

        /// <summary>
        /// Converts a screen point into a map point (used by either the tool control or the map control screen display)
        /// </summary>
        /// <param name="activeView">Active view (IMap - map control or IPageLayout)</param>
        /// <param name="x">Horizontal click position</param>
        /// <param name="y">Vertical click position</param>
        public static IPoint ConvertPointToMapPoint(IActiveView activeView, double x, double y)
        {
            // The screen coordinates are rounded to the nearest integer pixel, and Convert.ToInt32
            // rounds halves to even.
            IPoint mp = activeView.ScreenDisplay.DisplayTransformation.ToMapPoint(Convert.ToInt32(x), Convert.ToInt32(y));

            // Both coordinates are clamped to the range -9987400 to 9987400. For example, an X of
            // 12000000 becomes 9987400.
            mp.X = Math.Max(Math.Min(9987400.0, mp.X), -9987400.0);
            mp.Y = Math.Max(Math.Min(9987400.0, mp.Y), -9987400.0);

            return mp;
        }

        /// <summary>
        /// reads a layer along a given index. Layer is the type T
        /// </summary>
        /// <param name="map">active map</param>
        /// <param name="index">index of layer at the required position</param>
        public static T ReadLayer<T>(IMap map, int index)
        {
            // Returns the type default, null for reference types, when the layer at that index is
            // not a T. An index outside the layer range is not checked here.
            if (map.get_Layer(index) is T)
            {
                return (T)map.get_Layer(index);
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// Converts an observable collection of ILayers from an input IMap
        /// </summary>
        /// <param name="map">Map subject</param>
        /// <returns>Converted observable collection</returns>
        public static ObservableCollection<ILayer> GetLayerCollection(IMap map)
        {
            ObservableCollection<ILayer> result = new ObservableCollection<ILayer>();

            ILayer layer = null;
            IEnumLayer enumLayer;

            // A null UID with recursive true returns every layer, including layers nested in
            // groups, and the groups themselves.
            enumLayer = map.get_Layers(null, true);

            while ((layer = enumLayer.Next()) != null)
            {
                result.Add(layer);
            }

            return result;
        }

        /// <summary>
        /// Reads the ILayer from an input TOCControl
        /// </summary>
        /// <param name="tocControl">TOC Control instance</param>
        /// <returns>Selected ILayer</returns>
        public static ILayer GetSelectedLayer(AxTOCControl tocControl)
        {
            IBasicMap map = null;

            //Get the selected legend from the TOC
            ILayer layer = null;
            object unk = null;
            object data = null;

            esriTOCControlItem itemtype = esriTOCControlItem.esriTOCControlItemNone;
            try
            {
                // If nothing is selected, or the call throws, layer stays null. When the selected
                // item is a map or legend entry, the layer found by the call is returned as it is.
                tocControl.GetSelectedItem(ref itemtype, ref map, ref layer, ref unk, ref data);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return layer;
        }

        /// <summary>
        /// Reads a collection of layers by a given input name
        /// </summary>
        /// <param name="mapDocument">Map document input (*.mxd)</param>
        /// <param name="name">Layer name to find</param>
        /// <returns>Found layer</returns>
        public static IEnumerable<ILayer> GetLayerByName(IMapDocument mapDocument, string name)
        {
            ILayer layer = null;
            int i = 0;

            while (i < mapDocument.MapCount)
            {
                IEnumLayer layers = mapDocument.get_Map(i).get_Layers(null, true);

                if (layers != null)
                {
                    layers.Reset();
                    while ((layer = layers.Next()) != null)
                    {
                        if (layer.Name == name)
                        {
                            yield return layer;
                        }
                    }
                    // The enumerator is reset after the full pass. A caller that stops early
                    // leaves it part-way through.
                    layers.Reset();
                }
                i++;
            }
        }

        /// <summary>
        /// Reads a collection of layers by a given input name
        /// </summary>
        /// <param name="map">Map instance</param>
        /// <param name="name">Layer name to find</param>
        /// <returns>Found layer</returns>
        public static IEnumerable<ILayer> GetLayerByName(IMap map, string name)
        {
            ILayer layer = null;
            IEnumLayer layers = map.get_Layers(null, true);

            if (layers != null)
            {
                layers.Reset();
                while ((layer = layers.Next()) != null)
                {
                    if (layer.Name == name)
                    {
                        yield return layer;
                    }
                }
                layers.Reset();
            }
        }

        /// <summary>
        /// gets the index of layer object
        /// </summary>
        /// <param name="map">Map instance</param>
        /// <param name="layer">input layer to index</param>
        /// <returns>Located layer index</returns>
        public static int GetSelectedLayerIndex(IMapControl3 map, ILayer layer)
        {
            int selectedIndex = -1;
            for (int i = 0; i < map.LayerCount; i++)
            {
                if (map.get_Layer(i) == layer)
                {
                    selectedIndex = i;
                    break;
                }
            }

            return selectedIndex;
        }

        /// <summary>
        /// gets the group layer that matches the input layer
        /// </summary>
        /// <param name="map">Map instance</param>
        /// <param name="layer">Layer intance to match</param>
        /// <param name="layerIndex">Returned group layer index</param>
        /// <returns>Group layer</returns>
        public static IGroupLayer GetGroupLayer(IMapControl3 map, ILayer layer, ref int layerIndex)
        {
            layerIndex = -1;

            if (GetSelectedLayerIndex(map, layer) > -1)
            {
                return null;
            }

            for (int i = 0; i < map.LayerCount; i++)
            {
                if (map.get_Layer(i) is IGroupLayer)
                {
                    ICompositeLayer compLayer = map.get_Layer(i) as ICompositeLayer;
                    for (int j = 0; j < compLayer.Count; j++)
                    {
                        if (compLayer.get_Layer(j) == layer)
                        {
                            layerIndex = j;
                            return compLayer as IGroupLayer;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Set the analysis symbology for the passed featurelayer
        /// </summary>
        /// <param name="featureLayer">Layer</param>
        /// <param name="setFieldValue">Field name on which value conditions are applied</param>
        /// <param name="layerSymbols">IEnumerable of key pair values (field value - symbol)</param>
        public static void SetFeatureLayerSymbols(IFeatureLayer featureLayer, string setFieldValue, IEnumerable<KeyValuePair<string, ISymbol>> layerSymbols)
        {
            IUniqueValueRenderer renderer = new UniqueValueRendererClass();

            //Field which associtates the symbol with the numbers
            renderer.FieldCount = 1;
            renderer.set_Field(0, setFieldValue);

            //Add symbols for each field value (key val pair will e.g. contain 1 - Warning)
            foreach (KeyValuePair<string, ISymbol> keyPair in layerSymbols)
            {
                // The label argument is null, so each value appears in the legend without a label.
                renderer.AddValue(keyPair.Key, null, keyPair.Value);
            }

            //Only if values exist
            if (renderer.ValueCount > 0)
            {
                (featureLayer as IGeoFeatureLayer).Renderer = renderer as IFeatureRenderer;
            }
        }

        /// <summary>
        /// Converts an input image path into an image symbol (e.g. bmp)
        /// </summary>
        /// <param name="fileName">File name for the image</param>
        /// <returns>Converted symbol</returns>
        public static ISymbol GetImageSymbol(string fileName)
        {
            PictureMarkerSymbolClass pictureSymbol = new PictureMarkerSymbolClass();

            FileInfo fileInfo = new FileInfo(System.Windows.Forms.Application.StartupPath + string.Format(@"\Images\GIS\{0}.bmp", fileName));

            if (!fileInfo.Exists)
            {
                fileInfo = new FileInfo(System.Windows.Forms.Application.StartupPath + @"\Images\GIS\empty.bmp");
            }

            pictureSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPictureBitmap, fileInfo.FullName);
            pictureSymbol.Angle = 0;
            // The symbol size is fixed at 25 points, whatever the size of the bitmap.
            pictureSymbol.Size = 25;
            pictureSymbol.XOffset = 0;
            pictureSymbol.YOffset = 0;

            return pictureSymbol as ISymbol;
        }

        /// <summary>
        /// returns a fill symbol from a given rgb color
        /// </summary>
        /// <param name="color">Color instance, can be created from the GIS class object GISColours</param>
        /// <returns>SimpleFillSymbol</returns>
        public static ISymbol GetColourFillSymbol(RgbColorClass color)
        {
            return new SimpleFillSymbolClass() { Color = color };
        }

        /// <summary>
        /// Collapses all groups within a layer
        /// </summary>
        /// <param name="pLayer">Layer input</param>
        public static void CollapseLayerLegendGroup(ILayer pLayer)
        {
            ILegendInfo pLegendInfo = null;
            pLegendInfo = pLayer as ILegendInfo;

            // Layers without legend info are left unchanged. The loop visits every group, from
            // index 0 through LegendGroupCount minus 1.
            if (pLegendInfo != null)
            {
                for (int i = 0; i <= (pLegendInfo.LegendGroupCount - 1); i++)
                {
                    (pLegendInfo.get_LegendGroup(i)).Visible = false;
                }
            }
        }

        /// <summary>
        /// Changes the input layer spatial reference
        /// </summary>
        /// <param name="layer">Layer to change</param>
        /// <param name="spatialReference">New spatial reference</param>
        public static void ChangeSpatialReference(this ILayer layer, object spatialReference)
        {
            try
            {
                if (spatialReference is ISpatialReference)
                {
                    IGeoDatasetSchemaEdit schemaEdit;

                    if (layer is IFeatureLayer)
                    {
                        schemaEdit = (IGeoDatasetSchemaEdit)((IFeatureLayer)layer).FeatureClass;

                        if (schemaEdit.CanAlterSpatialReference)
                        {
                            schemaEdit.AlterSpatialReference((ISpatialReference)spatialReference);
                        }
                    }
                    else if (layer is IRasterLayer)
                    {
                        //Casting SpatialReference to RasterAnalysisProps, so SetSpatialReference can be used to change SpatialReference
                        schemaEdit = (IGeoDatasetSchemaEdit)((IRasterAnalysisProps)((IRasterLayer)layer).Raster).RasterDataset;

                        if (schemaEdit.CanAlterSpatialReference)
                        {
                            schemaEdit.AlterSpatialReference((ISpatialReference)spatialReference);

                            ((IRasterLayer)layer).CreateFromDataset(((IRasterAnalysisProps)((IRasterLayer)layer).Raster).RasterDataset);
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
        /// Changes the input map spatial reference
        /// </summary>
        /// <param name="map">Map subject</param>
        /// <param name="spatialReference">New spatial reference</param>
        public static void ChangeSpatialReference(IMap map, object spatialReference)
        {
            try
            {
                if (spatialReference is ISpatialReference)
                {
                    map.SpatialReference = (ISpatialReference)((IClone)spatialReference).Clone();
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Creates a true type font symbol
        /// </summary>
        /// <param name="rgbColor">Colour instance</param>
        /// <param name="fontSize">Size of font</param>
        /// <param name="characterIndex">Character index for symbol to read from input font</param>
        /// <returns>CharacterMarkerSymbol</returns>
        public static ICharacterMarkerSymbol CreateCharacterMarkerSymbol(IRgbColor rgbColor, double fontSize, int characterIndex)
        {
            if (rgbColor == null)
            {
                return null;
            }

            //Create a marker symbol(use for points)
            stdole.IFontDisp TF_Font = new stdole.StdFontClass() as stdole.IFontDisp;
            TF_Font.Name = "ESRI Default Marker";
            // The font size and the symbol size use the same value, so the glyph fills the marker.
            TF_Font.Size = (Decimal)fontSize;

            CharacterMarkerSymbolClass markerSymbol = new CharacterMarkerSymbolClass();
            {
                markerSymbol.Angle = 0D;
                markerSymbol.CharacterIndex = characterIndex;
                markerSymbol.Color = rgbColor;
                markerSymbol.Font = TF_Font;
                markerSymbol.Size = fontSize;
                markerSymbol.XOffset = 0;
                markerSymbol.YOffset = 0;
            }

            return markerSymbol;
        }

        /// <summary>
        /// Creates a simple line symbol instance
        /// </summary>
        /// <param name="rgbColor">Colour to use</param>
        /// <param name="width">Width of line</param>
        /// <param name="style">Style of line</param>
        /// <returns>SimpleLineSymbol</returns>
        public static ISimpleLineSymbol CreateSimpleLineSymbol(IRgbColor rgbColor, double width, esriSimpleLineStyle style)
        {
            SimpleLineSymbolClass lineSymbol = new SimpleLineSymbolClass();

            {
                lineSymbol.Style = style;
                lineSymbol.Color = rgbColor;
                lineSymbol.Width = width;
            }

            return lineSymbol;
        }

        /// <summary>
        /// creates a cartographic line symbol instance (dashes - default)
        /// </summary>
        /// <param name="rgbColor">Colour to use</param>
        /// <param name="width">Width of line</param>
        /// <returns>CartoGraphicLineSymbol</returns>
        public static  ICartographicLineSymbol CreateCartographicLineSymbol(IRgbColor rgbColor, double width)
        {
            CartographicLineSymbolClass lineSymbol = new CartographicLineSymbolClass();

            {
                lineSymbol.Color = rgbColor;
                lineSymbol.Width = width;
                ITemplate template = new TemplateClass();
                { 
                    // The pattern is 3 units of dash followed by a gap of 2, repeated along the
                    // line.
                    template.AddPatternElement(3, 2);
                }
                ((ILineProperties)lineSymbol).Template = template;
            }

            return lineSymbol;
        }

        /// <summary>
        /// Creates a simple marker symbol
        /// </summary>
        /// <param name="rgbColor">Colour to use</param>
        /// <param name="size">Size of marker</param>
        /// <param name="style">Style of marker</param>
        /// <returns>SimpleMarkerSymbol</returns>
        public static ISimpleMarkerSymbol CreateSimpleMarkerSymbol(IRgbColor rgbColor, double size, esriSimpleMarkerStyle style)
        {
            SimpleMarkerSymbolClass markerSymbol = new SimpleMarkerSymbolClass();

            {
                markerSymbol.Color = rgbColor;
                markerSymbol.Style = style;
                markerSymbol.Size = size;
            }

            return markerSymbol;
        }

        /// <summary>
        /// Gets the layout path 
        /// </summary>
        /// <param name="layer">Layer instance</param>
        /// <returns>Resultant string value</returns>
        public static string GetLayerPath(ILayer layer)
        {
            // Returns null for layers that do not expose IDataset. Trailing backslashes are
            // trimmed so the joined path has exactly one separator.
            if (layer == null || !(layer is IDataset))
            {
                return null;
            }

            IDataset dataSet = (IDataset)layer;
            return dataSet.Workspace.PathName.TrimEnd(@"\".ToCharArray()) + @"\" + dataSet.Name;
        }

        /// <summary>
        /// Gets a collection of featurelayers from the input IMap instance
        /// </summary>
        /// <param name="map">IMap input</param>
        /// <returns>FeatureLayers</returns>
        public static ObservableCollection<IFeatureLayer> GetFeatureLayers(IMap map)
        {
            UID featureLayerUID = new UIDClass();
            featureLayerUID.Value = GISUID.GeoFeatureLayer;

            ObservableCollection<IFeatureLayer> result = new ObservableCollection<IFeatureLayer>();

            IEnumLayer iEnumLayer = map.get_Layers(featureLayerUID, true);
            while (true)
            {
                ILayer iLayer = iEnumLayer.Next();
                if (iLayer == null) break;

                IFeatureLayer iFeatureLayer = (IFeatureLayer)iLayer;

                result.Add(iFeatureLayer);
            }

            return result;
        }

        /// <summary>
        /// Performs a standard delete operation on an Ienumerable colleciton of features
        /// </summary>
        /// <param name="features">IEnumerable collection - featrues</param>
        public static void DeleteFeatures(IEnumerable<IFeature> features)
        {
            Dictionary<IObjectClass, ISet> sets = new Dictionary<IObjectClass, ISet>();

            // The sequence is enumerated twice, once by ToList and again by foreach, so a lazy
            // cursor-backed source runs its query twice.
            if (features != null)
            {
                if (features.ToList().Count > 0)
                {
                    foreach (IFeature feature in features)
                    {

                        if (feature != null)
                        {
                            // Features are grouped by their object class, because DeleteSet works
                            // on one class at a time. Null entries are skipped.
                            if (!sets.ContainsKey(feature.Class))
                            {
                                sets.Add(feature.Class, new SetClass());
                            }
                            sets[feature.Class].Add(feature);
                        }
                    }

                    foreach (ISet set in sets.Values)
                    {
                        set.Reset();
                        ((IFeatureEdit)set.Next()).DeleteSet(set);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the feature layer features - using a query where clause
        /// </summary>
        /// <param name="layer">Source layer</param>
        /// <param name="whereClause">Where criteria</param>
        /// <return>Enumerable result</return>
        /// <param name="recyleCursor">Recycle cursor boolean</param>
        public static IEnumerable<IFeature> GetFeatures(IFeatureLayer layer, string whereClause = "", bool recyleCursor = false)
        {
            return GetFeatures(layer.FeatureClass, whereClause, recyleCursor);
        }

        /// <summary>
        /// Gets the feature layer features - using a query where clause
        /// </summary>
        /// <param name="layer">Source layer</param>
        /// <param name="whereClause">Where criteria</param>
        /// <return>Enumerable result</return>
        /// <param name="recyleCursor">Recycle cursor boolean</param>
        public static IEnumerable<IFeature> GetFeatures(this IFeatureClass layer, string whereClause = "", bool recyleCursor = false)
        {
            IFeatureCursor featureCursor = null;

            using (ComReleaser releaser = new ComReleaser())
            {
                IQueryFilter queryFilter = new QueryFilterClass();
                queryFilter.WhereClause = whereClause;

                IQueryFilterDefinition queryDef = queryFilter as IQueryFilterDefinition;

                if (recyleCursor)
                {
                    // Recycling cursors get a postfix ORDER BY on the Shape field.
                    queryDef.PostfixClause = " ORDER BY Shape ASC";
                }
                else
                {
                    queryDef.PostfixClause = "";
                }

                // With recycling on, the same feature object is reused on each step, so callers
                // must not keep references beyond the current item.
                featureCursor = layer.Search(queryFilter, recyleCursor);

                releaser.ManageLifetime(featureCursor);

                IFeature feature = featureCursor.NextFeature();

                while (feature != null)
                {
                    yield return feature;
                    feature = featureCursor.NextFeature();
                }
            }
        }

        public static IEnumerable<IRow> GetFeatures(ITable layer, string whereClause = "", bool recyleCursor = false)
        {
            ICursor featureCursor = null;

            using (ComReleaser releaser = new ComReleaser())
            {
                IQueryFilter queryFilter = new QueryFilterClass();
                queryFilter.WhereClause = whereClause;

                IQueryFilterDefinition queryDef = queryFilter as IQueryFilterDefinition;

                if (recyleCursor)
                {
                    queryDef.PostfixClause = " ORDER BY Shape ASC";
                }
                else
                {
                    queryDef.PostfixClause = "";
                }

                featureCursor = layer.Search(queryFilter, recyleCursor);

                releaser.ManageLifetime(featureCursor);

                IRow feature = featureCursor.NextRow();

                while (feature != null)
                {
                    yield return feature;
                    feature = featureCursor.NextRow();
                }
            }
        }

        /// <summary>
        /// gets all geomertry from a generic feature collection
        /// </summary>
        public static IEnumerable<IGeometry> GetGeometries(IEnumerable<IFeature> features)
        {
            using (ComReleaser releaser = new ComReleaser())
            {
                foreach (IFeature f in features)
                {
                    // Each feature is released when the enumeration ends or is disposed.
                    // Geometries that are still held after that may point at released features.
                    releaser.ManageLifetime(f);
                    yield return f.Shape;
                }
            }
        }

        #region Create Feature layers

        /// <summary>
        /// Add a featureLayer class object with given parameters
        /// </summary>
        /// <param name="workspace">workspace (gdb)</param>
        /// <param name="shape">shape</param>
        /// <param name="layerName">layerName</param>
        /// <param name="additinalFields">additinalFields</param>
        /// <param name="spatialReference">spatialReference</param>
        public static FeatureLayerClass AddFeatureLayerClass(IWorkspace workspace, ShapeTypes shape, string layerName, List<Tuple<string, string, esriFieldType>> additinalFields, object spatialReference = null)
        {
            FeatureLayerClass featureLayerClass = new FeatureLayerClass();
            try
            {
                // CreateFields is given the spatial reference only when the passed object
                // implements ISpatialReference. Otherwise null is passed. If CreateFeatureClass
                // returns null, the layer is still built with no feature class.
                featureLayerClass.FeatureClass = CreateFeatureClass(workspace, null, layerName, CreateFields(shape, additinalFields, spatialReference as ISpatialReference), null, null, "");
                featureLayerClass.Name = layerName;
                featureLayerClass.Visible = true;
                featureLayerClass.Cached = true;
                featureLayerClass.SymbolsAreGraduated = true;
                // Returns null when any step throws. The transparency value of 25 matches the one
                // in ResetFeatureLayerClass.
                featureLayerClass.Transparency = 25;
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc);
                featureLayerClass = null;
            }

            return featureLayerClass;
        }

        /// <summary>
        /// Reset the name and various properties of the layer
        /// </summary>
        /// <param name="featureLayerClass">FeatureLayerClass type</param>
        /// <param name="layerType">Type of layer</param>
        public static void ResetFeatureLayerClass(FeatureLayerClass featureLayerClass, FeatureLayerTypes layerType)
        {
            featureLayerClass.Name = layerType.ToString();
            featureLayerClass.Visible = true;
            featureLayerClass.Cached = true;
            featureLayerClass.SymbolsAreGraduated = true;
            featureLayerClass.Transparency = 25;
        }

        /// <summary>
        /// Creates a feature class from the input values
        /// </summary>
        /// <param name="workspace">Workspace input, GDB</param>
        /// <param name="featureDataset">Feature dataset</param>
        /// <param name="featureClassName">Feature class name</param>
        /// <param name="fields">Field match for the feature geometry type</param>
        /// <param name="CLSID">CLSID (Class identifier) for the new feature class</param>
        /// <param name="CLSEXT">CLSEXT for the feature class. This parameter is optional and is null by default.</param>
        /// <param name="configKeyword">Configkeyword for the feature class. This parameter is optional and is an empty string by default.</param>
        /// <returns>Resultant IFeature Class</returns>
        public static IFeatureClass CreateFeatureClass(IWorkspace workspace, IFeatureDataset featureDataset, string featureClassName, IFields fields, UID CLSID,
                                                       UID CLSEXT, string configKeyword)
        {
            IFeatureClass featureClass = null;
            IFeatureWorkspace featureWorkspace = (IFeatureWorkspace)workspace;
            string shapeFieldName = string.Empty;

            try
            {
                // An empty name returns null. A null name is passed on to the workspace.
                if (featureClassName == "")
                {
                    return null;
                }

                if (CLSID == null)
                {
                    CLSID = new UIDClass()
                    {
                        Value = "esriGeoDatabase.Feature"
                    };
                }

                // The first geometry field becomes the shape field. When there is none, the shape
                // field name stays empty.
                for (int i = 0; i < fields.FieldCount; i++)
                {
                    if (fields.get_Field(i).Type == esriFieldType.esriFieldTypeGeometry)
                    {
                        shapeFieldName = fields.get_Field(i).Name;
                        break;
                    }
                }

                if (featureDataset == null)
                {
                    featureClass = featureWorkspace.CreateFeatureClass(featureClassName, fields, CLSID, CLSEXT, esriFeatureType.esriFTSimple, shapeFieldName, configKeyword);
                }
                else
                {
                    featureClass = featureDataset.CreateFeatureClass(featureClassName, fields, CLSID, CLSEXT, esriFeatureType.esriFTSimple, shapeFieldName, configKeyword);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return featureClass;
        }

        /// <summary>
        /// Creates a feature class from the input values
        /// </summary>
        /// <param name="path">Gdb path</param>
        /// <param name="layerName">Features class name</param>
        /// <param name="geometryType">Geometry type for the feature</param>
        /// <param name="templateName">Standard template name</param>
        /// <param name="hasZ">Includes a Z boolean</param>
        /// <param name="hasM">Includes a M (position) boolean</param>
        /// <param name="spatialRef">Spatial Reference</param>
        /// <returns>Newly made feature class</returns>
        public static IFeatureClass CreateFeatureClass(string path, string layerName, esriGeometryType geometryType, string templateName = "", string hasZ = "", string hasM = "", ISpatialReference spatialRef = null)
        {
            Geoprocessor processor = Processor;
            IFeatureClass fc = null;

            GPUtilities gpUtilities = new GPUtilitiesClass();
            try
            {
                CreateFeatureclass m_CreateFeatureClass = new CreateFeatureclass(path, layerName);
                m_CreateFeatureClass.geometry_type = ConvertEsriGeometryTypeToString(geometryType);
                m_CreateFeatureClass.template = templateName;
                m_CreateFeatureClass.has_m = hasM;
                m_CreateFeatureClass.has_z = hasZ;
                m_CreateFeatureClass.spatial_reference = spatialRef;

                // Setting OverwriteOutput lets an existing class with the same name be replaced.
                // This setting stays on the shared processor for later tools.
                processor.OverwriteOutput = true;
                processor.Execute(m_CreateFeatureClass, null);

                // The class is reopened by joining the path and name, so it must be found at
                // exactly that location. On failure, the processor messages are logged as well.
                fc = gpUtilities.OpenFeatureClassFromString(path + "\\" + layerName);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                Logger.Log.Debug(GetMessages(processor));
            }

            return fc;
        }

        #endregion Create Feature Layers

        /// <summary>
        /// Creates a simple feature class with the required fields and the additional fields
        /// </summary>
        public static IFeatureClass CreateFeatureClass(IWorkspace workspace, string featureClassName, esriGeometryType geometryType, IFields additonalFields)
        {
            IFeatureWorkspace featureWorkspace = (IFeatureWorkspace)workspace;

            IFeatureClassDescription fcDesc = new FeatureClassDescriptionClass();
            IObjectClassDescription ocDesc = (IObjectClassDescription)fcDesc;

            // Starts from the required ObjectID and Shape fields, so the additional fields must
            // not repeat those names.
            IFields fields = ocDesc.RequiredFields;
            int shapeFieldIndex = fields.FindField(fcDesc.ShapeFieldName);
            IField shapeField = fields.get_Field(shapeFieldIndex);
            IGeometryDef geometryDef = shapeField.GeometryDef;
            IGeometryDefEdit geometryDefEdit = (IGeometryDefEdit)geometryDef;
            geometryDefEdit.GeometryType_2 = geometryType;
            IFieldsEdit fieldsEdit = (IFieldsEdit)fields;
            for (int i = 0; i < additonalFields.FieldCount; i++)
            {
                fieldsEdit.AddField(additonalFields.get_Field(i));
            }

            IFieldChecker fieldChecker = new FieldCheckerClass();
            IEnumFieldError enumFieldError = null;
            IFields validatedFields = null;
            fieldChecker.ValidateWorkspace = (IWorkspace)featureWorkspace;
            // Validation can rename fields the workspace does not accept. The validated copy is
            // what gets created, and the field errors are not examined.
            fieldChecker.Validate(fields, out enumFieldError, out validatedFields);

            return featureWorkspace.CreateFeatureClass(featureClassName, validatedFields,
                                    ocDesc.InstanceCLSID, ocDesc.ClassExtensionCLSID,
                                    esriFeatureType.esriFTSimple, fcDesc.ShapeFieldName, "");
        }

        #endregion
    }
}
