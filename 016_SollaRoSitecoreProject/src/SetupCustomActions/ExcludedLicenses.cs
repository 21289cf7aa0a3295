/*
 * Checks a license against two blocked lists, one of license keys and one of owner names, read
 * from an encrypted XML resource embedded in the executing assembly. The static constructor runs
 * once before first use, decrypts the resource with DES through GetXmlDocument and stores each Key
 * and Owner text in lower case. ValidateLicense lower-cases its inputs, so matching ignores case.
 */
using System.Xml;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SollaRo.SitecoreProject.SetupCustomActions
{
	public static class ExcludedLicenses
	{
        /// <summary>
        /// Must match the embedded manifest resource name exactly.
        /// </summary>
        internal const string resourceFile = @"SollaRo.SitecoreProject.PackageBuilder.ExcludedLicenses.xml";

        internal static List<string> blacklistedLicenseKeys;
        internal static List<string> blacklistedLicenseOwners;

        /// <summary>
        /// Any exception while loading or parsing here becomes a TypeInitializationException, and
        /// every later use of the class fails too.
        /// </summary>
        static ExcludedLicenses()
        {
            blacklistedLicenseKeys = new List<string>();
            blacklistedLicenseOwners = new List<string>();

            XmlDocument xmlDoc = GetXmlDocument();

            // A missing path yields no nodes, leaving that list empty, so nothing is blocked by
            // it.
            foreach (XmlElement node in xmlDoc.SelectNodes("Licenses/BlackList/LicenseKeys/Key"))
            {
                blacklistedLicenseKeys.Add(node.InnerText.ToLower());
            }

            foreach (XmlElement node in xmlDoc.SelectNodes("Licenses/BlackList/LicenseOwners/Owner"))
            {
                blacklistedLicenseOwners.Add(node.InnerText.ToLower());
            }
        }

        private static XmlDocument GetXmlDocument()
        {
            // Decrypt the file
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            provider.Key = Encoding.ASCII.GetBytes("KEY_HERE");
            provider.IV = Encoding.ASCII.GetBytes("IV_HERE!");
            ICryptoTransform x = provider.CreateDecryptor();

            XmlDocument xmlDoc = new XmlDocument();

            // Get the encrypted xml file as a resource
            using (Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceFile))
            {
                using (MemoryStream msEncrypt = new System.IO.MemoryStream())
                {
                    // The writer's using block closes before GetBuffer is read, which flushes the
                    // decrypted text into msEncrypt.
                    using (CryptoStream cs = new CryptoStream(resourceStream, x, CryptoStreamMode.Read))
                    using (StreamWriter writer = new StreamWriter(msEncrypt))
                    using (StreamReader reader = new StreamReader(cs))
                        writer.Write(reader.ReadToEnd());

                    // Create memory stream for the xml document from the decrypted file contents
                    using (MemoryStream stream = new MemoryStream(msEncrypt.GetBuffer()))
                    {
                        xmlDoc.Load(stream);
                    }
                }
            }

            return xmlDoc;
        }

        /// <summary>
        /// Checks the license key and owner name against the black lists.
        /// </summary>
        /// <param name="licenseKey">The license key.</param>
        /// <param name="owner">The owner.</param>
        /// <returns>Returns true when the license is valid, otherwise false.</returns>
        public static bool ValidateLicense(string licenseKey, string owner)
        {
            // Both arguments must be non-null, since ToLower is called on each. For example, key
            // "ABC-1" matches a stored "abc-1" and returns false.
            if (blacklistedLicenseKeys.Contains(licenseKey.ToLower()) || blacklistedLicenseOwners.Contains(owner.ToLower()))            
            {                
                return false;                
            }            
            return true;
        }
    }
}
