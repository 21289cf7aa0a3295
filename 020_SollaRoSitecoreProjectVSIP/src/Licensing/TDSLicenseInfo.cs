/*
 * Holds license state as plain settable properties, with no validation, and renders it as a single
 * line for logging.
 */
using System;

namespace SollaRo.SitecoreProject.VSIP.Licensing
{
    internal class TDSLicenseInfo
    {
        public DateTime ExpireDate { get; set; }
        public DateTime LastMessageShownDate { get; set; }
        public string LastMessageShown { get; set; }
        public string LicenseType { get; set; }
        public string ActivationKeyVerison { get; set; }


        public override string ToString()
        {
            // LastMessageShown is left out of the text, and the dates use the current culture's
            // default format.
            return $"Expire={ExpireDate}, LastMsgShown={LastMessageShownDate}, LicenseType={LicenseType}, activationKeyVersion={ActivationKeyVerison}";
        }
    }
}
