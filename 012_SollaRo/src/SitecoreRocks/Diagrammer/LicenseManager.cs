/*
 * Provides licence details for the diagrammer from the local machine registry. The product name
 * comes from a product attribute on the executing assembly. GetLicenseKeyInfo uses that name to
 * open the product's key under HKEY_LOCAL_MACHINE\SOFTWARE and read its Key and Owner values.
 * OpenProductKey walks from SOFTWARE to the company subkey named by SOLLARO_KEY_NAME, then to the
 * product subkey, and reports any failure as a licence exception.
 */
namespace SollaRo.SitecoreRocks.Diagrammer
{
    using System;
    using System.Reflection;

    using Microsoft.Win32;

    using SyreVan.Library.LicenseManager;

    internal class LicenseManager : ILicenseKeyProvider
    {
        #region Constants

        internal const string SOLLARO_KEY_NAME = "SollaRo";
        internal const string SOFTWARE_KEY_NAME = "SOFTWARE";
        internal const string OWNER_VALUE_NAME = "Owner";
        internal const string KEY_VALUE_NAME = "Key";

        #endregion

        public string GetProductName()
        {
            string productName = "";
            // Only attributes declared directly on the assembly that contains this class are read;
            // inherited ones are not included.
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);
            var productAttribute = attributes[0] as SyreVanProductAttribute;
            if (productAttribute != null)
            {
                // If the first attribute is not of the expected type, the as cast gives null and
                // the name stays empty.
                productName = productAttribute.ProductName;
            }

            return productName;
        }

        public LicenseKeyInfo GetLicenseKeyInfo()
        {
            string productName = this.GetProductName();
            // Without a product name, an empty info object is returned and the registry is not
            // touched.
            if (string.IsNullOrEmpty(productName))
            {
                return new LicenseKeyInfo();
            }

            // The product key is opened read-only, and the using block closes it once both values
            // are read.
            using (RegistryKey productKey = OpenProductKey(productName, false))
            {
                // GetValue returns null for a value name that does not exist, so Key or Owner can
                // be null. The casts expect string values.
                return new LicenseKeyInfo
                {
                    Key = (string)productKey.GetValue(KEY_VALUE_NAME),
                    Owner = (string)productKey.GetValue(OWNER_VALUE_NAME)
                };
            }
        }

        /// <summary>
        /// The key path is SOFTWARE, then the SOLLARO_KEY_NAME subkey, then the product name. A
        /// writable call creates the product subkey when it is missing.
        /// </summary>
        private static RegistryKey OpenProductKey(string productName, bool writable)
        {
            try
            {
                RegistryKey productKey = null;
                using (RegistryKey softwareKey = Registry.LocalMachine.OpenSubKey(SOFTWARE_KEY_NAME, writable))
                {
                    RegistryKey companyKey = softwareKey.OpenSubKey(SOLLARO_KEY_NAME, writable);
                    if (companyKey == null)
                    {
                        // CreateSubKey creates the company subkey if it is absent, or opens it if
                        // it exists, with write access.
                        companyKey = softwareKey.CreateSubKey(SOLLARO_KEY_NAME);
                    }

                    // The product key has its own handle, so it stays usable after the company key
                    // is closed here.
                    using (companyKey)
                    {
                        productKey = companyKey.OpenSubKey(productName, writable);
                        // A read-only call leaves productKey null when the product key is missing,
                        // which leads to the throw below.
                        if (productKey == null && writable)
                        {
                            productKey = companyKey.CreateSubKey(productName);
                        }
                    }
                }

                if (productKey != null)
                {
                    return productKey;
                }

                throw new HedgehogLicenseException("Can't find product key");
            }
            catch (Exception ex)
            {
                // Every failure is wrapped here, including the throw just above, so callers always
                // get the licence exception type. In the not-found case, the inner exception is
                // the first licence exception.
                throw new HedgehogLicenseException("Can't find product key", ex);
            }
        }
    }
}
