/*
 * Decides whether the product may run by checking the registry-held license and, when needed,
 * reactivating it through LicenseValidator. ValidateTDSLicense accepts a valid stored key at once
 * and refreshes it on a pool thread, or else refreshes it synchronously. DownloadNewActivationKey
 * retries activation, re-reads the store, then picks a message: DetermineFailureMessage after
 * failure, DetermineExpireMessage after success. Showing a message stamps LastMessageShownDate,
 * which throttles later reminders.
 */
using Hedgehog.LicensingV3.Client;
using SyreVan.Library.LicenseManager;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using SollaRo.SitecoreItemMerge.Properties;
using SollaRo.SitecoreProject.VSIP.Telemetry;
using System.Diagnostics.CodeAnalysis;
using SollaRo.SitecoreProject.VSIP.Licensing;

namespace SollaRo.SitecoreProject.VSIP.Licensing
{
	/// <summary>
	/// This class holds the methods used to check license validation.
	/// </summary>
	internal static class TDSLicenseSupport
	{
		/// <summary>
		/// Held for the whole of each ValidateTDSLicense call; the queued background refresh runs
		/// after release and is not covered by it.
		/// </summary>
		static object _licenseCheckLock = new object();

		/// <summary>
		/// This method validates the customers license.
		/// </summary>
		/// <returns>true if license is valid false otherwise.</returns>
		internal static bool ValidateTDSLicense(ILicenseKeyProvider licenseKeyProvider, ILicenseFailureLogger logger)
		{
			lock (_licenseCheckLock)
			{
				TDSLicenseInfoStore licenseInfoStore = new TDSLicenseInfoStore(licenseKeyProvider);
				DateTime activationKeyExpireDate = LicenseValidator.GetActivationExpiration(licenseInfoStore);
				TDSLicenseInfo licenseInfo = TDSLicenseInfoStore.GetLicenseInfo();
				string currentVersion = licenseInfoStore.Version;
				// Fast path needs all three: a full or unexpired trial type, an unpassed
				// activation key expiry, and a stored activation version equal to the running file
				// version, so an upgrade forces foreground reactivation.
				if (TDSLicenseInfoStore.CheckLicenseType(licenseInfo) && !(DateTime.Now > activationKeyExpireDate) &&
					licenseInfo.ActivationKeyVerison == currentVersion)
				{
					// the stored key is good, so the license server is only checked in the background
					BackgroundDownloadNewActivationKey(licenseKeyProvider, logger);
					return true;
				}
				else

					return DownloadNewActivationKey(licenseKeyProvider, logger, 10, false);
			}
		}

		private static void BackgroundDownloadNewActivationKey(ILicenseKeyProvider licenseKeyProvider, ILicenseFailureLogger logger)
		{
			ThreadPool.QueueUserWorkItem((ctx) =>
			{
				// Anything escaping the refresh is dropped here; failures inside
				// DownloadNewActivationKey are already logged by its own outer catch.
				try
				{
					DownloadNewActivationKey(licenseKeyProvider, logger, 10, true);
				}
				catch (Exception)
				{
					// Swallow exception (nowhere to record it)
				}
			});
		}

