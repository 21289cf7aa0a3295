using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using VSShell = Microsoft.VisualStudio.Shell;
using VSShellInterop = Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows
{
    /// <summary>
    /// SyncRolesToolWindow.
    /// </summary>
    [Guid("01C99037-E656-4FB1-8667-3E7462136A29")]
    public class SyncRolesToolWindow : ToolWindowPane, VSShellInterop.IVsWindowFrameNotify3
    {
        #region Fields

        private SyncRoles _syncControl;
        private SitecoreProjectPackage _package;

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
        /// Initializes a new instance of the <see cref="SyncRolesToolWindow" /> class.
        /// </summary>
        public SyncRolesToolWindow() : base(null)
        {
            Caption = Resources.SyncRolesTitle;
            this.BitmapResourceID = 301;
            this.BitmapIndex = 1;
            using (DpiHostingBehaviorHelper.EnterDpiScope(DpiHostingBehaviorHelper.DpiAwarenessContext.SystemAware))
            {
                _syncControl = new SyncRoles();
                _syncControl.OwnerWindow = this;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets the package.
        /// </summary>
        /// <param name="package">The package.</param>
        internal void SetPackage(SitecoreProjectPackage package)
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
                    Support.SetHelpContext("sync-sitecore-roles", "");
                    Support.ShowHelp();
                    return true;
                }
            }
            return base.PreProcessMessage(ref m);
        }

        /// <summary>
        /// Loads the roles.
        /// </summary>
        /// <param name="project">The project.</param>
        internal void LoadRoles(SitecoreProjectNode project)
        {
            this._syncControl.SetProject(project);
            this._syncControl.LoadRoles();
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
