// Stand-in for ESRI.ArcGIS.Controls, ESRI.ArcGIS.SystemUI and ESRI.ArcGIS.ADF.BaseClasses (the ArcGIS Engine map,
// table-of-contents and symbology ActiveX controls, its commands, tools and edit session): plain WinForms controls
// that keep their map, layers and settings and raise their events from ordinary mouse and key input; nothing is
// drawn, no style file is read and the built-in map commands act on nothing.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;

namespace ESRI.ArcGIS.SystemUI
{
    public enum esriSystemMouseCursor
    {
        esriSMCCrosshair = 2
    }
    public interface ISystemMouseCursor
    {
        int Cursor { get; }
        void Load(esriSystemMouseCursor cursor);
    }
    public class SystemMouseCursorClass : ISystemMouseCursor
    {
        /// <summary>
        /// The cursor argument is ignored here, so every cursor, crosshair included, loads as the
        /// default arrow handle; ArcGIS loads the system cursor that was asked for.
        /// </summary>
        public void Load(esriSystemMouseCursor cursor) { Cursor = Cursors.Default.Handle.ToInt32(); }
        public int Cursor { get; set; }
    }
    public interface ICommand
    {
        string Caption { get; }
        string Category { get; }
        string Name { get; }
        string Message { get; }
        int Bitmap { get; }
        bool Enabled { get; }
        bool Checked { get; }
        void OnCreate(object hook);
        void OnClick();
    }
    public interface ICommandSubType
    {
        void SetSubType(int SubType);
        int GetCount();
    }
    public interface ITool
    {
        int Cursor { get; }
        void OnMouseDown(int button, int shift, int x, int y);
        void OnMouseMove(int button, int shift, int x, int y);
        void OnMouseUp(int button, int shift, int x, int y);
        void OnKeyDown(int keyCode, int shift);
        void OnKeyUp(int keyCode, int shift);
        void Refresh(int hdc);
        bool Deactivate();
    }
}

namespace ESRI.ArcGIS.ADF.BaseClasses
{
    /// <summary>Base of a command: keeps its texts in the m_ fields, enabled unless a subclass says otherwise.</summary>
    public abstract class BaseCommand : ICommand
    {
        protected string m_caption;
        protected string m_category;
        protected string m_name;
        protected string m_message;
        protected bool m_enabled = true;
        protected bool m_checked;
        protected System.Drawing.Bitmap m_bitmap;

        public virtual string Caption { get { return m_caption; } }
        public virtual string Category { get { return m_category; } }
        public virtual string Name { get { return m_name; } }
        public virtual string Message { get { return m_message; } }
        public virtual int Bitmap { get { return m_bitmap != null ? m_bitmap.GetHbitmap().ToInt32() : 0; } }
        public virtual bool Enabled { get { return m_enabled; } }
        public virtual bool Checked { get { return m_checked; } }
        public abstract void OnCreate(object hook);
        public virtual void OnClick() { }
    }

    /// <summary>Base of a map tool: a command that also takes mouse and key input.</summary>
    public abstract class BaseTool : BaseCommand, ITool
    {
        protected int m_cursor;

        public virtual int Cursor { get { return m_cursor; } }
        public virtual void OnMouseDown(int Button, int Shift, int X, int Y) { }
        public virtual void OnMouseMove(int Button, int Shift, int X, int Y) { }
        public virtual void OnMouseUp(int Button, int Shift, int X, int Y) { }
        public virtual void OnKeyDown(int keyCode, int Shift) { }
        public virtual void OnKeyUp(int keyCode, int Shift) { }
        public virtual void Refresh(int hDC) { }
        public virtual bool Deactivate() { return true; }
    }
}

namespace ESRI.ArcGIS.Controls
{
    public enum esriCommandStyles
    {
        esriCommandStyleTextOnly = 1,
    }
    public enum esriControlsDropAction
    {
        esriDropped
    }
    public enum esriEngineSketchOperationType
    {
        esriEngineSketchOperationTypeVertexRemoved,
        esriEngineSketchOperationTypeMovedPoint,
        esriEngineSketchOperationTypeChangedGeometry
    }

