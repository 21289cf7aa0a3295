using System;
using SyreVan.Library.LicenseManager;
using Xunit;

namespace SyreVan.Library.LicenseManager.Tests
{
  public class ValidatorTests
  {
    const string Product = "Sitecore Visual Studio Integration 2.0";

    [Fact]
    public void WrongChecksumIsNotValid()
    {
      var license = new SyreVanLicense("Some Owner", "abcd-efgh-1234-pq");
      Assert.False(Validator.IsValid(license, Product));
      Assert.False(license.Trial);
    }

    [Fact]
    public void ExpiredTrialKeyThrowsAndStaysMarkedTrial()
    {
      // 'z' sets the date flag; the first half folds to 0 minutes, so it expired on 1/1/2000.
      var license = new SyreVanLicense("Some Owner", "zaaa-aaaa-aaaa-aa");
      var ex = Assert.Throws<HedgehogLicenseException>(() => Validator.IsValid(license, Product));
      Assert.Equal("The license key has expired.", ex.Message);
      Assert.True(license.Trial);
      Assert.True(license.TrialExpires < DateTime.Now);
    }

    [Theory]
    [InlineData("abcd-efgh-1234", "Invalid user key.")]
    [InlineData("abcd-efgh-1234-pi", "Invalid user key.")]
    [InlineData(null, "Invalid User Key")]
    public void MalformedKeyThrows(string key, string message)
    {
      var ex = Assert.Throws<HedgehogLicenseException>(() => Validator.IsValid(new SyreVanLicense("Some Owner", key), Product));
      Assert.Equal(message, ex.Message);
    }
  }
}
