/*
 * Builds a diagram data source from the template items that a Sitecore project's cache lists. The
 * constructor loads each template file once and keeps the ones that are not duplicates in Items.
 * Templates and GetItem then search Items and all their descendants through Children.
 */
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using Microsoft.VisualStudio.Project;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows
{
    /// <summary>
    /// VsipSitecoreDataSource.
    /// </summary>
    public class VsipSitecoreDataSource : SitecoreDataSource
    {
        #region Methods

        /// <summary>
        /// IDs of templates already in Items; keeps a template from being added twice.
        /// </summary>
        private HashSet<Guid> _itemsAdded;
        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public override string Description
        {
            get { return "Sitecore TDS"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VsipSitecoreDataSource" /> class.
        /// </summary>
        /// <param name="currentNode">The current node.</param>
        public VsipSitecoreDataSource(HierarchyNode currentNode)
        {
            // Both collections must exist before LoadItems runs, since it fills them.
            this.Items = new List<IItem>();
            _itemsAdded = new HashSet<Guid>();
            LoadItems(currentNode);
        }
        /// <summary>
        /// Gets the templates.
        /// </summary>
        /// <value>The templates.</value>
        public override IEnumerable<TemplateItem> Templates
        {
            get
            {
                // Flattens Items through Children and keeps only TemplateItem entries, so nested
                // templates are included too.
                return Items.SelectRecursive(i => i.Children).OfType<TemplateItem>();
            }
        }

        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <param name="itemID">The item ID.</param>
        /// <returns></returns>
        public override IItem GetItem(Guid itemID)
        {
            return Items.FindRecursive(i => i.Children, i => i.ID == itemID);
        }

        private void LoadItems(HierarchyNode currentNode)
        {
            string projectFolder = currentNode.ProjectMgr.ProjectFolder;
            // The node's ProjectMgr must be a SitecoreProjectNode; otherwise this cast throws.
            var project = (SitecoreProjectNode)currentNode.ProjectMgr;
            foreach (var item in project.Cache.SitecoreCache.GetTemplateItemNodes())
            {
                var template = SollaRo.SitecoreCommon.Data.Factory.GetTemplate(item.ItemFilePath);
                // Null results are skipped, and for a repeated ID only the first template loaded
                // is kept; for example, two files with the same ID add one template.
                if (template != null && !_itemsAdded.Contains(template.ID))
                {
                    Items.Add(template);
                    _itemsAdded.Add(template.ID);
                }
            }
        }
        #endregion

    }
}