    /// <summary>The built-in map commands and tools: with no map drawn they have nothing to act on.</summary>
    public abstract class ControlsCommand : ICommand, ITool
    {
        public object Hook { get; private set; }
        /// <summary>
        /// Captions here are just type names, and Enabled below only checks that a hook was given,
        /// whereas the engine's commands carry their own captions and enable themselves from the
        /// map's state.
        /// </summary>
        public virtual string Caption { get { return GetType().Name; } }
        public string Category { get { return "Controls"; } }
        public string Name { get { return GetType().Name; } }
        public string Message { get { return null; } }
        public int Bitmap { get { return 0; } }
        public bool Enabled { get { return Hook != null; } }
        public bool Checked { get { return false; } }
        public int Cursor { get { return 0; } }
        public void OnCreate(object hook) { Hook = hook; }
        /// <summary>
        /// Clicks and the mouse and key handlers below do nothing here, unlike the engine's
        /// commands and tools, which zoom, pan, identify, select or measure on the hooked map.
        /// </summary>
        public void OnClick() { }
        public void OnMouseDown(int button, int shift, int x, int y) { }
        public void OnMouseMove(int button, int shift, int x, int y) { }
        public void OnMouseUp(int button, int shift, int x, int y) { }
        public void OnKeyDown(int keyCode, int shift) { }
        public void OnKeyUp(int keyCode, int shift) { }
        public void Refresh(int hdc) { }
        public bool Deactivate() { return true; }
    }
    public class ControlsMapFullExtentCommandClass : ControlsCommand { }
    public class ControlsMapZoomToLastExtentBackCommandClass : ControlsCommand { }
    public class ControlsMapZoomToLastExtentForwardCommandClass : ControlsCommand { }
    public class ControlsMapZoomInFixedCommandClass : ControlsCommand { }
    public class ControlsMapZoomOutFixedCommandClass : ControlsCommand { }
    public class ControlsMapFindCommandClass : ControlsCommand { }
    public class ControlsEditingEditToolClass : ControlsCommand { }
    public class ControlsMapIdentifyToolClass : ControlsCommand { }
    public class ControlsMapZoomInToolClass : ControlsCommand { }
    public class ControlsMapZoomOutToolClass : ControlsCommand { }
    public class ControlsMapZoomPanToolClass : ControlsCommand { }
    public class ControlsMapPanToolClass : ControlsCommand { }
    public class ControlsSelectFeaturesToolClass : ControlsCommand { }
    public class ControlsMapMeasureToolClass : ControlsCommand { }

    public interface IToolbarMenu
    {
        int Count { get; }
        object AddItem(object Item, object SubType, object index, bool beginGroup, esriCommandStyles Style);
        void PopupMenu(int X, int Y, int hWndParent);
        void SetHook(object hook);
    }
    /// <summary>A context menu of commands; it shows them as a WinForms menu and runs the one picked.</summary>
    public class ToolbarMenuClass : IToolbarMenu
    {
        private readonly List<ICommand> _items = new List<ICommand>();
        private object _hook;
        public int Count { get { return _items.Count; } }
        /// <summary>
        /// Only ICommand objects are taken here; a ProgID or UID gives null, which ArcGIS accepts
        /// and creates. The index, beginGroup and Style arguments are ignored, so items are always
        /// appended with no group separators.
        /// </summary>
        public object AddItem(object Item, object SubType, object index, bool beginGroup, esriCommandStyles Style)
        {
            var command = Item as ICommand;
            if (command == null) return null;
            var subType = command as ICommandSubType;
            if (subType != null && SubType is int && (int)SubType > 0) subType.SetSubType((int)SubType);
            if (_hook != null) command.OnCreate(_hook);
            _items.Add(command);
            return command;
        }
        public void SetHook(object hook)
        {
            _hook = hook;
            foreach (ICommand command in _items) command.OnCreate(hook);
        }
        public void PopupMenu(int X, int Y, int hWndParent)
        {
            var menu = new ContextMenuStrip();
            foreach (ICommand command in _items)
            {
                ICommand c = command;
                var item = new ToolStripMenuItem(c.Caption) { Enabled = c.Enabled, Checked = c.Checked };
                item.Click += (s, e) => c.OnClick();
                menu.Items.Add(item);
            }
            var parent = Control.FromHandle(new IntPtr(hWndParent));
            if (parent != null) menu.Show(parent, new System.Drawing.Point(X, Y));
        }
    }

