using System;

namespace SyreVan.Library.LicenseManager
{
  /// <summary>
  /// By setting the product name with this attribute you do not have to
  /// derive from the ILicensedApplicationNameProvider for every RTM.
  /// See <c>SyreVanLicenseProvider::GetLicense</c> for full explanation on 
  /// how this attribute is used during the licensing process.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
  public sealed class SyreVanProductAttribute : System.Attribute
  {
    // members
    private string _productName;

    public SyreVanProductAttribute(string productName)
    {
      _productName = productName;
    }

    /// <summary>
    /// Property to read the actual product name.
    /// </summary>
    public string ProductName
    {
      get { return _productName; }
    }
  }
}
