/*
 * Adds a "Find in project" menu with one submenu entry per project; choosing an entry asks the
 * other assembly, through TdsCommandSender, to find the item in that project.
 */
using System.Collections.Generic;
using Sitecore.Rocks.Commands;
using Sitecore.Rocks.ContentEditors;
using Sitecore.Rocks.ContentTrees;
using Sitecore.Rocks.ContentTrees.Items;
using Sitecore.Rocks.Controls;

namespace SollaRo.SitecoreRocks.TdsConnector.Commands
{
    public class FindInProjectProjectCommand : ItemCommandBase
    {
        public override void Initialise(ProjectItemInfo project)
        {
            base.Initialise(project);
            // Unlike the other entries, this one gets no icon.
            Text = $"Find in {Project.ProjectName}";
        }

        public override void Execute(object parameter)
        {
            TdsCommandSender.FindInProject(Project.ProjectId, Project.ItemId);
        }
    }

    public class FindInProjectMenuCommand : SitecoreItemMenuBase<FindInProjectProjectCommand>
    {
        public FindInProjectMenuCommand(IEnumerable<ProjectItemInfo> projects) : base(projects)
        {
            Text = "Find in project";
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Does nothing itself; the work is done by the submenu entries that the base class builds.
        /// </summary>
        public override void Execute(object parameter)
        {
        }
    }
}
