// Stand-in for the MPF project system (MPFProj): browse objects shown in the Properties window.
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Microsoft.VisualStudio.Project
{
    [ComVisible(true)]
    public class NodeProperties : LocalizableProperties
    {
        private HierarchyNode node;

        public NodeProperties(HierarchyNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            this.node = node;
        }

        [Browsable(false)]
        public HierarchyNode Node { get { return this.node; } }

        [Browsable(false)]
        public virtual string Name { get { return this.node.Caption; } }

        public virtual string GetClassName()
        {
            return this.GetType().Name;
        }

        public virtual string GetComponentName()
        {
            return this.node.Caption;
        }
    }

    [ComVisible(true)]
    public class LocalizableProperties
    {
    }

    [ComVisible(true)]
    public class FileNodeProperties : NodeProperties
    {
        public FileNodeProperties(HierarchyNode node)
            : base(node)
        {
        }

        [SRCategory(SR.Misc)]
        [LocDisplayName(SR.FileName)]
        [SRDescription(SR.FileNameDescription)]
        public string FileName
        {
            get { return this.Node.Caption; }
            set { this.Node.SetEditLabel(value); }
        }

        [SRCategory(SR.Misc)]
        [LocDisplayName(SR.FullPath)]
        [SRDescription(SR.FullPathDescription)]
        public string FullPath
        {
            get { return this.Node.Url; }
        }

        public override string GetClassName()
        {
            return SR.GetString(SR.FileProperties);
        }
    }

    [ComVisible(true)]
    public class FolderNodeProperties : NodeProperties
    {
        public FolderNodeProperties(HierarchyNode node)
            : base(node)
        {
        }

        [SRCategory(SR.Misc)]
        [LocDisplayName(SR.FolderName)]
        [SRDescription(SR.FolderNameDescription)]
        public string FolderName
        {
            get { return this.Node.Caption; }
        }

        public override string GetClassName()
        {
            return SR.GetString(SR.FolderProperties);
        }
    }

    [ComVisible(true)]
    public class ProjectNodeProperties : NodeProperties
    {
        public ProjectNodeProperties(ProjectNode node)
            : base(node)
        {
        }

        [SRCategory(SR.Misc)]
        [LocDisplayName(SR.ProjectFolder)]
        [SRDescription(SR.ProjectFolderDescription)]
        public string ProjectFolder
        {
            get { return this.Node.ProjectMgr.ProjectFolder; }
        }

        [SRCategory(SR.Misc)]
        [LocDisplayName(SR.ProjectFile)]
        [SRDescription(SR.ProjectFileDescription)]
        public string ProjectFile
        {
            get { return this.Node.ProjectMgr.ProjectFile; }
        }
    }
}
