// Stand-in for the Nevron licence classes: keeps the key the caller sets, a locked licence is kept.
namespace Nevron
{
    public class NLicense
    {
        public NLicense(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }

    public class NLicenseManager
    {
        public static readonly NLicenseManager Instance = new NLicenseManager();

        NLicense license;

        public bool LockLicense { get; set; }

        public void SetLicense(NLicense license)
        {
            if (LockLicense && this.license != null) return;
            this.license = license;
        }
    }
}
