/*
 * Provides a physical folder node for the project hierarchy. The directory is created on disk at
 * construction if it is missing, and the node has its own icon, property object and automation
 * object. Command status hides exclude, include, cut, copy, paste, rename and add-new, enables
 * add-existing, open-in-Explorer and show-all-files, and refuses new-folder. Commands of the
 * guidSitecoreProjectSitecoreRoles group are enabled only when the root's InstallSitecoreConnector
 * is set and ExtensibilitySupport.IsDebuggingProgram returns false. Only nested folders of this
 * type can be removed from the project, and Remove deletes the folder from storage when asked.
 */
#region

using System;
using System.IO;
using System.Runtime.InteropServices;
using EnvDTE;
using SollaRo.SitecoreProject.VSIP.Automation;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;
using Microsoft.VisualStudio.Shell.Interop;
using VSLangProj;

#endregion

namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    [CLSCompliant(false)]
    [ComVisible(true)]
    public class SitecoreRolesFolderNode : FolderNode
    {
        private SitecoreProjectNode _root;

        /// <summary>
        /// Url is set by the base constructor from relativePath, so the check runs after the base
        /// setup. Directory.CreateDirectory also creates any missing parent directories.
        /// </summary>
        public SitecoreRolesFolderNode(SitecoreProjectNode root, string relativePath)
            : base(root, relativePath, null)
        {
            if (!Directory.Exists(Url))
            {
                Directory.CreateDirectory(Url);
            }

            _root = root;
        }

        public override int SortPriority
        {
            // Same priority as the additional-files folder.
            get { return 300; }
        }

        public override Guid ItemTypeGuid
        {
            get { return VSConstants.GUID_ItemType_PhysicalFolder; }
        }

        public override int MenuCommandId
        {
            get { return VsMenus.IDM_VS_CTXT_FOLDERNODE; }
        }

        public override string GetEditLabel()
        {
            // A null edit label keeps the folder from being renamed in place.
            return null;
        }

        /// <summary>
        /// Remove-from-project is allowed only when the parent is also a SitecoreRolesFolderNode,
        /// so a top-level roles folder cannot be removed. Every other delete operation is refused.
        /// </summary>
        protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_RemoveFromProject)
            {
                return Parent is SitecoreRolesFolderNode;
            }
            return false;
        }

        protected override NodeProperties CreatePropertiesObject()
        {
            return new SitecoreRolesProperties(this);
        }

        /// <summary>
        /// Without a backing item there is nothing to exclude, so success is reported directly.
        /// </summary>
        protected override int ExcludeFromProject()
        {
            if (ItemNode.Item == null)
            {
                return VSConstants.S_OK;
            }
            return base.ExcludeFromProject();
        }

        public override object GetIconHandle(bool open)
        {
            // The same icon is returned whether the folder is shown open or closed.
            return IconManager.GetIconHandle(IconManager.TDSIcons.SitecoreRoles);
        }

        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID) cmd)
                {
                    case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                            return VSConstants.S_OK;
                        }
                    case VSConstants.VSStd2KCmdID.SHOWALLFILES:
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            // LATCHED draws the command as toggled on while the project's
                            // ShowAllFilesFlag is set. The cast requires the project manager to be
                            // a SitecoreProjectNode.
                            if (((SitecoreProjectNode) ProjectMgr).ShowAllFilesFlag)
                            {
                                result |= QueryStatusResult.LATCHED;
                            }

                            return VSConstants.S_OK;
                        }
                    case VSConstants.VSStd2KCmdID.INCLUDEINPROJECT:
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                            return VSConstants.S_OK;
                        }
                    case VSConstants.VSStd2KCmdID.OPENFOLDERINEXPLORER:
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;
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
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                            return VSConstants.S_OK;
                        }
                    case VSConstants.VSStd97CmdID.Rename:
                    case VSConstants.VSStd97CmdID.AddNewItem:
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                            return VSConstants.S_OK;
                        }
                    // Add-existing is the only add command left enabled; its execution is handled
                    // by the base.
                    case VSConstants.VSStd97CmdID.AddExistingItem:
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;
                        }
                    // Returns the not-supported error code directly, leaving result untouched.
                    case VSConstants.VSStd97CmdID.NewFolder:
                        {
                            // We don't want to create folders from this item
                            return VSConstants.OLECMDERR_E_NOTSUPPORTED;
                        }
                    default:
                        break;
                }
            }
            else if (cmdGroup == GuidList.guidSitecoreProjectSitecoreRoles)
            {
                // Commands of this group are always reported supported but are enabled only when
                // the root's InstallSitecoreConnector is true and
                // ExtensibilitySupport.IsDebuggingProgram returns false.
                result |= QueryStatusResult.SUPPORTED;

                SitecoreProjectNode root = ProjectMgr as SitecoreProjectNode;
                if (root.InstallSitecoreConnector && !ExtensibilitySupport.IsDebuggingProgram())
                {
                    result |= QueryStatusResult.ENABLED;
                }

                return VSConstants.S_OK;
            }

            // Reached by unlisted commands of the 2K and 97 sets and by every other command group.
            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        /// <summary>
        /// Only open-in-Explorer is handled here, through Support.OpenWindowsExplorer; every other
        /// command goes to the base.
        /// </summary>
        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID) cmd)
                {
                    case VSConstants.VSStd2KCmdID.OPENFOLDERINEXPLORER:
                        {
                            Support.OpenWindowsExplorer(this);
                            return VSConstants.S_OK;
                        }
                }
            }
            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        /// <summary>Deletes the item corresponding to this hierarchy node from 
        /// storage. If deleteFromStorage is true then the item is deleted
        /// otherwise it is simply removed from the hierarchy</summary>
        /// <param name="removeFromStorage"></param>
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

            // If the file is open we should close it or cancel the operation.
            DocumentManager manager = GetDocumentManager();
            if (manager != null)
            {
                int close = manager.Close(removeFromStorage ? __FRAMECLOSE.FRAMECLOSE_NoSave : __FRAMECLOSE.FRAMECLOSE_PromptSave);
                if (close == VSConstants.E_ABORT)
                {
                    return;
                }
            }

            // Some of the checks are done, notify the tracker of the intention to remove...
            // If checks failed we'll still be in square one nevertheless it seems to be the 
            // right thing to do because we don't know where the failure came from - if it 
            // came from QueryEditQuerySave for instance and we do not call the notification further 
            // confusion will be created when some components that have registered for 
            // the notification will never get the matching close notification.
            if (!ProjectMgr.QueryEditProjectFile(false))
            {
                throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
            }

            // do the Remove
            OnItemDeleted();

            // Remove node and its children from hierarchy.
            HierarchyNode child = FirstChild;
            // Children are removed with the same flag before this node detaches from its parent.
            while (child != null)
            {
                child.Remove(removeFromStorage);
                child = child.NextSibling;
            }
            if (Parent != null)
            {
                Parent.RemoveChild(this);
            }

            // The path is read again after detaching, and this copy is what DeleteFromStorage
            // gets. The tracker notice below uses the path captured at the start.
            string docPath = GetMkDocument();
            if (removeFromStorage)
            {
                DeleteFromStorage(docPath);
            }

            // Close any open window for this node.
            CloseDocumentWindow(this);

            VSREMOVEFILEFLAGS[] removeFileFlags = GetRemoveFileFlags(filesToDelete);
            // The first remove flag is passed along with the original path.
            ProjectMgr.Tracker.OnItemRemoved(documentPath, removeFileFlags[0]);

            OnInvalidateItems(Parent);

            // Dispose the node now that it has been removed from the hierarchy
            Dispose(true);
        }

        /// <summary>
        /// Returns null once the project is missing or closed. Otherwise the node is wrapped with
        /// the project's automation object, which arrives as null if that object is not an
        /// OAProject.
        /// </summary>
        public override object GetAutomationObject()
        {
            if (ProjectMgr == null || ProjectMgr.IsClosed)
            {
                return null;
            }

            return new OASitecoreRolesFolderItem(ProjectMgr.GetAutomationObject() as OAProject, this);
        }
    }
}
