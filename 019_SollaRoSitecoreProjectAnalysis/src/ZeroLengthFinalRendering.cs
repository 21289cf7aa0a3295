/*
 * Reports, as error TDSA014, each project item whose final renderings field exists and whose value
 * is exactly the empty string.
 */
using System;
using System.Collections.Generic;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis
{
	/// <summary>
	/// Reports items whose final renderings field is present but empty.
	/// </summary>
	[LocalizedValidator("TDSA014", Status.Error)]
	public class ZeroLengthFinalRendering : LocalizedValidator
	{
		static Guid FINAL_RENDERING_FIELD_ID = new Guid("{04BF00DB-F5FB-41F7-8AB7-22408372A981}");

		public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, System.Xml.Linq.XDocument scprojDocument)
		{
			foreach (var containingItem in projectItems.Values)
			{
				var field = containingItem.ParsedItem.Fields[FINAL_RENDERING_FIELD_ID];
				// Items where the lookup gives null are skipped.
				if (field == null) continue;
				// Whitespace-only or null values are not equal to string.Empty, so they are not
				// reported.
				if (field.Value != string.Empty) continue;
				// The results are yielded lazily. Each problem points at the item's file rather
				// than at a position in the .scproj.
				yield return new Problem(this, containingItem.Item.ItemFile)
				             	{
				             		Message = string.Format(ValidatorResources.TDSA014_Message, containingItem.ParsedItem.Path)
				             	};
			}
		}
	}
}
