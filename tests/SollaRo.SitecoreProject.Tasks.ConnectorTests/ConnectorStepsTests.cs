using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ConnectorService.Tests;
using SollaRo.SitecoreProject.Service;
using SollaRo.SitecoreProject.Tasks.SitecoreConnector;
using SollaRo.Tests.Shared;
using Xunit;

namespace SollaRo.SitecoreProject.Tasks.ConnectorTests
{
    /// <summary>
    /// The connector steps of the targets file, run with `dotnet msbuild` on a copy of the sample .scproj against
    /// the connector web service in the sample site.
    /// </summary>
    public class ConnectorStepsTests : IClassFixture<ConnectorSiteFixture>, IDisposable
    {
        private const string Master = "master";
        private static readonly Guid ProjectAbout = new Guid("A1B2C3D4-0000-4000-8000-000000000001");
        private static readonly Guid ProjectNews = new Guid("A1B2C3D4-0000-4000-8000-000000000002");
        private static readonly Guid SiteNews = new Guid("5A000016-1016-4000-8000-000000000016");

        private readonly ConnectorSiteFixture _site;
        private readonly TdsServiceSoapClient _client;
        private readonly string _projectDir;

        public ConnectorStepsTests(ConnectorSiteFixture site)
        {
            _site = site;
            _client = site.CreateClient();
            _projectDir = Path.Combine(Path.GetTempPath(), "scproj" + Guid.NewGuid().ToString("N").Substring(0, 8));
            WebHostSite.CopyFolder(Path.Combine(BaseDir, "Sample"), _projectDir);
        }

        private static string BaseDir => AppDomain.CurrentDomain.BaseDirectory;

        public void Dispose()
        {
            Directory.Delete(_projectDir, true);
        }

