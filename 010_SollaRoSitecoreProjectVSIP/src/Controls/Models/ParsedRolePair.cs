namespace SollaRo.SitecoreProject.VSIP.Controls.Models
{
    using SollaRo.SitecoreCommon.Data.Roles;
    using SollaRo.SitecoreProject.VSIP.Hierarchy;
    using Microsoft.VisualStudio.Project;

    /// <summary>
    /// This is the pair of the parsed local role and the parsed role in sitecore.
    /// </summary>
    internal class ParsedRolePair
    {
        /// <summary>
        /// Gets or sets the name of the role.
        /// This is particularly important for the <see cref="ProjectRoleNode"/> and the <see cref="LocalRole"/> might
        /// be null.
        /// </summary>
        /// <value>
        /// The name of the role.
        /// </value>
        public string RoleName
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the project item.
        /// </summary>
        /// <value>
        /// The project item.
        /// </value>
        public SitecoreRoleNode ProjectRoleNode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the local item.
        /// </summary>
        /// <value>The local item.</value>
        public Role LocalRole
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the sitecore item.
        /// </summary>
        /// <value>The sitecore item.</value>
        public Role SitecoreRole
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
            get; set;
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
    }
}
