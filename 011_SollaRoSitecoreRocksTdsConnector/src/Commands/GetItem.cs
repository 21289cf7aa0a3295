/*
 * Adds a "Get Sitecore Item" menu whose per-project entries ask the other assembly to fetch new
 * items into that project, starting from the path of the selected tree item.
 */
using Sitecore.Rocks.Commands;
using Sitecore.Rocks.ContentTrees;
using Sitecore.Rocks.ContentTrees.Items;
using Sitecore.Rocks.Controls;
using Sitecore.Rocks.Data;
using System.Collections.Generic;
using System.Linq;

namespace SollaRo.SitecoreRocks.TdsConnector.Commands
{
    public class GetItemProjectCommand : ItemCommandBase
    {
        public override void Initialise(ProjectItemInfo project)
        {
            base.Initialise(project);
            Text = $"Add to {Project.ProjectName}";
            Icon = new Icon(Constants.AssemblyName, "Resources/16x16/get.png");
        }

        public override void Execute(object parameter)
        {
            // This default is used when the parameter is not a content tree context, or when the
            // selection is not exactly one item node.
            string startPath = "/sitecore";

            ContentTreeContext context = parameter as ContentTreeContext;
            if (context != null)
            {
                ItemTreeView tree = context.ContentTree;
                if (tree.SelectedItems.Count == 1)
                {
                    ItemTreeViewItem item = tree.SelectedItems.First() as ItemTreeViewItem;
                    if (item != null)
                    {
                        startPath = item.Item.Path;
                    }
                }
            }

            // The project's own item id is passed; the tree selection only supplies the start
            // path.
            TdsCommandSender.GetNewItems(Project.ProjectId, Project.ItemId, startPath);
        }
    }

    public class GetItemMenuCommand : SitecoreItemMenuBase<GetItemProjectCommand>
    {
        public GetItemMenuCommand(IEnumerable<ProjectItemInfo> projects) : base(projects)
        {
            Text = "Get Sitecore Item";
            Icon = new Icon(Constants.AssemblyName, "Resources/16x16/get.png");
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Empty; the submenu entries carry out the command.
        /// </summary>
        public override void Execute(object parameter)
        {
        }
    }
}