    public interface IHookHelper
    {
        object Hook { get; set; }
        IMap FocusMap { get; }
        IActiveView ActiveView { get; }
    }
    public class HookHelperClass : IHookHelper
    {
        private object _hook;
        public object Hook { get { return _hook; } set { _hook = value; } }
        public IMap FocusMap { get { var control = _hook as IMapControlDefault; return control != null ? control.Map : _hook as IMap; } }
        public IActiveView ActiveView { get { var control = _hook as IMapControlDefault; return control != null ? control.ActiveView : _hook as IActiveView; } }
    }

    public interface IEngineEditor
    {
        IWorkspace EditWorkspace { get; }
        void StartEditing(IWorkspace workspace, IMap map);
        void StopEditing(bool saveChanges);
    }
    public interface IEngineEditSketch
    {
        IGeometry Geometry { get; set; }
        esriGeometryType GeometryType { get; set; }
    }
    public delegate void IEngineEditEvents_OnSelectionChangedEventHandler();
    public delegate void IEngineEditEvents_OnVertexMovedEventHandler(IPoint point);
    public delegate void IEngineEditEvents_OnChangeFeatureEventHandler(IObject Object);
    public interface IEngineEditEvents_Event
    {
        event IEngineEditEvents_OnSelectionChangedEventHandler OnSelectionChanged;
        event IEngineEditEvents_OnVertexMovedEventHandler OnVertexMoved;
        event IEngineEditEvents_OnChangeFeatureEventHandler OnChangeFeature;
    }
    /// <summary>The edit session: keeps the workspace being edited and the sketch; it stores no edits.</summary>
    public class EngineEditorClass : IEngineEditor, IEngineEditSketch, IEngineEditEvents_Event
    {
        /// <summary>
        /// Only the workspace is kept here and the map argument is ignored; ArcGIS also sets up
        /// editing on the map's layers.
        /// </summary>
        public void StartEditing(IWorkspace workspace, IMap map) { EditWorkspace = workspace; }
        /// <summary>
        /// saveChanges is ignored and nothing is saved or discarded here, since no edits are kept.
        /// </summary>
        public void StopEditing(bool saveChanges) { EditWorkspace = null; }
        public IWorkspace EditWorkspace { get; set; }
        public IGeometry Geometry { get; set; }
        public esriGeometryType GeometryType { get; set; }
        /// <summary>
        /// None of these three events is ever raised here, unlike the engine editor, which fires
        /// them as the selection, vertices and features change.
        /// </summary>
        public event IEngineEditEvents_OnSelectionChangedEventHandler OnSelectionChanged;
        public event IEngineEditEvents_OnVertexMovedEventHandler OnVertexMoved;
        public event IEngineEditEvents_OnChangeFeatureEventHandler OnChangeFeature;
    }
    public interface IEngineSketchOperation
    {
        void Start(IEngineEditor editor);
        void Finish(IEnvelope invalEnv, esriEngineSketchOperationType operationType, object data);
    }
    public class EngineSketchOperationClass : IEngineSketchOperation
    {
        /// <summary>
        /// Both methods have empty bodies here, so no sketch operation is recorded and nothing can
        /// be undone, unlike ArcGIS.
        /// </summary>
        public void Start(IEngineEditor editor) { }
        public void Finish(IEnvelope invalEnv, esriEngineSketchOperationType operationType, object data) { }
    }

    public interface IDataObjectHelper
    {
        object InternalObject { get; }
        bool CanGetFiles();
        object GetFiles();
    }

