using System;
using System.Runtime.InteropServices;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    /// <summary>
    /// Defines the Additional Files hierarchy node
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class AdditionalFilesFolderNode : FolderNode
    {
        SitecoreProjectNode _root;

        /// <summary>
        /// Constructor for the AdditionalFilesFolderNode
        /// </summary>
        public AdditionalFilesFolderNode(SitecoreProjectNode root)
            : base(root, "Additional Files", null)
        {
            this._root = root;
        }

        #region properties

        public override int SortPriority
        {
            get
            {
                return 300;
            }
        }

        /// <summary>
        /// Name of the folder is always Additional Files since the folder is not really used as a system folder, but just a tree structure for the files contained
        /// </summary>
        public override string Caption
        {
            get { return "Additional Files"; }
        }

        /// <summary>
        /// Returns the item type guid for the Additional Files hierarchy node
        /// </summary>
        public override Guid ItemTypeGuid
        {
            get { return VSConstants.GUID_ItemType_VirtualFolder; }
        }

        /// <summary>
        /// Returns the context menu item id
        /// </summary>
        public override int MenuCommandId
        {
            //This ID tells which context menu should be displayed for folder node when item is selected in solution explorer.
            get { return VsMenus.IDM_VS_CTXT_FOLDERNODE; }
        }

        #endregion

        #region overridden methods

        /// <summary>
        /// Overridden method for assigning the AdditionalFilesProperties node
        /// </summary>
        protected override NodeProperties CreatePropertiesObject()
        {
            return new AdditionalFilesProperties(this);
        }

        /// <summary>
        /// Overridden method excludes the node item from the project
        /// </summary>
        /// <returns></returns>
        protected override int ExcludeFromProject()
        {
            if (ItemNode.Item == null)
            {
                return VSConstants.S_OK;
            }
            return base.ExcludeFromProject();
        }

        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                        if (ItemNode != null && ItemNode.Item != null)
                        {
                            result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED);
                        }
                        else
                        {
                            result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE);
                        }
                        return VSConstants.S_OK;

                    case (VSConstants.VSStd2KCmdID)1550: // Too slow.
                        result |= QueryStatusResult.NOTSUPPORTED;
                        return VSConstants.S_OK;
                }
            }
            else if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                switch ((VSConstants.VSStd97CmdID)cmd)
                {
                    case VSConstants.VSStd97CmdID.Copy:
                    case VSConstants.VSStd97CmdID.Cut:
                    case VSConstants.VSStd97CmdID.Paste:
                    case VSConstants.VSStd97CmdID.Rename:
                        result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE);
                        return VSConstants.S_OK;

                    case VSConstants.VSStd97CmdID.AddNewItem:
                    case VSConstants.VSStd97CmdID.AddExistingItem:
                    case VSConstants.VSStd97CmdID.NewFolder:
                        result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE);
                        return VSConstants.S_OK;
                }
            }

            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        /// <summary>
        /// Defines the flag of deleted item
        /// </summary>
        /// <param name="deleteOperation"></param>
        /// <returns></returns>
        protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the edit label of the Hierarchy node
        /// </summary>
        /// <returns>The edit label of a node. returning null cancels label edit.</returns>
        public override string GetEditLabel()
        {
            return null;
        }
        #endregion

        #region overriden methods
        /// <summary>
        /// Removes or excludes the folder and the child nodes
        /// </summary>
        /// <param name="removeFromStorage">true if file should be deleted from store; false to keep the file in the store</param>
        public override void Remove(bool removeFromStorage)
        {
            string documentMoniker = GetMkDocument();
            string[] filesToDelete = new string[] { documentMoniker };
            VSQUERYREMOVEFILEFLAGS[] queryRemoveFlags = GetQueryRemoveFileFlags(filesToDelete);
            if (!ProjectMgr.Tracker.CanRemoveItems(filesToDelete, queryRemoveFlags))
            {
                return;
            }

            // Close any open document windows
            DocumentManager documentMgr = this.GetDocumentManager();
            if (documentMgr != null)
            {
                int queryCloseResult = documentMgr.Close(removeFromStorage ? __FRAMECLOSE.FRAMECLOSE_NoSave : __FRAMECLOSE.FRAMECLOSE_PromptSave);
                if (queryCloseResult == VSConstants.E_ABORT)
                {
                    return;
                }
            }

            // Verify that the project can be changed
            if (!ProjectMgr.QueryEditProjectFile(false))
            {
                throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
            }

            this.OnItemDeleted();

            // Recursively remove all children
            for (HierarchyNode child = this.FirstChild; child != null; child = child.NextSibling)
            {
                child.Remove(removeFromStorage);
            }

            // Remove from parent
            if (this.Parent != null)
            {
                this.Parent.RemoveChild(this);
            }

            string url = this.GetMkDocument();

            // this assumes the files are no longer being referenced (windows closed)
            // Close the own document window
            this.CloseDocumentWindow(this);

            VSREMOVEFILEFLAGS[] removeFlags = this.GetRemoveFileFlags(filesToDelete);
            ProjectMgr.Tracker.OnItemRemoved(documentMoniker, removeFlags[0]);
            this.OnInvalidateItems(this.Parent);

            this.Dispose(true);
        }
        #endregion
    }
}
