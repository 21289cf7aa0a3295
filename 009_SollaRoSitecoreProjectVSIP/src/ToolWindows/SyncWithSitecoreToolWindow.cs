/*
 * Tool window hosting the SyncWithSitecore control, which compares project item nodes with
 * Sitecore. SyncItemsWithSitecore queues either all member item nodes of the project or one root
 * node, optionally with its descendants, and then starts the sync through the TDS service client.
 * The root and the children flag are remembered, so the control's refresh event can repeat the
 * same sync for the selected project. Refresh needs SetPackage to have been called first. The
 * frame callbacks keep IsVisible up to date.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using Process = System.Diagnostics.Process;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows
{
    [Guid("9fecd4d0-96e7-4db1-aa1d-0ab78d72f094")]
    public class SyncWithSitecoreToolWindow : ToolWindowPane, IVsWindowFrameNotify3
    {
        private SyncWithSitecore _syncControl;
        private SitecoreProjectPackage _package;
        /// <summary>
        /// Set by the OnShow and OnClose frame callbacks.
        /// </summary>
        public bool IsVisible { get; set; }
        /// <summary>
        /// Null means the last sync covered the whole project.
        /// </summary>
        private SitecoreItemNode _syncRoot;
        private bool _syncChildren;

        public SyncWithSitecoreToolWindow() : base(null)
        {
            Caption = Resources.SyncWithSitecore;
            BitmapResourceID = 301;
            BitmapIndex = 1;

            _syncControl = new SyncWithSitecore();
            _syncControl.OwnerWindow = this;
            _syncControl.RefreshSyncItems += _syncControl_RefreshSyncItems;
        }

        internal void SetPackage(SitecoreProjectPackage package)
        {
            _package = package;
        }

        void _syncControl_RefreshSyncItems(object sender, EventArgs e)
        {
            if (_package == null)
            {
                Support.ShowMessage(Resources.CantRefreshSyncWindow, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            var selectedProject = Support.GetSelectedProjectNode(_package);
            _syncControl.ClearSyncControls();
            // Refresh reruns only when a project is selected and either the last sync had no root
            // or its root belongs to that project; in every other case a message is shown instead.
            if (selectedProject != null && (_syncRoot == null || _syncRoot.ProjectMgr == selectedProject))
            {
                SyncItemsWithSitecore(selectedProject, _syncRoot, _syncChildren);
            }
            else
            {
                Support.ShowMessage(Resources.CantRefreshSyncWindow, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        public override IWin32Window Window
        {
            get { return _syncControl; }
        }

        internal void SyncItemsWithSitecore(SitecoreProjectNode project, SitecoreItemNode syncRoot, Boolean sycnChildren)
        {
            _syncChildren = sycnChildren;
            // A call made while a sync is running is ignored, though the children flag has already
            // been stored.
            if (_syncControl.IsSyncing)
            {
                return;
            }
            _syncRoot = syncRoot;

            _syncControl.ClearSyncControls();

            // Nothing is queued or started unless Support.CheckForSitecoreWebUrl returns true.
            if (Support.CheckForSitecoreWebUrl(project))
            {
                _syncControl.BeginTreeLoad();

                try
                {
                    var client = Support.GetTdsServiceSoapClient(project);

                    //We are syncing the entire project
                    if (syncRoot == null)
                    {
                        SyncItemsWithSitecore(project, project, client);
                    }
                    else
                    {
                        _syncControl.AddItemToSync(syncRoot);
                        // The root itself is always queued; its descendants only when children are
                        // requested.
                        if (sycnChildren)
                        {
                            SyncItemsWithSitecore(project, syncRoot, client);
                        }
                    }

                    // The sync starts only after every item has been queued.
                    _syncControl.BeginSitecoreSync(project, client, sycnChildren);
                }
                catch (AbortConnectionException)
                {
                    _syncControl.PostExceptionCleanup();
                }
                catch (Exception)
                {
                    _syncControl.PostExceptionCleanup();
                    //Let unhandled project exceptions bubble.
                    throw;
                }
            }
        }



        /// <summary>
        /// Walks the tree depth first, queuing each parent before its children. Non-member item
        /// nodes are skipped along with their whole subtree, and children that are not
        /// SitecoreItemNode are not descended into.
        /// </summary>
        private void SyncItemsWithSitecore(SitecoreProjectNode project, HierarchyNode node, TdsServiceSoapClient client)
        {
            for (var tempNode = node.FirstChild; tempNode != null; tempNode = tempNode.NextSibling)
            {
                if (tempNode is SitecoreItemNode)
                {
                    var itemNode = (SitecoreItemNode) tempNode;
                    if (!itemNode.IsNonMemberItem)
                    {
                        _syncControl.AddItemToSync(itemNode);
                        SyncItemsWithSitecore(project, tempNode, client);
                    }
                }
            }
        }

        internal void ClearSyncControls()
        {
            _syncControl.ClearSyncControls();
        }

        protected override void OnClose()
        {
            // A running sync is stopped before the pane closes.
            _syncControl.AbortSync();
            base.OnClose();
        }

        protected override Boolean PreProcessMessage(ref Message m)
        {
            // A key-down message for F1 opens the sync window help and is reported as handled.
            if ((m.Msg == 0x100) && (m.WParam.ToInt32() == (int)Keys.F1))
            {
                Support.SetHelpContext("SyncWindow", "");
                Support.ShowHelp();
                return true;
            }
            return base.PreProcessMessage(ref m);
        }

        public int OnClose(ref uint pgrfSaveOptions)
        {
            // The frame is closing, so the window is recorded as hidden.
            IsVisible = false;
            return VSConstants.S_OK;
        }

        public int OnDockableChange(int fDockable, int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        public int OnMove(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        public int OnShow(int fShow)
        {
            // Every show state other than hidden counts as visible.
            IsVisible = fShow != (int) __FRAMESHOW.FRAMESHOW_WinHidden;
            return VSConstants.S_OK;
        }

        public int OnSize(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }
    }
}
