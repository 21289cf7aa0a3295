using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SyreVan.Library.LicenseManager;

[assembly: AssemblyTitle("Team Development for Sitecore")]
[assembly: AssemblyDescription("Visual Studio package for Sitecore projects (.scproj)")]
[assembly: AssemblyCompany("SollaRo")]
[assembly: AssemblyProduct("Team Development for Sitecore")]
[assembly: AssemblyCopyright("Copyright © SollaRo")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: SyreVanProduct("Sitecore Visual Studio Integration 2.0")]
[assembly: InternalsVisibleTo("SollaRo.SitecoreProject.VSIP.Tests")]
[assembly: InternalsVisibleTo("SollaRo.SitecoreProject.VSIP.Windows.Tests")]
[assembly: InternalsVisibleTo("SollaRo.SitecoreProject.VSIP.Pages.Tests")]
[assembly: InternalsVisibleTo("SollaRo.SitecoreProject.VSIP.CodeGen.Tests")]
