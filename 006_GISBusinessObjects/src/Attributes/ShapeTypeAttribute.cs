using System;

namespace GIS.BusinessObjects.Attributes
{
    /// <summary>
    /// Custom attribute to specify the shape type of the feature
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ShapeTypeAttribute : Attribute
    {
        /// <summary>
        /// The shape type of the feature
        /// </summary>
        public ShapeTypes ShapeType { get; set; }

        public ShapeTypeAttribute(ShapeTypes type)
        {
            ShapeType = type;
        }

        /// <summary>
        /// Return the Shape Type of a certain type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static ShapeTypes GetShapeType(Type type)
        {
            var retType = ShapeTypes.Points;
            // Inherited attributes are included. A type with no ShapeTypeAttribute defaults to
            // Points.
            var attribs = type.GetCustomAttributes(typeof(ShapeTypeAttribute), true);
            if (attribs.Length > 0 && attribs[0] is ShapeTypeAttribute)
            {
                retType = (attribs[0] as ShapeTypeAttribute).ShapeType;
            }
            return retType;
        }
    }
}
