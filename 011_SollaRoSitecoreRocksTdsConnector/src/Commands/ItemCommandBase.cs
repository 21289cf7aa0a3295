/*
 * Base class for the per-project submenu entries: Initialise stores the project that derived Text
 * and Execute read, so it must run before Execute.
 */
using Sitecore.Rocks.Commands;
using Sitecore.Rocks.ContentEditors;
using Sitecore.Rocks.ContentTrees;
using Sitecore.Rocks.ContentTrees.Items;
using Sitecore.Rocks.Controls;
using Sitecore.Rocks.Data;

namespace SollaRo.SitecoreRocks.TdsConnector.Commands
{
    public abstract class ItemCommandBase : CommandBase
    {
        public ProjectItemInfo Project { get; private set; }

        public virtual void Initialise(ProjectItemInfo project)
        {
            Project = project;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }
    }
}
