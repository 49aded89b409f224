/*
 * Interactive map tool that links two glyphs with two clicks. The first click on a glyph from the
 * source type list picks the source, and the second click on a glyph that the source accepts calls
 * AddLink on the source. On each mouse move, SnapGlyph searches the layers in the relevant type
 * list within a five-pixel tolerance, flashes any hit and stores it in _snapGlyph, which
 * OnMouseDown then consumes. Between the clicks, a red dotted feedback line runs from the source's
 * anchor point to the snapped glyph's anchor or to the cursor. OnCreate must run before the mouse
 * handlers because they use the active view it stores, and Esc or deactivation drops a half-made
 * link.
 */
using System;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.esriSystem;
using GIS.BusinessObjects;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS;
using System.Collections.Generic;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.BusinessObjects.Otthymo.Operation;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Otthymo.LID;

namespace VO3.GIS.MapTools
{
    public class AddLinkGlyphToolClass : BaseTool
    {
        #region private members

        /// <summary>
        /// Set in OnCreate and used for screen-to-map conversion, the snap tolerance and flashing;
        /// it is null until then.
        /// </summary>
        private IActiveView _activeView;
        /// <summary>
        /// Supplies the layer for each glyph type and the glyph behind each found feature.
        /// </summary>
        private GenericMap _genericMap;
        /// <summary>
        /// Exists only between the two clicks; it is created on the first click and stopped and
        /// dropped on the second click or in reset.
        /// </summary>
        private INewLineFeedback _lineFeedback;
        /// <summary>
        /// -1 means not yet loaded; the Cursor property replaces it with the crosshair handle on
        /// first read.
        /// </summary>
        private int _cursor = -1; // protect to ensure it's not used before it's loaded
        /// <summary>
        /// The chosen source: null means the next click picks a source, and non-null means the next
        /// click picks the destination.
        /// </summary>
        private Glyph _firstGlyph;
        /// <summary>
        /// Glyph found under the cursor by the last mouse move, or null; OnMouseDown acts only when
        /// it is set.
        /// </summary>
        private Glyph _snapGlyph;
        private ISymbol _arrowSymbol;
        /// <summary>
        /// Both lists are built lazily by their properties, and list order is snap priority.
        /// </summary>
        private List<System.Type> _allSourceGlyphTypes;
        private List<System.Type> _allDestinationGlyphTypes;
        private IRgbColor _flashColor;
        #endregion private members

        /// <summary>
        /// Only the glyph map is taken here; the map control arrives later through OnCreate.
        /// </summary>
        public AddLinkGlyphToolClass(GenericMap map)
        {
            _genericMap = map;
        }

        public override void OnCreate(object hook)
        {
            IMapControl3 mapControl = (IMapControl3)hook;
            // The hook must be an IMapControl3; any other object makes the cast throw.
            _activeView = mapControl.ActiveView; // stash this away for the duration of the tool's lifetime
        }


