/*
 * Declares a per-project cache of known item Guids: InitializeCache binds it to a project,
 * FilterUnknownItems takes a set of ids, and the add, remove and reset members maintain the known
 * set.
 */
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.Caching {
	internal interface IKnownItemCache {
		void InitializeCache(SitecoreProjectNode project);
		IEnumerable<Guid> FilterUnknownItems(IEnumerable<Guid> items);
		void AddItemsToKnownList(IEnumerable<KnownItemCacheInfo> items);
		void AddItemsToKnownList(KnownItemCacheInfo item);
		void ResetKnownItems();
		void ChangeConfiguration(string newConfiguration);
		void RemoveItemFromKnownCache(Guid itemId);
		void RemoveDeletedProjectItems(IEnumerable<Guid> itemGuids);
		IEnumerable<Guid> GetAncestorIDs(Guid itemInCache);
	}
}
