// Stand-in for ESRI.ArcGIS.Display (ArcObjects symbols, colours and screen display): symbols and colours keep
// what is set on them; nothing is drawn, and the rubber bands and sketch feedbacks track no mouse input.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using System.Linq;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public enum esriSimpleLineStyle
    {
        esriSLSSolid,
        esriSLSDot,
    }
    public enum esriSimpleMarkerStyle
    {
        esriSMSCircle,
    }
    public enum esriSimpleFillStyle
    {
        esriSFSSolid,
    }
    public enum esriRasterOpCode
    {
        esriROPNotXOrPen = 10,
    }
    public enum esriScreenCache
    {
        esriNoScreenCache = -1,
    }
    public enum esriIPictureType
    {
        esriIPictureBitmap
    }

    public interface IColor
    {
        int RGB { get; set; }
        byte Transparency { get; set; }
    }
    public interface IRgbColor : IColor
    {
        int Red { get; set; }
        int Green { get; set; }
        int Blue { get; set; }
    }
    public class RgbColorClass : RgbColor, IRgbColor, IColor, IClone
    {
        public int RGB { get { return Red | (Green << 8) | (Blue << 16); } set { Red = value & 0xFF; Green = (value >> 8) & 0xFF; Blue = (value >> 16) & 0xFF; } }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public byte Transparency { get; set; }
    }
    [ComImport, Guid("7EE9C496-D123-11D0-8383-080009B996CC"), CoClass(typeof(RgbColorClass))]
    public interface RgbColor : IRgbColor
    {
    }

    public interface ISymbol
    {
        esriRasterOpCode ROP2 { get; set; }
    }
    public interface IMarkerSymbol : ISymbol
    {
        IColor Color { get; set; }
        double Size { get; set; }
        double Angle { get; set; }
        double XOffset { get; set; }
        double YOffset { get; set; }
    }
    public interface ISimpleMarkerSymbol : IMarkerSymbol
    {
        esriSimpleMarkerStyle Style { get; set; }
    }
    public interface IMultiLayerMarkerSymbol : IMarkerSymbol
    {
        int LayerCount { get; }
    }
    public interface ICharacterMarkerSymbol : IMarkerSymbol
    {
        int CharacterIndex { get; set; }
        stdole.IFontDisp Font { get; set; }
    }
    public interface IPictureMarkerSymbol : IMarkerSymbol
    {
        void CreateMarkerSymbolFromFile(esriIPictureType type, string Filename);
    }
    public interface ILineSymbol : ISymbol
    {
        IColor Color { get; set; }
        double Width { get; set; }
    }
    public interface ISimpleLineSymbol : ILineSymbol
    {
        esriSimpleLineStyle Style { get; set; }
    }
    public interface ICartographicLineSymbol : ILineSymbol
    {
    }
    public interface IMultiLayerLineSymbol : ILineSymbol
    {
        int LayerCount { get; }
        ILineSymbol get_Layer(int Index);
        void AddLayer(ILineSymbol Layer);
        void DeleteLayer(ILineSymbol Layer);
        void MoveLayer(ILineSymbol Layer, int toIndex);
    }
    public interface ILineDecorationElement
    {
    }
    public interface ISimpleLineDecorationElement : ILineDecorationElement
    {
        IMarkerSymbol MarkerSymbol { get; set; }
        bool Rotate { get; set; }
        void AddPosition(double Position);
    }
    public class SimpleLineDecorationElementClass : ISimpleLineDecorationElement, ILineDecorationElement
    {
        private readonly List<double> _positions = new List<double>();
        public void AddPosition(double Position) { _positions.Add(Position); }
        public IMarkerSymbol MarkerSymbol { get; set; }
        public bool Rotate { get; set; }
    }
    public interface ILineDecoration
    {
        void AddElement(ILineDecorationElement Element);
    }
    public class LineDecorationClass : ILineDecoration
    {
        private readonly List<ILineDecorationElement> _elements = new List<ILineDecorationElement>();
        public void AddElement(ILineDecorationElement Element) { _elements.Add(Element); }
    }
    public interface IArrowMarkerSymbol : IMarkerSymbol
    {
        double Length { get; set; }
        double Width { get; set; }
    }
    public class ArrowMarkerSymbolClass : IArrowMarkerSymbol, IMarkerSymbol, ISymbol, IClone
    {
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public double Length { get; set; }
        public double Width { get; set; }
        public IColor Color { get; set; }
        public double Size { get; set; }
        public double Angle { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }
        public esriRasterOpCode ROP2 { get; set; }
    }
    public interface ITemplate
    {
        void AddPatternElement(double mark, double gap);
    }
    public class TemplateClass : ITemplate
    {
        private readonly List<double[]> _elements = new List<double[]>();
        public void AddPatternElement(double mark, double gap) { _elements.Add(new[] { mark, gap }); }
    }
    public interface ILineProperties
    {
        ITemplate Template { get; set; }
        ILineDecoration LineDecoration { get; set; }
    }
    public interface IFillSymbol : ISymbol
    {
        IColor Color { get; set; }
    }
    public interface ISimpleFillSymbol : IFillSymbol
    {
        esriSimpleFillStyle Style { get; set; }
    }
    public interface IMultiLayerFillSymbol : IFillSymbol
    {
        int LayerCount { get; }
    }
    public interface ITextSymbol : ISymbol
    {
        stdole.IFontDisp Font { get; set; }
        IColor Color { get; set; }
        double Size { get; set; }
        string Text { get; set; }
    }

    public class SimpleMarkerSymbolClass : ISimpleMarkerSymbol, IMarkerSymbol, ISymbol, IClone
    {
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public esriSimpleMarkerStyle Style { get; set; }
        public IColor Color { get; set; }
        public double Size { get; set; }
        public double Angle { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }
        public esriRasterOpCode ROP2 { get; set; }
    }
    public class MultiLayerMarkerSymbolClass : IMultiLayerMarkerSymbol, IMarkerSymbol, ISymbol, IClone
    {
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        /// <summary>
        /// Unlike ArcObjects, where LayerCount is read-only and counts the layers added, this stub
        /// lets callers set LayerCount freely and holds no layers at all; the same holds for
        /// MultiLayerFillSymbolClass.
        /// </summary>
        public int LayerCount { get; set; }
        public IColor Color { get; set; }
        public double Size { get; set; }
        public double Angle { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }
        public esriRasterOpCode ROP2 { get; set; }
    }
    public class CharacterMarkerSymbolClass : ICharacterMarkerSymbol, IMarkerSymbol, ISymbol, IClone
    {
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public int CharacterIndex { get; set; }
        public stdole.IFontDisp Font { get; set; }
        public IColor Color { get; set; }
        public double Size { get; set; }
        public double Angle { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }
        public esriRasterOpCode ROP2 { get; set; }
    }
    public class PictureMarkerSymbolClass : IPictureMarkerSymbol, IMarkerSymbol, ISymbol, IClone
    {
        public string FileName { get; private set; }
        /// <summary>
        /// Only the file name is kept. Unlike ArcObjects, which loads the picture from the file,
        /// this stub never opens it, so a missing or unreadable file raises no error here.
        /// </summary>
        public void CreateMarkerSymbolFromFile(esriIPictureType type, string Filename) { FileName = Filename; }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public IColor Color { get; set; }
        public double Size { get; set; }
        public double Angle { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }
        public esriRasterOpCode ROP2 { get; set; }
    }
    public interface SimpleLineSymbol : ISimpleLineSymbol
    {
    }
    public interface CartographicLineSymbol : ICartographicLineSymbol, ILineProperties
    {
    }
    public class SimpleLineSymbolClass : SimpleLineSymbol, ISimpleLineSymbol, ILineSymbol, ISymbol, IClone
    {
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public esriSimpleLineStyle Style { get; set; }
        public IColor Color { get; set; }
        public double Width { get; set; }
        public esriRasterOpCode ROP2 { get; set; }
    }
    public class CartographicLineSymbolClass : CartographicLineSymbol, ICartographicLineSymbol, ILineSymbol, ILineProperties, ISymbol, IClone
    {
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public IColor Color { get; set; }
        public double Width { get; set; }
        public esriRasterOpCode ROP2 { get; set; }
        public ITemplate Template { get; set; }
        public ILineDecoration LineDecoration { get; set; }
    }
    public class MultiLayerLineSymbolClass : IMultiLayerLineSymbol, ILineSymbol, ISymbol, IClone
    {
        private readonly List<ILineSymbol> _layers = new List<ILineSymbol>();
        public int LayerCount { get { return _layers.Count; } }
        public ILineSymbol get_Layer(int Index) { return _layers[Index]; }
        public void AddLayer(ILineSymbol Layer) { _layers.Add(Layer); }
        public void DeleteLayer(ILineSymbol Layer) { _layers.Remove(Layer); }
        public void MoveLayer(ILineSymbol Layer, int toIndex) { if (_layers.Remove(Layer)) _layers.Insert(Math.Min(toIndex, _layers.Count), Layer); }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public IColor Color { get; set; }
        public double Width { get; set; }
        public esriRasterOpCode ROP2 { get; set; }
    }
    public class SimpleFillSymbolClass : ISimpleFillSymbol, IFillSymbol, ISymbol, IClone
    {
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public esriSimpleFillStyle Style { get; set; }
        public IColor Color { get; set; }
        public esriRasterOpCode ROP2 { get; set; }
    }
    public class MultiLayerFillSymbolClass : IMultiLayerFillSymbol, IFillSymbol, ISymbol, IClone
    {
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public int LayerCount { get; set; }
        public IColor Color { get; set; }
        public esriRasterOpCode ROP2 { get; set; }
    }
    public class TextSymbolClass : ITextSymbol, ISymbol, IClone
    {
        public TextSymbolClass() { Font = new stdole.StdFontClass(); }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public stdole.IFontDisp Font { get; set; }
        public IColor Color { get; set; }
        public double Size { get; set; }
        public string Text { get; set; }
        public esriRasterOpCode ROP2 { get; set; }
    }

    public interface IEnumColors
    {
        IColor Next();
        void Reset();
    }
    /// <summary>Hands out the colours of a ramp in order.</summary>
    public class EnumColors : IEnumColors
    {
        private readonly List<IColor> _colors;
        private int _position;
        public EnumColors(IEnumerable<IColor> colors) { _colors = new List<IColor>(colors); }
        public IColor Next() { return _position < _colors.Count ? _colors[_position++] : null; }
        public void Reset() { _position = 0; }
    }
    public interface IColorRamp
    {
        int Size { get; set; }
        string Name { get; set; }
        IEnumColors Colors { get; }
        IColor get_Color(int index);
        void CreateRamp(out bool ok);
    }
    public interface IPresetColorRamp : IColorRamp
    {
        void set_PresetColor(int index, IColor color);
    }
    public interface IRandomColorRamp : IColorRamp
    {
        bool UseSeed { get; set; }
        int Seed { get; set; }
    }
    public interface IAlgorithmicColorRamp : IColorRamp
    {
    }
    public class PresetColorRampClass : IPresetColorRamp, IColorRamp
    {
        private readonly Dictionary<int, IColor> _preset = new Dictionary<int, IColor>();
        public void set_PresetColor(int index, IColor color) { _preset[index] = color; }
        public IColor get_Color(int index) { IColor c; return _preset.TryGetValue(index, out c) ? c : null; }
        public IEnumColors Colors { get { return new EnumColors(Enumerable.Range(0, Size).Select(get_Color)); } }
        /// <summary>
        /// ArcObjects builds the ramp's colours from the preset colours. This stub computes
        /// nothing, so get_Color and Colors return only colours set with set_PresetColor at that
        /// exact index, and null for every other index below Size.
        /// </summary>
        public void CreateRamp(out bool ok) { ok = true; }
        public int Size { get; set; }
        public string Name { get; set; }
    }
    public class RandomColorRampClass : IRandomColorRamp, IColorRamp
    {
        private readonly List<IColor> _colors = new List<IColor>();
        public IColor get_Color(int index) { return index < _colors.Count ? _colors[index] : null; }
        public IEnumColors Colors { get { return new EnumColors(_colors); } }
        /// <summary>
        /// Each colour gets independent red, green and blue values from 0 to 255. ArcObjects
        /// instead draws random colours within its hue, saturation and value ranges, so the colours
        /// here will not match those of a real ramp with the same seed.
        /// </summary>
        public void CreateRamp(out bool ok)
        {
            var random = UseSeed ? new Random(Seed) : new Random();
            _colors.Clear();
            for (int i = 0; i < Size; i++) _colors.Add(new RgbColorClass { Red = random.Next(256), Green = random.Next(256), Blue = random.Next(256) });
            ok = true;
        }
        public bool UseSeed { get; set; }
        public int Seed { get; set; }
        public int Size { get; set; }
        public string Name { get; set; }
    }
    public class AlgorithmicColorRampClass : IAlgorithmicColorRamp, IColorRamp
    {
        /// <summary>
        /// ArcObjects interpolates Size colours between the ramp's end colours. This stub yields no
        /// colours: the enumeration is empty and get_Color gives null for any index.
        /// </summary>
        public IEnumColors Colors { get { return new EnumColors(new IColor[0]); } }
        public void CreateRamp(out bool ok) { ok = true; }
        public int Size { get; set; }
        public string Name { get; set; }
        public IColor get_Color(int index) { return default(IColor); }
    }

    public interface IDisplayTransformation
    {
        IEnvelope VisibleBounds { get; set; }
        IPoint ToMapPoint(int x, int y);
        tagRECT DeviceFrame { get; set; }
        void FromMapPoint(IPoint mapPoint, out int x, out int y);
    }
    public class DisplayTransformationClass : IDisplayTransformation
    {
        /// <summary>
        /// Device pixels become map coordinates unchanged, and FromMapPoint only rounds them back.
        /// ArcObjects scales through VisibleBounds and DeviceFrame, so with real bounds, pixel
        /// (100, 50) would not map to map point (100, 50) as it does here.
        /// </summary>
        public IPoint ToMapPoint(int x, int y) { return new PointClass { X = x, Y = y }; }
        public void FromMapPoint(IPoint mapPoint, out int x, out int y) { x = (int)Math.Round(mapPoint.X); y = (int)Math.Round(mapPoint.Y); }
        public IEnvelope VisibleBounds { get; set; }
        public tagRECT DeviceFrame { get; set; }
    }
    public interface IDisplay
    {
        IDisplayTransformation DisplayTransformation { get; }
        int hDC { get; }
        void SetSymbol(ISymbol sym);
        void DrawMultipoint(IGeometry multipointGeometry);
        void StartDrawing(int hDC, short cacheID);
        void FinishDrawing();
        void DrawPoint(IGeometry Geometry);
        void DrawPolyline(IGeometry polylineGeometry);
        void DrawPolygon(IGeometry polygonGeometry);
    }
    public interface IScreenDisplay : IDisplay
    {
        int hWnd { get; }
        void Invalidate(IEnvelope rect, bool erase, short cacheID);
        void PanStart(IPoint mouseLocation);
        void PanMoveTo(IPoint mouseLocation);
        IEnvelope PanStop();
    }
    public class ScreenDisplayClass : IScreenDisplay, IDisplay
    {
        public ScreenDisplayClass() { DisplayTransformation = new DisplayTransformationClass(); }
        public int hWnd { get; set; }
        /// <summary>
        /// Unlike ArcObjects, none of the display's redraw, pan or drawing methods has any effect
        /// here. SetSymbol, StartDrawing and the Draw calls draw nothing, so no on-screen result
        /// can be checked.
        /// </summary>
        public void Invalidate(IEnvelope rect, bool erase, short cacheID) { }
        public void PanStart(IPoint mouseLocation) { }
        public void PanMoveTo(IPoint mouseLocation) { }
        /// <summary>
        /// ArcObjects returns the new visible extent after a pan, but this stub returns null.
        /// Callers that assign the result to VisibleBounds will therefore store null.
        /// </summary>
        public IEnvelope PanStop() { return default(IEnvelope); }
        public IDisplayTransformation DisplayTransformation { get; set; }
        public int hDC { get; set; }
        public void SetSymbol(ISymbol sym) { }
        public void DrawMultipoint(IGeometry multipointGeometry) { }
        public void StartDrawing(int hDC, short cacheID) { }
        public void FinishDrawing() { }
        public void DrawPoint(IGeometry Geometry) { }
        public void DrawPolyline(IGeometry polylineGeometry) { }
        public void DrawPolygon(IGeometry polygonGeometry) { }
    }

    public interface IRubberBand
    {
        IGeometry TrackNew(IScreenDisplay ScreenDisplay, ISymbol symbol);
    }
    public class RubberPolygonClass : IRubberBand
    {
        /// <summary>
        /// ArcObjects tracks the mouse and returns the sketched shape. Every rubber band in this
        /// stub returns null at once, so callers reach their no-geometry path; the same holds for
        /// the two classes below.
        /// </summary>
        public IGeometry TrackNew(IScreenDisplay ScreenDisplay, ISymbol symbol) { return default(IGeometry); }
    }
    public class RubberRectangularPolygonClass : IRubberBand
    {
        public IGeometry TrackNew(IScreenDisplay ScreenDisplay, ISymbol symbol) { return default(IGeometry); }
    }
    public class RubberEnvelopeClass : IRubberBand
    {
        public IGeometry TrackNew(IScreenDisplay ScreenDisplay, ISymbol symbol) { return default(IGeometry); }
    }

    public interface IDisplayFeedback
    {
        ISymbol Symbol { get; set; }
        IScreenDisplay Display { get; set; }
        void MoveTo(IPoint point);
        void Refresh(int hDC);
    }
    public interface INewLineFeedback : IDisplayFeedback
    {
        void Start(IPoint point);
        void AddPoint(IPoint point);
        IPolyline Stop();
    }
    public interface INewPolygonFeedback : IDisplayFeedback
    {
        void Start(IPoint point);
        void AddPoint(IPoint point);
        IPolygon Stop();
    }
    [ComImport, Guid("77C3B7C5-9B6C-4B41-8E8A-3E3E4A6C2B01"), CoClass(typeof(NewLineFeedbackClass))]
    public interface NewLineFeedback : INewLineFeedback
    {
    }
    public class NewLineFeedbackClass : NewLineFeedback, INewLineFeedback, IDisplayFeedback
    {
        private PolylineClass _line;
        public NewLineFeedbackClass() { Symbol = new SimpleLineSymbolClass(); }
        public void Start(IPoint point) { _line = new PolylineClass(); _line.AddPoint(point); }
        public void AddPoint(IPoint point) { if (_line != null) _line.AddPoint(point); }
        public IPolyline Stop() { var line = _line; _line = null; return line; }
        public ISymbol Symbol { get; set; }
        public IScreenDisplay Display { get; set; }
        /// <summary>
        /// MoveTo and Refresh draw no rubber line to the cursor, unlike ArcObjects, although Start,
        /// AddPoint and Stop still collect the points.
        /// </summary>
        public void MoveTo(IPoint point) { }
        public void Refresh(int hDC) { }
    }
    public class NewPolygonFeedbackClass : INewPolygonFeedback, IDisplayFeedback
    {
        private PolygonClass _polygon;
        public NewPolygonFeedbackClass() { Symbol = new SimpleLineSymbolClass(); }
        public void Start(IPoint point) { _polygon = new PolygonClass(); _polygon.AddPoint(point); }
        public void AddPoint(IPoint point) { if (_polygon != null) _polygon.AddPoint(point); }
        public IPolygon Stop() { var polygon = _polygon; _polygon = null; if (polygon != null) polygon.Close(); return polygon; }
        public ISymbol Symbol { get; set; }
        public IScreenDisplay Display { get; set; }
        public void MoveTo(IPoint point) { }
        public void Refresh(int hDC) { }
    }

    public interface IStyleGalleryItem
    {
        object Item { get; set; }
        string Name { get; set; }
        int ID { get; }
        string Category { get; set; }
    }
    public class ServerStyleGalleryItemClass : IStyleGalleryItem
    {
        public object Item { get; set; }
        public string Name { get; set; }
        public int ID { get; set; }
        public string Category { get; set; }
    }
}
