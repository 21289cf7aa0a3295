using System.IO;
using System.Text;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>Quick Push: the dialog pushes an item and its children in dependency order.</summary>
    [Collection("Connector site")]
    public class QuickPushTests : IClassFixture<ConnectorSiteFixture>
    {
        private readonly ConnectorSiteFixture _site;

        public QuickPushTests(ConnectorSiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// In lightning mode the items' revision CRCs are checked first: Home (changed in the project, but of the
        /// same revisions) is left alone, the new Contact is pushed.
        /// </summary>
        [Fact]
        public void PushesItemAndChildrenOfOtherRevisions()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            SitecoreItemNode home = Host.FindItem(project, "/sitecore/content/Home");
            UserSettings.Default.LightningSyncMode = true;
            try
            {
                var shown = Host.Run(() =>
                {
                    using (QuickPush dialog = new QuickPush(new[] { project }, home))
                    {
                        dialog.ShowDialog();
                    }
                }, form => form is QuickPush);
                Assert.True(shown.Count == 0, string.Join("\n", shown) + Host.Output);
            }
            finally
            {
                UserSettings.Default.LightningSyncMode = false;
            }

            TdsServiceSoapClient client = project.GetTdsServiceSoapClient();
            Assert.Contains("Home v2", Encoding.UTF8.GetString(client.GetItem("", "master", _site.AccessGuid, "/sitecore/content/Home")));
            Assert.Contains("<p>Write us</p>", Encoding.UTF8.GetString(client.GetItem("", "master", _site.AccessGuid, "/sitecore/content/Home/Contact")));
        }

        /// <summary>
        /// As the deploy build does: About, deploy once and already in Sitecore, keeps Sitecore's text although the
        /// project's differs; Contact, never deployed, is not pushed (on a site of its own, which has no Contact).
        /// </summary>
        [Fact]
        public void SkipsDeployOnceItemsPresentAndNeverDeployItems()
        {
            using ConnectorSiteFixture site = new ConnectorSiteFixture();
            SitecoreProjectNode project = Host.OpenProject(site.SiteUrl, site.AccessGuid, null, text => text
                .Replace("About.item\">\n      <ItemDeployment>AlwaysUpdate", "About.item\">\n      <ItemDeployment>DeployOnce")
                .Replace("Contact.item\">\n      <ItemDeployment>AlwaysUpdate", "Contact.item\">\n      <ItemDeployment>NeverDeploy"));
            string about = Path.Combine(project.ProjectFolder, "sitecore", "content", "Home", "About.item");
            File.WriteAllText(about, File.ReadAllText(about).Replace("<p>About us</p>", "<p>About me</p>"));
            SitecoreItemNode home = Host.FindItem(project, "/sitecore/content/Home");

            var shown = Host.Run(() =>
            {
                using (QuickPush dialog = new QuickPush(new[] { project }, home))
                {
                    dialog.ShowDialog();
                }
            }, form => form is QuickPush);
            Assert.True(shown.Count == 0, string.Join("\n", shown) + Host.Output);

            TdsServiceSoapClient client = project.GetTdsServiceSoapClient();
            Assert.Contains("Home v3", Encoding.UTF8.GetString(client.GetItem("", "master", site.AccessGuid, "/sitecore/content/Home")));
            Assert.Contains("<p>About us</p>", Encoding.UTF8.GetString(client.GetItem("", "master", site.AccessGuid, "/sitecore/content/Home/About")));
            Assert.False(client.ItemExists("master", site.AccessGuid, "/sitecore/content/Home/Contact"));
        }
    }
}
