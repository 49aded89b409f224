// Stands in for the WPF property grid library's attributes (namespace
// System.Windows.Controls.WpfPropertyGrid): they mark the order, category order, formula
// visibility and custom editor of the properties that the PropertyGrid shows.
using System;

namespace System.Windows.Controls.WpfPropertyGrid
{
    /// <summary>Position of a property within its category; lower comes first.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; private set; }
    }

    /// <summary>Position of a category within the grid; lower comes first.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
    public class CategoryOrderAttribute : Attribute
    {
        public CategoryOrderAttribute(string category, int order)
        {
            Category = category;
            Order = order;
        }

        public string Category { get; private set; }

        public int Order { get; private set; }

        public override object TypeId
        {
            get { return this; }
        }
    }

    /// <summary>Whether a property is offered to formulas.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class VisibleInFormulaAttribute : Attribute
    {
        /// <summary>The bare attribute marks the property as visible.</summary>
        public VisibleInFormulaAttribute()
            : this(true)
        {
        }

        public VisibleInFormulaAttribute(bool visibleInFormula)
        {
            VisibleInFormula = visibleInFormula;
        }

        public bool VisibleInFormula { get; private set; }
    }

    /// <summary>Whether a property is one that users change often.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class FrequentlyModifiedAttribute : Attribute
    {
        public FrequentlyModifiedAttribute(bool frequentlyModified)
        {
            FrequentlyModified = frequentlyModified;
        }

        public bool FrequentlyModified { get; private set; }
    }

    /// <summary>
    /// Names the PropertyEditor type ("Namespace.Type, Assembly") that edits a property; the grid
    /// creates it with Params as the constructor arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class PropertyEditorAttribute : Attribute
    {
        public PropertyEditorAttribute(string editorType)
        {
            EditorType = editorType;
        }

        public string EditorType { get; private set; }

        public object[] Params { get; set; }
    }
}
