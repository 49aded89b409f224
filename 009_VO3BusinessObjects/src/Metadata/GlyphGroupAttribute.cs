/*
 * Tags a glyph class with the group it belongs to.
 */
using System;

namespace VO3.BusinessObjects.Metadata
{
    [System.AttributeUsage(AttributeTargets.Class)]
    public class GlyphGroupAttribute : System.Attribute
    {
        public GlyphGroupType CommandGroup { get; set; }

        public GlyphGroupAttribute(GlyphGroupType type)
        {
            CommandGroup = type;
        }

        /// <summary>
        /// Reads the attribute, including inherited ones, and falls back to Support when the class
        /// has none.
        /// </summary>
        public static GlyphGroupType GetGroupType(Type type)
        {
            GlyphGroupType lvType = GlyphGroupType.Support;
            object[] attr = type.GetCustomAttributes(typeof(GlyphGroupAttribute), true);
            if (attr.Length > 0 && attr[0] is GlyphGroupAttribute)
                lvType = (attr[0] as GlyphGroupAttribute).CommandGroup;

            return lvType;
        }
    }
}
