/*
 * Provides a virtual folder node captioned "Additional Files" for a project hierarchy built on the
 * Microsoft.VisualStudio.Project classes. Its overrides fix its sort priority, item type, context
 * menu and property object, and limit its commands. It cannot be renamed, cut, copied, pasted or
 * given new items, and it can only be removed from the project. Remove asks the tracker, closes
 * open documents and checks that the project file can be edited. It then removes its children,
 * detaches from its parent, notifies the tracker and disposes itself. removeFromStorage only picks
 * the close mode and is passed on to the children.
 */
#region

using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

#endregion

namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    [ComVisible(true)]
    [CLSCompliant(false)]
    public class AdditionalFilesFolderNode : FolderNode
    {
        private SitecoreProjectNode _root;

        /// <summary>
        /// The base receives the literal name as its relative path and a null project element.
        /// </summary>
        public AdditionalFilesFolderNode(SitecoreProjectNode root)
            : base(root, "Additional Files", null)
        {
            _root = root;
        }

        public override int SortPriority
        {
            // Siblings are ordered by this value; SitecoreRolesFolderNode returns the same 300.
            get { return 300; }
        }

        public override string Caption
        {
            get { return "Additional Files"; }
        }

        public override Guid ItemTypeGuid
        {
            // The virtual-folder item type marks the node as having no directory on disk.
            get { return VSConstants.GUID_ItemType_VirtualFolder; }
        }

        public override int MenuCommandId
        {
            get { return VsMenus.IDM_VS_CTXT_FOLDERNODE; }
        }

        protected override NodeProperties CreatePropertiesObject()
        {
            return new AdditionalFilesProperties(this);
        }

        /// <summary>
        /// Without a backing item there is nothing in the project file to exclude, so success is
        /// reported without calling the base.
        /// </summary>
        protected override int ExcludeFromProject()
        {
            if (ItemNode.Item == null)
            {
                return VSConstants.S_OK;
            }
            return base.ExcludeFromProject();
        }

        /// <summary>
        /// Exclude is enabled only when a backing item exists and is hidden otherwise. Include is
        /// reported unsupported, and the listed edit and add commands of the 97 set are hidden. All
        /// other commands go to the base.
        /// </summary>
        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID) cmd)
                {
                    case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                        {
                            if (ItemNode != null && ItemNode.Item != null)
                            {
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            }
                            else
                            {
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                            }
                            return VSConstants.S_OK;
                        }
                    case VSConstants.VSStd2KCmdID.INCLUDEINPROJECT:
                        {
                            result |= QueryStatusResult.NOTSUPPORTED;
                            return VSConstants.S_OK;
                        }
                    default:
                        {
                            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
                        }
                }
            }
            else if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                switch ((VSConstants.VSStd97CmdID) cmd)
                {
                    case VSConstants.VSStd97CmdID.Cut:
                    case VSConstants.VSStd97CmdID.Copy:
                    case VSConstants.VSStd97CmdID.Paste:
                    case VSConstants.VSStd97CmdID.Rename:
                    case VSConstants.VSStd97CmdID.NewFolder:
                    case VSConstants.VSStd97CmdID.AddNewItem:
                    case VSConstants.VSStd97CmdID.AddExistingItem:
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                            return VSConstants.S_OK;
                        }
                    default:
                        {
                            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
                        }
                }
            }
            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            // Only remove-from-project is allowed; any other delete operation returns false.
            if (deleteOperation == __VSDELETEITEMOPERATION.DELETEITEM_RemoveFromProject)
            {
                return true;
            }
            return false;
        }

        public override string GetEditLabel()
        {
            // A null edit label means no in-place rename is offered.
            return null;
        }

        public override void Remove(bool removeFromStorage)
        {
            string documentPath = GetMkDocument();
            string[] filesToDelete = new string[1];
            filesToDelete[0] = documentPath;

            // If the tracker vetoes the removal, the method returns with nothing changed.
            VSQUERYREMOVEFILEFLAGS[] queryRemoveFlags = GetQueryRemoveFileFlags(filesToDelete);
            if (!ProjectMgr.Tracker.CanRemoveItems(filesToDelete, queryRemoveFlags))
            {
                return;
            }

            DocumentManager manager = GetDocumentManager();
            if (manager != null)
            {
                // Removing from storage closes open documents without saving; otherwise the user
                // is prompted, and cancelling that prompt (E_ABORT) stops the removal.
                int close = manager.Close(removeFromStorage
                    ? __FRAMECLOSE.FRAMECLOSE_NoSave
                    : __FRAMECLOSE.FRAMECLOSE_PromptSave);
                if (close == VSConstants.E_ABORT)
                {
                    return;
                }
            }

            // If the project file cannot be edited, the removal throws the save-cancelled COM
            // error after the documents are already closed.
            if (!ProjectMgr.QueryEditProjectFile(false))
            {
                throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
            }

            OnItemDeleted();

            // Children are removed with the same flag before this node leaves its parent.
            for (HierarchyNode child = FirstChild; child != null; child = child.NextSibling)
            {
                child.Remove(removeFromStorage);
            }
            if (Parent != null)
            {
                Parent.RemoveChild(this);
            }

            GetMkDocument();

            CloseDocumentWindow(this);

            VSREMOVEFILEFLAGS[] removeFileFlags = GetRemoveFileFlags(filesToDelete);
            // The tracker is told about the path captured at the start, because the node is
            // detached by now.
            ProjectMgr.Tracker.OnItemRemoved(documentPath, removeFileFlags[0]);

            OnInvalidateItems(Parent);

            // Disposed last, after every step that still uses the node.
            Dispose(true);
        }
    }
}
