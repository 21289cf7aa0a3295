/*
 * Splits a report writer into roles that all carry a ReportType: a section handler writes the
 * report and group headers and footers, item handlers choose and render entries for deploy items,
 * and a descriptive handler names the report and its file extension. Every call receives the
 * TextWriter to write into and the shared report context.
 */
using SollaRo.SitecoreCommon.Data.Items;
using System.IO;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine
{
	/// <summary>
	/// The context argument is named support on the header methods and engine on the footer
	/// methods, but both have the same interface type.
	/// </summary>
	public interface IItemReportSectionHandler : IItemReportHandlerBase
	{
		/// <summary>
		/// Writes the header representing a "group" of reports.
		/// </summary>
		void WriteSectionHeader(IReportGeneratorSupport support, string sectionName, string sectionDescription, TextWriter writer);

		/// <summary>
		/// Writes the overall report header
		/// </summary>
		/// <param name="projectFile">The full path to the project file being parsed.</param>
		/// <param name="projectName">The name of the project that items are being deployed into.</param>
		void WriteReportHeader(IReportGeneratorSupport support, string reportFilename, string projectFile, string projectName, TextWriter writer);

		/// <summary>
		/// Writes the overall report footer
		/// </summary>
		void WriteReportFooter(IReportGeneratorSupport engine, TextWriter writer);

		/// <summary>
		/// Writes the footer for the current "group"
		/// </summary>
		void WriteSectionFooter(IReportGeneratorSupport engine, string currentSectionName, TextWriter writer);
	}

	public interface IItemReportHandler : IItemReportHandlerBase
	{
		/// <summary>
		/// Used in building help documentation
		/// </summary>
		string ReportTypeFriendlyName { get; }
		string DefaultExtension { get; }
	}

	public interface IItemReportHandlerBase
	{
		/// <summary>
		/// This is the one member every handler role inherits, so code holding any kind of handler
		/// can read its report type.
		/// </summary>
		string ReportType { get; }
	}

	/// <summary>
	/// An item handler first says through CanHandleItem whether it takes a given deploy item, then
	/// supplies a sort string and writes that item's entry; Priority sets the order handlers run
	/// in, but this contract does not say whether lower or higher runs first or how ties are
	/// broken.
	/// </summary>
	public interface IItemReportItemHandler : IItemReportHandlerBase
	{
		/// <summary>
		/// Defines the custom section to put the item into.
		/// </summary>
		string SectionName { get; }

		/// <summary>
		/// Defines the description of the custom section
		/// </summary>
		string SectionDescription { get; }

		/// <summary>
		/// Defines the order this handler will be executed in.
		/// </summary>
		int Priority { get; }

		/// <summary>
		/// Tells if this handler can handle this item
		/// </summary>
		bool CanHandleItem(SitecoreDeployInfo parsedItem);

		/// <summary>
		/// Gets the string to sort the report entry on
		/// </summary>
		string GetSortString(SitecoreDeployInfo parsedItem);

		/// <summary>
		/// Writes the report entry for this item
		/// </summary>
		void RenderReportEntry(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer);
	}
}
