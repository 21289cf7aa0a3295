using SyreVan.Library.LicenseManager;
using Xunit;

namespace SyreVan.Library.LicenseManager.Tests
{
  public class ValidatorTests
  {
    [Fact]
    public void WrongChecksumIsNotValid()
    {
      var license = new SyreVanLicense("Some Owner", "abcd-efgh-1234-pq");
      Assert.False(Validator.IsValid(license, "Sitecore Visual Studio Integration 2.0"));
    }
  }
}
