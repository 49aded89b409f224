/*
 * Carries the resource text that Keylok.ValidateSecurity throws for key driver errors.
 */
using System;


namespace LicenseManager
{
    public class KeyLokException : Exception
    {
        public KeyLokException(string message)
            : base(message)
        { }
    }
}
