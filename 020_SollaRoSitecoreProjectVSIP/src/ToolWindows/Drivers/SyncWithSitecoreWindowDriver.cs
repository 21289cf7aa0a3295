/*
 * Runs a Sitecore sync for the sync tool window, either for one project (all of it, a single item,
 * or an item and its subtree) or for several projects that share one Sitecore web URL. Each public
 * sync call remembers what it was asked to sync in _syncRoot, _syncChildren and _projects, so the
 * refresh handler can repeat the last request. Both public paths follow the same order: return if
 * a sync is running, clear the control, queue items with AddItemToSync or AddProjectToSync inside
 * BeginTreeLoad, then call BeginSitecoreSync. Visibility and the window handle come from the
 * wrapped window.
 */
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.ToolWindows.Contracts;
using Microsoft.VisualStudio.Project;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows.Drivers
{
    /// <summary>
    /// SyncWithSitecoreWindowDriver.
    /// </summary>
    public class SyncWithSitecoreWindowDriver : ISyncWithSitecoreWindow
    {
        #region Fields

        /// <summary>
        /// Wrapped window; IsVisible and Window are read from it.
        /// </summary>
        private ISyncWithSitecoreWindow _window;
        private SyncWithSitecore _syncControl;
        private SitecoreProjectPackage _package;

        /// <summary>
        /// Item of the last single-project request, or null when the whole project was synced;
        /// refresh reuses it.
        /// </summary>
        private SitecoreItemNode _syncRoot;
        /// <summary>
        /// Children flag of the last single-project request, reused by refresh.
        /// </summary>
        private bool _syncChildren;
        /// <summary>
        /// Filtered projects of the last multi-project request; a non-empty list makes refresh
        /// re-sync them all, and the single-project path sets it to null.
        /// </summary>
        private List<SitecoreProjectNode> _projects;
        #endregion

        #region Constructor

        internal SyncWithSitecoreWindowDriver(ISyncWithSitecoreWindow window, SyncWithSitecore syncControl)
        {
            _window = window;
            _syncControl = syncControl;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the package.
        /// </summary>
        /// <param name="package">The package.</param>
        public void SetPackage(SitecoreProjectPackage package)
        {
            _package = package;
        }

        /// <summary>
        /// Repeats the last sync request. A non-empty _projects list wins. Otherwise the project
        /// selected in the UI must exist and, when a sync root is remembered, must own that root;
        /// if not, a warning is shown instead.
        /// </summary>
        internal void _syncControl_RefreshSyncItems(object sender, EventArgs e)
        {
            if (_package == null)
            {
                Support.ShowWarningMessage(Resources.CantRefreshSyncWindow, MessageBoxButtons.OK, 10014);
                return;
            }

            // Multi-project mode is checked before the UI selection is read, so the current
            // selection does not matter in this mode.
            if (_projects != null && _projects.Count > 0)
            {
                //multi project, just resync everything.
                SyncProjectsWithSitecore(_projects);
                return;
            }

            var project = ExtensibilitySupport.GetSelectedUiHierarchy();

            _syncControl.ClearSyncControls();

            //Single project or single item.
            if (project != null && (_syncRoot == null || _syncRoot.ProjectMgr == project))
            {
                SyncItemsWithSitecore(project, _syncRoot, _syncChildren);
            }
            else
            {
                Support.ShowWarningMessage(Resources.CantRefreshSyncWindow, MessageBoxButtons.OK, 10014);
            }

        }
        #endregion

        #region ISyncWithSitecoreTool Members

        /// <summary>
        /// Syncs the items with sitecore.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="syncRoot">The sync root.</param>
        public void SyncItemsWithSitecore(SitecoreProjectNode project, SitecoreItemNode syncRoot, bool sycnChildren)
        {
            // These are set before the running-sync check, so a call made during a sync still
            // clears _projects and changes the remembered children flag, while _syncRoot stays as
            // it was.
            _syncChildren = sycnChildren;
            _projects = null;
            if (_syncControl.IsSyncing)
            {
                //already sync'ing.
                return;
            }

            _syncRoot = syncRoot;

            _syncControl.ClearSyncControls();
            // With no Sitecore web URL the method stops here, and the control stays cleared.
            if (Support.CheckForSitecoreWebUrl(project))
            {
                _syncControl.BeginTreeLoad();
                try
                {
                    Support.ResetNugetPackageMessages();
                    var client = Support.GetTdsServiceSoapClient(project, true);
                    // Null means the whole project: every member item under the project node is
                    // queued, and the children flag is not consulted.
                    if (syncRoot == null)
                    {
                        //sync entire project.
                        SyncItemsWithSitecore(project, project, client);
                    }
                    else
                    {
                        //Just sync the specified item
                        _syncControl.AddItemToSync(syncRoot);
                        // Without the flag only the root item itself is queued.
                        if (sycnChildren)
                        {
                            SyncItemsWithSitecore(project, syncRoot, client);
                        }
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
        /// Syncs the projects with sitecore.
        /// </summary>
        /// <param name="projects">The projects.</param>
        public void SyncProjectsWithSitecore(IEnumerable<SitecoreProjectNode> projects)
        {
            if (_syncControl.IsSyncing)
            {
                //already sync'ing.
                return;
            }
            // Called with the unfiltered projects, before the connector filter below removes any
            // of them.
            Support.DisplayProjectMissingConnector(projects);
            Guid tempGuid;
            // Keeps only projects with the connector enabled and an access value that parses as a
            // Guid. Where is deferred, so every later use of projects re-runs this filter.
            projects = projects.Where(p => p.InstallSitecoreConnector && Guid.TryParse(p.SitecoreAccessGuid, out tempGuid));
            _syncControl.ClearSyncControls();
            // Stored before the URL checks, so a refresh retries these projects even when this
            // call returns early.
            _projects = new List<SitecoreProjectNode>(projects);
            // If no remaining project has a web URL, the method returns without a warning.
            if (projects.Any(p => !String.IsNullOrEmpty(p.SitecoreWebUrl)) == false)
            {
                return;
            }
            else if (projects.Select(p => Support.NormalizeSitecoreWebUrl(p.SitecoreWebUrl)).Distinct().Count() > 1)
            {
                Support.ShowWarningMessage(Resources.WarningCantSyncSitecoreWebUrlsMustBeUnique, MessageBoxButtons.OK, -1);
                return;
            }
            _syncControl.BeginTreeLoad();
            try
            {
                Support.ResetNugetPackageMessages();
                var client = Support.GetTdsServiceSoapClient(projects.First(), true);
                foreach (var project in projects)
                {
                    _syncControl.AddProjectToSync(project);
                    SyncItemsWithSitecore(project, project, client);
                }
                // Children are always synced in this path.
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

        /// <summary>
        /// Syncs the items with sitecore.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="node">The node.</param>
        /// <param name="client">The client.</param>
        private void SyncItemsWithSitecore(SitecoreProjectNode project, HierarchyNode node, TdsServiceSoapClient client)
        {
            // Depth-first walk over FirstChild/NextSibling. Each member SitecoreItemNode is queued
            // before its children. Other node types and non-member items are skipped with their
            // whole subtrees; for example, in A → B (non-member) → C, only A is queued and C is
            // never visited.
            for (var item = node.FirstChild; item != null; item = item.NextSibling)
            {
                if (item is SitecoreItemNode)
                {
                    var sitecoreChild = (SitecoreItemNode)item;
                    if (!sitecoreChild.IsNonMemberItem)
                    {
                        _syncControl.AddItemToSync(sitecoreChild);
                        SyncItemsWithSitecore(project, item, client);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get { return _window.IsVisible; }
        }

        /// <summary>
        /// Gets the window that is used by the window manager.
        /// </summary>
        /// <value>
        /// The window.
        /// </value>
        public IWin32Window Window
        {
            get { return _window.Window; }
        }

        #endregion

    }
}
