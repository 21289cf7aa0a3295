using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.ToolWindows;
using SollaRo.SitecoreProject.VSIP.Utils;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>Sync with Sitecore: the tool window's control compares the project with Sitecore and applies the chosen actions.</summary>
    [Collection("Connector site")]
    public class SyncWithSitecoreTests : IClassFixture<ConnectorSiteFixture>
    {
        private readonly ConnectorSiteFixture _site;

        public SyncWithSitecoreTests(ConnectorSiteFixture site)
        {
            _site = site;
        }

        internal static List<SitecoreSyncTreeNode> AllNodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<SitecoreSyncTreeNode>().SelectMany(n => new[] { n }.Concat(AllNodes(n.Nodes))).ToList();
        }

        /// <summary>Shows the tool window's control in a form, syncs the project with Sitecore and hands on the control and its tree's nodes by name.</summary>
        internal static void SyncInWindow(SitecoreProjectNode project, Action<SyncWithSitecore, Dictionary<string, SitecoreSyncTreeNode>> steps)
        {
            SyncWithSitecoreToolWindow window = new SyncWithSitecoreToolWindow();
            window.SetPackage(Host.Package);
            window.IsVisible = true;
            SyncWithSitecore control = (SyncWithSitecore)window.Window;
            using (Form form = new Form { Text = "Sync with Sitecore", Size = new Size(1000, 640) })
            {
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
                form.Show();

                var shown = Host.Run(() =>
                {
                    window.SyncItemsWithSitecore(project, null, true);
                    Host.WaitFor(() => !control.IsSyncing);
                });
                Assert.True(shown.Count == 0, string.Join("\n", shown) + Host.Output);
                steps(control, AllNodes(Host.Find<TreeView>(control, "SyncItemTree").Nodes).ToDictionary(n => n.Text));
            }
        }

        /// <summary>
        /// The window shows Home (its title changed in the project) and About (its text changed in the project) as
        /// different, Contact (only in the project; the connector answers "Item '...' not found.") as missing in Sitecore
        /// and News (only in Sitecore) as missing in the project; pushing Home and Contact and pulling About and News brings both sides together.
        /// </summary>
        [Fact]
        public void ShowsDifferencesThenPushesAndPulls()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            string about = Path.Combine(project.ProjectFolder, "sitecore", "content", "Home", "About.item");
            File.WriteAllText(about, File.ReadAllText(about).Replace("<p>About us</p>", "<p>About me</p>"));

            SyncInWindow(project, (control, nodes) =>
            {
                TreeView tree = Host.Find<TreeView>(control, "SyncItemTree");
                Assert.Equal(SitecoreSyncTreeNode.SyncStatuses.Same, nodes["content"].SyncStatus);
                Assert.Equal(SitecoreSyncTreeNode.SyncStatuses.Different, nodes["Home"].SyncStatus);
                Assert.Equal(SitecoreSyncTreeNode.SyncStatuses.Different, nodes["About"].SyncStatus);
                Assert.Equal(SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore, nodes["Contact"].SyncStatus);
                Assert.Equal(SitecoreSyncTreeNode.SyncStatuses.MissingInProject, nodes["News"].SyncStatus);

                // The field differences of the selected item.
                tree.SelectedNode = nodes["Home"];
                SitecoreDiffList differences = Host.Find<SitecoreDiffList>(control, "SitecoreDifferences");
                Host.WaitFor(() => differences.Items.Count > 0);
                SitecoreDiffList.SitecoreDiffField title = differences.Items.Cast<SitecoreDiffList.SitecoreDiffField>().Single(f => f.IsDifferent);
                Assert.Equal(new[] { "Title", "Home v3", "Home v2" }, new[] { title.Label, title.LeftValue, title.RightValue });
                int all = differences.Items.Count;

                // Hide ignored and unchanged fields: what is left is the changed field and the headings above it.
                Host.Find<CheckBox>(control, "HideSameFields").Checked = true;
                Assert.InRange(differences.Items.Count, 2, all - 1);
                Assert.Contains(differences.Items.Cast<SitecoreDiffList.SitecoreDiffField>(), f => f.IsDifferent && f.Label == "Title");
                Assert.DoesNotContain(differences.Items.Cast<SitecoreDiffList.SitecoreDiffField>(), f => f.Label == "Keywords");
                Screenshot();
                Host.Find<CheckBox>(control, "HideSameFields").Checked = false;

                foreach (SitecoreSyncTreeNode node in nodes.Values)
                {
                    node.Checked = node.Text == "Home" || node.Text == "Contact";
                }
                control.SetToWeb();
                foreach (SitecoreSyncTreeNode node in nodes.Values)
                {
                    node.Checked = node.Text == "About" || node.Text == "News";
                }
                control.SetFromWeb();
                Assert.Equal(SitecoreSyncTreeNode.SyncActions.UpdateSitecore, nodes["Home"].SyncAction);
                Assert.Equal(SitecoreSyncTreeNode.SyncActions.AddToSitecore, nodes["Contact"].SyncAction);
                Assert.Equal(SitecoreSyncTreeNode.SyncActions.UpdateProject, nodes["About"].SyncAction);
                Assert.Equal(SitecoreSyncTreeNode.SyncActions.AddToProject, nodes["News"].SyncAction);

                var shown = Host.Run(() => control.RunSync());
                Assert.True(shown.Count == 0, string.Join("\n", shown) + Host.Output);
            });

            TdsServiceSoapClient client = project.GetTdsServiceSoapClient();
            Assert.Contains("Home v3", Encoding.UTF8.GetString(client.GetItem("", "master", _site.AccessGuid, "/sitecore/content/Home")));
            Assert.Contains("<p>Write us</p>", Encoding.UTF8.GetString(client.GetItem("", "master", _site.AccessGuid, "/sitecore/content/Home/Contact")));
            Assert.Contains("<p>About us</p>", File.ReadAllText(about));
            Assert.Contains("<p>Latest news</p>", File.ReadAllText(Path.Combine(project.ProjectFolder, "sitecore", "content", "Home", "News.item")));
        }

        /// <summary>
        /// Contact, only in the project, keeps all its children synchronized: the connector answers its children
        /// request with "Item '...' not found.", and the sync still shows it as missing in Sitecore (on a site of
        /// its own, which no other test has pushed Contact to).
        /// </summary>
        [Fact]
        public void ItemOnlyInProjectWithChildSynchronizationIsMissingInSitecore()
        {
            using ConnectorSiteFixture site = new ConnectorSiteFixture();
            SitecoreProjectNode project = Host.OpenProject(site.SiteUrl, site.AccessGuid, null, text => text.Replace(
                "Contact.item\">\n      <ItemDeployment>AlwaysUpdate</ItemDeployment>\n      <ChildItemSynchronization>NoChildSynchronization",
                "Contact.item\">\n      <ItemDeployment>AlwaysUpdate</ItemDeployment>\n      <ChildItemSynchronization>KeepAllChildrenSynchronized"));
            Assert.Equal(ChildItemSynchronizationOptions.KeepAllChildrenSynchronized, Host.FindItem(project, "/sitecore/content/Home/Contact").ChildItemSynchronization);

            SyncInWindow(project, (control, nodes) => Assert.Equal(SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore, nodes["Contact"].SyncStatus));
        }

        /// <summary>With VSIP_SCREENSHOT set, saves the X display (the sync window) to that file.</summary>
        private static void Screenshot()
        {
            string file = Environment.GetEnvironmentVariable("VSIP_SCREENSHOT");
            if (string.IsNullOrEmpty(file))
            {
                return;
            }
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(25);
            }
            Process.Start("import", "-window root \"" + file + "\"").WaitForExit(20000);
        }
    }
}