        [Fact]
        public void InstallConnector_CopiesTheServiceAndWritesTheAccessGuidItReads()
        {
            string deployFolder = Directory.CreateDirectory(Path.Combine(_projectDir, "website")).FullName;
            string accessGuid = Guid.NewGuid().ToString();

            var result = Build("-t:InstallConnector", "-p:SitecoreDeployFolder=" + deployFolder, "-p:SitecoreAccessGuid=" + accessGuid);

            Assert.True(result.ExitCode == 0, result.Log);
            Assert.True(File.Exists(Path.Combine(deployFolder, "bin", "SollaRo.SitecoreProject.Service.dll")));
            Assert.True(File.Exists(Path.Combine(deployFolder, "_DEV", "TdsService.asmx")));
            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(deployFolder, "_DEV", "web.config") };
            var section = (ServiceConfiguration)ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).GetSection("hh.SitecoreProject.Services");
            Assert.Equal(accessGuid, section.AccessGuid);
        }

        [Fact]
        public void Deploy_WithInstallSitecoreConnector_InstallsTheConnectorFirst()
        {
            string deployFolder = Path.Combine(_projectDir, "website");

            var result = Build("-t:Deploy", "-p:EnableProjectReport=false", "-p:InstallSitecoreConnector=True", "-p:SitecoreDeployFolder=" + deployFolder);

            Assert.True(result.ExitCode == 0, result.Log);
            Assert.True(File.Exists(Path.Combine(deployFolder, "_DEV", "TdsService.asmx")));
        }

        [Fact]
        public void Deploy_LoadsItemsAndRolesPublishesThemAndClearsCache()
        {
            File.WriteAllText(Path.Combine(_projectDir, "Deployer.role"), "----role----\r\nname: sitecore\\Deployer\r\n\r\n");
            EditProject("<ItemGroup><SitecoreRole Include=\"Deployer.role\" /></ItemGroup>");

            var result = Deploy();

            Assert.True(result.ExitCode == 0, result.Log);
            Assert.True(_client.ItemExists(Master, _site.AccessGuid, ProjectAbout.ToString()));
            Assert.Equal("/sitecore/content/Home/News", _client.GetItemPath(Master, _site.AccessGuid, ProjectNews));
            Assert.Contains(@"sitecore\Deployer", _client.GetKnownRoles("", _site.AccessGuid));
            Assert.Contains("Post-deploy tasks/scripts successful", result.Log);
        }

        /// <summary>
        /// The actions run in turn on the deployed items, with the post processor's logging host writing to the site's log.
        /// </summary>
        [Theory]
        [InlineData("true", 0, "Post-deploy tasks/scripts successful")]
        [InlineData("false", 1, "CommunicationsFault")]
        public void Deploy_RunsPostDeployActionsOnTheDeployedItems_AFailingOneFailsTheDeployUnlessItsErrorsAreIgnored(string ignoreErrors, int exitCode, string logged)
        {
            EditProject("<ItemGroup><PostDeployAction Include=\"SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.UpdateLinkDatabaseForDeployedItems, SollaRo.SitecoreProject.PackageInstallPostProcessor\" />" +
                "<PostDeployAction Include=\"No.Such.Action, No.Such.Assembly\"><IgnoreErrors>" + ignoreErrors + "</IgnoreErrors></PostDeployAction></ItemGroup>");
            string siteLog = SiteLog();

            var result = Deploy();

            Assert.True(result.ExitCode == exitCode, result.Log);
            Assert.Contains(logged, result.Log);
            Assert.Contains("Updated item /sitecore/content/Home/About in link database", SiteLog().Substring(siteLog.Length));
        }

        /// <summary>The item step logs the refusal (or the exception when no site listens) and fails, as the other connector steps do.</summary>
        [Theory]
        [InlineData(null, "CommunicationsFault: System.Web.Services.Protocols.SoapException")]
        [InlineData("http://127.0.0.1:9", "Message: Connection refused")]
        public void Deploy_WithAWrongAccessGuidOrNoSiteListening_LogsItAndFails(string url, string logged)
        {
            var result = Build("-t:Deploy", "-p:EnableProjectReport=false", "-p:EnableAssemblyValidation=false", "-p:SitecoreWebUrl=" + (url ?? _site.SiteUrl), "-p:SitecoreAccessGuid=" + Guid.NewGuid());

            Assert.NotEqual(0, result.ExitCode);
            Assert.Contains(logged, result.Log);
            Assert.DoesNotContain("MSB4018", result.Log);
        }

        [Fact]
        public void RemoveConnector_EditsTheWebConfigOfTheSite()
        {
            string deployFolder = Directory.CreateDirectory(Path.Combine(_projectDir, "website")).FullName;
            string webConfig = Path.Combine(deployFolder, "web.config");
            File.WriteAllText(webConfig, File.ReadAllText(Path.Combine(_site.Root, "web.config")).Replace("</configuration>",
                "<runtime><assemblyBinding xmlns=\"urn:schemas-microsoft-com:asm.v1\">" +
                "<dependentAssembly><assemblyIdentity name=\"System.ServiceModel\" /></dependentAssembly>" +
                "<dependentAssembly><assemblyIdentity name=\"Other\" /></dependentAssembly></assemblyBinding></runtime>" +
                "<system.serviceModel><client /><bindings /></system.serviceModel></configuration>"));

            var result = Build("-t:RemoveConnector", "-p:SitecoreDeployFolder=" + deployFolder);

            Assert.True(result.ExitCode == 0, result.Log);
            string edited = File.ReadAllText(webConfig);
            Assert.DoesNotContain("System.ServiceModel", edited);
            Assert.DoesNotContain("<client", edited);
            Assert.Contains("<assemblyIdentity name=\"Other\" />", edited);
            Assert.Contains("<bindings />", edited);
        }

        [Fact]
        public void Deploy_RecursiveDelete_RemovesItemsNotInTheProject()
        {
            var result = Deploy("-p:RecursiveDeployAction=Delete");

            Assert.True(result.ExitCode == 0, result.Log);
            Assert.False(_client.ItemExists(Master, _site.AccessGuid, SiteNews.ToString()));
            Assert.Equal(new[] { ProjectAbout, ProjectNews }, _client.GetChildren(Master, _site.AccessGuid, "/sitecore/content/Home").Select(c => c.ID).OrderBy(id => id));
        }

        [Fact]
        public void PackageValidator_ReportsAMissingPackage_InstallsItWhenAllowed()
        {
            Guid packaged = Guid.NewGuid();
            string item = File.ReadAllText(Path.Combine(_projectDir, "sitecore", "content", "Home", "News.item"))
                .Replace(ProjectNews.ToString("B").ToUpper(), packaged.ToString("B").ToUpper()).Replace("Home/News", "Home/Packaged").Replace("name: News", "name: Packaged");
            using (ZipArchive zip = ZipFile.Open(Path.Combine(_projectDir, "Packaged.zip"), ZipArchiveMode.Create))
            {
                WriteEntry(zip, "metadata/item.properties", "Packaged");
                WriteEntry(zip, "metadata/version.txt", "1.0");
                WriteEntry(zip, "items/master/sitecore/content/Home/Packaged.item", item);
            }
            EditProject("<ItemGroup><SitecorePackage Include=\"Packaged.zip\" /></ItemGroup>");

            var refused = Deploy("-p:EnablePackageValidation=true");
            var installed = Deploy("-p:EnablePackageValidation=true", "-p:InstallPackageIfMissing=true");

            Assert.NotEqual(0, refused.ExitCode);
            Assert.Contains("PACKAGE ERROR: The required package 'Packaged' was not found installed on Sitecore.", refused.Log);
            Assert.True(installed.ExitCode == 0, installed.Log);
            Assert.Contains("Document 'Packaged.zip' was installed.", installed.Log);
            Assert.True(_client.ItemExists(Master, _site.AccessGuid, packaged.ToString()));
        }

        [Fact]
        public void ItemReport_WithTheSite_FindsNoHandlersWhileTheAssemblyPatternIsHidden()
        {
            var result = Build("-p:EnableAssemblyValidation=false", "-p:SitecoreWebUrl=" + _site.SiteUrl, "-p:SitecoreAccessGuid=" + _site.AccessGuid);

            Assert.NotEqual(0, result.ExitCode);
            Assert.Contains("No report section handler found for report type 'Markdown'", result.Log);
        }

        private (int ExitCode, string Log) Deploy(params string[] arguments)
        {
            return Build(new[] { "-t:Deploy", "-p:EnableProjectReport=false", "-p:EnableAssemblyValidation=false", "-p:SitecoreWebUrl=" + _site.SiteUrl, "-p:SitecoreAccessGuid=" + _site.AccessGuid }.Concat(arguments).ToArray());
        }

        private string SiteLog()
        {
            return string.Concat(Directory.GetFiles(_site.Root, "log.*.txt", SearchOption.AllDirectories).OrderBy(f => f).Select(File.ReadAllText));
        }

        private void EditProject(string itemGroup)
        {
            string scproj = Path.Combine(_projectDir, "Sample.scproj");
            File.WriteAllText(scproj, File.ReadAllText(scproj).Replace("  <Import ", "  " + itemGroup + "\r\n  <Import "));
        }

        private static void WriteEntry(ZipArchive zip, string name, string content)
        {
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open()))
            {
                writer.Write(content);
            }
        }

        private (int ExitCode, string Log) Build(params string[] arguments)
        {
            var startInfo = new ProcessStartInfo("dotnet")
            {
                Arguments = "msbuild Sample.scproj -nologo -v:n -nr:false \"-p:MSBuildExtensionsPath=" + Path.Combine(BaseDir, "ext") + Path.DirectorySeparatorChar + "\" " + string.Join(" ", arguments.Select(a => "\"" + a + "\"")),
                WorkingDirectory = _projectDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            foreach (string name in startInfo.EnvironmentVariables.Keys.Cast<string>().ToList())
            {
                if (name.StartsWith("MSBuild", StringComparison.OrdinalIgnoreCase) || name.StartsWith("MONO", StringComparison.OrdinalIgnoreCase) || name == "DOTNET_HOST_PATH")
                {
                    startInfo.EnvironmentVariables.Remove(name);
                }
            }

            using (var process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                string log = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, log + error.Result);
            }
        }
    }
}
