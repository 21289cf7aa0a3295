// Stand-in for the online licensing client's activation record (Hedgehog.LicensingV3), as its callers use it.
using System;

namespace Hedgehog.LicensingV3.Contracts.Models
{
    public class ActivatedLicense
    {
        public string ActivationKey { get; set; }
        public DateTime ActivationKeyExpireDate { get; set; }
        public DateTime? ExpireDate { get; set; }
        public string LicenseType { get; set; }

        public override string ToString()
        {
            return string.Format("ActivationKeyExpire={0}, Expire={1}, LicenseType={2}", ActivationKeyExpireDate, ExpireDate, LicenseType);
        }
    }
}
