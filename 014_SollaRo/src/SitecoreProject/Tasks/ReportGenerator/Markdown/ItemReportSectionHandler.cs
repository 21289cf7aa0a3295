/*
 * Writes the Markdown framing of a report: a top-level heading with the project name, the
 * generation time and the project file, then a heading and description before each section. Both
 * footer methods write nothing, so sections and the report end without closing text.
 */
using System;
using System.IO;
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Markdown
{
  public class ItemReportSectionHandler : IItemReportHandlerBase, IItemReportSectionHandler
  {
    public virtual void WriteSectionHeader(IReportGeneratorSupport support, string sectionName, string sectionDescription, TextWriter writer)
    {
      // A null or empty section name suppresses the whole header, including the description and
      // the trailing blank line.
      if (String.IsNullOrEmpty(sectionName))
        return;

      writer.WriteLine("# {0}", sectionName);
      writer.WriteLine(sectionDescription);
      writer.WriteLine();
    }

    public virtual void WriteReportHeader(IReportGeneratorSupport support, string reportFilename, string projectFile, string projectName, TextWriter writer)
    {
      writer.WriteLine("# Sitecore Project Report: {0}", projectName);
      // DateTime.Now gives local time, formatted with the current culture.
      writer.WriteLine("Generated: {0}; Report of project: {1}", DateTime.Now, projectFile);
      writer.WriteLine();
    }

    public virtual string ReportType { get { return "Markdown"; } }

    public void WriteReportFooter(IReportGeneratorSupport engine, TextWriter sw)
    {
    }

    public void WriteSectionFooter(IReportGeneratorSupport engine, string currentSectionName, TextWriter sw)
    {
    }
  }
}
