using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>Get Sitecore items: the browse dialog (GetChildren) and the download dialog (GetItem, .item files).</summary>
    [Collection("Connector site")]
    public class GetSitecoreItemsTests : IClassFixture<ConnectorSiteFixture>
    {
        private readonly ConnectorSiteFixture _site;

        public GetSitecoreItemsTests(ConnectorSiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public void ChosenItemIsDownloadedIntoTheProject()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            SitecoreItemNode home = Host.FindItem(project, "/sitecore/content/Home");
            List<string> listed = null;

            var shown = Host.Run(() => Host.Package.GetNewSitecoreItems(project, home), form =>
            {
                if (form is GetSitecoreItems)
                {
                    TreeView tree = Host.Find<TreeView>(form, "SitecoreItems");
                    listed = tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToList();
                    tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "News").Checked = true;
                    Host.Find<Button>(form, "GetItems").PerformClick();
                    return true;
                }
                return form is GetItemStatus;
            });

            Assert.True(shown.Count == 0, string.Join("\n", shown) + Host.Output);
            Assert.Contains("About", listed);
            Assert.Contains("News", listed);
            string file = Path.Combine(project.ProjectFolder, "sitecore", "content", "Home", "News.item");
            Assert.Contains("<p>Latest news</p>", File.ReadAllText(file));
            Assert.NotNull(Host.FindItem(project, "/sitecore/content/Home/News"));
            Assert.Contains(project.BuildProject.GetItems("SitecoreItem"), i => i.EvaluatedInclude == @"sitecore\content\Home\News.item");
            Assert.Contains(@"sitecore\content\Home\News.item", File.ReadAllText(project.FileName));
        }

        /// <summary>
        /// With a wrong access guid the connector refuses the browse and the dialog shows its invalid-guid
        /// message; declining to reinstall the connector closes it.
        /// </summary>
        [Fact]
        public void WrongAccessGuidIsShown()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            SitecoreItemNode home = Host.FindItem(project, "/sitecore/content/Home");

            var shown = Host.Run(() =>
            {
                using (GetSitecoreItems dialog = new GetSitecoreItems(project, home, "/sitecore/content/Home", Guid.NewGuid().ToString()))
                {
                    dialog.ShowDialog();
                }
            }, form => form is GetSitecoreItems, DialogResult.Cancel);

            Assert.Contains(Resources.WarningInvalidAccessGuid, Assert.Single(shown));
        }
    }
}
