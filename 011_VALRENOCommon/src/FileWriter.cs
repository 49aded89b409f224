using System;
using System.IO;
using ThirdParty.Logger;

namespace VALRENO.Common
{
    /// <summary>
    /// Writes a text to a file, replacing the file if it is there.
    /// </summary>
    public static class FileWriter
    {
        /// <summary>
        /// True when the text was written; false (the error logged) when it could not be.
        /// </summary>
        public static bool WriteStringToFile(string text, string filePath)
        {
            try
            {
                File.WriteAllText(filePath, text);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                return false;
            }
        }
    }
}
