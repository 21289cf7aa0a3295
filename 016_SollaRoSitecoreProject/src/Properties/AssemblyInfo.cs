using System.Reflection;
using SyreVan.Library.LicenseManager;

[assembly: AssemblyTitle("SollaRo.SitecoreProject.PackageBuilder")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: SyreVanProduct("Sitecore Visual Studio Integration 2.0")]
