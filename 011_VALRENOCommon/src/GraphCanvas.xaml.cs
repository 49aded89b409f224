/*
 * Hosts a pannable, zoomable view of graph items and turns mouse input into panning, zooming, box
 * selection, moving, double-clicks and drag-to-connect gestures. The control does not change the
 * items itself: moves, drops, new links and double-clicks are passed to delegates the host
 * assigns. The mouse handlers share state through _currentMode and the two stored mouse points.
 * MouseDown picks the mode and captures the mouse, MouseMove acts on that mode, and MouseUp
 * finishes the gesture and releases capture. Helpers zoom to chosen items, list the items in view
 * and render items to a bitmap, and MapperCommandBinding forwards a routed command binding to
 * another command.
 */
namespace VALRENO.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;

    using ThirdParty.Logger;

    public partial class GraphCanvas : UserControl
    {
        public GraphCanvas()
        {
            InitializeComponent();
        }

        #region Dependency Properties

        /// <summary>
        /// Registered without metadata, so this and the three properties below default to false,
        /// null and 0 until set.
        /// </summary>
        public static readonly DependencyProperty ShowLabelsProperty =
            DependencyProperty.Register("ShowLabels", typeof(bool), typeof(GraphCanvas));

        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(BitmapImage), typeof(GraphCanvas));

        public static readonly DependencyProperty BackgroundWidthProperty =
            DependencyProperty.Register("BackgroundWidth", typeof(double), typeof(GraphCanvas));

        public static readonly DependencyProperty BackgroundHeightProperty =
            DependencyProperty.Register("BackgroundHeight", typeof(double), typeof(GraphCanvas));

        #endregion

        #region Public Properties

        public MouseMode CurrentMode
        {
            get { return _currentMode; }
            set { _currentMode = value; }
        }

        /// <summary>
        /// Called on every drop onto the control; when it is null the drop is still marked handled.
        /// </summary>
        public DragDropDelegate ExecuteDragDrop { get; set; }

        /// <summary>
        /// Receives the step of each mouse move while dragging items, already divided by the zoom
        /// scale.
        /// </summary>
        public SetXYDelegate ExecuteMoveGlyph { get; set; }

        /// <summary>
        /// Receives the total move in canvas units once, on mouse-up, when the drag went anywhere.
        /// </summary>
        public SetXYDelegate MoveGlyphCompete { get; set; }

        /// <summary>
        /// Receives the start item and the item under the cursor when a connector drag ends on a
        /// different item's rectangle.
        /// </summary>
        public SourceSinkDelegate ExecuteAddLink { get; set; }

        public DoubleClickDelegate ExecuteDoubleClick { get; set; }

        public VisualItemSource ItemSource
        {
            get { return _data; }
            set
            {
                // Nearly every handler and helper reads _data without a null check, so the source
                // must be set before the user interacts with the control.
                _data = value;
                this._listBoxContainer.ItemsSource = _data;
            }
        }

        public ZoomableCanvas ZoomableCanvas
        {
            get { return _zoomableCanvas; }
        }

        public bool ShowLabels
        {
            get { return (bool)GetValue(ShowLabelsProperty); }
            set { SetValue(ShowLabelsProperty, value); }
        }

        public BitmapImage Background
        {
            get { return (BitmapImage)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public double BackgroundWidth
        {
            get { return (double)GetValue(BackgroundWidthProperty); }
            set { SetValue(BackgroundWidthProperty, value); }
        }

        public double BackgroundHeight
        {
            get { return (double)GetValue(BackgroundHeightProperty); }
            set { SetValue(BackgroundHeightProperty, value); }
        }

        #endregion

        /// <summary>
        /// lastMouseDownPoint advances on each move so that move and pan deltas are step by step;
        /// origMouseDownPoint keeps the press point so mouse-up can work out the total drag.
        /// </summary>
        private Point lastMouseDownPoint, origMouseDownPoint;

        private ZoomableCanvas _zoomableCanvas;

        private VisualItemSource _data;

        /// <summary>
        /// Non-null only while a connector drag is in progress; the capture-lost handler clears it.
        /// </summary>
        private IVisualObject _connectionStartGlyph;

        private MouseMode _currentMode;

        /// <summary>
        /// Time of the last press that started a move; a second press on an item within the system
        /// double-click time counts as a double-click.
        /// </summary>
        private DateTime _firstClickTime = DateTime.MinValue;

        public event EventHandler OnCanvasExtentNeedUpdated;

        #region Event Handlers
        /// <summary>
        /// ZoomableCanvas event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZoomableCanvas_Initialized(object sender, EventArgs e)
        {
            // Held here because the canvas is created from the template; ZoomableCanvas and every
            // zoom helper see null until this runs.
            _zoomableCanvas = (ZoomableCanvas)sender;
            // Shares the canvas's transform object, so the background image pans and zooms with
            // the items.
            this._backgroundCanvas.RenderTransform = _zoomableCanvas.RenderTransform;
        }


        private bool _firstLoaded = true;

        /// <summary>
        /// ZoomableCanvas event handler - loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZoomableCanvas_Loaded(object sender, EventArgs e)
        {
            // The event is raised only once, and only when someone has subscribed; without a
            // subscriber the flag stays set and a later Load raises it.
            if (OnCanvasExtentNeedUpdated != null && _firstLoaded)
            {
                OnCanvasExtentNeedUpdated(this, new EventArgs());
                this._firstLoaded = false;
            }
        }

        #endregion

        #region Events

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // zoom in and out with the mouse wheel (keyboard would be better for some people...)
            double zoomFactor = Math.Pow(2, e.Delta / 3.0 / 120.0);
            // Each 120-unit wheel notch scales by the cube root of 2 (about 1.26), so three
            // notches double the zoom and three notches back halve it.
            _zoomableCanvas.Scale *= zoomFactor;

            var mousePosInScrollViewer = e.GetPosition(_listBoxContainer);
            // Keeps the canvas point under the cursor fixed: new offset = (offset + mouse) *
            // factor - mouse. With offset (100,0), mouse (50,0) and factor 2 the offset becomes
            // (250,0), and the point under the cursor stays at canvas x 75.
            _zoomableCanvas.Offset = (Point)((Vector)(_zoomableCanvas.Offset + (Vector)mousePosInScrollViewer) * zoomFactor - (Vector)mousePosInScrollViewer);

            // Offset and scale changes do not show new items by themselves; the view is refreshed
            // after each change.
            _data.RefreshView();
            e.Handled = true;
        }

        #region Drag / Drop


        protected override void OnDrop(DragEventArgs e)
        {
            if( ExecuteDragDrop != null )
            {
                ExecuteDragDrop(e);
            }

            e.Handled = true;
        }

        #endregion

        #region Mouse Down
        // message handlers to move glyphs and start connections
        private void ConnectorAdorner_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The grip's DataContext is the item the new link will start from; a sender without an
            // IVisualObject context throws on this cast.
            FrameworkElement sourceElement = (FrameworkElement)sender;
            IVisualObject dataObject = (IVisualObject)sourceElement.DataContext;

            if (e.ChangedButton == MouseButton.Left)
            {
                // mouse-down on the grip at the edge of an element. Start creating a new connector DragSelectionCanvas
                // until mouse-up. We'll create a dummy end-point which will track the mouse-move, until
                // a drop target is found.
                sourceElement.CaptureMouse();

                _connectionStartGlyph = dataObject;

                // The arrow starts as a zero-length line at the press point; MouseMove then moves
                // only its end point.
                Point startPoint = e.GetPosition( this._dragSelectionCanvas);
                this._dragSelectionArrow.X1 = startPoint.X;
                this._dragSelectionArrow.Y1 = startPoint.Y;
                this._dragSelectionArrow.X2 = startPoint.X;
                this._dragSelectionArrow.Y2 = startPoint.Y;

                this._dragSelectionCanvas.Visibility = Visibility.Visible;
                // The shared overlay canvas shows the arrow here and the selection border for box
                // selection, so only one of the two is made visible.
                this._dragSelectionBorder.Visibility = Visibility.Hidden;
                this._dragSelectionArrow.Visibility = Visibility.Visible;

                e.Handled = true;
            }
        }

        #endregion

        #region Mouse Move

        private void ConnectorAdorner_MouseMove(object sender, MouseEventArgs e)
        {
            if (_connectionStartGlyph != null)
            {
                Point curDragPoint = e.GetPosition(this._dragSelectionCanvas);
                this._dragSelectionArrow.X2 = curDragPoint.X;
                this._dragSelectionArrow.Y2 = curDragPoint.Y;
            }

            // Marked handled even when no drag is running, so moves over a grip never reach the
            // window-level move handler.
            e.Handled = true;
        }

        #endregion

        #region Mouse Up
        private void ConnectorAdorner_MouseUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;
            // Releasing capture raises LostMouseCapture, which is where the link is actually
            // created or dropped.
            fe.ReleaseMouseCapture();

            if (e.ChangedButton == MouseButton.Left)
                e.Handled = true;
        }

        #endregion

        #region Lost Mouse Capture

        private void ConnectorAdorner_LostMouseCapture(object sender, MouseEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;

            // Hidden on every loss of capture, whether or not a link drag ended.
            this._dragSelectionCanvas.Visibility = Visibility.Hidden;

            // release mouse capture and stop tracking the mouse, as either
            // 1. the connector was dropped on a valid target, i.e. GlyphHost, and we'll add a new connection to the model
            // 2. the connector was not dropped on a valid target, so cancel out of the drag connect op.
            if (this._connectionStartGlyph != null)
            {
                // Hit testing is done on the zoomable canvas, so the overlay point is first turned
                // into canvas coordinates.
                Point curDragPoint = this._zoomableCanvas.GetCanvasPoint(e.GetPosition(this._dragSelectionCanvas));

                HitTestResult result = VisualTreeHelper.HitTest((Visual)this._zoomableCanvas, curDragPoint);

                if (this.ExecuteAddLink != null && result != null)
                {
                    var rect = result.VisualHit as Rectangle;
                    // Only a hit on a Rectangle counts as a target, and dropping back on the start
                    // item makes no self-link.
                    if(rect != null && rect.DataContext != _connectionStartGlyph)
                    {
                        this.ExecuteAddLink(this._connectionStartGlyph, (rect.DataContext as IVisualObject));
                    }
                }
            }

            // Cleared in every case so a later MouseMove over a grip does not move a stale arrow.
            _connectionStartGlyph = null;
        }

        #endregion
        #region MouseDown / MouseMove/ MouseUp

        /// <summary>
        /// Hit tests the sender/e arguments and walks the VisualParents to see if a IVisualObject is at the current
        /// mouse pointer position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private IVisualObject GetVisualObject(object sender, MouseButtonEventArgs e)
        {
            // WPF reports hits from the topmost visual down, so the first Rectangle or Arrow with
            // an IVisualObject context is the item the user sees on top; hits with other contexts
            // are skipped.
            IVisualObject hitObject = null;

            VisualTreeHelper.HitTest((Visual)_listBoxContainer, null, delegate(HitTestResult result)
            {
                if (result.VisualHit is Rectangle || result.VisualHit is Arrow)
                {
                    hitObject = ((FrameworkElement)result.VisualHit).DataContext as IVisualObject;

                    if (hitObject != null)
                    {
                        return HitTestResultBehavior.Stop;
                    }
                }

                return HitTestResultBehavior.Continue;

            }, new PointHitTestParameters(e.GetPosition((UIElement)sender)));

            return hitObject;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Recorded before the mode is known so that panning, which starts below, has a
                // reference point.
                this.lastMouseDownPoint = e.GetPosition(this._dragSelectionCanvas);
                var item = this.GetVisualObject(sender, e);
                // Capture goes to the whole control so the move and up handlers keep receiving
                // events during drags that leave the item under the cursor.
                this.CaptureMouse();

                // If it's not on any item, or the middle mouse button is down, start panning
                if (item == null && (e.ChangedButton == MouseButton.Middle || this._currentMode == MouseMode.Pan))
                {
                    this.StartPanning();
                    e.Handled = true;
                }
                //If clicked on an item or on empty area with lmb
                else if (item != null || (e.ChangedButton == MouseButton.Left))
                {
                    this.Cursor = null;

                    this._currentMode = MouseMode.Normal;
                    // unless CTRL is pressed, clear the selection
                    if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == 0)
                    {
                        // don't clear selection if you're dragging something that is already selected
                        if (item == null || !item.IsSelected)
                        {
                            this._data.ClearSelection();
                        }
                    }

                    this.lastMouseDownPoint = e.GetPosition(this._dragSelectionCanvas);
                    this.origMouseDownPoint = e.GetPosition(this._dragSelectionCanvas);

                    if (item != null)
                    {
                        if (this.ExecuteDoubleClick != null)
                        {
                            var now = DateTime.Now;
                            // _firstClickTime is set only when a press starts a move, so the time
                            // is measured from the previous press that did so; a double-click
                            // returns early and leaves the selection and mode as they are.
                            if (now.Subtract(_firstClickTime).TotalMilliseconds < System.Windows.Forms.SystemInformation.DoubleClickTime)
                            {
                                ExecuteDoubleClick(item);
                                return;
                            }
                        }

                        // Without Ctrl the item is always selected; with Ctrl its selection flips,
                        // so a Ctrl-click on a selected item deselects it.
                        item.IsSelected = ((Keyboard.Modifiers & ModifierKeys.Control) == 0) || (!item.IsSelected);

                        // Connectors are selected but never dragged.
                        if (e.LeftButton == MouseButtonState.Pressed && !(item is Connector))
                        {
                            this._currentMode = MouseMode.Move;
                            _firstClickTime = DateTime.Now;
                        }
                    }
                    else
                    {
                        // The border starts at zero size so no box from an earlier drag shows
                        // before the first move.
                        _dragSelectionBorder.Width = 0;
                        _dragSelectionBorder.Height = 0;
                        _dragSelectionCanvas.Visibility = Visibility.Visible;
                        _dragSelectionBorder.Visibility = Visibility.Visible;
                        _dragSelectionArrow.Visibility = Visibility.Hidden;
                        this._currentMode = MouseMode.SelectionBox;
                    }
                }
            }
            catch(Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            var currentPosition = e.GetPosition(this._dragSelectionCanvas);

            // adjust selection rectangle, if one is being displayed; also auto-scroll the scrollviewer if necessary
            if (_currentMode == MouseMode.SelectionBox && e.LeftButton == MouseButtonState.Pressed)
            {
                // The box always spans from the press point to the cursor; the press point is not
                // advanced in this mode.
                UpdateDragSelectionRect(lastMouseDownPoint, currentPosition);
                e.Handled = true;
            }
            // move all selected items around
            else if (_currentMode == MouseMode.Move && e.LeftButton == MouseButtonState.Pressed)
            {
                double zoom = this._zoomableCanvas.Scale;
                currentPosition = e.GetPosition(this);
                // Position and delta are in screen pixels, while the delegate works in canvas
                // units.
                Vector delta = currentPosition - lastMouseDownPoint;

                lastMouseDownPoint = currentPosition;

                if (ExecuteMoveGlyph != null)
                {
                    // Dividing by the scale turns pixels into canvas units: at Scale 2 a 10-pixel
                    // move becomes 5 units.
                    ExecuteMoveGlyph(delta.X / zoom, delta.Y / zoom);
                }
            }
            // or pan the scrollviewer
            else if (_currentMode == MouseMode.Pan)
            {
                if (e.LeftButton == MouseButtonState.Pressed || e.MiddleButton == MouseButtonState.Pressed)
                {
                    // The offset moves opposite to the mouse so the content follows the cursor;
                    // dragging 20 px right lowers Offset.X by 20.
                    this._zoomableCanvas.Offset -= (currentPosition - lastMouseDownPoint);
                    this._data.RefreshView();

                    lastMouseDownPoint = currentPosition;
                    e.Handled = true;
                }
            }
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.CurrentMode == MouseMode.SelectionBox)
            {
                ApplyDragSelectionRect();
            }
            else if (this.CurrentMode == MouseMode.Move)
            {
                // Total drag from the press to the last move, used to report one move step once
                // the drag ends.
                var offset = lastMouseDownPoint - origMouseDownPoint;

                if (offset.Length > 0)
                {
                    if (MoveGlyphCompete != null)
                    {
                        this.MoveGlyphCompete(offset.X / this._zoomableCanvas.Scale, offset.Y / this._zoomableCanvas.Scale);
                        // The spatial index is rebuilt only when the handler is set, after items
                        // have been moved.
                        this._data.ReIndexQuadTree();
                    }
                }
            }
            else if (this.CurrentMode == MouseMode.Pan && e.ChangedButton == MouseButton.Middle)
            {
                this.StopPanning();
            }

            // Pan mode is kept so a pan started with the left button can be repeated; every other
            // mode returns to Normal.
            if (this.CurrentMode != MouseMode.Pan)
            {
                this.CurrentMode = MouseMode.Normal;
            }

            this.ReleaseMouseCapture();
        }

        private void Window_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // The control is made focusable just long enough to take keyboard focus and then made
            // non-focusable again.
            this.Focusable = true;
            Keyboard.ClearFocus();
            Keyboard.Focus(this);
            this.Focus();
            this.Focusable = false;
            // Hides a selection box or arrow left on screen when capture ends in any way.
            this._dragSelectionCanvas.Visibility = Visibility.Hidden;
        }

        #endregion MouseUp/ MouseDown / MouseMove

        #endregion

        public void FocusFlashElement(IVisualObject visualObject)
        {
            if (visualObject != null && _zoomableCanvas != null)
            {
                // The scale is set to 1 first, so the multiplication below leaves the coordinates
                // as they are.
                _zoomableCanvas.Scale = 1;
                // Puts the item's top-left 250 pixels right of and below the view's corner: Left
                // 1000 and Top 400 give Offset (750,150).
                _zoomableCanvas.Offset = new Point(visualObject.Left * _zoomableCanvas.Scale - 250, visualObject.Top * _zoomableCanvas.Scale - 250);
                _data.RefreshView();

                // Sets Flash to false, true, false in a row, so the true value is passed through
                // even when Flash was already true before.
                visualObject.Flash = false;
                visualObject.Flash = true;
                visualObject.Flash = false;
            }
        }

        private void UpdateDragSelectionRect(Point pt1, Point pt2)
        {

            // Rect built from two corners is normalised, so dragging up or left still gives a
            // positive width and height.
            Rect selectionRect = new Rect(pt1, pt2);

            Canvas.SetLeft(this._dragSelectionBorder, selectionRect.X);
            Canvas.SetTop(this._dragSelectionBorder, selectionRect.Y);
            this._dragSelectionBorder.Width = selectionRect.Width;
            this._dragSelectionBorder.Height = selectionRect.Height;
        }

        private void ApplyDragSelectionRect()
        {
            // Collapsed here, so the overlay is hidden even when no box was drawn.
            this._dragSelectionCanvas.Visibility = Visibility.Collapsed;

            // A click with no drag leaves the width at 0 and selects nothing.
            if (this._dragSelectionBorder.Width > 0)
            {
                Point p1 = this._zoomableCanvas.GetCanvasPoint(new Point(Canvas.GetLeft(this._dragSelectionBorder), Canvas.GetTop(this._dragSelectionBorder)));
                // The border is in screen pixels, so its size is divided by the scale: a 100 by 50
                // box at Scale 2 covers 50 by 25 canvas units.
                Rect r = new Rect(p1, new Size(this._dragSelectionBorder.Width / this._zoomableCanvas.Scale, this._dragSelectionBorder.Height / this._zoomableCanvas.Scale));

                // Grows the box by 17 units on each side, so the 50 by 25 example becomes 84 by 59
                // and items just touching the box are caught.
                r.Inflate(17, 17);

                this._data.SelectItemsInside(r);
            }
        }

        #region Utility Methods

        /// <summary>
        /// Creates a bitmap of all the glyphs
        /// </summary>
        /// <returns></returns>
        public RenderTargetBitmap GetBitmap(bool onlySelected = true, double maxOutputDimension = 4000)
        {
            RenderTargetBitmap bmp = null;
            Rect r = Rect.Empty;

            try
            {
                // Determine which items to output, everything or just the selected items
                List<IVisualObject> itemsToRender;
                var selectedItems = _data.SelectedObjects<IVisualObject>().ToList();
                // With onlySelected set but nothing selected, all items are rendered instead.
                itemsToRender = (onlySelected && selectedItems.Count > 0) ? selectedItems : _data.Items.ToList();
                var savedSelection = selectedItems;

                // Deselect everything while rendering
                foreach (var item in selectedItems)
                {
                    // Selection is cleared while drawing so the bitmap shows items in their
                    // unselected look; the list kept in savedSelection is reselected afterwards.
                    item.IsSelected = false;
                }

                // Bound all glyphs
                foreach (var glyph in itemsToRender.OfType<VALRENOObject>())
                {
                    // Only VALRENOObject items add to the bounds; the rect starts empty so the
                    // union begins with the first one.
                    r.Union(((IVisualObject)glyph).Bound);
                }

                // Adds a 100-unit margin on each side. When no item is a VALRENOObject the rect is
                // still empty and Inflate throws, so the error is logged and null is returned.
                r.Inflate(100, 100);

                // Preserve aspect ratio, but resize if one dimension is too large
                double scale = 1;
                int height = Convert.ToInt32(r.Bottom - r.Top);
                int width = Convert.ToInt32(r.Right - r.Left);
                // Big images are scaled down evenly: a 8000 by 2000 area with the default limit
                // gives scale 0.5 and a 4000 by 1000 bitmap.
                if (Math.Max(height, width) > maxOutputDimension)
                {
                    scale = maxOutputDimension / Math.Max(height, width);
                    height = Convert.ToInt32(height * scale);
                    width = Convert.ToInt32(width * scale);
                }

                // New bitmap
                bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);

                // First make a white background
                DrawingVisual dvisual = new DrawingVisual();
                // Drawn first so the transparent Pbgra32 bitmap has a white background behind the
                // items.
                DrawingContext ctx = dvisual.RenderOpen();
                ctx.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
                ctx.Close();

                // Render the white background
                bmp.Render(dvisual);

                // RealizeItem and VirtualizeItem are non-public VirtualPanel methods, reached
                // through reflection so items outside the view can be drawn too.
                var realizeItem = typeof(System.Windows.Controls.VirtualPanel).GetMethod("RealizeItem", BindingFlags.Instance | BindingFlags.NonPublic);
                var virtualizeItem = typeof(System.Windows.Controls.VirtualPanel).GetMethod("VirtualizeItem", BindingFlags.Instance | BindingFlags.NonPublic);

                UIElement ue;
                // Render the items
                foreach (IVisualObject item in itemsToRender.OrderBy(item => !(item is Connector)))
                {
                    int index = _data.IndexOf(item);
                    bool virtualize = false;

                    ue = ZoomableCanvas.ContainerFromIndex(index);

                    // Realize this item if needed
                    if (virtualize = ue == null)
                    {
                        ue = (UIElement)realizeItem.Invoke(ZoomableCanvas, new object[] { index });
                    }
                        
                    // Item bounds are moved by the top-left of the rendered area, so that corner
                    // becomes pixel (0,0).
                    DrawUIElement(bmp, ue, r.Location.X, r.Location.Y, scale);

                    // Virtualize this item if we realized it
                    if (virtualize)
                    {
                        virtualizeItem.Invoke(ZoomableCanvas, new object[] { index });
                    }
                }

                // Freezing makes the finished bitmap read-only and usable from other threads.
                bmp.Freeze();

                // Restore preexisting selection
                foreach (var item in savedSelection)
                {
                    item.IsSelected = true;
                }
            }
            catch(Exception exception)
            {
                // Any error is logged and whatever bmp holds is returned: null when the failure
                // came before the bitmap was created.
                Logger.Log.Debug(exception);
            }
            return bmp;
        }      

        /// <summary>
        /// Render a UIElement onto the bitmap
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="uiElement"></param>
        /// <param name="minX"></param>
        /// <param name="maxY"></param>
        /// <param name="scale"></param>
        private void DrawUIElement(RenderTargetBitmap bmp, UIElement uiElement, double minX, double maxY, double scale)
        {
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                // Force the item to update its layout (size and position)
                uiElement.UpdateLayout();

                // If this is a connector, pass the Arrow element to get the bounds and make
                // a brush for it
                if ((uiElement as FrameworkElement).DataContext is Connector)
                {
                    // For a connector, the element drawn is the third child of the container's
                    // first child, so the brush and bounds come from that element instead of the
                    // whole container.
                    uiElement = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(uiElement, 0), 2) as FrameworkElement;
                }

                // Bounds (Rect)
                Rect bounds = GetBounds(uiElement as FrameworkElement, ZoomableCanvas);

                // The brush to render
                VisualBrush vb = new VisualBrush(uiElement);

                // Adjust the boundary for this item
                bounds.Offset(-minX, -maxY);

                // Adjust the boundary by the scale performed earlier
                bounds.Scale(scale, scale);

                // Render
                vb.Stretch = Stretch.UniformToFill;
                // The brush fills the measured bounds, so each item lands at its own place on the
                // shared bitmap.
                dc.DrawRectangle(vb, null, bounds);
            }
            
            bmp.Render(dv);
        }

        /// <summary>
        /// Returns the bounds of an element relative to another element
        /// </summary>
        /// <param name="of"></param>
        /// <param name="from"></param>
        /// <returns></returns>
        private Rect GetBounds(FrameworkElement of, FrameworkElement from)
        {
            // Descendant bounds are in the element's own coordinates and cover all of its drawn
            // children.
            Rect r = VisualTreeHelper.GetDescendantBounds(of);
            MatrixTransform t = of.TransformToVisual(from) as MatrixTransform;

            if(t != null)
            {
                Matrix m = t.Matrix;

                // Only the translation part of the transform is added, so the result keeps the
                // local width and height.
                return new Rect(r.Left + t.Matrix.OffsetX, r.Top + t.Matrix.OffsetY, r.Width, r.Height);
            }

            // When the transform is not a MatrixTransform, the local bounds are returned without
            // moving them.
            return r;
        }

        public void StartPanning()
        {
            this.Cursor = Cursors.Hand;
            // Capture keeps the pan going when the cursor leaves the control.
            this.CaptureMouse();
            this._currentMode = MouseMode.Pan;
        }

        public void StopPanning()
        {
            this.Cursor = null;
            this._currentMode = MouseMode.Normal;
        }

        public void ZoomToGlyphs(IEnumerable<IVisualObject> glyphs)
        {
            // glyphs is enumerated several times, so a lazy query is run again each time.
            if (_zoomableCanvas != null && glyphs.Count() > 0)
            {
                // Starts from the first glyph's bounds, so the union below covers every glyph even
                // though the first is counted twice.
                Rect r = glyphs.FirstOrDefault().Bound;

                foreach (var glyph in glyphs)
                {
                    r.Union(glyph.Bound);
                }

                if (glyphs.Count() == 1)
                {
                    // For one glyph, half a view's worth of space (less 32 px, in canvas units at
                    // the current scale) is added on each side, so the zoom does not fill the
                    // screen with a single item.
                    Point selectDelta = new Point((ActualWidth - 32) / this._zoomableCanvas.Scale, (ActualHeight - 32) / this._zoomableCanvas.Scale);
                    r.Inflate(selectDelta.X / 2, selectDelta.Y / 2);
                }

                // Picks the scale at which the whole rect fits both ways: a 2000 by 1000 rect in a
                // 1000 by 800 view gives min(0.5, 0.8) = 0.5.
                double scaletoFit = Math.Min(this.ActualWidth / r.Width, this.ActualHeight / r.Height);

                // The scale is capped at 1, so this method only zooms out to fit and never zooms
                // in past natural size.
                if (scaletoFit > 1)
                {
                    scaletoFit = 1;
                }

                // A zero scale, as with a control not yet laid out, falls back to 1.
                if (scaletoFit == 0)
                {
                    scaletoFit = 1;
                }

                // Offset is in scaled coordinates: the rect's top-left multiplied by the new
                // scale, so at 0.5 a Left of 400 gives Offset.X 200.
                Point offset = (Point)((new Vector(r.Left, r.Top)) * scaletoFit);

                if (_zoomableCanvas.Scale == scaletoFit)
                {
                    // When scale and offset are already at these values, the view refresh is
                    // skipped.
                    if (this._zoomableCanvas.Offset.Equals(offset))
                    {
                        //hack to bypass the canvas refresh
                        return;
                    }
                }
                
                _zoomableCanvas.Scale = scaletoFit;
                _zoomableCanvas.Offset = offset;
                this._data.RefreshView();
            }
        }

        public void ZoomToSelected()
        {
            try
            {
                // Hidden items are not counted, even when selected; any error while zooming is
                // ignored.
                var selectedItems = this._data.Where(item => item.IsVisible && item.IsSelected);

                this.ZoomToGlyphs(selectedItems);
            }
            catch (Exception)
            {
            }
        }

        public IEnumerable<IVisualObject> getGlyphsInCurrentView()
        {
            IEnumerable<IVisualObject> result = new List<IVisualObject>();
            if (_zoomableCanvas != null)
            {
                Point p = new Point(0, 0);

                // Turns the view's top-left corner into canvas coordinates; the view size divided
                // by the scale gives the visible canvas area.
                Point p1 = _zoomableCanvas.GetCanvasPoint(p);
                Rect r = new Rect(p1, new Size(ActualWidth / _zoomableCanvas.Scale, ActualHeight / _zoomableCanvas.Scale));

                // The same 17-unit border as box selection, so items partly in view are included.
                r.Inflate(17, 17);

                result = _data.QueryItemsInside(r);
            }
            // Before the canvas is initialized this returns an empty list.
            return result;
        }

        public void ViewFullExtent()
        {
            try
            {
                var visibleitems = this._data.Where(item => item.IsVisible);

                if (visibleitems.Count() > 0)
                {
                    Rect r = visibleitems.FirstOrDefault().Bound;

                    foreach (var glyph in visibleitems)
                    {
                        r.Union(glyph.Bound);
                    }

                    // Adds a 100-unit margin around the visible items before fitting.
                    r.Inflate(100, 100);

                    // Unlike ZoomToGlyphs the scale is not capped at 1, so a small graph is zoomed
                    // in to fill the view.
                    _zoomableCanvas.Scale = Math.Min(this.ActualWidth / r.Width, this.ActualHeight / r.Height);

                    // Offset again equals the rect's top-left times the new scale, so the margin
                    // corner sits at the view's top-left.
                    _zoomableCanvas.Offset = (Point) ((new Vector(r.Left, r.Top)) * _zoomableCanvas.Scale);

                    this._data.RefreshView();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        public enum MouseMode
        {
            Normal,
            Pan,
            Move,
            SelectionBox
        }

        public delegate void DragDropDelegate(DragEventArgs e);

        /// <summary>
        /// Both values are already in canvas units; the control divides by the zoom scale before
        /// calling.
        /// </summary>
        public delegate void SetXYDelegate(double deltaX, double deltaY);

        public delegate void SourceSinkDelegate(IVisualObject sourceGlyph, IVisualObject sinkGlyph);

        public delegate void DoubleClickDelegate(IVisualObject visualObject);
    }

    /// <summary>
    /// Sends a binding's CanExecute and Executed requests on to another command, so a control's
    /// built-in command can run different logic.
    /// </summary>
    public class MapperCommandBinding : CommandBinding
    {
        private ICommand _mappedToCommand;

        /// <summary>
        /// Binds the command of a control to another command with the same signature.
        /// Retains the original functionality and adds additional logic
        /// </summary>
        public ICommand MappedToCommand
        {
            get { return _mappedToCommand; }
            set
            {
                // Null is rejected before any handler changes, so a failed set keeps the earlier
                // target and its handlers.
                if (value == null)
                    throw new ArgumentException("value");

                //detach event handlers if initialized
                if (_mappedToCommand != null)
                {
                    // Handlers are removed before being added again, so setting a new target more
                    // than once never makes them run twice.
                    this.CanExecute -= OnCanExecute;
                    this.Executed -= OnExecuted;
                }

                _mappedToCommand = value;

                //attach event handlers to delegate the functionality
                this.CanExecute += OnCanExecute;
                this.Executed += OnExecuted;
            }
        }

        protected void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A RoutedCommand needs a target element to route through, so the event source is
            // passed when it is an input element; otherwise the plain ICommand call is used.
            if (this.MappedToCommand is RoutedCommand && e.Source is IInputElement)
            {
                e.CanExecute = (this.MappedToCommand as RoutedCommand).CanExecute(e.Parameter, e.Source as IInputElement);
            }
            else
            {
                e.CanExecute = this.MappedToCommand.CanExecute(e.Parameter);
            }

            e.Handled = true;
            // Routing stops here, so outer bindings for the same command never see this query.
            e.ContinueRouting = false;
        }

        protected void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // As in OnCanExecute, a RoutedCommand is run against the event source so it routes
            // from there.
            if (this.MappedToCommand is RoutedCommand && e.Source is IInputElement)
            {
                (this.MappedToCommand as RoutedCommand).Execute(e.Parameter, e.Source as IInputElement);
            }
            else
            {
                this.MappedToCommand.Execute(e.Parameter);
            }

            // Marked handled so outer bindings for the original command do not run as well.
            e.Handled = true;
        }
    }
}
