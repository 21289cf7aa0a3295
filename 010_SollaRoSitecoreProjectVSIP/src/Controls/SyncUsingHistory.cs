/*
 * A Windows Forms control that lists Sitecore items whose server history shows a change and lets
 * the user decide, row by row, how each one is synchronized with the local project item files.
 * ReLoadHistory starts a background thread that pages through the server history, pairs each item
 * with the item file read from the project cache, and classifies the pair. Each pair is stored in
 * _parsedItems and also tagged onto a list row, and the worker touches both only through Invoke.
 * The user then picks a sync action per row through buttons, shortcuts, double clicks or the
 * floating combo box. DoUpdate_Click applies those actions through the sync action engine, oldest
 * first, and then runs code generation. SetProjects or SetProjectAndRootItem must be called before
 * ReLoadHistory, because both the project list and the history root path come from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.Tasks;
using Microsoft.VisualStudio.Shell;
using SollaRo.SitecoreProject.VSIP.Caching;
using static SollaRo.SitecoreProject.VSIP.CodeGeneration.Manager;
using ExecuteCodeGeneration = SollaRo.SitecoreProject.VSIP.CodeGeneration.Manager;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.Controls.Models;
using SollaRo.SitecoreProject.VSIP.Controls.Services;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
	public partial class SyncUsingHistory : UserControl, ISyncHistoryItemList
	{
		/// <summary>
		/// Projects being synchronized. With exactly one project, the Project column is shrunk to
		/// width 0.
		/// </summary>
		private List<SitecoreProjectNode> _projects = new List<SitecoreProjectNode>();

		/// <summary>
		/// Maps the display text of each sync action back to its enum value. It is filled once in
		/// the static constructor.
		/// </summary>
		private static Dictionary<string, SitecoreSyncTreeNode.SyncActions> _syncActionEnums;

		/// <summary>
		/// Root path passed to GetHistory: "/" when loading whole projects, or the Sitecore path of
		/// the item chosen in SetProjectAndRootItem.
		/// </summary>
		private string _sitecorePath;

		/// <summary>
		/// One entry per item and project pair, so the same item can appear once for each project
		/// that holds it. The background thread reads and writes this only inside Invoke, so all
		/// access happens on the UI thread.
		/// </summary>
		private Dictionary<ParsedItemKey, ParsedItemPair> _parsedItems = new Dictionary<ParsedItemKey, ParsedItemPair>();

		/// <summary>
		/// Projects whose ActiveConfigurationChanged event is already handled. This keeps repeated
		/// reloads from attaching the handler more than once.
		/// </summary>
		private HashSet<SitecoreProjectNode> _monitoredProjects = new HashSet<SitecoreProjectNode>();

		/// <summary>
		/// Index of the first visible row at the last sub-item paint. When it changes the list has
		/// scrolled, and the combo box over the old row must be hidden.
		/// </summary>
		private int _topItemInList = -1;

		/// <summary>
		/// Date passed to GetHistory. It starts at the time of the reload and then moves to the
		/// oldest entry date of each batch received.
		/// </summary>
		private DateTime _lastHistoryDownload;

		/// <summary>
		/// Worker thread of the running history load, or null when none is running. The worker
		/// clears it in its own finally block, which ends the wait loop in CancelBackgroundLoad.
		/// </summary>
		private Thread _backgroundLoadThread;

		/// <summary>
		/// Polled by the worker between batches and between history items. Once set, the worker
		/// stops adding new rows.
		/// </summary>
		private bool _cancelBackgroundLoad;

		/// <summary>
		/// True while ResizeSyncHistoryColumns sets widths, so SyncHistory_ColumnWidthChanged
		/// neither recurses nor saves those widths as user settings.
		/// </summary>
		private bool _resizingColumns;

		/// <summary>
		/// True while SelectItemInList refills the combo box, so its SelectedIndexChanged handler
		/// doesn't treat the refill as a user choice.
		/// </summary>
		private bool _loadingSyncActionSelector;

		/// <summary>
		/// Set to true at the start of every loaded batch. The communication warning in
		/// ParseSitecoreItems can set it to false through the checkbox in its message box.
		/// </summary>
		private bool _displayWarningMessages;

		private ISitecoreItemSyncActions _syncActionEngine;

		/// <summary>
		/// Cached result of Support.GetDpiScaling. It stays null until DpiScaling is first read.
		/// </summary>
		private float? _dpiScaling = null;

		public ToolWindowPane OwnerWindow { get; set; }

		/// <summary>
		/// Dictionary key made of item ID and project ID. Two keys are equal only when both GUIDs
		/// match.
		/// </summary>
		private class ParsedItemKey : IEquatable<ParsedItemKey>
		{
			public Guid ItemId { get; set; }
			public Guid ProjectId { get; set; }

			public bool Equals(ParsedItemKey other)
			{
				// A null or non-key argument is never equal, so Equals(object) with a different
				// type also returns false.
				if (other == null)
					return false;
				return other.ItemId == ItemId && other.ProjectId == ProjectId;
			}

			public override int GetHashCode()
			{
				// XOR of the two GUID hashes. Keys with the same item and project IDs always hash
				// alike, which is all the dictionary requires.
				return this.ItemId.GetHashCode() ^ this.ProjectId.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				return Equals(obj as ParsedItemKey);
			}
		}

		/// <summary>
		/// DPI factor computed on first use. Later reads return the cached value.
		/// </summary>
		private float DpiScaling
		{
			get
			{
				if (!_dpiScaling.HasValue)
					_dpiScaling = Support.GetDpiScaling(this);
				return _dpiScaling.Value;
			}
		}

		/// <summary>
		/// Builds the text-to-action map for eight sync actions. Dictionary.Add would throw if two
		/// actions returned the same display text.
		/// </summary>
		static SyncUsingHistory()
		{
			_syncActionEnums = new Dictionary<string, SitecoreSyncTreeNode.SyncActions>();
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.AddToProject), SitecoreSyncTreeNode.SyncActions.AddToProject);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.AddToSitecore), SitecoreSyncTreeNode.SyncActions.AddToSitecore);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.NoAction), SitecoreSyncTreeNode.SyncActions.NoAction);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.RemoveFromProject), SitecoreSyncTreeNode.SyncActions.RemoveFromProject);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore), SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.UpdateProject), SitecoreSyncTreeNode.SyncActions.UpdateProject);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.UpdateSitecore), SitecoreSyncTreeNode.SyncActions.UpdateSitecore);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.Merge), SitecoreSyncTreeNode.SyncActions.Merge);
		}

		public SyncUsingHistory()
		{
			// Designer controls must exist before the lines below resize them and read settings
			// into their columns.
			this.InitializeComponent();

			this._syncActionEngine = new SyncActionEngine(false);

			// Overrides the designer's fixed ItemHeight of 15 with the control font height plus 4,
			// so diff rows follow the font size.
			this.SitecoreDifferences.ItemHeight = this.Font.Height + 4;
			this.SitecoreDifferences.Width = this.Width - 10;

			// Restores saved column widths at construction, before any history is loaded.
			SetColumnWidths();
		}

		/// <summary>
		/// Restores Date, Status and Sync Action widths from a comma-separated setting. Item Path
		/// is never restored because ResizeSyncHistoryColumns makes it fill the remaining width.
		/// With four values the second one is skipped; for example "145,300,120,140" gives Date
		/// 145, Status 120 and Sync Action 140. With any other count the first three are used in
		/// order, which matches the three-value string written by SyncHistory_ColumnWidthChanged.
		/// </summary>
		private void SetColumnWidths()
		{
			var widths = UserSettings.Default.SyncUsingHistoryColumnWidths;
			if (!string.IsNullOrEmpty(widths))
			{
				// Each entry goes through Support.GetInt with 50 as its fallback argument. Empty
				// entries are dropped before conversion.
				var ints = widths.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Support.GetInt(s, 50)).ToArray();
				if (ints.Length == 4)
				{
					this.SyncHistory.Columns[1].Width = ints[0];
					this.SyncHistory.Columns[3].Width = ints[2];
					this.SyncHistory.Columns[4].Width = ints[3];
				}
				else
				{
					this.SyncHistory.Columns[1].Width = ints[0];
					this.SyncHistory.Columns[3].Width = ints[1];
					this.SyncHistory.Columns[4].Width = ints[2];
				}
				this.ResizeSyncHistoryColumns();
			}

		}

		/// <summary>
		/// Returns 0 for any string that int.TryParse rejects, including null.
		/// </summary>
		private int ParsedInt(string s)
		{
			int result;
			if (int.TryParse(s, out result))
				return result;
			return 0;
		}

		private void Splitter_Panel2_Resize(object sender, EventArgs e)
		{
			// Places the "Sitecore Item:" label at the horizontal middle of the diff list, above
			// the right half of the list.
			this.SitecoreItem.Left = this.SitecoreDifferences.ClientSize.Width / 2;
			this.SitecoreDifferences.Invalidate();
		}

		private void Splitter_Panel2_Paint(object sender, PaintEventArgs e)
		{
			// Draws a dark gray separator one pixel above the diff list, under the two labels.
			e.Graphics.DrawLine(Pens.DarkGray, 0, this.SitecoreDifferences.Top - 1, this.Width, this.SitecoreDifferences.Top - 1);
		}

		/// <summary>
		/// Lays out the history list inside the top panel. Below 580 pixels of panel width the list
		/// keeps a width of 580 and the panel scrolls horizontally. The combo box is hidden first
		/// because rows may move.
		/// </summary>
		private void Splitter_Resize(object sender, EventArgs e)
		{
			this.SyncActionSelector.Visible = false;
			this.SyncHistory.Height = this.Splitter.Panel1.ClientSize.Height;
			if (this.Splitter.Panel1.Width <= 580)
			{
				this.SyncHistory.Width = 580;
				this.Splitter.Panel1.AutoScroll = true;
			}
			else
			{
				this.SyncHistory.Width = this.Splitter.Panel1.ClientSize.Width;
				this.Splitter.Panel1.AutoScroll = false;
			}
			this.ResizeSyncHistoryColumns();
			// The list height is set again after the column widths have been recalculated.
			this.SyncHistory.Height = this.Splitter.Panel1.ClientSize.Height;
			this.SyncHistory.Refresh();
		}

		private void Splitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			// Reuses the resize layout. Splitter_Resize ignores both of its arguments, so passing
			// null is harmless.
			this.Splitter_Resize(sender, null);
		}

		/// <summary>
		/// Reloads the list after three checks, in this order: every project has a Sitecore URL,
		/// all URLs normalize to one server, and at least one project has its connector. Only one
		/// client is then needed, taken from the first project. For projects A at url1 and B at
		/// url2, the warning lists "A-&gt; url1" and "B-&gt; url2" on separate lines.
		/// </summary>
		internal void ReLoadHistory()
		{
			// An empty project list does nothing, not even clearing the list.
			if (!this._projects.Any())
				return;

			if (this._projects.Any(p => string.IsNullOrEmpty(p.SitecoreWebUrl)))
			{
				var missingProjects = string.Join(", ", this._projects.Where(p => string.IsNullOrEmpty(p.SitecoreWebUrl)).Select(p => p.Caption));
				Support.ShowWarningMessage(string.Format(Resources.PleaseSetTheSitecoreUrl, missingProjects), MessageBoxButtons.OK);
				return;
			}
			if (this._projects.Select(p => p.SitecoreWebUrl.NormalizeSitecoreWebUrl()).Distinct().Count() != 1)
			{
				var missingProjects = string.Join("\r\n", this._projects.GroupBy(p => p.SitecoreWebUrl.NormalizeSitecoreWebUrl()).Select(g => string.Join(", ", g.Select(project => project.Caption)) + "-> " + g.Key));
				Support.ShowWarningMessage(string.Format(Resources.WarningAllProjectMustPointAtTheSameSitecore, missingProjects), MessageBoxButtons.OK);
				return;
			}
			// When every project lacks the connector nothing is loaded. If only some lack it,
			// loading still goes ahead, and LoadHistoryIntoListView skips those projects.
			if (this._projects.DisplayProjectMissingConnector().Count() == this._projects.Count())
			{
				return;
			}

			foreach (SitecoreProjectNode p in this._projects)
			{
				if (!_monitoredProjects.Contains(p))
				{
					p.GlobalSolutionEvents.ActiveConfigurationChanged += this.GlobalPropetyHandler_ActiveConfigurationChanged;
					_monitoredProjects.Add(p);
				}
			}

			// A running load is stopped before the list is cleared; otherwise the old worker could
			// add rows for the old query after the clear.
			this.CancelBackgroundLoad();
			this.ClearControls();
			this.SitecoreDifferences.Items.Clear();
			this._lastHistoryDownload = DateTime.Now;
			var client = this._projects.First().GetTdsServiceSoapClient(true);
			this._cancelBackgroundLoad = false;
			// Worker body. Any control access goes through Invoke, because only the UI thread may
			// touch the controls.
			this._backgroundLoadThread = new Thread(() =>
			{
				var foundGuids = new HashSet<Guid>();
				try
				{
					this.Invoke(new Action(() =>
					{
						this.Cancel.Visible = true;
						this.RefreshSync.Visible = false;
					}));
					var downloadDeleteItmes = client.IsSitecoreVersionOrHigher(11, 0, 0, 0);
					// Loads batches until one brings no new items or a cancel is requested.
					while (this.LoadMoreHistoryItems(client, foundGuids, downloadDeleteItmes))
					{
						downloadDeleteItmes = false;
						if (this._cancelBackgroundLoad)
							break;
					}
					this.Invoke(new Action(() =>
					{
						this.ItemDownloadStatus.Text = Resources.SyncUsingHistoryComplete;
					}));
				}
				catch (Exception ex)
				{
					ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
					var message = ex.Message;
					// Only the first line of the exception message goes into the error box; the
					// full exception goes to the output window.
					var index = message.IndexOf("\n");
					if (index != -1)
						message = message.Substring(0, index);
					this.Invoke(new Action(() =>
																	{
																		Support.ShowErrorMessage(string.Format(Resources.SyncUsingHistorySyncException, message), MessageBoxButtons.OK);
																	}));
				}
				finally
				{
					// Restores the Refresh button on success, error and cancel alike. Clearing the
					// thread field lets the wait loop in CancelBackgroundLoad finish.
					this.Invoke(new Action(() =>
																	{
																		this.Cancel.Visible = false;
																		this.RefreshSync.Visible = true;
																		this.ResizeSyncHistoryColumns();
																	}));
					this._backgroundLoadThread = null;
				}
			});
			this._backgroundLoadThread.Start();
		}

		/// <summary>
		/// A configuration change drops all rows and parsed pairs. The list stays empty until the
		/// next reload.
		/// </summary>
		private void GlobalPropetyHandler_ActiveConfigurationChanged(object sender, EventArgs e)
		{
			this.ClearControls();
		}

		/// <summary>
		/// Stops a running load and waits for it to end. The wait pumps messages with
		/// Application.DoEvents instead of blocking: the worker's Invoke calls need the UI thread,
		/// so a blocking wait would never return.
		/// </summary>
		internal void CancelBackgroundLoad()
		{
			if (this._backgroundLoadThread != null && this._backgroundLoadThread.IsAlive)
			{
				this._cancelBackgroundLoad = true;
				// Disabling the control keeps user input from reaching it while DoEvents pumps
				// messages.
				this.Enabled = false;
				while (this._backgroundLoadThread != null && this._backgroundLoadThread.IsAlive)
				{
					Application.DoEvents();
				}
				this.Enabled = true;
				this.ItemDownloadStatus.Text = Resources.SyncUsingHistoryCanceled;
				this._backgroundLoadThread = null;
				this._cancelBackgroundLoad = false;
				this.Cancel.Visible = false;
				this.RefreshSync.Visible = true;
			}
		}

		/// <summary>
		/// Fetches one batch of history, up to 500 entries per call, and adds the unseen items to
		/// the list. It returns false when the batch had nothing new, which ends the loop in
		/// ReLoadHistory.
		/// </summary>
		private bool LoadMoreHistoryItems(TdsServiceSoapClient client, HashSet<Guid> foundGuids, bool downloadDeleteItems)
		{
			var sitecoreHistory = new List<HistoryItem>();
			// One GetHistory call per Sitecore database, compared case-insensitively, using the
			// first project of each group. For example, projects on "master", "Master" and "web"
			// make two calls.
			var projectsGroupedOnSitecoreDatabase = this._projects.GroupBy(p => p.SitecoreDatabase.ToLower()).Select(p => new { Project = p.First() });
			foreach (var p in projectsGroupedOnSitecoreDatabase)
			{
				var project = p.Project;
				sitecoreHistory.AddRange(Support.CallServiceWrapper<HistoryItem[]>(client, project, (key) =>
											client.GetHistory(key, project.SitecoreAccessGuid, project.SitecoreDatabase, this._sitecorePath, this._lastHistoryDownload, 500)));
			}
			var deletedHistoryItems = new Dictionary<Guid, HistoryItem>();
			if (downloadDeleteItems)
			{
				CalculateDeletedItems(client, deletedHistoryItems);
			}
			// Drops IDs seen in earlier batches, adds the detected deletions, and sorts newest
			// first.
			var newSitecoreHistory = sitecoreHistory.Where(hi => !foundGuids.Contains(hi.ID)).Union(deletedHistoryItems.Values).OrderByDescending(hi => hi.EntryDate).ToArray();
			// Records every ID of this batch, including deletions, so later batches skip them.
			RemoveGuidsAlreadyInList(foundGuids, newSitecoreHistory);
			if (newSitecoreHistory.Length > 0)
			{
				// The oldest entry date becomes the next query date. For a batch dated 10:05,
				// 10:03 and 10:01, the next call passes 10:01.
				this._lastHistoryDownload = newSitecoreHistory.Last().EntryDate;
				this.LoadHistoryIntoListView(client, newSitecoreHistory);
				return true;
			}
			return false;
		}

		/// <summary>
		/// For each project, asks the server which cached item IDs no longer exist. It turns the
		/// IDs that FilterUnknownItems keeps, and that are still in the project's cache, into
		/// Deleted history entries. An ID found missing by several projects is added only once.
		/// </summary>
		private void CalculateDeletedItems(TdsServiceSoapClient client, Dictionary<Guid, HistoryItem> deletedHistoryItems)
		{
			foreach (var project in this._projects)
			{
				var itemsNotInArchive = new List<Guid>();

				// Maps each cached item node to its ID and Sitecore path. The map is used both for
				// the server query and for updating the known-item cache.
				var itemCacheInfo = project.Cache.SitecoreCache.GetItemNodes().Select(n => new KnownItemCacheInfo()
					{
						ItemId = project.Cache.SitecoreCache.GetCacheEntry(n).Id,
						Path = n.SitecorePath,
					}).ToDictionary(kici => kici.ItemId, kici => kici);

				project.Cache.KnownItemCache.RemoveDeletedProjectItems(itemCacheInfo.Keys);
				itemsNotInArchive.AddRange(Support.CallServiceWrapper<Guid[]>(client, project, (key) =>
					{
						var guidIds = new ArrayOfGuid();
						guidIds.AddRange(itemCacheInfo.Keys.Distinct());
						return client.CheckForMissingItems(key, project.SitecoreAccessGuid, project.SitecoreDatabase, guidIds).ToArray();
					}));
				var itemsNotOnServerHash = new HashSet<Guid>();
				itemsNotInArchive.ForEach(i => itemsNotOnServerHash.Add(i));
				// IDs the server still has are recorded as known items, together with their paths.
				project.Cache.KnownItemCache.AddItemsToKnownList(itemCacheInfo.Keys.Where(i => !itemsNotOnServerHash.Contains(i)).Select(i => itemCacheInfo[i]));
				var foundDeletedIds = project.Cache.KnownItemCache.FilterUnknownItems(itemsNotInArchive);
				// Deleted entries are dated now, so the descending sort in LoadMoreHistoryItems
				// puts them first.
				foundDeletedIds.Where(di => project.Cache.SitecoreCache.GetItemNode(di) != null).Select(di =>
					new HistoryItem()
												{
													Action = HistoryAction.Deleted,
													EntryDate = DateTime.Now,
													ID = di,
													ItemPath = project.Cache.SitecoreCache.GetItemNode(di).SitecorePath
												}).ToList().ForEach(hi =>
												{
													if (!deletedHistoryItems.ContainsKey(hi.ID))
														deletedHistoryItems.Add(hi.ID, hi);
												});
			}
		}

		/// <summary>
		/// Despite its name, this adds every ID of the batch to foundGuids, so it must run after
		/// the filter that reads that set.
		/// </summary>
		private static void RemoveGuidsAlreadyInList(HashSet<Guid> foundGuids, HistoryItem[] sitecoreHistory)
		{
			sitecoreHistory.ToList().ForEach(hi => foundGuids.Add(hi.ID));
		}

		/// <summary>
		/// Runs on the worker thread. For each history entry and each project that has the
		/// connector and an access GUID, it builds a pair unless that pair already exists. Items
		/// missing from the project also bring their Sitecore children in, each with no action
		/// chosen. The client width is read once to spot later scrollbar changes.
		/// </summary>
		private void LoadHistoryIntoListView(TdsServiceSoapClient client, HistoryItem[] sitecoreHistory)
		{
			this._displayWarningMessages = true;

			var clientWidth = SyncHistory.ClientSize.Width;
			foreach (var historyItem in sitecoreHistory)
			{
				if (this._cancelBackgroundLoad)
					return;
				this.Invoke(new Action(() =>
				{
					this.ItemDownloadStatus.Text = historyItem.EntryDate.ToString("yyyy-MM-dd hh:mm:ss tt") + " " + historyItem.ItemPath;
				}));
				foreach (var project in this._projects.Where(p => p.InstallSitecoreConnector && !string.IsNullOrEmpty(p.SitecoreAccessGuid)))
				{
					// The lookup runs inside Invoke because _parsedItems is only touched on the UI
					// thread.
					if ((bool)this.Invoke(new Func<bool>(() => this._parsedItems.ContainsKey(new ParsedItemKey() { ItemId = historyItem.ID, ProjectId = project.ProjectIDGuid }))))
						continue;
					var pi = ParseSitecoreItems(client, project, historyItem);
					if (pi == null)
						continue;

					this.ProcessParsedItemPair(clientWidth, project, pi);

					if (pi.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject)
					{
						var childItems = SollaRo.SitecoreProject.VSIP.AutoSync.AutoSyncService.FindChildItemsInSitecore(client, pi.ItemId, project, ChildItemSynchronizationOptions.KeepAllChildrenSynchronized);
						foreach (var childItem in childItems)
						{
							if ((bool)this.Invoke(new Func<bool>(() => this._parsedItems.ContainsKey(new ParsedItemKey() { ItemId = childItem.ItemId, ProjectId = project.ProjectIDGuid }))))
								continue;
							// Offsets each child's date by its path length in milliseconds.
							// DoSelectedUpdates sorts by date, so children sort after their
							// parent. For example, a parent at 10:00:00.000 and a child path of 24
							// characters gives 10:00:00.024.
							childItem.HistoryDate = pi.HistoryDate.AddMilliseconds(childItem.SitecorePath.Length);
							childItem.SyncAction = SitecoreSyncTreeNode.SyncActions.NoAction;

							this.ProcessParsedItemPair(clientWidth, project, childItem);
						}
					}
				}
			}
		}

		/// <summary>
		/// Registers a pair and adds its row, unless the pair lies under an item already listed as
		/// moved or renamed. A moved or renamed item first removes the rows of items under its
		/// path. The check and the registration share one Invoke, so no other pair can be
		/// registered between them.
		/// </summary>
		private void ProcessParsedItemPair(int clientWidth, SitecoreProjectNode project, ParsedItemPair parsedItem)
		{
			var isChildOfRenamedItem = (bool)this.Invoke(new Func<bool>(() =>
			{
				if (this.IsChildOfRenamedItem(parsedItem))
					return true;

				if (parsedItem.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved || parsedItem.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MoveRename || parsedItem.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Renamed)
					this.RemoveEntriesForChildItems(parsedItem);
				this._parsedItems.Add(new ParsedItemKey() { ItemId = parsedItem.ItemId, ProjectId = project.ProjectIDGuid }, parsedItem);
				return false;
			}));
			if (isChildOfRenamedItem)
				return;
			ExtensibilitySupport.WriteMessageToOutputWindow("Found: {0}, {1}, {2}", parsedItem.HistoryDate.ToString("yyyy-MM-dd hh:mm:ss tt"), parsedItem.SitecorePath, parsedItem.SyncStatus);
			// Builds the five cells in the designer's column order. The Status and Sync Action
			// cells carry their enums in Tag, which the drawing, selection and action code read
			// back. New rows always start with no action shown.
			this.Invoke(new Action(() =>
																						{
																							var pair = parsedItem;
																							ListViewItem item = new ListViewItem(pair.Project.Caption);
																							item.Tag = pair;
																							item.SubItems.Add(new ListViewItem.ListViewSubItem(item, pair.HistoryDate.ToString("yyyy-MM-dd hh:mm:ss tt")));
																							item.SubItems.Add(new ListViewItem.ListViewSubItem(item, pair.SitecorePath));
																							var statusSubItem = new ListViewItem.ListViewSubItem(item, SitecoreSyncTreeNode.GetSyncStatusText(pair.SyncStatus));
																							statusSubItem.Tag = pair.SyncStatus;
																							item.SubItems.Add(statusSubItem);
																							var actionSubItem = new ListViewItem.ListViewSubItem(item, SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.NoAction));
																							actionSubItem.Tag = SitecoreSyncTreeNode.SyncActions.NoAction;
																							item.SubItems.Add(actionSubItem);
																							this.SyncHistory.Items.Add(item);
																							// If adding the row changed the client width, for
																							// example when a scrollbar appears, the layout is
																							// run again.
																							if (clientWidth != this.SyncHistory.ClientSize.Width)
																								this.Splitter_Resize(null, null);

																						}));
		}

		/// <summary>
		/// Removes, from both the list and _parsedItems, every pair of the same project whose
		/// Sitecore path starts with the Sitecore or project path of the given pair. "?" stands in
		/// for a missing side, so it matches no path that starts with "/".
		/// </summary>
		private void RemoveEntriesForChildItems(ParsedItemPair parsedItem)
		{
			var sitecorePath = "?";
			var projectPath = "?";
			if (parsedItem.SitecoreItem != null)
				sitecorePath = parsedItem.SitecoreItem.Path.ToLower();
			if (parsedItem.LocalItem != null)
				projectPath = parsedItem.LocalItem.Path.ToLower();
			var itemsToRemove = new List<ParsedItemPair>();
			// Matches are collected first, because removing entries while enumerating the
			// dictionary would throw.
			foreach (var pi in this._parsedItems.Values)
			{
				if (pi.SitecoreItem != null)
				{
					var test = pi.SitecoreItem.Path.ToLower();
					if (test.StartsWith(sitecorePath) || test.StartsWith(projectPath))
					{
						if (pi.Project == parsedItem.Project)
							itemsToRemove.Add(pi);
					}
				}
			}
			// Called from within the Invoke in ProcessParsedItemPair, so this runs on the UI
			// thread directly.
			this.Invoke(new Action(() =>
			{
				foreach (var pi in itemsToRemove)
				{
					this.SitecoreDifferences.Items.Clear();
					ListViewItem targetListItem = null;
					foreach (ListViewItem li in this.SyncHistory.Items)
					{
						if (li.Tag == pi)
						{
							targetListItem = li;
							break;
						}
					}
					if (targetListItem != null)
						this.SyncHistory.Items.Remove(targetListItem);
					if (this._parsedItems.ContainsKey(new ParsedItemKey() { ItemId = pi.ItemId, ProjectId = parsedItem.Project.ProjectIDGuid }))
						this._parsedItems.Remove(new ParsedItemKey() { ItemId = pi.ItemId, ProjectId = parsedItem.Project.ProjectIDGuid });
				}
			}));
		}

		/// <summary>
		/// True when either path of the new pair starts with the path of a moved, renamed or
		/// move-renamed pair of the same project. For example, with "/sitecore/content/home2"
		/// listed as renamed, "/sitecore/content/home2/news" is skipped.
		/// </summary>
		private bool IsChildOfRenamedItem(ParsedItemPair parsedItem)
		{
			var sitecorePath = "?";
			var projectPath = "?";
			if (parsedItem.SitecoreItem != null)
				sitecorePath = parsedItem.SitecoreItem.Path.ToLower();
			if (parsedItem.LocalItem != null)
				projectPath = parsedItem.LocalItem.Path.ToLower();
			foreach (var pi in this._parsedItems.Values)
			{
				if (pi.Project != parsedItem.Project)
					continue;
				if (pi.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved || pi.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MoveRename || pi.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Renamed)
				{
					var test = pi.SitecorePath.ToLower();
					if (sitecorePath.StartsWith(test) || projectPath.StartsWith(test))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Fetches the server item and reads the local item file, then classifies the pair. It
		/// returns null when the item is ineligible, identical on both sides, set to never deploy,
		/// or absent on both sides.
		/// </summary>
		private ParsedItemPair ParseSitecoreItems(TdsServiceSoapClient client, SitecoreProjectNode project,
			HistoryItem historyItem)
		{
			IItem sitecoreItem = null;
			var syncStatus = SitecoreSyncTreeNode.SyncStatuses.Same;
			if (!this._syncActionEngine.IsItemEligibleForSync(project, historyItem.ID, historyItem.ItemPath))
				return null;
			// A fault saying "Duplicate item" marks the pair Duplicate, "not found" leaves the
			// server item null, and any other fault is rethrown to the worker's error handler.
			if (historyItem.Action != HistoryAction.Deleted)
			{
				try
				{
					var content = Support.CallServiceWrapper<byte[]>(client, project,
						key => client.GetItem(key, project.SitecoreDatabase, project.SitecoreAccessGuid, historyItem.ID.ToString()));
					sitecoreItem = Factory.GetItem(Encoding.UTF8.GetString(content));
				}
				catch (FaultException ex)
				{
					if (ex.Message.Contains("Duplicate item"))
						syncStatus = SitecoreSyncTreeNode.SyncStatuses.Duplicate;
					else if (ex.Message.Contains("not found"))
						sitecoreItem = null;
					else
						throw;
				}
				catch (CommunicationException ex)
				{
					// A communication error produces a Broken pair instead of stopping the load.
					// The warning is shown until the user clears its "continue to show" checkbox.
					if (this._displayWarningMessages)
					{
						var showWarning = true;
						Support.DispatchToUIThread(() => Support.ShowWarningMessage(string.Format(Resources.ExceptionCommunicationExceptionSyncing, this._sitecorePath, ex.Message), MessageBoxButtons.OK, Resources.WarningContinueToShowCheck, ref showWarning));
						this._displayWarningMessages = showWarning;
					}
					ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionCommunicationExceptionSyncing, this._sitecorePath, ex.Message);
					ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
					var couldNotReadpair = new ParsedItemPair()
					{
						ItemId = historyItem.ID,
						HistoryDate = historyItem.EntryDate,
						SitecoreItem = null,
						LocalItem = null,
						SyncStatus = SitecoreSyncTreeNode.SyncStatuses.Broken,
						SitecorePath = historyItem.ItemPath,
						Project = project
					};
					return couldNotReadpair;
				}
			}
			else
			{
				// A deleted entry is still looked up. If the item exists again it is treated as
				// saved, and a fault leaves the server item null.
				try
				{
					var content = Support.CallServiceWrapper<byte[]>(client, project,
						key => client.GetItem(key, project.SitecoreDatabase, project.SitecoreAccessGuid, historyItem.ID.ToString()));
					sitecoreItem = Factory.GetItem(Encoding.UTF8.GetString(content));
					historyItem.Action = HistoryAction.Saved;
				}
				catch (FaultException)
				{

				}
			}
			// Eligibility is checked again with the server's current ID and path, which can differ
			// from the path in the history entry.
			if (sitecoreItem != null)
			{
				if (!this._syncActionEngine.IsItemEligibleForSync(project, sitecoreItem.ID, sitecoreItem.Path))
					return null;
			}

			IItem localItem = null;

			// The local side is the item file recorded in the project cache node; a missing node
			// or file leaves it null.
			var itemNode = project.Cache.SitecoreCache.GetItemNode(historyItem.ID);
			if (itemNode != null && File.Exists(itemNode.ItemFilePath))
				localItem = Factory.GetItem(File.ReadAllText(itemNode.ItemFilePath));

			// Classification order: a server-reported Duplicate is kept; only a server item gives
			// MissingInProject; only a local item gives MissingInSitecore; a different name gives
			// Renamed; a different path gives Moved; otherwise the fields are compared.
			if (syncStatus == SitecoreSyncTreeNode.SyncStatuses.Duplicate)
			{
				// keep the status reported by the server
			}
			else if (localItem == null)
			{
				if (sitecoreItem == null)
					return null;
				syncStatus = SitecoreSyncTreeNode.SyncStatuses.MissingInProject;
			}
			else if (sitecoreItem == null)
					syncStatus = SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore;
			else if (itemNode.ItemDeployment != ItemDeploymentOptions.NeverDeploy)
			{
				if (localItem.Name != sitecoreItem.Name)
				{
					syncStatus = SitecoreSyncTreeNode.SyncStatuses.Renamed;
				}
				else if (sitecoreItem.Path != localItem.Path)
					syncStatus = SitecoreSyncTreeNode.SyncStatuses.Moved;
				else
				{
					// Items that compare equal are left out of the list entirely.
					syncStatus = SitecoreSyncTreeNode.CompareSitecoreFields(project, localItem, sitecoreItem);
					if (SitecoreSyncTreeNode.SyncStatuses.Same == syncStatus)
						return null;
				}
			}
			else
				return null;
			// Large data is stripped from both items before they are kept in the pair.
			if (sitecoreItem != null)
				sitecoreItem.RemoveLargeData();
			if (localItem != null)
				localItem.RemoveLargeData();
			var parsedItem = new ParsedItemPair()
				{
					ItemId = historyItem.ID,
					HistoryDate = historyItem.EntryDate,
					SitecoreItem = sitecoreItem,
					LocalItem = localItem,
					SyncStatus = syncStatus,
					SitecorePath = sitecoreItem != null ? sitecoreItem.Path : localItem != null ? localItem.Path : historyItem.ItemPath,
					Project = project
				};
			return parsedItem;
		}

		/// <summary>
		/// Draws the rows. The Status column uses the color of each sync status and the other
		/// columns use the window colors. Selected rows use the highlight colors everywhere.
		/// </summary>
		private void SyncHistory_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			// A different top row means the list has scrolled, so the combo box, positioned over a
			// row, is hidden.
			if (this._topItemInList != this.SyncHistory.TopItem.Index)
			{
				this._topItemInList = this.SyncHistory.TopItem.Index;
				this.SyncActionSelector.Visible = false;
			}
			var myListView = (ListView)sender;
			if (e.ColumnIndex == 3)
			{
				var syncStatus = (SitecoreSyncTreeNode.SyncStatuses)e.SubItem.Tag;
				if (e.Item.Selected)
				{
					e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
					e.Graphics.DrawString(e.SubItem.Text, myListView.Font, SystemBrushes.HighlightText, e.Bounds);
				}
				else
				{
					using (Brush brush = new SolidBrush(SitecoreSyncTreeNode.GetSyncStatusColor(syncStatus)))
					{
						e.Graphics.DrawString(e.SubItem.Text, myListView.Font, brush, e.Bounds);
					}
				}
			}
			else if (e.ColumnIndex == 0 || e.ColumnIndex == 1 || e.ColumnIndex == 2 || e.ColumnIndex == 4)
			{
				if (e.Item.Selected)
				{
					e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
					e.Graphics.DrawString(e.SubItem.Text, myListView.Font, SystemBrushes.HighlightText, e.Bounds);
				}
				else
				{
					e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
					e.Graphics.DrawString(e.SubItem.Text, myListView.Font, SystemBrushes.WindowText, e.Bounds);
				}
			}
		}

		private void SyncHistory_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			// Headers keep the default look; only the cells are owner-drawn.
			e.DrawDefault = true;
		}

		/// <summary>
		/// Ctrl+A selects all rows, Ctrl+Left takes the Sitecore version, Ctrl+Right pushes the
		/// project version, and Ctrl+Up merges, each applied to the selected rows.
		/// </summary>
		private void SyncHistory_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Control)
			{
				if (e.KeyCode == Keys.A)
				{
					this.SelectAllItems();
					this.EnableMergeButtonBasedOnSelection();
				}
				else if (e.KeyCode == Keys.Left)
				{
					this.SetFromWeb();
				}
				else if (e.KeyCode == Keys.Right)
				{
					this.SetToWeb();
				}
				else if (e.KeyCode == Keys.Up)
				{
					this.SetMerge();
				}
			}
		}

		private void SelectAllItems()
		{
			foreach (ListViewItem item in SyncHistory.Items)
			{
				item.Selected = true;
			}
		}

		/// <summary>
		/// Double-clicking moves the focused row to the next valid action, wrapping at the end. For
		/// valid actions [NoAction, UpdateProject, UpdateSitecore] with UpdateSitecore current, the
		/// index 3 equals the count and wraps to NoAction. An action missing from the list gives
		/// IndexOf -1, which becomes the first action.
		/// </summary>
		private void SyncHistory_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (this.SyncHistory.FocusedItem != null && this.SyncHistory.FocusedItem.Selected)
			{
				var syncStatus = (SitecoreSyncTreeNode.SyncStatuses)this.SyncHistory.FocusedItem.SubItems[3].Tag;
				var syncAction = (SitecoreSyncTreeNode.SyncActions)this.SyncHistory.FocusedItem.SubItems[4].Tag;
				var actionList = SyncWithSitecore.GetValidSyncActions(syncStatus);
				var index = actionList.IndexOf(syncAction);
				index++;
				if (index == actionList.Count)
					index = 0;
				this.SyncHistory.FocusedItem.SubItems[4].Tag = actionList[index];
				this.SyncActionSelector.Text = SitecoreSyncTreeNode.GetSyncActionText(actionList[index]);
			}
		}

		private void SyncHistory_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Only a plain Shift or plain Ctrl click re-runs the selection handling; other
				// modifier combinations are ignored here.
				if (ModifierKeys == Keys.Shift || ModifierKeys == Keys.Control)
					this.SelectItemInList();
			}
		}
		private void SyncHistory_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.SelectItemInList();
		}

		/// <summary>
		/// With a focused, selected row, this moves the combo box over that row's Sync Action cell
		/// and fills it with the row's valid actions. It also shows the field differences and
		/// enables the buttons. For column widths 0, 145, 300 and 120, the combo box's left edge is
		/// 564.
		/// </summary>
		private void SelectItemInList()
		{
			if (this.SyncHistory.FocusedItem != null && this.SyncHistory.FocusedItem.Selected)
			{
				this.SyncActionSelector.Top = this.SyncHistory.FocusedItem.Position.Y - 2;
				this.SyncActionSelector.Left = this.SyncHistory.Columns[0].Width + this.SyncHistory.Columns[1].Width + this.SyncHistory.Columns[2].Width + this.SyncHistory.Columns[3].Width - 1;
				this.SyncActionSelector.Width = this.SyncHistory.Columns[4].Width + 1;
				// Set before the refill so that choosing the current action doesn't fire a user
				// change.
				this._loadingSyncActionSelector = true;
				var syncStatus = (SitecoreSyncTreeNode.SyncStatuses)this.SyncHistory.FocusedItem.SubItems[3].Tag;
				var syncAction = (SitecoreSyncTreeNode.SyncActions)this.SyncHistory.FocusedItem.SubItems[4].Tag;
				this.SyncActionSelector.Items.Clear();
				foreach (var sa in SyncWithSitecore.GetValidSyncActions(syncStatus))
				{
					var index = this.SyncActionSelector.Items.Add(SitecoreSyncTreeNode.GetSyncActionText(sa));
					if (sa == syncAction)
						this.SyncActionSelector.SelectedIndex = index;
				}
				this._loadingSyncActionSelector = false;
				this.SyncActionSelector.Visible = true;
				this.RefreshItemDifferences(this.SyncHistory.FocusedItem);
				this.SelectedFromWeb.Enabled = true;
				this.SelectedToWeb.Enabled = true;
				this.EnableMergeButtonBasedOnSelection();
			}
			else
			{
				this.SyncActionSelector.Visible = false;
				if (this.SyncHistory.SelectedItems.Count == 0)
				{
					this.SelectedFromWeb.Enabled = false;
					this.SelectedToWeb.Enabled = false;
					this.MergeSelected.Enabled = false;
				}
				else
				{
					this.EnableMergeButtonBasedOnSelection();
				}
			}
		}

		/// <summary>
		/// Merge is enabled when at least one selected row is Different, SitecoreNewer or
		/// ProjectNewer, the only statuses SetMerge changes.
		/// </summary>
		private void EnableMergeButtonBasedOnSelection()
		{
			var enable = false;
			foreach (ListViewItem item in this.SyncHistory.SelectedItems)
			{
				var syncStatus = (SitecoreSyncTreeNode.SyncStatuses)item.SubItems[3].Tag;
				switch (syncStatus)
				{
					case SitecoreSyncTreeNode.SyncStatuses.Different:
					case SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer:
					case SitecoreSyncTreeNode.SyncStatuses.ProjectNewer:
						enable = true;
						break;
				}
				if (enable)
					break;
			}
			this.MergeSelected.Enabled = enable;
		}

		/// <summary>
		/// Maps the chosen index back through the focused row's valid actions, which were added in
		/// the same order. It then applies the action to every selected row that allows it; other
		/// rows keep their action.
		/// </summary>
		private void SyncActionSelector_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!this._loadingSyncActionSelector)
			{
				var syncAction = SyncWithSitecore.GetValidSyncActions((SitecoreSyncTreeNode.SyncStatuses)this.SyncHistory.FocusedItem.SubItems[3].Tag)[this.SyncActionSelector.SelectedIndex];
				foreach (ListViewItem selectedItem in this.SyncHistory.SelectedItems)
				{

					var pair = (ParsedItemPair)selectedItem.Tag;
					if (!SyncWithSitecore.GetValidSyncActions(pair.SyncStatus).Contains(syncAction))
						continue;
					pair.SyncAction = syncAction;
					selectedItem.SubItems[4].Tag = syncAction;
					selectedItem.SubItems[4].Text = SitecoreSyncTreeNode.GetSyncActionText(syncAction);
				}
			}
		}

		private void SyncHistory_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
		{
			// Keeps columns from being dragged below 120 pixels times the DPI factor; at a factor
			// of 1.5 that is 180.
			if (e.NewWidth < (int)(120f * DpiScaling))
			{
				e.Cancel = true;
				e.NewWidth = (int)(120f * DpiScaling);
			}
		}

		/// <summary>
		/// After a user resize, this re-fits the columns and saves the Date, Status and Sync Action
		/// widths as "a,b,c". The setting is written only when the string changed.
		/// </summary>
		private void SyncHistory_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			if (!this._resizingColumns)
			{
				this.ResizeSyncHistoryColumns();
				var widths = string.Format("{0},{1},{2}", SyncHistory.Columns[1].Width, SyncHistory.Columns[3].Width,
																	 SyncHistory.Columns[4].Width);
				if (widths != UserSettings.Default.SyncUsingHistoryColumnWidths)
				{
					UserSettings.Default.SyncUsingHistoryColumnWidths = widths;
					UserSettings.Default.Save();
				}
			}
		}

		/// <summary>
		/// Enforces the minimum width on each column, hides the Project column for a single
		/// project, and gives Item Path whatever width is left. For a client width of 1165 and
		/// widths 0, 145, 120 and 140, Item Path gets 760.
		/// </summary>
		private void ResizeSyncHistoryColumns()
		{
			this._resizingColumns = true;
			if (SyncHistory.Columns.Count > 0)
			{
				foreach (ColumnHeader ch in SyncHistory.Columns)
				{
					if (_projects.Count == 1 && ch.Index == 0)
						ch.Width = 0;
					else if (ch.Width < (int)(120f * DpiScaling))
						ch.Width = (int)(120f * DpiScaling);
				}
				SyncHistory.Columns[2].Width = SyncHistory.ClientSize.Width - (SyncHistory.Columns[0].Width + SyncHistory.Columns[1].Width + SyncHistory.Columns[3].Width + SyncHistory.Columns[4].Width);
			}
			this._resizingColumns = false;
		}

		private void MergeSelected_Click(object sender, EventArgs e)
		{
			this.SetMerge();
			this.SyncActionSelector.Visible = false;
		}
		/// <summary>
		/// Chooses Merge for selected rows that are Different, SitecoreNewer or ProjectNewer. Rows
		/// with other statuses are left untouched.
		/// </summary>
		public void SetMerge()
		{
			foreach (ListViewItem item in this.SyncHistory.SelectedItems)
			{
				ParsedItemPair p = (ParsedItemPair)item.Tag;
				if (p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different || p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer || p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer)
				{
					p.SyncAction = SitecoreSyncTreeNode.SyncActions.Merge;
					item.SubItems[4].Text = SitecoreSyncTreeNode.GetSyncActionText(p.SyncAction);
					item.SubItems[4].Tag = p.SyncAction;
				}
			}
		}
		private void SelectedToWeb_Click(object sender, EventArgs e)
		{
			this.SetToWeb();
		}
		/// <summary>
		/// Chooses the push-to-Sitecore action for each selected row. Changed, moved or renamed
		/// rows get UpdateSitecore. MissingInSitecore gets AddToSitecore, while MissingInProject
		/// and Broken get RemoveFromSitecore. Other statuses keep their action, but their cell is
		/// still rewritten from the pair.
		/// </summary>
		public void SetToWeb()
		{
			foreach (ListViewItem item in this.SyncHistory.SelectedItems)
			{
				ParsedItemPair p = (ParsedItemPair)item.Tag;
				if (p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different
					|| p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer
					|| p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer
					|| p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved
					|| p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MoveRename
					|| p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Renamed)
				{
					p.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateSitecore;
				}
				else if (p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore)
				{
					p.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToSitecore;
				}
				else if (p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject)
				{
					p.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore;
				}
				else if (p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken)
				{
					p.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore;
				}
				item.SubItems[4].Tag = p.SyncAction;
				item.SubItems[4].Text = SitecoreSyncTreeNode.GetSyncActionText(p.SyncAction);
			}
			this.SyncActionSelector.Visible = false;
		}
		private void SelectedFromWeb_Click(object sender, EventArgs e)
		{
			this.SetFromWeb();
		}
		/// <summary>
		/// Chooses the take-from-Sitecore action for each selected row. Changed, moved or renamed
		/// rows get UpdateProject. MissingInSitecore and Broken get RemoveFromProject, and
		/// MissingInProject gets AddToProject.
		/// </summary>
		public void SetFromWeb()
		{
			foreach (ListViewItem item in this.SyncHistory.SelectedItems)
			{
				ParsedItemPair p = (ParsedItemPair)item.Tag;
				if (p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different
					|| p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer
					|| p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer
					|| p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved
					|| p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MoveRename
					|| p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Renamed)
				{
					p.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
				}
				else if (p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore)
				{
					p.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromProject;
				}
				else if (p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject)
				{
					p.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToProject;
				}
				else if (p.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken)
				{
					p.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromProject;
				}
				item.SubItems[4].Tag = p.SyncAction;
				item.SubItems[4].Text = SitecoreSyncTreeNode.GetSyncActionText(p.SyncAction);
			}
			this.SyncActionSelector.Visible = false;
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			this.CancelBackgroundLoad();
		}

		private void RefreshSync_Click(object sender, EventArgs e)
		{
			this.ReLoadHistory();
		}

		/// <summary>
		/// Applies the chosen actions, then runs code generation for each project when the setting
		/// allows it, with referenced projects first, and autosaves every project. Finally, each
		/// row re-reads its status from its pair and every action is reset to none, whether or not
		/// it succeeded.
		/// </summary>
		private void DoUpdate_Click(object sender, EventArgs e)
		{
			this.SyncActionSelector.Visible = false;

			this.SitecoreDifferences.Items.Clear();
			var codeGenContext = new ExecuteCodeGenContext();
			this.DoSelectedUpdates();
			// Projects generated as references are recorded here, so a later loop iteration
			// doesn't generate them again.
			var projectsAlreadyCodeGenerated = new List<SitecoreProjectNode>();
			foreach (var project in this._projects)
			{
				if (UserSettings.Default.RunCodeGenerationAfterChange && !projectsAlreadyCodeGenerated.Contains(project))
				{
					this.RunCodeGenForReferencedProjectsFirst(project, this._projects, projectsAlreadyCodeGenerated, codeGenContext);
					ExecuteCodeGeneration.ExecuteGeneration(project, null, false, true, null);
				}
				ExtensibilitySupport.AutosaveProjectFile(project);
			}
			foreach (ListViewItem li in SyncHistory.Items)
			{
				var pair = (ParsedItemPair)li.Tag;
				li.SubItems[3].Text = SitecoreSyncTreeNode.GetSyncStatusText(pair.SyncStatus);
				li.SubItems[3].Tag = pair.SyncStatus;
				pair.SyncAction = SitecoreSyncTreeNode.SyncActions.NoAction;
				li.SubItems[4].Text = SitecoreSyncTreeNode.GetSyncActionText(pair.SyncAction);
				li.SubItems[4].Tag = pair.SyncAction;
			}
		}

		/// <summary>
		/// Depth first: a referenced project's own references are generated before it. Only
		/// references found among the loaded projects are followed.
		/// </summary>
		private void RunCodeGenForReferencedProjectsFirst(SitecoreProjectNode project, List<SitecoreProjectNode> projects, List<SitecoreProjectNode> codeGenCompleteProjects, ExecuteCodeGenContext executeCodeGenContext)
		{
			foreach (var referencedProjectId in project.CodeGenReferencedProjects)
			{
				var referencedProject = projects.Where(p => p.ProjectIDGuid == referencedProjectId).FirstOrDefault();
				if (referencedProject != null && !codeGenCompleteProjects.Contains(referencedProject))
				{
					this.RunCodeGenForReferencedProjectsFirst(referencedProject, projects, codeGenCompleteProjects,
						executeCodeGenContext);
					ExecuteCodeGeneration.ExecuteGeneration(referencedProject, null, false, true, executeCodeGenContext);
					codeGenCompleteProjects.Add(referencedProject);
				}
			}
		}

		/// <summary>
		/// Runs the chosen actions on the UI thread, ordered by history date so that older changes
		/// and parent items come first. A successful action marks its pair Same with no action. A
		/// merge can abort the remaining actions, and an exception stops the loop and names the
		/// item being processed. Code generation is suspended throughout and resumed in the finally
		/// block.
		/// </summary>
		private void DoSelectedUpdates()
		{
			string currentSitecorePath = null;
			try
			{
				if (!this._projects.Any() || string.IsNullOrEmpty(this._projects.First().SitecoreWebUrl))
					return;
				var client = this._projects.First().GetTdsServiceSoapClient(true);
				ExecuteCodeGeneration.SuspendCodeGeneration(true);
				SyncProgress.Visible = true;
				HideSameFields.Visible = false;
				// Pairs are read from _parsedItems rather than from the rows, so pairs removed
				// through RemoveParsedItem are not synchronized.
				var pairsToSync = this._parsedItems
					.Values
					.Where(pi => pi.SyncAction != SitecoreSyncTreeNode.SyncActions.NoAction)
					.OrderBy(pi => pi.HistoryDate)
					.ToList();
				// The bar starts at 1 of count + 1 and advances once per pair. With 3 pairs the
				// maximum is 4 and the value ends at 4.
				this.SyncProgress.Value = 1;
				this.SyncProgress.Minimum = 0;
				this.SyncProgress.Maximum = pairsToSync.Count() + 1;
				foreach (var pi in pairsToSync)
				{
					currentSitecorePath = pi.SitecorePath;
					var syncCompleted = false;
					var abortRemaining = false;
					switch (pi.SyncAction)
					{
						case SitecoreSyncTreeNode.SyncActions.AddToProject:
							syncCompleted = this._syncActionEngine.DoAddToProject(client, pi);
							break;
						case SitecoreSyncTreeNode.SyncActions.AddToSitecore:
							syncCompleted = this._syncActionEngine.DoAddUpdateSitecore(client, pi);
							break;
						case SitecoreSyncTreeNode.SyncActions.Merge:
							// Merge and the project-side removals and updates get this control as
							// a callback target, so they can change the rows and parsed pairs.
							syncCompleted = this._syncActionEngine.DoMerge(client, pi, this, this, out abortRemaining);
							break;
						case SitecoreSyncTreeNode.SyncActions.RemoveFromProject:
							syncCompleted = this._syncActionEngine.DoRemoveFromProject(client, pi, this);
							break;
						case SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore:
							syncCompleted = this._syncActionEngine.DoRemoveFromSitecore(client, pi);
							break;
						case SitecoreSyncTreeNode.SyncActions.UpdateProject:
							syncCompleted = this._syncActionEngine.DoUpdateProject(client, pi, this);
							break;
						case SitecoreSyncTreeNode.SyncActions.UpdateSitecore:
							syncCompleted = this._syncActionEngine.DoAddUpdateSitecore(client, pi);
							break;
					}
					if (abortRemaining)
						break;
					if (syncCompleted)
					{
						pi.SyncStatus = SitecoreSyncTreeNode.SyncStatuses.Same;
						pi.SyncAction = SitecoreSyncTreeNode.SyncActions.NoAction;
					}
					this.SyncProgress.Value = this.SyncProgress.Value + 1;
					this.Refresh();
				}
			}
			catch (Exception ex)
			{
				Support.ShowMessage(string.Format(Resources.SyncHistoryUpdateFailed, currentSitecorePath), MessageBoxButtons.OK, MessageBoxIcon.Error, null);
				ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
			}
			finally
			{
				ExecuteCodeGeneration.SuspendCodeGeneration(false);
				SyncProgress.Visible = false;
				HideSameFields.Visible = true;
			}
		}

		/// <summary>
		/// Refills the diff pane for one row using the current "hide same fields" choice. Each call
		/// creates a new client from the first project.
		/// </summary>
		private void RefreshItemDifferences(ListViewItem selectedItem)
		{
			this.SitecoreDifferences.Items.Clear();
			var client = this._projects.First().GetTdsServiceSoapClient(true);
			var pair = (ParsedItemPair)selectedItem.Tag;
			var diffList = SyncWithSitecore.CreateFieldDiffList(pair, this.HideSameFields.Checked, pair.Project, client);
			foreach (var diff in diffList.Values)
			{
				this.SitecoreDifferences.AddDiffItem(diff);
			}
		}

		/// <summary>
		/// Limits the control to one project and loads only the history under the selected item, or
		/// under "/" when no item is given. ReLoadHistory must follow for the list to change.
		/// </summary>
		internal void SetProjectAndRootItem(SitecoreProjectNode project, SitecoreItemNode selectedItem)
		{
			this._projects.Clear();
			this._projects.Add(project);
			if (selectedItem == null)
				this._sitecorePath = "/";
			else
				this._sitecorePath = selectedItem.SitecorePath;
		}

		/// <summary>
		/// Loads the history of several projects from the root.
		/// </summary>
		internal void SetProjects(IList<SitecoreProjectNode> projects)
		{
			this._projects.Clear();
			this._projects.AddRange(projects);
			this._sitecorePath = "/";
		}

		private void HideSameFields_CheckedChanged(object sender, EventArgs e)
		{
			// Only the diff pane is rebuilt. The checkbox value comes from user settings when the
			// control loads.
			if (this.SyncHistory.FocusedItem != null)
			{
				this.RefreshItemDifferences(this.SyncHistory.FocusedItem);
			}
		}

		private void SyncUsingHistory_Load(object sender, EventArgs e)
		{
			// The button images are read from embedded resources in this assembly.
			var image = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.PullFromWeb.png"));
			this.SelectedFromWeb.Image = image;
			image = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.PushToWeb.png"));
			this.SelectedToWeb.Image = image;
			image = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.Merge.png"));
			this.MergeSelected.Image = image;
			// Setting Checked fires HideSameFields_CheckedChanged, which only acts when a row is
			// focused.
			this.HideSameFields.Checked = UserSettings.Default.HideSameFields;
		}

		/// <summary>
		/// Empties the list and the parsed pairs and disables the row buttons. The Project column
		/// is 120 wide for several projects and hidden for a single one.
		/// </summary>
		internal void ClearControls()
		{
			this.SyncHistory.Items.Clear();
			this._parsedItems.Clear();
			this.SelectedFromWeb.Enabled = false;
			this.SelectedToWeb.Enabled = false;
			this.MergeSelected.Enabled = false;
			this.SyncActionSelector.Visible = false;
			if (_projects.Count > 1)
				SyncHistory.Columns[0].Width = 120;
			else
				SyncHistory.Columns[0].Width = 0;
		}

		/// <summary>
		/// Exposes the rows so the sync action engine can inspect and remove them during updates.
		/// </summary>
		public IEnumerable<ListViewItem> GetSyncHistoryItems()
		{
			return this.SyncHistory.Items.Cast<ListViewItem>().Select(i => i);
		}

		public void RemoveSyncHistoryItem(ListViewItem item)
		{
			this.SyncHistory.Items.Remove(item);
		}
		/// <summary>
		/// Drops a parsed pair by item and project. A missing key does nothing.
		/// </summary>
		public void RemoveParsedItem(Guid itemId, Guid projectId)
		{
			var key = new ParsedItemKey() { ItemId = itemId, ProjectId = projectId };
			if (this._parsedItems.ContainsKey(key))
				this._parsedItems.Remove(key);
		}
	}
}
