using System.Reflection;

[assembly: AssemblyTitle("SollaRo.SitecoreProject.Service")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
