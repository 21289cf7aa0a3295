/*
 * Keeps the item cache and the record of item identifiers in step: adding stores the node and then
 * records it under its cache entry's identifier, while deleting drops the record before removing
 * the node.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Caching
{
    //this is primarily used to cache items as they move to a new place in the hierarchy
    internal partial class CacheManager
    {
        public bool AddItemToCaches(SitecoreItemNode node)
        {
            //first add to our internal cache
            SitecoreCache.Add(node);

            //then see if we want to track the 'moved' item.
            var cacheEntry = SitecoreCache.GetCacheEntry(node);
            // When there is no cache entry for the node, nothing is recorded for it.
            if (cacheEntry != null)
            {
                // The identifier comes from the cache entry, not from the node itself.
                Utils.ItemUriManager.AddItem(node, cacheEntry.Id);
            }
            return cacheEntry != null;
        }

        //removes the node id from the remembered move cache.
        public void DeleteItemFromCaches(SitecoreItemNode node)
        {
            //remove from the move list
            Utils.ItemUriManager.DeleteItem(node);

            //remove from the cache
            SitecoreCache.Remove(node);
        }
	}
}
