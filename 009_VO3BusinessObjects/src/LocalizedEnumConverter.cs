using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using VALRENO;

namespace VO3.BusinessObjects
{
	/// <summary>
	/// Represents a TypeConverter for bound enums in PropertyGrid
	/// </summary>
    public class LocalizedEnumConverter : VALRENO.ResourceEnumConverter
    {
        /// <summary>
        /// Display names for the enum values are looked up in this assembly's Resources, so each
        /// enum value shown needs a matching resource entry.
        /// </summary>
        public LocalizedEnumConverter(Type type)
            : 
			base(type, VO3.BusinessObjects.Properties.Resources.ResourceManager)
        {
        }
    }
}
