/*
 * Fetches the selected Sitecore items from the connector service into the project tree on a
 * background thread while this dialog shows progress. Load sizes the bar and starts
 * GetItemsWorker, which works in breadth-first rounds: GetItem adds or refreshes one node and
 * returns the children to fetch in the next round. The worker and the UI share plain fields
 * (counts, current path, exception, completion flag). A 200 ms timer reads these fields, updates
 * the bar, reports any error and closes the form once work is complete. Project tree changes and
 * the duplicate prompt go to the UI thread through Support.DispatchToUIThread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio.Project;

namespace SollaRo.SitecoreProject.VSIP.Dialogs {
    public partial class GetItemStatus : Form {
        private IList<GetSitecoreItems.CheckedSitecoreItem> _selectedItems;
        private SitecoreProjectNode _project;
        private String _sitecoreAccessGuid;
        private String _currentItemPath;
        /// <summary>
        /// Written by the worker and read by the timer. _totalItems also grows as missing parents
        /// and children are discovered.
        /// </summary>
        private int _itemsRetrieved;
        private int _totalItems;
        private bool _canceled;
        private Thread _workerThread;
        private Exception _ex;
        /// <summary>
        /// Set by the worker when it ends, and by the timer after an error; the next tick closes
        /// the form.
        /// </summary>
        private bool _complete;
        /// <summary>
        /// The last answer to the duplicate prompt, reused for later folders once the user turns
        /// the prompt off.
        /// </summary>
        private System.Windows.Forms.DialogResult _duplicateResult;
        private bool _duplicateMessageDisplay = true;
        public GetItemStatus(IList<GetSitecoreItems.CheckedSitecoreItem> selectedItems, SitecoreProjectNode project, string sitecoreAccessGuid) {
            this.InitializeComponent();
            this._selectedItems = selectedItems;
            this._project = project;
            this._sitecoreAccessGuid = sitecoreAccessGuid;
        }

        private void GetItemStatus_Load(object sender, EventArgs e) {
            InitProgressBar();
            StartWorkerThread();
        }

        private void RefreshTimer_Tick(object sender, EventArgs e) {
            // Read once so Maximum and Value use the same count. Maximum is raised to at least
            // that count because ProgressBar rejects a Value above Maximum, e.g. a total of 3 with
            // 4 retrieved gives Maximum 4.
            int itemsRetrieved = this._itemsRetrieved;
            this.GetItemProgress.Maximum = Math.Max(this._totalItems, itemsRetrieved);
            this.GetItemProgress.Value = itemsRetrieved;
            this.CurrentItemPath.Text = this._currentItemPath;

            if (this._ex != null) {
                if (this._ex is System.ServiceModel.FaultException) {
                    Support.ClearConnectorVersionCache();
                }
                // An AbortConnectionException ends the dialog without logging or a message.
                if (!(this._ex is AbortConnectionException)) {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(this._ex);
                    // Stopped before the message box so ticks that run while it is open don't
                    // report the error again.
                    this.RefreshTimer.Enabled = false;
                    if (this._ex.Message.Contains("Duplicate item")) {
                        Support.ShowErrorMessage(Resources.ERROR_DuplicateItem, MessageBoxButtons.OK, ErrorID.DuplicateItemCheck);
                    } else {
                        Support.ShowMessage(string.Format(Resources.ExceptionCommunicatingWithService, this._ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                    }
                }
                this._complete = true;
            }

            if (this._complete) {
                // Gives the worker up to a second, then closes whether or not it has finished.
                this._workerThread.Join(1000);
                this.Close();
            }
        }

        private void Cancel_Click(object sender, EventArgs e) {
            // The worker sees the flag only between items, so a service call in progress can
            // outlast the 5 s wait; the form closes regardless.
            this._canceled = true;
            this._workerThread.Join(5000);
            this.Close();
        }

        private void StartWorkerThread() {
            this._workerThread = new Thread(GetItemsWorker);
            this._workerThread.Start();
        }

        private void InitProgressBar() {
            this._totalItems = this._selectedItems.Count;
            this.GetItemProgress.Minimum = 0;
            this.GetItemProgress.Maximum = this._totalItems;
            this.GetItemProgress.Value = 0;
            this._itemsRetrieved = 0;
        }

        /// <summary>
        /// Each pass hands its items to GetItem and collects the returned children for the next
        /// pass, stopping when a pass yields none. Cancel breaks the current pass; the next pass
        /// breaks on its first item and collects nothing, so the loop ends. Any exception stops all
        /// work and is stored for the timer, and _complete is set either way.
        /// </summary>
        private void GetItemsWorker() {
            try {
                IDictionary<string, SitecoreItemNode> createdNodes = new Dictionary<string, SitecoreItemNode>();
                var nextRoundOfRecursion = new List<GetSitecoreItems.CheckedSitecoreItem>();
                IEnumerable<GetSitecoreItems.CheckedSitecoreItem> recursionItems = this._selectedItems;
                while (recursionItems.Any()) { //When this is complete, then we either have complete the recursion of the selected items or someone canceled
                    foreach (var item in recursionItems) {
                        if (this._canceled) {
                            break;
                        }

                        var additionalRecursiveItems = GetItem(item, createdNodes);

                        if (additionalRecursiveItems != null) {
                            nextRoundOfRecursion.AddRange(additionalRecursiveItems);
                        }
                    }
                    recursionItems = nextRoundOfRecursion;
                    nextRoundOfRecursion = new List<GetSitecoreItems.CheckedSitecoreItem>();
                }
            }
            catch (Exception ex) {
                this._ex = ex;
            }
            this._complete = true;
        }
        /// <summary>
        /// Adds or refreshes one item's node and returns the items to fetch next: its children when
        /// GetAllChildren is set, plus any returned while creating missing parents. Each call that
        /// doesn't throw adds one to _itemsRetrieved, even when the item isn't found.
        /// </summary>
        private IEnumerable<GetSitecoreItems.CheckedSitecoreItem> GetItem(GetSitecoreItems.CheckedSitecoreItem item, IDictionary<string, SitecoreItemNode> createdNodes) {
            List<GetSitecoreItems.CheckedSitecoreItem> additionalRecursiveItems = new List<GetSitecoreItems.CheckedSitecoreItem>();

            _currentItemPath = item.SitecorePath;
            // The parent path is everything before the last slash, e.g. /sitecore/content/Home
            // gives /sitecore/content.
            String parentPath = item.SitecorePath.Remove(item.SitecorePath.LastIndexOf("/"));

            HierarchyNode parentProjectNode;
            // A parent that isn't an item node means the parent chain may be absent from the
            // project. Unless the parent is /sitecore, the cached node is looked up. If none is
            // found, GetItem runs first on an entry for the parent, which climbs further the same
            // way, and the lookup is repeated.
            if (item.ParentProjectNode != null && !(item.ParentProjectNode is SitecoreItemNode)) {
                //This case is only true for the first item being rehydrated
                if (parentPath != "/sitecore") {
                    HierarchyNode actualParentProjectNode = _project.Cache.NodeCache.FastFindChild(parentPath);
                    if (actualParentProjectNode == null) {
                        var parentItem = new GetSitecoreItems.CheckedSitecoreItem {
                            SitecorePath = parentPath,
                            ParentProjectNode = item.ParentProjectNode,
                            GetAllChildren = false,
                        };
                        
                        // The parent counts as extra work so the bar's total covers it.
                        this._totalItems++;
                        var additionalParentItems = GetItem(parentItem, createdNodes);

                        additionalRecursiveItems.AddRange(additionalParentItems);
                        actualParentProjectNode = _project.Cache.NodeCache.FastFindChild(parentPath);
                    }
                    item.ParentProjectNode = actualParentProjectNode;
                    parentProjectNode = actualParentProjectNode;
                }
            }

            // Queued children already carry their ChildItem. Other items are resolved by listing
            // the parent's children and matching the name exactly, case included.
            if (item.ChildItem == null) {
                var get = Support.GetTdsServiceSoapClient(_project, true);

                var children = get.GetChildren(_project.SitecoreDatabase, _sitecoreAccessGuid, parentPath);
                var itemName = item.SitecorePath.Substring(item.SitecorePath.LastIndexOf("/") + 1);
                var matchedItem = children.FirstOrDefault(x => x.Name == itemName);
                item.ChildItem = matchedItem;
            }
            // Not found on the server: counted as done and skipped without creating a node.
            if (item.ChildItem == null) {
                this._itemsRetrieved++;
                return additionalRecursiveItems;
            }
            if (!Support.CheckName(item.ChildItem.Name, _currentItemPath)) {
                // Propagates to the worker, which stops and records it for the timer to report.
                throw new NameException(string.Format(Resources.WarningIllegalCharacters, _currentItemPath));
            }

            // With no parent node, the parent must have been created earlier in this run; a
            // missing key propagates to the worker.
            if (item.ParentProjectNode == null) {
                try {
                    parentProjectNode = createdNodes[parentPath];
                } catch (Exception ex) {
                    throw ex;
                }
            } else {
                parentProjectNode = item.ParentProjectNode;
            }

            SitecoreItemNode newNode = Support.FindChildByCaption(parentProjectNode, item.ChildItem.Name) as SitecoreItemNode;
            // A node that exists but isn't a project member is removed and recreated below; a
            // member node is kept and only refreshed.
            if (newNode != null && newNode.IsNonMemberItem) {
                var nonMemberNode = newNode;
                Support.DispatchToUIThread(() => {
                    nonMemberNode.Remove(false);
                });
                newNode = null;
            } else if (newNode != null) {
                createdNodes.Add(item.SitecorePath, newNode);
            }

            if (newNode == null) {
                //If the user is trying to get a tree item, it is possible that the item was already added to the cache
                SitecoreItemNode itemNode = _project.Cache.SitecoreCache.GetItemNode(item.ChildItem.ID);
                if (itemNode != null) {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningGetItemWithIdAlreadyExists, itemNode.SitecorePath, item.SitecorePath);
                    Support.DispatchToUIThread(() => {
                        //Remove the node from its current location
                        itemNode.Remove(true);
                    });
                }

                //Get a path to the item
                string sitecoreItemPath = Support.BuildProjectPath(parentProjectNode, item.ChildItem.Name);
                try {
                    // Run only for its PathTooLongException, which is rethrown as a PathException
                    // naming the project path.
                    Path.GetDirectoryName(Path.Combine(_project.ProjectFolder, sitecoreItemPath));
                }
                catch (PathTooLongException e) {
                    throw new PathException(string.Format(Resources.ExceptionPathToLong, sitecoreItemPath), e);
                }
                Support.DispatchToUIThread(() => {
                    newNode = _project.CreateSitecoreItemNode(sitecoreItemPath, item.ChildItem.Icon, parentProjectNode);
                });
                createdNodes.Add(item.SitecorePath, newNode);

                // Items created under another item copy its child sync setting, deployment option
                // and exclusions.
                if (parentProjectNode != _project) {
                    SitecoreItemNode parentItemNode = parentProjectNode as SitecoreItemNode;

                    if (parentItemNode.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized) {
                        newNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
                    }

                    if (parentItemNode.ItemDeployment == ItemDeploymentOptions.NeverDeploy) {
                        //The default deployment option of this parentNode should not be inherited
                        newNode.ItemDeployment = ItemDeploymentOptions.DeployOnce;
                    } else {
                        //set the child node's default deployment option to the parent nodes
                        newNode.ItemDeployment = parentItemNode.ItemDeployment;
                    }
                    newNode.ExcludeItemFrom = parentItemNode.ExcludeItemFrom;
                } else {
                    //Since this is a top level node, it should not automatically deploy
                    newNode.ItemDeployment = ItemDeploymentOptions.NeverDeploy;
                }

                // Requesting all children turns sync on, whatever the parent's setting.
                if (item.GetAllChildren) {
                    newNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
                }
            } else {
                newNode.RefreshSitecoreInfo();
            }

            // Children are listed on the worker thread; the duplicate check, prompt and queuing
            // run on the UI thread.
            if (item.GetAllChildren) {
                var get = Support.GetTdsServiceSoapClient(_project, true); 
                var children = get.GetChildren(_project.SitecoreDatabase, _sitecoreAccessGuid, item.SitecorePath);
                Support.DispatchToUIThread(() => {
                    if (GetDuplicateItems(children, item.SitecorePath).Any()) {
                        // The prompt shows while its checkbox stays on; once off, the last answer
                        // is reused. No skips every child of this folder, so none are queued or
                        // counted. Yes drops every child whose name clashes.
                        if (_duplicateMessageDisplay) {
                            bool showMessage = true;
                            DialogResult result = Support.ShowWarningMessage(string.Format(Resources.WarningDuplicatesFoundGetItem, item.SitecorePath), MessageBoxButtons.YesNo, Resources.WarningContinueToShowCheck, ref showMessage, ErrorID.DuplicateItemWarning);
                            this._duplicateResult = result;
                            this._duplicateMessageDisplay = showMessage;
                        }

                        if (this._duplicateResult == DialogResult.No) {
                            return; //exit this block of code immediately
                        }

                        children = this.FilterDuplicateItems(children, item.SitecorePath);
                    }

                    foreach (var child in children) {
                        // Children carry their ChildItem and the new node as parent, so the next
                        // round needs no lookup, and keep GetAllChildren so the walk continues
                        // down the tree.
                        additionalRecursiveItems.Add(new GetSitecoreItems.CheckedSitecoreItem { SitecorePath = item.SitecorePath + "/" + child.Name, ParentProjectNode = newNode, ChildItem = child, GetAllChildren = true });
                    }
                    this._totalItems += children.Count();
                });
            }
            
            this._itemsRetrieved++;

            return additionalRecursiveItems;
        }

        /// <summary>
        /// Names are compared without case through lowercased keys. Each repeat is logged with the
        /// first ID and its own, and at the end every copy of a repeated name is removed, the first
        /// one included. E.g. Home, home, About leaves only About.
        /// </summary>
        private SitecoreConnector.ChildItem[] FilterDuplicateItems(SitecoreConnector.ChildItem[] children, string currentFolder) {
            var existingItems = new Dictionary<string, string>();
            var allFilteredItems = new List<SitecoreConnector.ChildItem>();
            var duplicates = new HashSet<string>();
            foreach (var childItem in children) {
                if (existingItems.ContainsKey(childItem.Name.ToLower())) {
                    string ids = $"{existingItems[childItem.Name.ToLower()]}, {childItem.ID}";
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningDuplicateItemFoundDuringGet, childItem.Name, currentFolder, ids);
                    duplicates.Add(childItem.Name.ToLower());
                    continue; //Skip this item
                } else {
                    existingItems.Add(childItem.Name.ToLower(), childItem.ID.ToString());
                    allFilteredItems.Add(childItem);
                }
            }

            var filteredItems = allFilteredItems.Where(fi => !duplicates.Contains(fi.Name.ToLower()));
            
            return filteredItems.ToArray();
        }
        
        /// <summary>
        /// Performs the same scan as FilterDuplicateItems, writing the same log lines, but returns
        /// only the set of lowercased names that occur more than once; an empty set means no
        /// clashes.
        /// </summary>
        private IEnumerable<string> GetDuplicateItems(SitecoreConnector.ChildItem[] children, string currentFolder) {
            var existingItems = new Dictionary<string, string>();            
            var duplicates = new HashSet<string>();
            foreach (var childItem in children) {
                if (existingItems.ContainsKey(childItem.Name.ToLower())) {
                    string ids = $"{existingItems[childItem.Name.ToLower()]}, {childItem.ID}";
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningDuplicateItemFoundDuringGet, childItem.Name, currentFolder, ids);
                    duplicates.Add(childItem.Name.ToLower());
                    continue; //Skip this item
                } else {
                    existingItems.Add(childItem.Name.ToLower(), childItem.ID.ToString());
                }
            }            
            return duplicates;
        }
    }
}
