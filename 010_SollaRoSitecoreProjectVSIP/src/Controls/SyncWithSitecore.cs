using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.ToolWindows;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    #region SyncWithSitecore

    /// <summary>
    ///     Provides user ability to manage the synchronization (push/pull) of Sitecore Items within the Sitecore Items project
    ///     with the web.  Note that this does not syncronize files, but Items
    ///     and how they look in the Sitecore database.
    /// </summary>
    /// <remarks>
    ///     Synchronization compares the serialized Items in the Sitecore Items project against the serialized
    ///     items in Sitecore.  If Sitecore is newer, then you can pull that copy of the Item down into your
    ///     project (overwriting), or if the Item in your project is newer, you can overwrite the copy in Sitecore with the
    ///     file from your project's copy. Users can compare the differences in Items versus the one in Sitecore.
    /// </remarks>
    public class SyncWithSitecore : UserControl
    {
        /// <summary>
        /// Maps the text name of SiteSyncActions to a SyncActions.
        /// </summary>
        private static readonly Dictionary<string, SitecoreSyncTreeNode.SyncActions> _syncActionEnums = new Dictionary<string, SitecoreSyncTreeNode.SyncActions>();

        // Client for accessing connector web service.
        private TdsServiceSoapClient _client;

        // The Sitecore Items projects that are associated with the Synchronization.
        private List<SitecoreProjectNode> _projects = new List<SitecoreProjectNode>();

        // References to all the nodes in the synchronization tree.
        private Dictionary<string, SitecoreSyncTreeNode> _syncNodes = new Dictionary<string, SitecoreSyncTreeNode>();

        /// <summary>
        /// Projects whose ActiveConfigurationChanged event this control has subscribed to; the set
        /// keeps BeginSitecoreSync from subscribing twice to the same project and lets Dispose
        /// unsubscribe each one exactly once.
        /// </summary>
        private HashSet<SitecoreProjectNode> _monitoredProjects = new HashSet<SitecoreProjectNode>();

        // Used to display the popup menu for an item that has changes to it.  
        // This value is compared on DrawNode() to the current top most node. If not equal, it hides the popup menu (as the node has scrolled).
        private TreeNode _lastTreeTopNode;

        // Used to ignore changes of the Sync Action drop down while it is being populated.
        private bool _ignoreSyncActionChange;

        // Bool flag used to ignore some events on the Sync Tree and to prevent clearing the Difference viewer when syncing is in progress.
        private bool _syncingWithSitecore;

        // If true the user clicked on the Sync Action column when working with the Sync Tree. Used in the AfterSelect() event.
        private bool _syncActionColumnClicked;

        // True when trying to sync more than one Sitecore item project at a time.
        private bool _multiProjectSync;

        /// <summary>
        /// Anchor for Shift-click range selection in SyncItemTree_AfterSelect, and the node whose
        /// differences HideSameFields_CheckedChanged redraws; Refresh resets it to null before each
        /// reload.
        /// </summary>
        private TreeNode _lastSelectedNode;

        // If true the child items are synchronized as well.
        private bool _syncChildren;
        /// <summary>
        /// The two lightning images are loaded from embedded resources in SyncWithSitecore_Load,
        /// and SetLightningModeButtonState shows one of them according to the LightningSyncMode
        /// user setting.
        /// </summary>
        private Bitmap _lightningOn;
        private Bitmap _lightningOff;
        /// <summary>
        /// Time of the last status-label repaint in AddItemToSync; loading only repaints the label
        /// when more than 250 ms have passed, so a project with many items does not spend its time
        /// redrawing the label for each one.
        /// </summary>
        private DateTime _addItemToSyncRefreshTimeStamp = DateTime.Now;
        /// <summary>
        /// Passed by ref into CompareToSitecore for each node during a comparison pass, so the
        /// called code can switch further warnings off for the rest of the pass; Refresh sets it
        /// back to true before each new load.
        /// </summary>
        private bool _displayWarningMessages = true;

        // State shared between the syncing thread and the status timer.
        private bool _syncComplete;
        /// <summary>
        /// Set by SyncThread when any exception escapes the comparison; the timer tick rethrows it
        /// on the UI thread so the tick's catch blocks can report it by type.
        /// </summary>
        private Exception _syncException;
        /// <summary>
        /// This value and _syncProgressMax are written by the worker (each compared node raises the
        /// value, each Sitecore-only child found raises the maximum) and only read by the timer
        /// tick.
        /// </summary>
        private int _syncProgress;
        private int _syncProgressMax;
        /// <summary>
        /// Text for the node being compared, written by SyncSitecoreNode on the worker and copied
        /// into the Status label on each timer tick.
        /// </summary>
        private string _currentSyncNode;
        /// <summary>
        /// Tested at the start of every SyncSitecoreNode call; once set, the recursion returns
        /// without comparing more nodes and the worker finishes normally, and the timer tick tests
        /// this flag before _syncComplete so an aborted pass is discarded instead of shown.
        /// </summary>
        private bool _abortSync;
        /// <summary>
        /// Worker thread running SyncThread; BeginSitecoreSync asks a live one to abort and joins
        /// it before starting another, so only one comparison pass runs at a time.
        /// </summary>
        private System.Threading.Thread _syncWorker;
        /// <summary>
        /// Root nodes detached from the TreeView while the worker compares them, so the worker
        /// changes nodes that no control owns; the tick puts them back on success and sets this
        /// field to null on abort.
        /// </summary>
        private List<SitecoreSyncTreeNode> _currentNodesToSync = new List<SitecoreSyncTreeNode>();

        /// <summary>
        /// The designer controls are created first because every later statement reads
        /// SyncItemTree, SitecoreDifferences or the control's own font and width.
        /// </summary>
        public SyncWithSitecore()
        {
            InitializeComponent();
            // Italic copy of the tree font at the same size, exposed internally for drawing; this
            // control creates it here and disposes it in Dispose.
            ItalicTreeNodeFont = new Font(SyncItemTree.Font.FontFamily, SyncItemTree.Font.SizeInPoints, FontStyle.Italic);
            // Diff rows are four pixels taller than the control font, e.g. a 16-pixel font gives
            // 20-pixel rows.
            SitecoreDifferences.ItemHeight = Font.Height + 4;
            SitecoreDifferences.Width = Width - 20;
            // Called with null arguments to place the Sitecore column label once before any resize
            // event has fired.
            Splitter_Panel2_Resize(null, null);
        }

        internal Font ItalicTreeNodeFont { get; set; }
        /// <summary>
        /// Set by BeginTreeLoad and cleared when a comparison pass finishes, fails or is aborted;
        /// RunSync refuses to start while it is true.
        /// </summary>
        public bool IsSyncing { get; set; }
        public ToolWindowPane OwnerWindow { get; set; }

        public delegate void RefreshSyncItemsEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised by Refresh so the owner can reload the items; any exception thrown by a handler
        /// is caught and reported inside Refresh.
        /// </summary>
        public event RefreshSyncItemsEventHandler RefreshSyncItems;

        /// <summary>
        /// Registers each of the eight SyncActions values under its display text from
        /// GetSyncActionText; if two actions returned the same text, Dictionary.Add would throw and
        /// the type would fail to initialize.
        /// </summary>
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
        /// Unsubscribes from every monitored project, since their event lists hold references to
        /// this control; the italic font is disposed on both the disposing and the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                foreach (var p in _monitoredProjects)
                {
                    p.GlobalSolutionEvents.ActiveConfigurationChanged -= GlobalPropetyHandler_ActiveConfigurationChanged;
                }

                _monitoredProjects.Clear();
            }

            ItalicTreeNodeFont.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The parameter hides the field of the same name; ClearSyncControls calls it while holding
        /// the lock on that dictionary, and each node detaches its own events.
        /// </summary>
        private void ReleaseEventsOnNodes(Dictionary<string, SitecoreSyncTreeNode> _syncNodes)
        {
            foreach (var node in _syncNodes.Values)
            {
                node.ReleaseEvents();
            }
        }

        /// <summary>
        /// Copies the node values under the dictionary lock so a caller can loop over a stable list
        /// even if the worker adds Sitecore-only nodes to _syncNodes meanwhile; SetToWeb,
        /// SetFromWeb and SetMerge iterate this copy.
        /// </summary>
        private List<SitecoreSyncTreeNode> SnapshotSyncNodes()
        {
            lock (_syncNodes)
            {
                return _syncNodes.Values.ToList();
            }
        }

        /// <summary>
        /// Empties the tree, the counts label and the diff list, and detaches each tracked node's
        /// events before dropping it from _syncNodes; it runs from BeginTreeLoad and again whenever
        /// a monitored project's active configuration changes, because the excluded marks depend on
        /// that configuration.
        /// </summary>
        internal void ClearSyncControls()
        {
            ItemCounts.Text = "";
            SyncItemTree.Nodes.Clear();
            lock (_syncNodes)
            {
                ReleaseEventsOnNodes(_syncNodes);
                _syncNodes.Clear();
            }
            SitecoreDifferences.Items.Clear();
        }

        /// <summary>
        /// Builds the summary label as 'status text: count' pairs joined by ', ', listing only
        /// statuses with a nonzero count; if every count is zero, as with an empty tree, the label
        /// keeps its previous text.
        /// </summary>
        private void UpdateStatus()
        {
            // Every status is preset to zero so the increment below never meets a missing key; a
            // node whose status is not in this list of eleven would make the increment throw
            // KeyNotFoundException.
            var counts = new Dictionary<SitecoreSyncTreeNode.SyncStatuses, int>();
            counts[SitecoreSyncTreeNode.SyncStatuses.Same] = 0;
            counts[SitecoreSyncTreeNode.SyncStatuses.Different] = 0;
            counts[SitecoreSyncTreeNode.SyncStatuses.ProjectNewer] = 0;
            counts[SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer] = 0;
            counts[SitecoreSyncTreeNode.SyncStatuses.MissingInProject] = 0;
            counts[SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore] = 0;
            counts[SitecoreSyncTreeNode.SyncStatuses.Broken] = 0;
            counts[SitecoreSyncTreeNode.SyncStatuses.Duplicate] = 0;
            counts[SitecoreSyncTreeNode.SyncStatuses.Renamed] = 0;
            counts[SitecoreSyncTreeNode.SyncStatuses.Moved] = 0;
            counts[SitecoreSyncTreeNode.SyncStatuses.MoveRename] = 0;

            foreach (var node in _syncNodes.Values)
            {
                counts[node.SyncStatus]++;
            }

            // The query is deferred, so the loop and Count() each re-evaluate it over counts; both
            // see only the statuses with a nonzero count.
            var query = from stat in counts where stat.Value != 0 select stat;
            var builder = new System.Text.StringBuilder();
            foreach (var item in query)
            {
                builder.AppendFormat("{0}: {1}, ", SitecoreSyncTreeNode.GetSyncStatusText(item.Key), item.Value);
            }

            if (query.Count() != 0)
            {
                // Drops the trailing ', ' left by the last AppendFormat, e.g. 'X: 3, Y: 1, '
                // becomes 'X: 3, Y: 1'.
                ItemCounts.Text = builder.ToString().Remove(builder.Length - 2);
            }
        }

        #region Sync Management Methods

        /// <summary>
        /// Starts an asynchronous comparison of what the load put in the tree: the progress maximum
        /// is taken from the number of tracked nodes, and the worker only sees the root nodes
        /// present in SyncItemTree at this moment.
        /// </summary>
        internal void BeginSitecoreSync(IEnumerable<SitecoreProjectNode> projects, TdsServiceSoapClient client, bool syncChildren)
        {
            // A still-running earlier pass is asked to stop and is joined before any shared field
            // is reset, so two workers never write the same progress and result fields.
            if (_syncWorker != null && _syncWorker.IsAlive)
            {
                _abortSync = true;
                _syncWorker.Join();
            }

            SetLightningModeButtonState();
            _syncChildren = syncChildren;

            // Each project is subscribed once; its configuration-change handler clears the tree,
            // because the excluded marks computed after the pass would no longer match the active
            // configuration.
            foreach (var p in projects)
            {
                if (!_monitoredProjects.Contains(p))
                {
                    p.GlobalSolutionEvents.ActiveConfigurationChanged += GlobalPropetyHandler_ActiveConfigurationChanged;
                    _monitoredProjects.Add(p);
                }
            }

            _syncingWithSitecore = true;
            SyncProgress.Visible = true;
            SyncProgress.Minimum = 0;
            // Starts at the number of loaded nodes; the worker raises it for each Sitecore-only
            // child it discovers, so the bar's maximum can grow during the pass.
            _syncProgressMax = _syncNodes.Count;
            _syncProgress = 0;
            _currentNodesToSync = new List<SitecoreSyncTreeNode>();
            _syncComplete = false;
            _client = client;
            _syncException = null;
            _abortSync = false;
            // Copies the sequence into a new list, so the count and First() calls made later see a
            // fixed set of projects.
            _projects = new List<SitecoreProjectNode>(projects);

            // First disconnect the nodes from the tree.
            while (SyncItemTree.Nodes.Count != 0)
            {
                // Root nodes are moved out of the TreeView into _currentNodesToSync before the
                // worker starts, so the worker can add children and change node state without
                // touching a control owned by the UI thread; removing index 0 repeatedly empties
                // the collection.
                var node = (SitecoreSyncTreeNode)SyncItemTree.Nodes[0];
                _currentNodesToSync.Add(node);
                SyncItemTree.Nodes.Remove(node);
            }

            // The thread is started only after every shared field above has been reset, and the
            // polling timer is enabled right after it.
            _syncWorker = new System.Threading.Thread(SyncThread);
            _syncWorker.Start();

            Cancel.Visible = true;
            // Enables polling; SyncStatusTimer_Tick disables the timer again when the pass
            // completes, fails or is aborted.
            SyncStatusTimer.Enabled = true;
        }

        /// <summary>
        /// Only sets the flag; the worker stops at its next node and the next timer tick clears the
        /// tree and restores the toolbar.
        /// </summary>
        internal void AbortSync()
        {
            _abortSync = true;
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            AbortSync();
        }

        // Timer tick event so the syncing thread can update controls with its results.
        private void SyncStatusTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The worker's counters are read into locals once, so maximum and value come from
                // the same moment; Maximum is kept one above the known count and never below the
                // value, e.g. 10 known nodes and 12 compared gives Maximum 12, which keeps Value
                // within range as the worker finds extra children.
                var maximum = _syncProgressMax;
                var value = _syncProgress;
                SyncProgress.Maximum = Math.Max(maximum + 1, value);
                SyncProgress.Value = value;
                Status.Text = _currentSyncNode;

                // Abort and a hidden tool window are handled before completion, so a pass that
                // finished but was aborted is thrown away rather than shown; the cast requires
                // OwnerWindow to be a SyncWithSitecoreToolWindow.
                if (_abortSync || !((SyncWithSitecoreToolWindow)OwnerWindow).IsVisible)
                {
                    SyncItemTree.Nodes.Clear(); // Prevents the Items from being added (as its called asynchronously)
                    _currentNodesToSync = null; // Prevents the Items from being added (as its called asynchronously)
                    HideSyncStatus();
                    SyncItemTree.EndUpdate();
                    IsSyncing = false;
                    SyncStatusTimer.Enabled = false;
                    DoUpdate.Enabled = false;
                    return;
                }
                
                // On success the detached roots go back into the tree first, because the move,
                // rename and exclusion passes that follow walk SyncItemTree.Nodes.
                if (_syncComplete)
                {
                    SyncStatusTimer.Enabled = false;
                    foreach (var item in _currentNodesToSync) SyncItemTree.Nodes.Add(item);
                    _currentNodesToSync = null;

                    // With several projects each root is a project node, so moves, renames and
                    // duplicate IDs are scanned per project subtree; with one project the items
                    // themselves are the roots.
                    if (_projects.Count > 1)
                    {
                        foreach (SitecoreSyncTreeNode node in SyncItemTree.Nodes)
                        {
                            ScanForMoveAndRename(node.Nodes);
                            ScanForMismatchedMovesAndRenames(node.Project, node.Nodes, _client);
                        }
                    }
                    else
                    {
                        ScanForMoveAndRename(SyncItemTree.Nodes);
                        ScanForMismatchedMovesAndRenames(_projects.First(), SyncItemTree.Nodes, _client);
                    }

                    Status.Text = "";
                    Status.Refresh();
                    _syncingWithSitecore = false;
                    HideSyncStatus();
                    // The configuration name gets a trailing '|' so UpdateExcludedStatus only
                    // matches a whole entry; the worked example is on that method.
                    if (_projects.Count == 1)
                    {
                        UpdateExcludedStatus(SyncItemTree.Nodes, _projects.First().ActiveConfigurationName + "|");
                    }
                    else
                    {
                        UpdateExcludedStatusByProject();
                    }

                    // Filter None expands branches that contain changed nodes and collapses the
                    // rest, without masking or highlighting any node.
                    ApplyFilterToTree(SyncItemShowFilters.None);
                    Highlight.SelectedIndex = 0; // No Highlight
                    if (SyncItemTree.Nodes.Count != 0)
                    {
                        // Scrolls back to the first root after the expanding and collapsing above
                        // may have moved the view.
                        SyncItemTree.TopNode = SyncItemTree.Nodes[0];
                    }

                    // Pairs with BeginUpdate in BeginTreeLoad, letting the tree repaint once all
                    // nodes, expansions and statuses are in place.
                    SyncItemTree.EndUpdate();
                    UpdateStatus();

                    Cursor = Cursors.Default;
                    DoUpdate.Enabled = true;
                    IsSyncing = false;
                }
                else if (_syncException != null)
                {
                    // The worker's exception is rethrown on the UI thread so the catch blocks
                    // below report it by type; the output-window write here is skipped for
                    // SitecoreSyncException because that handler writes it itself.
                    IsSyncing = false;
                    SyncStatusTimer.Enabled = false;
                    DoUpdate.Enabled = false;
                    if (!(_syncException is SitecoreSyncException))
                    {
                        ExtensibilitySupport.WriteExceptionToOutputWindow(_syncException);
                    }
                    throw _syncException;
                }
            }
            catch (System.ServiceModel.ProtocolException protocolException)
            {
                // Each handler first resets the tree, buttons and flags through
                // PostExceptionCleanup and then reports the error in its own way.
                PostExceptionCleanup();
                Support.DisplayProtocolException(protocolException);
            }
            catch (System.UnauthorizedAccessException)
            {
                PostExceptionCleanup();
                try
                {
                    // The access-GUID prompt is shown for the first project only, even when
                    // several projects were compared.
                    Support.ShowInvalidSitecoreAccessGuid(_projects.First());
                }
                catch (AbortConnectionException)
                {
                    // We are going to just swallow this exception as the user is already aware something is wrong, and is allowing
                    // operations to proceed as best we can anyway.
                    return;
                }
            }

            catch (System.ServiceModel.FaultException faultException)
            {
                PostExceptionCleanup();
                ExtensibilitySupport.WriteExceptionToOutputWindow(faultException);
                // Fault messages are matched by text; only the invalid-access-GUID fault gets a
                // dialog, any other fault is only written to the output window.
                if (faultException.Message.Contains("Invalid Access Guid"))
                {
                    Support.ShowMessage(Resources.ErrorSyncAllAccessGuid, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            catch (System.ServiceModel.EndpointNotFoundException)
            {
                PostExceptionCleanup();
                Support.ShowErrorMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, 10003);
            }

            catch (SitecoreSyncException syncException)
            {
                PostExceptionCleanup();
                Support.ShowMessage(syncException.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (syncException.InnerException == null)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(syncException.Message);
                }
                else
                {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(syncException);
                }
            }
            catch (NameException nameException)
            {
                PostExceptionCleanup();
                Support.ShowErrorMessage(nameException.Message, MessageBoxButtons.OK, 10004);
            }
            catch (Exception exception)
            {
                PostExceptionCleanup();
                Support.ShowMessage(Resources.ExceptionSyncingWithSitecore, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
            }
        }

        /// <summary>
        /// Multi-project variant: each root is a project node, so its items are tested against that
        /// project's own active configuration.
        /// </summary>
        private void UpdateExcludedStatusByProject()
        {
            foreach (SitecoreSyncTreeNode node in SyncItemTree.Nodes)
            {
                UpdateExcludedStatus(node.Nodes, node.Project.ActiveConfigurationName + "|");
            }
        }

        // If this method is changed, please do not add any logic to it that must touch a control on the UI.
        private void SyncThread()
        {
            // Runs on the worker thread; it works only on nodes detached from the tree and on the
            // shared fields, and reports back solely through _syncComplete or _syncException.
            try
            {

                // Lightning mode builds quick-check entries for all detached nodes and checks them
                // against Sitecore in one batch before the per-node comparison; it applies only
                // when children are synced too.
                if (UserSettings.Default.LightningSyncMode && _syncChildren)
                {
                    var itemCrcs = new Dictionary<string, SitecoreDeployManager.QuickCheckListItem>();
                    SitecoreDeployManager.BuildQuickSyncCrc(_currentNodesToSync, itemCrcs, true);
                    SitecoreDeployManager.CheckSyncStatus(_projects, itemCrcs, _client);
                }

                // Each root is compared under its own project, which matters when the roots are
                // project nodes from different projects.
                foreach (var node in _currentNodesToSync)
                {
                    SyncSitecoreNode(node.Project, node, _client);
                }
            }
            catch (Exception exception)
            {
                _syncException = exception;
                return;
            }
            // Reached only when no exception escaped, including after an abort; the timer tick
            // checks _abortSync before this flag.
            _syncComplete = true;
        }

        #region Find Duplicate IDs

        /// <summary>
        /// Looks for one ID at two paths: items missing in the project whose ID appears in another
        /// project file, and project items missing in Sitecore whose ID Sitecore reports at another
        /// path. Each hit is written to the output window, and one warning dialog follows if any
        /// was found.
        /// </summary>
        private void ScanForMismatchedMovesAndRenames(SitecoreProjectNode project, TreeNodeCollection treeNodes, TdsServiceSoapClient client)
        {
            // Reading every project file can throw SitecoreSyncException on a duplicate ID or an
            // unreadable item; called from the timer tick, that exception reaches the tick's
            // SitecoreSyncException handler.
            var existingIds = FindAllIdsInProject(project);
            var status = CheckForDuplicateLocalItems(treeNodes, existingIds);
            // Uses |= rather than || so the Sitecore check still runs and logs its findings even
            // when local duplicates were already found.
            status |= CheckForDuplicateSitecoreItems(treeNodes, client);
            if (status)
            {
                Support.ShowWarningMessage(Resources.PossibleNodeMoveMessage, MessageBoxButtons.OK, 10005);
            }
        }

        /// <summary>
        /// Recursive walk that makes one service call per MissingInSitecore node, asking Sitecore
        /// for the path of that ID and comparing it case-insensitively with the project path; e.g.
        /// project '/sitecore/content/A' against Sitecore '/sitecore/content/B/A' is flagged.
        /// Returns true if any node in the subtree was flagged.
        /// </summary>
        private bool CheckForDuplicateSitecoreItems(TreeNodeCollection treeNodes, TdsServiceSoapClient client)
        {
            var ok = false;
            foreach (SitecoreSyncTreeNode node in treeNodes)
            {
                if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore && node.SafeItem != null)
                {
                    var path = client.GetItemPath(node.Project.SitecoreDatabase, node.Project.SitecoreAccessGuid, node.SafeItem.ID);
                    // A null path means Sitecore does not know the ID at all, so the item is
                    // simply missing rather than moved.
                    if (path != null && path.ToLower() != node.SafeItem.Path.ToLower())
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.PossibleNodeMove, node.SafeItem.ID, node.SafeItem.Path, path);
                        ok = true;
                    }
                }

                ok |= CheckForDuplicateSitecoreItems(node.Nodes, client);
            }

            return ok;
        }

        /// <summary>
        /// Same recursive walk for MissingInProject nodes, looking the ID up in the map built from
        /// the project files instead of calling the service.
        /// </summary>
        private bool CheckForDuplicateLocalItems(TreeNodeCollection treeNodes, Dictionary<Guid, string> existingIds)
        {
            var ok = false;
            foreach (SitecoreSyncTreeNode node in treeNodes)
            {
                if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject && node.SafeItem != null && existingIds.ContainsKey(node.SafeItem.ID))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.PossibleNodeMove, node.SafeItem.ID, node.SafeItem.Path, existingIds[node.SafeItem.ID]);
                    ok = true;
                }

                ok |= CheckForDuplicateLocalItems(node.Nodes, existingIds);
            }

            return ok;
        }


        /// <summary>
        /// Reads every member item file under the project into an ID-to-path map; a second file
        /// with an ID already seen throws SitecoreSyncException naming both paths. Children of the
        /// project that are not item nodes are passed over, and non-member items are skipped
        /// together with their subtrees.
        /// </summary>
        private Dictionary<Guid, string> FindAllIdsInProject(SitecoreProjectNode project)
        {
            var allIds = new Dictionary<Guid, string>();

            var node = project.FirstChild;
            while (node != null)
            {
                if (node is SitecoreItemNode)
                {
                    if (((SitecoreItemNode)node).IsNonMemberItem)
                    {
                        node = node.NextSibling;
                        continue;
                    }

                    // At this top level any load failure propagates directly; only the recursive
                    // overload turns missing files and folders into output-window messages.
                    var item = LoadLocalItem((SitecoreItemNode)node);
                    if (!allIds.ContainsKey(item.ID))
                    {
                        allIds.Add(item.ID, item.Path);
                    }
                    else
                    {
                        throw new SitecoreSyncException(string.Format(Resources.FoundDuplicateNodeId, item.ID, item.Path, allIds[item.ID]));
                    }

                    // Descends into the item's children only after the item's own ID has been
                    // recorded.
                    FindAllIdsInProject(allIds, (SitecoreItemNode)node);
                }

                node = node.NextSibling;
            }

            return allIds;
        }

        /// <summary>
        /// Walks the children of one item node; the casts require every child of an item node to be
        /// a SitecoreItemNode. A missing file or folder is logged and that node's subtree is
        /// skipped, an ID clash is rethrown unchanged, and any other failure is wrapped with the
        /// node's URL.
        /// </summary>
        private void FindAllIdsInProject(Dictionary<Guid, string> allIds, SitecoreItemNode parentNode)
        {
            var node = (SitecoreItemNode)parentNode.FirstChild;
            while (node != null)
            {
                if (node.IsNonMemberItem)
                {
                    node = (SitecoreItemNode)node.NextSibling;
                    continue;
                }

                try
                {
                    var item = LoadLocalItem(node);
                    if (!allIds.ContainsKey(item.ID))
                    {
                        allIds.Add(item.ID, item.Path);
                    }
                    else
                    {
                        throw new SitecoreSyncException(string.Format(Resources.FoundDuplicateNodeId, item.ID, item.Path, allIds[item.ID]));
                    }

                    FindAllIdsInProject(allIds, node);
                }
                catch (SitecoreSyncException)
                {
                    // Caught before the general handler so ID clashes and load errors, including
                    // those from deeper levels, are not wrapped a second time.
                    throw;
                }
                catch (System.IO.FileNotFoundException fe)
                {
                   
                    ExtensibilitySupport.WriteMessageToOutputWindow("Can not find file '{0}' in the local file system. This may indicate problems with Source Control.", fe.FileName);
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow("Can not find file '{0}' in the local file system. This may indicate problems with Source Control.", node.Url);
                }
                catch (Exception exception)
                {
                    throw new SitecoreSyncException(string.Format(Resources.ExceptionGettingAllIDs, exception.Message, exception.GetType().Name, node.Url), exception);
                }

                node = (SitecoreItemNode)node.NextSibling;
            }
        }

        /// <summary>
        /// Parses the serialized item file with Factory.GetItem and strips large data with
        /// RemoveLargeData; a file that is not on disk or does not parse throws
        /// SitecoreSyncException naming the path, so callers never receive null.
        /// </summary>
        private IItem LoadLocalItem(SitecoreItemNode node)
        {
            IItem item = null;

            if (node.IsFileOnDisk(node.Url))
            {
                // the item may not exist in the file system anymore.
                item = Factory.GetItem(System.IO.File.ReadAllText(node.Url));
                if (item == null)
                {
                    throw new SitecoreSyncException(string.Format(Resources.ExceptionLoadingItemFile, node.Url));
                }
                item.RemoveLargeData();
            }
            else
            {
                throw new SitecoreSyncException(string.Format(Resources.ExceptionLoadingItemFile, node.Url));
            }

            return item;
        }

        #endregion Find Duplicate IDs

        #region Find Moves and Renames

        /// <summary>
        /// Pairs nodes whose local item and Sitecore item share an ID but sit on different tree
        /// nodes, which the comparison saw as a delete plus an add. A different parent makes the
        /// Sitecore-side node a move that now carries the local item; a different name makes a
        /// rename, kept on the local-side node when the local Updated time is older and the item
        /// did not move, otherwise on the Sitecore-side node. The absorbed node leaves the tree
        /// and, when paths differ, its _syncNodes key is dropped.
        /// </summary>
        private void ScanForMoveAndRename(TreeNodeCollection treeNodes)
        {
            var localItems = new List<ItemSyncNodes>();
            var sitecoreItemsByGuid = new Dictionary<Guid, ItemSyncNodes>();
            // Collects every local item into a list and every Sitecore item into a map by ID; a
            // Sitecore ID seen on two nodes throws.
            FindAllItemsByGuid(treeNodes, localItems, sitecoreItemsByGuid);

            foreach (var item in localItems)
            {
                var local = item.Item;
                if (sitecoreItemsByGuid.ContainsKey(local.ID))
                {
                    var remote = sitecoreItemsByGuid[local.ID];

                    // If the same ID is contained in both maps, then this item is either a move and a delete-add, or a rename and a delete-add (MissingInSitecore and MissingInProject).
                    if (!ReferenceEquals(item.TreeNode, remote.TreeNode))
                    {
                        // Reaching here means the local copy and the Sitecore copy of one ID
                        // landed on different nodes, e.g. local '/sitecore/content/Old' and
                        // Sitecore '/sitecore/content/New' both holding that ID.
                        var sitecore = remote.Item;
                        var hasMoved = false;
                        // Parent identity decides a move; a node under the same parent with a
                        // different name only goes through the rename test below.
                        if (!ReferenceEquals(remote.TreeNode.Parent, item.TreeNode.Parent))
                        {
                            hasMoved = true;
                            remote.TreeNode.ToolTipText = $"Moved from '{local.Path}'";
                            remote.TreeNode.SetMoveLocal(local); // This lets the node know the status and what project Item to use when comparing stuff.
                            remote.TreeNode.SitecoreItemNode = item.TreeNode.SitecoreItemNode;
                            item.TreeNode.Remove(); // Removes this item, as it is now managed by SitecoreNode.
                            // Test to see if the item was moved and renamed.
                            if (local.Path.ToLower() != sitecore.Path.ToLower())
                            {
                                // Keys are the project GUID followed by the lower-cased path; once
                                // the Sitecore-side node carries the local item, the key for the
                                // local path still points at the removed node, so it is dropped.
                                _syncNodes.Remove(remote.TreeNode.Project.ProjectIDGuid + local.Path.ToLower()); // Remove the Local Path as we already have a node with that ID.
                            }
                        }

                        // Names are compared case-sensitively, unlike the paths, so a change of
                        // letter case alone counts as a rename.
                        if (sitecore.Name != local.Name)
                        {
                            // An older local item keeps the local-side node marked as renamed in
                            // Sitecore; when the local item is not older, or the item also moved,
                            // the Sitecore-side node takes the local item instead.
                            if (local.Statistics.Updated < sitecore.Statistics.Updated && !hasMoved)
                            {
                                // Records the Sitecore name on the project item node;
                                // FindAllItemsByGuid resets it to null at the start of every scan.
                                item.TreeNode.SitecoreItemNode.CurrentSitecoreItemName = sitecore.Name;
                                item.TreeNode.SetRenameSitecore(sitecore); // This lets the node know the status and what project Item to use when comparing stuff.
                                remote.TreeNode.Remove(); // Removes this item, as it is now managed by SitecoreNode.
                                if (local.Path.ToLower() != sitecore.Path.ToLower())
                                {
                                    _syncNodes.Remove(remote.TreeNode.Project.ProjectIDGuid + sitecore.Path.ToLower()); // Remove the Sitecore Path as we already have a node with that ID.
                                }
                            }
                            else
                            {
                                remote.TreeNode.SetRenameLocal(local); // This lets the node know the status and what project Item to use when comparing stuff.
                                remote.TreeNode.SitecoreItemNode = item.TreeNode.SitecoreItemNode;
                                item.TreeNode.SitecoreItemNode.CurrentSitecoreItemName = sitecore.Name;
                                item.TreeNode.Remove(); // Removes this item, as it is now managed by SitecoreNode.
                                if (local.Path.ToLower() != sitecore.Path.ToLower())
                                {
                                    _syncNodes.Remove(remote.TreeNode.Project.ProjectIDGuid + local.Path.ToLower()); // Remove the Local Path as we already have a node with that ID.
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk over the whole subtree that also clears CurrentSitecoreItemName on each
        /// project item node, so names from an earlier scan do not survive; a node holding both
        /// items lands in both collections.
        /// </summary>
        private void FindAllItemsByGuid(TreeNodeCollection treeNodes, List<ItemSyncNodes> localItems, Dictionary<Guid, ItemSyncNodes> sitecoreItemsByGuid)
        {
            foreach (SitecoreSyncTreeNode node in treeNodes)
            {
                if (node.SitecoreItemNode != null)
                {
                    node.SitecoreItemNode.CurrentSitecoreItemName = null;
                }

                if (node.LocalItem != null)
                {
                    localItems.Add(new ItemSyncNodes { Item = node.LocalItem, TreeNode = node });
                }

                if (node.SitecoreItem != null)
                {
                    if (sitecoreItemsByGuid.ContainsKey(node.SitecoreItem.ID))
                    {
                        // Two tree nodes whose Sitecore items share an ID stop the scan with an
                        // error naming both Sitecore paths and the ID in braces format.
                        throw new SitecoreSyncException(string.Format(Resources.ErrorItemSameGuid, node.SitecorePath, sitecoreItemsByGuid[node.SitecoreItem.ID].TreeNode.SitecorePath, node.SitecoreItem.ID.ToString("B")));
                    }
                    sitecoreItemsByGuid.Add(node.SitecoreItem.ID, new ItemSyncNodes { Item = node.SitecoreItem, TreeNode = node });
                }

                FindAllItemsByGuid(node.Nodes, localItems, sitecoreItemsByGuid);
            }
        }

        #endregion Find Moves and Renames

        #region Recursive Sync Routines
        /// <summary>
        /// Pairs an item with the tree node it was found on, so the move and rename scan can tell
        /// which node to keep and which to remove.
        /// </summary>
        private class ItemSyncNodes
        {
            public IItem Item;
            public SitecoreSyncTreeNode TreeNode;
        }

        /// <summary>
        /// Recursive comparison run on the worker thread: it compares one node with Sitecore, then
        /// its existing children, then creates and compares nodes for Sitecore children the project
        /// lacks. A Duplicate status stops the descent, and children are fetched only when the node
        /// allows child synchronization and the pass syncs children.
        /// </summary>
        private void SyncSitecoreNode(SitecoreProjectNode project, SitecoreSyncTreeNode node, TdsServiceSoapClient client)
        {
            if (_abortSync)
            {
                return;
            }
            // Counted before comparing, so the bar advances even if CompareToSitecore throws.
            _syncProgress++;
            // With several projects the status text names the project in brackets, e.g. 'Comparing
            // [Web]/sitecore/content/Home'.
            if (_projects.Count > 1)
            {
                _currentSyncNode = string.Format("Comparing [{0}]{1}", project.Caption, node.SitecorePath);
            }
            else
            {
                _currentSyncNode = string.Format("Comparing {0}", node.SitecorePath);
            }

            node.CompareToSitecore(client, ref _displayWarningMessages);
            if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Duplicate)
            {
                return;
            }

            Dictionary<string, ChildItem> sitecoreChildItems = null;
            if (node.NodeSynchronizationOption != ChildItemSynchronizationOptions.NoChildSynchronization && _syncChildren)
            {
                try
                {
                    // A failed call leaves sitecoreChildItems null, so no Sitecore-only children
                    // are added for this node.
                    var children = client.GetChildren(project.SitecoreDatabase, project.SitecoreAccessGuid, node.SitecorePath);
                    sitecoreChildItems = new Dictionary<string, ChildItem>();
                    foreach (var child in children)
                    {
                        // Child names are keyed lower-case, so 'Home' and 'home' count as one
                        // child and only the first one returned is kept.
                        if (!sitecoreChildItems.ContainsKey(child.Name.ToLower()))
                        {
                            sitecoreChildItems.Add(child.Name.ToLower(), child);
                        }
                    }
                }
                catch (FaultException exception)
                {
                    // Access denied becomes UnauthorizedAccessException, which the timer tick
                    // reports as an invalid access GUID; a 'not found' fault is expected for an
                    // item that exists only in the project and is passed over, while any other
                    // fault is rethrown.
                    if (exception.Message.Contains("AccessDeniedException"))
                    {
                        Support.ClearConnectorVersionCache();
                        throw new UnauthorizedAccessException();
                    }

                    // An item that is only in the project has no children in Sitecore.
                    if (!exception.Message.Contains("not found"))
                        throw;
                }
            }

            // Children are copied into a list first, so the loop does not depend on node.Nodes
            // staying unchanged while each child is compared.
            var copyWhileIterating = new List<SitecoreSyncTreeNode>();
            foreach (SitecoreSyncTreeNode child in node.Nodes)
            {
                copyWhileIterating.Add(child);
            }

            foreach (var child in copyWhileIterating)
            {
                try
                {
                    SyncSitecoreNode(project, child, client);
                    // Each child matched by caption is taken off the Sitecore list, so whatever
                    // remains after the loop exists in Sitecore with no project node.
                    if (sitecoreChildItems != null && sitecoreChildItems.ContainsKey(child.Caption.ToLower()))
                    {
                        sitecoreChildItems.Remove(child.Caption.ToLower());
                    }
                }
                catch (SitecoreSyncAbortedException)
                {
                    // Abort and sync exceptions pass through unchanged, so a failure deep in the
                    // tree arrives here already wrapped and the message names the deepest failing
                    // item's path.
                    throw;
                }
                catch (SitecoreSyncException)
                {
                    throw;
                }
                catch (FaultException faultException)
                {
                    Support.ClearConnectorVersionCache();
                    var faultDetails = faultException.CreateMessageFault();
                    // The fault's Actor text is preferred over its message when it is not empty.
                    throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, child.SitecorePath, string.IsNullOrEmpty(faultDetails.Actor) ? faultException.Message : faultDetails.Actor), faultException);
                }
                catch (Exception exception)
                {
                    throw new SitecoreSyncException(string.Format(Resources.ExceptionInConnectorWhenSyncing, child.SitecorePath), exception);
                }
            }

            // If there are any child items left in the sitecoreChildItems, then create nodes for them.
            if (sitecoreChildItems != null)
            {
                foreach (var child in sitecoreChildItems.Values)
                {
                    // Each discovered child raises the progress maximum by one, matching the
                    // increment its recursive call below will cause.
                    _syncProgressMax++;
                    // Builds the child's path, e.g. '/sitecore/content/Home' and child 'News' give
                    // '/sitecore/content/Home/News'.
                    var path = string.Format("{0}/{1}", node.SitecorePath, child.Name);
                    var sitecoreChild = new SitecoreSyncTreeNode(project, path, child.Icon);

                    // Uses the width measured by the draw handler; it is still -1 when no node has
                    // been drawn yet.
                    sitecoreChild.StatusSize = _statusSize;
                    // The new node is added to a subtree whose root is detached from the TreeView
                    // during the pass.
                    node.Nodes.Add(sitecoreChild);

                    // The lock pairs with the locked readers on the UI thread; an existing key is
                    // left in place and the new node is then not tracked in the map.
                    lock (_syncNodes)
                    {
                        if (!_syncNodes.ContainsKey(project.ProjectIDGuid + path.ToLower()))
                        {
                            _syncNodes.Add(project.ProjectIDGuid + path.ToLower(), sitecoreChild);
                            // This can happen when trying to sync a Sitecore Item that has been renamed.
                        }
                    }

                    // The new node is compared at once, which also fetches and adds its own
                    // Sitecore children when allowed.
                    SyncSitecoreNode(project, sitecoreChild, client);
                }
            }
        }

        #endregion Recursive Sync Routines

        #endregion Sync Management Methods

        #region Add Item(s) to Sync Management Methods

        /// <summary>
        /// Prepares a fresh load: clears everything, marks the control busy, suspends tree painting
        /// until the timer tick's EndUpdate and shows the status area; multi-project mode stays off
        /// until AddProjectToSync turns it on.
        /// </summary>
        internal void BeginTreeLoad()
        {
            IsSyncing = true;
            _multiProjectSync = false;
            ClearSyncControls();
            SyncProgress.Value = 0;
            SyncProgress.Maximum = 1;
            SyncItemTree.BeginUpdate();
            ShowSyncStatus();
            base.Refresh(); // Form refresh because this synchronous methods locks up the UI update on thread
        }

        /// <summary>
        /// Returns the control to idle after a failure: the abort flag stops a running worker, the
        /// tree is dropped and painting resumed, Cancel gives way to the update buttons, and Do
        /// Updates is disabled because no comparison result exists.
        /// </summary>
        internal void PostExceptionCleanup()
        {
            _abortSync = true;
            SyncItemTree.Nodes.Clear();
            SyncItemTree.EndUpdate();
            Cancel.Visible = false;
            DoUpdate.Visible = true;
            RefreshSync.Visible = true;
            DoUpdate.Enabled = false;
            SyncProgress.Visible = false;
            _syncingWithSitecore = false;
            IsSyncing = false;
        }

        /// <summary>
        /// Adds a project root node keyed by the bare project GUID, which is the key AddItemToSync
        /// looks up; projects without a Sitecore web URL are skipped, and adding the same project
        /// twice throws from Dictionary.Add. The first call switches the load to multi-project
        /// mode, so items go under their project node.
        /// </summary>
        internal void AddProjectToSync(SitecoreProjectNode project)
        {
            if (project == null || string.IsNullOrEmpty(project.SitecoreWebUrl))
            {
                return;
            }

            var projectNode = new SitecoreSyncTreeNode(project);
            projectNode.StatusSize = _statusSize;
            _syncNodes.Add(project.ProjectIDGuid.ToString(), projectNode);
            SyncItemTree.Nodes.Add(projectNode);
            _multiProjectSync = true;
        }


        /// <summary>
        /// Adds one project item under its parent item's node when that parent was already added,
        /// otherwise under its project node in multi-project mode or at the root; a parent added
        /// after its child is not linked. Items whose item definition is not loaded are ignored.
        /// </summary>
        internal void AddItemToSync(SitecoreItemNode sitecoreItemNode)
        {
            if (sitecoreItemNode.ItemNode == null || sitecoreItemNode.ItemNode.Item == null)
            {
                return;
            }

            if (DateTime.Now.Subtract(_addItemToSyncRefreshTimeStamp).TotalMilliseconds > 250)
            {
                // Shows the item being loaded at most about four times a second, using the
                // timestamp field.
                Status.Text = string.Format("Loading {0}", Support.MakeSitecorePath(sitecoreItemNode.SitecorePath));
                Status.Refresh();
                _addItemToSyncRefreshTimeStamp = DateTime.Now;
            }
            var item = new SitecoreSyncTreeNode(sitecoreItemNode);
            item.StatusSize = _statusSize;

            // Key is the project GUID string followed by the lower-cased Sitecore path; the worker
            // and the move scan build keys the same way, so all three can find the same node.
            var sitecorePath = sitecoreItemNode.ProjectMgr.ProjectIDGuid.ToString() + Support.MakeSitecorePath(sitecoreItemNode.SitecorePath).ToLower();

            // A duplicate key asks the user: OK skips this item, Cancel aborts the whole load by
            // throwing.
            if (_syncNodes.ContainsKey(sitecorePath))
            {
                if (Support.ShowMessage(string.Format("Item Template with path {0} already exists", sitecorePath), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    throw new Exception(Resources.OperationAborted);
                return;
            }
            _syncNodes.Add(sitecorePath, item);
            if (sitecoreItemNode.Parent is SitecoreItemNode)
            {
                var parentSitecorePath = sitecoreItemNode.ProjectMgr.ProjectIDGuid.ToString() + Support.MakeSitecorePath(((SitecoreItemNode)sitecoreItemNode.Parent).SitecorePath).ToLower();
                if (_syncNodes.ContainsKey(parentSitecorePath))
                {
                    _syncNodes[parentSitecorePath].Nodes.Add(item);
                    return;
                }
            }
            if (_multiProjectSync)
            {
                // Requires AddProjectToSync to have added this item's project first, or the
                // indexer throws KeyNotFoundException.
                _syncNodes[sitecoreItemNode.ProjectMgr.ProjectIDGuid.ToString()].Nodes.Add(item);
            }
            else
            {
                SyncItemTree.Nodes.Add(item);
            }
        }
        #endregion Add items to Sync Management Methods

        #region Update CodeGeneration Handling
        /// <summary>
        /// Context passed to code generation after each project's changes; DoUpdate_Click replaces
        /// it per click, so every project in one run shares it.
        /// </summary>
        private CodeGeneration.Manager.ExecuteCodeGenContext _codeGenExecuteContext = new CodeGeneration.Manager.ExecuteCodeGenContext();
        #endregion

        #region Upload Handling Methods

        // Base case, called when the user clicks the update button
        private void DoUpdate_Click(object sender, EventArgs e)
        {
            _codeGenExecuteContext = new CodeGeneration.Manager.ExecuteCodeGenContext();
            RunSync();
        }

        /// <summary>
        /// Applies the chosen actions and then autosaves every project from the last comparison,
        /// clears the selection and diffs, and recounts statuses, even after an error, since every
        /// error is caught and reported by type.
        /// </summary>
        public void RunSync()
        {
            try
            {
                // _projects starts empty and is only filled by BeginSitecoreSync, so nothing runs
                // before a comparison pass or while a load or pass is busy.
                if (IsSyncing || !_projects.Any())
                {
                    return;
                }

                if (_projects.Count > 1)
                {
                    var allProjects = new List<SitecoreProjectNode>();
                    foreach (SitecoreSyncTreeNode node in SyncItemTree.Nodes)
                    {
                        allProjects.Add(node.Project);
                    }
                    // Root nodes are project nodes here, so their projects are collected and run
                    // in the order Support.OrderProjectsInDependencyOrder returns.
                    foreach (var project in Support.OrderProjectsInDependencyOrder(allProjects))
                    {
                        RunSyncForProject(project);
                    }
                }
                else
                {
                    RunSyncForProject(_projects.First());
                }
            }
            catch (System.ServiceModel.ProtocolException protocolException)
            {
                Support.DisplayProtocolException(protocolException);
            }
            catch (SitecoreSyncAbortedException syncException)
            {
                Support.ShowMessage(syncException.Message, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ExtensibilitySupport.WriteExceptionToOutputWindow(syncException);
            }
            catch (SitecoreSyncException syncException)
            {
                Support.ShowMessage(syncException.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(syncException);
            }
            catch (AbortConnectionException)
            {
            }
            catch (FaultException faultException)
            {
                // Access-denied and invalid-GUID faults clear the cached connector version and
                // prompt for the first project's access GUID; other faults show their message.
                if (faultException.Message.Contains("AccessDeniedException"))
                {
                    Support.ClearConnectorVersionCache();
                    Support.ShowInvalidSitecoreAccessGuid(_projects.First());
                }

                else if (faultException.Message.Contains("Invalid Access Guid"))
                {
                    Support.ClearConnectorVersionCache();
                    Support.ShowInvalidSitecoreAccessGuid(_projects.First());
                }
                else
                {
                    Support.ShowMessage(faultException.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(faultException);
                }
            }
            catch (PathException pathException)
            {
                // The PathException raised in this file always wraps the PathTooLongException,
                // whose message is shown on a second line.
                Support.ShowMessage(string.Format("{0}\n\r{1}", pathException.Message, pathException.InnerException.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(pathException);
            }
            catch (Exception exception)
            {
                // Template-not-found errors are recognised by message text and get their own
                // dialog.
                if (exception.Message.Contains("System.InvalidOperationException: Template:") && exception.Message.Contains("not found"))
                {
                    Support.ShowErrorMessage(Resources.MissingTemplatesInSitecore, MessageBoxButtons.OK, 10008);
                }
                else
                {
                    Support.ShowMessage(string.Format(Resources.ExceptionSyncWithSitecoreDetails, exception.Message, exception.GetType().Name, exception.StackTrace), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
                }
            }
            finally
            {
                // Cursor and status area are restored even when a project failed part way.
                Cursor = Cursors.Default;
                _syncingWithSitecore = false;
                HideSyncStatus();
            }
            _projects.ForEach(p => ExtensibilitySupport.AutosaveProjectFile(p));
            SyncItemTree.SelectedNode = null;
            SyncItemTree.Invalidate();
            SitecoreDifferences.Items.Clear();
            UpdateStatus();
        }

        /// <summary>
        /// Applies one project's actions in stages: clears the connector cache and the selection,
        /// asks about items using template fields that are about to be deleted, sorts nodes into a
        /// deploy map and a delete map keyed by item ID, orders the deploys through
        /// SitecoreDeployManager, runs deploys and merges, then deletes, refreshes affected items
        /// and optionally regenerates code.
        /// </summary>
        private void RunSyncForProject(SitecoreProjectNode project)
        {
            // Set when one ID is found on two nodes of the same map; its warning dialog comes only
            // after the changes have been applied.
            var close = false;
            var deleted = false;
            var changed = false;
            var deletedFields = false;

            var nodesToSync = new Dictionary<Guid, IDeployItem>();
            var nodesToDelete = new Dictionary<Guid, SitecoreSyncTreeNode>();

            _client.ClearCache(_projects.First().SitecoreAccessGuid);
            // Unchecks this project's nodes and disables the toolbar buttons, so a selection from
            // before the run does not carry over.
            ClearSelectedNodes(project);

            ShowSyncStatus();
            Cursor = Cursors.WaitCursor;

            // Runs before any change, because it must still see the planned removals of template
            // fields; it may show a dialog.
            var itemsEffected = CheckDeletedItemDependancies(_syncNodes, project);

            foreach (var node in from SitecoreSyncTreeNode node in _syncNodes.Values where node.Project == project select node)
            {
                // Project root nodes are skipped.
                if (node.IsProjectRootNode)
                {
                    continue;
                }

                // Broken and duplicate nodes stay out of both maps; a requested removal from
                // Sitecore is applied to them right here, ahead of the ordered stages.
                if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Duplicate)
                {
                    if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore)
                    {
                        node.DoSyncAction(ref deletedFields);
                    }

                    continue;
                }

                // OK skips the node, Cancel returns from this project before the deploy and delete
                // stages.
                if (node.SafeItem == null)
                {
                    if (Support.ShowErrorMessage(string.Format(Resources.SitecoreItemNotFoundInProject, node.SitecorePath), MessageBoxButtons.OKCancel, 10006) != DialogResult.Cancel)
                    {
                        continue;
                    }
                    return;
                }

                if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore || node.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromProject)
                {
                    // Maps are keyed by item ID, so a second node for one ID is logged and left
                    // out, and the first one seen is kept.
                    if (!nodesToDelete.ContainsKey(node.SafeItem.ID))
                    {
                        nodesToDelete.Add(node.SafeItem.ID, node);
                    }
                    else
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.DoUpdateDeleteError, node.SafeItem.ID, node.SitecorePath, nodesToDelete[node.SafeItem.ID].SitecorePath);
                        close = true;
                    }
                }
                else
                {
                    if (!nodesToSync.ContainsKey(node.SafeItem.ID))
                    {
                        nodesToSync.Add(node.SafeItem.ID, node);
                    }
                    else
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.DoUpdateAddError, node.SafeItem.ID, node.SitecorePath, nodesToSync[node.SafeItem.ID].SitecorePath);
                        close = true;
                    }
                }
            }

            var deployList = new List<IDeployItem>();
            var deployListStack = new Stack<SitecoreDeployManager.DeployListStackEntry>();

            // Each round pushes the first remaining node as the top stack entry and lets
            // AddToDeployList build the ordered list from it; nothing else here shrinks
            // nodesToSync, so the loop relies on AddToDeployList removing the entries it places.
            while (nodesToSync.Count != 0)
            {
                SitecoreDeployManager.PushStack(deployListStack, nodesToSync.Values.First(), SitecoreDeployManager.DeployListStackEntryType.Top);
                SitecoreDeployManager.AddToDeployList(deployList, nodesToSync, nodesToSync.Values.First(), deployListStack);
                deployListStack.Pop();
            }

            // One step per deploy entry and per delete, e.g. 5 deploys and 2 deletes give a
            // maximum of 7.
            SyncProgress.Maximum = deployList.Count + nodesToDelete.Count;
            SyncProgress.Value = 0;
            var abortSync = false;
            try
            {
                // Code generation stays suspended while changes are written and is resumed in the
                // finally block even on errors; a successful run resumes it before regenerating.
                CodeGeneration.Manager.SuspendCodeGeneration(true);

                // The foreach cast requires every deployList entry to be a SitecoreSyncTreeNode.
                foreach (SitecoreSyncTreeNode node in deployList)
                {
                    SyncProgress.Value++;
                    // Merge nodes reload both sides first, so the dialog shows current values
                    // rather than those from the comparison.
                    if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.Merge)
                    {
                        using (var mergeForm = new MergeItemFields())
                        {
                            node.ReloadLocalItem();
                            using (var client = Support.GetTdsServiceSoapClient(node.Project, true))
                            {
                                node.ReloadSitecoreItem(client);
                            }

                            // Builds the full diff, then a copy with equal and ignored rows
                            // filtered out; the dialog gets both lists plus the local item read
                            // from disk.
                            var sorted = CreateFieldDiffList(node, false, node.Project, _client);
                            var sortedWithoutSpecials = new SortedDictionary<string, SitecoreDiffList.SitecoreDiffField>();
                            foreach (var pair in sorted)
                            {
                                sortedWithoutSpecials.Add(pair.Key, pair.Value);
                            }

                            FilterSameAndIgnoredFields(node.Project, sortedWithoutSpecials);
                            var localItem = LoadLocalItem(node.SitecoreItemNode);
                            var mergeResult = mergeForm.OpenDialog(node.Project, node.LocalItem.ID, this, sortedWithoutSpecials, sorted, localItem);
                            // SkipMerge leaves the node untouched, CancelSync stops the deploy
                            // loop and skips every delete, and Merge writes fields through
                            // PerformMerge; any other result falls through to the node's normal
                            // action below.
                            if (mergeResult == MergeItemFields.MergeResults.SkipMerge)
                            {
                                continue;
                            }
                            if (mergeResult == MergeItemFields.MergeResults.CancelSync)
                            {
                                abortSync = true;
                                break;
                            }
                            if (mergeResult == MergeItemFields.MergeResults.Merge)
                            {
                                PerformMerge(node, sortedWithoutSpecials);
                                continue;
                            }
                        }
                    }

                    if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.NoAction)
                    {
                        // This is just a folder to indicate the contents had other stuff added.
                        continue;
                    }
                    Status.Text = string.Format("Syncing {0}", node.SitecorePath);
                    Status.Refresh();

                    // Nodes no longer in the tree (TreeView is null), such as those the move and
                    // rename scan removed, are skipped.
                    if (node.TreeView != null)
                    {
                        try
                        {
                            // Errors are translated for RunSync: faults become
                            // SitecoreSyncException with the item path, path-too-long becomes
                            // PathException, abort exceptions pass through, and anything else is
                            // wrapped with its message.
                            node.DoSyncAction(ref changed);
                        }
                        catch (System.ServiceModel.ProtocolException protocolException)
                        {
                            Support.DisplayProtocolException(protocolException);
                            throw;
                        }
                        catch (FaultException faultException)
                        {
                            Support.ClearConnectorVersionCache();
                            var faultDetails = faultException.CreateMessageFault();
                            throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath, string.IsNullOrEmpty(faultDetails.Actor) ? faultException.Message : faultDetails.Actor), faultException);
                        }
                        catch (AbortConnectionException)
                        {
                            throw;
                        }
                        catch (SitecoreSyncAbortedException)
                        {
                            throw;
                        }
                        catch (System.IO.PathTooLongException path)
                        {
                            throw new PathException(string.Format(Resources.ExceptionPathToLong, node.SitecorePath), path);
                        }

                        catch (Exception exception)
                        {
                            throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath, exception.Message), exception);
                        }
                    }
                }
                // Deletes run only after all deploys, and only when no merge dialog cancelled.
                if (!abortSync)
                {
                    foreach (var node in nodesToDelete.Values)
                    {
                        SyncProgress.Value++;
                        Status.Text = string.Format("Syncing {0}", node.SitecorePath);
                        Status.Refresh();

                        if (node.TreeView != null)
                        {
                            try
                            {
                                node.DoSyncAction(ref deleted);
                            }
                            catch (FaultException faultException)
                            {
                                Support.ClearConnectorVersionCache();
                                var faultDetails = faultException.CreateMessageFault();
                                throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath, string.IsNullOrEmpty(faultDetails.Actor) ? faultException.Message : faultDetails.Actor), faultException);
                            }
                            catch (AbortConnectionException)
                            {
                                throw;
                            }
                            catch (SitecoreSyncAbortedException)
                            {
                                throw;
                            }
                            catch (Exception exception)
                            {
                                throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath, exception.Message), exception);
                            }
                        }
                    }

                    // Items the user chose in the field-delete dialog reload their Sitecore
                    // information now that the fields have been removed.
                    foreach (var item in itemsEffected)
                    {
                        item.RefreshSitecoreInfo();
                    }

                    // The cache is cleared again so later reads see the state after the changes.
                    _client.ClearCache(_projects.First().SitecoreAccessGuid);
                    CodeGeneration.Manager.SuspendCodeGeneration(false);
                    if (UserSettings.Default.RunCodeGenerationAfterChange)
                    {
                        // Code generation runs once per project, after that project's changes,
                        // when the user setting asks for it.
                        CodeGeneration.Manager.ExecuteGeneration(project, null, false, true, _codeGenExecuteContext);
                    }
                }
            }
            finally
            {
                CodeGeneration.Manager.SuspendCodeGeneration(false);
            }
            if (close)
            {
                Support.ShowWarningMessage(Resources.DoUpdateIDError, MessageBoxButtons.OK, 10007);
            }
        }

        /// <summary>
        /// Writes a merge in three steps: each non-special field row with a field ID gets its left
        /// value loaded into Sitecore, then the node's normal sync action runs, then each such row
        /// gets its right value loaded. A failing field write shows an error and returns at once,
        /// skipping all later steps.
        /// </summary>
        private void PerformMerge(SitecoreSyncTreeNode node, SortedDictionary<string, SitecoreDiffList.SitecoreDiffField> differentFields)
        {
            try
            {
                foreach (var field in differentFields.Values)
                {
                    if (!field.Special && field.Id != Guid.Empty)
                    {
                        try
                        {
                            // The call goes through Support.CallServiceWrapper, which supplies the
                            // key argument; the field is addressed by item ID, language, version
                            // and field ID.
                            Support.CallServiceWrapper(_client, node.Project, key =>
                                _client.LoadItemField(key, node.Project.SitecoreDatabase, node.Project.SitecoreAccessGuid, node.SafeItem.ID.ToString(),
                                    field.Language, field.Version, field.Id.ToString(), field.LeftValue));
                        }
                        catch (Exception exception)
                        {
                            Support.ShowMessage(string.Format(Resources.ExceptionMergingItem, exception.Message, field.Label), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
                            return;
                        }
                    }
                }
            }
            catch (AbortConnectionException)
            {
            }
            catch (Exception exception)
            {
                Support.ShowMessage(string.Format(Resources.ExceptionSyncWithSitecoreDetails, exception.Message, exception.GetType().Name, exception.StackTrace), MessageBoxButtons.OK, MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
            }

            // The node's own sync action runs between the two write passes, and its errors are
            // translated the same way as in RunSyncForProject.
            var changed = false;
            try
            {
                node.DoSyncAction(ref changed);
            }
            catch (System.ServiceModel.ProtocolException protocolException)
            {
                Support.DisplayProtocolException(protocolException);
                throw;
            }
            catch (FaultException faultException)
            {
                Support.ClearConnectorVersionCache();
                var faultDetails = faultException.CreateMessageFault();
                throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath, string.IsNullOrEmpty(faultDetails.Actor) ? faultException.Message : faultDetails.Actor), faultException);
            }
            catch (AbortConnectionException)
            {
                throw;
            }
            catch (SitecoreSyncAbortedException)
            {
                throw;
            }
            catch (System.IO.PathTooLongException path)
            {
                throw new PathException(string.Format(Resources.ExceptionPathToLong, node.SitecorePath), path);
            }
            catch (Exception exception)
            {
                throw new SitecoreSyncException(string.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath, exception.Message), exception);
            }

            // Second pass writes the right values; a failure here returns after the sync action
            // has already been applied.
            try
            {
                foreach (var field in differentFields.Values)
                {
                    if (!field.Special && field.Id != Guid.Empty)
                    {
                        try
                        {
                            Support.CallServiceWrapper(_client, node.Project, key =>
                                _client.LoadItemField(key, node.Project.SitecoreDatabase, node.Project.SitecoreAccessGuid, node.SafeItem.ID.ToString(),
                                    field.Language, field.Version, field.Id.ToString(), field.RightValue));
                        }
                        catch (Exception exception)
                        {
                            Support.ShowMessage(string.Format(Resources.ExceptionMergingItem, exception.Message, field.Label), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
                            return;
                        }
                    }
                }
            }
            catch (AbortConnectionException)
            {
            }
            catch (Exception exception)
            {
                Support.ShowMessage(string.Format(Resources.ExceptionSyncWithSitecoreDetails, exception.Message, exception.GetType().Name, exception.StackTrace), MessageBoxButtons.OK, MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
            }

        }

        // Because we can pull items from Sitecore and need to know if items are there because they are dependancies for other sitecore items.
        private List<SitecoreItemNode> CheckDeletedItemDependancies(Dictionary<string, SitecoreSyncTreeNode> nodesToSync, SitecoreProjectNode project)
        {
            // Finds template fields this project will remove, then items whose files mention those
            // field IDs, then drops items that already have their own action. If any remain, a
            // dialog lists them; OK returns the user's selection, any other result returns the
            // full list.
            var deletedFields = FindDeletedFields(nodesToSync, project);
            var effectedItems = new List<SitecoreItemNode>();
            FindItemsUsingFields(effectedItems, project, deletedFields);
            RemoveNodesChosenForSync(nodesToSync, effectedItems);
            if (effectedItems.Any())
            {
                using (var fieldUseDisplay = new ItemsEffectedByFieldDelete
                {
                    Parent = Parent,
                    Project = project,
                })
                {
                    fieldUseDisplay.PopulateList(effectedItems);
                    // The dialog is shown over the tool window's window; the cast requires
                    // OwnerWindow to be a WindowPane.
                    if (fieldUseDisplay.ShowDialog(((WindowPane)OwnerWindow).Window) == DialogResult.OK)
                    {
                        effectedItems = fieldUseDisplay.GetSelectedItems();
                    }
                }
            }

            return effectedItems;
        }

        /// <summary>
        /// Removes from the affected list each item whose tree node has an action other than
        /// NoAction; items with no tree node or with NoAction stay. The search scans all nodes for
        /// each item.
        /// </summary>
        private void RemoveNodesChosenForSync(Dictionary<string, SitecoreSyncTreeNode> nodesToSync, List<SitecoreItemNode> effectedItems)
        {
            var chosenForSync = new List<SitecoreItemNode>();
            foreach (var item in effectedItems)
            {
                foreach (var node in nodesToSync.Values)
                {
                    if (ReferenceEquals(node.SitecoreItemNode, item))
                    {
                        if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.NoAction)
                        {
                            break;
                        }

                        chosenForSync.Add(item);
                        break;
                    }
                }
            }

            foreach (var item in chosenForSync)
            {
                effectedItems.Remove(item);
            }
        }

        /// <summary>
        /// Returns at once when no fields are deleted; otherwise reads each item file below the
        /// node recursively and adds the item when its text contains a deleted field ID in
        /// upper-case braces form, as Guid.ToString("B").ToUpper() gives. A missing file is logged
        /// and searched as empty text, and its children are still visited.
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
                    var itemUrl = child.Url;
                    var itemText = "";
                    try
                    {
                        itemText = System.IO.File.ReadAllText(itemUrl);
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow("Warning: Could not find file {0} in project", itemUrl);
                    }

                    foreach (var deletedField in deletedFields)
                    {
                        if (itemText.Contains(deletedField.ToString("B").ToUpper()))
                        {
                            effectedItems.Add((SitecoreItemNode)child);
                            break;
                        }
                    }

                    FindItemsUsingFields(effectedItems, child, deletedFields);
                }
            }
        }

        /// <summary>
        /// Collects the IDs of this project's nodes set for removal from either side whose item
        /// uses the 'Template field' template.
        /// </summary>
        private List<Guid> FindDeletedFields(Dictionary<string, SitecoreSyncTreeNode> nodesToSync, SitecoreProjectNode project)
        {
            var deletedFields = new List<Guid>();

            foreach (var node in nodesToSync.Values)
            {
                if (node.Project == project)
                {
                    if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromProject || node.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore)
                    {
                        if (node.SafeItem != null && node.SafeItem.TemplateName == "Template field")
                        {
                            deletedFields.Add(node.SafeItem.ID);
                        }
                    }
                }
            }

            return deletedFields;
        }
        #endregion Upload Handling Methods

        #region Sync Item Management Methods

        /// <summary>
        /// Unchecks only the given project's nodes, but disables the three toolbar buttons
        /// regardless of project.
        /// </summary>
        private void ClearSelectedNodes(SitecoreProjectNode project)
        {
            foreach (SitecoreSyncTreeNode node in from SitecoreSyncTreeNode node in _syncNodes.Values where node.Project == project select node)
            {
                node.Checked = false;
            }

            SelectedFromWeb.Enabled = false;
            SelectedToWeb.Enabled = false;
            MergeSelected.Enabled = false;
        }

        #endregion Sync Item Management Methods

        #region Sync Control Event Handling

        private void Splitter_Panel2_Resize(object sender, EventArgs e)
        {
            // Keeps the Sitecore column label five pixels right of the diff list's midpoint, e.g.
            // a client width of 1000 puts it at 505.
            SitecoreItem.Left = (SitecoreDifferences.ClientSize.Width / 2) + 5;
            SitecoreDifferences.Invalidate();
        }

        private void Splitter_Panel2_Paint(object sender, PaintEventArgs e)
        {
            // Draws a separator line one pixel above the diff list across the control's full
            // width.
            e.Graphics.DrawLine(Pens.DarkGray, 0, SitecoreDifferences.Top - 1, Width, SitecoreDifferences.Top - 1);
        }

        private void Splitter_Resize(object sender, EventArgs e)
        {
            // The floating selector is hidden because its position would no longer match its row;
            // at 580 pixels of panel width or less the tree keeps a fixed 580-pixel width and the
            // panel scrolls, wider panels size the tree to fit and turn scrolling off.
            SyncActionSelector.Visible = false;
            SyncItemTree.Height = Splitter.Panel1.ClientSize.Height;
            if (Splitter.Panel1.Width <= 580)
            {
                SyncItemTree.Width = 580;
                Splitter.Panel1.AutoScroll = true;
            }
            else
            {
                SyncItemTree.Width = Splitter.Panel1.ClientSize.Width;
                Splitter.Panel1.AutoScroll = false;
            }
            SyncItemTree.Height = Splitter.Panel1.ClientSize.Height;
            SyncItemTree.Refresh();
        }

        private void Splitter_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Moving the splitter reuses the resize layout.
            Splitter_Resize(sender, null);
        }

        private void SyncItemTree_KeyPress(object sender, KeyPressEventArgs e)
        {
            var key = (int)e.KeyChar;
            if (key == 1)
            {
                // Ctrl+A pressed
                SelectNodes(SyncItemTree.Nodes);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Checks every node recursively, collapsed and masked nodes included.
        /// </summary>
        private void SelectNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                node.Checked = true;
                SelectNodes(node.Nodes);
            }
        }
        #endregion Event Handling

        #region Paint Sync Control


        // Adding a private variable _statusSize to store the minimum size needed to draw all the Statuses
        private int _statusSize = -1;

        // Adding an event to draw the items in the Treenode correctly. Drawn in two pieces. First is the System.Windows.Form.TreeNode "Text"
        // Second the SyncStatus right justified in an RTL fashion
        // This method presumes the tree nodes created already do not overlap for their label text
        private void SyncItemTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Measured once: the widest status text in the tree font plus 20 pixels, e.g. a widest
            // text of 110.6 pixels gives 130. The same width sizes the action selector and each
            // node's status column.
            if (_statusSize < 0)
            {
                // Need to find out how long the Statuses are
                using (var g = CreateGraphics())
                {
                    _statusSize = (int)SitecoreSyncTreeNode.StatusText.Select(x => g.MeasureString(x.Value, SyncItemTree.Font).Width).Max();
                }
                _statusSize += 20;
            }

            // A different top node means the tree has scrolled, so the floating selector no longer
            // lines up with its row and is hidden.
            if (_lastTreeTopNode != SyncItemTree.TopNode)
            {
                SyncActionSelector.Visible = false;
                _lastTreeTopNode = SyncItemTree.TopNode;
            }
            var node = e.Node as SitecoreSyncTreeNode;
            if (node != null)
            {
                // Each drawn node is handed the width, which also updates nodes created before it
                // was measured.
                node.StatusSize = _statusSize;
                node.DrawNode(this, sender, e);
            }
        }

        #endregion Paint Sync Control

        #region Sync Item Show Filter
        /// <summary>
        /// Values follow the order of the Highlight combo's items, because
        /// Highlight_SelectedIndexChanged casts the index directly; e.g. index 4 is ChangedItems.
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
        #endregion Sync Item Show Filter

        #region Tree Node Mouse Hover Handling

        // Handle the Sync Action Drop Down list shows the correct list for what is in context.
        private void SyncItemTree_MouseDown(object sender, MouseEventArgs e)
        {
            var treeView = sender as TreeView;
            // Maps the click to a visible row by dividing y by the row height and stepping that
            // many visible nodes from the top, e.g. y 50 with 20-pixel rows gives row 2; if the
            // tree runs out first, y stays nonzero and the click counts as empty space.
            int y = e.Y / treeView.ItemHeight;
            var currentNode = treeView.TopNode;

            while (y != 0 && currentNode != null)
            {
                y--;
                currentNode = currentNode.NextVisibleNode;
            }

            if (currentNode != null && (e.X >= currentNode.Bounds.X) && (y == 0))
            {
                // A click within the selector's width from the right edge counts as a hit on the
                // action column; AfterSelect then keeps the existing checked set when the node is
                // already checked.
                _syncActionColumnClicked = e.X >= treeView.Width - SyncActionSelector.Width;

                // Clearing the selection first makes AfterSelect fire even when the same node is
                // clicked again.
                if (treeView.SelectedNode == currentNode)
                {
                    treeView.SelectedNode = null;
                }
                treeView.SelectedNode = currentNode;
            }
            else
            {
                SyncActionSelector.Visible = false;
                _syncActionColumnClicked = false;
                treeView.SelectedNode = null;
            }
        }

        /// <summary>
        /// Ignored while a comparison pass runs. Otherwise it shows the selector on the row unless
        /// the node is Same or Duplicate, updates the checked set (a plain click replaces it, Ctrl
        /// toggles, Shift checks a range from the last anchor), checks a collapsed node's children,
        /// fills the selector with valid actions and shows the node's field diffs.
        /// </summary>
        private void SyncItemTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (_syncingWithSitecore)
                {
                    return;
                }
                var node = e.Node as SitecoreSyncTreeNode;

                if (node != null)
                {
                    if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Same || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Duplicate)
                    {
                        SyncActionSelector.Visible = false;
                    }
                    else
                    {
                        SyncActionSelector.Visible = true;
                        SyncActionSelector.Top = node.Bounds.Top - 3;
                        // Right-aligns the selector in the client area and corrects it by the
                        // panel's horizontal scroll offset, which AutoScrollPosition reports as
                        // zero or negative.
                        SyncActionSelector.Left = SyncItemTree.ClientSize.Width - _statusSize + Splitter.Panel1.AutoScrollPosition.X;
                        SyncActionSelector.Width = _statusSize;
                    }

                    if (ModifierKeys != Keys.Control)
                    {
                        // clear selected nodes.
                        if (!_syncActionColumnClicked || !node.Checked)
                        {
                            // Clearing covers every project, since the checked set can span
                            // several project subtrees.
                            foreach (var p in _projects)
                            {
                                ClearSelectedNodes(p);
                            }
                        }
                    }

                    if (ModifierKeys == Keys.Shift)
                    {
                        // The first Shift-click without an anchor only sets the anchor.
                        if (_lastSelectedNode != null)
                        {
                            SelectNodeRange(_lastSelectedNode, node);
                        }
                        else
                        {
                            _lastSelectedNode = node;
                        }
                    }
                    else
                    {
                        _lastSelectedNode = node;
                    }

                    // Ctrl on a checked node unchecks it; every other click checks it.
                    if (ModifierKeys == Keys.Control && node.Checked)
                    {
                            node.Checked = false;
                    }
                    else
                    {
                        node.Checked = true;
                    }

                    // A collapsed node stands for its whole subtree, so its descendants take its
                    // checked state.
                    if (!node.IsExpanded)
                    {
                        CheckChildNodes(node, node.Checked);
                    }

                    SelectedToWeb.Enabled = true;
                    SelectedFromWeb.Enabled = true;
                    MergeSelected.Enabled = true;

                    PopulateSyncActionSelector(GetValidSyncActions(node.SyncStatus), node);
                }
                else
                {
                    SelectedToWeb.Enabled = true;
                    SelectedFromWeb.Enabled = true;
                    MergeSelected.Enabled = true;
                    SyncActionSelector.Visible = false;
                    SitecoreDifferences.Items.Clear();
                }

                if (node != null)
                {
                    RefreshItemDifferences(node);
                    Splitter_Panel2_Resize(null, null);
                }
            }
            catch (Exception exception)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
                Support.ShowMessage(Resources.ExceptionCannotContinue, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void SyncItemTree_Leave(object sender, EventArgs e)
        {
            // The tree and the selector each hide the selector when focus leaves for anywhere but
            // the other, so moving from the tree into the selector keeps it open.
            if (!SyncActionSelector.Focused)
            {
                SyncActionSelector.Visible = false;
            }
        }

        #endregion Tree Node Mouse Hover Handling

        #region Sync Action Drop Down Method Handling
        private void SyncActionSelector_Leave(object sender, EventArgs e)
        {
            if (!SyncItemTree.Focused)
            {
                SyncActionSelector.Visible = false;
            }
        }

        /// <summary>
        /// Applies the chosen action to every checked node for which it is valid, skipping the rest
        /// silently. Adding to the project or to Sitecore also marks ancestors that are missing on
        /// that side and still set to NoAction, so missing parents are added along with the child;
        /// the walk stops at the first ancestor that fails either test.
        /// </summary>
        private void SyncActionSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_ignoreSyncActionChange)
            {
                return;
            }

            // Lookup by display text; PopulateSyncActionSelector fills the list with texts from
            // the same GetSyncActionText as the map.
            var action = _syncActionEnums[SyncActionSelector.Text];

            foreach (SitecoreSyncTreeNode node in _syncNodes.Values)
            {
                if (node.Checked)
                {
                    var actions = GetValidSyncActions(node.SyncStatus);

                    if (actions.Contains(action))
                    {
                        node.SyncAction = action;
                        if (action == SitecoreSyncTreeNode.SyncActions.AddToProject)
                        {
                            // This checks to see if the missing parent node should be marked for "Add to Project"
                            for (SitecoreSyncTreeNode parentNode = node.Parent as SitecoreSyncTreeNode;
                                parentNode != null && parentNode.SyncAction == SitecoreSyncTreeNode.SyncActions.NoAction && parentNode.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject;
                                parentNode = parentNode.Parent as SitecoreSyncTreeNode)
                            {
                                parentNode.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToProject;
                            }
                        }
                        if (action == SitecoreSyncTreeNode.SyncActions.AddToSitecore)
                        {
                            // This checks to see if the missing parent node should be marked for "Add to Sitecore"
                            for (SitecoreSyncTreeNode parentNode = node.Parent as SitecoreSyncTreeNode;
                                parentNode != null && parentNode.SyncAction == SitecoreSyncTreeNode.SyncActions.NoAction && parentNode.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore;
                                parentNode = parentNode.Parent as SitecoreSyncTreeNode)
                            {
                                parentNode.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToSitecore;
                            }
                        }
                    }
                }
            }
            SyncItemTree.Invalidate();
        }

        // Method to cycle through available options in the Sync Action drop-down by double clicking on the node
        private void SyncItemTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var treeView = sender as TreeView;
            // Same row mapping as in SyncItemTree_MouseDown.
            int y = e.Y / treeView.ItemHeight;
            var currentNode = treeView.TopNode;

            while (y != 0 && currentNode != null)
            {
                y--;
                currentNode = currentNode.NextVisibleNode;
            }

            var node = currentNode as SitecoreSyncTreeNode;

            if (node != null && (e.X >= currentNode.Bounds.X) && (y == 0))
            {
                var actions = GetValidSyncActions(node.SyncStatus);

                // Moves to the next valid action and wraps, e.g. for MissingInProject the list is
                // NoAction, AddToProject, RemoveFromSitecore, so RemoveFromSitecore goes back to
                // NoAction; an action not in the list gives IndexOf -1 and becomes NoAction.
                var index = actions.IndexOf(node.SyncAction);
                index++;
                if (index == actions.Count)
                {
                    index = 0;
                }

                node.SyncAction = actions[index];
                SyncActionSelector.Text = SitecoreSyncTreeNode.GetSyncActionText(node.SyncAction);
            }
        }
        #endregion Sync Action Selections

        #region Multi select handling
        // Walks the range of the tree control between the two supplied nodes
        // It selects all nodes between them exclusively and the range inclusively
        private void SelectNodeRange(TreeNode selectionStart, TreeNode selectionEnd)
        {
            var inSelection = false;
            foreach (TreeNode node in SyncItemTree.Nodes)
            {
                SelectNodeRange(ref inSelection, node, selectionStart, selectionEnd);
            }
        }

        // Walks the tree control to describe the range between the two supplied nodes
        private void SelectNodeRange(ref bool withinSelection, TreeNode node, TreeNode selectionStart, TreeNode selectionEnd)
        {
            // Checks nodes in display order: each node gets the current state, the first endpoint
            // met turns the state on and checks itself, the second is checked and turns it off;
            // nodes outside the range end up unchecked, collapsed ones included.
            node.Checked = withinSelection;

            if (withinSelection)
            {
                if (ReferenceEquals(node, selectionStart) || ReferenceEquals(node, selectionEnd))
                {
                    withinSelection = false;
                }
            }
            else
            {

                if (ReferenceEquals(node, selectionStart) || ReferenceEquals(node, selectionEnd))
                {
                    withinSelection = true;
                    node.Checked = true;
                }
            }

            foreach (TreeNode childNode in node.Nodes)
            {
                SelectNodeRange(ref withinSelection, childNode, selectionStart, selectionEnd);
            }
        }

        #endregion

        #region Tree View and Sync Action handling

        private void SyncItemTree_ClientSizeChanged(object sender, EventArgs e)
        {
            var treeView = sender as TreeView;
            if (treeView != null)
            {
                // Repaints the whole tree when its client size changes, so the owner-drawn rows
                // are drawn again at the new width.
                treeView.Invalidate();
            }
        }

        // Handle the filters.
        private bool ApplyFilter(SitecoreSyncTreeNode node, SyncItemShowFilters filter)
        {
            // Post-order: children are filtered first and the node is expanded only if some
            // descendant matched, otherwise collapsed. The node is then masked when it fails and
            // highlighted when it passes; with None nothing is masked or highlighted, though
            // changed nodes still count as matches for expansion. Returns whether the node or any
            // descendant matched.
            var childShow = false;

            foreach (SitecoreSyncTreeNode child in node.Nodes)
            {
                childShow |= ApplyFilter(child, filter);
            }

            if (childShow)
            {
                node.Expand();
            }
            else
            {
                node.Collapse();
            }

            var show = false;
            switch (filter)
            {
                case SyncItemShowFilters.None:
                    // None and ChangedItems use the same test and differ only in the masking and
                    // highlighting below.
                    show = node.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Same;
                    break;
                case SyncItemShowFilters.NewItemsInProject:
                    // Different appears in both the new-in-project and the new-in-Sitecore
                    // filters.
                    show = node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different;
                    break;
                case SyncItemShowFilters.NewItemsInSitecore:
                    show = node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different;
                    break;
                case SyncItemShowFilters.ActionItems:
                    show = node.SyncAction != SitecoreSyncTreeNode.SyncActions.NoAction;
                    break;
                case SyncItemShowFilters.ChangedItems:
                    show = node.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Same;
                    break;
                case SyncItemShowFilters.ShowDeployAlwaysItems:
                    // Deployment and child-synchronization filters need a project item node, so
                    // Sitecore-only nodes never match them.
                    show = node.SitecoreItemNode != null && node.SitecoreItemNode.ItemDeployment == ItemDeploymentOptions.AlwaysUpdate;
                    break;
                case SyncItemShowFilters.ShowDeployNeverItems:
                    show = node.SitecoreItemNode != null && node.SitecoreItemNode.ItemDeployment == ItemDeploymentOptions.NeverDeploy;
                    break;
                case SyncItemShowFilters.ShowDeployOnceItems:
                    show = node.SitecoreItemNode != null && node.SitecoreItemNode.ItemDeployment == ItemDeploymentOptions.DeployOnce;
                    break;
                case SyncItemShowFilters.ShowNoChildSynchronizationItems:
                    show = node.SitecoreItemNode != null && node.SitecoreItemNode.ChildItemSynchronization == ChildItemSynchronizationOptions.NoChildSynchronization;
                    break;
                case SyncItemShowFilters.ShowSyncChildrenItems:
                    show = node.SitecoreItemNode != null && (node.SitecoreItemNode.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized || node.SitecoreItemNode.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized);
                    break;
            }

            node.Masked = !show && filter != SyncItemShowFilters.None;
            node.Highlighted = show && filter != SyncItemShowFilters.None;

            return show || childShow;
        }

        // Handle expanding and re-collapsing the items with in the tree during filters shows.
        private void ApplyFilterToTree(SyncItemShowFilters filter)
        {
            foreach (SitecoreSyncTreeNode node in SyncItemTree.Nodes)
            {
                ApplyFilter(node, filter);
            }

            // Leaves the tree with no selected node once filtering is done.
            SyncItemTree.SelectedNode = null;
            if (SyncItemTree.Nodes.Count > 0)
            {
                SyncItemTree.SelectedNode = SyncItemTree.Nodes[0];
                SyncItemTree.SelectedNode = null;
            }
        }

        // Handle when a node is selected and we need the child nodes to be marked as selected. Note this is only useful for folders or starting a check of a project.
        private void CheckChildNodes(SitecoreSyncTreeNode node, bool nodeChecked)
        {
            // Sets the whole subtree, including masked nodes.
            node.Checked = nodeChecked;
            foreach (SitecoreSyncTreeNode child in node.Nodes)
            {
                CheckChildNodes(child, nodeChecked);
            }
        }

        private void RefreshItemDifferences(SitecoreSyncTreeNode sitecoreTreeNode)
        {
            // Rebuilds the diff list for one node, honouring the Hide-same-fields checkbox, and
            // adds rows in key order.
            SitecoreDifferences.Items.Clear();
            foreach (var diff in CreateFieldDiffList(sitecoreTreeNode, HideSameFields.Checked, sitecoreTreeNode.Project, _client).Values)
            {
                SitecoreDifferences.AddDiffItem(diff);
            }
        }

        /// <summary>
        /// Builds one row per key from both items: local values fill LeftValue and Sitecore values
        /// fill RightValue of the same row, so a field on both sides yields one row with two
        /// values. Key prefixes make the path row ('!1'), properties ('!2'), shared fields ('!3')
        /// and language/version fields ('!4') form separate groups, and CreateCategoryHeaders adds
        /// their header rows.
        /// </summary>
        internal static SortedDictionary<string, SitecoreDiffList.SitecoreDiffField> CreateFieldDiffList(IDiffListItemPair diffListItemPair, bool hideSameFields, SitecoreProjectNode project, TdsServiceSoapClient client)
        {
            var diffs = new SortedDictionary<string, SitecoreDiffList.SitecoreDiffField>();
            if (diffListItemPair.LocalItem != null)
            {
                if (project.SerializationFormat == SerializationFormats.YML)
                {
                    // YML projects label the path row with an empty string, other formats with the
                    // template name; the label is part of the key, so differing template names on
                    // the two sides give separate path rows.
                    CreateDiffItem(diffs, 0, string.Empty, "!1", Guid.Empty, null, null, diffListItemPair, client).LeftValue = diffListItemPair.LocalItem.Path;
                }
                else
                {
                    CreateDiffItem(diffs, 0, diffListItemPair.LocalItem.TemplateName, "!1", Guid.Empty, null, null, diffListItemPair, client).LeftValue = diffListItemPair.LocalItem.Path;
                }

                foreach (var property in diffListItemPair.LocalItem.Properties)
                {
                    // Properties whose value is '?' are left out of the diff.
                    if (property.Value != "?")
                    {
                        CreateDiffItem(diffs, 4, property.Key, "!2", Guid.Empty, null, null, diffListItemPair, client).LeftValue = property.Value;
                    }
                }

                foreach (var field in diffListItemPair.LocalItem.Fields)
                {
                    var prefix = CreateFieldPrefix(field);
                    CreateDiffItem(diffs, 3, field.Name, prefix, field.ID, field.Version, field.Language, diffListItemPair, client).LeftValue = field.Value;
                }
            }

            if (diffListItemPair.SitecoreItem != null)
            {
                if (project.SerializationFormat == SerializationFormats.YML)
                {
                    CreateDiffItem(diffs, 0, string.Empty, "!1", Guid.Empty, null, null, diffListItemPair, client).RightValue = diffListItemPair.SitecoreItem.Path;
                }
                else
                {
                    CreateDiffItem(diffs, 0, diffListItemPair.SitecoreItem.TemplateName, "!1", Guid.Empty, null, null, diffListItemPair, client).RightValue = diffListItemPair.SitecoreItem.Path;
                }

                foreach (var property in diffListItemPair.SitecoreItem.Properties)
                {
                    if (property.Value != "?")
                    {
                        CreateDiffItem(diffs, 4, property.Key, "!2", Guid.Empty, null, null, diffListItemPair, client).RightValue = property.Value;
                    }
                }

                foreach (var field in diffListItemPair.SitecoreItem.Fields)
                {
                    var prefix = CreateFieldPrefix(field);
                    CreateDiffItem(diffs, 3, field.Name, prefix, field.ID, field.Version, field.Language, diffListItemPair, client).RightValue = field.Value;
                }
            }

            // Filtering runs before the headers are added, so headers are only created for groups
            // that still have rows.
            if (hideSameFields)
            {
                FilterSameAndIgnoredFields(project, diffs);
            }

            CreateCategoryHeaders(diffs, diffListItemPair, client);

            return diffs;
        }

        /// <summary>
        /// Removes non-special rows other than the indent-0 path row whose two values are equal,
        /// and any row whose label is in the project's ignored fields or whose language is in its
        /// ignored languages, both lower-cased before lookup. Keys are gathered first because a
        /// SortedDictionary cannot change while it is enumerated.
        /// </summary>
        internal static void FilterSameAndIgnoredFields(SitecoreProjectNode project, SortedDictionary<string, SitecoreDiffList.SitecoreDiffField> diffs)
        {
            var removeIndexes = new List<string>();
            foreach (var diff in diffs)
            {
                if (!diff.Value.Special && diff.Value.Indent != 0 && diff.Value.LeftValue == diff.Value.RightValue)
                {
                    removeIndexes.Add(diff.Key);
                }

                if (project.SyncFieldsToIgnore.Contains(diff.Value.Label.ToLower()) || (diff.Value.Language != null && project.SyncLanguagesToIgnore.Contains(diff.Value.Language.ToLower())))
                {
                    if (!removeIndexes.Contains(diff.Key))
                    {
                        removeIndexes.Add(diff.Key);
                    }
                }
            }

            foreach (var index in removeIndexes)
            {
                diffs.Remove(index);
            }
        }

        private static string CreateFieldPrefix(Field field)
        {
            // Key prefix for a field's group: '!3' for shared fields, '!4' + language + '#' +
            // four-digit version for versioned ones, and '!4' + language + '#!' for unversioned
            // ones; e.g. language 'en' version 2 gives '!4en#0002'. Zero-padding keeps version 10
            // ('0010') after version 9 ('0009').
            if (string.IsNullOrEmpty(field.Language) && (!field.Version.HasValue))
            {
                return "!3";
            }

            if (field.Version != null && field.Version.HasValue)
            {
                return string.Format("!4{0}#{1:D4}", field.Language, field.Version.Value);
            }

            return string.Format("!4{0}#!", field.Language);
        }

        private static void CreateCategoryHeaders(SortedDictionary<string, SitecoreDiffList.SitecoreDiffField> diffs, IDiffListItemPair diffListItemPair, TdsServiceSoapClient client)
        {
            // A 'Shared' header is added only when some row other than the path row has neither
            // language nor version.
            if (diffs.Values.Where
                (d => string.IsNullOrEmpty(d.Language) &&
                !d.Version.HasValue &&
                d.Indent != 0).Any())
            {
                CreateDiffItem(diffs, 1, "Shared", "!3!", Guid.Empty, null, null, diffListItemPair, client).Special = true;
            }

            // Adds a 'Language [xx]' header per language and, for that language, one 'Version n'
            // or 'Unversioned' header per distinct version of its non-special rows; each query is
            // copied with ToList before rows are added, since adding to the dictionary during
            // enumeration would throw.
            foreach (var currentLanguage in diffs.Values.Where(d => !string.IsNullOrEmpty(d.Language)).Select(d => d.Language).Distinct().ToList())
            {
                CreateDiffItem(diffs, 1, string.Format("Language [{0}]", currentLanguage), "!4" + currentLanguage + "!", Guid.Empty, null, currentLanguage, diffListItemPair, client).Special = true;
                foreach (var version in diffs.Values.Where(d => d.Language == currentLanguage && !d.Special).Select(d => d.Version).Distinct().ToList())
                {
                    if (!version.HasValue)
                    {
                        CreateDiffItem(diffs, 2, "Unversioned", "!4" + currentLanguage + "#!!", Guid.Empty, version, currentLanguage, diffListItemPair, client).Special = true;
                    }
                    else
                    {
                        CreateDiffItem(diffs, 2, "Version " + version.Value, "!4" + currentLanguage + "#" + version.Value.ToString("D4") + "!", Guid.Empty, version, currentLanguage, diffListItemPair, client).Special = true;
                    }
                }
            }
        }

        private static SitecoreDiffList.SitecoreDiffField CreateDiffItem(SortedDictionary<string, SitecoreDiffList.SitecoreDiffField> diffs, int indent, string label, string keyPrefix, Guid id, int? version, string language, IDiffListItemPair diffListItemPair, TdsServiceSoapClient client)
        {
            // The key joins prefix, label, field ID, language and version, so the local and
            // Sitecore calls for one field build the same key, and the second call finds the first
            // side's row and only sets its other value.
            var key = keyPrefix + label + id + language + version;

            if (diffs.ContainsKey(key))
            {
                return diffs[key];
            }

            var diff = new SitecoreDiffList.SitecoreDiffField
            {
                Indent = indent,
                Label = label,
                Language = language,
                Version = version,
                Id = id,
                Item = diffListItemPair, // So the merge details can locate the field easier.
            };

            // Each new row gets a merge-click handler that reloads both items, finds the matching
            // field on each side by name, language and version, and opens a detail dialog with the
            // two values, using empty text for a side that lacks the field; it uses the client
            // passed to this method.
            diff.OnMergeClick += (sender, args) =>
            {
                diff.Item.ReloadLocalItem();
                diff.Item.ReloadSitecoreItem(client);
                Field localField = null;
                Field sitecoreField = null;
                if (diff.Item != null && diff.Item.LocalItem != null)
                {
                    localField = diff.Item.LocalItem.Fields.FirstOrDefault(x => x.Name == diff.Label && x.Language == diff.Language && x.Version == diff.Version);
                }

                if (diff.Item != null && diff.Item.SitecoreItem != null)
                {
                    sitecoreField = diff.Item.SitecoreItem.Fields.FirstOrDefault(x => x.Name == diff.Label && x.Language == diff.Language && x.Version == diff.Version);
                }

                using (var mergeDetails = new MergeFieldsDetail(diff.Item.SitecorePath, diff.Label, localField == null ? string.Empty : localField.Value, sitecoreField == null ? string.Empty : sitecoreField.Value))
                {
                    mergeDetails.ShowDialog();
                }
            };

            diffs.Add(key, diff);

            return diff;
        }

        private void HideSameFields_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The setting is saved only when it differs, so loading the saved value in
                // SyncWithSitecore_Load does not save again; the diffs of the last selected node
                // are then rebuilt.
                if (UserSettings.Default.HideSameFields != HideSameFields.Checked)
                {
                    UserSettings.Default.HideSameFields = HideSameFields.Checked;
                    UserSettings.Default.Save();
                }

                var node = _lastSelectedNode as SitecoreSyncTreeNode;

                if (node != null)
                {
                    RefreshItemDifferences(node);
                }
            }
            catch (Exception exception)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
                Support.ShowMessage(Resources.ExceptionCannotContinue, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // Hide the sync status so the Do Update button is visible.
        private void HideSyncStatus()
        {
            SyncToolbar.Visible = true;
            SyncActionSelector.Visible = false;
            Status.Visible = false;
            SyncProgress.Visible = false;
            Cancel.Visible = false;
            DoUpdate.Visible = true;
            RefreshSync.Visible = true;
        }

        private void ShowSyncStatus()
        {
            // Counterpart of HideSyncStatus: hides the toolbar and buttons and shows the status
            // label and progress bar; Cancel is left unchanged, and BeginSitecoreSync shows it
            // separately.
            SyncToolbar.Visible = false;
            SyncActionSelector.Visible = false;
            Status.Visible = true;
            SyncProgress.Visible = true;
            DoUpdate.Visible = false;
            RefreshSync.Visible = false;
        }

        #endregion Tree View and Sync Action handling

        #region CommandTable Menu handler methods

        private void RefreshSync_Click(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Hides Control.Refresh with a reload: resets selection state and re-enables warnings,
        /// then raises RefreshSyncItems and reports failures by type. Because 'new' does not
        /// override, calls through a Control reference still reach the base repaint, which
        /// BeginTreeLoad uses on purpose through base.Refresh.
        /// </summary>
        public new void Refresh()
        {
            _lastSelectedNode = null;
            _displayWarningMessages = true;
            SelectedToWeb.Enabled = false;
            SelectedFromWeb.Enabled = false;
            MergeSelected.Enabled = false;

            try
            {
                RefreshSyncItems?.Invoke(this, new EventArgs());
            }
            catch (SitecoreSyncAbortedException exception)
            {
                Support.ShowMessage(exception.Message, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
            }
            catch (SitecoreSyncException exception)
            {
                Support.ShowMessage(exception.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
            }
            catch (UnauthorizedAccessException)
            {
                Support.ShowInvalidSitecoreAccessGuid(_projects.First());
            }
            catch (Exception exception)
            {
                Support.ShowMessage(string.Format("Error {0}({1}) refreshing sitecore items.\n{2}", exception.Message, exception.GetType().Name, exception.StackTrace), MessageBoxButtons.OK, MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
            }
        }

        private void GlobalPropetyHandler_ActiveConfigurationChanged(object sender, ActiveConfigurationChangedEventArgs e)
        {
            // A configuration change makes the excluded marks stale, so the whole tree is cleared
            // and needs a new refresh.
            ClearSyncControls();
        }

        private void UpdateExcludedStatus(TreeNodeCollection treeNodes, string currentConfig)
        {
            foreach (SitecoreSyncTreeNode node in treeNodes)
            {
                // Marks a node excluded when its ExcludeItemFrom list contains the current
                // configuration, both sides wrapped with '|'; e.g. 'Debug|Release' with config
                // 'Release|' tests '|Debug|Release|' for '|Release|' and matches, while 'Rel|'
                // looks for '|Rel|' and does not.
                node.Excluded = node.SitecoreItemNode != null && ("|" + node.SitecoreItemNode.ExcludeItemFrom + "|").Contains("|" + currentConfig);
                UpdateExcludedStatus(node.Nodes, currentConfig);
            }
        }

        #endregion CommandTable Menu handler methods

        #region Sync Action Handling
        /// <summary>
        /// Refills the selector while the guard flag is set, so neither clearing the items nor
        /// setting the text applies an action to the checked nodes.
        /// </summary>
        private void PopulateSyncActionSelector(List<SitecoreSyncTreeNode.SyncActions> list, SitecoreSyncTreeNode node)
        {
            _ignoreSyncActionChange = true;
            SyncActionSelector.Items.Clear();

            foreach (var action in list)
            {
                SyncActionSelector.Items.Add(SitecoreSyncTreeNode.GetSyncActionText(action));
            }

            SyncActionSelector.Text = SitecoreSyncTreeNode.GetSyncActionText(node.SyncAction);
            _ignoreSyncActionChange = false;
        }

        internal static List<SitecoreSyncTreeNode.SyncActions> GetValidSyncActions(SitecoreSyncTreeNode.SyncStatuses syncStatus)
        {
            // NoAction always comes first, followed by removal from either side for Broken, update
            // either way plus Merge for changed content, update either way for moves and renames,
            // and add or remove for items missing on one side; Same, Duplicate and any other
            // status get NoAction alone.
            var result = new List<SitecoreSyncTreeNode.SyncActions>();

            result.Add(SitecoreSyncTreeNode.SyncActions.NoAction);

            switch (syncStatus)
            {
                case SitecoreSyncTreeNode.SyncStatuses.Broken:
                    result.Add(SitecoreSyncTreeNode.SyncActions.RemoveFromProject);
                    result.Add(SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore);
                    break;
                case SitecoreSyncTreeNode.SyncStatuses.Different:
                case SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer:
                case SitecoreSyncTreeNode.SyncStatuses.ProjectNewer:
                    result.Add(SitecoreSyncTreeNode.SyncActions.UpdateProject);
                    result.Add(SitecoreSyncTreeNode.SyncActions.UpdateSitecore);
                    result.Add(SitecoreSyncTreeNode.SyncActions.Merge);
                    break;
                case SitecoreSyncTreeNode.SyncStatuses.Renamed:
                case SitecoreSyncTreeNode.SyncStatuses.Moved:
                case SitecoreSyncTreeNode.SyncStatuses.MoveRename:
                    result.Add(SitecoreSyncTreeNode.SyncActions.UpdateProject);
                    result.Add(SitecoreSyncTreeNode.SyncActions.UpdateSitecore);
                    break;
                case SitecoreSyncTreeNode.SyncStatuses.MissingInProject:
                    result.Add(SitecoreSyncTreeNode.SyncActions.AddToProject);
                    result.Add(SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore);
                    break;
                case SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore:
                    result.Add(SitecoreSyncTreeNode.SyncActions.AddToSitecore);
                    result.Add(SitecoreSyncTreeNode.SyncActions.RemoveFromProject);
                    break;
                default:
                    break;
            }

            return result;
        }
        #endregion Sync Action Handling

        #region Sync Tool Bar

        private void SyncWithSitecore_Load(object sender, EventArgs e)
        {
            // Toolbar images come from embedded resources by manifest name; a missing name makes
            // GetManifestResourceStream return null and the Bitmap constructor throw.
            var toImage = new Bitmap(GetType().Assembly.GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.PullFromWeb.png"));
            SelectedFromWeb.Image = toImage;
            SelectedFromWeb.BackgroundImageLayout = ImageLayout.Zoom;

            toImage = new Bitmap(GetType().Assembly.GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.PushToWeb.png"));
            SelectedToWeb.Image = toImage;
            SelectedToWeb.BackgroundImageLayout = ImageLayout.Zoom;

            toImage = new Bitmap(GetType().Assembly.GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.Merge.png"));
            MergeSelected.Image = toImage;
            MergeSelected.BackgroundImageLayout = ImageLayout.Zoom;

            _lightningOn = new Bitmap(GetType().Assembly.GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.LightningOn.png"));
            _lightningOff = new Bitmap(GetType().Assembly.GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.LightningOff.png"));
            SetLightningModeButtonState();
            LightningMode.BackgroundImageLayout = ImageLayout.Zoom;

            // Setting Checked raises CheckedChanged, which finds the setting unchanged and only
            // rebuilds the diffs.
            HideSameFields.Checked = UserSettings.Default.HideSameFields;
        }

        private void SetLightningModeButtonState()
        {
            if (UserSettings.Default.LightningSyncMode)
            {
                LightningMode.Image = _lightningOn;
            }
            else
            {
                LightningMode.Image = _lightningOff;
            }
        }

        private void SelectedToWeb_Click(object sender, EventArgs e)
        {
            SyncActionSelector.Visible = false;
            SetToWeb();
        }

        public void SetToWeb()
        {
            // Sets push actions on checked, unmasked nodes: changed, moved or renamed items update
            // Sitecore, project-only items are added to Sitecore, and Sitecore-only or broken
            // items are removed from Sitecore; other statuses keep their action.
            foreach (SitecoreSyncTreeNode node in SnapshotSyncNodes())
            {
                if (node.Checked && !node.Masked)
                {
                    if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer
                        || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MoveRename || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Renamed)
                    {
                        node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateSitecore;
                    }
                    else if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore)
                    {
                        node.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToSitecore;
                    }
                    else if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject)
                    {
                        node.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore;
                    }
                    else if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken)
                    {
                        node.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore;
                    }
                }
            }
            SyncItemTree.Refresh();
        }

        private void SelectedFromWeb_Click(object sender, EventArgs e)
        {
            SyncActionSelector.Visible = false;
            SetFromWeb();
        }

        public void SetFromWeb()
        {
            // Mirror of SetToWeb for pulling: changed, moved or renamed items update the project,
            // Sitecore-only items are added to the project, and project-only or broken items are
            // removed from the project.
            foreach (SitecoreSyncTreeNode node in SnapshotSyncNodes())
            {
                if (node.Checked && !node.Masked)
                {
                    if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer
                        || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MoveRename || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Renamed)
                    {
                        node.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
                    }
                    else if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore)
                    {
                        node.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromProject;
                    }
                    else if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject)
                    {
                        node.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToProject;
                    }
                    else if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken)
                    {
                        node.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromProject;
                    }
                }
            }
            SyncItemTree.Refresh();
        }

        private void Highlight_SelectedIndexChanged(object sender, EventArgs e)
        {
            ApplyFilterToTree((SyncItemShowFilters)Highlight.SelectedIndex);
        }

        private void MergeSelected_Click(object sender, EventArgs e)
        {
            SetMerge();
        }

        public void SetMerge()
        {
            // Only content changes (Different, SitecoreNewer, ProjectNewer) become Merge; moves
            // and renames are left alone, matching GetValidSyncActions.
            foreach (SitecoreSyncTreeNode node in SnapshotSyncNodes())
            {
                if (node.Checked && !node.Masked)
                {
                    if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer)
                    {
                        node.SyncAction = SitecoreSyncTreeNode.SyncActions.Merge;
                    }
                }
            }
            SyncItemTree.Refresh();
        }

        // Handles the shortcut keys. Since these are low-usage, just putting them here
        private void SyncItemTree_KeyUp(object sender, KeyEventArgs e)
        {
            // Ctrl+Left pulls, Ctrl+Right pushes and Ctrl+Up merges, each briefly focusing the
            // matching button before returning focus to the tree.
            if (e.Modifiers == Keys.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.Left:
                        SelectedFromWeb.Focus();
                        SetFromWeb();
                        SyncItemTree.Focus();
                        e.Handled = true;
                        break;

                    case Keys.Right:
                        SelectedToWeb.Focus();
                        SetToWeb();
                        SyncItemTree.Focus();
                        e.Handled = true;
                        break;

                    case Keys.Up:
                        MergeSelected.Focus();
                        SetMerge();
                        SyncItemTree.Focus();
                        e.Handled = true;
                        break;
                }
            }
        }

        private void LightningMode_Click(object sender, EventArgs e)
        {
            // The toggled setting takes effect on the next comparison pass, where SyncThread reads
            // it.
            UserSettings.Default.LightningSyncMode = !UserSettings.Default.LightningSyncMode;
            SetLightningModeButtonState();
        }
        #endregion Sync Tool Bar

        protected override bool ProcessKeyPreview(ref Message m)
        {
            // For messages with this code, PageUp and PageDown are handled before child controls
            // see them and jump to the previous or next changed item; returning true consumes the
            // key.
            if (m.Msg == 0x0104)
            {
                switch (((Keys)m.WParam.ToInt32()))
                {
                    case Keys.PageUp:
                        FindNextDiff(TreeTraverseInReverseOrder);
                        return true;
                    case Keys.PageDown:
                        FindNextDiff(TreeTraverseInOrder);
                        return true;
                }
            }

            return base.ProcessKeyPreview(ref m);
        }

        private IEnumerable<SitecoreSyncTreeNode> TreeTraverseInOrder(TreeNodeCollection currentItemNodes)
        {
            // Pre-order walk: each node is yielded before its subtree.
            foreach (TreeNode currentNode in currentItemNodes)
            {
                yield return currentNode as SitecoreSyncTreeNode;

                foreach (TreeNode currentItem in TreeTraverseInOrder(currentNode.Nodes))
                {
                    yield return currentItem as SitecoreSyncTreeNode;
                }
            }
        }

        private IEnumerable<SitecoreSyncTreeNode> TreeTraverseInReverseOrder(TreeNodeCollection currentItemNodes)
        {
            // Reverse buffers the whole pre-order sequence and yields it backwards, so PageUp
            // visits nodes in exactly the opposite order of PageDown.
            return TreeTraverseInOrder(currentItemNodes).Reverse();
        }

        private void FindNextDiff(Func<TreeNodeCollection, IEnumerable<SitecoreSyncTreeNode>> traverseFunction)
        {
            // With no selection the first changed node in the walk is selected; otherwise the walk
            // skips up to the selected node and picks the next changed node after it. There is no
            // wrap-around, so PageDown on the last changed node leaves the selection as it is.
            var searchForStart = true;
            if (SyncItemTree.SelectedNode == null)
            {
                searchForStart = false;
            }
            foreach (var item in traverseFunction(SyncItemTree.Nodes))
            {
                if (searchForStart)
                {
                    if (item == SyncItemTree.SelectedNode)
                    {
                        searchForStart = false;
                    }
                }
                else if (item.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Same)
                {
                    SyncItemTree.SelectedNode = item;
                    break;
                }
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Container for the tooltip and timer components, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button DoUpdate;
        private Label Status;
        private SplitContainer Splitter;
        /// <summary>
        /// Lower pane listing the rows built by CreateFieldDiffList.
        /// </summary>
        private SitecoreDiffList SitecoreDifferences;
        private Label SitecoreItem;
        private Label ProjectItem;
        private Button RefreshSync;
        private ProgressBar SyncProgress;
        private TreeView SyncItemTree;
        /// <summary>
        /// Floating combo box that SyncItemTree_AfterSelect places over the selected row's status
        /// column.
        /// </summary>
        private ComboBox SyncActionSelector;
        private Label ItemCounts;
        private Panel SyncToolbar;
        private Button SelectedFromWeb;
        private ToolTip ToolTips;
        private Button SelectedToWeb;
        private ComboBox Highlight;
        private Button Cancel;
        /// <summary>
        /// Polls the worker's shared fields; it is enabled only while a comparison pass runs.
        /// </summary>
        private Timer SyncStatusTimer;
        private CheckBox HideSameFields;
        private Button MergeSelected;
        private Button LightningMode;

        /// <summary>
        /// Designer layout that creates the controls and wires their events. The tree uses
        /// OwnerDrawText, which is what makes SyncItemTree_DrawNode run, and the diff list is
        /// owner-drawn with variable row heights; the timer keeps the WinForms default interval of
        /// 100 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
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
            this.SyncStatusTimer = new Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Splitter)).BeginInit();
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
            // 
            // Splitter.Panel1
            // 
            this.Splitter.Panel1.AutoScroll = true;
            this.Splitter.Panel1.AutoScrollMinSize = new Size(450, 0);
            this.Splitter.Panel1.Controls.Add(this.SyncActionSelector);
            this.Splitter.Panel1.Controls.Add(this.SyncItemTree);
            this.Splitter.Panel1MinSize = 75;
            // 
            // Splitter.Panel2
            // 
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
            ((System.ComponentModel.ISupportInitialize)(this.Splitter)).EndInit();
            this.Splitter.ResumeLayout(false);
            this.SyncToolbar.ResumeLayout(false);
            this.SyncToolbar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }

    #endregion SyncWithSitecore
}
