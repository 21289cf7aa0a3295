/*
 * Exposes sync history rows as ListViewItems, removable either by row or by an item and project
 * Guid pair.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Controls.Contracts {
	internal interface ISyncHistoryItemList {
		IEnumerable<ListViewItem> GetSyncHistoryItems();
		void RemoveSyncHistoryItem(ListViewItem item);
		void RemoveParsedItem(Guid itemId, Guid projectId);
	}
}
