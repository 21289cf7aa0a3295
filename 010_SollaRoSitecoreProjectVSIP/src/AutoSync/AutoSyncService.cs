/*
 * Polls Sitecore servers in the background and applies their item changes to registered local
 * projects. Start and stop calls edit a shared project list under `_autoSyncListLock`, and the
 * first start launches one below-normal-priority worker thread. The worker waits until the
 * solution has loaded, then passes over a snapshot of the list about every two seconds. For each
 * project it gets the new history entries, chooses an action per item, and runs that action on the
 * UI thread. It then runs code generation and saves the project file. The static flags
 * `_shutdownAutoSync` and `_abortCurrentUpdate` let other threads end the loop or the current
 * batch. Each project's last-processed history time is kept in the solution options.
 */
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP;
using SollaRo.SitecoreProject.VSIP.Caching;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.Controls.Models;
using SollaRo.SitecoreProject.VSIP.Controls.Services;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.AutoSync
{
    static class AutoSyncService
    {
        /// <summary>
        /// Hands a history batch to the sync action engine as the list it works against.
        /// `RemoveSyncHistoryItem` records an id in `SkippedItemIds`, which `PerformHistoryActions`
        /// checks before each entry, so the engine can cause later entries of the same batch to be
        /// passed over.
        /// </summary>
        class SyncHistoryItemList : ISyncHistoryItemList
        {
            List<HistoryItem> _historyItems = null;
            SitecoreProjectNode _project = null;

            public List<Guid> SkippedItemIds { get; set; }

            public SyncHistoryItemList(List<HistoryItem> historyItems, SitecoreProjectNode project)
            {
                _historyItems = historyItems;
                _project = project;
                SkippedItemIds = new List<Guid>();
            }

            /// <summary>
            /// Wraps each history entry in a `ListViewItem` whose `Tag` is a placeholder pair with
            /// neither item loaded, status `Different` and `NoAction`. Because `Select` is lazy,
            /// every enumeration builds fresh `ListViewItem` objects.
            /// </summary>
            public IEnumerable<System.Windows.Forms.ListViewItem> GetSyncHistoryItems()
            {
                return _historyItems.Select(hi => new ListViewItem()
                {
                    Tag = new ParsedItemPair()
                    {
                        ItemId = hi.ID,
                        HistoryDate = hi.EntryDate,
                        SitecoreItem = null,
                        LocalItem = null,
                        SyncStatus = SitecoreSyncTreeNode.SyncStatuses.Different,
                        SyncAction = SitecoreSyncTreeNode.SyncActions.NoAction,
                        SitecorePath = hi.ItemPath,
                        Project = _project
                    }
                });
            }

            /// <summary>
            /// The item's `Tag` must be a `ParsedItemPair`; any other tag makes `as` yield null and
            /// the property access throws `NullReferenceException`.
            /// </summary>
            public void RemoveSyncHistoryItem(ListViewItem item)
            {
                this.SkippedItemIds.Add((item.Tag as ParsedItemPair).ItemId);
            }

            public void RemoveParsedItem(Guid itemId, Guid projectId)
            {
            }

        }

        /// <summary>
        /// Projects currently registered for auto-sync. This list, `_isSitecore9` and
        /// `_autoSyncWorker` are read and written under `_autoSyncListLock`, because start and stop
        /// calls arrive on other threads than the worker.
        /// </summary>
        static List<SitecoreProjectNode> _autoSyncProjects = new List<SitecoreProjectNode>();
        static object _autoSyncListLock = new object();
        /// <summary>
        /// The single worker thread, or null when none is running; `StartProjectAutoSync` starts a
        /// new one only while this is null.
        /// </summary>
        static System.Threading.Thread _autoSyncWorker = null;
        /// <summary>
        /// Checked by the worker loop, `WaitForSeconds` and the history retry loop, so setting it
        /// ends waits and loops within about a tenth of a second.
        /// </summary>
        static bool _shutdownAutoSync = false;
        static ISitecoreItemSyncActions _syncActionEngine = new SyncActionEngine(true);
        /// <summary>
        /// Set whenever the registered list changes, so `PerformHistoryActions` stops its current
        /// batch before the next item; that method clears it again at the start of every batch.
        /// </summary>
        static bool _abortCurrentUpdate = false;

        /// <summary>
        /// Registers a project; a project already in the list is not added twice. Clearing
        /// `_isSitecore9` makes the worker query every project's server version again. If a worker
        /// already runs, a pending shutdown is cancelled and the current batch is aborted so the
        /// next pass uses the new list.
        /// </summary>
        public static void StartProjectAutoSync(SitecoreProjectNode project)
        {
            lock (_autoSyncListLock)
            {
                if (!(_autoSyncProjects.Contains(project)))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncStarting, project.Caption, DateTime.Now);
                    _autoSyncProjects.Add(project);
                }
                _isSitecore9.Clear();

                if (_autoSyncWorker == null)
                    StartAutoSyncWorker();
                else
                {
                    _shutdownAutoSync = false;
                    _abortCurrentUpdate = true;
                }
            }
        }

        /// <summary>
        /// Has no effect for a project that isn't registered. Removing the last project sets the
        /// shutdown flag, so the worker exits after its current step instead of idling.
        /// </summary>
        public static void StopProjectAutoSync(SitecoreProjectNode project)
        {
            lock (_autoSyncListLock)
            {
                if (_autoSyncProjects.Contains(project))
                {
                    _autoSyncProjects.Remove(project);
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncStopping, project.Caption, DateTime.Now);
                    if (_autoSyncProjects.Count == 0)
                        _shutdownAutoSync = true;
                    _abortCurrentUpdate = true;
                }
            }
        }

        /// <summary>
        /// Last `EntryDate` seen for each item and project pair. `FilterFoundItems` uses it to drop
        /// entries that were already returned, which the five-minute overlap of successive history
        /// queries would otherwise repeat.
        /// </summary>
        static Dictionary<FoundItemKey, DateTime> _foundItemTouchTime = new Dictionary<FoundItemKey, DateTime>();
        /// <summary>
        /// Whether each project's server is Sitecore 9 or higher. A missing key means not yet
        /// determined, so the worker asks the server.
        /// </summary>
        static Dictionary<SitecoreProjectNode, bool> _isSitecore9 = new Dictionary<SitecoreProjectNode, bool>();

        /// <summary>
        /// Signals the worker and waits at most 200 ms for it to exit. A worker blocked inside a
        /// service call can still be running after this returns, and any exception from `Join` is
        /// ignored.
        /// </summary>
        public static void ShutdownAutoSync()
        {
            if (_autoSyncWorker != null)
            {
                _shutdownAutoSync = true;
                _abortCurrentUpdate = true;
                try
                {
                    _autoSyncWorker.Join(200);
                }
                catch { }
            }
        }

        /// <summary>
        /// Called with `_autoSyncListLock` held, both from `StartProjectAutoSync` and from the end
        /// of a worker run. The shutdown flag is reset before the thread starts so the new loop
        /// doesn't stop at once.
        /// </summary>
        static void StartAutoSyncWorker()
        {
            try
            {
                _shutdownAutoSync = false;

                _autoSyncWorker = new System.Threading.Thread(AutoSyncWorker);
                _autoSyncWorker.Name = "AutoSyncWorker";
                _autoSyncWorker.Priority = System.Threading.ThreadPriority.BelowNormal;
                _autoSyncWorker.Start();
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow("Error starting autosync");
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Body of the worker thread. `_lastDebuggingRun` is local to one run and holds, per
        /// project, when the last full delete check was scheduled. `executeCodeGenContext` is
        /// reused by every code generation this thread starts.
        /// </summary>
        public static void AutoSyncWorker()
        {
            Dictionary<SitecoreProjectNode, DateTime> _lastDebuggingRun = new Dictionary<SitecoreProjectNode, DateTime>();
            var executeCodeGenContext = new Manager.ExecuteCodeGenContext();
            try
            {
                // Polls once a second until the solution reports that all projects are loaded.
                while (!AllProjectsLoaded())
                {
                    WaitForSeconds(1);
                }
                List<SitecoreProjectNode> projectsToSync;
                // Iterates a copy so that `Start` and `Stop` calls, and removals inside the loop,
                // don't invalidate the enumeration. Removals take effect at the next refresh of
                // the copy.
                lock (_autoSyncListLock)
                {
                    projectsToSync = new List<SitecoreProjectNode>(_autoSyncProjects);
                }
                while (!_shutdownAutoSync && UserSettings.Default.AutoSyncEnabled && projectsToSync.Any())
                {
                    bool isDebugging = false;
                    try
                    {
                        // The debugging state must be read on the UI thread. If that dispatch
                        // times out, the pass is treated as debugging, skipped and retried after
                        // five seconds.
                        Support.DispatchToUIThread(() => { isDebugging = ExtensibilitySupport.IsDebuggingProgram(); });
                    }
                    catch (TimeoutException)
                    {
                        isDebugging = true;
                    }

                    if (isDebugging)
                    {
                        WaitForSeconds(5);
                        continue;
                    }

                    foreach (var project in projectsToSync.Where(p => p.InstallSitecoreConnector && !string.IsNullOrEmpty(p.SitecoreAccessGuid)))
                    {
                        if (_shutdownAutoSync)
                            break;

                        // A project without a web URL is dropped from the registered list with a
                        // message. It can still appear in the current snapshot until the snapshot
                        // is refreshed.
                        if (String.IsNullOrEmpty(project.SitecoreWebUrl) || !project.InstallSitecoreConnector)
                        {
                            ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.AutosyncDisabledNoSitecoreWebUrl, project.Caption));
                            lock (_autoSyncListLock)
                            {
                                _autoSyncProjects.Remove(project);
                            }
                            continue;
                        }

                        try
                        {
                            bool doFullDeleteCheck = false;

                            bool isKnownVersion;
                            lock (_autoSyncListLock)
                            {
                                isKnownVersion = _isSitecore9.ContainsKey(project);
                            }
                            // The version query runs once per project until `StartProjectAutoSync`
                            // clears the cache. A missing endpoint or a refused connection stops
                            // the whole worker by returning, which skips the restart check, while
                            // the `finally` block still clears the thread reference. Any other
                            // failure stores nothing, so the query is repeated on the next pass.
                            if (!isKnownVersion)
                            {
                                try
                                {
                                    var client = Support.GetTdsServiceSoapClient(project, true);
                                    // The connector compares the Sitecore.Kernel file version: 11.x is Sitecore 9.0.
                                    bool isVersion9 = client.IsSitecoreVersionOrHigher(11, 0, 0, 0);
                                    lock (_autoSyncListLock)
                                    {
                                        _isSitecore9[project] = isVersion9;
                                    }
                                }
                                catch (EndpointNotFoundException)
                                {
                                    _shutdownAutoSync = true;
                                    return;
                                }
                                catch (AbortConnectionException) // Current user does not have rights to access TDS Service.
                                {
                                    _shutdownAutoSync = true;
                                    return;
                                }
                                catch (Exception)
                                {
                                    // ignore other exceptions when attempting to determine if the version is sitecore9 or not.
                                }
                            }
                            // `TryGetValue` leaves false when the version is still unknown, so
                            // such a project syncs without the delete check.
                            bool isSitecore9 = false;
                            lock (_autoSyncListLock)
                            {
                                _isSitecore9.TryGetValue(project, out isSitecore9);
                            }
                            // A Sitecore 9 project gets a full delete check at most once every 15
                            // seconds. For example, the first pass at t=0 only records the time,
                            // passes at t=2 to t=14 don't check, and the first pass later than
                            // t=15 checks and resets the timer. Other projects never request the
                            // check.
                            if (isSitecore9)
                            {
                                if (!_lastDebuggingRun.ContainsKey(project))
                                    _lastDebuggingRun.Add(project, DateTime.Now);

                                if (DateTime.Now.Subtract(_lastDebuggingRun[project]).TotalSeconds > 15)
                                {
                                    _lastDebuggingRun[project] = DateTime.Now;
                                    doFullDeleteCheck = true;
                                }
                            }

                            var historyList = GetHistoryForProject(project, doFullDeleteCheck);
                            if (historyList.Any())
                            {
                                bool updatesFound = false;

                                try
                                {
                                    // Code generation is held off while the batch is applied and
                                    // is resumed in `finally` even if applying throws. A single
                                    // generation run, when enabled, and an autosave follow only
                                    // when some item actually changed.
                                    Manager.SuspendCodeGeneration(true);
                                    LogHistoryActions(project, historyList);
                                    updatesFound = PerformHistoryActions(project, historyList);
                                }
                                finally
                                {
                                    Manager.SuspendCodeGeneration(false);
                                }
                                if (updatesFound)
                                {
                                    if (UserSettings.Default.RunCodeGenerationAfterChange)
                                        Manager.ExecuteGeneration(project, null, false, true, executeCodeGenContext);
                                    ExtensibilitySupport.AutosaveProjectFile(project);
                                }
                            }
                        }
                        catch (AbortConnectionException aex)
                        {
                            // A refused connection removes every registered project with the same
                            // `SitecoreWebUrl`. The `break` ends this pass, so the remaining
                            // projects wait for the refreshed snapshot after the pause.
                            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncWorkerDisabledForProject, project.Caption, aex.Message, aex.GetType().Name);
                            string sitecoreWebUrl = project.SitecoreWebUrl;
                            lock (_autoSyncListLock)
                            {
                                _autoSyncProjects.Where(p => p.SitecoreWebUrl == sitecoreWebUrl).ToList().ForEach(p => _autoSyncProjects.Remove(p));
                            }
                            break;
                        }
                        catch (Exception ex)
                        {
                            // Any other failure unregisters only this project and ends the pass.
                            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncWorkerDisabledForProject, project.Caption, ex.Message, ex.GetType().Name);
                            lock (_autoSyncListLock)
                            {
                                _autoSyncProjects.Remove(project);
                            }
                            break;
                        }
                    }

                    // Pauses between passes. Refreshing the snapshot here picks up projects that
                    // were registered or removed meanwhile.
                    WaitForSeconds(2);
                    lock (_autoSyncListLock)
                    {
                        projectsToSync = new List<SitecoreProjectNode>(_autoSyncProjects);
                    }
                }
                // Reached when the loop ends normally. If a project was registered while the loop
                // was ending, `StartProjectAutoSync` saw a live worker and only reset the flags.
                // This check then starts a replacement worker so the registration isn't lost.
                lock (_autoSyncListLock)
                {
                    _autoSyncWorker = null;
                    if (!_shutdownAutoSync && UserSettings.Default.AutoSyncEnabled && _autoSyncProjects.Any())
                        StartAutoSyncWorker();
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncWorkerFailed);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
            finally
            {
                // The reference is cleared only if it still points to this thread. That keeps a
                // replacement worker started just above from being forgotten.
                lock (_autoSyncListLock)
                {
                    if (_autoSyncWorker == System.Threading.Thread.CurrentThread)
                        _autoSyncWorker = null;
                }
            }
        }

        /// <summary>
        /// A UI-thread dispatch timeout counts as not loaded, so the caller's loop simply asks
        /// again.
        /// </summary>
        private static bool AllProjectsLoaded()
        {
            bool retVal = false;
            try
            {
                Support.DispatchToUIThread(() => { retVal = Solution.AllProjectsLoaded(); });
                return retVal;
            }
            catch (System.TimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// Applies a batch in the given order and returns true if any action succeeded. The batch
        /// stops before the next item when debugging starts, a build runs or the registered list
        /// changes. After every entry it reaches, the stored history time moves to that entry's
        /// time plus 100 ms; for example, 10:00:00.000 becomes 10:00:00.100. Entries the batch
        /// doesn't reach are therefore fetched again next time.
        /// </summary>
        private static bool PerformHistoryActions(SitecoreProjectNode project, List<HistoryItem> historyList)
        {
            bool retVal = false;
            _abortCurrentUpdate = false;

            var client = Support.GetTdsServiceSoapClient(project, true);
            AutoSyncService.SyncHistoryItemList historyItems = new AutoSyncService.SyncHistoryItemList(historyList, project);

            foreach (HistoryItem hi in historyList)
            {
                if (!IsProjectOkToEdit(project))
                    break;

                if (_abortCurrentUpdate)
                    break;

                // Skipped or ineligible entries still advance the stored time, so they are not
                // fetched again.
                if (!historyItems.SkippedItemIds.Contains(hi.ID) && _syncActionEngine.IsItemEligibleForSync(project, hi.ID, hi.ItemPath))
                {
                    var parsedItem = DetermineAction(client, project, hi);

                    if (parsedItem != null)
                    {
                        bool result = false;
                        // The engine call runs on the UI thread and its exceptions are logged
                        // there. `result` then stays false and the warning below is written.
                        Support.DispatchToUIThread(() =>
                        {
                            try
                            {
                                switch (parsedItem.SyncAction)
                                {
                                    case SitecoreSyncTreeNode.SyncActions.AddToProject:
                                        result = _syncActionEngine.DoAddToProject(client, parsedItem);
                                        break;
                                    case SitecoreSyncTreeNode.SyncActions.RemoveFromProject:
                                        result = _syncActionEngine.DoRemoveFromProject(client, parsedItem, historyItems);
                                        break;
                                    case SitecoreSyncTreeNode.SyncActions.UpdateProject:
                                        _syncActionEngine.DoEnsureParentPath(client, parsedItem);
                                        result = _syncActionEngine.DoUpdateProject(client, parsedItem, historyItems);
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncError);
                                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                            }
                        });

                        if (!result)
                        {
                            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningAutoSyncActionFailed, hi.ItemPath, project.Caption);
                        }
                        else if (parsedItem.SyncAction == SitecoreSyncTreeNode.SyncActions.AddToProject)
                        {
                            // perform child item synchronization if applicable
                            var itemNode = project.Cache.SitecoreCache.GetItemNode(parsedItem.ItemId);
                            if (itemNode != null && itemNode.ChildItemSynchronization != ChildItemSynchronizationOptions.NoChildSynchronization)
                            {
                                // After a successful add, children are added according to the
                                // node's child setting. The loop stops at the first child that
                                // fails.
                                foreach (var parsedChildItem in FindChildItemsInSitecore(client, parsedItem.ItemId, project, itemNode.ChildItemSynchronization))
                                {
                                    Support.DispatchToUIThread(() =>
                                    {
                                        try
                                        {
                                            result = _syncActionEngine.DoAddToProject(client, parsedChildItem);
                                        }
                                        catch (Exception ex)
                                        {
                                            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncError);
                                            ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                                        }
                                    });
                                    if (!result)
                                    {
                                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningAutoSyncActionFailed, hi.ItemPath, project.Caption);
                                        break;
                                    }
                                }
                            }
                        }
                        retVal |= result;
                    }
                    ExtensibilitySupport.WriteMessageToOutputWindow("Processed {0}", hi.ItemPath);
                }
                // Runs even for entries that produced no action, so the next query starts after
                // this one.
                SetLastHistoryTime(project, hi.EntryDate.AddMilliseconds(100));
            }
            return retVal;
        }

        /// <summary>
        /// Fetches the direct children of an item, downloads each child's serialized data and
        /// parses it from UTF-8 text into an add-to-project pair. Children whose data comes back
        /// empty are left out of the result. With `KeepAllChildrenSynchronized` the method recurses
        /// after listing all direct children, so for parent P with children A and B, where A has
        /// A1, the order is A, B, A1. The recursion also enters children whose own data was empty.
        /// </summary>
        internal static IEnumerable<ParsedItemPair> FindChildItemsInSitecore(TdsServiceSoapClient client, Guid parentItemId, SitecoreProjectNode project, ChildItemSynchronizationOptions childItemSynchronizationOption)
        {
            var retVal = new List<ParsedItemPair>();
            var childItems = Support.CallServiceWrapper<ChildItem[]>(client, project, (key) => client.GetChildren(project.SitecoreDatabase, project.SitecoreAccessGuid, parentItemId.ToString()));
            foreach (var item in childItems)
            {
                var itemData = Support.CallServiceWrapper<byte[]>(client, project, (key) => client.GetItem(key, project.SitecoreDatabase, project.SitecoreAccessGuid, item.ID.ToString()));
                if (itemData.Length != 0)
                {
                    var getSitecoreItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(System.Text.Encoding.UTF8.GetString(itemData));
                    retVal.Add(new ParsedItemPair()
                    {
                        ItemId = item.ID,
                        HistoryDate = DateTime.Now.ToUniversalTime(),
                        SitecoreItem = getSitecoreItem,
                        LocalItem = null,
                        SyncStatus = SitecoreSyncTreeNode.SyncStatuses.MissingInProject,
                        SyncAction = SitecoreSyncTreeNode.SyncActions.AddToProject,
                        SitecorePath = getSitecoreItem.Path,
                        Project = project
                    });
                }
            }
            if (childItemSynchronizationOption == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
            {
                foreach (var item in childItems)
                {
                    retVal.AddRange(FindChildItemsInSitecore(client, item.ID, project, childItemSynchronizationOption));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Compares the server copy of a history entry's item with the project's file and returns
        /// the action to take, or null when there's nothing to do.
        /// </summary>
        private static ParsedItemPair DetermineAction(TdsServiceSoapClient client, SitecoreProjectNode project, HistoryItem item)
		{
			IItem sitecoreItem = null;
			SitecoreSyncTreeNode.SyncStatuses syncStatus = SitecoreSyncTreeNode.SyncStatuses.Same;
			SitecoreSyncTreeNode.SyncActions syncAction = SitecoreSyncTreeNode.SyncActions.NoAction;

			// For a deleted entry, an item the server still returns is treated as saved, and the
			// passed `HistoryItem` is changed to match. A `FaultException` means the item is gone
			// and leaves `sitecoreItem` null; other exceptions reach the caller.
			if (item.Action == SollaRo.SitecoreProject.VSIP.SitecoreConnector.HistoryAction.Deleted)
			{
				try
				{
                    var items = Support.CallServiceWrapper<byte[]>(client, project, (key) => client.GetItem(key,
                                                                                                    project.SitecoreDatabase,
                                                                                                    project.SitecoreAccessGuid,
                                                                                                    item.ID.ToString()));
					if (items.Length != 0)
					{
						sitecoreItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(System.Text.Encoding.UTF8.GetString(items));
						item.Action = SollaRo.SitecoreProject.VSIP.SitecoreConnector.HistoryAction.Saved;
					}
				}
				catch (FaultException)
				{
					// intentionally chew the exception - the item has been deleted
				}
			}
			else
			{
				try
				{
                    var items = Support.CallServiceWrapper<byte[]>(client, project, (key) =>client.GetItem(key, 
                                                                                                project.SitecoreDatabase,
                                                                                                project.SitecoreAccessGuid, 
                                                                                                item.ID.ToString()));
					sitecoreItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(System.Text.Encoding.UTF8.GetString(items));
				}
				catch (Exception ex)
				{
					ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncItem, item.ItemPath, ex.Message);
					return new ParsedItemPair()
					{
						ItemId = item.ID,
						HistoryDate = item.EntryDate,
						SitecoreItem = null,
						LocalItem = null,
						SyncStatus = SitecoreSyncTreeNode.SyncStatuses.Broken,
						SitecorePath = item.ItemPath,
						Project = project
					};
				}
			}

			// The local copy is read only when the cache knows the item and its file exists on
			// disk, so a missing file counts as absent locally.
			IItem localItem = null;
			var itemNode = project.Cache.SitecoreCache.GetItemNode(item.ID);
			if ((itemNode != null) && System.IO.File.Exists(itemNode.ItemFilePath))
			{
				localItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(System.IO.File.ReadAllText(itemNode.ItemFilePath));
			}

			// Decision table: absent on both sides gives null; only on the server gives add; only
			// in the project gives remove. When both exist, a never-deploy node gives null. A name
			// change is checked before a path change, so an item that was both renamed and moved
			// is reported as `Renamed`; both cases lead to an update.
			if (localItem == null)
			{
				if (sitecoreItem == null)
					return null;

				syncStatus = SitecoreSyncTreeNode.SyncStatuses.MissingInProject;
				syncAction = SitecoreSyncTreeNode.SyncActions.AddToProject;
			}
			else if (sitecoreItem == null)
			{
				syncStatus = SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore;
				syncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromProject;
			}
			else
			{
				if (itemNode.ItemDeployment == ItemDeploymentOptions.NeverDeploy)
					return null;

				if (localItem.Name != sitecoreItem.Name)
				{
					syncStatus = SitecoreSyncTreeNode.SyncStatuses.Renamed;
					syncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
				}
				else if (sitecoreItem.Path != localItem.Path)
				{
					syncStatus = SitecoreSyncTreeNode.SyncStatuses.Moved;
					syncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
				}
				else
				{
					// A field comparison of `Same` returns null. `SitecoreNewer` and `Different`
					// lead to an update, and any other status is returned with `NoAction`.
					syncStatus = SitecoreSyncTreeNode.CompareSitecoreFields(project, localItem, sitecoreItem);
					if (syncStatus == SitecoreSyncTreeNode.SyncStatuses.Same)
						return null;

					if ((syncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer) || (syncStatus == SitecoreSyncTreeNode.SyncStatuses.Different))
						syncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
				}
			}

			// Called only after every comparison above, so the comparisons work on the full item
			// data.
			if (sitecoreItem != null)
				sitecoreItem.RemoveLargeData();
			if (localItem != null)
				localItem.RemoveLargeData();

			return new ParsedItemPair()
				{
					ItemId = item.ID,
					HistoryDate = item.EntryDate,
					SitecoreItem = sitecoreItem,
					LocalItem = localItem,
					SyncStatus = syncStatus,
					SyncAction = syncAction,
					SitecorePath = (sitecoreItem != null) ? sitecoreItem.Path : ((localItem != null) ? localItem.Path : item.ItemPath),
					Project = project
				};
		}

        /// <summary>
        /// Writes one line per entry, or only the count when there are more than 250 entries.
        /// </summary>
        private static void LogHistoryActions(SitecoreProjectNode project, List<HistoryItem> historyList)
        {
            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncFoundChanges, project.Caption);

            if (historyList.Count > 250)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncFoundManyChanges, historyList.Count);
            }
            else
            {
                foreach (var hi in historyList)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow("{0} {1} {2}", hi.EntryDate, hi.Action, hi.ItemPath);
                }
            }
        }

        /// <summary>
        /// Collects new history entries for a project, paging until a query adds nothing new, and
        /// optionally appends synthesized deletions. The result is sorted by `EntryDate`, except
        /// when editing becomes blocked, which returns the entries gathered so far unsorted. The
        /// window start is held locally; the persisted time is advanced only by
        /// `PerformHistoryActions`.
        /// </summary>
        private static List<HistoryItem> GetHistoryForProject(SitecoreProjectNode project, bool performDeleteCheck)
        {
            int retryCount = 0;

            var lastProjectHistoryDownload = GetLastHistoryTime(project);
            TdsServiceSoapClient client;
            try
            {
                client = Support.GetTdsServiceSoapClient(project, true);
            }
            catch (Exception)
            {
                // A project whose client can't be created takes every registered project on the
                // same URL out of the list. The exception is rethrown to the worker.
                string sitecoreWebUrl = project.SitecoreWebUrl;
                lock (_autoSyncListLock)
                {
                    _autoSyncProjects.Where(p => p.SitecoreWebUrl == sitecoreWebUrl).ToList().ForEach(p => _autoSyncProjects.Remove(p));
                }
                throw;
            }
            // Short timeouts of five seconds to open and two seconds to send or receive keep a
            // stalled server from holding the worker. The timeout handler below waits 30 seconds
            // and retries.
            client.Endpoint.Binding.OpenTimeout = new TimeSpan(0, 0, 5);
            client.Endpoint.Binding.ReceiveTimeout = new TimeSpan(0, 0, 2);
            client.Endpoint.Binding.SendTimeout = new TimeSpan(0, 0, 2);
            List<HistoryItem> collectedItems = new List<HistoryItem>();
            while (!_shutdownAutoSync)
            {
                try
                {
                    if (!IsProjectOkToEdit(project))
                        return collectedItems;

                    // Each query starts five minutes before the last entry time seen. For example,
                    // if the stored time is 10:00 and the server returns entries up to 10:03, the
                    // next query starts at 09:58. Repeats from the overlap are removed by
                    // `FilterFoundItems`, and the loop ends on a query with no new ids.
                    HistoryItem[] history = Support.CallServiceWrapper<HistoryItem[]>(client, project, (key) => client.GetLatestHistory(key, project.SitecoreAccessGuid, project.SitecoreDatabase, lastProjectHistoryDownload.AddMinutes(-5)));
                    history = FilterFoundItems(project, history);
                    // Only consecutive failures count toward the retry limit, so a successful
                    // query resets the count.
                    retryCount = 0;
                    List<HistoryItem> newItems = new List<HistoryItem>();
                    if (history.Any())
                    {
                        lastProjectHistoryDownload = history.Max((HistoryItem i) => i.EntryDate);
                        // Entries whose id is already collected are dropped, so each item appears
                        // at most once per batch.
                        newItems.AddRange(history.Where(sh => !collectedItems.Where(hi => hi.ID == sh.ID).Any()));
                    }

                    if (newItems.Any())
                    {
                        collectedItems.AddRange(newItems);
                        continue;
                    }

                    // Builds the ids of every item node in the project cache. `ToDictionary`
                    // throws if two nodes resolve to the same id. The known-item cache first drops
                    // ids no longer in the project, then the server reports which ids it lacks.
                    // Ids the server still has are recorded as known.
                    if (performDeleteCheck)
                    {
                        // perform some cleanup on the project - items that are marked for delete on the local project that are not deleted
                        // let's update the history records to show those items

                        ArrayOfGuid itemGuids = new ArrayOfGuid();
                        var itemCacheInfo = project.Cache.SitecoreCache.GetItemNodes().Select(n => new KnownItemCacheInfo { ItemId = project.Cache.SitecoreCache.GetCacheEntry(n).Id, Path = n.SitecorePath }).ToDictionary(kici => kici.ItemId, kici => kici);
                        itemGuids.AddRange(itemCacheInfo.Keys);
                        project.Cache.KnownItemCache.RemoveDeletedProjectItems(itemGuids);
                        List<Guid> itemsNotOnServer = new List<Guid>();

                        itemsNotOnServer.AddRange(Support.CallServiceWrapper<Guid[]>(client, project, (key) => client.CheckForMissingItems(key, project.SitecoreAccessGuid, project.SitecoreDatabase, itemGuids).ToArray()));
                        HashSet<Guid> itemsNotOnServerHash = new HashSet<Guid>();
                        itemsNotOnServer.ForEach((i) => itemsNotOnServerHash.Add(i));
                        project.Cache.KnownItemCache.AddItemsToKnownList(itemCacheInfo.Keys.Where(i => !itemsNotOnServerHash.Contains(i)).Select(i => itemCacheInfo[i]));

                        List<Guid> foundDeletedItems = new List<Guid>();
                        // The ids the known-item filter returns from the server's missing list,
                        // and which the project cache still holds, become `Deleted` entries dated
                        // now. `DetermineAction` later fetches each one again before removing
                        // anything.
                        foundDeletedItems.AddRange(project.Cache.KnownItemCache.FilterUnknownItems(itemsNotOnServer));
                        collectedItems.AddRange(foundDeletedItems.Where(di => project.Cache.SitecoreCache.GetItemNode(di) != null).Select(di => new HistoryItem()
                        {
                            Action = HistoryAction.Deleted,
                            EntryDate = DateTime.Now,
                            ID = di,
                            ItemPath = project.Cache.SitecoreCache.GetItemNode(di).SitecorePath
                        }));
                    }
                    return collectedItems.OrderBy(i => i.EntryDate).ToList();
                }
                catch (TimeoutException)
                {
                    // Timeouts and busy servers retry after 30 seconds without counting toward the
                    // retry limit.
                    WaitForSeconds(30);
                }
                catch (ServerTooBusyException)
                {
                    WaitForSeconds(30);
                }
                catch (ProtocolException)
                {
                    // Post-increment means the comparison sees 0 to 4 on the first five
                    // consecutive failures, which each wait 120 seconds. The sixth failure sees 5
                    // and shuts auto-sync down, which ends the loop.
                    if (retryCount++ == 5)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncShutdownErrors);
                        _shutdownAutoSync = true;
                    }
                    else
                        WaitForSeconds(120);
                }
                catch (EndpointNotFoundException)
                {
                    if (retryCount++ == 5)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncShutdownNoEndpoint);
                        _shutdownAutoSync = true;
                    }
                    else
                        WaitForSeconds(120);
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncErrorGettingHistory, ex.Message);
                    if (retryCount++ == 5)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncShutdownErrors);
                        _shutdownAutoSync = true;
                    }
                    else
                        WaitForSeconds(120);
                }
            }

            return collectedItems.OrderBy(i => i.EntryDate).ToList();
        }

        /// <summary>
        /// Keeps an entry only when its item wasn't seen for this project or was seen with a
        /// different `EntryDate`, and records the date it keeps. For example, item X returned at
        /// 10:01 twice is kept once, and X returned again at 10:02 is kept. Two entries for one
        /// item in a single response with different dates are both kept.
        /// </summary>
        private static HistoryItem[] FilterFoundItems(SitecoreProjectNode project, HistoryItem[] sitecoreHistory)
        {
            List<HistoryItem> newList = new List<HistoryItem>();
            foreach (var item in sitecoreHistory)
            {
                var key = new FoundItemKey() { ItemID = item.ID, ProjectID = project.ProjectIDGuid };
                if (!_foundItemTouchTime.TryGetValue(key, out DateTime lastTouch) || (lastTouch != item.EntryDate))
                {
                    _foundItemTouchTime[key] = item.EntryDate;
                    newList.Add(item);
                }
            }
            return newList.ToArray();
        }

        /// <summary>
        /// Value-equality key over the item and project ids, which the dictionary needs so that a
        /// new instance matches an old one. The hash combines both ids with XOR.
        /// </summary>
        private class FoundItemKey : IEquatable<FoundItemKey>
        {
            public bool Equals(FoundItemKey other)
            {
                return other != null &&
                        this.ItemID == other.ItemID &&
                        this.ProjectID == other.ProjectID;
            }

            public override bool Equals(object obj)
            {
                return (obj is FoundItemKey) && Equals((FoundItemKey)obj);
            }

            public override int GetHashCode()
            {
                return this.ItemID.GetHashCode() ^ this.ProjectID.GetHashCode();
            }

            public Guid ItemID { get; set; }
            public Guid ProjectID { get; set; }
        }

        /// <summary>
        /// Returns false while a program is being debugged or the project is building. An exception
        /// inside the UI-thread check counts as debugging. A `TimeoutException` from the dispatch
        /// itself is not caught here and reaches the caller.
        /// </summary>
        private static bool IsProjectOkToEdit(SitecoreProjectNode project)
        {
            bool isDebuggingProgram = false;

            Support.DispatchToUIThread(() =>
            {
                try
                {
                    // We try to avoid changing files while debugging though visual studio's restart message isn't as aggressive now
                    // than in the past so check to see if they have made changes...
                    isDebuggingProgram = ExtensibilitySupport.IsDebuggingProgram();
                }
                catch (Exception)
                {
                    isDebuggingProgram = true;
                }
            });

            return isDebuggingProgram == false && project.BuildInProgress == false;
        }

        /// <summary>
        /// A project seen for the first time starts from the current time. Its first query
        /// therefore reaches back only five minutes; for example, a project first seen at 10:00
        /// queries from 09:55.
        /// </summary>
        private static DateTime GetLastHistoryTime(SitecoreProjectNode project)
        {
            if (SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime == null)
                SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime = new Dictionary<Guid, DateTime>();
            if (!SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime.ContainsKey(project.ProjectIDGuid))
                SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime[project.ProjectIDGuid] = DateTime.Now;

            return SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime[project.ProjectIDGuid];
        }

        /// <summary>
        /// Creates the dictionary when absent and overwrites any earlier time for the project.
        /// </summary>
        private static void SetLastHistoryTime(SitecoreProjectNode project, DateTime historyTime)
        {
            if (SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime == null)
                SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime = new Dictionary<Guid, DateTime>();

            SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime[project.ProjectIDGuid] = historyTime;
        }

        /// <summary>
        /// Sleeps in 100 ms steps and returns early once the shutdown flag is set, or immediately
        /// if it's already set. The end time uses `DateTime.Now`, so a clock change alters the
        /// wait.
        /// </summary>
        private static void WaitForSeconds(int seconds)
        {
            var endTime = DateTime.Now.AddSeconds(seconds);

            while (!_shutdownAutoSync)
            {
                System.Threading.Thread.Sleep(100);
                if (endTime < DateTime.Now)
                    break;
            }
        }
    }
}
