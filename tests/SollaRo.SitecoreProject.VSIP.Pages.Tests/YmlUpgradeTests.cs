using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Pages.Tests
{
    public class YmlUpgradeTests
    {
        private const string ContentId = "0DE95AE4-41AB-4D01-9EB0-67441B7C2450";
        private const string HomeId = "110D559F-DEA5-42EA-9C1C-8A5DF7E70EF9";

        private static ScprojHost ItemProject(string extension, bool filesAsYml = false)
        {
            var files = filesAsYml ? ".yml" : ".item";
            return new ScprojHost(ScprojHost.DefaultProperties,
                "    <SitecoreItem Include=\"sitecore\\content" + extension + "\" />\n    <SitecoreItem Include=\"sitecore\\content\\Home" + extension + "\" />\n",
                @"sitecore\content" + files, ScprojHost.ItemFile(ContentId, "/sitecore/content", "11111111-1111-1111-1111-111111111111", "Content"),
                @"sitecore\content\Home" + files, ScprojHost.ItemFile(HomeId, "/sitecore/content/Home", ContentId, "Home"));
        }

        /// <summary>
        /// The General page switched to the YML serialization format, in a project of .item files: asked whether to
        /// upgrade (Yes), the page sets the format and opens UpgradeSitecoreItemsToYml (Support.UpgradeProjectToYaml),
        /// whose OK writes each item as .yml (ID, Parent, Template, Path, DB, shared fields, languages and versions),
        /// deletes the .item file, points the project item and its node at the .yml, saves the project file (AutosaveProjectFile,
        /// on by default) and reports that it is done.
        /// </summary>
        [Fact]
        public void GeneralPageUpgradesTheItemsToYml()
        {
            UserSettings.Default.AutosaveProjectFile = true;
            using (var host = ItemProject(".item"))
            using (var driver = new PageDriver(new SollaRo.SitecoreProject.VSIP.PropertyPages.SitecoreGeneralPropertyPage(), host))
            {
                driver.Answer = DialogResult.Yes;
                driver.Handle = PageDriver.DialogCloser.PressOk<UpgradeSitecoreItemsToYml>();
                var format = driver.Page.GetType().GetProperty("SerializationFormat");
                format.SetValue(driver.Page, Enum.Parse(format.PropertyType, "YML"));
                Assert.Equal(0, driver.Apply());

                Assert.Equal(3, driver.Shown.Count);
                Assert.Contains(Resources.UpgradeToYamlQuestion, driver.Shown[0]);
                Assert.StartsWith("Upgrade Sitecore items to YAML for project " + host.Node.Caption, driver.Shown[1]);
                Assert.Contains(Resources.ItemUpgradeComplete, driver.Shown[2]);
                Assert.Equal("YML", host.Node.GetProjectProperty("SerializationFormat"));
                var home = Path.Combine(host.Folder, "sitecore", "content", "Home.yml");
                Assert.False(File.Exists(Path.ChangeExtension(home, ".item")));
                Assert.Equal("---\nID: 110d559f-dea5-42ea-9c1c-8a5df7e70ef9\nParent: 0de95ae4-41ab-4d01-9eb0-67441b7c2450\n" +
                    "Template: 76036f5e-cbce-46d1-af0a-4143f9b557aa\nPath: /sitecore/content/Home\nDB: master\n" +
                    "SharedFields:\n- ID: ba3f86a2-4a1c-4d78-b63d-91c2779c1b5e\n  Hint: __Sortorder\n  Value: 100\n" +
                    "Languages:\n- Language: en\n  Versions:\n  - Version: 1\n    Fields:\n    - ID: 75577384-3c97-45da-a847-81b00500e250\n      Hint: Title\n      Value: Home\n",
                    File.ReadAllText(home).Replace("\r\n", "\n"));
                Assert.Equal(new[] { @"sitecore\content.yml", @"sitecore\content\Home.yml" },
                    host.Node.BuildProject.GetItems("SitecoreItem").Select(i => i.UnevaluatedInclude).OrderBy(i => i));
                Assert.Contains(@"sitecore\content\Home.yml", File.ReadAllText(host.FileName));
                Assert.NotNull(host.Node.FindChild(home));
            }
        }

        /// <summary>
        /// The General page switched to the YML serialization format in a project with no .item files: the format is
        /// written to the project without a question.
        /// </summary>
        [Fact]
        public void GeneralPageWritesTheYmlFormatOfAProjectWithoutItems()
        {
            using (var host = new ScprojHost())
            using (var driver = new PageDriver(new SollaRo.SitecoreProject.VSIP.PropertyPages.SitecoreGeneralPropertyPage(), host))
            {
                var format = driver.Page.GetType().GetProperty("SerializationFormat");
                format.SetValue(driver.Page, Enum.Parse(format.PropertyType, "YML"));
                Assert.Equal(0, driver.Apply());

                Assert.Empty(driver.Shown);
                Assert.Equal("YML", host.Node.GetProjectProperty("SerializationFormat"));
            }
        }

        /// <summary>
        /// Loading a project of the .item format that lists .yml items: the project opens RemoveYmlFiles
        /// (Support.RemoveYmlFiles), whose OK removes the .yml items from the project and their files from disk.
        /// </summary>
        [Fact]
        public void LoadingAnItemProjectRemovesItsYmlFiles()
        {
            using (var closer = new PageDriver.DialogCloser(DialogResult.OK, PageDriver.DialogCloser.PressOk<RemoveYmlFiles>()))
            using (var host = ItemProject(".yml", true))
            {
                Assert.Contains(closer.Shown, t => t.Contains("test"));
                Assert.DoesNotContain(host.Node.BuildProject.GetItems("SitecoreItem"), i => i.EvaluatedInclude.EndsWith(".yml"));
                Assert.False(File.Exists(Path.Combine(host.Folder, "sitecore", "content", "Home.yml")));
            }
        }
    }
}