    public enum esriControlsMousePointer
    {
        esriPointerArrow,
        esriPointerCrosshair,
        esriPointerPencil,
    }
    public enum esriTOCControlItem
    {
        esriTOCControlItemNone,
        esriTOCControlItemMap,
        esriTOCControlItemLayer,
    }
    public enum esriSymbologyStyleClass
    {
        esriStyleClassFillSymbols,
        esriStyleClassLineSymbols,
        esriStyleClassMarkerSymbols,
        esriStyleClassColorRamps,
    }
    public enum esriSnappingType
    {
        esriSnappingTypePoint = 1,
        esriSnappingTypeEnd = 2,
        esriSnappingTypeVertex = 4,
        esriSnappingTypeEdge = 8,
        esriSnappingTypeMidpoint = 16,
        esriSnappingTypeIntersection = 32
    }

    public interface ISymbologyStyleClass
    {
        esriSymbologyStyleClass StyleClass { get; }
        int get_ItemCount(object Category);
        IStyleGalleryItem GetItem(int Index);
        void AddItem(IStyleGalleryItem Item, int Index);
        stdole.IPictureDisp PreviewItem(IStyleGalleryItem Item, int Width, int Height);
        IStyleGalleryItem GetSelectedItem();
    }
    /// <summary>A style class with the gallery items added to it.</summary>
    public class SymbologyStyleClass : ISymbologyStyleClass
    {
        private readonly List<IStyleGalleryItem> _items = new List<IStyleGalleryItem>();
        public SymbologyStyleClass(esriSymbologyStyleClass styleClass) { StyleClass = styleClass; }
        /// <summary>
        /// The category argument is ignored here, so the count is always that of all the items
        /// added.
        /// </summary>
        public int get_ItemCount(object Category) { return _items.Count; }
        public IStyleGalleryItem GetItem(int Index) { return _items[Index]; }
        public void AddItem(IStyleGalleryItem Item, int Index) { _items.Insert(Math.Max(0, Math.Min(Index < 0 ? _items.Count : Index, _items.Count)), Item); }
        public esriSymbologyStyleClass StyleClass { get; set; }
        /// <summary>
        /// PreviewItem and GetSelectedItem always give null here, while ArcGIS draws a preview
        /// picture and returns the selected gallery item.
        /// </summary>
        public stdole.IPictureDisp PreviewItem(IStyleGalleryItem Item, int Width, int Height) { return default(stdole.IPictureDisp); }
        public IStyleGalleryItem GetSelectedItem() { return default(IStyleGalleryItem); }
    }
    public interface ISymbologyControl
    {
        esriSymbologyStyleClass StyleClass { get; set; }
        void LoadStyleFile(string fileName);
        ISymbologyStyleClass GetStyleClass(esriSymbologyStyleClass StyleClass);
    }
    public interface SymbologyControl : ISymbologyControl
    {
    }
    public class SymbologyControlClass : SymbologyControl, ISymbologyControl
    {
        private readonly Dictionary<esriSymbologyStyleClass, ISymbologyStyleClass> _classes = new Dictionary<esriSymbologyStyleClass, ISymbologyStyleClass>();
        public string StyleFile { get; private set; }
        /// <summary>
        /// Only the file name is stored here; ArcGIS reads the style file and fills the style
        /// classes with its items.
        /// </summary>
        public void LoadStyleFile(string fileName) { StyleFile = fileName; }
        public ISymbologyStyleClass GetStyleClass(esriSymbologyStyleClass StyleClass)
        {
            ISymbologyStyleClass styleClass;
            if (!_classes.TryGetValue(StyleClass, out styleClass)) _classes[StyleClass] = styleClass = new SymbologyStyleClass(StyleClass);
            return styleClass;
        }
        public esriSymbologyStyleClass StyleClass { get; set; }
    }

