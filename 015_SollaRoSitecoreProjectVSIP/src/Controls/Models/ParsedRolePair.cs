using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreProject.VSIP.Hierarchy;
using SollaRo.SitecoreCommon.Data.Roles;

namespace SollaRo.SitecoreProject.VSIP.Controls.Models
{
    /// <summary>
    /// Represents a pair for WDP role diff comparison
    /// </summary>
    internal class ParsedRolePair
    {
        /// <summary>
        /// Gets or sets the name of the role.
        /// </summary>
        /// <value>
        /// The name of the role.
        /// </value>
        public string RoleName { get; set; }

        /// <summary>
        /// Gets or sets the project role node that is associated with the local sitecore role.
        /// </summary>
        /// <value>
        /// The project role node.
        /// </value>
        public SitecoreRoleNode ProjectRoleNode { get; set; }

        /// <summary>
        /// Gets or sets the local sitecore role.
        /// </summary>
        /// <value>
        /// The local role.
        /// </value>
        public Role LocalRole { get; set; }

        /// <summary>
        /// Gets or sets the remote sitecore role.
        /// </summary>
        /// <value>
        /// The sitecore role.
        /// </value>
        public Role SitecoreRole { get; set; }

        /// <summary>
        /// Gets or sets the sync action.
        /// </summary>
        /// <value>
        /// The sync action.
        /// </value>
        public SitecoreSyncTreeNode.SyncActions SyncAction { get; set; }

        /// <summary>
        /// Gets or sets the sync status.
        /// </summary>
        /// <value>
        /// The sync status.
        /// </value>
        public SitecoreSyncTreeNode.SyncStatuses SyncStatus { get; set; }
    }//eoc
}//eon
