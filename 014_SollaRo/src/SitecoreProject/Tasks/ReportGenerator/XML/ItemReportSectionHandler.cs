/*
 * Writes the outer XML framing of an item report. The report header opens a report element that
 * carries the project name, project file and generation time. Section headers and footers wrap
 * each section, and the report footer closes the report element. Callers must write the report
 * header first, then balanced section header and footer pairs, then the report footer. The report
 * header also copies an embedded stylesheet resource to Styles/Styles.xsl beside the report, which
 * is the path the stylesheet processing instruction points to.
 */
using System;
using System.Collections.Generic;
using System.IO;

using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;

using Microsoft.Build.Utilities;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.XML
{
	public class ItemReportSectionHandler : IItemReportHandlerBase, IItemReportSectionHandler
	{
		public ItemReportSectionHandler()
		{
		}

		public string ReportType => "xml";

		/// <summary>
		/// Nothing is written for a null or empty section name; WriteSectionFooter applies the same
		/// test, so opening and closing section tags stay paired.
		/// </summary>
		public void WriteSectionHeader(IReportGeneratorSupport support, string sectionName, string sectionDescription, TextWriter writer)
		{
			if (!String.IsNullOrEmpty(sectionName))
			{
				writer.WriteLine(@"<section name=""{0}"" description=""{1}"">", sectionName, sectionDescription);
			}
		}

		public void WriteReportHeader(IReportGeneratorSupport support, string reportFilename, string projectFile, string projectName, TextWriter writer)
		{
			string outputFolder = Path.Combine(Path.GetDirectoryName(reportFilename), "Styles");

			if (!File.Exists(outputFolder))
			{
				using (System.IO.Stream input = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.Tasks.ReportGenerator.XML.Styles.xml"))
				{
					using (System.IO.FileStream output = System.IO.File.Create(Path.Combine(Directory.CreateDirectory(outputFolder).FullName, "Styles.xsl")))
					{
						input.CopyTo(output);
					}
				}
			}

			writer.WriteLine(@"<?xml version=""1.0""?>");
			writer.WriteLine(@"<?xml-stylesheet href=""Styles/Styles.xsl"" type=""text/xsl""?>");
			writer.WriteLine(@"<report>");
			writer.WriteLine(@"<name>{0}</name>", projectName);
			writer.WriteLine(@"<file>{0}</file>", projectFile);
			writer.WriteLine(@"<generated>{0}</generated>", DateTime.Now);
		}

		public void WriteReportFooter(IReportGeneratorSupport engine, TextWriter writer)
		{
			writer.WriteLine(@"</report>");
		}

		public void WriteSectionFooter(IReportGeneratorSupport engine, string currentSectionName, TextWriter writer)
		{
			if (!String.IsNullOrEmpty(currentSectionName))
			{
				writer.WriteLine(@"</section>");
			}
		}
	}
}