    public interface ISnappingResult
    {
        IPoint Location { get; }
    }
    public interface IPointSnapper
    {
        ISnappingResult Snap(IPoint point);
    }
    public interface ISnappingEnvironment
    {
        esriSnappingType SnappingType { get; set; }
        bool IgnoreIMSLayers { get; set; }
        IPointSnapper PointSnapper { get; }
        void Startup(object hook);
        void Shutdown();
    }
    public class SnappingClass : ISnappingEnvironment
    {
        public esriSnappingType SnappingType { get; set; }
        public bool IgnoreIMSLayers { get; set; }
        /// <summary>
        /// PointSnapper is null here until set, and Startup and Shutdown do nothing, while the
        /// ArcGIS snapping environment supplies a working snapper for the hook.
        /// </summary>
        public IPointSnapper PointSnapper { get; set; }
        public void Startup(object hook) { }
        public void Shutdown() { }
    }
    public interface ISnappingFeedback
    {
        void Initialize(object hook, ISnappingEnvironment snappingEnv, bool showTip);
        void Update(ISnappingResult result, int hDC);
        void UnInitialize();
    }
    public class SnappingFeedbackClass : ISnappingFeedback
    {
        /// <summary>
        /// All three methods have empty bodies here, so no snap tip or feedback is ever drawn.
        /// </summary>
        public void Initialize(object hook, ISnappingEnvironment snappingEnv, bool showTip) { }
        public void Update(ISnappingResult result, int hDC) { }
        public void UnInitialize() { }
    }

    public interface IMapControlDefault
    {
        IMap Map { get; set; }
        IActiveView ActiveView { get; }
        object CustomProperty { get; set; }
        IEnvelope Extent { get; set; }
        double MapScale { get; set; }
        int LayerCount { get; }
        ILayer get_Layer(int Index);
        ISpatialReference SpatialReference { get; set; }
        ITool CurrentTool { get; set; }
        esriControlsMousePointer MousePointer { get; set; }
        object Object { get; }
        void AddLayer(ILayer Layer, int toIndex);
        void DeleteLayer(int Index);
        void MoveLayerTo(int fromIndex, int toIndex);
        void ClearLayers();
        void Refresh(esriViewDrawPhase phase, object layerOrElement, object envelope);
    }
    public interface IMapControl2 : IMapControlDefault
    {
    }
    public interface IMapControl3 : IMapControl2
    {
    }
    public interface IMapControl4 : IMapControl3
    {
    }

    public class IMapControlEvents2_OnMouseDownEvent
    {
        public int button;
        public int shift;
        public int x;
        public int y;
        public double mapX;
        public double mapY;

        public IMapControlEvents2_OnMouseDownEvent(int button, int shift, int x, int y, double mapX, double mapY)
        {
            this.button = button;
            this.shift = shift;
            this.x = x;
            this.y = y;
            this.mapX = mapX;
            this.mapY = mapY;
        }
    }
    public class IMapControlEvents2_OnMouseUpEvent : IMapControlEvents2_OnMouseDownEvent
    {
        public IMapControlEvents2_OnMouseUpEvent(int button, int shift, int x, int y, double mapX, double mapY) : base(button, shift, x, y, mapX, mapY) { }
    }
    public class IMapControlEvents2_OnMouseMoveEvent : IMapControlEvents2_OnMouseDownEvent
    {
        public IMapControlEvents2_OnMouseMoveEvent(int button, int shift, int x, int y, double mapX, double mapY) : base(button, shift, x, y, mapX, mapY) { }
    }
    public class IMapControlEvents2_OnDoubleClickEvent : IMapControlEvents2_OnMouseDownEvent
    {
        public IMapControlEvents2_OnDoubleClickEvent(int button, int shift, int x, int y, double mapX, double mapY) : base(button, shift, x, y, mapX, mapY) { }
    }
    public class IMapControlEvents2_OnKeyUpEvent
    {
        public int keyCode;
        public int shift;

        public IMapControlEvents2_OnKeyUpEvent(int keyCode, int shift)
        {
            this.keyCode = keyCode;
            this.shift = shift;
        }
    }
    public class IMapControlEvents2_OnKeyDownEvent : IMapControlEvents2_OnKeyUpEvent
    {
        public IMapControlEvents2_OnKeyDownEvent(int keyCode, int shift) : base(keyCode, shift) { }
    }
    public class IMapControlEvents2_OnExtentUpdatedEvent
    {
        public object displayTransformation;
        public bool sizeChanged;
        public object newEnvelope;

