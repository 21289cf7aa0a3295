/*
 * Solution Explorer node for a single code generation template file, built on the MPF FileNode. An
 * optional VirtualUrl replaces the node's path and caption. The icon and the Include/Exclude
 * commands depend on whether the node is virtual, linked, or has no backing project item.
 * Clipboard commands are hidden, and the node may only be deleted from storage, not just removed
 * from the project. Removing it first clears every SitecoreItemNode in the project that names this
 * file as its CodeGenTemplate, and it never deletes a linked file from disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Project;
using System.IO;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using System.Runtime.InteropServices;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    /// <summary>
    /// Node class representing a code generation template file.
    /// </summary>
    [CLSCompliant(false)]
    [ComVisible(true)]
    public class CodeGenerationTemplateNode : FileNode, ISpecialTDSFolder
    {
        /// <summary>
        /// When set, this overrides both Url and Caption; a null or empty value falls back to the
        /// base file path.
        /// </summary>
        public string VirtualUrl { get; set; }

        public CodeGenerationTemplateNode(ProjectNode root, ProjectElement element) : base(root, element)
        {
        }

        public override string Url
        {
            get
            {
                if (!string.IsNullOrEmpty(this.VirtualUrl))
                {
                    return this.VirtualUrl;
                }

                return base.Url;
            }
        }

        /// <summary>
        /// Only the file name of VirtualUrl is shown, e.g. a VirtualUrl of
        /// C:\proj\Templates\Items.tt gives the caption Items.tt.
        /// </summary>
        public override string Caption
        {
            get
            {
                if (!string.IsNullOrEmpty(this.VirtualUrl))
                {
                    return Path.GetFileName(this.VirtualUrl);
                }

                return base.Caption;
            }
        }

        /// <summary>
        /// Overrides HierarchyNode.CreatePropertiesObject.
        /// </summary>
        protected override NodeProperties CreatePropertiesObject()
        {
            return new CodeGenerationTemplateProperties(this);
        }

        /// <summary>
        /// Overrides HierarchyNode.GetIconHandle
        /// </summary>
        /// <param name="open">True is asking for open folder icon.  False if asking for closed folder icon.</param>
        /// <returns>Icon handle</returns>
        public override object GetIconHandle(bool open)
        {
            // Virtual is tested first, so a virtual node that also carries Link metadata still
            // gets the virtual icon; otherwise any non-empty Link metadata selects the link icon.
            if (this.ItemNode.IsVirtual)
            {
                return Utils.IconManager.GetIconHandle(Utils.IconManager.TDSIcons.VirtualIcon);
            }
            else if (!string.IsNullOrEmpty(this.ItemNode.GetMetadata("Link")))
            {
                return Utils.IconManager.GetIconHandle(Utils.IconManager.TDSIcons.CodeGenerationTemplateLink);
            }
            else
            {
                return Utils.IconManager.GetIconHandle(Utils.IconManager.TDSIcons.CodeGenerationTemplate);
            }
        }

        protected override int ExcludeFromProject()
        {
            // A node with no backing project item has nothing in the project file to exclude, so
            // success is reported without calling the base.
            if (this.ItemNode.Item == null)
            {
                return NativeMethods.S_OK;
            }

            return base.ExcludeFromProject();
        }

        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                switch ((VsCommands)cmd)
                {
                    // In the 97 command set, clipboard commands are marked supported but invisible
                    // and the method returns early, so the base handler never enables them.
                    case VsCommands.Copy:
                    case VsCommands.Cut:
                    case VsCommands.Paste:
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
                        result |= QueryStatusResult.INVISIBLE;
                        return VSConstants.S_OK;
                    case VsCommands2K.INCLUDEINPROJECT:
                        // Include and Exclude mirror each other on ItemNode.Item: a node without a
                        // backing item offers only Include, and a node with one offers only
                        // Exclude.
                        if (this.ItemNode.Item == null)
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        }
                        else
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                        }

                        return VSConstants.S_OK;
                    case VsCommands2K.EXCLUDEFROMPROJECT:
                        if (this.ItemNode.Item == null)
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                        }
                        else
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        }

                        return VSConstants.S_OK;
                    case VsCommands2K.SHOWALLFILES:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        // The toggle shows as latched while the project's ShowAllFilesFlag is set,
                        // the same rule the template folder node applies.
                        if (((SitecoreProjectNode)this.ProjectMgr).ShowAllFilesFlag)
                        {
                            result |= QueryStatusResult.LATCHED;
                        }
                        return VSConstants.S_OK;
                }
            }

            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VsCommands2K)cmd)
                {
                    case VsCommands2K.INCLUDEINPROJECT:
                        ((SitecoreProjectNode)this.ProjectMgr).IncludeInProject(this, false, true);
                        // After the include, the node is selected in Solution Explorer.
                        UIHierarchyUtilities.GetUIHierarchyWindow(this.ProjectMgr.Site, HierarchyNode.SolutionExplorer).ExpandItem(this.ProjectMgr, this.ID, EXPANDFLAGS.EXPF_SelectItem);

                        return VSConstants.S_OK;
                }
            }

            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        /// <summary>
        /// Allows the item to be deleted only from storage.
        /// </summary>
        protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            // Only DeleteFromStorage is allowed, so an operation that would only remove the item
            // from the project is refused.
            if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Overloaded. Removes this node from the hierarchy.
        /// </summary>
        /// <param name="removeFromStorage">True to remove from hierarchy and storage, false to just remove from hierarchy.</param>
        public override void Remove(bool removeFromStorage)
        {
            // This runs before base.Remove and starts at the project root, so no SitecoreItemNode
            // is left naming this file as its CodeGenTemplate.
            this.RemoveReferenceToTTFile(this.ProjectMgr);
            // A file with Link metadata is only dropped from the hierarchy and is never deleted
            // from disk, whatever the caller asked.
            if (!string.IsNullOrEmpty(this.ItemNode.GetMetadata("Link")))
            {
                removeFromStorage = false;
            }

            base.Remove(removeFromStorage);
        }


        /// <summary>
        /// Depth-first walk that descends only through SitecoreItemNode children, so other node
        /// types and their subtrees are skipped. The match is an exact, case-sensitive string
        /// comparison of CodeGenTemplate against FileName.
        /// </summary>
        private void RemoveReferenceToTTFile(HierarchyNode hierarchyNode)
        {
            for (var child = hierarchyNode.FirstChild; child != null; child = child.NextSibling)
            {
                SitecoreItemNode childSitecoreItem = child as SitecoreItemNode;
                if (childSitecoreItem != null)
                {
                    this.RemoveReferenceToTTFile(childSitecoreItem);
                    if (childSitecoreItem.CodeGenTemplate == this.FileName)
                    {
                        childSitecoreItem.CodeGenTemplate = null;
                    }
                }
            }
        }
    }
}
