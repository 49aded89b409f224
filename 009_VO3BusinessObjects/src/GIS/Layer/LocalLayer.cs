/*
 * Represents a map layer whose features live in a feature class created in the map's workspace for
 * one glyph type. The glyph type is persisted by name and supplies the shape type, the
 * feature-class name and, through reflected properties, the attribute fields. The ArcObjects layer
 * is created lazily once the map's scenario has GIS, and creation errors are logged rather than
 * thrown. GetGlyphs and ClearSelection work on the scenario's glyphs of exactly that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using ThirdParty.Logger;
using VO3.BusinessObjects.GIS.Geometry.CoordinateSystem;

namespace VO3.BusinessObjects.GIS.Layer
{
    [DataContract]
    public class LocalLayer : GenericLayer
    {
        /// <summary>
        /// Serialized layer kind, which only the first constructor sets; ResetValues and, through
        /// the Type property, GetLayerSymbols read it.
        /// </summary>
        [DataMember]
        public FeatureLayerTypes _type;

        /// <summary>
        /// The persisted form of GlyphType. The Type itself is not serialized and is rebuilt from
        /// this name on demand.
        /// </summary>
        [DataMember]
        private string _glyphTypeName;

        private Type _glyphType;

        /// <summary>
        /// Shared by every LocalLayer and filled lazily by GetAttributeList.
        /// </summary>
        private static Dictionary<Type, esriFieldType> _esriFieldTypeMapping;

        public Type GlyphType
        {
            get
            {
                // Type.GetType with a name that is not assembly-qualified searches only the
                // calling assembly and mscorlib. When it finds nothing, the field stays null and
                // the lookup repeats on the next get.
                if (_glyphType == null && _glyphTypeName != null)
                {
                    // System.Type is written in full because this class's Type property hides the
                    // type name inside its members.
                    _glyphType = System.Type.GetType(_glyphTypeName);
                }
                return _glyphType;
            }

            set
            {
                _glyphType = value;
                // value must not be null, since FullName is read from it.
                _glyphTypeName = value.FullName;
            }
        }

        public FeatureLayerTypes Type { get { return _type; } }

        public ShapeTypes ShapeType
        {
            get
            {
                return ShapeTypeAttribute.GetShapeType(GlyphType);
            }
        }
        
        public override ILayer ArcLayer
        {
            get
            {
                try
                {
                    // The layer is created only when there is a parent map, a scenario with GIS
                    // and no existing layer; otherwise the current field, possibly null, is
                    // returned.
                    if (ParentMap != null && ParentMap.Scenario != null && ParentMap.Scenario.HasGIS && _arcLayer == null)
                    {
                        // The feature class takes the glyph type's short Name, the fields from
                        // GetAttributeList and the coordinate system's ArcObject. A null GlyphType
                        // throws here, and the catch below handles it.
                        _arcLayer = GISFunctions.AddFeatureLayerClass(ParentMap.Workspace, ShapeType, GlyphType.Name,
                                                                      GetAttributeList(), CoordinateSystem.ArcObject);
                        if (_arcLayer != null)
                        {
                            if (!string.IsNullOrEmpty(Name))
                            {
                                _arcLayer.Name = Name;
                            }
                            else
                            {
                                Name = _arcLayer.Name;
                            }
                            _arcLayer.Visible = Visible;
                            // The arrow marker is added only when no symbol has been chosen and
                            // the renderer is not unique-value. It is added before
                            // SetupSymbolRenderer runs.
                            if (SymbolWrapper == null && RendererType != LayerRendererType.UniqueValue)
                            {
                                EditDefaultMarker();
                            }
                            SetupSymbolRenderer();
                            GISFunctions.CollapseLayerLegendGroup(_arcLayer);
                            UpdateLabelExpression();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged at debug level and swallowed, and the caller gets whatever
                    // the field holds. If the failure came before the layer was assigned, the next
                    // access tries again.
                    Logger.Log.Debug(e);
                }
                return _arcLayer;
            }
            set
            {
                SetModified(_arcLayer, value);
                _arcLayer = value;
                OnPropertyChanged("ArcLayer");
            }
        }

        public override BaseCoordinateSystem CoordinateSystem
        {
            get
            {
                if (_coordinateSystem == null)
                {
                    // Falls back to the spatial reference in the application settings when none
                    // was assigned or deserialized.
                    _coordinateSystem = Settings.Singleton.SpatialReference;
                }

                return _coordinateSystem;
            }

            set
            {
                SetModified(this, "CoordinateSystem", _coordinateSystem, value);
                // The field is set first, so if the ArcLayer access below has to create the layer,
                // the layer uses the new coordinate system.
                _coordinateSystem = value;
                GISFunctions.ChangeSpatialReference(ArcLayer, value != null ? _coordinateSystem.ArcObject : null);
                OnPropertyChanged("CoordinateSystem");
            }
        }

        public LocalLayer(GenericMap genericMap, FeatureLayerTypes type, ShapeTypes geometryType)
            : base(genericMap)
        {
            // Sets only the layer kind, and GlyphType is left unset.
            _type = type;
        }

        public LocalLayer(GenericMap genericMap, Type glyphType, String name = null) : base(genericMap)
        {
            // Goes through the GlyphType setter, so glyphType must be non-null.
            GlyphType = glyphType;
            Name = name;
        }

        public LocalLayer(GenericMap genericMap, String layerName): base(genericMap)
        {
            Name = layerName;
        }

        public List<Glyph> GetGlyphs()
        {
            var glyphs = new List<Glyph>();
            // A missing parent map or scenario throws inside the try; the error is logged and an
            // empty list is returned.
            try
            {
                var glyphType = GlyphType;
                foreach (var glyph in ParentMap.Scenario.Glyphs)
                {
                    // The match is on the exact type, so glyphs of derived types are not included.
                    if (glyph.GetType() == glyphType) { glyphs.Add(glyph); }
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
            return glyphs;
        }

        public void ClearSelection()
        {
            try
            {
                foreach (var glyph in GetGlyphs())
                {
                    glyph.IsSelected = false;
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
        }

        public void ResetValues()
        {
            // Uses the field rather than ArcLayer, so a layer that was never created is not
            // created just to be reset.
            if (_arcLayer != null) { GISFunctions.ResetFeatureLayerClass(_arcLayer as FeatureLayerClass, _type); }
        }


        private List<Tuple<string, string, esriFieldType>> GetAttributeList()
        {
            var fields = new List<Tuple<string, string, esriFieldType>>();

            // sorted list of properties to show
            PropertyOrderAttribute temp;
            // Properties with a PropertyOrderAttribute sort by its Order, and those without one
            // get int.MaxValue and come last. OrderBy is stable, so ties keep the order
            // GetPropertiesToShow returned.
            var sortedProperties =
                from p in ShowInAttributeTable.GetPropertiesToShow(GlyphType)
                orderby ((temp = p.GetCustomAttributes(typeof(PropertyOrderAttribute), false).FirstOrDefault() as PropertyOrderAttribute) == null
                    ? int.MaxValue
                    : temp.Order)
                select p;

            if (_esriFieldTypeMapping == null) { _esriFieldTypeMapping = new Dictionary<Type, esriFieldType>(); }
            foreach (var prop in sortedProperties)
            {
                if (!_esriFieldTypeMapping.ContainsKey(prop.PropertyType))
                {
                    // String and every non-primitive type become text fields, double becomes a
                    // double field, and int and bool become integer fields. Other primitives such
                    // as long or float get no mapping.
                    if (prop.PropertyType == typeof(string) || !prop.PropertyType.IsPrimitive)
                    {
                        _esriFieldTypeMapping.Add(prop.PropertyType, esriFieldType.esriFieldTypeString);
                    }
                    else if (prop.PropertyType == typeof(decimal) || prop.PropertyType == typeof(double))
                    {
                        _esriFieldTypeMapping.Add(prop.PropertyType, esriFieldType.esriFieldTypeDouble);
                    }
                    else if (prop.PropertyType == typeof(int))
                    {
                        _esriFieldTypeMapping.Add(prop.PropertyType, esriFieldType.esriFieldTypeInteger);
                    }
                    else if (prop.PropertyType == typeof(bool))
                    {
                        _esriFieldTypeMapping.Add(prop.PropertyType, esriFieldType.esriFieldTypeInteger);
                    }
                }

                // Properties whose type has no mapping are left out. For example, a string with
                // Order 1, a bool with Order 2 and a float give two fields: text first, then
                // integer.
                if (_esriFieldTypeMapping.ContainsKey(prop.PropertyType))
                {
                    // Each tuple holds the display name, the full property path and the field
                    // type.
                    fields.Add(new Tuple<string, string, esriFieldType>(ShowInAttributeTable.GetPropertyName(prop), ShowInAttributeTable.GetFullPropertyPath(prop), _esriFieldTypeMapping[prop.PropertyType]));
                }
            }
            return fields;
        }


        /// <summary>
        /// Line layers get an arrow marker at the end of each line, so the flow direction shows;
        /// other layers keep the default symbol of the created layer.
        /// </summary>
        private void EditDefaultMarker()
        {
            if (ShapeType == ShapeTypes.Polylines)
            {
                AddArrowHeader(_arcLayer as IFeatureLayer2);
            }
        }

        private void AddArrowHeader(IFeatureLayer2 ArcLayer)
        {
            if (ArcLayer != null)
            {
                var simpleLineDecorElement = new SimpleLineDecorationElementClass();
                simpleLineDecorElement.AddPosition(1);

                var markerSymbol = new ArrowMarkerSymbolClass();
                simpleLineDecorElement.MarkerSymbol = markerSymbol;

                var lineDecoration = new LineDecorationClass();
                lineDecoration.AddElement(simpleLineDecorElement);

                var cartoLineSymbol = new CartographicLineSymbolClass();
                cartoLineSymbol.Width = 1;
                cartoLineSymbol.LineDecoration = lineDecoration;

                // The new simple renderer replaces whatever renderer the layer had. The parameter
                // hides the ArcLayer property, so the passed layer is used, and it must also
                // implement IGeoFeatureLayer.
                var renderer = new SimpleRendererClass();
                renderer.Symbol = cartoLineSymbol;
                (ArcLayer as IGeoFeatureLayer).Renderer = renderer;
            }
        }

        protected override IEnumerable<KeyValuePair<string, ISymbol>> GetLayerSymbols() 
        {
            // Rain gauge layers list the rain gauge image before the base symbols.
            if (Type == FeatureLayerTypes.Raingauge) {
                // The image symbol is listed under an empty key.
                yield return new KeyValuePair<string, ISymbol>(string.Empty, GISFunctions.GetImageSymbol(typeof(RainGauge).ToString()));
            } 
            foreach (KeyValuePair<string, ISymbol> kvp in base.GetLayerSymbols()) { 
                yield return kvp; 
            } 
        }


        
    }
}