        public IMapControlEvents2_OnExtentUpdatedEvent(object displayTransformation, bool sizeChanged, object newEnvelope)
        {
            this.displayTransformation = displayTransformation;
            this.sizeChanged = sizeChanged;
            this.newEnvelope = newEnvelope;
        }
    }
    public class IMapControlEvents2_OnOleDropEvent
    {
        public esriControlsDropAction dropAction;
        public object dataObjectHelper;
        public int effect;
        public int button;
        public int shift;
        public int x;
        public int y;

        public IMapControlEvents2_OnOleDropEvent(esriControlsDropAction dropAction, object dataObjectHelper, int effect, int button, int shift, int x, int y)
        {
            this.dropAction = dropAction;
            this.dataObjectHelper = dataObjectHelper;
            this.effect = effect;
            this.button = button;
            this.shift = shift;
            this.x = x;
            this.y = y;
        }
    }
    public class ITOCControlEvents_OnMouseUpEvent
    {
        public int button;
        public int shift;
        public int x;
        public int y;

        public ITOCControlEvents_OnMouseUpEvent(int button, int shift, int x, int y)
        {
            this.button = button;
            this.shift = shift;
            this.x = x;
            this.y = y;
        }
    }
    public class ITOCControlEvents_OnMouseMoveEvent : ITOCControlEvents_OnMouseUpEvent
    {
        public ITOCControlEvents_OnMouseMoveEvent(int button, int shift, int x, int y) : base(button, shift, x, y) { }
    }
    public delegate void IMapControlEvents2_Ax_OnExtentUpdatedEventHandler(object sender, IMapControlEvents2_OnExtentUpdatedEvent e);
    public delegate void IMapControlEvents2_Ax_OnOleDropEventHandler(object sender, IMapControlEvents2_OnOleDropEvent e);
    public delegate void ITOCControlEvents_Ax_OnMouseUpEventHandler(object sender, ITOCControlEvents_OnMouseUpEvent e);
    public delegate void ITOCControlEvents_Ax_OnMouseMoveEventHandler(object sender, ITOCControlEvents_OnMouseMoveEvent e);
    public delegate void IMapControlEvents2_Ax_OnMouseDownEventHandler(object sender, IMapControlEvents2_OnMouseDownEvent e);
    public delegate void IMapControlEvents2_Ax_OnMouseUpEventHandler(object sender, IMapControlEvents2_OnMouseUpEvent e);
    public delegate void IMapControlEvents2_Ax_OnMouseMoveEventHandler(object sender, IMapControlEvents2_OnMouseMoveEvent e);
    public delegate void IMapControlEvents2_Ax_OnDoubleClickEventHandler(object sender, IMapControlEvents2_OnDoubleClickEvent e);
    public delegate void IMapControlEvents2_Ax_OnKeyUpEventHandler(object sender, IMapControlEvents2_OnKeyUpEvent e);
    public delegate void IMapControlEvents2_Ax_OnKeyDownEventHandler(object sender, IMapControlEvents2_OnKeyDownEvent e);

    /// <summary>
    /// The map control: keeps its map and tools, hands mouse and key input to its current tool and turns it into
    /// its events with the position passed through as map coordinates (no display transformation is known),
    /// and draws nothing.
    /// </summary>
    public class AxMapControl : Control, IMapControl4
    {
        private IMap _map = new MapClass();
        private ITool _currentTool;

        public new event IMapControlEvents2_Ax_OnMouseDownEventHandler OnMouseDown;
        public new event IMapControlEvents2_Ax_OnMouseUpEventHandler OnMouseUp;
        public new event IMapControlEvents2_Ax_OnMouseMoveEventHandler OnMouseMove;
        public new event IMapControlEvents2_Ax_OnDoubleClickEventHandler OnDoubleClick;
        public new event IMapControlEvents2_Ax_OnKeyUpEventHandler OnKeyUp;
        public new event IMapControlEvents2_Ax_OnKeyDownEventHandler OnKeyDown;
        public event IMapControlEvents2_Ax_OnExtentUpdatedEventHandler OnExtentUpdated;
        public event IMapControlEvents2_Ax_OnOleDropEventHandler OnOleDrop;

