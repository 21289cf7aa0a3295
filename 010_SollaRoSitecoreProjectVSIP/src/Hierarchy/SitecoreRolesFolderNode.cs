using System;
using System.IO;
using System.Runtime.InteropServices;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    /// <summary>
    /// Defines the SitecoreRoles hierarchy node
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class SitecoreRolesFolderNode : FolderNode
    {
        SitecoreProjectNode _root;

        /// <summary>
        /// Constructor for the SitecoreRolesFolderNode
        /// </summary>
        public SitecoreRolesFolderNode(SitecoreProjectNode root, string relativePath)
            : base(root, relativePath, null)
        {
            if (!Directory.Exists(this.Url))
            {
                Directory.CreateDirectory(this.Url);
            }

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
        /// Returns the item type guid for the SitecoreRoles hierarchy node
        /// </summary>
        public override Guid ItemTypeGuid
        {
            get { return VSConstants.GUID_ItemType_PhysicalFolder; }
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
        /// Returns the edit label of the Hierarchy node
        /// </summary>
        /// <returns>The edit label of a node. returning null cancels label edit.</returns>
        public override string GetEditLabel()
        {
            return null;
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
                if (this.Parent is SitecoreRolesFolderNode)
                {
                    return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Overridden method for assigning the SitecoreRolesProperties node
        /// </summary>
        protected override NodeProperties CreatePropertiesObject()
        {
            return new SitecoreRolesProperties(this);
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

        /// <summary>
        /// Get the SitecoreRole folder icon
        /// </summary>
        /// <param name="open"></param>
        /// <returns></returns>
        public override object GetIconHandle(bool open)
        {
            return IconManager.GetIconHandle(IconManager.TDSIcons.SitecoreRoles);
        }

        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                        result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE);
                        return VSConstants.S_OK;

                    case VSConstants.VSStd2KCmdID.SHOWALLFILES:
                        result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED);
                        if (((SitecoreProjectNode) ProjectMgr).ShowAllFilesFlag)
                        {
                            result |= QueryStatusResult.LATCHED;
                        }
                        return VSConstants.S_OK;

                    case (VSConstants.VSStd2KCmdID)1550:
                        result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE);
                        return VSConstants.S_OK;

                    case (VSConstants.VSStd2KCmdID)VsCommands2K.OPENFOLDERINEXPLORER:
                        result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED);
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
                    case VSConstants.VSStd97CmdID.AddNewItem:
                        result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE);
                        return VSConstants.S_OK;

                    case VSConstants.VSStd97CmdID.AddExistingItem:
                        result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED);
                        return VSConstants.S_OK;

                    case VSConstants.VSStd97CmdID.NewFolder:
                        return OleConstants.OLECMDERR_E_NOTSUPPORTED;
                }
            }
            else if (cmdGroup == GuidList.guidSitecoreProjectSitecoreRoles)
            {
                result |= QueryStatusResult.SUPPORTED;

                if ((ProjectMgr as SitecoreProjectNode).InstallSitecoreConnector && !ExtensibilitySupport.IsDebuggingProgram())
                {
                    result |= QueryStatusResult.ENABLED;
                }
                return VSConstants.S_OK;
            }

            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }


        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    case (VSConstants.VSStd2KCmdID)VsCommands2K.OPENFOLDERINEXPLORER:
                        Support.OpenWindowsExplorer(this);
                        return VSConstants.S_OK;
                }
            }

            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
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

            // Remove only physical directory and its content. "Directory" nodes do not support other types of storage.
            string url = this.GetMkDocument();
            if (removeFromStorage)
            {
                this.DeleteFromStorage(url);
            }

            // this assumes the files are no longer being referenced (windows closed)
            // Close the own document window
            this.CloseDocumentWindow(this);

            VSREMOVEFILEFLAGS[] removeFlags = this.GetRemoveFileFlags(filesToDelete);
            ProjectMgr.Tracker.OnItemRemoved(documentMoniker, removeFlags[0]);
            this.OnInvalidateItems(this.Parent);

            this.Dispose(true);
        }

        public override object GetAutomationObject()
        {
            if (this.ProjectMgr == null || this.ProjectMgr.IsClosed)
            {
                return null;
            }

            return new Automation.OASitecoreRolesFolderItem(this.ProjectMgr.GetAutomationObject() as OAProject, this);
        }
        #endregion
    }
}
