/*
 * Offers the template diagram for a single content item whose template matches a fixed template
 * ID. It reads the database from the item's own URI and passes the item's path as the filter. The
 * diagram is then limited to templates at that path or beneath it.
 */
namespace SollaRo.SitecoreRocks.Diagrammer
{
    #region Using Directives

    using System;

    using Sitecore.Rocks;
    using Sitecore.Rocks.Commands;
    using Sitecore.Rocks.ContentTrees;
    using Sitecore.Rocks.ContentTrees.Items;
    using Sitecore.Rocks.Data;

    #endregion

    [Command]
    public class FilteredTemplateDiagramCommand : TemplateDiagramCommand
    {
        #region Constants
        private const string MENU_TEXT = "Diagram Templates";
        #endregion

        #region Constructors

        public FilteredTemplateDiagramCommand()
        {

        }
        #endregion

        /// <summary>
        /// This returns true only for an item tree node whose TemplateId equals the fixed ID
        /// compared below. Other nodes, including null, return false.
        /// </summary>
        protected override bool CanDrawDiagram(BaseSiteTreeViewItem item)
        {
            //test for templates folder
            if (item != null && item is ItemTreeViewItem && ((ItemTreeViewItem)item).TemplateId == new ItemId(new Guid("{0437FEE2-44C9-46A6-ABE9-28858D9FEE8C}")))
            {
                return true;
            }

            return false;
        }

        protected override DatabaseUri GetDatabaseUri(BaseTreeViewItem item)
        {
            if (item != null && item is ItemTreeViewItem)
            {
                // The database comes from the item's own URI, so the diagram covers the database
                // the item lives in.
                return ((ItemTreeViewItem)item).ItemUri.DatabaseUri;
            }
            return null;
        }

        protected override string GetPathToFilter(BaseTreeViewItem item)
        {
            if (item is ItemTreeViewItem)
            {
                // The item path becomes the filter. A path of "/sitecore/templates/Sample" keeps
                // that template and those under "/sitecore/templates/Sample/".
                return ((ItemTreeViewItem)item).Item.Path;
            }

            return null;
        }

    }
}
