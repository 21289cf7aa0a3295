/*
 * Two Visual Studio tool window panes each host a sync user control: one for Sitecore roles and
 * one for item history. Each constructor creates its control and hands the pane back to it through
 * OwnerWindow, and the Window property gives that control to the shell. Callers set a project
 * scope and trigger a load through the internal Load methods. The frame-notify callbacks keep
 * IsVisible current, and F1 is caught before normal key handling to open context help.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using MSBuild = Microsoft.Build.Evaluation;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.Collections.Generic;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows {
	[ Guid("01C99037-E656-4FB1-8667-3E7462136A29") ]
	public class SyncRolesToolWindow : ToolWindowPane, Microsoft.VisualStudio.Shell.Interop.IVsWindowFrameNotify3 {
		/// <summary>
		/// The hosted control, created once per pane and never replaced, so every load and clear
		/// call goes to the same instance.
		/// </summary>
		private SyncRoles _syncControl;
        private SitecoreProjectPackage _package;

		public SyncRolesToolWindow() : base(null) {
			this.Caption = Resources.SyncRolesTitle;
			this.BitmapResourceID = 301;
			this.BitmapIndex = 1;
			_syncControl = new SyncRoles();
			_syncControl.OwnerWindow = this;
		}
		
		internal void SetPackage(SitecoreProjectPackage package) {
            _package = package;
        }

		/// <summary>
		/// Set only by OnShow and OnClose(ref uint) below; it stays false until the frame reports a
		/// show.
		/// </summary>
		public bool IsVisible { get; set; }
		
		public override IWin32Window Window {
			get { return _syncControl; }
		}

		#region IDispose

		protected override void OnClose() {
			base.OnClose();
		}
		#endregion
		
		/// <summary>
		/// WParam carries the virtual key code, and ConsoleKey.F1 (112) matches VK_F1. Returning
		/// true marks the key as handled, so the base pane never sees it; every other message goes
		/// to the base.
		/// </summary>
		protected override bool PreProcessMessage(ref System.Windows.Forms.Message m) {
			if (m.Msg == Win32.WM_KEYDOWN) {
				if (m.WParam.ToInt32() == (int)ConsoleKey.F1) {
					Support.SetHelpContext("sync-sitecore-roles", "");
					Support.ShowHelp();
					return true;
				}
			}
			return base.PreProcessMessage(ref m);
		}

        /// <summary>
        /// The project must be set before LoadRoles, because the control loads roles for the
        /// project it currently holds.
        /// </summary>
        internal void LoadRoles(SitecoreProjectNode project) {
			_syncControl.SetProject(project);
            _syncControl.LoadRoles();
		}
		#region IVsWindowFrameNotify3 Members
		/// <summary>
		/// This is the frame-notify overload, separate from the protected OnClose() above. It only
		/// records that the window is hidden and leaves the save options unchanged.
		/// </summary>
		public int OnClose(ref uint pgrfSaveOptions) {
			IsVisible = false;
			return VSConstants.S_OK;
		}

		public int OnDockableChange(int fDockable, int x, int y, int w, int h) {
			return VSConstants.S_OK;
		}

		public int OnMove(int x, int y, int w, int h) {
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Any nonzero fShow counts as visible; zero counts as hidden.
		/// </summary>
		public int OnShow(int fShow) {
			IsVisible = (fShow != 0);
			return VSConstants.S_OK;
		}

		public int OnSize(int x, int y, int w, int h) {
			return VSConstants.S_OK;
		}
		#endregion

		internal void ClearSyncControls() {
			_syncControl.ClearControls();
		}
	}
	/// <summary>
	/// This class implements the tool window exposed by this package and hosts a user control.
	///
	/// In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
	/// usually implemented by the package implementer.
	///
	/// This class derives from the ToolWindowPane class provided from the MPF in order to use its 
	/// implementation of the IVsWindowPane interface.
	/// </summary>
	[ Guid("CB5AA093-307B-4A1D-A52E-3E81974B4864") ]
	public class SyncUsingHistoryToolWindow : ToolWindowPane, Microsoft.VisualStudio.Shell.Interop.IVsWindowFrameNotify3 {
		private SyncUsingHistory _syncControl;
        private SitecoreProjectPackage _package;

		public SyncUsingHistoryToolWindow() : base(null) {
			this.Caption = Resources.SyncUsingHistory;
			this.BitmapResourceID = 301;
			this.BitmapIndex = 1;
			_syncControl = new SyncUsingHistory();
			_syncControl.OwnerWindow = this;
		}
		
		internal void SetPackage(SitecoreProjectPackage package) {
            _package = package;
        }

		public bool IsVisible { get; set; }
		
		public override IWin32Window Window {
			get { return _syncControl; }
		}

		#region IDispose

		protected override void OnClose() {
			base.OnClose();
		}
		#endregion
		
		protected override bool PreProcessMessage(ref System.Windows.Forms.Message m) {
			if (m.Msg == Win32.WM_KEYDOWN) {
				if (m.WParam.ToInt32() == (int)ConsoleKey.F1) {
					Support.SetHelpContext("sync-using-history-window", "");
					Support.ShowHelp();
					return true;
				}
			}
			return base.PreProcessMessage(ref m);
		}

		/// <summary>
		/// NuGet package messages are reset first. The scope is then narrowed to one project rooted
		/// at the selected item, and the reload runs last so it reads that new scope.
		/// </summary>
		internal void LoadItemHistory(SitecoreProjectNode project, SitecoreItemNode selectedItem) {
			Support.ResetNugetPackageMessages();
			_syncControl.SetProjectAndRootItem(project, selectedItem);
			_syncControl.ReLoadHistory();
		}
		
		/// <summary>
		/// Same sequence as above, but the scope is several whole projects with no root item.
		/// </summary>
		internal void LoadItemHistory(IList<SitecoreProjectNode> projects) {
			Support.ResetNugetPackageMessages();
			_syncControl.SetProjects(projects);
			_syncControl.ReLoadHistory();
		}
		#region IVsWindowFrameNotify3 Members
		public int OnClose(ref uint pgrfSaveOptions) {
			IsVisible = false;
			return VSConstants.S_OK;
		}

		public int OnDockableChange(int fDockable, int x, int y, int w, int h) {
			return VSConstants.S_OK;
		}

		public int OnMove(int x, int y, int w, int h) {
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Hiding the window cancels the background history load. Showing it again does not restart
		/// the load; that happens only through LoadItemHistory.
		/// </summary>
		public int OnShow(int fShow) {
			IsVisible = (fShow != 0);
			if (!IsVisible) {
				_syncControl.CancelBackgroundLoad();
			}
			return VSConstants.S_OK;
		}

		public int OnSize(int x, int y, int w, int h) {
			return VSConstants.S_OK;
		}
		#endregion

		internal void ClearSyncControls() {
			_syncControl.ClearControls();
		}
	}
}
