using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using VALRENO.Interface;
using VALRENO;

namespace LicenseManager.Licenses
{
	/// <summary>
	/// Base class for a license which provides default status
	/// </summary>
	public class AbstractLicenseValidator : VALRENOObject, ILicense
	{
		/// <summary>
		/// Enum for License status
		/// </summary>
		[TypeConverter(typeof(LocalizedEnumConverter))]
		public enum LicenseStatus
		{
			/// <summary>
			/// The license is valid
			/// </summary>
			Ok,
			
			/// <summary>
			/// The license version is older than the application version
			/// </summary>
			IncorrectVersion,
			
			/// <summary>
			/// The license has expired
			/// </summary>
			Expired,
			
			/// <summary>
			/// Licesnse is disabled e.g. returned from a trial license file
			/// </summary>
			Disabled,
			
			NoInternet,

			NotApplicable,

			NotPluggedIn,

			SessionLimit,

			/// <summary>
			/// Not Connected to license server
			/// </summary>
			CloudNotConnected,

			/// <summary>
			/// All seats used
			/// </summary>
			CloudAllLicensesInUse,

			CloudNoLicenseFile,

			NotCurrentHost,

			/// <summary>
			/// The license is invalid due to incorrect licensing country code
			/// </summary>
			IncorrectCountry,
		}

		/// <summary>
		/// Interface to the current license manager.  
		/// </summary>
		protected LicenseService _licenseService;

		#region ILicense Members

		/// <summary>
		/// The license version.
		/// </summary>
		public Version Version { get; set; }

		/// <summary>
		/// The date at which this license expires.
		/// </summary>
		public DateTime? ExpiryDate { get; set; }

		/// <summary>
		/// License status
		/// </summary>
		public LicenseStatus Status { get; set; }

		/// <summary>
		/// Stores the date & time from the internet to check validity of license across diferent time zones in which perpetual license was issued
		/// </summary>
		public static DateTime InternetDateTime { get; set; }

		#endregion

		/// <summary>
		/// Stores the list of permissions the user has purchased.
		/// </summary>
		private Dictionary<string, int> _permissions = new Dictionary<string, int>();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="licenseService"></param>
		protected AbstractLicenseValidator(LicenseService licenseService)
		{
			_licenseService = licenseService;
			
			

		}

		/// <summary>
		/// A virtual method called to determine if a license is readable.
		/// </summary>
		/// <returns></returns>
		public virtual bool ReadLicense()
		{
			return false;
		}

		/// <summary>
		/// A virtual method called to stop using a license.
		/// </summary>
		/// <returns></returns>
		public virtual void ReleaseLicense()
		{
		}

		/// <summary>
		/// Validates a license to see if it is valid based on the license version.
		/// </summary>
		/// <remarks>Should be called after ReadLicense</remarks>
		/// <returns></returns>
		public virtual bool ValidateLicense()
		{
			// A license that was never read has no Version and is always invalid.
			if (Version == null)
			{
				return false;
			}
			// Only major and minor are compared; a license for 5.2 accepts application 5.2 or 4.9
			// but rejects 5.3 or 6.0.
			if (_licenseService.ApplicationVersion.Major > Version.Major ||
				(_licenseService.ApplicationVersion.Major == Version.Major &&
				 _licenseService.ApplicationVersion.Minor > Version.Minor))
			{
				Status = LicenseStatus.IncorrectVersion;
				return false;
			}
			// Network time is used when available; DateTime.MaxValue marks it as unavailable, and
			// then the local date is used instead.
			if (ExpiryDate != null && InternetDateTime != DateTime.MaxValue && ExpiryDate < InternetDateTime)
			{
				Status = LicenseStatus.Expired;
				return false;
			}
			else if (ExpiryDate != null && ExpiryDate < DateTime.Today)
			{
				Status = LicenseStatus.Expired;
				return false;
			}
			// Status is reset to Ok here, so a license that was Expired earlier becomes Ok once it
			// validates again.
			Status = LicenseStatus.Ok;
			return true;
		}

		/// <summary>
		/// Sets a license permission
		/// </summary>
		/// <param name="permission"></param>
		/// <param name="value"></param>
		protected void SetPermission(string permission, int value)
		{
			// Keys are stored lower case, so permission lookups ignore case; a repeated name
			// overwrites the earlier value.
			permission = permission.ToLowerInvariant();
			if (!_permissions.ContainsKey(permission))
			{
				_permissions.Add(permission, value);
				return;
			}
			//must be in there
			_permissions[permission] = value;
		}

		/// <summary>
		/// Returns the max value for a particular permission
		/// </summary>
		/// <param name="permission"></param>
		/// <returns></returns>
		public int GetPermission(string permission)
		{
			permission = permission.ToLowerInvariant();
			if (!_permissions.ContainsKey(permission))
			{
				// An unknown permission counts as 0, meaning not granted.
				return 0;
			}
			else
			{
				return _permissions[permission];
			}
		}

		/// <summary>
		/// Clears a license of permissions
		/// </summary>
		protected void ClearPermission()
		{
			_permissions.Clear();
		}

		/// <summary>
		/// Property to return all permissions as a string
		/// </summary>
		public string PermissionsString
		{
			get
			{
				var sb = new StringBuilder();
				foreach (string p in _permissions.Keys)
				{
					// Permissions of 0 or less are left out of the display string.
					if (_permissions[p] > 0)
					{
						sb.AppendFormat("{0} = {1} \n", p.ToUpper(), _permissions[p]);
					}
				}
				return sb.ToString();
			}
		}
	}
}
