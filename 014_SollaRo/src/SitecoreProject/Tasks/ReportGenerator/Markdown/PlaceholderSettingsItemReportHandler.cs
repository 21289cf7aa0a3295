/*
 * Renders Markdown entries for placeholder settings items, which are picked by template ID and
 * sorted by item path. Each entry shows the item head, the Insert and Is Anonymous fields, and a
 * nested list that resolves each placeholder-permission ID to an item path. A horizontal rule
 * closes each entry.
 */
using System;
using System.IO;
using System.Linq;
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Markdown
{
  public class PlaceholderSettingsItemReportHandler : BaseItemReportHandler
  {
    public override string SectionName
    {
        get { return "Placeholder Settings"; }
    }

    public override string SectionDescription
    {
      get { return "Placeholder settings control various security aspects of placeholders"; }
    }

    public override int Priority
    {
      get { return 500; }
    }

    public override bool CanHandleItem(SitecoreDeployInfo parsedItem)
    {
      // The case-insensitive comparison matches the template ID whether its hex digits are upper
      // or lower case.
      if (string.Equals(parsedItem.Item.TemplateId, "{86C2D326-5FB1-4E51-A633-3428CA867E91}", StringComparison.OrdinalIgnoreCase))
        return true;

      return false;
    }

    public override string GetSortString(SitecoreDeployInfo parsedItem)
    {
      return parsedItem.ParsedItem.Path;
    }

    public override void RenderReportEntry(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
    {
      RenderItemHead(support, parsedItem, writer);

      RenderGenericField(parsedItem, "Insert", "Insert", writer, "");
      RenderGenericBooleanField(parsedItem, "Is Anonymous", "Is Anonymous", writer);
      writer.WriteLine();

      // The field value is split as a multilist into item IDs; ToList keeps the Any check and the
      // loop from splitting the value twice.
      var placeholderPermissions = ReportGeneratorUtilities.SplitMultiListString(ReportGeneratorUtilities.GetFieldValue(parsedItem, "Placeholder Permissions", ReportGeneratorUtilities.WellknownSitecoreIds.StandardValuesModuleId.Value.ToString())).ToList();
      // An empty permissions field writes no sub-list and no heading for it.
      if (placeholderPermissions.Any())
      {
        writer.WriteLine("  * Placeholder Permissions");
        writer.WriteLine();

        foreach (var placeholderPermissionId in placeholderPermissions)
        {
          // Each ID is looked up in the database named in the item's own properties, and the
          // four-space indent nests it under the bullet above.
          writer.WriteLine("    * {0}", ReportGeneratorUtilities.GetItemPath(support, parsedItem.ParsedItem.Properties["database"], placeholderPermissionId));
        }

        writer.WriteLine();
      }
      // The blank line keeps "---" from being read as a setext heading underline for the text
      // before it, so it renders as a separating rule.
      writer.WriteLine();
      writer.WriteLine("---");
      writer.WriteLine();

    }
  }
}
