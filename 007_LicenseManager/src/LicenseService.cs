/*
 * Keeps the program-wide list of licences and the one in use, and answers permission queries from
 * them. Initialize records the application type and version, sets the shared network time and
 * calls ReadAvailableLicenses. That method fills AvailableLicenses with cloud, dongle or file
 * licences, depending on the type, and selects one when exactly one validates. ValidateLicense
 * shows the licence dialog until the selected licence passes both its own check and
 * LicenseValidationFunction. Once StartLicensingTimerCheck is called, a dispatcher timer repeats
 * that check after re-reading the licences in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LicenseManager.Licenses;
using VALRENO;
using VALRENO.Common.Belletec;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using VALRENO.Interface;
using System.Threading.Tasks;
using ThirdParty.Logger;

namespace LicenseManager
{
    public class LicenseService : VALRENOObject, ILicenseService
    {
        private static LicenseService _singleton = null;
        public static LicenseService Singleton
        {
            // Created on the first read and kept for the process; App.OnStartup makes that first
            // read before calling Initialize.
            get { return _singleton ?? (_singleton = new LicenseService()); }
        }

        public ObservableCollection<ILicense> AvailableLicenses { get; private set; }
        public string Log { get; set; }
        public Version ApplicationVersion;
        public ApplicationTypeEnum ApplicationType;
        public string HardwareID
        {
            get
            {
                return HostInfo.getHostId();
            }
        }

        public string Country
        {
            get
            {
                return HostInfo.CountryName();
            }
        }

        /// <summary>
        /// Built again on each read from the common application data folder, a fixed subfolder and
        /// Functions.CurrentApplication. It ends in a separator so callers can append a file name
        /// such as vo.lic. CurrentApplication must be set before the first read, which
        /// App.OnStartup does.
        /// </summary>
        public static string LicenseFilePath
        {
            get 
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                    + System.IO.Path.DirectorySeparatorChar + "Ixlevan"
                    + System.IO.Path.DirectorySeparatorChar + 
                    VALRENO.Functions.CurrentApplication + 
                    System.IO.Path.DirectorySeparatorChar;
            }
        }

        private EventHandler _licenseCheckTimerTickEventHandler = null;

        public ExecuteExitCommand LambdaExpression { get; set; }
        public Func<ILicense, bool> LicenseValidationFunction { get; set; }
        public Func<bool> LicenseValidationExitFunction { get; set; }
        public bool MoreThanOnceLicense { get; set; }
        public bool LicenseInvalid { get; set; }

        private ILicense _selectedLicense { get; set; }
        public ILicense SelectedLicense
        {
            get { return _selectedLicense; }
            set
            {
                // The same reference raises no change notification.
                if (_selectedLicense == value)
                    return;

                _selectedLicense = value;
                OnPropertyChanged("SelectedLicense");
            }
        }

        public enum ApplicationTypeEnum
        {
            VO = 0,
            SWMSOFT = 1
        }

        public delegate void ExecuteExitCommand();

        private DispatcherTimer _licenseCheckTimer = new DispatcherTimer();
        private Dictionary<string, int> _globalPermissions = new Dictionary<string, int>();

        private LicenseService()
            : base()
        {
            AvailableLicenses = new ObservableCollection<ILicense>();
            // 300000 ms is five minutes between licence rechecks; the timer stays off until
            // StartLicensingTimerCheck.
            _licenseCheckTimer.Interval = TimeSpan.FromMilliseconds(300000);
            _licenseCheckTimer.Tick += _licenseCheckTimerTickEventHandler = new EventHandler(ValidateLicenseTick);
            _licenseCheckTimer.IsEnabled = false;
        }

        public void Initialize(ApplicationTypeEnum applicationType, Version applicationVersion)
        {
            this.ApplicationVersion = applicationVersion;
            this.ApplicationType = applicationType;
            // ApplicationType is assigned above, before ReadAvailableLicenses, because that
            // method's switch picks the licence sources from it.
            AbstractLicenseValidator.InternetDateTime = Timing.GetNetworkTime();
            ReadAvailableLicenses();
        }

        public bool ValidateLicense()
        {
            // Loops until a licence is selected, passes its own ValidateLicense and passes
            // LicenseValidationFunction. That function is called without a null check, so it must
            // be set first. Short-circuiting keeps a null licence away from it.
            while (SelectedLicense == null || !SelectedLicense.ValidateLicense() || !LicenseValidationFunction(SelectedLicense))
            {
                LicenseInvalid = true;
                var dlg = new LicenseManagerDialog();
                dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // A window cannot be its own owner, so the owner is set only when the dialog is
                // not the main window.
                if (Application.Current.MainWindow != dlg)
                    dlg.Owner = Application.Current.MainWindow;
                // A dialog result other than true ends the loop with false; LicenseInvalid stays
                // true either way.
                if (!(bool)dlg.ShowDialog())
                    return false;
            }

            return true;
        }

        public void StartLicensingTimerCheck()
        {
            _licenseCheckTimer.IsEnabled = true;
        }

        /// <summary>
        /// Errors while creating the folder are ignored, so a missing folder only shows up in later
        /// file operations.
        /// </summary>
        private void CreateLicenseDirectory(string licensesDirectory)
        {
            try
            {
                if (!Directory.Exists(licensesDirectory))
                {
                    Directory.CreateDirectory(licensesDirectory);
                }
            }
            catch (Exception)
            {
            }
        }

        private void ValidateLicenseTick(object sender, EventArgs args)
        {
            // The timer stays stopped for the whole recheck, so no new tick starts while
            // ValidateLicense's dialog is open; the continuation restarts it.
            _licenseCheckTimer.IsEnabled = false;
            // Captured on the dispatcher thread that raises Tick. The re-read then runs on the
            // thread pool, and the continuation, which may show a dialog, runs back on the UI
            // thread.
            TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            var cancelationToken = Task.Factory.CancellationToken;
            try
            {
                Task.Factory.StartNew(() => { GetTimeAndUpdateDongleLicenses(); })
                    .ContinueWith(task2 =>
                    {
                        if (!ValidateLicense() && LicenseValidationExitFunction != null)
                            LicenseValidationExitFunction();
                        _licenseCheckTimer.IsEnabled = true;
                    }, cancelationToken, TaskContinuationOptions.None, scheduler);
            }
            catch (Exception)
            {
            }

        }

        public void ReadAvailableLicenses()
        {
            // The folder is created first so that the SWMSOFT branch can list its .dat files and
            // later copies have a target.
            CreateLicenseDirectory(LicenseFilePath);
            switch (ApplicationType)
            {
                case ApplicationTypeEnum.VO:
                    try
                    {

                        LicenseRLMCloudVH licenseCloud = new LicenseRLMCloudVH(this);
                        licenseCloud.ReadLicense();
                        // A cloud licence is listed for any of these six statuses, even when it is
                        // not usable; every status except Ok also releases it.
                        if (licenseCloud.Status == LicenseManager.Licenses.AbstractLicenseValidator.LicenseStatus.Ok ||
                            licenseCloud.Status == LicenseManager.Licenses.AbstractLicenseValidator.LicenseStatus.CloudNoLicenseFile ||
                            licenseCloud.Status == LicenseManager.Licenses.AbstractLicenseValidator.LicenseStatus.Expired ||
                            licenseCloud.Status == AbstractLicenseValidator.LicenseStatus.CloudAllLicensesInUse ||
                            licenseCloud.Status == AbstractLicenseValidator.LicenseStatus.CloudNotConnected ||
                            licenseCloud.Status == AbstractLicenseValidator.LicenseStatus.NotCurrentHost)
                        {

                            AvailableLicenses.Add(licenseCloud);
                        }
                        if (licenseCloud.Status != LicenseManager.Licenses.AbstractLicenseValidator.LicenseStatus.Ok)
                        {
                            licenseCloud.ReleaseLicense();
                        }
                    }
                    catch (Exception ex)
                    {
                        AddLog("Error - " + ex.ToString());
                    }
                    // The dongle is tried only when no licence was listed or the first listed one
                    // is not Ok.
                    if (AvailableLicenses.Count == 0 || (AvailableLicenses.First() as AbstractLicenseValidator).Status != AbstractLicenseValidator.LicenseStatus.Ok)
                    {
                        try
                        {
                            LicenseDongleVH licenseDongle = new LicenseDongleVH(this);
                            licenseDongle.ReadLicense();
                            AvailableLicenses.Add(licenseDongle);
                        }
                        catch (Exception ex)
                        {
                            AddLog("Error - " + ex.ToString());
                        }
                    }
                    break;
                case ApplicationTypeEnum.SWMSOFT:
                    try
                    {

                        LicenseDongleSWMSoft licenseDongle = new LicenseDongleSWMSoft(this);
                        // Added before ReadLicense, so the dongle stays listed even when reading
                        // it throws.
                        AvailableLicenses.Add(licenseDongle);
                        licenseDongle.ReadLicense();
                    }
                    catch (Exception ex)
                    {
                        AddLog("Error - " + ex.ToString());
                    }
                    // A .dat file is kept only when it has an expiry date later than today; a file
                    // without an expiry date is left out.
                    string[] files = Directory.GetFiles(LicenseFilePath, "*.dat");
                    foreach (var f in files)
                    {
                        LicenseFile licenseFile = new LicenseFile(this, f);
                        licenseFile.ReadLicense();
                        if (licenseFile.ExpiryDate != null && licenseFile.ExpiryDate > DateTime.Today)
                        {
                            AvailableLicenses.Add(licenseFile);
                        }
                    }
                    break;
            }

            // This query is lazy, so each Count and First call runs ValidateLicense again on every
            // licence. Exactly one valid licence is selected. Several valid licences set
            // MoreThanOnceLicense, and none leaves SelectedLicense unchanged.
            var validLicenses = AvailableLicenses.Where(item => item.ValidateLicense());
            if (validLicenses.Count() == 1)
            {
                SelectedLicense = validLicenses.First();
            }
            else if (validLicenses.Count() > 1)
            {
                MoreThanOnceLicense = true;
            }
        }

        public void GetTimeAndUpdateDongleLicenses()
        {
            try
            {
                // Clearing first leaves only this pass's messages in the log.
                ClearLog();
                AbstractLicenseValidator.InternetDateTime = Timing.GetNetworkTime();
                // Iterates over a copy of the list. Any exception ends the pass silently and
                // leaves the later licences unread.
                foreach (var license in AvailableLicenses.ToList())
                {
                    license.ReadLicense();
                }
            }
            catch (Exception)
            {
            }
        }

        public bool AddCloudLicenseFile(string path, ref AbstractLicenseValidator.LicenseStatus status)
        {
            // The first listed cloud licence is dropped before the new file is checked, so a
            // failed import leaves none listed.
            if (AvailableLicenses.OfType<LicenseRLMCloudVH>().Count() > 0)
            {
                var item = AvailableLicenses.OfType<LicenseRLMCloudVH>().First();
                if (item != null)
                    AvailableLicenses.Remove(item);
            }
            bool toReturn = false;
            // Disabled is the status reported when the copy or the read throws.
            status = AbstractLicenseValidator.LicenseStatus.Disabled;
            try
            {
                var newFile = LicenseFilePath + "vo.lic";
                // Every import lands at vo.lic under LicenseFilePath and replaces any earlier
                // file.
                System.IO.File.Copy(path, newFile, true);

                LicenseRLMCloudVH licenseCloud = new LicenseRLMCloudVH(this);
                licenseCloud.ReadLicense();
                // Uses the same six listed statuses as ReadAvailableLicenses; only Ok makes the
                // method return true.
                if (licenseCloud.Status == LicenseManager.Licenses.AbstractLicenseValidator.LicenseStatus.Ok ||
                    licenseCloud.Status == LicenseManager.Licenses.AbstractLicenseValidator.LicenseStatus.CloudNoLicenseFile ||
                    licenseCloud.Status == LicenseManager.Licenses.AbstractLicenseValidator.LicenseStatus.Expired ||
                    licenseCloud.Status == AbstractLicenseValidator.LicenseStatus.CloudAllLicensesInUse ||
                    licenseCloud.Status == AbstractLicenseValidator.LicenseStatus.CloudNotConnected ||
                    licenseCloud.Status == AbstractLicenseValidator.LicenseStatus.NotCurrentHost)
                {
                    AvailableLicenses.Add(licenseCloud);
                }
                if (licenseCloud.Status != LicenseManager.Licenses.AbstractLicenseValidator.LicenseStatus.Ok)
                {
                    licenseCloud.ReleaseLicense();
                }
                else
                {
                    toReturn = true;
                }
                status = licenseCloud.Status;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return toReturn;
        }

        public bool AddLicenseFile(string path, ref AbstractLicenseValidator.LicenseStatus status)
        {
            bool toReturn = false;
            status = AbstractLicenseValidator.LicenseStatus.Disabled;
            try
            {
                // A new GUID gives each import its own .dat name, so a Copy without overwrite does
                // not collide.
                var newFile = LicenseFilePath + Guid.NewGuid().ToString() + ".dat";

                System.IO.File.Copy(path, newFile);
                LicenseFileVH licenseFile = new LicenseFileVH(this, newFile);
                // A file that fails ReadLicense is deleted again, after its status is logged with
                // the source path.
                if (licenseFile.ReadLicense())
                {
                    AvailableLicenses.Add(licenseFile);
                    toReturn = true;
                }
                else
                {
                    Logger.Log.Debug(String.Format("{0}->{1}", path, licenseFile.Status));
                    System.IO.File.Delete(newFile);
                }
                status = licenseFile.Status;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return toReturn;
        }
        /// <summary>
        /// Each entry is the current local time, the text and a newline; the change notification
        /// lets bound views refresh.
        /// </summary>
        public void AddLog(string value)
        {
            if (Log == null)
            {
                Log = string.Empty;
            }
            Log += DateTime.Now.ToString() + " " + value + "\n";
            OnPropertyChanged("Log");
        }

        public void ClearLog()
        {
            // The log becomes null rather than empty; AddLog turns it back into an empty string on
            // the next entry.
            Log = null;
            OnPropertyChanged("Log");
        }

        public void SetGlobalPermission(string permission, int value)
		{
			// Keys are stored in lower case, so names that differ only in case share one entry; an
			// existing value is overwritten.
			permission = permission.ToLowerInvariant();
			if (!_globalPermissions.ContainsKey(permission))
			{
				_globalPermissions.Add(permission, value);
			}
			else
			{
				_globalPermissions[permission] = value;
			}
		}

		public int GetPermission(string permission)
		{
			// A global value overrides the selected licence, and the licence receives the
			// lower-cased name. With neither source, the result is 0.
			int perm = 0;
			permission = permission.ToLowerInvariant();
			if (_globalPermissions.ContainsKey(permission))
				perm = _globalPermissions[permission];
			else if (SelectedLicense != null)
			{
				perm = SelectedLicense.GetPermission(permission);
			}
			return perm;
		}

        public bool HasPermission(string permission)
        {
            // Only values above zero count as granted; zero and negative values do not.
            return GetPermission(permission) > 0;
        }
    }
}
