namespace VO3.Windows
{
    using System;
    using System.Windows;

    using Microsoft.Win32;
    using ThirdParty.Logger;
    using VO3.BusinessObjects;
    using VO3.Properties;

    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        #region Fields

        /// <summary>
        /// about view model
        /// </summary>
        private AboutViewModel _viewModel;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="About"/> class.
        /// </summary>
        public About()
        {
            // The view model is created and set as DataContext before InitializeComponent, so the
            // bindings resolve against a populated model on first load.
            this._viewModel = new AboutViewModel();
            DataContext = this._viewModel;
            InitializeComponent();
        }
        #endregion

        #region Methods

        /// <summary>
        /// On Upgrade button click, Opens the browser based on default browser settings.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // reference http://stackoverflow.com/questions/2424899/launch-a-shell-s-default-browser-programmatically
            RegistryKey commandKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"htmlfile\shell\open\command", false);
            object command = commandKey == null ? null : commandKey.GetValue(null, null);
            string[] commandParts = command == null ? new string[0] : command.ToString().Split('"');
            string executableFilePath = commandParts.Length > 1 ? commandParts[1] : null;
            // The download link is passed as the argument to the browser executable read from the
            // htmlfile open command, taking the text between the first pair of quotes.
            // When no quoted path is available, the link is opened through the shell instead.
            if (string.IsNullOrEmpty(executableFilePath))
            {
                System.Diagnostics.Process.Start(VO3.Properties.Resources.VO3_DOWNLOADLINK);
            }
            else
            {
                System.Diagnostics.Process.Start(executableFilePath, VO3.Properties.Resources.VO3_DOWNLOADLINK);
            }
            // The About box closes once the browser has been launched.
            this.Close();
        }
        #endregion
    }
}
