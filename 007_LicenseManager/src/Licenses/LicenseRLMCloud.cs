/*
 * Gets a license through the RLM library. A handle is initialised lazily from the executable's
 * directory and LicenseService.LicenseFilePath, then a checkout is made lazily with the first
 * product name in productsNames that succeeds. ReadLicense drops a checkout that reports bad
 * health and lets the lazy property check out again. It then reads the version, expiry, option
 * string and customer name, and finishes with the base validation. Failed checkouts map RLM status
 * codes onto Status. ReleaseLicense checks in and closes the handle, so the next access starts
 * over with a new init.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using VALRENO.Common.Belletec;
using System.Windows;
using ThirdParty.Logger;

namespace LicenseManager.Licenses
{
    public class LicenseRLMCloud : AbstractLicenseValidator
    {
        /// <summary>
        /// Key/value pairs parsed from the license option string; cleared at the start of each
        /// ReadLicense and read by subclasses to set permissions.
        /// </summary>
        protected NameValueCollection licenseDetails = new NameValueCollection();
        /// <summary>
        /// Tried in this order, and the first product that checks out wins.
        /// </summary>
        protected static string[] productsNames = new string[] { "vo", "vo-training", "vo-internal", "vo-education", "vo-demo", "vo-nodelocked" };
        /// <summary>
        /// Keeps the last rlm_init handle even when rlm_stat rejected it, so getHarddiskHostId can
        /// use it; ReleaseLicense does not reset it.
        /// </summary>
        private static IntPtr _rlm_initHandle = IntPtr.Zero;
        private IntPtr _rlm_handle = IntPtr.Zero;
        private IntPtr _rlm_license = IntPtr.Zero;

        public Int32 Users { get; set; }
        public Int32 MaxUsers { get; set; }
        /// <summary>
        /// Static, so the customer name from the latest read is shared by every instance.
        /// </summary>
        public static string CompanyName { get; set; }
        public string Type { get { return "Cloud"; } }
        public LicenseRLMCloud(LicenseService licenseService) : base(licenseService) {
            Status = LicenseStatus.CloudNotConnected;
        }

        /// <summary>
        /// The search path passed to rlm_init joins the assembly directory and the license file
        /// with ';'. When rlm_stat reports an error, _rlm_handle stays zero, so every later access
        /// tries init again and logs the failure again.
        /// </summary>
        private IntPtr RLMHandle
        {
            get
            {
                if (_rlm_handle == IntPtr.Zero)
                {
                    try
                    {
                        IntPtr handle = Reprise.RLM.rlm_init(string.Format("{0};{1}", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), LicenseService.LicenseFilePath), ".", null);
                        _rlm_initHandle = handle;
                        if (Reprise.RLM.rlm_stat(handle) != 0)
                        {
                            _licenseService.AddLog("Fail to initialize RLMCloud connection");

                        }
                        else
                        {
                            _rlm_handle = handle;
                            _rlm_initHandle = handle;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Debug(ex);
                    }
                }
                return _rlm_handle;
            }
        }
        /// <summary>
        /// Checks out one seat of productName. On a non-zero status, known codes set Status (-18
        /// and -3 both give Expired) and unlisted codes leave Status unchanged. The RLM error text
        /// is then logged and the failed handle is checked in, so the caller gets IntPtr.Zero.
        /// </summary>
        private IntPtr checkOutLicenses(string productName)
        {
            IntPtr rlm_license = Reprise.RLM.rlm_checkout(RLMHandle, productName, "", 1);
            int licenseStat = Reprise.RLM.rlm_license_stat(rlm_license);
            if (licenseStat != 0)
            {

                switch (licenseStat)
                {
                    case -18:
                    case -3:
                        Status = LicenseStatus.Expired;
                        break;
                    case -4: // rlmcloud hostid doesnt match
                        Status = LicenseStatus.NotCurrentHost;
                        break;
                    case -22: // too many users
                        Status = LicenseStatus.CloudAllLicensesInUse;
                        break;
                    case -1:
                        Status = LicenseStatus.CloudNoLicenseFile;
                        break;
                }
                // rlm_errstring writes its message into the 512-byte buffer supplied here.
                _licenseService.AddLog("Trying to check out " + productName + " : " + Reprise.RLM.marshalToString(Reprise.RLM.rlm_errstring(rlm_license, RLMHandle, new byte[512])));
                try
                {
                    Reprise.RLM.rlm_checkin(rlm_license);
                    rlm_license = IntPtr.Zero;
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                }
            }
            return rlm_license;
        }
        /// <summary>
        /// Tries a checkout only when none is held and a handle exists. A later product can
        /// overwrite Status with a different code, so any all-in-use result is remembered and
        /// restored at the end. For example, if "vo" fails as in use and "vo-training" then sets
        /// CloudNoLicenseFile, the final Status is CloudAllLicensesInUse. When nothing checks out,
        /// ReleaseLicense closes the handle so the next access starts with a fresh init.
        /// </summary>
        private IntPtr RLMLicense
        {
            get
            {
                if (_rlm_license == IntPtr.Zero && RLMHandle != IntPtr.Zero)
                {
                    try
                    {
                        IntPtr rlm_license = IntPtr.Zero;
                        bool inUse = false;
                        foreach (var productName in productsNames)
                        {
                            rlm_license = checkOutLicenses(productName);
                            if (rlm_license != IntPtr.Zero)
                                break;
                            else if (Status == LicenseStatus.CloudAllLicensesInUse)
                                inUse = true;
                        }

                        if (rlm_license == IntPtr.Zero)
                            ReleaseLicense();
                        else
                            _rlm_license = rlm_license;
                        if (rlm_license == IntPtr.Zero && inUse)
                            Status = LicenseStatus.CloudAllLicensesInUse;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Debug(ex);
                    }
                }
                return _rlm_license;
            }
        }
        /// <summary>
        /// Checks in the license before closing the handle it came from. Each field is zeroed only
        /// when its call did not throw.
        /// </summary>
        public override void ReleaseLicense()
        {
            if (_rlm_license != IntPtr.Zero)
            {
                try
                {
                    Reprise.RLM.rlm_checkin(_rlm_license);
                    _rlm_license = IntPtr.Zero;
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                }
            }
            if (_rlm_handle != IntPtr.Zero)
            {
                try
                {
                    Reprise.RLM.rlm_close(_rlm_handle);
                    _rlm_handle = IntPtr.Zero;
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                }
            }
        }

        public override bool ReadLicense()
        {
            bool success = false;
            licenseDetails.Clear();
            _licenseService.AddLog("Connecting to cloud license server ...");
            try
            {
                _licenseService.AddLog("Checking the cloud license ...");
                if (RLMLicense != IntPtr.Zero)
                {
                    // A non-zero health result checks the license in and zeroes it, so the
                    // RLMLicense access below makes a fresh checkout.
                    if (Reprise.RLM.rlm_get_attr_health(RLMLicense) != 0)
                    {
                        try
                        {
                            Reprise.RLM.rlm_checkin(this._rlm_license);
                            _rlm_license = IntPtr.Zero;
                        }
                        catch (Exception ex)
                        {
                            Logger.Log.Debug(ex);
                        }
                    }
                }
                if (RLMLicense != IntPtr.Zero)
                {
                    // "5.2" gives 5.2 and "7" gives 7.0. A part that does not parse becomes 0,
                    // because int.TryParse overwrites the initial value on failure.
                    var arr = Reprise.RLM.marshalToString(Reprise.RLM.rlm_license_ver(RLMLicense)).Split('.');
                    int majorVersion = 5;
                    int minorVersion = 0;
                    int.TryParse(arr[0], out majorVersion);
                    if (arr.Length > 1)
                        int.TryParse(arr[1], out minorVersion);
                    Version = new Version(majorVersion, minorVersion);
                    /*Expiry Date*/
                    var ExpStr = Reprise.RLM.marshalToString(Reprise.RLM.rlm_license_exp(RLMLicense));
                    // "permanent" is matched case-insensitively and stored as a null expiry.
                    if (ExpStr.ToLower().Equals("permanent"))
                        ExpiryDate = null;
                    else
                    {
                        // On a parse failure TryParse sets t to DateTime.MinValue, not to this
                        // initial date.
                        DateTime t = new DateTime(1990, 1, 1);
                        DateTime.TryParse(ExpStr, out t);
                        ExpiryDate = t;
                    }
                    // Replaces the collection that was cleared at the start of the read.
                    licenseDetails = Parser.Parseline(Reprise.RLM.marshalToString(Reprise.RLM.rlm_license_options(RLMLicense)));
                    CompanyName = Reprise.RLM.marshalToString(Reprise.RLM.rlm_license_customer(RLMLicense));
                    _licenseService.AddLog("Cloud license server connected.");
                    _licenseService.AddLog("Version: " + Version);
                    success = ValidateLicense();
                }
            }
            catch (Exception e)
            {
                // Any failure leaves success false, and the property notifications below are still
                // raised.
                _licenseService.AddLog("Error -> " + e.Message);
                Logger.Log.Debug(e);
            }
            OnPropertyChanged("Type");
            OnPropertyChanged("Status");
            OnPropertyChanged("Version");
            OnPropertyChanged("Users");
            OnPropertyChanged("ExpiryDate");

            return success;
        }
        /// <summary>
        /// Returns "" until RLMHandle has called rlm_init at least once. It asks for host id type
        /// 14 in a 76-byte buffer and trims the trailing nul characters.
        /// </summary>
        public static string getHarddiskHostId()
        {
            if (_rlm_initHandle == IntPtr.Zero)
                return "";
            byte[] string_hostid = new byte[76];
            Reprise.RLM.rlm_hostid(_rlm_initHandle, 14, string_hostid);
            return (System.Text.Encoding.ASCII.GetString(string_hostid)).TrimEnd('\0');
        }
    }
}
