using System.Reflection;
using System.Runtime.CompilerServices;
using SyreVan.Library.LicenseManager;

[assembly: AssemblyTitle("SollaRo.SitecoreRocks.Diagrammer")]
[assembly: AssemblyProduct("SollaRo.SitecoreRocks.Diagrammer")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: SyreVanProduct("Sitecore Template Diagram")]

[assembly: InternalsVisibleTo("SollaRo.SitecoreRocks.Diagrammer.Tests")]
