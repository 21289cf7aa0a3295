// Stand-in for the MPF project system (MPFProj): file, folder and reference nodes.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public class FileNode : HierarchyNode
    {
        public FileNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }

        public virtual string FileName
        {
            get { return this.Caption; }
            set { this.SetEditLabel(value); }
        }

        public override Guid ItemTypeGuid { get { return VSConstants.GUID_ItemType_PhysicalFile; } }

        public override int MenuCommandId { get { return VsMenus.IDM_VS_CTXT_ITEMNODE; } }

        public override string Url
        {
            get
            {
                string path = this.ItemNode.GetMetadata(ProjectFileConstants.Include);
                if (String.IsNullOrEmpty(path))
                    return String.Empty;
                Url url;
                if (Path.IsPathRooted(path))
                    url = new Url(path);
                else
                    url = new Url(this.ProjectMgr.BaseURI, path);
                return url.AbsoluteUrl;
            }
        }

        public override string Caption
        {
            get
            {
                string caption = this.ItemNode.GetMetadata(ProjectFileConstants.Include);
                return Path.GetFileName(caption);
            }
        }

        public override string GetMkDocument()
        {
            return this.Url;
        }

        protected override NodeProperties CreatePropertiesObject()
        {
            return new FileNodeProperties(this);
        }

        /// <summary>True when the node's file exists; otherwise optionally tells the user it is missing.</summary>
        public bool IsFileOnDisk(bool showMessage)
        {
            bool fileExist = ProjectNode.IsFileOnDisk(this.Url);
            if (!fileExist && showMessage && !Utilities.IsInAutomationFunction(this.ProjectMgr.Site))
            {
                string message = String.Format(SR.GetString(SR.ItemDoesNotExistInProjectDirectory), this.Caption);
                VsShellUtilities.ShowMessageBox(this.ProjectMgr.Site, message, String.Empty, OLEMSGICON.OLEMSGICON_CRITICAL, OLEMSGBUTTON.OLEMSGBUTTON_OK, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
            }
            return fileExist;
        }

        protected internal override DocumentManager GetDocumentManager()
        {
            return new FileDocumentManager(this);
        }

        protected internal override void DeleteFromStorage(string path)
        {
            if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
        }

        public override int SetEditLabel(string label)
        {
            if (String.IsNullOrEmpty(label))
                return VSConstants.E_INVALIDARG;
            string oldPath = this.Url;
            string newPath = Path.Combine(Path.GetDirectoryName(oldPath), label);
            if (String.Compare(oldPath, newPath, StringComparison.Ordinal) == 0)
                return VSConstants.S_OK;
            if (!this.ProjectMgr.Tracker.CanRenameItem(oldPath, newPath, VSRENAMEFILEFLAGS.VSRENAMEFILEFLAGS_NoFlags))
                return VSConstants.S_OK;
            if (File.Exists(oldPath))
                File.Move(oldPath, newPath);
            this.RenameFileNode(oldPath, newPath);
            this.ProjectMgr.Tracker.OnItemRenamed(oldPath, newPath, VSRENAMEFILEFLAGS.VSRENAMEFILEFLAGS_NoFlags);
            return VSConstants.S_OK;
        }

        protected virtual void RenameFileNode(string oldFileName, string newFileName)
        {
            this.ItemNode.Rename(PackageUtilities.MakeRelativeIfRooted(newFileName, this.ProjectMgr.BaseURI));
        }
    }

    public class FolderNode : HierarchyNode
    {
        private string virtualNodeName = String.Empty;

        public FolderNode(ProjectNode root, string relativePath, ProjectElement element)
            : base(root, element)
        {
            if (relativePath == null)
                throw new ArgumentNullException("relativePath");
            this.virtualNodeName = relativePath.TrimEnd('\\', '/');
        }

        public override string VirtualNodeName { get { return this.virtualNodeName; } }

        protected void SetVirtualNodeName(string name)
        {
            this.virtualNodeName = name;
        }


        public override string Url
        {
            get { return Path.Combine(Path.GetDirectoryName(this.ProjectMgr.Url), this.VirtualNodeName.Replace('\\', Path.DirectorySeparatorChar)) + Path.DirectorySeparatorChar; }
        }

        public override string Caption
        {
            get { return Path.GetFileName(this.VirtualNodeName.TrimEnd('\\', '/')); }
        }

        public override Guid ItemTypeGuid { get { return VSConstants.GUID_ItemType_PhysicalFolder; } }

        public override int MenuCommandId { get { return VsMenus.IDM_VS_CTXT_FOLDERNODE; } }

        public override int SortPriority { get { return DefaultSortOrderNode.FolderNode; } }

        public override string GetMkDocument()
        {
            return this.Url;
        }

        protected override NodeProperties CreatePropertiesObject()
        {
            return new FolderNodeProperties(this);
        }

        public override object GetIconHandle(bool open)
        {
            return null;
        }

        protected internal override void DeleteFromStorage(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }
    }

    public interface IReferenceContainer
    {
        IList<ReferenceNode> EnumReferences();
        void LoadReferencesFromBuildProject(Microsoft.Build.Evaluation.Project buildProject);
    }

    public class ReferenceContainerNode : HierarchyNode, IReferenceContainer
    {
        public const string ReferencesNodeVirtualName = "References";

        public ReferenceContainerNode(ProjectNode root)
            : base(root)
        {
            this.ExcludeNodeFromScc = true;
        }

        public override string Url { get { return ReferencesNodeVirtualName; } }

        public override string Caption { get { return "References"; } }

        public override Guid ItemTypeGuid { get { return VSConstants.GUID_ItemType_VirtualFolder; } }

        public override int MenuCommandId { get { return VsMenus.IDM_VS_CTXT_REFERENCEROOT; } }

        public override int SortPriority { get { return DefaultSortOrderNode.ReferenceContainerNode; } }

        public virtual IList<ReferenceNode> EnumReferences()
        {
            List<ReferenceNode> refs = new List<ReferenceNode>();
            for (HierarchyNode node = this.FirstChild; node != null; node = node.NextSibling)
            {
                ReferenceNode refNode = node as ReferenceNode;
                if (refNode != null)
                    refs.Add(refNode);
            }
            return refs;
        }

        public virtual ReferenceNode AddReferenceFromSelectorData(VSCOMPONENTSELECTORDATA selectorData, string wrapperTool)
        {
            return null;
        }

        public virtual void LoadReferencesFromBuildProject(Microsoft.Build.Evaluation.Project buildProject)
        {
        }
    }

    public abstract class ReferenceNode : HierarchyNode
    {
        protected ReferenceNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
            this.ExcludeNodeFromScc = true;
        }

        public override Guid ItemTypeGuid { get { return Guid.Empty; } }
    }
}
