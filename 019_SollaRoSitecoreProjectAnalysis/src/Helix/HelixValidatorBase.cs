/*
 * Groups project items by the Helix namespace read from their item path, for the reference
 * validators. GetItemsByHelixNamespace calls GetHelixNamespace on each item, drops items with no
 * namespace and groups the rest by that string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis.Helix
{
	public abstract class HelixValidatorBase : LocalizedUserConfigurableValidator
	{
		#region Fields

		private static char[] pathSplitCharacter = new[] { '/' };
		#endregion
		#region Methods

		protected IEnumerable<ItemsByNamespace> GetItemsByHelixNamespace(string helixNamespaceType,
			Dictionary<Guid, SitecoreDeployInfo> projectItems, int helixNamespaceDepth)
		{
			// The query is deferred, so it runs again each time the result is enumerated.
			// GetHelixNamespace is evaluated twice per item: once to filter and once to group.
			return from i in projectItems.Values
					    where !string.IsNullOrEmpty(GetHelixNamespace(helixNamespaceType, i, helixNamespaceDepth))
					    group i by GetHelixNamespace(helixNamespaceType, i, helixNamespaceDepth) into g
					    select new ItemsByNamespace()
					    {
						    Namespace = g.Key,
						    ParsedItems = g
					    };
		}

		protected string GetHelixNamespace(string helixNamespaceType, SitecoreDeployInfo item, int helixNamespaceDepth)
		{
			// does the path contain the helix namespace type
			var splitItems = item.ParsedItem.Path.Split(pathSplitCharacter, StringSplitOptions.RemoveEmptyEntries);
			if (splitItems.Where(f => f == helixNamespaceType).Any())
			{
				// Only the first matching segment counts. The match is ordinal and case-sensitive.
				var position = splitItems.ToList().IndexOf(helixNamespaceType);
				// For example, "/sitecore/templates/Feature/Navigation/Menu" has 5 segments and
				// position 2. At depth 1, 2+1+1=4<5 gives "Navigation". At depth 2, 5<5 fails. An
				// item must sit at least one segment below its namespace.
				if (position + helixNamespaceDepth + 1 < splitItems.Length)
				{
					var sb = new System.Text.StringBuilder();
					bool isFirst = true;

					// build the dynamic capture of a namespace
					// we can have a depth of one or more
					for (int x = 0; x < helixNamespaceDepth; x++)
					{
						// insert path splitters on items after the first
						if (!isFirst)
						{
							sb.Append("/");
						}
						else
						{
							isFirst = false;
						}

						sb.Append(splitItems[position + 1 + x]);
					}

					return sb.ToString();
				}
			}

			// A depth of zero or less yields "" above, and the caller filters that out just like
			// null.
			return null;
		}
		#endregion
	}
}
