/*
 * Toggles an arrow decoration on the line symbols of the polyline feature layer held in the map
 * control's CustomProperty. OnCreate stores the map control, and Enabled and OnClick read the
 * layer from it. OnClick rewrites the symbols of a simple or unique-value renderer through
 * GetOppositeSymbol. A simple line symbol is first turned into a cartographic line symbol, because
 * the decoration is applied through ILineProperties. Every decorated symbol shares one static
 * LineDecorationClass instance.
 */
namespace VO3.GIS.TableOfContents
{
    using System;

    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Controls;
    using ESRI.ArcGIS.Display;

    public sealed class LayerDisplayArrow : BaseCommand
    {
        #region Fields

        private IMapControl4 _mapControl;
        /// <summary>
        /// Created lazily by LineDecoration and shared by all instances of this command, so every
        /// arrowed symbol references the same decoration object.
        /// </summary>
        private static LineDecorationClass _lineDecorationClass;

        #endregion Fields

        #region Constructors and Destructors

        public LayerDisplayArrow()
        {
        }

        #endregion Constructors and Destructors

        #region Public interface

        public override string Caption
        {
            get
            {
                return "Show/Hide Arrows";
            }
        }

        public override bool Enabled
        {
            get
            {
                var enabled = false;
                try
                {
                    // The command is enabled only when the selected layer is a feature layer whose
                    // feature class holds polylines; any exception, such as a null map control or
                    // feature class, is logged and leaves it disabled.
                    if (_mapControl.CustomProperty is IFeatureLayer)
                    {
                        enabled = ((IFeatureLayer)_mapControl.CustomProperty).FeatureClass.ShapeType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline;
                    }
                }
                catch (Exception e)
                {
                    ThirdParty.Logger.Logger.Log.Debug(e);
                }
                return enabled;
            }
        }

        /// <summary>
        /// Builds the decoration on first use: one simple decoration element with a single position
        /// of 1 and a default arrow marker symbol. Later calls return the cached instance.
        /// </summary>
        public static LineDecorationClass LineDecoration
        {
            get
            {
                if (_lineDecorationClass == null)
                {
                    var simpleLineElement = new SimpleLineDecorationElementClass();
                    simpleLineElement.AddPosition(1);
                    simpleLineElement.MarkerSymbol = new ArrowMarkerSymbolClass();
                    _lineDecorationClass = new LineDecorationClass();
                    _lineDecorationClass.AddElement(simpleLineElement as ILineDecorationElement);
                }
                return _lineDecorationClass;
            }
        }

        public override void OnClick()
        {
            try
            {
                // The direct cast throws if the selected item is not an IGeoFeatureLayer; the
                // catch below logs this and nothing is changed.
                var featureLayer = (IGeoFeatureLayer)_mapControl.CustomProperty;

                ISymbol symbol;
                if (featureLayer.Renderer is ISimpleRenderer)
                {
                    symbol = (featureLayer.Renderer as ISimpleRenderer).Symbol;
                    // A new simple renderer is created around the toggled symbol.
                    // GetOppositeSymbol may return a different object, so the old renderer's
                    // symbol is not reused.
                    ISimpleRenderer renderer = new SimpleRendererClass();
                    renderer.Symbol = GetOppositeSymbol(symbol);
                    featureLayer.Renderer = renderer as IFeatureRenderer;
                }
                else if (featureLayer.Renderer is IUniqueValueRenderer)
                {
                    var renderer = featureLayer.Renderer as IUniqueValueRenderer;
                    // Each class of the unique-value renderer gets its symbol replaced by its
                    // toggled version, looked up by the value at that index. Renderers of any
                    // other type are left untouched.
                    for (var count = 0; count < renderer.ValueCount; count++)
                    {
                        symbol = renderer.get_Symbol(renderer.get_Value(count));
                        renderer.set_Symbol(renderer.get_Value(count), GetOppositeSymbol(symbol));
                    }
                }

                // The geography phase is redrawn so the change shows without a full refresh.
                _mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
            catch (Exception e)
            {
                ThirdParty.Logger.Logger.Log.Debug(e);
            }
        }

        public override void OnCreate(object hook)
        {
            try
            {
                _mapControl = (IMapControl4)hook;
            }
            catch (Exception e)
            {
                ThirdParty.Logger.Logger.Log.Debug(e);
            }
        }

        #endregion Public interface

        #region Methods

        /// <summary>
        /// Carries over only the colour and width of the simple line. Its style and every other
        /// property fall back to the cartographic symbol's defaults.
        /// </summary>
        private CartographicLineSymbol CreateCartographicLineSymbol(SimpleLineSymbol oldsymbol)
        {
            var cartographicLineSymbol = new CartographicLineSymbolClass();
            ((ICartographicLineSymbol)cartographicLineSymbol).Color = ((ISimpleLineSymbol)oldsymbol).Color;
            ((ICartographicLineSymbol)cartographicLineSymbol).Width = ((ISimpleLineSymbol)oldsymbol).Width;
            return cartographicLineSymbol;
        }

        /// <summary>
        /// Returns the symbol to install, with its decoration switched on or off. A multi-layer
        /// line symbol is changed in place and returned as is. A plain simple line symbol is
        /// replaced by a new cartographic copy. Any other symbol is toggled directly if it
        /// implements ILineProperties.
        /// </summary>
        private ISymbol GetOppositeSymbol(ISymbol currentSymbol)
        {
            ISymbol newSymbol = currentSymbol;
            var lineProperties = currentSymbol as ILineProperties;

            IMultiLayerLineSymbol groupLineSymbol;
            SimpleLineSymbol simpleLine;
            if ((groupLineSymbol = (currentSymbol as IMultiLayerLineSymbol)) != null)
            {
                for (var count = 0; count < groupLineSymbol.LayerCount; count++)
                {
                    // Picks the first layer that can take a decoration. If none matches, the loop
                    // leaves lineProperties null, which triggers the conversion below.
                    if ((lineProperties = (groupLineSymbol.get_Layer(count) as ILineProperties)) != null)
                    {
                        break;
                    }
                }

                if (lineProperties == null)
                {
                    for (var count = 0; count < groupLineSymbol.LayerCount; count++)
                    {
                        if ((simpleLine = (groupLineSymbol.get_Layer(count) as SimpleLineSymbol)) != null)
                        {
                            // The first simple line layer is swapped for a cartographic copy.
                            // Deleting, adding and then moving the copy to the same index keeps
                            // the original drawing order.
                            lineProperties = CreateCartographicLineSymbol(simpleLine) as ILineProperties;
                            groupLineSymbol.DeleteLayer(simpleLine);
                            groupLineSymbol.AddLayer(lineProperties as ILineSymbol);
                            groupLineSymbol.MoveLayer(lineProperties as ILineSymbol, count);
                            break;
                        }
                    }
                }
            }
            else if ((simpleLine = (currentSymbol as SimpleLineSymbol)) != null)
            {
                newSymbol = CreateCartographicLineSymbol(simpleLine) as ISymbol;
                lineProperties = newSymbol as ILineProperties;
            }

            if (lineProperties != null)
            {
                // Toggling depends only on whether some decoration is already set. A decoration
                // from elsewhere is cleared too, and a missing one is replaced by the shared arrow
                // decoration.
                lineProperties.LineDecoration = lineProperties.LineDecoration == null ? LineDecoration : null;
            }

            return newSymbol;
        }

        #endregion Methods
    }
}
