/*
 * Holds the codes a Keylok instance sends to the key driver. The validate codes and ReadCode3 feed
 * the presence check, the client ID codes must equal its answer, and the read and write codes go
 * to AuthorizeRead and AuthorizeWrite.
 */
using System;


namespace LicenseManager
{
    public class KeyLokCode
    {
        public string ApplicationCode { get; set; }

        #region Validation
        public UInt16 ValidateCode1 { get; set; }
        public UInt16 ValidateCode2 { get; set; }
        public UInt16 ValidateCode3 { get; set; }

        public UInt16 ClientIDCode1 { get; set; }
        public UInt16 ClientIDCode2 { get; set; }
        #endregion

        #region ReadWrite
        public UInt16 ReadCode1 { get; set; }
        public UInt16 ReadCode2 { get; set; }
        public UInt16 ReadCode3 { get; set; }

        public UInt16 WriteCode1 { get; set; }
        public UInt16 WriteCode2 { get; set; }
        public UInt16 WriteCode3 { get; set; }
        #endregion
    }
}
