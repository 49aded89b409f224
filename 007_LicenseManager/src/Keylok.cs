/*
 * Talks to a hardware key through the driver's KFUNC export. Each operation sends a command code
 * from the fields below with up to three arguments, and gets back a 32-bit answer whose low and
 * high 16-bit halves carry the result. Most calls are followed by ValidateSecurity, which reads
 * the driver's error and throws KeyLokException for failing codes. IsPresent ends any open session
 * and then runs a two-step exchange built from KeyLokCodes. The static helpers split a register
 * word into nibbles, bytes or single bits.
 */
using System;
using System.Runtime.InteropServices;
using VALRENO;


namespace LicenseManager
{
    public class Keylok
    {
        /// <summary>
        /// The command code goes first; callers cast the answer to UInt16 or split it into its two
        /// halves.
        /// </summary>
        [DllImport("NWKL2_32.DLL", CharSet = CharSet.Auto, EntryPoint = "KFUNC")]
        private static extern uint KFUNC(int arg1, int arg2, int arg3, int arg4);

        /// <summary>
        /// ValidateSecurity casts this value to KeyError after each checked call.
        /// </summary>
        [DllImport("NWKL2_32.DLL", CharSet = CharSet.Auto, EntryPoint = "_GETLASTKEYERROR@0")]
        private static extern long GETLASTKEYERROR();

        /// <summary>
        /// Set by the constructor and read again on every IsPresent, AuthorizeRead and
        /// AuthorizeWrite call.
        /// </summary>
        public KeyLokCode KeyLokCodes;
        /// <summary>
        /// Command codes sent as KFUNC's first argument; Terminate ends the current session.
        /// </summary>
        private UInt16 Terminate = 0xffff;
        private UInt16 KLCheck = 1;
        private UInt16 ReadAuth = 2;
        private UInt16 GetSN = 3;
        private UInt16 GetVarWord = 4;
        private UInt16 WriteAuth = 5;
        private UInt16 WriteVarWord = 6;
        private UInt16 SetExpDate = 10;
        private UInt16 GetExpDate = 8;
        private UInt16 CheckExpDate = 9;
        private UInt16 SetMaxUsers = 11;
        private UInt16 GetMaxUsers = 12;
        private UInt16 GetAbsoluteMaxUsers = 32;

        public Keylok(KeyLokCode companyCodes)
        {
            KeyLokCodes = companyCodes;
        }

