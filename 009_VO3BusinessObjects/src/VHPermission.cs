/*
 * Holds the permission keys the application checks and one shared instance that asks a license
 * service for them.
 */
using System.Windows.Threading;
using VALRENO.Interface;

namespace VO3.BusinessObjects
{
    public class VHPermission : VALRENO.VALRENOObject
    {
        public static string ObjectsOtthymo = "Objects Otthymo";
        public static string ObjectsQualhymo = "Objects Qualhymo";
        public static string ObjectsSWMM = "Objects SWMM";
        public static string EnabledGISOtthymo = "Enabled GIS Otthymo";
        public static string EnableGISQualhymo = "Enable GIS Qualhymo";
        public static string EnableGISSWMM = "Enable GIS SWMM";
        public static string EnabledMicroDrainage = "Enabled MicroDrainage";
        public static string EnabledDRMT = "Enabled DRMT";
        public static string EnabledDeveloperTools = "Enabled Developer Tools";
        public static string EnabledLID = "Enabled LID";
        public static string ArcLicensed = "ArcEngine";
        public static string Arc3DAnalystLicensed = "ArcEngine-3D Analyst";
        public static string ArcSpatialAnalystLicensed = "ArcEngine-Spatial Analyst";

        /// <summary>
        /// Created by the static constructor before first use, though the public setter can replace
        /// it.
        /// </summary>
        public static VHPermission Singleton { get; set; }
        public ILicenseService LicenseService { get; set; }

        static VHPermission()
        {
            Singleton = new VHPermission();
        }

        /// <summary>
        /// A value above zero from the service means granted, and zero or less means denied.
        /// LicenseService must be assigned before the first call.
        /// </summary>
        public bool HasPermission(string permission)
        {
            return LicenseService.GetPermission(permission) > 0;
        }
    }
}
