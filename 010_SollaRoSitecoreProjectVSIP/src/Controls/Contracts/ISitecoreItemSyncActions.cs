/*
 * Declares the per-item actions of a sync between the project and the server. Each action receives
 * the service client and a ParsedItemPair and returns a Boolean. Merge, project update and project
 * removal also take the sync history list. IsItemEligibleForSync works from a project, an item id
 * and a path, and no client is passed to it.
 */
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using System;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Controls.Contracts {
	internal interface ISitecoreItemSyncActions {
		Boolean DoAddToProject(SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoapClient client, Controls.Models.ParsedItemPair parsedItemPair);
		Boolean DoAddUpdateSitecore(SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoapClient client, Controls.Models.ParsedItemPair parsedItems);
		/// <summary>
		/// abortSync is an out parameter, so every implementation must assign it before returning,
		/// and callers read it alongside the Boolean result.
		/// </summary>
		Boolean DoMerge(SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoapClient client, Controls.Models.ParsedItemPair parsedItems, ISyncHistoryItemList syncHistoryItemList, IWin32Window ownerWindow, out Boolean abortSync);
		Boolean DoUpdateProject(SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoapClient client, Controls.Models.ParsedItemPair parsedItems, ISyncHistoryItemList syncHistoryItemList);
		Boolean DoRemoveFromProject(SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoapClient client, Controls.Models.ParsedItemPair parsedItems, ISyncHistoryItemList syncHistoryItemList);
		Boolean DoRemoveFromSitecore(SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoapClient client, Controls.Models.ParsedItemPair parsedItems);
		Boolean IsItemEligibleForSync(SitecoreProjectNode project, System.Guid itemId, string itemPath);
		void DoEnsureParentPath(TdsServiceSoapClient client, Controls.Models.ParsedItemPair parsedItemPair);
	}
}
