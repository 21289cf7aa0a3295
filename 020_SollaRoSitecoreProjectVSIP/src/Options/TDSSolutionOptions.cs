/*
 * Serializable per-solution flags plus a map from each project Guid to that project's last
 * auto-sync time; the dictionary is null until it is assigned.
 */
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.Options
{
    [Serializable()]
    internal class TDSSolutionOptions
    {
        public Boolean DontShowItemMergeConfig { get; set; }
        public Dictionary<Guid, DateTime> ProjectLastAutoSyncTime { get; set; }
        public Boolean DontWarnAboutCompressSitecoreItemsInProjectFile { get; set; }
    }
}
