/*
 * Reuses the Markdown null-output handler, changing only the report type to xml.
 */
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;


namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.XML
{
	public class NullOutputItems : Markdown.NullOutputItems
	{
		public override string ReportType => "xml";
	}
}
