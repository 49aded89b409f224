// Stands in for AvalonDock's LayoutItem (namespace AvalonDock.Controls): the element that the
// DockingManager's LayoutItemContainerStyleSelector styles for each pane. Its DataContext is itself,
// so a style binds its Title, ContentId, IsSelected, IsActive and Visibility to Model, the pane's view
// model; the manager shows the pane's tab by them.
using System.Windows;

namespace AvalonDock.Controls
{
    public class LayoutItem : FrameworkElement
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(LayoutItem));

        public static readonly DependencyProperty ContentIdProperty = DependencyProperty.Register(
            "ContentId", typeof(string), typeof(LayoutItem));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(LayoutItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(LayoutItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsActiveChanged));

        internal LayoutItem(object model)
        {
            Model = model;
            DataContext = this;
        }

        /// <summary>The content of the pane: its view model.</summary>
        public object Model { get; private set; }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string ContentId
        {
            get { return (string)GetValue(ContentIdProperty); }
            set { SetValue(ContentIdProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>An active pane is the selected one of its place.</summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void IsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                ((LayoutItem)d).IsSelected = true;
        }
    }
}