        public override void OnMouseMove(int Button, int Shift, int X, int Y)
        {
            // Snapping runs on every move, so _snapGlyph reflects the last cursor position before
            // a click reads it.
            IPoint mappedPoint = ConvertToMapPoint(_activeView, X, Y);
            // Before the first click only source types can snap; afterwards only destination types
            // that the chosen source accepts can snap.
            if (_firstGlyph == null)
            {
                SnapGlyph(AllSourceGlyphTypes, mappedPoint);
            }
            else
            {
                SnapGlyph(AllDestinationGlyphTypes, mappedPoint);
            }

            // The feedback line exists only between the two clicks, so before the first click this
            // method only snaps.
            if (_lineFeedback != null)
            {
                // With a glyph snapped, the line end jumps to that glyph's anchor instead of the
                // cursor; a snapped glyph of another geometry type, such as a multipoint, leaves
                // the line where it was.
                if (_snapGlyph != null && _snapGlyph.Geometry != null)
                {
                    if (_snapGlyph.Geometry.GeometryType == esriGeometryType.esriGeometryPoint)
                    {
                        _lineFeedback.MoveTo(_snapGlyph.Geometry as IPoint);
                        return;
                    }
                    else if (_snapGlyph.Geometry.GeometryType == esriGeometryType.esriGeometryPolyline)
                    {
                        // FromPoint is only a fallback; the midpoint found below replaces it, so
                        // the line meets a polyline glyph halfway along.
                        IPoint mp = (_snapGlyph.Geometry as IPolyline).FromPoint; 
                        var pl = _snapGlyph.Geometry as IPolyline;
                        if (pl != null)
                        {
                            IPoint point = new PointClass();
                            // Distance 0.5 with asRatio true asks for the point halfway along the
                            // line's length, for example 50 map units along a 100-unit line.
                            pl.QueryPoint(esriSegmentExtension.esriNoExtension, 0.5, true, point);
                            if (point != null)
                            {
                                mp = point;
                            }
                        }
                        _lineFeedback.MoveTo(mp);
                        return;
                    }
                    else if (_snapGlyph.Geometry.GeometryType == esriGeometryType.esriGeometryPolygon)
                    {
                        // Polygon glyphs anchor at their centroid.
                        _lineFeedback.MoveTo((_snapGlyph.Geometry as IArea).Centroid);
                        return;
                    }
                }
                else
                {
                    // No glyph is under the cursor, so the line end follows the mouse.
                    _lineFeedback.MoveTo(mappedPoint);
                }
            }
        }



        /// <summary>
        /// Acts only on a click over a snapped glyph; any mouse button counts, and clicks elsewhere
        /// are ignored.
        /// </summary>
        public override void OnMouseDown(int Button, int Shift, int X, int Y)
        {
            if (_snapGlyph != null)
            {
                if (_firstGlyph == null)
                {
                    // Moving the snap into _firstGlyph switches later moves to the destination
                    // list and to CanAddLink(glyph) checks.
                    _firstGlyph = _snapGlyph;
                    _snapGlyph = null;
                    // The feedback line is created once per link attempt, drawn red, dotted and 2
                    // wide on the active view's screen display.
                    if (_lineFeedback == null)
                    {
                        _lineFeedback = new NewLineFeedback() as INewLineFeedback;
                        (_lineFeedback.Symbol as ISimpleLineSymbol).Color = new RgbColor() { Red = 255, Green = 0, Blue = 0 } as IColor;
                        (_lineFeedback.Symbol as ISimpleLineSymbol).Style = esriSimpleLineStyle.esriSLSDot;
                        (_lineFeedback.Symbol as ISimpleLineSymbol).Width = 2;
                        _lineFeedback.Display = _activeView.ScreenDisplay;
                    }

                    // The line starts at the same anchor that OnMouseMove uses: the point itself,
                    // the polyline midpoint or the polygon centroid.
                    if (_firstGlyph.Geometry.GeometryType == esriGeometryType.esriGeometryPoint)
                    {
                        _lineFeedback.Start(_firstGlyph.Geometry as IPoint);
                        return;
                    }
                    else if (_firstGlyph.Geometry.GeometryType == esriGeometryType.esriGeometryPolyline)
                    {
                        // ToPoint is only a fallback and is overwritten by the midpoint when
                        // QueryPoint fills it.
                        IPoint mp = (_firstGlyph.Geometry as IPolyline).ToPoint;
                        var pl = _firstGlyph.Geometry as IPolyline;
                        if (pl != null)
                        {
                            IPoint point = new PointClass();
                            pl.QueryPoint(esriSegmentExtension.esriNoExtension, 0.5, true, point);
                            if (point != null)
                            {
                                mp = point;
                            }
                        }
                        _lineFeedback.Start(mp);
                        return;
                    }
                    else if (_firstGlyph.Geometry.GeometryType == esriGeometryType.esriGeometryPolygon)
                    {
                        _lineFeedback.Start((_firstGlyph.Geometry as IArea).Centroid);
                        return;
                    }
                }
                else
                {
                    // The destination already passed CanAddLink(_snapGlyph) while snapping, so the
                    // link is added without another check. All state is then cleared so the next
                    // click picks a new source.
                    _firstGlyph.AddLink(_snapGlyph, false, null);
                    _firstGlyph = null;
                    _snapGlyph = null;
                    _lineFeedback.Stop();
                    _lineFeedback = null;
                }
            }
        }


