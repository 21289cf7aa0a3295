// Example host for the template diagram plug-in, doing what Sitecore Rocks does: it creates the
// plug-in's [Command] classes, hands each the selected content tree item and runs those that can
// execute. The site's server is played by a file: it answers the templates request with the XML
// the server request would return.
// Usage: RocksHostExample <templates.xml> [<templates folder path, e.g. /sitecore/templates/User Defined>]
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sitecore.Rocks.Commands;
using Sitecore.Rocks.ContentTrees;
using Sitecore.Rocks.ContentTrees.Items;
using Sitecore.Rocks.Data;
using Sitecore.Rocks.Data.DataServices;
using SollaRo.SitecoreRocks.Diagrammer;

static class Program
{
    class FileDataService : DataService
    {
        readonly string path;

        public FileDataService(string path)
        {
            this.path = path;
        }

        public override FeatureCapabilities FeatureCapabilities
        {
            get { return FeatureCapabilities.ExecuteRequests; }
        }

        protected override string Execute(string typeName, object[] parameters)
        {
            return File.ReadAllText(path);
        }
    }

    [STAThread]
    static void Main(string[] args)
    {
        var database = new DatabaseUri(new Site("localhost", new FileDataService(args[0])), new DatabaseName("master"));
        BaseTreeViewItem selected = new DatabaseTreeViewItem(database);
        if (args.Length > 1)
        {
            var templateFolder = new ItemId(new Guid("{0437FEE2-44C9-46A6-ABE9-28858D9FEE8C}"));
            selected = new ItemTreeViewItem(new ItemHeader(new ItemUri(database, new ItemId(Guid.NewGuid())), templateFolder, args[1]));
        }
        var context = new ContentTreeContext(new[] { selected });

        var main = new Form { Text = "Sitecore Rocks", Width = 300, Height = 80 };
        main.Shown += (sender, e) =>
        {
            var commands = typeof(TemplateDiagramCommand).Assembly.GetTypes()
                .Where(t => t.IsDefined(typeof(CommandAttribute), false))
                .Select(t => (CommandBase)Activator.CreateInstance(t));
            foreach (var command in commands.Where(c => c.CanExecute(context)))
            {
                Console.WriteLine("Running " + command.Text + " (" + command.GetType().Name + ")");
                command.Execute(context);
            }
        };
        Application.Run(main);
    }
}
