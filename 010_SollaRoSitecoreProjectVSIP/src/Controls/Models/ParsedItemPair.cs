namespace SollaRo.SitecoreProject.VSIP.Controls.Models
{
    using SollaRo.SitecoreCommon.Data.Items;
    using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
    using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
    using SollaRo.SitecoreProject.VSIP.Utils;
    using System;
    using System.IO;
    using Microsoft.Build.Evaluation;

    /// <summary>
    /// This is the pair of the parsed local item and the parsed item in sitecore.
    /// </summary>
    internal class ParsedItemPair : IDiffListItemPair
    {
        public SitecoreProjectNode Project;

        private IItem _localItem;
        public Guid ItemId
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the local item.
        /// </summary>
        /// <value>The local item.</value>
        public IItem LocalItem
        {
            get { return _localItem; }
            set { _localItem = value; }
        }

        /// <summary>
        /// Gets or sets the sitecore item.
        /// </summary>
        /// <value>The sitecore item.</value>
        public IItem SitecoreItem
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the synchronize status in the list of Synchronize Summary.
        /// </summary>
        /// <value>The synchronize status.</value>
        public SitecoreSyncTreeNode.SyncStatuses SyncStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the synchronize action in the list of Synchronize Summary.
        /// </summary>
        /// <value>
        /// The synchronize action.
        /// </value>
        public SitecoreSyncTreeNode.SyncActions SyncAction
        {
            get;
            set;
        }

        public string SitecorePath { get; set; }

        public DateTime HistoryDate { get; set; }

        public void ReloadLocalItem()
        {
            var node = Project.Cache.SitecoreCache.GetItemNode(this.ItemId);

            string fullItemPath = Path.Combine(Project.ProjectFolder, node.ItemNode.Item.EvaluatedInclude);

            if (File.Exists(fullItemPath))
            {
                string itemContent = File.ReadAllText(fullItemPath);

                LocalItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(itemContent);

            }
        }
        public void ReloadSitecoreItem(TdsServiceSoapClient client)
        {
            byte[] itemData = Support.CallServiceWrapper(client, this.Project, (t) =>
            {
                byte[] data = null;

                try
                {
                    data = client.GetItem(t, Project.SitecoreDatabase, Project.SitecoreAccessGuid, this.SitecorePath);
                }
                catch (Exception)
                {
                    // If we can't get the item from the path try it by ID
                }

                // If we can't get the item from the path and the local item has a 
                // guid try it by ID
                if( data == null && LocalItem != null )
                    data = client.GetItem(t, Project.SitecoreDatabase, Project.SitecoreAccessGuid, LocalItem.ID.ToString() );

                return data;
            });

            if (itemData != null && itemData.Length > 0)
            {
                string itemContent = System.Text.Encoding.UTF8.GetString(itemData);
                SitecoreItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(itemContent);
            }
            else
            {
                SitecoreItem = null;
            }
        }
    }
}
