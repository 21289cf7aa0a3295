/*
 * Pairs one namespace string, such as "Navigation" or "Navigation/Menu" at depth two, with the
 * items grouped under it.
 */
using System.Collections.Generic;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis.Helix
{
	public class ItemsByNamespace
	{
		#region Properties

		public string Namespace { get; set; }
		public IEnumerable<SitecoreDeployInfo> ParsedItems { get; set; }
		#endregion
	}
}
