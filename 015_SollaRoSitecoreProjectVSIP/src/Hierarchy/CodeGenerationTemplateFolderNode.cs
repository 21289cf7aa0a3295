/*
 * Provides the fixed "Code Generation Templates" folder in the project tree and creates its
 * directory on disk at construction if the directory is missing. The node cannot be renamed and
 * hides cut, copy, paste and properties. It enables adding new or existing items through a custom
 * add-item dialog aimed at this folder, and it enables opening the folder in Windows Explorer.
 * Remove tears the folder down in a set order: ask the tracker, close open documents, check that
 * the project file can be edited, remove the children and detach from the parent, optionally
 * delete from disk, then notify the tracker and dispose.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Project;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    [CLSCompliant(false), System.Runtime.InteropServices.ComVisible(true)]
    public class CodeGenerationTemplateFolderNode : FolderNode
    {
        /// <summary>
        /// Keeps the project node passed to the constructor; the members shown here read ProjectMgr
        /// instead.
        /// </summary>
        private SitecoreProjectNode _root;

        /// <summary>
        /// Constructor for the CodeGenerationTemplateFolderNode
        /// </summary>
        public CodeGenerationTemplateFolderNode(SitecoreProjectNode root)
            : base(root, "Code Generation Templates", null)
        {
            //Lets check if the folder is created, else needs to  be created.
            if (!System.IO.Directory.Exists(this.Url))
            {
                // Url comes from the base FolderNode built from the folder name, so creating the
                // directory here ensures it exists before the node is used.
                System.IO.Directory.CreateDirectory(Url);
            }
            this._root = root;
        }

        public override int SortPriority
        {
            get
            {
                // Used by the hierarchy to order siblings; the Caption below is fixed regardless
                // of the folder's path.
                return 300;
            }
        }

        /// <summary>
        /// Name that appears in Solution Explorer.
        /// </summary>
        public override string Caption
        {
            get
            {
                return "Code Generation Templates";
            }
        }

        #region overridden properties
        /// <summary>
        /// Guid of the virtual folder type. 
        /// </summary>
        public override Guid ItemTypeGuid
        {
            get
            {
                return VSConstants.GUID_ItemType_VirtualFolder;
            }
        }

        /// <summary>
        /// Id of the context menu. 
        /// </summary>
        public override int MenuCommandId
        {
            get
            {
                return VsMenus.IDM_VS_CTXT_FOLDERNODE;
            }
        }
        #endregion

        #region overridden methods
        public override string GetEditLabel()
        {
            // Returning null leaves no label text to edit, so the caption cannot be renamed in
            // place.
            return null;
        }

        /// <summary>
        /// Code generation folder icon
        /// </summary>
        /// <param name="open"></param>
        /// <returns></returns>
        public override object GetIconHandle(bool open)
        {
            return IconManager.GetIconHandle(IconManager.TDSIcons.CodeGenerationFolder);
        }

        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                switch ((VSConstants.VSStd97CmdID)cmd)
                {

                    case VSConstants.VSStd97CmdID.Cut:
                    case VSConstants.VSStd97CmdID.Copy:
                    case VSConstants.VSStd97CmdID.Paste:
                    case VSConstants.VSStd97CmdID.Rename:
                        {
                            // Reporting these as supported but invisible keeps them off this
                            // node's menus rather than leaving the decision to the base class.
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                            return VSConstants.S_OK;
                        }
                    case VSConstants.VSStd97CmdID.AddNewItem:
                    case VSConstants.VSStd97CmdID.AddExistingItem:
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;
                        }
                    case VSConstants.VSStd97CmdID.NewFolder:
                        {
                            // NewFolder is reported as not supported, so this command offers no
                            // way to create subfolders here.
                            return (int)(OleConstants.OLECMDERR_E_NOTSUPPORTED);
                        }
                }
            }
            else if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {

                    case VSConstants.VSStd2KCmdID.CUT:
                    case VSConstants.VSStd2KCmdID.COPY:
                    case VSConstants.VSStd2KCmdID.PASTE:
                    case VSConstants.VSStd2KCmdID.PROPERTIES:
                        {
                            result |= QueryStatusResult.INVISIBLE;
                            return VSConstants.S_OK;
                        }
                    case VSConstants.VSStd2KCmdID.SHOWALLFILES:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;

                        // Show All Files appears pressed while the project's ShowAllFilesFlag is
                        // set.
                        if (((SitecoreProjectNode)ProjectMgr).ShowAllFilesFlag)
                        {
                            result |= QueryStatusResult.LATCHED;
                        }
                        return VSConstants.S_OK;
                    case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                        return VSConstants.S_OK;
                    case VSConstants.VSStd2KCmdID.OPENFOLDER:
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;
                        }
                }
            }

            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, System.IntPtr pvaIn, System.IntPtr pvaOut)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                switch ((VSConstants.VSStd97CmdID)cmd)
                {
                    case VSConstants.VSStd97CmdID.AddExistingItem:
                        {
                            // The add goes to whatever node the drag-target lookup returns. The
                            // custom dialog opens only when that node is a templates folder;
                            // otherwise the command falls through to the base handling.
                            CodeGenerationTemplateFolderNode targetFolder = this.GetDragTargetHandlerNode() as CodeGenerationTemplateFolderNode;
                            if (targetFolder != null)
                            {
                                return targetFolder.AddItemToHierarchy(HierarchyAddType.AddExistingItem);
                            }
                            break;
                        }
                }
            }
            else if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    case VSConstants.VSStd2KCmdID.OPENFOLDER:
                        // Opens this folder in Windows Explorer and reports the command as
                        // handled.
                        Support.OpenWindowsExplorer(this);
                        return VSConstants.S_OK;
                }
            }
            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        /// <summary>
        /// Opens the shell's add-item dialog with this node's ID as the target, so the chosen items
        /// are placed under this folder through the project's IVsProject3.
        /// </summary>
        protected override int AddItemToHierarchy(HierarchyAddType addType)
        {
            /* Have to do this manually,  because there is no AddItemWithSpecific in NewFolderNode that accepts a custom Dlg owner */
            IVsAddProjectItemDlg addDialog;
            string strFilter = string.Empty;
            Int32 iDontShowAgain;
            uint flags;
            IVsProject3 vsProject = (IVsProject3)this.ProjectMgr;
            // Browsing starts in the directory that holds the project file.
            string strBrowseLocation = System.IO.Path.GetDirectoryName(ProjectMgr.BaseURI.Uri.LocalPath);
            Guid projectGuid = this.ProjectMgr.ProjectGuid;
            addDialog = GetService(typeof(IVsAddProjectItemDlg)) as IVsAddProjectItemDlg;
            // New items get a suggested name and a location field; existing items allow multiple
            // selection and a filter that is remembered.
            if (addType == HierarchyAddType.AddNewItem)
            {
                flags = (uint)__VSADDITEMFLAGS.VSADDITEM_AddNewItems | (uint)__VSADDITEMFLAGS.VSADDITEM_SuggestTemplateName |
                (uint)__VSADDITEMFLAGS.VSADDITEM_ShowLocationField;
            }
            else
            {
                flags = (uint)__VSADDITEMFLAGS.VSADDITEM_AddExistingItems | (uint)__VSADDITEMFLAGS.VSADDITEM_AllowStickyFilter |
                    (uint)__VSADDITEMFLAGS.VSADDITEM_AllowMultiSelect | (uint)__VSADDITEMFLAGS.VSADDITEM_AllowHiddenTreeView;
            }
            // A failing HRESULT from the dialog becomes an exception; the dont-show-again output
            // is not used.
            ErrorHandler.ThrowOnFailure(addDialog.AddProjectItemDlg(this.ID, ref projectGuid, vsProject, flags, null, null,
                ref strBrowseLocation, ref strFilter, out iDontShowAgain));
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Delete this item, its children, and remove it from storage
        /// </summary>
        /// <param name="removeFromStorage"></param>
        public override void Remove(bool removeFromStorage)
        {
            // The folder's path is read before anything changes because the tracker is both asked
            // and later notified with it.
            string url = this.GetMkDocument();
            var filesToDelete = new string[] { url };
            VSQUERYREMOVEFILEFLAGS[] queryDeleteFlags = this.GetQueryRemoveFileFlags(filesToDelete);

            // If the tracker refuses the removal, nothing has changed yet, so returning leaves the
            // node intact.
            if (!this.ProjectMgr.Tracker.CanRemoveItems(filesToDelete, queryDeleteFlags))
            {
                return;
            }

            // close the document window if it is open and remove it from the RDT
            // do this before anything else while the hierarchy node is still intact
            DocumentManager manager = this.GetDocumentManager();
            if (manager != null)
            {
                // Deleting from disk prompts the user to save open documents, while a plain remove
                // closes them without saving; if the user aborts, removal stops before any change
                // is made.
                int hr = manager.Close(removeFromStorage ? __FRAMECLOSE.FRAMECLOSE_PromptSave : __FRAMECLOSE.FRAMECLOSE_NoSave);
                if (hr == VSConstants.E_ABORT)
                {
                    return;
                }
            }

            // Throws a prompt-save-cancelled exception when the project file cannot be edited,
            // before any node is touched.
            if (!this.ProjectMgr.QueryEditProjectFile(false))
            {
                throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
            }

            this.OnItemDeleted();
            // Each child is removed with the same removeFromStorage flag before the folder itself
            // is detached.
            for (HierarchyNode n = this.FirstChild; n != null; n = n.NextSibling)
            {
                // first ensure that removal on the children
                n.Remove(removeFromStorage);
            }

            if (this.Parent != null)
            {
                this.Parent.RemoveChild(this);
            }

            // now the childs are removed, remove the folder completely on disk
            string path = this.GetMkDocument();

            // Remove the entire directory ...
            if (removeFromStorage)
            {
                // Deletion runs after the children are gone, so the folder's own directory is
                // removed last.
                this.DeleteFromStorage(path);
            }

            // refresh the shell that a node was removed
            this.CloseDocumentWindow(this);

            // Only the first flag is used, because the tracker is notified about the single folder
            // path.
            VSREMOVEFILEFLAGS[] removeFlags = this.GetRemoveFileFlags(filesToDelete);

            // Notify the tracker that the item got removed
            this.ProjectMgr.Tracker.OnItemRemoved(url, removeFlags[0]);

            // The parent is invalidated so the shell redraws it, and the node is disposed last,
            // after every notification has used it.
            this.OnInvalidateItems(this.Parent);
            this.Dispose(true);
        }
        #endregion
    }
}
