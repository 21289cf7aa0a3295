using System;
using System.IO;
using System.Linq;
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
        /// folder); the site's folder is the deploy folder. Every test passes; with a wrong access guid (and no deploy
        /// folder to reinstall the connector into) the access guid test fails and the run stops there.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TestsTheEnvironment(bool rightGuid)
        {
            string targets = Path.Combine(Path.GetTempPath(), "vsip-targets-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(targets, "bin"));
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(baseDirectory, "SollaRo.SitecoreProject.targets"), Path.Combine(targets, "SollaRo.SitecoreProject.targets"));
            File.Copy(Path.Combine(baseDirectory, "SollaRo.SitecoreProject.Tasks.dll"), Path.Combine(targets, "SollaRo.SitecoreProject.Tasks.dll"));
            File.Copy(Path.Combine(baseDirectory, "SollaRo.SitecoreProject.Service.dll"), Path.Combine(targets, "bin", "SollaRo.SitecoreProject.Service.dll"));
            // A Sitecore site answers at /sitecore (its shell); the sample site stands for it with a page there.
            File.WriteAllText(Path.Combine(_site.Root, "sitecore"), "Sitecore");
            string guid = rightGuid ? _site.AccessGuid : Guid.NewGuid().ToString();
            SitecoreProjectNode project = Host.OpenProject(_site.SiteUrl, guid, Path.Combine(targets, "SollaRo.SitecoreProject.targets"));
            ProjectContext context = new ProjectContext(project, rightGuid ? _site.Root : "", guid, _site.SiteUrl, true, "Debug", !rightGuid);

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

            Assert.True(shown.Count == 0, string.Join("\n", shown) + Host.Output);
            string failed = string.Join("\n", results.Select(r => string.Join(": ", r))) + "\n" + Host.Output;
            if (rightGuid)
            {
                Assert.True(results.Length == 10 && results.All(r => r[1] == "Passed"), failed);
            }
            else
            {
                Assert.Equal(new[] { Resources.BuildTestConnection, "Failed" }, results.Last());
                Assert.True(results.Take(results.Length - 1).All(r => r[1] == "Passed"), failed);
                Assert.Contains("The access guid does not match", Host.Output);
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
