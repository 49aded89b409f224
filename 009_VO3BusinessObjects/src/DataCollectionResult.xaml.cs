/*
 * Records the outcome of evaluating one formula against one target property: the glyph used, the
 * property path, the resulting value, a success flag and any error text.
 */
using System;

using VO3.BusinessObjects.GIS.Calculation;

namespace VO3.BusinessObjects
{
    /// <summary>
    /// DataCollectionResult
    /// </summary>
    public class DataCollectionResult
    {
        public Glyph Command { get; set; }
        public string PropertyPath { get; set; }
        public Formula Formula { get; set; }
        public object Value { get; set; }
        public bool Success { get; set; }
        public string Exception { get; set; }



        public DataCollectionResult(Glyph glyph, string targetProperty, string targetSubProperty, Formula formula, object value, bool success, string exception)
        {
            this.Command = glyph;
            // Builds a path that starts with a slash: "Width" and "Min" give "/Width/Min", while a
            // null, empty or whitespace-only sub-property gives just "/Width".
            this.PropertyPath = "/" + targetProperty + (string.IsNullOrWhiteSpace(targetSubProperty) ? string.Empty : "/" + targetSubProperty);
            this.Formula = formula;
            this.Value = value;
            this.Success = success;
            this.Exception = exception;
        }
    }
}
