// Stands in for AvalonDock's DockingManager (namespace AvalonDock): shows its LayoutRoot as tab
// controls, the documents in the middle, the anchorables of the left and right sides beside them and
// those of the bottom side and anchorable panes below, with splitters between. DocumentsSource and
// AnchorablesSource fill the layout from view model collections, placed through LayoutUpdateStrategy.
// A pane's tab shows the title, visibility and selection of the LayoutItem that
// LayoutItemContainerStyleSelector styles for it; each tab keeps its pane's view while it is hidden.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using AvalonDock.Controls;
using AvalonDock.Layout;

namespace AvalonDock
{
    public class DocumentClosedEventArgs : EventArgs
    {
        public DocumentClosedEventArgs(LayoutDocument document)
        {
            Document = document;
        }

        public LayoutDocument Document { get; private set; }
    }

    [System.Windows.Markup.ContentProperty("Layout")]
    public class DockingManager : Control
    {
        private readonly Grid _grid = new Grid();
        private readonly TabControl _left = new TabControl { TabStripPlacement = Dock.Bottom };
        private readonly TabControl _right = new TabControl { TabStripPlacement = Dock.Bottom };
        private readonly TabControl _bottom = new TabControl { TabStripPlacement = Dock.Bottom };
        private readonly TabControl _documents = new TabControl();
        private readonly Dictionary<LayoutContent, TabItem> _tabs = new Dictionary<LayoutContent, TabItem>();
        private bool _updating;

        #region dependency properties

        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register(
            "Layout", typeof(LayoutRoot), typeof(DockingManager), new PropertyMetadata(null, LayoutChanged));

        public static readonly DependencyProperty DocumentsSourceProperty = DependencyProperty.Register(
            "DocumentsSource", typeof(IEnumerable), typeof(DockingManager), new PropertyMetadata(null, SourceChanged));

        public static readonly DependencyProperty AnchorablesSourceProperty = DependencyProperty.Register(
            "AnchorablesSource", typeof(IEnumerable), typeof(DockingManager), new PropertyMetadata(null, SourceChanged));

        public static readonly DependencyProperty ActiveContentProperty = DependencyProperty.Register(
            "ActiveContent", typeof(object), typeof(DockingManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ActiveContentPropertyChanged));

        public static readonly DependencyProperty LayoutUpdateStrategyProperty = DependencyProperty.Register(
            "LayoutUpdateStrategy", typeof(ILayoutUpdateStrategy), typeof(DockingManager));

        public static readonly DependencyProperty LayoutItemContainerStyleSelectorProperty = DependencyProperty.Register(
            "LayoutItemContainerStyleSelector", typeof(StyleSelector), typeof(DockingManager), new PropertyMetadata(null, LayoutItemContainerStyleSelectorChanged));

        public LayoutRoot Layout
        {
            get { return (LayoutRoot)GetValue(LayoutProperty); }
            set { SetValue(LayoutProperty, value); }
        }

        /// <summary>View models shown as documents.</summary>
        public IEnumerable DocumentsSource
        {
            get { return (IEnumerable)GetValue(DocumentsSourceProperty); }
            set { SetValue(DocumentsSourceProperty, value); }
        }

        /// <summary>View models shown as anchorables (tool panes).</summary>
        public IEnumerable AnchorablesSource
        {
            get { return (IEnumerable)GetValue(AnchorablesSourceProperty); }
            set { SetValue(AnchorablesSourceProperty, value); }
        }

        /// <summary>The content of the selected document.</summary>
        public object ActiveContent
        {
            get { return GetValue(ActiveContentProperty); }
            set { SetValue(ActiveContentProperty, value); }
        }

        public ILayoutUpdateStrategy LayoutUpdateStrategy
        {
            get { return (ILayoutUpdateStrategy)GetValue(LayoutUpdateStrategyProperty); }
            set { SetValue(LayoutUpdateStrategyProperty, value); }
        }

