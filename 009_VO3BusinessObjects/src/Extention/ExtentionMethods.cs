/*
 * Builds WPF data-grid columns and property lists from reflection metadata on business types.
 * Property attributes drive the result: display names and units become headers, descriptions
 * become header tooltips, order attributes sort columns, and browsable, read-only, combo-box,
 * string-format and number-range attributes pick each column's kind, editability, format and
 * validation. GetBrowsableProperties supplies the editable-property filter that
 * GetCommonProperties intersects across types and that GetContainedPropertyPath uses to walk into
 * nested VALRENOObject properties. The name and description lookups log any exception and return
 * what they had so far, and the shared cell editing style is built once, on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRENO;
using VALRENO.Common.Metadata;
using ThirdParty.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.CustomEditors;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Controls.WpfPropertyGrid.Metadata;
using VALRENO.Common.Converters;
using VALRENO.Common.Validators;
using System.Collections;
using System.Collections.ObjectModel;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;

namespace VO3.BusinessObjects.Extention
{
    public static class ExtentionMethods
    {
        /// <summary>
        /// Cache behind CellEditStyle; once built, the same Style instance is handed to every text
        /// column of every grid.
        /// </summary>
        public static Style _cellEditStyle = null;
        /// <summary>
        /// One converter instance, shared by the tooltip binding inside CellEditStyle.
        /// </summary>
        public static ValidationErrorsConverter _validationErrorsConverter = new ValidationErrorsConverter();
        public static Style CellEditStyle
        {
            get
            {
                // Built on first read only. The style removes the text box's border and padding so
                // the editor fits the cell. While Validation.HasError is true, the tooltip is
                // bound to the box's own Validation.Errors, which the converter turns into text.
                if (_cellEditStyle == null)
                {
                    _cellEditStyle = new Style(typeof(TextBox));
                    _cellEditStyle.Setters.Add(new Setter() { Property = Control.BorderThicknessProperty, Value = new Thickness(0) });
                    _cellEditStyle.Setters.Add(new Setter() { Property = Control.PaddingProperty, Value = new Thickness(0) });

                    Binding binding = new Binding();
                    // The attached-property path is in parentheses and is resolved against the
                    // text box itself through RelativeSource.Self.
                    binding.Path = new System.Windows.PropertyPath("(Validation.Errors)");
                    binding.RelativeSource = RelativeSource.Self;
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    binding.Mode = BindingMode.OneWay;
                    binding.NotifyOnValidationError = true;
                    binding.ValidatesOnExceptions = true;
                    binding.Converter = _validationErrorsConverter;

                    Trigger errorTrigger = new Trigger() { Property = Validation.HasErrorProperty, Value = true };
                    errorTrigger.Setters.Add(new Setter() { Property = TextBox.ToolTipProperty, Value = binding });

                    _cellEditStyle.Triggers.Add(errorTrigger);
                }
                return _cellEditStyle;
            }
        }

        /// <summary>
        /// Treats two properties as equal when their name and property type match, even if they are
        /// declared on unrelated types; GetCommonProperties relies on this to intersect properties
        /// across types. Hashing by name alone stays consistent with Equals, because equal
        /// properties always share a name.
        /// </summary>
        private class ComparePropertyInfo : IEqualityComparer<PropertyInfo>
        {
            public bool Equals(PropertyInfo x, PropertyInfo y)
            {
                return x.Name == y.Name && x.PropertyType == y.PropertyType;
            }

            public int GetHashCode(PropertyInfo property)
            {
                return property.Name.GetHashCode();
            }
        }

        private static BrowsableAttribute _browsableAttribute = new BrowsableAttribute(true);
        private static ReadOnlyAttribute _isReadOnlyattribute = new ReadOnlyAttribute(false);
        private static PropertyOrderAttribute _propertyOrderAttribute = new PropertyOrderAttribute(int.MaxValue);

        /// <summary>
        /// Header text is the DisplayName, or empty without one, followed by units in brackets when
        /// a PropertyUnitsAttribute is present. The Imperial string is used only when an active
        /// scenario exists and is imperial; otherwise Metric is used. For DisplayName "Length" and
        /// metric units "m" the result is "Length [m]", and an empty unit string adds nothing.
        /// </summary>
        public static string GetName(PropertyInfo prop)
        {
            Attribute[] atts;
            string name = string.Empty;
            try
            {
                atts = prop.GetCustomAttributes(typeof(DisplayNameAttribute), false) as Attribute[];
                name = atts.Length == 0 ? string.Empty : (atts[0] as DisplayNameAttribute).DisplayName;

                atts = prop.GetCustomAttributes(typeof(PropertyUnitsAttribute), false) as Attribute[];
                if (atts.Length > 0)
                {
                    string units = Scenario.ActiveScenario != null && Scenario.ActiveScenario.IsImperial ? (atts[0] as PropertyUnitsAttribute).Imperial : (atts[0] as PropertyUnitsAttribute).Metric;
                    name += string.IsNullOrEmpty(units) ? string.Empty : " [" + units + "]";
                }
            }
            catch (Exception err)
            {
                ThirdParty.Logger.Logger.Log.Debug(err);
            }

            return name;
        }

        public static string GetName(this object obj)
        {
            string name = string.Empty;
            try
            {
                name = GetName(obj.GetType());
            }
            catch (Exception err)
            {
                ThirdParty.Logger.Logger.Log.Debug(err);
            }
            return name;
        }

        /// <summary>
        /// Uses the type's DisplayName and falls back to the plain type name, not to empty as the
        /// PropertyInfo overload does. Only attributes declared on the type itself are read, not
        /// inherited ones.
        /// </summary>
        public static string GetName(this Type type)
        {
            string name = string.Empty;
            try
            {
                Attribute[] atts = type.GetCustomAttributes(typeof(DisplayNameAttribute), false) as Attribute[];
                name = atts.Length == 0 ? type.Name : (atts[0] as DisplayNameAttribute).DisplayName;
            }
            catch (Exception err)
            {
                ThirdParty.Logger.Logger.Log.Debug(err);
            }
            return name;
        }

        /// <summary>
        /// Returns the DescriptionAttribute text, or empty when there is none; SetupDataGridColumns
        /// turns it into a header tooltip.
        /// </summary>
        public static string GetDescription(PropertyInfo prop)
        {
            string description = string.Empty;
            try
            {
                Attribute[] atts = (Attribute[])prop.GetCustomAttributes(typeof(DescriptionAttribute), false);
                description = atts.Length == 0 ? string.Empty : (atts[0] as DescriptionAttribute).Description;
            }
            catch (Exception err)
            {
                ThirdParty.Logger.Logger.Log.Debug(err);
            }
            return description;
        }

        /// <summary>
        /// A style is returned even for an empty description, just without a trigger, so callers
        /// can assign it unconditionally. With text, the header shows it as a tooltip while the
        /// mouse is over it.
        /// </summary>
        public static Style GetDescriptionToolTipStyle(string description)
        {
            Style headerToolTipStyle = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            Trigger headerToolTipTrigger = new Trigger();
            Setter headerToolTipSetter = new Setter();

            if (!string.IsNullOrEmpty(description))
            {
                headerToolTipTrigger.Property = System.Windows.Controls.Primitives.DataGridColumnHeader.IsMouseOverProperty;
                headerToolTipTrigger.Value = true;
                headerToolTipSetter.Property = System.Windows.Controls.Primitives.DataGridColumnHeader.ToolTipProperty;
                headerToolTipSetter.Value = description;
                headerToolTipTrigger.Setters.Add(headerToolTipSetter);
                headerToolTipStyle.Triggers.Add(headerToolTipTrigger);
            }

            return headerToolTipStyle;
        }
        /// <summary>
        /// Appends one column for each public instance property of type that is not marked
        /// non-browsable, and leaves any columns already in the grid in place. Columns are sorted
        /// by PropertyOrder, with unordered properties last; OrderBy is stable, so ties keep the
        /// order GetProperties returned.
        /// </summary>
        public static void SetupDataGridColumns(this VALRENODataGrid _datagrid, Type type, int? maxRows = null)
        {
            _datagrid.MaxRows = maxRows;
            DataGridColumn column;

            foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).OrderBy(p => (p.GetCustomAttributes(typeof(PropertyOrderAttribute), false).FirstOrDefault() as PropertyOrderAttribute) == null ? int.MaxValue : (p.GetCustomAttributes(typeof(PropertyOrderAttribute), false).FirstOrDefault() as PropertyOrderAttribute).Order))
            {
                Attribute att = (Attribute)prop.GetCustomAttributes(typeof(BrowsableAttribute), false).FirstOrDefault();
                if (att == null || (att as BrowsableAttribute).Browsable)
                {
                    att = (Attribute)prop.GetCustomAttributes(typeof(PropertyEditorAttribute), false).FirstOrDefault();
                    Binding cellBind = new Binding(prop.Name);
                    // Picks the column kind. A bool gives a check box. A ComboBoxEdit attribute
                    // gives a combo box whose items are the active scenario's GetPropertyValue
                    // result for DatasourceProperty, which is null without an active scenario or
                    // when that result is not IEnumerable. Anything else gives a text column with
                    // the shared CellEditStyle.
                    if (prop.PropertyType == typeof(bool))
                    {
                        column = new DataGridCheckBoxColumn() { Binding = cellBind };
                    }
                    else if (att != null && att is ComboBoxEditAttribute)
                    {
                        column = new DataGridComboBoxColumn()
                        {
                            SelectedItemBinding = cellBind,
                            ItemsSource = Scenario.ActiveScenario == null ? null : Scenario.ActiveScenario.GetPropertyValue((att as ComboBoxEditAttribute).DatasourceProperty) as IEnumerable
                        };
                    }
                    else
                    {
                        column = new DataGridTextColumn() { Binding = cellBind, EditingElementStyle = ExtentionMethods.CellEditStyle };
                    }
                    column.CanUserReorder = false;
                    column.Header = GetName(prop);
                    column.HeaderStyle = GetDescriptionToolTipStyle(GetDescription(prop));
                    att = (Attribute)prop.GetCustomAttributes(typeof(System.ComponentModel.ReadOnlyAttribute), false).FirstOrDefault();
                    if (att != null)
                    {
                        column.IsReadOnly = (att as System.ComponentModel.ReadOnlyAttribute).IsReadOnly;
                    }
                    // The global format from Settings applies unless the property's own
                    // StringFormatAttribute overrides it.
                    cellBind.StringFormat = Settings.Singleton.StringFormat;
                    att = (Attribute)prop.GetCustomAttributes(typeof(System.Windows.Controls.WpfPropertyGrid.Metadata.StringFormatAttribute), false).FirstOrDefault();
                    if (att != null)
                    {
                        cellBind.StringFormat = (att as System.Windows.Controls.WpfPropertyGrid.Metadata.StringFormatAttribute).Format;
                    }
                    if (!(column is DataGridComboBoxColumn))
                    {
                        // VALRENOObject-typed properties bind one way, so the text cell cannot write
                        // back to them. Combo box columns keep the binding's default mode.
                        cellBind.Mode = prop.CanWrite && !prop.PropertyType.IsSubclassOf(typeof(VALRENOObject)) ? BindingMode.TwoWay : BindingMode.OneWay;
                    }

                    // Set on every column kind: IDataErrorInfo errors from the bound item are
                    // reported, and a NumberRangeAttribute adds a range rule on its Minimum and
                    // Maximum.
                    cellBind.ValidatesOnDataErrors = true;
                    cellBind.NotifyOnValidationError = true;

                    att = (NumberRangeAttribute)prop.GetCustomAttributes(typeof(NumberRangeAttribute), false).FirstOrDefault();
                    if (att != null)
                    {
                        cellBind.ValidationRules.Add(new NumericRangeValidator((att as NumberRangeAttribute).Minimum, (att as NumberRangeAttribute).Maximum, true));
                    }

                    // The same binding is used to copy cells to the clipboard, so copied text
                    // follows the same path and StringFormat.
                    column.ClipboardContentBinding = cellBind;
                    _datagrid.Columns.Add(column);
                }
            }
            // The grid's MinWidth minus 30, floored at 0, is split evenly over all columns,
            // including any that existed before this call. For example, MinWidth 330 with 6
            // columns gives each column a MinWidth of 50. With no columns the loop body never
            // runs, so the division is never reached.
            foreach (DataGridColumn col in _datagrid.Columns)
            {
                col.MinWidth = Math.Max(0, _datagrid.MinWidth - 30) / _datagrid.Columns.Count;
            }
        }

        /// <summary>
        /// Lazily yields public properties in PropertyOrder order, with unordered ones last. A
        /// property is kept when it is browsable by default or by attribute, not read-only, not
        /// ComboBoxEdit, writable, not an enum, and either a string or a non-IEnumerable type.
        /// Strings are let through explicitly because string itself implements IEnumerable.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetBrowsableProperties(this Type type)
        {
            foreach (PropertyInfo property in type.GetProperties().OrderBy(item => ((item.GetCustomAttributes(typeof(PropertyOrderAttribute), false).FirstOrDefault() as PropertyOrderAttribute) ?? _propertyOrderAttribute).Order))
            {
                if (((property.GetCustomAttributes(typeof(BrowsableAttribute), false).FirstOrDefault() as BrowsableAttribute) ?? _browsableAttribute).Browsable &&
                    ((property.GetCustomAttributes(typeof(ReadOnlyAttribute), false).FirstOrDefault() as ReadOnlyAttribute) ?? new ReadOnlyAttribute(false)).IsReadOnly == false &&
                    (property.GetCustomAttributes(typeof(ComboBoxEditAttribute), false).FirstOrDefault() as ComboBoxEditAttribute) == null &&
                    property.CanWrite &&
                    !property.PropertyType.IsEnum &&
                    (property.PropertyType == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(property.PropertyType)))
                {
                    yield return property;
                }
            }
        }

        /// <summary>
        /// Returns the properties that every distinct type in types offers, matched by name and
        /// property type, in the first type's order. When types is empty the result is null, not an
        /// empty sequence. Both GetBrowsableProperties and Intersect are deferred, so the attribute
        /// checks run only when the result is enumerated.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetCommonProperties(this IEnumerable<Type> types)
        {
            IEnumerable<PropertyInfo> properties = null;
            IEqualityComparer<PropertyInfo> comparer = new ComparePropertyInfo();

            foreach (Type type in types.Distinct())
            {
                IEnumerable<PropertyInfo> typeProperties = type.GetBrowsableProperties();
                properties = (properties == null ? typeProperties : properties.Intersect(typeProperties, comparer));
            }

            return properties;
        }

        /// <summary>
        /// Only the eleven built-in numeric types count; nullable forms such as int?, and types
        /// such as char or bool, return false.
        /// </summary>
        public static bool IsNumber(this Type value)
        {
            return value == typeof(sbyte)
                || value == typeof(byte)
                || value == typeof(short)
                || value == typeof(ushort)
                || value == typeof(int)
                || value == typeof(uint)
                || value == typeof(long)
                 || value == typeof(ulong)
                || value == typeof(float)
                || value == typeof(double)
                || value == typeof(decimal);
        }

        /// <summary>
        /// Flattens VALRENOObject properties into dotted paths. Example: a Cost with browsable Amount
        /// gives "Cost.Amount". A type that contains itself recurses without end.
        /// </summary>
        public static IEnumerable<string> GetContainedPropertyPath(this PropertyInfo property, bool isNumericOnly = false)
        {
            // IsAssignableFrom also accepts VALRENOObject itself, unlike the IsSubclassOf test in
            // SetupDataGridColumns. Nested members come from GetBrowsableProperties, so only
            // editable leaves appear, and with isNumericOnly a nested object without numeric
            // leaves contributes no paths.
            if (typeof(VALRENOObject).IsAssignableFrom(property.PropertyType))
            {
                foreach (PropertyInfo p in property.PropertyType.GetBrowsableProperties())
                {
                    foreach (string s in p.GetContainedPropertyPath(isNumericOnly))
                    {
                        yield return (property.Name + '.' + s);
                    }
                }
            }
            else if (!isNumericOnly || property.PropertyType.IsNumber())
            {
                yield return property.Name;
            }
        }

        /// <summary>
        /// The vertices of a geometry as generic points, in order; a point gives one. Inverse of
        /// GISFunctions.CreateGeometryFromPointCollection.
        /// </summary>
        public static ObservableCollection<GenericPoint> CreatePointCollectionFromGeometry(this IGeometry geometry)
        {
            ObservableCollection<GenericPoint> points = new ObservableCollection<GenericPoint>();
            // A point is checked first, and a geometry that is neither a point nor a point
            // collection gives an empty collection. Each vertex is copied into a new GenericPoint
            // with its X, Y and Z.
            if (geometry is IPoint)
            {
                IPoint point = geometry as IPoint;
                points.Add(new GenericPoint { X = point.X, Y = point.Y, Z = point.Z });
            }
            else if (geometry is IPointCollection)
            {
                IPointCollection collection = geometry as IPointCollection;
                for (int i = 0; i < collection.PointCount; i++)
                {
                    IPoint point = collection.get_Point(i);
                    points.Add(new GenericPoint { X = point.X, Y = point.Y, Z = point.Z });
                }
            }
            return points;
        }
    }
}
