/*
 * Opens the layer properties dialog for the selected feature or raster layer. When the dialog is
 * accepted, it copies the chosen scale range and renderer symbols back into the scenario's
 * GenericLayer wrapper. Enabled resolves that wrapper from the active scenario and stores it in
 * _layer, and OnClick uses it. The command therefore depends on Enabled having run for the current
 * selection. Symbols are wrapped as GenericSymbol objects keyed by the gallery ids the dialog
 * reports, and afterwards the table of contents and the map are refreshed.
 */
namespace VO3.GIS.TableOfContents
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media;

    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Controls;
    using ESRI.ArcGIS.Display;
    using ESRI.ArcGIS.Geometry;

    using global::GIS.BusinessObjects;

    using ThirdParty.Controls;
    using ThirdParty.Logger;

    using VO3.BusinessObjects;
    using VO3.BusinessObjects.GIS;

    public class LayerProperties : BaseCommand
    {
        #region Fields

        private IMapControl4 _mapControl;
        /// <summary>
        /// Set as a side effect of Enabled. If the lookup throws, the value from the previous
        /// evaluation stays in place.
        /// </summary>
        private GenericLayer _layer;

        #endregion Fields

        #region Constructors and Destructors

        public LayerProperties()
        {
            m_caption = "Layer Properties";
        }

        #endregion Constructors and Destructors

        #region Public interface

        public override bool Enabled
        {
            get
            {
                try
                {
                    _layer = Scenario.ActiveScenario.GISMap.GetLayer((ILayer)_mapControl.CustomProperty);
                }
                catch (Exception exception)
                {
                    ThirdParty.Logger.Logger.Log.Debug(exception);
                }

                // Only feature and raster layers can open the dialog. A layer the scenario does
                // not know yields null and disables the command.
                return _layer != null
                       && (_layer.ArcLayer is IFeatureLayer || _layer.ArcLayer is IRasterLayer);
            }
        }

        public override void OnClick()
        {
            try
            {
                var layerPropertiesWindow = new LayerPropertiesWindow(Scenario.ActiveScenario, _layer.ArcLayer, _layer.ParentMap.ActiveView, _mapControl);
                layerPropertiesWindow.Owner = System.Windows.Application.Current.MainWindow;
                // ShowDialog returns true only when the dialog was accepted. A cancel or close
                // leaves the layer unchanged.
                if (layerPropertiesWindow.ShowDialog().Value)
                {
                    if (!layerPropertiesWindow.ScaleRangeViewModel.HasScaleThreshold)
                    {
                        // Without a scale threshold, both limits are set to 0, which clears the
                        // visible scale range.
                        _layer.ArcLayer.MaximumScale = 0;
                        _layer.ArcLayer.MinimumScale = 0;
                    }
                    else
                    {
                        _layer.ArcLayer.MaximumScale = (double)layerPropertiesWindow.ScaleRangeViewModel.MaximumScale;
                        _layer.ArcLayer.MinimumScale = (double)layerPropertiesWindow.ScaleRangeViewModel.MinimumScale;
                    }

                    switch (layerPropertiesWindow.ViewModel.LayerRendererType)
                    {
                        case global::GIS.BusinessObjects.LayerProperties.LayerRendererType.UniqueValue:
                            var uniqueRenderer = ((_layer.ArcLayer as IGeoFeatureLayer).Renderer as IUniqueValueRenderer);
                            // Only the first renderer field is used. Switching to a different
                            // field clears every stored dictionary, so the wrapper keeps symbols
                            // for one field at a time.
                            string field = uniqueRenderer.get_Field(0);
                            _layer.RendererType = GenericLayer.LayerRendererType.UniqueValue;
                            if (!_layer.UniqueSymbolWrappers.ContainsKey(field))
                            {
                                _layer.UniqueSymbolWrappers.Clear();
                                _layer.UniqueSymbolWrappers.Add(field, new Dictionary<string, GenericSymbol>());
                            }

                            for(int i = 0; i < uniqueRenderer.ValueCount; i++)
                            {
                                string value = uniqueRenderer.get_Value(i);
                                var symbol = uniqueRenderer.get_Symbol(value);
                                // Only symbols with a gallery id from the dialog are wrapped. For
                                // other values, any earlier wrapper entry is kept as it was.
                                if (layerPropertiesWindow.ViewModel.SymbolGalleryIds.ContainsKey(symbol))
                                {
                                    if (!_layer.UniqueSymbolWrappers[field].ContainsKey(value))
                                    {
                                        _layer.UniqueSymbolWrappers[field].Add(value, this.CreateGenericSymbolFromISymbol(symbol, layerPropertiesWindow.ViewModel.SymbolGalleryIds[symbol]));
                                    }
                                    else
                                    {
                                        _layer.UniqueSymbolWrappers[field][value] = this.CreateGenericSymbolFromISymbol(symbol, layerPropertiesWindow.ViewModel.SymbolGalleryIds[symbol]);
                                    }
                                }
                            }
                            break;

                        case global::GIS.BusinessObjects.LayerProperties.LayerRendererType.Simple:
                            _layer.RendererType = GenericLayer.LayerRendererType.Simple;
                            var symbol2 = ((_layer.ArcLayer as IGeoFeatureLayer).Renderer as ISimpleRenderer).Symbol;
                            if (layerPropertiesWindow.ViewModel.SymbolGalleryIds.ContainsKey(symbol2))
                            {
                                // The wrapper and its label are replaced only when the dialog
                                // knows the symbol's gallery id. Otherwise the previous wrapper
                                // stays.
                                _layer.SymbolWrapper = this.CreateGenericSymbolFromISymbol(symbol2, layerPropertiesWindow.ViewModel.SymbolGalleryIds[symbol2]);
                                _layer.SymbolWrapper.Label = ((_layer.ArcLayer as IGeoFeatureLayer).Renderer as ISimpleRenderer).Label;
                            }
                            break;

                        case global::GIS.BusinessObjects.LayerProperties.LayerRendererType.Stretched:
                            _layer.RendererType = GenericLayer.LayerRendererType.Stretched;
                            // An index of -1 means no colour ramp was chosen, so the wrapper is
                            // cleared. Otherwise it records the ramp index in the colour ramp
                            // style class.
                            _layer.SymbolWrapper = layerPropertiesWindow.ViewModel.SelectedColorRampIndex == -1 ? null : _layer.SymbolWrapper = new GenericSymbol(layerPropertiesWindow.ViewModel.SelectedColorRampIndex, GenericSymbol.StyleClass.ClassColorRamps);
                            break;
                    }

                    // The table of contents is rebuilt before the map is refreshed, so both show
                    // the updated layer.
                    VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.GISViewModel.RefreshGISTableOfContents();
                    VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.GISMap.Refresh(true);
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
        }

        /// <summary>
        /// Builds a GenericSymbol from the layer's geometry type. Points keep size, angle and
        /// colour, lines keep width and colour, and polygons keep only colour. Size and angle start
        /// at 1 and stay there when the symbol type is not one that is read. Other geometry types,
        /// or any exception, for example from a failed cast or Convert.ToByte getting a channel
        /// above 255, give null.
        /// </summary>
        private GenericSymbol CreateGenericSymbolFromISymbol(ISymbol symbol, int galleryId)
        {
            GenericSymbol gSymbol = null;
            double size = 1, angle = 1;
            try
            {
                int red, green, blue;
                switch ((_layer.ArcLayer as IFeatureLayer).FeatureClass.ShapeType)
                {
                    case esriGeometryType.esriGeometryPoint:
                        if (symbol is IMultiLayerMarkerSymbol)
                        {
                            size = (symbol as IMultiLayerMarkerSymbol).Size;
                            angle = (symbol as IMultiLayerMarkerSymbol).Angle;
                        }
                        else if (symbol is ISimpleMarkerSymbol)
                        {
                            size = (symbol as ISimpleMarkerSymbol).Size;
                            angle = (symbol as ISimpleMarkerSymbol).Angle;
                        }

                        // GetRGB splits the packed RGB value into components. The WPF Color is
                        // built with alpha left at 0, the default for the struct.
                        GISFunctions.GetRGB((symbol as IMarkerSymbol).Color.RGB, out red, out green, out blue);
                        gSymbol = new GenericSymbol(galleryId, size, angle, new Color { R = Convert.ToByte(red), G = Convert.ToByte(green), B = Convert.ToByte(blue) }, GenericSymbol.StyleClass.ClassMarkerSymbols);
                        break;

                    case esriGeometryType.esriGeometryPolyline:
                        if (symbol is ISimpleLineSymbol)
                        {
                            size = (symbol as ISimpleLineSymbol).Width;
                        }
                        else if (symbol is IMultiLayerLineSymbol)
                        {
                            size = (symbol as IMultiLayerLineSymbol).Width;
                        }

                        GISFunctions.GetRGB((symbol as ILineSymbol).Color.RGB, out red, out green, out blue);
                        gSymbol = new GenericSymbol(galleryId, size, new Color { R = Convert.ToByte(red), G = Convert.ToByte(green), B = Convert.ToByte(blue) }, GenericSymbol.StyleClass.ClassLineSymbols);
                        break;

                    case esriGeometryType.esriGeometryPolygon:
                        GISFunctions.GetRGB((symbol as IFillSymbol).Color.RGB, out red, out green, out blue);
                        gSymbol = new GenericSymbol(galleryId, GenericSymbol.StyleClass.ClassFillSymbols, new Color { R = Convert.ToByte(red), G = Convert.ToByte(green), B = Convert.ToByte(blue) });
                        break;
                }
            }
            catch (Exception e)
            {
                ThirdParty.Logger.Logger.Log.Debug(e);
            }

            return gSymbol;
        }

        public override void OnCreate(object hook)
        {
            _mapControl = (IMapControl4)hook;
        }
        #endregion Public interface
    }
}
