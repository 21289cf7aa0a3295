using System;
using System.Linq;
using System.Reflection;
using Sitecore.AppHost.Windows;
using Sitecore.Rocks;
using Sitecore.Rocks.Commands;
using Sitecore.Rocks.ContentEditors;
using Sitecore.Rocks.ContentTrees;
using Sitecore.Rocks.ContentTrees.Items;
using Sitecore.Rocks.Data;
using Sitecore.Rocks.Extensibility;
using Sitecore.Rocks.Sites;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreRocks.TdsConnector;
using SollaRo.SitecoreRocks.TdsConnector.Commands;
using Xunit;

namespace SollaRo.SitecoreRocks.TdsConnector.Tests
{
    public class TdsConnectorTests
    {
        static readonly Site Site = new Site { HostName = "cm.local", Server = "cm.local" };
        static readonly Guid HomeId = new Guid("110d559f-dea5-42ea-9c1c-8a5df7e70ef9");
        const string HomePath = "/sitecore/content/Home";

        static TdsConnectorTests()
        {
            SiteManager.Sites.Add(Site);
            PlugInManager.Load(Assembly.Load("SollaRo.SitecoreRocks.TdsConnector, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
        }

        public TdsConnectorTests()
        {
            TdsCommandReceiver.Calls.Clear();
            TdsCommandReceiver.ProjectItems.Clear();
        }

        static ItemUri Uri(Guid id) => new ItemUri(new DatabaseUri(Site, new DatabaseName("master")), new ItemId(id));

        static ContentTreeContext Select(Guid id, string path)
        {
            var tree = new ItemTreeView();
            tree.SelectedItems.Add(new ItemTreeViewItem(Site, new ItemHeader(Uri(id), path)));
            return new ContentTreeContext(tree);
        }

        static ICommand TdsMenu => PlugInManager.Commands.Single(c => c.Text == "Team Developer for Sitecore");

        static string Render(ICommand command, object context)
        {
            var submenu = command.GetSubmenuCommands(context).Select(c => Render(c, context)).ToList();
            return command.Text + (submenu.Any() ? " > [" + string.Join(", ", submenu) + "]" : "");
        }

        [Fact]
        public void MenuShowsTheProjectsOfTheSelectedItemsSite()
        {
            var context = Select(HomeId, HomePath);

            Assert.True(TdsMenu.CanExecute(context));
            Assert.Equal("Resources/16x16/logo.png", TdsMenu.Icon.Path);
            Assert.Equal("Team Developer for Sitecore > [Get Sitecore Item > [Add to TDS.Master]]", Render(TdsMenu, context));
            Assert.Equal(new[] { $"GetTdsProjects(cm.local, master, {Guid.Empty})", $"GetTdsProjects(cm.local, master, {HomeId})" }, TdsCommandReceiver.Calls);

            TdsCommandReceiver.ProjectItems.Add(HomeId);

            Assert.True(TdsMenu.CanExecute(context));
            Assert.Equal("Resources/16x16/logotick.png", TdsMenu.Icon.Path);
            Assert.Equal("Team Developer for Sitecore > [Sync Sitecore Item > [Sync Item with TDS.Master], " +
                "Sync Sitecore Item and Children > [Sync Item and Children with TDS.Master], Get Sitecore Item > [Add to TDS.Master]]", Render(TdsMenu, context));
        }

        [Theory]
        [InlineData("Sync Sitecore Item", "SyncItem({0}, {1}, False)")]
        [InlineData("Sync Sitecore Item and Children", "SyncItem({0}, {1}, True)")]
        [InlineData("Get Sitecore Item", "GetNewItems({0}, {1}, {2})")]
        [InlineData("Find in project", "FindInProject({0}, {1})")]
        public void CommandReachesTheVsPackageWithTheSelectedItem(string menuText, string expected)
        {
            var context = Select(HomeId, HomePath);
            TdsCommandReceiver.ProjectItems.Add(HomeId);
            TdsMenu.CanExecute(context);

            var menus = TdsMenu.GetSubmenuCommands(context).ToList();
            menus.Add(new FindInProjectMenuCommand(((GetItemMenuCommand)menus.Last()).Projects));
            var command = menus.Single(m => m.Text == menuText).GetSubmenuCommands(context).Single();
            TdsCommandReceiver.Calls.Clear();

            command.Execute(context);

            Assert.Equal(new[] { string.Format(expected, TdsCommandReceiver.ProjectId, HomeId, HomePath) }, TdsCommandReceiver.Calls);
        }

        [Theory]
        [InlineData("ItemsSaved", "ItemSaved({0})")]
        [InlineData("FieldChanged", "ItemSaved({0})")]
        [InlineData("VersionAdded", "ItemSaved({0})")]
        [InlineData("VersionRemoved", "ItemSaved({0})")]
        [InlineData("ItemAdded", "ItemAdded({0} (en, 1), {1})")]
        [InlineData("ItemDeleted", "ItemDeleted({0})")]
        [InlineData("ItemDuplicated", "ItemDuplicated({0}, {1})")]
        [InlineData("TemplateSaved", "TemplateSaved({0})")]
        [InlineData("ItemMoved", "ItemMoved({0} (en, 1))")]
        [InlineData("ItemRenamed", "ItemMoved({0})")]
        public void NotificationReachesTheVsPackageWithTheItemsUri(string notification, string expected)
        {
            var item = Uri(Guid.NewGuid());
            var other = Uri(Guid.NewGuid());
            var version = new ItemVersionUri(item, new Language("en"), new Sitecore.Rocks.Data.Version(1));
            var contentModel = new ContentModel();
            contentModel.Items.Add(version);

            switch (notification)
            {
                case "ItemsSaved": Notifications.RaiseItemsSaved(this, contentModel); break;
                case "FieldChanged": Notifications.RaiseFieldChanged(this, new FieldUri(version, Guid.NewGuid()), "new value"); break;
                case "VersionAdded": Notifications.RaiseVersionAdded(this, version); break;
                case "VersionRemoved": Notifications.RaiseVersionRemoved(this, new ItemVersionUri(item, new Language("en"), new Sitecore.Rocks.Data.Version(2)), version); break;
                case "ItemAdded": Notifications.RaiseItemAdded(this, version, other); break;
                case "ItemDeleted": Notifications.RaiseItemDeleted(this, item); break;
                case "ItemDuplicated": Notifications.RaiseItemDuplicated(this, item, other); break;
                case "TemplateSaved": Notifications.RaiseTemplateSaved(this, item, "Page"); break;
                case "ItemMoved": Notifications.RaiseItemMoved(this, other, version); break;
                case "ItemRenamed": Notifications.RaiseItemRenamed(this, item, "New Name"); break;
            }

            Assert.Equal(new[] { string.Format(expected, item, other) }, TdsCommandReceiver.Calls);
        }

        [Fact]
        public void FieldChangesOfOneItemWithinTenSecondsReachTheVsPackageOnce()
        {
            var first = new ItemVersionUri(Uri(Guid.NewGuid()), new Language("en"), new Sitecore.Rocks.Data.Version(1));
            var second = new ItemVersionUri(Uri(Guid.NewGuid()), new Language("en"), new Sitecore.Rocks.Data.Version(1));

            Notifications.RaiseFieldChanged(this, new FieldUri(first, Guid.NewGuid()), "a");
            Notifications.RaiseFieldChanged(this, new FieldUri(first, Guid.NewGuid()), "b");
            Notifications.RaiseFieldChanged(this, new FieldUri(second, Guid.NewGuid()), "c");

            Assert.Equal(new[] { $"ItemSaved({first.ItemUri})", $"ItemSaved({second.ItemUri})" }, TdsCommandReceiver.Calls);
        }

        [Theory]
        [InlineData("http://cm.local/", false, true, "Content Editor /cm.local/master/{0} (en, latest)")]
        [InlineData("https://CM.local", true, true, "Template Designer /cm.local/master/{0}")]
        [InlineData("http://other.local/", true, false, null)]
        public void VsPackageOpensTheItemInTheMatchingSite(string siteUrl, bool openTemplateEditor, bool opened, string expectedWindow)
        {
            Factory.OpenWindows.Clear();

            Assert.Equal(opened, CallRocks.OpenItem(siteUrl, "master", HomeId.ToString(), openTemplateEditor));
            Assert.Equal(expectedWindow == null ? new string[0] : new[] { string.Format(expectedWindow, new ItemId(HomeId)) }, Factory.OpenWindows);
        }

        [Fact]
        public void WithoutTheVsPackageTheMenuIsOffAndCommandsDoNothing()
        {
            var domain = AppDomain.CreateDomain("Rocks without VS package", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var rocks = (RocksWithoutVsPackage)domain.CreateInstanceAndUnwrap(typeof(RocksWithoutVsPackage).Assembly.FullName, typeof(RocksWithoutVsPackage).FullName);

                Assert.Equal("menu enabled: False, icon: Resources/16x16/logo.png, submenu: 0, VS package loaded: False", rocks.Run());
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }

    public class RocksWithoutVsPackage : MarshalByRefObject
    {
        public string Run()
        {
            var site = new Site { HostName = "cm.local", Server = "cm.local" };
            var item = new ItemUri(new DatabaseUri(site, new DatabaseName("master")), new ItemId(Guid.NewGuid()));
            var tree = new ItemTreeView();
            tree.SelectedItems.Add(new ItemTreeViewItem(site, new ItemHeader(item, "/sitecore/content/Home")));
            var context = new ContentTreeContext(tree);

            PlugInManager.Load(Assembly.Load("SollaRo.SitecoreRocks.TdsConnector, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
            var menu = PlugInManager.Commands.Single();
            var enabled = menu.CanExecute(context);

            var project = new ProjectItemInfo { ItemId = item.ItemId.ToGuid(), ProjectId = Guid.NewGuid(), ProjectName = "TDS.Master", ContainsItem = true };
            foreach (var command in new ItemCommandBase[] { new SyncItemProjectCommand(), new SyncItemWithChildrenProjectCommand(), new GetItemProjectCommand(), new FindInProjectProjectCommand() })
            {
                command.Initialise(project);
                command.Execute(context);
            }
            Notifications.RaiseItemDeleted(this, item);

            var vsPackageLoaded = AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "SollaRo.SitecoreProject.VSIP2019");
            return $"menu enabled: {enabled}, icon: {menu.Icon.Path}, submenu: {menu.GetSubmenuCommands(context).Count()}, VS package loaded: {vsPackageLoaded}";
        }
    }
}
