using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.VisualStudio.Shell.Interop;
using SollaRo.SitecoreProject.VSIP.AutoSync;
using SollaRo.SitecoreProject.VSIP.Utils;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Pages.Tests
{
    public class AutoSyncTests
    {
        /// <summary>
        /// AutoSyncService on a project set up for the connector site: with AutoSync on, the project starts it when
        /// its configuration becomes active; the worker polls the site's history (GetLatestHistory) and brings an
        /// item changed in Sitecore into the project's item file.
        /// </summary>
        [Fact]
        public void ItemChangedInSitecoreIsSyncedIntoTheProject()
        {
            ScprojHost.UseTestSettings();
            UserSettings.Default.AutoSyncEnabled = true;
            using (var site = new ConnectorService.Tests.ConnectorSiteFixture())
            try
            {
                var serialization = Path.Combine(site.Root, "App_Data", "serialization", "master", "sitecore");
                using (var host = new ScprojHost(ScprojHost.DefaultProperties + "    <SitecoreWebUrl>" + site.SiteUrl + "</SitecoreWebUrl>\n    <SitecoreAccessGuid>" + site.AccessGuid +
                    "</SitecoreAccessGuid>\n    <InstallSitecoreConnector>true</InstallSitecoreConnector>\n",
                    "    <SitecoreItem Include=\"sitecore\\content.item\" />\n    <SitecoreItem Include=\"sitecore\\content\\Home.item\">\n      <ItemDeployment>AlwaysUpdate</ItemDeployment>\n    </SitecoreItem>\n",
                    @"sitecore\content.item", File.ReadAllText(Path.Combine(serialization, "content.item")),
                    @"sitecore\content\Home.item", File.ReadAllText(Path.Combine(serialization, "content", "Home.item"))))
                {
                    using (var client = site.CreateClient())
                    {
                        Assert.True(client.LoadItemField(null, "master", site.AccessGuid, "/sitecore/content/Home", "en", 1, "Title", "Welcome back"));
                    }
                    var home = Path.Combine(host.Folder, "sitecore", "content", "Home.item");
                    try
                    {
                        for (int i = 0; i < 300 && !File.ReadAllText(home).Contains("Welcome back"); i++)
                            Thread.Sleep(100);
                    }
                    finally
                    {
                        AutoSyncService.StopProjectAutoSync(host.Node);
                        AutoSyncService.ShutdownAutoSync();
                    }
                    Assert.True(File.ReadAllText(home).Contains("Welcome back"), string.Join("\n", ScprojHost.Dte.Calls.Where(c => c.StartsWith("OutputWindowPane.OutputString"))));
                }
            }
            finally
            {
                UserSettings.Default.AutoSyncEnabled = false;
            }
        }
    }
}
