/*
 * Orders the items of a Sitecore sync into a deploy list where each pending dependency comes
 * before the item that needs it, and marks which items already match the server by revision CRC.
 * AddToDeployList recurses from an item through its template, base templates, local and Sitecore
 * parent chains, then adds the item and descends into its ordinary children before its standard
 * values children. Each recursive step goes through PushStack, which records the path on a shared
 * stack and throws on a template loop or a repeating parent pattern; the caller pops the entry
 * after its call returns. BuildQuickSyncCrc fills a dictionary keyed by project GUID plus item
 * GUID from the local cache, and CheckSyncStatus reads that dictionary to fetch server CRCs per
 * database and set each item's match flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRo.SitecoreProject.VSIP;
using System.Xml.Linq;
using SollaRo.SitecoreProject.VSIP.Caching;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Controls;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
	static class SitecoreDeployManager
	{
		/// <summary>
		/// One frame of the recursion path kept by AddToDeployList: the item reached, its path, and
		/// the relation through which it was reached.
		/// </summary>
		internal class DeployListStackEntry
		{
			public string SitecorePath { get; set; }
			public Guid Id { get; set; }
			public DeployListStackEntryType EntryType { get; set; }

			/// <summary>
			/// Equality ignores SitecorePath, so two entries for the same item ID reached by the
			/// same kind of relation compare equal; both operands are dereferenced, so neither may
			/// be null. The rename check in PushStack relies on this operator.
			/// </summary>
			public static bool operator ==(DeployListStackEntry x, DeployListStackEntry y)
			{
				return (x.Id == y.Id) && (x.EntryType == y.EntryType);
			}

			public static bool operator !=(DeployListStackEntry x, DeployListStackEntry y)
			{
				return !(x == y);
			}

			/// <summary>
			/// Combines the same two fields the equality operator compares, hashing the entry
			/// passed in rather than this instance.
			/// </summary>
			public int GetHashCode(DeployListStackEntry obj)
			{
				return obj.EntryType.GetHashCode() ^ obj.Id.GetHashCode();
			}
		}

		/// <summary>
		/// Records which relation led to an entry; PushStack checks template and base template
		/// entries for loops and parent entries for repeating patterns, and the parent kinds also
		/// bound how far the loop scan looks down the stack.
		/// </summary>
		internal enum DeployListStackEntryType
		{
			SitecoreParent = 0,
			LocalParent = 1,
			Child = 2,
			StandardValues = 3,
			BaseTemplate = 4,
			Template = 5,
			Top = 6
		}

		/// <summary>
		/// Property key holding the template ID, field holding '|'-separated base template IDs, and
		/// the standard values name suffix, which is lowercase because it is compared with lowered
		/// node text.
		/// </summary>
		internal const string TEMPLATE = "template";
		internal const string BASE_TEMPLATE = "__Base template";
		internal const string STANDARD_VALUES = "__standard values";
		internal const string PARENT = "parent";

		/// <summary>
		/// Lowercase because item paths are lowered before being compared with these roots.
		/// </summary>
		internal const string SYSTEM_TEMPLATE_PATH = "/sitecore/templates/system/templates";
		internal const string SYSTEM_MAINSECTION_PATH = "/sitecore/templates/system/main section";

		/// <summary>
		/// Appends deployItem to deployOrder after everything it depends on that is still in
		/// syncNodesBySitecoreId, then its children. The dictionary doubles as the set of unplaced
		/// items: an item is removed once added, and each recursive step checks the key first, so a
		/// placed item is not entered again. Example: a template T whose parent folder F is pending
		/// places F before T, and T's ordinary children before its standard values child.
		/// </summary>
		public static void AddToDeployList(List<IDeployItem> deployOrder, Dictionary<Guid, IDeployItem> syncNodesBySitecoreId, IDeployItem deployItem, Stack<DeployListStackEntry> stack)
		{
			// Add any template siblings to the deploy list            
			bool useTemplate = true;
			// Items under the system template roots are still added with their children, but their
			// template, base templates and parents are not followed.
			if (deployItem.SitecorePath.ToLower().StartsWith(SYSTEM_TEMPLATE_PATH)
				|| deployItem.SitecorePath.ToLower().StartsWith(SYSTEM_MAINSECTION_PATH))
			{
				useTemplate = false;
			}

			if ((deployItem.SafeItem.Properties.ContainsKey(TEMPLATE)) && (useTemplate))
			{
				Guid templateId;
				// A template value that is not a GUID aborts the whole ordering with a
				// FormatException naming the item path and the bad value.
				if (!Guid.TryParse(deployItem.SafeItem.Properties[TEMPLATE], out templateId))
				{
					throw new FormatException(string.Format(Resources.SyncErrorTemplateGuidFormat, deployItem.SafeItem.Path, deployItem.SafeItem.Properties[TEMPLATE]));
				}

				// Add the template, if it's in the list
				if (syncNodesBySitecoreId.ContainsKey(templateId))
				{
					// Each recursive step is bracketed by PushStack and Pop so the stack mirrors
					// the current path; PushStack throws before pushing, so a failed check leaves
					// the stack unchanged.
					PushStack(stack, syncNodesBySitecoreId[templateId], DeployListStackEntryType.Template);
					AddToDeployList(deployOrder, syncNodesBySitecoreId, syncNodesBySitecoreId[templateId], stack);
					stack.Pop();
				}
			}

			// Add any base templates if their in the list
			if ((!string.IsNullOrEmpty(deployItem.SafeItem.Fields[BASE_TEMPLATE])) && (useTemplate))
			{
				// Each '|'-separated piece must parse as a GUID or the ordering aborts; IDs not
				// pending in the dictionary are skipped.
				foreach (string templateText in deployItem.SafeItem.Fields[BASE_TEMPLATE].Split('|'))
				{
					Guid baseTemplateId;
					if (!Guid.TryParse(templateText, out baseTemplateId))
					{
						throw new FormatException(string.Format(Resources.SyncErrorBaseTemplateGuidFormat, deployItem.SafeItem.Path, templateText));
					}

					// An item listing itself as its own base template is reported in a message box
					// and the output window instead of being followed.
					if (deployItem.SafeItem.ID != baseTemplateId)
					{
						if (syncNodesBySitecoreId.ContainsKey(baseTemplateId))
						{
							PushStack(stack, syncNodesBySitecoreId[baseTemplateId], DeployListStackEntryType.BaseTemplate);
							AddToDeployList(deployOrder, syncNodesBySitecoreId, syncNodesBySitecoreId[baseTemplateId], stack);
							stack.Pop();
						}
					}
					else
					{
						// Warn user of bad base template recursion (common occurance)
						var message = string.Format(Resources.WarningBaseTemplateRecursion, deployItem.SafeItem.Path);
						Support.ShowWarningMessage(message, MessageBoxButtons.OK, 10009);
						ExtensibilitySupport.WriteMessageToOutputWindow(message);
					}
				}
			}

			// Add any local and sitecore parents to this item (it has to be deployed first)
			if ((deployItem.LocalItem != null)
				&& (deployItem.LocalItem.Properties[PARENT] != null)
				&& (useTemplate))
			{
				Guid parentId;
				// A parent value that is not a valid GUID becomes Guid.Empty, which skips the
				// parent walk instead of aborting.
				try
				{
					parentId = new Guid(deployItem.LocalItem.Properties[PARENT]);
				}
				catch (Exception)
				{
					parentId = Guid.Empty;
				}

				// Walks up the local parent chain while each parent is still pending. Once the
				// recursive call has added a parent and removed its key, the check below ends the
				// walk, leaving higher ancestors to that call's own parent walk.
				while (parentId != Guid.Empty)
				{
					if (!syncNodesBySitecoreId.ContainsKey(parentId))
						break;

					PushStack(stack, syncNodesBySitecoreId[parentId], DeployListStackEntryType.LocalParent);
					AddToDeployList(deployOrder, syncNodesBySitecoreId, syncNodesBySitecoreId[parentId], stack);
					stack.Pop();

					if (
						(!syncNodesBySitecoreId.ContainsKey(parentId)) ||
						(syncNodesBySitecoreId[parentId].LocalItem == null) ||
						(syncNodesBySitecoreId[parentId].LocalItem.Properties[PARENT] == null)
						)
						break;

					parentId = new Guid(syncNodesBySitecoreId[parentId].LocalItem.Properties[PARENT]);
				}

			}
			// Same walk over the server-side parent chain, pushed as SitecoreParent so the repeat
			// check in PushStack covers it too.
			if ((deployItem.SitecoreItem != null)
				&& (deployItem.SitecoreItem.Properties[PARENT] != null)
				 && (useTemplate))
			{
				Guid parentId;
				try
				{
					parentId = new Guid(deployItem.SitecoreItem.Properties[PARENT]);
				}
				catch (Exception)
				{
					parentId = Guid.Empty;
				}

				while (parentId != Guid.Empty)
				{
					if (!syncNodesBySitecoreId.ContainsKey(parentId))
						break;

					PushStack(stack, syncNodesBySitecoreId[parentId], DeployListStackEntryType.SitecoreParent);
					AddToDeployList(deployOrder, syncNodesBySitecoreId, syncNodesBySitecoreId[parentId], stack);
					stack.Pop();

					if (
						(!syncNodesBySitecoreId.ContainsKey(parentId)) ||
						(syncNodesBySitecoreId[parentId].SitecoreItem == null) ||
						(syncNodesBySitecoreId[parentId].SitecoreItem.Properties[PARENT] == null)
						)
						break;

					parentId = new Guid(syncNodesBySitecoreId[parentId].SitecoreItem.Properties[PARENT]);
				}
			}

			// Don't add duplicates
			if (deployOrder.Contains(deployItem))
				return;

			// Add the item to the deploy list
			deployOrder.Add(deployItem);

			// Remove the item from the dictionary          
			if (syncNodesBySitecoreId.ContainsKey(deployItem.SafeItem.ID))
			{
				// Without this removal, the ContainsKey checks in later recursion would let a
				// child or dependant re-enter this item.
				syncNodesBySitecoreId.Remove(deployItem.SafeItem.ID);
			}

			// Sort child nodes (parents first)
			foreach (IDeployItem childNode in deployItem.Children)
			{
				// Ordinary children go first. A child is skipped if broken, if its name ends in
				// the standard values suffix, if it has no SafeItem, or if neither its local nor
				// its Sitecore ID is still pending, so placed children are not revisited.
				if ((
						(childNode.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken) ||
						(childNode.Text.ToLower().EndsWith(STANDARD_VALUES)) ||
						(childNode.SafeItem == null)
					) ||
						(

							((childNode.LocalItem == null) || (!syncNodesBySitecoreId.ContainsKey(childNode.LocalItem.ID)))
								&&
							((childNode.SitecoreItem == null) || (!syncNodesBySitecoreId.ContainsKey(childNode.SitecoreItem.ID)))
						)
					)
					continue;

				PushStack(stack, syncNodesBySitecoreId[childNode.SafeItem.ID], DeployListStackEntryType.Child);
				AddToDeployList(deployOrder, syncNodesBySitecoreId, syncNodesBySitecoreId[childNode.SafeItem.ID], stack);
				stack.Pop();
			}

			// Sort standard values (parents first) 
			foreach (IDeployItem childNode in deployItem.Children)
			{
				// A second pass over the same children takes only standard values children,
				// placing each after all its ordinary siblings and their subtrees.
				if (
						(
							(childNode.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken) ||
							(!childNode.Text.ToLower().EndsWith(STANDARD_VALUES)) ||
							(childNode.SafeItem == null)
						) ||
						(
							((childNode.LocalItem == null) || (!syncNodesBySitecoreId.ContainsKey(childNode.LocalItem.ID)))
								&&
							((childNode.SitecoreItem == null) || (!syncNodesBySitecoreId.ContainsKey(childNode.SitecoreItem.ID)))
						)
					)
					continue;

				PushStack(stack, syncNodesBySitecoreId[childNode.SafeItem.ID], DeployListStackEntryType.StandardValues);
				AddToDeployList(deployOrder, syncNodesBySitecoreId, syncNodesBySitecoreId[childNode.SafeItem.ID], stack);
				stack.Pop();
			}

		}

		/// <summary>
		/// Builds the entry for node and validates it against the current path before pushing;
		/// callers pop after their recursive call, so stack depth equals recursion depth.
		/// </summary>
		public static void PushStack(Stack<DeployListStackEntry> stack, IDeployItem node, DeployListStackEntryType type)
		{
			DeployListStackEntry toPush = new DeployListStackEntry { Id = node.SafeItem.ID, SitecorePath = node.SitecorePath, EntryType = type };

			if (type == DeployListStackEntryType.BaseTemplate || type == DeployListStackEntryType.Template)
			{
				// Stack enumeration starts at the top, so the scan looks back from the newest
				// entry and stops at the first parent entry; a match on both ID and path means the
				// template chain has reached an item already on the path.
				foreach (DeployListStackEntry entry in stack)
				{
					//If we reach the children of a template before reaching a match, stop checking because a match will not occur between the relationship of a base template or template with these entries
					if (entry.EntryType == DeployListStackEntryType.LocalParent) break;
					if (entry.EntryType == DeployListStackEntryType.SitecoreParent) break;

					if ((entry.Id == toPush.Id) && (entry.SitecorePath == toPush.SitecorePath))
					{
						ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorDependancyLoopFound);
						// Reverse lists the backtrace from the outermost entry to the newest,
						// followed by the entry that closed the loop.
						foreach (DeployListStackEntry backtraceEntry in stack.Reverse())
						{
							ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorDependancyItem, backtraceEntry.SitecorePath, backtraceEntry.Id, backtraceEntry.EntryType);
						}
						ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorDependancyItem, toPush.SitecorePath, toPush.Id, toPush.EntryType);

						throw new SitecoreSyncException(Resources.ErrorSyncAbortDueToDependancyLoop);
					}
				}
			}

			if (type == DeployListStackEntryType.LocalParent || type == DeployListStackEntryType.SitecoreParent)
			{
				//The only way for the item to be renamed is through the LocalParent field, therefore we only have to check renames if the item being pushed is a SitecoreItemSyncNode
				if (stack.Count >= 8)//Minimum number of nodes that could have been iterated through in this fashion is 8
				{
					int maxLength = stack.Count / 4;

					// ToArray puts the top of the stack at index 0, so the array runs from newest
					// to oldest.
					DeployListStackEntry[] reverseHaystack = stack.ToArray();

					var needleToTest = new DeployListStackEntry[maxLength - 1];

					// For block length i, needleToTest holds the top i entries; since i < Count /
					// 4, the index 3i + j stays below Count.
					for (int i = 1; i < maxLength; i++)
					{
						needleToTest[i - 1] = reverseHaystack[i - 1];
						// j runs to i inclusive; reaching j == i means all i positions matched in
						// the three following blocks, so the sync aborts, while any mismatch
						// breaks out to try the next, longer block.
						for (int j = 0; j != (i + 1); j++)
						{
							if (j == i)
							{
								ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorRenameTooComplex);
								foreach (var item in needleToTest)
								{
									ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorRenameItem, item.SitecorePath, item.Id);
								}
								throw new SitecoreSyncException(Resources.ExceptionRenameTooComplex);
							}
							// Uses the entry equality operator, so SitecorePath is not compared
							// here.
							if (((reverseHaystack[i + j] != needleToTest[j])
								 || (reverseHaystack[i * 2 + j] != needleToTest[j])
								 || (reverseHaystack[i * 3 + j] != needleToTest[j])))
							{
								break;
							}
						}
					}

				}
			}

			// The entry is pushed only after both checks pass.
			stack.Push(toPush);
		}

		/// <summary>
		/// Pairs a deploy item with the ID and revision CRC from the local Sitecore cache, for
		/// comparison with the server's CRC.
		/// </summary>
		internal class QuickCheckListItem
		{
			public IDeployItem DeployItem { get; set; }
			public uint RevisionCrc { get; set; }
			public Guid ItemId { get; set; }
		}

		public static void CheckSyncStatus(IEnumerable<SitecoreProjectNode> projects, Dictionary<string, QuickCheckListItem> quickSyncCrcList, TdsServiceSoapClient client)
		{
			// Grouping by lowered database name makes names differing only in case share one
			// service call; the first project of each group supplies the connection and access
			// GUID.
			foreach (var projectByDatabase in
				projects.GroupBy(p => p.SitecoreDatabase.ToLower()).Select(databaseGroup => new { DatabaseName = databaseGroup.Key, Project = databaseGroup.First() }))
			{
				var itemCrcList =
					 Support.CallServiceWrapper(client, projectByDatabase.Project,
					  	 key =>
					 		{
					 			// Holds the distinct item IDs across all projects on this
					 			// database, so an item shared by projects is requested once.
					 			var idArray = new ArrayOfGuid();
					 			idArray.AddRange(
					 				quickSyncCrcList.Values.Where(i => i.DeployItem.Project.SitecoreDatabase.ToLower() == projectByDatabase.DatabaseName).Select(
					 					i => i.ItemId).Distinct());

					 			return client.GetItemCrcList(key, projectByDatabase.Project.SitecoreAccessGuid, projectByDatabase.DatabaseName, idArray);
					 		});

				// Every project on the database is matched against the same reply, using the
				// project GUID string followed by the item GUID string, the key form
				// BuildQuickSyncCrc uses; returned items with no entry for a project are skipped.
				foreach (var project in projects.Where(p => p.SitecoreDatabase.ToLower() == projectByDatabase.DatabaseName))
				{
					foreach (var item in itemCrcList)
					{
						QuickCheckListItem checkItem;
						if (!quickSyncCrcList.TryGetValue(project.ProjectIDGuid.ToString() + item.ItemId.ToString(), out checkItem)) continue;
						// Items the server does not return keep whatever QuickCheckCrcMatch they
						// had.
						checkItem.DeployItem.QuickCheckCrcMatch = item.RevisionCrc == checkItem.RevisionCrc;
					}
				}

			}

		}

		/// <summary>
		/// Goes through the target and gathers a list of items to compare their CRCs
		/// using GetItemCrcList which compares the actual item content between the items,
		/// which can tell us if an item is equal or not and avoid additional work to update.
		/// </summary>
		/// <param name="_currentNodesToSync">source and target nodes to process</param>
		/// <param name="quickSyncCrcList">results of quick crc check</param>
		public static void BuildQuickSyncCrc(IEnumerable<IDeployItem> _currentNodesToSync, Dictionary<string, QuickCheckListItem> quickSyncCrcList, bool isDeployItemTree)
		{
			
			// Nodes without a SitecoreItemNode or a cache entry add nothing but are still
			// descended into when isDeployItemTree is set.
			foreach (var targetNode in _currentNodesToSync)
			{
				if (targetNode.SitecoreItemNode != null)
				{
					var entry = targetNode.Project.Cache.SitecoreCache.GetCacheEntry(targetNode.SitecoreItemNode);
					if (entry != null)
					{
						// Prefixing the project GUID lets the same item appear once per project;
						// on a duplicate key the first node seen keeps the entry.
						var id = targetNode.Project.ProjectIDGuid.ToString() + entry.Id.ToString();
						if (!quickSyncCrcList.ContainsKey(id))
							quickSyncCrcList.Add(id, new QuickCheckListItem { ItemId = entry.Id, RevisionCrc = entry.RevisionCrc, DeployItem = targetNode });
					}
				}

				// We go into the children of the source & target because the source and target
				// are the same node in that case, just get the qucik sync on the whole tree
				if (isDeployItemTree)
					BuildQuickSyncCrc(targetNode.Children.OfType<IDeployItem>(), quickSyncCrcList, isDeployItemTree);
			}
		}

	}
}
