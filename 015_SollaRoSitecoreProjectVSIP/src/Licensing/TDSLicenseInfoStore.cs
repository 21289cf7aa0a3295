/*
 * Keeps license activation state for the extension in the current user's registry, under
 * SOFTWARE\SollaRo\<product name>\ActivatedLicense12, where the product name comes from the
 * assembly's SyreVanProductAttribute. OpenLicenseKeyStore opens or creates that key on each read
 * or write, and every caller disposes it with a using block. StoreActivation writes an activation
 * together with today's date and the assembly version, and LoadActivation and GetLicenseInfo read
 * it back. RecheckLicense compares those stored values with today's date and the running version
 * to decide whether the activation must be checked again. Dates are saved as short date strings,
 * so only the day survives a round trip.
 */
using SollaRo.SitecoreProject.Extensibility;
using SollaRo.SitecoreProject.References;
using SollaRo.SitecoreProject.VSIP;
using SyreVan.Library.LicenseManager;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Hedgehog.LicensingV3.Client.Contracts;
using Hedgehog.LicensingV3.Contracts.Models;
using System.Security.Principal;
using System.Windows;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Licensing
{
    class TDSLicenseInfoStore : ILicenseInfoStore
    {
        #region private members
        /// <summary>
        /// Subkey name under the product key that every reader and writer here goes through, so
        /// renaming it makes all readers find a new, empty key.
        /// </summary>
        internal const string ACTIVATED_LICENSE = "ActivatedLicense12";
        internal const string SOLLARO_KEY_NAME = "SollaRo";
        internal const string SOFTWARE_KEY_NAME = "SOFTWARE";
        internal const string ACTIVATION_KEY = "ActivationKey";
        internal const string ACTIVATION_KEY_EXPIRE_DATE = "ActivationKeyExpireDate";
        internal const string EXPIRE_DATE = "ExpireDate";
        internal const string LICENSE_TYPE = "LicenseType";
        internal const string ACTIVATION_KEY_VERSION = "ActivationKeyVersion";
        internal const string LAST_MESSAGE_SHOWN_DATE = "LastMessageShownDate";
        internal const string LAST_MESSAGE_SHOWN = "LastMessageShown";
        internal const string ACTIVATION_KEY_CREATE_DATE = "ActivationKeyCreateDate";
        /// <summary>
        /// Used by RecheckLicense only when the key expires within 100 days; a key stored on day D
        /// is then rechecked from midnight of D+5 onward, because the stored create date carries no
        /// time.
        /// </summary>
        internal const int KEY_RECHECK_DAYS = 5;
        internal const string LICENSE_TYPE_FULL = "full";
        internal const string LICENSE_TYPE_TRIAL = "trial";
        /// <summary>
        /// Cached version info of the executing assembly, shared by all instances and filled on
        /// first use by GetFileVersionInfo.
        /// </summary>
        static FileVersionInfo _fvi;
        ILicenseKeyProvider _keyProvider;
        /// <summary>
        /// Starts empty for each store and is returned as the same list instance by
        /// GetLicenseCheckLog.
        /// </summary>
        List<string> _licenseLog;
        #endregion
        #region constructor
        public TDSLicenseInfoStore(ILicenseKeyProvider keyProvider)
        {
            this._keyProvider = keyProvider;
            this._licenseLog = new List<string>();
        }
        #endregion
        #region ILicenseInfoStore Members
        public string ApplicationName
        {
            get { return "TDS"; }
        }
        public string LicenseKey
        {
            get {
                // A key that already contains a dash is returned as it is; otherwise the trimmed
                // key is split into 4-3-3-4 groups, so ABCD123456WXYZ becomes ABCD-123-456-WXYZ. A
                // dashless key shorter than 14 characters makes Substring throw, and characters
                // past the fourteenth are dropped.
                var n = _keyProvider.GetLicenseKeyInfo().Key.Trim();
                if (n.Contains("-"))
                    return n;
                return n.Substring(0, 4) + "-" + n.Substring(4, 3) + "-" + n.Substring(7, 3) + "-" + n.Substring(10, 4);
            }
        }
        public string Version
        {
            get { 
                var fvi = GetFileVersionInfo();
                // Builds the four-part file version, for example 12.0.3.45. StoreActivation saves
                // this string as ActivationKeyVersion and RecheckLicense compares it, so a new
                // file version triggers a recheck once the key is within 100 days of expiry.
                return string.Format("{0}.{1}.{2}.{3}", fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
            }
        }
        static FileVersionInfo GetFileVersionInfo()
        {
            if (_fvi == null)
            {
                // Reads the file version of the assembly this code is in, not of the host process.
                _fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            }
            return _fvi;
        }
        /// <summary>
        /// Loads any existing activated license activation key information
        /// </summary>
        /// <returns></returns>
        public ActivatedLicense LoadActivation()
        {
            using (var regkey = OpenLicenseKeyStore())
            {
                DateTime activationKeyExpireDate;
                // A missing or unparseable key expiry becomes MinValue. A missing overall
                // ExpireDate below stays null, whereas GetLicenseInfo turns it into MinValue.
                if (!DateTime.TryParse(regkey.GetValue(ACTIVATION_KEY_EXPIRE_DATE, "").ToString(), out activationKeyExpireDate))
                    activationKeyExpireDate = DateTime.MinValue;
                DateTime? expireDate;
                DateTime dtValue;
                if (DateTime.TryParse(regkey.GetValue(EXPIRE_DATE, "").ToString(), out dtValue))
                    expireDate = dtValue;
                else
                    expireDate = null;
                return new ActivatedLicense()
                {
                    ActivationKey = regkey.GetValue(ACTIVATION_KEY, "").ToString(),
                    ActivationKeyExpireDate = activationKeyExpireDate,
                    ExpireDate = expireDate,
                    LicenseType = regkey.GetValue(LICENSE_TYPE, "").ToString(),
                };
            }
        }
        public bool RecheckLicense
        {
            get
            {
                // The checks run in order and the first one that decides wins: invalid license
                // type, passed key expiry, expiry more than 100 days away, version mismatch, then
                // the age of the create date. A full license whose key expires in 30 days, stored
                // by the same version 2 days ago, gives false; the same key stored 6 days ago
                // gives true.
                var dt = GetActivationKeyExpireDate();
                var licenseInfo = GetLicenseInfo();
                if (!CheckLicenseType(licenseInfo))
                    return true;
                // A missing or unparseable key expiry reads as MinValue, so it always lands here
                // and asks for a recheck.
                if (DateTime.Now > dt)
                    return true;
                //if the key will be valid for more than 100 days, we don't need to recheck it
                if (dt.Subtract(DateTime.Now).Days > 100)
                    return false;
                using (var regkey = OpenLicenseKeyStore())
                {
                    //if the license is different than this version, we need to recheck
                    if (Version != regkey.GetValue(ACTIVATION_KEY_VERSION, "").ToString())
                        return true;
                    DateTime createDate;
                    // A missing create date becomes MinValue, which is always more than five days
                    // ago and so asks for a recheck.
                    if (!DateTime.TryParse(regkey.GetValue(ACTIVATION_KEY_CREATE_DATE, "").ToString(), out createDate))
                        createDate = DateTime.MinValue;
                    if (DateTime.Now > createDate.AddDays(KEY_RECHECK_DAYS))
                        return true;
                    return false;
                }
            }
        }
        private DateTime GetActivationKeyExpireDate()
        {
            using (var regkey = OpenLicenseKeyStore())
            {
                var dt = DateTime.MinValue;
                // TryParse sets dt to MinValue when parsing fails, so a missing value also yields
                // MinValue.
                DateTime.TryParse(regkey.GetValue(ACTIVATION_KEY_EXPIRE_DATE, "").ToString(), out dt);
                return dt;
            }
        }
        /// <summary>
        /// Stores the activation key information for re-use
        /// </summary>
        /// <param name="activatedLicense"></param>
        public void StoreActivation(ActivatedLicense activatedLicense)
        {
            using (var regkey = OpenLicenseKeyStore())
            {
                // Passing null clears the six activation values. DeleteValue with false ignores
                // values that are absent. The last-message values are left in place.
                if (activatedLicense == null)
                {
                    regkey.DeleteValue(ACTIVATION_KEY, false);
                    regkey.DeleteValue(ACTIVATION_KEY_EXPIRE_DATE, false);
                    regkey.DeleteValue(EXPIRE_DATE, false);
                    regkey.DeleteValue(LICENSE_TYPE, false);
                    regkey.DeleteValue(ACTIVATION_KEY_VERSION, false);
                    regkey.DeleteValue(ACTIVATION_KEY_CREATE_DATE, false);
                }
                else
                {
                    regkey.SetValue(ACTIVATION_KEY, activatedLicense.ActivationKey);
                    regkey.SetValue(ACTIVATION_KEY_EXPIRE_DATE, activatedLicense.ActivationKeyExpireDate.ToShortDateString());
                    // When ExpireDate is null no value is written, so an ExpireDate saved by an
                    // earlier activation is kept.
                    if (activatedLicense.ExpireDate != null)
                        regkey.SetValue(EXPIRE_DATE, activatedLicense.ExpireDate.Value.ToShortDateString());
                    regkey.SetValue(LICENSE_TYPE, activatedLicense.LicenseType);
                    // RecheckLicense later checks this create date against KEY_RECHECK_DAYS and
                    // this Version against the running version.
                    regkey.SetValue(ACTIVATION_KEY_CREATE_DATE, DateTime.Now.ToShortDateString());
                    regkey.SetValue(ACTIVATION_KEY_VERSION, this.Version);
                }
            }
        }
        public string Username
        {
            get { return WindowsIdentity.GetCurrent().Name; }
        }

        #region private methods
        /// <summary>
        /// Gets the Registry Location where each End Users License and Activation keys will be stored for this product
        /// </summary>
        /// <returns></returns>
        private static RegistryKey OpenLicenseKeyStore()
        {
            var applicationConfigInterface = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);
            var appInterface = applicationConfigInterface[0] as SyreVanProductAttribute;
            // If the first custom attribute does not cast to SyreVanProductAttribute, the method
            // throws instead of opening a key.
            if (appInterface != null)
                // Get to our App Data
                using (var hdKey = OpenUserProductKey(appInterface.ProductName, true))
                {
                    // Get to our ActivatedLicense record
                    var key = hdKey.OpenSubKey(ACTIVATED_LICENSE, true);
                    if (key == null)
                        key = hdKey.CreateSubKey(ACTIVATED_LICENSE);
                    // The caller owns the returned subkey and must dispose it. Disposing the
                    // product key when the using block ends does not close this subkey.
                    return key;
                }
            else
                throw new Exception("Could not open license key store");
        }
        public static TDSLicenseInfo GetLicenseInfo()
        {
            using (var regkey = OpenLicenseKeyStore())
            {
                var dt = DateTime.MinValue;
                DateTime.TryParse(regkey.GetValue(LAST_MESSAGE_SHOWN_DATE, "").ToString(), out dt);
                var ed = DateTime.MinValue;
                // Missing or unparseable dates become MinValue, so a trial license with no stored
                // ExpireDate fails CheckLicenseType.
                DateTime.TryParse(regkey.GetValue(EXPIRE_DATE, "").ToString(), out ed);
                return new TDSLicenseInfo()
                {
                    ActivationKeyVerison = regkey.GetValue(ACTIVATION_KEY_VERSION, "").ToString(),
                    LicenseType = regkey.GetValue(LICENSE_TYPE, "").ToString(),
                    LastMessageShownDate = dt,
                    LastMessageShown = regkey.GetValue(LAST_MESSAGE_SHOWN, "").ToString(),
                    ExpireDate = ed
                };
            }
        }
        internal static void SetLastMessageShownDate()
        {
            using (var regkey = OpenLicenseKeyStore())
                regkey.SetValue(LAST_MESSAGE_SHOWN_DATE, DateTime.Now.ToShortDateString());
        }
        internal static void SaveLastMessageShown(string failureMessage)
        {
            using (var regkey = OpenLicenseKeyStore())
                regkey.SetValue(LAST_MESSAGE_SHOWN, failureMessage);
        }
        internal static void ClearLastMessageShown()
        {
            using (var regkey = OpenLicenseKeyStore())
                regkey.DeleteValue(LAST_MESSAGE_SHOWN, false);
        }
        internal static bool CheckLicenseType(TDSLicenseInfo licenseInfo)
        {
            // The type is compared case-insensitively. A trial is valid through its ExpireDate
            // day, since only a date before today fails; a full license is valid regardless of
            // dates. Null info, a null type or any other type gives false. For example, a trial
            // expiring today passes and one that expired yesterday fails.
            if (licenseInfo != null && licenseInfo.LicenseType != null && licenseInfo.LicenseType.ToLower() == LICENSE_TYPE_TRIAL)
            {
                if (licenseInfo.ExpireDate < DateTime.Today)
                    return false;
            }
            else if (!(licenseInfo != null && licenseInfo.LicenseType != null && licenseInfo.LicenseType.ToLower() == LICENSE_TYPE_FULL))
                return false;
            return true;
        }
        internal static RegistryKey OpenUserProductKey(string productName, bool writable)
        {
            try
            {
                RegistryKey productKey = null;
                // Opens HKCU\SOFTWARE, creates the SollaRo key when it is absent, then opens the
                // product subkey. The product key is created only when writable is true; otherwise
                // a missing one ends in the exception below.
                using (var softwareKey = Registry.CurrentUser.OpenSubKey(SOFTWARE_KEY_NAME, writable))
                {
                    // Get to Our root
                    var hdSubKey = softwareKey.OpenSubKey(SOLLARO_KEY_NAME, writable);
                    if (hdSubKey == null)
                        hdSubKey = softwareKey.CreateSubKey(SOLLARO_KEY_NAME);
                    using (hdSubKey)
                    {
                        // Get to our product level
                        productKey = hdSubKey.OpenSubKey(productName, writable);

                        if (productKey == null)
                        {
                            if (writable)
                                productKey = hdSubKey.CreateSubKey(productName);
                        }
                    }

                }
                if (productKey != null)
                    return productKey;
                // The handler below catches this exception and wraps it again. Every failure, this
                // one included, reaches callers as a HedgehogLicenseException with the same
                // message.
                throw new HedgehogLicenseException("Can't find product key");
            }
            catch (Exception exc)
            {
                throw new HedgehogLicenseException("Can't find product key", exc);
            }
        }
        #endregion
        public List<string> GetLicenseCheckLog()
        {
            return _licenseLog;
        }
        #endregion
    }
}
