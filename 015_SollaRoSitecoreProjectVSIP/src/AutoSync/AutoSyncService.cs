/*
 * Polls a Sitecore server for item history for each registered project, on one background thread,
 * and brings the local project items in line with what changed there. Projects are added and
 * removed under a shared lock; each pass the worker copies the list and skips its work while a
 * debugger is running or projects are still loading. For each project it fetches history since the
 * saved last-sync time and turns each entry into an add, remove or update action by comparing the
 * server item with the local item file. Those actions run on the UI thread, and code generation
 * and a project save may follow. The static flags `_shutdownAutoSync` and `_abortCurrentUpdate`
 * let any caller stop the whole loop or cut short the current batch, and the saved per-project
 * time lets each poll resume where the last one ended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.Controls.Models;
using SollaRo.SitecoreProject.VSIP.Controls.Services;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.Caching;
using CodeGenerationManager = SollaRo.SitecoreProject.VSIP.CodeGeneration.Manager;

namespace SollaRo.SitecoreProject.VSIP.AutoSync
{
    /// <summary>
    /// All state is static, so every registered project shares one worker thread, one action engine
    /// and one set of flags.
    /// </summary>
    internal static class AutoSyncService
    {
        /// <summary>
        /// The one worker thread, or null when none runs. The worker compares itself with this
        /// field on each pass, so pointing it at a new thread makes an older thread leave its
        /// loops.
        /// </summary>
        private static Thread _autoSyncWorker;
        /// <summary>
        /// Projects registered for auto sync. It is touched only under _autoSyncListLock, and the
        /// worker iterates over a copy taken at the start of each pass.
        /// </summary>
        private static List<SitecoreProjectNode> _autoSyncProjects = new List<SitecoreProjectNode>();
        /// <summary>
        /// Guards both _autoSyncProjects and _isSitecore9, which are written from caller threads
        /// and read from the worker.
        /// </summary>
        private static object _autoSyncListLock = new object();
        private static ISitecoreItemSyncActions _syncActionEngine = new SyncActionEngine(true);
        /// <summary>
        /// Stops the worker loop and the history retry loop, and makes WaitForSeconds return early.
        /// It is read and written without the lock.
        /// </summary>
        private static bool _shutdownAutoSync;
        /// <summary>
        /// Set when the project list changes, so PerformHistoryActions stops after the current
        /// item. PerformHistoryActions resets it at the start of each batch.
        /// </summary>
        private static bool _abortCurrentUpdate = false;
        /// <summary>
        /// Last entry date seen for each item and project pair. Each poll asks again from five
        /// minutes before the last download, and FilterFoundItems uses this table to drop entries
        /// an earlier poll already returned.
        /// </summary>
        private static Dictionary<FoundItemKey, DateTime> _foundItemTouchTime = new Dictionary<FoundItemKey, DateTime>();
        /// <summary>
        /// Result of the server version check, cached per project. StartProjectAutoSync clears it,
        /// so every project's server is asked again after any registration.
        /// </summary>
        private static Dictionary<SitecoreProjectNode, bool> _isSitecore9 = new Dictionary<SitecoreProjectNode, bool>();

        /// <summary>
        /// Registers the project once; repeated calls with the same project only re-run the checks
        /// below. If a worker already runs, it is told to abort its current batch so the next pass
        /// sees the new list.
        /// </summary>
        public static void StartProjectAutoSync(SitecoreProjectNode project)
        {
            lock (_autoSyncListLock)
            {
                if (!_autoSyncProjects.Contains(project))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(
                        Resources.AutoSyncStarting,
                        project.Caption, DateTime.Now);
                    _autoSyncProjects.Add(project);
                }
                // Forces the worker to ask each server for its version again on its next pass.
                _isSitecore9.Clear();
                // A new worker is needed when none exists or the existing one has been told to
                // shut down. In the latter case StartAutoSyncWorker replaces the field, and the
                // old thread exits once it sees it no longer matches.
                if (_autoSyncWorker == null || _shutdownAutoSync)
                {
                    StartAutoSyncWorker();
                }
                else
                {
                    _abortCurrentUpdate = true;
                }
            }
        }

        /// <summary>
        /// Unregisters the project; a project that was not registered is ignored. Removing the last
        /// project tells the worker to stop.
        /// </summary>
        public static void StopProjectAutoSync(SitecoreProjectNode project)
        {
            lock (_autoSyncListLock)
            {
                if (_autoSyncProjects.Contains(project))
                {
                    _autoSyncProjects.Remove(project);
                    ExtensibilitySupport.WriteMessageToOutputWindow(
                        Resources.AutoSyncStopping,
                        project.Caption, DateTime.Now);
                    if (_autoSyncProjects.Count == 0)
                    {
                        _shutdownAutoSync = true;
                    }
                    _abortCurrentUpdate = true;
                }
            }
        }

        /// <summary>
        /// Signals the worker to stop and waits at most 200 ms for it to end. The thread may still
        /// be running when this returns, and any error from Join is swallowed.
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
                catch
                {
                }
            }
        }

        /// <summary>
        /// The shutdown flag is cleared before the thread starts so the new worker's loop condition
        /// holds. Replacing _autoSyncWorker also retires any earlier thread, because that thread no
        /// longer equals the field.
        /// </summary>
        private static void StartAutoSyncWorker()
        {
            try
            {
                _shutdownAutoSync = false;
                _autoSyncWorker = new Thread(AutoSyncWorker);
                _autoSyncWorker.Name = "AutoSyncWorker";
                _autoSyncWorker.Priority = ThreadPriority.BelowNormal;
                _autoSyncWorker.Start();
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow("Error starting autosync");
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Main loop of the background thread. It waits for the solution to load, then polls each
        /// eligible project roughly every two seconds until shutdown, until it is replaced, until
        /// auto sync is turned off in settings, or until no projects remain.
        /// </summary>
        public static void AutoSyncWorker()
        {
            try
            {
                // The loaded check runs on the UI thread, and a dispatch timeout counts as not
                // loaded, so the worker checks again one second later.
                while (!AllProjectsLoaded())
                {
                    WaitForSeconds(1);
                }

                // Time of the last delete check for each project. It lives only as long as this
                // thread, so a new worker restarts every 15-second timer.
                var projectSitecoreUpdateTime = new Dictionary<SitecoreProjectNode, DateTime>();
                // One code generation context is reused for every generation run made by this
                // worker.
                var resultContext = new CodeGenerationManager.ExecuteCodeGenContext();

                List<SitecoreProjectNode> autoSyncProjectsCopy;
                lock (_autoSyncListLock)
                {
                    // The pass works on a copy so the lock is not held during network calls.
                    // Changes made by other threads are picked up when the copy is refreshed after
                    // each pass.
                    autoSyncProjectsCopy = new List<SitecoreProjectNode>(_autoSyncProjects);
                }
                while (!_shutdownAutoSync && _autoSyncWorker == Thread.CurrentThread && UserSettings.Default.AutoSyncEnabled && autoSyncProjectsCopy.Any())
                {
                    Action debuggingCheck = () => { };
                    bool isDebugging = false;
                    try
                    {
                        // The debugger check must run on the UI thread. A dispatch timeout is
                        // treated as debugging, so the pass is skipped and retried five seconds
                        // later.
                        debuggingCheck = () => { isDebugging = ExtensibilitySupport.IsDebuggingProgram(); };
                        Support.DispatchToUIThread(debuggingCheck);
                    }
                    catch (TimeoutException)
                    {
                        //maybe we are not in the UI thread then
                        isDebugging = true;
                    }
                    if (isDebugging)
                    {
                        WaitForSeconds(5);
                        continue;
                    }

                    // Only projects with the connector flag and a non-empty access guid are
                    // polled. Other registered projects stay in the list but are passed over.
                    foreach (var project in autoSyncProjectsCopy.Where(p => p.InstallSitecoreConnector && !String.IsNullOrEmpty(p.SitecoreAccessGuid)))
                    {
                        // Stops mid-pass as soon as shutdown is requested or another worker has
                        // taken over.
                        if (_shutdownAutoSync || _autoSyncWorker != Thread.CurrentThread)
                        {
                            break;
                        }
                        // A project without a web URL is removed from the registered list. The
                        // copy being iterated is not affected, so the loop simply continues.
                        if (String.IsNullOrEmpty(project.SitecoreWebUrl) || !project.InstallSitecoreConnector)
                        {
                            ExtensibilitySupport.WriteMessageToOutputWindow(
                                String.Format(
                                    Resources.AutosyncDisabledNoSitecoreWebUrl,
                                    project.Caption));
                            lock (_autoSyncListLock)
                            {
                                _autoSyncProjects.Remove(project);
                            }
                            continue;
                        }
                        try
                        {
                            bool sitecore9HistoryUpdate = false;

                            // The version is asked once per project per registration. The read and
                            // the write are made under the lock because StartProjectAutoSync can
                            // clear the dictionary from another thread.
                            bool versionKnown;
                            lock (_autoSyncListLock)
                            {
                                versionKnown = _isSitecore9.ContainsKey(project);
                            }
                            if (!versionKnown)
                            {
                                try
                                {
                                    var client = Support.GetTdsServiceSoapClient(project, true);
                                    var isHigher = client.IsSitecoreVersionOrHigher(11, 0, 0, 0);
                                    lock (_autoSyncListLock)
                                    {
                                        _isSitecore9[project] = isHigher;
                                    }
                                }
                                catch (EndpointNotFoundException)
                                {
                                    // Failing to reach the endpoint, or an aborted connection,
                                    // during the version check ends the whole worker, not just
                                    // this project. The finally block below then clears
                                    // _autoSyncWorker.
                                    _shutdownAutoSync = true;
                                    return;
                                }
                                catch (AbortConnectionException)
                                {
                                    _shutdownAutoSync = true;
                                    return;
                                }
                                catch (Exception)
                                {
                                    // may not be connected to the server at the moment
                                }
                            }

                            // When the version check failed for another reason, no entry exists
                            // and TryGetValue leaves the flag false, so the check is retried on
                            // the next pass.
                            bool isSitecore9;
                            lock (_autoSyncListLock)
                            {
                                _isSitecore9.TryGetValue(project, out isSitecore9);
                            }
                            // When the flag is set, a delete check is requested at most once per
                            // 15 seconds per project. The first sighting only starts the timer:
                            // with a start at t=0 and passes about 2 s apart, the pass at about
                            // t=16 sees 16 > 15, requests the check and resets the timer.
                            if (isSitecore9)
                            {
                                if (!projectSitecoreUpdateTime.ContainsKey(project))
                                {
                                    projectSitecoreUpdateTime.Add(project, DateTime.Now);
                                }
                                var currentProjectTime = DateTime.Now;
                                var timeSpan = currentProjectTime.Subtract(projectSitecoreUpdateTime[project]);
                                if (timeSpan.TotalSeconds > 15)
                                {
                                    projectSitecoreUpdateTime[project] = DateTime.Now;
                                    sitecore9HistoryUpdate = true;
                                }
                            }

                            List<HistoryItem> updatedItems = GetHistoryForProject(project, sitecore9HistoryUpdate);
                            if (updatedItems.Any())
                            {
                                bool generateCode;
                                try
                                {
                                    // Code generation stays suspended while items are written so
                                    // it does not react to each change. The finally block resumes
                                    // it even when an action throws.
                                    CodeGenerationManager.SuspendCodeGeneration(true);
                                    LogHistoryActions(project, updatedItems);
                                    generateCode = PerformHistoryActions(project, updatedItems);
                                }
                                finally
                                {
                                    CodeGenerationManager.SuspendCodeGeneration(false);
                                }
                                // Generation and the project file save happen only when at least
                                // one action, or a child add, reported success.
                                if (generateCode)
                                {
                                    if (UserSettings.Default.RunCodeGenerationAfterChange)
                                    {
                                        CodeGenerationManager.ExecuteGeneration(project, null, false, true, resultContext);
                                    }
                                    ExtensibilitySupport.AutosaveProjectFile(project);
                                }
                            }
                        }
                        catch (AbortConnectionException ex)
                        {
                            // An aborted connection drops every registered project that shares
                            // this web URL, since they use the same server, and ends this pass.
                            ExtensibilitySupport.WriteMessageToOutputWindow(
                                Resources.ExceptionAutoSyncWorkerDisabledForProject, project.Caption,
                                ex.Message, ex.GetType().Name);
                            var selectedUrl = project.SitecoreWebUrl;
                            lock (_autoSyncListLock)
                            {
                                _autoSyncProjects.Where(p => p.SitecoreWebUrl == selectedUrl).ToList().ForEach(p => _autoSyncProjects.Remove(p));
                            }
                            break;
                        }
                        catch (Exception ex)
                        {
                            // Any other failure drops only this project and ends the pass. The
                            // other projects are polled again after the pause.
                            ExtensibilitySupport.WriteMessageToOutputWindow(
                                Resources.ExceptionAutoSyncWorkerDisabledForProject, project.Caption,
                                ex.Message, ex.GetType().Name);
                            lock (_autoSyncListLock)
                            {
                                _autoSyncProjects.Remove(project);
                            }
                            break;
                        }
                    }
                    // Pauses two seconds between passes, then takes a fresh copy that reflects any
                    // registrations and removals.
                    WaitForSeconds(2);
                    lock (_autoSyncListLock)
                    {
                        autoSyncProjectsCopy = new List<SitecoreProjectNode>(_autoSyncProjects);
                    }
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncWorkerFailed);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
            finally
            {
                lock (_autoSyncListLock)
                {
                    // The field is cleared only if it still refers to this thread, so a newer
                    // worker started meanwhile is not lost.
                    if (_autoSyncWorker == Thread.CurrentThread)
                    {
                        _autoSyncWorker = null;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the solution's loaded check on the UI thread and reads the captured result
        /// afterwards. A dispatch timeout returns false.
        /// </summary>
        private static bool AllProjectsLoaded()
        {
            Action loadedCheck = () => { };
            bool retVal = false;
            try
            {
                loadedCheck = () => { retVal = Solution.AllProjectsLoaded(); };
                Support.DispatchToUIThread(loadedCheck);
                return retVal;
            }
            catch (TimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// Applies the history entries in order and returns true if any action reported success.
        /// Each processed or skipped entry moves the saved time to its entry date plus 100 ms, so
        /// the next poll resumes just after it. Entries left unprocessed after a break keep their
        /// place and are fetched again later.
        /// </summary>
        private static bool PerformHistoryActions(SitecoreProjectNode project, List<HistoryItem> historyList)
        {
            bool generateCode = false;
            // Reset here so that only a list change made during this batch cuts it short.
            _abortCurrentUpdate = false;
            var client = Support.GetTdsServiceSoapClient(project, true);
            var historyItemList = new SyncHistoryItemList(historyList, project);
            foreach (var item in historyList)
            {
                // Stops if a debugger or build has started, or if the project list changed since
                // the batch began.
                if (!IsProjectOkToEdit(project) || _abortCurrentUpdate)
                {
                    break;
                }
                // Items the engine asked to skip earlier in this batch, through historyItemList,
                // and items the engine rules out are marked as done without any action.
                if (historyItemList.SkippedItemIds.Contains(item.ID) || !_syncActionEngine.IsItemEligibleForSync(project, item.ID, item.ItemPath))
                {
                    SetLastHistoryTime(project, item.EntryDate.AddMilliseconds(100));
                    continue;
                }
                // A null result means nothing needs doing for this entry, but its time is still
                // recorded below.
                var parsedItem = DetermineAction(client, project, item);
                if (parsedItem != null)
                {
                    bool result = false;
                    // Project changes run on the UI thread. An exception there is logged and
                    // leaves result false, which produces the warning below.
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
                                    result = _syncActionEngine.DoRemoveFromProject(client, parsedItem, historyItemList);
                                    break;
                                case SitecoreSyncTreeNode.SyncActions.UpdateProject:
                                    // Makes sure the parent path exists before the item itself is
                                    // updated.
                                    _syncActionEngine.DoEnsureParentPath(client, parsedItem);
                                    result = _syncActionEngine.DoUpdateProject(client, parsedItem, historyItemList);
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
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningAutoSyncActionFailed, item.ItemPath, project.Caption);
                    }
                    else if (parsedItem.SyncAction == SitecoreSyncTreeNode.SyncActions.AddToProject)
                    {
                        // After a successful add, the item's children are also added according to
                        // the option on its cache node. The first child add that fails stops the
                        // remaining children.
                        SitecoreItemNode itemNode = project.Cache.SitecoreCache.GetItemNode(parsedItem.ItemId);
                        if (itemNode != null && itemNode.ChildItemSynchronization != ChildItemSynchronizationOptions.DoNotSynchronizeChildren)
                        {
                            var childItems = FindChildItemsInSitecore(client, parsedItem.ItemId, project, itemNode.ChildItemSynchronization);
                            foreach (var parsedChildItem in childItems)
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
                                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningAutoSyncActionFailed, item.ItemPath, project.Caption);
                                    break;
                                }
                            }
                        }
                    }
                    // Once any action succeeds, the flag stays true for the rest of the batch.
                    generateCode = generateCode || result;
                }
                ExtensibilitySupport.WriteMessageToOutputWindow("Processed {0}", item.ItemPath);
                SetLastHistoryTime(project, item.EntryDate.AddMilliseconds(100));
            }
            return generateCode;
        }

        /// <summary>
        /// Reads the parent's direct children from the server and builds an add action for each
        /// child whose item data is not empty. With KeepAllChildrenSynchronized it recurses, so all
        /// direct children come first, followed by each child's subtree in turn. For parent P with
        /// children A and B, where A has child A1, the order is A, B, A1. Each action's history
        /// date is the current UTC time.
        /// </summary>
        internal static IEnumerable<ParsedItemPair> FindChildItemsInSitecore(TdsServiceSoapClient client, Guid parentItemId, SitecoreProjectNode project, ChildItemSynchronizationOptions childItemSynchronizationOption)
        {
            var listToReturn = new List<ParsedItemPair>();
            // The recursion asks the server for the children of every child again, including those
            // whose item data came back empty.
            ChildItem[] children = Support.CallServiceWrapper(client, project, key => client.GetChildren(project.SitecoreDatabase, project.SitecoreAccessGuid, parentItemId.ToString()));
            foreach (var childItem in children)
            {
                byte[] itemData = Support.CallServiceWrapper(client, project,
                    key => client.GetItem(key, project.SitecoreDatabase, project.SitecoreAccessGuid, childItem.ID.ToString()));
                if (itemData.Length > 0)
                {
                    IItem sitecoreItem = Factory.GetItem(Encoding.UTF8.GetString(itemData));
                    listToReturn.Add(new ParsedItemPair()
                    {
                        ItemId = childItem.ID,
                        HistoryDate = DateTime.Now.ToUniversalTime(),
                        SitecoreItem = sitecoreItem,
                        LocalItem = null,
                        SyncStatus = SitecoreSyncTreeNode.SyncStatuses.MissingInProject,
                        SyncAction = SitecoreSyncTreeNode.SyncActions.AddToProject,
                        SitecorePath = sitecoreItem.Path,
                        Project = project
                    });
                }
            }

            // recursive call for grandchildren
            if (childItemSynchronizationOption == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
            {
                foreach (var childItem in children)
                {
                    listToReturn.AddRange(FindChildItemsInSitecore(client, childItem.ID, project, childItemSynchronizationOption));
                }
            }

            return listToReturn;
        }

        /// <summary>
        /// Compares the server item with the local item file and returns the action to take. It
        /// returns null when both sides agree, when neither side exists, or when the item is set to
        /// NeverDeploy.
        /// </summary>
        private static ParsedItemPair DetermineAction(TdsServiceSoapClient client, SitecoreProjectNode project, HistoryItem item)
        {
            IItem sitecoreItem = null;
            SitecoreSyncTreeNode.SyncStatuses syncStatus = SitecoreSyncTreeNode.SyncStatuses.Same;
            SitecoreSyncTreeNode.SyncActions syncAction = SitecoreSyncTreeNode.SyncActions.NoAction;

            // A Deleted entry is confirmed by fetching the item. If the item still exists, the
            // entry is rewritten in place as Saved and treated as a normal change. A
            // FaultException leaves the server item null, which counts as deleted.
            if (item.Action == HistoryAction.Deleted)
            {
                // history can get confused. If it says deleted, make sure by checking for the item first
                try
                {
                    var itemData = Support.CallServiceWrapper(client, project,
                        key => client.GetItem(key, project.SitecoreDatabase, project.SitecoreAccessGuid, item.ID.ToString()));
                    if (itemData.Length > 0)
                    {
                        sitecoreItem = Factory.GetItem(Encoding.UTF8.GetString(itemData));
                        item.Action = HistoryAction.Saved;
                    }
                }
                catch (FaultException)
                {
                }
            }
            else
            {
                try
                {
                    // For any other entry a failed fetch is logged and yields a pair marked
                    // Broken, which carries the history path and no items.
                    var itemData = Support.CallServiceWrapper(client, project,
                        key => client.GetItem(key, project.SitecoreDatabase, project.SitecoreAccessGuid, item.ID.ToString()));
                    sitecoreItem = Factory.GetItem(Encoding.UTF8.GetString(itemData));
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

            {
                IItem localItem = null;
                var itemNode = project.Cache.SitecoreCache.GetItemNode(item.ID);
                // The local item is read only when the cache knows the item and its file exists on
                // disk.
                if (itemNode != null && File.Exists(itemNode.ItemFilePath))
                {
                    localItem = Factory.GetItem(File.ReadAllText(itemNode.ItemFilePath));
                }

                // Missing locally but present on the server means add; present locally but missing
                // on the server means remove. Both missing means the item was created and deleted
                // between polls.
                if (localItem == null)
                {
                    if (sitecoreItem == null)
                    {
                        // Local and sitecore items don't exist yet this item was changed more than once
                        return null;
                    }
                    syncStatus = SitecoreSyncTreeNode.SyncStatuses.MissingInProject;
                    syncAction = SitecoreSyncTreeNode.SyncActions.AddToProject;
                }
                else if (sitecoreItem == null)
                {
                    syncStatus = SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore;
                    syncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromProject;
                }
                else if (itemNode.ItemDeployment != ItemDeploymentOptions.NeverDeploy)
                {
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
                        // When name and path match, fields decide. Same returns null,
                        // SitecoreNewer or Different means update, and any other status keeps
                        // NoAction.
                        syncStatus = SitecoreSyncTreeNode.CompareSitecoreFields(project, localItem, sitecoreItem);
                        if (syncStatus == SitecoreSyncTreeNode.SyncStatuses.Same)
                        {
                            return null;
                        }
                        if (syncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer || syncStatus == SitecoreSyncTreeNode.SyncStatuses.Different)
                        {
                            syncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
                        }
                    }
                }
                else
                {
                    return null; // do nothing for ignored items
                }

                // Called on both items, when present, before the pair is returned.
                if (sitecoreItem != null)
                {
                    sitecoreItem.RemoveLargeData();
                }
                if (localItem != null)
                {
                    localItem.RemoveLargeData();
                }

                // The path is taken from the server item first, then from the local item, then
                // from the history entry.
                return new ParsedItemPair()
                {
                    ItemId = item.ID,
                    HistoryDate = item.EntryDate,
                    SitecoreItem = sitecoreItem,
                    LocalItem = localItem,
                    SyncStatus = syncStatus,
                    SyncAction = syncAction,
                    SitecorePath = sitecoreItem != null ? sitecoreItem.Path : (localItem != null ? localItem.Path : item.ItemPath),
                    Project = project
                };
            }
        }

        /// <summary>
        /// Writes a header line for the project, then one line per entry. For more than 250 entries
        /// only the count is written.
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
                foreach (var item in historyList)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow("{0} {1} {2}", item.EntryDate, item.Action, item.ItemPath);
                }
            }
        }

        /// <summary>
        /// Polls the server repeatedly, starting five minutes before the saved last time. Each poll
        /// adds entries whose IDs are not yet collected, and polling stops when a poll brings
        /// nothing new. With a saved time T, the first call asks from T-5 min; if its newest entry
        /// is at T+2 min, the next asks from T-3 min. FilterFoundItems then drops the repeats, the
        /// list comes back empty, and the method returns. The result is sorted by entry date.
        /// </summary>
        private static List<HistoryItem> GetHistoryForProject(SitecoreProjectNode project, bool performDeleteCheck)
        {
            int errors = 0;
            HistoryItem[] sitecoreHistory;

            var lastProjectHistoryDownload = GetLastHistoryTime(project);

            TdsServiceSoapClient client;
            try
            {
                // If no client can be made, every project sharing this web URL is dropped and the
                // exception is rethrown to the worker, which ends the pass.
                client = Support.GetTdsServiceSoapClient(project, true);
            }
            catch (Exception)
            {
                lock (_autoSyncListLock)
                {
                    _autoSyncProjects.Where(p => p.SitecoreWebUrl == project.SitecoreWebUrl).ToList().ForEach(p => _autoSyncProjects.Remove(p));
                }
                throw;
            }
            // Short timeouts keep a slow server from stalling the worker: 5 s to open, 2 s to send
            // or receive.
            client.Endpoint.Binding.OpenTimeout = new TimeSpan(0, 0, 5);
            client.Endpoint.Binding.ReceiveTimeout = new TimeSpan(0, 0, 2);
            client.Endpoint.Binding.SendTimeout = new TimeSpan(0, 0, 2);

            List<HistoryItem> collectedItems = new List<HistoryItem>();
            while (!_shutdownAutoSync)
            {
                try
                {
                    // A debugger or build starting mid-poll returns what has been collected so
                    // far, unsorted.
                    if (!IsProjectOkToEdit(project))
                    {
                        return collectedItems;
                    }
                    sitecoreHistory = Support.CallServiceWrapper(client, project, key => client.GetLatestHistory(key, project.SitecoreAccessGuid, project.SitecoreDatabase, lastProjectHistoryDownload.AddMinutes(-5)));
                    sitecoreHistory = FilterFoundItems(project, sitecoreHistory);

                    // A successful call resets the failure counter used by the handlers below.
                    errors = 0;
                    List<HistoryItem> filteredItems = new List<HistoryItem>();
                    if (sitecoreHistory.Length > 0)
                    {
                        // Only this local start time advances. The saved time moves only as
                        // PerformHistoryActions finishes entries.
                        lastProjectHistoryDownload = sitecoreHistory.Max(i => i.EntryDate);

                        // filter duplicates
                        filteredItems.AddRange(from sh in sitecoreHistory
                                               where !collectedItems.Where(hi => hi.ID == sh.ID).Any()
                                               select sh);
                    }
                    if (filteredItems.Count > 0)
                    {
                        collectedItems.AddRange(filteredItems);
                    }
                    else
                    {
                        // The delete check sends the IDs of all cached items to the server and
                        // gets back those it lacks. IDs the server has are recorded as known.
                        // Missing IDs pass through KnownItemCache.FilterUnknownItems, and those
                        // still in the project cache become synthetic Deleted entries dated now.
                        if (performDeleteCheck)
                        {
                            var itemGuids = new ArrayOfGuid();
                            var itemCache = project.Cache.SitecoreCache.GetItemNodes();
                            var itemCacheInfo = itemCache.Select(n => new KnownItemCacheInfo()
                            {
                                ItemId = project.Cache.SitecoreCache.GetCacheEntry(n).Id,
                                Path = n.SitecorePath
                            }).ToDictionary(kici => kici.ItemId, kici => kici);
                            itemGuids.AddRange(itemCacheInfo.Keys);
                            project.Cache.KnownItemCache.RemoveDeletedProjectItems(itemGuids);
                            var missingItemGuids = new List<Guid>();
                            missingItemGuids.AddRange(Support.CallServiceWrapper(client, project, key => client.CheckForMissingItems(key, project.SitecoreAccessGuid, project.SitecoreDatabase, itemGuids).ToArray()));
                            var itemsNotOnServerHash = new HashSet<Guid>();
                            missingItemGuids.ForEach(i => itemsNotOnServerHash.Add(i));
                            project.Cache.KnownItemCache.AddItemsToKnownList(
                                itemCacheInfo.Keys.Where(i => !itemsNotOnServerHash.Contains(i)).Select(i => itemCacheInfo[i]));
                            var missingItemsToRemove = new List<Guid>();
                            missingItemsToRemove.AddRange(project.Cache.KnownItemCache.FilterUnknownItems(missingItemGuids));

                            collectedItems.AddRange(
                                missingItemsToRemove.Where(di => project.Cache.SitecoreCache.GetItemNode(di) != null)
                                    .Select(di => new HistoryItem() { Action = HistoryAction.Deleted, EntryDate = DateTime.Now, ID = di, ItemPath = project.Cache.SitecoreCache.GetItemNode(di).SitecorePath }));
                        }

                        // Reached only when a poll brought nothing new, so all history since the
                        // start time has been gathered.
                        return collectedItems.OrderBy(i => i.EntryDate).ToList();
                    }
                }
                catch (TimeoutException)
                {
                    // Timeouts and busy responses wait 30 seconds and retry without counting as
                    // failures.
                    WaitForSeconds(30);
                }
                catch (ServerTooBusyException)
                {
                    WaitForSeconds(30);
                }
                catch (ProtocolException)
                {
                    // Each counted failure waits 120 seconds. The counter is compared before it is
                    // incremented, so failures one to five wait, and the sixth since the last
                    // success stops auto sync and ends the loop.
                    if (errors++ == 5)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncShutdownErrors);
                        _shutdownAutoSync = true;
                    }
                    else
                    {
                        WaitForSeconds(120);
                    }
                }
                catch (EndpointNotFoundException)
                {
                    if (errors++ == 5)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncShutdownNoEndpoint);
                        _shutdownAutoSync = true;
                    }
                    else
                    {
                        WaitForSeconds(120);
                    }
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncErrorGettingHistory, ex.Message);
                    if (errors++ == 5)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncShutdownErrors);
                        _shutdownAutoSync = true;
                    }
                    else
                    {
                        WaitForSeconds(120);
                    }
                }
            }
            // Reached after shutdown; returns whatever was collected, sorted by entry date.
            return collectedItems.OrderBy(i => i.EntryDate).ToList();
        }

        /// <summary>
        /// Dictionary key for _foundItemTouchTime. Two keys are equal when both the item and
        /// project GUIDs match, and the hash XORs the two.
        /// </summary>
        class FoundItemKey : IEquatable<FoundItemKey>
        {
            public Guid ItemID { get; set; }
            public Guid ProjectID { get; set; }

            public bool Equals(FoundItemKey other)
            {
                return other != null && ItemID == other.ItemID && ProjectID == other.ProjectID;
            }

            public override bool Equals(Object obj)
            {
                return obj is FoundItemKey && Equals((FoundItemKey)obj);
            }

            public override int GetHashCode()
            {
                return ItemID.GetHashCode() ^ ProjectID.GetHashCode();
            }
        }

        /// <summary>
        /// Keeps an entry only when this item and project pair has no recorded date, or a different
        /// one, and then records the new date. If item X came back at 10:01 in one poll and again
        /// at 10:01 in the next, the second copy is dropped; a later save at 10:03 passes.
        /// </summary>
        private static HistoryItem[] FilterFoundItems(SitecoreProjectNode project, HistoryItem[] sitecoreHistory)
        {
            List<HistoryItem> filteredHistory = new List<HistoryItem>();
            foreach (var item in sitecoreHistory)
            {
                DateTime previousUpdate;
                var itemKey = new FoundItemKey()
                {
                    ItemID = item.ID,
                    ProjectID = project.ProjectIDGuid
                };
                if (!_foundItemTouchTime.TryGetValue(itemKey, out previousUpdate) || (previousUpdate != item.EntryDate))
                {
                    _foundItemTouchTime[itemKey] = item.EntryDate;
                    filteredHistory.Add(item);
                }
            }
            return filteredHistory.ToArray();
        }

        /// <summary>
        /// Editing is allowed only when no debugger is running and the project is not building. The
        /// debugger check runs on the UI thread, and an exception there counts as debugging.
        /// </summary>
        private static bool IsProjectOkToEdit(SitecoreProjectNode project)
        {
            bool isDebuggingProgram = false;
            Support.DispatchToUIThread(() =>
            {
                try {
                    isDebuggingProgram = ExtensibilitySupport.IsDebuggingProgram();
                } catch (Exception) {
                    isDebuggingProgram = true;
                }
            });
            return !isDebuggingProgram && !project.BuildInProgress;
        }

        /// <summary>
        /// Creates the options dictionary if needed and seeds a project's first time with the
        /// current time. A first sync therefore looks back only five minutes, because of the offset
        /// GetHistoryForProject applies.
        /// </summary>
        private static DateTime GetLastHistoryTime(SitecoreProjectNode project)
        {
            if (SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime == null)
            {
                SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime = new Dictionary<Guid, DateTime>();
            }
            if (!SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime.ContainsKey(project.ProjectIDGuid))
            {
                SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime[project.ProjectIDGuid] = DateTime.Now;
            }

            return SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime[project.ProjectIDGuid];
        }

        /// <summary>
        /// Stores the time in the solution options, keyed by the project GUID. It overwrites any
        /// earlier value, even a later one.
        /// </summary>
        private static void SetLastHistoryTime(SitecoreProjectNode project, DateTime historyTime)
        {
            if (SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime == null)
            {
                SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime = new Dictionary<Guid, DateTime>();
            }
            SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime[project.ProjectIDGuid] = historyTime;
        }

        /// <summary>
        /// Sleeps in 100 ms steps until the time has passed, so a wait can run about 100 ms over.
        /// It returns early once shutdown is requested.
        /// </summary>
        private static void WaitForSeconds(int seconds)
        {
            DateTime endTimeStamp = DateTime.Now.AddSeconds(seconds);
            while (!_shutdownAutoSync)
            {
                Thread.Sleep(100);
                if (endTimeStamp < DateTime.Now)
                {
                    break;
                }
            }
        }

        #region SyncHistoryItemList class

        /// <summary>
        /// We need a ISyncHistoryItemList interface in order to remove skipped items
        /// </summary>
        private class SyncHistoryItemList : ISyncHistoryItemList
        {
            private List<HistoryItem> _historyItems;
            private SitecoreProjectNode _project;

            /// <summary>
            /// IDs the engine removed through RemoveSyncHistoryItem. PerformHistoryActions checks
            /// this list before each entry, so later entries in the batch for these items are
            /// skipped.
            /// </summary>
            public List<Guid> SkippedItemIds
            {
                get;
                set;
            }

            public SyncHistoryItemList(List<HistoryItem> historyItems, SitecoreProjectNode project)
            {
                // Holds the same list PerformHistoryActions iterates, not a copy.
                _historyItems = historyItems;
                _project = project;
                SkippedItemIds = new List<Guid>();
            }

            /// <summary>
            /// Wraps each history entry in a list item whose Tag is a pair marked Different with
            /// NoAction and no items, carrying the ID, date and path the engine can read.
            /// </summary>
            public IEnumerable<ListViewItem> GetSyncHistoryItems()
            {
                return from hi in _historyItems select new ListViewItem()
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
                };
            }

            /// <summary>
            /// Expects Tag to hold a ParsedItemPair, as GetSyncHistoryItems sets it, and records
            /// that item's ID as skipped.
            /// </summary>
            public void RemoveSyncHistoryItem(ListViewItem item)
            {
                SkippedItemIds.Add((item.Tag as ParsedItemPair).ItemId);
            }

            public void RemoveParsedItem(Guid itemId, Guid projectId)
            {
            }
        }

        #endregion SyncHistoryItemList class
    }
}
