/*
 * Lets a licensed component supply its own product name, or its key and owner, which the license
 * provider then uses instead of the attribute or registry.
 */
using System.ComponentModel;

namespace SyreVan.Library.LicenseManager
{
  /// <summary>
  /// <c>SyreVan.Library.LicenseManager</c> referenced interfaces
  /// </summary>
  public interface ILicenseKeyProvider
  {
    LicenseKeyInfo GetLicenseKeyInfo();
  }
  public interface ILicensedApplicationNameProvider
  {
    string LicensedApplicationName { get; }
  }

  public class LicenseKeyInfo
  {
    public string Key;
    public string Owner;
  }
}
