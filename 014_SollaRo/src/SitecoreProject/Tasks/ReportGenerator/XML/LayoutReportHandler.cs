/*
 * Adds the layout section to the XML report. The generator offers each parsed item to
 * CanHandleItem, orders the accepted items with GetSortString and calls RenderReportEntry once per
 * item. A match needs the item's template ID to equal LAYOUT_TEMPLATE_ID. Each entry is an opening
 * element, the shared item details, the file name and the remaining fields, then a literal closing
 * tag.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;

using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.XML
{
	/// <summary>
	/// Support for layout report sections.
	/// </summary>
	public class LayoutReportHandler : BaseItemReportHandler
	{
		/// <summary>
		/// The item template ID for this item type.
		/// </summary>
		protected const string LAYOUT_TEMPLATE_ID = "{3A45A723-64EE-4919-9D41-02FD40FD1466}";

		/// <summary>
		/// The field names excluded from the item field listing.
		/// </summary>
		internal static string[] LayoutFieldNames = new string[]
		{
			TemplateFieldNames.SYSTEM,
			TemplateFieldNames.APPEARANCE,
			TemplateFieldNames.ICON,
			TemplateFieldNames.LINKDESCRIPTION,
			TemplateFieldNames.LINKTITLE,
			TemplateFieldNames.PAGELEVELTEST,
			TemplateFieldNames.LAYOUT,
		};

		#region IXmlReportHandler Methods
		/// <summary>
		/// Gets the section name for this report.
		/// </summary>
		/// <value>A non-localized name.</value>
		public override string SectionName
		{
			get { return "Layout"; }
		}

		/// <summary>
		/// Gets the description of the section.
		/// </summary>
		/// <value>A localized string.</value>
		public override string SectionDescription
		{
			get { return "Lists layouts and summary information."; }
		}

		/// <summary>
		/// Gets the priority. This can be used to sort the order the report sections are written.
		/// </summary>
		/// <value>A priority. Must be greater than zero; higher numbers mean lower priority.</value>
		public override int Priority
		{
			// Per the Priority contract, 300 ranks ahead of the components section's 400, so
			// layouts come first in the report when sections are sorted by priority.
			get { return 300; }
		}

		/// <summary>
		/// Determines whether this instance can handle the specified item.
		/// </summary>
		/// <param name="parsedItem">The parsed item.</param>
		/// <returns><c>true</c> if this instance can handle the specified item; otherwise, <c>false</c>.</returns>
		public override bool CanHandleItem(SitecoreDeployInfo parsedItem)
		{
			// String.Equals(string, string) is ordinal and case-sensitive, so the template ID must
			// match the constant exactly, braces and upper-case letters included.
			if (String.Equals(parsedItem.Item.TemplateId, LAYOUT_TEMPLATE_ID))
				return true;

			return false;
		}

		/// <summary>
		/// Gets the sort order string for this item. This information is used to sort the items before generating the
		/// report.
		/// </summary>
		/// <param name="parsedItem">The parsed item.</param>
		/// <returns>A sortable string.</returns>
		public override string GetSortString(SitecoreDeployInfo parsedItem)
		{
			// Layouts are listed in the order of their item paths.
			return parsedItem.ParsedItem.Path;
		}

		/// <summary>
		/// Renders the report entry for a given item.
		/// </summary>
		/// <param name="support">The generator support object.</param>
		/// <param name="parsedItem">The parsed item.</param>
		/// <param name="writer">The output writer.</param>
		public override void RenderReportEntry(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, System.IO.TextWriter writer)
		{
			// The opening element and the shared item details come before any layout fields.
			this.RenderItemTag(support, parsedItem, "Layout", writer);
			this.RenderItemCommon(support, parsedItem, writer);

			// The LAYOUT field is printed under the label "File Name". It is also in
			// LayoutFieldNames, so the generic listing on the next line skips it and does not
			// print it twice.
			this.RenderGenericField(parsedItem, TemplateFieldNames.LAYOUT, "File Name", null, writer);
			this.RenderItemFields("Layout Fields", support, parsedItem, writer, LayoutFieldNames, null);
			// This literal closing tag must stay in step with the "Layout" name passed to
			// RenderItemTag.
			writer.WriteLine("    </Layout>");
		}
		#endregion // IXmlReportHandler Methods
	}
}
