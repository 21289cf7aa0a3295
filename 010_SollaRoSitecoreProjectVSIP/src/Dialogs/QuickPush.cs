/*
 * Shows a progress dialog that pushes Sitecore item files from one or more projects to a Sitecore
 * server, one project at a time. On load it takes the first project from the queue, collects its
 * items (the selected item and its descendants, or the whole project), and orders them for
 * deployment on the UI thread. The pushing then runs on a thread pool thread that checks the
 * parent item exists, pushes each item's file, and marshals progress updates back to the UI
 * thread. When a project finishes, the worker asks the UI thread to start the next queued project
 * or close the dialog. Cancel, disposal and failures all set a shared abort flag that stops the
 * loop and closes the dialog.
 */
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.Caching;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio.Project;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    public partial class QuickPush : Form
    {
        /// <summary>
        /// When null, every item in each project is pushed; otherwise the same selected node and
        /// its subtree are used for every queued project.
        /// </summary>
        private SitecoreItemNode _selectedItem = null;
        /// <summary>
        /// Written by GetItemsToPush on the UI thread and read by the worker, which checks that
        /// this item exists on the server before pushing anything.
        /// </summary>
        private Guid _parentId;
        /// <summary>
        /// Filled once in the constructor; QuickPushNextProject dequeues one project each time the
        /// previous push ends.
        /// </summary>
        private Queue<SitecoreProjectNode> _projectsToPush = new Queue<SitecoreProjectNode>();

        /// <summary>
        /// Wraps a project item node as an IDeployItem built only from the local file: there is
        /// never a server-side item, and the status is always MissingInSitecore.
        /// </summary>
        private class QuickPushDeployItem : IDeployItem
        {
            private SitecoreItemNode _itemNode;

            public string SitecorePath
            {
                get;
                private set;
            }

            /// <summary>
            /// Read by the push loop, which skips the upload when it is true.
            /// </summary>
            public bool QuickCheckCrcMatch
            {
                get;
                set;
            }

            public IItem SafeItem
            {
                get
                {
                    return LocalItem;
                }
            }

            public IItem LocalItem
            {
                get;
                private set;
            }

            public IItem SitecoreItem
            {
                get
                {
                    return null;
                }
            }

            /// <summary>
            /// Created as a List in the constructor; GetItemsToPush casts it back to IList to add
            /// child items, which builds the tree the deploy manager orders.
            /// </summary>
            public IEnumerable<IDeployItem> Children
            {
                get;
                private set;
            }

            public SitecoreSyncTreeNode.SyncStatuses SyncStatus
            {
                get
                {
                    return SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore;
                }
            }

            public string Text
            {
                get
                {
                    return _itemNode.Caption;
                }
            }

            public string ItemFilePath
            {
                get
                {
                    return _itemNode.ItemFilePath;
                }
            }

            /// <summary>
            /// Children must be assigned before parsing so GetItemsToPush can fill it straight
            /// after construction.
            /// </summary>
            public QuickPushDeployItem(SitecoreItemNode itemNode)
            {
                _itemNode = itemNode;
                Children = new List<IDeployItem>();
                ParseItemNode(itemNode);
            }

            /// <summary>
            /// The file path is the project folder joined with the item's include path. If the file
            /// does not exist, LocalItem and SitecorePath stay null.
            /// </summary>
            private void ParseItemNode(SitecoreItemNode itemNode)
            {
                var filePath = Path.Combine(itemNode.ProjectMgr.ProjectFolder, itemNode.ItemNode.Item.EvaluatedInclude);
                if (File.Exists(filePath))
                {
                    string contents = File.ReadAllText(filePath);
                    LocalItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(contents);
                    LocalItem.RemoveLargeData();

                    SitecorePath = LocalItem.Path;
                }
            }

            /// <summary>
            /// Cast to SitecoreProjectNode; it throws if the node's project manager is of another
            /// type.
            /// </summary>
            public SitecoreProjectNode Project
            {
                get
                {
                    return (SitecoreProjectNode)_itemNode.ProjectMgr;
                }
            }

            public SitecoreItemNode SitecoreItemNode
            {
                get
                {
                    return _itemNode;
                }
            }
        }

        /// <summary>
        /// Hooks Disposed so that closing or disposing the form stops a running worker at the next
        /// item.
        /// </summary>
        public QuickPush(IEnumerable<SitecoreProjectNode> projects, SitecoreItemNode selectedItem = null)
        {
            _projectsToPush.Clear();
            foreach (var project in projects)
            {
                _projectsToPush.Enqueue(project);
            }
            _selectedItem = selectedItem;

            Disposed += QuickPush_Disposed;

            InitializeComponent();
        }

        /// <summary>
        /// In lightning sync mode, it swaps the message and shows the icon 5 pixels right of the
        /// auto-sized message label. It then starts the first project.
        /// </summary>
        private void QuickPush_Load(object sender, EventArgs e)
        {
            Support.ResetNugetPackageMessages();
            if(UserSettings.Default.LightningSyncMode)
            {
                QuickPushMessage.Text = Resources.QuickPushLightningMessage;
                LightningModeIcon.Image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.LightningOn.png"));
                LightningModeIcon.Visible = true;
                LightningModeIcon.Left = QuickPushMessage.Right + 5;
            }

            QuickPushNextProject();
        }

        /// <summary>
        /// Returns false only when the queue is empty; the worker's final UI callback then closes
        /// the dialog. PushItems returns once the worker is queued, so true means a push has
        /// started, not finished.
        /// </summary>
        private bool QuickPushNextProject()
        {
            if(_projectsToPush.Count == 0)
            {
                return false;
            }

            var project = _projectsToPush.Dequeue();
            Text = string.Format(Resources.QuickPushTitleText, project.Caption);
            var itemsToPush = GetItemsToPush(project);
            PushItems(project, itemsToPush);
            return true;
        }

        /// <summary>
        /// Returns a flat, depth-first list of items to push and sets _parentId. For a selected
        /// item, that item comes first, followed by its descendants. If its parent is the project
        /// root, the fixed GUID is used; otherwise the parent's cache entry supplies the ID. If no
        /// cache entry is found, _parentId keeps its earlier value, which is Guid.Empty on the
        /// first call.
        /// </summary>
        private List<QuickPushDeployItem> GetItemsToPush(SitecoreProjectNode project)
        {
            List<QuickPushDeployItem> itemsToPush = new List<QuickPushDeployItem>();
            if (_selectedItem != null)
            {
                QuickPushDeployItem selectedDeployItem = new QuickPushDeployItem(_selectedItem);
                itemsToPush.Add(selectedDeployItem);
                GetItemsToPush(_selectedItem, itemsToPush, (IList<IDeployItem>)selectedDeployItem.Children);

                if (_selectedItem.Parent is SitecoreProjectNode)
                {
                    _parentId = new Guid("11111111-1111-1111-1111-111111111111");
                }
                else
                {
                    var cacheEntry = project.Cache.SitecoreCache.GetCacheEntry((SitecoreItemNode)_selectedItem.Parent);
                    if (cacheEntry != null)
                    {
                        _parentId = cacheEntry.Id;
                    }
                }
            }
            else
            {
                GetItemsToPush(project, itemsToPush, new List<IDeployItem>());
                _parentId = new Guid("11111111-1111-1111-1111-111111111111");
            }

            return itemsToPush;
        }

        /// <summary>
        /// Walks the children in order and adds each SitecoreItemNode to both the flat list and its
        /// parent's Children. Any other node type is skipped along with its whole subtree. Example:
        /// a root with A (child B) and C gives itemsToPush [A, B, C], siblings [A, C] and
        /// A.Children [B].
        /// </summary>
        private void GetItemsToPush(HierarchyNode currentItem, List<QuickPushDeployItem> itemsToPush, IList<IDeployItem> siblings)
        {
            for (var child = currentItem.FirstChild; child != null; child = child.NextSibling)
            {
                var childItem = child as SitecoreItemNode;
                if (childItem != null)
                {
                    var deployChildItem = new QuickPushDeployItem(child as SitecoreItemNode);
                    itemsToPush.Add(deployChildItem);
                    siblings.Add(deployChildItem);
                    GetItemsToPush(child, itemsToPush, (IList<IDeployItem>)deployChildItem.Children);
                }
            }
        }

        /// <summary>
        /// Shared flag set by Cancel, Dispose and failures. The worker reads it before each item,
        /// and the final UI callback reads it to choose between closing and moving to the next
        /// project.
        /// </summary>
        private bool _abortQuickPush = false;
        private void QuickPush_Disposed(object sender, EventArgs e)
        {
            _abortQuickPush = true;
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            _abortQuickPush = true;
        }

        /// <summary>
        /// Runs in two phases. On the UI thread it builds itemsToPushInOrder from the tree, and any
        /// exception there reports the error and closes. Then a thread pool work item pushes the
        /// ordered list and hands control back to the UI thread.
        /// </summary>
        private void PushItems(SitecoreProjectNode project, List<QuickPushDeployItem> itemsToPush)
        {
            var itemsToPushInOrder = new List<IDeployItem>();
            try
            {
                // One progress step per item; the worker sets Value to the count of items handled
                // so far.
                this.CurrentProgress.Maximum = itemsToPush.Count();
                if (itemsToPush.Any())
                {
                    this.CurrentItem.Text = itemsToPush.First().SitecorePath;
                }
                // Keyed by item ID. Duplicate IDs, or an item with a null LocalItem, throw here
                // and are handled by the catch below.
                var items = itemsToPush.ToDictionary(i => i.LocalItem.ID, i => (IDeployItem)i);
                var deployStack = new Stack<SitecoreDeployManager.DeployListStackEntry>();

                // Repeats until the dictionary is empty, starting each pass from the first
                // remaining entry, so AddToDeployList must take entries out of items for the loop
                // to end.
                while (items.Count != 0)
                {
                    SitecoreDeployManager.PushStack(deployStack, items.Values.First(), SitecoreDeployManager.DeployListStackEntryType.Top);
                    SitecoreDeployManager.AddToDeployList(itemsToPushInOrder, items, items.Values.First(), deployStack);
                    deployStack.Pop();
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(string.Format(Resources.ErrorQuickPushFailed, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Setting abort before Close keeps any other code from starting the next project.
                _abortQuickPush = true;
                Close();
                return;
            }

            // Everything below runs off the UI thread. UI controls are only touched through
            // DispatchToUIThread.
            ThreadPool.QueueUserWorkItem(
                delegate(object ctx)
                {
                    bool foundErrors = false;
                    try
                    {
                        var loader = Support.GetTdsServiceSoapClient(project, true);
                        var database = project.SitecoreDatabase;
                        var key = project.SitecoreAccessGuid;
                        Int32 itemPushCount = 0;

                        // Make sure parent exists
                        bool parentNotFound = false;
                        // Checked once per project before any upload, so a missing parent stops
                        // the whole project with nothing pushed.
                        Support.CallServiceWrapper(loader, project,
                            delegate (string svrkey)
                            {
                                if (!loader.ItemExists(database, key, _parentId.ToString()))
                                {
                                    parentNotFound = true;
                                }
                            });

                        if (parentNotFound)
                        {
                            // The return still runs the finally block, which sees the abort flag
                            // and closes the dialog.
                            _abortQuickPush = true;
                            Support.DispatchToUIThread(
                                delegate()
                                {
                                    Close();
                                    Support.ShowErrorMessage(Resources.QuickPushMissingParent, MessageBoxButtons.OK, -1);
                                });

                            return;
                        }

                        // If we're pushing in lightning mode, check preeecalculate the crc and check the CRC status
                        if (UserSettings.Default.LightningSyncMode)
                        {
                            // Computes CRCs for the ordered items and compares them with the
                            // server. QuickCheckCrcMatch is only read later, so unchanged items
                            // can be skipped.
                            var deployCheckList = new Dictionary<string, SitecoreDeployManager.QuickCheckListItem>();
                            SitecoreDeployManager.BuildQuickSyncCrc(itemsToPushInOrder, deployCheckList, false);
                            SitecoreDeployManager.CheckSyncStatus(new SitecoreProjectNode[] { project }, deployCheckList, loader);
                        }

                        // Throttles UI updates: the label and progress bar change only when over
                        // 100 ms have passed since the last update. For example, items handled 30
                        // ms apart update the display about every fourth item.
                        var lastStatusUpdate = DateTime.MinValue;
                        // The cast holds because the ordered list was built only from
                        // QuickPushDeployItem instances.
                        foreach (QuickPushDeployItem item in itemsToPushInOrder)
                        {
                            // Checked between items, so a cancel takes effect after the current
                            // item. The return still runs the finally block, which closes the
                            // dialog.
                            if (_abortQuickPush)
                            {
                                return;
                            }

                            try
                            {
                                string sitecorePath = null;
                                string itemFilePath = null;
                                var updateStatus = false;
                                Support.DispatchToUIThread(delegate()
                                {
                                    sitecorePath = item.SitecorePath;
                                    itemFilePath = item.ItemFilePath;
                                    if(DateTime.Now.Subtract(lastStatusUpdate).TotalMilliseconds > 100)
                                    {
                                        this.CurrentItem.Text = sitecorePath;
                                        updateStatus = true;
                                    }
                                });

                                // Don't push if we have a crc match
                                if (!item.QuickCheckCrcMatch)
                                {
                                    Support.CallServiceWrapper(loader, project,
                                        delegate (string svrkey)
                                        {
                                            var pushItem = true;
                                            // DeployOnce uploads only when the server does not
                                            // already have the item's ID. NeverDeploy never
                                            // uploads, and every other option always does.
                                            if (item.SitecoreItemNode.ItemDeployment == ItemDeploymentOptions.DeployOnce)
                                            {
                                                pushItem = !loader.ItemExists(database, key, item.SafeItem.ID.ToString());
                                            }
                                            else if (item.SitecoreItemNode.ItemDeployment == ItemDeploymentOptions.NeverDeploy)
                                            {
                                                pushItem = false;
                                            }
                                            if (pushItem)
                                            {
                                                byte[] content = File.ReadAllBytes(itemFilePath);
                                                loader.LoadItem(svrkey, database, key, sitecorePath, content);
                                            }
                                        });
                                }

                                if (updateStatus)
                                {
                                    Support.DispatchToUIThread(delegate()
                                    {
                                        this.CurrentProgress.Value = itemPushCount;
                                    });
                                    lastStatusUpdate = DateTime.Now;
                                }

                                // Counts every handled item, including items skipped for a CRC
                                // match or by the deployment option, so the bar reaches the total.
                                itemPushCount++;
                            }
                            catch (Exception ex)
                            {
                                // An error on one item turns the bar red and the loop continues
                                // with the next item. All such errors are reported once, in the
                                // finally block.
                                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                                Support.DispatchToUIThread(delegate()
                                {
                                    Support.SetState(this.CurrentProgress, ProgressBarState.Red);
                                });
                                foundErrors = true;
                            }
                        }

                        // Runs once per project after all items, including when some items failed.
                        Support.CallServiceWrapper(loader, project,
                            delegate (string svrkey)
                            {
                                loader.ClearCache(key);
                            });
                    }
                    catch (AbortConnectionException)
                    {
                        Support.ShowErrorMessage(Resources.ErrorQuickPushFailedWithConnectionIssues);
                        return;
                    }
                    catch (Exception ex)
                    {
                        ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                        Support.ShowMessage(string.Format(Resources.ErrorQuickPushFailed, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    finally
                    {
                        // Runs on every exit path. It shows the per-item error summary, then on
                        // the UI thread either starts the next queued project or closes.
                        if (foundErrors)
                        {
                            Support.DispatchToUIThread(delegate()
                            {
                                Support.ShowErrorMessage(Resources.QuickPushFoundErrors, MessageBoxButtons.OK, -1);
                            });
                        }

                        Support.DispatchToUIThread(delegate()
                        {
                            if(!_abortQuickPush)
                            {
                                if(!QuickPushNextProject())
                                {
                                    Close();
                                }
                            }
                            else
                            {
                                Close();
                            }
                        });
                    }
                }
            );
        }
    }
}
