using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Net.NetworkInformation;
using VALRENO.Common.Belletec;
using VALRENO.Interface;

namespace LicenseManager.Licenses
{
	/// <summary>
	/// A Class for reading, validating, loading a license file
	/// </summary>
	public class LicenseFile : AbstractLicenseValidator, ILicense
	{
		/// <summary>
		/// The filepath & name of the license file.
		/// </summary>
		private string _filePath;

		/// <summary>
		/// The type of a license.
		/// </summary>
		public string Type
		{
			get { return "File"; }
		}

		/// <summary>
		/// Stores the license details once a license has been loaded
		/// </summary>
		protected NameValueCollection licenseDetails = new NameValueCollection();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="licenseService"></param>
		/// <param name="filepath"></param>
		public LicenseFile(LicenseService licenseService, string filepath) : base(licenseService)
		{
			_filePath = filepath;
		}

		/// <summary>
		/// Reads a license and performs validation. 
		/// </summary>
		/// <returns></returns>
		public override bool ReadLicense()
		{
			bool isOK = false;
			var fileInfo = new FileInfo(_filePath);
			try
			{
				if (fileInfo.Exists)
				{
					// The application version is passed as a decimal, e.g. 5.2 becomes 5 + 2/10.0
					// = 5.2; a minor of 10 or more would carry into the next whole number.
					licenseDetails = Parser.Parsefile(_filePath, _licenseService.ApplicationType.ToString().ToLowerInvariant(), _licenseService.ApplicationVersion.Major + (_licenseService.ApplicationVersion.Minor / 10.0));
				}
				// If the file is missing, licenseDetails keeps its earlier contents, which is
				// empty unless the file was read before.
				if (licenseDetails.Keys.Count > 0)
				{
					// The "ver" entry needs at least two dot-separated numeric parts, or the parse
					// throws.
					string[] version = licenseDetails["ver"].Split('.');
					Version = new Version(Convert.ToInt32(version[0]), Convert.ToInt32(version[1]));
					ExpiryDate = Convert.ToDateTime(licenseDetails["expiry"]);
					isOK = ValidateLicense();
				}
				//firethe property changed
				OnPropertyChanged("Type");
				OnPropertyChanged("Status");
				OnPropertyChanged("SerialNumber");
				OnPropertyChanged("Version");
				OnPropertyChanged("DongleLicenseType");
				OnPropertyChanged("Users");
				OnPropertyChanged("ExpiryDate");
			}
			catch (KeyLokException)
			{
				//swallow
			}
			return isOK;
		}

		/// <summary>
		/// Validate the license file.
		/// </summary>
		/// <returns></returns>
		public override bool ValidateLicense()
		{
			// File licenses require a network and a network time; without either the status is
			// NoInternet before version or expiry are checked.
			if (!NetworkInterface.GetIsNetworkAvailable())
			{
				Status = LicenseStatus.NoInternet;
				return false;
			}
			if (DateTime.MaxValue == AbstractLicenseValidator.InternetDateTime)
			{
				Status = AbstractLicenseValidator.LicenseStatus.NoInternet;
				return false;
			}
			return base.ValidateLicense();
		}

		/// <summary>
		/// Removes all the license file related data
		/// </summary>
		public void RemoveLicenseFile()
		{
			// Any failure while deleting is ignored, so the license leaves the list even when the
			// file stays on disk.
			try
			{
				File.Delete(_filePath);
			}
			catch
			{
			}
		}
	}
}
