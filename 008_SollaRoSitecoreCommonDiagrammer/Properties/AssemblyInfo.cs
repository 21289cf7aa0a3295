using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("SollaRo.SitecoreCommon.Diagrammer")]
[assembly: AssemblyProduct("SollaRo.SitecoreCommon.Diagrammer")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]

[assembly: InternalsVisibleTo("SollaRo.SitecoreProject.VSIP2019")]
[assembly: InternalsVisibleTo("SollaRo.SitecoreRocks.Diagrammer")]
[assembly: InternalsVisibleTo("SollaRo.SitecoreCommon.Diagrammer.Tests")]
[assembly: InternalsVisibleTo("SollaRo.SitecoreRocks.Diagrammer.Tests")]
