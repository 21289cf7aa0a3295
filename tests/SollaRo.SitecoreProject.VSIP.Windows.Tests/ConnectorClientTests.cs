using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>The package's connector client (Support.GetTdsServiceSoapClient) against the connector service.</summary>
    [Collection("Connector site")]
    public class ConnectorClientTests : IClassFixture<ConnectorSiteFixture>
    {
        private readonly ConnectorSiteFixture _site;

        public ConnectorClientTests(ConnectorSiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public void ClientReadsItemsAfterVersionAndAccessGuidCheck()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            TdsServiceSoapClient client = null;
            var shown = Host.Run(() => client = project.GetTdsServiceSoapClient());
            Assert.Empty(shown);

            Assert.Equal(1, client.Version().MajorVersion);
            Assert.True(client.CheckAccessGuid(_site.AccessGuid));
            string home = Encoding.UTF8.GetString(client.GetItem("", "master", _site.AccessGuid, "/sitecore/content/Home"));
            Assert.Contains("name: Home", home);
            ChildItem[] children = client.GetChildren("master", _site.AccessGuid, "/sitecore/content/Home");
            Assert.Contains(children, c => c.Name == "About" && c.HasChildren == false);
            Assert.Contains(children, c => c.Name == "News");
        }

        /// <summary>
        /// A wrong access guid, and a URL where nothing answers, each show the message of their branch; declining
        /// to (re)install the connector ends the connection.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WrongAccessGuidOrUnreachableUrlIsShown(bool unreachable)
        {
            string url = unreachable ? "http://127.0.0.1:1" : _site.SiteUrl;
            // The client remembers the URLs that passed the check; the package forgets them as here when they may have changed.
            Support.ClearConnectorVersionCache();
            SitecoreProjectNode project = Host.OpenProject(url, Guid.NewGuid().ToString());

            var shown = Host.Run(() => Assert.Throws<AbortConnectionException>(() => project.GetTdsServiceSoapClient()), answer: DialogResult.Cancel);

            string expected = unreachable ? string.Format(Resources.ConnectorNotFound, url + "/_DEV/TdsService.asmx") : Resources.WarningInvalidAccessGuid;
            Assert.Contains(expected, Assert.Single(shown));
        }

        /// <summary>
        /// A URL that passed the check with the right access guid, asked again with a wrong guid: the wrong guid is
        /// still shown.
        /// </summary>
        [Fact]
        public void WrongAccessGuidIsShownAfterTheRightOneForTheSameUrl()
        {
            SitecoreProjectNode right = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            Assert.Empty(Host.Run(() => right.GetTdsServiceSoapClient()));
            SitecoreProjectNode wrong = Host.OpenProject(_site.SiteUrl, Guid.NewGuid().ToString());

            var shown = Host.Run(() => Assert.Throws<AbortConnectionException>(() => wrong.GetTdsServiceSoapClient()), answer: DialogResult.Cancel);

            Assert.Contains(Resources.WarningInvalidAccessGuid, Assert.Single(shown));
        }
    }
}
