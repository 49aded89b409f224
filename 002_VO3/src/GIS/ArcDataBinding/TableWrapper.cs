using System;
using System.Collections.Generic;
using System.ComponentModel;
using ESRI.ArcGIS.Geodatabase;
using GIS.BusinessObjects;

namespace VO3.GIS.ArcDataBinding
{
    /// <summary>
    /// A layer's features as a bindable list for a DataGridView: each row is the IFeature itself
    /// (DataTableViewer reads it back through DataBoundItem) and each column a non-geometry field.
    /// </summary>
    public class TableWrapper : BindingList<IFeature>, ITypedList
    {
        private readonly ITable _table;
        private readonly PropertyDescriptorCollection _properties;

        /// <summary>
        /// With no features given, all features of the layer are listed.
        /// </summary>
        public TableWrapper(ITable table, IEnumerable<IFeature> features = null)
        {
            _table = table;
            var props = new List<PropertyDescriptor>();
            for (int i = 0; i < table.Fields.FieldCount; i++)
            {
                IField field = table.Fields.get_Field(i);
                if (field.Type != esriFieldType.esriFieldTypeGeometry)
                {
                    props.Add(new FieldPropertyDescriptor(field.Name, field.Editable && field.Type != esriFieldType.esriFieldTypeOID));
                }
            }
            _properties = new PropertyDescriptorCollection(props.ToArray(), true);

            features = features ?? GISFunctions.GetFeatures(table as ESRI.ArcGIS.Carto.IFeatureLayer, String.Empty, false);
            foreach (IFeature feature in features)
            {
                Add(feature);
            }
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return _properties;
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return _table.OIDFieldName;
        }

        /// <summary>
        /// One field of a row; a changed value is stored on the row at once.
        /// </summary>
        private class FieldPropertyDescriptor : PropertyDescriptor
        {
            private readonly bool _editable;

            public FieldPropertyDescriptor(string name, bool editable) : base(name, null)
            {
                _editable = editable;
            }

            public override object GetValue(object component)
            {
                IRow row = (IRow)component;
                object value = row.get_Value(row.Fields.FindField(Name));
                return value is DBNull ? null : value;
            }

            public override void SetValue(object component, object value)
            {
                IRow row = (IRow)component;
                row.set_Value(row.Fields.FindField(Name), value);
                row.Store();
            }

            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }
            public override Type ComponentType { get { return typeof(IFeature); } }
            public override bool IsReadOnly { get { return !_editable; } }
            public override Type PropertyType { get { return typeof(object); } }
        }
    }
}
