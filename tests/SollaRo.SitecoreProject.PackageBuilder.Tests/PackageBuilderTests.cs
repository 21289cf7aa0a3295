using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace SollaRo.SitecoreProject.PackageBuilder.Tests
{
    /// <summary>Runs the package builder exe under Mono on the sample project, with an empty registry and no licence settings.</summary>
    public class PackageBuilderTests : IDisposable
    {
        // Microsoft.Build finds its tool set through MSBUILD_EXE_PATH; under Mono that is xbuild's folder
        const string MSBuildExePath = "/usr/lib/mono/xbuild/14.0/bin/xbuild.exe";

        readonly string _folder = Path.Combine(Path.GetTempPath(), "pb-" + Guid.NewGuid().ToString("N"));

        public PackageBuilderTests()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            var sample = Path.Combine(bin, "Sample");
            foreach (var file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(_folder, "Sample", file.Substring(sample.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // the builder looks for the Sitecore assemblies by these file names; the stand-in kernel holds their types
            var sitecore = Directory.CreateDirectory(Path.Combine(_folder, "Sample", "Sitecore")).FullName;
            foreach (var name in new[] { "sitecore.kernel.dll", "sitecore.logging.dll", "sitecore.zip.dll", "sitecore.update.dll" })
            {
                File.Copy(typeof(global::Sitecore.Data.ID).Assembly.Location, Path.Combine(sitecore, name));
            }
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        string Parameters(string recursiveDeployAction = "Ignore", string sitecoreAssemblyPath = "Sitecore")
        {
            var path = Path.Combine(_folder, "params.xml");
            new XElement("GeneratePackage",
                new XElement("ProjectFilePath", Path.Combine(_folder, "Sample", "Sample.scproj")),
                new XElement("PackageOutputDirectory", Path.Combine(_folder, "Package")),
                new XElement("ConfigurationToBuild", "Release"),
                new XElement("RecursiveDeployAction", recursiveDeployAction),
                new XElement("SitecoreAssemblyPath", sitecoreAssemblyPath),
                new XElement("PackageName", "Sample")).Save(path);
            return path;
        }

        (int ExitCode, string Output) Run(string arguments, string owner = null, string key = null, bool build = false)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SollaRo.SitecoreProject.PackageBuilder.exe");
            var start = new ProcessStartInfo(build ? "dotnet" : "mono", build ? "msbuild -nologo -v:n -nr:false " + arguments : "\"" + exe + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = _folder
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_folder, "registry");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MSBUILD_EXE_PATH"] = MSBuildExePath;
            if (build)
            {
                // the build runs the builder as installed, with only what `dotnet msbuild` hands it
                start.EnvironmentVariables.Remove("MSBUILD_EXE_PATH");
            }
            foreach (var name in new[] { "TDS_Owner", "TDS_OWNER", "TDS_Key", "TDS_KEY" })
            {
                start.EnvironmentVariables.Remove(name);
            }
            if (owner != null)
            {
                start.EnvironmentVariables["TDS_Owner"] = owner;
                start.EnvironmentVariables["TDS_Key"] = key;
            }
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output + error.Result);
            }
        }

        [Fact]
        public void BuildingTheSampleProjectStopsAtTheLicenceCheck()
        {
            var result = Run("\"" + Parameters() + "\"");

            Assert.Contains("Found assembly " + Path.Combine(_folder, "Sample", "Sitecore", "sitecore.update.dll"), result.Output);
            Assert.EndsWith("Sitecore Visual Studio Integration license error: The license could not be validated: Can't find product key\n", result.Output);
            Assert.Equal(0, result.ExitCode);
            Assert.False(Directory.Exists(Path.Combine(_folder, "Package")));
        }

        [Fact]
        public void AKeyFromTheEnvironmentThatIsNotValidIsRefused()
        {
            var result = Run("\"" + Parameters() + "\"", "Sample Owner", "0000-0000-0000-0000");

            Assert.EndsWith("Sitecore Visual Studio Integration license error: The license could not be validated: Invalid user key.\n", result.Output);
            Assert.Equal(0, result.ExitCode);
        }

        [Fact]
        public void ABuildWithGeneratePackageRunsTheBuilderBesideTheTasksUpToTheLicenceCheck()
        {
            var scproj = Path.Combine(_folder, "Sample", "Sample.scproj");
            File.WriteAllText(scproj, File.ReadAllText(scproj).Replace("</Project>", "  <Import Project=\"$(MSBuildExtensionsPath)\\SollaRo\\SitecoreProject\\v9.0\\SollaRo.SitecoreProject.targets\" />\n</Project>"));
            var ext = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ext") + Path.DirectorySeparatorChar;

            var result = Run("\"" + scproj + "\" -p:GeneratePackage=true \"-p:MSBuildExtensionsPath=" + ext + "\"", build: true);

            Assert.Contains("Sitecore Visual Studio Integration license error: The license could not be validated: Can't find product key", result.Output);
            Assert.True(result.ExitCode == 0, result.Output);
        }

        [Theory]
        [InlineData("", 1, "Exception Invalid execution arguments(System.ArgumentException)")]
        [InlineData("missing.xml", 255, "Can not load file missing.xml")]
        [InlineData("HedgehogRecycle", 1, "Exception Can't parse recursive deploy action 'HedgehogRecycle'(System.InvalidOperationException)")]
        [InlineData("NoSuchFolder", 101, "Exception Directory '{0}/Sample/NoSuchFolder' doesn't exist.(SollaRo.SitecoreProject.PackageBuilder.PackageBuilderException)")]
        [InlineData("EmptyFolder", 1, "Error: Could not find assembly sitecore.kernel.dll")]
        public void ArgumentErrorsAreReportedWithTheirExitCode(string case_, int exitCode, string message)
        {
            string arguments;
            switch (case_)
            {
                case "HedgehogRecycle":
                    arguments = Parameters(recursiveDeployAction: case_);
                    break;
                case "NoSuchFolder":
                    arguments = Parameters(sitecoreAssemblyPath: case_);
                    break;
                case "EmptyFolder":
                    Directory.CreateDirectory(Path.Combine(_folder, "Sample", case_));
                    arguments = Parameters(sitecoreAssemblyPath: case_);
                    break;
                default:
                    arguments = case_;
                    break;
            }

            var result = Run(arguments);

            Assert.Contains(string.Format(message, _folder), result.Output);
            Assert.Equal(exitCode, result.ExitCode);
            Assert.DoesNotContain("license", result.Output);
        }
    }
}
