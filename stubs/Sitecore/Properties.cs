// Stands in for the Sitecore kernel assembly's version attributes.
using System.Reflection;

[assembly: AssemblyTitle("Sitecore.Kernel")]
[assembly: AssemblyVersion("8.2.0.0")]
[assembly: AssemblyFileVersion("8.2.0.0")]
