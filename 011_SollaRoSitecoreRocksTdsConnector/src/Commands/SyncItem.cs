/*
 * Defines two sync actions, one for the item alone and one for the item with its children, each as
 * a per-project submenu entry with a parent menu. An entry calls TdsCommandSender.SyncItem with
 * its project's ids and a children flag that is false or true; the parent menus do nothing
 * themselves.
 */
using Sitecore.Rocks.Commands;
using Sitecore.Rocks.Data;
using System.Collections.Generic;

namespace SollaRo.SitecoreRocks.TdsConnector.Commands
{
    public class SyncItemProjectCommand : ItemCommandBase
    {
        public override void Initialise(ProjectItemInfo project)
        {
            base.Initialise(project);
            Text = "Sync Item with " + Project.ProjectName;
            Icon = new Icon(Constants.AssemblyName, "Resources/16x16/sync.png");
        }

        public override void Execute(object parameter)
        {
            TdsCommandSender.SyncItem(Project.ProjectId, Project.ItemId, false);
        }
    }

    public class SyncItemWithChildrenProjectCommand : ItemCommandBase
    {
        public override void Initialise(ProjectItemInfo project)
        {
            base.Initialise(project);
            Text = "Sync Item and Children with " + Project.ProjectName;
            Icon = new Icon(Constants.AssemblyName, "Resources/16x16/syncwithchildren.png");
        }

        public override void Execute(object parameter)
        {
            // Passing true as the children flag is the only difference from
            // SyncItemProjectCommand.
            TdsCommandSender.SyncItem(Project.ProjectId, Project.ItemId, true);
        }
    }

    public class SyncItemWithChildrenMenuCommand : SitecoreItemMenuBase<SyncItemWithChildrenProjectCommand>
    {
        public SyncItemWithChildrenMenuCommand(IEnumerable<ProjectItemInfo> projects) : base(projects)
        {
            this.Projects = projects;
            Text = "Sync Sitecore Item and Children";
            Icon = new Icon(Constants.AssemblyName, "Resources/16x16/syncwithchildren.png");
        }

        public IEnumerable<ProjectItemInfo> Projects { get; private set; }

        /// <summary>
        /// Empty; the submenu entries built by the base class do the work.
        /// </summary>
        public override void Execute(object parameter)
        {
        }
    }

    public class SyncItemMenuCommand : SitecoreItemMenuBase<SyncItemProjectCommand>
    {
        public SyncItemMenuCommand(IEnumerable<ProjectItemInfo> projects) : base(projects)
        {
            this.Projects = projects;
            Text = "Sync Sitecore Item";
            Icon = new Icon(Constants.AssemblyName, "Resources/16x16/sync.png");
        }

        public IEnumerable<ProjectItemInfo> Projects { get; private set; }

        /// <summary>
        /// Empty as well; choosing a project in the submenu runs SyncItemProjectCommand.
        /// </summary>
        public override void Execute(object parameter)
        {
        }
    }
}
