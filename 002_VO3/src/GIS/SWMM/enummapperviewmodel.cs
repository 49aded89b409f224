/*
 * Backs the enum mapping dialog. For each incoming string it tries a case-insensitive parse into
 * the given enum type and stores the string with the parsed value, or null when parsing fails, as
 * one row of MapObjects. EnumList holds all values of the type.
 */
using VALRENO.Common;
using System;
using System.Collections.Generic;

namespace VO3.GIS.SWMM
{
    public class EnumMapperViewModel : ViewModelBase
    {
        #region Constructors (1) 

        public EnumMapperViewModel(Type propertyType, IEnumerable<string> values)
        {
            this.PropertyType = propertyType;
            // GetEnumValues throws ArgumentException when propertyType is not an enum, so the
            // constructor fails for non-enum types.
            this.EnumList = (propertyType.GetEnumValues());

            this.MapObjects = new List<EnumMapperObject>();

            foreach (string value in values)
            {
                object enu = null;
                try
                {
                    // Because ignoreCase is true, "circular" matches a member named Circular.
                    // Enum.Parse also accepts numeric strings such as "2", even when no member has
                    // that value.
                    enu = Enum.Parse(propertyType, value, true);
                }
                catch (Exception)
                {

                }

                // A failed parse leaves enu null, but the row is still added, so every input
                // string appears once in MapObjects.
                this.MapObjects.Add(new EnumMapperObject { Source = value, Enum = enu as Enum });
            }
        }

        #endregion Constructors 

        #region Properties (3) 

        public List<EnumMapperObject> MapObjects { get; set; }
        public Array EnumList { get; set; }
        public Type PropertyType { get; set; }

        #endregion Properties 
    }

    public class EnumMapperObject
    {
        #region Properties (2) 

        public string Source { get; set; }
        public Enum Enum { get; set; }

        #endregion Properties 
    }
}
