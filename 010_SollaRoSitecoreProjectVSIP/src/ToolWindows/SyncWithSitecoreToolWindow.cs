/*
 * Hosts the Sitecore sync control inside a Visual Studio tool window and feeds it the project
 * items to compare. SyncItemsWithSitecore starts a single-project sync from the project root or
 * from a chosen item. SyncProjectsWithSitecore starts one sync over several projects that share a
 * Sitecore URL. Both clear the control, begin a tree load, add items by walking the project
 * hierarchy, and call BeginSitecoreSync with one service client. The last request is kept in
 * fields so the control's refresh event can repeat it.
 */
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows
{
    /// <summary>
    /// Implement the OnClose Method  for creating proper behavior for the
    /// Close Tool Window action
    /// </summary>
    [Guid("9fecd4d0-96e7-4db1-aa1d-0ab78d72f094")]
    public class SyncWithSitecoreToolWindow : ToolWindowPane, IVsWindowFrameNotify3
    {
        #region Fields
        private VSIP.Controls.SyncWithSitecore _syncControl;
        private SitecoreProjectPackage _package;
        /// <summary>
        /// _syncRoot, _syncChildren and _projects hold the last sync request; a non-empty _projects
        /// means the last request was multi-project.
        /// </summary>
        private SitecoreItemNode _syncRoot;

        private bool _syncChildren;
        private List<SitecoreProjectNode> _projects;
        #endregion

        #region Properties
        public bool IsVisible { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// The pane is built with a null service provider, so SetPackage must be called afterwards;
        /// refresh refuses to run without a package.
        /// </summary>
        public SyncWithSitecoreToolWindow() : base(null)
        {
            // Set the window title reading it from the resources.
            Caption = Resources.SyncWithSitecore;

            // Set the image that will appear on the tab of the window frame
            // when docked with an other window
            // The resource ID correspond to the one defined in the resx file
            // while the Index is the offset in the bitmap strip. Each image in
            // the strip being 16x16.
            this.BitmapResourceID = 301;
            this.BitmapIndex = 1;

            _syncControl = new VSIP.Controls.SyncWithSitecore();
            _syncControl.OwnerWindow = this;
            _syncControl.RefreshSyncItems += new VSIP.Controls.SyncWithSitecore.RefreshSyncItemsEventHandler(_syncControl_RefreshSyncItems);
        }

        #endregion

        #region Class Methods

        internal void SetPackage(SitecoreProjectPackage package)
        {
            _package = package;
        }

        void _syncControl_RefreshSyncItems(object sender, EventArgs e)
        {
            if (_package == null)
            {
                Support.ShowWarningMessage(Resources.CantRefreshSyncWindow, MessageBoxButtons.OK, 10014);
                return;
            }

            // A remembered multi-project request takes priority over the current selection.
            if (_projects != null && _projects.Count > 0)
            {
                SyncProjectsWithSitecore(_projects);
                return;
            }

            SitecoreProjectNode project = ExtensibilitySupport.GetSelectedUiHierarchy();

           _syncControl.ClearSyncControls();
            if (project != null)
            {
                // The selected project is reused only when no item root was remembered or when it
                // owns that root; otherwise the warning below is shown.
                if (_syncRoot == null || project == _syncRoot.ProjectMgr)
                {
                    SyncItemsWithSitecore(project, _syncRoot, _syncChildren);
                    return;
                }
            }

            Support.ShowWarningMessage(Resources.CantRefreshSyncWindow, MessageBoxButtons.OK, 10014);
        }

        public override System.Windows.Forms.IWin32Window Window
        {
            get { return _syncControl; }
        }

        internal void SyncProjectsWithSitecore(IEnumerable<SitecoreProjectNode> projects)
        {
            Guid tempGuid;

            if (_syncControl.IsSyncing) return;
            
            Support.DisplayProjectMissingConnector(projects);
            // Where is deferred, so this filter runs again at each later use of projects. Only
            // projects with the connector enabled and a valid access GUID remain.
            projects = projects.Where(p => p.InstallSitecoreConnector && Guid.TryParse(p.SitecoreAccessGuid, out tempGuid));

            _syncControl.ClearSyncControls();
            // The filtered snapshot is stored before the URL checks, so a refresh retries the same
            // set even when this call returns early.
            _projects = new List<SitecoreProjectNode>(projects);

            if (!projects.Any(p => !string.IsNullOrEmpty(p.SitecoreWebUrl)))
            {
                //Nothing to do, no project is integrated with Sitecore.
                return;
            }

            // All projects below share one client built from the first project, so two or more
            // distinct normalized URLs stop the sync here.
            if (projects.Select(p => Support.NormalizeSitecoreWebUrl(p.SitecoreWebUrl)).Distinct().Count() > 1)
            {
                Support.ShowWarningMessage(Resources.WarningCantSyncSitecoreWebUrlsMustBeUnique, MessageBoxButtons.OK, -1);
                return;
            }

            _syncControl.BeginTreeLoad();

            // BeginTreeLoad comes before the try, and both catches call PostExceptionCleanup. An
            // AbortConnectionException ends there, while any other exception is rethrown after
            // cleanup.
            try
            {
                //We get a new init set of messages.
                Support.ResetNugetPackageMessages();

                TdsServiceSoapClient client = Support.GetTdsServiceSoapClient(projects.First(), true);

                foreach (SitecoreProjectNode project in projects)
                {
                    _syncControl.AddProjectToSync(project);
                    SyncItemsWithSitecore(project, project, client);
                }

                _syncControl.BeginSitecoreSync(projects, client, true);
            }
            catch (AbortConnectionException)
            {
                _syncControl.PostExceptionCleanup();
            }
            catch (Exception)
            {
                _syncControl.PostExceptionCleanup();
                throw;
            }
        }

        internal void SyncItemsWithSitecore(SitecoreProjectNode project, SitecoreItemNode syncRoot, bool sycnChildren)
        {
            // These two fields change before the IsSyncing check, so even an ignored call switches
            // refresh to single-project mode; _syncRoot changes only after the check.
            _syncChildren = sycnChildren;
            _projects = null;

            if (_syncControl.IsSyncing) return;

            _syncRoot = syncRoot;
            _syncControl.ClearSyncControls();

            // When CheckForSitecoreWebUrl returns false, the control stays cleared and nothing
            // else happens.
            if (Support.CheckForSitecoreWebUrl(project))
            {
                _syncControl.BeginTreeLoad();

                try
                {
                    //We get a new init set of messages.
                    Support.ResetNugetPackageMessages();

                    TdsServiceSoapClient client = Support.GetTdsServiceSoapClient(project, true);

                    //At this point we want to load all child items that this item is responsible for
                    if (syncRoot == null)
                        SyncItemsWithSitecore(project, project, client);
                    else
                    {
                        // A chosen root is added itself. Its descendants follow only when
                        // sycnChildren is true, and that flag is also passed on to
                        // BeginSitecoreSync.
                        _syncControl.AddItemToSync(syncRoot);

                        if (sycnChildren)
                            SyncItemsWithSitecore(project, syncRoot, client);
                    }

                    _syncControl.BeginSitecoreSync(new SitecoreProjectNode[] { project }, client, sycnChildren);
                }
                catch (AbortConnectionException)
                {
                    _syncControl.PostExceptionCleanup();
                }
                catch (Exception)
                {
                    _syncControl.PostExceptionCleanup();
                    throw;
                }
            }
        }

        /// <summary>
        /// Walks the tree depth-first using FirstChild and NextSibling, adding each member
        /// SitecoreItemNode before its descendants. A non-member item, or a child of any other node
        /// type, is skipped together with its whole subtree. Example: root, then A (member), then B
        /// (non-member) under A, then C under B adds only A.
        /// </summary>
        private void SyncItemsWithSitecore(SitecoreProjectNode project, HierarchyNode node, TdsServiceSoapClient client)
        {
            var child = node.FirstChild;
            while (child != null)
            {
                if (child is SitecoreItemNode)
                {
                    var item = (SitecoreItemNode)child;
                    if (!item.IsNonMemberItem)
                    {
                        _syncControl.AddItemToSync(item);
                        SyncItemsWithSitecore(project, child, client);
                    }
                }
                child = child.NextSibling;
            }
        }

        internal void ClearSyncControls()
        {
            _syncControl.ClearSyncControls();
        }

        protected override void OnClose()
        {
            // Aborts first so a running sync stops before the pane is torn down.
            _syncControl.AbortSync();
            base.OnClose();
        }

        protected override bool PreProcessMessage(ref Message m)
        {
            // F1 opens the sync window help topic; returning true marks the key as handled so it
            // is not processed further.
            if (m.Msg == Win32.WM_KEYDOWN && m.WParam.ToInt32() == (int)Keys.F1)
            {
                Support.SetHelpContext(@"the-sync-window", "");
                Support.ShowHelp();
                return true;
            }
            return base.PreProcessMessage(ref m);
        }

        /// <summary>
        /// This frame notification only clears IsVisible; aborting the sync happens in the OnClose
        /// override above.
        /// </summary>
        public int OnClose(ref uint pgrfSaveOptions)
        {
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
            // Any non-zero fShow counts as shown, and hiding the window aborts a running sync,
            // just as closing does.
            IsVisible = (fShow != 0);
            if (!IsVisible)
            {
                _syncControl.AbortSync();
            }
            return VSConstants.S_OK;
        }

        public int OnSize(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        #endregion

    }
}
