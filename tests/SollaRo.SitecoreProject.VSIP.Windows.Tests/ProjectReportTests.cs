using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using SollaRo.SitecoreProject.VSIP.PropertyPages;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>The project report page: report types from the report handlers found, then Sitecore's fields (GetFieldList).</summary>
    [Collection("Connector site")]
    public class ProjectReportTests : IClassFixture<ConnectorSiteFixture>
    {
        private readonly ConnectorSiteFixture _site;

        public ProjectReportTests(ConnectorSiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// With a connector configured the page first looks for report handler assemblies, whose file pattern is a
        /// hidden string (it reads empty here; Mono refuses the empty pattern), so the page stops before asking
        /// Sitecore for its fields.
        /// </summary>
        [Fact]
        public void StopsAtTheHiddenHandlerPattern()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            ProjectReportPropertyPage page = new ProjectReportPropertyPage();
            using (Form frame = new Form { Size = new Size(900, 720) })
            {
                frame.Show();
                var shown = Host.Run(() =>
                {
                    page.SetObjects(1, new object[] { project.ConfigProvider.GetProjectConfiguration("Debug") });
                    ArgumentException refused = Assert.Throws<ArgumentException>(() => page.Activate(frame.Handle, new[] { new RECT { left = 0, top = 0, right = 880, bottom = 680 } }, 0));
                    Assert.Contains("FindReportHandlers", refused.StackTrace);
                });
                Assert.Empty(shown);
            }
        }
    }
}
