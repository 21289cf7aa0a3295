namespace SollaRo.SitecoreProject.VSIP.Options
{
    using System.Collections.Generic;

    [System.Serializable]
    internal class TDSSolutionOptions
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether to  [dont show item merge config].
        /// </summary>
        /// <value>
        /// <c>true</c> if [dont show item merge config]; otherwise, <c>false</c>.
        /// </value>
        public bool DontShowItemMergeConfig
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the project last auto sync time.
        /// </summary>
        /// <value>
        /// The project last auto sync time.
        /// </value>
        public Dictionary<System.Guid, System.DateTime> ProjectLastAutoSyncTime
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [dont warn about compress sitecore items in project file].
        /// </summary>
        /// <value>
        /// <c>true</c> if [dont warn about compress sitecore items in project file]; otherwise, <c>false</c>.
        /// </value>
        public bool DontWarnAboutCompressSitecoreItemsInProjectFile
        {
            get;
            set;
        }

        #endregion
    }
}