        public IMap Map { get { return _map; } set { _map = value ?? new MapClass(); } }
        public IActiveView ActiveView { get { return _map as IActiveView; } }
        public object CustomProperty { get; set; }
        /// <summary>
        /// Setting MapScale here only stores the number, without changing the extent or raising
        /// OnExtentUpdated as ArcGIS does.
        /// </summary>
        public double MapScale { get; set; }
        public IEnvelope Extent
        {
            get { return ActiveView != null ? ActiveView.Extent : null; }
            set
            {
                if (ActiveView == null) return;
                ActiveView.Extent = value;
                if (OnExtentUpdated != null) OnExtentUpdated(this, new IMapControlEvents2_OnExtentUpdatedEvent(ActiveView.ScreenDisplay.DisplayTransformation, false, value));
            }
        }
        public int LayerCount { get { return _map.LayerCount; } }
        public ILayer get_Layer(int Index) { return _map.get_Layer(Index); }
        public ISpatialReference SpatialReference { get { return _map.SpatialReference; } set { _map.SpatialReference = value; } }
        /// <summary>As in the engine, a replaced tool is deactivated first.</summary>
        public ITool CurrentTool
        {
            get { return _currentTool; }
            set { if (_currentTool != null && _currentTool != value) _currentTool.Deactivate(); _currentTool = value; }
        }
        public esriControlsMousePointer MousePointer { get; set; }
        public object Object { get { return this; } }
        public void AddLayer(ILayer Layer, int toIndex = 0) { _map.AddLayer(Layer); _map.MoveLayer(Layer, toIndex); }
        public void DeleteLayer(int Index) { _map.DeleteLayer(_map.get_Layer(Index)); }
        public void MoveLayerTo(int fromIndex, int toIndex) { _map.MoveLayer(_map.get_Layer(fromIndex), toIndex); }
        public void ClearLayers() { _map.ClearLayers(); }
        /// <summary>
        /// The draw phase, layer and envelope are ignored here; the whole control is only
        /// invalidated.
        /// </summary>
        public void Refresh(esriViewDrawPhase phase, object layerOrElement = null, object envelope = null) { Invalidate(); }

        public AxMapControl()
        {
            MouseDown += (s, e) => { if (_currentTool != null) _currentTool.OnMouseDown(Button(e), Shift(), e.X, e.Y); if (OnMouseDown != null) OnMouseDown(this, new IMapControlEvents2_OnMouseDownEvent(Button(e), Shift(), e.X, e.Y, e.X, e.Y)); };
            MouseUp += (s, e) => { if (_currentTool != null) _currentTool.OnMouseUp(Button(e), Shift(), e.X, e.Y); if (OnMouseUp != null) OnMouseUp(this, new IMapControlEvents2_OnMouseUpEvent(Button(e), Shift(), e.X, e.Y, e.X, e.Y)); };
            MouseMove += (s, e) => { if (_currentTool != null) _currentTool.OnMouseMove(Button(e), Shift(), e.X, e.Y); if (OnMouseMove != null) OnMouseMove(this, new IMapControlEvents2_OnMouseMoveEvent(Button(e), Shift(), e.X, e.Y, e.X, e.Y)); };
            MouseDoubleClick += (s, e) => { if (OnDoubleClick != null) OnDoubleClick(this, new IMapControlEvents2_OnDoubleClickEvent(Button(e), Shift(), e.X, e.Y, e.X, e.Y)); };
            KeyUp += (s, e) => { if (_currentTool != null) _currentTool.OnKeyUp((int)e.KeyCode, Shift()); if (OnKeyUp != null) OnKeyUp(this, new IMapControlEvents2_OnKeyUpEvent((int)e.KeyCode, Shift())); };
            KeyDown += (s, e) => { if (_currentTool != null) _currentTool.OnKeyDown((int)e.KeyCode, Shift()); if (OnKeyDown != null) OnKeyDown(this, new IMapControlEvents2_OnKeyDownEvent((int)e.KeyCode, Shift())); };
        }

        private static int Button(MouseEventArgs e)
        {
            return (e.Button == MouseButtons.Left ? 1 : 0) | (e.Button == MouseButtons.Right ? 2 : 0) | (e.Button == MouseButtons.Middle ? 4 : 0);
        }

