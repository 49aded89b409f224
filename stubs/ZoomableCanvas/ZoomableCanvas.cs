// Stand-in for the ZoomableCanvas library (a panel that shows its items at a scale and an offset, and a
// priority quad tree for spatial queries). It is not served here. Only the members the parts call: the
// panel lays its children out at Canvas.Left/Top and turns Scale and Offset into its render transform;
// the tree answers its queries by a plain scan.
namespace System.Windows.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media;

    /// <summary>
    /// A canvas whose containers are made by the owning ItemsControl.
    /// </summary>
    public class VirtualPanel : Canvas
    {
        protected UIElement RealizeItem(int index)
        {
            return ContainerFromIndex(index);
        }

        protected void VirtualizeItem(int index)
        {
        }

        public UIElement ContainerFromIndex(int index)
        {
            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            return owner == null ? null : owner.ItemContainerGenerator.ContainerFromIndex(index) as UIElement;
        }
    }

    public class ZoomableCanvas : VirtualPanel
    {
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(ZoomableCanvas), new PropertyMetadata(1.0, OnTransformChanged));

        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(Point), typeof(ZoomableCanvas), new PropertyMetadata(new Point(), OnTransformChanged));

        private readonly ScaleTransform _scaleTransform = new ScaleTransform();

        private readonly TranslateTransform _translateTransform = new TranslateTransform();

        public ZoomableCanvas()
        {
            TransformGroup transform = new TransformGroup();
            transform.Children.Add(_scaleTransform);
            transform.Children.Add(_translateTransform);
            RenderTransform = transform;
        }

        /// <summary>
        /// A source that tells the canvas the extent of its items and which of them lie in a rectangle.
        /// </summary>
        public interface ISpatialItemsSource
        {
            Rect Extent { get; }

            event EventHandler ExtentChanged;

            event EventHandler QueryInvalidated;

            IEnumerable<int> Query(Rect rectangle);
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public Point Offset
        {
            get { return (Point)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        /// <summary>
        /// Turns a point on the screen into the canvas point under it.
        /// </summary>
        public Point GetCanvasPoint(Point screenPoint)
        {
            return new Point((screenPoint.X + Offset.X) / Scale, (screenPoint.Y + Offset.Y) / Scale);
        }

        private static void OnTransformChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomableCanvas canvas = (ZoomableCanvas)d;
            canvas._scaleTransform.ScaleX = canvas._scaleTransform.ScaleY = canvas.Scale;
            canvas._translateTransform.X = -canvas.Offset.X;
            canvas._translateTransform.Y = -canvas.Offset.Y;
        }
    }

    /// <summary>
    /// Items with their bounds and priorities, queried by rectangle, highest priority first.
    /// </summary>
    public class PriorityQuadTree<T>
    {
        private readonly List<KeyValuePair<T, Rect>> _items = new List<KeyValuePair<T, Rect>>();

        private readonly List<double> _priorities = new List<double>();

        public Rect Extent { get; set; }

        public void Insert(T item, Rect bounds, double priority)
        {
            _items.Add(new KeyValuePair<T, Rect>(item, bounds));
            _priorities.Add(priority);
        }

        public bool Remove(T item)
        {
            int index = _items.FindIndex(entry => EqualityComparer<T>.Default.Equals(entry.Key, item));
            if (index < 0)
            {
                return false;
            }

            _items.RemoveAt(index);
            _priorities.RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            _items.Clear();
            _priorities.Clear();
        }

        public IEnumerable<T> GetItemsIntersecting(Rect bounds)
        {
            return Ordered(entry => entry.Value.IntersectsWith(bounds));
        }

        public IEnumerable<T> GetItemsInside(Rect bounds)
        {
            return Ordered(entry => bounds.Contains(entry.Value));
        }

        private IEnumerable<T> Ordered(Func<KeyValuePair<T, Rect>, bool> match)
        {
            return Enumerable.Range(0, _items.Count)
                .Where(i => match(_items[i]))
                .OrderByDescending(i => _priorities[i])
                .Select(i => _items[i].Key)
                .ToList();
        }
    }
}
