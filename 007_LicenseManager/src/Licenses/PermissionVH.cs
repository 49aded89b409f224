/*
 * String keys passed to SetPermission by both the dongle and cloud VH licenses, so either source
 * fills the same named permissions; the dongle path sets every key except EnabledDeveloperTools.
 */
namespace LicenseManager.Licenses
{
    public static class PermissionVH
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
    }
}
