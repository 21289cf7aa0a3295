using System;
using System.IO;
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Markdown
{
	/// <summary>
	/// Takes, last of all handlers, the items no other handler wanted and writes nothing for them.
	/// </summary>
	public class NullOutputItems : IItemReportItemHandler
	{
		public virtual string ReportType => "Markdown";

		public string SectionName => null;

		public string SectionDescription => null;

		public int Priority => int.MaxValue;

		public bool CanHandleItem(SitecoreDeployInfo parsedItem)
		{
			return true;
		}

		public string GetSortString(SitecoreDeployInfo parsedItem)
		{
			return parsedItem.Item.SitecoreItemPath;
		}

		public void RenderReportEntry(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
		{
		}
	}
}
