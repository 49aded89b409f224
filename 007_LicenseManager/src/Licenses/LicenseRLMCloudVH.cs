/*
 * Cloud license that, after LicenseRLMCloud has read the license, maps keys from the parsed option
 * string onto the named permissions in PermissionVH.
 */
using System;
using VALRENO.Common.Belletec;

namespace LicenseManager.Licenses
{
    public class LicenseRLMCloudVH : LicenseRLMCloud
    {
        public LicenseRLMCloudVH(LicenseService licenseService)
            : base(licenseService)
        {
        }

        /// <summary>
        /// Permissions are applied whenever options were parsed, even if validation failed. A
        /// missing key counts as 0, and developer tools are always set to 0. A non-numeric value
        /// makes Convert.ToInt32 throw; the empty catch then skips the remaining permissions and
        /// the PermissionsString notification, but still returns the success already found.
        /// </summary>
        public override bool ReadLicense()
        {
            var success = false;
            try
            {
                if (base.ReadLicense())
                {
                    success = true;
                }
                if (licenseDetails.Count > 0)
                {
                    SetPermission(PermissionVH.ObjectsOtthymo, Convert.ToInt32(licenseDetails["MO"] ?? "0"));
                    SetPermission(PermissionVH.ObjectsQualhymo, Convert.ToInt32(licenseDetails["MQ"] ?? "0"));
                    SetPermission(PermissionVH.ObjectsSWMM, Convert.ToInt32(licenseDetails["MS"] ?? "0"));
                    SetPermission(PermissionVH.EnabledGISOtthymo, Convert.ToInt32(licenseDetails["GO"] ?? "0"));
                    SetPermission(PermissionVH.EnableGISQualhymo, Convert.ToInt32(licenseDetails["GQ"] ?? "0"));
                    SetPermission(PermissionVH.EnableGISSWMM, Convert.ToInt32(licenseDetails["GS"] ?? "0"));
                    SetPermission(PermissionVH.EnabledMicroDrainage,
                        Convert.ToInt32(licenseDetails["GMD"] ?? "0"));
                    SetPermission(PermissionVH.EnabledDRMT, Convert.ToInt32(licenseDetails["DRMT"] ?? "0"));
                    SetPermission(PermissionVH.EnabledLID, Convert.ToInt32(licenseDetails["LID"] ?? "0"));
                    SetPermission(PermissionVH.EnabledDeveloperTools, 0);
                }
                OnPropertyChanged("PermissionsString");
            }
            catch (Exception)
            {
            }
            return success;
        }
    }
}
