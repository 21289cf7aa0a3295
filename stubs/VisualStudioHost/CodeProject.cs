// Stand-in for the Visual Studio IDE: a C# project of the solution (the code generation's target), over its project file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Build.Construction;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudioHost
{
    [ComVisible(true)]
    public class CodeProject : IVsHierarchy, EnvDTE.Project
    {
        public const string CSharpProjectKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";

        private readonly ProjectRootElement projectFile;
        private readonly Guid projectId;

        public CodeProject(string fileName)
        {
            this.projectFile = ProjectRootElement.Open(Path.GetFullPath(fileName));
            ProjectPropertyElement guid = this.projectFile.Properties.FirstOrDefault(p => p.Name == "ProjectGuid");
            this.projectId = guid == null ? Guid.NewGuid() : new Guid(guid.Value);
        }

        internal ProjectRootElement ProjectFile { get { return this.projectFile; } }

        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(this.projectFile.FullPath); }
            set { throw new NotImplementedException(); }
        }

        public string FileName { get { return this.projectFile.FullPath; } }

        public string FullName { get { return this.projectFile.FullPath; } }

        public string UniqueName { get { return Path.GetFileName(this.projectFile.FullPath); } }

        public string Kind { get { return CSharpProjectKind; } }

        public bool IsDirty
        {
            get { return this.projectFile.HasUnsavedChanges; }
            set { throw new NotImplementedException(); }
        }

        public EnvDTE.Properties Properties { get { return new ProjectProperties(this); } }

        public EnvDTE.ProjectItems ProjectItems { get { return new CodeProjectItems(this); } }

        public void Save(string FileName = "")
        {
            this.projectFile.Save();
        }

        public int GetProperty(uint itemid, int propid, out object pvar)
        {
            pvar = null;
            if (itemid != VSConstants.VSITEMID_ROOT)
                return VSConstants.E_INVALIDARG;
            switch ((__VSHPROPID)propid)
            {
                case __VSHPROPID.VSHPROPID_ExtObject:
                    pvar = this;
                    return VSConstants.S_OK;
                case __VSHPROPID.VSHPROPID_Name:
                case __VSHPROPID.VSHPROPID_Caption:
                    pvar = this.Name;
                    return VSConstants.S_OK;
            }
            return VSConstants.DISP_E_MEMBERNOTFOUND;
        }

        public int GetGuidProperty(uint itemid, int propid, out Guid pguid)
        {
            pguid = Guid.Empty;
            if (itemid != VSConstants.VSITEMID_ROOT)
                return VSConstants.E_INVALIDARG;
            switch ((__VSHPROPID)propid)
            {
                case __VSHPROPID.VSHPROPID_ProjectIDGuid:
                    pguid = this.projectId;
                    return VSConstants.S_OK;
                case __VSHPROPID.VSHPROPID_TypeGuid:
                    pguid = new Guid(CSharpProjectKind);
                    return VSConstants.S_OK;
            }
            return VSConstants.DISP_E_MEMBERNOTFOUND;
        }

        public int GetCanonicalName(uint itemid, out string pbstrName)
        {
            pbstrName = itemid == VSConstants.VSITEMID_ROOT ? this.FileName : null;
            return itemid == VSConstants.VSITEMID_ROOT ? VSConstants.S_OK : VSConstants.E_INVALIDARG;
        }

        EnvDTE.Projects EnvDTE.Project.Collection { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.Project.DTE { get { throw new NotImplementedException(); } }
        object EnvDTE.Project.Object { get { throw new NotImplementedException(); } }
        object EnvDTE.Project.get_Extender(string ExtenderName) { throw new NotImplementedException(); }
        object EnvDTE.Project.ExtenderNames { get { throw new NotImplementedException(); } }
        string EnvDTE.Project.ExtenderCATID { get { throw new NotImplementedException(); } }
        bool EnvDTE.Project.Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.ConfigurationManager EnvDTE.Project.ConfigurationManager { get { throw new NotImplementedException(); } }
        EnvDTE.Globals EnvDTE.Project.Globals { get { throw new NotImplementedException(); } }
        EnvDTE.ProjectItem EnvDTE.Project.ParentProjectItem { get { throw new NotImplementedException(); } }
        EnvDTE.CodeModel EnvDTE.Project.CodeModel { get { throw new NotImplementedException(); } }
        void EnvDTE.Project.SaveAs(string NewFileName) { throw new NotImplementedException(); }
        void EnvDTE.Project.Delete() { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.GetSite(out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.QueryClose(out int pfCanClose) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.Close() { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.SetGuidProperty(uint itemid, int propid, ref System.Guid rguid) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.SetProperty(uint itemid, int propid, object var) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.GetNestedHierarchy(uint itemid, ref System.Guid iidHierarchyNested, out System.IntPtr ppHierarchyNested, out uint pitemidNested) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.ParseCanonicalName(string pszName, out uint pitemid) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.Unused0() { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.AdviseHierarchyEvents(Microsoft.VisualStudio.Shell.Interop.IVsHierarchyEvents pEventSink, out uint pdwCookie) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.UnadviseHierarchyEvents(uint dwCookie) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.Unused1() { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.Unused2() { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.Unused3() { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsHierarchy.Unused4() { throw new NotImplementedException(); }
    }

    /// <summary>The project's properties; DefaultNamespace is the project file's RootNamespace.</summary>
    [ComVisible(true)]
    public class ProjectProperties : EnvDTE.Properties
    {
        private readonly CodeProject project;

        public ProjectProperties(CodeProject project)
        {
            this.project = project;
        }

        public EnvDTE.Property Item(object index)
        {
            string name = index as string;
            if (name == "DefaultNamespace" || name == "RootNamespace")
            {
                ProjectPropertyElement rootNamespace = this.project.ProjectFile.Properties.LastOrDefault(p => p.Name == "RootNamespace");
                return new ProjectProperty(name, rootNamespace == null ? this.project.Name : rootNamespace.Value);
            }
            if (name == "FullPath")
                return new ProjectProperty(name, Path.GetDirectoryName(this.project.FileName) + Path.DirectorySeparatorChar);
            throw new ArgumentException("No project property " + index);
        }

        object EnvDTE.Properties.Application { get { throw new NotImplementedException(); } }
        object EnvDTE.Properties.Parent { get { throw new NotImplementedException(); } }
        int EnvDTE.Properties.Count { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.Properties.DTE { get { throw new NotImplementedException(); } }
        System.Collections.IEnumerator EnvDTE.Properties.GetEnumerator() { throw new NotImplementedException(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { throw new NotImplementedException(); }
    }

    [ComVisible(true)]
    public class ProjectProperty : EnvDTE.Property
    {
        private readonly object value;

        public ProjectProperty(string name, object value)
        {
            this.Name = name;
            this.value = value;
        }

        public string Name { get; private set; }

        public object Value
        {
            get { return this.value; }
            set { throw new NotImplementedException(); }
        }

        void EnvDTE.Property.let_Value(object lppvReturn) { throw new NotImplementedException(); }

        object EnvDTE.Property.get_IndexedValue(object Index1, object Index2, object Index3, object Index4) { throw new NotImplementedException(); }
        void EnvDTE.Property.set_IndexedValue(object Index1, object Index2, object Index3, object Index4, object value) { throw new NotImplementedException(); }
        short EnvDTE.Property.NumIndices { get { throw new NotImplementedException(); } }
        object EnvDTE.Property.Application { get { throw new NotImplementedException(); } }
        EnvDTE.Properties EnvDTE.Property.Parent { get { throw new NotImplementedException(); } }
        EnvDTE.Properties EnvDTE.Property.Collection { get { throw new NotImplementedException(); } }
        object EnvDTE.Property.Object { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.Property.DTE { get { throw new NotImplementedException(); } }
    }

    /// <summary>The project's files (its Compile items).</summary>
    [ComVisible(true)]
    public class CodeProjectItems : EnvDTE.ProjectItems
    {
        private readonly CodeProject project;

        public CodeProjectItems(CodeProject project)
        {
            this.project = project;
        }

        private string ProjectFolder { get { return Path.GetDirectoryName(this.project.FileName); } }

        private IEnumerable<CodeProjectItem> Items
        {
            get
            {
                return this.project.ProjectFile.Items.Where(i => i.ItemType == "Compile")
                    .Select(i => new CodeProjectItem(this.project, Path.Combine(this.ProjectFolder, i.Include.Replace('\\', Path.DirectorySeparatorChar)))).ToList();
            }
        }

        public int Count { get { return this.Items.Count(); } }

        public IEnumerator GetEnumerator()
        {
            return this.Items.GetEnumerator();
        }

        /// <summary>Adds the file to the project as a Compile item, with its path relative to the project, and saves the project file.</summary>
        public EnvDTE.ProjectItem AddFromFile(string FileName)
        {
            string fullPath = Path.GetFullPath(FileName);
            string folder = this.ProjectFolder + Path.DirectorySeparatorChar;
            string include = fullPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase) ? fullPath.Substring(folder.Length) : fullPath;
            this.project.ProjectFile.AddItem("Compile", include.Replace(Path.DirectorySeparatorChar, '\\'));
            this.project.ProjectFile.Save();
            return new CodeProjectItem(this.project, fullPath);
        }

        object EnvDTE.ProjectItems.Parent { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.ProjectItems.DTE { get { throw new NotImplementedException(); } }
        string EnvDTE.ProjectItems.Kind { get { throw new NotImplementedException(); } }
        EnvDTE.Project EnvDTE.ProjectItems.ContainingProject { get { throw new NotImplementedException(); } }
        EnvDTE.ProjectItem EnvDTE.ProjectItems.Item(object index) { throw new NotImplementedException(); }
        EnvDTE.ProjectItem EnvDTE.ProjectItems.AddFromTemplate(string FileName, string Name) { throw new NotImplementedException(); }
        EnvDTE.ProjectItem EnvDTE.ProjectItems.AddFromDirectory(string Directory) { throw new NotImplementedException(); }
        EnvDTE.ProjectItem EnvDTE.ProjectItems.AddFolder(string Name, string Kind) { throw new NotImplementedException(); }
        EnvDTE.ProjectItem EnvDTE.ProjectItems.AddFromFileCopy(string FilePath) { throw new NotImplementedException(); }
    }

    [ComVisible(true)]
    public class CodeProjectItem : EnvDTE.ProjectItem
    {
        private readonly CodeProject project;
        private readonly string fullPath;

        public CodeProjectItem(CodeProject project, string fullPath)
        {
            this.project = project;
            this.fullPath = fullPath;
        }

        public string Name
        {
            get { return Path.GetFileName(this.fullPath); }
            set { throw new NotImplementedException(); }
        }

        public short FileCount { get { return 1; } }

        public string get_FileNames(short index)
        {
            return this.fullPath;
        }

        public EnvDTE.ProjectItems ProjectItems { get { return null; } }

        public EnvDTE.Project ContainingProject { get { return this.project; } }

        public bool get_IsOpen(string ViewKind = "{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}")
        {
            return false;
        }

        bool EnvDTE.ProjectItem.IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.ProjectItems EnvDTE.ProjectItem.Collection { get { throw new NotImplementedException(); } }
        EnvDTE.Properties EnvDTE.ProjectItem.Properties { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.ProjectItem.DTE { get { throw new NotImplementedException(); } }
        string EnvDTE.ProjectItem.Kind { get { throw new NotImplementedException(); } }
        object EnvDTE.ProjectItem.Object { get { throw new NotImplementedException(); } }
        object EnvDTE.ProjectItem.get_Extender(string ExtenderName) { throw new NotImplementedException(); }
        object EnvDTE.ProjectItem.ExtenderNames { get { throw new NotImplementedException(); } }
        string EnvDTE.ProjectItem.ExtenderCATID { get { throw new NotImplementedException(); } }
        bool EnvDTE.ProjectItem.Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.ConfigurationManager EnvDTE.ProjectItem.ConfigurationManager { get { throw new NotImplementedException(); } }
        EnvDTE.FileCodeModel EnvDTE.ProjectItem.FileCodeModel { get { throw new NotImplementedException(); } }
        EnvDTE.Document EnvDTE.ProjectItem.Document { get { throw new NotImplementedException(); } }
        EnvDTE.Project EnvDTE.ProjectItem.SubProject { get { throw new NotImplementedException(); } }
        bool EnvDTE.ProjectItem.SaveAs(string NewFileName) { throw new NotImplementedException(); }
        EnvDTE.Window EnvDTE.ProjectItem.Open(string ViewKind) { throw new NotImplementedException(); }
        void EnvDTE.ProjectItem.Remove() { throw new NotImplementedException(); }
        void EnvDTE.ProjectItem.ExpandView() { throw new NotImplementedException(); }
        void EnvDTE.ProjectItem.Save(string FileName) { throw new NotImplementedException(); }
        void EnvDTE.ProjectItem.Delete() { throw new NotImplementedException(); }
    }
}
