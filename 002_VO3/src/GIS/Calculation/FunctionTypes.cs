namespace VO3.GIS.Calculation
{
    /// <summary>
    /// Possible values resulting from GIS functions
    /// </summary>
    public enum FunctionTypes
    {
        /// <summary>
        /// Numeric
        /// </summary>
        Number,
        /// <summary>
        /// String
        /// </summary>
        String,
        /// <summary>
        /// Date time
        /// </summary>
        Date
    };
}
