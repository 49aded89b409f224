/*
 * Stores and reads arbitrary key/value data on a map layer by keeping an IPropertySet among the
 * layer's extensions. Lookups find the first property-set extension and scan its names
 * case-insensitively, while writes create and attach a property set on first use. Two private
 * enumerators adapt the indexed extension list and the parallel name/value arrays from
 * GetAllProperties into sequences for LINQ. Layers that don't implement ILayerExtensions read as
 * empty and reject writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;

namespace GIS.BusinessObjects
{
    public static class PropertySetLayerExtensionHelper
    {
        public static bool ExtensionPropertySetContainsKey(ILayer layer, string key)
        {
            if (layer == null)
            {
                throw new ArgumentNullException("layer");
            }

            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            IPropertySet propertySet = GetPropertySetInLayerExtension(layer);

            // Returns false when the layer has no extension property set; key matching ignores
            // case, so Color and COLOR count as the same key.
            return propertySet != null && propertySet.AsEnumerable().Any(pair => pair.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
        }

        public static object ExtensionPropertySetGetValueForKey(ILayer layer, string key)
        {
            if (layer == null)
            {
                throw new ArgumentNullException("layer");
            }

            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            IPropertySet propertySet = GetPropertySetInLayerExtension(layer);

            if (propertySet == null)
            {
                return null;
            }

            // FirstOrDefault returns null both for a missing key and for a key stored with a null
            // value; use ExtensionPropertySetContainsKey to tell these apart.
            return propertySet.AsEnumerable().Where(p => p.Key.Equals(key, StringComparison.OrdinalIgnoreCase)).Select(p => p.Value).FirstOrDefault();
        }

        public static void ExtensionPropertySetSetValueForKey(ILayer layer, string key, object value)
        {
            if (layer == null)
            {
                throw new ArgumentNullException("layer");
            }

            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // The property set is created and attached on the first write, so later reads through
            // GetPropertySetInLayerExtension find it.
            IPropertySet propertySet = GetOrCreatePropertySetInLayerExtension(layer);

            if (propertySet == null)
            {
                throw new InvalidOperationException("The given layer does not support layer extensions.");
            }

            propertySet.SetProperty(key, value);
        }

        public static IPropertySet GetPropertySetInLayerExtension(ILayer layer)
        {
            if (layer == null)
            {
                throw new ArgumentNullException("layer");
            }

            ILayerExtensions layerExtensions = layer as ILayerExtensions;

            if (layerExtensions == null)
            {
                return null;
            }

            // If several property sets are attached, only the first one in extension order is used
            // by every reader and writer here.
            return layerExtensions.AsEnumerable().OfType<IPropertySet>().FirstOrDefault();
        }

        public static IPropertySet GetOrCreatePropertySetInLayerExtension(ILayer layer)
        {
            if (layer == null)
            {
                throw new ArgumentNullException("layer");
            }

            IPropertySet propertySet = GetPropertySetInLayerExtension(layer);

            if (propertySet != null)
            {
                return propertySet;
            }

            var layerExtensions = layer as ILayerExtensions;

            if (layerExtensions == null)
            {
                return null;
            }

            // A new empty PropertySetClass is added as an extension and becomes the store found by
            // later lookups.
            propertySet = new PropertySetClass();

            layerExtensions.AddExtension(propertySet);

            return propertySet;
        }

        private static IEnumerable<object> AsEnumerable(this ILayerExtensions layerExtensions)
        {
            if (layerExtensions == null)
            {
                throw new ArgumentNullException("layerExtensions");
            }

            // Walks extensions by index; for a layer with three extensions it yields Extension[0],
            // Extension[1] and Extension[2].
            for (int i = 0; i < layerExtensions.ExtensionCount; i++)
            {
                yield return layerExtensions.Extension[i];
            }
        }

        private static IEnumerable<KeyValuePair<string, object>> AsEnumerable(this IPropertySet propertySet)
        {
            if (propertySet == null)
            {
                throw new ArgumentNullException("propertySet");
            }

            // An empty set yields nothing, skipping the GetAllProperties call and the array casts
            // below.
            if (propertySet.Count == 0)
            {
                yield break;
            }

            object names;
            object values;

            // Names and values come back as two parallel arrays boxed in objects; index i in one
            // matches index i in the other, so names {A, B} with values {1, 2} give the pairs A=1
            // and B=2.
            propertySet.GetAllProperties(out names, out values);

            string[] propertyNames = (string[])names;
            object[] propertyValues = (object[])values;

            for (int i = 0; i < propertyNames.Length; i++)
            {
                yield return new KeyValuePair<string, object>(propertyNames[i], propertyValues[i]);
            }
        }
    }
}
