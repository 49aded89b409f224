namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// The delegate used to let the selection manager remove the library object
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event argument.</param>
    public delegate void LibraryOperationExecutedEventHandler(object sender, LibraryOperationExecutedEventArgs e);

    /// <summary>
    /// The delegate used to let the selection manager remove the rain library object
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event argument.</param>
    public delegate void NewLibraryItemAddedEventHandler(object sender, NewLibraryItemAddedEventArgs e);
}