        /// <summary>
        /// Rotates a 16-bit value left by n, for n from 0 to 15. The shift can push bits past bit
        /// 15, and tmp &gt;&gt; 16 brings them back in at the bottom. Example: val 0x8001 and n 1
        /// give tmp 0x10002, low half 0x0002 and carried bit 1, so the result is 0x0003.
        /// </summary>
        public UInt16 RotateLeft(UInt16 val, Int32 n)
        {
            Int32 tmp = ((Int32)(val << n));
            return (ushort)(tmp & 0xffff | (tmp >> 16));
        }
        public bool IsPresent()
        {
            // The session is terminated first, so the check below starts from a fresh session.
            // Without the key driver installed there is no key to find.
            try
            {
                KFUNC(Terminate, 0, 0, 0);
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
            // Step one sends the three validate codes; both halves of its answer become the inputs
            // of step two.
            UInt32 ulVal = KFUNC(KLCheck, KeyLokCodes.ValidateCode1, KeyLokCodes.ValidateCode2, KeyLokCodes.ValidateCode3);
            ValidateSecurity();	/* Need to double check security since */
            /* value movement is different */
            UInt16 usLo = (UInt16)(ulVal & 0xffff);
            UInt16 usHi = (UInt16)(ulVal >> 16);

            // Step two builds its command and arguments from the first answer. Example with usLo 1
            // and usHi 2: RotateLeft(1, 2 & 7) is 4, so the command is 4 ^ ReadCode3 ^ 2. The
            // arguments are RotateLeft(2, 1 & 15) = 4 and 1 ^ 2 = 3.
            ulVal =
            KFUNC((UInt16)(RotateLeft(usLo, usHi & 7)
                ^ KeyLokCodes.ReadCode3 ^ usHi),
                RotateLeft(usHi, usLo & 15), (UInt16)(usLo ^ usHi), 0);

            ValidateSecurity();

            usLo = (UInt16)(ulVal & 0xffff);
            usHi = (UInt16)(ulVal >> 16);

            // The key is accepted only when the low half matches ClientIDCode1 and the high half
            // matches ClientIDCode2.
            if ((usLo == KeyLokCodes.ClientIDCode1) && (usHi == KeyLokCodes.ClientIDCode2))
            {
                return true;
            }

            return false;
        }

        public void AuthorizeRead()
        {
            KFUNC(ReadAuth, KeyLokCodes.ReadCode1, KeyLokCodes.ReadCode2, KeyLokCodes.ReadCode3);
            ValidateSecurity();
        }

        public void AuthorizeWrite()
        {
            KFUNC(WriteAuth, KeyLokCodes.WriteCode1, KeyLokCodes.WriteCode2, KeyLokCodes.WriteCode3);
            ValidateSecurity();
        }

        public UInt16 ReadSerialNumber()
        {
            UInt32 ulVal = KFUNC(GetSN, 0, 0, 0);
            ValidateSecurity();
            // The serial number is the low 16 bits of the answer; the high half is dropped.
            return (UInt16)ulVal;
        }

        public UInt16 ReadMaxUsers()
        {
            UInt32 ulVal = KFUNC(GetMaxUsers, 0, 0, 0);
            ValidateSecurity();
            return (UInt16)ulVal;
        }

        public UInt16 ReadAbsoluteMaxUsers()
        {
            UInt32 ulVal = KFUNC(GetAbsoluteMaxUsers, 0, 0, 0);
            ValidateSecurity();
            return (UInt16)ulVal;
        }

        public UInt16 WriteMaxUsers(int maxUser)
        {
            // maxUser goes to the driver unchanged, and the low half of the answer is returned.
            UInt32 ulVal = KFUNC(SetMaxUsers, maxUser, 0, 0);
            ValidateSecurity();
            return (UInt16)ulVal;
        }

        public void WriteExpirationDate(DateTime? dateTime)
        {
            // Packs the date as (year - 1990) << 9 plus month << 5 plus day. For example, year
            // offset 5, month 3 and day 15 give 2560 + 96 + 15 = 2671. Null sends 0.
            KFUNC(SetExpDate, 0, dateTime != null ? ((dateTime.Value.Year - 1990) << 9) + (dateTime.Value.Month << 5) + dateTime.Value.Day : 0, 0);
        }

        public DateTime? GetExpirationDate()
        {
            UInt32 ulVal = KFUNC(GetExpDate, 0, 0, 0);
            // 0 is the value WriteExpirationDate sends for null, so it reads back as no date.
            if (ulVal == 0)
                return null;
            // Unpacks the layout used by WriteExpirationDate. 2671 gives year offset 2671 >> 9 =
            // 5, month (2671 >> 5) & 0xF = 3 and day 2671 & 0x1F = 15. A month or day of 0 makes
            // the DateTime constructor throw ArgumentOutOfRangeException.
            return new DateTime(1990 + (Convert.ToInt32(ulVal >> 9) & 0x3FF), Convert.ToInt32(ulVal >> 5) & 0xF, Convert.ToInt32(ulVal) & 0x1F);
        }

        public enum ExpirationDateValue
        {
            Ok = 1,
            Expired = -2,
            SystemDateSetBack = -3,
            NoLeaseDate = -4,
            InvalidLeaseDate = -5,
        }

        public ExpirationDateValue CheckExpirationDate()
        {
            UInt32 ulVal = KFUNC(CheckExpDate, 0, 0, 0);
            // The status is the upper 16 bits of the answer, cast to ExpirationDateValue. A number
            // that matches no member is kept as an undeclared enum value.
            return (ExpirationDateValue)(ulVal >> 16);
        }

        #region Register
        public UInt16 ReadRegister(int reg)
        {
            // Register numbers 0 to 55 reach the driver. Any other number returns 0 without a
            // call, and callers cannot tell that apart from a register that holds 0.
            if ((reg < 0) || (reg > 55))
            {
                return 0;
            }
            UInt32 ulVal = KFUNC(GetVarWord, reg, 0, 0);
            ValidateSecurity();
            return (UInt16)ulVal;

        }

        public void WriteRegister(int reg, UInt16 val)
        {
            if ((reg < 0) || (reg > 55))
            {
                return;
            }
            KFUNC(WriteVarWord, reg, val, 0);
            ValidateSecurity();
        }

        public enum KeyError
        {
            NOERROR = 0x0000000,
            NOKEYLOK_ALSO = 0x0000002,
            NO_SESSIONS = 0x0000005,
            NOKEYLOK = 0x20000001,
            BADVERSION = 0x20000002,
            BADFUNC = 0x20000003,
            WRONGKEYLOK = 0x20000004,
            NOREADAUTH = 0x20000005,
            NOWRITEAUTH = 0x20000006,
            INVALIDADDRESS = 0x20000007,
            NOCOUNTSLEFT = 0x20000008,
            WRITETIMEOUT = 0x20000009,
            NOKEYTAG = 0x2000000A,
            LEASEOVER = 0x20000010,
            SYSDATESETBK = 0x20000011,
            NOLEASEDATE = 0x20000012,
            LEASEDATEBAD = 0x20000013,
            FSDATEBAD = 0X20000014,

        }

        private void ValidateSecurity()
        {
            // The long result is cast to the int-based KeyError, which keeps only its low 32 bits
            // in the default unchecked context.
            ValidateSecurity((KeyError)GETLASTKEYERROR());
        }

        /// <summary>
        /// This throws KeyLokException for the listed errors and for any code not named here. That
        /// includes NOKEYLOK, LEASEOVER and SYSDATESETBK. NOERROR, NOKEYLOK_ALSO and the lease-date
        /// codes pass without an exception. It throws whether or not the error has a text.
        /// </summary>
        private static void ValidateSecurity(KeyError error)
        {
            string message = string.Empty;
            switch (error)
            {
                case KeyError.NO_SESSIONS:
                    message = Properties.Resources.KEYLOCK_E_NOSESSIONS;
                    break;
                case KeyError.WRONGKEYLOK:
                    message = Properties.Resources.KEYLOCK_E_WRONGKEYLOK;
                    break;
                case KeyError.BADVERSION:
                    message = Properties.Resources.KEYLOCK_E_BADVERSION;
                    break;
                case KeyError.BADFUNC:
                    message = Properties.Resources.KEYLOCK_E_BADFUNC;
                    break;
                case KeyError.NOREADAUTH:
                    message = Properties.Resources.KEYLOCK_E_NOREADAUTH;
                    break;
                case KeyError.NOWRITEAUTH:
                    message = Properties.Resources.KEYLOCK_E_NOWRITEAUTH;
                    break;
                case KeyError.INVALIDADDRESS:
                    message = Properties.Resources.KEYLOCK_E_INVALIDADDRESS;
                    break;
                case KeyError.NOCOUNTSLEFT:
                    message = Properties.Resources.KEYLOCK_E_NOCOUNTSLEFT;
                    break;
                case KeyError.WRITETIMEOUT:
                    message = Properties.Resources.KEYLOCK_E_WRITETIMEOUT;
                    break;
                case KeyError.NOERROR:
                case KeyError.NOKEYLOK_ALSO:
                case KeyError.NOLEASEDATE:
                case KeyError.LEASEDATEBAD:
                case KeyError.FSDATEBAD:
                    return;
                default:
                    message = Properties.Resources.KEYLOCK_E_UNRECOGNIZEDERROR;
                    break;
            }

            throw new KeyLokException(message);
        }
        #region Chunks
        public enum Registerchunk
        {
            Chunk0,
            Chunk1,
            Chunk2,
            Chunk3
        }

        /// <summary>
        /// Returns one 4-bit nibble, with Chunk0 the lowest. Value 0x1234 gives 4, 3, 2 and 1 for
        /// Chunk0 to Chunk3.
        /// </summary>
        public static int GetRegisterChunkValue(long value, Registerchunk chunk)
        {
            long result = 0;
            switch (chunk)
            {
                case Registerchunk.Chunk0:
                    result = (value & 0xF);
                    break;
                case Registerchunk.Chunk1:
                    result = ((value >> 4) & 0xF);
                    break;
                case Registerchunk.Chunk2:
                    result = ((value >> 8) & 0xF);
                    break;
                case Registerchunk.Chunk3:
                    result = ((value >> 12) & 0xF);
                    break;
                default:
                    break;
            }

            return Convert.ToInt32(result);
        }
        #endregion
        #endregion

        #region Bytes
        /// <summary>
        /// Returns the low byte for Chunk0 and the next byte for Chunk1, so 0x1234 gives 0x34 and
        /// 0x12. Chunk2 and Chunk3 fall to the default and give 0.
        /// </summary>
        public static int GetRegisterByteValue(long value, Registerchunk chunk)
        {
            long result = 0;
            switch (chunk)
            {
                case Registerchunk.Chunk0:
                    result = (value & 0xff);
                    break;
                case Registerchunk.Chunk1:
                    result = ((value >> 8) & 0xff);
                    break;
                default:
                    break;
            }

            return Convert.ToInt32(result);
        }
        #endregion

        #region Bits
        /// <summary>
        /// byte_index is used as a bit position: value 6 gives 0 at index 0 and 1 at index 1.
        /// </summary>
        public static int GetRegisterBitValue(long value, int byte_index)
        {
            return Convert.ToInt32((value >> byte_index) & 0x1);
        }

        #endregion


    }
}
