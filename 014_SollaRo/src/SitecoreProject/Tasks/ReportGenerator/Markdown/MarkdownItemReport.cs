/*
 * Identifies the Markdown report type by its key, gives it a display name, and names ".md" as the
 * output file extension.
 */
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Markdown
{
  public class MarkdownItemReport : IItemReportHandler
  {
    public string ReportTypeFriendlyName { get { return "Markdown Report"; } }

    public string DefaultExtension { get { return ".md"; } }

    public string ReportType { get { return "Markdown"; } }
  }
}
