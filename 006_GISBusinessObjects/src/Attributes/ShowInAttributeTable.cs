using System;
using System.Collections.Generic;
using System.Reflection;

namespace GIS.BusinessObjects.Attributes
{
    /// <summary>
    /// Custom attribute for properties to indicate they should show in the attribute table
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ShowInAttributeTable : Attribute
    {
        /// <summary>
        /// Configure an alternate name that the column should be called in the attribute table
        /// </summary>
        public string AlternateColumnName { get; set; }

        /// <summary>
        /// Specify a nested property name (if applicable) ie for the link slope in inlets it would be Outlet.LinkSlope
        /// </summary>
        public string NestedPropertyName { get; set; }

        public ShowInAttributeTable(string nestedPropertyName = "", string alternateColumnName = "")
        {
            AlternateColumnName = alternateColumnName;
            NestedPropertyName = nestedPropertyName;
        }

        public static List<PropertyInfo> GetPropertiesToShow(System.Type type)
        {
            var retProperties = new List<PropertyInfo>();

            //loop through the properties accepting
            var properties = type.GetProperties();

            // Only public properties are checked, and only those marked with this attribute are
            // kept. The order follows what reflection returns.
            foreach (var property in properties)
            {
                var attribs = property.GetCustomAttributes(typeof(ShowInAttributeTable), true);
                if (attribs.Length > 0)
                {
                    if (attribs[0] is ShowInAttributeTable)
                    {
                        retProperties.Add(property);
                    }
                }
            }
            return retProperties;
        }

        public static string GetPropertyName(PropertyInfo property)
        {
            var retName = property.Name;
            var attribs = property.GetCustomAttributes(typeof(ShowInAttributeTable), true);
            if (attribs.Length > 0)
            {
                // An empty AlternateColumnName falls back to the property's own name.
                if (attribs[0] is ShowInAttributeTable && !string.IsNullOrEmpty((attribs[0] as ShowInAttributeTable).AlternateColumnName))
                {
                    retName = (attribs[0] as ShowInAttributeTable).AlternateColumnName;
                }
            }

            return retName;
        }
        public static string GetFullPropertyPath(PropertyInfo property)
        {
            // The trailing dot is trimmed when no nested name is set, so Outlet gives "Outlet" and
            // Outlet with LinkSlope gives "Outlet.LinkSlope".
            var retName = property.Name + ".";
            var attribs = property.GetCustomAttributes(typeof(ShowInAttributeTable), true);
            if (attribs.Length > 0)
            {
                if (attribs[0] is ShowInAttributeTable)
                {
                    retName += (attribs[0] as ShowInAttributeTable).NestedPropertyName;
                }
            }

            return retName.TrimEnd(new char[]{'.'});
        }
    }
}
