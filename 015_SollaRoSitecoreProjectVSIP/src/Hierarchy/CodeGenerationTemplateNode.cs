/*
 * Represents a code generation template file in the project tree. When VirtualUrl is set, it
 * replaces the node's path and caption, and the icon distinguishes virtual, linked and ordinary
 * files. The menu offers Include or Exclude depending on whether the node has a project item,
 * hides cut, copy and paste, and allows only delete-from-storage. Removing the node first clears
 * the template reference of every item node that names this file, and keeps linked files on disk.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Project;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    [CLSCompliant(false), ComVisible(true)]
    public class CodeGenerationTemplateNode : FileNode, ISpecialTDSFolder
    {
        /// <summary>
        /// When non-empty, this replaces base.Url and supplies the caption from its file name part.
        /// </summary>
        public string VirtualUrl {get; set; }
        #region ctors
        public CodeGenerationTemplateNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }
        #endregion

        #region overridden properties
        public override string Url
        {
            get
            {
                if (!String.IsNullOrEmpty(VirtualUrl))
                    return VirtualUrl;
                else
                    return base.Url;
            }
        }

        public override string Caption
        {
            get
            {
                // Example: a VirtualUrl ending in "gen.tt" gives the caption "gen.tt", whatever
                // base.Caption would have returned.
                if (!String.IsNullOrEmpty(VirtualUrl))
                    return Path.GetFileName(this.VirtualUrl);
                else
                    return base.Caption;
            }
        }

        #endregion

        protected override NodeProperties CreatePropertiesObject()
        {
            return new CodeGenerationTemplateProperties(this);
        }

        public override object GetIconHandle(bool open)
        {
            // The virtual check comes first, so a virtual node that also has Link metadata still
            // gets the virtual icon.
            if (ItemNode.IsVirtual)
                return IconManager.GetIconHandle(IconManager.TDSIcons.VirtualIcon);
            else if(!string.IsNullOrEmpty(ItemNode.GetMetadata("Link")))
                return IconManager.GetIconHandle(IconManager.TDSIcons.CodeGenerationTemplateLink);
            else
                return IconManager.GetIconHandle(IconManager.TDSIcons.CodeGenerationTemplate);
        }

        #region overridden methods
        protected override int ExcludeFromProject()
        {
            // A node without a backing project item has nothing to exclude, so the call succeeds
            // without making any change.
            if (ItemNode.Item != null)    // is there an item for this node?
            {
                return base.ExcludeFromProject();
            }
            return VSConstants.S_OK;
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
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                            return VSConstants.S_OK;
                        }
                }
            }
            else if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                        // Exclude and Include are mutually exclusive: each is enabled only in the
                        // state where the other is hidden.
                        if (ItemNode.Item != null)
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        }
                        else
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                        }
                        return VSConstants.S_OK;
                    case VSConstants.VSStd2KCmdID.INCLUDEINPROJECT:
                        if (ItemNode.Item == null)
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        }
                        else
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                        }
                        return VSConstants.S_OK;
                    case VSConstants.VSStd2KCmdID.SHOWALLFILES:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;

                        if (((SitecoreProjectNode)ProjectMgr).ShowAllFilesFlag)
                        {
                            result |= QueryStatusResult.LATCHED;
                        }
                        return VSConstants.S_OK;
                    case VSConstants.VSStd2KCmdID.CUT:
                    case VSConstants.VSStd2KCmdID.COPY:
                    case VSConstants.VSStd2KCmdID.PASTE:
                        result |= QueryStatusResult.INVISIBLE;
                        return VSConstants.S_OK;
                }
            }

            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            // Exec on special filenode commands
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                VSConstants.VSStd2KCmdID cmdId = (VSConstants.VSStd2KCmdID)cmd;

                // Includes the file in the project and then selects it in Solution Explorer; all
                // other commands go to the base class.
                if (cmdId == VSConstants.VSStd2KCmdID.INCLUDEINPROJECT)
                {
                    ((SitecoreProjectNode)this.ProjectMgr).IncludeInProject(this, false, true);
                    IVsUIHierarchyWindow w = UIHierarchyUtilities.GetUIHierarchyWindow(this.ProjectMgr.Site, SolutionExplorer);
                    w.ExpandItem(this.ProjectMgr, this.ID, EXPANDFLAGS.EXPF_SelectItem);
                    return VSConstants.S_OK;
                }
            }

            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            // Only deleting from storage is allowed; removing the file from the project without
            // deleting it is refused.
            if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage)
                return true;

            return false;
        }

        public override void Remove(bool removeFromStorage)
        {
            //We need to check all the Sitecore Items nodes
            //If a node uses this file as a custom T4 file, we need to blank out that property
            RemoveReferenceToTTFile(this.ProjectMgr);

            // See if this is a linked node. If so, don't remove from storage
            if (!string.IsNullOrEmpty(ItemNode.GetMetadata("Link")))
            {
                // A linked file is only removed from the project; its file on disk is kept.
                removeFromStorage = false;
            }

            base.Remove(removeFromStorage);
        }
        #endregion

        #region Removal Support
        private void RemoveReferenceToTTFile(HierarchyNode hierarchyNode)
        {
            // Recursion descends only through SitecoreItemNode children; other child nodes and
            // everything beneath them are not visited.
            for (var child = hierarchyNode.FirstChild; child != null; child = child.NextSibling)
            {
                var sitecoreItemNode = child as SitecoreItemNode;
                if (sitecoreItemNode != null)
                {
                    RemoveReferenceToTTFile(sitecoreItemNode);
                    // The check is an exact, case-sensitive string match against this node's
                    // FileName; a match sets the item's CodeGenTemplate to null.
                    if (sitecoreItemNode.CodeGenTemplate == this.FileName)
                        sitecoreItemNode.CodeGenTemplate = null;
                }
            }
        }
        #endregion
    }
}
