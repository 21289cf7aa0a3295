using System.Drawing;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.ToolWindows;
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
        /// The window pages back through Sitecore's history from now (GetHistory) and finishes with nothing to
        /// apply: the connector here answers GetHistory with the entries after the time given, and the Sitecore
        /// stand-in's version (below 11) leaves out the check for deleted items (CheckForMissingItems).
        /// </summary>
        [Fact]
        public void LoadsHistoryToTheEnd()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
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
                Assert.Empty(Host.Find<ListView>(control, "SyncHistory").Items);
            }
        }
    }
}
