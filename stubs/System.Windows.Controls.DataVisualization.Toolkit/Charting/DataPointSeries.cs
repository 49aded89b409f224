// Stands in for the WPF Toolkit's data point series (namespace
// System.Windows.Controls.DataVisualization.Charting): makes one DataPoint per item of ItemsSource,
// reading its x and y through IndependentValuePath and DependentValuePath, and places the points
// on a canvas through the series' axes.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// Derives from Canvas and places its points itself, whereas the toolkit's series are templated
    /// Controls with transition animations.
    /// </summary>
    public abstract class DataPointSeries : Canvas, ISeries
    {
        private readonly List<DataPoint> _dataPoints = new List<DataPoint>();
        private LinearAxis _ownIndependentAxis;
        private LinearAxis _ownDependentAxis;

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(DataPointSeries), new PropertyMetadata(null, ItemsSourceChanged));

        /// <summary>
        /// Title is only stored; nothing here shows it, whereas the toolkit lists it in the chart's
        /// legend.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(DataPointSeries), new PropertyMetadata(null));

        public static readonly DependencyProperty DataPointStyleProperty = DependencyProperty.Register(
            "DataPointStyle", typeof(Style), typeof(DataPointSeries), new PropertyMetadata(null, DataPointStyleChanged));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Style DataPointStyle
        {
            get { return (Style)GetValue(DataPointStyleProperty); }
            set { SetValue(DataPointStyleProperty, value); }
        }

        public string IndependentValuePath { get; set; }

        public string DependentValuePath { get; set; }

        /// <summary>The x axis; null uses the chart's.</summary>
        public LinearAxis IndependentAxis { get; set; }

        /// <summary>The y axis; null uses the chart's.</summary>
        public LinearAxis DependentAxis { get; set; }

        public ISeriesHost SeriesHost { get; internal set; }

        public IAxis ActualIndependentAxis
        {
            get { return ActualAxis(IndependentAxis, host => host.IndependentAxis, ref _ownIndependentAxis, () => IndependentValues); }
        }

        public IAxis ActualDependentAxis
        {
            get { return ActualAxis(DependentAxis, host => host.DependentAxis, ref _ownDependentAxis, () => DependentValues); }
        }

        /// <summary>The data points of the items, in the order of ItemsSource.</summary>
        public IEnumerable<DataPoint> ActiveDataPoints
        {
            get { return _dataPoints; }
        }

        internal IEnumerable<double> IndependentValues
        {
            get { return _dataPoints.Select(p => p.ActualIndependentValue.ToDouble()); }
        }

        internal IEnumerable<double> DependentValues
        {
            get { return _dataPoints.Select(p => p.ActualDependentValue.ToDouble()); }
        }

        /// <summary>
        /// Without an axis set on the series or a Chart host, the series makes and keeps its own
        /// LinearAxis, where the toolkit looks up or adds axes in the chart's Axes collection.
        /// </summary>
        private LinearAxis ActualAxis(LinearAxis set, Func<Chart, LinearAxis> ofChart, ref LinearAxis own, Func<IEnumerable<double>> values)
        {
            LinearAxis axis = set ?? (SeriesHost is Chart ? ofChart((Chart)SeriesHost) : null);
            if (axis == null)
                axis = own ?? (own = new LinearAxis());
            if (axis.Values == null)
                axis.Values = values;
            // An axis outside the visual tree takes the series' DataContext.
            if (axis.Parent == null && !System.Windows.Data.BindingOperations.IsDataBound(axis, DataContextProperty))
                axis.SetBinding(DataContextProperty, new System.Windows.Data.Binding("DataContext") { Source = this });
            return axis;
        }

        protected abstract DataPoint CreateDataPoint();

        private static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (DataPointSeries)d;
            var oldCollection = e.OldValue as INotifyCollectionChanged;
            if (oldCollection != null)
                oldCollection.CollectionChanged -= series.Items_CollectionChanged;
            var newCollection = e.NewValue as INotifyCollectionChanged;
            if (newCollection != null)
                newCollection.CollectionChanged += series.Items_CollectionChanged;
            series.Rebuild();
        }

        private static void DataPointStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            foreach (var point in ((DataPointSeries)d)._dataPoints)
                point.Style = (Style)e.NewValue;
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        /// <summary>
        /// Any change to the collection discards every point and builds them all again, with no
        /// animation, where the toolkit adds and removes single points with transitions.
        /// </summary>
        private void Rebuild()
        {
            var oldPoints = _dataPoints.ToList();
            foreach (var point in oldPoints)
            {
                var notifying = point.DataContext as INotifyPropertyChanged;
                if (notifying != null)
                    notifying.PropertyChanged -= Item_PropertyChanged;
                Children.Remove(point);
            }
            _dataPoints.Clear();

            if (ItemsSource != null)
            {
                foreach (object item in ItemsSource)
                {
                    DataPoint point = CreateDataPoint();
                    point.DataContext = item;
                    point.ActualIndependentValue = ReadValue(item, IndependentValuePath);
                    point.ActualDependentValue = ReadValue(item, DependentValuePath);
                    if (DataPointStyle != null)
                        point.Style = DataPointStyle;
                    var notifying = item as INotifyPropertyChanged;
                    if (notifying != null)
                        notifying.PropertyChanged += Item_PropertyChanged;
                    _dataPoints.Add(point);
                    Children.Add(point);
                }
            }
            OnDataPointsChanged(_dataPoints.ToList(), oldPoints);
            RefreshHost();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var point = _dataPoints.FirstOrDefault(p => p.DataContext == sender);
            if (point == null)
                return;
            object oldIndependent = point.ActualIndependentValue;
            point.ActualIndependentValue = ReadValue(sender, IndependentValuePath);
            point.ActualDependentValue = ReadValue(sender, DependentValuePath);
            if (!Equals(oldIndependent, point.ActualIndependentValue))
                OnDataPointActualIndependentValueChanged(point, oldIndependent, point.ActualIndependentValue);
            RefreshHost();
        }

        /// <summary>
        /// Follows the path by reflection through public properties split at dots; a missing name
        /// or null step gives null, and indexers or other binding syntax are not read, whereas the
        /// toolkit reads values through a WPF Binding.
        /// </summary>
        private static object ReadValue(object item, string path)
        {
            if (string.IsNullOrEmpty(path))
                return item;
            object value = item;
            foreach (string name in path.Split('.'))
            {
                if (value == null)
                    return null;
                var property = value.GetType().GetProperty(name);
                value = property == null ? null : property.GetValue(value, null);
            }
            return value;
        }

        private void RefreshHost()
        {
            if (SeriesHost is Chart)
                ((Chart)SeriesHost).Refresh();
            else
                InvalidateArrange();
        }

        protected virtual void OnDataPointsChanged(IList<DataPoint> newDataPoints, IList<DataPoint> oldDataPoints)
        {
        }

        protected virtual void OnDataPointActualIndependentValueChanged(DataPoint dataPoint, object oldValue, object newValue)
        {
        }

        /// <summary>Places the point at its x and y on the canvas.</summary>
        protected virtual void UpdateDataPoint(DataPoint dataPoint)
        {
            double x = ActualIndependentAxis.GetPlotAreaCoordinate(dataPoint.ActualIndependentValue).Value;
            double y = ActualDependentAxis.GetPlotAreaCoordinate(dataPoint.ActualDependentValue).Value;
            if (!x.CanGraph() || !y.CanGraph())
            {
                dataPoint.Visibility = Visibility.Collapsed;
                return;
            }
            dataPoint.Visibility = Visibility.Visible;
            double width = double.IsNaN(dataPoint.Width) ? 0 : dataPoint.Width;
            double height = double.IsNaN(dataPoint.Height) ? 0 : dataPoint.Height;
            SetLeft(dataPoint, x - width / 2);
            SetTop(dataPoint, ActualHeightOf() - y - height / 2);
        }

        /// <summary>Height of the plot area, the length of the y axis.</summary>
        protected double ActualHeightOf()
        {
            return RenderSize.Height;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            ((LinearAxis)ActualIndependentAxis).ActualLength = arrangeSize.Width;
            ((LinearAxis)ActualDependentAxis).ActualLength = arrangeSize.Height;
            foreach (var point in _dataPoints)
                UpdateDataPoint(point);
            OnDataPointsArranged();
            return base.ArrangeOverride(arrangeSize);
        }

        /// <summary>Called after every point has been placed.</summary>
        internal virtual void OnDataPointsArranged()
        {
        }
    }
}
