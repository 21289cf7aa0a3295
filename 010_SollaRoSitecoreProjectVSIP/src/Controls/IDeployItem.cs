using System.Collections.Generic;
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    /// <summary>
    /// An item that can be pushed to Sitecore: the sync window's tree nodes and the quick push items.
    /// SitecoreDeployManager orders these by template, parent and path before they are deployed.
    /// </summary>
    internal interface IDeployItem
    {
        string Text { get; }
        string SitecorePath { get; }
        IItem LocalItem { get; }
        IItem SitecoreItem { get; }
        IItem SafeItem { get; }
        bool QuickCheckCrcMatch { get; set; }
        IEnumerable<IDeployItem> Children { get; }
        SitecoreSyncTreeNode.SyncStatuses SyncStatus { get; }
        SitecoreProjectNode Project { get; }
        SitecoreItemNode SitecoreItemNode { get; }
    }
}
