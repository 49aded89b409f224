using System;

namespace VO3.BusinessObjects.Otthymo.LID.Unit
{
    /// <summary>
    /// Names the record variable (and its schema) under which a unit's property is saved.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class RecordSaveAttribute : Attribute
    {
        public string Hsp2Variable { get; set; }

        public string Schema { get; set; }
    }
}
