/*
 * Drives the licence service singleton and single licence objects through the refusals of the
 * licence check. The cases are no cloud and no dongle, a bad licence file, a licence version below
 * the application's, and expiry judged by network or local time.
 */
using System;
using System.IO;
using System.Linq;
using LicenseManager;
using LicenseManager.Licenses;
using Xunit;

namespace VO3.Tests.LicenseManager
{
    /// <summary>
    /// The licence check refuses as its code says. The network time is set here, not fetched.
    /// </summary>
    public class LicenseCheckTests
    {
        /// <summary>
        /// The service is one shared instance, so state set by an earlier test stays. Every test
        /// passes through here to set the application type, the version and the network time again.
        /// </summary>
        private static LicenseService Service(Version applicationVersion)
        {
            var service = LicenseService.Singleton;
            service.ApplicationType = LicenseService.ApplicationTypeEnum.VO;
            service.ApplicationVersion = applicationVersion;
            AbstractLicenseValidator.InternetDateTime = DateTime.MaxValue;
            return service;
        }

        [Fact]
        public void NoCloudNoDongle_NothingSelected()
        {
            var service = Service(new Version(5, 0));
            // Licences and a selection left by other tests are cleared so the read starts empty.
            service.AvailableLicenses.Clear();
            service.SelectedLicense = null;

            service.ReadAvailableLicenses();

            Assert.Null(service.SelectedLicense);
            Assert.False(service.HasPermission(PermissionVH.ObjectsOtthymo));
            Assert.Equal(AbstractLicenseValidator.LicenseStatus.CloudNotConnected,
                service.AvailableLicenses.OfType<LicenseRLMCloudVH>().Single().Status);
            Assert.Equal(AbstractLicenseValidator.LicenseStatus.NotPluggedIn,
                service.AvailableLicenses.OfType<LicenseDongleVH>().Single().Status);
            Assert.DoesNotContain(service.AvailableLicenses, license => license.ValidateLicense());
        }

        [Fact]
        public void LicenseFileWithBadSignatureForAnotherHost_Refused()
        {
            var service = Service(new Version(5, 0));
            var path = Path.GetTempFileName();
            try
            {
                // The file names another host and carries a checksum that fails the signature
                // check, as the test's name says.
                File.WriteAllText(path, "aid=vo ver=any expiry=never hostid=another-host maxobjects=100\n"
                    + "checksum=AAAA\n");
                var license = new LicenseFileVH(service, path);

                Assert.False(license.ReadLicense());
                // A refused file leaves no version and grants none of the permission.
                Assert.Null(license.Version);
                Assert.Equal(0, license.GetPermission(PermissionVH.ObjectsOtthymo));
                Assert.False(license.ValidateLicense());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void VersionBelowApplication_IncorrectVersion()
        {
            // A licence of version 5.0 against application 5.1 is refused as an older version.
            var license = new LicenseRLMCloudVH(Service(new Version(5, 1))) { Version = new Version(5, 0) };

            Assert.False(license.ValidateLicense());
            Assert.Equal(AbstractLicenseValidator.LicenseStatus.IncorrectVersion, license.Status);
        }

        [Fact]
        public void ExpiryPassedByNetworkTime_ExpiredThoughLocalClockIsEarlier()
        {
            var license = new LicenseRLMCloudVH(Service(new Version(5, 0)))
            {
                Version = new Version(5, 0),
                ExpiryDate = DateTime.Today.AddDays(1)
            };
            // This is set after Service, which resets the network time to DateTime.MaxValue. Here
            // the network time is two days on, past the expiry of tomorrow.
            AbstractLicenseValidator.InternetDateTime = DateTime.Today.AddDays(2);

            Assert.False(license.ValidateLicense());
            Assert.Equal(AbstractLicenseValidator.LicenseStatus.Expired, license.Status);
        }

        [Fact]
        public void ExpiryPassedWithoutNetworkTime_Expired()
        {
            var license = new LicenseRLMCloudVH(Service(new Version(5, 0)))
            {
                Version = new Version(5, 0),
                ExpiryDate = DateTime.Today.AddDays(-1)
            };

            // Yesterday's expiry is past by the local clock as well.
            Assert.False(license.ValidateLicense());
            Assert.Equal(AbstractLicenseValidator.LicenseStatus.Expired, license.Status);
        }
    }
}
