/*
 * Reports child items whose stored parent id differs from the id of the item listing them as a
 * child. Children absent from the project, or whose parsed form is not a BaseItem, are skipped.
 */
using System;
using System.Collections.Generic;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.Analysis
{
	[LocalizedValidator("TDSA004", Status.Error)]
	public class EnsureParent : LocalizedValidator
	{
		public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
		{
			foreach (var p in projectItems)
			{
				var parentId = p.Value.Item.ItemId;
				foreach (var c in p.Value.Item.Children.Values)
				{
					if (!projectItems.ContainsKey(c.ItemId))
						continue;

					var baseItem = projectItems[c.ItemId].ParsedItem as BaseItem;
					if (baseItem == null)
						continue;

					if (baseItem.Properties.GetGuidProperty("parent") != parentId)
					{
						// The position is a fixed line and column in the child's item file, not
						// read from it.
						var location = new ProblemLocation(c.ItemFile);
						location.LineNumber = 6;	// parent field
						location.ColumnNumber = 9;	
						yield return new Problem(this, location, Message);
					}
				}
			}
			yield break;
		}
	}
}
