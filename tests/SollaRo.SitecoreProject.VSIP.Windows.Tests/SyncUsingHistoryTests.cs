using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Controls.Models;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.ToolWindows;
using SollaRo.SitecoreProject.VSIP.Utils;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>Sync using history: the window lists what changed in Sitecore and applies the chosen actions.</summary>
    [Collection("Connector site")]
    public class SyncUsingHistoryTests : IClassFixture<ConnectorSiteFixture>
    {
        private readonly ConnectorSiteFixture _site;

        public SyncUsingHistoryTests(ConnectorSiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Items changed on the site show in the window as it pages back through Sitecore's history from now
        /// (GetHistory): Home (in the project, its keywords changed on the site) as newer in Sitecore, News (only in
        /// Sitecore) as missing in the project; About, not changed, is not listed. The Sitecore stand-in's version
        /// (8.2, below 11) leaves out the check for deleted items (CheckForMissingItems).
        /// </summary>
        [Fact]
        public void ListsItemsChangedOnTheSite()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            TdsServiceSoapClient client = project.GetTdsServiceSoapClient();
            Assert.True(client.LoadItemField("", "master", _site.AccessGuid, "/sitecore/content/Home", "en", null, "Keywords", "changed on the site"));
            Assert.True(client.LoadItemField("", "master", _site.AccessGuid, "/sitecore/content/Home/News", "en", null, "Keywords", "news"));

            SyncUsingHistoryToolWindow window = new SyncUsingHistoryToolWindow();
            window.SetPackage(Host.Package);
            SyncUsingHistory control = (SyncUsingHistory)window.Window;
            using (Form form = new Form { Text = "Sync using history", Size = new Size(1000, 640) })
            {
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
                form.Show();
                Label status = Host.Find<Label>(control, "ItemDownloadStatus");

                var shown = Host.Run(() =>
                {
                    window.LoadItemHistory(project, null);
                    Host.WaitFor(() => status.Text == Resources.SyncUsingHistoryComplete);
                });

                Assert.True(shown.Count == 0, string.Join("\n", shown) + Host.Output);
                Assert.Equal(Resources.SyncUsingHistoryComplete, status.Text);
                Dictionary<string, SitecoreSyncTreeNode.SyncStatuses> listed = Host.Find<ListView>(control, "SyncHistory").Items.Cast<ListViewItem>()
                    .Select(i => (ParsedItemPair)i.Tag).ToDictionary(p => p.SitecorePath, p => p.SyncStatus);
                Assert.Equal(SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer, listed["/sitecore/content/Home"]);
                Assert.Equal(SitecoreSyncTreeNode.SyncStatuses.MissingInProject, listed["/sitecore/content/Home/News"]);
                Assert.False(listed.ContainsKey("/sitecore/content/Home/About"));
            }
        }
    }
}
