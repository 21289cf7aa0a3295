/*
 * Hosts the role-sync control as a Visual Studio tool window pane. The constructor builds the
 * SyncRoles control once and links it back to this pane, and the Window property hands that same
 * control to the shell. Callers attach the package through SetPackage and the project through
 * LoadRoles, which passes the project to the control before telling it to load roles. Frame
 * notifications keep IsVisible in step with whether the window is shown. F1 pressed inside the
 * window opens the help topic for role sync instead of reaching the control.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Build.Evaluation;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows
{
    /// <summary>
    /// This class implements the tool window exposed by this package and hosts a user control.
    ///
    /// In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
    /// usually implemented by the package implementer.
    ///
    /// This class derives from the ToolWindowPane class provided from the MPF in order to use its 
    /// implementation of the IVsWindowPane interface.
    /// </summary>
    [Guid("01C99037-E656-4FB1-8667-3E7462136A29")]
    public class SyncRolesToolWindow : ToolWindowPane, IVsWindowFrameNotify3
    {
        // This is the user control hosted by the tool window; it is exposed to the base class 
        // using the Window property. Note that, even if this class implements IDispose, we are
        // not calling Dispose on this object. This is because ToolWindowPane calls Dispose on 
        // the object returned by the Window property.
        private SyncRoles _syncControl;
        /// <summary>
        /// Null until SetPackage is called; nothing else in this class assigns it.
        /// </summary>
        private SitecoreProjectPackage _package;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="SyncRolesToolWindow"/> class.
        /// </summary>
        public SyncRolesToolWindow() :
            base(null)
        {
            // Set the window title reading it from the resources.
            this.Caption = Resources.SyncRolesTitle;
            // Set the image that will appear on the tab of the window frame
            // when docked with an other window
            // The resource ID correspond to the one defined in the resx file
            // while the Index is the offset in the bitmap strip. Each image in
            // the strip being 16x16.
            this.BitmapResourceID = 301;
            // Index 1 selects the second image in the strip, the 16x16 tile that starts 16 pixels
            // from its left edge.
            this.BitmapIndex = 1;

            // Created here rather than on demand, so Window never returns null, even before the
            // frame is shown.
            _syncControl = new SyncRoles();
            // The back-reference lets the hosted control reach the pane that owns it.
            _syncControl.OwnerWindow = this;
        }

        /// <summary>
        /// Sets the package.
        /// </summary>
        /// <param name="package">The package.</param>
        internal void SetPackage(SollaRo.SitecoreProject.VSIP.SitecoreProjectPackage package)
        {
            // Replaces any earlier package; only the most recent one is kept.
            _package = package;
        }

        #region Overides
        /// <summary>
        /// This property returns the handle to the user control that should
        /// be hosted in the Tool Window.
        /// </summary>
        override public System.Windows.Forms.IWin32Window Window
        {
            get
            {
                // Returns the same instance on every call, so the shell always sees the one
                // control built in the constructor.
                return _syncControl;
            }
        }

        /// <summary>
        /// Handles the <see cref="E:Close"/> event.
        /// </summary>
        protected override void OnClose()
        {
            // Only defers to the base. IsVisible is cleared in the frame-notification OnClose
            // overload further down, not here.
            base.OnClose();
        }

        /// <summary>
        /// This virtual method of ToolWindowPane class provides a chance to process keyboard
        /// messages before they're actually processed. Here you can call TranslateAccelerator 
        /// of another window to give it a chance to process keyboard input.
        /// </summary>
        /// <param name="m">The message being dispatched.</param>
        /// <returns>If this method returns True, the message will not be dispatched
        /// anymore by the calling code. If false is returned the message is dispatched
        /// to the window.
        /// </returns>
        protected override bool PreProcessMessage(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == NativeMethods.WM_KEYDOWN)
            {
                // For a key-down message, WParam carries the virtual-key code, which is compared
                // with Keys.F1.
                if (m.WParam.ToInt32() == (int)System.Windows.Forms.Keys.F1)
                {
                    Support.SetHelpContext("SyncRoles", "");
                    Support.ShowHelp();
                    // Returning true consumes the F1 press, so the hosted control never receives
                    // it.
                    return true;
                }
            }
            // Every other message, including other key presses, goes through the base handling
            // unchanged.
            return base.PreProcessMessage(ref m);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads the roles.
        /// </summary>
        /// <param name="project">The project.</param>
        internal void LoadRoles(SitecoreProjectNode project)
        {
            // The project must be set first, because LoadRoles takes no project and works from
            // what SetProject stored.
            _syncControl.SetProject(project);
            _syncControl.LoadRoles();
        }
        #endregion

        #region IVsWindowFrameNotify3 Members

        /// <summary>
        /// Called before the <see cref="T:Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame"></see> closes. Gives the tool window an opportunity to prevent the close from occurring or to save state.
        /// </summary>
        /// <param name="pgrfSaveOptions">Values from the __FRAMECLOSE enumerated type that specify whether or not the user should be prompted to save the tool window state (the assumption being that the state has already been saved prior to the close). These values are used, for example, when the user invokes a close of the tool window through a close control on the tool window frame. The default values are as follows: fFrameClosePromptOnce (0) The environment prompts the user only once if one or more files in the tool window have unsaved changes. fFrameClosePromptAlways (1) The tool window can have the environment prompt the user with a save changes dialog box on a file-by-file basis. The tool window can have multiple files being tracked in its running document table. When this occurs, the close frame can prompt the user with all the files with unsaved changes in sequence. Before this function is called, members of the __FRAMECLOSE enumerated type are used in the environment to specify how the Close method of the IVsWindowFrame interface is called. The Close method has different options from its close contract as specified by this OnClose function. fSaveIfDirty (2) Given an unsaved resource, the environment automatically saves it without prompting. If a resource is clean (has not been edited in memory) and was never saved, the environment discards it. If a resource needs saving to disk, the environment displays a prompt asking the user whether or not they want to save the file. fPromptSave (3) The environment discards clean documents and prompts the user to save any modified resources. fNoSave (4) The environment makes no attempt to save or discard documents and no prompt is displayed to the user. fSaveIfDirtyProjectRelative (5) For project-relative frames, brings up a save prompt. This value also checks the project or solution IVsHierarchy for an IVsPersistenceSaveCancel interface and uses this interface to prompt if it is implemented. fSaveIfDirtyProjectRelative (5) and fSaveIfDirtyProjectRelativeProjectPrompt (8) functions are equivalent. fForceClose (6) Always closes the window frame, regardless of the contents of the window (default). If the tool window implements IVsWindowFrameNotify3, or the hierarchy or sub-frames implement the IVsPersistenceSaveCancel interface, the environment asks those objects if saving or close is OK. This flag overrides any cancelation. fStopClosing (7) Used internally by the environment. If you pass this value, the method returns an error. This flag, along with fForceClose, are used with the CloseFrame method of the IVsWindowFrame interface. fSaveIfDirtyProjectRelativeProjectPrompt (8) If a tool window has more than one child-tool window, the environment prompts the user once with the name of the application (or the solution or project name) as specified in the pgrfSaveOptions parameter of this function. </param>
        /// <returns>
        /// If the method succeeds, it returns <see cref="F:Microsoft.VisualStudio.VSConstants.S_OK"></see>. If it fails, it returns an error code.
        /// </returns>
        public int OnClose(ref uint pgrfSaveOptions)
        {
            // pgrfSaveOptions is left untouched and S_OK is returned, so the close always goes
            // ahead; the flag is cleared as the frame goes away.
            IsVisible = false;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called after the tool window changes between docked and floating state. Gives the tool window an opportunity to react to some other window (for example, the one that is going from being docked to floating) opening or closing out.
        /// </summary>
        /// <param name="fDockable">true if the tool window is docked; false if it is floating.</param>
        /// <param name="x">The x position of the tool window rectangle.</param>
        /// <param name="y">The y position of the tool window rectangle.</param>
        /// <param name="w">The width of the tool window rectangle.</param>
        /// <param name="h">The height of the tool window rectangle.</param>
        /// <returns>
        /// If the method succeeds, it returns <see cref="F:Microsoft.VisualStudio.VSConstants.S_OK"></see>. If it fails, it returns an error code.
        /// </returns>
        public int OnDockableChange(int fDockable, int x, int y, int w, int h)
        {
            // Docking changes need no response; S_OK lets the frame continue.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Sent after the tool window frame is moved. Gives the tool window an opportunity to update its appearance with regard to the movement, or to end the process of a move in progress.
        /// </summary>
        /// <param name="x">The x position of the tool window rectangle.</param>
        /// <param name="y">The y position of the tool window rectangle.</param>
        /// <param name="w">The width of the tool window rectangle.</param>
        /// <param name="h">The height of the tool window rectangle.</param>
        /// <returns>
        /// If the method succeeds, it returns <see cref="F:Microsoft.VisualStudio.VSConstants.S_OK"></see>. If it fails, it returns an error code.
        /// </returns>
        public int OnMove(int x, int y, int w, int h)
        {
            // Moves need no response; the pane only reports success.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called after the tool window display is hidden (when the user hides the window). Gives the tool window frame an opportunity to react, such as cleaning up training state, updating its status display, and so forth.
        /// </summary>
        /// <param name="fShow">true if the frame is showing.</param>
        /// <returns>
        /// If the method succeeds, it returns <see cref="F:Microsoft.VisualStudio.VSConstants.S_OK"></see>. If it fails, it returns an error code.
        /// </returns>
        public int OnShow(int fShow)
        {
            // Only zero counts as hidden; every non-zero value from the frame sets IsVisible to
            // true.
            IsVisible = (fShow != 0);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Sent after the tool window frame is sized. Gives the tool window an opportunity to update its appearance with regard to its new size.
        /// </summary>
        /// <param name="x">The x position of the tool window rectangle.</param>
        /// <param name="y">The y position of the tool window rectangle.</param>
        /// <param name="w">The width of the tool window rectangle.</param>
        /// <param name="h">The height of the tool window rectangle.</param>
        /// <returns>
        /// If the method succeeds, it returns <see cref="F:Microsoft.VisualStudio.VSConstants.S_OK"></see>. If it fails, it returns an error code.
        /// </returns>
        public int OnSize(int x, int y, int w, int h)
        {
            // The pane takes no action on resize and reports success.
            return VSConstants.S_OK;
        }

        #endregion

        /// <summary>
        /// Clears the sync controls.
        /// </summary>
        internal void ClearSyncControls()
        {
            // Clearing is delegated entirely to the hosted control; the pane keeps no state of its
            // own for it.
            this._syncControl.ClearControls();
        }
    }
}
