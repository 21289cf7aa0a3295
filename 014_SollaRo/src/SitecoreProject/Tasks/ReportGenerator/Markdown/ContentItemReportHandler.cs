/*
 * A catch-all handler that accepts every item, sorts entries by item path, and renders the shared
 * item head followed by a template line.
 */
namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Markdown
{
    using System;
    using System.IO;

    using Engine;


    public class ContentItemReportHandler : BaseItemReportHandler
    {
        public override int Priority => 10000;

        public override string SectionName => "Sitecore Items";
        public override string SectionDescription => "Content items and their field values.";


        /// <summary>
        /// Accepts every item regardless of its content.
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
            RenderItemHead(support, parsedItem, writer);
            // Shows the resolved template path followed by the raw template property in code
            // formatting. Because this line comes after RenderItemHead's closing blank line, it
            // starts a new blockquote.
            writer.WriteLine(@"> **Template:** {0} `{1}`", GetTemplateId(support, parsedItem), parsedItem.ParsedItem.Properties["template"]);
        }

        /// <summary>
        /// Returns the template's item path from the item's database, or UNKNOWN_IDENTIFIER when
        /// TemplateId is not a GUID.
        /// </summary>
        private string GetTemplateId(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem)
        {
            Guid id;
            if (!Guid.TryParse(parsedItem.Item.TemplateId, out id))
            {
                return "UNKNOWN_IDENTIFIER";
            }

            return ReportGeneratorUtilities.GetItemPath(support, parsedItem.ParsedItem.Properties["database"], id);
        }
    }
}
