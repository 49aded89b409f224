/*
 * Reads a license from a USB key through the Keylok wrapper and turns the key's registers into
 * license state. When the key is present, ReadLicense authorizes access and reads the serial
 * number. UpdateDongle then asks the license server for that serial's register values and writes
 * them to the key. After that, ReadLicense reads all sixteen registers back, unpacks the version,
 * the license type and the option entries, and hands over to the base validation. ValidateLicense
 * re-runs the whole read when a different key is plugged in. Subclasses supply the key's codes and
 * turn `register` and `_options` into permissions.
 */
using System;
using NLog;

namespace LicenseManager.Licenses
{
    public class LicenseDongle : AbstractLicenseValidator
    {
        #region DongleParameters
        public Keylok Keylock { get; set; }
        public ushort? SerialNumber { get; set; }
        public Int32 Users { get; set; }
        public Int32 MaxUsers { get; set; }
        private DongleLicenseTypes DongleLicenseType { get; set; }

        /// <summary>
        /// Raw values of the key's sixteen registers, refilled on each successful ReadLicense;
        /// register 0 holds the license type, 1 the version and 3 the option entries, while
        /// subclasses read further entries.
        /// </summary>
        protected Int64[] register = new Int64[16];
        /// <summary>
        /// Entry i is what Keylok.GetRegisterBitValue returns for index i of register 3, so all
        /// sixteen entries come from that one register.
        /// </summary>
        protected Int32[] _options = new Int32[16];

        /// <summary>
        /// Cast directly from chunk 0 of register 0, so a stored value outside 0..4 still casts
        /// without error; only DISABLED is treated specially by ReadLicense.
        /// </summary>
        public enum DongleLicenseTypes
        {
            DISABLED = 0,
            UNLIMITED,
            LIMITEDRUNS,
            EXPIRATION,
            DEMO
        }
        #endregion

        public string Type { get { return "Dongle"; } }
        /// <summary>
        /// Protected so only a subclass can build one, since each subclass supplies its own
        /// KeyLokCode; Status stays NotPluggedIn until ReadLicense runs.
        /// </summary>
        protected LicenseDongle(LicenseService licenseService,
            KeyLokCode keylokCode)
            : base(licenseService)
        {
            Keylock = new Keylok(keylokCode);
            Status = LicenseStatus.NotPluggedIn;
        }

