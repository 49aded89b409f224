/*
 * Reads a file license through the base class, then fills the permission table from the parsed
 * details. Numeric entries are stored as counts, and flag entries are stored as 1 or 0. Missing
 * keys become 0, and PermissionsString is announced afterwards. The return value is only the base
 * read-and-validate result.
 */
using System;
using VALRENO.Common.Belletec;

namespace LicenseManager.Licenses
{
	/// <summary>
	/// A Class for reading, validating, loading a license file Voy Hazel
	/// </summary>
	public class LicenseFileVH : LicenseFile
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="licenseService"></param>
		/// <param name="filepath"></param>
		public LicenseFileVH(LicenseService licenseService, string filepath) : base(licenseService, filepath) 
		{
		}

		/// <summary>
		/// Reads VoyHazel 7 style license file
		/// </summary>
		/// <returns></returns>
		public override bool ReadLicense()
		{
			bool isOK = false;
			try
			{
				// Permissions below are still loaded when validation fails, because that step
				// depends only on whether details were parsed.
				if (base.ReadLicense())
				{
					isOK = true;
				}
				// licenseDetails is the base class's collection, which stays as it was when the
				// file is missing. In that case no permission is touched.
				if (licenseDetails.Count > 0)
				{
					//set the permissions
					SetPermission(PermissionVH.ObjectsOtthymo, Convert.ToInt32((licenseDetails["maxobjects"] ?? "0")));
					// Example: a missing key becomes "0", giving 0. Non-numeric text throws
					// FormatException, which is not caught here.
					SetPermission(PermissionVH.ObjectsQualhymo, Convert.ToInt32((licenseDetails["maxobjectsqualhymo"] ?? "0")));
					SetPermission(PermissionVH.ObjectsSWMM, Convert.ToInt32((licenseDetails["maxobjectsswmm"] ?? "0")));
					// Convert.ToBoolean ignores case, so "True" becomes 1 and "false" or a missing
					// key becomes 0.
					SetPermission(PermissionVH.EnabledGISOtthymo, Convert.ToInt32(Convert.ToBoolean((licenseDetails["gisotthymo"] ?? "false"))));
					SetPermission(PermissionVH.EnableGISQualhymo, Convert.ToInt32(Convert.ToBoolean((licenseDetails["gisqualhymo"] ?? "false"))));
					SetPermission(PermissionVH.EnableGISSWMM, Convert.ToInt32(Convert.ToBoolean((licenseDetails["gisswmm"] ?? "false"))));
					SetPermission(PermissionVH.EnabledMicroDrainage, Convert.ToInt32(Convert.ToBoolean((licenseDetails["gismicrodrainage"] ?? "false"))));
					SetPermission(PermissionVH.EnabledDRMT, Convert.ToInt32(Convert.ToBoolean((licenseDetails["gisDRMT"] ?? "false"))));
					SetPermission(PermissionVH.EnabledDeveloperTools, Convert.ToInt32(Convert.ToBoolean((licenseDetails["devtools"] ?? "false"))));
					SetPermission(PermissionVH.EnabledLID, Convert.ToInt32(Convert.ToBoolean((licenseDetails["lid"] ?? "false"))));
				}
				//enables the permission string to be updated
				OnPropertyChanged("PermissionsString");
			}
			catch (KeyLokException)
			{
				//swallow
			}
			return isOK;
		}
	}
}
