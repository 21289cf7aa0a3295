/*
 * Compares the items of a Sitecore project in Visual Studio with a live Sitecore server, shows the
 * differences in a tree, and carries out the action chosen for each item. BeginTreeLoad clears the
 * control and freezes the tree, AddItemToSync builds one tree node per project item, and
 * BeginSitecoreSync detaches the root nodes and hands them to a worker thread. That thread
 * compares each node with Sitecore and adds nodes for items that exist only in Sitecore. A UI
 * timer polls the progress fields the worker writes, then reattaches the tree, pairs up moved and
 * renamed items, and applies the view filter. When the user clicks Do Updates, DoUpdate_Click
 * orders the chosen items so that templates, base templates and parents come before the items that
 * depend on them. It runs any merges, applies deploys before removals, and then runs code
 * generation. The lower pane shows a field-by-field diff kept in a sorted dictionary whose keys
 * encode grouping and order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Shell.Interop;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    /// <summary>
    /// Fields from _syncComplete through _abortSync are written by the worker thread and read by
    /// SyncStatusTimer_Tick on the UI thread. While a sync runs, the root nodes are off the
    /// TreeView so the worker can change them without touching the control.
    /// </summary>
    public class SyncWithSitecore : UserControl
    {
        #region Private Constants

        /// <summary>
        /// Properties key whose value is the GUID of the item's template. AddToDeployList parses it
        /// with new Guid, so a value that is not a GUID throws there.
        /// </summary>
        private const string TEMPLATE = "template";

        /// <summary>
        /// Field name whose value holds base template GUIDs joined by '|'. AddToDeployList splits
        /// the value on '|' and parses each piece as a GUID.
        /// </summary>
        private const string BASE_TEMPLATE = "__Base template";

        /// <summary>
        /// Matched with EndsWith against the lower-cased tree node text, so it has to stay lower
        /// case. Children that match are deployed only after all their other siblings.
        /// </summary>
        private const string STANDARD_VALUES = "__standard values";

        /// <summary>
        /// Properties key holding the GUID of the parent item. AddToDeployList reads it from the
        /// local item and from the Sitecore item to walk up both parent chains.
        /// </summary>
        private const string PARENT = "parent";

        /// <summary>
        /// Compared with StartsWith against lower-cased Sitecore paths, so this and the next
        /// constant must stay lower case. Items under either path skip template, base template and
        /// parent ordering.
        /// </summary>
        private const string SYSTEM_TEMPLATE_PATH = "/sitecore/templates/system/templates";

        private const string SYSTEM_MAINSECTION_PATH = "/sitecore/templates/system/main section";

        /// <summary>
        /// Values at least this long are shown as their first 256 characters plus the hash code of
        /// the remainder. For example, a 300-character value becomes 256 characters followed by the
        /// hash of the last 44. Long values therefore still compare as different when only their
        /// tails differ.
        /// </summary>
        private const Int32 FIELD_DIFF_COMPARE_LENGTH = 256;

        #endregion

        #region Private Hashtables

        /// <summary>
        /// Reverse lookup from the display text of a sync action to its enum value.
        /// SyncActionSelector_SelectedIndexChanged uses it to turn the combo box text back into an
        /// action.
        /// </summary>
        private static Dictionary<String, SitecoreSyncTreeNode.SyncActions> _syncActionEnums = new Dictionary<String, SitecoreSyncTreeNode.SyncActions>();

        #endregion

        #region Private Static Contructors

        /// <summary>
        /// Fills the reverse map once for all eight actions. Dictionary.Add throws if two actions
        /// ever return the same display text, which would fail type initialisation.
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

        #endregion

        #region Private Member Variables

        /// <summary>
        /// Holds every sync tree node, not only the roots, keyed by lower-cased Sitecore path.
        /// AddItemToSync uses it to find parents, and the toolbar handlers iterate it to change
        /// checked nodes.
        /// </summary>
        private Dictionary<String, SitecoreSyncTreeNode> _syncNodes = new Dictionary<String, SitecoreSyncTreeNode>();

        /// <summary>
        /// Projects whose ActiveConfigurationChanged event is already hooked. The set keeps
        /// repeated syncs from subscribing the same handler more than once.
        /// </summary>
        private HashSet<SitecoreProjectNode> _monitoredProjects = new HashSet<SitecoreProjectNode>();

        /// <summary>
        /// Set by BeginSitecoreSync. DoUpdate_Click and the move scan reuse it after the worker
        /// finishes.
        /// </summary>
        private SitecoreConnector.TdsServiceSoapClient _client;

        private SitecoreProjectNode _project;

        /// <summary>
        /// Last TopNode seen while drawing. A change means the tree scrolled, so the floating
        /// action combo box is hidden.
        /// </summary>
        private TreeNode _lastTreeTopNode;

        /// <summary>
        /// Set while PopulateSyncActionSelector refills the combo box, so that programmatic text
        /// changes are not applied to the checked nodes.
        /// </summary>
        private Boolean _ignoreSyncActionChange;

        /// <summary>
        /// True from the start of a sync until it finishes or is cleaned up after an error. While
        /// it is true, AfterSelect does nothing.
        /// </summary>
        private bool _syncingWithSitecore;

        /// <summary>
        /// Set by MouseDown when the click lands in the right-hand column where the action combo
        /// box sits. AfterSelect reads it to keep the current multi-selection instead of clearing
        /// it.
        /// </summary>
        private bool _syncActionColumnClicked;

        /// <summary>
        /// Anchor for Shift range selection. HideSameFields_CheckedChanged also uses it to redraw
        /// the diff pane.
        /// </summary>
        private TreeNode _lastSelectedNode;

        /// <summary>
        /// When false, SyncSitecoreNode compares only the nodes built from the project and never
        /// asks Sitecore for their children.
        /// </summary>
        private Boolean _syncChildren;

        /// <summary>
        /// Root nodes detached from the tree while the worker runs. The timer puts them back on
        /// completion and sets the field to null on completion or abort.
        /// </summary>
        private List<SitecoreSyncTreeNode> _currentNodesToSync = new List<SitecoreSyncTreeNode>();

        /// <summary>
        /// Set by the worker only after every root node has been processed without an exception.
        /// </summary>
        private Boolean _syncComplete = false;

        /// <summary>
        /// Exception caught by the worker. The timer rethrows it on the UI thread so that the catch
        /// blocks there report it.
        /// </summary>
        private Exception _syncException;

        /// <summary>
        /// Count of nodes compared so far. The worker increments it once per SyncSitecoreNode call.
        /// </summary>
        private Int32 _syncProgress;

        /// <summary>
        /// Starts at the number of nodes built from the project and grows by one for each
        /// Sitecore-only child the worker discovers.
        /// </summary>
        private Int32 _syncProgressMax;

        /// <summary>
        /// Text of the node being compared, copied into the Status label on each timer tick.
        /// </summary>
        private String _currentSyncNode;

        /// <summary>
        /// Checked by SyncSitecoreNode before each node, and by the timer to tear down the view.
        /// </summary>
        private Boolean _abortSync = false;

        private IVsWindowFrame _toolWindowFrame;


        /// <summary>
        /// Records why an item was pushed on the dependency stack. PushStack runs loop detection
        /// only for Template and BaseTemplate entries and stops scanning at either parent kind.
        /// </summary>
        private enum DeployListStackEntryType
        {
            SitecoreParent,
            LocalParent,
            Child,
            StandardValues,
            BaseTemplate,
            Template,
            Top
        };

        /// <summary>
        /// The order must match the items of the Highlight combo box.
        /// Highlight_SelectedIndexChanged casts the selected index straight to this enum.
        /// </summary>
        private enum SyncItemShowFilters
        {
            None,
            ActionItems,
            NewItemsInSitecore,
            NewItemsInProject,
            ChangedItems
        };


        /// <summary>
        /// One frame of the dependency walk in AddToDeployList. A frame is compared by Id and
        /// SitecorePath to detect template loops and printed when a loop is reported.
        /// </summary>
        private class DeployListStackEntry
        {
            public String SitecorePath { get; set; }

            public Guid Id { get; set; }

            public DeployListStackEntryType EntryType { get; set; }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Italic copy of the tree's font, created in the constructor and disposed in Dispose.
        /// </summary>
        internal Font ItalicTreeNodeFont { get; set; }

        /// <summary>
        /// Set by BeginTreeLoad and cleared when a sync completes, aborts or fails. DoUpdate_Click
        /// ignores clicks while it is true.
        /// </summary>
        public Boolean IsSyncing { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Builds the child controls, derives the italic font from the tree's font, and runs the
        /// panel resize handler once so the Sitecore label starts at its computed position.
        /// </summary>
        public SyncWithSitecore()
        {
            InitializeComponent();

            ItalicTreeNodeFont = new Font(SyncItemTree.Font, FontStyle.Italic);

            Splitter_Panel2_Resize(null, null);
        }


        /// <summary>
        /// Releases each node's event subscriptions before the nodes are dropped. The parameter
        /// shadows the field of the same name.
        /// </summary>
        private void ReleaseEventsOnNodes(Dictionary<String, SitecoreSyncTreeNode> _syncNodes)
        {
            foreach (var treeNode in _syncNodes.Values)
            {
                treeNode.ReleaseEvents();
            }
        }


        /// <summary>
        /// Resets the counts label, the tree, the node map and the diff pane. Node events are
        /// released before the map is cleared, because afterwards the nodes can no longer be
        /// reached.
        /// </summary>
        internal void ClearSyncControls()
        {
            ItemCounts.Text = "";
            SyncItemTree.Nodes.Clear();

            ReleaseEventsOnNodes(this._syncNodes);

            _syncNodes.Clear();
            SitecoreDifferences.Items.Clear();
        }


        /// <summary>
        /// Counts nodes per sync status and writes the non-zero counts as "Label: n, " pairs, then
        /// trims the trailing ", ". For example, 3 Same and 1 Different gives "Same: 3, Different:
        /// 1". When every count is zero, the label keeps its previous text.
        /// </summary>
        private void UpdateStatus()
        {
            Dictionary<SitecoreSyncTreeNode.SyncStatuses, Int32> syncStats = new Dictionary<SitecoreSyncTreeNode.SyncStatuses, Int32>();

            // Each status is seeded with zero so the increment below can read it. A status missing
            // from this list would throw KeyNotFoundException there.
            syncStats[SitecoreSyncTreeNode.SyncStatuses.Same] = 0;
            syncStats[SitecoreSyncTreeNode.SyncStatuses.Different] = 0;
            syncStats[SitecoreSyncTreeNode.SyncStatuses.ProjectNewer] = 0;
            syncStats[SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer] = 0;
            syncStats[SitecoreSyncTreeNode.SyncStatuses.MissingInProject] = 0;
            syncStats[SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore] = 0;
            syncStats[SitecoreSyncTreeNode.SyncStatuses.Broken] = 0;
            syncStats[SitecoreSyncTreeNode.SyncStatuses.Duplicate] = 0;
            syncStats[SitecoreSyncTreeNode.SyncStatuses.Renamed] = 0;
            syncStats[SitecoreSyncTreeNode.SyncStatuses.Moved] = 0;
            syncStats[SitecoreSyncTreeNode.SyncStatuses.MoveRename] = 0;

            foreach (var node in _syncNodes.Values)
            {
                syncStats[node.SyncStatus] = syncStats[node.SyncStatus] + 1;
            }

            var displayableStats = from stat in syncStats
                                   where stat.Value != 0
                                   select stat;

            StringBuilder sb = new StringBuilder();

            foreach (var stat in displayableStats)
            {
                sb.AppendFormat("{0}: {1}, ", SitecoreSyncTreeNode.GetSyncStatusText(stat.Key), stat.Value);
            }
            if (displayableStats.Count() != 0)
            {
                ItemCounts.Text = sb.ToString().Remove(sb.Length - 2);
            }
        }

        /// <summary>
        /// Starts the background comparison. The tree is expected to be filled by AddItemToSync
        /// after BeginTreeLoad, whose BeginUpdate is ended by the timer or by PostExceptionCleanup.
        /// </summary>
        internal void BeginSitecoreSync(SitecoreProjectNode project, SitecoreConnector.TdsServiceSoapClient client, Boolean syncChildren)
        {
            _syncChildren = syncChildren;

            // Subscribes only the first time a project is seen, because the set keeps later syncs
            // from adding duplicate handlers.
            if (!_monitoredProjects.Contains(project))
            {
                project.GlobalPropetyHandler.ActiveConfigurationChanged += GlobalPropetyHandler_ActiveConfigurationChanged;
                _monitoredProjects.Add(project);
            }

            _syncingWithSitecore = true;

            SyncProgress.Visible = true;
            SyncProgress.Minimum = 0;
            // The progress bar's maximum starts as the number of project nodes already built. The
            // worker raises it as it finds items that exist only in Sitecore.
            _syncProgressMax = _syncNodes.Count;
            _syncProgress = 0;
            _currentNodesToSync = new List<SitecoreSyncTreeNode>();

            _syncComplete = false;
            _client = client;
            _syncException = null;
            _abortSync = false;
            _project = project;

            // Moves every root node out of the TreeView into a plain list, so the worker never
            // works on nodes attached to the control. The tree stays empty until the timer
            // reattaches the nodes.
            while (SyncItemTree.Nodes.Count != 0)
            {
                var node = (SitecoreSyncTreeNode)SyncItemTree.Nodes[0];

                _currentNodesToSync.Add(node);

                SyncItemTree.Nodes.Remove(node);
            }

            // The worker is started before the Cancel button and the timer are shown. The timer
            // only reads the shared fields, so it does not matter whether the worker has already
            // made progress.
            Thread syncThread = new Thread(SyncThread);
            syncThread.Start();

            Cancel.Visible = true;

            SyncStatusTimer.Enabled = true;
        }

        /// <summary>
        /// Only raises the flag. The worker stops at the next node it visits, and the next timer
        /// tick clears the view.
        /// </summary>
        internal void AbortSync()
        {
            _abortSync = true;
        }

        #endregion

        #region Control Event Handlers

        private void Cancel_Click(object sender, EventArgs e)
        {
            AbortSync();
        }

        /// <summary>
        /// Runs on the UI thread and checks, in order, for abort or a hidden window, then
        /// completion, then a worker exception. Reading max and cur into locals first means both
        /// values come from the same moment of a tick.
        /// </summary>
        private void SyncStatusTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Int32 max = _syncProgressMax;
                Int32 cur = _syncProgress;

                // Keeps Value within range. For example, if max is 10 and cur is 12, the maximum
                // becomes 12. Setting a Value above Maximum would throw.
                SyncProgress.Maximum = Math.Max(max + 1, cur);
                SyncProgress.Value = cur;

                Status.Text = _currentSyncNode;

                // A hidden tool window is treated like a cancel. The detached nodes are dropped
                // and Do Updates stays disabled.
                if (_abortSync || !((ToolWindows.SyncWithSitecoreToolWindow)OwnerWindow).IsVisible)
                {
                    SyncItemTree.Nodes.Clear();

                    _currentNodesToSync = null;

                    HideSyncStatus();
                    SyncItemTree.EndUpdate();

                    IsSyncing = false;
                    SyncStatusTimer.Enabled = false;

                    DoUpdate.Enabled = false;
                }
                else if (_syncComplete)
                {
                    SyncStatusTimer.Enabled = false;

                    foreach (var node in _currentNodesToSync)
                    {
                        SyncItemTree.Nodes.Add(node);
                    }

                    _currentNodesToSync = null;


                    // Move and rename pairing must run before the mismatch scan, because pairing
                    // removes nodes and sets their statuses, which the scan then inspects.
                    ScanForMoveAndRename(SyncItemTree.Nodes);

                    ScanForMismatchedMovesAndRenames(SyncItemTree.Nodes, this._client);


                    Status.Text = "";
                    Status.Refresh();

                    _syncingWithSitecore = false;

                    HideSyncStatus();

                    // The trailing '|' makes the configuration name match a whole entry in
                    // ExcludeItemFrom, which UpdateExcludedStatus also ends with '|'.
                    UpdateExcludedStatus(_project.ActiveConfigurationName + "|");
                    ApplyFilterToTree(SyncItemShowFilters.None);

                    if (SyncItemTree.Nodes.Count > 0)
                    {
                        SyncItemTree.TopNode = SyncItemTree.Nodes[0];
                    }

                    SyncItemTree.EndUpdate();

                    UpdateStatus();

                    Cursor = Cursors.Default;

                    DoUpdate.Enabled = true;

                    IsSyncing = false;
                }
                else if (_syncException != null)
                {
                    IsSyncing = false;
                    SyncStatusTimer.Enabled = false;
                    DoUpdate.Enabled = false;
                    Support.WriteExceptionToOutputWindow(_syncException);
                    // Rethrowing here sends the worker's exception into the typed catch blocks
                    // below, so it is reported on the UI thread.
                    throw _syncException;
                }
            }
            catch (ProtocolException pe)
            {
                PostExceptionCleanup();
                Support.DisplayProtocolException(pe);
            }
            catch (UnauthorizedAccessException)
            {
                PostExceptionCleanup();
                Support.ShowInvalidSitecoreAccessGuid(_project);
            }
            catch (EndpointNotFoundException)
            {
                PostExceptionCleanup();
                Support.ShowMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SitecoreSyncException ex)
            {
                PostExceptionCleanup();
                Support.ShowMessage(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Support.WriteExceptionToOutputWindow(ex);
            }
            catch (Exception ex)
            {
                PostExceptionCleanup();
                Support.ShowMessage(Resources.ExceptionSyncingWithSitecore, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Support.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Worker thread body. It compares each detached root and its subtree in order. On any
        /// exception it records the exception and returns without setting _syncComplete.
        /// </summary>
        private void SyncThread()
        {
            try
            {
                foreach (var node in _currentNodesToSync)
                {
                    SyncSitecoreNode(_project, node, _client);
                }
            }
            catch (Exception ex)
            {
                _syncException = ex;
                return;
            }

            _syncComplete = true;
        }

        /// <summary>
        /// Looks for items that exist under a different path on one side. It reports them in the
        /// output window and shows one warning if any were found. FindAllIdsInProject throws a
        /// SitecoreSyncException if two project files share an ID.
        /// </summary>
        private void ScanForMismatchedMovesAndRenames(TreeNodeCollection treeNodes, SitecoreConnector.TdsServiceSoapClient client)
        {
            var existingIds = FindAllIdsInProject(this._project);

            Boolean messageToUser = CheckForDuplicateLocalItems(treeNodes, existingIds);

            messageToUser |= CheckForDuplicateSitecoreItems(treeNodes, client);

            if (messageToUser)
            {
                Support.ShowMessage(Resources.PossibleNodeMoveMessage, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// For each node missing in Sitecore, asks the server for the path of an item with the same
        /// ID. A non-null path that differs ignoring case suggests the item was moved in Sitecore.
        /// The call is made for every such node in the subtree.
        /// </summary>
        private Boolean CheckForDuplicateSitecoreItems(TreeNodeCollection treeNodes, SitecoreConnector.TdsServiceSoapClient client)
        {
            Boolean foundMisMatch = false;

            foreach (SitecoreSyncTreeNode node in treeNodes)
            {
                if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore && node.SafeItem != null)
                {
                    var path = client.GetItemPath(this._project.SitecoreDatabase, this._project.SitecoreAccessGuid, node.SafeItem.ID);
                    if (path != null && path.ToLower() != node.SafeItem.Path.ToLower())
                    {
                        Support.WriteMessageToOutputWindow(Resources.PossibleNodeMove, node.SafeItem.ID, node.SafeItem.Path, path);
                        foundMisMatch = true;
                    }
                }

                foundMisMatch |= CheckForDuplicateSitecoreItems(node.Nodes, client);
            }

            return foundMisMatch;
        }

        /// <summary>
        /// For each node missing in the project, a project file with the same ID under another path
        /// suggests the item was moved locally. The existing path is taken from the map built by
        /// FindAllIdsInProject.
        /// </summary>
        private Boolean CheckForDuplicateLocalItems(TreeNodeCollection treeNodes, Dictionary<Guid, String> existingIds)
        {
            Boolean foundMisMatch = false;

            foreach (SitecoreSyncTreeNode node in treeNodes)
            {
                if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject && node.SafeItem != null && existingIds.ContainsKey(node.SafeItem.ID))
                {
                    Support.WriteMessageToOutputWindow(Resources.PossibleNodeMove, node.SafeItem.ID, node.SafeItem.Path, existingIds[node.SafeItem.ID]);
                    foundMisMatch = true;
                }

                foundMisMatch |= CheckForDuplicateLocalItems(node.Nodes, existingIds);
            }

            return foundMisMatch;
        }

        /// <summary>
        /// Builds an ID-to-path map by reading the item file of every member item in the project.
        /// Top-level non-item nodes are skipped, and their subtrees are not visited.
        /// </summary>
        private Dictionary<Guid, String> FindAllIdsInProject(SitecoreProjectNode project)
        {
            var allIds = new Dictionary<Guid, String>();

            var node = project.FirstChild;
            while (node != null)
            {
                // Non-member items have no file in the project and are skipped together with
                // everything below them.
                if (node is SitecoreItemNode)
                {
                    if (((SitecoreItemNode)node).IsNonMemberItem)
                    {
                        node = (SitecoreItemNode)node.NextSibling;
                        continue;
                    }

                    var item = LoadLocalItem((SitecoreItemNode)node);
                    if (!allIds.ContainsKey(item.ID))
                    {
                        allIds.Add(item.ID, item.Path);
                    }
                    else
                    {
                        // A second file with an ID already in the map stops the scan and names
                        // both paths.
                        throw new SitecoreSyncException(String.Format(Resources.FoundDuplicateNodeId, item.ID, item.Path, allIds[item.ID]));
                    }

                    FindAllIdsInProject(allIds, (SitecoreItemNode)node);
                }

                node = node.NextSibling;
            }

            return allIds;
        }

        /// <summary>
        /// Recursive step of the ID scan. At this level a missing file is logged and its subtree
        /// skipped, while any other load failure is wrapped in a SitecoreSyncException that names
        /// the file.
        /// </summary>
        private void FindAllIdsInProject(Dictionary<Guid, String> allIds, SitecoreItemNode parentNode)
        {
            SitecoreItemNode node = (SitecoreItemNode)parentNode.FirstChild;

            while (node != null)
            {
                if (node.IsNonMemberItem)
                {
                    node = (SitecoreItemNode)node.NextSibling;
                    continue;
                }

                try
                {
                    IItem item = LoadLocalItem(node);

                    if (!allIds.ContainsKey(item.ID))
                    {
                        allIds.Add(item.ID, item.Path);
                    }
                    else
                    {
                        throw new SitecoreSyncException(String.Format(Resources.FoundDuplicateNodeId, item.ID, item.Path, allIds[item.ID]));
                    }

                    FindAllIdsInProject(allIds, node);
                }
                catch (SitecoreSyncException)
                {
                    // The duplicate-ID exception is rethrown as it is, so the generic handler
                    // below does not wrap it a second time.
                    throw;
                }
                catch (System.IO.FileNotFoundException ex)
                {
                    Support.WriteMessageToOutputWindow("Can not find file '{0}' in the local file system. This may indicate problems with Source Control.", ex.FileName);
                }
                catch (Exception ex)
                {
                    throw new SitecoreSyncException(String.Format(Resources.ExceptionGettingAllIDs, ex.Message, ex.GetType().Name, node.Url), ex);
                }

                node = (SitecoreItemNode)node.NextSibling;
            }
        }

        /// <summary>
        /// Parses an item file from disk into an item. A file that parses to null throws a
        /// SitecoreSyncException naming the file, so callers never receive null.
        /// </summary>
        private IItem LoadLocalItem(SitecoreItemNode node)
        {
            var xml = System.IO.File.ReadAllText(node.Url);

            var item = Factory.GetItem(xml);

            if (item == null)
            {
                throw new SitecoreSyncException(String.Format(Resources.ExceptionLoadingItemFile, node.Url));
            }

            item.RemoveLargeData();
            return item;
        }

        /// <summary>
        /// Pairs nodes whose local item and whose Sitecore item share an ID but sit on different
        /// tree nodes, which happens when the item's path differs between the two sides. Each pair
        /// is merged into one node marked as moved or renamed, and the other node is dropped from
        /// the tree and from _syncNodes.
        /// </summary>
        private void ScanForMoveAndRename(TreeNodeCollection treeNodes)
        {
            var localItems = new List<ItemSyncNodes>();

            var itemsByGuid = new Dictionary<Guid, ItemSyncNodes>();

            FindAllItemsByGuid(treeNodes, localItems, itemsByGuid);

            foreach (var localItem in localItems)
            {
                var localSitecoreItem = localItem.Item;

                // prjItem is the node that holds the Sitecore copy of this ID, and
                // localItem.TreeNode is the node that holds the project copy.
                if (itemsByGuid.ContainsKey(localSitecoreItem.ID))
                {
                    var prjItem = itemsByGuid[localSitecoreItem.ID];

                    // If both copies are on the same node, the paths match and there is nothing to
                    // pair.
                    if (localItem.TreeNode != prjItem.TreeNode)
                    {
                        var wasMoved = false;
                        var prjNodeSitecoreItem = prjItem.Item;

                        // Different parents mean a move. The node under the Sitecore path keeps
                        // the local item and the project's item node, and the node under the local
                        // path leaves the tree.
                        if (prjItem.TreeNode.Parent != localItem.TreeNode.Parent)
                        {
                            wasMoved = true;
                            prjItem.TreeNode.ToolTipText = String.Format("Moved from '{0}'", localSitecoreItem.Path);
                            prjItem.TreeNode.SetMoveLocal(localSitecoreItem);
                            prjItem.TreeNode.SitecoreItemNode = localItem.TreeNode.SitecoreItemNode;
                            localItem.TreeNode.Remove();

                            if (localSitecoreItem.Path.ToLower() != prjNodeSitecoreItem.Path.ToLower())
                            {
                                _syncNodes.Remove(localSitecoreItem.Path.ToLower());
                            }
                        }

                        // Different names mean a rename. The side that survives depends on which
                        // copy was updated more recently.
                        if (prjNodeSitecoreItem.Name != localSitecoreItem.Name)
                        {
                            // If the local copy is older and no move was found, the node under the
                            // local path is kept and marked for renaming in Sitecore. Otherwise
                            // the node under the Sitecore path absorbs the local one.
                            if ((localSitecoreItem.Statistics.Updated < prjNodeSitecoreItem.Statistics.Updated) && !wasMoved)
                            {
                                localItem.TreeNode.SitecoreItemNode.CurrentSitecoreItemName = prjNodeSitecoreItem.Name;
                                localItem.TreeNode.SetRenameSitecore(prjNodeSitecoreItem);
                                prjItem.TreeNode.Remove();

                                if (localSitecoreItem.Path.ToLower() != prjNodeSitecoreItem.Path.ToLower())
                                {
                                    _syncNodes.Remove(prjNodeSitecoreItem.Path.ToLower());
                                }
                            }
                            else
                            {
                                prjItem.TreeNode.SetRenameLocal(localSitecoreItem);
                                prjItem.TreeNode.SitecoreItemNode = localItem.TreeNode.SitecoreItemNode;
                                localItem.TreeNode.SitecoreItemNode.CurrentSitecoreItemName = prjNodeSitecoreItem.Name;
                                localItem.TreeNode.Remove();

                                if (localSitecoreItem.Path.ToLower() != prjNodeSitecoreItem.Path.ToLower())
                                {
                                    _syncNodes.Remove(localSitecoreItem.Path.ToLower());
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the whole tree collecting every node that has a local item, and indexes by ID
        /// every node that has a Sitecore item. Two Sitecore items with the same ID stop the sync
        /// with an exception naming both paths.
        /// </summary>
        private void FindAllItemsByGuid(TreeNodeCollection treeNodes, List<ItemSyncNodes> localItems, Dictionary<Guid, ItemSyncNodes> sitecoreItemsByGuid)
        {
            foreach (SitecoreSyncTreeNode node in treeNodes)
            {
                if (node.SitecoreItemNode != null)
                {
                    // Clears any name left by an earlier scan. ScanForMoveAndRename sets it again
                    // only for items found to be renamed.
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
                        throw new Exception(String.Format("The Item '{0}' and '{1}' in the project have the same GUID '{2}'", node.SitecorePath, sitecoreItemsByGuid[node.SitecoreItem.ID].TreeNode.SitecorePath, node.SitecoreItem.ID));
                    }
                    else
                    {
                        sitecoreItemsByGuid.Add(node.SitecoreItem.ID, new ItemSyncNodes { Item = node.SitecoreItem, TreeNode = node });
                    }
                }

                FindAllItemsByGuid(node.Nodes, localItems, sitecoreItemsByGuid);
            }
        }

        /// <summary>
        /// Pairs an item with the tree node that shows it, so that the move scan can reach both.
        /// </summary>
        private class ItemSyncNodes
        {
            public IItem Item;

            public SitecoreSyncTreeNode TreeNode;
        }

        /// <summary>
        /// Compares one node with Sitecore, then recurses into its existing children, then adds and
        /// recurses into children that exist only in Sitecore. It returns at once after an abort,
        /// and it does not descend into nodes marked Duplicate.
        /// </summary>
        private void SyncSitecoreNode(SitecoreProjectNode project, SitecoreSyncTreeNode node, SitecoreConnector.TdsServiceSoapClient client)
        {
            if (_abortSync)
            {
                return;
            }

            // Progress counts nodes as they are entered, so children found only in Sitecore are
            // counted when they are visited.
            _syncProgress++;

            _currentSyncNode = String.Format("Comparing {0}", node.SitecorePath);

            node.CompareToSitecore(client);

            if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Duplicate)
            {
                return;
            }

            Dictionary<String, ChildItem> sitecoreChildren = null;

            // Sitecore children are fetched only when the node's synchronization option allows it
            // and the caller asked for children.
            if (node.NodeSynchronizationOption != SynchronizationOptionEnum.None && _syncChildren)
            {
                try
                {
                    var children = client.GetChildren(project.SitecoreDatabase, project.SitecoreAccessGuid, node.SitecorePath);

                    sitecoreChildren = new Dictionary<String, ChildItem>();

                    foreach (var child in children)
                    {
                        // Children are keyed by lower-cased name. When two Sitecore children share
                        // a name in different case, only the first one returned is kept.
                        if (!sitecoreChildren.ContainsKey(child.Name.ToLower()))
                        {
                            sitecoreChildren.Add(child.Name.ToLower(), child);
                        }
                    }
                }
                catch (FaultException ex)
                {
                    // An access-denied fault clears the connector version cache and becomes
                    // UnauthorizedAccessException. Any other fault is ignored, and
                    // sitecoreChildren stays null, so no Sitecore-only children are added.
                    if (ex.Message.Contains("AccessDeniedException"))
                    {
                        Support.ClearConnectorVersionCache();
                        throw new UnauthorizedAccessException();
                    }
                }
            }

            // Snapshot of the children built from the project. Sitecore-only nodes appended later
            // are handled by the loop after this one.
            var nodes = new List<SitecoreSyncTreeNode>();
            foreach (SitecoreSyncTreeNode child in node.Nodes)
            {
                nodes.Add(child);
            }

            foreach (var child in nodes)
            {
                try
                {
                    SyncSitecoreNode(project, child, client);

                    // Each child that exists in the project is removed from the fetched set, so
                    // whatever remains exists only in Sitecore.
                    if (sitecoreChildren != null && sitecoreChildren.ContainsKey(child.Caption.ToLower()))
                    {
                        sitecoreChildren.Remove(child.Caption.ToLower());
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
                catch (FaultException ex)
                {
                    Support.ClearConnectorVersionCache();
                    MessageFault mf = ex.CreateMessageFault();
                    // The fault's Actor is shown when it has one, otherwise the exception message
                    // is shown.
                    throw new SitecoreSyncException(String.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath, String.IsNullOrEmpty(mf.Actor) ? ex.Message : mf.Actor), ex);
                }
                catch (Exception ex)
                {
                    throw new SitecoreSyncException(String.Format(Resources.ExceptionInConnectorWhenSyncing, child.SitecorePath), ex);
                }
            }

            // Each remaining Sitecore-only child gets a new node under this one, is registered by
            // lower-cased path if that path is not already taken, and is compared recursively.
            if (sitecoreChildren != null)
            {
                foreach (var sitecoreChild in sitecoreChildren.Values)
                {
                    _syncProgressMax++;

                    var sitecorePath = String.Format("{0}/{1}", node.SitecorePath, sitecoreChild.Name);
                    var treeNode = new SitecoreSyncTreeNode(project, sitecorePath, sitecoreChild.Icon);
                    node.Nodes.Add(treeNode);

                    if (!_syncNodes.ContainsKey(sitecorePath.ToLower()))
                    {
                        _syncNodes.Add(sitecorePath.ToLower(), treeNode);
                    }

                    SyncSitecoreNode(project, treeNode, client);
                }
            }
        }

        /// <summary>
        /// Prepares the control for a fresh set of nodes. BeginUpdate is matched by EndUpdate in
        /// the timer or in PostExceptionCleanup.
        /// </summary>
        internal void BeginTreeLoad()
        {
            IsSyncing = true;
            ClearSyncControls();
            SyncProgress.Value = 0;
            SyncProgress.Maximum = 1;
            SyncItemTree.BeginUpdate();

            ShowSyncStatus();
            Refresh();
        }

        /// <summary>
        /// Puts the control back into its idle state after a failure. Setting _abortSync makes a
        /// still-running worker stop at its next node.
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
        /// Adds one project item to the sync tree. It nests the item under its parent's node when
        /// that parent was added earlier, so parents must be added before their children or the
        /// child becomes a root. Items without a loaded item are skipped.
        /// </summary>
        internal void AddItemToSync(SitecoreItemNode sitecoreItemNode)
        {
            if (sitecoreItemNode.ItemNode == null || sitecoreItemNode.ItemNode.Item == null)
            {
                return;
            }

            Status.Text = String.Format("Loading {0}", Support.MakeSitecorePath(sitecoreItemNode.SitecorePath));
            Status.Refresh();
            var syncTreeNode = new SitecoreSyncTreeNode(sitecoreItemNode);

            // The lower-cased path is the key, so two items whose paths differ only in case count
            // as a duplicate.
            String path = Support.MakeSitecorePath(sitecoreItemNode.SitecorePath).ToLower();

            // On a duplicate path, OK skips the item and Cancel throws, which aborts the whole
            // load.
            if (this._syncNodes.ContainsKey(path))
            {
                if (Support.ShowMessage(String.Format("Item Template with path {0} already exists", path), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                {
                    throw new Exception(Resources.OperationAborted);
                }
                else
                {
                    return;
                }
            }

            this._syncNodes.Add(path, syncTreeNode);

            if (sitecoreItemNode.Parent is SitecoreItemNode)
            {
                String parentPath = Support.MakeSitecorePath((sitecoreItemNode.Parent as SitecoreItemNode).SitecorePath).ToLower();

                if (this._syncNodes.ContainsKey(parentPath))
                {
                    this._syncNodes[parentPath].Nodes.Add(syncTreeNode);
                }
                else
                {
                    SyncItemTree.Nodes.Add(syncTreeNode);
                }
            }
            else
            {
                SyncItemTree.Nodes.Add(syncTreeNode);
            }
        }

        /// <summary>
        /// Applies the chosen action of every node. It checks deleted-field dependencies, splits
        /// nodes into a deploy list and a remove list by ID, orders deploys by dependency, runs
        /// merges, deploys, then removes. It refreshes affected items and regenerates code unless a
        /// merge was aborted. An early return inside the try still runs the finally block, but
        /// skips the tree reset at the end.
        /// </summary>
        private void DoUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    if (this.IsSyncing)
                    {
                        return;
                    }

                    Boolean foundDuplicate = false;
                    Dictionary<Guid, SitecoreSyncTreeNode> deployList = new Dictionary<Guid, SitecoreSyncTreeNode>();
                    Dictionary<Guid, SitecoreSyncTreeNode> removeList = new Dictionary<Guid, SitecoreSyncTreeNode>();

                    // Clears the server-side cache before any change, and clears it again after
                    // the updates, so the work is not based on stale data.
                    _client.ClearCache(_project.SitecoreAccessGuid);

                    ClearSelectedNodes();

                    ShowSyncStatus();
                    Cursor = Cursors.WaitCursor;

                    // Shows the field-deletion warning dialog, if needed, before anything is
                    // changed. The items it returns are refreshed after the removals.
                    List<SitecoreItemNode> effectedItems = CheckDeletedItemDependancies(_syncNodes);

                    // Make sure user doesn't have duplicate IDs selected for sync
                    foreach (SitecoreSyncTreeNode node in _syncNodes.Values)
                    {
                        // Broken and Duplicate nodes are left out of the ordered lists. Of those,
                        // only nodes set to remove from Sitecore are acted on, and they are acted
                        // on right away.
                        if (node.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Broken && node.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Duplicate)
                        {
                            // A node with no item on either side can only be reported. OK skips
                            // it, and Cancel ends the whole update.
                            if (node.SafeItem == null)
                            {
                                if (Support.ShowMessage(String.Format(Resources.SitecoreItemNotFoundInProject, node.SitecorePath), MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.Cancel)
                                {
                                    return;
                                }

                                continue;
                            }

                            // Both remove actions go to the remove list. Every other action,
                            // including NoAction, goes to the deploy list, so nodes without an
                            // action still take part in the dependency ordering.
                            if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore || node.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromProject)
                            {
                                if (!removeList.ContainsKey(node.SafeItem.ID))
                                {
                                    removeList.Add(node.SafeItem.ID, node);
                                }
                                else
                                {
                                    Support.WriteMessageToOutputWindow(Resources.DoUpdateDeleteError, node.SafeItem.ID, node.SitecorePath, removeList[node.SafeItem.ID].SitecorePath);
                                    foundDuplicate = true;
                                }
                            }
                            else
                            {
                                // A second node with the same ID is not deployed. It is logged,
                                // and a warning is shown at the end.
                                if (!deployList.ContainsKey(node.SafeItem.ID))
                                {
                                    deployList.Add(node.SafeItem.ID, node);
                                }
                                else
                                {
                                    Support.WriteMessageToOutputWindow(Resources.DoUpdateAddError, node.SafeItem.ID, node.SitecorePath, deployList[node.SafeItem.ID].SitecorePath);
                                    foundDuplicate = true;
                                }
                            }
                        }
                        else
                        {
                            if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore)
                            {
                                node.DoSyncAction();
                            }
                        }
                    }

                    // Compute deployment order
                    List<SitecoreSyncTreeNode> deployOrder = new List<SitecoreSyncTreeNode>();

                    // Each pass takes any node still waiting and places it together with
                    // everything it depends on. AddToDeployList removes every node it places from
                    // deployList, which is what ends this loop.
                    Stack<DeployListStackEntry> stack = new Stack<DeployListStackEntry>();

                    while (deployList.Count > 0)
                    {
                        PushStack(stack, deployList.Values.First(), DeployListStackEntryType.Top);

                        AddToDeployList(deployOrder, deployList, deployList.Values.First(), stack);

                        stack.Pop();
                    }

                    // One progress step is counted for each deploy and each removal.
                    SyncProgress.Maximum = deployOrder.Count + removeList.Count;
                    SyncProgress.Value = 0;

                    Boolean mergeAborted = false;

                    foreach (var node in deployOrder)
                    {
                        SyncProgress.Value += 1;

                        // A merge first reloads the local file, then builds the full diff with no
                        // hiding. Only the differing rows are shown, with every real field
                        // defaulted to go to Sitecore.
                        if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.Merge)
                        {
                            using (var mergeFieldsDialog = new MergeItemFields())
                            {
                                node.ReloadLocalItem();

                                // Create three way diff for merge
                                var fields = CreateFieldDiffList(node, false);

                                var showFields = new SortedDictionary<String, SitecoreDiffList.SitecoreDiffField>();

                                foreach (var field in fields)
                                {
                                    field.Value.Merge = SitecoreDiffList.MergeState.None;
                                    showFields.Add(field.Key, field.Value);
                                }

                                // FilterSameFields keeps headers and Special rows and removes rows
                                // whose two sides are equal.
                                FilterSameFields(showFields);

                                foreach (var field in showFields.Values)
                                {
                                    // Rows with an empty ID are headers or item properties rather
                                    // than fields, so they keep the merge state None.
                                    if (field.Id != Guid.Empty)
                                    {
                                        field.Merge = SitecoreDiffList.MergeState.ToSitecore;
                                    }
                                }

                                var localItem = LoadLocalItem(node.SitecoreItemNode);

                                var result = mergeFieldsDialog.OpenDialog(_project, node.LocalItem.ID, this, showFields, fields, localItem);

                                // Skipping a merge leaves this node unsynced and continues with
                                // the next one. Abort ends the deploy loop and also skips the
                                // removals and code generation.
                                if (result == MergeItemFields.MergeResults.SkipMerge)
                                {
                                    continue;
                                }

                                if (result == MergeItemFields.MergeResults.Abort)
                                {
                                    mergeAborted = true;
                                    break;
                                }
                            }
                        }

                        if (node.SyncAction != SitecoreSyncTreeNode.SyncActions.NoAction)
                        {
                            Status.Text = String.Format("Syncing {0}", node.SitecorePath);
                            Status.Refresh();
                            // A node that was dropped from the tree, for example by the move and
                            // rename scan, is no longer attached to a TreeView and is skipped.
                            if (node.TreeView != null)
                            {
                                try
                                {
                                    node.DoSyncAction();
                                }
                                catch (ProtocolException pe)
                                {
                                    Support.DisplayProtocolException(pe);
                                    throw;
                                }
                                catch (FaultException ex)
                                {
                                    Support.ClearConnectorVersionCache();
                                    MessageFault mf = ex.CreateMessageFault();
                                    throw new SitecoreSyncException(String.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath, String.IsNullOrEmpty(mf.Actor) ? ex.Message : mf.Actor), ex);
                                }
                                catch (AbortConnectionException)
                                {
                                    throw;
                                }
                                catch (SitecoreSyncAbortedException)
                                {
                                    throw;
                                }
                                catch (Exception ex)
                                {
                                    throw new SitecoreSyncException(String.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath, ex.Message), ex);
                                }
                            }
                        }
                    }

                    // Removals run after all deploys, and only when no merge was aborted.
                    if (!mergeAborted)
                    {
                        foreach (var node in removeList.Values)
                        {
                            SyncProgress.Value += 1;
                            Status.Text = String.Format("Syncing {0}", node.SitecorePath);
                            Status.Refresh();
                            if (node.TreeView != null)
                            {
                                try
                                {
                                    node.DoSyncAction();
                                }
                                catch (FaultException ex)
                                {
                                    Support.ClearConnectorVersionCache();
                                    MessageFault mf = ex.CreateMessageFault();
                                    throw new SitecoreSyncException(String.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath, String.IsNullOrEmpty(mf.Actor) ? ex.Message : mf.Actor), ex);
                                }
                                catch (AbortConnectionException)
                                {
                                    throw;
                                }
                                catch (SitecoreSyncAbortedException)
                                {
                                    throw;
                                }
                                catch (Exception ex)
                                {
                                    throw new SitecoreSyncException(String.Format(Resources.ExceptionDoingUpdatesToSitecore, node.SitecorePath, ex.Message), ex);
                                }
                            }
                        }

                        // Items that use deleted fields and were selected in the warning dialog
                        // reload their Sitecore information after the deletions.
                        foreach (SitecoreItemNode node in effectedItems)
                        {
                            node.RefreshSitecoreInfo();
                        }

                        _client.ClearCache(_project.SitecoreAccessGuid);

                        // Code generation runs only after every deploy and removal has succeeded.
                        CodeGeneration.Manager.ExecuteGeneration(this._project);
                    }

                    if (foundDuplicate)
                    {
                        Support.ShowMessage(Resources.DoUpdateIDError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                catch (ProtocolException pe)
                {
                    Support.DisplayProtocolException(pe);
                }
                catch (SitecoreSyncAbortedException ex)
                {
                    Support.ShowMessage(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Support.WriteExceptionToOutputWindow(ex);
                }
                catch (SitecoreSyncException ex)
                {
                    Support.ShowMessage(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Support.WriteExceptionToOutputWindow(ex);
                }
                catch (AbortConnectionException)
                {
                }
                catch (FaultException ex)
                {
                    // Only access-denied and invalid-access-guid faults are reported to the user.
                    // Any other fault reaching this point is dropped without a message.
                    if (ex.Message.Contains("AccessDeniedException"))
                    {
                        Support.ClearConnectorVersionCache();
                        Support.ShowInvalidSitecoreAccessGuid(_project);
                    }

                    if (ex.Message.Contains("Invalid Access Guid"))
                    {
                        Support.ClearConnectorVersionCache();
                        Support.ShowInvalidSitecoreAccessGuid(_project);
                    }
                }
                catch (Exception ex)
                {
                    // A template-not-found error from the server is detected by its message text
                    // and gets a dedicated message. Every other exception shows its details and
                    // stack trace.
                    if (ex.Message.Contains("System.InvalidOperationException: Template:") && ex.Message.Contains("not found"))
                    {
                        Support.ShowMessage(Resources.MissingTemplatesInSitecore, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        Support.ShowMessage(String.Format(Resources.ExceptionSyncWithSitecoreDetails, ex.Message, ex.GetType().Name, ex.StackTrace), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Support.WriteExceptionToOutputWindow(ex);
                    }
                }
            }
            finally
            {
                // Runs even after an early return or an exception, so the cursor and the toolbar
                // are always restored.
                Cursor = Cursors.Default;
                _syncingWithSitecore = false;
                HideSyncStatus();
            }

            SyncItemTree.SelectedNode = null;
            SyncItemTree.Invalidate();
            SitecoreDifferences.Items.Clear();
            UpdateStatus();
        }

        /// <summary>
        /// Finds template fields about to be deleted and the project items whose files mention
        /// them. Items already being synced are dropped from the list. If any remain, the user
        /// picks which ones to refresh, and when the dialog is not confirmed with OK, all of them
        /// are returned.
        /// </summary>
        private List<SitecoreItemNode> CheckDeletedItemDependancies(Dictionary<String, SitecoreSyncTreeNode> nodesToSync)
        {
            List<Guid> deletedFields = FindDeletedFields(nodesToSync);

            List<SitecoreItemNode> affectedItems = new List<SitecoreItemNode>();

            FindItemsUsingFields(affectedItems, this._project, deletedFields);

            // An affected item that is itself being synced with an action is dropped, because its
            // own sync will update it.
            RemoveNodesChosenForSync(nodesToSync, affectedItems);

            if (affectedItems.Any())
            {
                using (var warningDialog = new ItemsEffectedByFieldDelete())
                {
                    warningDialog.PopulateList(affectedItems);
                    if (warningDialog.ShowDialog(OwnerWindow.Window) == DialogResult.OK)
                    {
                        affectedItems = warningDialog.GetSelectedItems();
                    }
                }
            }

            return affectedItems;
        }

        /// <summary>
        /// For each affected item, finds the sync node for the same item. If that node has an
        /// action other than NoAction, the item is removed from the list. Items without a matching
        /// node stay in the list.
        /// </summary>
        private void RemoveNodesChosenForSync(Dictionary<String, SitecoreSyncTreeNode> nodesToSync, List<SitecoreItemNode> effectedItems)
        {
            var removeList = new List<SitecoreItemNode>();

            foreach (var item in effectedItems)
            {
                foreach (var node in nodesToSync.Values)
                {
                    if (node.SitecoreItemNode == item)
                    {
                        if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.NoAction)
                        {
                            break;
                        }
                        else
                        {
                            removeList.Add(item);
                            break;
                        }
                    }
                }
            }

            foreach (var item in removeList)
            {
                effectedItems.Remove(item);
            }
        }

        /// <summary>
        /// Walks the project hierarchy and collects item nodes whose file text contains any deleted
        /// field ID. The search descends only through item nodes, and an empty deleted-field list
        /// returns at once.
        /// </summary>
        private void FindItemsUsingFields(List<SitecoreItemNode> effectedItems, HierarchyNode node, List<Guid> deletedFields)
        {
            if (!deletedFields.Any())
            {
                return;
            }

            for (HierarchyNode childNode = node.FirstChild; childNode != null; childNode = childNode.NextSibling)
            {
                if (childNode is SitecoreItemNode)
                {
                    String fileName = childNode.Url;
                    String fileText = "";
                    // A missing file is logged and leaves fileText empty, so it matches no ID and
                    // the walk continues into its children.
                    try
                    {
                        fileText = System.IO.File.ReadAllText(fileName);
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        Support.WriteMessageToOutputWindow("Warning: Could not find file {0} in project", fileName);
                    }

                    foreach (var id in deletedFields)
                    {
                        // IDs are searched in braced, upper-case form,
                        // {XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}, so the file text has to use that
                        // exact format to match.
                        if (fileText.Contains(id.ToString("B").ToUpper()))
                        {
                            effectedItems.Add((SitecoreItemNode)childNode);
                            break;
                        }
                    }

                    FindItemsUsingFields(effectedItems, childNode, deletedFields);
                }
            }
        }

        /// <summary>
        /// Collects the IDs of nodes based on the "Template field" template that are set to be
        /// removed on either side.
        /// </summary>
        private List<Guid> FindDeletedFields(Dictionary<String, SitecoreSyncTreeNode> nodesToSync)
        {
            var result = new List<Guid>();

            foreach (var node in nodesToSync.Values)
            {

                if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromProject || node.SyncAction == SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore)
                {
                    if (node.SafeItem.TemplateName == "Template field")
                    {
                        result.Add(node.SafeItem.ID);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Unchecks every node and disables the three toolbar buttons until something is selected
        /// again.
        /// </summary>
        private void ClearSelectedNodes()
        {
            foreach (var node in _syncNodes.Values)
            {
                node.Checked = false;
            }

            SelectedFromWeb.Enabled = false;
            SelectedToWeb.Enabled = false;
            MergeSelected.Enabled = false;
        }

        /// <summary>
        /// Depth-first placement of one node into deployOrder. Its template, its base templates,
        /// its local parents and its Sitecore parents are placed first, then the node itself, then
        /// its children, and its standard values children last. Every placed node is removed from
        /// the waiting dictionary, so each one is placed once. A stack of frames records the path
        /// taken so that template loops can be reported.
        /// </summary>
        private void AddToDeployList(
                List<SitecoreSyncTreeNode> deployOrder,
                Dictionary<Guid, SitecoreSyncTreeNode> syncNodesBySitecoreId,
                SitecoreSyncTreeNode deployItem,
                Stack<DeployListStackEntry> stack)
        {
            var addParent = true;

            // Items under the system template paths keep their position without pulling in their
            // template, base templates or parents, but their children are still processed.
            if (deployItem.SitecorePath.ToLower().StartsWith(SYSTEM_TEMPLATE_PATH) || deployItem.SitecorePath.ToLower().StartsWith(SYSTEM_MAINSECTION_PATH))
            {
                addParent = false;
            }

            // The item's template is placed first, but only if it is itself waiting to be
            // deployed.
            if (deployItem.SafeItem.Properties.ContainsKey(TEMPLATE))
            {
                if (addParent)
                {
                    Guid templateId = new Guid(deployItem.SafeItem.Properties[TEMPLATE]);
                    if (syncNodesBySitecoreId.ContainsKey(templateId))
                    {
                        PushStack(stack, syncNodesBySitecoreId[templateId], DeployListStackEntryType.Template);

                        AddToDeployList(deployOrder, syncNodesBySitecoreId, syncNodesBySitecoreId[templateId], stack);

                        stack.Pop();
                    }
                }
            }

            // Each base template GUID in the '|'-separated list is placed first if it is waiting
            // to be deployed.
            if (!String.IsNullOrEmpty(deployItem.SafeItem.Fields[BASE_TEMPLATE]))
            {
                if (addParent)
                {
                    String baseTemplates = deployItem.SafeItem.Fields[BASE_TEMPLATE];
                    foreach (var templateString in baseTemplates.Split('|'))
                    {
                        Guid templateId = new Guid(templateString);
                        // An item listing itself as a base template is skipped with a warning
                        // instead of recursing into itself.
                        if (deployItem.SafeItem.ID != templateId)
                        {
                            if (syncNodesBySitecoreId.ContainsKey(templateId))
                            {
                                PushStack(stack, syncNodesBySitecoreId[templateId], DeployListStackEntryType.BaseTemplate);

                                AddToDeployList(deployOrder, syncNodesBySitecoreId, syncNodesBySitecoreId[templateId], stack);

                                stack.Pop();
                            }
                        }
                        else
                        {
                            String msg = String.Format(Resources.WarningBaseTemplateRecursion, deployItem.SafeItem.Path);
                            Support.ShowMessage(msg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            Support.WriteMessageToOutputWindow(msg);
                        }
                    }
                }
            }

            // Walks the local parent chain. A parent value that is not a GUID is treated as no
            // parent.
            if (deployItem.LocalItem != null && deployItem.LocalItem.Properties[PARENT] != null)
            {
                if (addParent)
                {

                    Guid parentId;

                    try
                    {
                        parentId = new Guid(deployItem.LocalItem.Properties[PARENT]);
                    }
                    catch (Exception)
                    {
                        parentId = Guid.Empty;
                    }

                    // Each ancestor still waiting is placed first. The recursive call already
                    // walks that ancestor's own ancestors. Because a placed node leaves the
                    // dictionary, the check after the pop usually ends the walk after one step.
                    while (parentId != Guid.Empty)
                    {
                        if (!syncNodesBySitecoreId.ContainsKey(parentId))
                        {
                            break;
                        }

                        PushStack(stack, syncNodesBySitecoreId[parentId], DeployListStackEntryType.LocalParent);

                        AddToDeployList(deployOrder, syncNodesBySitecoreId, syncNodesBySitecoreId[parentId], stack);

                        stack.Pop();

                        if (!syncNodesBySitecoreId.ContainsKey(parentId) || syncNodesBySitecoreId[parentId].LocalItem == null || syncNodesBySitecoreId[parentId].LocalItem.Properties[PARENT] == null)
                        {
                            break;
                        }

                        parentId = new Guid(syncNodesBySitecoreId[parentId].LocalItem.Properties[PARENT]);
                    }
                }
            }

            // Does the same walk over the Sitecore item's parent chain, so that parents missing on
            // either side are created first.
            if (deployItem.SitecoreItem != null && deployItem.SitecoreItem.Properties[PARENT] != null)
            {
                if (addParent)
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
                        {
                            break;
                        }

                        PushStack(stack, syncNodesBySitecoreId[parentId], DeployListStackEntryType.SitecoreParent);

                        AddToDeployList(deployOrder, syncNodesBySitecoreId, syncNodesBySitecoreId[parentId], stack);

                        stack.Pop();

                        if (!syncNodesBySitecoreId.ContainsKey(parentId) || syncNodesBySitecoreId[parentId].SitecoreItem == null || syncNodesBySitecoreId[parentId].SitecoreItem.Properties[PARENT] == null)
                        {
                            break;
                        }

                        parentId = new Guid(syncNodesBySitecoreId[parentId].SitecoreItem.Properties[PARENT]);
                    }
                }
            }

            // A dependency's recursion may already have placed this node, for example a parent
            // processing its children. In that case the node must not be added twice.
            if (deployOrder.Contains(deployItem))
            {
                return;
            }

            deployOrder.Add(deployItem);

            // Removing the node marks it as placed, so later lookups and the outer loop in
            // DoUpdate_Click no longer pick it up.
            if (syncNodesBySitecoreId.ContainsKey(deployItem.SafeItem.ID))
            {
                syncNodesBySitecoreId.Remove(deployItem.SafeItem.ID);
            }

            // Ordinary children follow their parent. A child counts as waiting if either its local
            // ID or its Sitecore ID is still in the dictionary. Broken children, children without
            // items, and standard values children are skipped here.
            foreach (SitecoreSyncTreeNode child in deployItem.Nodes)
            {
                if (child.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken ||
                        child.Text.ToLower().EndsWith(STANDARD_VALUES) || child.SafeItem == null)
                {
                    continue;
                }

                if (child.LocalItem != null && syncNodesBySitecoreId.ContainsKey(child.LocalItem.ID) ||
                        child.SitecoreItem != null && syncNodesBySitecoreId.ContainsKey(child.SitecoreItem.ID))
                {
                    PushStack(stack, syncNodesBySitecoreId[child.SafeItem.ID], DeployListStackEntryType.Child);

                    AddToDeployList(deployOrder, syncNodesBySitecoreId, syncNodesBySitecoreId[child.SafeItem.ID], stack);

                    stack.Pop();
                }
            }

            // Standard values children are placed after all their siblings, so that the fields of
            // the template they fill in are deployed first.
            foreach (SitecoreSyncTreeNode child in deployItem.Nodes)
            {
                if (child.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Broken ||
                        !child.Text.ToLower().EndsWith(STANDARD_VALUES) || child.SafeItem == null)
                {
                    continue;
                }

                if (child.LocalItem != null && syncNodesBySitecoreId.ContainsKey(child.LocalItem.ID) ||
                        child.SitecoreItem != null && syncNodesBySitecoreId.ContainsKey(child.SitecoreItem.ID))
                {
                    PushStack(stack, syncNodesBySitecoreId[child.SafeItem.ID], DeployListStackEntryType.StandardValues);

                    AddToDeployList(deployOrder, syncNodesBySitecoreId, syncNodesBySitecoreId[child.SafeItem.ID], stack);

                    stack.Pop();
                }
            }
        }

        /// <summary>
        /// Pushes one frame onto the dependency stack. For template links, it first looks for the
        /// same item further down the stack, and if it finds one, it logs the whole stack from the
        /// bottom and aborts with a SitecoreSyncException.
        /// </summary>
        private void PushStack(Stack<DeployListStackEntry> stack, SitecoreSyncTreeNode node, DeployListStackEntryType type)
        {
            var entry = new DeployListStackEntry { Id = node.SafeItem.ID, SitecorePath = node.SitecorePath, EntryType = type };

            // Only template links can form a loop. Parent links are skipped, because
            // AddToDeployList removes each item from the waiting set before it follows the item's
            // children.
            if (type == DeployListStackEntryType.BaseTemplate || type == DeployListStackEntryType.Template)
            {
                // Check for infinite loop
                foreach (var item in stack)
                {
                    if (item.EntryType == DeployListStackEntryType.LocalParent || item.EntryType == DeployListStackEntryType.SitecoreParent)
                    {
                        break;
                    }

                    if (item.Id == entry.Id && item.SitecorePath == entry.SitecorePath)
                    {
                        // Found loop in dependency stack
                        Support.WriteMessageToOutputWindow("Item dependancy loop found. Dependancy stack:");
                        // Reverse lists the frames from the oldest to the newest, so the log reads
                        // in dependency order, followed by the frame that closed the loop.
                        foreach (var loopItem in stack.Reverse())
                        {
                            Support.WriteMessageToOutputWindow("Item: {0}({1}) via {2}", loopItem.SitecorePath, loopItem.Id, loopItem.EntryType);
                        }
                        Support.WriteMessageToOutputWindow("Item: {0}({1}) via {2}", entry.SitecorePath, entry.Id, entry.EntryType);
                        throw new SitecoreSyncException("Sync aborted due to dependancy loop. Please see output window for more details.");
                    }
                }
            }

            stack.Push(entry);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Disposes the designer's components and the italic font created in the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            ItalicTreeNodeFont.Dispose();

            base.Dispose(disposing);
        }

        #endregion

        #region Control Event Handlers

        /// <summary>
        /// Loads the three toolbar images from embedded resources and restores the saved Hide Same
        /// Fields setting.
        /// </summary>
        private void SyncWithSitecore_Load(object sender, EventArgs e)
        {
            var bitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.PullFromWeb.png"));

            SelectedFromWeb.Image = bitmap;

            bitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.PushToWeb.png"));

            SelectedToWeb.Image = bitmap;

            bitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.Merge.png"));

            MergeSelected.Image = bitmap;

            // Setting Checked raises CheckedChanged, and that handler saves the setting only when
            // its value differs.
            HideSameFields.Checked = UserSettings.Default.HideSameFields;
        }

        /// <summary>
        /// Sets each checked node to the action that makes Sitecore match the project. Changed,
        /// moved and renamed items update Sitecore, items missing in Sitecore are added, and items
        /// missing in the project or broken are removed from Sitecore. Nodes with any other status
        /// keep their action.
        /// </summary>
        private void SelectedToWeb_Click(object sender, EventArgs e)
        {
            foreach (var node in _syncNodes.Values)
            {
                if (node.Checked)
                {
                    if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different
                            || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer
                            || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer
                            || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved
                            || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MoveRename
                            || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Renamed
                        )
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

        /// <summary>
        /// Mirror of SelectedToWeb_Click that makes the project match Sitecore, using the
        /// project-side actions for the same statuses.
        /// </summary>
        private void SelectedFromWeb_Click(object sender, EventArgs e)
        {
            foreach (var node in _syncNodes.Values)
            {
                if (node.Checked)
                {
                    if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different
                            || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer
                            || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer
                            || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Moved
                            || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MoveRename
                            || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Renamed
                        )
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

        /// <summary>
        /// The selected index maps directly onto SyncItemShowFilters, so the combo box item order
        /// must match the enum order.
        /// </summary>
        private void Highlight_SelectedIndexChanged(object sender, EventArgs e)
        {
            ApplyFilterToTree((SyncItemShowFilters)Highlight.SelectedIndex);
        }

        /// <summary>
        /// Only checked nodes whose content differs get Merge. Moved, renamed and missing items
        /// keep their action.
        /// </summary>
        private void MergeSelected_Click(object sender, EventArgs e)
        {
            foreach (var node in _syncNodes.Values)
            {
                if (node.Checked)
                {
                    if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer)
                    {
                        node.SyncAction = SitecoreSyncTreeNode.SyncActions.Merge;
                    }
                }
            }

            SyncItemTree.Refresh();
        }

        #endregion

        #region Splitter and syncActionSelector Event handlers

        /// <summary>
        /// Places the "Sitecore Item:" label 5 pixels past the middle of the diff list, above its
        /// right-hand column.
        /// </summary>
        private void Splitter_Panel2_Resize(object sender, EventArgs e)
        {
            SitecoreItem.Left = SitecoreDifferences.ClientSize.Width / 2 + 5;
            SitecoreDifferences.Invalidate();
        }

        /// <summary>
        /// Draws a separator line one pixel above the diff list across the full width of the
        /// control.
        /// </summary>
        private void Splitter_Panel2_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(Pens.DarkGray, 0, SitecoreDifferences.Top - 1, this.Width, SitecoreDifferences.Top - 1);
        }

        /// <summary>
        /// Resizes the tree to fill the top panel, but never narrower than 580 pixels. Below that
        /// width the panel scrolls instead, so the action column stays reachable. The floating
        /// combo box is hidden because its position is no longer valid.
        /// </summary>
        private void Splitter_Resize(object sender, EventArgs e)
        {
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

        /// <summary>
        /// Moving the splitter changes the panel sizes, so the tree is laid out the same way as on
        /// a resize.
        /// </summary>
        private void Splitter_SplitterMoved(object sender, SplitterEventArgs e)
        {
            Splitter_Resize(sender, null);
        }

        #endregion

        #region SyncItemTree Event Handlers


        /// <summary>
        /// Ctrl+A arrives in KeyPress as the control character 1. It checks every node in the tree.
        /// </summary>
        private void SyncItemTree_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 1)
            {
                SelectNodes(SyncItemTree.Nodes);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Checks every node in the collection and, recursively, all of their descendants.
        /// </summary>
        private void SelectNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                node.Checked = true;
                SelectNodes(node.Nodes);
            }
        }

        /// <summary>
        /// When the tree has scrolled since the last draw, the action combo box would sit over the
        /// wrong row, so it is hidden. Each node then draws itself.
        /// </summary>
        private void SyncItemTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (_lastTreeTopNode != SyncItemTree.TopNode)
            {
                SyncActionSelector.Visible = false;
                _lastTreeTopNode = SyncItemTree.TopNode;
            }

            ((SitecoreSyncTreeNode)e.Node).DrawNode(this, sender, e);
        }

        /// <summary>
        /// Finds the row under the mouse by dividing Y by the row height and stepping that many
        /// visible nodes down from TopNode. For example, with a row height of 16, Y = 40 gives row
        /// 2.
        /// </summary>
        private void SyncItemTree_MouseDown(object sender, MouseEventArgs e)
        {
            var syncItemTree = sender as TreeView;

            var hitRow = e.Y / syncItemTree.ItemHeight;

            TreeNode selection = syncItemTree.TopNode;
            while (hitRow != 0 && selection != null)
            {
                hitRow--;
                selection = selection.NextVisibleNode;
            }

            if (selection != null)
            {
                // A click left of the node's bounds, for example on the expand glyph, or below the
                // last visible node, falls through to clear the selection.
                if (e.X >= selection.Bounds.X && hitRow == 0)
                {
                    // The right-most strip, as wide as the combo box, is the action column.
                    if (e.X >= syncItemTree.Width - SyncActionSelector.Width)
                    {
                        _syncActionColumnClicked = true;
                    }
                    else
                    {
                        _syncActionColumnClicked = false;
                    }

                    // Clearing the selection first makes AfterSelect fire again when the already
                    // selected node is clicked.
                    if (syncItemTree.SelectedNode == selection)
                    {
                        syncItemTree.SelectedNode = null;
                    }

                    syncItemTree.SelectedNode = selection;

                    return;
                }
            }

            SyncActionSelector.Visible = false;
            _syncActionColumnClicked = false;
            syncItemTree.SelectedNode = null;
        }

        /// <summary>
        /// Handles a node selection. It positions the action combo box on the node's row, updates
        /// the checked set according to the modifier keys, fills the combo box with the node's
        /// valid actions, and shows the node's field diff. Nothing happens while a comparison is
        /// running.
        /// </summary>
        private void SyncItemTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (!_syncingWithSitecore)
                {
                    var selectedTreeNode = e.Node as SitecoreSyncTreeNode;
                    if (selectedTreeNode != null)
                    {
                        if (selectedTreeNode.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Same && selectedTreeNode.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Duplicate)
                        {
                            SyncActionSelector.Visible = true;
                            SyncActionSelector.Top = selectedTreeNode.Bounds.Top - 3;
                            // The combo box is 126 pixels wide at the right edge of the tree.
                            // AutoScrollPosition.X is zero or negative, so it shifts the box left
                            // when the panel scrolls horizontally.
                            SyncActionSelector.Left = SyncItemTree.ClientSize.Width - 126 + Splitter.Panel1.AutoScrollPosition.X;
                            SyncActionSelector.Width = 126;
                        }
                        else
                        {
                            SyncActionSelector.Visible = false;
                        }

                        // Without Ctrl, the previous checks are cleared, except when the action
                        // column of an already checked node was clicked, so that the combo box
                        // applies to the whole group.
                        if (Control.ModifierKeys != Keys.Control)
                        {
                            if (!_syncActionColumnClicked || !selectedTreeNode.Checked)
                            {
                                ClearSelectedNodes();
                            }
                        }

                        // Shift alone, compared for equality, checks the range from the anchor.
                        // Any other click makes this node the new anchor.
                        if (ModifierKeys == Keys.Shift)
                        {
                            if (_lastSelectedNode != null)
                            {
                                SelectNodeRange(_lastSelectedNode, selectedTreeNode);
                            }
                            else
                            {
                                _lastSelectedNode = selectedTreeNode;
                            }
                        }
                        else
                        {
                            _lastSelectedNode = selectedTreeNode;
                        }

                        // Ctrl on a checked node unchecks it. Every other case checks it.
                        if (ModifierKeys == Keys.Control && selectedTreeNode.Checked)
                        {
                            selectedTreeNode.Checked = false;
                        }
                        else
                        {
                            selectedTreeNode.Checked = true;
                        }

                        // A collapsed node passes its state to all its hidden descendants, so that
                        // selecting a folder selects its contents.
                        if (!selectedTreeNode.IsExpanded)
                        {
                            CheckChildNodes(selectedTreeNode, selectedTreeNode.Checked);
                        }

                        SelectedToWeb.Enabled = true;
                        SelectedFromWeb.Enabled = true;
                        MergeSelected.Enabled = true;
                        PopulateSyncActionSelector(GetValidSyncActions(selectedTreeNode), selectedTreeNode);
                    }
                    else
                    {
                        SelectedToWeb.Enabled = true;
                        SelectedFromWeb.Enabled = true;
                        MergeSelected.Enabled = true;
                        SyncActionSelector.Visible = false;
                        SitecoreDifferences.Items.Clear();
                    }

                    if (selectedTreeNode != null)
                    {
                        RefreshItemDifferences(selectedTreeNode);
                        Splitter_Panel2_Resize(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Support.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(Resources.ExceptionCannotContinue, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Leaving the tree hides the combo box unless the focus moved into the combo box itself.
        /// </summary>
        private void SyncItemTree_Leave(object sender, EventArgs e)
        {
            if (!SyncActionSelector.Focused)
            {
                SyncActionSelector.Visible = false;
            }
        }

        private void SyncActionSelector_Leave(object sender, EventArgs e)
        {
            if (!SyncItemTree.Focused)
            {
                SyncActionSelector.Visible = false;
            }
        }

        /// <summary>
        /// Applies the chosen action to every checked node for which that action is valid. Checked
        /// nodes where it is not valid keep their action.
        /// </summary>
        private void SyncActionSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_ignoreSyncActionChange)
            {
                var syncAction = _syncActionEnums[SyncActionSelector.Text];

                foreach (var node in _syncNodes.Values)
                {
                    if (node.Checked && GetValidSyncActions(node).Contains(syncAction))
                    {
                        node.SyncAction = syncAction;

                        // Adding an item requires its parents to exist. Ancestors that are missing
                        // on the same side and have no action are also set to add. The walk stops
                        // at the first ancestor that does not meet both conditions.
                        if (syncAction == SitecoreSyncTreeNode.SyncActions.AddToProject)
                        {
                            SitecoreSyncTreeNode parentNode = node.Parent as SitecoreSyncTreeNode;
                            while (parentNode != null && parentNode.SyncAction == SitecoreSyncTreeNode.SyncActions.NoAction && parentNode.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject)
                            {
                                parentNode.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToProject;
                                parentNode = parentNode.Parent as SitecoreSyncTreeNode;
                            }
                        }

                        if (syncAction == SitecoreSyncTreeNode.SyncActions.AddToSitecore)
                        {
                            SitecoreSyncTreeNode parentNode = node.Parent as SitecoreSyncTreeNode;
                            while (parentNode != null && parentNode.SyncAction == SitecoreSyncTreeNode.SyncActions.NoAction && parentNode.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore)
                            {
                                parentNode.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToSitecore;
                                parentNode = parentNode.Parent as SitecoreSyncTreeNode;
                            }
                        }
                    }
                }

                SyncItemTree.Invalidate();
            }
        }

        /// <summary>
        /// Double-clicking a row cycles its action to the next valid one, using the same row hit
        /// test as MouseDown.
        /// </summary>
        private void SyncItemTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var syncItemTree = sender as TreeView;

            var hitRow = e.Y / syncItemTree.ItemHeight;

            TreeNode selection = syncItemTree.TopNode;
            while (hitRow != 0 && selection != null)
            {
                hitRow--;
                selection = selection.NextVisibleNode;
            }

            var syncTreeNode = selection as SitecoreSyncTreeNode;

            if (syncTreeNode != null)
            {
                if (e.X >= selection.Bounds.X && hitRow == 0)
                {
                    var list = GetValidSyncActions(syncTreeNode);
                    // The action wraps around. For a node missing in the project, the valid list
                    // is NoAction, AddToProject, RemoveFromSitecore, so RemoveFromSitecore at
                    // index 2 goes to index 3, which equals the count and resets to 0. An action
                    // not in the list gives -1 and then 0.
                    var index = list.IndexOf(syncTreeNode.SyncAction);

                    index++;

                    if (index == list.Count)
                    {
                        index = 0;
                    }

                    syncTreeNode.SyncAction = list[index];

                    SyncActionSelector.Text = SitecoreSyncTreeNode.GetSyncActionText(syncTreeNode.SyncAction);
                }
            }
        }

        /// <summary>
        /// Checks all nodes between the two given nodes in pre-order, including both ends,
        /// whichever of the two comes first. Every other node is unchecked.
        /// </summary>
        private void SelectNodeRange(TreeNode selectionStart, TreeNode selectionEnd)
        {
            var withinSelection = false;
            foreach (TreeNode rootNode in SyncItemTree.Nodes)
            {
                SelectNodeRange(ref withinSelection, rootNode, selectionStart, selectionEnd);
            }
        }

        /// <summary>
        /// withinSelection is shared across the whole walk through ref. The first end node met
        /// turns it on, and the second one turns it off after being checked itself.
        /// </summary>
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

            foreach (TreeNode childNode in node.Nodes)
            {
                SelectNodeRange(ref withinSelection, childNode, selectionStart, selectionEnd);
            }
        }

        /// <summary>
        /// Redraws the tree after a client-size change, since the nodes are owner-drawn.
        /// </summary>
        private void SyncItemTree_ClientSizeChanged(object sender, EventArgs e)
        {
            var treeView = sender as TreeView;
            if (treeView != null)
            {
                treeView.Invalidate();
            }
        }

        /// <summary>
        /// Applies the filter to every root and its subtree.
        /// </summary>
        private void ApplyFilterToTree(SyncItemShowFilters filter)
        {
            foreach (SitecoreSyncTreeNode node in SyncItemTree.Nodes)
            {
                ApplyFilter(node, filter);
            }
        }

        /// <summary>
        /// Post-order pass. It expands a node when any descendant matches and collapses it
        /// otherwise. It masks a non-matching node only when a real filter is selected. It returns
        /// whether the node or any descendant matches.
        /// </summary>
        private Boolean ApplyFilter(SitecoreSyncTreeNode node, SyncItemShowFilters filter)
        {
            Boolean childHasChanges = false;

            foreach (SitecoreSyncTreeNode child in node.Nodes)
            {
                childHasChanges |= ApplyFilter(child, filter);
            }

            if (childHasChanges)
            {
                node.Expand();
            }
            else
            {
                node.Collapse();
            }

            Boolean thisHasChanges = false;

            switch (filter)
            {
                case SyncItemShowFilters.None:
                    // With no filter, matching only decides which nodes get expanded. Nothing is
                    // masked.
                    thisHasChanges = node.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Same;
                    break;

                case SyncItemShowFilters.NewItemsInProject:
                    thisHasChanges = (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.ProjectNewer || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different);
                    break;

                case SyncItemShowFilters.NewItemsInSitecore:
                    thisHasChanges = (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.SitecoreNewer || node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different);
                    break;

                case SyncItemShowFilters.ActionItems:
                    thisHasChanges = (node.SyncAction != SitecoreSyncTreeNode.SyncActions.NoAction);
                    break;

                case SyncItemShowFilters.ChangedItems:
                    thisHasChanges = (node.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Same);
                    break;
            }
            // A node that does not match stays visible as an ancestor of matching nodes, but it is
            // drawn masked.
            node.Masked = ((!thisHasChanges) && (filter != SyncItemShowFilters.None));

            return ((thisHasChanges) || (childHasChanges));
        }

        /// <summary>
        /// Sets the same checked state on a node and all its descendants.
        /// </summary>
        private void CheckChildNodes(SitecoreSyncTreeNode node, Boolean nodeChecked)
        {
            node.Checked = nodeChecked;
            foreach (SitecoreSyncTreeNode child in node.Nodes)
            {
                CheckChildNodes(child, nodeChecked);
            }
        }

        /// <summary>
        /// Rebuilds the diff pane for a node, honouring the Hide Same Fields checkbox.
        /// </summary>
        private void RefreshItemDifferences(SitecoreSyncTreeNode sitecoreTreeNode)
        {
            SitecoreDifferences.Items.Clear();

            var diffs = CreateFieldDiffList(sitecoreTreeNode, HideSameFields.Checked);


            foreach (var diffItem in diffs.Values)
            {
                SitecoreDifferences.AddDiffItem(diffItem);
            }
        }

        /// <summary>
        /// Builds a sorted table of diff rows. The project item fills the left values and the
        /// Sitecore item fills the right values. Both sides share a row whenever CreateDiffItem
        /// produces the same key, so a field present on both sides appears as one row. The key
        /// prefixes make header rows sort first, then properties, then shared fields, then fields
        /// grouped by language and version.
        /// </summary>
        private SortedDictionary<String, SitecoreDiffList.SitecoreDiffField> CreateFieldDiffList(SitecoreSyncTreeNode sitecoreTreeNode, bool hideSameFields)
        {
            const Int32 dataFieldIndent = 4;

            SortedDictionary<String, SitecoreDiffList.SitecoreDiffField> diffs = new SortedDictionary<string, SitecoreDiffList.SitecoreDiffField>();

            String fieldPrefixResult;

            // Create Header for Project item and populate with projectItem
            if (sitecoreTreeNode.LocalItem != null)
            {
                var src = sitecoreTreeNode.LocalItem;

                // The header row is keyed by template name, so when the two sides use different
                // templates, two header rows appear.
                var diffItem = CreateDiffItem(diffs, 0, src.TemplateName, "!1", Guid.Empty, null, null);

                diffItem.LeftValue = src.Path;

                foreach (var data in src.Properties)
                {
                    diffItem = CreateDiffItem(diffs, dataFieldIndent, data.Key, "!2", Guid.Empty, null, null);
                    // Values of 256 characters or more are cut to 256 characters plus the hash of
                    // the rest, so long values stay short in the list but still differ when their
                    // tails differ.
                    diffItem.LeftValue = data.Value.Length < FIELD_DIFF_COMPARE_LENGTH ? data.Value : data.Value.Substring(0, FIELD_DIFF_COMPARE_LENGTH) + data.Value.Substring(FIELD_DIFF_COMPARE_LENGTH).GetHashCode();
                }

                foreach (var field in src.Fields)
                {
                    fieldPrefixResult = CreateFieldPrefix(field);

                    // Fields are indented 3, between the category headers at 1 and 2 and the
                    // properties at 4. The prefix decides which group the field sorts into.
                    diffItem = CreateDiffItem(diffs, 3, field.Name, fieldPrefixResult, field.ID, field.Version, field.Language);
                    diffItem.LeftValue = field.Value.Length < FIELD_DIFF_COMPARE_LENGTH ? field.Value : field.Value.Substring(0, FIELD_DIFF_COMPARE_LENGTH) + field.Value.Substring(FIELD_DIFF_COMPARE_LENGTH).GetHashCode();
                }
            }

            // Create Header for Sitecore Item and populate with SitecoreItem
            if (sitecoreTreeNode.SitecoreItem != null)
            {
                var dst = sitecoreTreeNode.SitecoreItem;

                var diffItem = CreateDiffItem(diffs, 0, dst.TemplateName, "!1", Guid.Empty, null, null);

                diffItem.RightValue = dst.Path;

                foreach (var data in dst.Properties)
                {
                    diffItem = CreateDiffItem(diffs, dataFieldIndent, data.Key, "!2", Guid.Empty, null, null);
                    diffItem.RightValue = data.Value.Length < FIELD_DIFF_COMPARE_LENGTH ? data.Value : data.Value.Substring(0, FIELD_DIFF_COMPARE_LENGTH) + data.Value.Substring(FIELD_DIFF_COMPARE_LENGTH).GetHashCode();
                }

                foreach (var field in dst.Fields)
                {
                    fieldPrefixResult = CreateFieldPrefix(field);

                    diffItem = CreateDiffItem(diffs, 3, field.Name, fieldPrefixResult, field.ID, field.Version, field.Language);
                    diffItem.RightValue = field.Value.Length < FIELD_DIFF_COMPARE_LENGTH ? field.Value : field.Value.Substring(0, FIELD_DIFF_COMPARE_LENGTH) + field.Value.Substring(FIELD_DIFF_COMPARE_LENGTH).GetHashCode();
                }
            }

            // Filtering runs before category headers are added. The headers are created only for
            // the rows that remain.
            if (hideSameFields)
            {
                FilterSameFields(diffs);
            }

            CreateCategoryHeaders(diffs);

            return diffs;
        }

        /// <summary>
        /// Removes rows whose two sides are equal. Rows marked Special and header rows at indent 0
        /// are kept. A row present on only one side has null on the other, so it is kept.
        /// </summary>
        private void FilterSameFields(SortedDictionary<String, SitecoreDiffList.SitecoreDiffField> diffs)
        {
            List<String> toRemove = new List<string>();

            foreach (var diff in diffs)
            {
                if (!diff.Value.Special && diff.Value.Indent != 0 && diff.Value.LeftValue == diff.Value.RightValue)
                {
                    toRemove.Add(diff.Key);
                }
            }

            foreach (var key in toRemove)
            {
                diffs.Remove(key);
            }
        }

        /// <summary>
        /// Builds the sort prefix for a field. "!3" is used for shared fields, "!4" + language +
        /// "#" + zero-padded version for versioned fields, and "!4" + language + "#!" for
        /// unversioned fields. Padding to four digits sorts version 2 ("0002") before version 12
        /// ("0012").
        /// </summary>
        private String CreateFieldPrefix(Field field)
        {
            if (String.IsNullOrEmpty(field.Language) && field.Version == null)
            {
                return "!3";
            }
            else if (field.Version != null)
            {
                return String.Format("!4{0}#{1:D4}", field.Language, field.Version.Value);
            }
            else
            {
                return String.Format("!4{0}#!", field.Language);
            }
        }

        /// <summary>
        /// Adds category header rows. Their keys end the group prefix with "!", so they sort ahead
        /// of the rows they label.
        /// </summary>
        private void CreateCategoryHeaders(SortedDictionary<String, SitecoreDiffList.SitecoreDiffField> diffs)
        {
            // Any non-header row without a language or version, including the item property rows,
            // adds the "Shared" header.
            if (diffs.Values.Where(d => String.IsNullOrEmpty(d.Language) && d.Version == null && d.Indent != 0).Any())
            {
                var diffItem = CreateDiffItem(diffs, 1, "Shared", "!3!", Guid.Empty, null, null);

                diffItem.Special = true;
            }

            var languages = diffs.Values.Where(d => !String.IsNullOrEmpty(d.Language)).Select(d => d.Language).Distinct().ToList();

            foreach (var currentLanguage in languages)
            {
                var diffItem = CreateDiffItem(diffs, 1, String.Format("Language [{0}]", currentLanguage), "!4" + currentLanguage + "!", Guid.Empty, null, currentLanguage);

                diffItem.Special = true;

                // Each distinct version found among the ordinary rows of this language gets its
                // own header. A null version becomes "Unversioned".
                var versions = diffs.Values.Where(d => d.Language == currentLanguage && !d.Special).Select(d => d.Version).Distinct().ToList();

                foreach (var version in versions)
                {
                    if (version == null)
                    {
                        diffItem = CreateDiffItem(diffs, 2, "Unversioned", "!4" + currentLanguage + "#!!", Guid.Empty, version, currentLanguage);
                        diffItem.Special = true;
                    }
                    else
                    {
                        diffItem = CreateDiffItem(diffs, 2, "Version " + version.Value, "!4" + currentLanguage + "#" + version.Value.ToString("D4") + "!", Guid.Empty, version, currentLanguage);
                        diffItem.Special = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the row for a key, creating it if needed. Because an existing row is returned,
        /// the second side's value lands in the same row as the first side's.
        /// </summary>
        private SitecoreDiffList.SitecoreDiffField CreateDiffItem(SortedDictionary<String, SitecoreDiffList.SitecoreDiffField> diffs, Int32 indent, String label, String keyPrefix, Guid id, Int32? version, String language)
        {
            // The key joins prefix, label, ID, language and version, and null parts add nothing.
            // For example, a shared field "Title" gives "!3Title" followed by its GUID text, the
            // same on both sides.
            String key = keyPrefix + label + id + language + version;

            if (diffs.ContainsKey(key))
            {
                return diffs[key];
            }

            var diffItem = new SitecoreDiffList.SitecoreDiffField();
            diffItem.Indent = indent;
            diffItem.Label = label;
            diffItem.Language = language;
            diffItem.Version = version;
            diffItem.Id = id;

            diffs.Add(key, diffItem);

            return diffItem;
        }

        /// <summary>
        /// Saves the checkbox state only when it changed, then redraws the diff for the last
        /// selected node.
        /// </summary>
        private void HideSameFields_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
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
            catch (Exception ex)
            {
                Support.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(Resources.ExceptionCannotContinue, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Show/Hide SyncStatus

        /// <summary>
        /// Shows the toolbar and the Do Updates and Refresh buttons, and hides the progress
        /// controls.
        /// </summary>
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

        /// <summary>
        /// Shows the progress controls in place of the toolbar and the action buttons while work is
        /// running.
        /// </summary>
        private void ShowSyncStatus()
        {
            SyncToolbar.Visible = false;
            SyncActionSelector.Visible = false;
            Status.Visible = true;
            SyncProgress.Visible = true;
            DoUpdate.Visible = false;
            RefreshSync.Visible = false;
        }
        #endregion

        /// <summary>
        /// Disables the selection buttons and raises RefreshSyncItems. The handlers run
        /// synchronously, so the exceptions they throw are caught and reported here.
        /// </summary>
        private void RefreshSync_Click(object sender, EventArgs e)
        {
            SelectedToWeb.Enabled = false;
            SelectedFromWeb.Enabled = false;
            MergeSelected.Enabled = false;

            try
            {
                if (RefreshSyncItems != null)
                {
                    RefreshSyncItems(this, new EventArgs());
                }
            }
            catch (SitecoreSyncAbortedException ex)
            {
                Support.ShowMessage(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Support.WriteExceptionToOutputWindow(ex);
            }
            catch (SitecoreSyncException ex)
            {
                Support.ShowMessage(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Support.WriteExceptionToOutputWindow(ex);
            }
            catch (UnauthorizedAccessException)
            {
                Support.ShowInvalidSitecoreAccessGuid(_project);
            }
            catch (Exception ex)
            {
                Support.ShowMessage(String.Format("Error {0}({1}) refreshing sitecore items.\n{2}", ex.Message, ex.GetType().Name, ex.StackTrace), MessageBoxButtons.OK, MessageBoxIcon.Error);
                Support.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// A configuration change can alter which items are excluded, so the current results are
        /// cleared.
        /// </summary>
        private void GlobalPropetyHandler_ActiveConfigurationChanged(object sender, ActiveConfigurationChangedEventArgs e)
        {
            ClearSyncControls();
        }

        /// <summary>
        /// Marks nodes excluded for the given configuration, which arrives with a trailing '|'. The
        /// per-node overload sets Excluded on the children of each node it visits, so this call
        /// covers every node below the roots.
        /// </summary>
        private void UpdateExcludedStatus(String currentConfig)
        {
            foreach (var node in SyncItemTree.Nodes)
            {
                UpdateExcludedStatus(node as SitecoreSyncTreeNode, currentConfig);
            }
        }

        private void UpdateExcludedStatus(SitecoreSyncTreeNode parent, String currentConfig)
        {
            foreach (SitecoreSyncTreeNode child in parent.Nodes)
            {
                // Appending '|' makes each configuration name in ExcludeItemFrom end in a
                // separator. For example, "Debug|Release" becomes "Debug|Release|", which contains
                // "Release|", so the node is excluded under Release.
                if (child.SitecoreItemNode != null && (child.SitecoreItemNode.ExcludeItemFrom + "|").Contains(currentConfig))
                {
                    child.Excluded = true;
                }
                else
                {
                    child.Excluded = false;
                }

                UpdateExcludedStatus(child, currentConfig);
            }
        }

        /// <summary>
        /// Refills the action combo box and shows the node's current action. The guard flag keeps
        /// these changes from being applied to the checked nodes.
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

        /// <summary>
        /// Lists the actions that are valid for a node's status, always starting with NoAction.
        /// Merge is offered only for content differences. Same and Duplicate nodes get NoAction
        /// alone.
        /// </summary>
        private List<SitecoreSyncTreeNode.SyncActions> GetValidSyncActions(SitecoreSyncTreeNode node)
        {
            var result = new List<SitecoreSyncTreeNode.SyncActions>();

            result.Add(SitecoreSyncTreeNode.SyncActions.NoAction);

            switch (node.SyncStatus)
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

                case SitecoreSyncTreeNode.SyncStatuses.Same:
                    break;

                case SitecoreSyncTreeNode.SyncStatuses.Duplicate:
                    break;
            }

            return result;
        }

        #region Public events

        /// <summary>
        /// Raised by the Refresh button. The subscriber is expected to reload the items, and its
        /// exceptions are reported by RefreshSync_Click.
        /// </summary>
        public event RefreshSyncItemsEventHandler RefreshSyncItems;

        public delegate void RefreshSyncItemsEventHandler(object sender, EventArgs e);

        #endregion

        /// <summary>
        /// Tool window hosting this control. The timer casts it to SyncWithSitecoreToolWindow to
        /// check visibility, and it parents the field-deletion dialog.
        /// </summary>
        public Microsoft.VisualStudio.Shell.ToolWindowPane OwnerWindow { get; set; }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        private Button DoUpdate;

        private Label Status;

        private SplitContainer Splitter;

        private SitecoreDiffList SitecoreDifferences;

        private Label SitecoreItem;

        private Label ProjectItem;

        private Button RefreshSync;

        private ProgressBar SyncProgress;

        private TreeView SyncItemTree;

        /// <summary>
        /// Floats over the tree's right edge on the selected row. AfterSelect sets its position,
        /// and scrolling, resizing or losing focus hides it.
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
        /// Enabled only while the worker runs. Each tick copies the worker's progress to the UI and
        /// finishes or tears down the sync.
        /// </summary>
        private System.Windows.Forms.Timer SyncStatusTimer;

        private CheckBox HideSameFields;

        private Button MergeSelected;

        /// <summary>
        /// Creates the child controls, lays them out, and connects every event handler used above.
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
            this.MergeSelected = new Button();
            this.HideSameFields = new CheckBox();
            this.Highlight = new ComboBox();
            this.SelectedToWeb = new Button();
            this.SelectedFromWeb = new Button();
            this.ToolTips = new ToolTip(this.components);
            this.Cancel = new Button();
            this.SyncStatusTimer = new System.Windows.Forms.Timer(this.components);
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
            this.DoUpdate.Location = new Point(906, 316);
            this.DoUpdate.Name = "DoUpdate";
            this.DoUpdate.Size = new Size(75, 23);
            this.DoUpdate.TabIndex = 3;
            this.DoUpdate.Text = "Do Updates";
            this.DoUpdate.UseVisualStyleBackColor = true;
            this.DoUpdate.Click += new EventHandler(this.DoUpdate_Click);
            // 
            // Status
            // 
            this.Status.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.Status.AutoEllipsis = true;
            this.Status.Location = new Point(4, 7);
            this.Status.Name = "Status";
            this.Status.Size = new Size(831, 13);
            this.Status.TabIndex = 2;
            // 
            // Splitter
            // 
            this.Splitter.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.Splitter.BorderStyle = BorderStyle.FixedSingle;
            this.Splitter.Location = new Point(6, 30);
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
            this.Splitter.Size = new Size(975, 282);
            this.Splitter.SplitterDistance = 130;
            this.Splitter.TabIndex = 3;
            this.Splitter.Resize += new EventHandler(this.Splitter_Resize);
            this.Splitter.SplitterMoved += new SplitterEventHandler(this.Splitter_SplitterMoved);
            // 
            // SyncActionSelector
            // 
            this.SyncActionSelector.FormattingEnabled = true;
            this.SyncActionSelector.Location = new Point(652, 52);
            this.SyncActionSelector.Margin = new Padding(0);
            this.SyncActionSelector.Name = "SyncActionSelector";
            this.SyncActionSelector.Size = new Size(126, 21);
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
            this.SyncItemTree.Name = "SyncItemTree";
            this.SyncItemTree.ShowNodeToolTips = true;
            this.SyncItemTree.Size = new Size(950, 118);
            this.SyncItemTree.TabIndex = 0;
            this.SyncItemTree.MouseDoubleClick += new MouseEventHandler(this.SyncItemTree_MouseDoubleClick);
            this.SyncItemTree.ClientSizeChanged += new EventHandler(this.SyncItemTree_ClientSizeChanged);
            this.SyncItemTree.DrawNode += new DrawTreeNodeEventHandler(this.SyncItemTree_DrawNode);
            this.SyncItemTree.AfterSelect += new TreeViewEventHandler(this.SyncItemTree_AfterSelect);
            this.SyncItemTree.Leave += new EventHandler(this.SyncItemTree_Leave);
            this.SyncItemTree.MouseDown += new MouseEventHandler(this.SyncItemTree_MouseDown);
            this.SyncItemTree.KeyPress += new KeyPressEventHandler(this.SyncItemTree_KeyPress);
            // 
            // SitecoreItem
            // 
            this.SitecoreItem.Anchor = AnchorStyles.Top;
            this.SitecoreItem.AutoSize = true;
            this.SitecoreItem.Location = new Point(419, 0);
            this.SitecoreItem.Name = "SitecoreItem";
            this.SitecoreItem.Size = new Size(72, 13);
            this.SitecoreItem.TabIndex = 2;
            this.SitecoreItem.Text = "Sitecore Item:";
            // 
            // ProjectItem
            // 
            this.ProjectItem.AutoSize = true;
            this.ProjectItem.Location = new Point(3, 0);
            this.ProjectItem.Name = "ProjectItem";
            this.ProjectItem.Size = new Size(66, 13);
            this.ProjectItem.TabIndex = 1;
            this.ProjectItem.Text = "Project Item:";
            // 
            // SitecoreDifferences
            // 
            this.SitecoreDifferences.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.SitecoreDifferences.BorderStyle = BorderStyle.None;
            this.SitecoreDifferences.DrawMode = DrawMode.OwnerDrawFixed;
            this.SitecoreDifferences.FormattingEnabled = true;
            this.SitecoreDifferences.IntegralHeight = false;
            this.SitecoreDifferences.ItemHeight = 15;
            this.SitecoreDifferences.Location = new Point(0, 15);
            this.SitecoreDifferences.Margin = new Padding(0);
            this.SitecoreDifferences.Name = "SitecoreDifferences";
            this.SitecoreDifferences.ShowMergeControls = false;
            this.SitecoreDifferences.Size = new Size(973, 133);
            this.SitecoreDifferences.TabIndex = 0;
            // 
            // RefreshSync
            // 
            this.RefreshSync.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.RefreshSync.Location = new Point(825, 316);
            this.RefreshSync.Name = "RefreshSync";
            this.RefreshSync.Size = new Size(75, 23);
            this.RefreshSync.TabIndex = 2;
            this.RefreshSync.Text = "Refresh";
            this.RefreshSync.UseVisualStyleBackColor = true;
            this.RefreshSync.Click += new EventHandler(this.RefreshSync_Click);
            // 
            // SyncProgress
            // 
            this.SyncProgress.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.SyncProgress.Location = new Point(841, 4);
            this.SyncProgress.Name = "SyncProgress";
            this.SyncProgress.Size = new Size(140, 21);
            this.SyncProgress.TabIndex = 6;
            this.SyncProgress.Visible = false;
            // 
            // ItemCounts
            // 
            this.ItemCounts.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ItemCounts.AutoEllipsis = true;
            this.ItemCounts.Location = new Point(3, 321);
            this.ItemCounts.Name = "ItemCounts";
            this.ItemCounts.Size = new Size(816, 18);
            this.ItemCounts.TabIndex = 7;
            this.ItemCounts.Text = "Status:";
            // 
            // SyncToolbar
            // 
            this.SyncToolbar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.SyncToolbar.Controls.Add(this.MergeSelected);
            this.SyncToolbar.Controls.Add(this.HideSameFields);
            this.SyncToolbar.Controls.Add(this.Highlight);
            this.SyncToolbar.Controls.Add(this.SelectedToWeb);
            this.SyncToolbar.Controls.Add(this.SelectedFromWeb);
            this.SyncToolbar.Location = new Point(6, 0);
            this.SyncToolbar.Name = "SyncToolbar";
            this.SyncToolbar.Size = new Size(974, 28);
            this.SyncToolbar.TabIndex = 8;
            // 
            // MergeSelected
            // 
            this.MergeSelected.Enabled = false;
            this.MergeSelected.Location = new Point(149, 2);
            this.MergeSelected.Name = "MergeSelected";
            this.MergeSelected.Size = new Size(68, 24);
            this.MergeSelected.TabIndex = 12;
            this.ToolTips.SetToolTip(this.MergeSelected, "Merge fields during update");
            this.MergeSelected.UseVisualStyleBackColor = true;
            this.MergeSelected.Click += new EventHandler(this.MergeSelected_Click);
            // 
            // HideSameFields
            // 
            this.HideSameFields.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.HideSameFields.AutoSize = true;
            this.HideSameFields.Location = new Point(815, 6);
            this.HideSameFields.Name = "HideSameFields";
            this.HideSameFields.Size = new Size(156, 17);
            this.HideSameFields.TabIndex = 11;
            this.HideSameFields.Text = "Hide fields with no changes";
            this.HideSameFields.UseVisualStyleBackColor = true;
            this.HideSameFields.CheckedChanged += new EventHandler(this.HideSameFields_CheckedChanged);
            // 
            // Highlight
            // 
            this.Highlight.FormattingEnabled = true;
            this.Highlight.Items.AddRange(new object[] {
                "Show All",
                "Show Action Items",
                "Show New Sitecore Items",
                "Show New Project Items",
                "Show Changed Items"});
            this.Highlight.Location = new Point(223, 4);
            this.Highlight.Name = "Highlight";
            this.Highlight.Size = new Size(165, 21);
            this.Highlight.TabIndex = 10;
            this.Highlight.Text = "-- None --";
            this.Highlight.SelectedIndexChanged += new EventHandler(this.Highlight_SelectedIndexChanged);
            // 
            // SelectedToWeb
            // 
            this.SelectedToWeb.Enabled = false;
            this.SelectedToWeb.Location = new Point(75, 2);
            this.SelectedToWeb.Name = "SelectedToWeb";
            this.SelectedToWeb.Size = new Size(68, 24);
            this.SelectedToWeb.TabIndex = 1;
            this.ToolTips.SetToolTip(this.SelectedToWeb, "Make selected Sitecore items match project");
            this.SelectedToWeb.UseVisualStyleBackColor = true;
            this.SelectedToWeb.Click += new EventHandler(this.SelectedToWeb_Click);
            // 
            // SelectedFromWeb
            // 
            this.SelectedFromWeb.Enabled = false;
            this.SelectedFromWeb.Location = new Point(1, 2);
            this.SelectedFromWeb.Name = "SelectedFromWeb";
            this.SelectedFromWeb.Size = new Size(68, 24);
            this.SelectedFromWeb.TabIndex = 0;
            this.ToolTips.SetToolTip(this.SelectedFromWeb, "Make selected project items match Sitecore");
            this.SelectedFromWeb.UseVisualStyleBackColor = true;
            this.SelectedFromWeb.Click += new EventHandler(this.SelectedFromWeb_Click);
            // 
            // Cancel
            // 
            this.Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.Cancel.Location = new Point(905, 316);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new Size(75, 23);
            this.Cancel.TabIndex = 9;
            this.Cancel.Text = "Cancel";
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
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.SyncToolbar);
            this.Controls.Add(this.ItemCounts);
            this.Controls.Add(this.SyncProgress);
            this.Controls.Add(this.RefreshSync);
            this.Controls.Add(this.Splitter);
            this.Controls.Add(this.Status);
            this.Controls.Add(this.DoUpdate);
            this.Name = "SyncWithSitecore";
            this.Size = new Size(985, 344);
            this.Load += new EventHandler(this.SyncWithSitecore_Load);
            this.Splitter.Panel1.ResumeLayout(false);
            this.Splitter.Panel2.ResumeLayout(false);
            this.Splitter.Panel2.PerformLayout();
            this.Splitter.ResumeLayout(false);
            this.SyncToolbar.ResumeLayout(false);
            this.SyncToolbar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
