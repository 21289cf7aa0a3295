/*
 * A fixed "Code Generation Templates" folder node that is not renamable. Its directory is created
 * on disk when the node is constructed. It allows adding new or existing items, refuses new
 * subfolders, hides Exclude, and offers Show All Files and opening the folder in the shell.
 * Removal follows a fixed order: the tracker must approve, open documents are closed, and the
 * project file must be editable. Only then are the children removed, the folder is detached and
 * optionally deleted from disk, the tracker is notified, and the node is disposed.
 */
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.IO;
using System.Runtime.InteropServices;
using VSLangProj;

namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// Represents a virtual folder that is to contain Code Generation Templates.
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class CodeGenerationTemplateFolderNode : FolderNode
    {
        private SitecoreProjectNode _root;
        /// <summary>
        /// The base constructor receives no project element. It runs first, so Url is already
        /// available when the directory check below runs.
        /// </summary>
        public CodeGenerationTemplateFolderNode(SitecoreProjectNode root)
            : base(root, "Code Generation Templates", null)
        {
            // The directory is created if missing, so later add and include operations find it on
            // disk.
            if (!Directory.Exists(this.Url))
                Directory.CreateDirectory(this.Url);

            this._root = root;
        }

        /// <summary>
        /// A fixed value used to order this node among its siblings in the tree.
        /// </summary>
        public override int SortPriority
        {
            get
            {
                return 300;
            }
        }

        public override string Caption
        {
            get { return "Code Generation Templates"; }
        }

        public override Guid ItemTypeGuid
        {
            get { return VSConstants.GUID_ItemType_VirtualFolder; }
        }

        public override int MenuCommandId
        {
            get
            {
                return VsMenus.IDM_VS_CTXT_FOLDERNODE;
            }
        }
        /// <summary>
        /// A null edit label means the caption cannot be edited in place, so the folder keeps its
        /// fixed name.
        /// </summary>
        public override string GetEditLabel()
        {
            return null;
        }
        public override object GetIconHandle(bool open)
        {
            return IconManager.GetIconHandle(SollaRo.SitecoreProject.VSIP.Utils.IconManager.TDSIcons.CodeGenerationFolder);
        }

        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                switch ((VSConstants.VSStd97CmdID)cmd)
                {
                    // Both add commands are enabled here, so templates can be placed directly in
                    // this folder.
                    case VSConstants.VSStd97CmdID.AddNewItem:
                    case VSConstants.VSStd97CmdID.AddExistingItem:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;

                    case VSConstants.VSStd97CmdID.NewFolder:
                        // Returned directly rather than passed to the base class, so no subfolders
                        // can be created inside this node.
                        return (int)(OleConstants.OLECMDERR_E_NOTSUPPORTED);
                }
            }
            else if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                VSConstants.VSStd2KCmdID cmdID = (VSConstants.VSStd2KCmdID)cmd;
                switch (cmdID)
                {
                    case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                        // The folder itself can never be excluded; the command is supported but
                        // hidden.
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                        return VSConstants.S_OK;

                    case VSConstants.VSStd2KCmdID.SHOWALLFILES:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;

                        // The cast requires the owning project to be a SitecoreProjectNode. The
                        // toggle shows as pressed while the project's show-all-files flag is set.
                        if (((SitecoreProjectNode)this.ProjectMgr).ShowAllFilesFlag)
                        {
                            result |= QueryStatusResult.LATCHED;
                        }
                        return VSConstants.S_OK;

                    case VSConstants.VSStd2KCmdID.OPENFOLDERINSHELL:
                        // Only the status is set here; ExecCommandOnNode below carries out the
                        // command.
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;
                }
            }

            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                VSConstants.VSStd2KCmdID cmdID = (VSConstants.VSStd2KCmdID)cmd;
                if (cmdID == VSConstants.VSStd2KCmdID.OPENFOLDERINSHELL)
                {
                    // Hands this node to Support.OpenWindowsExplorer and reports S_OK, bypassing
                    // the base handling.
                    Support.OpenWindowsExplorer(this);
                    return VSConstants.S_OK;
                }
            }

            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        public override void Remove(bool removeFromStorage)
        {
            string path = this.GetMkDocument();

            // Files
            string[] filesToRemove = new string[] { path };
            // The single path and its flags are first used to ask the project tracker whether
            // removal may proceed; a veto returns silently with nothing changed.
            VSQUERYREMOVEFILEFLAGS[] flags = this.GetQueryRemoveFileFlags(filesToRemove);

            // then validate if we can delete
            if (!this.ProjectMgr.Tracker.CanRemoveItems(filesToRemove, flags))
                return;

            DocumentManager manager = this.GetDocumentManager();
            if (manager != null)
            {
                // When deleting from disk, open documents are closed without saving; otherwise the
                // user is prompted. E_ABORT (the user cancelled) stops the removal.
                int hr = manager.Close(removeFromStorage ? __FRAMECLOSE.FRAMECLOSE_NoSave : __FRAMECLOSE.FRAMECLOSE_PromptSave);
                if (hr == VSConstants.E_ABORT)
                {
                    return;
                }
            }

            // The project file must be editable before anything is modified; if it is not, a COM
            // exception for OLE_E_PROMPTSAVECANCELLED is thrown.
            if (!ProjectMgr.QueryEditProjectFile(false))
                throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);

            this.OnItemDeleted();

            // Each child is removed with the same removeFromStorage choice, so a disk delete
            // cascades to the templates inside.
            HierarchyNode child = this.FirstChild;
            while (child != null)
            {
                child.Remove(removeFromStorage);
                child = child.NextSibling;
            }
            if (this.Parent != null)
            {
                this.Parent.RemoveChild(this);
            }

            // When removeFromStorage is set, the path is fetched again and deleted only after the
            // children and this node are detached.
            string url = GetMkDocument();
            if (removeFromStorage)
                DeleteFromStorage(url);

            CloseDocumentWindow(this);

            // Only one file was queried, so the tracker is told about it with the first and only
            // flag entry.
            VSREMOVEFILEFLAGS[] removeFlags = this.GetRemoveFileFlags(filesToRemove);
            this.ProjectMgr.Tracker.OnItemRemoved(path, removeFlags[0]);
            OnInvalidateItems(this.Parent);
            // The parent's items are invalidated so the tree refreshes; the node is then disposed
            // and must not be used afterwards.
            Dispose(true);
        }
    }
}
