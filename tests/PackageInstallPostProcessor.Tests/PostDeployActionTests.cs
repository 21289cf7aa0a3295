using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sitecore;
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Data.Events;
using Sitecore.Events;
using Sitecore.IO;
using SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn;
using SollaRo.SitecoreProject.PackageInstallPostProcessor.Contracts;
using Xunit;

// the tests share the stand-in's item store
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PackageInstallPostProcessor.Tests
{
    public class PostDeployActionTests
    {
        internal const string HomeId = "{110D559F-DEA5-42EA-9C1C-8A5DF7E70EF9}";
        internal const string AboutId = "{5A000015-1015-4000-8000-000000000015}";

        internal class Host : IPostDeployActionHost
        {
            public readonly List<string> Messages = new List<string>();

            public void LogMessage(string formatString, params object[] args)
            {
                Messages.Add(string.Format(formatString, args));
            }
        }

        internal static XDocument DeployedItems(params XElement[] elements)
        {
            return new XDocument(new XElement("DeployedItems", elements));
        }

        internal static XElement Item(string id, string database = "master")
        {
            return new XElement("DeployedItem", new XAttribute("Id", id), new XAttribute("Name", "x"), new XAttribute("Parent", ID.Null), new XAttribute("Database", database));
        }

        [Fact]
        public void UpdateLinkDatabaseReadsTheLinksOfEachDeployedItemAgain()
        {
            var home = Factory.GetDatabase("master").GetItem(new ID(HomeId));
            Globals.LinkDatabase.RemoveReferences(home);
            var host = new Host();

            new UpdateLinkDatabaseForDeployedItems().RunPostDeployAction(DeployedItems(Item(HomeId)), host, null);

            Assert.Contains(Globals.LinkDatabase.GetReferences(home), l => l.TargetItemID == new ID(AboutId));
            Assert.Equal(new[] { "Updated item /sitecore/content/Home in link database" }, host.Messages);
        }

        [Fact]
        public void ItemsThatFailOrAreIneligibleAreLeftOutAndTheRestStillRun()
        {
            var about = Item(AboutId);
            about.Add(new XAttribute("ItemIneligible", "true"));
            var host = new Host();

            new UpdateLinkDatabaseForDeployedItems().RunPostDeployAction(DeployedItems(Item(Guid.NewGuid().ToString("B")), about, Item(HomeId)), host, null);

            Assert.Equal(new[] { "Updated item /sitecore/content/Home in link database" }, host.Messages);
        }

        [Fact]
        public void TriggerSaveEventsRaisesItemSavedForEachDeployedItem()
        {
            var saved = new List<string>();
            EventHandler handler = (sender, args) => saved.Add(((ItemSavedEventArgs)args).Item.ID.ToString());
            Event.ItemSaved += handler;
            try
            {
                var host = new Host();
                new TriggerSaveEventsForPublishedItems().RunPostDeployAction(DeployedItems(Item(AboutId)), host, null);

                Assert.Equal(new[] { AboutId }, saved);
                Assert.Equal(new[] { "Triggered Save event for Item /sitecore/content/Home/About" }, host.Messages);
            }
            finally
            {
                Event.ItemSaved -= handler;
            }
        }

        [Fact]
        public void PublishDeployedItemsPublishesToTheTargetsNamedInTheParameter()
        {
            var web = Factory.GetDatabase("web");
            var host = new Host();

            new PublishDeployedItems().RunPostDeployAction(DeployedItems(Item(HomeId)), host, " internet ,");

            // the newest version of the Title field
            Assert.Equal("Home v2", web.GetItem(new ID(HomeId))[new ID("{5A00000C-100C-4000-8000-00000000000C}")]);
            Assert.Equal(new[] { "Added item /sitecore/content/Home to the publish queue" }, host.Messages);
        }

        [Theory]
        [InlineData("", "Please specify a publishing target in the parameter")]
        [InlineData("Staging", "Could not locate publishing target databases")]
        public void PublishDeployedItemsNeedsAKnownPublishingTarget(string parameter, string message)
        {
            var ex = Assert.Throws<InvalidOperationException>(() => new PublishDeployedItems().RunPostDeployAction(DeployedItems(Item(HomeId)), new Host(), parameter));
            Assert.Equal(message, ex.Message);
        }

        [Fact]
        public void ReplaceConfigFilesMovesTheNewestDeployedCopyOverTheConfigFileAndKeepsABackup()
        {
            var folder = FileUtil.MapPath("~/App_Config/Include/ReplaceTest");
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            var config = Path.Combine(folder, "Test.config");
            File.WriteAllText(config, "<old />");
            File.WriteAllText(config + ".update", "<new />");
            var host = new Host();

            new ReplaceConfigFiles().RunPostDeployAction(
                DeployedItems(new XElement("ConfigFile", new XAttribute("Path", "App_Config/Include/ReplaceTest/Test.config"))), host, null);

            Assert.Equal("<new />", File.ReadAllText(config));
            var backup = Directory.GetFiles(folder, "Test.config.backup*").Single();
            Assert.Equal("<old />", File.ReadAllText(backup));
            // Named by the 24-hour time it was made.
            Assert.InRange(DateTime.ParseExact(backup.Substring(backup.Length - 14), "yyyyMMddHHmmss", null), DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.False(File.Exists(config + ".update"));
            Assert.Equal(3, host.Messages.Count);
        }
    }
}