		/// <summary>
		/// True only when activation succeeded and the re-read type passes CheckLicenseType;
		/// escaping exceptions, including the rethrown WebException, are logged and yield false.
		/// backgroundCheck suppresses only the web-error dialog, not expiry or failure messages.
		/// </summary>
		private static bool DownloadNewActivationKey(ILicenseKeyProvider licenseKeyProvider, ILicenseFailureLogger logger, int serviceTimeoutSeconds, bool backgroundCheck)
		{
			try
			{
				var licenseInfoStore = new TDSLicenseInfoStore(licenseKeyProvider);
				bool success = false;
				// If no expire date is stored yet, allow more retries
				var licenseInfo = TDSLicenseInfoStore.GetLicenseInfo();
				int retriesRemaining;
				if (licenseInfo == null || licenseInfo.ExpireDate == DateTime.MinValue)
				{
					retriesRemaining = 6;
				}
				else
				{
					retriesRemaining = 1;
				}

				// If we expire in over 100 days, don't use the existing license to generate a new one.
				bool useExistingLicense = true;
				if (LicenseValidator.GetActivationExpiration(licenseInfoStore).Subtract(DateTime.Now).Days > 100)
				{
					useExistingLicense = false;
				}

				// Post-decrement gives retries+1 attempts: 6 allows seven (6 down to 0), 1 allows
				// two.
				while (retriesRemaining-- >= 0 && !success)
				{
					try
					{
						// Attempt to activate the license key
						success = LicenseValidator.ActivateLicense(licenseInfoStore, serviceTimeoutSeconds, useExistingLicense);
					}
					catch (System.Net.WebException webEx)
					{
						// If we can't contact the website (no internet, service is down) log the error and,
						// unless this is a background check, show it to the user.
						string msg = string.Format(SollaRo.SitecoreItemMerge.Resources.Strings.License_LicenseCheckWebException, webEx.Message);
						logger.LogMessage(msg);

						if (!backgroundCheck)
						{
							logger.ShowLicenseFailureMessage(msg, "", 1000);
						}

						SaveLicenseLog(logger, licenseInfoStore.GetLicenseCheckLog());

						// Reaches the outer catch, so no further attempts or messages follow and
						// the result is false.
						throw;
					}
					catch (LicenseFailureException licenseFailure)
					{
						logger.LogMessage(string.Format(SollaRo.SitecoreItemMerge.Properties.Resources.License_LicenseCheckFailed, licenseFailure.Message, DateTime.Now));

						logger.SendLicenseFailureMessages(licenseInfoStore.LicenseKey, licenseFailure.FailureLog);

						SaveLicenseLog(logger, licenseInfoStore.GetLicenseCheckLog());

						break;
					}
				}

				DateTime activationKeyExpireDate = LicenseValidator.GetActivationExpiration(licenseInfoStore);
				TDSLicenseInfo newLicenseInfo = TDSLicenseInfoStore.GetLicenseInfo();
				string currentVersion = licenseInfoStore.Version;
				string failureMessage = string.Empty;
				// if the license was not updated correctly
				success = success && TDSLicenseInfoStore.CheckLicenseType(newLicenseInfo);
				if (!success)
				{
					SaveLicenseLog(logger, licenseInfoStore.GetLicenseCheckLog());
					logger.SendLicenseFailureMessages(licenseInfoStore.LicenseKey,
						new List<string> { newLicenseInfo.ToString(), (licenseInfoStore.LoadActivation()).ToString() });

					// Falls back to the version read before activation so a version mismatch is
					// still detected.
					if (String.IsNullOrEmpty(newLicenseInfo.ActivationKeyVerison))
					{
						newLicenseInfo.ActivationKeyVerison = licenseInfo.ActivationKeyVerison;
					}
					failureMessage = DetermineFailureMessage(newLicenseInfo, currentVersion);
				}
				// if the license was updated sucessfully
				else
				{
					failureMessage = DetermineExpireMessage(newLicenseInfo);
				}

				// if there is an error message, show it to the customer and log it
				if (!String.IsNullOrEmpty(failureMessage))
				{
					TDSLicenseInfoStore.SetLastMessageShownDate();
					logger.LogMessage(failureMessage);
					// Whole days from today's midnight, e.g. expiry on the 10th seen on the 3rd
					// gives 7.
					int numDaysUntilExpire = (int)(newLicenseInfo.ExpireDate - DateTime.Now.Date).TotalDays;
					logger.ShowLicenseFailureMessage(failureMessage, newLicenseInfo.LicenseType, numDaysUntilExpire);
				}
				// otherwise, things have worked out. clear LastMessageShown
				else
				{
					TDSLicenseInfoStore.ClearLastMessageShown();
				}

				return success;
			}
			catch (Exception e)
			{
				logger.LogException(e);
				return false;
			}
		}

