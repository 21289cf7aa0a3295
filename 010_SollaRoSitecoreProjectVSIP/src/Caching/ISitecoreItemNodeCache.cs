/*
 * Lets callers drop one SitecoreItemNode from a node cache, or empty it.
 */
namespace SollaRo.SitecoreProject.VSIP.Caching {
	internal interface ISitecoreItemNodeCache {
		void Remove(SitecoreItemNode node);
		void Clear();
	}
}
