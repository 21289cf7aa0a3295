/*
 * Reports deployment-option conflicts between items and their ancestors. Validate first drains
 * ValidateExcludedItems, which sorts every item with a non-empty id into valid or invalid
 * inclusions. It then walks the subtree of each item that keeps all children synchronized with
 * HasAllChildrenWithAll, which relies on that sorting. The sets are instance fields and are not
 * cleared here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis
{
	[LocalizedValidator("TDSA007", Status.Warning)]
	public class DeploymentOptionsValidator : LocalizedValidator
	{
		/// <summary>
		/// Items whose ancestor chain reached the root without meeting an invalid or empty-id
		/// ancestor; later items stop their walk at any of these.
		/// </summary>
		private HashSet<SitecoreItem> validInclusions = new HashSet<SitecoreItem>();
		private HashSet<SitecoreItem> invalidInclusions = new HashSet<SitecoreItem>();
		private HashSet<SitecoreItem> excludedButAncestorIsSyncAll = new HashSet<SitecoreItem>();
		private HashSet<SitecoreItem> knownSyncErrors = new HashSet<SitecoreItem>();

		public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
		{
			List<Problem> problems = new List<Problem>();

			var items = projectItems.Values.Select(i => i.Item).ToList();

			// AddRange fully enumerates the lazy iterator, so validInclusions is complete before
			// the loop below reads it.
			problems.AddRange(ValidateExcludedItems(items));
			
			// - For any item that is Always or SelfAndChildren that ALSO has an ancestor that is a AndChildren, report the errors
			foreach (var i in items)
			{
				if (i.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
					HasAllChildrenWithAll(i, i, problems);
			}

			foreach (var problem in problems)
				yield return problem;
		}

		private IEnumerable<Problem> ValidateExcludedItems(IEnumerable<SitecoreItem> projectItems)
		{
			// Items must be contiguous
			// - IncludeAllChildren
			//   - Alway
			//     - Alway
			//   - SelfAndChildren
			//     - SelfAndChildren
			foreach (var i in projectItems)
			{
				if (i.ItemId == Guid.Empty)
					continue;

				bool isValid = true;
				SitecoreItem invalidParent = null;

				var parent = i.Parent;
				// The cache only helps when parents come before children. Example: if parent B was
				// marked valid, child C stops at B and is valid; if B has an empty id, C stops
				// there and is reported naming B.
				while (parent != null)
				{
					if (validInclusions.Contains(parent))		// valid
						break;
					if (invalidInclusions.Contains(parent))			// previously marked invalid
					{
						isValid = false;
						break;
					}
					if (parent.ItemId == Guid.Empty)
					{
						isValid = false;
						break;
					}

					parent = parent.Parent;
				}

				if (isValid)
				{
					validInclusions.Add(i);
				}
				else
				{
					invalidInclusions.Add(i);

					// isValid turns false only on a break with a non-null parent, so invalidParent
					// is never null here.
					invalidParent = parent;
					ProblemLocation location = new ProblemLocation(i.ItemFile);
					yield return new Problem(this, location, string.Format(Message, i.SitecoreItemPath, invalidParent.SitecoreItemPath));
				}
				
			}
		}

		private void HasAllChildrenWithAll(SitecoreItem root, SitecoreItem i, List<Problem> problems)
		{
			foreach (var child in i.Children.Values)
			{
				// Unsorted children get TDSA007_Message2; valid children with any weaker sync
				// option get Message3, which names that option.
				if (!validInclusions.Contains(child))
				{
					string message = string.Format(ValidatorResources.TDSA007_Message2, child.SitecoreItemPath, root.SitecoreItemPath);
					ProblemLocation location = new ProblemLocation(child.ItemFile);
					problems.Add(new Problem(this, location, message));
					excludedButAncestorIsSyncAll.Add(child);
				}
				else if (child.ChildItemSynchronization != ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
				{
					string message = string.Format(ValidatorResources.TDSA007_Message3, child.SitecoreItemPath, child.ChildItemSynchronization, root.SitecoreItemPath);
					ProblemLocation location = new ProblemLocation(child.ItemFile);
					problems.Add(new Problem(this, location, message));
					knownSyncErrors.Add(child);
				}

				// Recursion goes past reported children, and Validate starts a walk from each
				// all-children item, so a descendant under several such ancestors is reported once
				// per ancestor.
				HasAllChildrenWithAll(root, child, problems);
			}
		}
	}
}
