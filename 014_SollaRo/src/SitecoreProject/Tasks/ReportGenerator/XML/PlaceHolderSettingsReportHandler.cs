/*
 * Renders placeholder settings items, chosen by one fixed template id, as PlaceholderSettings
 * elements sorted by item path. Each entry holds the common item data, the accepted renderings
 * field and the exclude flag. It also holds one field block per excluded rendering id.
 */
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;

using System.IO;
using System.Linq;

using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;
using SollaRo.SitecoreProject.Sitecore;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.XML
{
	public class PlaceHolderSettingsReportHandler : BaseItemReportHandler
	{
		public PlaceHolderSettingsReportHandler() : base()
		{
		}

		public override string SectionName => "Place Holder Settings";
		public override string SectionDescription => "Place holder settings settings";

		public override int Priority => 500;

		public override bool CanHandleItem(SitecoreDeployInfo parsedItem)
		{
			// This is an exact string comparison, so the same id written in different case or
			// format returns false.
			if (parsedItem.Item.TemplateId == "{3D0EFE60-DEF4-4F86-BFB1-027C1DD1F624}")
			{
				return true;
			}

			return false;
		}

		public override string GetSortString(SitecoreDeployInfo parsedItem)
		{
			return parsedItem.ParsedItem.Path;
		}

		public override void RenderReportEntry(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
		{
			// Opens the element that the final WriteLine closes, so all field output written in
			// between lands inside it.
			RenderItemTag(support, parsedItem, "PlaceholderSettings", writer);

			RenderItemCommon(support, parsedItem, writer);

			RenderGenericField(parsedItem, "AcceptedRenderings", "AcceptedRenderings", SitecoreFieldIds.Item.PlaceHolderSettings.OldAcceptedRenderingField, writer);
			RenderGenericBooleanField(parsedItem, "ExcludeAcceptedRenderings", "ExcludeAcceptedRenderings", SitecoreFieldIds.Item.PlaceHolderSettings.OldExcludeExclusiveRenderingField, writer);

			// The multilist value is split into separate ids; when it holds none, the wrapping div
			// is left out entirely.
			var excludedRenderings = ReportGeneratorUtilities.SplitMultiListString(ReportGeneratorUtilities.GetFieldValue(parsedItem, "ExcludedRenderingIDs", SitecoreFieldIds.Item.PlaceHolderSettings.OldExcludedRenderingIdField));

			if (excludedRenderings.Any())
			{
				writer.WriteLine("<div>");
				foreach (var next in excludedRenderings)
				{
					// Each id is shown as an item path looked up in the database named by the
					// item's database property, and the raw id is kept as an attribute.
					writer.WriteLine(@"<div class=""field""><div class=""field-val-name"">ExcludedRenderingIDs</div> <div class=""field-val-value"">{0} <div class=""field-val-attrib"">{1}</div></div></div>", ReportGeneratorUtilities.GetItemPath(support, parsedItem.ParsedItem.Properties["database"], next), next);
				}
				writer.WriteLine("</div>");
			}

			writer.WriteLine(@"</PlaceholderSettings>");
		}
	}
}
