using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using Microsoft.VisualStudio.Package;
using System.ServiceModel;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    public partial class GetItemStatus : Form
    {
        IList<GetSitecoreItems.CheckedSitecoreItem> _selectedItems;
        SitecoreProjectNode _project;
        string _sitecoreAccessGuid;
        string _currentItemPath;
        int _itemsRetrieved;
        int _totalItems;
        bool _canceled;
        Thread _workerThread;
        Exception _ex;
        bool _complete;

        public GetItemStatus(IList<GetSitecoreItems.CheckedSitecoreItem> selectedItems, SitecoreProjectNode project, string sitecoreAccessGuid)
        {
            InitializeComponent();
            _selectedItems = selectedItems;
            _project = project;
            _sitecoreAccessGuid = sitecoreAccessGuid;
        }

        private void GetItemStatus_Load(object sender, EventArgs e)
        {
            InitProgressBar();
            StartWorkerThread();
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            
                // NOTE: Big hack.  If we don't assign the totalitems to the max it won't work
                // sometimes.  Likely an issue with the control, or thread processing
                // I have no explanation why, but this does seem to fix it.
                GetItemProgress.Maximum = _totalItems;
                // Show progress data
                GetItemProgress.Value = _itemsRetrieved;
                // Current item being retrieved
                CurrentItemPath.Text = _currentItemPath;
            

            
            if (_ex != null)
            {
                if (_ex is FaultException)
                {
                    Support.ClearConnectorVersionCache();
                }
                if (!(_ex is AbortConnectionException))
                {
                    Support.WriteExceptionToOutputWindow(_ex);
                    
                    // Stop repetative events from going off and showing
                    // the error incessantly
                    RefreshTimer.Enabled = false;
                    
                    Support.ShowMessage(
                        string.Format(Resources.ExceptionCommunicatingWithService, _ex.Message),
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Error);                                      
                }
                
                _complete = true;
            }

            if (_complete)
            {
                _workerThread.Join(1000);
                Close();
            }
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            _canceled = true;
            _workerThread.Join(5000);
            Close();
        }

        private void StartWorkerThread()
        {
            _workerThread = new Thread(GetItemWorker);
            _workerThread.Start();
        }

        private void InitProgressBar()
        {
            // We need a list of items to select
            _totalItems = _selectedItems.Count;

            // Set up the models
            GetItemProgress.Minimum = 0;
            GetItemProgress.Maximum = _totalItems;
            GetItemProgress.Value = 0;

            // No progress yet
            _itemsRetrieved = 0;
        }

        private void GetItemWorker()
        {
            var parentProjectNodes = new Dictionary<string, SitecoreItemNode>();

            try
            {
                // Here's the trick: we process in batches.  We do the selected items (passed in) separately
                // from the children.  After processing the selected items we may have some children to
                // process.  We do that.  Those generate more children (because granchildren were allowed)
                // and now we have more.
                var additionalRecursiveItems = new List<GetSitecoreItems.CheckedSitecoreItem>();
                var toProcess = _selectedItems;
                while (toProcess.Any())
                {
                    foreach (var item in toProcess)
                    {
                        Action addChildrenAction = null;

                        // allow this process to be cancelled
                        if (_canceled) break;

                        _currentItemPath = item.SitecorePath;

                        string parentSitecorePath;
                        HierarchyNode parentProjectNode;
                        if (item.ParentProjectNode == null)
                        {
                            parentSitecorePath = item.SitecorePath.Remove(item.SitecorePath.LastIndexOf("/"));
                            parentProjectNode = parentProjectNodes[parentSitecorePath];
                        }
                        else
                        {
                            parentProjectNode = item.ParentProjectNode;
                        }

                        var child = Support.FindChildByCaption(parentProjectNode, item.ChildItem.Name);

                        var newNode = child as SitecoreItemNode;

                        if (newNode != null)
                        {
                            // If the node is marked as a non member, we need to 
                            // delete it and force a redownload
                            if (newNode.IsNonMemberItem)
                            {
                                newNode.Remove(false);
                                newNode = null;
                            }
                        }
                        
                        if (newNode == null)
                        {
                            // Create a node for this child item
                            string sitecoreItemPath =
                                Support.BuildProjectPath(parentProjectNode, item.ChildItem.Name);

                            // creating nodes should generally be on the UI thread
                            Support.DispatchToUIThread(() =>
                                newNode =
                                    _project.CreateSitecoreItemNode(sitecoreItemPath, item.ChildItem.Icon, parentProjectNode)
                                );

                            // Save it so its children can find their parent node
                            parentProjectNodes.Add(item.SitecorePath, newNode);

                            if (parentProjectNode != _project)
                            {
                                var parentSitecoreItemNode = (SitecoreItemNode)parentProjectNode;

                                if (parentSitecoreItemNode.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                                {
                                    newNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
                                }

                                newNode.ItemDeployment = parentSitecoreItemNode.ItemDeployment;
                                newNode.ExcludeItemFrom = parentSitecoreItemNode.ExcludeItemFrom;
                            }

                            // children should be synchronized when this item is, so determine if we need to get the
                            // children and create the nodes for them
                            if (item.GetAllChildren)
                            {
                                newNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
                            }
                        }
                        else
                        {
                            // Update the node with the latest data from deserialization
                            newNode.RefreshSitecoreInfo();

                            // Save it so its children can find their parent node
                            parentProjectNodes[item.SitecorePath] = newNode;
                        }

                        if (item.GetAllChildren)
                        {
                            var client = Support.GetTdsServiceSoapClient(_project);
                            var children = client.GetChildren(_project.SitecoreDatabase, _sitecoreAccessGuid, _currentItemPath);

                            if (addChildrenAction == null)
                                addChildrenAction = () =>
                                    {
                                        foreach (var childItem in children)
                                        {
                                            additionalRecursiveItems.Add(new GetSitecoreItems.CheckedSitecoreItem
                                                {
                                                    SitecorePath = item.SitecorePath + "/" + childItem.Name,
                                                    ParentProjectNode = newNode,
                                                    ChildItem = childItem,
                                                    GetAllChildren = true
                                                });
                                        }

                                        _totalItems += children.Count();
                                    };

                            // Adding children requires accessing the project nodes, so it must be done on the UI thread
                            Support.DispatchToUIThread(addChildrenAction);
                        }

                        _itemsRetrieved++;
                    }

                    // Ok, process any recursion we discovered
                    toProcess = additionalRecursiveItems;
                    additionalRecursiveItems = new List<GetSitecoreItems.CheckedSitecoreItem>();
                }
            }
            catch (Exception ex)
            {
                _ex = ex;
            }

            _complete = true;
        }
    }
}
