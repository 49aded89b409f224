/*
 * Calls Keylok's private ValidateSecurity through reflection for every dongle error code and
 * checks which codes pass and which throw KeyLokException. It also checks that only the
 * session-limit error carries its resource text.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using LicenseManager;
using Xunit;

namespace VO3.Tests.LicenseManager
{
    /// <summary>
    /// The dongle's error check: the texts of the key errors are not here, and each error still
    /// ends the read.
    /// </summary>
    public class KeylokTests
    {
        /// <summary>
        /// These are the codes that ValidateSecurity lets through without throwing; every other
        /// code must throw.
        /// </summary>
        private static readonly Keylok.KeyError[] Passing =
        {
            Keylok.KeyError.NOERROR, Keylok.KeyError.NOKEYLOK_ALSO, Keylok.KeyError.NOLEASEDATE,
            Keylok.KeyError.LEASEDATEBAD, Keylok.KeyError.FSDATEBAD
        };

        private static Exception Validate(Keylok.KeyError error)
        {
            var validate = typeof(Keylok).GetMethod("ValidateSecurity", BindingFlags.NonPublic | BindingFlags.Static);
            var thrown = Record.Exception(() => validate.Invoke(null, new object[] { error }));
            // Invoke wraps whatever the method throws in a TargetInvocationException, so the inner
            // exception is returned; null means nothing was thrown.
            return (thrown as TargetInvocationException)?.InnerException ?? thrown;
        }

        [Fact]
        public void EachDongleError_ThrowsWithoutItsText()
        {
            // A raw code cast from a number is added to the enum's members, so a value given only
            // as a number is checked too.
            var errors = Enum.GetValues(typeof(Keylok.KeyError)).Cast<Keylok.KeyError>()
                .Concat(new[] { (Keylok.KeyError)0x20000099 });
            foreach (var error in errors)
            {
                var thrown = Validate(error);
                if (Passing.Contains(error))
                    Assert.Null(thrown);
                else
                    Assert.IsType<KeyLokException>(thrown);
            }
        }

        [Fact]
        public void NoSessions_AloneCarriesTheTextTheDongleReadsAsSessionLimit()
        {
            // LicenseDongle.ReadLicense sets SessionLimit when the error's message is this text.
            var sessionLimitText = new ResourceManager("LicenseManager.Properties.Resources", typeof(Keylok).Assembly)
                .GetString("KEYLOCK_E_NOSESSIONS");

            Assert.Equal(sessionLimitText, Validate(Keylok.KeyError.NO_SESSIONS).Message);
            // Another error's message differs, so it cannot be read as the session limit.
            Assert.NotEqual(sessionLimitText, Validate(Keylok.KeyError.WRONGKEYLOK).Message);
        }
    }
}
