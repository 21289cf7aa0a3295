using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;
using Microsoft.VisualStudio.Shell.Interop;
using System.IO;
using Microsoft.VisualStudio;
using SollaRo.SitecoreProject.VSIP.Automation;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    /// <summary>
    /// contains the specific implementaions for a SitecoreRole file hierarchy node item
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class SitecoreRoleNode : FileNode, ISpecialTDSFolder
    {
        #region properties

        /// <summary>
        /// If set, this url is used in place of the url of the file
        /// </summary>
        public string VirtualUrl { get; set; }

        /// <summary>
        /// Gets the url of the file the node represents.
        /// </summary>
        public override string Url
        {
            get
            {
                if (!string.IsNullOrEmpty(VirtualUrl))
                {
                    return VirtualUrl;
                }
                return base.Url;
            }
        }

        #endregion

        #region construction

        /// <summary>
        /// Constructor for the SitecoreRoleNode
        /// </summary>
        /// <param name="root"></param>
        /// <param name="element"></param>
        public SitecoreRoleNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }
        #endregion

        #region Public Methods
        public override string Caption
        {
            get
            {
                if (!string.IsNullOrEmpty(VirtualUrl))
                {
                    return System.IO.Path.GetFileName(VirtualUrl);
                }

                string caption = base.Caption;
                if (caption.ToLower().EndsWith(".role"))
                {
                    caption = caption.Substring(0, caption.Length - ".role".Length);
                }
                return caption;
            }
        }

        /// <summary>
        /// Creates the properties object for the SitecoreRoleNode project node
        /// </summary>
        protected override NodeProperties CreatePropertiesObject()
        {
            return new CodeGenerationTemplateProperties(this);
        }

        /// <summary>
        /// Gets the icon for the Sitecore Role Node
        /// </summary>
        /// <param name="open"></param>
        /// <returns></returns>
        public override object GetIconHandle(bool open)
        {
            if (ItemNode.IsVirtual)
            {
                return IconManager.GetIconHandle(IconManager.TDSIcons.VirtualIcon);
            }
            
            return IconManager.GetIconHandle(IconManager.TDSIcons.SitecoreRole);
        }

        /// <summary>
        /// Exludes the item from the project tree.
        /// </summary>
        /// <returns>S_OK if the delete operation should not be accompanied by the removal of the node from the hierarchy, 
        /// S_FALSE to remove it from the project</returns>
        protected override int ExcludeFromProject()
        {
            if (ItemNode.Item == null)
            {
                return VSConstants.S_OK;
            }
            return base.ExcludeFromProject();
        }

        /// <summary>
        /// Handles the query of the status
        /// </summary>
        /// <param name="cmdGroup"></param>
        /// <param name="cmd"></param>
        /// <param name="pCmdText"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                switch ((VSConstants.VSStd97CmdID)cmd)
                {
                    case VSConstants.VSStd97CmdID.Copy:
                    case VSConstants.VSStd97CmdID.Cut:
                    case VSConstants.VSStd97CmdID.Paste:
                    case VSConstants.VSStd97CmdID.Rename:
                    
                        result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE);
                        return VSConstants.S_OK;
                }
            }
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                        if (ItemNode.Item != null)
                        {
                            result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED);
                        }
                        else
                        {
                            result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE);
                        }

                        return VSConstants.S_OK;

                    case VSConstants.VSStd2KCmdID.INCLUDEINPROJECT:
                        if (ItemNode.Item == null)
                        {
                            result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED);
                        }
                        else
                        {
                            result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE);
                        }
                        return VSConstants.S_OK;

                    case VSConstants.VSStd2KCmdID.SHOWALLFILES:
                        result |= (QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED);
                        if (((SitecoreProjectNode) ProjectMgr).ShowAllFilesFlag)
                        {
                            result |= QueryStatusResult.LATCHED;
                        }
                        return VSConstants.S_OK;

                    case VSConstants.VSStd2KCmdID.CUT:
                    case VSConstants.VSStd2KCmdID.COPY:
                    case VSConstants.VSStd2KCmdID.PASTE:
                    case (VSConstants.VSStd2KCmdID)1550:
                        result |= QueryStatusResult.INVISIBLE;
                        return VSConstants.S_OK;
                }
            }

            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        /// <summary>
        /// Handles commands 
        /// </summary>
        /// <param name="cmdGroup"></param>
        /// <param name="cmd"></param>
        /// <param name="nCmdexecopt"></param>
        /// <param name="pvaIn"></param>
        /// <param name="pvaOut"></param>
        /// <returns></returns>
        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    case VSConstants.VSStd2KCmdID.INCLUDEINPROJECT:
                        ((SitecoreProjectNode)ProjectMgr).IncludeInProject(this, false, true);
                        UIHierarchyUtilities.GetUIHierarchyWindow(ProjectMgr.Site, SolutionExplorer).ExpandItem(ProjectMgr, ID, EXPANDFLAGS.EXPF_SelectItem);

                        return VSConstants.S_OK;
                }
            }

            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage)
            {
                return true;
            }

            return false;
        }

        #region nonstandard methods

        /// <summary>
        /// Recursively walks the folder nodes and clear all properties that points to the specific node.
        /// </summary>
        /// <param name="hierarchyNode">Node that should be removed from other nodes</param>
        private void RemoveReferenceToTTFile(HierarchyNode hierarchyNode)
        {
            for (HierarchyNode n = hierarchyNode.FirstChild; n != null; n = n.NextSibling)
            {
                SitecoreItemNode node = n as SitecoreItemNode;
                if (node != null)
                {
                    RemoveReferenceToTTFile(node);

                    if (node.CodeGenTemplate == this.FileName)
                    {
                        node.CodeGenTemplate = null;
                    }
                }
            }
        }
        #endregion
        #endregion

        public override object GetAutomationObject()
        {
            if (this.ProjectMgr == null || this.ProjectMgr.IsClosed)
            {
                return null;
            }

            return new OASitecoreRoleItem(this.ProjectMgr.GetAutomationObject() as OAProject, this);
        }

        internal bool QueryEditFiles()
        {
            IVsQueryEditQuerySave2 queryEditQuerySave = ProjectMgr.GetService(typeof(SVsQueryEditQuerySave)) as IVsQueryEditQuerySave2;
            if (queryEditQuerySave != null)
            {
                string fileUrl = this.Url;

                // Check the status of the recently updated files.
                // Note that files could be checked out, not under source control, yet be read only. 
                // The only ones we are interested in are the ones that are under source control and checked in.

                // if any of the file is under source control and checked in then we need to do a check out
                tagVSQueryEditFlags queryEditFlag = 0;
                uint result;
                uint EditVerdict;
                string[] Files = new string[1];
                Files[0] = fileUrl;
                uint[] Flags = new uint[1];
                VSQEQS_FILE_ATTRIBUTE_DATA[] pFileInfo = new VSQEQS_FILE_ATTRIBUTE_DATA[1];
                queryEditQuerySave.QueryEditFiles((uint)queryEditFlag, 1, Files, Flags, pFileInfo, out EditVerdict, out result);
                // Check the results
                if (EditVerdict == (uint)tagVSQueryEditResult.QER_EditNotOK)
                {
                    return false;
                }

                uint pfEditVerdict;
                queryEditQuerySave.QuerySaveFile(fileUrl, 0, pFileInfo, out pfEditVerdict);
                return pfEditVerdict == (uint)tagVSQuerySaveResult.QSR_SaveOK;
            }

            return false;
        }
    }
}
