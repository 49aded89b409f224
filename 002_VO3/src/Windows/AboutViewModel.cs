namespace VO3.Windows
{
    using System;
    using System.Reflection;

    using VALRENO.Common;
    using VALRENO.Interface;

    using NLog;
    using ThirdParty.Logger;
    using VO3.BusinessObjects;

    /// <summary>
    /// This class handles the data binding of version, build and license information to About.xaml
    /// </summary>
    public class AboutViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AboutViewModel"/> class. 
        /// </summary>
        public AboutViewModel()
        {
            // Any failure here is logged at debug level and swallowed, so the window still opens,
            // with unset fields showing blank and the upgrade button hidden.
            try
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                this.Version = string.Format("{0}.{1}", version.Major, version.Minor);
                this.Build = version.Build.ToString();
                this.License = VHPermission.Singleton.LicenseService.SelectedLicense;

                // The upgrade button is visible only when this returns true; the XAML binding
                // converts the flag to visibility.
                this.IsUpgradeAvailable = VO3MainViewModel.Singleton.ValidateReminder(); 
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        #region Properties

        /// <summary>
        /// Gets the version.
        /// </summary>
        public string Version { get; private set; }

        /// <summary>
        /// Gets the build.
        /// </summary>
        public string Build { get; private set; }

        /// <summary>
        /// Gets the license.
        /// </summary>
        public ILicense License { get; private set; }
        #endregion

        private bool _isUpgradeAvailable;
        /// <summary>
        /// Gets or sets IsUpgradeAvailable which determines if the upgrade button should be visible
        /// </summary>
        public bool IsUpgradeAvailable 
        { 
            get { return this._isUpgradeAvailable; }
            set
            {
                this._isUpgradeAvailable = value;
                // Raising the change notification lets the button's visibility follow later
                // changes to this flag.
                this.OnPropertyChanged("IsUpgradeAvailable");
            }
        }
    }
}
