/*
 * Provides the application's environment services: command-line arguments, design-mode detection,
 * process exit, error message boxes and reading the license from the registry. LoadLicense takes
 * the product name from an assembly attribute. It then asks OpenProductKey for that product's key
 * under the local machine's software hive and reads the key and owner strings from it.
 * OpenProductKey turns every failure into HedgehogLicenseException.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using SyreVan.Library.LicenseManager;
using Microsoft.Win32;
using SollaRo.SitecoreItemMerge.Contracts;

namespace SollaRo.SitecoreItemMerge.Support
{
    internal class FrameworkServices : IFrameworkServices
    {
        /// <summary>
        /// Value names that LoadLicense reads from the product key.
        /// </summary>
        internal const string OWNER_VALUE_NAME = "Owner";
        internal const string KEY_VALUE_NAME = "Key";
        internal const string SOLLARO_KEY_NAME = @"SollaRo";
        /// <summary>
        /// Used instead of SOLLARO_KEY_NAME when the process is 64-bit.
        /// </summary>
        internal const string SOLLARO_KEY_NAME_64 = @"Wow6432Node\SollaRo";
        internal const string SOFTWARE_KEY_NAME = @"SOFTWARE";

        public string[] GetArguments()
        {
            return Environment.GetCommandLineArgs();
        }
        public bool IsInDesignMode()
        {
            return DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }
        public void Exit(int code)
        {
            Environment.Exit(code);
        }
        public void ShowErrorMessage(string message)
        {
            MessageBox.Show(message, "Sitecore TDS Item Merge");
        }
        public LicenseKeyInfo LoadLicense()
        {
            // obtain product name from custom assembly attribute
            SyreVanProductAttribute productAttribute = Assembly.GetExecutingAssembly().GetCustomAttributes(
                typeof (SyreVanProductAttribute),
                false)[0] as SyreVanProductAttribute;


            if (productAttribute != null)
            {
                string productName = productAttribute.ProductName;

                // Opens the key read-only and disposes it after reading. Either string is null
                // when its value is absent from the key.
                using (RegistryKey subkey = OpenProductKey(productName, false))
                {
                    return
                        new LicenseKeyInfo()
                            {Key = (string) subkey.GetValue(KEY_VALUE_NAME), Owner = (string) subkey.GetValue(OWNER_VALUE_NAME)};
                }
            }
            else
            {
                return new LicenseKeyInfo();
            }
        }
        /// <summary>
        /// Returns an open key that the caller must dispose. With writable false, a missing product
        /// subkey is not created and leads to an exception; with true, it is created.
        /// </summary>
        private static RegistryKey OpenProductKey(string productName, bool writable)
        {
            RegistryKey productKey;
            try
            {
                using (RegistryKey softwareKey = Registry.LocalMachine.OpenSubKey(SOFTWARE_KEY_NAME))
                {
                    string hedgehogKeyName = SOLLARO_KEY_NAME;

                    // IntPtr.Size is 8 in a 64-bit process, which then looks under Wow6432Node.
                    if (IntPtr.Size == 8)
                    {
                        hedgehogKeyName = SOLLARO_KEY_NAME_64;
                    }

                    RegistryKey hedgehogKey = softwareKey.OpenSubKey(hedgehogKeyName, writable);
                    if (hedgehogKey == null)
                    {
                        // The fallback creates the key without the Wow6432Node part, even in a
                        // 64-bit process.
                        hedgehogKey = softwareKey.CreateSubKey(SOLLARO_KEY_NAME);
                    }
                    using (hedgehogKey)
                    {
                        RegistryKey subkey = hedgehogKey.OpenSubKey(productName, writable);
                        // The non-short-circuit & evaluates both sides; for these bool operands
                        // the result is the same as with &&.
                        if (subkey == null & writable)
                        {
                            subkey = hedgehogKey.CreateSubKey(productName);
                        }
                        productKey = subkey;
                    }
                }
                if (productKey == null)
                {
                    throw new HedgehogLicenseException("Can't find product key");
                }

                return productKey;
            }
            catch (Exception ex)
            {
                // This also catches the exception thrown just above, so callers always get this
                // wrapper, with the original exception as its inner exception.
                throw new HedgehogLicenseException("Can't find product key", ex);
            }
        }
    }
}
