/*
 * Polls a Sitecore server's change history for each registered project on one background thread
 * and applies each change to the local project as an add, remove or update. Start and Stop calls
 * edit a shared project list under a lock, and the worker only ever iterates a copy of that list,
 * refreshed after each pass. For each project, GetHistoryForProject fetches entries since the
 * stored last-sync time, DetermineAction compares the server item with the local file to choose an
 * action, and PerformHistoryActions runs that action on the UI thread and advances the stored
 * time. The flags _shutdownAutoSync and _abortCurrentUpdate let callers stop the worker, its waits
 * and an in-progress batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.Controls.Models;
using SollaRo.SitecoreProject.VSIP.Controls.Services;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.AutoSync
{
	internal static class AutoSyncService
	{
		/// <summary>
		/// Registered projects, edited only under _autoSyncListLock; the worker copies it before
		/// iterating, so edits here during a pass take effect on the next pass.
		/// </summary>
		private static List<SitecoreProjectNode> _autoSyncProjects = new List<SitecoreProjectNode>();
		private static object _autoSyncListLock = new object();
		/// <summary>
		/// Null while no worker runs; StartAutoSyncWorker sets it and the worker clears it when it
		/// exits.
		/// </summary>
		private static Thread _autoSyncWorker;
		/// <summary>
		/// Read by the worker loop, the history paging loop and WaitForSeconds, so setting it also
		/// cuts short any wait in progress.
		/// </summary>
		private static bool _shutdownAutoSync;

		private static ISitecoreItemSyncActions _syncActionEngine = new SyncActionEngine(true);
		/// <summary>
		/// Reset at the start of each PerformHistoryActions call, so only a Start, Stop or Shutdown
		/// arriving during that call stops the batch.
		/// </summary>
		private static bool _abortCurrentUpdate = false;

		public static void StartProjectAutoSync(SitecoreProjectNode project)
		{
			lock (_autoSyncListLock)
			{
				// Adding a project already in the list changes nothing, so repeated starts don't
				// make it sync twice per pass.
				if (!_autoSyncProjects.Contains(project))
					_autoSyncProjects.Add(project);
				// Clearing the flag lets a worker that is still winding down after the last
				// project was stopped carry on, or restart itself at its exit check.
				_shutdownAutoSync = false;
				if (_autoSyncWorker == null)
					StartAutoSyncWorker();
				else
					_abortCurrentUpdate = true;
			}
		}

		public static void StopProjectAutoSync(SitecoreProjectNode project)
		{
			lock (_autoSyncListLock)
			{
				if (_autoSyncProjects.Contains(project))
				{
					_autoSyncProjects.Remove(project);
					// Removing the last project makes the worker loop end after its current step.
					if (_autoSyncProjects.Count == 0)
						_shutdownAutoSync = true;
					_abortCurrentUpdate = true;
				}
			}
		}

		public static void ShutdownAutoSync()
		{
			if (_autoSyncWorker != null)
			{
				_shutdownAutoSync = true;
				_abortCurrentUpdate = true;
				try
				{
					// Waits at most 200 ms; if the thread hasn't finished by then this returns
					// anyway and the thread ends on its own once it sees the flags.
					_autoSyncWorker.Join(200);
				}
				catch { }
			}
		}

		/// <summary>
		/// Called only while _autoSyncListLock is held, from StartProjectAutoSync and from the
		/// worker's exit check.
		/// </summary>
		private static void StartAutoSyncWorker()
		{
			_shutdownAutoSync = false;
			_autoSyncWorker = new Thread(AutoSyncWorker);
			_autoSyncWorker.Name = "AutoSyncWorker";
			_autoSyncWorker.Priority = ThreadPriority.BelowNormal;
			_autoSyncWorker.Start();
		}

		public static void AutoSyncWorker()
		{
			try
			{
				// don't try for anything until all the projects are already loaded
				while (!AllProjectsLoaded())
					WaitForSeconds(1);

				// Snapshot so that removals made below and Start/Stop calls from other threads
				// don't disturb the foreach.
				List<SitecoreProjectNode> autoSyncList;
				lock (_autoSyncListLock)
				{ autoSyncList = new List<SitecoreProjectNode>(_autoSyncProjects); }

				// The loop ends on shutdown, when auto sync is turned off in user settings, or
				// when the snapshot has no projects left.
				while (!_shutdownAutoSync && UserSettings.Default.AutoSyncEnabled && autoSyncList.Any())
				{
					var isDebugging = false;
					// The debugger check runs through the UI thread, and the captured flag is read
					// once the dispatch returns.
					Support.DispatchToUIThread(() => { isDebugging = ExtensibilitySupport.IsDebuggingProgram(); });

					// don't try anything if we are debugging
					if (isDebugging)
					{
						WaitForSeconds(5);
					}
					else
					{
						// Only projects with the connector installed and a non-empty access GUID
						// are polled; others stay registered but idle.
						foreach (var project in autoSyncList.Where(p => p.InstallSitecoreConnector && !string.IsNullOrEmpty(p.SitecoreAccessGuid)))
						{
							if (_shutdownAutoSync)
								break;

							// Because the filter above already requires InstallSitecoreConnector,
							// this branch is reached only for an empty SitecoreWebUrl; the project
							// is dropped from the shared list, not from the snapshot being
							// iterated.
							if (string.IsNullOrEmpty(project.SitecoreWebUrl) || !project.InstallSitecoreConnector)
							{
								ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.AutosyncDisabledNoSitecoreWebUrl, project.Caption));
								lock (_autoSyncListLock) { _autoSyncProjects.Remove(project); }
								continue;
							}

							try
							{
								List<HistoryItem> historyList = GetHistoryForProject(project);
								if (historyList.Any())
								{
									bool projectChanged;
									try
									{
										// Code generation is held off while the batch edits the
										// project; the finally resumes it even if an action
										// throws.
										CodeGeneration.Manager.SuspendCodeGeneration(true);
										LogHistoryActions(project, historyList);
										projectChanged = PerformHistoryActions(project, historyList);
									}
									finally
									{ CodeGeneration.Manager.SuspendCodeGeneration(false); }

									// Only when at least one action succeeded is generation run
									// and the project file saved.
									if (projectChanged)
									{
										if (UserSettings.Default.RunCodeGenerationAfterChange)
											CodeGeneration.Manager.ExecuteGeneration(project, null, false);
										ExtensibilitySupport.AutosaveProjectFile(project);
									}
								}
							}
							catch (AbortConnectionException ace)
							{
								ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncWorkerDisabledForProject, new object[] { project.Caption, ace.Message, ace.GetType().Name });
								// Copied to a local so the removal lambda compares every project
								// against this one URL.
								var sitecoreWebUrl = project.SitecoreWebUrl;
								// Every project pointing at the same server is dropped, and the
								// break skips the rest of this pass.
								lock (_autoSyncListLock) { _autoSyncProjects.Where(p => p.SitecoreWebUrl == sitecoreWebUrl).ToList().ForEach(p => _autoSyncProjects.Remove(p)); }
								break;	// don't keep beating the crap out of this broken server
							}
							catch (Exception ex)
							{
								// Any other failure, including exceptions that escape
								// DetermineAction, drops just this project and moves on to the
								// next.
								ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncWorkerDisabledForProject, new object[] { project.Caption, ex.Message, ex.GetType().Name });
								lock (_autoSyncListLock) { _autoSyncProjects.Remove(project); }
							}
						}
						WaitForSeconds(2);
						// Refreshed snapshot picks up projects added or removed during the pass.
						lock (_autoSyncListLock) { autoSyncList = new List<SitecoreProjectNode>(_autoSyncProjects); }
					}
				}
				lock (_autoSyncListLock)
				{
					// If a project was started again after the loop decided to end, for example
					// Stop cleared the list and Start then added a project before this lock, the
					// check below starts a fresh thread; the finally clears the field only while
					// it still points at this thread, so it leaves that new worker in place.
					_autoSyncWorker = null;
					if (!_shutdownAutoSync && UserSettings.Default.AutoSyncEnabled && _autoSyncProjects.Any())
						StartAutoSyncWorker();
				}
			}
			catch (Exception ex)
			{
				// An unexpected exception ends the worker for good; the next StartProjectAutoSync
				// sees a null worker and starts a new one.
				ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncWorkerFailed);
				ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
			}
			finally
			{ lock (_autoSyncListLock) { if (_autoSyncWorker == Thread.CurrentThread) _autoSyncWorker = null; } }
		}

		private static bool AllProjectsLoaded()
		{
			var retVal = false;
			try
			{
				// A timeout on the UI dispatch counts as not loaded, so the worker simply tries
				// again a second later.
				Support.DispatchToUIThread(() =>
				{
					retVal = Solution.AllProjectsLoaded();
				});
				return retVal;
			}
			catch (TimeoutException)
			{
				return false;
			}
		}

		/// <summary>
		/// Gives the sync engine a list view of the current history batch; each entry becomes a
		/// ListViewItem whose tag is a ParsedItemPair marked Different with NoAction, and removals
		/// are recorded as skipped IDs for PerformHistoryActions to check.
		/// </summary>
		class SyncHistoryItemList : ISyncHistoryItemList
		{
			List<HistoryItem> _historyItems;
			SitecoreProjectNode _project;

			public List<Guid> SkippedItemIds { get; set; }

			public SyncHistoryItemList(List<HistoryItem> historyItems, SitecoreProjectNode project)
			{
				_historyItems = historyItems;
				_project = project;
				SkippedItemIds = new List<Guid>();
			}

			public IEnumerable<ListViewItem> GetSyncHistoryItems()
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

			public void RemoveSyncHistoryItem(ListViewItem item)
			{
				// The item must carry a ParsedItemPair tag, as those from GetSyncHistoryItems do;
				// otherwise the cast gives null and this throws.
				SkippedItemIds.Add((item.Tag as ParsedItemPair).ItemId);
			}

			public void RemoveParsedItem(Guid itemId, Guid projectId)
			{ }
		}

		private static bool PerformHistoryActions(SitecoreProjectNode project, List<HistoryItem> historyList)
		{
			bool projectChanged = false;
			_abortCurrentUpdate = false;
            var client = Support.GetTdsServiceSoapClient(project, true);
			var historyItemList = new SyncHistoryItemList(historyList, project);

			foreach (var historyItem in historyList)
			{
				// Stopping here leaves the stored last-sync time at the last processed entry, so
				// the remaining entries are fetched again on the next poll.
				if (!IsProjectOkToEdit(project) || _abortCurrentUpdate)
					break;

				// An item the engine removed earlier in this batch, or one the engine rejects, is
				// skipped but still advances the last-sync time below.
				if (!historyItemList.SkippedItemIds.Contains(historyItem.ID) && _syncActionEngine.IsItemEligibleForSync(project, historyItem.ID, historyItem.ItemPath))
				{
					ParsedItemPair parsedItem = DetermineAction(client, project, historyItem);

					if (parsedItem != null)
					{
						bool actionDone = false;
						// Exceptions inside the UI-thread action are logged and leave actionDone
						// false. Any SyncAction without a case here, such as NoAction, also leaves
						// it false and triggers the warning below.
						Support.DispatchToUIThread(() =>
						{
							try
							{
								switch (parsedItem.SyncAction)
								{
									case SitecoreSyncTreeNode.SyncActions.AddToProject:
										actionDone = _syncActionEngine.DoAddToProject(client, parsedItem);
										break;
									case SitecoreSyncTreeNode.SyncActions.RemoveFromProject:
										actionDone = _syncActionEngine.DoRemoveFromProject(client, parsedItem, historyItemList);
										break;
									case SitecoreSyncTreeNode.SyncActions.UpdateProject:
										_syncActionEngine.DoEnsureParentPath(client, parsedItem);
										actionDone = _syncActionEngine.DoUpdateProject(client, parsedItem, historyItemList);
										break;
								}
							}
							catch (Exception ex)
							{
								ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncError);
								ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
							}
						});

						if (!actionDone)
							ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningAutoSyncActionFailed, new object[] { historyItem.ItemPath, project.Caption });

						projectChanged |= actionDone;
					}

					ExtensibilitySupport.WriteMessageToOutputWindow("Processed {0}", new object[] { historyItem.ItemPath });
				}
				// Stored for every entry reached, whether processed or skipped. An entry at
				// 10:00:00.000 stores 10:00:00.100, so the next history query starts just past it.
				SetLastHistoryTime(project, historyItem.EntryDate.AddMilliseconds(100));
			}

			return projectChanged;
		}

		private static ParsedItemPair DetermineAction(TdsServiceSoapClient client, SitecoreProjectNode project, HistoryItem item)
		{
			SollaRo.SitecoreCommon.Data.Items.IItem sitecoreItem = null;
			var syncStatus = SitecoreSyncTreeNode.SyncStatuses.Same;
			var syncAction = SitecoreSyncTreeNode.SyncActions.NoAction;
            // A deleted entry whose item can still be read from the server is turned into a save,
            // so it is compared like any other change.
            if (item.Action == HistoryAction.Deleted)
			{
				try
				{
					// A FaultException means the item is gone; other exceptions propagate to the
					// worker, which drops the project.
					var sitecoreItemData = Support.CallServiceWrapper(client, project, key => client.GetItem(key, project.SitecoreDatabase, project.SitecoreAccessGuid, item.ID.ToString()));
					if (sitecoreItemData.Length != 0)
					{
						sitecoreItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(System.Text.Encoding.UTF8.GetString(sitecoreItemData));
						// This changes the Action of the HistoryItem in the caller's list.
						item.Action = HistoryAction.Saved;        // this item isn't really deleted, treat it like a save and it will behave correctly
					}
				}
				catch (FaultException)
				{ /* assume that the item doesn't exist and move on. We don't want all History items that were deleted, only ones that are still in Sitecore */}
			}
			else
			{
				// For non-delete entries, any read failure yields a Broken pair without a
				// SyncAction. PerformHistoryActions then finds no matching case and logs the
				// action-failed warning.
				try
				{
					var sitecoreItemData = Support.CallServiceWrapper(client, project, key => client.GetItem(key, project.SitecoreDatabase, project.SitecoreAccessGuid, item.ID.ToString()));
					sitecoreItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(System.Text.Encoding.UTF8.GetString(sitecoreItemData));
				}
				catch (Exception ex)
				{
					ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncItem, new object[] { item.ItemPath, ex.Message });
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

			SollaRo.SitecoreCommon.Data.Items.IItem localItem = null;
			// The local side is the serialized item file from the project cache; a missing node or
			// file leaves localItem null.
			var itemNode = project.Cache.SitecoreCache.GetItemNode(item.ID);
			if (itemNode != null)
			{
				if (System.IO.File.Exists(itemNode.ItemFilePath))
					localItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(System.IO.File.ReadAllText(itemNode.ItemFilePath));
			}

			if (localItem == null)
			{
				// Present on neither side means there is nothing to act on, so the caller skips
				// it.
				if (sitecoreItem == null)
					return null;	// something is still weird, abort
				// Item in Sitecore, but not locally, add
				syncStatus = SitecoreSyncTreeNode.SyncStatuses.MissingInProject;
				syncAction = SitecoreSyncTreeNode.SyncActions.AddToProject;
			}
			else if (sitecoreItem == null)
			{
				syncStatus = SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore;
				// remove item from project
				syncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromProject;
			}
			else if (localItem.Name != sitecoreItem.Name)
			{
				// A name difference is checked first, so an item that was both renamed and moved
				// is reported as Renamed.
				syncStatus = SitecoreSyncTreeNode.SyncStatuses.Renamed;
				// move, no need to try and move directories, just re-serialize
				syncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
			}
			else if (sitecoreItem.Path != localItem.Path)
			{
				syncStatus = SitecoreSyncTreeNode.SyncStatuses.Moved;
				// move, no need to try and move directories, just re-serialize
				syncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
			}
			else
			{
				// Same returns null. SitecoreNewer or Different becomes an update, and any other
				// status keeps NoAction and is passed back as is.
				syncStatus = SitecoreSyncTreeNode.CompareSitecoreFields(project, localItem, sitecoreItem);

				if (syncStatus == SitecoreSyncTreeNode.SyncStatuses.Same)
					return null;        // nothing to do.
				if (syncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer || syncStatus == SitecoreSyncTreeNode.SyncStatuses.Different)
					syncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
			}

			// clear out the field values, we don't want to store all that
			if (sitecoreItem != null) sitecoreItem.RemoveLargeData();
			if (localItem != null) localItem.RemoveLargeData();

			// The path prefers the server item, then the local item, then the path recorded in
			// history.
			return new ParsedItemPair()
			{
				ItemId = item.ID,
				HistoryDate = item.EntryDate,
				SitecoreItem = sitecoreItem,
				LocalItem = localItem,
				SyncStatus = syncStatus,
				SyncAction = syncAction,
				SitecorePath = sitecoreItem != null ? sitecoreItem.Path : localItem != null ? localItem.Path : item.ItemPath,
				Project = project
			};
		}

		private static void LogHistoryActions(SitecoreProjectNode project, List<HistoryItem> historyList)
		{
			ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncFoundChanges, new object[] { project.Caption });
			// More than 250 entries produce one summary line; with 251 entries, for example, none
			// are listed one by one.
			if (historyList.Count > 250)
				ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncFoundManyChanges, new object[] { historyList.Count });
			else
				foreach (var item in historyList)
					ExtensibilitySupport.WriteMessageToOutputWindow("{0} {1} {2}", new object[] { item.EntryDate, item.Action, item.ItemPath });
		}

		private static List<HistoryItem> GetHistoryForProject(SitecoreProjectNode project)
		{
			int failures = 0;
			// The stored time stays unchanged here; the local copy only pages forward within this
			// call.
			var lastProjectHistoryDownload = GetLastHistoryTime(project);
			var client = Support.GetTdsServiceSoapClient(project, true);
			// keep the timeouts short so a waiting connection doesn't stall the sync
			client.Endpoint.Binding.OpenTimeout = new TimeSpan(0, 0, 5);
			// Short timeouts let a hung server return control quickly; timeouts and busy responses
			// then wait 30 seconds and retry without counting as failures.
			client.Endpoint.Binding.ReceiveTimeout = new TimeSpan(0, 0, 2);
			client.Endpoint.Binding.SendTimeout = new TimeSpan(0, 0, 2);
			List<HistoryItem> historyList = new List<HistoryItem>();
			while (!_shutdownAutoSync)
			{
				try
				{
					if (!IsProjectOkToEdit(project))
						return historyList;

					var query = Support.CallServiceWrapper(client, project, key => client.GetLatestHistory(key, project.SitecoreAccessGuid, project.SitecoreDatabase, lastProjectHistoryDownload));
					// Any successful call resets the count shared by the three failure handlers
					// below.
					failures = 0;
					if (query.Length != 0)
					{
						lastProjectHistoryDownload = query.Max(i => i.EntryDate).AddMilliseconds(100);     // for some reason this is flooring at the entry date, so add 100ms to fix
						historyList.AddRange(query);
					}
					else
						return historyList.OrderBy(i => i.EntryDate).ToList();
				}
				catch (TimeoutException)
				{ WaitForSeconds(30); }
				catch (ServerTooBusyException)
				{ WaitForSeconds(30); }
				catch (ProtocolException)
				{
					// The post-increment compares the old value, so five failures in a row each
					// wait 120 seconds and the sixth shuts auto sync down, which ends this loop.
					if (failures++ == 5)
					{
						ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncShutdownErrors);
						_shutdownAutoSync = true;
					}
					else
						WaitForSeconds(120);
				}
				catch (EndpointNotFoundException)
				{
					if (failures++ == 5)
					{
						ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncShutdownNoEndpoint);
						_shutdownAutoSync = true;
					}
					else
						WaitForSeconds(120);
				}
				catch (Exception ex)
				{
					ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncErrorGettingHistory, new object[] { ex.Message });
					if (failures++ == 5)
					{
						ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutoSyncShutdownErrors);
						_shutdownAutoSync = true;
					}
					else
						WaitForSeconds(120);
				}
			}
			return historyList.OrderBy(i => i.EntryDate).ToList();
		}

		private static bool IsProjectOkToEdit(SitecoreProjectNode project)
		{
			bool isDebugging = false;

			Support.DispatchToUIThread(() =>
			{
				// A failing debugger check is treated as debugging, so no edits happen while the
				// state is unknown.
				try { isDebugging = ExtensibilitySupport.IsDebuggingProgram(); }
				catch (Exception) { isDebugging = true; }
			});
			
			return !isDebugging && !project.BuildInProgress;
		}

		private static DateTime GetLastHistoryTime(SitecoreProjectNode project)
		{
			if (SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime == null)
				SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime = new Dictionary<Guid,DateTime>();

			if (!SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime.ContainsKey(project.ProjectIDGuid))
				SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime[project.ProjectIDGuid] = DateTime.Now;

			return SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime[project.ProjectIDGuid];
		}

		private static void SetLastHistoryTime(SitecoreProjectNode project, DateTime historyTime)
		{
			if (SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime == null)
				SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime = new Dictionary<Guid, DateTime>();

			SitecoreProjectPackage.TDSSolutionOptions.ProjectLastAutoSyncTime[project.ProjectIDGuid] = historyTime;
		}

		/// <summary>
		/// wait for 'seconds' seconds. Checking for shutdown during the wait, returns early if it's set
		/// </summary>
		/// <param name="seconds"></param>
		static void WaitForSeconds(Int32 seconds)
		{
			// Sleeps in 100 ms slices, so shutdown is noticed within about 100 ms and the full
			// wait may overrun by up to one slice; _abortCurrentUpdate does not end it early.
			var waitTillTime = DateTime.Now.AddSeconds(seconds);
			while (!_shutdownAutoSync)
			{
				Thread.Sleep(100);
				if (waitTillTime < DateTime.Now)
					break;
			}
		}
	}
}
