// Stand-in for the Reprise RLM licence client library (Reprise.RLM): no licence server is here, so
// every checkout ends in an RLM error and no licence is ever granted. Only the members that
// 007_LicenseManager's LicenseRLMCloud calls.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Reprise
{
    public class RLM
    {
        /// <summary>
        /// The status of every checkout: no licence server answered. It is none of the codes the
        /// callers map to another licence status, so the licence stays "not connected".
        /// </summary>
        public const int RLM_EL_NO_SERVER = -100;

        private const string NoServerText = "No licence server can be reached: no licence checked out.";

        private class Handle
        {
            public int Stat;
        }

        private static readonly object _lock = new object();
        private static readonly Dictionary<IntPtr, Handle> _handles = new Dictionary<IntPtr, Handle>();
        private static readonly Dictionary<string, IntPtr> _strings = new Dictionary<string, IntPtr>();
        private static long _nextHandle = 0;

        private static IntPtr NewHandle(int stat)
        {
            lock (_lock)
            {
                var ptr = new IntPtr(++_nextHandle);
                _handles.Add(ptr, new Handle { Stat = stat });
                return ptr;
            }
        }

        private static Handle Get(IntPtr ptr)
        {
            lock (_lock)
            {
                Handle handle;
                if (!_handles.TryGetValue(ptr, out handle))
                {
                    throw new ArgumentException("Unknown RLM handle", "ptr");
                }
                return handle;
            }
        }

        /// <summary>
        /// Native strings handed out are kept once per text, so a pointer stays valid.
        /// </summary>
        private static IntPtr NativeString(string value)
        {
            lock (_lock)
            {
                IntPtr ptr;
                if (!_strings.TryGetValue(value, out ptr))
                {
                    ptr = Marshal.StringToHGlobalAnsi(value);
                    _strings.Add(value, ptr);
                }
                return ptr;
            }
        }

        /// <summary>
        /// Opens a client handle. The licence search path is kept by the real client; here no
        /// server is ever found on it, so the handle opens with status 0 and checkouts fail.
        /// </summary>
        public static IntPtr rlm_init(string licenseLocation, string argv0, string license)
        {
            return NewHandle(0);
        }

        public static int rlm_stat(IntPtr handle)
        {
            return Get(handle).Stat;
        }

        /// <summary>
        /// Returns a licence handle whose status is always RLM_EL_NO_SERVER.
        /// </summary>
        public static IntPtr rlm_checkout(IntPtr handle, string product, string version, int count)
        {
            Get(handle);
            return NewHandle(RLM_EL_NO_SERVER);
        }

        public static int rlm_license_stat(IntPtr license)
        {
            return Get(license).Stat;
        }

        public static int rlm_get_attr_health(IntPtr license)
        {
            return Get(license).Stat;
        }

        /// <summary>
        /// Writes the error text of the licence (or of the handle) into buffer and returns it.
        /// </summary>
        public static IntPtr rlm_errstring(IntPtr license, IntPtr handle, byte[] buffer)
        {
            var stat = license != IntPtr.Zero ? Get(license).Stat : Get(handle).Stat;
            var text = stat == 0 ? string.Empty : NoServerText;
            if (buffer != null)
            {
                Array.Clear(buffer, 0, buffer.Length);
                var bytes = Encoding.ASCII.GetBytes(text);
                Array.Copy(bytes, buffer, Math.Min(bytes.Length, buffer.Length - 1));
            }
            return NativeString(text);
        }

        public static int rlm_checkin(IntPtr license)
        {
            lock (_lock)
            {
                return _handles.Remove(license) ? 0 : RLM_EL_NO_SERVER;
            }
        }

        public static int rlm_close(IntPtr handle)
        {
            lock (_lock)
            {
                return _handles.Remove(handle) ? 0 : RLM_EL_NO_SERVER;
            }
        }

        // No licence is ever checked out, so a licence has no version, expiry, options or customer.
        public static IntPtr rlm_license_ver(IntPtr license)
        {
            Get(license);
            return NativeString(string.Empty);
        }

        public static IntPtr rlm_license_exp(IntPtr license)
        {
            Get(license);
            return NativeString(string.Empty);
        }

        public static IntPtr rlm_license_options(IntPtr license)
        {
            Get(license);
            return NativeString(string.Empty);
        }

        public static IntPtr rlm_license_customer(IntPtr license)
        {
            Get(license);
            return NativeString(string.Empty);
        }

        /// <summary>
        /// The stand-in has no source for host ids: the buffer is left empty and an error returned.
        /// </summary>
        public static int rlm_hostid(IntPtr handle, int type, byte[] hostid)
        {
            return RLM_EL_NO_SERVER;
        }

        public static string marshalToString(IntPtr ptr)
        {
            return ptr == IntPtr.Zero ? string.Empty : Marshal.PtrToStringAnsi(ptr);
        }
    }
}
