// Plays Sitecore Rocks' part for the TDS connector plug-in: loads it, shows its menu on a selected item, runs each command and a notification.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Sitecore.Rocks;
using Sitecore.Rocks.Commands;
using Sitecore.Rocks.ContentEditors;
using Sitecore.Rocks.ContentTrees;
using Sitecore.Rocks.ContentTrees.Items;
using Sitecore.Rocks.Data;
using Sitecore.Rocks.Extensibility;
using Sitecore.Rocks.Sites;

namespace SitecoreRocks.TdsConnector.Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            // args[0]: the VS package assembly, loaded in the same process as Rocks (devenv)
            if (args.Length > 0)
            {
                Assembly.LoadFrom(args[0]);
            }

            PlugInManager.Load(Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SollaRo.SitecoreRocks.TdsConnector.dll")));

            var site = new Site { HostName = "cm.local", Server = "cm.local" };
            SiteManager.Sites.Add(site);
            var item = new ItemHeader(new ItemUri(new DatabaseUri(site, new DatabaseName("master")), new ItemId(new Guid("110d559f-dea5-42ea-9c1c-8a5df7e70ef9"))), "/sitecore/content/Home");
            var tree = new ItemTreeView();
            tree.SelectedItems.Add(new ItemTreeViewItem(site, item));
            var context = new ContentTreeContext(tree);

            for (var pass = 1; pass <= 2; pass++)
            {
                Console.WriteLine($"Context menu on {item.Path} {item.ItemUri} (pass {pass}):");
                foreach (var command in PlugInManager.Commands)
                {
                    ShowAndRun(command, context, "  ");
                }
            }

            Console.WriteLine("Rocks saves " + item.Path);
            var contentModel = new ContentModel();
            contentModel.Items.Add(new ItemVersionUri(item.ItemUri, LanguageManager.CurrentLanguage, new Sitecore.Rocks.Data.Version(1)));
            Notifications.RaiseItemsSaved(tree, contentModel);
        }

        static void ShowAndRun(ICommand command, object context, string indent)
        {
            var enabled = command.CanExecute(context);
            Console.WriteLine($"{indent}{command.Text} [{(enabled ? "enabled" : "disabled")}, icon {command.Icon?.Path} ({command.Icon?.GetStream()?.Length} bytes)]");
            if (!enabled)
            {
                return;
            }

            var submenu = command.GetSubmenuCommands(context).ToList();
            foreach (var subcommand in submenu)
            {
                ShowAndRun(subcommand, context, indent + "  ");
            }

            if (!submenu.Any())
            {
                Console.WriteLine(indent + "  (clicked)");
                command.Execute(context);
            }
        }
    }
}
