/*
 * A project-tree file node for one code generation template. When VirtualUrl is set, that path
 * replaces the node's Url, and its file name becomes the caption. The icon depends on whether the
 * item node is virtual. Exclude is offered only for nodes backed by a project item, and Include
 * only for nodes without one. Include asks the project node to add the file, then selects the node
 * in Solution Explorer. Deletion is allowed only as removal from disk.
 */
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.IO;
using System.Runtime.InteropServices;
using VSLangProj;

namespace SollaRo.SitecoreProject.VSIP
{
    [CLSCompliant(false), ComVisible(true)]
    public class CodeGenerationTemplateNode : FileNode
    {
        /// <summary>
        /// Optional path that overrides Url and Caption when non-empty; null or empty falls back to
        /// the base file-node values.
        /// </summary>
        public string VirtualUrl { get; set; }

        #region Constructors

        /// <summary>
        /// Constructor for the CodeGenerationTemplateNode
        /// </summary>
        /// <param name="root"></param>
        /// <param name="element"></param>
        public CodeGenerationTemplateNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }
        #endregion

        #region overridden properties

        /// <summary>
        /// Makes sure the current Url is used, not the ItemNode's
        /// </summary>
        public override string Url
        {
            get
            {
                // For example, VirtualUrl "C:\proj\Templates\a.tt" is returned as the Url
                // unchanged, whatever path the underlying item holds.
                if (!string.IsNullOrEmpty(VirtualUrl))
                {
                    return VirtualUrl;
                }

                return base.Url;
            }
        }

        public override string Caption
        {
            get
            {
                if (!string.IsNullOrEmpty(VirtualUrl))
                {
                    // Same example: "C:\proj\Templates\a.tt" yields the caption "a.tt".
                    return Path.GetFileName(VirtualUrl);
                }

                return base.Caption;
            }
        }


        #endregion

        #region Overridden Methods

        /// <summary>
        /// Create a file node properties and returns it.
        /// </summary>
        /// <returns>FileNodeProperties</returns>
        protected override NodeProperties CreatePropertiesObject()
        {
            // The properties object adds nothing to NodeProperties, so the Properties window shows
            // only the base node properties.
            return new CodeGenerationTemplateProperties(this);
        }

        public override object GetIconHandle(bool open)
        {
            // The open argument is ignored, so expanded and collapsed states share one icon.
            if (this.ItemNode.IsVirtual)
            {
                return IconManager.GetIconHandle(SollaRo.SitecoreProject.VSIP.Utils.IconManager.TDSIcons.VirtualIcon);
            }

            return IconManager.GetIconHandle(SollaRo.SitecoreProject.VSIP.Utils.IconManager.TDSIcons.CodeGenerationTemplate);
        }

        protected override int ExcludeFromProject()
        {
            //cannot exclude virtual items
            if (this.ItemNode.Item == null)
            {
                // A null Item means the node has no backing project item, so there is nothing to
                // exclude; 0 (S_OK) reports success without changing anything.
                return 0;
            }
            else
            {
                return base.ExcludeFromProject();
            }
        }

        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                        // Exclude is shown only for nodes backed by a project item. Otherwise it
                        // is supported but invisible, which hides it instead of letting the base
                        // class decide. Returning 0 means S_OK.
                        if (this.ItemNode.Item != null)
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        }
                        else
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                        }
                        return 0;
                    case VSConstants.VSStd2KCmdID.INCLUDEINPROJECT:
                        // Mirror of Exclude: Include is shown only when there is no backing item,
                        // so exactly one of the two commands is visible for any node.
                        if (this.ItemNode.Item == null)
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return 0;
                        }

                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                        return 0;

                    case VSConstants.VSStd2KCmdID.SHOWALLFILES:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        // The cast requires the owning project to be a SitecoreProjectNode; any
                        // other project type throws InvalidCastException here. The toggle is drawn
                        // pressed (LATCHED) while the project's show-all-files flag is set.
                        if (((SitecoreProjectNode)this.ProjectMgr).ShowAllFilesFlag)
                        {
                            result |= QueryStatusResult.LATCHED;
                        }
                        return 0;
                }
            }

            // Every other command, and every other command group, gets the ordinary file-node
            // behaviour.
            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    case VSConstants.VSStd2KCmdID.INCLUDEINPROJECT:
                        ((SitecoreProjectNode)this.ProjectMgr).IncludeInProject(this, false);
                        // After the include, the Solution Explorer hierarchy window expands to
                        // this node by its ID and selects it, so the newly included file stays in
                        // view.
                        var window = UIHierarchyUtilities.GetUIHierarchyWindow(ProjectMgr.Site, SolutionExplorer);
                        window.ExpandItem(ProjectMgr, ID, EXPANDFLAGS.EXPF_SelectItem);
                        return (int)(VSConstants.S_OK);
                }
            }
            // Commands other than Include, including Exclude, run through the base file-node
            // handling.
            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            // Only deleting from disk is permitted; plain removal from the project returns false,
            // so that option is not offered.
            if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage)
            {
                return true;
            }

            return false;
        }
        #endregion
    }

}
