/*
 * Compares Sitecore items stored as files in one or more projects with the items on a Sitecore
 * server, shows the result as a tree of per-item statuses and chosen actions, and applies those
 * actions. Callers fill the tree with BeginTreeLoad, AddProjectToSync and AddItemToSync, then call
 * BeginSitecoreSync. That call moves the top-level nodes off the tree and compares them on a
 * worker thread, while SyncStatusTimer polls shared fields on the UI thread and puts the nodes
 * back when done. The finished tree is scanned for moved, renamed and duplicate items, then
 * filtered and marked for excluded configurations. RunSync applies the chosen actions project by
 * project: adds and updates in dependency order with interactive merges, then deletes last.
 * _syncNodes, keyed by project ID plus lower-cased path, holds every node and is what all bulk
 * operations walk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.ToolWindows;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.Utils.WcfSupport;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
	public class SyncWithSitecore : UserControl
	{
		#region Constructor and destructor

		/// <summary>
		/// Builds the designer controls first, because the italic font and the diff list sizes
		/// below read from them. The diff row height is the control font height plus 4 pixels. The
		/// Panel2 resize handler is run once by hand so the Sitecore label is placed before any
		/// resize event arrives.
		/// </summary>
		public SyncWithSitecore()
		{
			this.InitializeComponent();
			this.ItalicTreeNodeFont = new Font(this.SyncItemTree.Font.FontFamily, this.SyncItemTree.Font.SizeInPoints, FontStyle.Italic);
			this.SitecoreDifferences.ItemHeight = this.Font.Height + 4;
			this.SitecoreDifferences.Width = this.Width - 20;
			this.Splitter_Panel2_Resize(null, null);
		}

		/// <summary>
		/// Besides the designer components, unhooks the configuration-changed handler from every
		/// project registered by BeginSitecoreSync, so those projects' solution events no longer
		/// reach this control. The italic font created in the constructor is disposed here as well.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			if (disposing)
			{
				foreach (var project in this._monitoredProjects)
				{
					project.GlobalSolutionEvents.ActiveConfigurationChanged -= new EventHandler<ActiveConfigurationChangedEventArgs>(this.GlobalPropetyHandler_ActiveConfigurationChanged);
				}
				this._monitoredProjects.Clear();
			}
			this.ItalicTreeNodeFont.Dispose();
			base.Dispose(disposing);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Italic copy of the tree font, built in the constructor from the tree font's family and
		/// point size and disposed in Dispose.
		/// </summary>
		internal Font ItalicTreeNodeFont { get; set; }

		/// <summary>
		/// Whether or not the @Sitecore/@Project sync operation is still in progress.
		/// </summary>
		public bool IsSyncing { get; set; }
		/// <summary>
		/// The Tool Window that owns this control.
		/// </summary>
		public Microsoft.VisualStudio.Shell.ToolWindowPane OwnerWindow { get; set; }

		#endregion

		/// <summary>
		/// Calls ReleaseEvents on every node of the given map. ClearSyncControls calls it while
		/// holding the lock on _syncNodes, just before the map is emptied.
		/// </summary>
		private void ReleaseEventsOnNodes(Dictionary<string, SitecoreSyncTreeNode> _syncNodes)
		{
			foreach (var treeNode in _syncNodes.Values)
			{
				treeNode.ReleaseEvents();
			}
		}

		/// <summary>
		/// Copies the node list under the lock on _syncNodes, so the bulk action methods can loop
		/// while the worker thread's additions in SyncSitecoreNode change the dictionary.
		/// </summary>
		private List<SitecoreSyncTreeNode> SnapshotSyncNodes()
		{
			lock (this._syncNodes)
			{
				return this._syncNodes.Values.ToList();
			}
		}

		/// <summary>
		/// Resets the view to empty: count line, tree, node map and diff list. The map is cleared
		/// under the same lock the worker thread takes when it adds nodes, and events are released
		/// before Clear so that every removed node is unhooked.
		/// </summary>
		internal void ClearSyncControls()
		{
			this.ItemCounts.Text = "";
			this.SyncItemTree.Nodes.Clear();
			lock (this._syncNodes)
			{
				this.ReleaseEventsOnNodes(this._syncNodes);
				this._syncNodes.Clear();
			}
			this.SitecoreDifferences.Items.Clear();
		}

		/// <summary>
		/// Builds the count line shown under the tree in the form 'status text: count, status text:
		/// count'. Every status is seeded with zero so the increment below never meets an absent
		/// key, and only non-zero counts are printed. When no node exists the label keeps whatever
		/// text it had.
		/// </summary>
		private void UpdateStatus()
		{
			var statusCounts = new Dictionary<SitecoreSyncTreeNode.SyncStatuses, int>();
			statusCounts[SitecoreSyncTreeNode.SyncStatuses.Same] = 0;
			statusCounts[SitecoreSyncTreeNode.SyncStatuses.Different] = 0;
			statusCounts[SitecoreSyncTreeNode.SyncStatuses.ProjectNewer] = 0;
			statusCounts[SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer] = 0;
			statusCounts[SitecoreSyncTreeNode.SyncStatuses.MissingInProject] = 0;
			statusCounts[SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore] = 0;
			statusCounts[SitecoreSyncTreeNode.SyncStatuses.Broken] = 0;
			statusCounts[SitecoreSyncTreeNode.SyncStatuses.Duplicate] = 0;
			statusCounts[SitecoreSyncTreeNode.SyncStatuses.Renamed] = 0;
			statusCounts[SitecoreSyncTreeNode.SyncStatuses.Moved] = 0;
			statusCounts[SitecoreSyncTreeNode.SyncStatuses.MoveRename] = 0;
			// Each node's status must be one of the eleven seeded above; any other value would
			// make the increment throw KeyNotFoundException.
			foreach (var node in this._syncNodes.Values)
			{
				statusCounts[node.SyncStatus]++;
			}
			var nonZeroCounts = from stat in statusCounts where stat.Value != 0 select stat;
			var statusText = new StringBuilder();
			foreach (var stat in nonZeroCounts)
			{
				statusText.AppendFormat("{0}: {1}, ", SitecoreSyncTreeNode.GetSyncStatusText(stat.Key), stat.Value);
			}
			if (nonZeroCounts.Count() != 0)
			{
				// Cuts the final ', ' separator; for counts 3 and 1 the built text ends in ': 1, '
				// and the last two characters are removed.
				this.ItemCounts.Text = statusText.ToString().Remove(statusText.Length - 2);
			}
		}

		/// <summary>
		/// Starts the comparison. Each project not seen before is registered once for
		/// configuration-change events, which the HashSet guards against repeating. The shared
		/// progress and result fields used by the worker and the timer are reset. Then every
		/// top-level tree node is detached into _currentNodesToSync, so the worker thread works on
		/// nodes not attached to the TreeView. The timer is started last and reattaches the nodes
		/// once _syncComplete turns true.
		/// </summary>
		internal void BeginSitecoreSync(IEnumerable<SitecoreProjectNode> projects, TdsServiceSoapClient client, bool syncChildren)
		{
			this.SetLightningModeButtonState();
			this._syncChildren = syncChildren;
			foreach (var project in projects)
			{
				if (!this._monitoredProjects.Contains(project))
				{
					project.GlobalSolutionEvents.ActiveConfigurationChanged += new EventHandler<ActiveConfigurationChangedEventArgs>(this.GlobalPropetyHandler_ActiveConfigurationChanged);
					this._monitoredProjects.Add(project);
				}
			}
			this._syncingWithSitecore = true;
			this.SyncProgress.Visible = true;
			this.SyncProgress.Minimum = 0;
			// The progress maximum starts at the number of nodes loaded so far; SyncSitecoreNode
			// raises it by one for each Sitecore-only child it discovers.
			this._syncProgressMax = this._syncNodes.Count;
			this._syncProgress = 0;
			this._currentNodesToSync = new List<SitecoreSyncTreeNode>();
			this._syncComplete = false;
			this._client = client;
			this._syncException = null;
			this._abortSync = false;
			this._projects = new List<SitecoreProjectNode>(projects);
			// Removing index 0 until the collection is empty moves the nodes in their original
			// order.
			while (this.SyncItemTree.Nodes.Count != 0)
			{
				var node = (SitecoreSyncTreeNode)this.SyncItemTree.Nodes[0];
				this._currentNodesToSync.Add(node);
				this.SyncItemTree.Nodes.Remove(node);
			}
			var syncThread = new Thread(this.SyncThread);
			syncThread.Start();
			this.Cancel.Visible = true;
			this.SyncStatusTimer.Enabled = true;
		}

		/// <summary>
		/// Only raises a flag. SyncSitecoreNode checks it on entry and stops descending, and while
		/// the timer runs its next tick tears the view down.
		/// </summary>
		internal void AbortSync() {
			this._abortSync = true;
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			this.AbortSync();
		}

		/// <summary>
		/// Runs on the UI thread and is the only place that reads the worker's results. Each tick
		/// copies progress to the bar, then takes one of three exits: abort (flag set or tool
		/// window hidden), completion, or a failure stored by the worker. A stored failure is
		/// rethrown inside this try, so one set of catch blocks handles worker and UI errors alike,
		/// each calling PostExceptionCleanup first.
		/// </summary>
		private void SyncStatusTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				// Both counters are read once into locals because the worker thread keeps changing
				// them.
				var syncProgressMax = this._syncProgressMax;
				var syncProgress = this._syncProgress;
				// The maximum is kept at max+1 or the current value, whichever is larger, so Value
				// never exceeds Maximum; for example max 10 and progress 12 give Maximum 12 and
				// Value 12.
				this.SyncProgress.Maximum = Math.Max(syncProgressMax + 1, syncProgress);
				this.SyncProgress.Value = syncProgress;
				this.Status.Text = this._currentSyncNode;
				// Hiding the tool window counts as a cancel; the flag is set so the worker's
				// remaining SyncSitecoreNode calls return at once.
				if (this._abortSync || !((SyncWithSitecoreToolWindow)this.OwnerWindow).IsVisible)
				{
					this._abortSync = true;
					this.SyncItemTree.Nodes.Clear();
					// Null here makes the identity check in SyncThread fail, so a worker that
					// finishes late does not report completion.
					this._currentNodesToSync = null;
					this.HideSyncStatus();
					this.SyncItemTree.EndUpdate();
					this.IsSyncing = false;
					this.SyncStatusTimer.Enabled = false;
					this.DoUpdate.Enabled = false;
				}
				else if (this._syncComplete)
				{
					// Polling stops first, then the compared nodes go back on the tree in their
					// original order before any scan reads SyncItemTree.Nodes.
					this.SyncStatusTimer.Enabled = false;
					foreach (var node in this._currentNodesToSync)
					{
						this.SyncItemTree.Nodes.Add(node);
					}
					this._currentNodesToSync = null;
					// With several projects each top-level node is a project root, so both scans
					// run per project on its children; with one project the whole tree is scanned
					// against that project.
					if (this._projects.Count > 1)
					{
						foreach (SitecoreSyncTreeNode projectNode in this.SyncItemTree.Nodes)
						{
							this.ScanForMoveAndRename(projectNode.Nodes);
							this.ScanForMismatchedMovesAndRenames(projectNode.Project, projectNode.Nodes, this._client);
						}
					}
					else
					{
						this.ScanForMoveAndRename(this.SyncItemTree.Nodes);
						this.ScanForMismatchedMovesAndRenames(this._projects.First(), this.SyncItemTree.Nodes, this._client);
					}
					this.Status.Text = "";
					this.Status.Refresh();
					this._syncingWithSitecore = false;
					this.HideSyncStatus();
					// The active configuration name is followed by '|' so it matches a whole entry
					// of ExcludeItemFrom; see UpdateExcludedStatus.
					if (this._projects.Count == 1)
					{
						this.UpdateExcludedStatus(this.SyncItemTree.Nodes, this._projects.First().ActiveConfigurationName + "|");
					}
					else
					{
						this.UpdateExcludedStatusByProject();
					}
					// Filter None masks and highlights nothing and only expands branches that hold
					// non-Same nodes; the Highlight combo is then put back on its first entry,
					// which maps to the same filter.
					this.ApplyFilterToTree(SyncItemShowFilters.None);
					this.Highlight.SelectedIndex = 0;
					if (this.SyncItemTree.Nodes.Count != 0)
					{
						this.SyncItemTree.TopNode = this.SyncItemTree.Nodes[0];
					}
					// Matches the BeginUpdate made in BeginTreeLoad.
					this.SyncItemTree.EndUpdate();
					this.UpdateStatus();
					this.Cursor = Cursors.Default;
					this.DoUpdate.Enabled = true;
					this.IsSyncing = false;
				}
				else if (this._syncException != null)
				{
					this.IsSyncing = false;
					this.SyncStatusTimer.Enabled = false;
					this.DoUpdate.Enabled = false;
					// SitecoreSyncException is written out by its own catch block below, so only
					// other exception types are logged here before the rethrow.
					if (!(this._syncException is SitecoreSyncException))
					{
						this._syncException.WriteExceptionToOutputWindow();
					}
					throw this._syncException;
				}
			}
			catch (System.ServiceModel.ProtocolException exc)
			{
				this.PostExceptionCleanup();
				exc.DisplayProtocolException();
			}
			catch (UnauthorizedAccessException)
			{
				this.PostExceptionCleanup();
				try
				{
					// Shows the invalid access GUID prompt for the first project; an
					// AbortConnectionException from the prompt is swallowed and the control stays
					// in its cleaned-up state.
					this._projects.First().ShowInvalidSitecoreAccessGuid();
				}
				catch (AbortConnectionException)
				{
				}
			}
			catch (System.ServiceModel.FaultException exc)
			{
				this.PostExceptionCleanup();
				exc.WriteExceptionToOutputWindow();
				// A fault whose message contains 'Invalid Access Guid' also gets a message box;
				// other faults are only written to the output window.
				if (exc.Message.Contains("Invalid Access Guid"))
				{
					Support.ShowMessage(Resources.ErrorSyncAllAccessGuid, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			catch (System.ServiceModel.EndpointNotFoundException)
			{
				this.PostExceptionCleanup();
				Support.ShowErrorMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, 10003);
			}
			catch (SitecoreSyncException exc)
			{
				this.PostExceptionCleanup();
				Support.ShowMessage(exc.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
				if (exc.InnerException == null)
				{
					ExtensibilitySupport.WriteMessageToOutputWindow(exc.Message);
				}
				else
				{
					exc.WriteExceptionToOutputWindow();
				}
			}
			catch (NameException exc)
			{
				this.PostExceptionCleanup();
				Support.ShowErrorMessage(exc.Message, MessageBoxButtons.OK, 10004);
			}
			catch (Exception exc)
			{
				this.PostExceptionCleanup();
				Support.ShowMessage(Resources.ExceptionSyncingWithSitecore, MessageBoxButtons.OK, MessageBoxIcon.Error);
				exc.WriteExceptionToOutputWindow();
			}
		}

		/// <summary>
		/// Multi-project form of the exclusion update: each top-level node is a project root, and
		/// its children are tested against that project's own active configuration.
		/// </summary>
		private void UpdateExcludedStatusByProject()
		{
			foreach (SitecoreSyncTreeNode node in this.SyncItemTree.Nodes)
			{
				this.UpdateExcludedStatus(node.Nodes, node.Project.ActiveConfigurationName + "|");
			}
		}

		/// <summary>
		/// Worker thread body. It keeps its own reference to the list it was given and reports back
		/// only through _syncException or _syncComplete, which the timer polls. Completion is set
		/// only if _currentNodesToSync still refers to that same list, so a walk that was aborted
		/// (list set to null) or replaced by a newer BeginSitecoreSync never reports completion.
		/// </summary>
		private void SyncThread()
		{
			var nodesToSync = this._currentNodesToSync;
			try
			{
				// Lightning Mode uses a significant optimization to compare items.
				if (UserSettings.Default.LightningSyncMode && this._syncChildren)
				{
					// Runs only when child syncing was requested: a map of quick-check entries is
					// built from all nodes to sync and handed, with the client, to the projects'
					// CheckSyncStatus before the per-node comparison below.
					var quickSyncItemCrcs = new Dictionary<string, SollaRo.SitecoreProject.VSIP.Utils.SitecoreDeployManager.QuickCheckListItem>();
					nodesToSync.BuildQuickSyncCrc(quickSyncItemCrcs, true);
					this._projects.CheckSyncStatus(quickSyncItemCrcs, this._client);
				}

				foreach (var node in nodesToSync)
				{
					this.SyncSitecoreNode(node.Project, node, this._client);
				}
			}
			catch (Exception exc)
			{
				// Any failure ends the whole walk; the exception is handed to the UI thread,
				// because nothing on this thread would catch it.
				this._syncException = exc;
				return;
			}
			if (nodesToSync == this._currentNodesToSync)
			{
				this._syncComplete = true;
			}
		}

		/// <summary>
		/// Runs two independent checks over the compared tree and shows one warning box if either
		/// found something, with the details written line by line to the output window. The |=
		/// keeps the first result and still runs the Sitecore check. FindAllIdsInProject throws
		/// SitecoreSyncException on a repeated ID, which the timer's catch reports.
		/// </summary>
		private void ScanForMismatchedMovesAndRenames(SitecoreProjectNode project, TreeNodeCollection treeNodes, TdsServiceSoapClient client)
		{
			var allIds = this.FindAllIdsInProject(project);
			var warningsDisplayed = this.CheckForDuplicateLocalItems(treeNodes, allIds);
			warningsDisplayed |= this.CheckForDuplicateSitecoreItems(treeNodes, client);
			if (warningsDisplayed)
			{
				Support.ShowWarningMessage(Resources.PossibleNodeMoveMessage, MessageBoxButtons.OK, 10005);
			}
		}

		/// <summary>
		/// Recursively finds nodes marked missing in Sitecore whose item ID exists on the server
		/// under another path, with one GetItemPath call per such node. Paths are compared
		/// case-insensitively, so '/sitecore/Content/Home' and '/sitecore/content/home' are the
		/// same place, and a null path produces no warning.
		/// </summary>
		private bool CheckForDuplicateSitecoreItems(TreeNodeCollection treeNodes, TdsServiceSoapClient client)
		{
			var warningsDisplayed = false;
			foreach (var treeNode in treeNodes.Cast<SitecoreSyncTreeNode>())
			{
				if (treeNode.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore && null != treeNode.SafeItem)
				{
					var remotePath = client.GetItemPath(treeNode.Project.SitecoreDatabase, treeNode.Project.SitecoreAccessGuid, treeNode.SafeItem.ID);
					if (null != remotePath && remotePath.ToLower() != treeNode.SafeItem.Path.ToLower())
					{
						ExtensibilitySupport.WriteMessageToOutputWindow(Resources.PossibleNodeMove, treeNode.SafeItem.ID, treeNode.SafeItem.Path, remotePath);
						warningsDisplayed = true;
					}
				}
				warningsDisplayed |= this.CheckForDuplicateSitecoreItems(treeNode.Nodes, client);
			}
			return warningsDisplayed;
		}

		/// <summary>
		/// Recursively finds nodes marked missing in the project whose item ID already belongs to a
		/// project file at another path, using the ID-to-path map from FindAllIdsInProject; each
		/// match is logged with both paths.
		/// </summary>
		private bool CheckForDuplicateLocalItems(TreeNodeCollection treeNodes, Dictionary<Guid, string> existingIds)
		{
			var warningDisplayed = false;
			foreach (var treeNode in treeNodes.Cast<SitecoreSyncTreeNode>())
			{
				if (treeNode.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject && null != treeNode.SafeItem)
				{
					if (existingIds.ContainsKey(treeNode.SafeItem.ID))
					{
						ExtensibilitySupport.WriteMessageToOutputWindow(Resources.PossibleNodeMove, treeNode.SafeItem.ID, treeNode.SafeItem.Path, existingIds[treeNode.SafeItem.ID]);
						warningDisplayed = true;
					}
				}
				warningDisplayed |= this.CheckForDuplicateLocalItems(treeNode.Nodes, existingIds);
			}
			return warningDisplayed;
		}

		/// <summary>
		/// Maps every member item's ID to its path by reading each item file under the project.
		/// Non-member items and their whole subtree are skipped. A repeated ID stops the scan with
		/// a SitecoreSyncException naming both paths, so the map is returned only when all IDs are
		/// unique. Read errors for top-level files are not caught here, unlike in the overload
		/// below.
		/// </summary>
		private Dictionary<Guid, string> FindAllIdsInProject(SitecoreProjectNode project)
		{
			var allIds = new Dictionary<Guid, string>();

			var node = project.FirstChild;
			while (null != node)
			{
				// Top-level hierarchy nodes that are not item nodes are passed over without
				// looking at their children.
				if (node is SitecoreItemNode)
				{
					// Ignore non-member items in a project
					if (((SitecoreItemNode)node).IsNonMemberItem)
					{
						node = node.NextSibling;
						continue;
					}

					var item = this.LoadLocalItem((SitecoreItemNode)node);
					if (!allIds.ContainsKey(item.ID))
					{
						allIds.Add(item.ID, item.Path);
					}
					else
					{
						throw new SitecoreSyncException(string.Format(Resources.FoundDuplicateNodeId, item.ID, item.Path, allIds[item.ID]));
					}

					this.FindAllIdsInProject(allIds, (SitecoreItemNode)node);
				}
				node = node.NextSibling;
			}
			return allIds;
		}

		/// <summary>
		/// Recursive part of the ID scan for the children of one item node; every child of an item
		/// node must itself be a SitecoreItemNode, since the casts throw otherwise. Duplicate IDs
		/// and other SitecoreSyncExceptions pass up unchanged. File or directory not found is
		/// written to the output window and that child's subtree is skipped. Anything else is
		/// wrapped with the child's file path.
		/// </summary>
		private void FindAllIdsInProject(Dictionary<Guid, string> allIds, SitecoreItemNode parentNode)
		{
			var child = (SitecoreItemNode)parentNode.FirstChild;
			while (null != child)
			{
				// Ignore non-member items in a project
				if (child.IsNonMemberItem)
				{
					child = (SitecoreItemNode)child.NextSibling;
					continue;
				}

				try
				{
					var item = this.LoadLocalItem(child);
					if (!allIds.ContainsKey(item.ID))
					{
						allIds.Add(item.ID, item.Path);
					}
					else
					{
						throw new SitecoreSyncException(string.Format(Resources.FoundDuplicateNodeId, item.ID, item.Path, allIds[item.ID]));
					}

					this.FindAllIdsInProject(allIds, child);
				}
				catch (SitecoreSyncException)	// If it's our exception, preserve it
				{
					throw;
				}
				catch (FileNotFoundException exc)
				{   // Catch file not found sooner in case it is a special error that can be explained to the user.
					ExtensibilitySupport.WriteMessageToOutputWindow("Can not find file '{0}' in the local file system. This may indicate problems with Source Control.", exc.FileName);
				}
				catch (DirectoryNotFoundException)
				{   // Catch file not found sooner in case it is a special error that can be explained to the user.
					ExtensibilitySupport.WriteMessageToOutputWindow("Can not find file '{0}' in the local file system. This may indicate problems with Source Control.", child.Url);
				}
				catch (Exception exc)
				{
					throw new SitecoreSyncException(string.Format(Resources.ExceptionGettingAllIDs, exc.Message, exc.GetType().Name, child.Url), exc);
				}
				child = (SitecoreItemNode)child.NextSibling;
			}
		}

		/// <summary>
		/// Reads and parses one item file from disk. A file reported as absent, or content the
		/// factory returns null for, becomes a SitecoreSyncException naming the file.
		/// RemoveLargeData is applied to the parsed item before it is returned.
		/// </summary>
		private IItem LoadLocalItem(SitecoreItemNode node)
		{
			IItem item = null;
			if (node.IsFileOnDisk(node.Url))
			{
				var content = File.ReadAllText(node.Url);
				item = Factory.GetItem(content);
				if (null == item)
				{
					throw new SitecoreSyncException(string.Format(Resources.ExceptionLoadingItemFile, node.Url));
				}
				item.RemoveLargeData();
			}
			else // Project item that does not exist in the file system. 
			{
				throw new SitecoreSyncException(string.Format(Resources.ExceptionLoadingItemFile, node.Url));
			}
			return item;
		}

		/// <summary>
		/// Searches all the nodes of the tree for moves and replaces all nodes that have moved with a new node (with a different warning)
		/// </summary>
		/// <param name="treeNodes">The collection of tree nodes</param>
		private void ScanForMoveAndRename(TreeNodeCollection treeNodes)
		{
			// Pairs nodes by item ID: each node holding a local item is looked up among the
			// Sitecore items found anywhere in the same tree. A pair on two different nodes means
			// the item sits at one path in the project and another in Sitecore. Different parents
			// are treated as a move, different names as a rename, and the node that leaves the
			// tree also leaves _syncNodes when its path key differs from the surviving one.
			var localItems = new List<ItemSyncNodes>();
			var sitecoreItemsByGuid = new Dictionary<Guid, ItemSyncNodes>();

			this.FindAllItemsByGuid(treeNodes, localItems, sitecoreItemsByGuid);
			foreach (var localItem in localItems)
			{
				var item = localItem.Item;
				if (sitecoreItemsByGuid.ContainsKey(item.ID))
				{
					var itemWithSameGuid = sitecoreItemsByGuid[item.ID];
					if (localItem.TreeNode != itemWithSameGuid.TreeNode)
					{
						var sitecoreItem = itemWithSameGuid.Item;
						var moved = false;
						// Move: the Sitecore-side node takes over the local item and its project
						// node, and the local-side node is removed from the tree. The dropped map
						// key is the project ID followed by the lower-cased local path.
						if (itemWithSameGuid.TreeNode.Parent != localItem.TreeNode.Parent)
						{
							moved = true;
							itemWithSameGuid.TreeNode.ToolTipText = string.Format("Moved from '{0}'", item.Path);
							itemWithSameGuid.TreeNode.SetMoveLocal(item);
							itemWithSameGuid.TreeNode.SitecoreItemNode = localItem.TreeNode.SitecoreItemNode;
							localItem.TreeNode.Remove();
							if (item.Path.ToLower() != sitecoreItem.Path.ToLower())
							{
								this._syncNodes.Remove(itemWithSameGuid.TreeNode.Project.ProjectIDGuid.ToString() + item.Path.ToLower());
							}
						}

						if (sitecoreItem.Name != item.Name)
						{
							// Rename. If the local copy was updated earlier than the Sitecore copy
							// and no move was found, the local-side node stays, is marked as
							// renamed in Sitecore and the Sitecore-side node is dropped. Otherwise
							// the Sitecore-side node stays, marked as renamed locally. Example:
							// local updated at t1, Sitecore at a later t2, same parent: the
							// local-side node survives.
							if (item.Statistics.Updated < sitecoreItem.Statistics.Updated && moved == false)
							{
								localItem.TreeNode.SitecoreItemNode.CurrentSitecoreItemName = sitecoreItem.Name;
								localItem.TreeNode.SetRenameSitecore(sitecoreItem);
								itemWithSameGuid.TreeNode.Remove();
								if (item.Path.ToLower() != sitecoreItem.Path.ToLower())
								{
									this._syncNodes.Remove(itemWithSameGuid.TreeNode.Project.ProjectIDGuid.ToString() + sitecoreItem.Path.ToLower());
								}
							}
							else
							{
								itemWithSameGuid.TreeNode.SetRenameLocal(item);
								itemWithSameGuid.TreeNode.SitecoreItemNode = localItem.TreeNode.SitecoreItemNode;
								localItem.TreeNode.SitecoreItemNode.CurrentSitecoreItemName = sitecoreItem.Name;
								localItem.TreeNode.Remove();
								if (item.Path.ToLower() != sitecoreItem.Path.ToLower())
								{
									this._syncNodes.Remove(itemWithSameGuid.TreeNode.Project.ProjectIDGuid.ToString() + item.Path.ToLower());
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds all items in the given tree nodes collection and subtrees by GUID
		/// </summary>
		/// <param name="treeNodes">the list of Tree for which the GUID's will be gathered</param>
		/// <param name="localItems">Local items in a list with tree nodes</param>
		/// <param name="sitecoreItemsByGuid">Sitecore items ordered by GUID</param>
		private void FindAllItemsByGuid(TreeNodeCollection treeNodes, List<ItemSyncNodes> localItems, Dictionary<Guid, ItemSyncNodes> sitecoreItemsByGuid)
		{
			foreach (var treeNode in treeNodes.Cast<SitecoreSyncTreeNode>())
			{
				// Clears any rename name left by an earlier scan before the pairs are rebuilt.
				if (null != treeNode.SitecoreItemNode)
				{
					treeNode.SitecoreItemNode.CurrentSitecoreItemName = null;
				}

				if (null != treeNode.LocalItem)
				{
					localItems.Add(new ItemSyncNodes { Item = treeNode.LocalItem, TreeNode = treeNode });
				}

				if (null != treeNode.SitecoreItem)
				{
					// Two nodes holding the same Sitecore item ID make the pairing ambiguous, so
					// the scan stops with both Sitecore paths and the ID in braced 'B' format.
					if (sitecoreItemsByGuid.ContainsKey(treeNode.SitecoreItem.ID))
					{
						throw new SitecoreSyncException(string.Format(Resources.ErrorItemSameGuid, treeNode.SitecorePath, sitecoreItemsByGuid[treeNode.SitecoreItem.ID].TreeNode.SitecorePath, treeNode.SitecoreItem.ID.ToString("B")));
					}
					sitecoreItemsByGuid.Add(treeNode.SitecoreItem.ID, new ItemSyncNodes { Item = treeNode.SitecoreItem, TreeNode = treeNode });
				}

				this.FindAllItemsByGuid(treeNode.Nodes, localItems, sitecoreItemsByGuid);
			}
		}

		/// <summary>
		/// Compares one node with Sitecore on the worker thread, then recurses. Child nodes already
		/// in the tree are compared first and struck off the list of Sitecore children by
		/// lower-cased caption. The Sitecore children left over exist only in Sitecore, so a node
		/// is created, registered and compared for each. A node found to be Duplicate ends its
		/// branch.
		/// </summary>
		private void SyncSitecoreNode(SitecoreProjectNode project, SitecoreSyncTreeNode node, TdsServiceSoapClient client)
		{
			if (this._abortSync)
			{
				return;
			}
			// Counts every visited node, including ones added during the walk, for the timer's
			// progress bar.
			this._syncProgress++;

			// The status line carries a [project caption] prefix only when several projects are
			// being compared.
			if (this._projects.Count > 1)
			{
				this._currentSyncNode = string.Format("Comparing [{0}]{1}", project.Caption, node.SitecorePath);
			}
			else
			{
				this._currentSyncNode = string.Format("Comparing {0}", node.SitecorePath);
			}
			// The same ref flag is passed through every CompareToSitecore call, so its value
			// carries from node to node; Refresh sets it back to true.
			node.CompareToSitecore(client, ref this._displayWarningMessages);
			if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Duplicate)
			{
				return;
			}

			Dictionary<string, ChildItem> sitecoreChildren = null;
			// Sitecore children are fetched only when child syncing was requested and the node's
			// option is not None; otherwise sitecoreChildren stays null and nothing new is added
			// under this node.
			if (node.NodeSynchronizationOption != SyncChildrenEnum.None && this._syncChildren)
			{
				try
				{
					var siteCoreChildrenItems = client.GetChildren(project.SitecoreDatabase, project.SitecoreAccessGuid, node.SitecorePath);
					sitecoreChildren = new Dictionary<string, ChildItem>();
					foreach (var sitecoreChild in siteCoreChildrenItems)
					{
						// Keys are lower-cased names; if Sitecore returns two children whose names
						// differ only in case, only the first is kept.
						if (!sitecoreChildren.ContainsKey(sitecoreChild.Name.ToLower()))
						{
							sitecoreChildren.Add(sitecoreChild.Name.ToLower(), sitecoreChild);
						}
					}
				}
				catch (System.ServiceModel.FaultException exc)
				{
					// An access-denied fault clears the connector version cache and becomes
					// UnauthorizedAccessException, which the timer turns into the access GUID
					// prompt. Other faults are dropped here and leave sitecoreChildren null.
					if (exc.Message.Contains("AccessDeniedException"))
					{
						Support.ClearConnectorVersionCache();
						throw new UnauthorizedAccessException();
					}
				}
			}

			// ReSharper disable ForCanBeConvertedToForeach
			var childNodes = new List<SitecoreSyncTreeNode>();
			// The children are copied into a fixed list before any recursive call runs.
			foreach (SitecoreSyncTreeNode childNode in node.Nodes)
			{
				childNodes.Add(childNode);
			}

			foreach (var childNode in childNodes)
			{
				try
				{
					this.SyncSitecoreNode(project, childNode, client);
					// A child already in the tree matches a Sitecore child by case-insensitive
					// caption; each matched name is removed, so only Sitecore-only children
					// remain. Errors from a child's walk are wrapped with a path unless they are
					// already sync exceptions.
					if (sitecoreChildren != null && sitecoreChildren.ContainsKey(childNode.Caption.ToLower()))
					{
						sitecoreChildren.Remove(childNode.Caption.ToLower());
					}
				}
				catch (SitecoreSyncAbortedException)
				{
					throw;
				}
				catch (SitecoreSyncException)
				{
					throw;
				}
				catch (System.ServiceModel.FaultException exc)
				{
					// ReSharper restore ForCanBeConvertedToForeach
					Support.ClearConnectorVersionCache();
					var messageFault = exc.CreateMessageFault();
					throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath, string.IsNullOrEmpty(messageFault.Actor) ? exc.Message : messageFault.Actor), exc);
				}
				catch (Exception exc)
				{
					throw new SitecoreSyncException(string.Format(Resources.ExceptionInConnectorWhenSyncing, childNode.SitecorePath), exc);
				}
			}
			// Each leftover entry is a Sitecore child with no project counterpart. The progress
			// maximum grows by one for it, and its path is the parent's Sitecore path, '/', and
			// its name: '/sitecore/content/home' and 'news' give '/sitecore/content/home/news'. It
			// enters _syncNodes under the lock only if its key is new.
			if (sitecoreChildren != null)
			{
				foreach (var child in sitecoreChildren.Values)
				{
					this._syncProgressMax++;	// Add item for progress bar
					var path = string.Format("{0}/{1}", node.SitecorePath, child.Name);
					var newNode = new SitecoreSyncTreeNode(project, path, child.Icon);
					newNode.StatusSize = this._statusSize;
					node.Nodes.Add(newNode);
					lock (this._syncNodes)
					{
						if (!this._syncNodes.ContainsKey(project.ProjectIDGuid.ToString() + path.ToLower()))
						{
							this._syncNodes.Add(project.ProjectIDGuid.ToString() + path.ToLower(), newNode);
						}
					}
					this.SyncSitecoreNode(project, newNode, client);
				}
			}
		}

		/// <summary>
		/// Prepares a fresh load: marks the control busy, starts in single-project mode until
		/// AddProjectToSync switches it, empties everything and suspends tree painting with
		/// BeginUpdate. The matching EndUpdate is in the timer tick or in PostExceptionCleanup.
		/// </summary>
		internal void BeginTreeLoad()
		{
			this.IsSyncing = true;
			this._multiProjectSync = false;
			this.ClearSyncControls();
			this.SyncProgress.Value = 0;
			this.SyncProgress.Maximum = 1;
			this.SyncItemTree.BeginUpdate();
			this.ShowSyncStatus();
			this.Refresh();
		}

		/// <summary>
		/// Returns the control to idle after a failure: the abort flag stops any running walk, the
		/// tree is emptied and repainted, Refresh and a disabled Do Updates are shown, and both
		/// busy flags are cleared.
		/// </summary>
		internal void PostExceptionCleanup()
		{
			this._abortSync = true;
			this.SyncItemTree.Nodes.Clear();
			this.SyncItemTree.EndUpdate();
			this.Cancel.Visible = false;
			this.DoUpdate.Visible = true;
			this.RefreshSync.Visible = true;
			this.DoUpdate.Enabled = false;
			this.SyncProgress.Visible = false;
			this._syncingWithSitecore = false;
			this.IsSyncing = false;
		}

		/// <summary>
		/// Adds a root node for a project that has a Sitecore web URL; other projects are skipped
		/// silently. Its map key is the bare project ID, which AddItemToSync uses to find the root
		/// in multi-project mode. Adding the same project twice throws from Dictionary.Add.
		/// </summary>
		internal void AddProjectToSync(SitecoreProjectNode project)
		{
			if (null == project || string.IsNullOrEmpty(project.SitecoreWebUrl))
			{
				return;
			}

			var sitecoreNode = new SitecoreSyncTreeNode(project);
			sitecoreNode.StatusSize = this._statusSize;
			this._syncNodes.Add(project.ProjectIDGuid.ToString(), sitecoreNode);
			this.SyncItemTree.Nodes.Add(sitecoreNode);
			this._multiProjectSync = true;
		}

		/// <summary>
		/// Adds one project item to the tree during loading; items with no parsed item are skipped.
		/// The node goes under its parent's sync node when the parent was added earlier, otherwise
		/// under the project root when several projects are loaded, otherwise at the top of the
		/// tree. Nesting therefore needs parents added before children.
		/// </summary>
		internal void AddItemToSync(SitecoreItemNode sitecoreItemNode)
		{
			if ((sitecoreItemNode.ItemNode == null) || (sitecoreItemNode.ItemNode.Item == null))
			{
				return;
			}

			// The status text is repainted at most once every 250 ms while items load.
			if (DateTime.Now.Subtract(this._addItemToSyncRefreshTimeStamp).TotalMilliseconds > 250.0)
			{
				this.Status.Text = string.Format("Loading {0}", Support.MakeSitecorePath(sitecoreItemNode.SitecorePath));
				this.Status.Refresh();
				this._addItemToSyncRefreshTimeStamp = DateTime.Now;
			}

			var currentSyncTreeNode = new SitecoreSyncTreeNode(sitecoreItemNode);
			currentSyncTreeNode.StatusSize = this._statusSize;

			// The key is the project ID followed by the lower-cased Sitecore path, the same form
			// used throughout for _syncNodes.
			var sitecorePath = sitecoreItemNode.ProjectMgr.ProjectIDGuid.ToString() + Support.MakeSitecorePath(sitecoreItemNode.SitecorePath).ToLower();
			if (this._syncNodes.ContainsKey(sitecorePath))
			{
				// A path that is already loaded asks the user: OK skips this item, Cancel throws
				// to abort the whole load.
				if (Support.ShowMessage(string.Format("Item Template with path {0} already exists", sitecorePath), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
				{
					throw new Exception(Resources.OperationAborted);
				}
				return;
			}
			this._syncNodes.Add(sitecorePath, currentSyncTreeNode);

			if (sitecoreItemNode.Parent is SitecoreItemNode)
			{
				var childNode = sitecoreItemNode.Parent as SitecoreItemNode;
				var parentPath = sitecoreItemNode.ProjectMgr.ProjectIDGuid.ToString() + Support.MakeSitecorePath(childNode.SitecorePath).ToLower();
				if (this._syncNodes.ContainsKey(parentPath))
				{
					this._syncNodes[parentPath].Nodes.Add(currentSyncTreeNode);
					return;
				}
			}

			if (this._multiProjectSync)
			{
				// In multi-project mode the root must already be registered under the bare project
				// ID by AddProjectToSync, or this indexer throws.
				this._syncNodes[sitecoreItemNode.ProjectMgr.ProjectIDGuid.ToString()].Nodes.Add(currentSyncTreeNode);
				return;
			}

			this.SyncItemTree.Nodes.Add(currentSyncTreeNode);
		}

		/// <summary>
		/// A fresh code generation context for each click; RunSyncForProject passes it on when code
		/// generation runs after the changes.
		/// </summary>
		private void DoUpdate_Click(object sender, EventArgs e)
		{
			this._codeGenExecuteContext = new CodeGeneration.Manager.ExecuteCodeGenContext();
			this.RunSync();
		}

		/// <summary>
		/// Applies the chosen actions. Returns at once while a comparison runs or before any
		/// project was compared. With several projects, the projects of the top-level nodes are
		/// ordered by dependency and handled one at a time, and an exception from one ends the run.
		/// The finally block restores the idle layout even on the early return. The steps after it
		/// (autosave, clearing selection and diffs) run on success and after any caught error, but
		/// not after that early return.
		/// </summary>
		public void RunSync()
		{
			try
			{
				if (this.IsSyncing || !this._projects.Any())
				{
					return;
				}

				if (this._projects.Count > 1)
				{
					var projects = new List<SitecoreProjectNode>();
					foreach (SitecoreSyncTreeNode node in this.SyncItemTree.Nodes)
					{
						projects.Add(node.Project);
					}
					var orderedProjects = Support.OrderProjectsInDependencyOrder(projects);
					foreach (var project in orderedProjects)
					{
						this.RunSyncForProject(project);
					}
				}
				else
				{
					this.RunSyncForProject(this._projects.First());
				}
			}
			catch (System.ServiceModel.ProtocolException exc)
			{
				exc.DisplayProtocolException();
			}
			catch (SitecoreSyncAbortedException exc)
			{
				Support.ShowMessage(exc.Message, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				exc.WriteExceptionToOutputWindow();
			}
			catch (SitecoreSyncException exc)
			{
				Support.ShowMessage(exc.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
				exc.WriteExceptionToOutputWindow();
			}
			catch (AbortConnectionException)
			{
				// noop
			}
			catch (System.ServiceModel.FaultException exc)
			{
				// Access-denied and invalid-GUID faults both clear the connector version cache and
				// show the access GUID prompt for the first project.
				if (exc.Message.Contains("AccessDeniedException"))
				{
					Support.ClearConnectorVersionCache();
					this._projects.First().ShowInvalidSitecoreAccessGuid();
				}
				else if (exc.Message.Contains("Invalid Access Guid"))
				{
					Support.ClearConnectorVersionCache();
					this._projects.First().ShowInvalidSitecoreAccessGuid();
				}
				else
				{
					Support.ShowMessage(exc.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
					exc.WriteExceptionToOutputWindow();
				}
			}
			catch (PathException exc)
			{
				// PathException is created with an inner exception in RunSyncForProject and
				// PerformMerge, and both messages are shown.
				Support.ShowMessage(string.Format("{0}\n\r{1}", exc.Message, exc.InnerException.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
				exc.WriteExceptionToOutputWindow();
			}
			catch (Exception exc)
			{
				// An exception message naming a template that was not found gets a dedicated
				// error; the test is a text match inside the message.
				if ((exc.Message.Contains("System.InvalidOperationException: Template:") && exc.Message.Contains("not found")))
				{
					Support.ShowErrorMessage(Resources.MissingTemplatesInSitecore, MessageBoxButtons.OK, 10008);
				}
				else
				{
					Support.ShowMessage(string.Format(Resources.ExceptionSyncWithSitecoreDetails, exc.Message, exc.GetType().Name, exc.StackTrace), MessageBoxButtons.OK, MessageBoxIcon.Error);
					exc.WriteExceptionToOutputWindow();
				}
			}
			finally
			{
				this.Cursor = Cursors.Default;
				this._syncingWithSitecore = false;
				this.HideSyncStatus();
			}

			// Adjustments to tree based on sync operation
			this._projects.ForEach(p => p.AutosaveProjectFile());
			this.SyncItemTree.SelectedNode = (SitecoreSyncTreeNode)null;
			this.SyncItemTree.Invalidate();
			this.SitecoreDifferences.Items.Clear();
			this.UpdateStatus();
		}

		/// <summary>
		/// Carries out one project's actions in four phases. Its nodes are sorted into adds/updates
		/// and deletes keyed by item ID, the adds/updates are ordered by dependency, they are run
		/// with interactive merges, and then the deletes are run. Code generation is suspended for
		/// the whole run and resumed in finally. A second node with an already queued ID is logged
		/// and skipped, and one warning box follows at the end.
		/// </summary>
		private void RunSyncForProject(SitecoreProjectNode project)
		{
			var idChangeWarningIssued = false;
			// Each ref flag belongs to one group of DoSyncAction calls (broken nodes, updates,
			// deletes), so each group keeps its own state.
			var clearedOnDelete = false;
			var clearedProjects = false;
			var clearedOnBroken = false;
			var nodesToSync = new Dictionary<Guid, IDeployItem>();
			var nodesToDelete = new Dictionary<Guid, SitecoreSyncTreeNode>();
			// The server cache is cleared with the first project's access GUID at the start and
			// again after the deletes.
			this._client.ClearCache(this._projects.First().SitecoreAccessGuid);
			this.ClearSelectedNodes(project);
			this.ShowSyncStatus();
			this.Cursor = Cursors.WaitCursor;

			// Asked before anything changes: the user can narrow the list of items that use
			// deleted template fields, and those items are refreshed after the deletes.
			var affectedItems = this.CheckDeletedItemDependancies(this._syncNodes, project);

			// Test syncNode for status and action
			foreach (var syncNode in this._syncNodes.Values.Where(n => n.Project == project))
			{
				// Do not process the root node of a project.
				if (syncNode.IsProjectRootNode)
				{
					continue;
				}

				// Broken and Duplicate nodes never enter the queues; only a RemoveFromSitecore
				// choice is carried out for them, and it runs at once.
				if (syncNode.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken || syncNode.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Duplicate)
				{
					if (syncNode.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore)
					{
						syncNode.DoSyncAction(ref clearedOnBroken);
					}
					continue;
				}

				// A node with no item cannot be keyed by ID. OK skips it, and Cancel leaves this
				// project's sync with no change made beyond the broken-node removals above.
				if (null == syncNode.SafeItem)
				{
					if (Support.ShowErrorMessage(string.Format(Resources.SitecoreItemNotFoundInProject, syncNode.SitecorePath), MessageBoxButtons.OKCancel, 10006) == DialogResult.Cancel)
					{
						return;
					}
					continue;
				}

				// Create list of all items to delete
				if (syncNode.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore || syncNode.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromProject)
				{
					// Deletes get their own queue and run after every add and update.
					if (!nodesToDelete.ContainsKey(syncNode.SafeItem.ID))
					{
						nodesToDelete.Add(syncNode.SafeItem.ID, syncNode);
					}
					else
					{
						ExtensibilitySupport.WriteMessageToOutputWindow(Resources.DoUpdateDeleteError, syncNode.SafeItem.ID, syncNode.SitecorePath, nodesToDelete[syncNode.SafeItem.ID].SitecorePath);
						idChangeWarningIssued = true;
					}
					continue;
				}
				// Create list of all items to sync
				if (!nodesToSync.ContainsKey(syncNode.SafeItem.ID))
				{
					// Every remaining node, NoAction ones included, joins the dependency queue;
					// NoAction nodes are passed over in the run loop.
					nodesToSync.Add(syncNode.SafeItem.ID, syncNode);
				}
				else
				{
					ExtensibilitySupport.WriteMessageToOutputWindow(Resources.DoUpdateAddError, syncNode.SafeItem.ID, syncNode.SitecorePath, nodesToSync[syncNode.SafeItem.ID].SitecorePath);
					idChangeWarningIssued = true;
				}
			}

			// Calculate all dependencies

			var itemDependencies = new List<IDeployItem>();
			var stack = new Stack<SitecoreDeployManager.DeployListStackEntry>();
			// Takes any queued node, pushes it as the top entry and lets AddToDeployList append it
			// with its dependencies to itemDependencies. The loop ends only if AddToDeployList
			// removes from nodesToSync each node it places.
			while (nodesToSync.Count != 0)
			{
				var firstNode = nodesToSync.Values.First();
				SitecoreDeployManager.PushStack(stack, firstNode, SitecoreDeployManager.DeployListStackEntryType.Top);

				SitecoreDeployManager.AddToDeployList(itemDependencies, nodesToSync, firstNode, stack);
				stack.Pop();
			}

			// Progress Bar
			this.SyncProgress.Maximum = itemDependencies.Count + nodesToDelete.Count;
			this.SyncProgress.Value = 0;

			// Sync List
			var canceledEntireProcess = false;
			try
			{

				// Suspend Code Generation while doing an property and field changes in Project
				CodeGeneration.Manager.SuspendCodeGeneration(true);
				// Each entry is cast back to SitecoreSyncTreeNode, the only IDeployItem type this
				// method puts in the queue.
				foreach (SitecoreSyncTreeNode syncNode in itemDependencies)
				{
					// Step progress bar
					this.SyncProgress.Value += 1;

					// A merge reloads both sides, builds the field diff and opens the merge
					// dialog. Skip moves to the next item, CancelAll stops the loop and suppresses
					// the deletes, and Merge writes through PerformMerge. Any other result falls
					// through to the normal action below.
					if (syncNode.SyncAction == SitecoreSyncTreeNode.SyncActions.Merge)
					{
						// The user wants a merge, open the detail form
						//  They are in control until they hit the OK button
						var mergeForm = new MergeItemFields();
						try
						{

							syncNode.ReloadLocalItem();
							// reload the item from sitecore and refresh item
							var service = Support.GetTdsServiceSoapClient(syncNode.Project, true);
							try
							{
								syncNode.ReloadSitecoreItem(service);
							}
							finally
							{
								if (service != null)
									((IDisposable)service).Dispose();
							}
							var differentFields = CreateFieldDiffList(syncNode, false, syncNode.Project, this._client);
							// The diff is copied into a second dictionary that is filtered, so the
							// dialog receives both the filtered list and the full one.
							var sortedDiffs = new SortedDictionary<string, SitecoreDiffList.SitecoreDiffField>();
							foreach (var item in differentFields)
								sortedDiffs.Add(item.Key, item.Value);
							FilterSameAndIgnoredFields(syncNode.Project, sortedDiffs);
							var sitecoreItem = LoadLocalItem(syncNode.SitecoreItemNode);

							var mergeResult = mergeForm.OpenDialog(syncNode.Project, syncNode.LocalItem.ID, this,
							                                       sortedDiffs, differentFields, sitecoreItem);

							if (mergeResult == MergeItemFields.MergeResults.SkipMerge)
								continue;

							if (mergeResult == MergeItemFields.MergeResults.CancelAll)
							{
								canceledEntireProcess = true;
								break;
							}

							if (mergeResult == MergeItemFields.MergeResults.Merge)
							{
								// The user said merge the fields, let's begin
								this.PerformMerge(syncNode, sortedDiffs);
								continue;
							}
						}
						finally
						{
							mergeForm.Dispose();
						}
					}

					if (syncNode.SyncAction != SitecoreSyncTreeNode.SyncActions.NoAction)
					{
						this.Status.Text = string.Format("Syncing {0}", syncNode.SitecorePath);
						this.Status.Refresh();
						// Nodes that are no longer in a TreeView, such as those removed by the
						// move/rename scan, are skipped.
						if (null != syncNode.TreeView)
						{
							try
							{
								// Errors are wrapped with the item's path; connection aborts and
								// skip exceptions pass through unwrapped for RunSync to report.
								syncNode.DoSyncAction(ref clearedProjects);
							}
							catch (System.ServiceModel.ProtocolException exc)
							{
								exc.DisplayProtocolException();
								throw;
							}
							catch (System.ServiceModel.FaultException exc)
							{
								Support.ClearConnectorVersionCache();
								var messageFault = exc.CreateMessageFault();
								throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, syncNode.SitecorePath,
								                                              String.IsNullOrEmpty(messageFault.Actor) ? exc.Message : messageFault.Actor), exc);
							}
							catch (AbortConnectionException)
							{
								throw;
							}
							catch (SitecoreSyncAbortedException)
							{
								// This exception is used to manage a skip operation. We do not want to wrap it and should pass it through as is.
								throw;
							}
							catch (PathTooLongException exc)
							{
								throw new PathException(string.Format(Resources.ExceptionPathToLong, syncNode.SitecorePath), exc);
							}
							catch (Exception exc)
							{
								throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, syncNode.SitecorePath, exc.Message), exc);
							}
						}
					}
				}

				// Run deletes - THIS MUST BE LAST!!!!
				if (!canceledEntireProcess)	// Don't do anything else if the merge window was cancelled
				{
					// Each queued delete steps the progress bar and runs its action; nodes
					// detached from the tree are skipped as above.
					foreach (var syncNode in nodesToDelete.Values)
					{
						// Step progress bar
						this.SyncProgress.Value += 1;

						this.Status.Text = string.Format("Syncing {0}", syncNode.SitecorePath);
						this.Status.Refresh();
						if (null != syncNode.TreeView)
						{
							try
							{
								syncNode.DoSyncAction(ref clearedOnDelete);
							}
							catch (System.ServiceModel.FaultException exc)
							{
								Support.ClearConnectorVersionCache();
								var messageFault = exc.CreateMessageFault();
								throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, syncNode.SitecorePath,
									                             string.IsNullOrEmpty(messageFault.Actor) ? exc.Message : messageFault.Actor), exc);
							}
							catch (AbortConnectionException)
							{
								throw;
							}
							catch (SitecoreSyncAbortedException)
							{
								// This exception is used to manage a skip operation. We do not want to wrap it and should pass it through as is.
								throw;
							}
							catch (Exception exc)
							{
								throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, syncNode.SitecorePath, exc.Message), exc);
							}
						}
					}
					// Items chosen in the deleted-field dialog reload their Sitecore information
					// once the deletes are done.
					foreach (var item in affectedItems)
					{
						item.RefreshSitecoreInfo();
					}
					// always clear cache, this makes the total time slower but it is safer
					this._client.ClearCache(this._projects.First().SitecoreAccessGuid);

					// End Suspend Code Generation before running code generation
					CodeGeneration.Manager.SuspendCodeGeneration(false);
					// Code generation runs for this project only when the user setting asks for
					// it, using the context created by the last Do Updates click.
					if (UserSettings.Default.RunCodeGenerationAfterChange)
					{
						CodeGeneration.Manager.ExecuteGeneration(project, null, false, true, this._codeGenExecuteContext);
					}
				}
			}
			finally
			{
				CodeGeneration.Manager.SuspendCodeGeneration(false);	// Enables automatic code generation after Project has been saved.
			}

			// One summary warning covers every duplicate-ID case logged above.
			if (idChangeWarningIssued)
			{
				Support.ShowWarningMessage(Resources.DoUpdateIDError, MessageBoxButtons.OK, 10007);
			}
		}


		/// <summary>
		/// Writes a merge to Sitecore in three steps: every real field first gets its LeftValue,
		/// which CreateFieldDiffList took from the project item, then the node's sync action runs,
		/// then every field gets its RightValue. Headings and properties (Special or empty ID) are
		/// skipped. A failure on any field shows a message naming the field and returns, so the
		/// remaining steps are not done.
		/// </summary>
		private void PerformMerge(SitecoreSyncTreeNode node, SortedDictionary<string, SitecoreDiffList.SitecoreDiffField> differentFields)
		{
			try
			{
				// Load the project values of all fields into Sitecore
				foreach (var field in differentFields.Values)
				{
					if (field.Special || field.Id == Guid.Empty)
						continue;

					try
					{

						// CallServiceWrapper supplies the key that the lambda passes as the first
						// LoadItemField argument; the field's language and version pick which
						// version of the field is written.
						Support.CallServiceWrapper(this._client,
						                           node.Project,
						                           key => this._client.LoadItemField(
						                           	key,
						                           	node.Project.SitecoreDatabase,
						                           	node.Project.SitecoreAccessGuid,
						                           	node.SafeItem.ID.ToString(),
						                           	field.Language,
						                           	field.Version,
						                           	field.Id.ToString(),
						                           	field.LeftValue));
					}
					catch (Exception exc)
					{
						Support.ShowMessage(string.Format(Resources.ExceptionMergingItem, exc.Message, field.Label),
						                    MessageBoxButtons.OK, MessageBoxIcon.Error);
						exc.WriteExceptionToOutputWindow();
						return;
					}
				}
			}
			catch (AbortConnectionException)
			{
				// noop
			}
			catch (Exception exc)
			{
				Support.ShowMessage(string.Format(Resources.ExceptionSyncWithSitecoreDetails, exc.Message, exc.GetType().Name, exc.StackTrace),
				                    MessageBoxButtons.OK, MessageBoxIcon.Error);
				exc.WriteExceptionToOutputWindow();
			}

			// Make sure that you do the save first. This allows a way for the user to un-do this merge!
			var refreshItems = false;
			try
			{
				// Runs the node's action with its own flag; errors are wrapped as in
				// RunSyncForProject and propagate to RunSync.
				node.DoSyncAction(ref refreshItems);
			}
			catch (System.ServiceModel.ProtocolException exc)
			{
				exc.DisplayProtocolException();
				throw;
			}
			catch (System.ServiceModel.FaultException exc)
			{
				Support.ClearConnectorVersionCache();
				var messageFault = exc.CreateMessageFault();
				throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath,
				                                              String.IsNullOrEmpty(messageFault.Actor) ? exc.Message : messageFault.Actor), exc);
			}
			catch (AbortConnectionException)
			{
				throw;
			}
			catch (SitecoreSyncAbortedException)
			{
				// This exception is used to manage a skip operation. We do not want to wrap it and should pass it through as is.
				throw;
			}
			catch (PathTooLongException exc)
			{
				throw new PathException(string.Format(Resources.ExceptionPathToLong, node.SitecorePath), exc);
			}
			catch (Exception exc)
			{
				throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath, exc.Message), exc);
			}

			try
			{
				// Load the merged values of all fields into Sitecore
				foreach (var field in differentFields.Values)
				{
					if (field.Special || field.Id == Guid.Empty)
						continue;

					try
					{
						Support.CallServiceWrapper(this._client,
						                           node.Project,
						                           key => this._client.LoadItemField(
						                           key,
						                           node.Project.SitecoreDatabase,
						                           node.Project.SitecoreAccessGuid,
						                           node.SafeItem.ID.ToString(),
						                           field.Language,
						                           field.Version,
						                           field.Id.ToString(),
						                           field.RightValue));
					}
					catch (Exception exc)
					{
						Support.ShowMessage(string.Format(Resources.ExceptionMergingItem, exc.Message, field.Label), 
						                    MessageBoxButtons.OK, MessageBoxIcon.Error);
						exc.WriteExceptionToOutputWindow();
						return;
					}
				}
			}
			catch (AbortConnectionException)
			{
				// noop
			}
			catch (Exception exc)
			{
				Support.ShowMessage(string.Format(Resources.ExceptionSyncWithSitecoreDetails, exc.Message, exc.GetType().Name, exc.StackTrace),
				                    MessageBoxButtons.OK, MessageBoxIcon.Error);
				exc.WriteExceptionToOutputWindow();
			}
		}

		/// <summary>
		/// Finds project items whose files mention a template field that this run removes, leaves
		/// out items that already have an action of their own, and lets the user choose among the
		/// rest in a dialog. OK returns the chosen subset; any other result returns the full list.
		/// The caller refreshes these items after the deletes.
		/// </summary>
		private List<SitecoreItemNode> CheckDeletedItemDependancies(Dictionary<string, SitecoreSyncTreeNode> nodesToSync, SitecoreProjectNode project)
		{
			var deletedFields = this.FindDeletedFields(nodesToSync, project);
			var effectedItems = new List<SitecoreItemNode>();

			this.FindItemsUsingFields(effectedItems, project, deletedFields);

			// Remove any nodesToSync from effectedItems
			this.RemoveNodesChosenForSync(nodesToSync, effectedItems);

			if (effectedItems.Any())
			{
				var window = new ItemsEffectedByFieldDelete { Parent = this.Parent, Project = project };
				window.PopulateList(effectedItems);
				if (window.ShowDialog(this.OwnerWindow.Window) == DialogResult.OK)
				{
					effectedItems = window.GetSelectedItems();
				}
			}

			return effectedItems;
		}

		/// <summary>
		/// Drops from the affected list every item whose sync node has an action other than
		/// NoAction; items with NoAction, or with no sync node, stay. Removal is done after the
		/// scan because a List cannot change while it is enumerated.
		/// </summary>
		private void RemoveNodesChosenForSync(Dictionary<string, SitecoreSyncTreeNode> nodesToSync, List<SitecoreItemNode> effectedItems)
		{
			var removeFromAffectedItems = new List<SitecoreItemNode>();
			foreach (var affectedItem in effectedItems)
			{
				foreach (var node in nodesToSync.Values)
				{
					if (node.SitecoreItemNode == affectedItem)
					{
						if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.NoAction)
						{
							break;
						}
						removeFromAffectedItems.Add(affectedItem);
						break;
					}
				}
			}
			foreach (var item in removeFromAffectedItems)
			{
				effectedItems.Remove(item);
			}
		}

		/// <summary>
		/// Walks the hierarchy below the given node and adds each item whose file text contains any
		/// deleted field ID in braced 'B' format, upper-cased. An item is added once, at its first
		/// matching ID. The walk descends only into SitecoreItemNode children.
		/// </summary>
		private void FindItemsUsingFields(List<SitecoreItemNode> effectedItems, HierarchyNode node, List<Guid> deletedFields)
		{
			if (!deletedFields.Any())
			{
				return;
			}

			for (var child = node.FirstChild; child != null; child = child.NextSibling)
			{
				if (child is SitecoreItemNode)
				{
					var url = child.Url;
					var text = "";
					try
					{
						// A file that is not found is logged and read as empty text, so it matches
						// no ID.
						text = File.ReadAllText(url);
					}
					catch (FileNotFoundException)
					{
						ExtensibilitySupport.WriteMessageToOutputWindow("Warning: Could not find file {0} in project", url);
					}
					foreach (var deletedId in deletedFields)
					{
						if (text.Contains(deletedId.ToString("B").ToUpper()))
						{
							effectedItems.Add((SitecoreItemNode)child);
							break; // Don't continue testing this file
						}
					}

					this.FindItemsUsingFields(effectedItems, child, deletedFields);
				}
			}
		}

		/// <summary>
		/// Collects the IDs of this project's items marked for removal from either side whose
		/// template name is exactly 'Template field'.
		/// </summary>
		private List<Guid> FindDeletedFields(Dictionary<string, SitecoreSyncTreeNode> nodesToSync, SitecoreProjectNode project)
		{
			var deletedNodes = new List<Guid>();

			foreach (var node in nodesToSync.Values)
			{
				if (node.Project == project)
				{
					if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromProject || node.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore)
					{
						if (null != node.SafeItem && node.SafeItem.TemplateName == "Template field")
						{
							deletedNodes.Add(node.SafeItem.ID);
						}
					}
				}
			}
			return deletedNodes;
		}

		/// <summary>
		/// Unchecks every node of one project and disables the three bulk buttons; AfterSelect
		/// enables them again.
		/// </summary>
		private void ClearSelectedNodes(SitecoreProjectNode project)
		{
			foreach (var node in this._syncNodes.Values.Where(n => n.Project == project))
			{
				node.Checked = false;
			}
			this.SelectedFromWeb.Enabled = false;
			this.SelectedToWeb.Enabled = false;
			this.MergeSelected.Enabled = false;
		}

		#region Event handlers

		/// <summary>
		/// Places the Sitecore column label at half the diff list width plus 5 pixels: a 1000-pixel
		/// client width puts it at 505.
		/// </summary>
		private void Splitter_Panel2_Resize(object sender, EventArgs e)
		{
			this.SitecoreItem.Left = this.SitecoreDifferences.ClientSize.Width / 2 + 5;
			this.SitecoreDifferences.Invalidate();
		}

		private void Splitter_Panel2_Paint(object sender, PaintEventArgs e)
		{
			// Draws a one-pixel separator line just above the diff list, across the control's
			// width.
			e.Graphics.DrawLine(Pens.DarkGray, 0, this.SitecoreDifferences.Top - 1, this.Width, this.SitecoreDifferences.Top - 1);
		}

		/// <summary>
		/// Keeps the tree at least 580 pixels wide: a narrower panel turns on scrolling instead of
		/// shrinking the tree. The floating action selector is hidden because it was placed for the
		/// old layout.
		/// </summary>
		private void Splitter_Resize(object sender, EventArgs e)
		{
			this.SyncActionSelector.Visible = false;
			this.SyncItemTree.Height = this.Splitter.Panel1.ClientSize.Height;
			if (this.Splitter.Panel1.Width <= 580)
			{
				this.SyncItemTree.Width = 580;
				this.Splitter.Panel1.AutoScroll = true;
			}
			else
			{
				this.SyncItemTree.Width = this.Splitter.Panel1.ClientSize.Width;
				this.Splitter.Panel1.AutoScroll = false;
			}
			this.SyncItemTree.Height = this.Splitter.Panel1.ClientSize.Height;
			this.SyncItemTree.Refresh();
		}

		private void Splitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			this.Splitter_Resize(sender, null);
		}

		private void SyncItemTree_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Ctrl+A arrives as character code 1, which is 'A' - 'A' + 1, and checks every node.
			const char selectAllKey = (char)('A' - 'A' + 1);
			switch (e.KeyChar)
			{
				case selectAllKey:
					this.SelectNodes(this.SyncItemTree.Nodes);
					e.Handled = true;
					break;
			}
		}

		/// <summary>
		/// Checks every node of the collection and all its descendants, depth first.
		/// </summary>
		private void SelectNodes(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				node.Checked = true;
				this.SelectNodes(node.Nodes);
			}
		}

		/// <summary>
		/// Owner-draw handler. On first paint the status column width is measured as the widest
		/// status text in the tree font plus 20 pixels and given to every drawn node; -1 means not
		/// yet measured. A change of TopNode means the tree scrolled, so the selector floating over
		/// one row is hidden.
		/// </summary>
		private void SyncItemTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			if (this._statusSize < 0)
			{
				using (var g = this.CreateGraphics())
				{
					this._statusSize = (int)(SitecoreSyncTreeNode.StatusText.Select(x => g.MeasureString(x.Value, this.SyncItemTree.Font).Width).Max());
				}
				this._statusSize += 20; // Right margin
			}
			if (this._lastTreeTopNode != this.SyncItemTree.TopNode)
			{
				this.SyncActionSelector.Visible = false;
				this._lastTreeTopNode = this.SyncItemTree.TopNode;
			}
			var syncNode = e.Node as SitecoreSyncTreeNode;
			if (null != syncNode)
			{
				syncNode.StatusSize = this._statusSize;
				syncNode.DrawNode(this, sender, e);
			}
		}

		/// <summary>
		/// Hit-tests by row: the row index is Y divided by ItemHeight, walked forward through
		/// visible nodes from TopNode. For Y 50 and a row height of 20 that is two steps. If the
		/// walk runs out of nodes before the row, or the click lies left of the node, the selection
		/// and the selector are cleared.
		/// </summary>
		private void SyncItemTree_MouseDown(object sender, MouseEventArgs e)
		{
			// Find the node located at <X,Y> using the top node and row height
			var treeView = sender as TreeView;
			var yDelta = e.Y / treeView.ItemHeight;
			var node = treeView.TopNode;
			for (; (yDelta != 0 && null != node); --yDelta, node = node.NextVisibleNode) ;

			if (null != node)
			{
				if (e.X >= node.Bounds.X && yDelta == 0)    // If the name or drop down are clicked
				{
					// A click within the selector's width from the right edge counts as a click on
					// the action column; AfterSelect uses this to keep a multi-selection.
					if (e.X >= treeView.Width - this.SyncActionSelector.Width)
					{
						this._syncActionColumnClicked = true;
					}
					else
					{
						this._syncActionColumnClicked = false;
					}
					// Clearing the selection first makes assigning the same node raise AfterSelect
					// again.
					if (treeView.SelectedNode == node)
					{
						treeView.SelectedNode = null;	// Disable SelectedNode.EndEdit()
					}
					treeView.SelectedNode = node;
					return;
				}
			}

			// if you don't click a node, don't accept nodes.
			this.SyncActionSelector.Visible = false;
			this._syncActionColumnClicked = false;
			treeView.SelectedNode = null;
		}

		/// <summary>
		/// Main selection logic, skipped while a comparison runs. For statuses that allow actions
		/// it shows the selector over the row. It updates the checked set by modifier key, enables
		/// the bulk buttons, fills the selector with the node's valid actions and shows its field
		/// differences.
		/// </summary>
		private void SyncItemTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			try
			{
				if (!this._syncingWithSitecore)
				{
					var node = e.Node as SitecoreSyncTreeNode;
					if (null != node)
					{
						if (node.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Same
							&& node.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Duplicate)
						{
							this.SyncActionSelector.Visible = true;
							this.SyncActionSelector.Top = node.Bounds.Top - 3;
							// The selector sits in the status column at the right edge;
							// AutoScrollPosition.X is zero or negative, so horizontal scrolling
							// moves it left along with the tree.
							this.SyncActionSelector.Left = this.SyncItemTree.ClientSize.Width - this._statusSize
								+ Splitter.Panel1.AutoScrollPosition.X;
							this.SyncActionSelector.Width = this._statusSize;
						}
						else
						{
							this.SyncActionSelector.Visible = false;
						}
						// A plain click clears the checks in every project, unless it landed on
						// the action column of an already checked node; that keeps the checked set
						// so its action can be changed together.
						if (ModifierKeys != Keys.Control)
						{
							if (!this._syncActionColumnClicked || !node.Checked)
							{
								// clear all selected nodes for all Projects
								foreach (var project in this._projects)
									this.ClearSelectedNodes(project);
							}
						}
						// Shift checks the range from the previous anchor to this node; the anchor
						// moves only on clicks without Shift, or is set here when none exists yet.
						if (ModifierKeys == Keys.Shift)
						{
							if (this._lastSelectedNode != null)
							{
								this.SelectNodeRange(this._lastSelectedNode, node);
							}
							else
							{
								this._lastSelectedNode = node;
							}
						}
						else
						{
							this._lastSelectedNode = node;
						}
						// Ctrl toggles the node; any other click checks it.
						if (ModifierKeys == Keys.Control && node.Checked)
						{
							node.Checked = false;
						}
						else
						{
							node.Checked = true;
						}
						// A collapsed node passes its checked state to all its hidden descendants.
						if (!node.IsExpanded)
						{
							this.CheckChildNodes(node, node.Checked);
						}
						this.SelectedToWeb.Enabled = true;
						this.SelectedFromWeb.Enabled = true;
						this.MergeSelected.Enabled = true;
						this.PopulateSyncActionSelector(GetValidSyncActions(node.SyncStatus), node);
					}
					else
					{
						this.SelectedToWeb.Enabled = true;
						this.SelectedFromWeb.Enabled = true;
						this.MergeSelected.Enabled = true;
						this.SyncActionSelector.Visible = false;
						this.SitecoreDifferences.Items.Clear();
					}
					if (null != node)
					{
						this.RefreshItemDifferences(node);
						this.Splitter_Panel2_Resize(null, null);
					}
				}
			}
			catch (Exception exc)
			{
				exc.WriteExceptionToOutputWindow();
				Support.ShowMessage(Resources.ExceptionCannotContinue, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void SyncItemTree_Leave(object sender, EventArgs e)
		{
			if (!this.SyncActionSelector.Focused)
			{
				this.SyncActionSelector.Visible = false;
			}
		}

		private void SyncActionSelector_Leave(object sender, EventArgs e)
		{
			if (!this.SyncItemTree.Focused)
			{
				this.SyncActionSelector.Visible = false;
			}
		}

		/// <summary>
		/// Applies the chosen action to every checked node for which it is valid and skips the
		/// rest. AddToProject also marks each parent that has no action and is missing in the
		/// project, and AddToSitecore does the same for parents missing in Sitecore; both walks
		/// stop at the first parent that fails the test. The guard flag ignores changes made while
		/// PopulateSyncActionSelector fills the list.
		/// </summary>
		private void SyncActionSelector_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!this._ignoreSyncActionChange)
			{
				// Maps the display text back to the enum through the table filled in the static
				// constructor.
				var action = _syncActionEnums[this.SyncActionSelector.Text];
				foreach (var node in this._syncNodes.Values)
				{
					if (node.Checked && GetValidSyncActions(node.SyncStatus).Contains(action))
					{
						node.SyncAction = action;
						if (action == SitecoreSyncTreeNode.SyncActions.AddToProject)
						{
							for (var parent = node.Parent as SitecoreSyncTreeNode;
							     parent != null && parent.SyncAction == SitecoreSyncTreeNode.SyncActions.NoAction && parent.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject;
							     parent = parent.Parent as SitecoreSyncTreeNode)
							{
								parent.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToProject;
							}
						}
						if (action == SitecoreSyncTreeNode.SyncActions.AddToSitecore)
						{
							for (var parent = node.Parent as SitecoreSyncTreeNode;
							     parent != null && parent.SyncAction == SitecoreSyncTreeNode.SyncActions.NoAction && (parent.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore);
							     parent = parent.Parent as SitecoreSyncTreeNode)
							{
								parent.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToSitecore;
							}
						}
					}
				}
				this.SyncItemTree.Invalidate();
			}
		}

		/// <summary>
		/// Cycles the clicked node's action through its valid actions, using the same row hit-test
		/// as MouseDown. For a MissingInProject node the list is NoAction, AddToProject,
		/// RemoveFromSitecore: from RemoveFromSitecore (index 2) the index becomes 3, equal to the
		/// count, and wraps to 0, NoAction. An action not in the list gives IndexOf -1 and so
		/// starts at 0.
		/// </summary>
		private void SyncItemTree_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Find the node located at <X,Y> using the top node and row height
			var treeView = sender as TreeView;
			var yDelta = e.Y / treeView.ItemHeight;
			var node = treeView.TopNode;
			// ReSharper disable RedundantEmptyForContinueStatement
			for (; (yDelta != 0 && null != node); --yDelta, node = node.NextVisibleNode)
			// ReSharper restore RedundantEmptyForContinueStatement
			{
			}
			var sitecoreNode = node as SitecoreSyncTreeNode;
			if (null != sitecoreNode)
			{
				if (e.X >= node.Bounds.X && yDelta == 0)	// If the name or drop down are clicked
				{
					var actions = GetValidSyncActions(sitecoreNode.SyncStatus);
					var currentIndex = actions.IndexOf(sitecoreNode.SyncAction);
					currentIndex++;
					if (currentIndex == actions.Count)
					{
						currentIndex = 0;
					}
					sitecoreNode.SyncAction = actions[currentIndex];
					this.SyncActionSelector.Text = SitecoreSyncTreeNode.GetSyncActionText(sitecoreNode.SyncAction);
				}
			}
		}

		/// <summary>
		/// Checks the nodes between two endpoints in pre-order, whichever endpoint comes first, and
		/// unchecks all others. The flag turns on at the first endpoint met and off at the second,
		/// with both endpoints checked. Example: pre-order A, B, C, D with endpoints D and B leaves
		/// B, C and D checked and A unchecked.
		/// </summary>
		private void SelectNodeRange(TreeNode selectionStart, TreeNode selectionEnd)
		{
			var withinSelection = false;
			foreach (TreeNode _node in this.SyncItemTree.Nodes)
			{
				this.SelectNodeRange(ref withinSelection, _node, selectionStart, selectionEnd);
			}
		}

		private void SelectNodeRange(ref bool withinSelection, TreeNode node, TreeNode selectionStart, TreeNode selectionEnd)
		{
			node.Checked = withinSelection;
			if (withinSelection)
			{
				if (node == selectionStart || node == selectionEnd)
				{
					withinSelection = false;
				}
			}
			else
			{
				if (node == selectionStart || node == selectionEnd)
				{
					withinSelection = true;
					node.Checked = true;
				}
			}
			foreach (TreeNode _node in node.Nodes)
			{
				this.SelectNodeRange(ref withinSelection, _node, selectionStart, selectionEnd);
			}
		}

		/// <summary>
		/// Invalidates the whole tree whenever its client size changes, so every row is drawn again
		/// at the new width.
		/// </summary>
		private void SyncItemTree_ClientSizeChanged(object sender, EventArgs e)
		{
			var treeView = sender as TreeView;
			if (null != treeView)
			{
				treeView.Invalidate();
			}
		}

		/// <summary>
		/// Values are cast straight from the Highlight combo's SelectedIndex, so their order must
		/// match the ten entries added to Highlight in InitializeComponent.
		/// </summary>
		private enum SyncItemShowFilters
		{
			None,
			ActionItems,
			NewItemsInSitecore,
			NewItemsInProject,
			ChangedItems,
			ShowDeployOnceItems,
			ShowDeployAlwaysItems,
			ShowDeployNeverItems,
			ShowSyncChildrenItems,
			ShowNoChildSynchronizationItems
		}

		/// <summary>
		/// Applies the filter to every top-level subtree, then selects the first node and clears
		/// the selection again, leaving nothing selected.
		/// </summary>
		private void ApplyFilterToTree(SyncItemShowFilters filter)
		{
			foreach (SitecoreSyncTreeNode node in this.SyncItemTree.Nodes)
			{
				this.ApplyFilter(node, filter);
			}
			this.SyncItemTree.SelectedNode = null;
			if (this.SyncItemTree.Nodes.Count > 0)
			{
				this.SyncItemTree.SelectedNode = this.SyncItemTree.Nodes[0];
				this.SyncItemTree.SelectedNode = null;
			}
		}

		/// <summary>
		/// Children are filtered first (post-order), so each node knows whether any descendant is
		/// shown; such nodes are expanded and others collapsed. With filter None nothing is masked
		/// or highlighted and only the expand state changes, opening the branches that hold
		/// non-Same nodes. Returns true when the node itself or any descendant matches.
		/// </summary>
		private bool ApplyFilter(SitecoreSyncTreeNode node, SyncItemShowFilters filter)
		{
			var anyChildrenVisible = false;
			foreach (SitecoreSyncTreeNode child in node.Nodes)
			{
				anyChildrenVisible |= this.ApplyFilter(child, filter);
			}
			if (anyChildrenVisible)
			{
				node.Expand();
			}
			else
			{
				node.Collapse();
			}
			var showNode = false;
			switch (filter)
			{
				case SyncItemShowFilters.None:
					showNode = node.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Same;
					break;
				case SyncItemShowFilters.NewItemsInProject:
					showNode = node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore
						|| node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer
						|| node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different;

					break;
				case SyncItemShowFilters.NewItemsInSitecore:
					showNode = node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject
						|| node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer
						|| node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different;
					break;
				case SyncItemShowFilters.ActionItems:
					showNode = (node.SyncAction != SitecoreSyncTreeNode.SyncActions.NoAction);
					break;
				case SyncItemShowFilters.ChangedItems:
					showNode = (node.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Same);
					break;
				case SyncItemShowFilters.ShowDeployAlwaysItems:
					showNode = (node.SitecoreItemNode != null && node.SitecoreItemNode.ItemDeployment == ItemDeploymentOptions.AlwaysUpdate);
					break;
				case SyncItemShowFilters.ShowDeployNeverItems:
					showNode = (node.SitecoreItemNode != null && node.SitecoreItemNode.ItemDeployment == ItemDeploymentOptions.NeverDeploy);
					break;
				case SyncItemShowFilters.ShowDeployOnceItems:
					showNode = (node.SitecoreItemNode != null && node.SitecoreItemNode.ItemDeployment == ItemDeploymentOptions.DeployOnce);
					break;
				case SyncItemShowFilters.ShowNoChildSynchronizationItems:
					showNode = (node.SitecoreItemNode != null && node.SitecoreItemNode.ChildItemSynchronization == ChildItemSynchronizationOptions.NoChildSynchronization);
					break;
				case SyncItemShowFilters.ShowSyncChildrenItems:
					showNode = (node.SitecoreItemNode != null && (node.SitecoreItemNode.ChildItemSynchronization ==
						ChildItemSynchronizationOptions.KeepAllChildrenSynchronized || node.SitecoreItemNode.ChildItemSynchronization ==
						ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized));
					break;
			}
			node.Masked = !showNode && (filter != SyncItemShowFilters.None);	// Dim the node when the filter has not been cleared, and the node does not match the filter
			node.Highlighted = showNode && (filter != SyncItemShowFilters.None);
			return showNode || anyChildrenVisible;
		}

		/// <summary>
		/// Gives the node and all its descendants the same checked state.
		/// </summary>
		private void CheckChildNodes(SitecoreSyncTreeNode node, bool nodeChecked)
		{
			node.Checked = nodeChecked;
			foreach (SitecoreSyncTreeNode child in node.Nodes)
			{
				this.CheckChildNodes(child, nodeChecked);
			}
		}

		/// <summary>
		/// Rebuilds the lower pane's field list for one node, hiding identical and ignored fields
		/// when the check box is set.
		/// </summary>
		private void RefreshItemDifferences(SitecoreSyncTreeNode sitecoreTreeNode)
		{
			this.SitecoreDifferences.Items.Clear();
			var differentFields = CreateFieldDiffList(sitecoreTreeNode, this.HideSameFields.Checked, sitecoreTreeNode.Project, this._client);
			foreach (var diff in differentFields.Values)
			{
				this.SitecoreDifferences.AddDiffItem(diff);
			}
		}

		/// <summary>
		/// Creates field difference list that is used by the diff list control and by the merge item fields form
		/// </summary>
		internal static SortedDictionary<string, SitecoreDiffList.SitecoreDiffField> CreateFieldDiffList(IDiffListItemPair diffListItemPair, bool hideSameFields, SitecoreProjectNode project, TdsServiceSoapClient client)
		{
			// Both items write into one sorted dictionary with matching keys, so a field present
			// on both sides becomes one entry with LeftValue from the project item and RightValue
			// from the Sitecore item. A field on only one side leaves the other value unset. Keys
			// start with a group prefix, '!1' for the item row, '!2' for properties and
			// CreateFieldPrefix for fields, so each group's entries share a key prefix.
			var differentFields = new SortedDictionary<string, SitecoreDiffList.SitecoreDiffField>();
			if (diffListItemPair.LocalItem != null)
			{
				// YML projects give the item row an empty label instead of the template name; the
				// label is part of the key, and both sides follow the same project setting, so
				// they share the row.
				if (project.SerializationFormat == SerializationFormats.YML)
					CreateDiffItem(differentFields, 0, string.Empty, "!1", Guid.Empty, null, null, diffListItemPair, client).LeftValue = diffListItemPair.LocalItem.Path;
				else
					CreateDiffItem(differentFields, 0, diffListItemPair.LocalItem.TemplateName, "!1", Guid.Empty, null, null, diffListItemPair, client).LeftValue = diffListItemPair.LocalItem.Path;

				foreach (var key in diffListItemPair.LocalItem.Properties.Keys)
				{
					// Properties whose value is '?' are left out of the comparison.
					if (diffListItemPair.LocalItem.Properties[key] != "?")
					{
						CreateDiffItem(differentFields, 4, key, "!2", Guid.Empty, null, null, diffListItemPair, client).LeftValue = diffListItemPair.LocalItem.Properties[key];
					}
				}
				foreach (var field in diffListItemPair.LocalItem.Fields)
				{
					var prefix = CreateFieldPrefix(field);
					CreateDiffItem(differentFields, 3, field.Name, prefix, field.ID, field.Version, field.Language, diffListItemPair, client).LeftValue = field.Value;
				}
			}
			if (diffListItemPair.SitecoreItem != null)
			{
				if (project.SerializationFormat == SerializationFormats.YML)
					CreateDiffItem(differentFields, 0, string.Empty, "!1", Guid.Empty, null, null, diffListItemPair, client).RightValue = diffListItemPair.SitecoreItem.Path;
				else
					CreateDiffItem(differentFields, 0, diffListItemPair.SitecoreItem.TemplateName, "!1", Guid.Empty, null, null, diffListItemPair, client).RightValue = diffListItemPair.SitecoreItem.Path;

				foreach (var key in diffListItemPair.SitecoreItem.Properties.Keys)
				{
					if (diffListItemPair.SitecoreItem.Properties[key] != "?")
					{
						CreateDiffItem(differentFields, 4, key, "!2", Guid.Empty, null, null, diffListItemPair, client).RightValue = diffListItemPair.SitecoreItem.Properties[key];
					}
				}
				foreach (var field in diffListItemPair.SitecoreItem.Fields)
				{
					var prefix = CreateFieldPrefix(field);
					CreateDiffItem(differentFields, 3, field.Name, prefix, field.ID, field.Version, field.Language, diffListItemPair, client).RightValue = field.Value;
				}
			}
			// Filtering runs before headings are added, so headings are created only for groups
			// that still have entries.
			if (hideSameFields)
			{
				FilterSameAndIgnoredFields(project, differentFields);
			}
			CreateCategoryHeaders(differentFields, diffListItemPair, client);

			return differentFields;
		}

		/// <summary>
		/// Removes identical non-heading entries (Indent not 0, not Special, equal values), and any
		/// entry whose label or language is in the project's ignore lists, compared in lower case.
		/// The item row (Indent 0) is kept even when both sides are equal. Keys are gathered first
		/// and removed afterwards, because a SortedDictionary cannot change while it is enumerated.
		/// </summary>
		internal static void FilterSameAndIgnoredFields(SitecoreProjectNode project, SortedDictionary<string, SitecoreDiffList.SitecoreDiffField> diffs)
		{
			// Remove all unnecessary fields
			var cleanupKeys = new List<string>();
			foreach (var key in diffs)
			{
				if (!key.Value.Special && key.Value.Indent != 0 && key.Value.LeftValue == key.Value.RightValue)
				{
					// Don't hide items due to being ignored or special, operate silently on identical values
					cleanupKeys.Add(key.Key);
				}

				if (project.SyncFieldsToIgnore.Contains(key.Value.Label.ToLower())
				    || (key.Value.Language != null && project.SyncLanguagesToIgnore.Contains(key.Value.Language.ToLower())))
				{
					// Hide fields that are different but need to be ignored due to fieldname or language
					if (!cleanupKeys.Contains(key.Key))
					{
						cleanupKeys.Add(key.Key);
					}
				}
			}
			foreach (var key in cleanupKeys)
			{
				diffs.Remove(key);
			}
		}

		/// <summary>
		/// Builds a field's group prefix: '!3' for shared fields, '!4' plus language, '#' and a
		/// four-digit version for versioned ones, and '!4' plus language and '#!' for unversioned
		/// language fields. The D4 padding keeps versions in numeric order: 'en' version 12 gives
		/// '!4en#0012', which sorts after '!4en#0002', whereas '12' would sort before '2'.
		/// </summary>
		private static string CreateFieldPrefix(Field field)
		{
			string prefix;
			if (string.IsNullOrEmpty(field.Language) && !field.Version.HasValue)
				prefix = "!3";
			else if (field.Version.HasValue)
				prefix = string.Format("!4{0}#{1:D4}", field.Language, field.Version.Value);
			else
				prefix = string.Format("!4{0}#!", field.Language);
			return prefix;
		}

		/// <summary>
		/// Category (or Heading, or Bin, or other such bidding) are used to seperate "2nd tier" fields (shared and version level fields)
		/// 1st tier fields are always shared and could be things like items and statistics. 2nd tier items can be listed at multiple
		/// places in the tree for both versioned and non-versioned fields.
		/// </summary>
		/// <param name="diffs">The diff list that needs headings added in-place (return through reference)</param>
		/// <param name="diffListItemPair">Stores a comparison of two items in a pre-defined manner for the SitecoreDiffList to process</param>
		/// <param name="client">The client in use by the parent</param>
		private static void CreateCategoryHeaders(SortedDictionary<string, SitecoreDiffList.SitecoreDiffField> diffs, IDiffListItemPair diffListItemPair, TdsServiceSoapClient client)
		{
			// Create fields with out versions or languages
			if (diffs.Values.Where(d => string.IsNullOrEmpty(d.Language) && (!d.Version.HasValue) && (d.Indent != 0)).Any())
			{
				// A Shared heading is added when any non-item-row entry has neither language nor
				// version; its prefix '!3!' extends the shared field prefix '!3'.
				CreateDiffItem(diffs, 1, "Shared", "!3!", Guid.Empty, null, null, diffListItemPair, client).Special = true;
			}

			// For each language present, adds a Language heading, then one heading per distinct
			// version among that language's non-special entries, with 'Unversioned' for no
			// version. Every heading is Special, so the identical-value filter and PerformMerge
			// pass over it.
			var currentLanguages = diffs.Values.Where(d => !string.IsNullOrEmpty(d.Language)).Select(d => d.Language).Distinct().ToList();
			foreach (var currentLanguage in currentLanguages)
			{
				CreateDiffItem(diffs, 1, string.Format("Language [{0}]", currentLanguage), "!4" + currentLanguage + "!", Guid.Empty, null, currentLanguage, diffListItemPair, client).Special = true;
				var currentVersions = diffs.Values.Where(d => (d.Language == currentLanguage) && !d.Special).Select(d => d.Version).Distinct().ToList();
				foreach (var currentVersion in currentVersions)
				{
					if (!currentVersion.HasValue)
					{
						CreateDiffItem(diffs, 2, "Unversioned", "!4" + currentLanguage + "#!!", Guid.Empty, currentVersion, currentLanguage, diffListItemPair, client).Special = true;
					}
					else
					{
						CreateDiffItem(diffs, 2, string.Format("Version {0}", currentVersion.Value), "!4" + currentLanguage + "#" + currentVersion.Value.ToString("D4") + "!", Guid.Empty, currentVersion, currentLanguage, diffListItemPair, client).Special = true;
					}
				}
			}
		}

		/// <summary>
		/// Get-or-create by key, where the key is prefix + label + ID + language + version. For
		/// field 'Title' in 'en', version 1, with ID g under prefix '!4en#0001', the key is
		/// '!4en#0001Title' + g + 'en1'. The project and Sitecore passes get the same object back,
		/// which is how left and right values pair up. Each new entry gets a merge-click handler.
		/// </summary>
		private static SitecoreDiffList.SitecoreDiffField CreateDiffItem(SortedDictionary<string, SitecoreDiffList.SitecoreDiffField> diffs, int indent, string label, string keyPrefix, Guid id, int? version, string language, IDiffListItemPair diffListItemPair, TdsServiceSoapClient client)
		{
			var key = keyPrefix + label + id + language + version;
			if (diffs.ContainsKey(key))
			{
				return diffs[key];
			}
			var diff = new SitecoreDiffList.SitecoreDiffField();
			diff.Indent = indent;
			diff.Label = label;
			diff.Language = language;
			diff.Version = version;
			diff.Id = id;
			diff.Item = diffListItemPair;
			// On merge click both items are reloaded, the field with the same name, language and
			// version is looked up on each side, and the two values (empty when absent) are shown
			// in a detail dialog.
			diff.OnMergeClick += delegate(object sender, EventArgs args)
			                     	{
			                     		diff.Item.ReloadLocalItem();
			                     		diff.Item.ReloadSitecoreItem(client);
			                     		var localField = (diff.Item != null && diff.Item.LocalItem != null)
			                     		                 	? diff.Item.LocalItem.Fields.FirstOrDefault(
			                     		                 		x => x.Name == diff.Label && x.Language == diff.Language && x.Version == diff.Version)
			                     		                 	: null;
			                     		var sitecoreField = (diff.Item != null && diff.Item.SitecoreItem != null)
			                     		                    	? diff.Item.SitecoreItem.Fields.FirstOrDefault(x => x.Name == diff.Label && x.Language == diff.Language && x.Version == diff.Version)
			                     		                    	: null;
			                     		using (var mergeForm = new MergeFieldsDetail(diff.Item.SitecorePath, diff.Label, localField == null ? string.Empty : localField.Value, sitecoreField == null ? string.Empty : sitecoreField.Value))
			                     		mergeForm.ShowDialog();
			                     	};
			diffs.Add(key, diff);
			return diff;
		}

		/// <summary>
		/// Saves the setting only when it differs from the stored value, as it does not when Load
		/// copies the stored value in, then redraws the differences of the last selected node.
		/// </summary>
		private void HideSameFields_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (UserSettings.Default.HideSameFields != this.HideSameFields.Checked)
				{
					UserSettings.Default.HideSameFields = this.HideSameFields.Checked;
					UserSettings.Default.Save();
				}

				var node = this._lastSelectedNode as SitecoreSyncTreeNode;
				if (null != node)
				{
					this.RefreshItemDifferences(node);
				}
			}
			catch (Exception exc)
			{
				exc.WriteExceptionToOutputWindow();
				Support.ShowMessage(Resources.ExceptionCannotContinue, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Idle layout: toolbar, Refresh and Do Updates visible; status, progress, selector and
		/// Cancel hidden.
		/// </summary>
		private void HideSyncStatus()
		{
			this.SyncToolbar.Visible = true;
			this.SyncActionSelector.Visible = false;
			this.Status.Visible = false;
			this.SyncProgress.Visible = false;
			this.Cancel.Visible = false;
			this.DoUpdate.Visible = true;
			this.RefreshSync.Visible = true;
		}

		/// <summary>
		/// Busy layout, the reverse of HideSyncStatus except that Cancel is left as it is;
		/// BeginSitecoreSync shows it.
		/// </summary>
		private void ShowSyncStatus()
		{
			this.SyncToolbar.Visible = false;
			this.SyncActionSelector.Visible = false;
			this.Status.Visible = true;
			this.SyncProgress.Visible = true;
			this.DoUpdate.Visible = false;
			this.RefreshSync.Visible = false;
		}

		public delegate void RefreshSyncItemsEventHandler(object sender, EventArgs e);
		public event RefreshSyncItemsEventHandler RefreshSyncItems;

		/// <summary>
		/// Calls this class's own Refresh below, which raises RefreshSyncItems, not only a repaint.
		/// </summary>
		private void RefreshSync_Click(object sender, EventArgs e)
		{
			this.Refresh();
		}

		/// <summary>
		/// Hides Control.Refresh: calling Refresh on this class clears the range anchor, sets
		/// _displayWarningMessages back to true, disables the bulk buttons and raises
		/// RefreshSyncItems. Errors from the handlers are shown and logged here instead of
		/// escaping.
		/// </summary>
		public new void Refresh()
		{
			this._lastSelectedNode = null;
			this._displayWarningMessages = true;
			this.SelectedToWeb.Enabled = false;
			this.SelectedFromWeb.Enabled = false;
			this.MergeSelected.Enabled = false;
			try
			{
				if (this.RefreshSyncItems != null)
				{
					this.RefreshSyncItems(this, new EventArgs());
				}
			}
			catch (SitecoreSyncAbortedException exc)
			{
				Support.ShowMessage(exc.Message, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				exc.WriteExceptionToOutputWindow();
			}
			catch (SitecoreSyncException exc)
			{
				Support.ShowMessage(exc.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
				exc.WriteExceptionToOutputWindow();
			}
			catch (UnauthorizedAccessException)
			{
				this._projects.First().ShowInvalidSitecoreAccessGuid();
			}
			catch (Exception exc)
			{
				Support.ShowMessage(string.Format("Error {0}({1}) refreshing sitecore items.\n{2}", exc.Message, exc.GetType().Name, exc.StackTrace),
				                    MessageBoxButtons.OK, MessageBoxIcon.Error);
				exc.WriteExceptionToOutputWindow();
			}
		}

		/// <summary>
		/// A configuration change makes the excluded marks stale, so all results are cleared and a
		/// new comparison is needed.
		/// </summary>
		private void GlobalPropetyHandler_ActiveConfigurationChanged(object sender, ActiveConfigurationChangedEventArgs e)
		{
			this.ClearSyncControls();
		}

		// Recursive function to update the excluded status to match the current config
		private void UpdateExcludedStatus(TreeNodeCollection treeNodes, string currentConfig)
		{
			foreach (SitecoreSyncTreeNode node in treeNodes)
			{
				this.UpdateExcludedStatus(node, currentConfig);
			}
		}

		// Recursive function to update the excluded status to match the current config
		private void UpdateExcludedStatus(SitecoreSyncTreeNode parent, string currentConfig)
		{
			// ExcludeItemFrom is a '|'-separated list; wrapping it in '|' and searching for '|' +
			// configuration + '|' matches whole names only. For 'Debug|Release' and configuration
			// 'Release' the test is whether '|Debug|Release|' contains '|Release|', which it does;
			// configuration 'Rel' would not match.
			if (parent.SitecoreItemNode != null && ("|" + parent.SitecoreItemNode.ExcludeItemFrom + "|").Contains("|" + currentConfig))
			{
				parent.Excluded = true;
			}
			else
			{
				parent.Excluded = false;
			}
			foreach (SitecoreSyncTreeNode node in parent.Nodes)
			{
				this.UpdateExcludedStatus(node, currentConfig);
			}
		}

		/// <summary>
		/// The flag stops SelectedIndexChanged from applying actions while the list and text are
		/// filled in code.
		/// </summary>
		private void PopulateSyncActionSelector(List<SitecoreSyncTreeNode.SyncActions> list, SitecoreSyncTreeNode node)
		{
			this._ignoreSyncActionChange = true;
			this.SyncActionSelector.Items.Clear();
			foreach (var act in list)
			{
				this.SyncActionSelector.Items.Add(SitecoreSyncTreeNode.GetSyncActionText(act));
			}
			this.SyncActionSelector.Text = SitecoreSyncTreeNode.GetSyncActionText(node.SyncAction);
			this._ignoreSyncActionChange = false;
		}

		/// <summary>
		/// NoAction always comes first, so index 0 in the selector and in the double-click cycle
		/// means no action; Same and Duplicate get only NoAction.
		/// </summary>
		internal static List<SitecoreSyncTreeNode.SyncActions> GetValidSyncActions(SitecoreSyncTreeNode.SyncStatuses syncStatus)
		{
			var retList = new List<SitecoreSyncTreeNode.SyncActions>();

			retList.Add(SitecoreSyncTreeNode.SyncActions.NoAction);
			switch (syncStatus)
			{
				case SitecoreSyncTreeNode.SyncStatuses.Broken:
					retList.Add(SitecoreSyncTreeNode.SyncActions.RemoveFromProject);
					retList.Add(SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore);
					break;
				case SitecoreSyncTreeNode.SyncStatuses.Renamed:
				case SitecoreSyncTreeNode.SyncStatuses.Moved:
				case SitecoreSyncTreeNode.SyncStatuses.MoveRename:
					retList.Add(SitecoreSyncTreeNode.SyncActions.UpdateProject);
					retList.Add(SitecoreSyncTreeNode.SyncActions.UpdateSitecore);
					break;
				case SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer:
				case SitecoreSyncTreeNode.SyncStatuses.ProjectNewer:
				case SitecoreSyncTreeNode.SyncStatuses.Different:
					retList.Add(SitecoreSyncTreeNode.SyncActions.UpdateProject);
					retList.Add(SitecoreSyncTreeNode.SyncActions.UpdateSitecore);
					retList.Add(SitecoreSyncTreeNode.SyncActions.Merge);
					break;
				case SitecoreSyncTreeNode.SyncStatuses.MissingInProject:
					retList.Add(SitecoreSyncTreeNode.SyncActions.AddToProject);
					retList.Add(SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore);
					break;
				case SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore:
					retList.Add(SitecoreSyncTreeNode.SyncActions.AddToSitecore);
					retList.Add(SitecoreSyncTreeNode.SyncActions.RemoveFromProject);
					break;
				case SitecoreSyncTreeNode.SyncStatuses.Same:
					break;
				case SitecoreSyncTreeNode.SyncStatuses.Duplicate:
					break;
			}
			return retList;
		}

		/// <summary>
		/// Loads the button images from embedded resources and keeps both lightning bitmaps for
		/// SetLightningModeButtonState. Setting the check box last can fire
		/// HideSameFields_CheckedChanged.
		/// </summary>
		private void SyncWithSitecore_Load(object sender, EventArgs e)
		{
			var pullStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.PullFromWeb.png");

			this.SelectedFromWeb.Image = new Bitmap(pullStream);
			this.SelectedFromWeb.BackgroundImageLayout = ImageLayout.Zoom;

			var pushStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.PushToWeb.png");

			this.SelectedToWeb.Image = new Bitmap(pushStream);
			this.SelectedToWeb.BackgroundImageLayout = ImageLayout.Zoom;

			var mergeStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.Merge.png");

			this.MergeSelected.Image = new Bitmap(mergeStream);
			this.MergeSelected.BackgroundImageLayout = ImageLayout.Zoom;

			this._lightningOn = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.LightningOn.png"));
			this._lightningOff = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.LightningOff.png"));
			this.SetLightningModeButtonState();
			this.LightningMode.BackgroundImageLayout = ImageLayout.Zoom;

			// Setup control settings
			this.HideSameFields.Checked = UserSettings.Default.HideSameFields;
		}

		private void SetLightningModeButtonState()
		{
			// Shows the on or off image for the stored setting; called on load, on each toggle and
			// at the start of each comparison.
			this.LightningMode.Image = UserSettings.Default.LightningSyncMode ? this._lightningOn : this._lightningOff;
		}

		private void SelectedToWeb_Click(object sender, EventArgs e)
		{
			this.SyncActionSelector.Visible = false;
			this.SetToWeb();
		}

		/// <summary>
		/// Picks the Sitecore-bound action for every checked, unmasked node. Changed, moved or
		/// renamed items get UpdateSitecore, items missing in Sitecore get AddToSitecore, and items
		/// missing in the project or broken get RemoveFromSitecore. Other statuses keep their
		/// action. The loop runs over a snapshot taken under the lock.
		/// </summary>
		public void SetToWeb()
		{
			foreach (var node in this.SnapshotSyncNodes())
			{
				if (node.Checked && !node.Masked)
				{
					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateSitecore;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateSitecore;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateSitecore;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateSitecore;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MoveRename)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateSitecore;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Renamed)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateSitecore;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToSitecore;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore;
					}
				}
			}
			this.SyncItemTree.Refresh();
		}

		private void SelectedFromWeb_Click(object sender, EventArgs e)
		{
			this.SyncActionSelector.Visible = false;
			this.SetFromWeb();
		}

		/// <summary>
		/// Mirror of SetToWeb toward the project: changed, moved or renamed items get
		/// UpdateProject, items missing in the project get AddToProject, and items missing in
		/// Sitecore or broken get RemoveFromProject.
		/// </summary>
		public void SetFromWeb()
		{
			foreach (var node in this.SnapshotSyncNodes())
			{
				if (node.Checked && !node.Masked)
				{
					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MoveRename)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Renamed)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromProject;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToProject;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromProject;
					}
				}
			}
			this.SyncItemTree.Refresh();
		}

		/// <summary>
		/// Casts the selected index straight to the filter enum; see SyncItemShowFilters for the
		/// order this needs.
		/// </summary>
		private void Highlight_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.ApplyFilterToTree((SyncItemShowFilters)this.Highlight.SelectedIndex);
		}

		private void MergeSelected_Click(object sender, EventArgs e)
		{
			this.SetMerge();
		}

		/// <summary>
		/// Sets Merge only on checked, unmasked nodes whose status is Different, SitecoreNewer or
		/// ProjectNewer, the same statuses for which GetValidSyncActions offers Merge.
		/// </summary>
		public void SetMerge()
		{
			foreach (var node in this.SnapshotSyncNodes())
			{
				if (node.Checked && !node.Masked)
				{
					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.Merge;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.Merge;
						continue;
					}

					if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer)
					{
						node.SyncAction = SitecoreSyncTreeNode.SyncActions.Merge;
						continue;
					}
				}
			}
			this.SyncItemTree.Refresh();
		}

		/// <summary>
		/// Ctrl+Left, Ctrl+Right and Ctrl+Up act like the From Web, To Web and Merge buttons; focus
		/// moves to the button and then back to the tree.
		/// </summary>
		private void SyncItemTree_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Modifiers == Keys.Control)
			{
				switch (e.KeyCode)
				{
					case Keys.Left:
						this.SelectedFromWeb.Focus();
						this.SetFromWeb();
						this.SyncItemTree.Focus();
						e.Handled = true;
						break;
					case Keys.Right:
						this.SelectedToWeb.Focus();
						this.SetToWeb();
						this.SyncItemTree.Focus();
						e.Handled = true;
						break;
					case Keys.Up:
						this.MergeSelected.Focus();
						this.SetMerge();
						this.SyncItemTree.Focus();
						e.Handled = true;
						break;
				}
			}
		}

		private void LightningMode_Click(object sender, EventArgs e)
		{
			UserSettings.Default.LightningSyncMode = !UserSettings.Default.LightningSyncMode;
			this.SetLightningModeButtonState();
		}

		/// <summary>
		/// Alt with Page Up or Page Down arrives as WM_SYSKEYDOWN; it jumps to the previous or next
		/// node whose status is not Same, and the key is consumed.
		/// </summary>
		protected override bool ProcessKeyPreview(ref Message m)
		{
			const int WM_SYSKEYDOWN = 0x0104;
			if (m.Msg == WM_SYSKEYDOWN)
			{
				var key = (Keys)m.WParam.ToInt32();
				switch (key)
				{
					case Keys.PageUp:
						this.FindNextDiff(TreeTraverseInReverseOrder);
						return true;
					case Keys.PageDown:
						this.FindNextDiff(TreeTraverseInOrder);
						return true;
				}
			}
			return base.ProcessKeyPreview(ref m);
		}

		/// <summary>
		/// Pre-order walk of the whole tree: each node, then all its descendants.
		/// </summary>
		private IEnumerable<SitecoreSyncTreeNode> TreeTraverseInOrder(TreeNodeCollection currentItemNodes)
		{
			TreeNode lastNode = null;
			foreach (var node in currentItemNodes)
			{
				lastNode = node as TreeNode;
				yield return node as SitecoreSyncTreeNode;

				foreach (var child in TreeTraverseInOrder(lastNode.Nodes))
				{
					yield return child as SitecoreSyncTreeNode;
				}
			}
		}

		private IEnumerable<SitecoreSyncTreeNode> TreeTraverseInReverseOrder(TreeNodeCollection currentItemNodes)
		{
			// Reverse buffers the whole walk before yielding the first node.
			return TreeTraverseInOrder(currentItemNodes).Reverse();
		}

		/// <summary>
		/// With no selection the search starts at the first node in walk order; otherwise it skips
		/// up to and including the selected node and selects the next node whose status is not
		/// Same. When no such node follows, the selection stays.
		/// </summary>
		private void FindNextDiff(Func<TreeNodeCollection, IEnumerable<SitecoreSyncTreeNode>> traverseFunction)
		{
			// First, fast forward through nodes until we reach the current Tree Node
			var foundStartingNode = true;
			if (null == (this.SyncItemTree.SelectedNode))
			{
				foundStartingNode = false;
			}

			foreach (var node in traverseFunction(this.SyncItemTree.Nodes))
			{
				if (foundStartingNode)
				{
					if (node == this.SyncItemTree.SelectedNode)
					{
						foundStartingNode = false; // Prepare to handle look at the next matching node
					}
				}
				else
				{
					if (node.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Same)
					{
						this.SyncItemTree.SelectedNode = node;
						break;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Designer layout; the handlers wired here are the event methods above, and the ten
		/// Highlight entries must stay in SyncItemShowFilters order.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.DoUpdate = new Button();
			this.Status = new Label();
			this.Splitter = new SplitContainer();
			this.SyncActionSelector = new ComboBox();
			this.SyncItemTree = new TreeView();
			this.SitecoreItem = new Label();
			this.ProjectItem = new Label();
			this.SitecoreDifferences = new SitecoreDiffList();
			this.RefreshSync = new Button();
			this.SyncProgress = new ProgressBar();
			this.ItemCounts = new Label();
			this.SyncToolbar = new Panel();
			this.LightningMode = new Button();
			this.MergeSelected = new Button();
			this.HideSameFields = new CheckBox();
			this.Highlight = new ComboBox();
			this.SelectedToWeb = new Button();
			this.SelectedFromWeb = new Button();
			this.ToolTips = new ToolTip(this.components);
			this.Cancel = new Button();
			this.SyncStatusTimer = new System.Windows.Forms.Timer(this.components);
			((ISupportInitialize)this.Splitter).BeginInit();
			this.Splitter.Panel1.SuspendLayout();
			this.Splitter.Panel2.SuspendLayout();
			this.Splitter.SuspendLayout();
			this.SyncToolbar.SuspendLayout();
			this.SuspendLayout();
			// 
			// DoUpdate
			// 
			this.DoUpdate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.DoUpdate.AutoSize = true;
			this.DoUpdate.Location = new Point(1306, 479);
			this.DoUpdate.Margin = new Padding(5);
			this.DoUpdate.Name = "DoUpdate";
			this.DoUpdate.Size = new Size(133, 34);
			this.DoUpdate.TabIndex = 3;
			this.DoUpdate.Text = "Do &Updates";
			this.DoUpdate.UseVisualStyleBackColor = true;
			this.DoUpdate.Click += new EventHandler(this.DoUpdate_Click);
			// 
			// Status
			// 
			this.Status.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.Status.AutoEllipsis = true;
			this.Status.Location = new Point(7, 11);
			this.Status.Margin = new Padding(5, 0, 5, 0);
			this.Status.Name = "Status";
			this.Status.Size = new Size(1172, 20);
			this.Status.TabIndex = 2;
			// 
			// Splitter
			// 
			this.Splitter.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.Splitter.BorderStyle = BorderStyle.FixedSingle;
			this.Splitter.Location = new Point(11, 46);
			this.Splitter.Margin = new Padding(5);
			this.Splitter.Name = "Splitter";
			this.Splitter.Orientation = Orientation.Horizontal;
			this.Splitter.Panel1.AutoScroll = true;
			this.Splitter.Panel1.AutoScrollMinSize = new Size(450, 0);
			this.Splitter.Panel1.Controls.Add(this.SyncActionSelector);
			this.Splitter.Panel1.Controls.Add(this.SyncItemTree);
			this.Splitter.Panel1MinSize = 75;
			this.Splitter.Panel2.BackColor = SystemColors.Window;
			this.Splitter.Panel2.Controls.Add(this.SitecoreItem);
			this.Splitter.Panel2.Controls.Add(this.ProjectItem);
			this.Splitter.Panel2.Controls.Add(this.SitecoreDifferences);
			this.Splitter.Panel2.Paint += new PaintEventHandler(this.Splitter_Panel2_Paint);
			this.Splitter.Panel2.Resize += new EventHandler(this.Splitter_Panel2_Resize);
			this.Splitter.Panel2MinSize = 75;
			this.Splitter.Size = new Size(1428, 427);
			this.Splitter.SplitterDistance = 194;
			this.Splitter.SplitterWidth = 6;
			this.Splitter.TabIndex = 3;
			this.Splitter.SplitterMoved += new SplitterEventHandler(this.Splitter_SplitterMoved);
			this.Splitter.Resize += new EventHandler(this.Splitter_Resize);
			// 
			// SyncActionSelector
			// 
			this.SyncActionSelector.FormattingEnabled = true;
			this.SyncActionSelector.Location = new Point(1159, 79);
			this.SyncActionSelector.Margin = new Padding(0);
			this.SyncActionSelector.Name = "SyncActionSelector";
			this.SyncActionSelector.Size = new Size(221, 24);
			this.SyncActionSelector.TabIndex = 1;
			this.SyncActionSelector.Visible = false;
			this.SyncActionSelector.SelectedIndexChanged += new EventHandler(this.SyncActionSelector_SelectedIndexChanged);
			this.SyncActionSelector.Leave += new EventHandler(this.SyncActionSelector_Leave);
			// 
			// SyncItemTree
			// 
			this.SyncItemTree.BorderStyle = BorderStyle.None;
			this.SyncItemTree.DrawMode = TreeViewDrawMode.OwnerDrawText;
			this.SyncItemTree.FullRowSelect = true;
			this.SyncItemTree.Location = new Point(0, 0);
			this.SyncItemTree.Margin = new Padding(5);
			this.SyncItemTree.Name = "SyncItemTree";
			this.SyncItemTree.ShowNodeToolTips = true;
			this.SyncItemTree.Size = new Size(1689, 178);
			this.SyncItemTree.TabIndex = 0;
			this.SyncItemTree.DrawNode += new DrawTreeNodeEventHandler(this.SyncItemTree_DrawNode);
			this.SyncItemTree.AfterSelect += new TreeViewEventHandler(this.SyncItemTree_AfterSelect);
			this.SyncItemTree.ClientSizeChanged += new EventHandler(this.SyncItemTree_ClientSizeChanged);
			this.SyncItemTree.KeyPress += new KeyPressEventHandler(this.SyncItemTree_KeyPress);
			this.SyncItemTree.KeyUp += new KeyEventHandler(this.SyncItemTree_KeyUp);
			this.SyncItemTree.Leave += new EventHandler(this.SyncItemTree_Leave);
			this.SyncItemTree.MouseDoubleClick += new MouseEventHandler(this.SyncItemTree_MouseDoubleClick);
			this.SyncItemTree.MouseDown += new MouseEventHandler(this.SyncItemTree_MouseDown);
			// 
			// SitecoreItem
			// 
			this.SitecoreItem.Anchor = AnchorStyles.Top;
			this.SitecoreItem.AutoSize = true;
			this.SitecoreItem.Location = new Point(595, 0);
			this.SitecoreItem.Margin = new Padding(5, 0, 5, 0);
			this.SitecoreItem.Name = "SitecoreItem";
			this.SitecoreItem.Size = new Size(94, 17);
			this.SitecoreItem.TabIndex = 2;
			this.SitecoreItem.Text = "Sitecore Item:";
			// 
			// ProjectItem
			// 
			this.ProjectItem.AutoSize = true;
			this.ProjectItem.Location = new Point(5, 0);
			this.ProjectItem.Margin = new Padding(5, 0, 5, 0);
			this.ProjectItem.Name = "ProjectItem";
			this.ProjectItem.Size = new Size(86, 17);
			this.ProjectItem.TabIndex = 1;
			this.ProjectItem.Text = "Project Item:";
			// 
			// SitecoreDifferences
			// 
			this.SitecoreDifferences.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.SitecoreDifferences.BorderStyle = BorderStyle.None;
			this.SitecoreDifferences.DrawMode = DrawMode.OwnerDrawVariable;
			this.SitecoreDifferences.FormattingEnabled = true;
			this.SitecoreDifferences.IntegralHeight = false;
			this.SitecoreDifferences.ItemHeight = 15;
			this.SitecoreDifferences.Location = new Point(0, 22);
			this.SitecoreDifferences.Margin = new Padding(0);
			this.SitecoreDifferences.Name = "SitecoreDifferences";
			this.SitecoreDifferences.ShowMergeControls = false;
			this.SitecoreDifferences.Size = new Size(1426, 191);
			this.SitecoreDifferences.TabIndex = 0;
			// 
			// RefreshSync
			// 
			this.RefreshSync.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.RefreshSync.Location = new Point(1162, 479);
			this.RefreshSync.Margin = new Padding(5);
			this.RefreshSync.Name = "RefreshSync";
			this.RefreshSync.Size = new Size(133, 34);
			this.RefreshSync.TabIndex = 2;
			this.RefreshSync.Text = "&Refresh";
			this.RefreshSync.UseVisualStyleBackColor = true;
			this.RefreshSync.Click += new EventHandler(this.RefreshSync_Click);
			// 
			// SyncProgress
			// 
			this.SyncProgress.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.SyncProgress.Location = new Point(1190, 6);
			this.SyncProgress.Margin = new Padding(5);
			this.SyncProgress.Name = "SyncProgress";
			this.SyncProgress.Size = new Size(249, 32);
			this.SyncProgress.TabIndex = 6;
			this.SyncProgress.Visible = false;
			// 
			// ItemCounts
			// 
			this.ItemCounts.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.ItemCounts.AutoEllipsis = true;
			this.ItemCounts.Location = new Point(5, 486);
			this.ItemCounts.Margin = new Padding(5, 0, 5, 0);
			this.ItemCounts.Name = "ItemCounts";
			this.ItemCounts.Size = new Size(1146, 27);
			this.ItemCounts.TabIndex = 7;
			this.ItemCounts.Text = "Status:";
			// 
			// SyncToolbar
			// 
			this.SyncToolbar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.SyncToolbar.Controls.Add(this.LightningMode);
			this.SyncToolbar.Controls.Add(this.MergeSelected);
			this.SyncToolbar.Controls.Add(this.HideSameFields);
			this.SyncToolbar.Controls.Add(this.Highlight);
			this.SyncToolbar.Controls.Add(this.SelectedToWeb);
			this.SyncToolbar.Controls.Add(this.SelectedFromWeb);
			this.SyncToolbar.Location = new Point(11, 0);
			this.SyncToolbar.Margin = new Padding(5);
			this.SyncToolbar.Name = "SyncToolbar";
			this.SyncToolbar.Size = new Size(1427, 42);
			this.SyncToolbar.TabIndex = 8;
			// 
			// LightningMode
			// 
			this.LightningMode.Location = new Point(839, 2);
			this.LightningMode.Margin = new Padding(5);
			this.LightningMode.Name = "LightningMode";
			this.LightningMode.Size = new Size(43, 37);
			this.LightningMode.TabIndex = 4;
			this.ToolTips.SetToolTip(this.LightningMode, "Toggle Lightning Mode");
			this.LightningMode.UseVisualStyleBackColor = true;
			this.LightningMode.Click += new EventHandler(this.LightningMode_Click);
			// 
			// MergeSelected
			// 
			this.MergeSelected.Enabled = false;
			this.MergeSelected.Location = new Point(265, 2);
			this.MergeSelected.Margin = new Padding(5);
			this.MergeSelected.Name = "MergeSelected";
			this.MergeSelected.Size = new Size(121, 37);
			this.MergeSelected.TabIndex = 2;
			this.ToolTips.SetToolTip(this.MergeSelected, "Merge fields during update");
			this.MergeSelected.UseVisualStyleBackColor = true;
			this.MergeSelected.Click += new EventHandler(this.MergeSelected_Click);
			// 
			// HideSameFields
			// 
			this.HideSameFields.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.HideSameFields.AutoSize = true;
			this.HideSameFields.Location = new Point(1171, 9);
			this.HideSameFields.Margin = new Padding(5);
			this.HideSameFields.Name = "HideSameFields";
			this.HideSameFields.Size = new Size(251, 21);
			this.HideSameFields.TabIndex = 5;
			this.HideSameFields.Text = "Hide ignored and unchanged fields";
			this.HideSameFields.UseVisualStyleBackColor = true;
			this.HideSameFields.CheckedChanged += new EventHandler(this.HideSameFields_CheckedChanged);
			// 
			// Highlight
			// 
			this.Highlight.FormattingEnabled = true;
			this.Highlight.Items.AddRange(new object[] {
				"No Highlight",
				"Highlight Action Items",
				"Highlight New Sitecore Items",
				"Highlight New Project Items",
				"Highlight Changed Items",
				"Highlight Deploy Once Items",
				"Highlight Deploy Always Items",
				"Highlight Deploy Never Items",
				"Highlight Sync Child Items",
				"Highlight No Child Synchronization Items"});
			this.Highlight.Location = new Point(396, 6);
			this.Highlight.Margin = new Padding(5);
			this.Highlight.Name = "Highlight";
			this.Highlight.Size = new Size(431, 24);
			this.Highlight.TabIndex = 3;
			this.Highlight.Text = "-- None --";
			this.Highlight.SelectedIndexChanged += new EventHandler(this.Highlight_SelectedIndexChanged);
			// 
			// SelectedToWeb
			// 
			this.SelectedToWeb.Enabled = false;
			this.SelectedToWeb.Location = new Point(133, 2);
			this.SelectedToWeb.Margin = new Padding(5);
			this.SelectedToWeb.Name = "SelectedToWeb";
			this.SelectedToWeb.Size = new Size(121, 37);
			this.SelectedToWeb.TabIndex = 1;
			this.ToolTips.SetToolTip(this.SelectedToWeb, "Push selected items to Sitecore");
			this.SelectedToWeb.UseVisualStyleBackColor = true;
			this.SelectedToWeb.Click += new EventHandler(this.SelectedToWeb_Click);
			// 
			// SelectedFromWeb
			// 
			this.SelectedFromWeb.Enabled = false;
			this.SelectedFromWeb.Location = new Point(1, 2);
			this.SelectedFromWeb.Margin = new Padding(5);
			this.SelectedFromWeb.Name = "SelectedFromWeb";
			this.SelectedFromWeb.Size = new Size(121, 37);
			this.SelectedFromWeb.TabIndex = 0;
			this.ToolTips.SetToolTip(this.SelectedFromWeb, "Get selected items from Sitecore");
			this.SelectedFromWeb.UseVisualStyleBackColor = true;
			this.SelectedFromWeb.Click += new EventHandler(this.SelectedFromWeb_Click);
			// 
			// Cancel
			// 
			this.Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.Cancel.Location = new Point(1304, 479);
			this.Cancel.Margin = new Padding(5);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new Size(133, 34);
			this.Cancel.TabIndex = 9;
			this.Cancel.Text = "&Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			this.Cancel.Visible = false;
			this.Cancel.Click += new EventHandler(this.Cancel_Click);
			// 
			// SyncStatusTimer
			// 
			this.SyncStatusTimer.Tick += new EventHandler(this.SyncStatusTimer_Tick);
			// 
			// SyncWithSitecore
			// 
			this.AutoScaleDimensions = new SizeF(8F, 16F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.SyncToolbar);
			this.Controls.Add(this.ItemCounts);
			this.Controls.Add(this.SyncProgress);
			this.Controls.Add(this.RefreshSync);
			this.Controls.Add(this.Splitter);
			this.Controls.Add(this.Status);
			this.Controls.Add(this.DoUpdate);
			this.Margin = new Padding(5);
			this.Name = "SyncWithSitecore";
			this.Size = new Size(1446, 521);
			this.Load += new EventHandler(this.SyncWithSitecore_Load);
			this.Splitter.Panel1.ResumeLayout(false);
			this.Splitter.Panel2.ResumeLayout(false);
			this.Splitter.Panel2.PerformLayout();
			((ISupportInitialize)this.Splitter).EndInit();
			this.Splitter.ResumeLayout(false);
			this.SyncToolbar.ResumeLayout(false);
			this.SyncToolbar.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Designer-created controls, all assigned in InitializeComponent.
		/// </summary>
		private IContainer components;
		private Button DoUpdate;
		private Label Status;
		private SplitContainer Splitter;
		private SitecoreDiffList SitecoreDifferences;
		private Label SitecoreItem;
		private Label ProjectItem;
		private Button RefreshSync;
		private ProgressBar SyncProgress;
		private TreeView SyncItemTree;
		private ComboBox SyncActionSelector;
		private Label ItemCounts;
		private Panel SyncToolbar;
		private Button SelectedFromWeb;
		private ToolTip ToolTips;
		private Button SelectedToWeb;
		private ComboBox Highlight;
		private Button Cancel;
		private System.Windows.Forms.Timer SyncStatusTimer;
		private CheckBox HideSameFields;
		private Button MergeSelected;
		private Button LightningMode;

		private List<SitecoreProjectNode> _projects = new List<SitecoreProjectNode>();	// The currently active project. in -MultiSelect, the first project in the list.
		/// <summary>
		/// Keys are the project ID string plus the lower-cased Sitecore path, and a project root
		/// uses the bare project ID. The worker thread writes to it under a lock on this
		/// dictionary.
		/// </summary>
		private readonly Dictionary<string, SitecoreSyncTreeNode> _syncNodes = new Dictionary<string, SitecoreSyncTreeNode>();	// List of nodes by path/sitecore-path
		private readonly HashSet<SitecoreProjectNode> _monitoredProjects = new HashSet<SitecoreProjectNode>();  // List of projects that have registered solution events
		/// <summary>
		/// Service client passed to BeginSitecoreSync and kept for the scans, merges, diffs and
		/// cache clears that follow.
		/// </summary>
		private TdsServiceSoapClient _client;
		private TreeNode _lastTreeTopNode;
		/// <summary>
		/// Time of the last status repaint in AddItemToSync, for its 250 ms throttle.
		/// </summary>
		private DateTime _addItemToSyncRefreshTimeStamp = DateTime.Now;
		private bool _ignoreSyncActionChange;
		private bool _syncingWithSitecore;
		/// <summary>
		/// Passed by ref to every CompareToSitecore call; Refresh sets it back to true.
		/// </summary>
		private bool _displayWarningMessages = true;
		/// <summary>
		/// Anchor for Shift range selection, and the node whose differences
		/// HideSameFields_CheckedChanged redraws.
		/// </summary>
		private TreeNode _lastSelectedNode;
		private bool _syncActionColumnClicked;
		private bool _syncChildren;
		private bool _multiProjectSync;
		/// <summary>
		/// Maps each action's display text back to its enum for the selector; every text must be
		/// distinct, since Add throws on a repeated key.
		/// </summary>
		private static Dictionary<string, SitecoreSyncTreeNode.SyncActions> _syncActionEnums = new Dictionary<string, SitecoreSyncTreeNode.SyncActions>();	// Initialized in static constructor

		static SyncWithSitecore()
		{
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.AddToProject), SitecoreSyncTreeNode.SyncActions.AddToProject);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.AddToSitecore), SitecoreSyncTreeNode.SyncActions.AddToSitecore);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.NoAction), SitecoreSyncTreeNode.SyncActions.NoAction);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.RemoveFromProject), SitecoreSyncTreeNode.SyncActions.RemoveFromProject);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore), SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.UpdateProject), SitecoreSyncTreeNode.SyncActions.UpdateProject);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.UpdateSitecore), SitecoreSyncTreeNode.SyncActions.UpdateSitecore);
			_syncActionEnums.Add(SitecoreSyncTreeNode.GetSyncActionText(SitecoreSyncTreeNode.SyncActions.Merge), SitecoreSyncTreeNode.SyncActions.Merge);
		}

		/// <summary>
		/// Fields shared between the worker thread and the timer: completion, stored failure,
		/// progress count and maximum, current status text and the abort flag.
		/// </summary>
		private bool _syncComplete;
		private Exception _syncException;
		private int _syncProgress;
		private int _syncProgressMax;
		private string _currentSyncNode;
		private bool _abortSync;
		/// <summary>
		/// Detached top-level nodes under comparison; set to null on abort, which also tells
		/// SyncThread not to report completion.
		/// </summary>
		private List<SitecoreSyncTreeNode> _currentNodesToSync = new List<SitecoreSyncTreeNode>();

		/// <summary>
		/// Width of the status column in pixels; -1 until measured on the first DrawNode.
		/// </summary>
		private int _statusSize = -1;
		private IVsWindowFrame _toolWindowFrame;
		private CodeGeneration.Manager.ExecuteCodeGenContext _codeGenExecuteContext = new CodeGeneration.Manager.ExecuteCodeGenContext();
		private Bitmap _lightningOn;
		private Bitmap _lightningOff;

		/// <summary>
		/// Pairs an item with the tree node it came from, for ID matching in ScanForMoveAndRename.
		/// </summary>
		private class ItemSyncNodes
		{
			public IItem Item;
			public SitecoreSyncTreeNode TreeNode;
		}
	}
}