		private static void SaveLicenseLog(ILicenseFailureLogger logger, List<string> licenseMessages)
		{
			// Only when an argument exactly equals /Log.
			if (Environment.GetCommandLineArgs().Contains("/Log"))
			{
				licenseMessages.ForEach(s => logger.LogMessage(s));
			}
		}

		/// <summary>
		/// Priority order: mismatch with a non-empty stored version, then a passed non-MinValue
		/// expiry, then the previously saved message, then missing version, else deactivated. The
		/// result is saved as LastMessageShown, so the third branch repeats it on later failures.
		/// </summary>
		private static string DetermineFailureMessage(TDSLicenseInfo licenseInfo, string currentVersion)
		{
			string failureMessage = string.Empty;

			if (licenseInfo.ActivationKeyVerison != currentVersion && !String.IsNullOrEmpty(licenseInfo.ActivationKeyVerison))
			{
				failureMessage = Resources.License_IneligibleForVersion;
			}
			else if (licenseInfo.ExpireDate < DateTime.Now && licenseInfo.ExpireDate != DateTime.MinValue)
			{
				// if the stored license had expired the message should show no license Info.
				if (licenseInfo.LicenseType == TDSLicenseInfoStore.LICENSE_TYPE_TRIAL)
				{
					failureMessage = Resources.License_TrialExpired;
				}
				else
				{
					failureMessage = Resources.License_Deactivated;
				}
			}
			else if (!string.IsNullOrEmpty(licenseInfo.LastMessageShown))
			{
				failureMessage = licenseInfo.LastMessageShown;
			}
			else if (string.IsNullOrEmpty(licenseInfo.ActivationKeyVerison))
			{
				failureMessage = Resources.License_NoLicenseInfo;
			}
			else
			{
				failureMessage = Resources.License_Deactivated;
			}

			TDSLicenseInfoStore.SaveLastMessageShown(failureMessage);

			return failureMessage;
		}

		/// <summary>
		/// Empty means no reminder is due. Trial: within 45 days of expiry, every 5 days or on the
		/// expiry day. Full: every 15 days inside the window or on the expiry day, never twice in
		/// one day; after expiry, once, since showing it stamps a date past the expiry.
		/// </summary>
		private static string DetermineExpireMessage(TDSLicenseInfo licenseInfo)
		{
			if (licenseInfo.LicenseType.ToLower() == TDSLicenseInfoStore.LICENSE_TYPE_TRIAL)
			{
				DateTime notificationPeriod = DateTime.Today.AddDays(45);
				if (licenseInfo.ExpireDate < notificationPeriod)
				{
					// An unset LastMessageShownDate is MinValue, giving a huge gap, so the
					// reminder fires.
					int daysSinceLastMessage = (int)DateTime.Now.Subtract(licenseInfo.LastMessageShownDate).TotalDays;
					if (daysSinceLastMessage >= 5 || licenseInfo.ExpireDate.Date == DateTime.Today)
					{
						return string.Format(Resources.License_TrialExpireSoon,
							(int)licenseInfo.ExpireDate.Subtract(DateTime.Today).TotalDays);
					}
				}				
			}
			else
			{
				if (licenseInfo.ExpireDate >= DateTime.Today)
				{
					DateTime notificationPeriod = DateTime.Today.AddDays(45);
					if (licenseInfo.ExpireDate < notificationPeriod)
					{
						int daysSinceLastMessage = (int)DateTime.Now.Subtract(licenseInfo.LastMessageShownDate).TotalDays;
						if (daysSinceLastMessage >= 15 || licenseInfo.ExpireDate.Date == DateTime.Today)
						{
							if (daysSinceLastMessage != 0)
							{
								return string.Format(Resources.License_FullExpireSoon,
										(int)licenseInfo.ExpireDate.Subtract(DateTime.Now).TotalDays);
							}
						}
					}
				}
				else
				{
					if (licenseInfo.LastMessageShownDate <= licenseInfo.ExpireDate.Date && 
						licenseInfo.LastMessageShownDate != DateTime.Today)
					{
						return Resources.License_FullExpired;
					}
				}
			}
			return string.Empty;
		}
	}
}
