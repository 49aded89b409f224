using System;
using System.Reflection;
using System.Windows;
using VALRENO;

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
            // The same application folder and version as VO.exe, so that the licences listed and
            // added here are the ones VO reads.
            Functions.CurrentApplication = "VH" + Assembly.GetEntryAssembly().GetName().Version.Major;
            // Licences are read before base.OnStartup opens the startup dialog.
            service.Initialize(LicenseService.ApplicationTypeEnum.VO, Assembly.GetEntryAssembly().GetName().Version);
            base.OnStartup(e);
        }
    }
}
