/*
 * Resets the static state held by CollectSitecoreItems: each of the four members is replaced with
 * a new object, and the root is a fresh "/sitecore" item, so a later collection pass starts empty.
 */
using System;
using System.Collections.Generic;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;
using SollaRo.SitecoreCommon.Data.Fields;

namespace SollaRo.SitecoreProject.Tasks
{
    /// <summary>
    /// This MSBuild task resets the static collections so that they are empty.
    /// </summary>
    public class ResetSitecoreItemCollection : Task
    {
        public ResetSitecoreItemCollection()
        {
        }
        public override bool Execute()
        {
            CollectSitecoreItems.RootItem = new SitecoreItem() { SitecoreItemPath = "/sitecore", 
                ChildItemSynchronization = ChildItemSynchronizationOptions.NoChildSynchronization, 
                ItemId = new Guid("{11111111-1111-1111-1111-111111111111}") };
            CollectSitecoreItems.ItemsByPath = new Dictionary<string, SitecoreItem>();
            CollectSitecoreItems.DeployInfoById = new Dictionary<Guid, SitecoreDeployInfo>();
            CollectSitecoreItems.ExcludedPaths = new HashSet<string>();
            // The path dictionary is seeded with the new root under "/sitecore", so that path maps
            // to the same object held in RootItem; Execute always returns true.
            CollectSitecoreItems.ItemsByPath.Add("/sitecore", CollectSitecoreItems.RootItem);

            return true;
        }
    }
}
