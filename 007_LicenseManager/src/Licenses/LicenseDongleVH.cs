/*
 * Dongle license that, after LicenseDongle has read and validated the key, turns registers 4 to 6
 * and option entries 5 to 10 into the named permissions in PermissionVH.
 */
using System;

namespace LicenseManager.Licenses
{
    public class LicenseDongleVH : LicenseDongle
    {
        public LicenseDongleVH(LicenseService licenseService)
            : base(licenseService, new KeyLokCode
            {
                ApplicationCode = "VO",

                ValidateCode1 = 0,
                ValidateCode2 = 0,
                ValidateCode3 = 0,

                ClientIDCode1 = 0,
                ClientIDCode2 = 0,

                ReadCode1 = 0,
                ReadCode2 = 0,
                ReadCode3 = 0,

                WriteCode1 = 0,
                WriteCode2 = 0,
                WriteCode3 = 0
            })
        {
        }

        /// <summary>
        /// Permissions are set only when the base read passes; otherwise this method leaves them as
        /// they were. PermissionsString is notified either way.
        /// </summary>
        public override bool ReadLicense()
        {
            bool success = false;

            if (base.ReadLicense())
            {
                // Object limits are stored in tens, so a register value of 3 grants 30 objects.
                SetPermission(PermissionVH.ObjectsOtthymo, (Convert.ToInt32(register[4])) * 10);
                SetPermission(PermissionVH.ObjectsQualhymo, (Convert.ToInt32(register[5])) * 10);
                SetPermission(PermissionVH.ObjectsSWMM, (Convert.ToInt32(register[6])) * 10);
                SetPermission(PermissionVH.EnabledMicroDrainage, _options[5]);
                SetPermission(PermissionVH.EnabledDRMT, _options[6]);
                SetPermission(PermissionVH.EnabledGISOtthymo, _options[7]);
                SetPermission(PermissionVH.EnableGISQualhymo, _options[8]);
                SetPermission(PermissionVH.EnableGISSWMM, _options[9]);
                SetPermission(PermissionVH.EnabledLID, _options[10]);
                success = true;
            }
            OnPropertyChanged("PermissionsString");

            return success;
        }
    }
}
