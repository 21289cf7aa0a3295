/*
 * Decides whether the product is licensed and keeps its activation current. ValidateTDSLicense
 * reads stored licence info under a lock and blocks on an online activation only when the stored
 * licence is unusable or out of date; otherwise it answers true at once and queues the same
 * activation on the thread pool. DownloadNewActivationKey retries the service call, re-reads the
 * stored info, then picks a failure or expiry message. The text and date of the last message shown
 * are kept through TDSLicenseInfoStore and decide which message appears and how often.
 */
namespace SollaRo.SitecoreProject.VSIP.Licensing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Windows.Forms;

    using Hedgehog.LicensingV3.Client;

    using SyreVan.Library.LicenseManager;

    internal static class TDSLicenseSupport
    {
        /// <summary>
        /// Serializes ValidateTDSLicense so one caller at a time reads the stored state and runs a
        /// foreground activation; the queued background work does not take it.
        /// </summary>
        private static object _licenseCheckLock = new object();

        internal static bool ValidateTDSLicense(ILicenseKeyProvider licenseKeyProvider, ILicenseFailureLogger logger)
        {
            bool isLicensed;
            lock (_licenseCheckLock)
            {
                var licenseStore = new TDSLicenseInfoStore(licenseKeyProvider);
                var activationExpiration = LicenseValidator.GetActivationExpiration(licenseStore);
                var info = TDSLicenseInfoStore.GetLicenseInfo();
                var currentVersion = licenseStore.Version;

                if (!TDSLicenseInfoStore.CheckLicenseType(info) ||  DateTime.Now > activationExpiration || info.ActivationKeyVerison != currentVersion)
                {
                    // Passes a 10-second service timeout and marks the check as foreground, so a
                    // network failure is also shown to the user, not only logged.
                    isLicensed = DownloadNewActivationKey(licenseKeyProvider, logger, 10, false);
                }
                else
                {
                    BackgroundDownloadNewActivationKey(licenseKeyProvider, logger);
                    // The stored activation is accepted without waiting; the background result
                    // never changes this answer.
                    isLicensed = true;
                }
            }

            return isLicensed;
        }

        private static void BackgroundDownloadNewActivationKey(ILicenseKeyProvider licenseKeyProvider, ILicenseFailureLogger logger)
        {
            // The empty catch keeps any exception, including one from the logger, from escaping
            // the work item and ending the process.
            ThreadPool.QueueUserWorkItem(ctx => 
            {
                try
                {
                    DownloadNewActivationKey(licenseKeyProvider, logger, 10, true);
                }
                catch (Exception)
                {
                }
            });
        }

        private static bool DownloadNewActivationKey(ILicenseKeyProvider licenseKeyProvider, ILicenseFailureLogger logger, int serviceTimeoutSeconds, bool backgroundCheck)
        {
            try
            {
                var licenseStore = new TDSLicenseInfoStore(licenseKeyProvider);

                bool activateResult = false;
                var info = TDSLicenseInfoStore.GetLicenseInfo();
                int retries;
                // Since the loop runs while retries is zero or more, 6 allows up to seven attempts
                // when there is no stored info or expiry date, and 1 allows two.
                if (info == null || info.ExpireDate == DateTime.MinValue)
                {
                    retries = 6;
                }
                else
                {
                    retries = 1;
                }

                bool earlyActivate = true;
                var activationExpiration = LicenseValidator.GetActivationExpiration(licenseStore);
                // TimeSpan.Days truncates, so 100 days and some hours left still keeps
                // earlyActivate true; only 101 or more whole days turn it off, and an expired
                // activation gives a negative count.
                if (activationExpiration.Subtract(DateTime.Now).Days > 100)
                {
                    earlyActivate = false;
                }

                // without an existing license, retry several times
                while (retries >= 0 && !activateResult)
                {
                    try
                    {
                        activateResult = LicenseValidator.ActivateLicense(licenseStore, serviceTimeoutSeconds, earlyActivate);
                    }
                    catch (WebException webex)
                    {
                        var doneMsg = string.Format(Resources.License_LicenseCheckWebException, webex.Message);

                        logger.LogMessage(doneMsg);
                        if (!backgroundCheck)
                        {
                            logger.ShowLicenseFailureMessage(doneMsg, string.Empty, 1000);
                        }

                        SaveLicenseLog(logger, licenseStore.GetLicenseCheckLog());
                        // Rethrowing ends the retries and reaches the outer catch, which logs and
                        // returns false, so no expiry or failure message is chosen after a network
                        // error.
                        throw;
                    }
                    catch (LicenseFailureException ex)
                    {
                        logger.LogMessage(string.Format(Resources.License_LicenseCheckFailed, ex.Message, DateTime.Now));
                        logger.SendLicenseFailureMessages(licenseStore.LicenseKey, ex.FailureLog);
                        SaveLicenseLog(logger, licenseStore.GetLicenseCheckLog());
                        // no retries
                        break;
                    }

                    retries--;
                }

                // Read again because a successful activation may have replaced the stored
                // activation and licence info.
                var activationExpireDate = LicenseValidator.GetActivationExpiration(licenseStore);
                var licenseInfo = TDSLicenseInfoStore.GetLicenseInfo();
                var currentVersion = licenseStore.Version;

                var message = string.Empty;

                // A successful service call still counts as a failure when the refreshed licence
                // fails the type check.
                activateResult = activateResult && TDSLicenseInfoStore.CheckLicenseType(licenseInfo);

                if (!activateResult)
                {
                    // invalid activation key
                    SaveLicenseLog(logger, licenseStore.GetLicenseCheckLog());
                    logger.SendLicenseFailureMessages(licenseStore.LicenseKey, new List<string>()
                                                                                   {
                                                                                       licenseInfo.ToString(),
                                                                                       licenseStore.LoadActivation().ToString()
                                                                                   });

                    // Restores the version read before activation when the refreshed info lacks
                    // one, so DetermineFailureMessage can report an ineligible version rather than
                    // a missing licence.
                    if (string.IsNullOrEmpty(licenseInfo.ActivationKeyVerison))
                    {
                        licenseInfo.ActivationKeyVerison = info.ActivationKeyVerison;
                    }


                    message = DetermineFailureMessage(licenseInfo, currentVersion);
                }
                else
                {
                    message = DetermineExpireMessage(licenseInfo);
                }

                if (!string.IsNullOrEmpty(message))
                {
                    TDSLicenseInfoStore.SetLastMessageShownDate();
                    logger.LogMessage(message);
                    // Whole days from today's midnight to the expiry: an expiry at midnight seven
                    // days ahead gives 7, a past expiry a negative count.
                    var daysleft = (int)licenseInfo.ExpireDate.Subtract(DateTime.Now.Date).TotalDays;
                    logger.ShowLicenseFailureMessage(message, licenseInfo.LicenseType, daysleft);
                }
                else
                {
                    // Clearing the stored text stops a later failure from reusing a message that
                    // no longer applies.
                    TDSLicenseInfoStore.ClearLastMessageShown();
                }

                return activateResult;
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
                return false;
            }
        }

        private static void SaveLicenseLog(ILicenseFailureLogger logger, List<string> licenseMessages)
        {
            // Lines are written only when one command-line argument is exactly "/Log", matched
            // case-sensitively.
            if (Environment.GetCommandLineArgs().Contains("/Log"))
            {
                licenseMessages.ForEach(s =>
                    {
                        logger.LogMessage(s);
                    });
            }
        }

        /// <summary>
        /// Checks run in priority order: a differing key version, then a real past expiry, then the
        /// previous message, then a missing version, else deactivated. The chosen text is saved, so
        /// it becomes the previous message for the next failure.
        /// </summary>
        private static string DetermineFailureMessage(TDSLicenseInfo licenseInfo, string currentVersion)
        {
            string message = string.Empty;
            if (licenseInfo.ActivationKeyVerison != currentVersion && !string.IsNullOrEmpty(licenseInfo.ActivationKeyVerison))
            {
                message = Resources.License_IneligibleForVersion;
            }
            else if (licenseInfo.ExpireDate < DateTime.Now && licenseInfo.ExpireDate != DateTime.MinValue)
            {
                if (licenseInfo.LicenseType == "trial")
                {
                    message = Resources.License_TrialExpired;
                }
                else
                {
                    message = Resources.License_Deactivated;
                }
            }
            else if (!string.IsNullOrEmpty(licenseInfo.LastMessageShown))
            {
                // in case last check was wrong, show the last message
                message = licenseInfo.LastMessageShown;
            }
            else if (string.IsNullOrEmpty(licenseInfo.ActivationKeyVerison))
            {
                message = Resources.License_NoLicenseInfo;
            }
            else
            {
                message = Resources.License_Deactivated;
            }

            TDSLicenseInfoStore.SaveLastMessageShown(message);

            return message;
        }

        /// <summary>
        /// Returns an empty string when no reminder is due; the caller treats that as nothing to
        /// show.
        /// </summary>
        private static string DetermineExpireMessage(TDSLicenseInfo licenseInfo)
        {
            if (licenseInfo.LicenseType.ToLower() == "trial")
            {
                var spanDate = DateTime.Today.AddDays(45);

                // Trial reminders start when expiry is under 45 days from today and repeat after
                // at least five whole days since the last one, or on the expiry day itself.
                if (licenseInfo.ExpireDate < spanDate)
                {
                    // close to expiration
                    var days = (int)DateTime.Now.Subtract(licenseInfo.LastMessageShownDate).TotalDays;
                    if (days >= 5 || licenseInfo.ExpireDate.Date == DateTime.Today)
                    {
                        return string.Format(Resources.License_TrialExpireSoon, (int)licenseInfo.ExpireDate.Subtract(DateTime.Today).TotalDays);
                    }
                }
            }
            else if (licenseInfo.ExpireDate >= DateTime.Today)
            {
                // Full licences use the same window with 15-day spacing; days != 0 also suppresses
                // the expiry-day reminder when one was shown within the last whole day. The count
                // uses the current time, so an expiry at midnight 30 days ahead seen at noon shows
                // 29.
                if (licenseInfo.ExpireDate < DateTime.Today.AddDays(45))
                {
                    var days = (int)DateTime.Now.Subtract(licenseInfo.LastMessageShownDate).TotalDays;
                    if (days >= 15 || licenseInfo.ExpireDate.Date == DateTime.Today)
                    {
                        if (days != 0)
                        {
                            return string.Format(Resources.License_FullExpireSoon, (int)licenseInfo.ExpireDate.Subtract(DateTime.Now).TotalDays);
                        }
                    }
                }
            }
            else
            {
                // After a full licence expires, the expired text is returned while the last-shown
                // date is no later than the expiry date and is not today.
                if (licenseInfo.LastMessageShownDate <= licenseInfo.ExpireDate.Date
                    && licenseInfo.LastMessageShownDate != DateTime.Today)
                {
                    return Resources.License_FullExpired;
                }
            }

            return string.Empty;
        }
    }
}
