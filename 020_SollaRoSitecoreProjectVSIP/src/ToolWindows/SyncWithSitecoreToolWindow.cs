using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.ToolWindows.Contracts;
using SollaRo.SitecoreProject.VSIP.ToolWindows.Drivers;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using VSShell = Microsoft.VisualStudio.Shell;
using VSShellInterop = Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows
{
    /// <summary>
    /// Tool Window that is used for sync'ing.
    /// </summary>
    [Guid("9fecd4d0-96e7-4db1-aa1d-0ab78d72f094")]
    public class SyncWithSitecoreToolWindow : ToolWindowPane, VSShellInterop.IVsWindowFrameNotify3, ISyncWithSitecoreWindow
    {
        #region Fields

        private SyncWithSitecore _syncControl;
        private SyncWithSitecoreWindowDriver _driver;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolWindows.SyncWithSitecoreToolWindow" /> class.
        /// </summary>
        public SyncWithSitecoreToolWindow() : base(null)
        {
            Caption = Resources.SyncWithSitecore;
            this.BitmapResourceID = 301;
            this.BitmapIndex = 1;
            ExtensibilitySupport.WriteMessageToOutputWindow("DPI Awareness setting: {0}", DpiHostingBehaviorHelper.GetDPIAwarenessSetting());
            ExtensibilitySupport.WriteMessageToOutputWindow("Thread DPI awareness setting {0:X}", DpiHostingBehaviorHelper.GetThreadDPIAwarenessSetting());
            for (int i = -1; i != -6; --i)
            {
                if (DpiHostingBehaviorHelper.AreThreadDpiAwareContextsEqual((int)i))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow("Thread context equals {0}", i);
                }
            }
            using (DpiHostingBehaviorHelper.EnterDpiScope(DpiHostingBehaviorHelper.DpiAwarenessContext.SystemAware))
            { 
                _syncControl = new SyncWithSitecore();
                _syncControl.OwnerWindow = this;
            }

            _driver = new SyncWithSitecoreWindowDriver(this, _syncControl);
            _syncControl.RefreshSyncItems += _driver._syncControl_RefreshSyncItems;
        }

        /// <summary>
        /// Sets the package.
        /// </summary>
        /// <param name="package">The package.</param>
        public void SetPackage(SitecoreProjectPackage package)
        {
            _driver.SetPackage(package);
        }
        #endregion

        #region Properties

        /// <summary>
        /// This property returns the handle to the user control that should
        /// be hosted in the Tool Window.
        /// </summary>
        /// <value>The window.</value>
        public override IWin32Window Window
        {
            get { return _syncControl; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Syncs the projects with sitecore.
        /// </summary>
        /// <param name="projects">The projects.</param>
        public void SyncProjectsWithSitecore(IEnumerable<SitecoreProjectNode> projects)
        {
            _driver.SyncProjectsWithSitecore(projects);
        }

        /// <summary>
        /// Syncs the items with sitecore.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="syncRoot">The sync root.</param>
        /// <param name="syncChildren">if set to <c>true</c> [sync children].</param>
        public void SyncItemsWithSitecore(SitecoreProjectNode project, SitecoreItemNode syncRoot, bool syncChildren)
        {
            _driver.SyncItemsWithSitecore(project, syncRoot, syncChildren);
        }

        /// <summary>
        /// Clears the sync controls.
        /// </summary>
        internal void ClearSyncControls()
        {
            _syncControl.ClearSyncControls();
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        protected override void OnClose()
        {
            _syncControl.AbortSync();
            base.OnClose();
        }

        /// <summary>
        /// Processes keyboard input that goes to the tool window.
        /// </summary>
        /// <param name="m">The windows message being processed.</param>
        /// <returns>true if the windows message should be processed normally</returns>
        protected override bool PreProcessMessage(ref Message m)
        {
            const int WM_KEYDOWN = 0x0100;
            const int VK_F1 = 0x70;
            if (m.Msg == WM_KEYDOWN)
            {
                if (m.WParam.ToInt32() == VK_F1)
                {
                    Support.SetHelpContext("the-sync-window", "");
                    Support.ShowHelp();
                    return true;
                }
            }
            return base.PreProcessMessage(ref m);
        }

        #endregion

        #region VSShellInterop.IVsWindowFrameNotify3 Members

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible { get; set; }

        private bool _skipNextTabDeactivated;
        private bool _skipNextClose;
        /// <summary>
        /// Called_when [close].
        /// </summary>
        /// <param name="pgrfSaveOptions">The PGRF save options.</param>
        /// <returns></returns>
        public int OnClose(ref uint pgrfSaveOptions)
        {
            this.IsVisible = false;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called_when [dockable change].
        /// </summary>
        /// <param name="fDockable">The f dockable.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="w">The w.</param>
        /// <param name="h">The h.</param>
        /// <returns></returns>
        public int OnDockableChange(int fDockable, int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called_when [move].
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="w">The w.</param>
        /// <param name="h">The h.</param>
        /// <returns></returns>
        public int OnMove(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called_when [show].
        /// </summary>
        /// <param name="fShow">The fshow.</param>
        /// <returns></returns>
        public int OnShow(int fShow)
        {
            switch ((VSShellInterop.__FRAMESHOW)fShow)			
            {
            case VSShellInterop.__FRAMESHOW.FRAMESHOW_WinHidden:
                if (_skipNextClose == false)
                {
                    this.IsVisible = false;
                    _skipNextTabDeactivated = false;
                    _skipNextClose = false;
                }
                break;
            case VSShellInterop.__FRAMESHOW.FRAMESHOW_TabDeactivated:
                if (_skipNextTabDeactivated == false)
                {
                    _skipNextClose = true;
                    _skipNextTabDeactivated = false;
                }
                break;
            case VSShellInterop.__FRAMESHOW.FRAMESHOW_WinShown:
                this.IsVisible = true;
                _skipNextTabDeactivated = false;
                _skipNextClose = false;
                break;
            }

            switch (fShow)
            {
            case 12:
            case 14:
                return VSConstants.E_NOTIMPL;
            case 10:
                _skipNextTabDeactivated = true;
                break;
            }

            if (IsVisible == false)
            {
                _syncControl.AbortSync();
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called_when [size].
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="w">The w.</param>
        /// <param name="h">The h.</param>
        /// <returns></returns>
        public int OnSize(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        #endregion
    }
}
