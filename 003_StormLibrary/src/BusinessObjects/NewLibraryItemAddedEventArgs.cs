/*
 * Event payload carrying the newly added library item, assigned once in the constructor.
 */
using System;

namespace StormLibrary.BusinessObjects
{
    public class NewLibraryItemAddedEventArgs : EventArgs
    {
        public StormLibraryBase NewLibraryItem { get; private set; }
        public NewLibraryItemAddedEventArgs(StormLibraryBase newItem)
        {
            NewLibraryItem = newItem;
        }
    }
}
