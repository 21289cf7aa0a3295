using System;
using System.Linq;
using System.Text;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreCommon.Data.Items;
using System.IO;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Controls.Models
{
    /// <summary>
    /// Represents an item pair during the diff list conflict view.
    /// </summary>
    internal class ParsedItemPair : IDiffListItemPair
    {
        public SitecoreProjectNode Project;

        /// <summary>
        /// Gets or sets the ID of the item that is associated with sync results.
        /// </summary>
        public Guid ItemId { get; set; }

        /// <summary>
        /// Gets or sets the parsed local item.
        /// </summary>
        /// <value>
        /// The local item.
        /// </value>
        public IItem LocalItem { get; set; }

        /// <summary>
        /// Gets or sets the sitecore item.
        /// </summary>
        /// <value>
        /// The sitecore item.
        /// </value>
        public IItem SitecoreItem { get; set; }

        /// <summary>
        /// Gets or sets the status of the item when syncing.
        /// </summary>
        /// <value>
        /// The sync status.
        /// </value>
        public SitecoreSyncTreeNode.SyncStatuses SyncStatus { get; set; }

        /// <summary>
        /// Gets or sets the recommended sync action.
        /// </summary>
        /// <value>
        /// The sync action.
        /// </value>
        public SitecoreSyncTreeNode.SyncActions SyncAction { get; set; }

        /// <summary>
        /// Gets or sets the sitecore path.
        /// </summary>
        /// <value>
        /// The sitecore path.
        /// </value>
        public string SitecorePath { get; set; }

        /// <summary>
        /// Gets or sets the history date of the item in the diff list.
        /// </summary>
        /// <value>
        /// The history date.
        /// </value>
        public DateTime HistoryDate { get; set; }

        /// <summary>
        /// Reloads the local item from the local file system.
        /// </summary>
        public void ReloadLocalItem()
        {
            var itemNode = Project.Cache.SitecoreCache.GetItemNode(this.ItemId);
            var itemFullName = Path.Combine(Project.ProjectFolder, itemNode.ItemNode.Item.EvaluatedInclude);
            if (File.Exists(itemFullName))
            {
                var serializedItem = File.ReadAllText(itemFullName);
                this.LocalItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(serializedItem);
            }
        }

        public void ReloadSitecoreItem(TdsServiceSoapClient client)
        {
            var serializedItem = Support.CallServiceWrapper(client, this.Project, key =>
                {
                    // First try to use the path to get item data...
                    byte[] data = null;
                    try { data = client.GetItem(key, Project.SitecoreDatabase, Project.SitecoreAccessGuid, this.SitecorePath); }
                    catch (Exception) { }
                    if (data == null && this.LocalItem != null)
                    { data = client.GetItem(key, Project.SitecoreDatabase, Project.SitecoreAccessGuid, this.LocalItem.ID.ToString()); }
                    return data;
                });
            if (serializedItem != null && serializedItem.Length > 0)
            {
                string itemData = System.Text.Encoding.UTF8.GetString(serializedItem);
                this.SitecoreItem = Factory.GetItem(itemData);
            }
            else this.SitecoreItem = null;
        }
    }//eoc
}//eon
