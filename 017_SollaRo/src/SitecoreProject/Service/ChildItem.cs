/*
 * Describes one child item: its ID, name, template name, icon path and whether it has children of
 * its own, held as read-write properties over internal fields.
 */
using System;

namespace SollaRo.SitecoreProject.Service {

	/// <summary>
	/// A child item
	/// </summary>
	public class ChildItem {
		internal System.Guid IdValue;
		internal string NameValue;
		internal string TemplateValue;
		internal string IconValue;
		internal bool ChildrenFlag;

		/// <summary>
		/// Starts every value as empty rather than null, so a caller reading an unset ChildItem
		/// gets Guid.Empty, empty strings and false.
		/// </summary>
		public ChildItem() {
			IdValue = Guid.Empty;
			NameValue = "";
			TemplateValue = "";
			IconValue = "";
			ChildrenFlag = false;
		}

		/// <summary>
		/// ID for the child
		/// </summary>
		public System.Guid ID { get { return IdValue; } set { IdValue = value; } }
		/// <summary>
		/// Name of the Item
		/// </summary>
		public string Name { get { return NameValue; } set { NameValue = value; } }
		/// <summary>
		/// Name of the template
		/// </summary>
		public string TemplateName { get { return TemplateValue; } set { TemplateValue = value; } }
		/// <summary>
		/// Path to the icon
		/// </summary>
		public string Icon { get { return IconValue; } set { IconValue = value; } }
		/// <summary>
		/// Whether this child has its own children
		/// </summary>
		public bool HasChildren { get { return ChildrenFlag; } set { ChildrenFlag = value; } }
	}
}
