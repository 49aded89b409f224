/*
 * Event payload pairing an executed library operation type with the rain group it applied to.
 */
using System;
using VO3.BusinessObjects.Data;

namespace StormLibrary.BusinessObjects
{
    public class LibraryOperationExecutedEventArgs : EventArgs
    {
        public LibraryOperationType LibraryOpertionType { get; private set; }
        public RainGroup Rain { get; private set; }
        /// <summary>
        /// Both values are assigned only here; their setters are private.
        /// </summary>
        public LibraryOperationExecutedEventArgs(LibraryOperationType operation, RainGroup rain)
        {
            LibraryOpertionType = operation;
            Rain = rain;
        }
    }
}
