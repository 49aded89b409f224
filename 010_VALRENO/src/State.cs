namespace VALRENO
{
    /// <summary>
    /// Enumeration state of VALRENOObject
    /// </summary>
    public enum State
    {
        New,
        Saved,
        /// <summary>
        /// Set by SetModified when an existing object's property changes.
        /// </summary>
        Unsave,
        Deleted,
    }
}
