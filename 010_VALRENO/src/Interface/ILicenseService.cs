namespace VALRENO.Interface
{
    /// <summary>
    /// Service level access to permissions, based on the license held in SelectedLicense.
    /// </summary>
    public interface ILicenseService
    {
        /// <summary>
        /// Gets a value for specific permission
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        int GetPermission(string permission);

        /// <summary>
        /// Returns true if has specific permission
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        bool HasPermission(string permission);


        ILicense SelectedLicense { get; set; }
    }
}
