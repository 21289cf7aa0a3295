/*
 * Carries out single sync actions between a Visual Studio project's serialized items and a
 * Sitecore server reached through the TDS service client. Each public Do method takes one
 * ParsedItemPair, which holds the local and server views of one item. Depending on the method, it
 * pushes a local file to the server, pulls server state into the project tree, merges fields
 * through a dialog, or deletes the item on one side. Recursive helpers walk up through missing
 * parents or down through child nodes. The methods that add, rename or remove project nodes first
 * call QueryEditProjectFile and check that the node was not disposed. The quiet flag set at
 * construction makes the two private message wrappers log to the output window and return a fixed
 * answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.Controls.Models;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.Controls.Dialogs;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Caching;
using SollaRo.SitecoreProject.VSIP.Collections;
using SollaRo.SitecoreProject.VSIP.Diagrammer;
using SollaRo.SitecoreProject.VSIP.Utils;
using EnvDTE80;
using @VSLangProj;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Controls.Services
  {
  /// <summary>
  /// Holds no state apart from the quiet flag, so one instance can serve a whole batch of actions;
  /// the client and project arrive with each call.
  /// </summary>
  internal class SyncActionEngine : ISitecoreItemSyncActions
    {
    #region vars
    //added so I can easily turn back on dialogs if needed to give more feedback to user.
    internal bool _quiet;

    #endregion vars

    /// <summary>
    /// quiet is fixed for the instance's lifetime; when true, ShowMessage answers OK and
    /// ShowQuestionMessage returns the caller's default answer, and both log the text.
    /// </summary>
    public SyncActionEngine(bool quiet)
      {
      _quiet = quiet;
      }

    #region Actions.DoX Methods

    /// <summary>
    /// Adds a server item to the project by first materializing its chain of ancestors as project
    /// nodes, then adding the item under the resulting parent. Returns true whether or not a parent
    /// was found; when EnsureParentPath yields null (empty parent path, an ancestor set to never
    /// synchronize children, or a declined checkout), nothing is added.
    /// </summary>
    public bool DoAddToProject(TdsServiceSoapClient client, ParsedItemPair parsedItemPair)
      {
      var parentPath = Support.GetParentPath(parsedItemPair.SitecoreItem.Path);

      var parent = EnsureParentPath(client, parsedItemPair.Project, parentPath);
      if (parent != null)
        AddSitecoreItemToProject(client, parent, parsedItemPair.SitecoreItem.Path);
      return true;
      }

    /// <summary>
    /// Runs the same ancestor walk as DoAddToProject but does not add the item itself, so only its
    /// parent chain ends up in the project.
    /// </summary>
    public void DoEnsureParentPath(TdsServiceSoapClient client, ParsedItemPair parsedItemPair)
      {
      var parentPath = Support.GetParentPath(parsedItemPair.SitecoreItem.Path);
      EnsureParentPath(client, parsedItemPair.Project, parentPath);
      }

    /// <summary>
    /// Pushes the local serialized item to the server. It warns on an ID mismatch, recreates
    /// missing server ancestors from their local files, and then uploads this item's file text as
    /// UTF-8 bytes. Returns false and resets the action to NoAction when the parent still does not
    /// exist on the server.
    /// </summary>
    public bool DoAddUpdateSitecore(TdsServiceSoapClient client, ParsedItemPair parsedItems)
      {
      // The project node is looked up by ID, and its include path locates the file read further
      // down, so the item must already be in the project cache.
      var item = parsedItems.Project.Cache.SitecoreCache.GetItemNode(parsedItems.ItemId);

      // A server item with the same path but another ID is only reported; the upload below still
      // goes ahead.
      if (parsedItems.SitecoreItem != null && parsedItems.SitecoreItem.ID != parsedItems.LocalItem.ID)
        {
        ShowMessage(string.Format(Resources.SyncHistorySitecoreIDChange, parsedItems.SitecorePath), MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
        }

      Guid parentId;
      // A parent property that is not a GUID skips the ancestor restore, and the existence check
      // below then decides.
      if (Guid.TryParse(parsedItems.LocalItem.Properties["parent"], out parentId))
        {
        EnsureParentItemsInSitecore(client, parsedItems.Project, parentId);
        }

      //Throw this check here if we arent doing the above
      if (!client.ItemExists(parsedItems.Project.SitecoreDatabase, parsedItems.Project.SitecoreAccessGuid,
                             parsedItems.LocalItem.Properties["parent"]))
        {
        ShowMessage(string.Format(Resources.SyncHistoryMissingParent, parsedItems.SitecorePath), MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
        parsedItems.SyncAction = SitecoreSyncTreeNode.SyncActions.NoAction;
        return false;
        }

      var localItemText = File.ReadAllText(Path.Combine(parsedItems.Project.ProjectFolder, item.ItemNode.Item.EvaluatedInclude));

      //This is hear to resolve VSIP-1674
      parsedItems.Project.Cache.KnownItemCache.AddItemsToKnownList(
          new KnownItemCacheInfo { Path = parsedItems.LocalItem.Path, ItemId = parsedItems.ItemId });

      // CallServiceWrapper supplies the key the LoadItem lambda needs; the path sent is the local
      // item's path, so the server item is written where the project has it.
      Utils.Support.CallServiceWrapper(client, parsedItems.Project, key =>
        client.LoadItem(key,
                        parsedItems.Project.SitecoreDatabase,
                        parsedItems.Project.SitecoreAccessGuid,
                        parsedItems.LocalItem.Path,
                        Encoding.UTF8.GetBytes(localItemText)));

      return true;
      }

    /// <summary>
    /// Opens the field merge dialog for one item and applies the result. abortSync is set only when
    /// the user aborts, which lets the caller stop the whole sync. SkipMerge returns false without
    /// changes, and any other result runs PerformMerge.
    /// </summary>
    public bool DoMerge(TdsServiceSoapClient client, ParsedItemPair parsedItem, ISyncHistoryItemList syncHistoryItemList,
                        IWin32Window ownerWindow, out bool abortSync)
      {
      abortSync = false;

      // The dialog is disposed when the using block ends, including on the early returns from the
      // switch.
      using (var d = new MergeItemFields())
        {
        //Reload the Items for Merging
        parsedItem.ReloadLocalItem();
        // Both sides are reloaded first so that the diff reflects the current disk and server
        // state, not the values seen when the sync list was built.
        parsedItem.ReloadSitecoreItem(client);

        var diffs = SyncWithSitecore.CreateFieldDiffList(parsedItem, false, parsedItem.Project,
                                                        client);

        // Copying into a SortedDictionary orders the fields by key; filtering below works on this
        // copy, while the dialog also receives the unfiltered diffs.
        var differentFields = new SortedDictionary<string, SitecoreDiffList.SitecoreDiffField>();
        foreach (var i in diffs)
          {
          differentFields.Add(i.Key, i.Value);
          }

        // differentFields is filtered in place, and this same filtered dictionary is what
        // PerformMerge later writes back.
        SyncWithSitecore.FilterSameAndIgnoredFields(parsedItem.Project, differentFields);

        var localItem = parsedItem.LocalItem;

        // The result picks the path taken below; the values PerformMerge writes are read from the
        // differentFields entries after the dialog closes.
        var mergeResult = d.OpenDialog(parsedItem.Project, parsedItem.ItemId, ownerWindow, differentFields, diffs, localItem);
        switch (mergeResult)
          {
          case MergeItemFields.MergeResults.SkipMerge:
            return false;
          case MergeItemFields.MergeResults.AbortMerge:
            abortSync = true;
            return false;
          default:
            return PerformMerge(client, parsedItem, syncHistoryItemList, differentFields);
          }
        }
      }

    /// <summary>
    /// Writes the merged fields in three steps: push every field's LeftValue, pull the server item
    /// back into the project through DoUpdateProject, then push every RightValue. Any exception
    /// from a single field's call, whatever its type, is caught by the inner handler, which shows
    /// the field label and returns false at once. The outer handlers see only exceptions raised
    /// outside that call. The result is that of DoUpdateProject.
    /// </summary>
    private bool PerformMerge(TdsServiceSoapClient client, ParsedItemPair parsedItem, ISyncHistoryItemList syncHistoryItemList,
                              SortedDictionary<string, SitecoreDiffList.SitecoreDiffField> differentFields)
      {
      //Upload Left Side
      try
        {
        foreach (var field in differentFields.Values)
          {
          // The same filter is used in the second pass, so both passes touch the same set of
          // fields.
          if (!field.Special && field.Id != Guid.Empty)
            {
            try
              {
              Support.CallServiceWrapper(client, parsedItem.Project, key =>
                client.LoadItemField(key,
                                     parsedItem.Project.SitecoreDatabase,
                                     parsedItem.Project.SitecoreAccessGuid,
                                     parsedItem.ItemId.ToString(),
                                     field.Language,
                                     field.Version,
                                     field.Id.ToString(),
                                     field.LeftValue));
              }
            catch (Exception ex)
              {
              // Returning here leaves the earlier fields already written and skips DoUpdateProject
              // and the second pass.
              Support.ShowMessage(String.Format(Resources.ExceptionMergingItem, ex.Message, field.Label),
                                  MessageBoxButtons.OK,
                                  MessageBoxIcon.Stop);
              ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
              return false;
              }
            }
          }
        }
      catch (AbortConnectionException)
        {
        //ignore abord exception here, and continue without pushing the left side input.
        }
      catch (Exception ex)
        {
        Support.ShowMessage(String.Format(Resources.ExceptionSyncWithSitecoreDetails, ex.Message, ex.GetType().Name, ex.StackTrace), MessageBoxButtons.OK, MessageBoxIcon.Stop);
        ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
        }

      //Update the disk version of teh item to the sitecore merged item
      var ret = DoUpdateProject(client, parsedItem, syncHistoryItemList);

      //When merging we don't really tlk about a right side and a left side, but the ejasiest thing to do is to allow it to update the left side, and then check to see if the right side is dirty, and push only if there arent any chances.
      try
        {
        // The second pass runs after the project has been refreshed from the server and writes
        // RightValue for the same fields; its outcome does not change ret.
        foreach (var field in differentFields.Values)
          {
          if (!field.Special && field.Id != Guid.Empty)
            {
            try
              {
              Support.CallServiceWrapper(client, parsedItem.Project, key =>
                client.LoadItemField(key,
                                     parsedItem.Project.SitecoreDatabase,
                                     parsedItem.Project.SitecoreAccessGuid,
                                     parsedItem.ItemId.ToString(),
                                     field.Language,
                                     field.Version,
                                     field.Id.ToString(),
                                     field.RightValue));
              }
            catch (Exception ex)
              {
              Support.ShowMessage(String.Format(Resources.ExceptionMergingItem, ex.Message, field.Label),
                                  MessageBoxButtons.OK,
                                  MessageBoxIcon.Stop);
              ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
              return false;
              }
            }
          }
        }
      catch (AbortConnectionException)
        {
        //ignore abort exception here when right side has chnaged. as the left side may have already been pushed back
        }
      catch (Exception ex)
        {
        Support.ShowMessage(String.Format(Resources.ExceptionSyncWithSitecoreDetails, ex.Message, ex.GetType().Name, ex.StackTrace), MessageBoxButtons.OK, MessageBoxIcon.Stop);
        ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
        }

      // Only DoUpdateProject's result is returned; the outer catches in both passes report errors
      // without affecting it.
      return ret;
      }

    /// <summary>
    /// Brings the project node in line with the server item. For Renamed, Moved or MoveRename it
    /// checks out the project file, moves or renames the node and its files, and refreshes the
    /// descendants. For any other status it only refreshes the node's cached info. Returns false
    /// when the item is not in the project cache, and throws when checkout is refused.
    /// </summary>
    public bool DoUpdateProject(TdsServiceSoapClient client, ParsedItemPair parsedItems, ISyncHistoryItemList syncHistoryItemList)
      {
      var item = parsedItems.Project.Cache.SitecoreCache.GetItemNode(parsedItems.ItemId);
      if (item != null)
        {
        if (parsedItems.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Renamed ||
            parsedItems.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved ||
            parsedItems.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MoveRename)
          {
          if (parsedItems.Project.QueryEditProjectFile(false))
            {
            // Throws SitecoreSyncAbortedException if the node was disposed since the sync started,
            // before any file is touched.
            IsNodeStillValid(item);

            var parentPath = Support.GetParentPath(parsedItems.SitecorePath);
            // If the target parent is missing from the project, the node cannot be placed, and the
            // user may remove it from the project instead. In quiet mode ShowMessage returns OK,
            // so the removal runs without a prompt.
            if (parsedItems.Project.Cache.SitecoreCache.GetItemNode(parentPath) == null)
              {
              //Rename or move, but missing parent path.
              return
                ShowMessage(string.Format(Resources.SyncUsingHistoryRenameWithoutParent, parentPath, item.SitecorePath),
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK &&
                DoRemoveFromProject(client, parsedItems, syncHistoryItemList);
              }

            //Resolve Deleted Nodes first
            var deleted = new HashSet<SitecoreItemNode>();
            // Descendants that no longer exist on the server are collected first, so the passes
            // below do not recurse into them.
            FindDeletedSitecoreNodes(client, item, deleted);

            // Checks out the files of every living descendant, deepest first, before the rename
            // dirties them.
            UpdateAllNodesUnderItem(item, Support.MakeSitecorePath(parsedItems.SitecorePath), deleted);

            //Renamed Item may already be in the project, we want this new one to take its place instead.
            DeleteExistingRenameTarget(parsedItems.Project, parsedItems.SitecorePath);

            //Custom Aliased names mean we do different renaming
            if (String.IsNullOrEmpty(item.Alias) || parsedItems.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved)
              {
              // With no alias, or for a plain move, the node is relocated to a path built from the
              // server path and renamed to the server name plus the serialization extension.
              var newProjectPath = Support.MakeAliasedProjectItemPath(parsedItems.Project,
                                                          parsedItems.SitecorePath);
              item.SetEditLabel(
                  parsedItems.SitecoreItem.Name + parsedItems.Project.GetSerializationFileExtension(),
                  newProjectPath);
              //SetEditLabel rebuilds the node wiping out some info we need.
              item = parsedItems.Project.Cache.SitecoreCache.GetItemNode(parsedItems.ItemId);
              // After this branch the alias is empty, so a later rename of the same node also
              // takes the non-aliased branch.
              if (!String.IsNullOrEmpty(item.Alias))
                {
                item.Alias = null;
                }
              }
            else
              {
              // Aliased nodes with a Renamed or MoveRename status keep their project name;
              // UpdatedAliasedName receives the new server name instead.
              item.UpdatedAliasedName(parsedItems.SitecoreItem.Name);
              }

            item.RefreshSitecoreInfo();

            //Update Children NODES (And delete them + renames if needed)
            if (!RefreshAllNodesUnderItem(item, Support.MakeSitecorePath(parsedItems.SitecoreItem.Path), deleted))
              {
              // A false result means a descendant refresh hit a FaultException; the user is asked
              // to sync again, but the rename stands and true is still returned.
              ShowMessage(string.Format(Resources.SyncResyncAfterRename, parsedItems.SitecoreItem.Path),
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Warning);
              }

            // Flags the node for a code generation update and marks the project file dirty so that
            // the changes get saved.
            item.FlagCodeGenerationChange(CodeGeneration.Actions.Update);
            parsedItems.Project.SetProjectFileDirty(true);
            }
          else
            {
            throw new Exception(Resources.ExceptionCheckingOutProject);
            }
          }
        else
          {
          //Item is not moved/renamed, but updated. Update its memory instance with the info we got
          item.RefreshSitecoreInfo();
          }
        return true;
        }
      return false;
      }

    /// <summary>
    /// Removes the item's node from the project after checkout. If it has children, the user must
    /// confirm (Yes by default in quiet mode), and then every other sync-history row under the
    /// item's path is dropped from the list and from the known-item cache. Returns true also when
    /// the node is already gone and false on a declined confirmation. Throws if checkout is
    /// refused.
    /// </summary>
    public bool DoRemoveFromProject(TdsServiceSoapClient client, ParsedItemPair parsedItems, ISyncHistoryItemList syncHistoryItemList)
      {
      if (parsedItems.Project.QueryEditProjectFile(false))
        {
        var item = parsedItems.Project.Cache.SitecoreCache.GetItemNode(parsedItems.ItemId);
        if (item == null)
          return true;

        IsNodeStillValid(item);

        //Remove Item
        if (item.FirstChild != null)
          {
          //Confirm remove of children
          if (
              ShowQuestionMessage(string.Format(Resources.WarningRemoveChildren, item.ItemNode.Item.EvaluatedInclude),
                                  MessageBoxButtons.YesNo, DialogResult.Yes, 10002) ==
              DialogResult.Yes)
            {
            item.Remove(true);
            //Find Items in sync history that need to be removed and remove them since non existent.
            var itemsInHistoryToRemove = new List<ListViewItem>();
            foreach (var historyItem in syncHistoryItemList.GetSyncHistoryItems())
              {
              var parsed = (ParsedItemPair)historyItem.Tag;
              // Prefix test on the trimmed path plus a slash, ignoring case: for /sitecore/a, rows
              // under /sitecore/a/ match but /sitecore/ab does not.
              if (parsed != parsedItems && parsed.SitecorePath.StartsWith(parsedItems.SitecorePath.TrimEnd('/') + "/", StringComparison.InvariantCultureIgnoreCase))
                {
                itemsInHistoryToRemove.Add(historyItem);
                parsedItems.Project.Cache.KnownItemCache.RemoveItemFromKnownCache(parsed.ItemId);
                syncHistoryItemList.RemoveParsedItem(parsed.ItemId, parsed.Project.ProjectIDGuid);
                }
              }

            // Removing after the loop keeps the list unchanged while GetSyncHistoryItems is being
            // iterated.
            itemsInHistoryToRemove.ForEach(i => syncHistoryItemList.RemoveSyncHistoryItem(i));
            }
          else
            {
            return false;
            }
          }
        else
          {
          item.Remove(true);
          }
        Support.ProcessEvents();
        parsedItems.Project.SetProjectFileDirty(true);
        // The item's own known-cache entry is removed in both the child and the childless branch.
        parsedItems.Project.Cache.KnownItemCache.RemoveItemFromKnownCache(parsedItems.ItemId);
        }
      else
        {
        throw new Exception(Resources.ExceptionCheckingOutProject);
        }
      return true;
      }

    /// <summary>
    /// Deletes the item on the server. A Broken item is hard-deleted without a prompt. Otherwise
    /// the project's RecursiveDeployAction chooses a hard delete when it is exactly "Delete" and
    /// recycle for anything else, and an item with server children needs confirmation first.
    /// Returns false only when that confirmation is declined.
    /// </summary>
    public bool DoRemoveFromSitecore(TdsServiceSoapClient client, ParsedItemPair parsedItems)
      {
      //confirmation if the item has children
      if (parsedItems.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken)
        {
        Support.CallServiceWrapper(client, parsedItems.Project, key =>
          client.DeleteItem(key,
                            parsedItems.Project.SitecoreDatabase,
                            parsedItems.Project.SitecoreAccessGuid,
                            parsedItems.SitecorePath,
                            DeleteActions.Delete));
        }
      else

          {
          var act = DeleteActions.SitecoreRecycle;
          // The string comparison is exact, so "delete" or null keep SitecoreRecycle.
          if (parsedItems.Project.RecursiveDeployAction == "Delete")
            act = DeleteActions.Delete;
          // Children are checked on the server, not in the project, so children unknown to the
          // project still trigger the prompt.
          var hasChildren = client.HasChildren(parsedItems.Project.SitecoreDatabase, parsedItems.Project.SitecoreAccessGuid,
                                               parsedItems.ItemId.ToString());
          if (hasChildren)
            {
            if (
              ShowQuestionMessage(string.Format(Resources.WarningRemoveChildren, parsedItems.SitecorePath),
                                  MessageBoxButtons.YesNo, DialogResult.Yes, 10002) ==
              DialogResult.Yes)
              {
              Support.CallServiceWrapper(client, parsedItems.Project, key =>
                client.DeleteItem(key,
                                  parsedItems.Project.SitecoreDatabase,
                                  parsedItems.Project.SitecoreAccessGuid,
                                  parsedItems.SitecorePath,
                                  act));
              // The known-item entry is dropped after the delete call in both the prompted and the
              // unprompted branch.
              parsedItems.Project.Cache.KnownItemCache.RemoveItemFromKnownCache(parsedItems.ItemId);
              }
            else
              {
              return false;
              }
            }
          else
            {
            Support.CallServiceWrapper(client, parsedItems.Project, key =>
              client.DeleteItem(key,
                                parsedItems.Project.SitecoreDatabase,
                                parsedItems.Project.SitecoreAccessGuid,
                                parsedItems.SitecorePath,
                                act));
            parsedItems.Project.Cache.KnownItemCache.RemoveItemFromKnownCache(parsedItems.ItemId);
            }
          }

      return true;
      }

    #endregion Actions.DoX Methods

    #region Helper Methods

    /// <summary>
    /// Walks every descendant of parentItemNode in the project and collects those whose cached ID
    /// no longer exists on the server, making one ItemExists call per node. Recursion continues
    /// under deleted nodes, so their descendants are checked and collected too.
    /// </summary>
    private void FindDeletedSitecoreNodes(TdsServiceSoapClient client, SitecoreItemNode parentItemNode, HashSet<SitecoreItemNode> deletedNodes)
      {
      var project = (SitecoreProjectNode)parentItemNode.ProjectMgr;
      foreach (var itemNode in parentItemNode.GetChildNodes())
        {
        var cacheEntity = project.Cache.SitecoreCache.GetCacheEntry(itemNode);
        if (!client.ItemExists(project.SitecoreDatabase, project.SitecoreAccessGuid, cacheEntity.Id.ToString()))
          {
          deletedNodes.Add(itemNode);
          }
        FindDeletedSitecoreNodes(client, itemNode, deletedNodes);
        }
      }

    /// <summary>
    /// Removes any project node already at the file path the renamed item will take, so that the
    /// rename does not collide with it.
    /// </summary>
    private void DeleteExistingRenameTarget(SitecoreProjectNode project, string path)
      {
      var existingnew = project.FindChild(
        Path.Combine(project.ProjectFolder,
                     Support.MakeProjectItemPath(path, project.GetSerializationFileExtension()))) as
                        SitecoreItemNode;
      if (existingnew != null)
        existingnew.Remove(true);
      }

    //Bottom up renaming.
    private void UpdateAllNodesUnderItem(SitecoreItemNode parent, string parentPath, HashSet<SitecoreItemNode> deletedNodes)
      {
      // Recurses into each living child first and only then calls QueryEditFiles on the parent, so
      // files are checked out from the deepest level upward; deleted children are not recursed
      // into.
      for (var node = parent.FirstChild as SitecoreItemNode; node != null; node = node.NextSibling as SitecoreItemNode)
        {
        //Only Update Living nodes
        if (!deletedNodes.Contains(node))
          {
          var path = parentPath + "/" + (node.CurrentSitecoreItemName ?? node.Caption);
          UpdateAllNodesUnderItem(node, path, deletedNodes);
          }
        }
      //Update and Children of the Children beofre we update and dirty up the items on disk.
      parent.QueryEditFiles();
      }

    //Bottom up renaming.
    private bool RefreshAllNodesUnderItem(SitecoreItemNode parent, string parentPath, HashSet<SitecoreItemNode> deletedNodes)
      {
      // Each descendant's result is combined with &=, so one failed refresh anywhere makes the
      // whole call false while the walk still finishes.
      var ret = true;
      for (var node = parent.FirstChild as SitecoreItemNode; node != null; node = node.NextSibling as SitecoreItemNode)
        {
        //Only Update Living nodes... Update our FS representation of the item...
        if (!deletedNodes.Contains(node))
          {
          var path = parentPath + "/" + (node.CurrentSitecoreItemName ?? node.Caption);
          ret &= RefreshAllNodesUnderItem(node, path, deletedNodes);
          }
        // Unlike the recursion, the refresh also runs for deleted children. A FaultException
        // clears the connector version cache and marks the result false instead of stopping the
        // walk.
        try
          {
          node.RefreshSitecoreInfo();
          }
        catch (FaultException)
          {
          Support.ClearConnectorVersionCache();
          ret = false;
          }
        }

      return ret;
      }

    /// <summary>
    /// Decides whether a server item falls inside the project's sync scope: true if the project
    /// holds it by ID or by path, and otherwise the nearest ancestor found in the project decides
    /// through its child-sync setting.
    /// </summary>
    public bool IsItemEligibleForSync(SitecoreProjectNode project, Guid itemId, string itemPath)
      {
      var item = project.Cache.SitecoreCache.GetItemNode(itemId);
      if (item != null)
        {
        return true;
        }

      item = project.Cache.SitecoreCache.GetItemNode(itemPath);

      if (item != null)
        {
        return true;
        }

      //Dive up the paths and find subtree mode cases will have a parent match...
      var path = itemPath;
      // oneDeep stays true only for the first lookup, which is the item's direct parent.
      var oneDeep = true;
      // Walks up one segment per pass: for /sitecore/content/a/b the lookups are
      // /sitecore/content/a, /sitecore/content, then /sitecore, and then the loop stops. If
      // /sitecore/content is the first match and keeps only direct descendants synchronized, the
      // result is false.
      while (path != "/sitecore" && path.IndexOf("/") != -1)
        {
        path = path.Substring(0, path.LastIndexOf("/"));
        item = project.Cache.SitecoreCache.GetItemNode(path);
        if (item != null)
          {
          //Layer the changes
          if (item.ChildItemSynchronization == ChildItemSynchronizationOptions.NeverSynchronizeChildren)
            {
            return false;
            }
          else if (item.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized)
            {
            //True if it is not nay deeper
            return oneDeep;
            }
          else
            {
            return true;
            }
          }
        oneDeep = false;
        }
      // No ancestor in the project means the item is outside the sync scope.
      return false;
      }

    /// <summary>
    /// In quiet mode the message and the chosen default are logged and defaultAnswer is returned
    /// whatever the buttons are; otherwise the dialog is shown with errorCode.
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
    /// Quiet mode logs the text and always returns OK, so OKCancel prompts take their OK branch.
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

    #endregion Helper Methods

    #region Add Single Item Message

    /// <summary>
    /// Returns the project node for path and adds missing ancestors top-down by recursing on the
    /// parent path first. With only /sitecore in the project, /sitecore/a/b adds /sitecore/a and
    /// then /sitecore/a/b. Returns null for an empty path, when an ancestor cannot be added, or
    /// when an existing node never synchronizes children, which stops the chain below it.
    /// </summary>
    private SitecoreItemNode EnsureParentPath(TdsServiceSoapClient client, SitecoreProjectNode project,
                                              string path)
      {
      if (String.IsNullOrEmpty(path))
        return null;

      var parentNode = project.Cache.SitecoreCache.GetItemNode(path);
      if (parentNode == null)
        {
        var parentParent = EnsureParentPath(client, project, Support.GetParentPath(path));
        if (parentParent != null)
          return AddSitecoreItemToProject(client, parentParent, path);
        return null;
        }
      if (parentNode.ChildItemSynchronization == ChildItemSynchronizationOptions.NeverSynchronizeChildren)
        return null;
      return parentNode;
      }

    /// <summary>
    /// Creates or refreshes the project node for path under parentItemNode after checking out the
    /// project file, and copies inherited settings from the parent. Returns null when checkout is
    /// declined.
    /// </summary>
    private SitecoreItemNode AddSitecoreItemToProject(TdsServiceSoapClient client, SitecoreItemNode parentItemNode,
                                                      string path)
      {
      var project = (SitecoreProjectNode)parentItemNode.ProjectMgr;
      if (project.QueryEditProjectFile(false))
        {
        IsNodeStillValid(parentItemNode);

        // The caption is the last path segment, for example Home for /sitecore/content/Home.
        var caption = path.Substring(path.LastIndexOf("/") + 1);
        var filename = Support.BuildProjectPath(parentItemNode, caption);
        var absPath = Path.Combine(project.ProjectFolder, filename);
        var parentDir = Path.GetDirectoryName(absPath);
        if (!Directory.Exists(parentDir))
          {
          Directory.CreateDirectory(parentDir);
          Support.ProcessEvents();
          }

        // Resets an existing file's attributes, such as read-only, to Normal before the node uses
        // it.
        if (File.Exists(absPath))
          File.SetAttributes(absPath, FileAttributes.Normal);

        var item = project.FindChild(absPath) as
                   SitecoreItemNode;
        if (item == null)
          {
          item = project.CreateSitecoreItemNode(filename, "", parentItemNode);
          Support.ProcessEvents();
          }
        else
          {
          //NOTE We could get in this case if we jammed in an item as a placeholder... refresh it.
          item.RefreshSitecoreInfo();
          }

        //Layer on the parent settings as apropos
        if (parentItemNode.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
          item.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
  
        // Only KeepAllChildrenSynchronized is inherited. A parent that never deploys gives the
        // child DeployOnce, and any other deployment setting is copied as is.
        if (parentItemNode.ItemDeployment == ItemDeploymentOptions.NeverDeploy)
          item.ItemDeployment = ItemDeploymentOptions.DeployOnce;
        else
          item.ItemDeployment = parentItemNode.ItemDeployment;

        item.ExcludeItemFrom = parentItemNode.ExcludeItemFrom;

        project.SetProjectFileDirty(true);

        return item;
        }
      return null;
      }

    /// <summary>
    /// Throws SitecoreSyncAbortedException for a disposed node so the sync stops instead of working
    /// on a stale tree; a null node passes.
    /// </summary>
    private void IsNodeStillValid(SitecoreItemNode itemNode)
      {
      if (itemNode != null && itemNode.IsDisposed)
        {
        throw new SitecoreSyncAbortedException(Resources.TDSProjectStateChanged);
        }
      }

    /// <summary>
    /// Recreates missing server ancestors top-down. If parentId is absent on the server and known
    /// to the project, its own parent is handled first, and then its local file is uploaded. The
    /// recursion stops at the first ancestor that exists on the server or is not in the project
    /// cache.
    /// </summary>
    private void EnsureParentItemsInSitecore(TdsServiceSoapClient client, SitecoreProjectNode project, Guid parentId)
      {
      if (!client.ItemExists(project.SitecoreDatabase, project.SitecoreAccessGuid, parentId.ToString()))
        {
        var parentItem = project.Cache.SitecoreCache.GetItemNode(parentId);
        if (parentItem != null)
          {
          var cacheEntity = project.Cache.SitecoreCache.GetCacheEntry(parentItem);
          EnsureParentItemsInSitecore(client, project, cacheEntity.ParentId);

          var localItemText = File.ReadAllText(Path.Combine(project.ProjectFolder, parentItem.ItemNode.Item.EvaluatedInclude));
          Support.CallServiceWrapper(client, project, key =>
            client.LoadItem(key,
                            project.SitecoreDatabase,
                            project.SitecoreAccessGuid,
                            cacheEntity.Path,
                            Encoding.UTF8.GetBytes(localItemText)));
          }
        }
      }
    #endregion Add Single Item Message
    }
  }
