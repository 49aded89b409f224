
/*
 * Dongle license that only supplies its own KeyLokCode, so reading, the server update and
 * validation all come from LicenseDongle.
 */
namespace LicenseManager.Licenses
{
    public class LicenseDongleSWMSoft : LicenseDongle
    {
        /// <summary>
        /// The application code set here is what UpdateDongle sends to the license server with the
        /// serial.
        /// </summary>
        public LicenseDongleSWMSoft(LicenseService licenseService)
            : base(licenseService, new KeyLokCode
            {
                ApplicationCode = "SWM",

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

    }
}
