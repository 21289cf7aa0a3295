using System;
using System.Collections.Generic;
using System.Linq;
using Hedgehog.LicensingV3.Client;
using Hedgehog.LicensingV3.Client.Contracts;
using Hedgehog.LicensingV3.Contracts.Models;
using SyreVan.Library.LicenseManager;
using SollaRo.SitecoreProject.VSIP.Telemetry;
using Microsoft.Win32;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Windows.Input;


namespace SollaRo.SitecoreProject.VSIP.Licensing
{
	/// <summary>
	/// Implements <see cref="Hedgehog.LicensingV3.Client.Contracts.ILicenseInfoStore"/> to provide licensing information.
	/// </summary>
	class TDSLicenseInfoStore : ILicenseInfoStore
	{
		#region Constants

		/// <summary>
		/// Represents the name for the registry key that hols the *current* license information.
		/// </summary>
		internal const string ACTIVATED_LICENSE = "ActivatedLicense14";

		/// <summary>
		/// Represents the sollaro key name that is used in HKEY_CURRENT_USER/Software for storing license information.
		/// </summary>
		internal const string SOLLARO_KEY_NAME = "SollaRo";

		/// <summary>
		/// Represents the software key name that is used in HKEY_CURRENT_USER/Software for storing license information.
		/// </summary>
		internal const string SOFTWARE_KEY_NAME = "SOFTWARE";

		/// <summary>
		/// Represents the name for the registry value that holds the current activation key.
		/// </summary>
		internal const string ACTIVATION_KEY = "ActivationKey";

		/// <summary>
		/// Represents the name for the registry value that holds the current activation key expiration date.
		/// </summary>
		internal const string ACTIVATION_KEY_EXPIRE_DATE = "ActivationKeyExpireDate";

		/// <summary>
		/// Represents the name for the registry value that holds the license expiration date.
		/// </summary>
		internal const string EXPIRE_DATE = "ExpireDate";

		/// <summary>
		/// Represents the name for the registry value that holds the current license type.
		/// </summary>
		internal const string LICENSE_TYPE = "LicenseType";

		/// <summary>
		/// Represents the name for the registry value that holds the current activation key version.
		/// </summary>
		internal const string ACTIVATION_KEY_VERSION = "ActivationKeyVersion";

		/// <summary>
		/// Represents the name for the registry value that holds the date the last license message was shown.
		/// </summary>
		internal const string LAST_MESSAGE_SHOWN_DATE = "LastMessageShownDate";

		/// <summary>
		/// Represents the name for the registry value that holds the last message that was shown to the user.
		/// </summary>
		internal const string LAST_MESSAGE_SHOWN = "LastMessageShown";

		/// <summary>
		/// Represents the name for the registry value that holds the creation date of the license.
		/// </summary>
		internal const string ACTIVATION_KEY_CREATE_DATE = "ActivationKeyCreateDate";

		/// <summary>
		/// Represents the number of days to wait before going to the license service to re-verify the license.
		/// </summary>
		internal const int KEY_RECHECK_DAYS = 5;

		/// <summary>
		/// Represents the license type "full"
		/// </summary>
		internal const string LICENSE_TYPE_FULL = "full";

		/// <summary>
		/// Represents the license type "trial"
		/// </summary>
		internal const string LICENSE_TYPE_TRIAL = "trial";

		#endregion

		#region Private Members

		private static FileVersionInfo _fvi;
		private ILicenseKeyProvider _keyProvider;
		List<string> _licenseLog;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructs an instance of <see cref="TDSLicenseInfoStore"/>
		/// </summary>
		public TDSLicenseInfoStore(ILicenseKeyProvider keyProvider)
		{
			_keyProvider = keyProvider;
			_licenseLog = new List<string>();
		}
		#endregion

		#region ILicenseInfoStore Implementation

		/// <summary>
		/// Returns the name of the application that is using this store.
		/// </summary>
		public string ApplicationName
		{
			get { return "TDS"; }
		}


