/*
 * Describes one history entry: when it happened, the item's ID and path, and the HistoryAction
 * taken, each set through a read-write property.
 */
using System;

namespace SollaRo.SitecoreProject.Service {
	/// <summary>
	/// An item from the recent history
	/// </summary>
	public class HistoryItem {
		internal System.DateTime EntryDateValue;
		internal Guid IdValue;
		internal string ItemPathValue;
		internal HistoryAction ActionValue;

		/// <summary>
		/// Leaves every field at its default, so EntryDate is DateTime.MinValue, ID is Guid.Empty
		/// and ItemPath is null until assigned.
		/// </summary>
		public HistoryItem() {
			// Empty constructor
		}

		/// <summary>
		/// Date of the entry
		/// </summary>
		public System.DateTime EntryDate { get { return EntryDateValue; } set { EntryDateValue = value; } }
		/// <summary>
		/// ID of the item
		/// </summary>
		public Guid ID { get { return IdValue; } set { IdValue = value; } }
		/// <summary>
		/// Path of the Item
		/// </summary>
		public string ItemPath { get { return ItemPathValue; } set { ItemPathValue = value; } }
		/// <summary>
		/// Action taken
		/// </summary>
		public HistoryAction Action { get { return ActionValue; } set { ActionValue = value; } }
	}
}
