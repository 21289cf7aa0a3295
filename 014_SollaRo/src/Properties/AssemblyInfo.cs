using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("SollaRo.SitecoreProject.Tasks")]
[assembly: AssemblyProduct("SollaRo Sitecore Project")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
