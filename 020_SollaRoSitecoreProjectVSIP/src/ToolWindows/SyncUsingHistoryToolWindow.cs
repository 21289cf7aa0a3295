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
    /// SyncUsingHistoryToolWindow.
    /// </summary>
    [System.Runtime.InteropServices.Guid("CB5AA093-307B-4A1D-A52E-3E81974B4864")]
    public class SyncUsingHistoryToolWindow : ToolWindowPane, VSShellInterop.IVsWindowFrameNotify3, ISyncUsingHistoryWindow
    {
        #region Fields

        private SyncUsingHistory _syncControl;
        private SitecoreProjectPackage _package;

        private SyncUsingHistoryWindowDriver _driver;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolWindows.SyncUsingHistoryToolWindow" /> class.
        /// </summary>
        public SyncUsingHistoryToolWindow() : base(null)
        {
            Caption = Resources.SyncUsingHistory;
            this.BitmapResourceID = 301;
            this.BitmapIndex = 1;
            using (DpiHostingBehaviorHelper.EnterDpiScope(DpiHostingBehaviorHelper.DpiAwarenessContext.SystemAware))
            { 
                _syncControl = new SyncUsingHistory();
                _syncControl.OwnerWindow = this;
            }

            _driver = new SyncUsingHistoryWindowDriver(this, _syncControl);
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
        /// This property returns the handle to the user control that should
        /// be hosted in the Tool Window.
        /// </summary>
        /// <value>The window.</value>
        public override IWin32Window Window
        {
            get { return _syncControl; }
        }
        /// <summary>
        /// Closes this instance.
        /// </summary>
        protected override void OnClose()
        {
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
                    Support.SetHelpContext("sync-using-history-window", "");
                    Support.ShowHelp();
                    return true;
                }
            }
            return base.PreProcessMessage(ref m);
        }

        /// <summary>
        /// Loads the item history.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="selectedItem">The selected item.</param>
        public void LoadItemHistory(SitecoreProjectNode project, SitecoreItemNode selectedItem)
        {
            _driver.LoadItemHistory(project, selectedItem);
        }

        /// <summary>
        /// Loads the item history.
        /// </summary>
        /// <param name="projects">The projects.</param>
        public void LoadItemHistory(IList<SitecoreProjectNode> projects)
        {
            _driver.LoadItemHistory(projects);
        }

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
            this.IsVisible = (fShow != 0);
            if (IsVisible == false)
            {
                _syncControl.CancelBackgroundLoad();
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
        /// <summary>
        /// Clears the sync controls.
        /// </summary>
        internal void ClearSyncControls()
        {
            _syncControl.ClearControls();
        }
        #endregion
    }
}
