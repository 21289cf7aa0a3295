/*
 * Implements IItemReportHandler for XML output: the display name "XML", the lowercase type key
 * "xml" and the ".xml" default extension.
 */
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.XML
{
    public class XmlItemReport : IItemReportHandler
    {
        public string ReportTypeFriendlyName
        {
            get { return "XML"; }
        }

        public string DefaultExtension
        {
            get { return ".xml"; }
        }

        public string ReportType
        {
            get { return "xml"; }
        }
    }
}
