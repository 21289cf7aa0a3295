using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace SollaRo.SitecoreProject.Tasks.Tests
{
    /// <summary>
    /// Builds a copy of Sample/Sample.scproj with `dotnet msbuild` over the targets file and the tasks.
    /// </summary>
    public class SampleProjectBuildTests : IDisposable
    {
        private readonly string projectDir;

        public SampleProjectBuildTests()
        {
            projectDir = Path.Combine(Path.GetTempPath(), "Scproj" + Guid.NewGuid().ToString("N").Substring(0, 8));
            CopyDirectory(Path.Combine(BaseDir, "Sample"), projectDir);
            File.Copy(Path.Combine(ExtensionsDir, "SollaRo", "SitecoreProject", "v9.0", "SollaRo.SitecoreProject.Tasks.dll"), Path.Combine(Directory.CreateDirectory(Path.Combine(projectDir, "web", "bin")).FullName, "SollaRo.SitecoreProject.Tasks.dll"));
        }

        private static string BaseDir => AppDomain.CurrentDomain.BaseDirectory;

        private static string ExtensionsDir => Path.Combine(BaseDir, "ext");

        private string Output => Path.Combine(projectDir, "bin", "Debug");

        public void Dispose()
        {
            Directory.Delete(projectDir, true);
        }

        [Fact]
        public void Build_WritesWebDeployPackageFolderWithManifest()
        {
            var result = Build("-p:EnableProjectReport=false");

            Assert.True(result.ExitCode == 0, result.Log);
            string packageFolder = Directory.GetDirectories(Path.Combine(Output, "LinkContent")).Single();
            var manifest = XDocument.Load(Path.Combine(packageFolder, "package.xml"));
            var packaged = manifest.Root.Elements("item").ToList();
            Assert.Equal(new[] { "/sitecore/content", "/sitecore/content/Home", "/sitecore/content/Home/About", "/sitecore/content/Home/News" }, packaged.Select(i => (string)i.Attribute("itemPath")));
            Assert.Equal("DeployOnce", (string)packaged[1].Attribute("contentType"));
            Assert.Equal("KeepDirectDescendantsSynchronized", (string)packaged[1].Attribute("childSync"));
            Assert.Equal(new[] { "About", "/sitecore/content/Home/" }, new[] { (string)packaged[2].Attribute("name"), (string)packaged[2].Attribute("ParentPath") });
            var listed = manifest.Root.Element("items");
            Assert.Equal("master", (string)listed.Attribute("DatabaseName"));
            Assert.Equal(new[] { "/sitecore/", "/sitecore/content/", "/sitecore/content/Home/", "/sitecore/content/Home/" }, listed.Elements("item").Select(i => (string)i.Attribute("path")));
            Assert.Equal(packaged.Select(i => (string)i.Attribute("itemPath")), listed.Elements("item").Select(i => (string)i.Attribute("path_and_name")));
            Assert.Equal(4, Directory.GetFiles(packageFolder, "*.item").Length);
            Assert.True(File.Exists(Path.Combine(packageFolder, "{110d559f-dea5-42ea-9c1c-8a5df7e70ef9}.Sample Item.item")));
        }

        [Fact]
        public void Build_ItemAlsoInABundledProject_IsListedInTheWebDeployManifestOnce()
        {
            Directory.CreateDirectory(Path.Combine(projectDir, "Bundle"));
            File.WriteAllText(Path.Combine(projectDir, "Bundle", "Bundle.scproj"), "<Project><ItemGroup><Content Include=\"../sitecore/content/Home/About.item\" /></ItemGroup></Project>");
            string scproj = Path.Combine(projectDir, "Sample.scproj");
            File.WriteAllText(scproj, File.ReadAllText(scproj).Replace("<SitecoreAssembly ", "<BundledProject Include=\"Bundle/Bundle.scproj\" ProjectGUID=\"{11111111-2222-3333-4444-555555555555}\" /><SitecoreAssembly "));

            var result = Build("-p:EnableProjectReport=false", "-p:GenerateItemResourceFile=false", "-p:NuGetGenerateNuGetPackage=false",
                "\"-p:CurrentSolutionConfigurationContents=<Solutions><Solution guid='{11111111-2222-3333-4444-555555555555}' path='Bundle/Bundle.scproj'>Debug|AnyCPU</Solution></Solutions>\"");

            Assert.True(result.ExitCode == 0, result.Log);
            var manifest = XDocument.Load(Path.Combine(Directory.GetDirectories(Path.Combine(Output, "LinkContent")).Single(), "package.xml"));
            Assert.Single(manifest.Root.Elements("item"), i => (string)i.Attribute("itemPath") == "/sitecore/content/Home/About");
            Assert.Contains("has not been copied because an item with the same id and path is already present", result.Log);
        }

        [Fact]
        public void Build_WritesProtobufItemResourceFilePerDatabase()
        {
            var result = Build("-p:EnableProjectReport=false");

            Assert.True(result.ExitCode == 0, result.Log);
            var file = new FileInfo(Path.Combine(Output, "App_Data", "items", "Sample.items.master.dat"));
            Assert.True(file.Exists && file.Length > 0);
            byte[] data = File.ReadAllBytes(file.FullName);
            Assert.Contains("About", System.Text.Encoding.UTF8.GetString(data));
        }

        [Fact]
        public void Build_WritesNuSpecWithDependencies()
        {
            var result = Build("-p:EnableProjectReport=false");

            Assert.True(result.ExitCode == 0, result.Log);
            var nuspec = XDocument.Load(Path.Combine(Output, "Sample.nuspec"));
            XNamespace ns = nuspec.Root.Name.Namespace;
            Assert.Equal("Sample.Items", nuspec.Descendants(ns + "id").Single().Value);
            Assert.Equal(new[] { "Base.Items", "Other.Items" }, nuspec.Descendants(ns + "dependency").Select(d => (string)d.Attribute("id")));
            Assert.All(nuspec.Descendants(ns + "file").Select(f => Path.Combine(Output, (string)f.Attribute("src"))), src => Assert.True(File.Exists(src), src));
        }

        [Fact]
        public void Build_ListsTransformsAndCopiesWebContent()
        {
            var result = Build("-p:EnableProjectReport=false");

            Assert.True(result.ExitCode == 0, result.Log);
            Assert.Contains("Transform: Web.config with Web.Debug.config", result.Log);
            Assert.DoesNotContain("Web.Release.config", result.Log.Split('\n').Where(l => l.Contains("Transform:")).Aggregate("", (a, b) => a + b));
            Assert.True(File.Exists(Path.Combine(Output, "Content", "Web.config")));
        }

        [Fact]
        public void Build_CopiesWebContentIntoItsDestinationSubFolder()
        {
            string webProject = Path.Combine(projectDir, "web", "web.csproj");
            File.WriteAllText(webProject, File.ReadAllText(webProject).Replace("<Content Include=\"Views\\Home.cshtml\" />",
                "<Content Include=\"Views\\Home.cshtml\"><DestinationSubFolder>Views\\Shared</DestinationSubFolder></Content>"));

            var result = Build("-p:EnableProjectReport=false");

            Assert.True(result.ExitCode == 0, result.Log);
            Assert.True(File.Exists(Path.Combine(Output, "Content", "Views", "Shared", "Home.cshtml")), result.Log);
        }

        [Fact]
        public void Build_WithDeployFolderAndValidations_DeploysTheWebProjectRunsTheValidatorsAndRemovesDroppedContent()
        {
            string site = Path.Combine(projectDir, "website"), web = Path.Combine(projectDir, "web");
            File.WriteAllText(Path.Combine(projectDir, "rules.xml"), "<RuleSet><Rules /></RuleSet>");
            File.WriteAllText(Path.Combine(web, "Web.Debug.config"), "<configuration xmlns:xdt=\"http://schemas.microsoft.com/XML-Document-Transform\"><appSettings xdt:Transform=\"Insert\" /></configuration>");
            File.Copy(Path.Combine(web, "bin", "SollaRo.SitecoreProject.Tasks.dll"), Path.Combine(web, "bin", "Sitecore.Kernel.dll"));
            string scproj = Path.Combine(projectDir, "Sample.scproj");
            File.WriteAllText(scproj, File.ReadAllText(scproj).Replace("<SitecoreAssembly ", "<ExcludedAssemblies Include=\"Sitecore.%2a.dll\" /><SitecoreAssembly "));
            string[] arguments = { "-p:EnableProjectReport=false", "-p:EnableAssemblyValidation=false", "-p:EnableValidations=true", "-p:ValidationSettingsFilePath=rules.xml", "-p:SitecoreDeployFolder=" + site, "-v:d" };

            var result = Build(arguments);

            Assert.True(result.ExitCode == 0, result.Log);
            Assert.Contains("Done executing task \"RunValidators\"", result.Log);
            Assert.NotNull(XDocument.Load(Path.Combine(site, "Web.config")).Root.Element("appSettings"));
            Assert.True(File.Exists(Path.Combine(site, "Views", "Home.cshtml")) && File.Exists(Path.Combine(site, "bin", "SollaRo.SitecoreProject.Tasks.dll")));
            Assert.False(File.Exists(Path.Combine(site, "bin", "Sitecore.Kernel.dll")));

            File.WriteAllText(Path.Combine(web, "web.csproj"), File.ReadAllText(Path.Combine(web, "web.csproj")).Replace("<Content Include=\"Views\\Home.cshtml\" />", ""));
            Assert.Equal(0, Build(arguments).ExitCode);
            Assert.False(File.Exists(Path.Combine(Output, "Content", "Views", "Home.cshtml")));
        }

        [Theory]
        [InlineData("1.0.0.0", 0)]
        [InlineData("9.9.9.9", 1)]
        public void Build_ChecksSitecoreAssemblyVersions(string expectedFileVersion, int exitCode)
        {
            string scproj = Path.Combine(projectDir, "Sample.scproj");
            File.WriteAllText(scproj, File.ReadAllText(scproj).Replace("<FileVersion>1.0.0.0</FileVersion>", "<FileVersion>" + expectedFileVersion + "</FileVersion>"));

            var result = Build("-p:EnableProjectReport=false");

            Assert.True(result.ExitCode == exitCode, result.Log);
            Assert.Contains("Assembly SollaRo.SitecoreProject.Tasks.dll: version 1.0.0.0, file version 1.0.0.0", result.Log);
        }

        [Fact]
        public void Build_CullsItemsByUpdateDate_RejectsAnInvalidDate()
        {
            Assert.Equal(0, Build("-p:EnableProjectReport=false", "-p:IncludeItemsChangedAfter=2025-01-01").ExitCode);

            var result = Build("-p:EnableProjectReport=false", "-p:IncludeItemsChangedAfter=not-a-date");

            Assert.NotEqual(0, result.ExitCode);
            Assert.Contains("An unexpected error occurred while searching for items to cull", result.Log);
        }

        [Fact]
        public void Build_ItemReport_FindsNoHandlersWhileTheAssemblyPatternIsHidden()
        {
            var result = Build();

            Assert.NotEqual(0, result.ExitCode);
            Assert.Contains("No report section handler found for report type 'Markdown'", result.Log);
        }

        [Theory]
        [InlineData("/sitecore/content/Home/News", "{110D559F-DEA5-42EA-9C1C-8A5DF7E70EF9}", 1)]
        [InlineData("/sitecore/content/Home/About/News", "{A1B2C3D4-0000-4000-8000-000000000001}", 0)]
        public void Build_DuplicateItemName_IsWarnedUnderOneParentOnly(string path, string parentId, int warnings)
        {
            string news = Path.Combine(projectDir, "sitecore", "content", "Home", "News.item");
            File.WriteAllText(Path.Combine(projectDir, "sitecore", "content", "Home", "News2.item"),
                File.ReadAllText(news).Replace("{A1B2C3D4-0000-4000-8000-000000000002}", "{A1B2C3D4-0000-4000-8000-000000000003}")
                    .Replace("path: /sitecore/content/Home/News", "path: " + path).Replace("parent: {110D559F-DEA5-42EA-9C1C-8A5DF7E70EF9}", "parent: " + parentId));
            string scproj = Path.Combine(projectDir, "Sample.scproj");
            File.WriteAllText(scproj, File.ReadAllText(scproj).Replace("<SitecoreItem Include=\"sitecore\\content\\Home\\News.item\" />", "<SitecoreItem Include=\"sitecore\\content\\Home\\News.item\" /><SitecoreItem Include=\"sitecore\\content\\Home\\News2.item\" />"));

            var result = Build("-p:EnableProjectReport=false");

            Assert.True(result.ExitCode == 0, result.Log);
            Assert.Contains(warnings + " Warning(s)", result.Log);
        }

        [Theory]
        [InlineData("Debug|Release", true)]
        [InlineData("QADebug", false)]
        public void Build_ItemExcludedFromConfigurations_IsExcludedUnderTheNamedOnesOnly(string excludeItemFrom, bool excluded)
        {
            string scproj = Path.Combine(projectDir, "Sample.scproj");
            File.WriteAllText(scproj, File.ReadAllText(scproj).Replace("<SitecoreItem Include=\"sitecore\\content\\Home\\News.item\" />",
                "<SitecoreItem Include=\"sitecore\\content\\Home\\News.item\"><ExcludeItemFrom>" + excludeItemFrom + "</ExcludeItemFrom></SitecoreItem>"));

            var result = Build("-p:EnableProjectReport=false");

            Assert.True(result.ExitCode == 0, result.Log);
            Assert.Equal(excluded, result.Log.Contains("is configured for exclusion under this build configuration."));
            Assert.Equal(excluded, result.Log.Contains("ItemPath /sitecore/content/home/news is configured for exclusion under this build configuration."));
            var manifest = XDocument.Load(Path.Combine(Directory.GetDirectories(Path.Combine(Output, "LinkContent")).Single(), "package.xml"));
            Assert.Equal(excluded, !manifest.Root.Elements("item").Any(i => (string)i.Attribute("itemPath") == "/sitecore/content/Home/News"));
        }

        [Fact]
        public void Deploy_ItemWithBrokenParent_IsReportedBeforeConnecting()
        {
            string about = Path.Combine(projectDir, "sitecore", "content", "Home", "About.item");
            File.WriteAllText(about, File.ReadAllText(about).Replace("parent: {110D559F-DEA5-42EA-9C1C-8A5DF7E70EF9}", "parent: {99999999-9999-4999-8999-999999999999}"));

            var result = Build("-t:Deploy", "-p:EnableProjectReport=false", "-p:SitecoreWebUrl=http://127.0.0.1:9", "-p:SitecoreAccessGuid=" + Guid.NewGuid());

            Assert.NotEqual(0, result.ExitCode);
            Assert.Contains("error SITECORE1: Item '/sitecore/content/home/about' has a ParentID not set to the item's parent.", result.Log);
        }

        private (int ExitCode, string Log) Build(params string[] arguments)
        {
            var startInfo = new ProcessStartInfo("dotnet")
            {
                Arguments = "msbuild Sample.scproj -nologo -v:n -nr:false \"-p:MSBuildExtensionsPath=" + ExtensionsDir + Path.DirectorySeparatorChar + "\" " + string.Join(" ", arguments),
                WorkingDirectory = projectDir,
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

        private static void CopyDirectory(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }

            foreach (string directory in Directory.GetDirectories(source))
            {
                CopyDirectory(directory, Path.Combine(target, Path.GetFileName(directory)));
            }
        }
    }
}
