/*
 * Starts the WPF application. The constructor pre-loads the ArcGIS CSM library. OnStartup then
 * blocks a second instance with a named mutex, applies the current culture to the UI, and
 * validates the license, exiting if validation fails. It then optionally initializes the ArcGIS
 * engine license and installs a handler for later license loss. License state lives in the
 * LicenseService singleton, and the selected license is released on exit.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using VALRENO;
using VALRENO.Common;
using LicenseManager;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.Properties;

namespace VO3
{
	public partial class App : Application
	{
		private static Mutex _startUpMutex;
		private static bool _initalizedAppEngine;

		[DllImport("kernel32.dll")]
		internal static extern IntPtr LoadLibrary(string dllname);

		/// <summary>
		/// Created lazily and kept in a static field, so the same mutex, and any ownership taken on
		/// it, stays for the rest of the process. The Local prefix scopes the name to the current
		/// session.
		/// </summary>
		private static Mutex StartUpMutex
		{
			get
			{
				if (_startUpMutex == null)
				{
					_startUpMutex = new Mutex(false, "Local\\VisualOtthymo");
				}
				return _startUpMutex;
			}
		}

		public App()
		{
			PreLoadEsriCSM(false);
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			try
			{
				// Closing windows no longer ends the application; it ends only when Shutdown is
				// called, as the catch block does, or when the process exits.
				ShutdownMode = ShutdownMode.OnExplicitShutdown;

				// A zero timeout makes WaitOne return at once. A false result means another
				// process in this session owns the mutex, so this one shows a message and
				// terminates.
				if (!StartUpMutex.WaitOne(0, false))
				{
					MessageBox.Show("Unable to run multiple instances of Visual OTTHYMO.", "Visual OTTHYMO" , MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
					Environment.Exit(0);
				}

				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

				Functions.CurrentApplication = "VH" + Assembly.GetEntryAssembly().GetName().Version.Major;

				// WPF elements otherwise format bound values as en-US; overriding the default
				// Language for every FrameworkElement makes bindings use the current culture.
				FrameworkElement.LanguageProperty.OverrideMetadata(
						typeof(FrameworkElement),
						new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name))
					);

				LicenseService.Singleton.Initialize(LicenseService.ApplicationTypeEnum.VO, Assembly.GetEntryAssembly().GetName().Version);
				// The license counts as valid when it grants any one of the three object
				// permissions.
				LicenseService.Singleton.LicenseValidationFunction = license => LicenseService.Singleton.HasPermission(VHPermission.ObjectsOtthymo) || LicenseService.Singleton.HasPermission(VHPermission.ObjectsQualhymo) || LicenseService.Singleton.HasPermission(VHPermission.ObjectsSWMM);
				if (!LicenseService.Singleton.ValidateLicense())
				{
					Environment.Exit(0);
				}
				else
				{
					LicenseService.Singleton.StartLicensingTimerCheck();
					VHPermission.Singleton.LicenseService = LicenseService.Singleton;

					InitializeEngineLicense();
					if ((e.Args != null) && e.Args.Length > 0)
					{
						// Only the first argument is used, stored in Application.Properties under
						// ProjectFilePath.
						Properties["ProjectFilePath"] = e.Args[0];
					}

					//clear any remaining temp screencaptures
					Functions.ClearTempFolder();

					base.OnStartup(e);

					// Assigned after base.OnStartup. The delegate reads Current.MainWindow.Title,
					// so it relies on a main window existing when license validation later fails.
					// It offers to save the project, then exits either way.
					LicenseService.Singleton.LicenseValidationExitFunction = delegate
						{
							if (MessageBox.Show(VO3.Properties.Resources.LICENSING_E_SAVE, Current.MainWindow.Title, MessageBoxButton.YesNo, MessageBoxImage.Question,
							                    MessageBoxResult.Yes) == MessageBoxResult.Yes)
							{
								VO3MainViewModel.Singleton.SaveCurrentProjectExecute(string.Empty, true, false);
							}
							Environment.Exit(0);
							return false;
						};
				}

				GC.Collect();
			}
			catch (Exception exc)
			{


				// Any startup exception is logged and ends the application through Shutdown.
				Logger.Log.Debug(exc);
				Shutdown();

			}
		}

		protected override void OnExit(ExitEventArgs e)
		{
			base.OnExit(e);

			//release license
			if (LicenseService.Singleton.SelectedLicense != null)
			{
				LicenseService.Singleton.SelectedLicense.ReleaseLicense();
			}

		}

		/// <summary>
		/// Records ArcGIS availability and extension checkouts as global permissions. The flag is
		/// set only on full success, after which repeated calls do nothing. A call that stops
		/// early, finds no available product or throws leaves the flag false, so a later call tries
		/// again.
		/// </summary>
		public static void InitializeEngineLicense()
		{
			try
			{
				if (_initalizedAppEngine)
				{
					return;
				}

				if (!LicenseService.Singleton.HasPermission(VHPermission.EnabledGISOtthymo) &&
					!LicenseService.Singleton.HasPermission(VHPermission.EnableGISQualhymo) &&
					!LicenseService.Singleton.HasPermission(VHPermission.EnableGISSWMM))
				{
					return;
				}

				ESRI.ArcGIS.RuntimeManager.Bind(ESRI.ArcGIS.ProductCode.Desktop);

				// Product codes are tried in enum declaration order, and the first one reporting
				// available is used.
				ESRI.ArcGIS.esriSystem.AoInitialize aoInit = new ESRI.ArcGIS.esriSystem.AoInitializeClass();
				//try to find a suitable license
				foreach (ESRI.ArcGIS.esriSystem.esriLicenseProductCode product in
					Enum.GetValues(typeof(ESRI.ArcGIS.esriSystem.esriLicenseProductCode)))
				{
					if (aoInit.IsProductCodeAvailable(product) == ESRI.ArcGIS.esriSystem.esriLicenseStatus.esriLicenseAvailable)
					{
						// ArcLicensed is set as soon as a product is available, even if the UseGIS
						// setting then stops initialization.
						LicenseService.Singleton.SetGlobalPermission(VHPermission.ArcLicensed, 1);

						// With GIS turned off in settings, the loop ends without initializing a
						// product, leaving the initialized flag false.
						if (!Settings.Singleton.UseGIS)
						{
							break;
						}

						//initialize license
						aoInit.Initialize(product);

						//check appropriate extensions
						aoInit.CheckOutExtension(ESRI.ArcGIS.esriSystem.esriLicenseExtensionCode.esriLicenseExtensionCode3DAnalyst);
						aoInit.CheckOutExtension(ESRI.ArcGIS.esriSystem.esriLicenseExtensionCode.esriLicenseExtensionCodeSpatialAnalyst);
						// Convert.ToInt32 turns the checkout result into 1 when the extension was
						// checked out and 0 otherwise.
						LicenseService.Singleton.SetGlobalPermission(VHPermission.Arc3DAnalystLicensed,
							Convert.ToInt32(aoInit.IsExtensionCheckedOut(ESRI.ArcGIS.esriSystem.esriLicenseExtensionCode.esriLicenseExtensionCode3DAnalyst)));
						LicenseService.Singleton.SetGlobalPermission(VHPermission.ArcSpatialAnalystLicensed,
							Convert.ToInt32(aoInit.IsExtensionCheckedOut(ESRI.ArcGIS.esriSystem.esriLicenseExtensionCode.esriLicenseExtensionCodeSpatialAnalyst)));

						//disable right click zoom out
						Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\ESRI\Desktop10.1\ArcMap\Settings");
						key.SetValue("ReverseMouseWheel", 0);

						_initalizedAppEngine = true;
						break;
					}
				}
			}
			catch (Exception exc)
			{
				Logger.Log.Debug(exc);

			}
		}

		/// <summary>
		/// Looks among the loaded modules for a csm.dll whose full path matches the active
		/// runtime's Bin copy, ignoring case. Calls LoadLibrary only if no match is loaded. Returns
		/// early when the file is missing, and swallows any exception.
		/// </summary>
		private static void PreLoadEsriCSM(bool debugOnly)
		{
			try
			{
				if (debugOnly && !Debugger.IsAttached)
					return;

				string csmPath = Path.Combine(ESRI.ArcGIS.RuntimeManager.ActiveRuntime.Path, "Bin\\CSM.dll");
				if (!File.Exists(csmPath))
					return;

				bool esriCsmIsLoaded = false;
				using (Process proc = Process.GetCurrentProcess())
				{
					foreach (ProcessModule module in proc.Modules)
					{
						if (module.ModuleName.ToLower() == "csm.dll")
						{
							if (csmPath.ToLower() == module.FileName.ToLower())
							{
								esriCsmIsLoaded = true;
								break;
							}
						}
					}
				}

				if (!esriCsmIsLoaded)
				{
					//pre-load the esri csm.dll
					LoadLibrary(csmPath);
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Sets CultureInfo's private static default-culture fields by reflection. The two
		/// field-name pairs each get their own try block, so a missing name in one pair does not
		/// stop the other; every failure is ignored.
		/// </summary>
		private static void SetDefaultCulture(CultureInfo culture)
		{
			Type type = typeof(CultureInfo);
			try
			{
				type.InvokeMember("s_userDefaultCulture",
						BindingFlags.SetField | BindingFlags.Static | BindingFlags.NonPublic,
						null,
						culture,
						new object[] { culture });

				type.InvokeMember("s_userDefaultUICulture",
					BindingFlags.SetField | BindingFlags.Static | BindingFlags.NonPublic,
					null,
					culture,
					new object[] { culture });
			}
			catch
			{ }

			try
			{
				type.InvokeMember("m_userDefaultCulture",
					BindingFlags.SetField | BindingFlags.Static | BindingFlags.NonPublic,
					null,
					culture,
					new object[] { culture });

				type.InvokeMember("m_userDefaultUICulture",
					BindingFlags.SetField | BindingFlags.Static | BindingFlags.NonPublic,
					null,
					culture,
					new object[] { culture });
			}
			catch
			{ }
		}
	}
}
