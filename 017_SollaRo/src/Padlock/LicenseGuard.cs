/*
 * Issues and checks RSA-signed unlock codes tied to a random instance ID that is created once per
 * process. SignValue joins a value, a separator and a Base64 signature made with the private key.
 * Activate splits such a code on '|', requires the first part to equal InstanceId, verifies the
 * signature with the public key and stores the whole code in ActiveLicense. RequireLicense and
 * CheckRevocation read that shared static state, so Activate must succeed before either passes,
 * and Deactivate clears it again.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace SollaRo.Padlock {
    /// <summary>
    /// Safety util
    /// </summary>
    internal static class LicenseGuard {

        #region Public static properties
        /// <summary>
        /// Parsed as RSA key XML by SignValue; like the other key and name strings, it is fetched
        /// from RuntimeGuard.ClassNameTableApi by index.
        /// </summary>
        internal static string SigningKey;
        internal static string VerificationKey;
        /// <summary>
        /// Holds the full unlock code accepted by Activate, or null while nothing is registered;
        /// one value is shared by every caller in the process.
        /// </summary>
        internal static string ActiveLicense;
        /// <summary>
        /// Generated anew when the type initializes, so a code signed for one process fails the
        /// domain comparison in Activate after a restart.
        /// </summary>
        internal static Guid InstanceId;
        internal static string[] ReservedNames;
        #endregion

        #region Constructor
        /// <summary>
        /// Runs once before first use and fills every static field, so the keys and the instance ID
        /// stay fixed for the life of the process.
        /// </summary>
        static LicenseGuard() {
            SigningKey = RuntimeGuard.ClassNameTableApi.ClassNameByIndex(20);
            VerificationKey = RuntimeGuard.ClassNameTableApi.ClassNameByIndex(21);
            InstanceId = Guid.NewGuid();
            ReservedNames = new string[] { RuntimeGuard.ClassNameTableApi.ClassNameByIndex(22), RuntimeGuard.ClassNameTableApi.ClassNameByIndex(23), RuntimeGuard.ClassNameTableApi.ClassNameByIndex(24), RuntimeGuard.ClassNameTableApi.ClassNameByIndex(25), RuntimeGuard.ClassNameTableApi.ClassNameByIndex(26) };
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Safety check
        /// </summary>
        public static void CheckRevocation(string s) {
            // Verify the assembly
            VerifyAssembly(MethodBase.GetCurrentMethod().DeclaringType.Assembly);

            // Verify registration
            if (ActiveLicense == null) throw new PadlockException(null, InstanceId.ToString());

            // Validate against the registered domain
            if (ActiveLicense != s) throw new PadlockException(RuntimeGuard.ClassNameTableApi.ClassNameByIndex(27), InstanceId.ToString());
        }


        /// <summary>
        /// Registers the license with the system
        /// </summary>
        public static void Activate(string unlockCode) {

            // Verify the assembly
            VerifyAssembly(MethodBase.GetCurrentMethod().DeclaringType.Assembly);

            // Split the code
            string[] parts = unlockCode.Split(new char[] { '|' });
            // Exactly one '|' is required; a code with no separator or extra separators throws
            // here. A null unlockCode already fails at the Split call above.
            if (parts.Length != 2) throw new PadlockException(RuntimeGuard.ClassNameTableApi.ClassNameByIndex(28), LicenseGuard.InstanceId.ToString());

            // Retrieve the parts
            string domain = parts[0];
            // Expected as Base64 text; a malformed value makes Convert.FromBase64String in the
            // check below throw FormatException rather than PadlockException.
            string signature = parts[1];

            // Validate against the registered domain
            if (domain != LicenseGuard.InstanceId.ToString()) throw new PadlockException(RuntimeGuard.ClassNameTableApi.ClassNameByIndex(29), LicenseGuard.InstanceId.ToString());

            // Create a provider with the RSA public key
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            // A string that is not valid RSA key XML makes this call throw before any signature is
            // checked.
            rsa.FromXmlString(VerificationKey);

            // Create a signature deformatter with the RSA provider
            RSAPKCS1SignatureDeformatter def = new RSAPKCS1SignatureDeformatter(rsa);
            // SignValue sets the same hash name from index 30, so signing and verification agree
            // on the algorithm.
            def.SetHashAlgorithm(RuntimeGuard.ClassNameTableApi.ClassNameByIndex(30));

            // Test the signature
            SHA1Managed sha = new SHA1Managed();
            // The domain is hashed as UTF-16 bytes, exactly as SignValue hashes its input. So the
            // result of SignValue(InstanceId.ToString()) passes here when the two keys form a pair
            // and the separator it inserts is '|'.
            if (!def.VerifySignature(sha.ComputeHash(new UnicodeEncoding().GetBytes(domain)), Convert.FromBase64String(signature)))
                throw new PadlockException(RuntimeGuard.ClassNameTableApi.ClassNameByIndex(31), LicenseGuard.InstanceId.ToString());

            // At this stage, we have confidence that the signature is valid, register the current host
            ActiveLicense = unlockCode;
        }


        /// <summary>
        /// Sign a domain
        /// </summary>
        public static string SignValue(string s) {

            // Verify the assembly
            VerifyAssembly(MethodBase.GetCurrentMethod().DeclaringType.Assembly);

            // Create a provider with the RSA private key
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(SigningKey);

            // Create a signature formatter with the RSA provider
            RSAPKCS1SignatureFormatter fmt = new RSAPKCS1SignatureFormatter(rsa);
            fmt.SetHashAlgorithm(RuntimeGuard.ClassNameTableApi.ClassNameByIndex(30));

            // Sign a SHA1 hash of the unicode bytes
            SHA1Managed sha = new SHA1Managed();
            // Signs the SHA-1 digest of the UTF-16 bytes of s; a PKCS#1 formatter needs the
            // private key, so this throws if SigningKey holds only public parameters.
            byte[] hash = fmt.CreateSignature(sha.ComputeHash(new UnicodeEncoding().GetBytes(s)));

            // Convert the signature to base 64
            string signature = Convert.ToBase64String(hash);

            // Return the signature with the domain prepended to the string
            return string.Concat(s, RuntimeGuard.ClassNameTableApi.ClassNameByIndex(32), signature);
        }
        #endregion

        #region Padlock
        private static void VerifyAssembly(Assembly asm) {
        }
        #endregion

        /// <summary>
        /// Verifies that the domain has been registered
        /// </summary>
        public static void RequireLicense() {
            // Only checks that some code has been activated; unlike CheckRevocation, it does not
            // compare that code with a given value.
            VerifyAssembly(MethodBase.GetCurrentMethod().DeclaringType.Assembly);
            if (ActiveLicense == null) throw new PadlockException(RuntimeGuard.ClassNameTableApi.ClassNameByIndex(33), InstanceId.ToString());
        }


        /// <summary>
        /// Unregister the key
        /// </summary>
        public static void Deactivate() {
            // From here on, RequireLicense and CheckRevocation throw until Activate succeeds
            // again.
            ActiveLicense = null;
        }
    }
}
