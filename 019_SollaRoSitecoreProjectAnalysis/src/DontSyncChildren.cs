/*
 * Warns when an item is set to keep all children or direct descendants synchronized and its path
 * exactly matches, ignoring case, one of the configured paths. GetDefaultSettings supplies a
 * default list of system paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.Analysis
{
	[LocalizedValidator("TDSA003", Status.Warning)]
	public class DontSyncChildren : LocalizedUserConfigurableValidator
	{
		public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
		{
			foreach (KeyValuePair<Guid, SitecoreDeployInfo> item in projectItems)
			{
				SitecoreItem innerItem = item.Value.Item;
				// An item is reported only when both hold: its path is in the list, and its option
				// is one of the two child-synchronizing values.
				if ((!Settings.Properties.Contains(innerItem.SitecoreItemPath, StringComparer.InvariantCultureIgnoreCase) || (innerItem.ChildItemSynchronization != ChildItemSynchronizationOptions.KeepAllChildrenSynchronized && innerItem.ChildItemSynchronization != ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized))) continue;

				Problem problem = new Problem(this, GetItemPosition(scprojDocument, innerItem));
				// The child synchronization option fills two format arguments, after the parsed
				// item's path.
				problem.Message = string.Format(Message, item.Value.ParsedItem.Path, innerItem.ChildItemSynchronization, innerItem.ChildItemSynchronization);
				yield return problem;
			}
		}

		public override ValidatorSettings GetDefaultSettings()
		{
			return new ValidatorSettings { Properties = new List<string> { @"/sitecore/system", @"/sitecore/media library/System", @"/sitecore/layout/Layouts/System", @"/sitecore/layout/Renderings/System", @"/sitecore/layout/Simulators", @"/sitecore/templates/System", @"/sitecore/templates/Branches/System" } };
		}
	}
}
