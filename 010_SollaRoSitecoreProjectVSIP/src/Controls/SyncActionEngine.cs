/*
 * Carries out the per-item actions of a sync between a project of serialized Sitecore items and a
 * Sitecore database reached through a SOAP client: adding items and missing parents to the
 * project, pushing local items up, merging fields, renaming or moving nodes, and deleting on
 * either side. Each public Do method works on one ParsedItemPair, which carries the local and
 * remote item, the project, path, status and chosen action. Project edits are guarded by
 * QueryEditProjectFile and IsNodeStillValid, and the project file is marked dirty after a change.
 * In quiet mode prompts go to the output window and a default answer is taken instead of showing a
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Caching;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.Controls.Models;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
	internal class SyncActionEngine : ISitecoreItemSyncActions
	{

		/// <summary>
		/// When true, messages are written to the output window instead of shown, and questions
		/// return the default answer the caller passes.
		/// </summary>
		internal bool _quiet = false;

		public SyncActionEngine(bool quiet)
		{
			_quiet = quiet;
		}

		/// <summary>
		/// Builds any missing chain of parent nodes, then adds the item under its parent; if no
		/// parent is found or created (empty path, a parent set to NoChildSynchronization, a
		/// refused checkout) nothing is added, yet the result is still true.
		/// </summary>
		public bool DoAddToProject(TdsServiceSoapClient client, ParsedItemPair parsedItemPair)
		{
			var parentPath = parsedItemPair.SitecoreItem.Path.GetParentPath();
			var parentNode = EnsureParentPath(client, parsedItemPair.Project, parentPath);
			if (parentNode != null)
			{
				AddSitecoreItemToProject(client, parentNode, parsedItemPair.SitecoreItem.Path);
			}
			return true;
		}

		/// <summary>
		/// Same parent-chain creation as DoAddToProject, without adding the item itself.
		/// </summary>
		public void DoEnsureParentPath(TdsServiceSoapClient client, ParsedItemPair parsedItemPair)
		{
			var parentPath = parsedItemPair.SitecoreItem.Path.GetParentPath();
			EnsureParentPath(client, parsedItemPair.Project, parentPath);
		}

		/// <summary>
		/// Pushes the local serialized item to Sitecore: warns when Sitecore has a different ID at
		/// the same path, recreates missing Sitecore parents from local files, and gives up with
		/// NoAction and false if the parent still does not exist.
		/// </summary>
		public bool DoAddUpdateSitecore(TdsServiceSoapClient client, ParsedItemPair parsedItems)
		{
			var itemNode = parsedItems.Project.Cache.SitecoreCache.GetItemNode(parsedItems.ItemId);

			// warn of merging an item with a different id, but the same path
			if (parsedItems.SitecoreItem != null && parsedItems.SitecoreItem.ID != parsedItems.LocalItem.ID)
				ShowMessage(string.Format(global::SollaRo.SitecoreProject.VSIP.Resources.SyncHistorySitecoreIDChange, parsedItems.SitecorePath), MessageBoxButtons.OK, MessageBoxIcon.Warning);

			Guid parentId;
			// A parent property that does not parse as a Guid skips the recreation step, and the
			// existence check below decides alone.
			if (Guid.TryParse(parsedItems.LocalItem.Properties["parent"], out parentId))
				EnsureParentItemsInSitecore(client, parsedItems.Project, parentId);

			// Checked after the recreation attempt because EnsureParentItemsInSitecore only
			// uploads parents that are in the project cache, so the parent can still be missing.
			if (!client.ItemExists(parsedItems.Project.SitecoreDatabase, parsedItems.Project.SitecoreAccessGuid, parsedItems.LocalItem.Properties["parent"]))
			{
				ShowMessage(string.Format(global::SollaRo.SitecoreProject.VSIP.Resources.SyncHistoryMissingParent, parsedItems.SitecorePath), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				parsedItems.SyncAction = SitecoreSyncTreeNode.SyncActions.NoAction;
				return false;
			}

			// The raw text of the item's serialization file in the project folder is sent as UTF-8
			// bytes.
			var localItemText = File.ReadAllText(Path.Combine(parsedItems.Project.ProjectFolder, itemNode.ItemNode.Item.EvaluatedInclude));
			// The path and ID are registered in the known-item cache before the upload.
			parsedItems.Project.Cache.KnownItemCache.AddItemsToKnownList(new KnownItemCacheInfo() { Path = parsedItems.LocalItem.Path, ItemId = parsedItems.ItemId });

			Support.CallServiceWrapper(client, parsedItems.Project, key =>
													client.LoadItem(key, parsedItems.Project.SitecoreDatabase, parsedItems.Project.SitecoreAccessGuid, parsedItems.LocalItem.Path, Encoding.UTF8.GetBytes(localItemText))
												);

			return true;
		}

		/// <summary>
		/// Reloads both sides, lets the user pick field values in the merge dialog and applies
		/// them; a skipped merge returns false with abortSync false, and only a cancel of the whole
		/// sync sets abortSync.
		/// </summary>
		public bool DoMerge(TdsServiceSoapClient client, ParsedItemPair parsedItem, ISyncHistoryItemList syncHistoryItemList, IWin32Window ownerWindow, out bool abortSync)
		{
			abortSync = false;
			using (var dialog = new MergeItemFields())
			{
				parsedItem.ReloadLocalItem();
				parsedItem.ReloadSitecoreItem(client);

				// The full diff is shown in the dialog, while the sorted copy is passed through
				// FilterSameAndIgnoredFields and is the only set PerformMerge writes.
				var differentFields = SyncWithSitecore.CreateFieldDiffList(parsedItem, false, parsedItem.Project, client);
				var syncableFields = new SortedDictionary<string, SitecoreDiffList.SitecoreDiffField>();
				foreach (var item in differentFields)
				{
					syncableFields.Add(item.Key, item.Value);
				}
				SyncWithSitecore.FilterSameAndIgnoredFields(parsedItem.Project, syncableFields);
				var localItem = parsedItem.LocalItem;

				var result = dialog.OpenDialog(parsedItem.Project, parsedItem.ItemId, ownerWindow, syncableFields, differentFields, localItem);
				if (result == MergeItemFields.MergeResults.SkipMerge) return false;
				else if (result == MergeItemFields.MergeResults.CancelSync)
				{
					abortSync = true;
					return false;
				}
				else
				{
					return PerformMerge(client, parsedItem, syncHistoryItemList, syncableFields);
				}
			}
		}

		/// <summary>
		/// Works in three steps: write each field's LeftValue to Sitecore, call DoUpdateProject,
		/// then write each field's RightValue. Special fields and fields with an empty ID are
		/// skipped in both passes.
		/// </summary>
		private bool PerformMerge(TdsServiceSoapClient client, ParsedItemPair parsedItem, ISyncHistoryItemList syncHistoryItemList, SortedDictionary<string, SitecoreDiffList.SitecoreDiffField> differentFields)
		{
			bool result;

			try
			{
				// An exception from one field's upload is caught by the inner handler, shown with
				// the field label, and returns false at once, skipping the project update and
				// second pass. The outer handlers only see exceptions raised outside that call; an
				// AbortConnectionException there is ignored and others are reported, and both
				// carry on to DoUpdateProject.
				foreach (var field in differentFields.Values)
				{
					if (!field.Special && field.Id != Guid.Empty)
					{
						try
						{
							Support.CallServiceWrapper(client, parsedItem.Project, key =>
								client.LoadItemField(key, parsedItem.Project.SitecoreDatabase, parsedItem.Project.SitecoreAccessGuid, parsedItem.ItemId.ToString(), field.Language, field.Version, field.Id.ToString(), field.LeftValue)
							);
						}
						catch (Exception ex)
						{
							Support.ShowMessage(string.Format(global::SollaRo.SitecoreProject.VSIP.Resources.ExceptionMergingItem, ex.Message, field.Label));
							ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
							return false;
						}
					}
				}
			}
			catch (AbortConnectionException)
			{
			}
			catch (Exception ex)
			{
				Support.ShowMessage(string.Format(global::SollaRo.SitecoreProject.VSIP.Resources.ExceptionSyncWithSitecoreDetails, ex.Message, ex.GetType().Name, ex.StackTrace));
				ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
			}

			// The returned value comes from DoUpdateProject; the second pass can still override it
			// with false on a field error.
			result = DoUpdateProject(client, parsedItem, syncHistoryItemList);

			try
			{
				// Second pass, same rules as the first but writing RightValue.
				foreach (var field in differentFields.Values)
				{
					if (!field.Special && field.Id != Guid.Empty)
					{
						try
						{
							Support.CallServiceWrapper(client, parsedItem.Project, key =>
								client.LoadItemField(key, parsedItem.Project.SitecoreDatabase, parsedItem.Project.SitecoreAccessGuid, parsedItem.ItemId.ToString(), field.Language, field.Version, field.Id.ToString(), field.RightValue)
							);
						}
						catch (Exception ex)
						{
							Support.ShowMessage(string.Format(global::SollaRo.SitecoreProject.VSIP.Resources.ExceptionMergingItem, ex.Message, field.Label));
							ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
							return false;
						}
					}
				}
			}
			catch (AbortConnectionException)
			{
			}
			catch (Exception ex)
			{
				Support.ShowMessage(string.Format(global::SollaRo.SitecoreProject.VSIP.Resources.ExceptionSyncWithSitecoreDetails, ex.Message, ex.GetType().Name, ex.StackTrace));
				ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
			}
			return result;
		}

		/// <summary>
		/// Returns false when the item has no project node. For Renamed, Moved or MoveRename it
		/// checks out the project file, renames the node and its file, and refreshes the subtree;
		/// for any other status it only refreshes the node's Sitecore info. A refused checkout
		/// throws.
		/// </summary>
		public bool DoUpdateProject(TdsServiceSoapClient client, ParsedItemPair parsedItems, ISyncHistoryItemList syncHistoryItemList)
		{
			var itemNode = parsedItems.Project.Cache.SitecoreCache.GetItemNode(parsedItems.ItemId);
			if (itemNode != null)
			{
				if (parsedItems.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Renamed ||
					parsedItems.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved ||
					parsedItems.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MoveRename)
				{
					if (parsedItems.Project.QueryEditProjectFile())
					{
						// Throws SitecoreSyncAbortedException if the node has been disposed, so a
						// stale node is never edited.
						IsNodeStillValid(itemNode);
						var parentSitecorePath = parsedItems.SitecorePath.GetParentPath();
						var parentItemNode = parsedItems.Project.Cache.SitecoreCache.GetItemNode(parentSitecorePath);
						// Without a parent node the item cannot be placed: OK removes it from the
						// project, Cancel leaves it and returns false. In quiet mode ShowMessage
						// returns OK, so the item is removed.
						if (parentItemNode == null)
						{
							if (ShowMessage(string.Format(global::SollaRo.SitecoreProject.VSIP.Resources.SyncUsingHistoryRenameWithoutParent, parentSitecorePath, itemNode.SitecorePath), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
								return DoRemoveFromProject(client, parsedItems, syncHistoryItemList);
							return false;
						}

						// Children whose cached IDs no longer exist in Sitecore are collected
						// first, so the walks below do not recurse into them.
						var deletedNodes = new HashSet<SitecoreItemNode>();
						FindDeletedSitecoreNodes(client, itemNode, deletedNodes);
						UpdateAllNodesUnderItem(itemNode, parsedItems.SitecorePath.MakeSitecorePath(), deletedNodes);

						// Any project node already sitting at the new path is removed so the
						// rename does not collide with it.
						DeleteExistingRenameTarget(parsedItems.Project, parsedItems.SitecorePath);

						// Unaliased items and plain moves get a file name built from the new path
						// and lose any alias; a renamed aliased item keeps its alias with the name
						// updated.
						if (string.IsNullOrEmpty(itemNode.Alias) ||
							parsedItems.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved
							)
						{
							var newFilename = parsedItems.Project.MakeAliasedProjectItemPath(parsedItems.SitecorePath);
							itemNode.SetEditLabel(parsedItems.SitecoreItem.Name + parsedItems.Project.GetSerializationFileExtension(), newFilename);
							itemNode = parsedItems.Project.Cache.SitecoreCache.GetItemNode(parsedItems.ItemId);	// rename might have changed guid
							if (!string.IsNullOrEmpty(itemNode.Alias)) itemNode.Alias = null;
						}
						else
						{
							itemNode.UpdatedAliasedName(parsedItems.SitecoreItem.Name);
						}
					
						itemNode.RefreshSitecoreInfo();
						// False means a refresh below hit a service fault, so the user is told to
						// resync.
						if (!RefreshAllNodesUnderItem(itemNode, parsedItems.SitecoreItem.Path.MakeSitecorePath(), deletedNodes))
							ShowMessage(string.Format(global::SollaRo.SitecoreProject.VSIP.Resources.SyncResyncAfterRename, parsedItems.SitecoreItem.Path), MessageBoxButtons.OK, MessageBoxIcon.Warning);

						itemNode.FlagCodeGenerationChange(Actions.Update);
						parsedItems.Project.SetProjectFileDirty(true);
					}
					else
					{
						throw new Exception(global::SollaRo.SitecoreProject.VSIP.Resources.ExceptionCheckingOutProject);
					}
				}
				else
				{
					itemNode.RefreshSitecoreInfo();
				}
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Removes the item's node after checkout. A node with children needs Yes (the default in
		/// quiet mode), and then every other sync-history entry under this item's path is dropped
		/// from the list and the known-item cache. Returns true when the node is already gone,
		/// false when the user declines, and throws when checkout is refused.
		/// </summary>
		public bool DoRemoveFromProject(TdsServiceSoapClient client, ParsedItemPair parsedItems, ISyncHistoryItemList syncHistoryItemList)
		{
			if (parsedItems.Project.QueryEditProjectFile())
			{
				var itemNode = parsedItems.Project.Cache.SitecoreCache.GetItemNode(parsedItems.ItemId);

				// node might have already been purged in a Remove prior to this
				if (itemNode == null) return true;
				IsNodeStillValid(itemNode);

				if (itemNode.FirstChild != null)
				{
					if (ShowQuestionMessage(string.Format(global::SollaRo.SitecoreProject.VSIP.Resources.WarningRemoveChildren, itemNode.ItemNode.Item.EvaluatedInclude), MessageBoxButtons.YesNo, DialogResult.Yes, 10002) == DialogResult.Yes)
					{
						itemNode.Remove(true);
						var purgedItems = new List<ListViewItem>();
						foreach (var siblingItem in syncHistoryItemList.GetSyncHistoryItems())
						{
							var siblingParsedItems = (ParsedItemPair)siblingItem.Tag;
							// The appended slash stops a sibling such as /a/bc from matching a
							// removal of /a/b; the comparison ignores case.
							if (!ReferenceEquals(siblingParsedItems, parsedItems) && siblingParsedItems.SitecorePath.StartsWith(parsedItems.SitecorePath.TrimEnd('/') + "/", StringComparison.InvariantCultureIgnoreCase))
							{
								purgedItems.Add(siblingItem);
								parsedItems.Project.Cache.KnownItemCache.RemoveItemFromKnownCache(siblingParsedItems.ItemId);
								syncHistoryItemList.RemoveParsedItem(siblingParsedItems.ItemId, siblingParsedItems.Project.ProjectIDGuid);
							}
						}
						// Entries are collected first and removed only after the loop has
						// finished.
						purgedItems.ForEach(i => syncHistoryItemList.RemoveSyncHistoryItem(i));
					}
					else return false;
				}
				else
				{
					itemNode.Remove(true);
				}
				
				Support.ProcessEvents();
				parsedItems.Project.SetProjectFileDirty(true);
				parsedItems.Project.Cache.KnownItemCache.RemoveItemFromKnownCache(parsedItems.ItemId);
			}
			else
			{
				throw new Exception(global::SollaRo.SitecoreProject.VSIP.Resources.ExceptionCheckingOutProject);
			}
			return true;
		}

		/// <summary>
		/// Deletes the item in Sitecore. A Broken item is deleted by path with Delete and nothing
		/// else. Otherwise an item with children needs Yes first, declining returns false, and
		/// after a delete the known-item cache entry is dropped.
		/// </summary>
		public bool DoRemoveFromSitecore(TdsServiceSoapClient client, ParsedItemPair parsedItems)
		{
			if (parsedItems.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken)
			{
				Support.CallServiceWrapper(client, parsedItems.Project, key =>
					client.DeleteItem(key, parsedItems.Project.SitecoreDatabase, parsedItems.Project.SitecoreAccessGuid, parsedItems.SitecorePath, DeleteActions.Delete)
				);
				return true;
			}

			var action = DeleteActions.SitecoreRecycle;
			// Only the exact string "Delete" switches to a hard delete; any other value keeps
			// SitecoreRecycle.
			if (parsedItems.Project.RecursiveDeployAction == "Delete") action = DeleteActions.Delete;
			if (client.HasChildren(parsedItems.Project.SitecoreDatabase, parsedItems.Project.SitecoreAccessGuid, parsedItems.ItemId.ToString()))
			{
				if (ShowQuestionMessage(string.Format(global::SollaRo.SitecoreProject.VSIP.Resources.WarningRemoveChildren, parsedItems.SitecorePath), MessageBoxButtons.YesNo, DialogResult.Yes, 10002) == DialogResult.Yes)
				{
					Support.CallServiceWrapper(client, parsedItems.Project, key => 
						client.DeleteItem(key, parsedItems.Project.SitecoreDatabase, parsedItems.Project.SitecoreAccessGuid, parsedItems.SitecorePath, action)
					);
					parsedItems.Project.Cache.KnownItemCache.RemoveItemFromKnownCache(parsedItems.ItemId);
					return true;
				}
				else return false;
			}
			else
			{
				Support.CallServiceWrapper(client, parsedItems.Project, key => 
					client.DeleteItem(key, parsedItems.Project.SitecoreDatabase, parsedItems.Project.SitecoreAccessGuid, parsedItems.SitecorePath, action)
				);
			}
			parsedItems.Project.Cache.KnownItemCache.RemoveItemFromKnownCache(parsedItems.ItemId);

			return true;
		}

		/// <summary>
		/// Walks the whole subtree depth first with one ItemExists call per node, adding each node
		/// whose cached ID is missing in Sitecore; it still recurses into missing nodes, so their
		/// descendants are checked too.
		/// </summary>
		private void FindDeletedSitecoreNodes(TdsServiceSoapClient client, SitecoreItemNode parentItemNode, HashSet<SitecoreItemNode> deletedNodes)
		{
			var parentProject = (SitecoreProjectNode)(parentItemNode.ProjectMgr);
			foreach (SitecoreItemNode itemNode in parentItemNode.GetChildNodes())
			{
				var cacheEntry = parentProject.Cache.SitecoreCache.GetCacheEntry(itemNode);
				if (!client.ItemExists(parentProject.SitecoreDatabase, parentProject.SitecoreAccessGuid, cacheEntry.Id.ToString())) deletedNodes.Add(itemNode);
				FindDeletedSitecoreNodes(client, itemNode, deletedNodes);
			}
		}

		/// <summary>
		/// Looks up a project node at the file path the given Sitecore path maps to and removes it
		/// if one exists.
		/// </summary>
		private void DeleteExistingRenameTarget(SitecoreProjectNode project, string path)
		{
			var existingItem = project.FindChild(Path.Combine(project.ProjectFolder, Support.MakeProjectItemPath(path, project.GetSerializationFileExtension()))) as SitecoreItemNode;
			if (existingItem != null) existingItem.Remove(true);
		}

		/// <summary>
		/// Recurses into each child not in deletedNodes, building its path from the parent path
		/// plus its current Sitecore name or caption, e.g. /sitecore/content/New and Home give
		/// /sitecore/content/New/Home, and calls QueryEditFiles on each visited node, deepest first
		/// and the top item last.
		/// </summary>
		private void UpdateAllNodesUnderItem(SitecoreItemNode parent, string parentPath, HashSet<SitecoreItemNode> deletedNodes)
		{
			for (SitecoreItemNode itemNode = parent.FirstChild as SitecoreItemNode; itemNode != null; itemNode = itemNode.NextSibling as SitecoreItemNode)
			{
				if (!deletedNodes.Contains(itemNode))
				{
					var newItemNode = parentPath + "/" + (itemNode.CurrentSitecoreItemName ?? itemNode.Caption);
					UpdateAllNodesUnderItem(itemNode, newItemNode, deletedNodes);
				}
			}
			parent.QueryEditFiles();
		}

		/// <summary>
		/// Refreshes children bottom-up, recursing only into nodes not in deletedNodes but
		/// refreshing every direct child regardless; a FaultException clears the connector version
		/// cache and makes the result false without stopping the walk.
		/// </summary>
		private bool RefreshAllNodesUnderItem(SitecoreItemNode parent, string parentPath, HashSet<SitecoreItemNode> deletedNodes)
		{
			var success = true;
			for (var itemNode = parent.FirstChild as SitecoreItemNode; itemNode != null; itemNode = itemNode.NextSibling as SitecoreItemNode)
			{
				if (!deletedNodes.Contains(itemNode))
				{
					var newItemNode = parentPath + "/" + (itemNode.CurrentSitecoreItemName ?? itemNode.Caption);
					success &= RefreshAllNodesUnderItem(itemNode, newItemNode, deletedNodes);
				}
				try
				{
					itemNode.RefreshSitecoreInfo();
				}
				catch (System.ServiceModel.FaultException)
				{
					Support.ClearConnectorVersionCache();
					success = false;
				}
			}
			return success;
		}

		/// <summary>
		/// An item is eligible if the project already has it by ID or by path; otherwise the
		/// nearest ancestor in the project decides: NoChildSynchronization rejects,
		/// KeepDirectDescendantsSynchronized accepts only a direct child, any other option accepts.
		/// No ancestor up to /sitecore means not eligible.
		/// </summary>
		public bool IsItemEligibleForSync(SitecoreProjectNode project, Guid itemId, string itemPath)
		{
			var itemNode = project.Cache.SitecoreCache.GetItemNode(itemId);
			if (itemNode != null) return true;
			itemNode = project.Cache.SitecoreCache.GetItemNode(itemPath);
			if (itemNode != null) return true;

			// see if there's something we're following
			var itemPathSearch = itemPath;
			var lastItem = true;
			// Example: for /sitecore/content/a/b with a node only at /sitecore/content, the first
			// step tries /sitecore/content/a with lastItem true, the second finds
			// /sitecore/content with lastItem false, so a direct-descendants setting rejects b.
			while (itemPathSearch != "/sitecore" && itemPathSearch.IndexOf("/") != -1)
			{
				itemPathSearch = itemPathSearch.Substring(0, itemPathSearch.LastIndexOf("/"));
				itemNode = project.Cache.SitecoreCache.GetItemNode(itemPathSearch);
				if (itemNode != null)
				{
					if (itemNode.ChildItemSynchronization == ChildItemSynchronizationOptions.NoChildSynchronization) return false;
					if (itemNode.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized) return lastItem;
					return true;
				}
				lastItem = false;
			}
			return false;
		}

		/// <summary>
		/// Quiet mode logs the message and the chosen default instead of asking; otherwise
		/// defaultAnswer is unused and the dialog result is returned.
		/// </summary>
		private DialogResult ShowQuestionMessage(string message, MessageBoxButtons buttons, DialogResult defaultAnswer, int errorCode)
		{
			if (_quiet)
			{
				ExtensibilitySupport.WriteMessageToOutputWindow(message);
				ExtensibilitySupport.WriteMessageToOutputWindow("Choosing '{0}'", defaultAnswer);
				return defaultAnswer;
			}

			return Support.ShowQuestionMessage(message, buttons, errorCode);
		}

		/// <summary>
		/// Quiet mode logs the message and always reports OK, so OK/Cancel prompts proceed as if
		/// accepted.
		/// </summary>
		private DialogResult ShowMessage(string message, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			if (_quiet)
			{
				ExtensibilitySupport.WriteMessageToOutputWindow(message);
				return DialogResult.OK;
			}

			return Support.ShowMessage(message, buttons, icon);
		}

		/// <summary>
		/// Returns the project node for path, creating missing ancestors recursively from the top
		/// down; returns null for an empty path, when no ancestor can be found or added, or when
		/// the existing node is set to NoChildSynchronization.
		/// </summary>
		private SitecoreItemNode EnsureParentPath(TdsServiceSoapClient client, SitecoreProjectNode project, string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			var parentItemNode = project.Cache.SitecoreCache.GetItemNode(path);
			if (parentItemNode == null)
			{
				var grandparentItemNode = EnsureParentPath(client, project, path.GetParentPath());
				if (grandparentItemNode != null) return AddSitecoreItemToProject(client, grandparentItemNode, path);
				else return null;
			}
			if (parentItemNode.ChildItemSynchronization == ChildItemSynchronizationOptions.NoChildSynchronization) return null;
			return parentItemNode;
		}

		/// <summary>
		/// Adds, or refreshes if already present, the project node for the last segment of path
		/// under parentItemNode, creating its folder as needed; returns null when checkout of the
		/// project file is refused.
		/// </summary>
		private SitecoreItemNode AddSitecoreItemToProject(TdsServiceSoapClient client, SitecoreItemNode parentItemNode, string path)
		{
			var project = (SitecoreProjectNode)(parentItemNode.ProjectMgr);
			if (project.QueryEditProjectFile())
			{
				IsNodeStillValid(parentItemNode);
				// The name is the text after the last slash, so /sitecore/content/Home gives Home;
				// with no slash LastIndexOf is -1 and the whole path is used.
				var itemName = path.Substring(path.LastIndexOf("/") + 1);
				var itemRelativePath = parentItemNode.BuildProjectPath(itemName);
				var itemAbsolutePath = Path.Combine(project.ProjectFolder, itemRelativePath);
				var itemPath = Path.GetDirectoryName(itemAbsolutePath);
				if (!Directory.Exists(itemPath))
				{
					Directory.CreateDirectory(itemPath);
					Support.ProcessEvents();
				}
				if (File.Exists(itemAbsolutePath))
				{
					// Setting Normal clears attributes such as read-only on an existing file at
					// that location.
					File.SetAttributes(itemAbsolutePath, FileAttributes.Normal);
				}
				var itemNode = project.FindChild(itemAbsolutePath) as SitecoreItemNode;
				if (itemNode == null)
				{
					itemNode = project.CreateSitecoreItemNode(itemRelativePath, "", parentItemNode);
					Support.ProcessEvents();
				}
				else
				{
					itemNode.RefreshSitecoreInfo();
				}
				// The child inherits KeepAllChildrenSynchronized, deployment and exclusion
				// settings from its parent, except that a NeverDeploy parent gives the child
				// DeployOnce.
				if (parentItemNode.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
					itemNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
				if (parentItemNode.ItemDeployment == ItemDeploymentOptions.NeverDeploy)
					itemNode.ItemDeployment = ItemDeploymentOptions.DeployOnce;
				else
					itemNode.ItemDeployment = parentItemNode.ItemDeployment;
				itemNode.ExcludeItemFrom = parentItemNode.ExcludeItemFrom;
				project.SetProjectFileDirty(true);
				return itemNode;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Throws SitecoreSyncAbortedException with the project-changed message when the node has
		/// been disposed; a null node passes.
		/// </summary>
		private void IsNodeStillValid(SitecoreItemNode itemNode)
		{
			if (itemNode != null && itemNode.IsDisposed) throw new SitecoreSyncAbortedException(global::SollaRo.SitecoreProject.VSIP.Resources.TDSProjectStateChanged);
		}

		/// <summary>
		/// Recursively uploads missing ancestors from their local files, highest first, stopping at
		/// the first one that exists in Sitecore; an ancestor not in the project cache ends the
		/// chain without an upload.
		/// </summary>
		private void EnsureParentItemsInSitecore(TdsServiceSoapClient client, SitecoreProjectNode project, Guid parentId)
		{
			if (client.ItemExists(project.SitecoreDatabase, project.SitecoreAccessGuid, parentId.ToString())) return;
			var itemNode = project.Cache.SitecoreCache.GetItemNode(parentId);
			if (itemNode != null)
			{
				var cacheItem = project.Cache.SitecoreCache.GetCacheEntry(itemNode);
				EnsureParentItemsInSitecore(client, project, cacheItem.ParentId);
				var localItemText = File.ReadAllText(Path.Combine(project.ProjectFolder, itemNode.ItemNode.Item.EvaluatedInclude));
				Support.CallServiceWrapper(client, project, key => client.LoadItem(key, project.SitecoreDatabase, project.SitecoreAccessGuid, cacheItem.Path, Encoding.UTF8.GetBytes(localItemText)));
			}
		}
	}
}
