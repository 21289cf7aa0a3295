/*
 * Reads a string registry value from an explicitly chosen 32-bit or 64-bit registry view through
 * advapi32 P/Invoke. GetRegKey64 and GetRegKey32 pass the matching WOW64 flag to the general
 * overload. That overload opens the key with query access, reads the value into a 1024-character
 * buffer and closes the handle in a finally block. Any non-zero status from opening or querying
 * yields null.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    /// <summary>
    /// Reads registry values from either the 32 or the 64 bit registry view
    /// </summary>
    internal static class Registry64
    {
        [DllImport("Advapi32.dll", EntryPoint = "RegOpenKeyEx")]
        private static extern uint RegOpenKeyEx(UIntPtr hKey, string lpSubKey, uint ulOptions, int samDesired, out IntPtr phkResult);

        [DllImport("Advapi32.dll", EntryPoint = "RegCloseKey")]
        private static extern uint RegCloseKey(IntPtr hKey);

        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx")]
        private static extern int RegQueryValueEx(IntPtr hKey, string lpValueName, int lpReserved, ref uint lpType, StringBuilder lpData, ref uint lpcbData);

        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx")]
        public static extern int RegQueryValueEx(int hKey, string lpValueName, int lpReserved, ref uint lpType, StringBuilder lpData, ref uint lpcbData);

        public static string GetRegKey64(UIntPtr inHive, string inKeyName, string inPropertyName)
        {
            return GetRegKey64(inHive, inKeyName, RegSAM.WOW64_64Key, inPropertyName);
        }

        public static string GetRegKey32(UIntPtr inHive, string inKeyName, string inPropertyName)
        {
            return GetRegKey64(inHive, inKeyName, RegSAM.WOW64_32Key, inPropertyName);
        }

        /// <summary>
        /// The view flag is ORed with QueryValue to form the access mask, e.g. QueryValue |
        /// WOW64_64Key = 0x0101.
        /// </summary>
        public static string GetRegKey64(UIntPtr inHive, string inKeyName, RegSAM in32or64key, string inPropertyName)
        {
            IntPtr hkey = IntPtr.Zero;

            try
            {
                uint openResult = RegOpenKeyEx(inHive, inKeyName, 0, (int)RegSAM.QueryValue | (int)in32or64key, out hkey);
                if (openResult != 0)
                {
                    return null;
                }

                uint type = 0;
                // This size is handed to the API as the buffer size. A value longer than the
                // buffer makes the query return a non-zero status, and null is returned.
                uint size = 1024;
                StringBuilder keyBuffer = new StringBuilder(1024);

                int queryResult = RegQueryValueEx(hkey, inPropertyName, 0, ref type, keyBuffer, ref size);
                if (queryResult != 0)
                {
                    return null;
                }

                string keyValue = keyBuffer.ToString();
                return keyValue;
            }
            finally
            {
                // The handle is closed only when the open succeeded, and this includes the case
                // where the query then fails.
                if (hkey != IntPtr.Zero)
                {
                    RegCloseKey(hkey);
                }
            }
        }

        /// <summary>
        /// Predefined hive handles, passed as the hKey argument.
        /// </summary>
        public static class RegHive
        {
            public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
            public static UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);
        }

        public enum RegSAM
        {
            QueryValue = 0x0001,
            SetValue = 0x0002,
            CreateSubKey = 0x0004,
            EnumerateSubKeys = 0x0008,
            Notify = 0x0010,
            CreateLink = 0x0020,
            /// <summary>
            /// These two flags select the 32-bit or 64-bit registry view whatever the bitness of
            /// the calling process.
            /// </summary>
            WOW64_32Key = 0x0200,
            WOW64_64Key = 0x0100,
            WOW64_Res = 0x0300,
            Read = 0x00020019,
            Write = 0x00020006,
            Execute = 0x00020019,
            AllAccess = 0x000f003f
        }
    }
}
