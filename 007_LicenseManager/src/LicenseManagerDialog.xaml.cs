/*
 * Shows the licenses held by the shared LicenseService singleton and lets the user add, remove,
 * refresh and pick one. After construction, a deferred callback reports a pending multiple-license
 * or invalid-license flag once, clears both flags and focuses the license grid. Removal deletes a
 * file license only when another license still validates, and then selects that other license.
 * Selection refreshes the static internet time, validates, stores the license as the service's
 * SelectedLicense and closes, setting DialogResult only when shown modally.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using VALRENO.Common.Belletec;
using VALRENO.Interface;
using LicenseManager.Licenses;
using LicenseManager.Properties;
using Microsoft.Win32;

namespace LicenseManager
{
	/// <summary>
	/// Interaction logic for LicenseManagerDialog.xaml
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
		Justification = "Contacts lots of components =)")]
	public partial class LicenseManagerDialog : Window
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public LicenseManagerDialog()
		{
			DataContext = LicenseService.Singleton;
			InitializeComponent();
			// ContextIdle runs the callback after the constructor returns and the dispatcher is
			// idle, so the window exists to own the message boxes.
			Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
				new ThreadStart(
					() =>
					{
						// When both flags are set, only the multiple-license message is shown.
						if (LicenseService.Singleton.MoreThanOnceLicense)
						{
							MessageBox.Show(this, Properties.Resources.LICENSEMANAGER_E_MUTIPLELICENSE, Title,
								MessageBoxButton.OK, MessageBoxImage.Asterisk);
						}
						else if (LicenseService.Singleton.LicenseInvalid)
						{
							MessageBox.Show(this, Properties.Resources.LICENSEMANAGER_E_LICENCEERROR, Title,
								MessageBoxButton.OK, MessageBoxImage.Hand);
						}
						// Both flags live on the singleton and are cleared whatever was shown, so
						// opening the dialog again does not repeat the message.
						LicenseService.Singleton.MoreThanOnceLicense = false;
						LicenseService.Singleton.LicenseInvalid = false;
						_dgLicenses.Focus();
						Keyboard.Focus(_dgLicenses);
					}));
		}

		#region Events

		/// <summary>
		///     Event for AddLicenseFile being clicked
		/// </summary>
		/// <param name="sender"> </param>
		/// <param name="e"> </param>
		private void AddLicenseFile_Click(Object sender, RoutedEventArgs e)
		{
			// Show a file opener
			var openFileDialog = new OpenFileDialog
			{
				Title = Properties.Resources.LICENSEMANAGER_SELECTFILE,
				Filter = Properties.Resources.LICENSEMANAGER_FILE
			};
			bool? ret = openFileDialog.ShowDialog();
			string filepath = openFileDialog.FileName;
			// ShowDialog returns a nullable bool, and only an explicit true (OK) continues;
			// cancelling leaves the license list untouched.
			if (ret.HasValue && ret.Value)
			{
				if (!String.IsNullOrWhiteSpace(filepath))
				{
					// A path that no longer exists is ignored without a message.
					if (System.IO.File.Exists(filepath))
					{
						// Initial value only; AddCloudLicenseFile sets status through the ref
						// parameter and it is shown when the add fails.
						AbstractLicenseValidator.LicenseStatus status = AbstractLicenseValidator.LicenseStatus.Disabled;
						if (!LicenseService.Singleton.AddCloudLicenseFile(filepath, ref status))
						{
							MessageBox.Show(
								Properties.Resources.LICENSEMANAGER_E_INVALIDLICENSEFILE + string.Format("(Status: {0})", status),
								Title, MessageBoxButton.OK, MessageBoxImage.Warning);
						}
					}
				}
			}
		}

		private void CopyHardwareID_Click(Object sender, RoutedEventArgs e)
		{
			Clipboard.SetText(LicenseService.Singleton.HardwareID);
			MessageBox.Show("Hardware ID is copied to clipboard.", "License Manager", MessageBoxButton.OK,
				MessageBoxImage.Asterisk);
		}

		private void RemoveLicenseFile_Click(Object sender, RoutedEventArgs e)
		{
			// The 'as' cast yields null for items that are not LicenseFile, so only file licenses
			// can be removed; for anything else the click does nothing.
			var selectedLicense = _dgLicenses.SelectedItem as LicenseFile;
			if (selectedLicense == null)
			{
				return;
			}
			ILicense nextLicenseToSelect = null;
			// Takes the first other license that validates. ValidateLicense can also change that
			// license's Status while scanning.
			foreach (ILicense license in LicenseService.Singleton.AvailableLicenses)
			{
				if (!license.Equals(selectedLicense) && license.ValidateLicense())
				{
					nextLicenseToSelect = license;
					break;
				}
			}
			if (nextLicenseToSelect == null)
			{
				MessageBox.Show(
					"The selected license is the only validated license."
					+ " Removing it would cause the application shut down.", "License Manager",
					MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
			if (MessageBox.Show("Do you want to remove the license file?", "License Manager",
				MessageBoxButton.YesNoCancel, MessageBoxImage.Question)
				== MessageBoxResult.Yes)
			{
				// Removes the entry from the bound collection, deletes the file, then selects the
				// fallback, which closes the window.
				LicenseService.Singleton.AvailableLicenses.Remove(selectedLicense);
				selectedLicense.RemoveLicenseFile();
				selectLicense(nextLicenseToSelect);
			}
		}

		private void bnClose_Click(Object sender, RoutedEventArgs e)
		{
			// Closed without a DialogResult, ShowDialog gives false; LicenseManager.exe does not show
			// this window modally, where setting DialogResult throws.
			Close();
		}

		private void ReadLicenses_Click(Object sender, RoutedEventArgs e)
		{
			// Clears the log first, so it shows only the output of this refresh.
			LicenseService.Singleton.ClearLog();
			LicenseService.Singleton.GetTimeAndUpdateDongleLicenses();
		}

		private void SelectLicenses_Click(Object sender, RoutedEventArgs e)
		{
			var selectedLicense = _dgLicenses.SelectedItem as ILicense;
			selectLicense(selectedLicense);
		}

		private void selectLicense(ILicense selectedLicense)
		{
			// Refreshed on every call, before the null check, because the static value is read by
			// every validator; file licenses report NoInternet when it equals DateTime.MaxValue.
			AbstractLicenseValidator.InternetDateTime = Timing.GetNetworkTime();
			if (null == selectedLicense)
			{
				MessageBox.Show(Properties.Resources.LICENSEMANAGER_E_SELECTLICENSE, Title, MessageBoxButton.OK,
					MessageBoxImage.Warning);
				return;
			}
			if (!selectedLicense.ValidateLicense())
			{
				MessageBox.Show(Properties.Resources.LICENSEMANAGER_E_INVALIDLICENSE, Title, MessageBoxButton.OK,
					MessageBoxImage.Warning);
				return;
			}
			// SelectedLicense is only set once validation has passed; DialogResult true then
			// reports success to the caller that shows this window modally (not LicenseManager.exe).
			LicenseService.Singleton.SelectedLicense = selectedLicense;

			if (ComponentDispatcher.IsThreadModal)
				DialogResult = true;
			Close();
		}

		private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Enter acts like the select button, and Handled stops any further handling of the
				// key.
				SelectLicenses_Click(sender, e);
				e.Handled = true;
			}
		}

		#endregion

		private void btnGetHostId_Click(object sender, RoutedEventArgs e)
		{
			Clipboard.SetText(LicenseRLMCloud.getHarddiskHostId());
			MessageBox.Show("HostID copied to clipboard.", "License Manager", MessageBoxButton.OK,
				MessageBoxImage.Asterisk);
		}
	}
}
