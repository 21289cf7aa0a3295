using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.ToolWindows;
using SollaRo.SitecoreProject.VSIP.Utils;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>Sync with Sitecore: merging an item's fields, and deleting on either side.</summary>
    [Collection("Connector site")]
    public class SyncMergeAndDeleteTests : IClassFixture<ConnectorSiteFixture>
    {
        private readonly ConnectorSiteFixture _site;

        public SyncMergeAndDeleteTests(ConnectorSiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Home differs in its title (changed in the project) and its keywords (changed on the site). Merged with the
        /// project's title moved over Sitecore's, both sides end with the project's title and the site's keywords.
        /// News (only in Sitecore) is removed from Sitecore and Contact (only in the project) from the project.
        /// </summary>
        [Fact]
        public void MergesFieldsAndDeletesOnEitherSide()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            TdsServiceSoapClient client = project.GetTdsServiceSoapClient();
            Assert.True(client.LoadItemField("", "master", _site.AccessGuid, "/sitecore/content/Home", "en", null, "Keywords", "changed on the site"));

            List<string> merged = null;
            SyncWithSitecoreTests.SyncInWindow(project, (control, nodes) =>
            {
                foreach (SitecoreSyncTreeNode node in nodes.Values)
                {
                    node.Checked = node.Text == "Home";
                }
                control.SetMerge();
                foreach (SitecoreSyncTreeNode node in nodes.Values)
                {
                    node.Checked = node.Text == "News";
                }
                control.SetToWeb();
                foreach (SitecoreSyncTreeNode node in nodes.Values)
                {
                    node.Checked = node.Text == "Contact";
                }
                control.SetFromWeb();
                Assert.Equal(SitecoreSyncTreeNode.SyncActions.Merge, nodes["Home"].SyncAction);
                Assert.Equal(SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore, nodes["News"].SyncAction);
                Assert.Equal(SitecoreSyncTreeNode.SyncActions.RemoveFromProject, nodes["Contact"].SyncAction);

                var shown = Host.Run(() => control.RunSync(), dialog =>
                {
                    if (!(dialog is MergeItemFields))
                    {
                        return false;
                    }
                    SitecoreDiffList fields = Host.Find<SitecoreDiffList>(dialog, "SitecoreFields");
                    merged = fields.Items.Cast<SitecoreDiffList.SitecoreDiffField>().Select(f => f.Label).ToList();
                    fields.SelectedItems.Clear();
                    fields.SelectedItems.Add(fields.Items.Cast<SitecoreDiffList.SitecoreDiffField>().Single(f => f.Label == "Title"));
                    Host.Find<Button>(dialog, "MoveSelectedToProject").PerformClick();
                    Host.Find<Button>(dialog, "Ok").PerformClick();
                    return true;
                });
                Assert.True(shown.All(s => !s.Contains("rror")), string.Join("\n", shown) + Host.Output);
            });

            Assert.Contains("Title", merged);
            Assert.Contains("Keywords", merged);
            string sitecoreHome = Encoding.UTF8.GetString(client.GetItem("", "master", _site.AccessGuid, "/sitecore/content/Home"));
            string projectHome = File.ReadAllText(Path.Combine(project.ProjectFolder, "sitecore", "content", "Home.item"));
            foreach (string home in new[] { sitecoreHome, projectHome })
            {
                Assert.Contains("Home v3", home);
                Assert.Contains("changed on the site", home);
            }
            Assert.False(client.ItemExists("master", _site.AccessGuid, "/sitecore/content/Home/News"));
            Assert.False(File.Exists(Path.Combine(project.ProjectFolder, "sitecore", "content", "Home", "Contact.item")));
            Assert.Null(Host.FindItem(project, "/sitecore/content/Home/Contact"));
        }

        /// <summary>
        /// Home merged with the project's Sitecore URL cleared before OK: the dialog cannot reach Sitecore, shows the
        /// error and cancels the sync, so the site keeps its keywords.
        /// </summary>
        [Fact]
        public void MergeThatCannotReachSitecoreCancelsTheSync()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            TdsServiceSoapClient client = project.GetTdsServiceSoapClient();
            Assert.True(client.LoadItemField("", "master", _site.AccessGuid, "/sitecore/content/Home", "en", null, "Keywords", "changed on the site"));

            List<string> shown = null;
            SyncWithSitecoreTests.SyncInWindow(project, (control, nodes) =>
            {
                foreach (SitecoreSyncTreeNode node in nodes.Values)
                {
                    node.Checked = node.Text == "Home";
                }
                control.SetMerge();

                shown = Host.Run(() => control.RunSync(), dialog =>
                {
                    if (!(dialog is MergeItemFields))
                    {
                        return false;
                    }
                    project.SetProjectProperty("SitecoreWebUrl", "");
                    // clicked after this tick, so the timer answers the error message the click shows
                    dialog.BeginInvoke((Action)(() => Host.Find<Button>(dialog, "Ok").PerformClick()));
                    return true;
                });
            });

            Assert.Contains("changed on the site", Encoding.UTF8.GetString(client.GetItem("", "master", _site.AccessGuid, "/sitecore/content/Home")));
            Assert.True(shown.Count == 1 && shown[0].Contains("Please set the sitecore url"), string.Join("\n", shown) + Host.Output);
        }
    }
}
