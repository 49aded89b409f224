using System;

namespace VALRENO.Interface
{
    public interface ILicense
    {
        /// <summary>
        /// Gets get software version.
        /// </summary>
        Version Version { get; set; }

        /// <summary>
        /// Gets expiry date.
        /// </summary>
        DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// Gets a string representation of permissions.
        /// This format is version dependable, so be carefull. The string format is HEX and must start with "0x"
        /// </summary>
        string PermissionsString { get; }

        /// <summary>
        /// Gets a bool value for specific permission
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        int GetPermission(string permission);

        /// <summary>
        /// Validates the license.
        /// </summary>
        /// <returns>true if license is valid, false if license is not valid.</returns>
        bool ValidateLicense();

        /// <summary>
        /// Reads the license.
        /// </summary>
        /// <returns>true if license was read, false if license was not read.</returns>
        bool ReadLicense();

        /// <summary>
        /// Releases the license resources.
        /// </summary>
        void ReleaseLicense();
    }
}
