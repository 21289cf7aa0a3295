// Stand-in for the online licensing client's store contract (Hedgehog.LicensingV3), implemented by the product.
using Hedgehog.LicensingV3.Contracts.Models;

namespace Hedgehog.LicensingV3.Client.Contracts
{
    public interface ILicenseInfoStore
    {
        string ApplicationName { get; }
        string LicenseKey { get; }
        string Version { get; }
        string Username { get; }
        bool RecheckLicense { get; }
        ActivatedLicense LoadActivation();
        void StoreActivation(ActivatedLicense activatedLicense);
    }
}