        /// <summary>Chooses the style of each pane's LayoutItem from the pane's view model.</summary>
        public StyleSelector LayoutItemContainerStyleSelector
        {
            get { return (StyleSelector)GetValue(LayoutItemContainerStyleSelectorProperty); }
            set { SetValue(LayoutItemContainerStyleSelectorProperty, value); }
        }

        #endregion

        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;

        public event EventHandler ActiveContentChanged;

        /// <summary>
        /// The panes sit in a fixed grid of tab controls, so in this stub they cannot be dragged,
        /// floated or redocked, and side anchorables stay shown beside the documents. AvalonDock
        /// lets panes be dragged out into floating windows and docked elsewhere, and it auto-hides
        /// side anchorables behind tabs along the edge.
        /// </summary>
        public DockingManager()
        {
            for (int i = 0; i < 5; i++)
                _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = i == 2 ? new GridLength(1, GridUnitType.Star) : new GridLength(0) });
            _grid.RowDefinitions.Add(new RowDefinition());
            _grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0) });
            _grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0) });

            Place(_left, 0, 0);
            Place(CreateSplitter(false), 0, 1);
            Place(_documents, 0, 2);
            Place(CreateSplitter(false), 0, 3);
            Place(_right, 0, 4);
            Place(CreateSplitter(true), 1, 2);
            Place(_bottom, 2, 2);

            _documents.SelectionChanged += Documents_SelectionChanged;
            AddVisualChild(_grid);
            AddLogicalChild(_grid);
            Layout = new LayoutRoot();
        }

        #region hosting the grid

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            return _grid;
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { _grid }.GetEnumerator(); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _grid.Measure(constraint);
            return _grid.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _grid.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        #endregion

        private void Place(UIElement element, int row, int column)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            _grid.Children.Add(element);
        }

        private static GridSplitter CreateSplitter(bool horizontal)
        {
            return new GridSplitter
            {
                ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                ResizeDirection = horizontal ? GridResizeDirection.Rows : GridResizeDirection.Columns
            };
        }

        #region layout to view

        private static void LayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (DockingManager)d;
            var oldLayout = e.OldValue as LayoutRoot;
            if (oldLayout != null)
                oldLayout.Updated -= manager.Layout_Updated;
            var newLayout = e.NewValue as LayoutRoot;
            if (newLayout != null)
                newLayout.Updated += manager.Layout_Updated;
            manager.UpdateView();
        }

        private void Layout_Updated(object sender, EventArgs e)
        {
            UpdateView();
        }

        /// <summary>Shows every content of the layout on the tab control of its place.</summary>
        private void UpdateView()
        {
            if (_updating || Layout == null)
                return;
            _updating = true;
            try
            {
                var left = Layout.LeftSide.Children.SelectMany(g => g.Children).ToList();
                var right = Layout.RightSide.Children.SelectMany(g => g.Children).ToList();
                var bottom = Layout.TopSide.Children.SelectMany(g => g.Children)
                    .Concat(Layout.BottomSide.Children.SelectMany(g => g.Children))
                    .Concat(Layout.Descendents().OfType<LayoutAnchorablePane>().SelectMany(p => p.Children)).ToList();
                var documents = Layout.DocumentPane.Children.ToList();

                foreach (var gone in _tabs.Keys.Except(left.Concat(right).Concat(bottom).Cast<LayoutContent>().Concat(documents)).ToList())
                    _tabs.Remove(gone);

                // A tab moving from one place to another must leave the old tab control first.
                var places = new[]
                {
                    Tuple.Create(_left, left.Select(TabFor).ToList()),
                    Tuple.Create(_right, right.Select(TabFor).ToList()),
                    Tuple.Create(_bottom, bottom.Select(TabFor).ToList()),
                    Tuple.Create(_documents, documents.Select(TabFor).ToList())
                };
                var changed = places.Where(p => !p.Item1.Items.Cast<object>().SequenceEqual(p.Item2)).ToList();
                var selected = changed.ToDictionary(p => p.Item1, p => p.Item1.SelectedItem);
                foreach (var place in changed)
                    place.Item1.Items.Clear();
                foreach (var place in changed)
                    Fill(place.Item1, place.Item2, selected[place.Item1]);

                // The side and bottom areas take AutoHideWidth and AutoHideHeight as their docked
                // size here. AvalonDock uses these values for the pop-out size of an auto-hidden
                // pane.
                _grid.ColumnDefinitions[0].Width = new GridLength(left.Count > 0 ? left.Max(a => a.AutoHideWidth) : 0);
                _grid.ColumnDefinitions[1].Width = new GridLength(left.Count > 0 ? 4 : 0);
                _grid.ColumnDefinitions[4].Width = new GridLength(right.Count > 0 ? right.Max(a => a.AutoHideWidth) : 0);
                _grid.ColumnDefinitions[3].Width = new GridLength(right.Count > 0 ? 4 : 0);
                _grid.RowDefinitions[2].Height = new GridLength(bottom.Count > 0 ? bottom.Max(a => a.AutoHideHeight) : 0);
                _grid.RowDefinitions[1].Height = new GridLength(bottom.Count > 0 ? 4 : 0);
            }
            finally
            {
                _updating = false;
            }
        }

        private static void Fill(TabControl tabControl, List<TabItem> items, object selected)
        {
            foreach (var item in items)
                tabControl.Items.Add(item);
            tabControl.SelectedItem = items.Contains(selected) ? selected : items.LastOrDefault(item => item.Visibility == Visibility.Visible);
            tabControl.Visibility = items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private TabItem TabFor(LayoutContent content)
        {
            TabItem tab;
            if (_tabs.TryGetValue(content, out tab))
                return tab;

            var title = new TextBlock { Text = content.Title };
            if (content.Content != null && content.Content.GetType().GetProperty("Title") != null)
                title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = content.Content });
            object header = title;
            var document = content as LayoutDocument;
            if (document != null)
            {
                // Only document tabs get a close button in this stub. AvalonDock also lets
                // anchorables be closed or hidden from their own pane.
                var close = new Button { Content = "\u00D7", Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0) };
                close.Click += (s, e) => Close(document);
                var panel = new StackPanel { Orientation = Orientation.Horizontal };
                panel.Children.Add(title);
                panel.Children.Add(close);
                header = panel;
            }
            // The view built for the pane stays in the tab's content control when another tab is
            // shown, so an element a view model holds (a property grid, a map) is never shown twice.
            tab = new TabItem
            {
                Header = header,
                Content = new ContentControl { Content = content.Content, Focusable = false },
                Tag = content
            };
            StyleItem(tab);
            _tabs[content] = tab;
            return tab;
        }

        /// <summary>Binds the tab's title, visibility and selection to its styled LayoutItem.</summary>
        private void StyleItem(TabItem tab)
        {
            var content = (LayoutContent)tab.Tag;
            var item = new LayoutItem(content.Content);
            item.Style = LayoutItemContainerStyleSelector == null ? null : LayoutItemContainerStyleSelector.SelectStyle(content.Content, item);
            if (item.Style == null)
                return;
            var title = tab.Header as TextBlock ?? (TextBlock)((Panel)tab.Header).Children[0];
            title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = item });
            tab.SetBinding(VisibilityProperty, new Binding("Visibility") { Source = item });
            tab.SetBinding(TabItem.IsSelectedProperty, new Binding("IsSelected") { Source = item, Mode = BindingMode.TwoWay });
        }

        private static void LayoutItemContainerStyleSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (DockingManager)d;
            foreach (var tab in manager._tabs.Values)
                manager.StyleItem(tab);
        }

        /// <summary>Takes the document out of the layout and raises DocumentClosed.</summary>
        private void Close(LayoutDocument document)
        {
            // Closing here raises no cancellable DocumentClosing first, so nothing can veto it.
            // AvalonDock raises DocumentClosing, which a handler can cancel, before it removes the
            // document and raises DocumentClosed.
            var pane = document.Parent as LayoutDocumentPane;
            if (pane != null)
                pane.Children.Remove(document);
            if (DocumentClosed != null)
                DocumentClosed(this, new DocumentClosedEventArgs(document));
        }

        private void Documents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a change of the selected document tab sets ActiveContent in this stub. In
            // AvalonDock, activating an anchorable makes its content the ActiveContent too.
            if (e.OriginalSource != _documents || _updating)
                return;
            var tab = _documents.SelectedItem as TabItem;
            ActiveContent = tab == null ? null : ((LayoutContent)tab.Tag).Content;
        }

        private static void ActiveContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (DockingManager)d;
            var entry = manager._tabs.FirstOrDefault(t => t.Key.Content == e.NewValue && t.Key.Content != null);
            if (entry.Value != null)
                entry.Value.IsSelected = true;
            if (manager.ActiveContentChanged != null)
                manager.ActiveContentChanged(manager, EventArgs.Empty);
        }

        #endregion

        #region sources to layout

        private static void SourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (DockingManager)d;
            var oldCollection = e.OldValue as INotifyCollectionChanged;
            if (oldCollection != null)
                oldCollection.CollectionChanged -= manager.Source_CollectionChanged;
            var newCollection = e.NewValue as INotifyCollectionChanged;
            if (newCollection != null)
                newCollection.CollectionChanged += manager.Source_CollectionChanged;
            manager.SyncSources();
        }

        private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SyncSources();
        }

        /// <summary>Adds a layout content for each new item of the sources and drops those of removed items.</summary>
        private void SyncSources()
        {
            if (Layout == null)
                return;
            var documents = (DocumentsSource ?? new object[0]).Cast<object>().ToList();
            var anchorables = (AnchorablesSource ?? new object[0]).Cast<object>().ToList();
            var contents = Layout.Descendents().OfType<LayoutContent>().ToList();

            foreach (var document in contents.OfType<LayoutDocument>().Where(c => !documents.Contains(c.Content)))
                ((LayoutDocumentPane)document.Parent).Children.Remove(document);
            foreach (var anchorable in contents.OfType<LayoutAnchorable>().Where(c => !anchorables.Contains(c.Content)))
            {
                var parent = anchorable.Parent as LayoutGroup<LayoutAnchorable>;
                if (parent != null)
                    parent.Children.Remove(anchorable);
            }

            foreach (var item in documents.Where(i => !contents.Any(c => c is LayoutDocument && c.Content == i)))
            {
                var document = new LayoutDocument();
                Describe(document, item);
                if (LayoutUpdateStrategy == null || !LayoutUpdateStrategy.BeforeInsertDocument(Layout, document, null))
                    Layout.DocumentPane.Children.Add(document);
                if (LayoutUpdateStrategy != null)
                    LayoutUpdateStrategy.AfterInsertDocument(Layout, document);
                ActiveContent = item;
            }
            foreach (var item in anchorables.Where(i => !contents.Any(c => c is LayoutAnchorable && c.Content == i)))
            {
                var anchorable = new LayoutAnchorable();
                Describe(anchorable, item);
                if (LayoutUpdateStrategy == null || !LayoutUpdateStrategy.BeforeInsertAnchorable(Layout, anchorable, null))
                    Layout.AnchorablePane.Children.Add(anchorable);
                if (LayoutUpdateStrategy != null)
                    LayoutUpdateStrategy.AfterInsertAnchorable(Layout, anchorable);
            }
        }

        /// <summary>Takes the title and content id from the view model's Title and ContentId.</summary>
        private static void Describe(LayoutContent content, object item)
        {
            content.Content = item;
            content.Title = ReadString(item, "Title");
            content.ContentId = ReadString(item, "ContentId");
        }

        private static string ReadString(object item, string name)
        {
            var property = item == null ? null : item.GetType().GetProperty(name);
            var value = property == null ? null : property.GetValue(item, null);
            return value == null ? null : value.ToString();
        }

        #endregion
    }
}
