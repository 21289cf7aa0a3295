/*
 * Decides whether the license can be used by checking the locally stored activation and, when that
 * check fails or is out of date, activating again against the license service. ValidateTDSLicense
 * holds a shared lock while it runs. A local failure leads to a blocking activation attempt, while
 * a local pass returns true at once and queues the same attempt on the thread pool.
 * DownloadNewActivationKey retries activation, reads the stored license info again, and then
 * chooses a failure or expiry message, records when a message was shown, and reports it through
 * the logger. The repeat intervals in DetermineExpireMessage depend on that stored last-shown
 * date.
 */
using Hedgehog.LicensingV3.Client;
using Hedgehog.LicensingV3.Client.Contracts;
using SyreVan.Library.LicenseManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SollaRo.SitecoreProject.VSIP.Licensing
{
    internal static class TDSLicenseSupport
    {
        /// <summary>
        /// Serializes ValidateTDSLicense calls so two callers do not read and refresh the stored
        /// license at once; the background refresh it queues runs outside this lock.
        /// </summary>
        private static object _licenseCheckLock = new object();

        /// <summary>
        /// Check the ActivationInfo key and if the user doesn't have a valid license request 
        /// </summary>
        internal static bool ValidateTDSLicense(
            ILicenseKeyProvider licenseKeyProvider,
            ILicenseFailureLogger logger
            )
        {
            lock (_licenseCheckLock)
            {
                TDSLicenseInfoStore licenseInfoStore = new TDSLicenseInfoStore(licenseKeyProvider);
                DateTime activationInfoExpire = LicenseValidator.GetActivationExpiration(licenseInfoStore);

                // check the license locally
                var licenseInfo = TDSLicenseInfoStore.GetLicenseInfo();
                var version = licenseInfoStore.Version;

                // Any one failing test forces a blocking download with a 10-second service
                // timeout: the license type is rejected, the activation has expired, or the stored
                // key's version differs from the running version.
                if (!TDSLicenseInfoStore.CheckLicenseType(licenseInfo) || DateTime.Now > activationInfoExpire || licenseInfo.ActivationKeyVerison != version)
                {
                    // if the TDS license fails locally download a new activation key
                    return DownloadNewActivationKey(licenseKeyProvider, logger, 10, false);
                }
                else
                {
                    // The local check passed, so the caller gets true at once; the result of the
                    // queued refresh is not returned, and it acts only through the messages it
                    // logs or shows.
                    BackgroundDownloadNewActivationKey(licenseKeyProvider, logger);
                    return true;
                }
            }

        }

        private static void BackgroundDownloadNewActivationKey(ILicenseKeyProvider licenseKeyProvider, ILicenseFailureLogger logger)
        {
            // Runs on a thread pool thread with backgroundCheck true, which keeps the web-error
            // dialog inside DownloadNewActivationKey from appearing.
            ThreadPool.QueueUserWorkItem(
                ctx =>
                {
                    try
                    {
                        DownloadNewActivationKey(licenseKeyProvider, logger, 10, true);
                    }
                    catch (Exception)
                    {
                        //It is important to eat all exception here since this thread is not being monitored
                    }
                }
                );
        }

        private static bool DownloadNewActivationKey(
           ILicenseKeyProvider licenseKeyProvider,
           ILicenseFailureLogger logger,
           int serviceTimeoutSeconds,
           bool backgroundCheck)
        {
            try
            {
                TDSLicenseInfoStore licenseInfoStore = new TDSLicenseInfoStore(licenseKeyProvider);

                bool activatedFlag = false;
                var licenseInfo = TDSLicenseInfoStore.GetLicenseInfo();

                int retryCount;
                // The do-while loop runs while retryCount >= 0 after each decrement, so missing
                // info or an unset expire date allows 7 attempts (6 down to 0), and otherwise 2
                // attempts (1, then 0).
                if (licenseInfo == null || licenseInfo.ExpireDate == DateTime.MinValue)
                {
                    retryCount = 6;
                }
                else
                {
                    retryCount = 1;
                }

                bool DuplicateActivationCheck = true;
                            DateTime activationDate = LicenseValidator.GetActivationExpiration(licenseInfoStore);
                // Days counts whole days, so an activation that expires 120 days from now passes
                // false for the duplicate check, while one 100 days away keeps it true.
                if (activationDate.Subtract(System.DateTime.Now).Days > 100)
                {
                    DuplicateActivationCheck = false;
                }

                // if local license check failed, an update needs to be attempted
                do
                {
                    try
                    {
                        activatedFlag = LicenseValidator.ActivateLicense(licenseInfoStore, serviceTimeoutSeconds, DuplicateActivationCheck);

                    }
                    catch (LicenseFailureException exc)
                    {
                        // A license failure stops retrying at once, after logging and sending the
                        // failure log, and activatedFlag stays false, so the failure message path
                        // below still runs.
                        logger.LogMessage(string.Format(Resources.License_LicenseCheckFailed, exc.Message, DateTime.Now));
                        logger.SendLicenseFailureMessages(licenseInfoStore.LicenseKey, exc.FailureLog);
                        SaveLicenseLog(logger, licenseInfoStore.GetLicenseCheckLog());
                        break;
                    }
                    catch (System.Net.WebException exc)
                    {
                        // A web error is logged and shown only in foreground checks, then
                        // rethrown; the outer catch logs it and returns false, so no failure or
                        // expiry message is chosen.
                        string message = string.Format(Resources.License_LicenseCheckWebException, exc.Message);
                        logger.LogMessage(message);
                        if (!backgroundCheck)
                        {
                            logger.ShowLicenseFailureMessage(message, "", 1000);
                        }
                        SaveLicenseLog(logger, licenseInfoStore.GetLicenseCheckLog());
                        throw;
                    }

                    retryCount--;
                } while (retryCount >= 0 && !activatedFlag);

                // if it failed even after retries show error messages
                DateTime activationInfoExpire = LicenseValidator.GetActivationExpiration(licenseInfoStore);
                // The earlier info is kept so its activation key version can fill a blank version
                // in the refreshed info before DetermineFailureMessage compares it with the
                // running version.
                var previousLicenseInfo = licenseInfo;
                licenseInfo = TDSLicenseInfoStore.GetLicenseInfo();
                var version = licenseInfoStore.Version;
                var message2 = string.Empty;
                // Activation counts only if the refreshed info also passes the license type check.
                activatedFlag = activatedFlag && TDSLicenseInfoStore.CheckLicenseType(licenseInfo);

                if (!activatedFlag)
                {
                    SaveLicenseLog(logger, licenseInfoStore.GetLicenseCheckLog());
                    logger.SendLicenseFailureMessages(licenseInfoStore.LicenseKey, new List<string> { licenseInfo.ToString(), licenseInfoStore.LoadActivation().ToString() });
                    if (string.IsNullOrEmpty(licenseInfo.ActivationKeyVerison))
                    {
                        licenseInfo.ActivationKeyVerison = previousLicenseInfo.ActivationKeyVerison;
                    }
                    message2 = DetermineFailureMessage(licenseInfo, version);
                }
                else
                {
                    message2 = DetermineExpireMessage(licenseInfo);
                }

                // A non-empty message stamps the shown date, which drives the repeat intervals,
                // and the days left are counted from midnight today: an expiry ten days after
                // today at midnight gives 10. An empty message clears the stored last message.
                if (!string.IsNullOrEmpty(message2))
                {
                    TDSLicenseInfoStore.SetLastMessageShownDate();
                    logger.LogMessage(message2);
                    var expireInDays = (int)licenseInfo.ExpireDate.Subtract(DateTime.Now.Date).TotalDays;
                    logger.ShowLicenseFailureMessage(message2, licenseInfo.LicenseType, expireInDays);
                }
                else
                {
                    TDSLicenseInfoStore.ClearLastMessageShown();
                }

                return activatedFlag;

            }
            catch (Exception exc)
            {
                logger.LogException(exc);
                return false;
            }
        }

        private static void SaveLicenseLog(ILicenseFailureLogger logger, List<string> licenseMessages)
        {
            // Check-log lines are written only when one command-line argument is exactly "/Log".
            if(Environment.GetCommandLineArgs().Contains("/Log"))
            {
                licenseMessages.ForEach(
                    s => logger.LogMessage(s)
                    );
            }
        }

        private static string DetermineFailureMessage(TDSLicenseInfo licenseInfo, string currentVersion)
        {
            string licenseCheckFailed = string.Empty;

            // Causes are tried in order: version mismatch, a real past expiry (MinValue means
            // unset), a previously stored message, missing version, and then deactivation. The
            // chosen text is saved, so a later failure with no clearer cause repeats it.
            if (licenseInfo.ActivationKeyVerison != currentVersion && !string.IsNullOrEmpty(licenseInfo.ActivationKeyVerison))
            {
                licenseCheckFailed = Resources.License_IneligibleForVersion;
            }
            else if (licenseInfo.ExpireDate < DateTime.Now && licenseInfo.ExpireDate != DateTime.MinValue)
            {
                if (licenseInfo.LicenseType == "trial")
                {
                    licenseCheckFailed = Resources.License_TrialExpired;
                }
                else
                {
                    licenseCheckFailed = Resources.License_Deactivated;
                }
            }
            else if (!string.IsNullOrEmpty(licenseInfo.LastMessageShown))
            {
                licenseCheckFailed = licenseInfo.LastMessageShown;
            }
            else if (string.IsNullOrEmpty(licenseInfo.ActivationKeyVerison))
            {
                licenseCheckFailed = Resources.License_NoLicenseInfo;
            }
            else
            {
                licenseCheckFailed = Resources.License_Deactivated;
            }

            TDSLicenseInfoStore.SaveLastMessageShown(licenseCheckFailed);

            return licenseCheckFailed;
        }

        private static string DetermineExpireMessage(TDSLicenseInfo licenseInfo)
        {
            // A trial warns when expiry is under 45 days away, at most every 5 days, or on the
            // expiry day itself: expiry 30 days out, last shown 6 days ago, returns the message
            // with 30.
            if (licenseInfo.LicenseType.ToLower() == "trial")
            {
                var warningDate = DateTime.Today.AddDays(45);

                if (licenseInfo.ExpireDate < warningDate)
                {
                    // only shown once every 5 days
                    if ((int)DateTime.Now.Subtract(licenseInfo.LastMessageShownDate).TotalDays >= 5 || licenseInfo.ExpireDate.Date == DateTime.Today)
                    {
                        return string.Format(Resources.License_TrialExpireSoon, (int)licenseInfo.ExpireDate.Subtract(DateTime.Today).TotalDays);
                    }
                }
            }
            else
            {
                // A full license that has not expired warns within 45 days, every 15 days or on
                // the expiry day. The day count uses the current time and truncates, so an expiry
                // at midnight 20 days after today, viewed at noon, reports 19.
                if (licenseInfo.ExpireDate >= DateTime.Today)
                {
                    var warningDate = DateTime.Today.AddDays(45);

                    if (licenseInfo.ExpireDate < warningDate)
                    {
                        var daysSinceLastMessageShown = (int)DateTime.Now.Subtract(licenseInfo.LastMessageShownDate).TotalDays;
                        // only shown once every 15 days
                        if (daysSinceLastMessageShown >= 15 || licenseInfo.ExpireDate.Date == DateTime.Today)
                        {
                            // A last-shown date less than one whole day ago suppresses the
                            // warning, even on the expiry day.
                            if (daysSinceLastMessageShown != 0) // Hack to keep there from being a double message when you first install
                            {
                                return string.Format(Resources.License_FullExpireSoon, (int)licenseInfo.ExpireDate.Subtract(DateTime.Now).TotalDays);
                            }
                        }
                    }
                }
                else if (licenseInfo.LastMessageShownDate <= licenseInfo.ExpireDate.Date && licenseInfo.LastMessageShownDate != DateTime.Today)
                {
                    // An expired full license gets this message only when the last message date is
                    // on or before the expiry date and is not today.
                    return Resources.License_FullExpired;
                }
            }

            // An empty result makes the caller clear the stored last message.
            return string.Empty;
        }
    }
}
