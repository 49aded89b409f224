using System.Collections.Generic;
using System.Reflection;

namespace VO3.Converters
{
    /// <summary>
    /// Compares between two Properties info column
    /// </summary>
    public class PropertyInfoEqualityComparer : IEqualityComparer<PropertyInfo>
    {
        /// <summary>
        /// Determines whether the two properties have the same name.
        /// </summary>
        /// <param name="p1">The first property to compare.</param>
        /// <param name="p2">The second property to compare.</param>
        /// <returns>
        /// true if both properties have the same name; otherwise, false.
        /// </returns>
        public bool Equals(PropertyInfo p1, PropertyInfo p2)
        {
            // Only names are compared, so properties from unrelated types with the same name count
            // as equal. A null argument throws.
            if (p1.Name.Equals(p2.Name))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <param name="pi">The object to compare with.</param>
        /// <returns>
        /// A hash code for the current System.Object.
        /// </returns>
        public int GetHashCode(PropertyInfo pi)
        {
            // Same property name for both object, we can use one of their name has code.
            return pi.Name.GetHashCode();
        }
    }
}
