/*
 * Pairs a local item with its server counterpart for comparison; each side reloads separately, the
 * server side through the supplied service client.
 */
using SollaRo.SitecoreCommon.Data.Items;
using System;

namespace SollaRo.SitecoreProject.VSIP.Controls.Contracts {
	internal interface IDiffListItemPair {
		IItem LocalItem { get; }
		IItem SitecoreItem { get; }
		void ReloadLocalItem();
		void ReloadSitecoreItem(SitecoreConnector.TdsServiceSoapClient client);
		String SitecorePath { get; }
	}
}
