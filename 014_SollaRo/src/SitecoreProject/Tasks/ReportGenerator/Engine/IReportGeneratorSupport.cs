/*
 * Gives report handlers read access to the parsed deploy items, base template links, the remote
 * connector client with its access guid, the report output folder and the build log.
 */
using System;
using System.Collections.Generic;
using SollaRo.SitecoreProject.Tasks.SitecoreConnector;
using Microsoft.Build.Utilities;
using sd = SollaRo.SitecoreCommon.Data.Serialization;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine
{
	public interface IReportGeneratorSupport
	{
		TdsServiceSoapClient Client { get; }
		string SitecoreConnectorAccessGuid { get; }
		string ReportDirectoryName { get; }
		/// <summary>
		/// Keyed by item guid, so each parsed item appears at most once.
		/// </summary>
		Dictionary<Guid, SitecoreDeployInfo> ParsedSitecoreItems { get; }
		IDictionary<Guid, IList<Guid>> BaseTemplateReferences { get; }
		TaskLoggingHelper Log { get; }
		IEnumerable<string> FieldsToAlwaysInclude { get; }
	}
}
