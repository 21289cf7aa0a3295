/*
 * Carries the state needed for report generation as plain settable properties with no logic of its
 * own. The constructor assigns nothing, so every property stays null until a caller fills it
 * before handing this object to report code through IReportGeneratorSupport.
 */
using System;
using System.Collections.Generic;
using Microsoft.Build.Utilities;
using SollaRo.SitecoreProject.Tasks.SitecoreConnector;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine
{
	public class ReportGeneratorSupport : IReportGeneratorSupport
	{
		#region Constructors
		public ReportGeneratorSupport()
		{
			// Empty - nothing to do here.
		}
		#endregion

		#region IReportGeneratorSupport Members

		#region Public properties
		public TdsServiceSoapClient Client { get; set; }

		public string SitecoreConnectorAccessGuid { get; set; }

		public string ReportDirectoryName { get; set; }

		/// <summary>
		/// Keyed by item Guid, this holds the parsed deploy information for each item.
		/// </summary>
		public Dictionary<Guid, SitecoreDeployInfo> ParsedSitecoreItems { get; set; }

		public IDictionary<Guid, IList<Guid>> BaseTemplateReferences { get; set; }

		public Microsoft.Build.Utilities.TaskLoggingHelper Log { get; set; }

		public IEnumerable<string> FieldsToAlwaysInclude { get; set; }
		#endregion
		#endregion
	}
}
