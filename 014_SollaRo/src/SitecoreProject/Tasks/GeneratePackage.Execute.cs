namespace SollaRo.SitecoreProject.Tasks
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Xml.Linq;
    using Microsoft.Build.Framework;

    public partial class GeneratePackage
    {
        /// <summary>
        /// The package builder started with the filled-in specification; it ships beside the task assembly.
        /// </summary>
        internal const String PackageBuilderFileName = "SollaRo.SitecoreProject.PackageBuilder.exe";

        /// <summary>
        /// Fills the package specification with the task's inputs, saves it to a temporary file and
        /// runs the package builder on it; the builder's exit code decides the result.
        /// </summary>
        public override bool Execute()
        {
            XDocument spec = XDocument.Load(GetPackageSpecPath());
            AddOrUpdateElement(spec, ProjectFilePath, "ProjectFilePath");
            AddOrUpdateElement(spec, PackageOutputDirectory, "PackageOutputDirectory");
            AddOrUpdateElement(spec, ConfigurationToBuild, "ConfigurationToBuild");
            AddOrUpdateElement(spec, CompiledFiles, "CompiledFiles");
            AddOrUpdateElement(spec, SolutionDir, "SolutionDir");
            AddOrUpdateElement(spec, SeperateFilesAndItems.ToString().ToLowerInvariant(), "SeperateFilesAndItems");
            AddOrUpdateElement(spec, AddDateTimeToPackageName.ToString().ToLowerInvariant(), "AddDateTimeToPackageName");
            AddOrUpdateElement(spec, PackageDateTimeFormat, "PackageDateTimeFormat");
            AddOrUpdateElement(spec, RecursiveDeployAction, "RecursiveDeployAction");
            AddOrUpdateElement(spec, SitecoreAssemblyPath, "SitecoreAssemblyPath");
            AddOrUpdateElement(spec, PackageName, "PackageName");
            AddOrUpdateElement(spec, Author, "Author");
            AddOrUpdateElement(spec, Publisher, "Publisher");
            AddOrUpdateElement(spec, Version, "Version");
            AddOrUpdateElement(spec, PackageReadme, "PackageReadme");
            AddOrUpdateElement(spec, CullItemClass, "CullItemClass");
            AddOrUpdateElement(spec, CullItemParameters, "CullItemParameters");
            AddOrUpdateElement(spec, ExcludeCode.ToString().ToLowerInvariant(), "ExcludeCode");
            AddOrUpdateElement(spec, Verbose ? "Verbose" : String.Empty, "Verbose");
            AddOrUpdateElement(spec, SerializationFormat, "SerializationFormat");

            string specPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            spec.Save(specPath);

            string builder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), PackageBuilderFileName);
            var startInfo = new ProcessStartInfo
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            if (Path.DirectorySeparatorChar == '/')
            {
                // .NET Framework programs run under mono where there is no Windows loader
                startInfo.FileName = "mono";
                startInfo.Arguments = string.Format("\"{0}\" \"{1}\"", builder, specPath);
                // its MSBuild finds no tool set there but through MSBUILD_EXE_PATH, and must evaluate the project with the
                // extensions path this file lies under (SollaRo\SitecoreProject\v9.0), not the one dotnet hands its child processes
                startInfo.EnvironmentVariables["MSBUILD_EXE_PATH"] = builder;
                startInfo.EnvironmentVariables["MSBuildExtensionsPath"] = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(builder), "..", "..", "..")) + Path.DirectorySeparatorChar;
            }
            else
            {
                startInfo.FileName = builder;
                startInfo.Arguments = string.Format("\"{0}\"", specPath);
            }

            try
            {
                using (Process process = new Process { StartInfo = startInfo })
                {
                    process.OutputDataReceived += (sender, e) => { if (e.Data != null) Log.LogMessage(MessageImportance.Normal, e.Data); };
                    process.ErrorDataReceived += (sender, e) => { if (e.Data != null) Log.LogError(e.Data); };
                    process.Start();
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        Log.LogError("The package builder exited with code {0}.", process.ExitCode);
                    }

                    return process.ExitCode == 0 && !Log.HasLoggedErrors;
                }
            }
            finally
            {
                File.Delete(specPath);
            }
        }
    }
}
