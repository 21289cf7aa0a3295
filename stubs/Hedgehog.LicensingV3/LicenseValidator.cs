// Stand-in for the online licensing client (Hedgehog.LicensingV3): no licence server is reachable, so every activation is refused.
using System;
using System.Collections.Generic;
using Hedgehog.LicensingV3.Client.Contracts;

namespace Hedgehog.LicensingV3.Client
{
    public static class LicenseValidator
    {
        /// <summary>
        /// Returns when the stored activation key stops being valid; DateTime.MinValue when no key is stored.
        /// </summary>
        public static DateTime GetActivationExpiration(ILicenseInfoStore store)
        {
            var activation = store.LoadActivation();
            if (activation == null || string.IsNullOrEmpty(activation.ActivationKey))
            {
                return DateTime.MinValue;
            }
            return activation.ActivationKeyExpireDate;
        }

        /// <summary>
        /// Asks the licence server for a new activation key. The server refuses: the stored activation is
        /// dropped and a LicenseFailureException carries the request that was refused.
        /// </summary>
        public static bool ActivateLicense(ILicenseInfoStore store, int serviceTimeoutSeconds, bool useExistingLicense)
        {
            var failureLog = new List<string>
            {
                string.Format("Activation request: application={0}, version={1}, user={2}, key={3}, useExisting={4}",
                    store.ApplicationName, store.Version, store.Username, store.LicenseKey, useExistingLicense),
                "Activation refused by the license server"
            };
            store.StoreActivation(null);
            throw new LicenseFailureException("The license server refused to activate this license key.", failureLog);
        }
    }
}
