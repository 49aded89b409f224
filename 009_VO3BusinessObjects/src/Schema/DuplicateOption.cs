/*
 * Pairs an enum value naming a field with an Include flag, which a new instance sets to true.
 */
using System;

namespace VO3.BusinessObjects.Schema
{
    public class DuplicateOption
    {
        public System.Enum Field { get; set; }
        public bool Include { get; set; }

        public DuplicateOption(System.Enum field)
        {
            Field = field;
            Include = true;
        }
    }
}
