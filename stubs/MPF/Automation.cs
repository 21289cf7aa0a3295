// Stand-in for the MPF project system (MPFProj): the DTE automation objects of a project and its items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using EnvDTE;

namespace Microsoft.VisualStudio.Project.Automation
{
    [ComVisible(true)]
    public class OAProject : EnvDTE.Project
    {
        private readonly ProjectNode project;

        public OAProject(ProjectNode project)
        {
            this.project = project;
        }

        public ProjectNode Project { get { return this.project; } }

        public virtual string Name
        {
            get { return this.project.Caption; }
            set { this.project.SetEditLabel(value); }
        }

        public virtual string FileName { get { return this.project.Url; } }

        public virtual string FullName { get { return this.project.Url; } }

        public virtual bool IsDirty
        {
            get { return this.project.IsProjectFileDirty; }
            set { this.project.SetProjectFileDirty(value); }
        }

        public virtual bool Saved
        {
            get { return !this.IsDirty; }
            set { this.IsDirty = !value; }
        }

        public virtual string UniqueName
        {
            get
            {
                Microsoft.VisualStudio.Shell.Interop.IVsSolution solution = this.project.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolution)) as Microsoft.VisualStudio.Shell.Interop.IVsSolution;
                string name = null;
                if (solution != null)
                    Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(solution.GetUniqueNameOfProject(this.project as Microsoft.VisualStudio.Shell.Interop.IVsHierarchy, out name));
                return name ?? this.project.ProjectFile;
            }
        }

        public virtual string Kind { get { return this.project.ProjectGuid.ToString("B"); } }

        public virtual ProjectItems ProjectItems { get { return new OAProjectItems(this, this.project); } }

        public virtual object Object { get { return this.project; } }

        public virtual DTE DTE { get { return (DTE)this.project.GetService(typeof(DTE)); } }

        public virtual Projects Collection { get { return this.DTE == null ? null : this.DTE.Solution.Projects; } }

        public virtual Properties Properties { get { return null; } }

        public virtual string ExtenderCATID { get { return String.Empty; } }

        public virtual object ExtenderNames { get { return new string[0]; } }

        public virtual ConfigurationManager ConfigurationManager { get { return new OAConfigurationManager(this.project); } }

        public virtual Globals Globals { get { return null; } }

        public virtual ProjectItem ParentProjectItem { get { return null; } }

        public virtual CodeModel CodeModel { get { return null; } }

        public virtual object get_Extender(string name)
        {
            return null;
        }

        public virtual void Save(string fileName)
        {
            this.project.Save(fileName, 1, 0);
        }

        public virtual void SaveAs(string newFileName)
        {
            this.project.Save(newFileName, 1, 0);
        }

        public virtual void Delete()
        {
            this.project.Remove(false);
        }
    }

    [ComVisible(true)]
    public class OAProjectItem<T> : EnvDTE.ProjectItem where T : HierarchyNode
    {
        private readonly T node;
        private readonly OAProject project;

        public OAProjectItem(OAProject project, T node)
        {
            this.node = node;
            this.project = project;
        }

        protected T Node { get { return this.node; } }

        protected OAProject Project { get { return this.project; } }

        public virtual string Name
        {
            get { return this.node.Caption; }
            set { this.node.SetEditLabel(value); }
        }

        public virtual short FileCount { get { return 1; } }

        public virtual string get_FileNames(short index)
        {
            return this.node.Url;
        }

        public virtual bool IsDirty { get { return false; } set { } }

        public virtual bool Saved { get { return !this.IsDirty; } set { } }

        public virtual ProjectItems Collection
        {
            get
            {
                if (this.node.Parent is ProjectNode)
                    return this.project.ProjectItems;
                return new OAProjectItems(this.project, this.node.Parent);
            }
        }

        public virtual Properties Properties { get { return null; } }

        public virtual DTE DTE { get { return this.project.DTE; } }

        public virtual string Kind { get { return this.node.ItemTypeGuid.ToString("B").ToUpperInvariant(); } }

        public virtual ProjectItems ProjectItems { get { return new OAProjectItems(this.project, this.node); } }

        public virtual object Object { get { return this.node; } }

        public virtual string ExtenderCATID { get { return String.Empty; } }

        public virtual object ExtenderNames { get { return new string[0]; } }

        public virtual ConfigurationManager ConfigurationManager { get { return null; } }

        public virtual FileCodeModel FileCodeModel { get { return null; } }

        public virtual Document Document { get { return null; } }

        public virtual EnvDTE.Project SubProject { get { return null; } }

        public virtual EnvDTE.Project ContainingProject { get { return this.project; } }

        public virtual bool get_IsOpen(string viewKind)
        {
            return false;
        }

        public virtual bool SaveAs(string newFileName)
        {
            return false;
        }

        public virtual Window Open(string viewKind)
        {
            return null;
        }

        public virtual void Remove()
        {
            this.node.Remove(false);
        }

        public virtual void Delete()
        {
            this.node.Remove(true);
        }

        public virtual void ExpandView()
        {
            this.node.SetExpanded(true);
        }

        public virtual object get_Extender(string extenderName)
        {
            return null;
        }

        public virtual void Save(string fileName)
        {
        }
    }

    [ComVisible(true)]
    public class OAFileItem : OAProjectItem<FileNode>
    {
        public OAFileItem(OAProject project, FileNode node)
            : base(project, node)
        {
        }
    }

    [ComVisible(true)]
    public class OAFolderItem : OAProjectItem<FolderNode>
    {
        public OAFolderItem(OAProject project, FolderNode node)
            : base(project, node)
        {
        }

        public override ProjectItems Collection { get { return new OAProjectItems(this.Project, this.Node); } }
    }

    [ComVisible(true)]
    public class OANavigableProjectItems : EnvDTE.ProjectItems
    {
        private readonly OAProject project;
        private readonly HierarchyNode nodeWithItems;

        public OANavigableProjectItems(OAProject project, HierarchyNode nodeWithItems)
        {
            this.project = project;
            this.nodeWithItems = nodeWithItems;
        }

        protected OAProject Project { get { return this.project; } }

        protected HierarchyNode NodeWithItems { get { return this.nodeWithItems; } }

        protected virtual IList<EnvDTE.ProjectItem> GetListOfProjectItems()
        {
            List<EnvDTE.ProjectItem> list = new List<EnvDTE.ProjectItem>();
            for (HierarchyNode child = this.nodeWithItems.FirstChild; child != null; child = child.NextSibling)
            {
                EnvDTE.ProjectItem item = child.GetAutomationObject() as EnvDTE.ProjectItem;
                if (item != null)
                    list.Add(item);
            }
            return list;
        }

        public virtual int Count { get { return this.GetListOfProjectItems().Count; } }

        public virtual object Parent { get { return this.nodeWithItems.GetAutomationObject(); } }

        public virtual DTE DTE { get { return this.project.DTE; } }

        public virtual string Kind { get { return this.nodeWithItems.ItemTypeGuid.ToString("B"); } }

        public virtual EnvDTE.Project ContainingProject { get { return this.project; } }

        public virtual EnvDTE.ProjectItem Item(object index)
        {
            IList<EnvDTE.ProjectItem> items = this.GetListOfProjectItems();
            if (index is int)
            {
                int i = (int)index;
                if (i < 1 || i > items.Count)
                    throw new ArgumentException("index");
                return items[i - 1];
            }
            string name = index as string;
            foreach (EnvDTE.ProjectItem item in items)
            {
                if (String.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                    return item;
            }
            throw new ArgumentException("index");
        }

        public virtual IEnumerator GetEnumerator()
        {
            return this.GetListOfProjectItems().GetEnumerator();
        }

        public virtual EnvDTE.ProjectItem AddFolder(string name, string kind)
        {
            throw new NotSupportedException();
        }

        public virtual EnvDTE.ProjectItem AddFromDirectory(string directory)
        {
            throw new NotSupportedException();
        }

        public virtual EnvDTE.ProjectItem AddFromFile(string fileName)
        {
            throw new NotSupportedException();
        }

        public virtual EnvDTE.ProjectItem AddFromFileCopy(string filePath)
        {
            throw new NotSupportedException();
        }

        public virtual EnvDTE.ProjectItem AddFromTemplate(string fileName, string name)
        {
            throw new NotSupportedException();
        }
    }

    [ComVisible(true)]
    public class OAProjectItems : OANavigableProjectItems
    {
        public OAProjectItems(OAProject project, HierarchyNode nodeWithItems)
            : base(project, nodeWithItems)
        {
        }

        public override EnvDTE.ProjectItem AddFromFile(string fileName)
        {
            return this.AddItem(fileName, false);
        }

        public override EnvDTE.ProjectItem AddFromFileCopy(string filePath)
        {
            return this.AddItem(filePath, true);
        }

        private EnvDTE.ProjectItem AddItem(string path, bool copy)
        {
            ProjectNode proj = this.Project.Project;
            string target = path;
            if (copy)
            {
                target = Path.Combine(proj.GetBaseDirectoryForAddingFiles(this.NodeWithItems), Path.GetFileName(path));
                File.Copy(path, target, true);
            }
            string relative = Microsoft.VisualStudio.Shell.PackageUtilities.MakeRelativeIfRooted(target, proj.BaseURI);
            FileNode node = proj.CreateFileNode(new ProjectElement(proj, relative, ProjectFileConstants.Content));
            this.NodeWithItems.AddChild(node);
            return node.GetAutomationObject() as EnvDTE.ProjectItem;
        }

        public override EnvDTE.ProjectItem AddFolder(string name, string kind)
        {
            ProjectNode proj = this.Project.Project;
            string relative = Path.Combine(Microsoft.VisualStudio.Shell.PackageUtilities.MakeRelativeIfRooted(proj.GetBaseDirectoryForAddingFiles(this.NodeWithItems), proj.BaseURI) ?? String.Empty, name);
            Directory.CreateDirectory(Path.Combine(proj.ProjectFolder, relative));
            HierarchyNode folder = proj.CreateFolderNodes(relative);
            return folder.GetAutomationObject() as EnvDTE.ProjectItem;
        }
    }

    /// <summary>The project's configurations as the automation model shows them; the active one is the configuration the project is evaluated for.</summary>
    [ComVisible(true)]
    public class OAConfigurationManager : EnvDTE.ConfigurationManager
    {
        private readonly ProjectNode project;

        public OAConfigurationManager(ProjectNode project)
        {
            this.project = project;
        }

        public virtual Configuration ActiveConfiguration
        {
            get
            {
                if (this.project.BuildProject == null)
                    return null;
                return new OAConfiguration(this, this.project.BuildProject.GetPropertyValue(ProjectFileConstants.Configuration), this.project.BuildProject.GetPropertyValue(ProjectFileConstants.Platform));
            }
        }

        public virtual DTE DTE { get { return (DTE)this.project.GetService(typeof(DTE)); } }
        public virtual object Parent { get { return this.project.GetAutomationObject(); } }
        public virtual int Count { get { return 1; } }
        public virtual Configuration Item(object index, string Platform = "") { return this.ActiveConfiguration; }
        public virtual IEnumerator GetEnumerator() { return new[] { this.ActiveConfiguration }.GetEnumerator(); }
        public virtual Configurations ConfigurationRow(string Name) { throw new NotImplementedException(); }
        public virtual Configurations AddConfigurationRow(string NewName, string ExistingName, bool Propagate) { throw new NotImplementedException(); }
        public virtual void DeleteConfigurationRow(string Name) { throw new NotImplementedException(); }
        public virtual object ConfigurationRowNames { get { return this.project.ConfigProvider.GetCfgNames(); } }
        public virtual Configurations Platform(string Name) { throw new NotImplementedException(); }
        public virtual Configurations AddPlatform(string NewName, string ExistingName, bool Propagate) { throw new NotImplementedException(); }
        public virtual void DeletePlatform(string Name) { throw new NotImplementedException(); }
        public virtual object PlatformNames { get { return new object[] { this.ActiveConfiguration.PlatformName }; } }
        public virtual object SupportedPlatforms { get { return this.PlatformNames; } }
    }

    [ComVisible(true)]
    public class OAConfiguration : EnvDTE.Configuration
    {
        private readonly OAConfigurationManager manager;

        public OAConfiguration(OAConfigurationManager manager, string configurationName, string platformName)
        {
            this.manager = manager;
            this.ConfigurationName = configurationName;
            this.PlatformName = platformName;
        }

        public virtual string ConfigurationName { get; private set; }
        public virtual string PlatformName { get; private set; }
        public virtual DTE DTE { get { return this.manager.DTE; } }
        public virtual ConfigurationManager Collection { get { return this.manager; } }
        public virtual vsConfigurationType Type { get { return vsConfigurationType.vsConfigurationTypeProject; } }
        public virtual object Owner { get { return this.manager.Parent; } }
        public virtual Properties Properties { get { return null; } }
        public virtual bool IsBuildable { get { return true; } }
        public virtual bool IsRunable { get { return false; } }
        public virtual bool IsDeployable { get { return false; } }
        public virtual object Object { get { return null; } }
        public virtual object ExtenderNames { get { return new string[0]; } }
        public virtual object get_Extender(string ExtenderName) { return null; }
        public virtual string ExtenderCATID { get { return String.Empty; } }
        public virtual OutputGroups OutputGroups { get { throw new NotImplementedException(); } }
    }
}
