/*
 * Holds a snapshot of license values read from the registry by the store's GetLicenseInfo;
 * ToString puts the expiry, last-message date, license type and activation-key version on one
 * line.
 */
using System;

namespace SollaRo.SitecoreProject.VSIP.Licensing
{
    class TDSLicenseInfo
    {
        public DateTime ExpireDate { get; set; }
        public DateTime LastMessageShownDate { get; set; }
        public string LastMessageShown { get; set; }
        public string LicenseType { get; set; }
        public string ActivationKeyVerison { get; set; }

        public override string ToString()
        {
            return string.Format("Expire={0}, LastMsgShown={1}, LicenseType={2}, activationKeyVersion={3}",
                ExpireDate, LastMessageShownDate, LicenseType, ActivationKeyVerison);
        }
    }
}
