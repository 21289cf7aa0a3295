/*
 * Fixed "Code Generation Templates" folder in the project tree, created on disk if missing and
 * reported as a virtual folder with its own icon. Its command set is narrow: adding new or
 * existing items and opening the folder in Explorer are enabled, while new subfolders, rename,
 * clipboard and exclude are hidden or unsupported. Add Existing Item goes through the drag target
 * node to AddItemToHierarchy, which opens the Visual Studio add-item dialog with this node as the
 * destination. Remove runs a fixed sequence of tracker query, document close, project file
 * checkout, child removal and tracker notification, and a veto in any of the first three steps
 * stops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.IO;
using System.Runtime.InteropServices;

namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    [CLSCompliant(false)]
    [ComVisible(true)]
    public class CodeGenerationTemplateFolderNode : FolderNode
    {
        // Frame close flags used when the folder's document is closed on removal.
        private const __FRAMECLOSE PromptSaveCloseFlags = __FRAMECLOSE.FRAMECLOSE_PromptSave;
        private const __FRAMECLOSE NoSaveCloseFlags = __FRAMECLOSE.FRAMECLOSE_NoSave;

        private SitecoreProjectNode _root;

        /// <summary>
        /// The base constructor gets the fixed relative path. The directory at Url is created when
        /// it doesn't exist, so even a fresh project has a real folder behind this node.
        /// </summary>
        public CodeGenerationTemplateFolderNode(SitecoreProjectNode root)
            : base(root, "Code Generation Templates", null)
        {
            if (!Directory.Exists(this.Url))
            {
                Directory.CreateDirectory(this.Url);
            }

            this._root = root;
        }

        /// <summary>
        /// Fixed value that is compared with the SortPriority of other nodes to place this folder
        /// among its siblings.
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
            get
            {
                return "Code Generation Templates";
            }
        }

        /// <summary>
        /// The folder is reported with the virtual-folder item type rather than as a physical
        /// folder.
        /// </summary>
        public override Guid ItemTypeGuid
        {
            get
            {
                return VSConstants.GUID_ItemType_VirtualFolder;
            }
        }

        public override int MenuCommandId
        {
            get
            {
                return VsMenus.IDM_VS_CTXT_FOLDERNODE;
            }
        }

        /// <summary>
        /// Returning no edit label leaves nothing to edit in place; Rename is also hidden in
        /// QueryStatusOnNode.
        /// </summary>
        public override string GetEditLabel()
        {
            return null;
        }
        public override object GetIconHandle(bool open)
        {
            return IconManager.GetIconHandle(IconManager.TDSIcons.CodeGenerationFolder);
        }

        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                switch ((VsCommands)cmd)
                {
                    case VsCommands.AddNewItem:
                    case VsCommands.AddExistingItem:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;
                    // NewFolder returns not-supported without touching result, so the base handler
                    // never enables it and no subfolders can be created here.
                    case VsCommands.NewFolder:
                        return OleConstants.OLECMDERR_E_NOTSUPPORTED;
                    // Clipboard commands and Rename are marked supported but invisible, which
                    // hides them on this node.
                    case VsCommands.Copy:
                    case VsCommands.Cut:
                    case VsCommands.Paste:
                    case VsCommands.Rename:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                        return VSConstants.S_OK;
                }
            }

            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VsCommands2K)cmd)
                {
                    case VsCommands2K.CUT:
                    case VsCommands2K.COPY:
                    case VsCommands2K.PASTE:
                    // In the 2K set these commands get only INVISIBLE, without SUPPORTED, and
                    // return before the base handler runs.
                    case VsCommands2K.ORDERWINDOWREFERENCES:
                        result |= QueryStatusResult.INVISIBLE;
                        return VSConstants.S_OK;
                    case VsCommands2K.SHOWALLFILES:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        if (((SitecoreProjectNode)this.ProjectMgr).ShowAllFilesFlag)
                        {
                            result |= QueryStatusResult.LATCHED;
                        }
                        return VSConstants.S_OK;
                    // The folder itself can never be excluded; the command is supported but
                    // hidden.
                    case VsCommands2K.EXCLUDEFROMPROJECT:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                        return VSConstants.S_OK;
                    case VsCommands2K.OPENFOLDERINEXPLORER:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;
                }
            }

            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                switch ((VsCommands)cmd)
                {
                    case VsCommands.AddExistingItem:
                        // The command is handled here only when the drag target node is a
                        // CodeGenerationTemplateFolderNode, so chosen files go through this
                        // class's AddItemToHierarchy; any other target breaks out to the base
                        // handler.
                        var drag = this.GetDragTargetHandlerNode() as CodeGenerationTemplateFolderNode;
                        if (drag != null)
                        {
                            return drag.AddItemToHierarchy(Microsoft.VisualStudio.Project.HierarchyAddType.AddExistingItem);
                        }
                        break;
                }
            }
            else if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VsCommands2K)cmd)
                {
                    case VsCommands2K.OPENFOLDERINEXPLORER:
                        Support.OpenWindowsExplorer(this);
                        return VSConstants.S_OK;
                }
            }

            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        protected override int AddItemToHierarchy(HierarchyAddType addType)
        {
            // The dialog starts in the folder of the project file, not in this folder's own
            // directory, and it opens with an empty filter.
            string strFilter = string.Empty;

            //Prefill absolute path
            string initialDirectory = Path.GetDirectoryName(this.ProjectMgr.BaseURI.Uri.LocalPath);

            //Get add item dialog
            IVsAddProjectItemDlg addItemDialog = GetService(typeof(IVsAddProjectItemDlg)) as IVsAddProjectItemDlg;

            //Get output vars
            int dlgResult = 0;      //Standard OK/CANCEL
            uint flags = 0;
            // New-item mode lets the dialog suggest a template name; existing-item mode allows
            // multi-select and a sticky filter and leaves link handling to the project.
            if (addType == HierarchyAddType.AddNewItem)
            {
                //Display in "Add Item" mode
                flags = (uint)(__VSADDITEMFLAGS.VSADDITEM_AddNewItems | __VSADDITEMFLAGS.VSADDITEM_SuggestTemplateName | __VSADDITEMFLAGS.VSADDITEM_AllowHiddenTreeView);
            }
            else
            {
                //Display in "Add Existing Item" mode
                flags = (uint)(__VSADDITEMFLAGS.VSADDITEM_AddExistingItems | __VSADDITEMFLAGS.VSADDITEM_ProjectHandlesLinks | __VSADDITEMFLAGS.VSADDITEM_AllowMultiSelect | __VSADDITEMFLAGS.VSADDITEM_AllowStickyFilter);
            }

            Guid projectGuid = this.ProjectMgr.ProjectGuid;

            // Passing this node's ID as the location puts the chosen items under this folder. A
            // failing HRESULT throws, but the OK/Cancel value in dlgResult is ignored, so S_OK is
            // returned either way.
            ErrorHandler.ThrowOnFailure(addItemDialog.AddProjectItemDlg(this.ID, ref projectGuid, this.ProjectMgr, flags, null, null, ref initialDirectory, ref strFilter, out dlgResult));
            return VSConstants.S_OK;
        }

        public override void Remove(bool removeFromStorage)
        {
            // the user has no "undo" now is time to show the dialog.
            string url = this.GetMkDocument();
            // The tracker is asked first with a one-element list, and if any listener vetoes, the
            // method returns with nothing changed.
            string[] items = new string[] { url };
            VSQUERYREMOVEFILEFLAGS[] queryRemoveFlags = this.GetQueryRemoveFileFlags(items);
            if (!this.ProjectMgr.Tracker.CanRemoveItems(items, queryRemoveFlags))
            {
                return;
            }

            // Close the document if it has a manager.
            DocumentManager manager = this.GetDocumentManager();
            if (manager != null)
            {
                // Keeping files uses PromptSaveCloseFlags and deleting them uses NoSaveCloseFlags.
                // An E_ABORT from Close ends the removal before the project file is checked out.
                if (manager.Close(!removeFromStorage ? PromptSaveCloseFlags : NoSaveCloseFlags) == VSConstants.E_ABORT)
                {
                    return;
                }
            }

            // Check out the project file.
            if (!this.ProjectMgr.QueryEditProjectFile(false))
            {
                // A refused checkout becomes an exception built from OLE_E_PROMPTSAVECANCELLED,
                // raised after the document may already have been closed.
                throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
            }

            this.OnItemDeleted();

            // Remove children and then the item from the hierarchy.
            var currentChild = this.FirstChild;
            // Each child is removed with the same removeFromStorage value before this node is
            // detached from its parent.
            while (currentChild != null)
            {
                currentChild.Remove(removeFromStorage);
                currentChild = currentChild.NextSibling;
            }

            if (this.Parent != null)
            {
                this.Parent.RemoveChild(this);
            }

            // The path is read again after detaching, and this is the path that gets deleted; the
            // tracker below is told about the url captured at the start.
            string fileToRemove = this.GetMkDocument();

            if (removeFromStorage)
            {
                this.DeleteFromStorage(fileToRemove);
            }

            this.CloseDocumentWindow(this);
            VSREMOVEFILEFLAGS[] removeFlags = this.GetRemoveFileFlags(items); // tracker does not support per item flags
            // Only the first flag is used because items holds just this folder's path.
            this.ProjectMgr.Tracker.OnItemRemoved(url, removeFlags[0]);

            // Dispose runs last, after every step that still reads this node's path and its former
            // parent.
            this.OnInvalidateItems(this.Parent);

            this.Dispose(true);
        }

    }
}