        public override bool ReadLicense()
        {
            var hasPassed = false;
            try
            {
                if (Keylock.IsPresent())
                {
                    Keylock.AuthorizeRead();
                    Keylock.AuthorizeWrite();

                    // The serial must be read before UpdateDongle, because the server lookup is
                    // keyed on it.
                    SerialNumber = Keylock.ReadSerialNumber();
                    // Runs before the registers are read so that, when the server answers, the
                    // values read below are the freshly written ones; a failed update is only
                    // logged and reading continues with whatever the key holds.
                    UpdateDongle();
                    for (var i = 0; i < register.Length; i++)
                    {
                        register[i] = Keylock.ReadRegister(i);
                    }
                    for (var i = 0; i < _options.Length; i++)
                    {
                        _options[i] = Keylok.GetRegisterBitValue(register[3], i);
                    }
                    // Major version comes from chunk 0 of register 1 and minor from chunk 1.
                    Version = new Version(Keylok.GetRegisterChunkValue(register[1], Keylok.Registerchunk.Chunk0),
                        Keylok.GetRegisterChunkValue(register[1], Keylok.Registerchunk.Chunk1));
                    DongleLicenseType =
                        (DongleLicenseTypes)
                            Keylok.GetRegisterChunkValue(register[0], Keylok.Registerchunk.Chunk0);

                    Users = Keylock.ReadMaxUsers();
                    MaxUsers = Keylock.ReadAbsoluteMaxUsers();
                    ExpiryDate = Keylock.GetExpirationDate();
                    _licenseService.AddLog("Version: " + Version);
                    _licenseService.AddLog(string.Format("Users: {0} / {1}", Users, Keylock.ReadAbsoluteMaxUsers()));
                    _licenseService.AddLog("Dongle Type: " + DongleLicenseType);
                    for (var i = 0; i < register.Length; i++)
                    {
                        _licenseService.AddLog(string.Format("Register [{0}]:\t{1}", i, register[i]));
                    }

                    // A disabled key skips validation, so hasPassed stays false.
                    if (DongleLicenseType == DongleLicenseTypes.DISABLED)
                    {
                        Status = LicenseStatus.Disabled;
                    }
                    else
                    {
                        hasPassed = ValidateLicense();

                    }
                }
                else
                {
                    // Clears every value from an earlier read so a removed key does not leave
                    // stale serial, expiry or permissions behind.
                    DongleLicenseType = DongleLicenseTypes.DISABLED;
                    SerialNumber = null;
                    ClearPermission();
                    ExpiryDate = null;
                    Status = LicenseStatus.NotPluggedIn;
                    _licenseService.AddLog("Unable to detect dongle");
                }
            }
            catch (KeyLokException e)
            {
                // Only the no-sessions error changes Status; other KeyLokExceptions are just
                // logged, and any other exception type escapes this method before the
                // notifications below.
                if (e.Message == Properties.Resources.KEYLOCK_E_NOSESSIONS)
                {
                    Status = LicenseStatus.SessionLimit;
                }
                _licenseService.AddLog("Error -> " + e.Message);
            }
            OnPropertyChanged("Type");
            OnPropertyChanged("Status");
            OnPropertyChanged("SerialNumber");
            OnPropertyChanged("Version");
            OnPropertyChanged("DongleLicenseType");
            OnPropertyChanged("Users");
            OnPropertyChanged("ExpiryDate");

            return hasPassed;
        }
        /// <summary>
        /// Builds a new SOAP client on each call and sends the application code with the serial; a
        /// null serial goes out as 0 because Convert.ToInt32(object) maps null to 0.
        /// </summary>
        public void UpdateDongle()
        {
            try
            {
                Belletec.License.LicenseServerPortTypeClient client = new Belletec.License.LicenseServerPortTypeClient();
                var lm = client.GetApplicationDongleLicense(Keylock.KeyLokCodes.ApplicationCode, Convert.ToInt32(SerialNumber));
                _licenseService.AddLog("SerialNumber =" + SerialNumber);
                if (lm == null)
                {
                    _licenseService.AddLog("Error -> Unable to update dongle as serial number does not exist in the database.");
                }
                else
                {
                    for (int i = 0; i < 16; i++)
                    {

                        // Reads the response properties Register0 to Register15 by reflection. A
                        // missing property or a value outside 0..65535 throws, and like any other
                        // failure here it ends in the catch below with the same connection
                        // message.
                        Keylock.WriteRegister(i, Convert.ToUInt16(lm.GetType().GetProperty("Register" + i).GetValue(lm, null)));
                    }
                    // When the server gives no user count, the key keeps its current one.
                    if (lm.NetworkMaxUsers != null)
                        Keylock.WriteMaxUsers((int)lm.NetworkMaxUsers);
                    DateTime dt;
                    // An empty or unparseable expiry string passes null to WriteExpirationDate
                    // instead of a date.
                    if (DateTime.TryParse(lm.ExpiryDate, out dt))
                    {
                        Keylock.WriteExpirationDate(dt);
                    }
                    else
                    {
                        Keylock.WriteExpirationDate(null);
                    }


                    _licenseService.AddLog("Dongle Updated sucessfully");
                }
            }
            catch (Exception)
            {
                _licenseService.AddLog("Error -> Unable to Update dongle. Cannot establish connection to the license server.");
                return ;
            }
        }

        /// <summary>
        /// If the plugged-in serial differs from the cached one, the full ReadLicense is re-run.
        /// That inner ReadLicense calls back into this method, but the serials now match, so the
        /// recursion stops after one level. Any exception, and an absent key, yields false without
        /// touching Status.
        /// </summary>
        public override bool ValidateLicense()
        {
            var hasPassed = false;
            try
            {
                if (Keylock.IsPresent())
                {
                    Keylock.AuthorizeRead();
                    if (SerialNumber != Keylock.ReadSerialNumber())
                    {
                        ReadLicense();
                    }
                    hasPassed = base.ValidateLicense();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return hasPassed;
        }
    }
}
