using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using ThirdParty.Logger;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Markup;
using VALRENO.Common.Properties;

namespace VALRENO.Common
{
    /// <summary>
    /// CollectionChanged that allows updates to contents on main thread.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class MTObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>Occurs when an item is added, changed, moved, or removed.</summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Notifies observers that a change has occurred to the underlying collection.
        /// If a subscriber belongs to another dispatcher, the notification is marshalled
        /// to that dispatcher.
        /// </summary>
        /// <param name="e">Details of the change.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The handler list is copied once so the check and every call below use the same set
            // of subscribers, even if one unsubscribes meanwhile.
            var eh = CollectionChanged;
            if (eh != null)
            {
                // Only the first subscriber whose target is a DispatcherObject decides the thread.
                // Subscribers without such a target never influence the choice, and a later
                // subscriber's own dispatcher is not consulted.
                var dispatcher = (from nh in eh.GetInvocationList().Cast<NotifyCollectionChangedEventHandler>()
                                  select new { nh, dpo = nh.Target as DispatcherObject }
                                   into tmp
                                      where tmp.dpo != null
                                      select tmp.dpo.Dispatcher).FirstOrDefault();

                // A null dispatcher means no subscriber has thread affinity, so the handlers run
                // on the calling thread.
                if (dispatcher != null && !dispatcher.CheckAccess())
                {
                    // Invoke blocks the caller until the handlers have run on the dispatcher
                    // thread at DataBind priority. The recursive call reads the subscribers again
                    // on that thread.
                    dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() => OnCollectionChanged(e)));
                }
                else
                {
                    // Handlers are called one by one with this collection as sender.
                    foreach (NotifyCollectionChangedEventHandler nh in eh.GetInvocationList())
                        nh.Invoke(this, e);
                }
            }
        }
    }

    /// <summary>
    /// Provides a static cache of brushes
    /// </summary>
    public static class StaticColorBrush
    {
        /// <summary>
        /// Caches the generated colors
        /// </summary>
        private static Dictionary<System.Windows.Media.Color, System.Windows.Media.SolidColorBrush> _labelColorBrushes;

        /// <summary>
        /// Gets a brush for the specified color
        /// </summary>
        /// <param name="color">The color to get the brush for</param>
        /// <returns></returns>
        public static System.Windows.Media.SolidColorBrush GetColorBrush(System.Windows.Media.Color? color)
        {
            System.Windows.Media.SolidColorBrush returnValue = null;

            // Ensure initialized
            if (_labelColorBrushes == null)
            {
                // The cache is created on the first call and lives for the rest of the process.
                _labelColorBrushes = new Dictionary<System.Windows.Media.Color, System.Windows.Media.SolidColorBrush>();
            }

            // A null colour yields a null brush and adds nothing to the cache.
            if (color.HasValue)
            {
                // Ensure brush has been cached
                if (!_labelColorBrushes.ContainsKey(color.Value))
                {
                    returnValue = new System.Windows.Media.SolidColorBrush(color.Value);
                    // Every cached brush has 0.75 opacity, so a colour always maps to the same
                    // semi-transparent brush.
                    returnValue.Opacity = 0.75;

                    _labelColorBrushes.Add(color.Value, returnValue);
                    // Freezing makes the shared brush immutable and usable from any thread.
                    // Changing it later throws InvalidOperationException.
                    returnValue.Freeze();
                }
                else
                {
                    // Every caller asking for this colour gets the same instance.
                    returnValue = _labelColorBrushes[color.Value];
                }
            }

            return returnValue;
        }
    }

    /// <summary>
    /// Provides a common view model for TreeViewItems.
    /// </summary>
    public class TreeViewItemViewModel : DependencyObject, INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Initializes new view model
        /// </summary>
        /// <param name="parent">Parent view model</param>
        /// <param name="lazyLoadChildren">Enable loading of child items</param>
        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
        {
            _parent = parent;
            _children = new ObservableCollection<TreeViewItemViewModel>();

            // The placeholder child gives the node an expander before any real children exist. It
            // is swapped for real children on the first IsExpanded set.
            if (lazyLoadChildren)
                _children.Add(DummyChild);
        }

        /// <summary>
        /// This constructor is used only for the shared placeholder, which has no parent and a null
        /// Children collection.
        /// </summary>
        private TreeViewItemViewModel()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Children collection
        /// </summary>
        public ObservableCollection<TreeViewItemViewModel> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Indicates whether child items can be loaded
        /// </summary>
        public bool HasDummyChild
        {
            // The placeholder is recognised by reference, and only in the first slot.
            get { return this.Children.Count > 0 && this.Children[0] == DummyChild; }
        }

        /// <summary>
        /// Flags view model as expanded
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // Notification is raised only on a real change, but the parent walk and lazy load
                // below run on every set.
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (_isExpanded && _parent != null)
                    _parent.IsExpanded = true;

                // Lazy load the child items, if necessary.
                if (this.HasDummyChild)
                {
                    // The placeholder is removed before LoadChildren runs. If LoadChildren adds
                    // nothing, the node is left childless and is not loaded again.
                    this.Children.Clear();
                    this.LoadChildren();
                }
            }
        }

        /// <summary>
        /// Flags view model as selected
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Flags view model as checked
        /// </summary>
        public virtual bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // This setter is typically used be the databound TreeView visual
                // as the visuals is notifying the view model of a change.
                if (value != _isChecked)
                {
                    // The field is updated before SelectAllChild so overrides see the new state.
                    // The notification comes after the children have been updated.
                    _isChecked = value;

                    SelectAllChild();

                    this.OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Flag view model as checked, without change event handler.
        /// </summary>
        public virtual bool IsCheckedUnlinked
        {
            get { return _isChecked; }
            set
            {
                // This setter is typically used be the databound TreeView visual
                // as the visuals is notifying the view model of a change.
                if (value != _isChecked)
                {
                    // This shares the IsChecked field but skips SelectAllChild, so no cascade to
                    // child nodes happens.
                    _isChecked = value;

                    // The notification is for "IsChecked", so bindings on IsChecked refresh.
                    this.OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Accesses parent view model
        /// </summary>
        public TreeViewItemViewModel Parent
        {
            get { return _parent; }
            // Reassigning Parent does not move the node between any Children collections.
            set { _parent = value; }
        }

        /// <summary>
        /// True if has children
        /// </summary>
        public bool HasChild
        {
            // The placeholder counts, so an unexpanded lazy node reports true.
            get { return _children.Count > 0; }
        }

        #endregion

        #region Data

        private readonly ObservableCollection<TreeViewItemViewModel> _children;
        private TreeViewItemViewModel _parent;
        private bool _isExpanded;
        private bool _isSelected;
        private bool _isChecked;

        #endregion

        /// <summary>
        /// A single placeholder instance is shared by every node in every tree.
        /// </summary>
        private static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();

        #region Presentation Members

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Notifies of property change
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Loads child items
        /// </summary>
        protected virtual void LoadChildren()
        {
            // No children for this node
        }

        /// <summary>
        /// Check all child items
        /// </summary>
        protected virtual void SelectAllChild()
        {
            
        }

        /// <summary>
        /// Notify a PropertyChanged event occurred.
        /// </summary>
        /// <param name="propertyName">Name of property</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Provide validation methods for UI elements.
    /// </summary>
    public static class Validator
    {
        /// <summary>
        /// Validate binding rules for all child elements.
        /// </summary>
        /// <param name="parent">Root element</param>
        /// <returns>True if all child elements are valid</returns>
        public static bool BindingRulesValid(DependencyObject parent)
        {
            var returnValue = true;
            try
            {
                // Only locally set values are enumerated. A binding is stored as a local value, so
                // bound properties are included.
                var localEnum = parent.GetLocalValueEnumerator();
                while (localEnum.MoveNext())
                {
                    var current = localEnum.Current;

                    if (BindingOperations.IsDataBound(parent, current.Property))
                    {
                        var binding = BindingOperations.GetBinding(parent, current.Property);
                        if (binding != null)
                            foreach (var rule in binding.ValidationRules)
                            {
                                // Rules are run against the current target value with a null
                                // culture, whether or not the user edited the field.
                                var result = rule.Validate(parent.GetValue(current.Property), null);

                                if (!result.IsValid)
                                {
                                    // Marking the expression invalid sets Validation.HasError and
                                    // shows the error template on that element.
                                    var error = new ValidationError(rule,
                                        BindingOperations.GetBindingExpression(parent, current.Property), result.ErrorContent, null);
                                    var bindExp = BindingOperations.GetBindingExpression(parent, current.Property);
                                    Validation.MarkInvalid(bindExp, error);
                                    // The loop keeps going after a failure, so every failing rule
                                    // and property gets marked, not just the first.
                                    returnValue = false;
                                }
                            }
                    }
                }

                // Only elements present in the visual tree are reached by this recursion.
                for (var i = 0; i != VisualTreeHelper.GetChildrenCount(parent); ++i)
                    if (BindingRulesValid(VisualTreeHelper.GetChild(parent, i)) == false)
                        returnValue = false;
            }
            catch(Exception ex)
            {
                // An exception stops the walk and returns the result so far. That result is true
                // unless a failure was already found.
                Logger.Log.Debug(ex);
            }
            
            return returnValue;
        }

        /// <summary>
        /// Validate the validity of control elements.
        /// </summary>
        /// <param name="obj">Root element</param>
        /// <returns>True if all child element are valid.</returns>
        public static bool ControlValid(DependencyObject obj)
        {
            bool retValue = true;

            try
            {
                // The dependency object is valid if it has no errors and all
                // of its children (that are dependency objects) are error-free.
                retValue = (!Validation.GetHasError(obj) &&
                LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All
                (child => ControlValid(child)));
            }
            catch (Exception ex)
            {
                // An exception leaves retValue at true.
                Logger.Log.Debug(ex);
            }

            return retValue;
        }

        /// <summary>
        /// Validate all elements recursively.
        /// </summary>
        /// <param name="obj">Root element to validate.</param>
        /// <returns>True if all child element are valid.</returns>
        public static bool Validate(DependencyObject obj)
        {
            // When ControlValid fails, BindingRulesValid is not run, so no further fields get
            // marked.
            return ControlValid(obj) && BindingRulesValid(obj);
        }
    }

    /// <summary>
    /// Base class for all ViewModel classes displayed by TreeViewItems.  
    /// This acts as an adapter between a raw data object and a TreeViewItem.
    /// </summary>
    public abstract class ViewModelBase : DependencyObject, IDataErrorInfo, INotifyPropertyChanged, IDisposable
    {
        #region Constructor
        protected ViewModelBase()
        {}
        #endregion

        #region DisplayName

        /// <summary>
        /// Returns the user-friendly name of this object. 
        /// Child classes can set this property to a new value, 
        /// or override it to determine the value on-demand.
        /// </summary>
        public virtual string DisplayName { get; protected set; }
        #endregion

        #region Debugging Aides

        /// <summary>
        /// Warns the developer if this object does not have
        /// a public property with the specified name. This 
        /// method does not exist in a Release build.
        /// </summary>
        [Conditional("DEBUG")] 
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                // With ThrowOnInvalidPropertyName false, a wrong name is ignored. Calls to this
                // method are removed entirely from builds without DEBUG.
                string msg = "Invalid property name: " + propertyName;

                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        /// <summary>
        /// Returns whether an exception is thrown when an invalid property name
        /// is passed to the VerifyPropertyName method.
        /// The default value is false, but subclasses used by unit tests might 
        /// override this property's getter to return true.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        /// <summary>
        /// Property changed event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        /// <param name="propertyName">The changed property's name.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                this.PropertyChanged(this, e);
            }
        }
        #endregion // Debugging Aides

        #region IDisposable Members

        /// <summary>
        /// Invoked when this object is being removed from the application
        /// and will be subject to garbage collection.
        /// </summary>
        public void Dispose()
        {
            // Each call runs OnDispose again; nothing records an earlier disposal.
            this.OnDispose();
        }

        /// <summary>
        /// Child classes can override this method to perform 
        /// clean-up logic, such as removing event handlers.
        /// </summary>
        protected virtual void OnDispose()
        {
        }
        #endregion // IDisposable Members
        #region  IDataErrorInfo Members
        /// <summary>
        /// Error string for this view model
        /// </summary>
        [Browsable(false)]
        public string Error
        {
            // The object-level error is read through the indexer with a null name, so overrides
            // must accept null.
            get { return this[null]; }
        }

        /// <summary>
        /// Get all error messages.
        /// </summary>
        /// <returns>An array containing error messages</returns>
        public string[] GetErrors()
        {
            // Messages are separated by CR and/or LF, so "a\r\nb" gives ["a", "b"] and an empty
            // Error gives an empty array. A null Error would throw here.
            return Error.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Enables client to query validity of specified property.
        /// </summary>
        [Browsable(false)]
        public virtual string this[string columnName]
        {
            // The base reports no error for any property.
            get { return string.Empty; }
        }

        #endregion
    }
}
