// Stands in for the WPF property grid library's grid entries: a category and the properties of
// the selected objects that it groups, and the value of one property.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace System.Windows.Controls.WpfPropertyGrid
{
    public abstract class GridEntry : INotifyPropertyChanged
    {
        private bool _isBrowsable = true;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The property or category name.</summary>
        public string Name { get; protected set; }

        public string DisplayName { get; protected set; }

        /// <summary>False hides the entry.</summary>
        public bool IsBrowsable
        {
            get { return _isBrowsable; }
            set
            {
                _isBrowsable = value;
                OnPropertyChanged("IsBrowsable");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class CategoryItem : GridEntry
    {
        private bool _isExpanded = true;

        public CategoryItem(string name, int order)
        {
            Name = name;
            DisplayName = name;
            Order = order;
            Properties = new ObservableCollection<PropertyItem>();
        }

        public int Order { get; private set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public ObservableCollection<PropertyItem> Properties { get; private set; }
    }

    /// <summary>One property of the selected object, or of all the selected objects together.</summary>
    public class PropertyItem : GridEntry
    {
        private readonly PropertyDescriptor _descriptor;

        public PropertyItem(object component, PropertyDescriptor descriptor, bool isReadOnly)
        {
            _descriptor = descriptor;
            Component = component;
            Name = descriptor.Name;
            DisplayName = descriptor.DisplayName;
            ToolTip = descriptor.Description;
            IsReadOnly = isReadOnly;
            var order = descriptor.Attributes.OfType<PropertyOrderAttribute>().FirstOrDefault();
            Order = order == null ? int.MaxValue : order.Order;
            var editor = descriptor.Attributes.OfType<PropertyEditorAttribute>().FirstOrDefault();
            if (editor != null)
                Editor = CreateEditor(editor);
            Value = new PropertyItemValue(this);
        }

        /// <summary>The selected object, or the array of selected objects.</summary>
        public object Component { get; private set; }

        public Type PropertyType
        {
            get { return _descriptor.PropertyType; }
        }

        public string ToolTip { get; private set; }

        public bool IsReadOnly { get; private set; }

        public int Order { get; private set; }

        /// <summary>The editor named by the property's PropertyEditorAttribute, or null.</summary>
        public PropertyEditor Editor { get; private set; }

        public PropertyItemValue Value { get; private set; }

        internal PropertyDescriptor Descriptor
        {
            get { return _descriptor; }
        }

        /// <summary>The selected objects, one or many.</summary>
        internal IEnumerable<object> Components
        {
            get
            {
                var array = Component as Array;
                return array != null ? array.Cast<object>() : new[] { Component };
            }
        }

        private static PropertyEditor CreateEditor(PropertyEditorAttribute attribute)
        {
            Type type = Type.GetType(attribute.EditorType);
            if (type == null)
            {
                // The attribute names "Namespace.Type, Assembly"; look the type up by its full
                // name among the loaded assemblies when the assembly name does not match.
                string fullName = attribute.EditorType.Split(',')[0].Trim();
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
            }
            if (type == null)
                return null;
            return (PropertyEditor)Activator.CreateInstance(type, attribute.Params ?? new object[0]);
        }
    }

    /// <summary>
    /// The value of a PropertyItem: read from the selected object (empty when several selected
    /// objects differ) and written to every selected object.
    /// </summary>
    public class PropertyItemValue : INotifyPropertyChanged
    {
        public PropertyItemValue(PropertyItem parentProperty)
        {
            ParentProperty = parentProperty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PropertyItem ParentProperty { get; private set; }

        public object Value
        {
            get
            {
                var values = ParentProperty.Components.Select(c => ParentProperty.Descriptor.GetValue(c)).Distinct().ToList();
                return values.Count == 1 ? values[0] : null;
            }
            set
            {
                object converted = value;
                if (value is string && ParentProperty.PropertyType != typeof(string) && ParentProperty.PropertyType != typeof(object))
                    converted = ParentProperty.Descriptor.Converter.ConvertFromString((string)value);
                foreach (var component in ParentProperty.Components)
                    ParentProperty.Descriptor.SetValue(component, converted);
                Refresh();
            }
        }

        /// <summary>The value as text; text written here is converted to the property's type.</summary>
        public string StringValue
        {
            get
            {
                object value = Value;
                return value == null ? string.Empty : ParentProperty.Descriptor.Converter.ConvertToString(value);
            }
            set { Value = value; }
        }

        /// <summary>Tells bindings that the value has changed.</summary>
        public void Refresh()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Value"));
                PropertyChanged(this, new PropertyChangedEventArgs("StringValue"));
            }
        }
    }
}
