using System.Reflection;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

[assembly: AssemblyTitle("SollaRo.SitecoreProject.Analysis")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: ContainsValidators]
