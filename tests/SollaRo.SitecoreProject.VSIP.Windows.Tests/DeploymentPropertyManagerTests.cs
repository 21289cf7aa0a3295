using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls.Models;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.ToolWindows;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>The deployment property manager: bulk edit of the items' deployment properties.</summary>
    [Collection("Connector site")]
    public class DeploymentPropertyManagerTests : IClassFixture<ConnectorSiteFixture>
    {
        private readonly ConnectorSiteFixture _site;

        public DeploymentPropertyManagerTests(ConnectorSiteFixture site)
        {
            _site = site;
        }

        /// <summary>Home is set to deploy once, then its setting is given to all its descendants; Save All writes the project file.</summary>
        [Fact]
        public void SetsDeploymentOfItemAndDescendants()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            DeploymentPropertyManagerToolWindow window = new DeploymentPropertyManagerToolWindow();
            Control control = (Control)window.Window;
            using (Form form = new Form { Text = "Deployment property manager", Size = new Size(900, 600) })
            {
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
                form.Show();
                window.SetProject(project, null);

                ListView items = Host.Find<ListView>(control, "DeploymentProperties");
                ListViewItem home = items.Items.Cast<ListViewItem>().Single(i => ((AdvancedDeploymentPropertyItem)i.Tag).SitecoreItemNode.Caption == "Home");
                home.Selected = true;
                Host.Find<ComboBox>(control, "ItemDeployment").SelectedIndex = (int)ItemDeploymentOptions.DeployOnce;
                Host.Find<Button>(control, "SetAllDecendents").PerformClick();
            }
            Host.Services.Solution.AddProject(project);
            Host.Services.Dte.ExecuteCommand("File.SaveAll");
            Host.Services.Solution.Close();

            Assert.Equal(ItemDeploymentOptions.DeployOnce, Host.FindItem(project, "/sitecore/content/Home").ItemDeployment);
            Assert.Equal(ItemDeploymentOptions.DeployOnce, Host.FindItem(project, "/sitecore/content/Home/About").ItemDeployment);
            Assert.Equal(ItemDeploymentOptions.NeverDeploy, Host.FindItem(project, "/sitecore/content").ItemDeployment);
            Assert.Equal("DeployOnce", project.BuildProject.GetItems("SitecoreItem").Single(i => i.EvaluatedInclude == @"sitecore\content\Home\Contact.item").GetMetadataValue("ItemDeployment"));
            Assert.Contains("<ItemDeployment>DeployOnce</ItemDeployment>", File.ReadAllText(project.Url));
        }

        /// <summary>
        /// Field level deployment of Home (the Edit Field Level Deployment command's dialog): ticking the item template
        /// row gives only the template marker; when the item file cannot be read the dialog keeps the item's fields.
        /// </summary>
        [Fact]
        public void FieldLevelDeploymentGivesTemplateMarkerAndKeepsFieldsOfUnreadItem()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            SitecoreItemNode home = Host.FindItem(project, "/sitecore/content/Home");
            using (EditFieldLevelDeployment dialog = new EditFieldLevelDeployment(project, home))
            {
                var shown = Host.Run(() => dialog.ShowDialog(), form =>
                {
                    if (form != dialog)
                    {
                        return false;
                    }
                    Host.Find<ListView>(dialog, "TemplateFields").Items[0].Checked = true;
                    Host.Find<Button>(dialog, "Ok").PerformClick();
                    return true;
                });
                Assert.True(shown.Count == 0, string.Join("\n", shown) + Host.Output);
                Assert.Equal(new[] { "!ITEM_TEMPLATE!" }, dialog.CheckedFields);
            }

            home.DeployAlwaysFields = new List<string> { "Title" };
            File.Delete(home.Url);
            using (EditFieldLevelDeployment dialog = new EditFieldLevelDeployment(project, home))
            {
                Host.Run(() => dialog.ShowDialog());
                Assert.Equal(new[] { "Title" }, dialog.CheckedFields);
            }
        }

        /// <summary>With UseOldDPM the window hosts the older manager, which lists the items under the chosen one.</summary>
        [Fact]
        public void OldManagerListsItems()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            UserSettings.Default.UseOldDPM = true;
            try
            {
                DeploymentPropertyManagerToolWindow window = new DeploymentPropertyManagerToolWindow();
                Control control = (Control)window.Window;
                Assert.Equal("ManageDeploymentProperties", control.Name);
                using (Form form = new Form { Size = new Size(900, 600) })
                {
                    control.Dock = DockStyle.Fill;
                    form.Controls.Add(control);
                    form.Show();
                    window.SetProject(project, Host.FindItem(project, "/sitecore/content/Home"));

                    ListView items = Host.Find<ListView>(control, "DeploymentProperties");
                    Assert.Equal(new[] { "About", "Contact", "Home" }, items.Items.Cast<ListViewItem>().Select(i => ((SitecoreItemNode)i.Tag).Caption).OrderBy(c => c));
                }
            }
            finally
            {
                UserSettings.Default.UseOldDPM = false;
            }
        }
    }
}