        /// <summary>
        /// Key code 27 is Escape; it abandons a source that has been chosen but not yet linked.
        /// </summary>
        public override void OnKeyUp(int keyCode, int Shift)
        {
            // Esc
            if (keyCode == 27)
            {
                reset();
            }
        }


        #region ITool Members

        /// <summary>
        /// Called when another tool takes over; clearing state here keeps a feedback line from
        /// being left on screen, and returning true lets the switch go ahead.
        /// </summary>
        public override bool Deactivate()
        {
            reset();
            return true;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Clears the chosen source and stops the feedback line; _snapGlyph is left as it is and is
        /// replaced on the next mouse move.
        /// </summary>
        private void reset()
        { 
            _firstGlyph = null;
            if (_lineFeedback != null)
            {
                _lineFeedback.Stop();
                _lineFeedback = null;
            }
        }
        #endregion private methods

        #region private properties

        /// <summary>
        /// Lazily builds and caches a blue, 2-wide cartographic line whose decoration places an
        /// arrow marker at position 1.0, the end of the line.
        /// </summary>
        private ISymbol ArrowSymbol
        {
            get
            {
                if (_arrowSymbol == null)
                {
                    SimpleLineDecorationElementClass simpleLineDE = new SimpleLineDecorationElementClass();
                    simpleLineDE.AddPosition(1.0);
                    simpleLineDE.MarkerSymbol = new ArrowMarkerSymbolClass() as IMarkerSymbol;
                    ILineDecoration lineDecoration = new LineDecorationClass() as ILineDecoration;
                    lineDecoration.AddElement(simpleLineDE);
                    ICartographicLineSymbol arrowLineSym = new CartographicLineSymbolClass() as ICartographicLineSymbol;
                    arrowLineSym.Color = new RgbColor() { Red = 51, Green = 153, Blue = 255 } as IColor;
                    arrowLineSym.Width = 2;
                    (arrowLineSym as ILineProperties).LineDecoration = lineDecoration;
                    _arrowSymbol = arrowLineSym as ISymbol;
                }
                return _arrowSymbol;
            }
        }

        /// <summary>
        /// Types whose layers can supply a link's source, in snap priority order: when layers
        /// overlap, the earliest type with an acceptable feature wins.
        /// </summary>
        private List<System.Type> AllSourceGlyphTypes
        {
            get
            {
                if (_allSourceGlyphTypes == null)
                {
                    _allSourceGlyphTypes = new List<System.Type>();
                    _allSourceGlyphTypes.Add(typeof(AddHyd));
                    _allSourceGlyphTypes.Add(typeof(DivertHyd));
                    _allSourceGlyphTypes.Add(typeof(DuHyd));
                    _allSourceGlyphTypes.Add(typeof(ShiftHyd));
                    _allSourceGlyphTypes.Add(typeof(RouteReservoir));
                    _allSourceGlyphTypes.Add(typeof(RouteChannel));
                    _allSourceGlyphTypes.Add(typeof(MuskingumCunge));
                    _allSourceGlyphTypes.Add(typeof(RoutePipe));
                    _allSourceGlyphTypes.Add(typeof(NasHyd));
                    _allSourceGlyphTypes.Add(typeof(ScsHyd));
                    _allSourceGlyphTypes.Add(typeof(StandHyd));
                    _allSourceGlyphTypes.Add(typeof(WilHyd));

                    _allSourceGlyphTypes.Add(typeof(SoakawayPit));
                    _allSourceGlyphTypes.Add(typeof(VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber));
                    _allSourceGlyphTypes.Add(typeof(Pavement));
                    _allSourceGlyphTypes.Add(typeof(Bioretention));
                    _allSourceGlyphTypes.Add(typeof(EnhancedSwale));
                    _allSourceGlyphTypes.Add(typeof(RainGarden));
                    _allSourceGlyphTypes.Add(typeof(GreenRoof));
                    _allSourceGlyphTypes.Add(typeof(Filter));
                }
                return _allSourceGlyphTypes;
            }
        }

        /// <summary>
        /// Types that can receive a link; NasHyd, ScsHyd, StandHyd and WilHyd are absent here, so
        /// they can start a link but never end one.
        /// </summary>
        private List<System.Type> AllDestinationGlyphTypes
        {
            get
            {
                if (_allDestinationGlyphTypes == null)
                {
                    _allDestinationGlyphTypes = new List<System.Type>();
                    _allDestinationGlyphTypes.Add(typeof(AddHyd));
                    _allDestinationGlyphTypes.Add(typeof(DivertHyd));
                    _allDestinationGlyphTypes.Add(typeof(DuHyd));
                    _allDestinationGlyphTypes.Add(typeof(ShiftHyd));
                    _allDestinationGlyphTypes.Add(typeof(RouteReservoir));
                    _allDestinationGlyphTypes.Add(typeof(RouteChannel));
                    _allDestinationGlyphTypes.Add(typeof(MuskingumCunge));
                    _allDestinationGlyphTypes.Add(typeof(RoutePipe));

                    _allDestinationGlyphTypes.Add(typeof(SoakawayPit));
                    _allDestinationGlyphTypes.Add(typeof(VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber));
                    _allDestinationGlyphTypes.Add(typeof(Bioretention));

                    _allDestinationGlyphTypes.Add(typeof(Pavement));
                    _allDestinationGlyphTypes.Add(typeof(RainGarden));
                    _allDestinationGlyphTypes.Add(typeof(EnhancedSwale));
                    _allDestinationGlyphTypes.Add(typeof(GreenRoof));
                    _allDestinationGlyphTypes.Add(typeof(Filter));
                }
                return _allDestinationGlyphTypes;
            }
        }
        #endregion private properties

        #region ICommand Members

        public override string Caption
        {
            get { return "Add Link Glyph"; }
        }

        public override string Category
        {
            get { return "Otthymo Map Tools"; }
        }


        public override string Name
        {
            get { return "AddLinkGlyph"; }
        }


        /// <summary>
        /// Loads the system crosshair once and caches its handle in _cursor.
        /// </summary>
        public override int Cursor
        {
            get
            {
                if (_cursor == -1)
                {
                    ISystemMouseCursor sysMouseCursor = new SystemMouseCursorClass();
                    sysMouseCursor.Load(esriSystemMouseCursor.esriSMCCrosshair);
                    _cursor = sysMouseCursor.Cursor;
                }

                return _cursor;
            }
        }
        #endregion

        /// <summary>
        /// Red colour, created once and reused for flashing snapped glyphs.
        /// </summary>
        private IRgbColor FlashColor
        {
            get
            {
                if (_flashColor == null)
                {
                    _flashColor = new RgbColor() { Red = 255, Green = 0, Blue = 0 } as IRgbColor;
                }
                return _flashColor;
            }
        }

        /// <summary>
        /// Tries each type in order and stops at the first one that snaps; clearing _snapGlyph
        /// first leaves it null when none does.
        /// </summary>
        private void SnapGlyph(List<System.Type> glyphTypes, IPoint point)
        {
            _snapGlyph = null;
            foreach (System.Type glyphType in glyphTypes)
            {
                if (SnapGlyph(glyphType, point))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true and sets _snapGlyph only when the type's layer exists, is a visible and
        /// selectable feature layer, and its first feature near the point maps to a glyph that
        /// passes CanAddLink. Any other outcome returns false so the caller tries the next type.
        /// </summary>
        private bool SnapGlyph(System.Type glyphType, IPoint point)
        {
            if (_genericMap == null)
                return false;
            GenericLayer genericLayer = _genericMap.GetLocalLayer(glyphType);
            if (genericLayer == null)
            {
                return false;
            }
            IFeatureLayer featureLayer = genericLayer.ArcLayer as IFeatureLayer;
            if (featureLayer == null)
            {
                return false;
            }

            if (!featureLayer.Visible)
            {
                return false;
            }
            if (!featureLayer.Selectable)
            {
                return false;
            }

            IEnvelope pointEnv = point.Envelope;
            // Five screen pixels converted to map units, so the snap distance stays the same on
            // screen at any zoom.
            double snapTol = ConvertPixelsToMapUnits(_activeView, 5);
            // Grows the point's envelope by the tolerance on each side: at 25 map units for 5
            // pixels, the search box is a 50 by 50 square centred on the cursor.
            pointEnv.Expand(snapTol, snapTol, false);

            // ComReleaser frees the feature cursor when the block exits, including on the early
            // returns inside it.
            using (ComReleaser comReleaser = new ComReleaser())
            {
                IFeatureCursor cursor = GISFunctions.SelectByLocation(featureLayer, pointEnv,
                    esriSpatialRelEnum.esriSpatialRelIntersects, string.Empty);
                comReleaser.ManageLifetime(cursor);

                // Only the first feature found is considered; if it is rejected, other features of
                // this layer under the cursor are not tried.
                IFeature feat = cursor.NextFeature();
                if (feat != null)
                {
                    Glyph glyph = _genericMap.GetGlyph(feat);
                    if (glyph != null)
                    {
                        // Without a source, the glyph must accept outgoing links at all; with a
                        // source, the source decides whether this glyph may be its target.
                        if (_firstGlyph == null)
                        {
                            if (!glyph.CanAddLink())
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (!_firstGlyph.CanAddLink(glyph))
                            {
                                return false;
                            }
                        }
                        // Flashes for 5 milliseconds on every move that finds a glyph, showing the
                        // target before the click.
                        FlashGeometry(glyph.Geometry, FlashColor, _activeView.ScreenDisplay, 5);
                        _snapGlyph = glyph;
                        return true;
                    }
                }
            }
            return false;
        }

        #region utility methods

        /// <summary>
		/// ConvertToMapPoint allows you to get a map point based on screen coordinates that are passed in
		/// </summary>
		/// <param name="activeView">Current Active View</param>
		/// <param name="X">X coordinate in screen coordinates</param>
		/// <param name="Y">Y coordinate in screen coordinates</param>
		/// <returns>IPoint of the screen coordinates</returns> 
		private IPoint ConvertToMapPoint(ESRI.ArcGIS.Carto.IActiveView activeView, int X, int Y)
        {
            //validate parameters
            if (activeView == null)
                return null;

            //get the current display
            IDisplayTransformation displayTransformation =
                activeView.ScreenDisplay.DisplayTransformation;

            //map back
            return displayTransformation.ToMapPoint(X, Y);
        }
        /// <summary>
        /// Converts screen pixel units to map units
        /// </summary>
        /// <param name="activeView">Current Active View</param>
        /// <param name="pixelUnits">Size in pixels</param>
        /// <returns>Size in map units</returns>
        public double ConvertPixelsToMapUnits(IActiveView activeView, int pixelUnits)
        {
            //validate parameters
            if (activeView == null)
                return -1;

            //get the current display
            IDisplayTransformation displayTransformation =
                activeView.ScreenDisplay.DisplayTransformation;

            //get the size of a pixel in map units
            tagRECT deviceRect = displayTransformation.DeviceFrame;
            int pixelExtent = deviceRect.right - deviceRect.left;
            // Map width of the visible area, compared below with the frame's pixel width.
            double realWorldDisplayExtent = displayTransformation.VisibleBounds.Width;
            // A zero-width frame returns -1, as a null view does, instead of dividing by zero.
            if (pixelExtent == 0)
                return -1;
            // For example, an 800-pixel frame showing 4000 map units gives 5 units per pixel, so 5
            // pixels become 25 map units.
            double sizeOfOnePixel = realWorldDisplayExtent / pixelExtent;

            //convert the pixel count to map units
            return pixelUnits * sizeOfOnePixel;
        }

        /// <summary>
        /// Draws the geometry, waits delay milliseconds and draws it again; with the NotXOrPen
        /// raster operation, the second drawing restores the pixels the first one changed, so the
        /// shape blinks and leaves nothing behind.
        /// </summary>
        public void FlashGeometry(IGeometry geometry, IRgbColor color, IDisplay display, int delay)
        {
            if (geometry == null || color == null || display == null)
                return;

            //time to flash
            display.StartDrawing(display.hDC, Convert.ToInt16(ESRI.ArcGIS.Display.esriScreenCache.esriNoScreenCache));
            // Geometry types other than these four draw nothing, but the drawing session is still
            // opened and closed.
            switch (geometry.GeometryType)
            {
                case (esriGeometryType.esriGeometryPolygon):
                    ISimpleFillSymbol pPolySym = new SimpleFillSymbolClass() as ISimpleFillSymbol;
                    pPolySym.Color = color;
                    ISymbol symbol = pPolySym as ISymbol;
                    symbol.ROP2 = esriRasterOpCode.esriROPNotXOrPen;

                    display.SetSymbol(symbol);
                    display.DrawPolygon(geometry);
                    System.Threading.Thread.Sleep(delay);
                    display.DrawPolygon(geometry);
                    break;
                case (esriGeometryType.esriGeometryPolyline):
                    ISimpleLineSymbol pLineSym = new SimpleLineSymbolClass() as ISimpleLineSymbol;
                    pLineSym.Width = 4;
                    pLineSym.Color = color;
                    ISymbol lineSymbol = pLineSym as ISymbol;
                    lineSymbol.ROP2 = esriRasterOpCode.esriROPNotXOrPen;

                    display.SetSymbol(lineSymbol);
                    display.DrawPolyline(geometry);
                    System.Threading.Thread.Sleep(delay);
                    display.DrawPolyline(geometry);
                    break;
                case (esriGeometryType.esriGeometryPoint):
                    ISimpleMarkerSymbol pMarkSym = new SimpleMarkerSymbolClass() as ISimpleMarkerSymbol;
                    pMarkSym.Style = esriSimpleMarkerStyle.esriSMSCircle;
                    // Single points use a 20-point circle, and multipoints use a 12-point one.
                    pMarkSym.Size = 20;
                    pMarkSym.Color = color;
                    ISymbol pointSymbol = pMarkSym as ISymbol;
                    pointSymbol.ROP2 = esriRasterOpCode.esriROPNotXOrPen;

                    display.SetSymbol(pointSymbol);
                    display.DrawPoint(geometry);
                    System.Threading.Thread.Sleep(delay);
                    display.DrawPoint(geometry);
                    break;
                case (esriGeometryType.esriGeometryMultipoint):
                    ISimpleMarkerSymbol pMarkSym1 = new SimpleMarkerSymbolClass() as ISimpleMarkerSymbol;
                    pMarkSym1.Style = esriSimpleMarkerStyle.esriSMSCircle;
                    pMarkSym1.Size = 12;
                    pMarkSym1.Color = color;
                    ISymbol pointSymbol1 = pMarkSym1 as ISymbol;
                    pointSymbol1.ROP2 = esriRasterOpCode.esriROPNotXOrPen;

                    display.SetSymbol(pointSymbol1);
                    display.DrawMultipoint(geometry);
                    System.Threading.Thread.Sleep(delay);
                    display.DrawMultipoint(geometry);
                    break;
            }
            display.FinishDrawing();
        }
        #endregion utility methods
    }
}
