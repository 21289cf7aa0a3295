using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.ProjectTests;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>The environment tests of the Build property page, run by its Test dialog.</summary>
    [Collection("Connector site")]
    public class EnvironmentTests : IClassFixture<ConnectorSiteFixture>
    {
        private readonly ConnectorSiteFixture _site;

        public EnvironmentTests(ConnectorSiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// The project imports the targets file laid out as installed (tasks beside it, the connector in its bin
        /// folder); the site's folder is the deploy folder. Every test passes. With a guid the site does not have, the
        /// access guid test runs before the connection test: with no deploy folder it fails with its own message; with
        /// the site's folder it reinstalls the connector, which writes the project's guid into the site's _DEV\web.config,
        /// but the web host stand-in does not start the site again after that change unloads it, so the check after the
        /// reinstall reaches no site and the run stops there (that case runs on a site of its own).
        /// </summary>
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        [InlineData(false, true)]
        public void TestsTheEnvironment(bool rightGuid, bool deployFolder)
        {
            using ConnectorSiteFixture own = !rightGuid && deployFolder ? new ConnectorSiteFixture() : null;
            ConnectorSiteFixture site = own ?? _site;
            int logged = Host.Output.Length;
            string targets = Path.Combine(Path.GetTempPath(), "vsip-targets-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(targets, "bin"));
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(baseDirectory, "SollaRo.SitecoreProject.targets"), Path.Combine(targets, "SollaRo.SitecoreProject.targets"));
            File.Copy(Path.Combine(baseDirectory, "SollaRo.SitecoreProject.Tasks.dll"), Path.Combine(targets, "SollaRo.SitecoreProject.Tasks.dll"));
            File.Copy(Path.Combine(baseDirectory, "SollaRo.SitecoreProject.Service.dll"), Path.Combine(targets, "bin", "SollaRo.SitecoreProject.Service.dll"));
            // A Sitecore site answers at /sitecore (its shell); the sample site stands for it with a page there.
            File.WriteAllText(Path.Combine(site.Root, "sitecore"), "Sitecore");
            string guid = rightGuid ? site.AccessGuid : Guid.NewGuid().ToString();
            // The property page passes the project's own deploy folder, which the InstallConnector target installs into.
            SitecoreProjectNode project = Host.OpenProject(site.SiteUrl, guid, Path.Combine(targets, "SollaRo.SitecoreProject.targets"),
                text => deployFolder ? text.Replace("</SitecoreDatabase>", "</SitecoreDatabase>\n    <SitecoreDeployFolder>" + site.Root + "</SitecoreDeployFolder>") : text);
            // Mono cannot cast the project's own IUnknown back to IVsHierarchy, as SetOutputLogger does before a build
            // (the cast recurses until the stack overflows); the logger it would make is given here.
            project.BuildLogger = new TDSIDEBuildLogger(null, null, project);
            ProjectContext context = new ProjectContext(project, deployFolder ? site.Root : "", guid, site.SiteUrl, true, "Debug", !deployFolder);

            string[][] results = null;
            var shown = Host.Run(() =>
            {
                using (BuildTestDialog dialog = new BuildTestDialog(context))
                {
                    dialog.ShowDialog();
                    results = dialog.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>()
                        .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
                }
            }, form =>
            {
                // Closed once its run is over (the run happens while it is shown).
                form.DialogResult = DialogResult.OK;
                return form is BuildTestDialog;
            });

            string output = Host.Output.Substring(logged);
            Assert.True(shown.Count == 0, string.Join("\n", shown) + output);
            string failed = string.Join("\n", results.Select(r => string.Join(": ", r))) + "\n" + output;
            if (rightGuid)
            {
                Assert.True(results.Length == 10 && results.All(r => r[1] == "Passed"), failed);
            }
            else
            {
                Assert.Equal(new[] { Resources.BuildTestVerifyAccessGuid, "Failed" }, results.Last());
                Assert.True(results.Take(results.Length - 1).All(r => r[1] == "Passed"), failed);
                Assert.Contains(deployFolder ? Resources.BuildTestVerifyAccessGuidMessageIncorrect : Resources.BuildTestVerifyAccessGuidFailureIncorrectGuid, output);
            }
            if (own != null)
            {
                Assert.DoesNotContain(Resources.BuildTestVerifyAccessGuidFailureInstalling, output);
                Assert.Contains("accessGuid=\"" + guid + "\"", File.ReadAllText(Path.Combine(site.Root, "_DEV", "web.config")));
                Assert.Contains("EndpointNotFoundException", output);
            }
        }

        /// <summary>
        /// The deploy folder test with a folder the site does not serve, against a site that answers every address with
        /// a page of its own (as Sitecore does with its not-found page): the page read back is not the test page, so
        /// the test fails.
        /// </summary>
        [Fact]
        public void DeployFolderTestFailsWhenTheSiteAnswersWithAnotherPage()
        {
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid);
            string folder = Path.Combine(Path.GetTempPath(), "vsip-deploy-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (HttpListener site = new HttpListener())
            {
                site.Prefixes.Add("http://127.0.0.1:" + port + "/");
                site.Start();
                site.GetContextAsync().ContinueWith(request =>
                {
                    byte[] page = Encoding.UTF8.GetBytes("<html><body>The requested document was not found.</body></html>");
                    request.Result.Response.OutputStream.Write(page, 0, page.Length);
                    request.Result.Response.Close();
                });
                ProjectContext context = new ProjectContext(project, folder, _site.AccessGuid, "http://127.0.0.1:" + port, true, "Debug");

                Assert.False(new DeployFolderTest(context).Execute());
            }
        }

        /// <summary>
        /// A project that leaves SerializationFormat to the targets' default loads without the package's warning
        /// about a serialization format set under a condition, and serializes as .item files.
        /// </summary>
        [Fact]
        public void ProjectWithoutSerializationFormatLoadsWithoutWarning()
        {
            string targets = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SollaRo.SitecoreProject.targets");
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, _site.AccessGuid, targets, text => text.Replace("<SerializationFormat>Item</SerializationFormat>", ""));

            Assert.Null(project.BuildProject.GetProperty("SerializationFormat"));
            Assert.Equal("Item", project.SerializationFormat.ToString());
        }
    }
}
