/*
 * Holds license state that TDSLicenseInfoStore.GetLicenseInfo fills from the registry; ToString
 * puts every value except LastMessageShown on one line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Hedgehog.LicensingV3.Client.Contracts;
using Hedgehog.LicensingV3.Contracts.Models;
using SyreVan.Library.LicenseManager;
using Microsoft.Win32;
using System.Reflection;
using System.Security.Principal;

namespace SollaRo.SitecoreProject.VSIP.Licensing
{
	class TDSLicenseInfoStore : ILicenseInfoStore
	{
		#region Private Members
		/// <summary>
		/// Version info of the executing assembly, shared by all instances and loaded on first use
		/// by GetFileVersionInfo.
		/// </summary>
		static FileVersionInfo _fvi;

		/// <summary>
		/// Name of the subkey below the product key that holds every activation and message value;
		/// the other string constants name keys or values in that tree.
		/// </summary>
		internal const string ACTIVATED_LICENSE = "ActivatedLicense16";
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
		/// Number of days after ActivationKeyCreateDate beyond which RecheckLicense asks for a
		/// recheck, unless more than 100 days of key validity remain.
		/// </summary>
		internal const int KEY_RECHECK_DAYS = 5;
		internal const string LICENSE_TYPE_FULL = "full";
		internal const string LICENSE_TYPE_TRIAL = "trial";


		ILicenseKeyProvider _keyProvider;
		List<String> _licenseLog;
		#endregion

		#region .. ctor ..

		public TDSLicenseInfoStore(ILicenseKeyProvider keyProvider)
		{
			_keyProvider = keyProvider;
			_licenseLog = new List<String>();
		}

		#endregion

		#region ILicenseInfoStore Members

		public string ApplicationName
		{
			get { return "TDS"; }
		}

		public string LicenseKey
		{
			get
			{
				string key = _keyProvider.GetLicenseKeyInfo().Key.Trim();
				// An undashed key is cut into groups of 4, 3, 3 and 4 characters, so
				// "ABCD123456WXYZ" becomes "ABCD-123-456-WXYZ". Such a key needs at least 14
				// characters, and characters past the 14th are dropped. A key that already
				// contains a dash is only trimmed.
				if (!key.Contains("-"))
				{
					key = key.Substring(0, 4) + "-" + key.Substring(4, 3) + "-" + key.Substring(7, 3) + "-" + key.Substring(10, 4);
				}
				return key;
			}
		}

		public string Version
		{
			get
			{
				FileVersionInfo fvi = GetFileVersionInfo();

				return string.Format("{0}.{1}.{2}.{3}", fvi.FileMajorPart,
					fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
			}
		}

		private static FileVersionInfo GetFileVersionInfo()
		{
			if (_fvi == null)
			{
				Assembly a = Assembly.GetExecutingAssembly();
				_fvi = FileVersionInfo.GetVersionInfo(a.Location);
			}
			return _fvi;
		}

		public ActivatedLicense LoadActivation()
		{
			using (RegistryKey sk = OpenLicenseKeyStore()) 
			{
				DateTime activationKeyExpireDate;
				// A missing or unparsable key expiry becomes MinValue, which RecheckLicense treats
				// as already expired.
				if (!DateTime.TryParse(sk.GetValue(ACTIVATION_KEY_EXPIRE_DATE, "").ToString(), out activationKeyExpireDate))
				{
					activationKeyExpireDate = DateTime.MinValue;
				}

				DateTime expireDate;
				DateTime? edate;
				// A missing ExpireDate stays null here, unlike GetLicenseInfo where it becomes
				// MinValue.
				if (DateTime.TryParse(sk.GetValue(EXPIRE_DATE, "").ToString(), out expireDate))
					edate = expireDate;
				else
					edate = null;

				return new ActivatedLicense() 
				{ 
					ActivationKey = sk.GetValue(ACTIVATION_KEY, "").ToString(), 
					ActivationKeyExpireDate = activationKeyExpireDate, 
					ExpireDate = edate, 
					LicenseType = sk.GetValue(LICENSE_TYPE, "").ToString() 
				};
			}
		}

		public bool RecheckLicense
		{
			get
			{
				// The checks run in order and the first hit decides. An invalid license type
				// returns true, and so does a key expiry already past, including an unreadable one
				// held as MinValue.
				DateTime activationKeyExpireDate = GetActivationKeyExpireDate();

				//
				// Check the license type
				//
				TDSLicenseInfo info = TDSLicenseInfoStore.GetLicenseInfo();
				if (!TDSLicenseInfoStore.CheckLicenseType(info))
					return true;

				//
				// Check if the activation key is past its expire date
				//
				if (DateTime.Now > activationKeyExpireDate)
					return true;

				//
				// Just to be sure, check the license if the ActivationKeyExpire date is almost expired
				//
				if (activationKeyExpireDate.Subtract(DateTime.Now).Days > 100)
					return false;

				// Only reached when at most 100 whole days of key validity remain, since
				// TimeSpan.Days truncates, so 100 days and 23 hours still gets here. From this
				// point a changed assembly version or a stale create date forces a recheck.
				using (RegistryKey sk = OpenLicenseKeyStore())
				{
					//
					// Check if the version has changed since the last check
					//
					if (Version != sk.GetValue(ACTIVATION_KEY_VERSION, "").ToString())
						return true;

					//
					// Check the number of days since the last re-check
					//
					DateTime activationKeyCreateDate;
					// An unreadable create date becomes MinValue, so the age test below then
					// always returns true.
					if (!DateTime.TryParse(sk.GetValue(ACTIVATION_KEY_CREATE_DATE, "").ToString(), out activationKeyCreateDate))
						activationKeyCreateDate = DateTime.MinValue;

					// Example: the key expires in 30 days, the version is unchanged and the key
					// was created 6 days ago, so Now is past created + 5 days and the result is
					// true.
					if (DateTime.Now > activationKeyCreateDate.AddDays(KEY_RECHECK_DAYS))
						return true;

					return false;
				}
			}
		}

		private DateTime GetActivationKeyExpireDate()
		{
			using (RegistryKey sk = OpenLicenseKeyStore())
			{
				DateTime activationKeyExpireDate = DateTime.MinValue;
				// On failure TryParse sets the out value to MinValue, so missing and unparsable
				// values both yield MinValue.
				DateTime.TryParse(sk.GetValue(ACTIVATION_KEY_EXPIRE_DATE, "").ToString(), out activationKeyExpireDate);

				return activationKeyExpireDate;
			}
		
		}

		public void StoreActivation(ActivatedLicense activatedLicense)
		{
			using (RegistryKey sk = OpenLicenseKeyStore())
			{
				// Null clears the six activation values; DeleteValue with false ignores values
				// that are absent. The LastMessageShown values are left in place.
				if (activatedLicense == null)
				{
					//
					// If the serial number is null, delete the value that are stored
					//
					sk.DeleteValue(ACTIVATION_KEY, false);
					sk.DeleteValue(ACTIVATION_KEY_EXPIRE_DATE, false);
					sk.DeleteValue(EXPIRE_DATE, false);
					sk.DeleteValue(LICENSE_TYPE, false);
					sk.DeleteValue(ACTIVATION_KEY_VERSION, false);
					sk.DeleteValue(ACTIVATION_KEY_CREATE_DATE, false);
				}
				else
				{
					sk.SetValue(ACTIVATION_KEY, activatedLicense.ActivationKey);
					// ToShortDateString keeps only the date part in the current culture's format,
					// which LoadActivation and RecheckLicense parse back.
					sk.SetValue(ACTIVATION_KEY_EXPIRE_DATE, activatedLicense.ActivationKeyExpireDate.ToShortDateString());

					if (activatedLicense.ExpireDate.HasValue)
						sk.SetValue(EXPIRE_DATE, activatedLicense.ExpireDate.Value.ToShortDateString());

					sk.SetValue(LICENSE_TYPE, activatedLicense.LicenseType);

					//
					// Override the default values
					//
					sk.SetValue(ACTIVATION_KEY_CREATE_DATE, DateTime.Now.ToShortDateString());
					// This version stamp and the create date above restart the KEY_RECHECK_DAYS
					// window that RecheckLicense measures.
					sk.SetValue(ACTIVATION_KEY_VERSION, Version);
				}
			}
		}

		public string Username
		{
			get
			{
				return WindowsIdentity.GetCurrent().Name;
			}
		}

		/// <summary>
		/// This method opens the product's license registry key in a write-enabled manner
		/// </summary>
		private static RegistryKey OpenLicenseKeyStore()
		{
			// The product name comes from the first SyreVanProductAttribute on the executing
			// assembly. The returned key belongs to the caller, and every caller here disposes it
			// with using.
			SyreVanProductAttribute pa =
				Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false)[0] as SyreVanProductAttribute;

			if (pa != null)
			{
				using (RegistryKey productKey = OpenUserProductKey(pa.ProductName, true))
				{
					// The subkey is created on first use, so a new profile gets an empty store and
					// every read falls back to its default.
					RegistryKey licenseKey = productKey.OpenSubKey(TDSLicenseInfoStore.ACTIVATED_LICENSE, true);
					if (licenseKey == null)
						licenseKey = productKey.CreateSubKey(TDSLicenseInfoStore.ACTIVATED_LICENSE);

					return licenseKey;
				}
			}
			else
			{
				throw new Exception("Could not open license key store");
			}
		}

		public static TDSLicenseInfo GetLicenseInfo()
		{
			using (var sk = OpenLicenseKeyStore())
			{
				DateTime dtLastMsgShown = DateTime.MinValue;
				DateTime.TryParse(sk.GetValue(TDSLicenseInfoStore.LAST_MESSAGE_SHOWN_DATE, "").ToString(), out dtLastMsgShown);

				// A missing ExpireDate comes back as MinValue, so CheckLicenseType treats a trial
				// without one as expired.
				DateTime dtExpire = DateTime.MinValue;
				DateTime.TryParse(sk.GetValue(TDSLicenseInfoStore.EXPIRE_DATE, "").ToString(), out dtExpire);


				return new TDSLicenseInfo()
				{
					ActivationKeyVerison = sk.GetValue(TDSLicenseInfoStore.ACTIVATION_KEY_VERSION, "").ToString(),
					LicenseType = sk.GetValue(TDSLicenseInfoStore.LICENSE_TYPE, "").ToString(),
					LastMessageShownDate = dtLastMsgShown,
					LastMessageShown = sk.GetValue(TDSLicenseInfoStore.LAST_MESSAGE_SHOWN, "").ToString(),
					ExpireDate = dtExpire
				};
			}
		}

		internal static void SetLastMessageShownDate()
		{
			// Only the date is stored, in the current culture's short date format.
			using (RegistryKey sk = OpenLicenseKeyStore())
				sk.SetValue(TDSLicenseInfoStore.LAST_MESSAGE_SHOWN_DATE, DateTime.Now.ToShortDateString());
		}

		internal static void SaveLastMessageShown(string failureMessage)
		{
			using (RegistryKey sk = OpenLicenseKeyStore())
				sk.SetValue(TDSLicenseInfoStore.LAST_MESSAGE_SHOWN, failureMessage);
		}

		internal static void ClearLastMessageShown()
		{
			// Passing false means a missing value is not an error.
			using (RegistryKey sk = OpenLicenseKeyStore())
				sk.DeleteValue(TDSLicenseInfoStore.LAST_MESSAGE_SHOWN, false);
		}

		internal static bool CheckLicenseType(TDSLicenseInfo licenseInfo)
		{
			// Types are compared after ToLower. A trial stays valid through its ExpireDate day:
			// expiring today passes, expiring yesterday fails. A full license always passes. Null
			// info, a null type or any other type fails.
			if (licenseInfo != null && licenseInfo.LicenseType != null && licenseInfo.LicenseType.ToLower() == TDSLicenseInfoStore.LICENSE_TYPE_TRIAL)
			{
				if (licenseInfo.ExpireDate < DateTime.Today)
					return false;
			}
			else if (licenseInfo == null || licenseInfo.LicenseType == null || licenseInfo.LicenseType.ToLower() != TDSLicenseInfoStore.LICENSE_TYPE_FULL)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Opens SOFTWARE under the current user, then the SollaRo subkey, which is created if
		/// absent, then the product subkey, which is created only when writable is true. The
		/// intermediate keys are disposed and only the product key is returned for the caller to
		/// dispose. Every failure, including a missing product key, surfaces as a
		/// HedgehogLicenseException with the same message and any caught exception as its inner
		/// exception.
		/// </summary>
		internal static RegistryKey OpenUserProductKey(string productName, bool writable)
		{
			try
			{
				RegistryKey productKey = null;

				using (RegistryKey sk = Registry.CurrentUser.OpenSubKey(SOFTWARE_KEY_NAME, writable))
				using (RegistryKey hedgehogKey = sk.OpenSubKey(TDSLicenseInfoStore.SOLLARO_KEY_NAME, writable) ??
					sk.CreateSubKey(TDSLicenseInfoStore.SOLLARO_KEY_NAME))
				{
					productKey = hedgehogKey.OpenSubKey(productName, writable) ?? (writable ? hedgehogKey.CreateSubKey(productName) : null);
				}

				if (productKey != null)
					return productKey;
				else
					throw new HedgehogLicenseException("Can't find product key");
			}
			catch (Exception ex)
			{
				throw new HedgehogLicenseException("Can't find product key", ex);
			}
		}

		public List<string> GetLicenseCheckLog()
		{
			// Returns the instance's own list rather than a copy, so changes a caller makes show
			// up in later calls.
			return _licenseLog;
		}

		#endregion
	}
}
