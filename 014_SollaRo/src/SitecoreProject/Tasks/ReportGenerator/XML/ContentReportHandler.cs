/*
 * Catch-all XML handler that accepts every item and sorts entries by item path. It writes a
 * contentItem element made of the common item data, a template info line, and the fields picked by
 * the base include rules.
 */
using System;
using System.IO;
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.XML
{
	public class ContentReportHandler : BaseItemReportHandler
	{
		public ContentReportHandler()
		{
		}

		public override int Priority
		{
			get
			{
				return 10000;
			}
		}

		public override string SectionName
		{
			get
			{
				return "Content Items";
			}
		}
		public override string SectionDescription
		{
			get
			{
				return "Items that are normal content items without any special treatment or meaning.";
			}
		}
		/// <summary>
		/// Returns true for any item, so this handler matches everything that reaches it.
		/// </summary>
		public override bool CanHandleItem(SitecoreDeployInfo parsedItem)
		{
			return true;
		}

		public override string GetSortString(SitecoreDeployInfo parsedItem)
		{
			return parsedItem.ParsedItem.Path;
		}

		public override void RenderReportEntry(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
		{
			this.RenderItemTag(support, parsedItem, "contentItem", writer);
			this.RenderItemCommon(support, parsedItem, writer);
			// The templateId attribute comes from the parsed item's "template" property, while the
			// name is resolved from Item.TemplateId.
			writer.WriteLine(@"<templateInfo templateName=""{0}"" templateId=""{1}"" />",
				GetTemplatePath(support, parsedItem), 
				parsedItem.ParsedItem.Properties["template"]);
			// With both lists null, nothing is excluded and only the support's always-include
			// fields appear.
			this.RenderItemFields("Content Fields", support, parsedItem, writer, null, null);
			writer.WriteLine(@"</contentItem>");
		}

		/// <summary>
		/// Returns the literal marker "&lt;INVALID GUID&gt;" when Item.TemplateId does not parse;
		/// otherwise it returns the template's path in the item's database.
		/// </summary>
		private string GetTemplatePath(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem)
		{
			Guid templateId;
			if (! Guid.TryParse(parsedItem.Item.TemplateId, out templateId))
			{
				return "<INVALID GUID>";
			}
			return ReportGeneratorUtilities.GetItemPath(support, parsedItem.ParsedItem.Properties["database"], templateId);
		}
	}
}
