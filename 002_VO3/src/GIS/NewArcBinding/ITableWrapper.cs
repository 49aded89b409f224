/*
 * Exposes a geodatabase table to data binding as a list of row wrappers with dynamic columns. The
 * constructor picks the column set once, builds one shared PropertyDescriptorCollection and wraps
 * each feature with it. ITypedList hands that collection to bound controls, whose reads and writes
 * pass through IFeatureWrapperPropertyDescriptor into the IFeatureWrapper indexer and on to the
 * row, which is stored on every write.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using ESRI.ArcGIS.Geodatabase;
using GIS.BusinessObjects;
using ThirdParty.Controls;

namespace VO3.GIS.NewArcBinding
{
    class ITableWrapper : AdvancedList<IFeatureWrapper>, ITypedList
    {
        public ESRI.ArcGIS.Geodatabase.ITable _iTable;
        PropertyDescriptorCollection _propertyCollection;

        public ITableWrapper(
            ITable tableToWrap,
            IEnumerable<IFeature> features = null)
        {
            _iTable = tableToWrap;
            var props = new List<IFeatureWrapperPropertyDescriptor>();
            for (int i = 0; i < _iTable.Fields.FieldCount; i++)
            {
                // A field becomes a column unless it is TYPE at index 0, GEOMETRY at 1, GUID at 2
                // or OBJECTID at the last index; every field between index 2 and the last is kept.
                // For example, fields TYPE, GEOMETRY, GUID, NAME, AREA and OBJECTID give the
                // columns NAME and AREA.
                if (!((i == 0 && _iTable.Fields.Field[i].Name != "TYPE") ||
                      (i == 1 && _iTable.Fields.Field[i].Name != "GEOMETRY") ||
                      (i == 2 && _iTable.Fields.Field[i].Name != "GUID") ||
                      i == _iTable.Fields.FieldCount - 1 && _iTable.Fields.Field[i].Name != "OBJECTID" ||
                      (i > 2 && i != _iTable.Fields.FieldCount - 1)))
                {
                    continue;
                }
                props.Add(new IFeatureWrapperPropertyDescriptor(_iTable.Fields.Field[i].Name));
            }

            // true marks the collection read-only; all wrappers share this one instance.
            _propertyCollection = new PropertyDescriptorCollection(props.ToArray(), true);

            // When no features are passed in, they are loaded through GISFunctions.GetFeatures,
            // with the table cast with as to a feature layer.
            features = features ?? GISFunctions.GetFeatures(
                tableToWrap as ESRI.ArcGIS.Carto.IFeatureLayer,
                String.Empty, false);
            foreach (IFeature theFeature in features)
            {
                this.Add(new IFeatureWrapper(theFeature, _propertyCollection));
            }
        }
        #region ITypedList Members

        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Only the top-level list has properties; a non-empty accessor path, which is used for
            // nested lists, throws.
            if (listAccessors == null || listAccessors.Length == 0)
            {
                return this._propertyCollection;
            }
            else
            {
                throw new NotImplementedException("Relations not implemented");
            }
        }

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
        {
            // The list is named by the table's object ID field name.
            return _iTable.OIDFieldName;
        }

        #endregion
    }

    public class IFeatureWrapperPropertyDescriptor : PropertyDescriptor
    {
        public IFeatureWrapperPropertyDescriptor(string name) : base(name, null)
        {
        }

        #region PropertyDescriptor Abstract Members

        public override object GetValue(object component)
        {
            return ((IFeatureWrapper)component)[Name];
        }

        /// <summary>
        /// value must be a string or null; the cast throws for any other type.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            ((IFeatureWrapper)component)[Name] = (string)value;
        }

        public override void ResetValue(object component)
        {
            ((IFeatureWrapper)component)[Name] = null;
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override bool ShouldSerializeValue(object component)
        {
            // A property is serialized only while its field holds a non-null value.
            return ((IFeatureWrapper)component)[Name] != null;
        }

        #endregion

        #region PropertyDescriptor Overriden Members

        /// <summary>
        /// Every column is typed as object, so binding sees no field types.
        /// </summary>
        public override Type PropertyType
        {
            get { return typeof(object); }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type ComponentType
        {
            get { return typeof(IFeatureWrapper); }
        }

        #endregion
    }

    public class IFeatureWrapper : CustomTypeDescriptor
    {
        private IRow _row;
        private PropertyDescriptorCollection _propertyCollection;
        private int fieldIndex = -1;

        public IFeatureWrapper(IRow row, PropertyDescriptorCollection propertyCollection)
        {
            _row = row;
            _propertyCollection = propertyCollection;
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return _propertyCollection;
        }

        public object this[string key]
        {
            get
            {
                // FindField runs on each access; fieldIndex holds the result only until the next
                // access.
                fieldIndex = _row.Fields.FindField(key);
                return _row.Value[fieldIndex];
            }
            set
            {
                fieldIndex = _row.Fields.FindField(key);
                _row.Value[fieldIndex] = value;
                // Each set is written to the geodatabase at once by Store, so every cell edit
                // stores the whole row separately.
                _row.Store();
            }
        }
    }
}
