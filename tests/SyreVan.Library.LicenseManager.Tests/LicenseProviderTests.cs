using System.ComponentModel;
using Microsoft.Win32;
using SyreVan.Library.LicenseManager;
using Xunit;

namespace SyreVan.Library.LicenseManager.Tests
{
  public class LicenseProviderTests
  {
    const string Product = "Sitecore Visual Studio Integration 2.0";

    public LicenseProviderTests()
    {
      TestRegistry.Use();
    }

    [LicenseProvider(typeof(SyreVanLicenseProvider))]
    public class KeyProvided : ILicenseKeyProvider, ILicensedApplicationNameProvider
    {
      public string Key;
      public LicenseKeyInfo GetLicenseKeyInfo() { return new LicenseKeyInfo { Owner = "Some Owner", Key = Key }; }
      public string LicensedApplicationName { get { return "Key Provided Product"; } }
    }

    [LicenseProvider(typeof(SyreVanLicenseProvider))]
    public class RegistryLicensed : ILicensedApplicationNameProvider
    {
      public string LicensedApplicationName { get { return Product; } }
    }

    [LicenseProvider(typeof(SyreVanLicenseProvider))]
    public class Unnamed
    {
    }

    [Fact]
    public void AddLicenseStoresAndRemoveLicenseClears()
    {
      SyreVanLicenseProvider.AddLicense("Some Owner", "abcd-efgh-1234-pq", "Stored Product");
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(TestRegistry.SollaRoKey + @"\Stored Product"))
      {
        Assert.Equal("Some Owner", key.GetValue("Owner"));
        Assert.Equal("abcd-efgh-1234-pq", key.GetValue("Key"));
      }

      SyreVanLicenseProvider.RemoveLicense("Stored Product");
      SyreVanLicenseProvider.RemoveLicense("Stored Product");
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(TestRegistry.SollaRoKey + @"\Stored Product"))
      {
        Assert.Null(key.GetValue("Owner"));
        Assert.Null(key.GetValue("Key"));
      }
    }

    [Theory]
    [InlineData("abcd-efgh-1234-pq", "The license is not valid for this product.")]
    [InlineData("abc", "The license could not be validated: Invalid user key.")]
    public void KeyFromProviderIsRefused(string key, string message)
    {
      var ex = Assert.Throws<LicenseException>(() => System.ComponentModel.LicenseManager.Validate(typeof(KeyProvided), new KeyProvided { Key = key }));
      Assert.Equal(message, ex.Message);
    }

    [Fact]
    public void KeyFromRegistryIsRefused()
    {
      SyreVanLicenseProvider.AddLicense("Some Owner", "abcd-efgh-1234-pq", Product);
      var ex = Assert.Throws<LicenseException>(() => System.ComponentModel.LicenseManager.Validate(typeof(RegistryLicensed), new RegistryLicensed()));
      Assert.Equal("The license is not valid for this product.", ex.Message);
    }

    [Fact]
    public void ClassWithoutProductNameIsRefused()
    {
      var ex = Assert.Throws<LicenseException>(() => System.ComponentModel.LicenseManager.Validate(typeof(Unnamed), new Unnamed()));
      Assert.Equal("The license could not be validated: The assembly has no SyreVanProduct attribute naming the licensed product.", ex.Message);
    }
  }
}
