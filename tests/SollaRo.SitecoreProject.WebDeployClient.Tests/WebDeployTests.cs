using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using static SollaRo.SitecoreProject.WebDeployClient.Tests.DeployPackageFolder;

namespace SollaRo.SitecoreProject.WebDeployClient.Tests
{
    public class WebDeployTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture _site;

        public WebDeployTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Invokes the job and waits until it has ended on this package.
        /// </summary>
        Newtonsoft.Json.Linq.JObject Deploy(DeployPackageFolder package)
        {
            package.WriteManifest();
            Assert.Equal("\"Ok\"", _site.Get("Invoke"));
            return _site.WaitForStatus(s => (string)s["CurrentDeploymentFolder"] == package.Name && ((string)s["DeploymentStatus"] == "Complete" || (string)s["DeploymentStatus"] == "Failed"));
        }

        [Fact]
        public void Invoke_installs_a_package_folder_in_dependency_order()
        {
            var package = new DeployPackageFolder(_site)
                .AddItem(Item("{5B000001-0000-4000-8000-000000000001}", "/sitecore/content/Home/Deployed/Child", "{5B000002-0000-4000-8000-000000000002}", SampleItemTemplateId))
                .AddItem(Item("{5B000002-0000-4000-8000-000000000002}", "/sitecore/content/Home/Deployed", HomeId, "{5B000003-0000-4000-8000-000000000003}"))
                .AddItem(Item("{5B000003-0000-4000-8000-000000000003}", "/sitecore/templates/Sample/Deployed Item", SampleFolderId, TemplateTemplateId, StandardTemplateId));

            Assert.Equal("\"Ok\"", _site.Get("Invoke"));
            var status = _site.WaitForStatus(s => (string)s["CurrentDeploymentFolder"] == package.Name);
            Thread.Sleep(1000);
            status = _site.Status();
            Assert.Equal("Deploying", (string)status["DeploymentStatus"]);
            Assert.Equal(0, (int)status["ProgressPercent"]);

            package.WriteManifest();
            status = _site.WaitForStatus(s => (string)s["DeploymentStatus"] != "Deploying");

            Assert.Equal("Complete", (string)status["DeploymentStatus"]);
            Assert.Equal(100, (int)status["ProgressPercent"]);
            Assert.False(Directory.Exists(package.Folder));
            var installed = _site.Messages(false).Where(m => m.Contains("Installed")).ToList();
            Assert.Contains("/sitecore/templates/Sample/Deployed Item", installed[installed.Count - 3]);
            Assert.Contains("/sitecore/content/Home/Deployed ", installed[installed.Count - 2]);
            Assert.Contains("/sitecore/content/Home/Deployed/Child", installed[installed.Count - 1]);
        }

        [Theory]
        [InlineData("AlwaysUpdate", false, "Installed /sitecore/content/Home ")]
        [InlineData("AlwaysUpdate", true, "Skipping /sitecore/content/Home: unchanged")]
        [InlineData("DeployOnce", false, "Updated field Title of /sitecore/content/Home")]
        [InlineData("NeverDeploy", false, "Skipping /sitecore/content/Home: never deployed")]
        public void An_existing_item_is_loaded_by_its_deployment_option_and_crc(string contentType, bool lightningDeployMode, string expected)
        {
            var home = File.ReadAllText(Path.Combine(_site.Root, "App_Data", "serialization", "master", "sitecore", "content", "Home.item"));
            if (lightningDeployMode)
                Deploy(new DeployPackageFolder(_site).AddItem(home));
            var package = new DeployPackageFolder(_site, lightningDeployMode)
                .AddItem(home, contentType)
                .AddDeployAlwaysField(HomeId, "Title", "Deployed title");

            var status = Deploy(package);

            Assert.Equal("Complete", (string)status["DeploymentStatus"]);
            Assert.Contains(_site.Messages(true), m => m.EndsWith(expected) || m.Contains(expected));
        }

        [Fact]
        public void Children_kept_in_sync_are_deleted_when_the_package_lacks_them()
        {
            var parent = Item("{5B000011-0000-4000-8000-000000000011}", "/sitecore/content/Synced", "{0DE95AE4-41AB-4D01-9EB0-67441B7C2450}", SampleItemTemplateId);
            var child = Item("{5B000012-0000-4000-8000-000000000012}", "/sitecore/content/Synced/Old", "{5B000011-0000-4000-8000-000000000011}", SampleItemTemplateId);
            Assert.Equal("Complete", (string)Deploy(new DeployPackageFolder(_site).AddItem(parent).AddItem(child))["DeploymentStatus"]);

            var status = Deploy(new DeployPackageFolder(_site, recursiveDeployAction: "Delete").AddItem(parent, childSync: "KeepDirectDescendantsSynchronized"));

            Assert.Equal("Complete", (string)status["DeploymentStatus"]);
            Assert.Contains(_site.Messages(true), m => m.EndsWith("Delete child Old (5b000012-0000-4000-8000-000000000012) of /sitecore/content/Synced"));
        }

        [Theory]
        [InlineData("loop", "Item dependancy loop found")]
        [InlineData("post deploy action", "Could not create LoggingPostDeployActionHost")]
        public void A_package_that_cannot_be_deployed_fails_and_says_why(string fault, string expected)
        {
            var package = new DeployPackageFolder(_site);
            if (fault == "loop")
            {
                package.AddItem(Item("{5B000021-0000-4000-8000-000000000021}", "/sitecore/templates/Sample/Loop A", SampleFolderId, TemplateTemplateId, "{5B000022-0000-4000-8000-000000000022}"))
                    .AddItem(Item("{5B000022-0000-4000-8000-000000000022}", "/sitecore/templates/Sample/Loop B", SampleFolderId, TemplateTemplateId, "{5B000021-0000-4000-8000-000000000021}"));
            }
            else
            {
                package.AddItem(Item("{5B000023-0000-4000-8000-000000000023}", "/sitecore/content/Posted", "{0DE95AE4-41AB-4D01-9EB0-67441B7C2450}", SampleItemTemplateId))
                    .AddPostDeployAction("SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.PublishDeployedItems, SollaRo.SitecoreProject.PackageInstallPostProcessor");
            }

            var status = Deploy(package);
            Directory.Delete(package.Folder, true);

            Assert.Equal("Failed", (string)status["DeploymentStatus"]);
            Assert.Contains(_site.Messages(true), m => m.Contains(expected));
        }

        [Theory]
        [InlineData("Messages?flush=true")]
        [InlineData("ClearLogs")]
        public void Flushing_or_clearing_the_messages_empties_the_log(string action)
        {
            _site.Messages(true);
            _site.Get("Invoke");
            _site.WaitForStatus(s => _site.Messages(false).Any(m => m.Contains("No web deploy packages found")));

            _site.Get(action);

            Assert.Empty(_site.Messages(false));
        }
    }

    public class WebDeployRemoveTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture _site;

        public WebDeployRemoveTests(SiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public void Remove_deletes_the_client_assembly_from_the_site()
        {
            Assert.Equal("\"Removed\"", _site.Get("Remove"));

            Assert.False(File.Exists(Path.Combine(_site.Bin, "SollaRo.SitecoreProject.WebDeployClient.dll")));
            Assert.True(File.Exists(Path.Combine(_site.Bin, "Sitecore.Kernel.dll")));
        }
    }
}
