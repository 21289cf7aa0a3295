/*
 * Offers the template diagram when a database node is selected in the content tree, taking the
 * database URI directly from that node. GetPathToFilter is not overridden, so every template of
 * the database is diagrammed.
 */
namespace SollaRo.SitecoreRocks.Diagrammer
{
    #region Using Directives


    using Sitecore.Rocks;
    using Sitecore.Rocks.Commands;
    using Sitecore.Rocks.ContentTrees.Items;
    using Sitecore.Rocks.Data;

    #endregion

    [Command]
    public class DatabaseTemplateDiagramCommand : TemplateDiagramCommand
    {
        protected override bool CanDrawDiagram(BaseSiteTreeViewItem item)
        {
            // Any other kind of node, or no node, disables the command.
            if (item != null && item is DatabaseTreeViewItem)
            {
                return true;
            }

            return false;
        }

        protected override DatabaseUri GetDatabaseUri(BaseTreeViewItem item)
        {
            if (item != null && item is DatabaseTreeViewItem)
            {
                // The URI comes from the node itself, which identifies both the site connection
                // and the database.
                return ((DatabaseTreeViewItem)item).DatabaseUri;
            }

            return null;
        }
    }

}