        private static int Shift()
        {
            return ((ModifierKeys & Keys.Shift) != 0 ? 1 : 0) | ((ModifierKeys & Keys.Control) != 0 ? 2 : 0) | ((ModifierKeys & Keys.Alt) != 0 ? 4 : 0);
        }
    }

    /// <summary>The table of contents control: lists the layers of the map it is bound to and reports the one clicked.</summary>
    public class AxTOCControl : Control
    {
        private object _buddy;
        private ILayer _selectedLayer;

        public event ITOCControlEvents_Ax_OnMouseUpEventHandler OnMouseUp;
        public event ITOCControlEvents_Ax_OnMouseMoveEventHandler OnMouseMove;

        public AxTOCControl()
        {
            // Shift is always reported as 0 here, and any button that is not the right one,
            // including the middle, is reported as 1, while ArcGIS reports the real button and
            // modifier keys.
            MouseUp += (s, e) => { if (OnMouseUp != null) OnMouseUp(this, new ITOCControlEvents_OnMouseUpEvent(e.Button == MouseButtons.Right ? 2 : 1, 0, e.X, e.Y)); };
            MouseMove += (s, e) => { if (OnMouseMove != null) OnMouseMove(this, new ITOCControlEvents_OnMouseMoveEvent(e.Button == MouseButtons.Right ? 2 : e.Button == MouseButtons.Left ? 1 : 0, 0, e.X, e.Y)); };
        }

        public int hWnd { get { return Handle.ToInt32(); } }

        public void SetBuddyControl(object buddy) { _buddy = buddy; }
        public void SelectItem(object unk, object data = null) { _selectedLayer = unk as ILayer; }
        public new void Update() { Invalidate(); }

        /// <summary>
        /// unk and data are left as passed in here, and only a layer set through SelectItem is ever
        /// reported.
        /// </summary>
        public void GetSelectedItem(ref esriTOCControlItem itemType, ref IBasicMap basicMap, ref ILayer layer, ref object unk, ref object data)
        {
            var mapControl = _buddy as AxMapControl;
            basicMap = mapControl != null ? mapControl.Map : null;
            layer = _selectedLayer;
            itemType = _selectedLayer != null ? esriTOCControlItem.esriTOCControlItemLayer : esriTOCControlItem.esriTOCControlItemNone;
        }

        /// <summary>Names what lies under a point of the control; nothing is drawn, so nothing is there.</summary>
        public void HitTest(int x, int y, ref esriTOCControlItem itemType, ref IBasicMap basicMap, ref ILayer layer, ref object unk, ref object data)
        {
            itemType = esriTOCControlItem.esriTOCControlItemNone;
        }
    }

    public class ISymbologyControlEvents_OnItemSelectedEvent
    {
        public object styleGalleryItem;

        public ISymbologyControlEvents_OnItemSelectedEvent(object styleGalleryItem)
        {
            this.styleGalleryItem = styleGalleryItem;
        }
    }
    public delegate void ISymbologyControlEvents_Ax_OnItemSelectedEventHandler(object sender, ISymbologyControlEvents_OnItemSelectedEvent e);

    /// <summary>The symbology control: keeps its style classes; with no style file read, its galleries hold no items.</summary>
    public class AxSymbologyControl : Control, ISymbologyControl
    {
        private readonly SymbologyControlClass _control = new SymbologyControlClass();

        public event ISymbologyControlEvents_Ax_OnItemSelectedEventHandler OnItemSelected;

        public esriSymbologyStyleClass StyleClass { get; set; }
        public void LoadStyleFile(string fileName) { _control.LoadStyleFile(fileName); }
        public ISymbologyStyleClass GetStyleClass(esriSymbologyStyleClass StyleClass) { return _control.GetStyleClass(StyleClass); }

        public void SelectItem(IStyleGalleryItem item)
        {
            if (OnItemSelected != null) OnItemSelected(this, new ISymbologyControlEvents_OnItemSelectedEvent(item));
        }
    }
}
