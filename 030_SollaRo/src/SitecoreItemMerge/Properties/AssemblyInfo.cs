using System.Reflection;
using System.Runtime.CompilerServices;
using SyreVan.Library.LicenseManager;

[assembly: AssemblyTitle("Sitecore TDS Item Merge")]
[assembly: AssemblyProduct("Sitecore TDS Item Merge")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: SyreVanProduct("Sitecore Visual Studio Integration 2.0")]
[assembly: InternalsVisibleTo("SollaRo.SitecoreItemMerge.Tests")]
[assembly: InternalsVisibleTo("SollaRo.SitecoreProject.VSIP.Windows.Tests")]
