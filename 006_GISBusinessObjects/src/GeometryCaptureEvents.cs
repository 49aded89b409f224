/*
 * Lets callers capture a point, polygon, polyline, rectangle or a connector line between two
 * features on a map control by clicking, and hands the result to a caller-supplied callback. A
 * Capture method saves and clears the control's current tool, sets the capture mode, attaches
 * mouse and key handlers and starts snapping. The handlers then build sketch feedback on clicks
 * and stretch it on mouse moves. A sketch finishes on double-click or through the right-click
 * menu, while a point or rectangle finishes on a single click. After delivery the capture either
 * ends through CleanUpVariables, which detaches handlers, stops snapping and restores the tool, or
 * only clears per-sketch state and keeps listening.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using ICommand = System.Windows.Input.ICommand;
using VALRENO;
using VALRENO.Common;


namespace GIS.BusinessObjects
{
    public partial class GeometryCaptureEvents : VALRENOObject
    {
        /// <summary>
        /// Callback that receives the captured geometry; from and to are the features a connector
        /// starts and ends on, and point and rectangle captures pass only the geometry, leaving
        /// them null.
        /// </summary>
        public delegate void ExecuteCommand(IGeometry geometry, IFeature from = null, IFeature to = null);

        /// <summary>
        /// Current capture mode, which selects what each mouse handler does; NoCapture means no
        /// capture is running, which NotEditing reports.
        /// </summary>
        private enum CaptureGeometryType
        {
            Point,
            Connector,
            Polygon,
            Polyline,
            Rubberband,
            NoCapture
        }

        #region Member Variables

        private AxMapControl _mapControl;
        /// <summary>
        /// Handler delegates are built once in the constructor so CleanUpVariables can detach them;
        /// removal also matches the method-group subscriptions used for mouse-down and key-up,
        /// since delegates with the same target and method compare equal.
        /// </summary>
        private IMapControlEvents2_Ax_OnMouseDownEventHandler _mouseDownEvent;
        private IMapControlEvents2_Ax_OnDoubleClickEventHandler _mouseDoubleClickEvent;
        private IMapControlEvents2_Ax_OnMouseMoveEventHandler _mouseMoveEvent;
        private IMapControlEvents2_Ax_OnKeyUpEventHandler _keyUpEvent;
        /// <summary>
        /// Set by each Capture method and cleared by CleanUpVariables; a geometry is only delivered
        /// while this is non-null.
        /// </summary>
        private ExecuteCommand _lambdaExpression = null;
        /// <summary>
        /// Only CapturePolygon and CapturePolyLine keep a cancel callback; the other Capture
        /// methods set it to null, so Escape and Delete Sketch then cancel without notifying
        /// anyone.
        /// </summary>
        private CancelCommand _cancelCommand = null;

        private CaptureGeometryType _captureType = CaptureGeometryType.NoCapture;
        /// <summary>
        /// Layer searched for the nearest feature at the start and end of a connector; only
        /// CaptureConnector sets it.
        /// </summary>
        private FeatureLayerClass _featureLayerClass;
        /// <summary>
        /// Live line sketch for connector and polyline captures; non-null means a line sketch is in
        /// progress, and mouse moves stretch its last segment.
        /// </summary>
        private INewLineFeedback _newLineFeedback;
        private INewPolygonFeedback _newPolygonFeedback;
        /// <summary>
        /// Features nearest the first and last connector vertices, passed to the callback as from
        /// and to.
        /// </summary>
        private IFeature _selectedFromFeature;
        private IFeature _selectedToFeature;


        private ITool _selectionTool;
        /// <summary>
        /// Tool that was active before the capture started, put back by ResetTool.
        /// </summary>
        private ITool _currentTool;

        private SnappingClass _snappingEnvironment = null;
        private ISnappingFeedback _snappingFeedBack;
        /// <summary>
        /// When true, a delivered geometry ends the whole capture; when false only ResetCapture
        /// runs, so handlers stay attached and the next click starts a new sketch.
        /// </summary>
        private bool _resetCapture = false;
        /// <summary>
        /// When true, a right click ends the capture at once without calling the cancel callback;
        /// only CapturePoint and CaptureConnector can set it.
        /// </summary>
        private bool _cancelOnRightClick = false;
        /// <summary>
        /// Turned on by InitializeSnapping and off by CleanUpVariables; decides whether snap
        /// results are drawn while clicking and moving.
        /// </summary>
        private bool _showSnappingFeedback;

        public delegate void CancelCommand();

        #region Snapping

        /// <summary>
        /// Reads and writes the snap type on the shared snapping object, which the
        /// SnappingEnvironment getter creates on first use with vertex snapping; the setter then
        /// calls OnPropertyChanged with "SnapType".
        /// </summary>
        public esriSnappingType SnapType
        {
            get
            {
                esriSnappingType snapType = esriSnappingType.esriSnappingTypeVertex;
                if (SnappingEnvironment != null) snapType = SnappingEnvironment.SnappingType;
                return snapType;
            }
            set
            {
                if (SnappingEnvironment != null) { SnappingEnvironment.SnappingType = value; }
                OnPropertyChanged("SnapType");
            }
        }

        /// <summary>
        /// Lazily creates the single snapping object with vertex snapping and IMS layers ignored;
        /// this same instance is started by InitializeSnapping and shut down by CleanUpVariables.
        /// </summary>
        private SnappingClass SnappingEnvironment
        {
            get
            {
                if (_snappingEnvironment == null)
                {
                    _snappingEnvironment = _snappingEnvironment ?? new SnappingClass();
                    _snappingEnvironment.SnappingType = esriSnappingType.esriSnappingTypeVertex;
                    _snappingEnvironment.IgnoreIMSLayers = true;
                }

                return _snappingEnvironment;
            }
        }

        #endregion

        #region Context Menus

        private ContextMenu _editingContextMenu;
        /// <summary>
        /// Bound to the Delete Sketch menu item; the RelayCommand is created on first access and
        /// reused afterwards.
        /// </summary>
        public ICommand DeleteSketchCommand
        {
            get
            {
                if (_deleteSketchCommand == null)
                {
                    _deleteSketchCommand = new RelayCommand(param => this.DeleteSketchCommandExecute());
                }

                return _deleteSketchCommand;
            }
        }

        /// <summary>
        /// Built on first use with Delete Sketch and Finish Sketch items; opened by a right click
        /// while a sketch is in progress.
        /// </summary>
        private ContextMenu EditingContextMenu
        {
            get
            {
                if (_editingContextMenu == null)
                {
                    _editingContextMenu = new ContextMenu();
                    _editingContextMenu.Items.Add(new MenuItem() { Header = "Delete Sketch", Command = this.DeleteSketchCommand });
                    _editingContextMenu.Items.Add(new MenuItem() { Header = "Finish Sketch", Command = this.FinishSketchCommand });
                }

                return _editingContextMenu;
            }
        }

        private RelayCommand _deleteSketchCommand;
        private RelayCommand _finishSketchCommand;

        public ICommand FinishSketchCommand
        {
            get
            {
                if (_finishSketchCommand == null)
                {
                    _finishSketchCommand = new RelayCommand(param => this.FinishSketchCommandExecute());
                }

                return _finishSketchCommand;
            }
        }

        /// <summary>
        /// Abandons the sketch: ends the capture, clears the map selection, then calls the cancel
        /// callback if one was given.
        /// </summary>
        private void DeleteSketchCommandExecute()
        {
            CleanUpVariables();
            ClearSelections();
            if (_cancelCommand != null)
                _cancelCommand();
        }

        /// <summary>
        /// Finishes a polyline or polygon sketch the same way a double click does. For other modes,
        /// or when no sketch has been started, geometry stays null and nothing is delivered, so the
        /// capture keeps running.
        /// </summary>
        private void FinishSketchCommandExecute()
        {
            IGeometry geometry = null;

            if (_captureType == CaptureGeometryType.Polyline)
            {
                if (_newLineFeedback != null)
                {
                    geometry = _newLineFeedback.Stop();
                    _newLineFeedback = null;
                }
            }
            else if (_captureType == CaptureGeometryType.Polygon)
            {
                if (_newPolygonFeedback != null)
                {
                    geometry = _newPolygonFeedback.Stop();
                    // The polygon is simplified in place with SimplifyPreserveFromTo before it is
                    // delivered.
                    if (geometry != null)
                        (geometry as IPolygon).SimplifyPreserveFromTo();
                    _newPolygonFeedback = null;
                }
            }

            if (_lambdaExpression != null && geometry != null)
            {
                // Passes the stored features too; for polylines and polygons they are null because
                // only connector capture sets them.
                _lambdaExpression(geometry, _selectedFromFeature, _selectedToFeature);

                if (_resetCapture == true)
                {
                    CleanUpVariables();
                }
                else
                {
                    ResetCapture();
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether we are not editing.
        /// </summary>
        /// <value><c>true</c> if not editing; otherwise, <c>false</c>.</value>
        public bool NotEditing
        {
            // True from CleanUpVariables until the next Capture method runs.
            get { return _captureType == CaptureGeometryType.NoCapture; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Keeps the map control and builds the handler delegates; no events are attached until a
        /// Capture method runs.
        /// </summary>
        public GeometryCaptureEvents(AxMapControl mapcontrol, ITool selectionTool)
        {
            _mapControl = mapcontrol;
            _mouseDownEvent = mapControl_OnMouseDown;
            _mouseDoubleClickEvent = mapControl_OnDoubleClick;
            _mouseMoveEvent = mapControl_OnMouseMove;
            _keyUpEvent = mapControl_OnKeyUp;
            _selectionTool = selectionTool;
        }

        #endregion

        #region Command Methods

        private void mapControl_OnMouseDown(object sender, IMapControlEvents2_OnMouseDownEvent e)
        {
            // Button 2 is the right button and 4 the middle; any other value, including the 0 sent
            // by FakeMouseDownEvent, is handled as a left click.
            if (e.button == 2) //Right click
            {
                if (_cancelOnRightClick == true)
                {
                    CleanUpVariables();
                    ClearSelections();
                    return;
                }

                //Save as finishSketch command, no matter of what feature
                if ((_newLineFeedback != null) || (_newPolygonFeedback != null))
                {
                    // The right-click point is added as a last vertex before the menu opens, so
                    // Finish Sketch includes it. A connector sketch adds no vertex here but still
                    // gets the menu, whose Finish Sketch delivers nothing for connectors.
                    if (_captureType == CaptureGeometryType.Polygon)
                        DrawPolygonFeedback(e.mapX, e.mapY);
                    else if (_captureType == CaptureGeometryType.Polyline)
                        DrawPolyLineFeedback(e.mapX, e.mapY);

                    // Opens the menu; the return keeps the right click from doing anything else.
                    EditingContextMenu.IsOpen = true;

                    return;
                }
            }
            else if (e.button == 4) //Middle click
            {
                //do nothing
            }
            else //Left click
            {
                IGeometry geometry = null;

                // Point and rectangle captures produce a geometry from this single click; polygon,
                // connector and polyline clicks only add a vertex and deliver later on double
                // click or Finish Sketch.
                switch (_captureType)
                {
                    case CaptureGeometryType.Point:
                        // The click's map coordinates go through snapping, so the delivered point
                        // may be a nearby snapped location rather than the exact click.
                        PointClass point = new PointClass();
                        point.X = e.mapX;
                        point.Y = e.mapY;

                        // snapped Point -------------------------------------------------
                        geometry = UpdateSnappedPoint(point, _showSnappingFeedback);
                        // ---------------------------------------------------------------

                        break;
                    case CaptureGeometryType.Polygon:
                        DrawPolygonFeedback(e.mapX, e.mapY);
                        break;
                    case CaptureGeometryType.Connector:
                        DrawLineFeedback(e.mapX, e.mapY);
                        break;
                    case CaptureGeometryType.Polyline:
                        DrawPolyLineFeedback(e.mapX, e.mapY);
                        break;
                    case CaptureGeometryType.Rubberband:
                        var rubberBand = new RubberRectangularPolygonClass();
                        // TrackNew lets the user drag a rectangle on the screen display and
                        // returns it as a polygon, which is delivered right away.
                        geometry = (IPolygon)rubberBand.TrackNew(_mapControl.ActiveView.ScreenDisplay, new SimpleLineSymbolClass());
                        break;
                }

                if (_lambdaExpression != null && geometry != null)
                {
                    // Only the geometry is passed; from and to take their default null.
                    _lambdaExpression(geometry);

                    if (_resetCapture == true)
                    {
                        CleanUpVariables();
                    }
                    else
                    {
                        ResetCapture();
                    }
                }
            }
        }

        /// <summary>
        /// Ends a connector, polyline or polygon sketch and delivers it. A connector only ends if a
        /// feature is found near the double-click point; otherwise the sketch keeps going and
        /// nothing is delivered.
        /// </summary>
        private void mapControl_OnDoubleClick(object sender, IMapControlEvents2_OnDoubleClickEvent e)
        {
            var display = _mapControl.ActiveView.ScreenDisplay;
            IGeometry geometry = null;

            if (_captureType == CaptureGeometryType.Connector)
            {
                if (_newLineFeedback != null)
                {
                    // The end feature is looked up at the raw double-click location, not a snapped
                    // one.
                    _selectedToFeature = GISFunctions.GetNearestFeature(_featureLayerClass, new PointClass() { X = e.mapX, Y = e.mapY });

                    if (_selectedToFeature != null)
                    {
                        geometry = _newLineFeedback.Stop();
                        
                        var newlyGeometry = geometry as IPointCollection;

                        // Replaces the last vertex with the end feature's point so the connector
                        // ends exactly on it; vertices A, B, C become A, B and the feature point.
                        // Assumes the feature's shape is a point.
                        newlyGeometry.RemovePoints(newlyGeometry.PointCount - 1, 1);
                        newlyGeometry.AddPoint(_selectedToFeature.Shape as IPoint, Type.Missing, Type.Missing);

                        _newLineFeedback = null;
                    }
                }
            }
            else if (_captureType == CaptureGeometryType.Polyline)
            {
                if (_newLineFeedback != null)
                {
                    geometry = _newLineFeedback.Stop();

                    _newLineFeedback = null;
                }
            }
            else if (_captureType == CaptureGeometryType.Polygon)
            {
                if (_newPolygonFeedback != null)
                {
                    geometry = _newPolygonFeedback.Stop();
                    if (geometry != null)
                        (geometry as IPolygon).SimplifyPreserveFromTo();
                    _newPolygonFeedback = null;
                }
            }

            if (_lambdaExpression != null && geometry != null)
            {
                _lambdaExpression(geometry, _selectedFromFeature, _selectedToFeature);

                if (_resetCapture == true)
                {
                    CleanUpVariables();
                }
                else
                {
                    ResetCapture();
                }
            }
        }

        private void mapControl_OnMouseMove(object sender, IMapControlEvents2_OnMouseMoveEvent e)
        {
            // Mouse moves use screen pixels e.x and e.y converted to a map point, unlike clicks,
            // which use the event's map coordinates.
            var IpToMap = _mapControl.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(e.x, e.y);

            // snapped Point -------------------------------------------------
            IPoint snappedPoint = UpdateSnappedPoint(IpToMap, _showSnappingFeedback);
            // ---------------------------------------------------------------

            if (_newLineFeedback != null)
            {
                // MoveTo stretches the rubber segment from the last vertex to the snapped cursor;
                // with no sketch running the move still updates the snap feedback.
                _newLineFeedback.MoveTo(snappedPoint);
            }
            else if (_newPolygonFeedback != null)
            {
                _newPolygonFeedback.MoveTo(snappedPoint);
            }
        }

        private void mapControl_OnKeyUp(object sender, IMapControlEvents2_OnKeyUpEvent e)
        {
            // Escape ends the capture, calls the cancel callback if set and then redraws the whole
            // view.
            if (e.keyCode == (int)System.Windows.Forms.Keys.Escape)
            {
                CleanUpVariables();
                if (_cancelCommand != null)
                    _cancelCommand();

                _mapControl.ActiveView.Refresh();
            }
        }

        #endregion

        #region Capture Methods

        /// <summary>
        /// Starts a point capture in which each left click delivers one snapped point. No
        /// double-click handler is attached and no cancel callback is kept. Each Capture method
        /// adds its handlers again, so call CleanUpVariables before starting another capture.
        /// </summary>
        public void CapturePoint(ExecuteCommand executeCommad, bool resetCapture = true, bool cancelOnRightClick = false)
        {
            SaveTool();

            _mapControl.MousePointer = esriControlsMousePointer.esriPointerPencil;

            _captureType = CaptureGeometryType.Point;
            _mapControl.OnMouseDown += mapControl_OnMouseDown;
            _mapControl.OnMouseMove += _mouseMoveEvent;
            _mapControl.OnKeyUp += mapControl_OnKeyUp;

            _lambdaExpression = executeCommad;
            _cancelCommand = null;
            _cancelOnRightClick = cancelOnRightClick;

            _resetCapture = resetCapture;

            InitializeSnapping();
        }

        /// <summary>
        /// Starts a polygon capture: clicks add vertices, and a double click or Finish Sketch
        /// closes, simplifies and delivers the polygon. Right click never cancels in this mode.
        /// </summary>
        public void CapturePolygon(ExecuteCommand executeCommand, CancelCommand cancelCommand = null, bool resetCapture = true)
        {
            SaveTool();

            _mapControl.MousePointer = esriControlsMousePointer.esriPointerPencil;

            _captureType = CaptureGeometryType.Polygon;
            _cancelOnRightClick = false;
            _mapControl.OnMouseDown += mapControl_OnMouseDown;
            _mapControl.OnDoubleClick += _mouseDoubleClickEvent;
            _mapControl.OnMouseMove += _mouseMoveEvent;
            _mapControl.OnKeyUp += mapControl_OnKeyUp;

            _lambdaExpression = executeCommand;
            _cancelCommand = cancelCommand;

            _resetCapture = resetCapture;

            InitializeSnapping();
        }

       
        /// <summary>
        /// Starts a connector capture between two features of featureLayerClass: the first click
        /// must land near a feature, whose point becomes the line's start, and a double click near
        /// another feature sets the end.
        /// </summary>
        public void CaptureConnector(ExecuteCommand executeCommand, FeatureLayerClass featureLayerClass, bool resetCapture = true, bool cancelOnRightClick = false)
        {
            SaveTool();

            _mapControl.MousePointer = esriControlsMousePointer.esriPointerPencil;

            _captureType = CaptureGeometryType.Connector;
           
            _mapControl.OnMouseDown += mapControl_OnMouseDown;
            _mapControl.OnDoubleClick += _mouseDoubleClickEvent;
            _mapControl.OnMouseMove += _mouseMoveEvent;
            _mapControl.OnKeyUp += mapControl_OnKeyUp;

            _lambdaExpression = executeCommand;
            _featureLayerClass = featureLayerClass;
            _cancelCommand = null;
            _cancelOnRightClick = cancelOnRightClick;

            _resetCapture = resetCapture;

            InitializeSnapping();
        }

        /// <summary>
        /// Starts a polyline capture; it works like polygon capture but delivers the line without
        /// simplification.
        /// </summary>
        public void CapturePolyLine(ExecuteCommand executeCommand, CancelCommand cancelCommand = null, bool resetCapture = true)
        {
            SaveTool();

            _mapControl.MousePointer = esriControlsMousePointer.esriPointerPencil;

            _captureType = CaptureGeometryType.Polyline;
            _cancelOnRightClick = false;
           
            _mapControl.OnMouseDown += mapControl_OnMouseDown;
            _mapControl.OnDoubleClick += _mouseDoubleClickEvent;
            _mapControl.OnMouseMove += _mouseMoveEvent;
            _mapControl.OnKeyUp += mapControl_OnKeyUp;

            _lambdaExpression = executeCommand;
            _cancelCommand = cancelCommand;

            _resetCapture = resetCapture;

            InitializeSnapping();
        }

        /// <summary>
        /// Starts a rectangle capture with a crosshair pointer; each left click begins a drag whose
        /// rectangle is delivered.
        /// </summary>
        public void CaptureRubberBand(ExecuteCommand executeCommand, bool resetCapture = true)
        {
            SaveTool();

            _mapControl.MousePointer = esriControlsMousePointer.esriPointerCrosshair;

            _captureType = CaptureGeometryType.Rubberband;
            _cancelOnRightClick = false;
            
            _mapControl.OnMouseDown += mapControl_OnMouseDown;
            _mapControl.OnMouseMove += _mouseMoveEvent;
            _mapControl.OnKeyUp += mapControl_OnKeyUp;

            _lambdaExpression = executeCommand;
            _cancelCommand = null;

            _resetCapture = resetCapture;

            InitializeSnapping();
        }

        /// <summary>
        /// Ends any capture: detaches all four handlers, clears the mode, callback and sketch
        /// state, stops snapping, resets the pointer and restores the saved tool.
        /// </summary>
        public void CleanUpVariables()
        {
            _mapControl.OnMouseDown -= _mouseDownEvent;
            _mapControl.OnDoubleClick -= _mouseDoubleClickEvent;
            _mapControl.OnMouseMove -= _mouseMoveEvent;
            _mapControl.OnKeyUp -= _keyUpEvent;

            _captureType = CaptureGeometryType.NoCapture;
            _lambdaExpression = null;
            _featureLayerClass = null;
            _newLineFeedback = null;
            _newPolygonFeedback = null;
            _selectedFromFeature = null;
            _selectedToFeature = null;
            _showSnappingFeedback = false;

            // Snapping is shut down only when feedback exists, that is after InitializeSnapping
            // ran; the snapping object itself is kept, with its snap type, for the next capture.
            if (_snappingFeedBack != null)
            {
                _snappingFeedBack.UnInitialize();
                _snappingFeedBack = null;
                _snappingEnvironment.Shutdown();
            }

            _mapControl.MousePointer = esriControlsMousePointer.esriPointerArrow;

            ResetTool();
        }

        /// <summary>
        /// Simulates a left click: the given coordinates are converted to a map point and passed as
        /// mapX and mapY with button 0, which mapControl_OnMouseDown treats as a left click.
        /// </summary>
        public void FakeMouseDownEvent(double x, double y)
        {
            var point = GISFunctions.ConvertPointToMapPoint(_mapControl.ActiveView, x, y);

            mapControl_OnMouseDown(_mapControl, new IMapControlEvents2_OnMouseDownEvent(0, 0, 0, 0, point.X, point.Y));
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Clears the line sketch and connector features between sketches when resetCapture is
        /// false; polygon feedback is already set to null by the code that stopped it.
        /// </summary>
        private void ResetCapture()
        {
            _newLineFeedback = null;
            _selectedFromFeature = null;
            _selectedToFeature = null;
        }

        /// <summary>
        /// Clears the features selected on the map and redraws the selection.
        /// </summary>
        private void ClearSelections()
        {
            _mapControl.Map.ClearSelection();
            // Redraws only the selection draw phase, not the whole map.
            _mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
        }

        private void InitializeSnapping()
        {

            // The snap type is read before Startup and put back afterwards if Startup changed it,
            // so a type chosen through SnapType carries into a new capture.
            var snappingType = SnappingEnvironment.SnappingType;

            SnappingEnvironment.Startup(_mapControl.Object);

            if (_snappingEnvironment.SnappingType != snappingType)
            {
                new SnappingClass();
                SnappingEnvironment.SnappingType = snappingType;
            }

            // A new feedback object is created for each capture and released by CleanUpVariables;
            // UpdateSnappedPoint draws snap results through it.
            _snappingFeedBack = new SnappingFeedbackClass();
            _snappingFeedBack.Initialize(_mapControl.Object, SnappingEnvironment, true);

            _showSnappingFeedback = true;
        }

        /// <summary>
        /// Adds a connector vertex. The first click finds the feature nearest the snapped point; if
        /// one exists the line starts at that feature's point instead of the click, otherwise the
        /// whole capture ends. Later clicks append the snapped point. Returns true when a vertex
        /// was started or added.
        /// </summary>
        private bool DrawLineFeedback(double x, double y)
        {
            var display = _mapControl.ActiveView.ScreenDisplay;
            var inputPoint = new PointClass();
            inputPoint.X = x;
            inputPoint.Y = y;
            var point = (IPoint)inputPoint;

            bool retval = false;

            // snapped Point -------------------------------------------------
            point = UpdateSnappedPoint(point, _showSnappingFeedback);

            // ---------------------------------------------------------------

            if (_newLineFeedback == null)
            {
                _selectedFromFeature = GISFunctions.GetNearestFeature(_featureLayerClass, point);

                if (_selectedFromFeature != null)
                {
                    _newLineFeedback = new NewLineFeedbackClass();
                    (_newLineFeedback.Symbol as ISimpleLineSymbol).Color = new RgbColorClass() { Red = 51, Green = 153, Blue = 255 };
                    (_newLineFeedback.Symbol as ISimpleLineSymbol).Style = esriSimpleLineStyle.esriSLSSolid;
                    (_newLineFeedback.Symbol as ISimpleLineSymbol).Width = 1.5;
                    _newLineFeedback.Display = display as IScreenDisplay;
                    // Moves the start onto the feature's location; assumes point features.
                    point.X = (_selectedFromFeature.Shape as IPoint).X;
                    point.Y = (_selectedFromFeature.Shape as IPoint).Y;
                    _newLineFeedback.Start(point);
                    retval = true;
                }
                else
                {
                    CleanUpVariables();
                }
            }
            else
            {
                _newLineFeedback.AddPoint(point);
                retval = true;
            }
            
            return retval;
        }

        /// <summary>
        /// Starts the polyline sketch at the first snapped click and appends each later one; it
        /// always returns true.
        /// </summary>
        private bool DrawPolyLineFeedback(double x, double y)
        {
            var display = _mapControl.ActiveView.ScreenDisplay;
            var inputPoint = new PointClass();
            inputPoint.X = x;
            inputPoint.Y = y;
            var point = (IPoint)inputPoint;

            bool retval = false;

            // snapped Point -------------------------------------------------
            point = UpdateSnappedPoint(point, _showSnappingFeedback);
            // ---------------------------------------------------------------

            if (_newLineFeedback == null)
            {
                _newLineFeedback = new NewLineFeedbackClass();
                (_newLineFeedback.Symbol as ISimpleLineSymbol).Color = new RgbColorClass() { Red = 51, Green = 153, Blue = 255 };
                (_newLineFeedback.Symbol as ISimpleLineSymbol).Style = esriSimpleLineStyle.esriSLSSolid;
                (_newLineFeedback.Symbol as ISimpleLineSymbol).Width = 1.5;
                _newLineFeedback.Display = display as IScreenDisplay;
                _newLineFeedback.Start(point);
                retval = true;
            }
            else if (_newLineFeedback != null)
            {
                _newLineFeedback.AddPoint(point);
                retval = true;
            }

            return retval;
        }

        /// <summary>
        /// Works like DrawPolyLineFeedback but builds a polygon sketch.
        /// </summary>
        private bool DrawPolygonFeedback(double x, double y)
        {
            var display = _mapControl.ActiveView.ScreenDisplay;
            var inputPoint = new PointClass();
            inputPoint.X = x;
            inputPoint.Y = y;
            var point = (IPoint)inputPoint;

            bool retval = false;

            // snapped Point -------------------------------------------------
            point = UpdateSnappedPoint(point, _showSnappingFeedback);

            // ---------------------------------------------------------------

            if (_newPolygonFeedback == null)
            {
                _newPolygonFeedback = new NewPolygonFeedbackClass();
                (_newPolygonFeedback.Symbol as ISimpleLineSymbol).Color = new RgbColorClass() { Red = 51, Green = 153, Blue = 255 };
                (_newPolygonFeedback.Symbol as ISimpleLineSymbol).Style = esriSimpleLineStyle.esriSLSSolid;
                (_newPolygonFeedback.Symbol as ISimpleLineSymbol).Width = 1.5;
                _newPolygonFeedback.Display = display as IScreenDisplay;
                _newPolygonFeedback.Start(point);
                retval = true;
            }
            else if (_newPolygonFeedback != null)
            {
                _newPolygonFeedback.AddPoint(point);
                retval = true;
            }

            return retval;
        }

        /// <summary>
        /// Stores the active tool and clears it, so the control has no tool while the capture
        /// handlers receive clicks.
        /// </summary>
        private void SaveTool()
        {
            _currentTool = _mapControl.CurrentTool;
            _mapControl.CurrentTool = null;
        }

        /// <summary>
        /// Puts back the stored tool; if there was none, the control is left without a tool.
        /// </summary>
        private void ResetTool()
        {
            if (_currentTool != null)
            {
                _mapControl.CurrentTool = _currentTool;
            }
        }

        /// <summary>
        /// Snap to the feature if snapping feedback is turned on
        /// to snap to the point remember to use the returned variable
        /// 
        /// usage geometry = UpdateSnappedPoint(point, _showSnappingFeedback)
        /// 
        /// </summary>
        public IPoint UpdateSnappedPoint(IPoint currentPoint, bool showSnappingFeedback)
        {
            // Snaps with the environment's point snapper when one exists. Depending on
            // showSnappingFeedback it either shows the snap result or clears the marker. It
            // returns the snapped location, or the input point if nothing snapped.
            ISnappingResult unsnapped = null;
            IPoint retval = currentPoint;

            if (SnappingEnvironment.PointSnapper != null)
            {
                unsnapped = SnappingEnvironment.PointSnapper.Snap(retval);
            }

            if (_snappingFeedBack != null)
            {
                if (showSnappingFeedback == true)
                {
                    _snappingFeedBack.Update(unsnapped, 0);
                }
                else
                {
                    _snappingFeedBack.Update(null, 0);
                }
            }

            if (unsnapped != null)
            {
                retval = unsnapped.Location;
            }

            if (retval != null)
            {
                // The result is projected in place into the map control's spatial reference; when
                // nothing snapped this changes the caller's own point object.
                retval.Project(_mapControl.SpatialReference);
            }

            return retval;
        }
        #endregion
    }
}
