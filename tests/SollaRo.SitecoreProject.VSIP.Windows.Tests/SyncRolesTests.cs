using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.ToolWindows;
using SollaRo.SitecoreProject.VSIP.Utils;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>Sync roles: the project's .role files against the roles of Sitecore.</summary>
    [Collection("Connector site")]
    public class SyncRolesTests : IClassFixture<ConnectorSiteFixture>
    {
        private readonly ConnectorSiteFixture _site;

        public SyncRolesTests(ConnectorSiteFixture site)
        {
            _site = site;
        }

        /// <summary>The project's Developer role goes to Sitecore, Sitecore's Author role comes into the project.</summary>
        [Fact]
        public void PushesProjectRoleAndPullsSitecoreRole()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            var client = project.GetTdsServiceSoapClient();
            client.LoadRole("", _site.AccessGuid, @"sitecore\Author", Encoding.UTF8.GetBytes("----role----\r\nname: sitecore\\Author\r\n\r\n"));

            SyncRolesToolWindow window = new SyncRolesToolWindow();
            window.SetPackage(Host.Package);
            window.IsVisible = true;
            SyncRoles control = (SyncRoles)window.Window;
            using (Form form = new Form { Text = "Sync roles", Size = new Size(800, 500) })
            {
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
                form.Show();
                ListView roles = Host.Find<ListView>(control, "RoleList");

                var shown = Host.Run(() => window.LoadRoles(project));
                Assert.True(shown.Count == 0, string.Join("\n", shown) + Host.Output);
                ListViewItem developer = roles.Items.Cast<ListViewItem>().Single(i => i.Text == @"sitecore\Developer");
                ListViewItem author = roles.Items.Cast<ListViewItem>().Single(i => i.Text == @"sitecore\Author");
                Assert.Equal(SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore, developer.SubItems[1].Tag);
                Assert.Equal(SitecoreSyncTreeNode.SyncStatuses.MissingInProject, author.SubItems[1].Tag);

                developer.Selected = true;
                Host.Find<Button>(control, "SelectedToWeb").PerformClick();
                developer.Selected = false;
                author.Selected = true;
                Host.Find<Button>(control, "SelectedFromWeb").PerformClick();
                shown = Host.Run(() => Host.Find<Button>(control, "DoUpdates").PerformClick());
                Assert.True(shown.Count == 0, string.Join("\n", shown) + Host.Output);

                // a role both have, with other members in Sitecore, comes over the project's .role file
                client.LoadRole("", _site.AccessGuid, @"sitecore\Developer", Encoding.UTF8.GetBytes("----role----\r\nname: sitecore\\Developer\r\n\r\n----role-in-role----\r\nrolename: sitecore\\Designer\r\n\r\n"));
                Host.Run(() => window.LoadRoles(project));
                developer = roles.Items.Cast<ListViewItem>().Single(i => i.Text == @"sitecore\Developer");
                Assert.Equal(SitecoreSyncTreeNode.SyncStatuses.Different, developer.SubItems[1].Tag);
                developer.Selected = true;
                Host.Find<Button>(control, "SelectedFromWeb").PerformClick();
                shown = Host.Run(() => Host.Find<Button>(control, "DoUpdates").PerformClick());
                Assert.True(shown.Count == 0, string.Join("\n", shown) + Host.Output);
            }

            Assert.Contains("rolename: sitecore\\Author", Encoding.UTF8.GetString(client.GetRole("", _site.AccessGuid, @"sitecore\Developer")));
            Assert.Contains(project.BuildProject.GetItems("SitecoreRole"), i => i.EvaluatedInclude.EndsWith("Author.role"));
            string authorFile = Directory.GetFiles(project.ProjectFolder, "Author.role", SearchOption.AllDirectories).Single();
            Assert.Contains(@"name: sitecore\Author", File.ReadAllText(authorFile));
            string developerFile = Directory.GetFiles(project.ProjectFolder, "Developer.role", SearchOption.AllDirectories).Single();
            Assert.Equal(Encoding.UTF8.GetString(client.GetRole("", _site.AccessGuid, @"sitecore\Developer")), File.ReadAllText(developerFile));
        }
    }
}
