/*
 * Generic parent menu that turns a list of projects into submenu entries of type T.
 */
using System.Collections.Generic;
using System.Linq;
using Sitecore.Rocks.Commands;
using Sitecore.Rocks.ContentTrees;
using Sitecore.Rocks.ContentTrees.Items;
using Sitecore.Rocks.Controls;
using Sitecore.Rocks.Data;

namespace SollaRo.SitecoreRocks.TdsConnector.Commands
{
    public abstract class SitecoreItemMenuBase<T> : CommandBase where T : ItemCommandBase, new()
    {
        public IEnumerable<ProjectItemInfo> Projects { get; private set; }

        public SitecoreItemMenuBase(IEnumerable<ProjectItemInfo> projects)
        {
            this.Projects = projects;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Builds a fresh, initialised T for every project, but only when the tree has exactly one
        /// selected item node and a project list was given; otherwise it returns an empty array.
        /// ToList creates the commands once, here, instead of on each enumeration.
        /// </summary>
        public override IEnumerable<ICommand> GetSubmenuCommands(object parameter)
        {
            IEnumerable<ICommand> commands = new ICommand[0];

            ContentTreeContext context = parameter as ContentTreeContext;
            if (context != null)
            {
                ItemTreeView tree = context.ContentTree;
                if (tree.SelectedItems.Count == 1)
                {
                    if (tree.SelectedItems.First() is ItemTreeViewItem && Projects != null)
                    {
                        commands = Projects.Select(x =>
                        {
                            // The new() constraint allows this construction, and Initialise sets
                            // the project before the entry is shown.
                            T command = new T();
                            command.Initialise(x);
                            return command;
                        }).ToList();
                    }
                }
            }

            return commands;
        }
    }
}
