/*
 * Hosts the SyncRoles control in a Visual Studio tool window. The pane exposes the control as its
 * window, hands it a project to load roles from and clears it on request. It tracks its own
 * visibility through the window frame notifications and answers F1 with the sync roles help topic.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows
{
    [Guid("01C99037-E656-4fb1-8667-3E7462136A29")]
    public class SyncRolesToolWindow : ToolWindowPane, IVsWindowFrameNotify3
    {
        SyncRoles _syncControl;
        SitecoreProjectPackage _package;

        /// <summary>
        /// Set only by the frame notifications: false on close, and true or false from OnShow's
        /// flag.
        /// </summary>
        public bool IsVisible { get; set; }

        public SyncRolesToolWindow() :
            base(null)
        {
            this.Caption = Resources.SyncRolesTitle;

            // This is the user control hosted by the tool window; Note that, even if this class implements IDispose, we are
            // not calling Dispose on this object. This is because ToolWindowPane calls Dispose on 
            // the object returned by the Content property. 
            this.BitmapResourceID = 301;
            this.BitmapIndex = 1;
            _syncControl = new SyncRoles();
            // The control gets a reference back to this pane through OwnerWindow.
            _syncControl.OwnerWindow = this;
        }

        internal void SetPackage(SitecoreProjectPackage package)
        {
            _package = package;
        }

        override public IWin32Window Window
        {
            get
            {
                return (_syncControl);
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        protected override bool PreProcessMessage(ref Message m)
        {
            // Only an F1 key-down is handled here and reported as handled by returning true; every
            // other message goes to the base implementation.
            if ((m.Msg == 0x100 /*WM_KEYDOWN*/) && (m.WParam.ToInt32() == 0x70 /*VK_F1*/))
            {
                Support.SetHelpContext("sync-sitecore-roles", "");
                Support.ShowHelp();
                return true;
            }
            return base.PreProcessMessage(ref m);
        }

        internal void LoadRoles(SitecoreProjectNode project)
        {
            // SetProject runs before LoadRoles, so loading works on the project just given.
            _syncControl.SetProject(project);
            _syncControl.LoadRoles();
        }

        #region "IVsWindowFrameNotify3"

        /// <summary>
        /// The frame notification handlers all return 0 (S_OK); only close and show change state,
        /// and the rest ignore their arguments.
        /// </summary>
        public int OnClose(ref uint pgrfSaveOptions)
        {
            this.IsVisible = false;
            return 0;
        }

        public int OnDockableChange(int fDockable, int x, int y, int w, int h)
        {
            return 0;
        }

        public int OnMove(int x, int y, int w, int h)
        {
            return 0;
        }

        public int OnShow(int fShow)
        {
            // Any nonzero fShow counts as shown.
            this.IsVisible = (fShow != 0);
            return 0;
        }

        public int OnSize(int x, int y, int w, int h)
        {
            return 0;
        }

        #endregion

        internal void ClearSyncControls()
        {
            _syncControl.ClearControls();
        }
    }
}