		/// <summary>
		/// Returns the license key for the application.
		/// </summary>
		public string LicenseKey
		{
			get
			{
				string key = _keyProvider.GetLicenseKeyInfo().Key.Trim();

				if (key.Contains("-"))
				{
					return key;
				}

				// If there are no dashes in the key, add them in the form XXXX-XXX-XXX-XXXX
				return key.Substring(0, 4) + "-" + key.Substring(4, 3) + "-" + key.Substring(7, 3) + "-" + key.Substring(10, 4);
			}
		}

		/// <summary>
		/// Returns the current version of the application.
		/// </summary>
		public string Version
		{
			get
			{
				var fvi = GetFileVersionInfo();

				return string.Format("{0}.{1}.{2}.{3}",
					fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
			}
		}

		private FileVersionInfo GetFileVersionInfo()
		{
			if (_fvi == null)
			{
				_fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
			}

			return _fvi;
		}

		/// <summary>
		/// Loads an activation (license key) from the registry.
		/// </summary>
		public ActivatedLicense LoadActivation()
		{
			using (var licenseKey = OpenLicenseKeyStore())
			{
				DateTime activationKeyExpireDate;
				if (!DateTime.TryParse(licenseKey.GetValue(ACTIVATION_KEY_EXPIRE_DATE, "").ToString(), out activationKeyExpireDate))
				{
					activationKeyExpireDate = DateTime.MinValue;
				}

				DateTime actualExpireDate;
				DateTime? expireDate =
					(DateTime.TryParse(licenseKey.GetValue(EXPIRE_DATE, "").ToString(), out actualExpireDate) ?
					(DateTime?)actualExpireDate : null);

				return new ActivatedLicense()
				{
					ActivationKey = licenseKey.GetValue(ACTIVATION_KEY, "").ToString(),
					ActivationKeyExpireDate = activationKeyExpireDate,
					ExpireDate = expireDate,
					LicenseType = licenseKey.GetValue(LICENSE_TYPE, "").ToString()
				};
			}

		}

		/// <summary>
		/// Returns whether the license for the current application needs to be rechecked with the licensing server.
		/// </summary>
		public bool RecheckLicense
		{
			get
			{
				DateTime activationKeyExpireDate = GetActivationKeyExpireDate();
				TDSLicenseInfo licenseInfo = GetLicenseInfo();

				if (!CheckLicenseType(licenseInfo))
				{
					return true;
				}
				// If the license is expired, recheck it
				if (DateTime.Now > activationKeyExpireDate)
				{
					return true;
				}

				// If the current key is expiring in more than 100 days, don't recheck the key
				if (activationKeyExpireDate.Subtract(DateTime.Now).Days > 100)
				{
					return false;
				}
				
				// Otherwise, recheck it every certain number of days.
				using (var licenseKey = OpenLicenseKeyStore())
				{
					if(Version != licenseKey.GetValue(ACTIVATION_KEY_VERSION, "").ToString())
					{
						return true;
					}

					DateTime activationKeyCreateDate;
					if (!DateTime.TryParse(licenseKey.GetValue(ACTIVATION_KEY_CREATE_DATE, "").ToString(), out activationKeyCreateDate))
					{
						activationKeyCreateDate = DateTime.MinValue;
					}

					if (DateTime.Now > activationKeyCreateDate.AddDays(KEY_RECHECK_DAYS))
					{
						
						return true;
					}

					return false;
				}
			}
		}

		private DateTime GetActivationKeyExpireDate()
		{

			using (var licenseKey = OpenLicenseKeyStore())
			{
				DateTime activationKeyExpireDate = DateTime.MinValue;
				DateTime.TryParse(licenseKey.GetValue(ACTIVATION_KEY_EXPIRE_DATE, "").ToString(), out activationKeyExpireDate);
				return activationKeyExpireDate;
			}

		}


		/// <summary>
		/// Stores a new activation (license key) in the registry, or removes it when null is passed.
		/// </summary>
		/// <param name="activatedLicense"></param>
		public void StoreActivation(ActivatedLicense activatedLicense)
		{
			using (var licenseKey = OpenLicenseKeyStore())
			{
				if (activatedLicense == null)
				{
					licenseKey.DeleteValue(ACTIVATION_KEY, false);
					licenseKey.DeleteValue(ACTIVATION_KEY_EXPIRE_DATE, false);
					licenseKey.DeleteValue(EXPIRE_DATE, false);
					licenseKey.DeleteValue(LICENSE_TYPE, false);
					licenseKey.DeleteValue(ACTIVATION_KEY_VERSION, false);
					licenseKey.DeleteValue(ACTIVATION_KEY_CREATE_DATE, false);
				}
				else
				{
					licenseKey.SetValue(ACTIVATION_KEY, activatedLicense.ActivationKey);
					licenseKey.SetValue(ACTIVATION_KEY_EXPIRE_DATE, activatedLicense.ActivationKeyExpireDate.ToShortDateString());
					if (activatedLicense.ExpireDate != null) licenseKey.SetValue(EXPIRE_DATE, activatedLicense.ExpireDate.Value.ToShortDateString());
					licenseKey.SetValue(LICENSE_TYPE, activatedLicense.LicenseType);
					licenseKey.SetValue(ACTIVATION_KEY_CREATE_DATE, DateTime.Now.ToShortDateString());
					licenseKey.SetValue(ACTIVATION_KEY_VERSION, Version);
				}
			}
		}

		/// <summary>
		/// Returns the current user executing the application.
		/// </summary>
		public string Username
		{
			get
			{
				return WindowsIdentity.GetCurrent().Name;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Opens the registry key for the license.
		/// <para>It will attempt to find the key with the newest expiration date, since there may be multiple
		/// license keys in the registry for the product.</para>
		/// </summary>
		/// <returns>The <see cref="RegistryKey"/> for license key path.</returns>
		private static RegistryKey OpenLicenseKeyStore()
		{
			var attribs = Assembly.GetExecutingAssembly().GetCustomAttributes(
				typeof(SyreVanProductAttribute),
				false);

			var attrib = attribs[0] as SyreVanProductAttribute;
			var asm = Assembly.GetExecutingAssembly();

			if (attrib != null)
			{
				using (var productKey = OpenUserProductKey(attrib.ProductName, true))
				{
					var possibleKeys = new string[] { "ActivatedLicense10", "ActivatedLicense11", "ActivatedLicense12", ACTIVATED_LICENSE, "ActivatedLicense15" };
					RegistryKey newestLicenseKey = null;
					var newestDate = DateTime.MinValue;
					DateTime expireDate;

					foreach (string keyName in possibleKeys)
					{
						var key = productKey.OpenSubKey(keyName, true);

						if (key != null && DateTime.TryParse(key.GetValue(EXPIRE_DATE, "").ToString(), out expireDate))
						{
							if (newestDate < expireDate)
							{
								newestDate = expireDate;
								newestLicenseKey = key;

							}
						}
					}

					return (newestLicenseKey == null ?
						productKey.CreateSubKey(ACTIVATED_LICENSE) :
						newestLicenseKey);
				}
			}
			else
			{
				throw new Exception("Could not open license key store");
			}
		}

		/// <summary>
		/// Retrieves the license info
		/// </summary>
		/// <returns>TDSLicenseInfo object</returns>
		public static TDSLicenseInfo GetLicenseInfo()
		{
			TDSLicenseInfo licenseInfo;
			using (var licenseKey = OpenLicenseKeyStore())
			{
				DateTime lastMessageShownDate = DateTime.MinValue;
				DateTime.TryParse(licenseKey.GetValue(LAST_MESSAGE_SHOWN_DATE, "").ToString(), out lastMessageShownDate);
				DateTime expireDate = DateTime.MinValue;
				DateTime.TryParse(licenseKey.GetValue(EXPIRE_DATE, "").ToString(), out expireDate);
				licenseInfo = new TDSLicenseInfo
				{
					ActivationKeyVerison = licenseKey.GetValue(ACTIVATION_KEY_VERSION, "").ToString(),
					LicenseType = licenseKey.GetValue(LICENSE_TYPE, "").ToString(),
					LastMessageShownDate = lastMessageShownDate,
					LastMessageShown = licenseKey.GetValue(LAST_MESSAGE_SHOWN, "").ToString(),
					ExpireDate = expireDate
				};
			}
			return licenseInfo;
		}

		/// <summary>
		/// Stores LastMessageShownDate in the registry
		/// </summary>
		internal static void SetLastMessageShownDate()
		{
			using (var licenseKey = TDSLicenseInfoStore.OpenLicenseKeyStore())
			{
				licenseKey.SetValue(TDSLicenseInfoStore.LAST_MESSAGE_SHOWN_DATE, DateTime.Now.ToShortDateString());
			}
		}

		/// <summary>
		/// Stores LastMessageShown in the registry
		/// </summary>
		/// <param name="failureMessage"></param>
		internal static void SaveLastMessageShown(string failureMessage)
		{
			using (var licenseKey = TDSLicenseInfoStore.OpenLicenseKeyStore())
			{
				licenseKey.SetValue(TDSLicenseInfoStore.LAST_MESSAGE_SHOWN, failureMessage);
			}
		}

		/// <summary>
		/// Deletes LastMessageShown from the registry
		/// </summary>
		internal static void ClearLastMessageShown()
		{
			using (var licenseKey = TDSLicenseInfoStore.OpenLicenseKeyStore())
			{
				licenseKey.DeleteValue(TDSLicenseInfoStore.LAST_MESSAGE_SHOWN, false);
			}
		}

		/// <summary>
		/// Checks the license type and expire date
		/// </summary>
		/// <param name="licenseInfo"></param>
		/// <returns>true if licenseInfo is not expired false otherwise</returns>
		internal static bool CheckLicenseType(TDSLicenseInfo licenseInfo)
		{
			switch (licenseInfo != null && licenseInfo.LicenseType != null ? licenseInfo.LicenseType.ToLower() : null)
			{
				case LICENSE_TYPE_TRIAL:
					if (licenseInfo.ExpireDate < DateTime.Today)
					{
						return false;
					}
					break;
				case LICENSE_TYPE_FULL:
					break;
				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Opens the registry key for the provided product
		/// </summary>
		/// <param name="productName"></param>
		/// <param name="writable"></param>
		/// <returns>Registry Key for the products license information stored</returns>
		internal static RegistryKey OpenUserProductKey(string productName, bool writable)
		{
			try
			{
				RegistryKey productKey = null;
				using (RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey(SOFTWARE_KEY_NAME, writable))
				{
					var hedgehogKey = softwareKey.OpenSubKey(SOLLARO_KEY_NAME, writable);
					if (hedgehogKey == null)
					{
						hedgehogKey = softwareKey.CreateSubKey(SOLLARO_KEY_NAME);
					}

					using (hedgehogKey)
					{
						productKey = hedgehogKey.OpenSubKey(productName, writable);

						if (productKey == null)
						{
							if (writable)
							{
								productKey = hedgehogKey.CreateSubKey(productName);
							}
						}
					}
				}

				if (productKey != null)
				{
					return productKey;
				}
				throw new HedgehogLicenseException("Can't find product key");

			}
			catch (Exception exc)
			{
				throw new HedgehogLicenseException("Can't find product key", exc);
			}
		}


		/// <summary>
		/// Returns captured license check output messages.
		/// </summary>
		public List<string> GetLicenseCheckLog()
		{
			return _licenseLog;
		}

		#endregion
	}
}
