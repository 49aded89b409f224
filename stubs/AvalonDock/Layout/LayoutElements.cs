// Stands in for AvalonDock's layout model (namespace AvalonDock.Layout): the root with its four
// anchor sides, the document pane and the anchorable panes, and the documents and anchorables
// (tool panes) they hold. The DockingManager shows this model.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace AvalonDock.Layout
{
    public interface ILayoutElement
    {
        ILayoutContainer Parent { get; }
    }

    public interface ILayoutContainer : ILayoutElement
    {
        IEnumerable<ILayoutElement> Children { get; }
    }

    public abstract class LayoutElement : ILayoutElement
    {
        public ILayoutContainer Parent { get; internal set; }

        /// <summary>Raised on the root when anything below it is added, removed or changed.</summary>
        internal void NotifyChanged()
        {
            ILayoutElement element = this;
            while (element.Parent != null)
                element = element.Parent;
            var root = element as LayoutRoot;
            if (root != null)
                root.RaiseUpdated();
        }
    }

    /// <summary>A layout element holding children of type T.</summary>
    public abstract class LayoutGroup<T> : LayoutElement, ILayoutContainer where T : LayoutElement
    {
        protected LayoutGroup()
        {
            Children = new ObservableCollection<T>();
            Children.CollectionChanged += Children_CollectionChanged;
        }

        public ObservableCollection<T> Children { get; private set; }

        IEnumerable<ILayoutElement> ILayoutContainer.Children
        {
            get { return Children.Cast<ILayoutElement>(); }
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (T child in e.OldItems)
                    if (child.Parent == this)
                        child.Parent = null;
            if (e.NewItems != null)
                foreach (T child in e.NewItems)
                {
                    // A child lives in one container: moving it here takes it out of the old one.
                    var oldParent = child.Parent as LayoutGroup<T>;
                    if (oldParent != null && oldParent != this)
                        oldParent.Children.Remove(child);
                    child.Parent = this;
                }
            NotifyChanged();
        }
    }

    /// <summary>A document or anchorable: the content it shows, with its title and id.</summary>
    public abstract class LayoutContent : LayoutElement
    {
        public object Content { get; set; }

        public string Title { get; set; }

        /// <summary>The key under which the layout serializer stores this content's place.</summary>
        public string ContentId { get; set; }
    }

    public class LayoutDocument : LayoutContent
    {
    }

    /// <summary>A tool pane, docked at a side or in an anchorable pane.</summary>
    public class LayoutAnchorable : LayoutContent
    {
        public LayoutAnchorable()
        {
            AutoHideWidth = 200;
            AutoHideHeight = 200;
        }

        public double AutoHideWidth { get; set; }

        public double AutoHideHeight { get; set; }

        public bool IsAutoHidden { get; private set; }

        /// <summary>Switches the pane between auto-hidden and docked, at the given size.</summary>
        public void ToggleAutoHide(GridLength size)
        {
            IsAutoHidden = !IsAutoHidden;
            if (size.IsAbsolute)
            {
                AutoHideWidth = size.Value;
                AutoHideHeight = size.Value;
            }
            NotifyChanged();
        }
    }

    public class LayoutAnchorGroup : LayoutGroup<LayoutAnchorable>
    {
    }

    public class LayoutAnchorSide : LayoutGroup<LayoutAnchorGroup>
    {
        public LayoutAnchorSide()
        {
            Children.Add(new LayoutAnchorGroup());
        }
    }

    public class LayoutAnchorablePane : LayoutGroup<LayoutAnchorable>
    {
        public string Name { get; set; }
    }

    public class LayoutDocumentPane : LayoutGroup<LayoutDocument>
    {
    }

    public abstract class LayoutFloatingWindow : LayoutElement, ILayoutContainer
    {
        public IEnumerable<ILayoutElement> Children
        {
            get { return Enumerable.Empty<ILayoutElement>(); }
        }
    }

    /// <summary>The whole layout: the four sides, the document pane and the bottom anchorable pane.</summary>
    public class LayoutRoot : LayoutElement, ILayoutContainer
    {
        public LayoutRoot()
        {
            LeftSide = Own(new LayoutAnchorSide());
            RightSide = Own(new LayoutAnchorSide());
            TopSide = Own(new LayoutAnchorSide());
            BottomSide = Own(new LayoutAnchorSide());
            DocumentPane = Own(new LayoutDocumentPane());
            AnchorablePane = Own(new LayoutAnchorablePane());
        }

        /// <summary>Raised when anything in the layout changes.</summary>
        public event EventHandler Updated;

        public LayoutAnchorSide LeftSide { get; private set; }

        public LayoutAnchorSide RightSide { get; private set; }

        public LayoutAnchorSide TopSide { get; private set; }

        public LayoutAnchorSide BottomSide { get; private set; }

        public LayoutDocumentPane DocumentPane { get; private set; }

        /// <summary>The pane that anchorables go to when nothing places them elsewhere.</summary>
        public LayoutAnchorablePane AnchorablePane { get; private set; }

        public IEnumerable<ILayoutElement> Children
        {
            get { return new ILayoutElement[] { LeftSide, RightSide, TopSide, BottomSide, DocumentPane, AnchorablePane }; }
        }

        private T Own<T>(T element) where T : LayoutElement
        {
            element.Parent = this;
            return element;
        }

        internal void RaiseUpdated()
        {
            if (Updated != null)
                Updated(this, EventArgs.Empty);
        }
    }

    public static class LayoutElementExtensions
    {
        /// <summary>The nearest container of type T above the element, or null.</summary>
        public static T FindParent<T>(this ILayoutElement element) where T : class
        {
            ILayoutContainer parent = element.Parent;
            while (parent != null && !(parent is T))
                parent = parent.Parent;
            return parent as T;
        }

        /// <summary>Every element below the given one, depth first.</summary>
        public static IEnumerable<ILayoutElement> Descendents(this ILayoutElement element)
        {
            var container = element as ILayoutContainer;
            if (container == null)
                yield break;
            foreach (var child in container.Children)
            {
                yield return child;
                foreach (var descendent in child.Descendents())
                    yield return descendent;
            }
        }
    }

    /// <summary>Lets the application place new anchorables and documents; false leaves it to the manager.</summary>
    public interface ILayoutUpdateStrategy
    {
        bool BeforeInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableToShow, ILayoutContainer destinationContainer);

        void AfterInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableShown);

        bool BeforeInsertDocument(LayoutRoot layout, LayoutDocument anchorableToShow, ILayoutContainer destinationContainer);

        void AfterInsertDocument(LayoutRoot layout, LayoutDocument anchorableShown);
    }
}
