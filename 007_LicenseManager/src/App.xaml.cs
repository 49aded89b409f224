using System;
using System.Windows;

namespace LicenseManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            var service = LicenseService.Singleton;
            // Licences are read before base.OnStartup opens the startup dialog.
            service.Initialize(LicenseService.ApplicationTypeEnum.VO, new Version(5,0));
            base.OnStartup(e);
        }
    }
}
