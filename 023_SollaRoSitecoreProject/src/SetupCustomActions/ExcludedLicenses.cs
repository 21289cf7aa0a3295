/*
 * Loads an encrypted XML list embedded in the assembly, once per process, and answers whether a
 * license key or owner appears on it. The static constructor decrypts the resource through
 * GetExcludedLicenses, parses it and fills two lowercased lists. ValidateLicense lowercases its
 * inputs before looking them up, so matching ignores case. Any decryption or parse failure
 * surfaces as a TypeInitializationException on the first call to ValidateLicense.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.IO;
using System.Reflection;

namespace SollaRo.SitecoreProject.SetupCustomActions
{
    public static class ExcludedLicenses
    {
        private static List<string> _invalidLicenses;
        private static List<string> _invalidCompanies;

        private const String EXCLUDED_LICENSE_RESOURCE = "SollaRo.SitecoreProject.SetupCustomActionsVS2010.ExcludedLicenses.xml";

        static ExcludedLicenses()
        {
            _invalidLicenses = new List<string>();
            _invalidCompanies = new List<string>();

            XmlDocument excludedLicensesDoc = GetExcludedLicenses();
            // Only License and Company elements directly under the ExcludedLicenses root are read,
            // and each is stored lowercased.
            foreach(XmlElement license in excludedLicensesDoc.SelectNodes("/ExcludedLicenses/License"))
            {
                _invalidLicenses.Add(license.InnerText.ToLower());
            }
            foreach (XmlElement company in excludedLicensesDoc.SelectNodes("/ExcludedLicenses/Company"))
            {
                _invalidCompanies.Add(company.InnerText.ToLower());
            }
        }

        private static XmlDocument GetExcludedLicenses()
        {
            // The DES decryptor uses a fixed key and IV built from ASCII bytes, and each must be
            // exactly 8 bytes long.
            DES crypto = new DESCryptoServiceProvider();
            crypto.Key = ASCIIEncoding.ASCII.GetBytes("DES_KEY_");
            crypto.IV = ASCIIEncoding.ASCII.GetBytes("DES_IV__");
            ICryptoTransform desDecryptor = crypto.CreateDecryptor();

            XmlDocument xmlEncryptedDocument = new XmlDocument();

            using (Stream fileStream =
                System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(EXCLUDED_LICENSE_RESOURCE))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptStream = new CryptoStream(fileStream,
                    desDecryptor, CryptoStreamMode.Read))
                {
                    // The decrypted bytes are read as text and rewritten into memoryStream.
                    // Disposing the writer flushes that text before the buffer is parsed below.
                    using (StreamWriter sw = new StreamWriter(memoryStream))
                    {
                        using (StreamReader sr = new StreamReader(cryptStream))
                        {
                            sw.Write(sr.ReadToEnd());
                        }
                    }
                }
                using (MemoryStream ms = new MemoryStream(memoryStream.GetBuffer()))
                {
                    xmlEncryptedDocument.Load(ms);
                }
            }
            return xmlEncryptedDocument;
        }

        public static bool ValidateLicense(String licenseKey, String owner)
        {
            // Returns false when either value is listed. For example, owner "Example Ltd" matches
            // a stored "example ltd". Both arguments must be non-null because ToLower is called on
            // them.
            return !(_invalidLicenses.Contains(licenseKey.ToLower()) || _invalidCompanies.Contains(owner.ToLower()));
        }
    }
}
